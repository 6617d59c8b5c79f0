/*
 * Shows details of the building currently held by Selecter: its name, description, level or
 * construction state, sprite, and progress bars for health, production and capacity. Start picks
 * which bars apply by building type and draws them once. Update then polls health and stored or
 * mined amounts, and redraws only when a value changes. Buildings below level 1 show no bars, and
 * both Start and Update stop early for them.
 */
using UnityEngine;
using TMPro;

public class BuildingInfoPopup : MonoBehaviour
{
	public TextMeshPro Title;
	public TextMeshPro Description;
	public TextMeshPro Level;
	public SpriteRenderer Sprite;
	public Transform Capacity;
	public Transform Health;
	public Transform Production;

	/// <summary>
	/// Captured once in Start; Update relies on Start having already set it.
	/// </summary>
	MultiplayerBuilding building;
	void Start()
    {
		building = Selecter.Instance.Active.Building;

		Title.text = i18n.i.t(building.Data.Type.ToString(), true) + ":";
		Description.text = i18n.i.t(building.Data.Type.ToString() + "Description", true);

		if (building.Data.State == BuildingItem.status.Upgrading)
        {
			Level.text = i18n.i.t("Upgrading...", true);
		}
		else if (building.Data.State == BuildingItem.status.Building)
        {
			Level.text = i18n.i.t("Building...", true);
		}
		else
        {
			Level.text = i18n.i.t("Level", true) + ": " + building.Data.Level;
		}
		// Takes the sprite from the first child of the level prefab, so that child needs a
		// SpriteRenderer.
		Sprite.sprite = building.LevelPrefab.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;

		if (building.Data.Level < 1)
        {
			Health.gameObject.SetActive(false);
			Production.gameObject.SetActive(false);
			Capacity.gameObject.SetActive(false);
			return;
        }

		// Example: 150 health of a 200 maximum gives the label "150/200" and a bar at 0.75.
		SetProgressBarValues(Health, building.Data.health + "/" + building.Data.GetMaxHealth(), ((float)building.Data.health/ (float)building.Data.GetMaxHealth()));

		Production.gameObject.SetActive(false);
		if (building.Data.Type == BuildingItem.types.GoldMine || building.Data.Type == BuildingItem.types.OilWell)
        {
			Production.gameObject.SetActive(true);
			var miner = (Miner)building;
			int AmountEachHour = (int)miner.GetAmountEachHour();
			// The label shows the hourly amount truncated to an int.
			SetProgressBarValues(Production, AmountEachHour + "/" + i18n.i.t("hour", true), AmountEachHour / miner.GetTopAmountEachHour());
		}

		Capacity.gameObject.SetActive(false);
		if (building.Data.Type == BuildingItem.types.GoldStorage || building.Data.Type == BuildingItem.types.OilStorage || building.Data.Type == BuildingItem.types.GoldMine || building.Data.Type == BuildingItem.types.OilWell)
		{
			Capacity.gameObject.SetActive(true);
			if (building.Data.Type == BuildingItem.types.GoldMine || building.Data.Type == BuildingItem.types.OilWell)
            {
				var amount = ((Miner)building).GetAmountMined();
				var capacity = building.Data.GetCapacity();
				SetProgressBarValues(Capacity, amount + "/" + capacity, (float)amount / (float)capacity);
			} else
            {
				var amount = CampManager.Instance.GetStoredResources(building.Data);
				var capacity = building.Data.GetCapacity();
				SetProgressBarValues(Capacity, amount + "/" + capacity, (float)amount / (float)capacity);
			}
		} else
        {
			// For types without a storage or mine capacity bar, the Production row takes the
			// Capacity row's position.
			Production.position = Capacity.position;
		}

		// Hangar and AirField reuse the Capacity row for queue length and used space; Update does
		// not refresh these two, so they keep the values drawn in Start.
		if (building.Data.Type == BuildingItem.types.Hangar)
        {
			Capacity.gameObject.SetActive(true);
			int amount = ((HangarObject)building).GetAmountInQueue();
			int capacity = building.Data.GetCapacity();
			SetProgressBarValues(Capacity, amount + "/" + capacity, (float)amount / (float)capacity);
		}
		else if (building.Data.Type == BuildingItem.types.AirField)
		{
			Capacity.gameObject.SetActive(true);
			int used = ((AirField)building).GetUsedSpace();
			int capacity = building.Data.GetCapacity();
			SetProgressBarValues(Capacity, used + "/" + capacity, (float)used / (float)capacity);
		}
	}

	/// <summary>
	/// Last drawn values, used to skip redundant redraws; prevValue is shared by the mine and
	/// storage branches, since a building takes only one of them.
	/// </summary>
	int prevHealthValue = 0;
	int prevValue = 0;
	public void Update()
	{
		if (building.Data.Level < 1)
        {
			return;
        }

		var health = building.Data.health;
		if (health != prevHealthValue)
        {
			prevHealthValue = health;

			SetProgressBarValues(Health, building.Data.health + "/" + building.Data.GetMaxHealth(), ((float)building.Data.health / (float)building.Data.GetMaxHealth()));
		}

		if (building.Data.Type == BuildingItem.types.GoldStorage || building.Data.Type == BuildingItem.types.OilStorage || building.Data.Type == BuildingItem.types.GoldMine || building.Data.Type == BuildingItem.types.OilWell)
		{
			if (building.Data.Type == BuildingItem.types.GoldMine || building.Data.Type == BuildingItem.types.OilWell)
			{
				var amount = ((Miner)building).GetAmountMined();
				if (amount != prevValue)
				{
					prevValue = amount;
					var capacity = building.Data.GetCapacity();
					SetProgressBarValues(Capacity, amount + "/" + capacity, (float)amount / (float)capacity);
				}
			}
			else
			{
				var amount = CampManager.Instance.GetStoredResources(building.Data);
				if (amount != prevValue)
				{
					prevValue = amount;
					var capacity = building.Data.GetCapacity();
					SetProgressBarValues(Capacity, amount + "/" + capacity, (float)amount / (float)capacity);
				}
			}
		}
	}

	void SetProgressBarValues(Transform obj, string label, float percentage)
	{
		// Expects child objects named "ProgressBar" and "Label" that carry ProgressBar and
		// TextMesh components.
		obj.Find("ProgressBar").GetComponent<ProgressBar>().SetPercentage(percentage);
		obj.Find("Label").GetComponent<TextMesh>().text = label;
	}
}
