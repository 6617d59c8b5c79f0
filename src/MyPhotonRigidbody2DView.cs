/*
 * Synchronizes a Rigidbody2D's velocity and angular velocity over Photon: the writing side sends
 * each enabled value, and the receiving side reads them back in the same order.
 */
using UnityEngine;

public class MyPhotonRigidbody2DView : MonoBehaviour, IPunObservable
{
    [SerializeField]
    bool m_SynchronizeVelocity = true;
    [SerializeField]
    public bool m_SynchronizeAngularVelocity = true;

    Rigidbody2D m_Body;

    void Awake()
    {
        m_Body = GetComponent<Rigidbody2D>();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            if (m_SynchronizeVelocity)
            {
                stream.SendNext(m_Body.velocity);
            }

            if (m_SynchronizeAngularVelocity)
            {
                stream.SendNext(m_Body.angularVelocity);
            }
        }
        else
        {
            // Reads must match writes in order and count, so both ends need the same two flags;
            // otherwise a value lands in the wrong field or its cast fails.
            if (m_SynchronizeVelocity)
            {
                m_Body.velocity = (Vector2)stream.ReceiveNext();
            }

            if (m_SynchronizeAngularVelocity)
            {
                m_Body.angularVelocity = (float)stream.ReceiveNext();
            } 
        }       
    }
}
