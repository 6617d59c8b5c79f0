/*
 * Holds the build screen's selection and hands the chosen building type to the camp scene. Select
 * moves the border, shows info, and hides the construct button for disabled items.
 * Build(GameObject) stores the type and carries this object into "MultiplayerMain". There, Build()
 * asks CampManager for a ghost and then destroys the object, so the two Build calls must run in
 * that order.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using static i18n;

public class Builder : MonoBehaviour
{
	private static Builder _Instance;
	public static Builder Instance
	{
		get
		{
			// Cached after the first successful lookup; if no Builder exists, every access
			// searches again and returns null.
			if (_Instance == null)
			{
				_Instance = FindObjectOfType<Builder>();
			}
			return _Instance;
		}
	}

	public MyButton ButtonBuild;
	public BuildScreenItem ActiveItem;
	public BuildingItem.types TypeToBuild;
	public TextMeshPro DescriptionTitle;
	public TextMeshPro Description;
	public TextMesh health;
	public GameObject ConstructButton;
	public Transform SelectBorder;

	void Start()
	{
		ButtonBuild.Click += Build;
	}

	public void Select(BuildScreenItem o)
	{
		ActiveItem = o;
		SelectBorder.gameObject.SetActive(true);
		SelectBorder.position = ActiveItem.transform.position;

		if (ConstructButton != null)
        {
			ConstructButton.SetActive(!o.IsDisabled());
		}

		ShowInfo(o);
	}
	public void Deselect()
	{
		SelectBorder.gameObject.SetActive(false);
	}

	void ShowInfo(BuildScreenItem o)
	{
		Debug.Log("TODO: show info for builder");
		DescriptionTitle.text = i.t(o.ReadValuesFrom.Type.ToString(), true);
		Description.text = i.t(o.ReadValuesFrom.Type.ToString() + "Description", true);
		this.health.text = "" + o.ReadValuesFrom.MaxHealth[0];
	}

	public void Build(GameObject Button)
	{
		if (ActiveItem == null)
        {
			return;
        }

		TypeToBuild = ActiveItem.Type;

		DontDestroyOnLoad(gameObject);
		SceneManager.LoadScene("MultiplayerMain");
	}

	public void Build()
    {
		CampManager.Instance.BuildGhost(TypeToBuild);
		Destroy(gameObject);
	}
}
