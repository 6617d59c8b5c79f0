/*
 * Tracks airplanes parked on this building. AssignAirplane spawns a sprite child placed in a row,
 * adds its space to a running total, and shows completedImage once that total reaches
 * Data.GetCapacity(-1). Empty destroys those children and resets both counters.
 */
using UnityEngine;

public class AirField : MultiplayerBuilding {

    public GameObject completedImage;

    private int spaceCount = 0;
    private int AirplaneCount = 0;

    public void AssignAirplane(PlaneType Type, int space) {
        GameObject newPlane = new GameObject("Airplane", new System.Type[] { typeof(SpriteRenderer) });
        newPlane.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(Type.ToString() + "256");

        float PlaneScale = 0.5f;
        float YOffset = 0.3f;
        float YSpace = 0.01f;

        newPlane.transform.localScale = Vector3.one * PlaneScale;
        newPlane.transform.parent = this.transform;
        // Each plane sits 0.433 further along x and 0.01 lower in z than the one before; for
        // example, the third plane (AirplaneCount 2) lands at x 1.546, z 0.08.
        newPlane.transform.localPosition = new Vector3(0.68f + 0.433f * AirplaneCount, YOffset, 0.1f - YSpace * AirplaneCount);
        newPlane.name = "Airplane";

        // Only spaceCount is checked against capacity; AirplaneCount only drives the layout.
        spaceCount += space;
        AirplaneCount++;

        if (IsFull()) {
            completedImage.SetActive(true);
        }
    }

    public bool IsFull() { //after we add an airplane, it will check if the field is full
        return spaceCount >= Data.GetCapacity(-1);
    }

    public bool CheckWontFit(int space) { //before we add a troop, it will check if the troop will fit
        // The strict > means a troop that exactly fills the remaining capacity still fits.
        return spaceCount + space > Data.GetCapacity(-1);
    }

    public int GetUsedSpace()
    {
        return spaceCount;
    }

    public void Empty() {
        completedImage.SetActive(false);

        foreach (Transform airplane in transform)
        {
            // The name filter lets other children survive the cleanup.
            if (airplane.name == "Airplane")
                Destroy(airplane.gameObject);
        }

        AirplaneCount = 0;

        this.spaceCount = 0;
    }
}
