using UnityEngine;


public class ClickAndDrag : Photon.MonoBehaviour
{
    private Vector3 camOnPress;
    private bool following;

    private float factor = -0.1f; // hardcoded factor to adjust the sensitivity of dragging. hacky.

    void Update()
    {
        // Only the owner moves the object; others get its position from the owner.
        if (!this.photonView.isMine)
        {
            return;
        }

        InputToEvent etoe = Camera.main.GetComponent<InputToEvent>();
        if (etoe == null)
        {
            return;
        }

        if (!following)
        {
            // if this is not yet following the player, it might start this now. to do that, it must be hit.
            if (etoe.Dragging)
            {
                // The object's position when the drag starts, despite the name.
                camOnPress = this.transform.position;
                following = true;
            }
        }
        else
        {
            if (etoe.Dragging)
            {
                // Drag x and y map to world X and Z. Since the factor is negative, a drag of (100,
                // 50) puts the target (10, 0, 5) from the start.
                Vector3 newPos = camOnPress - new Vector3(etoe.DragVector.x, 0, etoe.DragVector.y)*this.factor;
                // Eases toward the target rather than snapping.
                this.transform.position = Vector3.Lerp(this.transform.position, newPos, Time.deltaTime*0.5f);

            }
            else
            {
                camOnPress = Vector3.zero;
                following = false;
            }
        }

    }
}
