/*
 * Finds a transform by exact name anywhere in a hierarchy, including inactive children and the
 * root itself.
 */
using UnityEngine;

public class Helper
{
    public static Transform FindInChild(Transform go, string name)
    {
        foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) {
            if (t.name == name) {
                return t;
            }
        }
        // Null when nothing matches.
        return null;
    }
}
