using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSONOld;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The attack on another player's camp. Made from Multiplayer.AttackManagerPrefab and kept across
/// the load of MultiplayerMain, where CampManager then shows the defender's camp in Attack mode
/// instead of the player's own. A replay plays its events on it; otherwise the player's squadrons
/// attack it, each step is recorded as an AttackEvent, and the result goes to the server.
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

    /// <summary>
    /// Where the attack's planes come in, one a second.
    /// </summary>
    public Vector3 SpawnPosition = new Vector3(-2, 7, -1);
    public GameObject AttackAirplanePrefab;

    // The attack under way: its start, the steps recorded, the squadron of each airplane (by id), the
    // airplanes still flying and what the destroyed buildings held.
    private bool Attacking;
    private bool Spawning;
    private float StartTime;
    private List<AttackEvent> Events = new List<AttackEvent>();
    private List<SquadronItem> AirplaneSquadrons = new List<SquadronItem>();
    private int AirplanesLeft;
    private int WonGold;
    private int WonOil;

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

        if (!replayMode)
            StartCoroutine(Attack());
    }

    /// <summary>
    /// The defences open fire and the planes of every squadron come in, one a second.
    /// </summary>
    private IEnumerator Attack()
    {
        Attacking = true;
        Spawning = true;
        StartTime = Time.time;
        AddEvent(AttackEvent.Types.BeginCombat);
        BeginCombat();

        foreach (SquadronItem squadron in SquadronManager.Instance.GetSquadrons())
        {
            // A plane shot down meanwhile leaves its squadron, so the amount is taken first.
            int amount = squadron.amount;
            for (int i = 0; i < amount; i++)
            {
                SpawnAttackAirplane(squadron);
                yield return new WaitForSeconds(1);
            }
        }
        Spawning = false;
    }

    /// <summary>
    /// A plane of the squadron's type at its rank: its body and figures from the server's tables.
    /// </summary>
    private void SpawnAttackAirplane(SquadronItem squadron)
    {
        AirplaneModelInfo info = squadron.airplanetype == MultiplayerAirplaneType.Seaplane ? ServerCaller.Instance.seaplaneInfo : ServerCaller.Instance.airplaneInfo;
        PlaneType planeType = info.planetype[squadron.rank - 1];

        GameObject airplane = Instantiate(AttackAirplanePrefab, SpawnPosition, Quaternion.identity);
        GameObject body = Instantiate(Resources.Load<GameObject>("Planes/" + planeType), SpawnPosition, Quaternion.identity);
        body.transform.parent = airplane.transform;
        PlaneProperties props = body.GetComponent<PlaneProperties>();
        props.Health = info.health[squadron.rank - 1];
        props.Attack = info.attack[squadron.rank - 1];
        props.ShootFormation = info.shootformations[squadron.rank - 1];
        airplane.GetComponent<AttackAirplane>().Id = Airplanes.Count;

        Airplanes.Add(airplane);
        AirplaneSquadrons.Add(squadron);
        AirplanesLeft++;
        AddEvent(AttackEvent.Types.AirplaneSpawned, squadron.airplanetype + ":" + squadron.rank, SpawnPosition);
    }

    /// <summary>
    /// Shot down: the plane is lost to its squadron.
    /// </summary>
    public void AirplaneDestroyed(int id)
    {
        AddEvent(AttackEvent.Types.AirplaneDestroyed, id.ToString(), Airplanes[id].GetComponent<AttackAirplane>().plane.position);
        AirplaneSquadrons[id].amount--;
        AirplanesLeft--;
    }

    /// <summary>
    /// A building took a hit; at no health left it is destroyed, and what it held is won.
    /// </summary>
    public void BuildingHit(MultiplayerBuilding building)
    {
        AddEvent(AttackEvent.Types.BuildingStatus, building.Data.Id + ":" + building.Data.health, building.GetCenter());
        if (building.Data.health > 0)
            return;

        AddEvent(AttackEvent.Types.BuildingDestroyed, building.Data.Id.ToString(), building.GetCenter());
        if (building.Data.Type == BuildingItem.types.GoldStorage)
            WonGold += (int)(building.Data.GetCapacity(-1) * ((float)JsonDefender.gold / JsonDefender.max_gold));
        else if (building.Data.Type == BuildingItem.types.OilStorage)
            WonOil += (int)(building.Data.GetCapacity(-1) * ((float)JsonDefender.oil / JsonDefender.max_oil));
        else if (building.Data.Type == BuildingItem.types.GoldMine)
            WonGold += ((Miner)building).GetAmountMined();
        else if (building.Data.Type == BuildingItem.types.OilWell)
            WonOil += ((Miner)building).GetAmountMined();
        DestroyBuilding(building.Data.Id);
    }

    /// <summary>
    /// What the planes dive at: the nearest building that still stands, or null.
    /// </summary>
    public DamageableBuilding GetNearestBuilding(Vector3 position)
    {
        DamageableBuilding nearest = null;
        foreach (DamageableBuilding building in FindObjectsOfType<DamageableBuilding>())
        {
            if (!building.IsDeath() && (nearest == null || Vector2.Distance(building.GetPosition(), position) < Vector2.Distance(nearest.GetPosition(), position)))
                nearest = building;
        }
        return nearest;
    }

    /// <summary>
    /// The attack ends when its planes are gone or every building is destroyed.
    /// </summary>
    void Update()
    {
        if (!Attacking)
            return;

        bool planesGone = !Spawning && AirplanesLeft == 0;
        bool campDestroyed = GetNearestBuilding(Vector3.zero) == null;
        if (planesGone || campDestroyed)
            Finish(campDestroyed);
    }

    /// <summary>
    /// Sends the result: the won gold and oil, the squadrons left and the events.
    /// </summary>
    private void Finish(bool win)
    {
        Attacking = false;
        AddEvent(AttackEvent.Types.EndCombat);
        EndCombat();

        JSONNode json = new JSONObject();
        json["defender"] = JsonDefender.id.ToString();
        json["win"] = (win ? 1 : 0).ToString();
        json["won_gold"] = WonGold.ToString();
        json["won_oil"] = WonOil.ToString();
        json["squadron"] = MultiplayerSettings.QueueToJson(SquadronManager.Instance.GetSquadrons());
        JSONArray events = new JSONArray();
        foreach (AttackEvent attackEvent in Events)
        {
            JSONNode item = new JSONObject();
            item["seconds"] = new JSONData(attackEvent.Seconds);
            item["type"] = new JSONData((int)attackEvent.Type);
            item["x"] = new JSONData(attackEvent.Position.x);
            item["y"] = new JSONData(attackEvent.Position.y);
            item["data"] = attackEvent.Data;
            events.Add(item);
        }
        json["events"] = events;

        NetworkAdapter.Instance.SendAttackFinish(UserManager.Instance.User.Id, json, OnAttackFinish, delegate (string Error)
        {
            MessageController.Instance.Spawn(Error);
            Invoke("ReturnToCamp", 4f);
        });
    }

    /// <summary>
    /// Shows what was won; the player's new figures are kept on the device and apply in the own camp,
    /// where the player returns.
    /// </summary>
    private void OnAttackFinish(AttackFinishRequest attackFinish)
    {
        Multiplayer.Instance.UserData = attackFinish.user;
        UserManager.Instance.FromUserItem(attackFinish.user);
        UserManager.Instance.SaveUser(false);
        MessageController.Instance.Spawn(string.Format(i18n.i.t("AttackFinished"), attackFinish.won_gold, attackFinish.won_oil));
        Invoke("ReturnToCamp", 4f);
    }

    private void ReturnToCamp()
    {
        Destroy(gameObject);
        SceneManager.LoadScene("MultiplayerMain");
    }

    private void AddEvent(AttackEvent.Types type, string data = "", Vector3 position = new Vector3())
    {
        Events.Add(new AttackEvent(type, Time.time - StartTime, data, position));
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
