/*
 * Builds and runs the player's camp scene. LoadCamp fetches the camp record and GenerateCamp
 * creates one prefab instance per building, fills the shared Multiplayer counters and raises
 * CampLoaded. In design mode, BuildGhost places a ghost and Build validates it, charges the user
 * locally, marks it as building and sends it to the server; OnBuildData or the error callback then
 * settles the result. HasBuildings counts buildings that exist and are not under construction,
 * while WillHaveBuildings counts every created building, ghosts included. The finish, remove and
 * cancel methods and Remove keep the two counters in step. The query helpers scan every
 * MultiplayerBuilding in the scene on each call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Newtonsoft;

public class CampManager : MonoBehaviour
{
    //static access point
    public static CampManager Instance
    {
        // The instance is found lazily and cached. Because Unity objects compare equal to null
        // once destroyed, the first access after that searches the scene again.
        get
        {
            //if there is no instance... 
            if (_Instance == null)
                //Find this instance.
                _Instance = FindObjectOfType<CampManager>();
            return _Instance;
        }
    }
    private static CampManager _Instance;

    /// <summary>
    /// Mode decides which behaviour components CreateBaseBuilding adds, so it must be set before
    /// any building is created; LoadCamp sets it to Design.
    /// </summary>
    public Modes Mode = Modes.Design;
    /// <summary>
    /// Indexed by the integer value of BuildingItem.types, so each prefab's slot must match its
    /// enum value.
    /// </summary>
    public GameObject[] Prefabs;

    public GameObject XpLabelPrefab;

    public GameObject GoldFountain;
    public GameObject OilFountain;

    [Header("Limitting scene")]
    public Transform Sky1;
    /// <summary>
    /// Added to the camera's limits by GenerateCamp once the main building reaches level 3.
    /// </summary>
    public Transform Sky2;

    // Called when the camp has been generated
    public delegate void OnCampLoadedEventHandler();
    public event OnCampLoadedEventHandler CampLoaded;

    /// <summary>
    /// Raised at the end of GenerateCamp, after every building record has been created and
    /// initialized.
    /// </summary>
    public virtual void OnCampLoaded()
    {
        if (CampLoaded != null) {
            CampLoaded();
        }
    }

    /// <summary>
    /// Without a Multiplayer instance the loader scene is opened instead and no refresh handler is
    /// subscribed.
    /// </summary>
    void Awake()
    {
        if (Multiplayer.Instance == null)
        {
            SceneManager.LoadScene("MultiplayerLoader");
            return;
        }

        Multiplayer.Instance.UserDataRefresh += OnUserDataRefresh;
    }

    public enum Modes
    {
        Design,
        Attack
    }

    /// <summary>
    /// Runs only when no AttackManager exists. It fetches the current user's camp and hands the
    /// result to GenerateCamp; on failure it only logs an error.
    /// </summary>
    public void LoadCamp()
    {
        if (AttackManager.Instance == null)
        {
            Mode = Modes.Design;
            NetworkAdapter.Instance.GetCamp(UserManager.Instance.User.Id,
                GenerateCamp,
                delegate(string error)
                {
                    Debug.LogError("Error in getting camp");
                });
        }
    }

    public void GenerateCamp(CampRequest campItem)
    {   
        // Both counters are recreated with one slot per building type before the loop refills
        // them, so a second GenerateCamp starts the counts from zero.
        Multiplayer.Instance.HasBuildings = new int[Enum.GetNames(typeof(BuildingItem.types)).Length];
        Multiplayer.Instance.WillHaveBuildings = new int[Enum.GetNames(typeof(BuildingItem.types)).Length];
        
        MultiplayerBuilding hangarWithHighestLevel = null;
        
        foreach (BuildingItem building in campItem.buildings)
        {
            // Records of type None are skipped, so they create no object and add to neither
            // counter.
            if (building.type == BuildingItem.types.None)
            {
                Debug.LogError("we are getting a type of building None from the database, ignoring it");
                continue;
            }
        
            // Buildings still under construction are left out of HasBuildings until
            // BuildingFinished adds them. CreateBaseBuilding below adds every record to
            // WillHaveBuildings.
            if (building.state != BuildingItem.status.Building)
            {
                Multiplayer.Instance.HasBuildings[(int)building.type]++;
            }
        
            var newBuilding = CreateBaseBuilding(building.type);
            
            // Data is filled from the record before Initialize, so the building sets itself up
            // from the loaded values.
            newBuilding.Data.FromBuildingItem(building);
            newBuilding.Initialize();
        
            // Keeps the hangar with the strictly highest level. With hangars of level 2 and 4, the
            // level-4 one wins in either order.
            if (newBuilding.Data.Type == BuildingItem.types.Hangar)
            {
                if (hangarWithHighestLevel == null || hangarWithHighestLevel.Data.Level < newBuilding.Data.Level)
                {
                    hangarWithHighestLevel = newBuilding;
                }
            }
            else if (newBuilding.Data.Type == BuildingItem.types.MainBuilding)
            {
                // Caching the level here lets GetLevelOfMainBuilding return it without searching
                // the scene.
                Multiplayer.Instance.MainBuildingLevel = newBuilding.Data.Level;
            }
        }

        // Squadron data and allowed airplanes are applied only in design mode. The allowed set
        // follows the highest hangar level and is left unchanged when the camp has no hangar.
        if (Mode == Modes.Design)
        {
            if (campItem.squadrons != null)
            {
                SquadronManager.Instance.SetData(campItem.squadrons);    
            }

            if (hangarWithHighestLevel != null)
            {
                SquadronManager.Instance.SetAllowedAirplanes(hangarWithHighestLevel.Data.Level);   
            }
        }
        
        OnCampLoaded();

        // From main-building level 3, Sky2 is added as an extra camera limit. Array.Resize puts a
        // new array into the local variable only, so the grown array has to be assigned back to
        // cameraLock.Limits before OnZoom is called.
        if (GetLevelOfMainBuilding() >= 3)
        {
            CameraLock cameraLock = MultiplayerCamera.Instance.GetComponent<CameraLock>();
            
            Transform[] currentLimits = cameraLock.Limits;
            Array.Resize(ref currentLimits, currentLimits.Length + 1);
            currentLimits[currentLimits.Length - 1] = Sky2;
            cameraLock.Limits = currentLimits;
            cameraLock.OnZoom();
        }
    }

    /// <summary>
    /// Creates a ghost of the given type at the raster position under the main camera and selects
    /// it. Like every creation, it adds to WillHaveBuildings, which Remove undoes if the ghost is
    /// discarded.
    /// </summary>
    public void BuildGhost(BuildingItem.types Type)
    {
        var newBuilding = CreateBaseBuilding(Type);

        newBuilding.Data.State = BuildingItem.status.Ghost;
        newBuilding.Data.Units = MultiplayerSettings.UnitToRaster(Camera.main.transform.position);
        newBuilding.Initialize();

        Vector3 position = newBuilding.transform.position;
        position.z = -0.001f;
        newBuilding.transform.position = position;
        Selecter.Instance.Select(newBuilding.GetComponent<SelectableBuilding>());
    }

    /// <summary>
    /// Checks run in order: placement, ghost state, a free worker, storage capacity, then current
    /// funds. The first failure shows its message and returns false, leaving the ghost in place.
    /// </summary>
    public bool Build(MultiplayerBuilding building)
    {
        if (!building.IsAtAvailablePosition())
        {
            MessageController.Instance.Spawn(i18n.i.t("Building doesn't fit here", true));
            return false;
        }

        if (building.Data.State != BuildingItem.status.Ghost)
        {
            MessageController.Instance.Spawn(i18n.i.t("Can't build this", true));
            return false;
        }

        if (!CanBuildOrUpgradeOrRemove())
        {
            MessageController.Instance.Spawn(i18n.i.t("Not enough workers", true));
            return false;
        }
        
        // This compares the price with the storage maximum, so a price no storage can hold fails
        // here before the balance is checked.
        if (!HasMoneyToUpgrade(building.Data, -1))
        {
            MessageController.Instance.Spawn(i18n.i.t(building.Data.GetNotEnoughString(), true));
            return false;
        }

        // When the balance falls short, an exchange popup offers the missing amount; a 500-gold
        // price with 300 gold held offers 200. On confirm it calls Confirm on the GhostMover of
        // the selected object.
        if (!building.Data.HasMoneyToUpgrade(UserManager.Instance.User, -1))
        {
            MessageController.Instance.Spawn(i18n.i.t(building.Data.GetNotEnoughString(), true));

            if (building.Data.GetCurrency() == BuildingModelInfo.Currency.Oil)
            {
                PopupManager.Instance.ShowExchangeConfirm(ConfirmExchange.Types.Oil, building.Data.GetPriceToUpgrade(-1) - UserManager.Instance.User.Oil,
                    delegate ()
                    {
                        Selecter.Instance.Active.GetComponent<GhostMover>().Confirm();
                    });
            }
            else
            {
                PopupManager.Instance.ShowExchangeConfirm(ConfirmExchange.Types.Gold, building.Data.GetPriceToUpgrade(-1) - UserManager.Instance.User.Gold,
                    delegate ()
                    {
                        Selecter.Instance.Active.GetComponent<GhostMover>().Confirm();
                    });
            }

            return false;
        }

        // Cost is deducted and the state set locally before the server answers, so the UI reflects
        // it at once; OnBuildData then overwrites with server values, and a failed request undoes both.
        User user = UserManager.Instance.User;
        // The balances are saved, the price is deducted, and the saved values become the amounts
        // paid. With 1000 gold and a 300 price, gold becomes 1000 - 700 = 300, which the error
        // callback adds back.
        int gold = user.Gold, oil = user.Oil, diamonds = user.Diamonds;
        building.Data.DeductPriceToUpgrade(UserManager.Instance.User, -1);
        gold -= user.Gold; oil -= user.Oil; diamonds -= user.Diamonds;

        // The start time and precalculated duration give the building a running timer before the
        // server's values arrive.
        building.Data.StateStart = ServerCaller.Instance.GetNow();
        building.Data.StateEndInSeconds = building.Data.preCalculateBuildTime();
        building.Data.State = BuildingItem.status.Building;
        
        // On error the refund is applied, the selection cleared and the state reset to Ghost
        // before Remove is called, because Remove only destroys ghosts and only then decrements
        // WillHaveBuildings.
        NetworkAdapter.Instance.BuildObject(UserManager.Instance.User.Id, building, OnBuildData, delegate (string Error)
        {
            MessageController.Instance.Spawn(Error);
            user.Gold += gold; user.Oil += oil; user.Diamonds += diamonds;
            Selecter.Instance.Deselect();
            building.Data.State = BuildingItem.status.Ghost;
            Remove(building);
        });
        
        return true;
    }

    /// <summary>
    /// Success callback of BuildObject. It replaces the locally set id and timer with the server's
    /// values and takes the server's gold as the new balance.
    /// </summary>
    public void OnBuildData(MultiplayerBuilding building, BuildRequest buildRequest)
    {
        //Update Gold
        UserManager.Instance.User.Gold = buildRequest.gold;

        //Update Building
        building.Data.Id = buildRequest.buildingid;
        building.Data.StateStart = buildRequest.state_start;
        building.Data.StateEndInSeconds = buildRequest.state_end;
        building.Data.State = BuildingItem.status.Building;

		Selecter.Instance.Deselect();
    }

    public event OnBuildingFinishedEventHandler OnBuildingFinished;

    /// <summary>
    /// Adds the finished building to HasBuildings, which GenerateCamp skipped while it was under
    /// construction, then notifies listeners.
    /// </summary>
    public void BuildingFinished(MultiplayerBuilding Building)
    {
        Multiplayer.Instance.HasBuildings[(int)Building.Data.Type]++;
        
        if (OnBuildingFinished != null) {
            OnBuildingFinished(Building);
        }
    }

    public delegate void OnBuildingFinishedEventHandler(MultiplayerBuilding Building);

    public event OnBuildingRemovedEventHandler OnBuildingRemoved;

    /// <summary>
    /// Removes a completed building from both counters.
    /// </summary>
    public void BuildingRemoved(BuildingItem.types Type)
    {
        Multiplayer.Instance.HasBuildings[(int)Type]--;
        Multiplayer.Instance.WillHaveBuildings[(int)Type]--;
        
        if (OnBuildingRemoved != null) {
            OnBuildingRemoved(Type);
        }
    }

    /// <summary>
    /// Drops only WillHaveBuildings, because a building under construction never entered
    /// HasBuildings. Like BuildingRemoved, it raises OnBuildingRemoved.
    /// </summary>
    public void BuildingCancelled(BuildingItem.types Type)
    {
        Multiplayer.Instance.WillHaveBuildings[(int)Type]--;
        
        if (OnBuildingRemoved != null) {
            OnBuildingRemoved(Type);
        }
    }

    public delegate void OnBuildingRemovedEventHandler(BuildingItem.types Type);

    /// <summary>
    /// Every creation counts toward WillHaveBuildings, ghosts included. In design mode, each
    /// building can be selected and demolished, and all but trees can also be moved and upgraded.
    /// In attack mode, all but trees can take damage.
    /// </summary>
    public MultiplayerBuilding CreateBaseBuilding(BuildingItem.types Type)
    {
        if ((int)Type > Prefabs.Length - 1)
        {
            Debug.LogError("Type number too big for prefab array in CampManager, add prefab to prefab array");
        }

        var newBuilding = Instantiate(Prefabs[(int)Type]).GetComponent<MultiplayerBuilding>();

        Multiplayer.Instance.WillHaveBuildings[(int)Type]++;
        
        if (Mode == Modes.Design)
        {
            newBuilding.gameObject.AddComponent<SelectableBuilding>();
            newBuilding.gameObject.AddComponent<DemolishableBuilding>();

            if (Type != BuildingItem.types.Tree)
            {
                newBuilding.gameObject.AddComponent<MoveableBuilding>();
                newBuilding.gameObject.AddComponent<UpgradableBuilding>();
            }
        }
        else if (Mode == Modes.Attack)
        {
            if (Type != BuildingItem.types.Tree)
            {
                newBuilding.gameObject.AddComponent<DamageableBuilding>();    
            }
        }
        
        return newBuilding;
    }

    public int GetMaxAmountOfGoldStorage()
    {
        return UserManager.Instance.User.MaxGold;
    }

    public int GetMaxAmountOfOilStorage()
    {
        return UserManager.Instance.User.MaxOil;
    }

    /// <summary>
    /// Compares the price in the building's currency with the storage maximum, not the current
    /// balance. A 5000-oil price with MaxOil 4000 returns false. OverrideLevel is passed on
    /// unchanged to GetPriceToUpgrade.
    /// </summary>
    public bool HasMoneyToUpgrade(BuildingModel Data, int OverrideLevel = -1)
    {
        if (Data.GetCurrency() == BuildingModelInfo.Currency.Oil)
        {
            if (Instance.GetMaxAmountOfOilStorage() >= Data.GetPriceToUpgrade(OverrideLevel))
            {
                return true;
            }
        }
        else
        {
            if (Instance.GetMaxAmountOfGoldStorage() >= Data.GetPriceToUpgrade(OverrideLevel))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only ghosts are destroyed and uncounted; a building in any other state is left in place.
    /// </summary>
    public void Remove(MultiplayerBuilding building)
    {
        if (building.Data.State == BuildingItem.status.Ghost)
        {
            Multiplayer.Instance.WillHaveBuildings[(int)building.Data.Type]--;
            
            Destroy(building.gameObject);
        }
    }

    /// <summary>
    /// Returns the first scene building whose id matches, or null when none does.
    /// </summary>
    public MultiplayerBuilding GetById(int id)
    {
        MultiplayerBuilding[] buildings = FindObjectsOfType<MultiplayerBuilding>();
        foreach (MultiplayerBuilding building in buildings)
        {
            if (id == building.Data.Id)
            {
                return building;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps each building whose state appears in States. Listing a state twice adds the matching
    /// buildings twice.
    /// </summary>
    public List<MultiplayerBuilding> GetBuildingsWithStates(BuildingItem.status[] States)
    {
        MultiplayerBuilding[] foundBuildings = FindObjectsOfType<MultiplayerBuilding>();
        List<MultiplayerBuilding> buildingsToReturn = new List<MultiplayerBuilding>();
        foreach (MultiplayerBuilding building in foundBuildings)
        {
            foreach (BuildingItem.status status in States)
            {
                if (status == building.Data.State)
                {
                    buildingsToReturn.Add(building);
                }
            }
        }
        return buildingsToReturn;
    }

    /// <summary>
    /// Ghosts are excluded, so a building not yet placed doesn't count as one of its type.
    /// </summary>
    public List<MultiplayerBuilding> GetBuildingsWithType(BuildingItem.types Type)
    {
        MultiplayerBuilding[] foundBuildings = FindObjectsOfType<MultiplayerBuilding>();
        List<MultiplayerBuilding> buildingsToReturn = new List<MultiplayerBuilding>();
        foreach (MultiplayerBuilding building in foundBuildings)
        {
            if (Type == building.Data.Type 
                && building.Data.State != BuildingItem.status.Ghost)
            {
                buildingsToReturn.Add(building);
            }
        }
        return buildingsToReturn;
    }
    
    /// <summary>
    /// Units[0] is tested against the x bounds and Units[1] against the y bounds, both inclusive. A
    /// building at (5,5) matches the range 5..5 on both axes.
    /// </summary>
    public List<MultiplayerBuilding> GetBuildingOnUnitRange(int minx, int miny, int maxx, int maxy)
    {
        MultiplayerBuilding[] foundBuildings = FindObjectsOfType<MultiplayerBuilding>();
        List<MultiplayerBuilding> buildingsToReturn = new List<MultiplayerBuilding>();
        foreach (MultiplayerBuilding building in foundBuildings)
        {
            if (building.Data.Units[0] >= minx &&
                building.Data.Units[0] <= maxx &&
                building.Data.Units[1] >= miny &&
                building.Data.Units[1] <= maxy)
            {
                buildingsToReturn.Add(building);
            }
        }
        return buildingsToReturn;
    }

    /// <summary>
    /// A worker is free when busy workers are fewer than the user's workers. With 2 workers and one
    /// building upgrading, 1 &lt; 2 allows a new job.
    /// </summary>
    public bool CanBuildOrUpgradeOrRemove()
    {
        return AmountOfBusyWorkers() < UserManager.Instance.User.AmountOfWorkers;
    }

    /// <summary>
    /// Each building in the building, upgrading or demolishing state occupies one worker.
    /// </summary>
    public int AmountOfBusyWorkers()
    {
        return Instance.GetBuildingsWithStates(new[]
        {
            BuildingItem.status.Building,
            BuildingItem.status.Upgrading,
            BuildingItem.status.Demolishing,
        }).Count;
    }

    /// <summary>
    /// A value of -1 marks the cached level as unset. The first call then reads it from the first
    /// non-ghost main building found and stores it for later calls.
    /// </summary>
    public int GetLevelOfMainBuilding()
    {   
        if (Multiplayer.Instance.MainBuildingLevel == -1)
        {
            var building = GetBuildingsWithType(BuildingItem.types.MainBuilding)[0];
            Multiplayer.Instance.MainBuildingLevel = building.Data.Level;
        }

        return Multiplayer.Instance.MainBuildingLevel;
    }

    /// <summary>
    /// Scales a storage's capacity by the user's fill ratio, with the cast truncating the result.
    /// 600 gold of MaxGold 1000 in a storage of capacity 500 gives 500 * 0.6 = 300. Types other
    /// than gold or oil storage return 0.
    /// </summary>
    public int GetStoredResources(BuildingModel data)
    {
        if (data.Type == BuildingItem.types.GoldStorage)
        {
            int max = UserManager.Instance.User.MaxGold;
            float fractionStorage = (float)UserManager.Instance.User.Gold / max;
            return (int)(data.GetCapacity(-1) * fractionStorage);
        }
        if (data.Type == BuildingItem.types.OilStorage)
        {
            int max = UserManager.Instance.User.MaxOil;
            float fractionStorage = (float)UserManager.Instance.User.Oil / max;
            return (int)(data.GetCapacity(-1) * fractionStorage);
        }

        return 0;
    }

    private void OnUserDataRefresh(UserRequest Json)
    {
        return;
    }
}
