/*
 * Runs a resource mine whose yield grows with the time since Data.StateStart, read from the server
 * clock, and stops at a capacity limit. Start wires the marker click to GatherResources. The
 * periodic RefreshData shows the marker once more than 10 units are waiting, and switches it to
 * its full look at the cap. Gathering credits gold or oil locally, restarts the timer and asks the
 * server. OnServerGatherResources then overwrites the start time and both totals with the server's
 * values.
 */
using UnityEngine;

/**
 * Miner that mines resources
 * Monobehaviour
 */
public class Miner : MultiplayerBuilding
{
    public event System.Action OnGatherResources = () => { };

    /**
     * Amount of the resource the mine has mined
     */
    public int AmountMined;

    public ResourceMarker ResourceMarker;

    public GameObject AmountLabel;

    public GameObject Fountain;

    private bool ForceMarker;

    /**
     * Array of the amount of recources mined when at a certain level
     * Level is index
     */
    public int[] ProductionEachHour {
        get {
            return Data.ProductionEachHour;
        }
    }
    /**
     * Array of the amount of resource till mine is full
     * Level is index
     */
    public int[] MaxAmountToMine {
        get {
            return Data.MaxAmountToMine;
        }
    }


    /**
	 * Start is called once before Update()
	 */
    protected override void Start()
    {
	    base.Start();
		ResourceMarker.Click += GatherResources;
        ResourceMarker.gameObject.SetActive(false);
        // Holds whole seconds since the state began, not a resource amount.
        AmountMined = (int) ServerCaller.Instance.GetNow().Subtract(Data.StateStart).TotalSeconds;
	}


	/**
	 * Click on the marker to gather the resources
	 */
	public void GatherResources()
    {
		// Gathering does nothing outside the Mining state, so a marker clicked during other states
		// adds nothing.
		if (Data.State != BuildingItem.status.Mining)
        {
			return;
		}
        ForceMarker = false;

        GameObject label = Instantiate(AmountLabel, ResourceMarker.transform.position - new Vector3(0, 0.3f, 0.01f), new Quaternion(0, 0, 0, 0));
        label.GetComponent<PointsText>().SetText("+" + GetAmountMined());
        label.GetComponent<PointsText>().SetColor(new Color(1, 1, 1));
        SpawnResourcesFountain();

        if (Data.Type == BuildingItem.types.GoldMine)
        {
            // The amount is credited before StateStart is reset below; resetting first would make
            // GetAmountMined return 0.
            UserManager.Instance.User.Gold += GetAmountMined();
        }
        else if (Data.Type == BuildingItem.types.OilWell)
        {
            UserManager.Instance.User.Oil += GetAmountMined();
        }

        ResourceMarker.gameObject.SetActive(false);

		Data.StateStart = ServerCaller.Instance.GetNow();
        Data.StateEndInSeconds = 0;

		NetworkAdapter.Instance.GatherResources(UserManager.Instance.User.Id, Data.Id,
			OnServerGatherResources,
			error => {
				Debug.LogError("Error gathering resources:" + error);
			}
        );
        OnGatherResources();
    }

    /// <summary>
    /// Server values replace the local guesses, so any local difference in gold, oil or start time
    /// is discarded.
    /// </summary>
    public void OnServerGatherResources(GatherRequest request)
    {
        Data.StateStart = request.state_start;
        Data.StateEndInSeconds = 0;
        UserManager.Instance.User.Gold = request.gold;
        UserManager.Instance.User.Oil = request.oil;
    }

    public override void RefreshData()
    {
        // Marker updates are skipped while an attack is running.
        if (AttackManager.Instance != null)
        {
            return;
        }

        base.RefreshData();

        if (Data.State == BuildingItem.status.Mining)
        {
            // ForceMarker keeps the marker visible even at 10 or less; it stays set until the next
            // gather clears it.
            if (ForceMarker || ShouldShowMarker())
            {
                ResourceMarker.gameObject.SetActive(true);
                if (IsMaxReached(GetAmountMined()))
                {
                    ResourceMarker.ShowFull();
                }
                else
                {
                    ResourceMarker.ShowDefault();
                }
            }
            else
            {
                ResourceMarker.gameObject.SetActive(false);
            }
        }
    }

    public bool ShouldShowMarker()
    {
        return GetAmountMined() > 10;
    }

    /**
     * Amount the miner has mined
     */
    public int GetAmountMined() {
        if (Data == null || Data.Level < 1) {
            return 0;
        }

        // Hours elapsed times the hourly rate, truncated. Example: 90 minutes at 200 per hour
        // gives 1.5 × 200 = 300; with a cap of 250 the result is 250.
        int amount = (int)((ServerCaller.Instance.GetNow().Subtract(Data.StateStart).TotalSeconds / 60 / 60) * GetAmountEachHour());

        if (IsMaxReached(amount))
        {
            return GetMaxAmountToMine();
        }
        else
        {
            return amount;
        }


    }

    public bool IsMaxReached(int amount)
    {
        if (amount >= GetMaxAmountToMine())
        {
            return true;
        }
        return false;
    }

    /**
     * Max amount that can be mined = amount of resourcepoints
     */
    public int GetMaxAmountToMine() {
        // With no data or level below 1 the cap is set very high, while GetAmountMined returns 0
        // in the same case.
        if (Data == null || Data.Level < 1) {
            return 90000000;
        }
        return Data.GetCapacity(-1);
    }
    /**
     * Get Amount mined each hour depeding on the level of the mine
     */
    public float GetAmountEachHour(int over = -1) {
        if (Data == null || Data.Level < 1) {
            return 0;
        }
        int level = Data.Level;
        // A non-default argument picks another level's rate, for example to show the next level.
        if (over != -1) {
            level = over;
        }
        // Levels are 1-based, so level 1 reads index 0; a level past the array length throws.
        return Data.ProductionEachHour[level - 1];
    }

    public float GetTopAmountEachHour() {
        // The last entry is the rate of the highest level.
        return Data.ProductionEachHour[Data.ProductionEachHour.Length-1];
    }

    public void ForceShowMarker()
    {
        ForceMarker = true;
        RefreshData();
    }
}
