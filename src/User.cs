/*
 * Holds one player's profile: resources, progress flags, counters, level and rank, and a plane
 * hangar. Most setters raise a change event, and Gold and Oil are capped by MaxGold and MaxOil
 * whenever those are nonzero. The three kill counters also unlock achievements once they pass
 * fixed thresholds. FromUserItem, FromOldJson and FromNewJson copy server data through these
 * setters, so listeners fire and the caps apply while loading. They set each maximum before its
 * current value. The constructor seeds default values and a hangar holding two planes.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing.Security;
using SimpleJSONOld;
using Facebook.Unity;

public class User
{

	public int Id;
	public DateTime planebegin;
	public DateTime seaplanebegin;
	public int planerank { get; set; }

	public int seaplanerank { get; set; }
	public string Name {
		get {
			return _Name;
		} set {
			_Name = value;
			OnNameChange ();
		}
	}
	/// <summary>
	/// Starts with an empty delegate so the Name setter can invoke it even when nothing has
	/// subscribed.
	/// </summary>
	public event Action OnNameChange = delegate {};
	private string _Name = "";
	public int[] Highscores = new int[Level.TOTAL_AMOUNT_OF_LEVELS];
	public int DefaultMaxGold = 500;
	public int DefaultMaxOil = 500;
	/// <summary>
	/// Not stored here; each read asks the SquadronManager singleton.
	/// </summary>
	public int AmountOfFuturePlanes{ 
		get{ 
			return SquadronManager.Instance.AmountOfFuturePlanes ();
		}
	}
	public int MaxLevel
	{
		get{
			return _MaxLevel;
		}
		// Only the upper end is clamped: 40 with 30 levels stores 30, while 0 or a negative value
		// is stored unchanged.
		set{
			if (value > Level.TOTAL_AMOUNT_OF_LEVELS)
				_MaxLevel = Level.TOTAL_AMOUNT_OF_LEVELS;
			else
				_MaxLevel = value;
		}
	}
	private int _MaxLevel = 1;
	/// <summary>
	/// The constructor later sets Gold and Oil to 500 through their setters, but leaves Money at
	/// this 750.
	/// </summary>
	private int _Money = 750;
	private int _Gold = 500;
	private int _Oil = 750;
	public Avatars Avatar;
	public PlaneType PlaneType;
	public Hangar hangar;

	public bool DidCrashTutorial = false;
	public bool DidFallTutorial = false;
	public bool DidBombTutorial = false;

	public bool HasRatedGame = false;
	public DateTime LastTimeAskedRating;
	public bool HideUpgradesNotification = false;
	public int MaxGold = 0;
	public int MaxOil = 0;
    public int MaxPlanesCapacity = 10;
    public int AmountOfPlanes = 2;
    public int AmountOfWorkers = 1;
    public int UnreadMessages = 0;

    public bool IsBoss = false;

    public delegate void OnMoneyChangeEventHandler(int NewValue);
    public event OnMoneyChangeEventHandler MoneyChange;
    /// <summary>
    /// Unlike the Action events, MoneyChange has no default handler, so the null check is what lets
    /// the event be raised with no subscribers.
    /// </summary>
    public virtual void OnMoneyChange(int NewValue)
    {
        if (MoneyChange != null)
            MoneyChange.Invoke(NewValue);
    }

    public int Money
	{
		get{
			return _Money;
		}
		set{
			_Money = value;
            OnMoneyChange(_Money);
		}
	}
    public delegate void OnGoldChangeEventHandler(int NewValue);
    public event OnGoldChangeEventHandler GoldChange;
    public virtual void OnGoldChange(int NewValue)
    {
        if (GoldChange != null)
            GoldChange.Invoke(NewValue);
    }
    public int Gold
	{
		get{
			return _Gold;
		}
		set{
			// A MaxGold of 0 means no cap; with MaxGold 500, setting 620 stores 500 and GoldChange
			// reports 500. Values below zero are not clamped.
			if (MaxGold != 0 && value > MaxGold)
				_Gold = MaxGold;
			else
				_Gold = value;
            OnGoldChange(_Gold);
        }
	}
    public delegate void OnOilChangeEventHandler(int NewValue);
    public event OnOilChangeEventHandler OilChange;
    public virtual void OnOilChange(int NewValue)
    {
        if (OilChange != null)
            OilChange.Invoke(NewValue);
    }
    public int Oil {
		get{
			return _Oil;
		}set{
			// Same rule as Gold: a MaxOil of 0 disables the cap, and the event reports the stored,
			// possibly capped value.
			if (MaxOil != 0 && value > MaxOil)
				_Oil = MaxOil;
			else
				_Oil = value;
            OnOilChange(_Oil);
        }
    }

    /// <summary>
    /// Re-raises the three resource events with the current values, in the order oil, money, gold,
    /// so listeners can sync without any value changing.
    /// </summary>
    public void UpdateInfo() {
        OnOilChange(Oil);
        OnMoneyChange(Money);
        OnGoldChange(Gold);
    }

	public int Xp
	{
		get{
			return _Xp;
		}set{
			_Xp = value;
			OnXpChange ();
		}
	}
	public int BattlePoints {
		get{
			return _BattlePoints;
		}set{
			_BattlePoints = value;
			OnBattlePointsChange ();
		}
	}
	public event Action OnXpChange = delegate {};
	public event Action OnBattlePointsChange = delegate {};
	private int _Xp;
	private int _BattlePoints;

    public delegate void OnDiamontsChangeEventHandler(int NewValue);
    public event OnDiamontsChangeEventHandler DiamondsChange;
    public virtual void OnDiamontsChange(int NewValue)
    {
        if (DiamondsChange != null)
            DiamondsChange.Invoke(NewValue);
    }
    public int Diamonds
	{
		get{
			return _Diamonds;
		}
		set{
			_Diamonds = value;
            OnDiamontsChange(_Diamonds);
        }
	}
	private int _Diamonds = 20;

	public enum ProgressStates {NameSelection, PilotSelection, IntroHangar, FirstGame, Completed};
	public ProgressStates ProgressState;

	public enum Statuses {Idle, InGame};
	private Statuses _Status;
	public Statuses Status
	{
		get{
			return _Status;
		}set{
			_Status = value;
		}
	}
	/// <summary>
	/// These ids and version are excluded from serializers that honor NonSerialized; the string "0"
	/// is what HasAnId treats as no id.
	/// </summary>
	[NonSerialized]
	public string fbid = "0";
	[NonSerialized]
	public string googleid = "0";
	[NonSerialized]
	public string appleid = "0";
	[NonSerialized]
	public string amazonid = "0";
	[NonSerialized]
	public DateTime version = DateTime.MinValue;


	public enum Avatars {None, Gato, Perro, Zorra};

	public int KilledAirplanes {
		get{ return _KilledAirplanes;}
		set {
			_KilledAirplanes = value;
			// The value is always stored, but unlocking is skipped while
			// Achievements.achievementUnlocked is null. Each assignment at or above a threshold
			// calls unlockAchievement again, so 250 unlocks both the 50 and 200 entries.
			if(Achievements.achievementUnlocked == null) return;
			if(_KilledAirplanes > 49) Achievements.unlockAchievement(Achievements.BRINGDOWN50);
			if(_KilledAirplanes > 199) Achievements.unlockAchievement(Achievements.BRINGDOWN200);
			if(_KilledAirplanes > 499) Achievements.unlockAchievement(Achievements.BRINGDOWN500);
		}
	}
	public int KilledCannons {
		get {return _KilledCannons;}
		set {
			_KilledCannons = value;
			if(Achievements.achievementUnlocked == null) return;
			if(_KilledCannons > 24) Achievements.unlockAchievement(Achievements.BOMB25);
			if(_KilledCannons > 99) Achievements.unlockAchievement(Achievements.BOMB100);
		}
	}
	public int KilledBalloons {
		get {return _KilledBalloons;}
		set {
			_KilledBalloons = value;
			if(Achievements.achievementUnlocked == null) return;
			if(_KilledBalloons > 29) Achievements.unlockAchievement(Achievements.DESTROY30BALLOONS);
		}
	}


	int _KilledAirplanes;
	int _KilledCannons;
	int _KilledBalloons;

    public enum MultiplayerProgressStates {
        Welcome,
        BuildGoldMine,
        BuildingGoldMine,
        SpeedupGoldMine,
        CollectResources,
        BuildOilWell,
        PlacingOilWell,
        RemoveTree,
        RemovingTrees,
        BuildHangar,
        PlacingHangar,
        AttackCamp,
        PractiseAttack,
        Finish
    };
	public MultiplayerProgressStates MultiplayerProgressState;

    public DateTime Shield;

    /// <summary>
    /// Reads FacebookRegistration.Instance and Achievements.GameCenterPlayerId, so both must be
    /// usable before any User is made. Gold and Oil are set while their maxima are still 0, so they
    /// are not clamped; setting Name fires OnNameChange.
    /// </summary>
    public User()
    {
        fbid = FacebookRegistration.Instance.fbId;
        googleid = Achievements.GameCenterPlayerId;
        version = DateTime.MinValue;
        Shield = DateTime.MinValue;
        Highscores = new int[Level.TOTAL_AMOUNT_OF_LEVELS];
        Name = "";
        Gold = 500;
        MaxGold = 500;
        Oil = 500;
        MaxOil = 500;
        Diamonds = 20;
        Avatar = User.Avatars.None;
        Highscores = new int[Level.TOTAL_AMOUNT_OF_LEVELS];
        FillDefaultHangar();
    }
	public bool HasAnId() {
		// An id counts when any platform id differs from "0" or the server Id is positive.
		return fbid != "0" || googleid != "0" || appleid != "0" || amazonid != "0" || Id > 0;
	}
	public void AddMoney (int n)
	{
		Money += n;
	}

	private void FillDefaultHangar()
	{
		hangar = new Hangar ();
		hangar.AddPlane(global::PlaneType.DH2Normal);
		hangar.AddPlane(global::PlaneType.FokkerE3Normal);
		// The selected plane comes from the hangar's default, so it must be filled before this
		// line.
		this.PlaneType = hangar.GetDefaultPlane ();

	}



	public void CheckData () {
		// Grows Highscores to the current level count and keeps existing scores: with 10 stored
		// and 12 levels, the first 10 are copied and the last 2 are 0. Longer arrays are left as
		// they are.
		if (Highscores.Length < Level.TOTAL_AMOUNT_OF_LEVELS) {
			int[] newHighscores = new int[Level.TOTAL_AMOUNT_OF_LEVELS];
			for (int s = 0; s < Highscores.Length; s++) 
				newHighscores [s] = Highscores [s];
			Highscores = newHighscores;
		}
	}
	public int GetLevel(bool returnRestXp = false){
		int xp = Xp;
		// Inverts the GetXpForLevel curve: floor(log(xp/50) / log 2.1 + 1). For xp 300 this is
		// floor(2.415 + 1) = 3. For xp from 1 to 49 the result is below 1, so 0 is returned.
		int level = Mathf.FloorToInt(Mathf.Log(((float)xp)/50f)/Mathf.Log(2.1f)+1);
		if (level >= 1) return level;
		return 0;
	}
	public int GetRestXp(){
		// Xp past the start of the current level: xp 300 is level 3, which starts at ceil(50 *
		// 2.1^2) = 221, leaving 79.
		return Xp - GetXpForLevel (GetLevel());
	}
	/// <summary>
	/// Threshold is 50 * 2.1^(level - 1), rounded up. Level 1 needs 50 and level 2 needs 105. Levels
	/// below 1 return 0.
	/// </summary>
	public int GetXpForLevel (int level) {
		int xp = Mathf.CeilToInt(50f*Mathf.Pow(2.1f,level-1));
		if (level >= 1) return xp;
		return 0;
	}

	public void PromoteToBoss ()
	{
        IsBoss = true;
		hangar.AddPlane(global::PlaneType.HansaBrandenburg);
		hangar.AddPlane(global::PlaneType.FriedrishafenFF33e);
		hangar.AddPlane(global::PlaneType.MacchiM5);
		hangar.AddPlane(global::PlaneType.NieuportBaracca);
		hangar.AddPlane(global::PlaneType.FokkerE3Gris);
		hangar.AddPlane(global::PlaneType.Se5aGreen);
		hangar.AddPlane(global::PlaneType.SpadNeutro);
		hangar.AddPlane(global::PlaneType.NieuportBombas);
		// Oil passes through the MaxOil clamp, so with a nonzero cap it ends at the cap; Money and
		// Diamonds have no cap.
		MaxLevel = Level.TOTAL_AMOUNT_OF_LEVELS;
		Money = 999999;
		Oil = 999999;
		Diamonds = 999;
	}

	public string GetRank() {
		// Bands of 10 battle points each: 35 gives Officer, 80 or more gives Marshal, and any
		// value below 10, negatives included, gives Novice.
		if(BattlePoints < 10) return "Novice";
		else if(BattlePoints < 20) return "Student";
		else if(BattlePoints < 30) return "Cadet";
		else if(BattlePoints < 40) return "Officer";
		else if(BattlePoints < 50) return "Lieutenant";
		else if(BattlePoints < 60) return "Commander";
		else if(BattlePoints < 70) return "Captain";
		else if(BattlePoints < 80) return "Commodore";
		return "Marshal";
	}

	/// <summary>
	/// Copies every field from the request object and returns this for chaining. Each maximum is
	/// set before its current value, so max_gold 800 with gold 900 stores 800. Integer codes are
	/// cast straight to the enums, MaxLevel goes through its clamp, and the kill counters can
	/// unlock achievements.
	/// </summary>
	public User FromUserItem (UserRequest user) {
        Id = user.id;
        Name = user.username;
        MaxGold = user.max_gold;
        Gold = user.gold;
        MaxOil = user.max_oil;
        Oil = user.oil;
        Xp = user.xp;
        BattlePoints = user.battlepoints;
        Shield = user.shield;
        Diamonds = user.diamonds;
        MaxPlanesCapacity = user.maxPlanes;
        AmountOfPlanes = user.amountOfPlanes;
        AmountOfWorkers = user.amountOfWorkers;
        UnreadMessages = user.unreadMessages;

        MultiplayerProgressState = (MultiplayerProgressStates)user.multiplayer_progress_state;

        Money = user.money;
        ProgressState = (ProgressStates)user.progress_state;
        Avatar = (Avatars)user.avatar;
        PlaneType = (PlaneType)user.plane_type;

        hangar.FromPurchasedPlanes(user.purchasedPlanes);

        MaxLevel = user.max_level;
        Status = (Statuses)user.status;
        KilledAirplanes = user.KilledAirplanes;
        KilledCannons = user.KilledCannons;
        KilledBalloons = user.KilledBalloons;

        version = user.version;
        planerank = user.planerank;
        seaplanerank = user.seaplanerank;
        planebegin = user.planebegin;
        seaplanebegin = user.seaplanebegin;
		return this;
	}

	public User FromOldJson (JSONNode Json) {
		// The id is read from "_id". The first block of keys is read without checks, while later
		// keys are read only when present, keeping the current value when they are missing.
		Id = Json["_id"].AsInt;
		Name = Json["username"].Value;
		MaxGold = Json["max_gold"].AsInt;
		Gold = Json["gold"].AsInt;
		MaxOil = Json["max_oil"].AsInt;
		Oil = Json["oil"].AsInt;
		Xp = Json["xp"].AsInt;
		BattlePoints = Json["battlepoints"].AsInt;
        // ServerCaller.ParseDate turns the server date text into a DateTime.
        Shield = ServerCaller.ParseDate(Json["shield"].Value);
        Diamonds = Json["diamonds"] != null ? Json["diamonds"].AsInt : Diamonds;
        MaxPlanesCapacity = Json["maxPlanes"] != null ? Json["maxPlanes"].AsInt : MaxPlanesCapacity;
        AmountOfPlanes = Json["amountOfPlanes"] != null ? Json["amountOfPlanes"].AsInt : AmountOfPlanes;
        AmountOfWorkers = Json["amountOfWorkers"] != null ? Json["amountOfWorkers"].AsInt : AmountOfWorkers;
        UnreadMessages = Json["unreadMessages"] != null ? Json["unreadMessages"].AsInt : UnreadMessages;

        Money = Json["money"] != null ? Json["money"].AsInt : Money;
		ProgressState = Json["progress_state"] != null ? (ProgressStates)Json["progress_state"].AsInt : ProgressState;
		Avatar = Json["avatar"] != null ? (Avatars)Json["avatar"].AsInt : Avatar;
		PlaneType = Json["plane_type"] != null ? (PlaneType)Json["plane_type"].AsInt : PlaneType;
		
		if (Json["hangar"] != null) hangar.FromJson(Json["hangar"]);
		// Only as many scores as Highscores holds are taken; later array entries are skipped
		// because i stops growing once it reaches the length.
		if (Json["highscores"] != null)
		{
			int i = 0;
			foreach (JSONNode highscoreItem in Json["highscores"].AsArray)
			{
				if (i < Highscores.Length) {
					Highscores[i] = highscoreItem.AsInt;
					i++;
				}
			}
		}

		DidCrashTutorial = Json["did_crash_tutorial"] != null ? Json["did_crash_tutorial"].AsBool : DidCrashTutorial;
		DidFallTutorial = Json["did_fall_tutorial"] != null ? Json["did_fall_tutorial"].AsBool : DidFallTutorial;
		DidBombTutorial = Json["did_bomb_tutorial"] != null ? Json["did_bomb_tutorial"].AsBool : DidBombTutorial;
		HasRatedGame = Json["has_rated_game"] != null ? Json["has_rated_game"].AsBool : HasRatedGame;
		// An empty string resets the time to default(DateTime); any other text goes to
		// DateTime.Parse, which throws a FormatException on text it cannot read.
		LastTimeAskedRating = Json["last_time_asked_rating"] != null ? (string.IsNullOrEmpty(Json["last_time_asked_rating"].Value) ? default(DateTime) : DateTime.Parse(Json["last_time_asked_rating"].Value)) : LastTimeAskedRating;
		HideUpgradesNotification = Json["hide_upgrade_notification"] != null ? Json["hide_upgrade_notification"].AsBool : HideUpgradesNotification;
		IsBoss = Json["is_boss"] != null ? Json["is_boss"].AsBool : IsBoss;
		MaxLevel = Json["max_level"] != null ? Json["max_level"].AsInt : MaxLevel;
		Status = Json["status"] != null ? (Statuses)Json["status"].AsInt : Status;
		KilledAirplanes = Json["killed_airplanes"] != null ? Json["killed_airplanes"].AsInt : KilledAirplanes;
		KilledCannons = Json["killed_cannons"] != null ? Json["killed_cannons"].AsInt : KilledCannons;
		KilledBalloons = Json["killed_balloons"] != null ? Json["killed_balloons"].AsInt : KilledBalloons;
        MultiplayerProgressState = Json["multiplayer_progress_state"] != null ? (MultiplayerProgressStates)Json["multiplayer_progress_state"].AsInt : MultiplayerProgressState;
		return this;
	}

    /// <summary>
    /// Follows FromOldJson, but reads the id from "id" and also reads version, the two rank fields
    /// and the two begin dates. Those dates are parsed without a presence check, unlike the guarded
    /// keys.
    /// </summary>
    public User FromNewJson(JSONNode Json)
    {
        Id = Json["id"].AsInt;
        Name = Json["username"].Value;
        MaxGold = Json["max_gold"].AsInt;
        Gold = Json["gold"].AsInt;
        MaxOil = Json["max_oil"].AsInt;
        Oil = Json["oil"].AsInt;
        Xp = Json["xp"].AsInt;
        BattlePoints = Json["battlepoints"].AsInt;
        Shield = ServerCaller.ParseDate(Json["shield"].Value);
        version = ServerCaller.ParseDate(Json["version"].Value);
        Diamonds = Json["diamonds"] != null ? Json["diamonds"].AsInt : Diamonds;
        MaxPlanesCapacity = Json["maxPlanes"] != null ? Json["maxPlanes"].AsInt : MaxPlanesCapacity;
        AmountOfPlanes = Json["amountOfPlanes"] != null ? Json["amountOfPlanes"].AsInt : AmountOfPlanes;
        AmountOfWorkers = Json["amountOfWorkers"] != null ? Json["amountOfWorkers"].AsInt : AmountOfWorkers;
        UnreadMessages = Json["unreadMessages"] != null ? Json["unreadMessages"].AsInt : UnreadMessages;
        planerank = Json["planerank"] != null ? Json["planerank"].AsInt : planerank;
        seaplanerank = Json["seaplanerank"] != null ? Json["seaplanerank"].AsInt : seaplanerank;
        planebegin = ServerCaller.ParseDate(Json["planebegin"].Value);
        seaplanebegin = ServerCaller.ParseDate(Json["seaplanebegin"].Value);

        Money = Json["money"] != null ? Json["money"].AsInt : Money;
        ProgressState = Json["progress_state"] != null ? (ProgressStates)Json["progress_state"].AsInt : ProgressState;
        Avatar = Json["avatar"] != null ? (Avatars)Json["avatar"].AsInt : Avatar;
        PlaneType = Json["plane_type"] != null ? (PlaneType)Json["plane_type"].AsInt : PlaneType;

        if (Json["hangar"] != null) hangar.FromJson(Json["hangar"]);
        // Like the old format: scores beyond the array length are dropped, and slots with no
        // matching entry keep their value.
        if (Json["highscores"] != null)
        {
            int i = 0;
            foreach (JSONNode highscoreItem in Json["highscores"].AsArray)
            {
                if (i < Highscores.Length)
                {
                    Highscores[i] = highscoreItem.AsInt;
                    i++;
                }
            }
        }

        DidCrashTutorial = Json["did_crash_tutorial"] != null ? Json["did_crash_tutorial"].AsBool : DidCrashTutorial;
        DidFallTutorial = Json["did_fall_tutorial"] != null ? Json["did_fall_tutorial"].AsBool : DidFallTutorial;
        DidBombTutorial = Json["did_bomb_tutorial"] != null ? Json["did_bomb_tutorial"].AsBool : DidBombTutorial;
        HasRatedGame = Json["has_rated_game"] != null ? Json["has_rated_game"].AsBool : HasRatedGame;
        LastTimeAskedRating = Json["last_time_asked_rating"] != null ? (string.IsNullOrEmpty(Json["last_time_asked_rating"].Value) ? default(DateTime) : DateTime.Parse(Json["last_time_asked_rating"].Value)) : LastTimeAskedRating;
        HideUpgradesNotification = Json["hide_upgrade_notification"] != null ? Json["hide_upgrade_notification"].AsBool : HideUpgradesNotification;
        IsBoss = Json["is_boss"] != null ? Json["is_boss"].AsBool : IsBoss;
        MaxLevel = Json["max_level"] != null ? Json["max_level"].AsInt : MaxLevel;
        Status = Json["status"] != null ? (Statuses)Json["status"].AsInt : Status;
        KilledAirplanes = Json["killed_airplanes"] != null ? Json["killed_airplanes"].AsInt : KilledAirplanes;
        KilledCannons = Json["killed_cannons"] != null ? Json["killed_cannons"].AsInt : KilledCannons;
        KilledBalloons = Json["killed_balloons"] != null ? Json["killed_balloons"].AsInt : KilledBalloons;
        MultiplayerProgressState = Json["multiplayer_progress_state"] != null ? (MultiplayerProgressStates)Json["multiplayer_progress_state"].AsInt : MultiplayerProgressState;
        return this;
    }
}
