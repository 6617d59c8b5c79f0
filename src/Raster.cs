using UnityEngine;

//This class kind of generates a raster for the editor
public class Raster : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        //We start creating Raster units and paste them into the right place
        GameObject RasterUnit = transform.GetChild(0).gameObject;

        //Generate them and fill the lines
        for (int x = 0; x > -96; x--) {
            // A 96 by 42 grid; the loops count down, so subtracting x and y places cells toward
            // positive x and y.
            for (int y = 0; y > -42; y--) {
                //Create a single rasterunit
                // Use (MultiplayerSettings.RasterUnitSize/2) to select the correct position
                GameObject ChildRasterUnit = Instantiate(RasterUnit,
                    new Vector3((MultiplayerSettings.RasterUnitSize / 2f) - (x * MultiplayerSettings.RasterUnitSize),
                    (MultiplayerSettings.RasterUnitSize / 2f) - (y * MultiplayerSettings.RasterUnitSize), this.transform.position.z),
                    Quaternion.identity);
                //Parent this gameObject
                ChildRasterUnit.transform.parent = this.transform;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
