/*
 * Fills a mission detail panel from a LevelData: the localized title and map, the level number,
 * the enemy pilot's name, victories and close-up, money rewards, and a grid of plane sprites. It
 * then shows exactly one of three things: the start button, a locked marker, or a main-building
 * upgrade notice giving the required level.
 */
using System;
using SimpleJSONOld;
using UnityEngine;

public class MissionOverview : MonoBehaviour
{
	public TMPro.TextMeshPro LevelNumber;
	public TMPro.TextMeshPro Map;
	public GameObject Planes;
	public TMPro.TextMeshPro Reward;
	public TMPro.TextMeshPro Title;
	public MyButton ButtonStart;
	public GameObject Locked;
	public TMPro.TextMeshPro PilotName;
	public TMPro.TextMeshPro Victories;
	public GameObject RewardLabel;
	public SpriteRenderer Closeup;
	public GameObject UpgradeMainBuilding;

	public void SetData(LevelData Data)
	{
		Title.text = Data.GetTitle();
		Scene.i18n.t(Title);
		LevelNumber.text = Data.GetLevelNumber().ToString()+".";
		Map.text = Data.GetMap();
		Scene.i18n.t(Map);

		JSONObject Pilot = Data.GetPilot();
		PilotName.text = Enemy.GetPilotName(Pilot["name"].Value);
		Scene.i18n.t(PilotName);
		Victories.text = Pilot["victories"].Value;

		string name = Pilot["name"].Value;
		Sprite Sp = Resources.Load<Sprite>(name + "-closeup");
		if (Sp != null)
		{
			Closeup.sprite = Sp;
		}

		// Only prizes of type money are listed, separated by commas; with none, the reward text is
		// left empty.
		string rewards = "";
		bool first = true;
		foreach (JSONObject prize in Data.GetPrizes())
		{
			
			if (prize["type"].Value == "money")
			{
				rewards += (first ? "" : ", ") + prize["value"].Value;
				first = false;
			}
				
		}
		Reward.text = rewards;

		int i = 0;
		foreach (string PlaneName in Data.GetPlaneNames())
		{
			// These three names are skipped. Planes whose sprite is not found neither appear nor
			// advance i, which keeps the grid free of gaps.
			if (PlaneName == "Gotha1" || PlaneName == "GothaG5" || PlaneName == "Zeppelin")
				continue;
			Sprite sp = Resources.Load<Sprite>(PlaneName + "/" + PlaneName + "1");
			if (sp != null)
			{
				GameObject g = new GameObject();
				g.name = PlaneName;
				SpriteRenderer sr = g.AddComponent<SpriteRenderer>();
				sr.sprite = UnityEngine.Object.Instantiate(sp);
				g.transform.parent = Planes.transform;
				// Three planes per row, with half a unit between rows: i = 4 gives the local
				// position (1, -0.5).
				g.transform.localPosition = new Vector3(i % 3, -((i - (i % 3)) / 3) * .5f, 0);
				i++;
			}
		}

		if (Data.GetLevelNumber() > UserManager.Instance.User.MaxLevel)
		{
			ButtonStart.gameObject.SetActive(false);
			Locked.SetActive(true);
			UpgradeMainBuilding.SetActive(false);
		}
		else if (Multiplayer.Instance != null && !Multiplayer.Instance.CanPlayPractiseModeLevel(Data.GetLevelNumber()))
		{
			ButtonStart.gameObject.SetActive(false);
			Locked.SetActive(false);
			UpgradeMainBuilding.SetActive(true);

			// Replaces every character 5 in the localized text with the required main-building
			// level.
			Helper.FindInChild(UpgradeMainBuilding.transform, "Text").GetComponent<TMPro.TextMeshPro>().text = i18n.i.t("MainBuildingLevelRequired").Replace("5", Multiplayer.Instance.RequiredMainBuildingLevel(Data.GetLevelNumber()) + "");
		}
		else
		{
			ButtonStart.gameObject.SetActive(true);
			Locked.SetActive(false);
			UpgradeMainBuilding.SetActive(false);
		}


	}
}
