/*
 * Rebuilds a row of star objects as children, from a normal or a blue set of prefabs, destroying
 * the ones made before.
 */
using UnityEngine;
using System.Collections.Generic;

public class Stars : MonoBehaviour {

	public GameObject Star;
	public GameObject HalfStar;
    public GameObject Star_Blue;
    public GameObject HalfStar_Blue;

    private List<GameObject> Holder = new List<GameObject>();

	public void ShowStars(int n)
    {
		foreach (GameObject go in Holder)
		{
			Destroy(go);
		}
		// n counts half stars: each step of 2 places a full star and an odd n ends with a half.
		// For example, n = 5 gives full, full, half at x 0, 0.4 and 0.8.
		for (int i = 0; i < n; i += 2) {
			GameObject go;
			if ((n - i) == 1) {
				go= Instantiate(HalfStar);
			}
			else {
				go = Instantiate(Star);
			}
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(i*0.2f, 0, 0f);
			Holder.Add(go);
		}
	}

    /// <summary>
    /// Same layout as ShowStars, using the blue prefabs.
    /// </summary>
    public void ShowStarsBlue(int n)
    {
        foreach (GameObject go in Holder)
        {
            Destroy(go);
        }
        for (int i = 0; i < n; i += 2)
        {
            GameObject go;
            if ((n - i) == 1)
            {
                go = Instantiate(HalfStar_Blue);
            }
            else
            {
                go = Instantiate(Star_Blue);
            }
            go.transform.parent = transform;
            go.transform.localPosition = new Vector3(i * 0.2f, 0, 0f);
            Holder.Add(go);
        }
    }
}
