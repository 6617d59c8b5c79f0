/*
 * Moves an object back and forth along a horizontal platform given in raster units. It turns
 * around at either end, on touching a tree building, and sometimes stops for a random pause. Flip
 * mirrors the sprite and tells a damageable component and a "Gun" child to mirror as well.
 */
using UnityEngine;

public class MoveOnPlatform : MonoBehaviour {

    /// <summary>
    /// Entry 0 is the left edge and entry 2 the width, both in raster units.
    /// </summary>
    public int[] platform;

    public bool canPause = true;

    public float Speed = -1;

    public bool addRandomSpeed = true;

    private Vector3 boxSize = Vector3.zero;
    private Vector2 xRange;

    private bool isRandomWaiting = false;

    // Use this for initialization
    void Start () {
        if (addRandomSpeed)
        {
            // Adds 0 to 0.4 to the speed, so with the default -1 the object starts moving left at
            // 0.6 to 1 units per second.
            Speed += Random.value * 0.4f;
        }
        if (platform != null)
        {
            xRange = new Vector2(MultiplayerSettings.RasterToUnit(platform[0]), MultiplayerSettings.RasterToUnit(platform[1]));
        }
    }
	
	// Update is called once per frame
	void Update () {
        // The collider size is read on the first frame and then kept. Soldiers have their collider
        // turned off after it is measured.
        if (boxSize == Vector3.zero)
        {
            boxSize = GetComponent<BoxCollider2D>().bounds.size;
            if (gameObject.name.ToLower().StartsWith("soldier"))
            {
                GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        if (platform == null)
        {
            return;
        }
        if (isRandomWaiting)
        {
            return;
        }
        // About one frame in a thousand starts a pause of 0.5 to 2.5 seconds, ended by
        // StopRandomWait.
        if (canPause && Random.value < 0.001)
        {
            isRandomWaiting = true;
            Invoke("StopRandomWait", 0.5f + Random.value * 2);
            return;
        }

        // Each edge is checked only while moving toward it, so the object cannot flip twice in a
        // row at one edge.
        if (Speed < 0 && transform.position.x - boxSize.x < MultiplayerSettings.RasterToUnit(platform[0]))
        {
            Flip();
        }
        else if (Speed > 0 && transform.position.x + boxSize.x > MultiplayerSettings.RasterToUnit(platform[0] + platform[2]))
        {
            Flip();
        }
        transform.Translate(new Vector3(Speed * Time.deltaTime, 0, 0));
    }

    void Flip()
    {
        Speed *= -1;
        Vector3 flip = transform.localScale;
        flip.x *= -1;
        transform.localScale = flip;

        Vector3 localPosition = transform.localPosition;
        // Shifts the object by its box width in the direction of the new facing, after mirroring
        // the scale.
        localPosition.x -= boxSize.x * flip.x;

        transform.localPosition = localPosition;
        if (GetComponent<DamageableBuilding>() != null)
        {
            GetComponent<DamageableBuilding>().Flip();
        }
        foreach (Transform child in transform)
        {
            if (child.name == "Gun")
            {
                child.GetComponent<MGun>().FlipAngles();
            }
        }
    }

    void StopRandomWait()
    {
        isRandomWaiting = false;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Only colliders on layer 0 whose parent holds a Tree building make the object turn
        // around.
        if (collision.gameObject.layer != 0)
        {
            return;
        }
        Transform t = collision.gameObject.transform.parent;
        if(t != null)
        {
            BuildingModel m = t.GetComponent<BuildingModel>();
            if (m != null && m.Type == BuildingItem.types.Tree)
            {
                Flip();
            }
        }
    }
}
