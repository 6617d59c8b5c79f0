using UnityEngine;


[RequireComponent(typeof(PhotonView))]
public class OnAwakePhysicsSettings : Photon.MonoBehaviour
{
    public void Awake()
    {
        // if the view is owned by someone else: turn off physics (it gets data from the owner automatically)
        if (!this.photonView.isMine)
        {
            // A 2D body is checked only when there is no 3D Rigidbody.
            Rigidbody ro = GetComponent<Rigidbody>();
            if (ro != null)
            {
                ro.isKinematic = true;
            }
            else
            {
                Rigidbody2D ro2 = GetComponent<Rigidbody2D>();
                if (ro2 != null)
                {
                    ro2.isKinematic = true; // disabling physics requires setting this flag (instead of simply disabling the component, in contrast to 3D)
                }
            }
        }
    }
}
