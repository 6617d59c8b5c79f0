/*
 * Tracks one plane's ownership, per-item upgrade levels and repair countdown, and converts that
 * state to and from JSON and PurchasedPlaneItem records. Repair is kept as a finish time,
 * DoneRepair, while TotalRepairTime is a tenth of the price loaded from the plane's
 * PlaneProperties resource. Health, damage, repair seconds and diamond cost are derived from the
 * seconds left until DoneRepair. An item with no entry in ItemLevels counts as level 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyPlane {

	public PlaneType Type;

	// in seconds
	public double TotalRepairTime = 0;
	public SerializableDictionary<Item.Types, int> ItemLevels = new SerializableDictionary<Item.Types, int>();
	public DateTime DoneRepair = DateTime.MinValue;
	public bool Bought = false;
	public int Price;

	public double TimeLeft {
		get {
			// Clamped at 0 once DoneRepair has passed, including the DateTime.MinValue default, so
			// an undamaged plane reports 0 seconds rather than a negative span.
			return Math.Max(0, (DoneRepair.Subtract(DateTime.UtcNow)).TotalSeconds);
		}
	}

	/// <summary>
	/// Leaves Price and TotalRepairTime at 0; FromJson sets both after reading the type.
	/// </summary>
	public MyPlane() {}

	public MyPlane(PlaneType Type) {
		this.Type = Type;
		this.Price = Resources.Load<PlaneProperties>("Planes/"+Type.ToString()).Price;
		// A price of 1000 gives a full repair time of 100 seconds.
		this.TotalRepairTime = Price / 10d;
	}
		
	/// <summary>
	/// Levels up the item
	/// </summary>
	public void LevelUpItem(Item.Types Type) {
		// A missing item is at level 1, so its first level-up stores 2.
		if (ItemLevels.ContainsKey(Type))
			ItemLevels[Type]++;
		else 
			ItemLevels[Type] = 2;

		CompletelyUpgradedAchievement();
	}

	public int GetLevel(Item.Types ItemType) {
		if (ItemLevels.ContainsKey(ItemType)) {
			return ItemLevels[ItemType];
		}
		return 1;
	}

	/// <summary>
	/// Sets the health back to what it was before the last life loss
	/// </summary>
	public void SetHealthPercentage(int Percentage) {
		// Health 40 with a TotalRepairTime of 100 sets DoneRepair 60 seconds from now.
		double leftToRepair = TotalRepairTime * ((100-Percentage)/100f);
		DoneRepair = DateTime.UtcNow.AddSeconds(leftToRepair);
	}

	public int GetHealthPercentage() {
		// The share of the repair already elapsed: 60 seconds left of 100 gives 40.
		return (int)Math.Round((TotalRepairTime - TimeLeft) / TotalRepairTime * 100);
	}

	public bool IsDamaged() {
		return TimeLeft > 0;
	}

	public bool IsTooDamagedToFly() {
		return GetHealthPercentage () < 55;
	}

	public bool IsRepairing() {
		return DoneRepair > DateTime.UtcNow;
	}

	public int GetSecondsForRepair() {
		return (int)Math.Ceiling(TimeLeft);
	}

	public int GetDiamondsForRepair() {
		// One diamond per started minute: 61 seconds left costs 2.
		return Mathf.CeilToInt(GetSecondsForRepair() / 60f);
	}

	/// <summary>
	/// The total achievement
	/// </summary>
	public void CompletelyUpgradedAchievement() {
		// Reports the achievement only when at least four items have entries and every entry is at
		// level 3 or higher.
		if (ItemLevels.Count < 4) {
			return;
		}

		foreach (var level in ItemLevels) {
			if (level.Value < 3) {
				return;
			}
		}

		Achievements.unlockAchievement(Achievements.UPGRADEMAXPLANE);
		Analytics.SendEvent("airplane:fullyupgrade:" + Type.ToString());
	}

	public static int GetPriceOfUpgrade(int PlanePrice, int ItemLevel) {
		// Cost doubles per level: a 1000 price plane pays 500 at level 1 and 1000 at level 2.
		return Mathf.RoundToInt((PlanePrice / 4f) * Mathf.Pow(2f, ItemLevel));
	}

	/// <summary>
	/// Returns the number of possible upgrades
	/// </summary>
	public int GetAmountOfPossibleUpgrades(int money) {
		var planeProperties = Resources.Load<PlaneProperties>("Planes/" + Type.ToString());
		return GetAmountOfPossibleUpgrades (planeProperties.Price, money);
	}

		/// <summary>
		/// Returns the number of possible upgrades
		/// </summary>
		public int GetAmountOfPossibleUpgrades(int planePrice, int money) {
			// Counts only Agility, FireFormation, Defense and Speed; an item above level 2 adds
			// nothing, and an upgrade counts only when its price is strictly below money.
			int total =
				(GetLevel(Item.Types.Agility) > 2 ? 0 : (GetPriceOfUpgrade(planePrice, GetLevel(Item.Types.Agility)) < money? 1: 0)) + 
				(GetLevel(Item.Types.FireFormation)  > 2 ? 0 : (GetPriceOfUpgrade(planePrice, GetLevel(Item.Types.FireFormation)) < money? 1: 0)) + 
				(GetLevel(Item.Types.Defense)  > 2 ? 0 : (GetPriceOfUpgrade(planePrice, GetLevel(Item.Types.Defense)) < money? 1: 0)) + 
				(GetLevel(Item.Types.Speed)  > 2 ? 0 : (GetPriceOfUpgrade(planePrice, GetLevel(Item.Types.Speed)) < money? 1: 0));
			return total;
		}

	public SimpleJSONOld.JSONNode ToJson() {
		SimpleJSONOld.JSONNode json = new SimpleJSONOld.JSONObject();
		json ["type"] = ((int)Type)+"";
		// last_repair and repairing are written as fixed values; time_left is the part FromJson
		// reads back.
		json ["last_repair"] = ServerCaller.DateToString(DateTime.MinValue);
		json ["done_repair"] = ServerCaller.DateToString(DoneRepair);
		json ["time_left"] = TimeLeft.ToString();
		json ["repairing"] = (true).ToString();
		json ["bought"] = Bought.ToString();
		json ["totalrepairtime"] = TotalRepairTime.ToString();
		SimpleJSONOld.JSONNode items = new SimpleJSONOld.JSONObject();
		foreach(KeyValuePair<Item.Types, int> kvp in ItemLevels) {
			items [(int)kvp.Key + ""] = kvp.Value + "";
		}
		json ["items"] = items;
		return json;
	}

	public PurchasedPlaneItem ToPurchasedPlane() {
		return new PurchasedPlaneItem() {
			type= (int)this.Type,
			done_repair= this.DoneRepair,
			time_left = this.TimeLeft,
			repairing = true,
			bought = Bought,
			FireSize = ItemLevels.ContainsKey(Item.Types.FireSize) ? ItemLevels[Item.Types.FireSize] : 1,
			FireFormation = ItemLevels.ContainsKey(Item.Types.FireFormation) ? ItemLevels[Item.Types.FireFormation] : 1,
			Defense = ItemLevels.ContainsKey(Item.Types.Defense) ? ItemLevels[Item.Types.Defense] : 1,
			Speed = ItemLevels.ContainsKey(Item.Types.Speed) ? ItemLevels[Item.Types.Speed] : 1,
			Health = ItemLevels.ContainsKey(Item.Types.Health) ? ItemLevels[Item.Types.Health] : 1,
			Invisible = ItemLevels.ContainsKey(Item.Types.Invisible) ? ItemLevels[Item.Types.Invisible] : 1,
			Bombs = ItemLevels.ContainsKey(Item.Types.Bombs) ? ItemLevels[Item.Types.Bombs] : 1,
			SpreadFire = ItemLevels.ContainsKey(Item.Types.SpreadFire) ? ItemLevels[Item.Types.SpreadFire] : 1,
			Agility = ItemLevels.ContainsKey(Item.Types.Agility) ? ItemLevels[Item.Types.Agility] : 1,
		};
	}

	public MyPlane FromJson(SimpleJSONOld.JSONNode Json) {
		Type = (PlaneType)Json ["type"].AsInt;
		// The countdown is rebuilt from time_left relative to load time, not from done_repair, so
		// it resumes with the same remaining seconds.
		DoneRepair = DateTime.UtcNow.AddSeconds (Json ["time_left"].AsDouble);
		foreach (string itemType in Json ["items"].Keys) {
			// Item keys are the enum's integer values stored as strings.
			ItemLevels [(Item.Types)int.Parse (itemType)] = Json ["items"] [itemType].AsInt;
		}
		this.Price = Resources.Load<PlaneProperties>("Planes/"+Type.ToString()).Price;
		this.TotalRepairTime = Price / 10d;
		return this;
	}

	public static MyPlane FromPurchasedPlane(PurchasedPlaneItem plane) {
		MyPlane p = new MyPlane();
		p.Type = (PlaneType)plane.type;
		p.Bought = plane.bought;
		p.DoneRepair = DateTime.UtcNow.AddSeconds(plane.time_left);
		// All nine items are written, even at level 1, so planes built here always meet the
		// four-entry check in CompletelyUpgradedAchievement.
		p.ItemLevels[Item.Types.FireSize] = plane.FireSize;
		p.ItemLevels[Item.Types.FireFormation] = plane.FireFormation;
		p.ItemLevels[Item.Types.Defense] = plane.Defense;
		p.ItemLevels[Item.Types.Speed] = plane.Speed;
		p.ItemLevels[Item.Types.Health] = plane.Health;
		p.ItemLevels[Item.Types.Invisible] = plane.Invisible;
		p.ItemLevels[Item.Types.Bombs] = plane.Bombs;
		p.ItemLevels[Item.Types.SpreadFire] = plane.SpreadFire;
		p.ItemLevels[Item.Types.Agility] = plane.Agility;
		p.Price = Resources.Load<PlaneProperties>("Planes/" + p.Type.ToString()).Price;
		p.TotalRepairTime = p.Price / 10d;
		return p;
	}
}
