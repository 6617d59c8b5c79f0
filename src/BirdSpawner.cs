using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends small groups of birds flying up and away from a point of the camp.
/// </summary>
public class BirdSpawner : MonoBehaviour
{
    private static BirdSpawner _Instance;
    public static BirdSpawner Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = FindObjectOfType<BirdSpawner>();
            return _Instance;
        }
    }

    public GameObject BirdPrefab;
    public float Speed = 1.5f;
    public float LifeTime = 4f;

    private List<Transform> Birds = new List<Transform>();
    private List<Vector3> Velocities = new List<Vector3>();

    /// <summary>
    /// The group flies off to one side, each bird a little behind the one before and at its own
    /// pace; they are gone after LifeTime seconds.
    /// </summary>
    public void SpawnGroup(Vector3 position, int count)
    {
        float side = UnityEngine.Random.value > 0.5f ? 1f : -1f;
        for (int i = 0; i < count; i++)
        {
            GameObject bird = Instantiate(BirdPrefab, position + new Vector3(-side * 0.15f * i, 0.05f * i, 0f), Quaternion.identity);
            Vector3 scale = bird.transform.localScale;
            scale.x = side * Mathf.Abs(scale.x);
            bird.transform.localScale = scale;

            Birds.Add(bird.transform);
            Velocities.Add(new Vector3(side * Speed * (0.8f + 0.4f * UnityEngine.Random.value), Speed * 0.5f, 0f));
            Destroy(bird, LifeTime);
        }
    }

    void Update()
    {
        for (int i = Birds.Count - 1; i >= 0; i--)
        {
            if (Birds[i] == null)
            {
                Birds.RemoveAt(i);
                Velocities.RemoveAt(i);
                continue;
            }
            Birds[i].position += Velocities[i] * Time.deltaTime;
        }
    }
}
