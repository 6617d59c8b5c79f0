/*
 * Turns the child FuelPin like a gauge needle to show a fuel fraction.
 */
using UnityEngine;

public class FuelDisplay : MonoBehaviour {
    private GameObject pPin;
    private GameObject Pin
    {
        get
        {
            if (pPin == null)
            {
                pPin = transform.Find("FuelPin").gameObject;
            }
            return pPin;
        }
    }

    float FullRotation = -3f;
    float EmptyRotation = -177f;

    public void SetPin(float factor)
    {
        float RotateAmount = Mathf.Abs(FullRotation - EmptyRotation);
        Vector3 newRotation = Pin.transform.rotation.eulerAngles;
        // Over the 174 degree sweep, factor 0.5 gives -177 + 87 = -90, and factor 1 gives -3.
        newRotation.z = EmptyRotation + (RotateAmount * factor);
        // Values below empty are clamped; values above full are not.
        newRotation.z = newRotation.z < EmptyRotation ? EmptyRotation : newRotation.z;
        Pin.transform.rotation = Quaternion.Euler(newRotation);
    }
}
