/*
 * Keeps multiplayer state alive across scene loads. StartMultiplayer marks it, the Selecter and
 * the SquadronManager as persistent, and ExitMultiplayer destroys all three. Camp and user data
 * cached on it are applied once when the next scene loads, then cleared. Once a camp has loaded,
 * every building is refreshed every 10 seconds. A ping every 240 seconds checks the client version
 * and advances plane and seaplane ranks whose upgrade time has passed.
 */
using Rewired.Utils;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
public class Multiplayer : MonoBehaviour {
    private static Multiplayer _Instance;
    public static int OverrideUser = 0;
    public int[] WillHaveBuildings;
    public int[] HasBuildings;
    public int[] ExistingBuildingsCount;

    public UserRequest UserData;
    public CampRequest CampData;

    public static int CallCount;
    /**
     * Instance accessor
     */
    public static Multiplayer Instance {
		get {
			if (_Instance == null) {
				_Instance = FindObjectOfType<Multiplayer>();
			}
			return _Instance;
		}
	}
    /**
     * Listen for OnUserDataRefresh
     */
    public delegate void OnUserDataRefreshEventHandler(UserRequest userItem);

    /**
     * Triggerd when the userdata is refreshed
     */
    public event OnUserDataRefreshEventHandler UserDataRefresh;
    /**
     * Dispatch OnUserDataRefresh
     */
    public virtual void OnUserDataRefresh(UserRequest userItem) {
        if (UserDataRefresh != null) {
            UserDataRefresh(userItem);
        }
    }


    public GameObject AttackManagerPrefab;
    public GameObject ReplayManagerPrefab;
    public Vector3 CameraPosition = new Vector3(8.897f, 3.102f, -10f);
    public int MainBuildingLevel = -1;

    /// <summary>
    /// Index is the story level minus 1; the value is the main building level it needs.
    /// </summary>
    public int[] MainBuildingLevelForStoryModeLevel = new int[] { 0, 0, 1, 1, 2, 3, 4, 5, 6, 7 };

    // Use this for initialization
    private void Start () {
        // The first ping waits 240 seconds, then repeats at that interval.
        InvokeRepeating("ping", 240, 240);
	}
	
	// Update is called once per frame
	public void Update () {
        if(Application.loadedLevelName == "Hangar" && InputMine.IsBackPressed())
        {
            Debug.LogError("quitting update multiplayer");
            MyInputManager.QuitPressed();
        }
	}

    public void ping()
    {
        NetworkAdapter.Instance.PingServer(UserManager.Instance.User.Id, null, error=> {
            // The server error "UPDATE" shows the version overlay.
            if(error == "UPDATE")
            {
                VersionChecker.Instance.ShowOverlay();
            }
        });
        RecalculateLevel();
    }
    public void RecalculateLevel()
    {
        if(UserManager.Instance.User.Id <= 0)
        {
            return;
        }

        // A plane upgrade has finished when its start time plus the upgrade time for the current
        // rank (rank 1 reads index 0) is before server now. The rank then rises by one and the
        // start is cleared to MinValue.
        if (UserManager.Instance.User.planebegin != DateTime.MinValue && UserManager.Instance.User.planebegin.AddSeconds(ServerCaller.Instance.airplaneInfo.upgradetime[UserManager.Instance.User.planerank - 1]) < ServerCaller.Instance.GetNow())
        {
            UserManager.Instance.User.planebegin = DateTime.MinValue;
            UserManager.Instance.User.planerank++;
        }
        if (UserManager.Instance.User.seaplanebegin != DateTime.MinValue && UserManager.Instance.User.seaplanebegin.AddSeconds(ServerCaller.Instance.seaplaneInfo.upgradetime[UserManager.Instance.User.seaplanerank - 1]) < ServerCaller.Instance.GetNow())
        {
            UserManager.Instance.User.seaplanebegin = DateTime.MinValue;
            UserManager.Instance.User.seaplanerank++;
        }
    }

    void OnLevelWasLoaded(int level)
    {
        i18n.i.TranslateScene(true);

        if (CampManager.Instance != null)
        {
            CampManager.Instance.CampLoaded += OnCampLoaded;
            // A cached camp is generated once and then dropped, so later loads fetch the camp
            // through LoadCamp.
            if (CampData != null)
            {
                CampManager.Instance.GenerateCamp(CampData);
                CampData = null;
            }
            else
            {
                CampManager.Instance.LoadCamp();
            }
        }
        if (UserManager.Instance != null && UserData != null)
        {
            UserManager.Instance.FromUserItem(UserData);
            OnUserDataRefresh(UserData);
            UserData = null;
        }
    }

    void OnCampLoaded()
    {
        if (CampManager.Instance != null && Builder.Instance != null)
        {
            Debug.Log("There is a builder, let's start building");
            Builder.Instance.Build();
        }

        // Runs again on every camp load; the first refresh follows 0.1 seconds after loading.
        InvokeRepeating("RefreshData", 0.1f, 10f);
    }

    void RefreshData()
    {
        foreach (MultiplayerBuilding building in FindObjectsOfType<MultiplayerBuilding>())
        {
            building.RefreshData();
        }
    }
    /**
    * Attack another user
    */
    public void AttackUser(UserRequest user, CampRequest camp, int skip = 0)
    {
        GameObject managerObject = Instantiate(Multiplayer.Instance.AttackManagerPrefab);
        AttackManager manager = managerObject.GetComponent<AttackManager>();
        manager.JsonDefender = user;
        manager.JsonCamp = camp;
        // Skip is static, so it applies to whichever attack manager runs next.
        AttackManager.Skip = skip;



        // Both managers must persist, or the scene load below would destroy them.
        DontDestroyOnLoad(AttackManager.Instance.gameObject);
        DontDestroyOnLoad(SquadronManager.Instance.gameObject);

        SceneManager.LoadScene("MultiplayerMain");
    }
    /**
     * Build a new building of a given type
     */
    public void GoToBuildScreen() {

        if(CampManager.Instance == null)
        {
            Debug.LogError("Can't go to build screen, not in camp");
            return;
        }
        // Counts per building type by casting each index to the enum, so counts match types only
        // while the enum values run from 0 with no gaps.
        Instance.ExistingBuildingsCount = new int[System.Enum.GetNames(typeof(BuildingItem.types)).Length];
        for (int i = 0; i < Instance.ExistingBuildingsCount.Length; i++)
        {
            Instance.ExistingBuildingsCount[i] = CampManager.Instance.GetBuildingsWithType((BuildingItem.types)i).Count;
        }
        // The next scene's UserManager loads the user from the device, so the camp's gold, oil and
        // diamonds are saved there first.
        UserManager.Instance.SaveUser(false);

        SceneManager.LoadScene("MultiplayerBuild");
    }
    /**
     * Check if gived level can be played
     */
    public bool CanPlayPractiseModeLevel (int level)
    {
        // -1 means the main building level is unknown; then every level is allowed.
        if (MainBuildingLevel == -1)
        {
            return true;
        }
        // Example: level 5 reads index 4, which needs main building level 2.
        return MainBuildingLevel >= MainBuildingLevelForStoryModeLevel[level - 1];
    }

    public int RequiredMainBuildingLevel(int singleplayerLevel)
    {
        return MainBuildingLevelForStoryModeLevel[singleplayerLevel - 1];
    }

    public void StartMultiplayer()
    {
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(Selecter.Instance.gameObject);
        DontDestroyOnLoad(SquadronManager.Instance.gameObject);
    }

    /**
     * Exit multiplayer
     */
    public void ExitMultiplayer(string Scene = "MultiplayerLoader") {
        // Destroys before the scene load so that the new scene finds none of these persistent
        // objects.
        DestroyImmediate(gameObject);
        DestroyImmediate(Selecter.Instance.gameObject);
        DestroyImmediate(SquadronManager.Instance.gameObject);

        SceneManager.LoadScene(Scene);
    }

    void OnApplicationPause(bool paused)
    {
        Debug.LogError("ApplicationPause Multiplayer.cs:" + paused + " level:" + Application.loadedLevelName);
        // Resuming the app while on the loader scene resets multiplayer through ExitMultiplayer.
        if(!paused && Application.loadedLevelName == "MultiplayerLoader")
        {
            ExitMultiplayer();
        }
    }
}
