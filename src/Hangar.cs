using System;
using System.Collections.Generic;

/// <summary>
/// Keeps two maps keyed by PlaneType. A bought plane that is also available is one shared MyPlane
/// instance held in both maps, so changes made through either map show in the other.
/// </summary>
public class Hangar {

	public SerializableDictionary<PlaneType, MyPlane> AvailablePlanes;
	public SerializableDictionary<PlaneType, MyPlane> BoughtPlanes;

	public Hangar() {
		AvailablePlanes = new SerializableDictionary<PlaneType, MyPlane>();
		BoughtPlanes = new SerializableDictionary<PlaneType, MyPlane>();
	}

	/// <summary>
	/// Adds a plane to the player's "available" list
	/// </summary>
	public void AddPlane(PlaneType type) {
		// Returns early on duplicates because Dictionary.Add throws when the key already exists.
		if (IsAvailable(type))
			return;

		MyPlane newPlane = null;
		// Reuses the bought instance so both maps keep pointing at the same object.
		if (BoughtPlanes.ContainsKey(type))
			newPlane = BoughtPlanes[type];
		else 
			newPlane = new MyPlane(type);

		AvailablePlanes.Add(type, newPlane);
	}

	/// <summary>
	/// Buys a plane, removes the money from the user, and moves the plane from the "availble" plane list to the "bought" list
	/// </summary>
	public bool BuyPlane(PlaneType type) {
		// Buying an owned plane again succeeds and charges nothing.
		if (IsBought(type))
			return true;

		MyPlane plane = null;
		// A plane not yet available is still purchasable, but it is only added to BoughtPlanes and
		// not to AvailablePlanes.
		if (AvailablePlanes.ContainsKey(type))
			plane = AvailablePlanes[type];
		else 
			plane = new MyPlane(type);

		// Money exactly equal to the price is enough; only a strictly higher price refuses.
		if (plane.Price > UserManager.Instance.User.Money) {
			return false;
		}

		// The money is taken only after the plane is stored. Nothing here rolls the purchase back
		// if a later step fails.
		plane.Bought = true;
		BoughtPlanes.Add(type, plane);
		UserManager.Instance.User.Money -= plane.Price;
		return true;
	}

	/// <summary>
	/// returns true of the plane is present in the player's "available" list
	/// </summary>
	public bool IsAvailable(PlaneType type) {
		return AvailablePlanes.ContainsKey(type);
	}

	/// <summary>
	/// returns true if the player owns that plane
	/// </summary>
	public bool IsBought(PlaneType type) {
		return BoughtPlanes.ContainsKey(type);
	}

	public PlaneType GetDefaultPlane() {
		return PlaneType.DH2Normal;
	}

	/// <summary>
	/// returns the item level of a plane
	/// </summary>
	public int GetItemLevelOfPlane(PlaneType PlaneType, Item.Types ItemType) {
		// Planes that are not owned report the base level 1, the same default MyPlane.GetLevel
		// uses.
		if (!IsBought(PlaneType))
			return 1;
		return BoughtPlanes[PlaneType].GetLevel(ItemType);
	}

	/// <summary>
	/// Levels up an item of the player's plane
	/// </summary>
	public void LevelUpItemOfPlane(PlaneType PlaneType, Item.Types ItemType) {
		if (!IsBought(PlaneType))
			return;
		BoughtPlanes[PlaneType].LevelUpItem(ItemType);
	}

	/// <summary>
	/// Sets the health back to what it was before the last life loss
	/// </summary>
	public void SetHealthOfPlane(PlaneType PlaneType, int Percentage) {
		if (!IsBought(PlaneType))
			return;

		BoughtPlanes[PlaneType].SetHealthPercentage(Percentage);
	}

	/// <summary>
	/// returns true if the plane needs repairs
	/// </summary>
	public bool IsDamaged(PlaneType PlaneType) {
		if (!IsBought(PlaneType))
			return false;
		
		return BoughtPlanes[PlaneType].IsDamaged();
	}

	/// <summary>
	/// returns true if the plane is too damaged to fly
	/// </summary>
	public bool IsTooDamagedToFly(PlaneType PlaneType) {
		if (!IsBought(PlaneType))
			return false;
		
		return BoughtPlanes[PlaneType].IsTooDamagedToFly();
	}

	/// <summary>
	/// Returns a number between 0 and 100;
	/// </summary>
	/// <param name="PlaneType"></param>
	/// <returns>The health.</returns>
	public int GetHealth(PlaneType PlaneType) {
		// Returns -1 as a sentinel when the plane is not owned, so callers must test for it before
		// treating the result as a 0-100 value.
		if (!IsBought(PlaneType))
			return -1;

		return BoughtPlanes[PlaneType].GetHealthPercentage();
	}
	/// <summary>
	/// Returns the number of seconds left until the plane is repaired
	/// </summary>
	/// <returns>The seconds for repair.</returns>
	/// <param name="PlaneType">Plane type.</param>
	public int GetSecondsForRepair(PlaneType PlaneType) {
		if (!IsBought(PlaneType))
			return -1;

		return BoughtPlanes[PlaneType].GetSecondsForRepair();
	}
	/// <summary>
	/// Returns the number of diamonds necessary to finish repairing the plane
	/// </summary>
	/// <returns>The diamonds for repair.</returns>
	/// <param name="PlaneType">Plane type.</param>
	public int GetDiamondsForRepair(PlaneType PlaneType) {
		if (!IsBought(PlaneType))
			return -1;

		return BoughtPlanes[PlaneType].GetDiamondsForRepair();
	}

	/// <summary>
	/// Returns the total number of upgrades possible for all planes
	/// </summary>
	public int GetAmountOfPossibleUpgrades(int money) {
		int total = 0;
		foreach(KeyValuePair<PlaneType, MyPlane> kvp in BoughtPlanes) {
			total += kvp.Value.GetAmountOfPossibleUpgrades(money);
		}
		return total;
	}

	/// <summary>
	/// Returns the number of possible upgrades for a particular plane
	/// </summary>
	public int GetAmountOfPossibleUpgrades(PlaneType type, int money) {
		// Throws KeyNotFoundException when the plane is not bought, unlike the guarded getters
		// above.
		return BoughtPlanes[type].GetAmountOfPossibleUpgrades(money);
	}
		/// <summary>
		/// Returns the number of possible upgrades for a particular plane
		/// </summary>
		public int GetAmountOfPossibleUpgrades(PlaneType type, int money, int planePrice) {
			// MyPlane takes the arguments as (planePrice, money), the reverse of this method's
			// order.
			return BoughtPlanes[type].GetAmountOfPossibleUpgrades(planePrice, money);
		}

	/// <summary>
	/// Available planes are saved only as type numbers written as strings. Their full state is
	/// saved only under bought_planes, keyed by the type number.
	/// </summary>
	public SimpleJSONOld.JSONNode ToJson() {
		SimpleJSONOld.JSONNode json = new SimpleJSONOld.JSONObject();

		SimpleJSONOld.JSONArray availablePlanes = new SimpleJSONOld.JSONArray();
		foreach(KeyValuePair<PlaneType, MyPlane> kvp in AvailablePlanes) {
			availablePlanes.Add((int)kvp.Key + "");
		}
		json["available_planes"] = availablePlanes;

		SimpleJSONOld.JSONNode boughtPlanes = new SimpleJSONOld.JSONObject();
		foreach(KeyValuePair<PlaneType, MyPlane> kvp in BoughtPlanes) {
			boughtPlanes[(int)kvp.Key + ""] = kvp.Value.ToJson();
		}
		json["bought_planes"] = boughtPlanes;
		return json;
	}

	/// <summary>
	/// Copies state from source into target without replacing target, so any map that holds target
	/// sees the update. Item levels are merged, so levels missing from source stay in target. Price
	/// and Type are not copied.
	/// </summary>
	private void CopyPlane(MyPlane source, MyPlane target) {
		target.Bought = source.Bought;
		foreach (KeyValuePair<Item.Types, int> kvp in source.ItemLevels) {
			target.ItemLevels[kvp.Key] = kvp.Value;
		}
		target.TotalRepairTime = source.TotalRepairTime;
		target.DoneRepair = source.DoneRepair;
	}

	/// <summary>
	/// Bought planes are loaded before available ones so that AddPlane reuses the bought instances
	/// instead of creating separate copies.
	/// </summary>
	public void FromJson(SimpleJSONOld.JSONNode Json) {
		foreach(string key in Json["bought_planes"].Keys) {
			MyPlane plane = new MyPlane().FromJson(Json["bought_planes"][key]);
			plane.Bought = true;

			// if the plane is already available, reuse that instance
			if (AvailablePlanes.ContainsKey(plane.Type)) {
				var otherPlane = AvailablePlanes[plane.Type];
				CopyPlane(plane, otherPlane);
				plane = otherPlane;
			}

			if (!BoughtPlanes.ContainsKey(plane.Type)) 
				BoughtPlanes.Add(plane.Type, plane);
			else {
				var otherPlane = BoughtPlanes[plane.Type];
				CopyPlane(plane, otherPlane);
			}
		}

		foreach (SimpleJSONOld.JSONNode plane in Json["available_planes"].AsArray) {
			AddPlane((PlaneType)plane.AsInt);
		}
	}

	public void FromPurchasedPlanes(List<PurchasedPlaneItem> list) {
		foreach (PurchasedPlaneItem plane in list) {

			MyPlane p = MyPlane.FromPurchasedPlane(plane);
			// Unbought records still go through AddPlane. If the type is already available, the
			// loaded levels and repair state are dropped.
			if (p.Bought) {
				if (!BoughtPlanes.ContainsKey(p.Type))
					BoughtPlanes.Add(p.Type, p);
				else {
					var otherPlane = BoughtPlanes[p.Type];
					CopyPlane(p, otherPlane);
				}
			}
			AddPlane(p.Type);
		}
	}

	/// <summary>
	/// Only available planes are written out. A bought plane that is not available is left out of
	/// this array.
	/// </summary>
	public SimpleJSONOld.JSONNode ToPurchasedPlanesJson(SimpleJSONOld.JSONNode Json) {
		var array = new SimpleJSONOld.JSONArray();
		foreach(KeyValuePair<PlaneType, MyPlane> kvp in AvailablePlanes) {
			array.Add(kvp.Value.ToPurchasedPlane().ToJson());
		}
		Json["purchasedPlanes"] = array;
		return Json;
	}
}
