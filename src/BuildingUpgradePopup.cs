/*
 * Fills an upgrade dialog for the building currently selected through Selecter. It shows the
 * title, description, next level with its build time, the upgrade price and currency icon, and the
 * sprite of the level prefab. Up to three comparison bars follow, each drawing the current value
 * dark and the next-level value bright, scaled against the top table value. Buildings below level
 * 1 show only the header fields. The upgrade button forwards to Selecter.UpgradeActiveObject.
 */
using System;
using UnityEngine;

using TMPro;

public class BuildingUpgradePopup : MonoBehaviour
{
	public TextMeshPro Title;
	public TextMeshPro Description;
	public TextMeshPro Level;
	public TextMeshPro Price;
	public MyButton upgradeButton;

	public GameObject oilicon;
	public GameObject goldicon;

	public SpriteRenderer Sprite;

	public Transform Capacity;
	public Transform Health;
	public Transform Production;

	private MultiplayerBuilding building;
	private int prevHealthValue;
	private int prevValue;

	// Use this for initialization
	void Start()
	{
		// The selection is read once, so the dialog does not follow later selection changes.
		building = Selecter.Instance.Active.Building;

		Title.text = i18n.i.t(building.Data.Type.ToString(), true) + ":";
		Description.text = i18n.i.t(building.Data.Type.ToString() + "Description", true);

		int nextlevel = building.Data.Level + 1;

		// GetBuildTime(nextlevel) reads index nextlevel-1, the table entry for the level being
		// built.
		Level.text = i18n.i.t("UpgradeLevel", true) + ": " + nextlevel + " (" + MultiplayerSettings.SecondsToCute(building.Data.GetBuildTime(nextlevel)) + ")";

		// With no argument this prices Level + 1, the same level shown above.
		Price.text = building.Data.GetPriceToUpgrade().ToString();

		if (building.Data.GetCurrency() == BuildingModelInfo.Currency.Oil)
			goldicon.SetActive(false);
		else
			oilicon.SetActive(false);
		
		Sprite.sprite = building.LevelPrefab.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;

		//hidder mode quick fix
		if (building.Data.Level < 1)
		{
			Health.gameObject.SetActive(false);
			Production.gameObject.SetActive(false);
			Capacity.gameObject.SetActive(false);
			return;
		}


		// Each bar label is "current+diff", e.g. health 400 rising to 500 reads "400+100".
		int diff;

		//HEALTH
		diff = building.Data.GetMaxHealth(nextlevel) - building.Data.GetMaxHealth();
		SetProgressBarValues(Health, (building.Data.GetMaxHealth()) + "+" + diff, ((float)building.Data.GetMaxHealth() / (float)building.Data.GetTopHealth()),
			(float)building.Data.GetMaxHealth(nextlevel) / (float)building.Data.GetTopHealth());

		//PRODUCTION
		Production.gameObject.SetActive(false);
		if (building.Data.Type == BuildingItem.types.GoldMine || building.Data.Type == BuildingItem.types.OilWell)
		{
			Production.gameObject.SetActive(true);
			// Gold mines and oil wells are expected to be Miner instances; the cast throws
			// otherwise.
			Miner miner = (Miner)building;

			int cur = (int)miner.GetAmountEachHour();

			diff = (int)miner.GetAmountEachHour(nextlevel) - cur;
			SetProgressBarValues(Production, cur + "+" + diff + "/" + i18n.i.t("hour", true), cur / miner.GetTopAmountEachHour(), miner.GetAmountEachHour(nextlevel) / miner.GetTopAmountEachHour());
		}

		//CAPACITY
		Capacity.gameObject.SetActive(false);
		if (building.Data.Type == BuildingItem.types.GoldStorage || building.Data.Type == BuildingItem.types.OilStorage
			|| building.Data.Type == BuildingItem.types.GoldMine || building.Data.Type == BuildingItem.types.OilWell)
		{
			Capacity.gameObject.SetActive(true);
			int cur = building.Data.GetCapacity();
			diff = building.Data.GetCapacity(nextlevel) - cur;
			SetProgressBarValues(Capacity, cur + "+" + diff, (float)cur / (float)building.Data.GetTopCapacity(), (float)building.Data.GetCapacity(nextlevel) / (float)building.Data.GetTopCapacity());
		}
		else
		{
			// Without a capacity bar, the production bar takes over the capacity slot so no gap is
			// left.
			Production.position = Capacity.position;
		}

		// Hangars and airfields went through the else branch above, but their production bar is
		// hidden, so only capacity is shown.
		if (building.Data.Type == BuildingItem.types.Hangar || building.Data.Type == BuildingItem.types.AirField)
		{
			Capacity.gameObject.SetActive(true);
			int cur = building.Data.GetCapacity();
			diff = building.Data.GetCapacity(nextlevel) - cur;
			SetProgressBarValues(Capacity, cur + "+" + diff, (float)cur / (float)building.Data.GetTopCapacity(), (float)building.Data.GetCapacity(nextlevel) / (float)building.Data.GetTopCapacity());
		}

		// Buildings below level 1 return earlier, so their button gets no handler here.
		this.upgradeButton.Click += OnUpgradeClick;
	}

	public void OnUpgradeClick(GameObject b)
	{
		Selecter.Instance.UpgradeActiveObject();
	}
	/// <summary>
	/// Expects children named "ProgressBar", "ProgressBarDark" and "Label" under obj; the bright
	/// bar shows the new value and the dark bar the old one.
	/// </summary>
	private void SetProgressBarValues(Transform obj, string label, float old, float newvalue = 1f)
	{
		obj.Find("ProgressBar").GetComponent<ProgressBar>().SetPercentage(newvalue);
		obj.Find("ProgressBarDark").GetComponent<ProgressBar>().SetPercentage(old);
		obj.Find("Label").GetComponent<TextMesh>().text = label;
	}
}
