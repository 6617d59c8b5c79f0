/*
 * Unity component for one placed building. FromBuildingItem copies in the per-instance values, and
 * the level-dependent figures (price, build time, health, capacity, upgrade requirement) are
 * looked up in the per-type arrays of ServerCaller.Instance.buildingData[Type]. Most lookups map
 * level L to index L-1, clamped to the last entry, so Type must be set before any of them run.
 * Setting State, Level or Units raises the matching change event. The training queue is not stored
 * here but is read and written through SquadronManager by Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class BuildingModel : MonoBehaviour
{

    //attributes
    private BuildingItem.status _State;
    public BuildingItem.status State
    {
        get
        {
            return _State;
        }
        set
        {
            _State = value;
            this.OnStateChange();
        }
    }
    /// <summary>
    /// Starts with an empty delegate so the setters can raise it without a null check; it fires on
    /// every set, even when the value is unchanged.
    /// </summary>
    public event Action OnStateChange = delegate { };

    public int Id;
    public string Name;
    public string Description;
    public BuildingItem.types Type;
    /// <summary>
    /// Length in seconds of the current state, counted from StateStart; elapsed time is subtracted
    /// by the callers, not here.
    /// </summary>
    public int StateEndInSeconds;
 
    private int _Level;
    public DateTime StateStart = DateTime.UtcNow;

    public int[] Price
    {
        get
        {
            return info.price;
        }
    }

    public BuildingModelInfo.Currency GetCurrency()
    {
        return info.currency;
    }

    public event Action OnLevelChange = delegate { };
    public int Level
    {
        get
        {
            return _Level;
        }
        set
        {
            _Level = value;
            this.OnLevelChange();
        }
    }
    public bool Flipped;

    //possition
    protected int[] _Units = new int[2];
    public int[] Units
    {
        get
        {
            return this._Units;
        }
        set
        {
            this._Units = value;
            this.OnUnitsChange();
        }
    }
    public event Action OnUnitsChange = delegate { };

    //assets
    public GameObject ExplosionPrefab;

    //hanger
    public List<HangarTrainingQueue> Queue
    {
        get
        {
            // Keyed by Id, so Id must be assigned before Queue is read or set.
            return SquadronManager.Instance.getTrainingQueue(Id);
        }
        set
        {
            SquadronManager.Instance.setTrainingQueueForBuilding(Id, value);
        }
    }
    


    public int prize;

    public BuildingItem.prizeType prizetype;

    public int health;

    
    public int[] MaxHealth
    {
        get
        {
            return info.maxHealth;
        }
    }
    public int[] MaxAllowedPerLevel
    {
        get
        {
            return info.maxAllowedPerLevel;
        }
    }

    public int GetMaxAllowedForMainBuilding(int lvl)
    {
        // Levels 0 and 1 both read index 0; level 5 with a three-entry table reads index 2.
        int lvlindex = Mathf.Max(lvl - 1, 0);
        return info.maxAllowedPerLevel[Mathf.Min(lvlindex, info.maxAllowedPerLevel.Length - 1)];
    }

    //funcs
    public int GetRemainingBuildTime(int level = -1)
    {
        // Ignores its parameter and returns the whole state duration; GetDiamondsToFinishUpgrade
        // and the progress bar subtract the elapsed seconds themselves.
        return StateEndInSeconds;
    }
    public int GetBuildTime(int over = -1)
    {
        int lvl = this.Level;

        if (over != -1)
            lvl = over;

        // Level 1 gives index 0; level 0 gives Min(-1, …) = -1, raised to 0; level 10 with four
        // entries gives 3.
        lvl = Mathf.Max(0, Mathf.Min(lvl - 1, info.buildTime.Length - 1));

        return info.buildTime[lvl];
    }

    public int GetRequiredMainBuildingForUpgrade(int OverrideLevel = -1)
    {
        int lvl = OverrideLevel;
        // Any value below 1, including the default -1, reads the first entry; the current Level is
        // not consulted.
        if (lvl < 1)
            lvl = 1;
        lvl--;
        return info.requiredLevelToUpgrade[Mathf.Min(lvl, info.requiredLevelToUpgrade.Length - 1)];
    }

    public int GetPrice(int OverrideLevel = -1)
    {
        //cheat engine
        if (MultiplayerSettings.EverythingFree)
            return 0;

        // Level L reads Price[L-1]; levels past the table reuse its last price.
        if (OverrideLevel != -1)
            return Price[Mathf.Min(OverrideLevel - 1, Price.Length - 1)];
        return Price[Mathf.Min(this.Level - 1, Price.Length - 1)];
    }
    public int GetPriceToUpgrade(int OverrideLevel = -1)
    {
        if (OverrideLevel != -1)
            return GetPrice(OverrideLevel + 1);

        return GetPrice(this.Level + 1);
    }
    public bool IsMaxUpgraded()
    {
        // There is one price per level, so a level equal to the table length has no further
        // upgrade.
        if (info.price.Length == this.Level)
            return true;


        return false;
    }

    

    private static string NOTENOUGHGOLD = "Not enough gold";
    private static string NOTENOUGHOIL = "Not enough oil";
    private static string NOTENOUGHDIAMONDS = "Not enough diamonds";

    public string GetNotEnoughString()
    {
        // Oil currency takes precedence, then WorkHouse pays in diamonds, otherwise gold;
        // HasMoneyToUpgrade and DeductPriceToUpgrade test in the same order, so the message
        // matches the check.
        if (GetCurrency() == BuildingModelInfo.Currency.Oil)
            return NOTENOUGHOIL;

        if(Type == BuildingItem.types.WorkHouse)
            return NOTENOUGHDIAMONDS;

        return NOTENOUGHGOLD;
    }

    public bool HasMoneyToUpgrade(User u, int OverrideLevel = -1)
    {
        if (GetCurrency() == BuildingModelInfo.Currency.Oil)
        {
            if (u.Oil >= GetPriceToUpgrade(OverrideLevel))
                return true;

            return false;
        }

        if(Type == BuildingItem.types.WorkHouse)
        {
            if (u.Diamonds >= GetPriceToUpgrade(OverrideLevel))
                return true;
            else
                return false;
        }

        if (u.Gold >= GetPriceToUpgrade(OverrideLevel))
            return true;

        return false;
    }

    public void DeductPriceToUpgrade(User u, int OverrideLevel = -1)
    {
        if (GetCurrency() == BuildingModelInfo.Currency.Oil)
        {
            // The balance is floored at 0 rather than going negative.
            u.Oil = Mathf.Max(0, u.Oil - GetPriceToUpgrade(OverrideLevel));
            return;
        }

        if (Type == BuildingItem.types.WorkHouse)
        {
            u.Diamonds = Mathf.Max(0, u.Diamonds - GetPriceToUpgrade(OverrideLevel));
            return;
        }

        u.Gold = Mathf.Max(0, u.Gold - GetPriceToUpgrade(OverrideLevel));
    }

    public int GetDemolishPrice()
    {
        if (MultiplayerSettings.EverythingFree)
            return 0;

        // Only trees have a demolish price; every other type demolishes for free.
        if (Type != BuildingItem.types.Tree)
            return 0;

        // GetPrice(-1)/2 is integer division before Ceil, so a price of 5 gives 2.
        return (int)(Mathf.Ceil(GetPrice(-1)/2));
    }



    public int[] ProductionEachHour
    {
        get
        {
            return info.productionEachHour;
        }
    }
    public int[] MaxAmountToMine
    {
        get
        {
            return info.maxAmountToMine;
        }
    }

    //capacity stuff
    public int GetCapacity(int over = -1)
    {
        int lvl = this.Level;

        if (over != -1)
            lvl = over;

        //this is so it works also for goldstorage
        if (lvl < 1)
            return 90000000;

        lvl = Mathf.Max(0, Mathf.Min(lvl - 1, MaxAmountToMine.Length - 1));

        return MaxAmountToMine[lvl];
    }
    public int GetTopCapacity()
    {
        // Last table entry, used by the upgrade popup as the denominator for capacity bars.
        return MaxAmountToMine[MaxAmountToMine.Length - 1];
    }

    //stuff for building
    public int GetMaxHealth(int over = -1)
    {
        int lvl = this.Level;

        if (over != -1)
            lvl = over;

        lvl = Mathf.Max(0, Mathf.Min(lvl - 1, MaxHealth.Length - 1));

        return MaxHealth[lvl];
    }
    public int GetTopHealth()
    {
        return MaxHealth[MaxHealth.Length - 1];
    }

    public int GetDiamondsToFinishUpgrade()
    {
        // Remaining = duration minus whole seconds elapsed on the server clock; duration 600 with
        // 150.7 s elapsed gives 450, and with a rate of 10 that is 45 diamonds, while 455 would
        // round up to 46.
        double remainingSecs = this.GetRemainingBuildTime(-1) - Math.Floor(ServerCaller.Instance.GetNow().Subtract(this.StateStart).TotalSeconds);

        return Mathf.CeilToInt((float)remainingSecs / (float)info.diamondPerSecondUpgrade);
    }

    //DIRECTFLY FROM TABLE

    private BuildingModelInfo info
    {
        get { return ServerCaller.Instance.buildingData[Type]; }
    }

    //Calculated Values
    public int preCalculateBuildTime()
    {
        // Non-tree demolition always takes 5 seconds; tree demolition takes half the current build
        // time with integer division; any other state takes the full build time.
        if (this.State == BuildingItem.status.Demolishing && Type != BuildingItem.types.Tree)
            return 5;

        int btime = GetBuildTime();

        if (State == BuildingItem.status.Demolishing)
            return btime / 2;

        return btime;
    }

    public void FromBuildingItem(BuildingItem buildingItem)
    {
        this.Type = buildingItem.type;
        this.Id = buildingItem.id;
        // The State and Level setters fire their events mid-copy, so an OnStateChange listener
        // still sees the old Level and Units.
        this.State = buildingItem.state;
        this.StateStart = buildingItem.state_start;
        this.StateEndInSeconds = buildingItem.state_end;

        this.Level = buildingItem.level;
        this.Units = new int[] { buildingItem.x, buildingItem.y };
        this.Flipped = buildingItem.flipped;

        this.prize = buildingItem.prize;
        this.prizetype = buildingItem.prizetype;
        this.health = buildingItem.health;

        // Id was assigned above, so the queue is stored under this building's new Id.
        this.Queue = buildingItem.queue;
    }
}
