using System;
using UnityEngine;

/// <summary>
/// Base of every camp building. Its BuildingModel holds the server data; the building follows the
/// model's state, level and position, shows the model of its level and reports to the server and
/// to CampManager when its build, upgrade or demolition time has passed.
/// </summary>
public class MultiplayerBuilding : MonoBehaviour
{
    /// <summary>
    /// One model per level from level 1; level 0 shows the first one and levels past the end the
    /// last one.
    /// </summary>
    public GameObject[] LevelPrefabs;

    // Footprint in raster units; Data.Units is its bottom left cell.
    public int Width = 1;
    public int Height = 1;

    public BuildingModel Data { get; private set; }

    /// <summary>
    /// The child that shows the building at its current level.
    /// </summary>
    public GameObject LevelPrefab { get; private set; }

    // Set while a done request is on its way, so the next refresh does not send it again.
    private bool Reporting;

    protected virtual void Awake()
    {
        Data = GetComponent<BuildingModel>();
        Data.OnStateChange += OnStateChange;
        Data.OnLevelChange += OnLevelChange;
        Data.OnUnitsChange += OnUnitsChange;

        // A ghost never gets a level, so the level 0 model is shown from the start.
        ShowLevel();
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Called once Data is filled. Data.Flipped comes from the server while Flip toggles it, so it
    /// is cleared and the building flipped once.
    /// </summary>
    public virtual void Initialize()
    {
        if (Data.Flipped)
        {
            Data.Flipped = false;
            Flip();
        }

        if (Data.State == BuildingItem.status.Ghost)
        {
            gameObject.AddComponent<GhostMover>();
        }
    }

    protected virtual void OnStateChange()
    {
    }

    protected virtual void OnLevelChange()
    {
        ShowLevel();
    }

    private void OnUnitsChange()
    {
        // Keeps its own z, so a ghost or a dragged building stays in front.
        transform.position = new Vector3(MultiplayerSettings.RasterToUnit(Data.Units[0]), MultiplayerSettings.RasterToUnit(Data.Units[1]), transform.position.z);
    }

    private void ShowLevel()
    {
        if (LevelPrefab != null)
            Destroy(LevelPrefab);

        LevelPrefab = null;
        if (LevelPrefabs == null || LevelPrefabs.Length == 0)
            return;

        LevelPrefab = Instantiate(LevelPrefabs[Mathf.Max(0, Mathf.Min(Data.Level - 1, LevelPrefabs.Length - 1))]);
        LevelPrefab.transform.parent = transform;
        LevelPrefab.transform.localPosition = Vector3.zero;
        ShowFlip();
    }

    /// <summary>
    /// Mirrors the level model about the middle of the footprint, so it stays on its cells.
    /// </summary>
    private void ShowFlip()
    {
        Vector3 scale = LevelPrefab.transform.localScale;
        scale.x = Data.Flipped ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        LevelPrefab.transform.localScale = scale;
        LevelPrefab.transform.localPosition = new Vector3(Data.Flipped ? MultiplayerSettings.RasterToUnit(Width) : 0f, 0f, 0f);
    }

    /// <summary>
    /// Turns the building round; with post the new facing is sent to the server. A ghost has no id
    /// yet and is never posted.
    /// </summary>
    public virtual void Flip(bool post = false)
    {
        Data.Flipped = !Data.Flipped;
        if (LevelPrefab != null)
            ShowFlip();

        if (post && Data.State != BuildingItem.status.Ghost)
        {
            NetworkAdapter.Instance.PositionBuilding(UserManager.Instance.User.Id, Data, null, delegate (string Error)
            {
                Debug.LogError("Error flipping building:" + Error);
            });
        }
    }

    /// <summary>
    /// On allowed terrain and overlapping no other building.
    /// </summary>
    public bool IsAtAvailablePosition()
    {
        return AllowedTerrain.Instance.IsAtAllowedTerrain(Data.Units[0], Data.Units[1], Width, Height)
            && MoveableBuilding.HasCollision(this, Data.Units[0], Data.Units[1], Width, Height) == null;
    }

    /// <summary>
    /// Once the time of a build, upgrade or demolition has passed, tells the server and applies its
    /// answer. Only one's own camp is reported, not a camp under attack.
    /// </summary>
    public virtual void RefreshData()
    {
        if (Reporting || CampManager.Instance.Mode != CampManager.Modes.Design)
            return;

        // Same count as BuildingProgressbar: the state length minus the whole seconds since its start.
        int remainingSeconds = Data.GetRemainingBuildTime(-1) - (int)Math.Floor(ServerCaller.Instance.GetNow().Subtract(Data.StateStart).TotalSeconds);
        if (remainingSeconds > 0)
            return;

        int userId = UserManager.Instance.User.Id;
        if (Data.State == BuildingItem.status.Building)
        {
            Reporting = true;
            NetworkAdapter.Instance.SendDoneBuilding(userId, Data.Id, delegate (DoneUpgradingRequest request)
            {
                OnDone(request);
                CampManager.Instance.BuildingFinished(this);
            }, OnDoneError);
        }
        else if (Data.State == BuildingItem.status.Upgrading)
        {
            Reporting = true;
            NetworkAdapter.Instance.SendDoneUpgrading(userId, Data.Id, OnDone, OnDoneError);
        }
        else if (Data.State == BuildingItem.status.Demolishing)
        {
            Reporting = true;
            NetworkAdapter.Instance.SendDoneDemolishing(userId, Data.Id, delegate (DoneDemolishingRequest request)
            {
                User user = UserManager.Instance.User;
                user.MaxGold = request.maxgold;
                user.MaxOil = request.maxoil;
                user.Xp = request.xp;
                user.Diamonds = request.diamonds;

                Selecter.Instance.Deselect(GetComponent<SelectableBuilding>());
                // Gone before the listeners hear of it: the camp tutorial counts the trees left.
                DestroyImmediate(gameObject);
                CampManager.Instance.BuildingRemoved(Data.Type);
            }, OnDoneError);
        }
    }

    /// <summary>
    /// A finished build or upgrade: the building is at work again at the server's level. The state
    /// is set before the level, so the level's handlers see the building at work.
    /// </summary>
    private void OnDone(DoneUpgradingRequest request)
    {
        Reporting = false;
        User user = UserManager.Instance.User;
        user.MaxGold = request.maxgold;
        user.MaxOil = request.maxoil;
        user.Xp = request.xp;
        user.MaxPlanesCapacity = request.maxPlanes;

        Data.StateStart = request.state_start;
        Data.StateEndInSeconds = 0;
        Data.State = BuildingItem.status.Mining;
        Data.Level = request.level;

        // The menu of a selected building still offers the speed-up, so the selection is dropped.
        Selecter.Instance.Deselect(GetComponent<SelectableBuilding>());
    }

    private void OnDoneError(string Error)
    {
        // The next refresh tries again.
        Reporting = false;
        Debug.LogError("Error reporting done building:" + Error);
    }

    public void SpawnResourcesFountain()
    {
        GameObject fountain = Instantiate(Data.Type == BuildingItem.types.OilWell ? CampManager.Instance.OilFountain : CampManager.Instance.GoldFountain);
        Vector3 center = GetCenter();
        fountain.transform.position = new Vector3(center.x, center.y, -1f);
        Destroy(fountain, 3f);
    }

    public BuildingItem.types GetBuildingType()
    {
        return Data.Type;
    }

    public virtual DamageableBuilding GetDamageableBuilding()
    {
        return GetComponent<DamageableBuilding>();
    }

    public Vector3 GetCenter()
    {
        return transform.position + new Vector3(MultiplayerSettings.RasterToUnit(Width) / 2f, MultiplayerSettings.RasterToUnit(Height) / 2f, 0f);
    }

    public Vector3 GetLeft()
    {
        return transform.position;
    }

    public Vector3 GetRight()
    {
        return transform.position + new Vector3(MultiplayerSettings.RasterToUnit(Width), 0f, 0f);
    }

    /// <summary>
    /// Top edge above the building's own position, in units.
    /// </summary>
    public float GetTop()
    {
        return MultiplayerSettings.RasterToUnit(Height);
    }

    /// <summary>
    /// Bottom edge above the building's own position, in units: the position is the bottom.
    /// </summary>
    public float GetBottom()
    {
        return 0f;
    }
}
