using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The attack on another player's camp. Made from Multiplayer.AttackManagerPrefab and kept across
/// the load of MultiplayerMain, where CampManager then shows the defender's camp in Attack mode
/// instead of the player's own. A replay plays its events on it.
/// </summary>
public class AttackManager : MonoBehaviour
{
    /// <summary>
    /// The manager made last: Awake claims it, so it resolves to the one just instantiated.
    /// </summary>
    public static AttackManager Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = FindObjectOfType<AttackManager>();
            return _Instance;
        }
    }
    private static AttackManager _Instance;

    /// <summary>
    /// The skip count that Multiplayer.AttackUser was given with this camp.
    /// </summary>
    public static int Skip;

    public UserRequest JsonDefender;
    public CampRequest JsonCamp;
    public bool replayMode;

    /// <summary>
    /// Raised one frame after the defender's camp is built, so that the buildings have started and
    /// every OnLevelWasLoaded of the load (the replay subscribes in its own) has run.
    /// </summary>
    public event Action OnReady = delegate { };

    // Airplanes in the order they were spawned; an airplane's id is its index here.
    private List<GameObject> Airplanes = new List<GameObject>();

    void Awake()
    {
        // One attack at a time: a manager left from an earlier attack gives way.
        if (_Instance != null && _Instance != this)
            Destroy(_Instance.gameObject);
        _Instance = this;
    }

    void OnLevelWasLoaded(int level)
    {
        if (CampManager.Instance == null)
            return;

        CampManager.Instance.Mode = CampManager.Modes.Attack;
        CampManager.Instance.GenerateCamp(JsonCamp);
        StartCoroutine(Ready());
    }

    private IEnumerator Ready()
    {
        yield return null;
        OnReady();
    }

    /// <summary>
    /// Shows an airplane of the type at its rank's plane (the server's tables, ranks from 1) at x, y.
    /// </summary>
    public void Spawn(MultiplayerAirplaneType type, int rank, float x, float y)
    {
        AirplaneModelInfo info = type == MultiplayerAirplaneType.Seaplane ? ServerCaller.Instance.seaplaneInfo : ServerCaller.Instance.airplaneInfo;
        PlaneType planeType = info.planetype[rank - 1];

        GameObject airplane = new GameObject("Airplane", new Type[] { typeof(SpriteRenderer) });
        airplane.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(planeType.ToString() + "256");
        // In front of the buildings at z 0.
        airplane.transform.position = new Vector3(x, y, -1);
        Airplanes.Add(airplane);
    }

    public void DestroyAirplane(int id)
    {
        if (id < 0 || id >= Airplanes.Count || Airplanes[id] == null)
            return;

        Destroy(Airplanes[id]);
    }

    /// <summary>
    /// The building explodes and goes, with the unit that stands in for it (a tank).
    /// </summary>
    public void DestroyBuilding(int id)
    {
        MultiplayerBuilding building = CampManager.Instance.GetById(id);
        if (building == null)
            return;

        DamageableBuilding damageable = building.GetDamageableBuilding();
        if (damageable != null && damageable.gameObject != building.gameObject)
            Destroy(damageable.gameObject);

        if (building.Data.ExplosionPrefab != null)
            Instantiate(building.Data.ExplosionPrefab, new Vector3(building.GetCenter().x, building.GetCenter().y, -1), Quaternion.identity);
        Destroy(building.gameObject);
    }

    /// <summary>
    /// The defences' guns (cannons and tanks) open fire.
    /// </summary>
    public void BeginCombat()
    {
        foreach (MCannon cannon in FindObjectsOfType<MCannon>())
        {
            cannon.Enable();
        }
        foreach (Tank tank in FindObjectsOfType<Tank>())
        {
            tank.Enable();
        }
    }

    /// <summary>
    /// The guns stop. A replay ends here: both managers go and the player's own camp loads again.
    /// </summary>
    public void EndCombat()
    {
        foreach (MGun gun in FindObjectsOfType<MGun>())
        {
            gun.enabled = false;
        }

        if (replayMode)
        {
            Destroy(ReplayManager.Instance.gameObject);
            Destroy(gameObject);
            SceneManager.LoadScene("MultiplayerMain");
        }
    }
}
