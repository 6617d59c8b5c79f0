/*
 * Sets up one selectable entry on the build screen. Start fills its labels from the assigned
 * BuildingModel and the player's current building counts, then dims and flags the entry once the
 * number allowed for the main building level is reached. Clicks go to Builder, which reads
 * IsDisabled to decide whether to offer construction.
 */
using UnityEngine;
using TMPro;

public class BuildScreenItem : MonoBehaviour
{
	public BuildingItem.types Type;
	public BuildingModel ReadValuesFrom;
	public TextMeshPro Title;
	public TextMesh Price;

	public TextMeshPro BuiltTitle;
	public TextMeshPro BuiltNumber;
	public TextMeshPro TimeMeasure;

	private bool disabled = false;

	void Start()
	{
		i18n.i.t(Title, ReadValuesFrom.Type.ToString(), true);
		Price.text = ReadValuesFrom.GetPriceToUpgrade().ToString();

		i18n.i.t(BuiltTitle, "Built", true);
		int BuiltNumberSum = ReadValuesFrom.GetMaxAllowedForMainBuilding(Multiplayer.Instance.MainBuildingLevel);

		BuiltNumber.text = Multiplayer.Instance.ExistingBuildingsCount[(int)ReadValuesFrom.Type] + "/" + BuiltNumberSum;
		TimeMeasure.text = MultiplayerSettings.SecondsToCute(ReadValuesFrom.GetBuildTime(1));

		// Example: 3 allowed with 3 already built gives 3 <= 3, so the item is disabled, though it
		// can still be selected.
		if (BuiltNumberSum <= Multiplayer.Instance.ExistingBuildingsCount[(int)ReadValuesFrom.Type])
        {
			Disable();
		}
	}

	private void OnMouseDown()
    {
		Builder.Instance.Select(this);
	}

	public void Select()
    {
		OnMouseDown();
	}

	public bool IsDisabled()
    {
		return disabled;
	}

	public void Disable()
	{
		disabled = true;
		Color color;
		color = GetComponent<SpriteRenderer>().material.color;
		color.a = 0.5f;
		GetComponent<SpriteRenderer>().material.color = color;

		// Iterating a Transform visits only direct children, so deeper sprites keep full opacity.
		foreach (Transform child in transform)
        {
			if (child.GetComponent<SpriteRenderer>() != null)
			{
				color = child.GetComponent<SpriteRenderer>().material.color;
				color.a = 0.5f;
				child.GetComponent<SpriteRenderer>().material.color = color;
			}
        }
    }
}
