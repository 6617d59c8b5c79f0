/*
 * Runs the multiplayer tutorial as a state machine over the user's saved MultiplayerProgressState,
 * walking the player through a gold mine, collecting resources, an oil well, removing trees, a
 * hangar and an attack. In the main scene, once the camp has loaded, NextMultiplayerMainTutorial
 * compares the state with the finished (HasBuildings) and queued (WillHaveBuildings) building
 * counts, saving and re-entering itself until a state shows something. In the build scene it only
 * places arrows on the shop. Each step opens a TutorialController popup or the TutorialHelper
 * bubble and subscribes to a button click, a selection, a ghost confirm or cancel, or a
 * CampManager event. When that fires, the step writes the next state, saves it, and either calls
 * NextMultiplayerMainTutorial again or opens the build screen, where the saved state decides what
 * the build scene shows.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class MultiplayerTutorial : MonoBehaviour {
	MultiplayerPopup ActivePopup;
	public GameObject GoldMinePopupPrefab;
	public Sprite WorkHouse;
	public Sprite MainBuilding;

	/// <summary>
	/// Hold the instance most recently created by the getters below.
	/// </summary>
	GameObject pTutorialWelcome1;
	GameObject pTutorialWelcome2;


	/// <summary>
	/// Each read loads the prefab from Resources and instantiates a fresh copy, so reading it twice
	/// makes two popups. Callers read it once per step and keep the TutorialController in a local.
	/// </summary>
	public GameObject TutorialWelcome1
	{
		get
		{
			pTutorialWelcome1 = (GameObject)Instantiate(Resources.Load("TutorialWelcome1"));
			Debug.LogError("getting tutorial1");
			return pTutorialWelcome1;
		}
	}

	
	public GameObject TutorialWelcome2
	{
		get
		{
			pTutorialWelcome2 = (GameObject)Instantiate(Resources.Load("TutorialWelcome2"));
			Debug.LogError("getting tutorial2");
			return pTutorialWelcome2;
		}
	}

	/// <summary>
	/// TutorialHelper is the speech-bubble object used by ShowHelper and HideHelper. It must be
	/// non-null before either is called.
	/// </summary>
	public GameObject TutorialMainBuilding;
	public GameObject ArrowPrefab;
	public GameObject RemoveTreeCircle;
	public GameObject TutorialHelper;

	/// <summary>
	/// Set by PointGoldMine and moved later by NextGoldMine1. PointOilWell uses a local variable of
	/// the same name instead.
	/// </summary>
	GameObject Arrow;

	// The handlers that the waits below subscribe, kept so that each goes once done or replaced.
	CampManager.OnBuildingFinishedEventHandler OilWellFinished;
	CampManager.OnBuildingRemovedEventHandler TreeRemoved;
	CampManager.OnBuildingFinishedEventHandler HangarFinished;
	
	/// <summary>
	/// Dispatches by scene name. TutorialHelper has to be looked up again in MultiplayerMain
	/// because the scene object is new after each load. It is hidden before the first step may show
	/// it. The main scene's step runs once the camp has loaded, so the building counts it reads are
	/// the camp's.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if(Application.loadedLevelName == "MultiplayerMain")
		{
			TutorialHelper = GameObject.Find("TutorialHelper");
			HideHelper();
			
			CampManager.Instance.CampLoaded += NextMultiplayerMainTutorial;
		}
		else if(Application.loadedLevelName == "MultiplayerBuild")
		{
			NextMultiplayerBuildTutorial();
		}
	}

	/// <summary>
	/// Every transitional branch writes the next state, saves it and calls itself again, so one
	/// call can cross several states. For example, BuildGoldMine with a finished gold mine
	/// (HasBuildings = 1) becomes CollectResources, and the re-entry shows the collect popup. A
	/// state with no branch here does nothing.
	/// </summary>
	void NextMultiplayerMainTutorial()
	{
		//hack to update progress state to BuildGoldMine
		if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.Finish)
		{
			return;
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.Welcome)
		{
			// A player in Welcome who already has or is building a gold mine skips the welcome.
			// The new state is only set in memory here; the branches below save it once they move
			// it further.
			if(Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.GoldMine] > 0 || Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.GoldMine] > 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.BuildGoldMine;
				Debug.LogError("we will have a gold mine so setting it to :"+UserManager.Instance.User.MultiplayerProgressState);
			}
		}

		if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.Welcome)
		{
			Welcome();
		}	
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.BuildGoldMine)
		{
			// The branches are checked in this order: the player is placing a gold mine now
			// (Builder type), one is finished, one is under construction, or none exists yet. In
			// the last case the bubble sends them to the shop.
			if(Builder.Instance != null && Builder.Instance.TypeToBuild == BuildingItem.types.GoldMine)
			{
				BuildGoldMine();
			}
			else if(Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.GoldMine] > 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.CollectResources;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}		
			else if(Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.GoldMine] > 0 )
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.BuildingGoldMine;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}		
			else
			{
				ShowHelper(i18n.i.t("GoToShopGoldMine"));
			}
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.BuildingGoldMine)
		{
			WaitForGoldMine();
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.CollectResources)
		{
			CollectResources();
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.BuildOilWell)
		{
			// A finished oil well moves on to RemoveTree. One under construction waits for it to
			// finish. Otherwise the player is prompted to open the build menu.
			if(Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.OilWell] > 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.RemoveTree;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
			else if(Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.OilWell] > 0)
			{
				WaitForOilWell();
			}
			else
			{
				BuildOilWell();
			}
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.PlacingOilWell)
		{
			// BuildOilWell's popup saves this state before the build screen opens. A queued well
			// with the Builder still holding an oil well means another one is being placed, so the
			// selection is hooked again.
			if(Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.OilWell] > 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.RemoveTree;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
			else if(Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.OilWell] > 0)
			{
				if(Builder.Instance != null && Builder.Instance.TypeToBuild == BuildingItem.types.OilWell)
				{
					PlaceOilWell();
				}
				else
				{
					WaitForOilWell();
				}
			}
			else if(Builder.Instance != null && Builder.Instance.TypeToBuild == BuildingItem.types.OilWell)
			{
				PlaceOilWell();
			}
			else
			{
				ShowHelper(i18n.i.t("GoToShopOilWell"));
			}	
			
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.RemoveTree)
		{
			// A hangar that exists or is queued jumps straight to AttackCamp. An empty tree range
			// moves on to BuildHangar. Otherwise the remove-trees prompt is shown.
			if(Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.Hangar] > 0 || Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.Hangar] > 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.AttackCamp;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
			else if(CountTrees() == 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.BuildHangar;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
			else
			{
				RemoveTrees();
			}
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.RemovingTrees)
		{
			// HighlightTrees redraws the circles and re-subscribes the removal counter, so
			// resuming in this state works after a reload. A nonzero count waits for that counter
			// to reach zero.
			if(Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.Hangar] > 0 || Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.Hangar] > 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.AttackCamp;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
			else if(HighlightTrees() == 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.BuildHangar;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.BuildHangar)
		{
			// Same shape as BuildOilWell, but for the hangar.
			if(Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.Hangar] > 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.AttackCamp;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
			else if(Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.Hangar] > 0)
			{
				WaitForHangar();
			}
			else
			{
				BuildHangar();
			}
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.PlacingHangar)
		{
			// Same shape as PlacingOilWell, but for the hangar.
			if(Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.Hangar] > 0)
			{
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.AttackCamp;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
			else if(Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.Hangar] > 0)
			{
				if(Builder.Instance != null && Builder.Instance.TypeToBuild == BuildingItem.types.Hangar)
				{
					PlaceHangar();
				}
				else
				{
					WaitForHangar();
				}
			}
			else if(Builder.Instance != null && Builder.Instance.TypeToBuild == BuildingItem.types.Hangar)
			{
				PlaceHangar();
			}
			else
			{
				ShowHelper(i18n.i.t("GoToShopHangar"));
			}	
			
			
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.AttackCamp)
		{
			AttackCamp();
		}
		else if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.PractiseAttack)
		{
			// This state finishes without showing anything.
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.Finish;
			UserManager.Instance.SaveUser();
		}
	}

	/// <summary>
	/// Runs in the build scene. The arrow appears only while nothing of the wanted type is queued
	/// yet. At most one of the two states can match.
	/// </summary>
	void NextMultiplayerBuildTutorial()
	{
		if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.BuildGoldMine && Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.GoldMine] == 0)
		{
			PointGoldMine();
		}
		if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.PlacingOilWell && Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.OilWell] == 0)
		{
			PointOilWell();
		}
	}

	/// <summary>
	/// Chains three popups through nested TutorialStreakDone handlers. Dragging, selection and the
	/// bottom menu stay off until the last one closes.
	/// </summary>
	void Welcome()
	{
		MultiplayerCamera.Instance.DisableDrag();

		MenuBottom.Instance.gameObject.SetActive(false);
		Selecter.Instance.Disable();

		TutorialController Tutorial = TutorialWelcome1.GetComponent<TutorialController>();
		
		Scene.i18n.TranslateGameObject(Tutorial.gameObject);
		Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;		
		// The first popup points 0.7 units below the attack button.
		Tutorial.StartManualTutorial(new Vector2(MenuBottom.Instance.ButtonAttack.transform.position.x, MenuBottom.Instance.ButtonAttack.transform.position.y - 0.7f), i18n.i.t("MultiplayerTutorial1"), true);
		
		Tutorial.TutorialStreakDone += delegate(TutorialController Controller) {
			
			Tutorial = TutorialWelcome1.GetComponent<TutorialController>();
			Scene.i18n.TranslateGameObject(Tutorial.gameObject);
			// Reads the first main building returned, so the camp must contain one.
			Vector3 MainBuildingPos = CampManager.Instance.GetBuildingsWithType(BuildingItem.types.MainBuilding)[0].GetComponent<MultiplayerBuilding>().GetCenter();
			Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;
			MultiplayerCamera.Instance.ZoomInOn(MainBuildingPos);
			// Applies the camera lock at once, before positions that depend on the camera are
			// read.
			MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();
			// Unparented so the popup stays at the main building's world position instead of
			// moving with the camera interface.
			Tutorial.transform.parent = null;

			Tutorial.StartManualTutorial(new Vector2(MainBuildingPos.x, MainBuildingPos.y), i18n.i.t("MultiplayerTutorial2"), true, true);
			
			Tutorial.TutorialStreakDone += delegate(TutorialController controller1) {
				// The bottom menu is restored here because the third popup points at its build
				// button.
				MenuBottom.Instance.gameObject.SetActive(true);
				
				
				Tutorial = TutorialWelcome2.GetComponent<TutorialController>();
				Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;
				Scene.i18n.TranslateGameObject(Tutorial.gameObject);
				MultiplayerCamera.Instance.ZoomToDefault();
				MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();
				Tutorial.transform.position = new Vector3(MultiplayerCamera.Instance.transform.position.x,MultiplayerCamera.Instance.transform.position.y,Tutorial.transform.position.z);
				
				Tutorial.StartManualTutorial(new Vector2(MenuBottom.Instance.ButtonBuild.transform.position.x + 0.2f, MenuBottom.Instance.ButtonBuild.transform.position.y - 2), i18n.i.t("MultiplayerTutorial3"), false, true);
				// Saved before the player clicks, so a reload from here resumes at the gold mine
				// step rather than replaying the welcome.
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.BuildGoldMine;
				UserManager.Instance.SaveUser();

				// Clicking the build button closes the popup. Its streak-done handler then
				// re-enables input and opens the build screen.
				MenuBottom.Instance.ButtonBuild.Click += delegate(GameObject button) {
					Tutorial.OnOk(null);
				};

				Tutorial.TutorialStreakDone += delegate(TutorialController Controller1) {
					Selecter.Instance.Enable();
					MultiplayerCamera.Instance.EnableDrag();
					Multiplayer.Instance.GoToBuildScreen();
				};
			};	
		};
	}
	
	/// <summary>
	/// A negative y scale flips the arrow vertically. It takes the resource button's x, with y
	/// fixed at -2.5 and z at -1.
	/// </summary>
	void PointGoldMine()
	{

		Debug.LogError("pointgoldmine");
		Arrow = GameObject.Instantiate(ArrowPrefab);
		Vector3 scale = Arrow.transform.localScale;
		scale.y *= -1;
		Arrow.transform.localScale = scale;
	
		Vector3 pos = MultiplayerBuildController.Instance.ButtonResource.transform.position;
		pos.z = -1;
		pos.y = -2.5f;
		Arrow.transform.position = pos;
		
		MultiplayerBuildController.Instance.OnSectionChange += NextGoldMine1;
	}
	
	/// <summary>
	/// Called on OnSectionChange after PointGoldMine has created Arrow. It reparents the arrow to
	/// the shop's ButtonBuild at local offset (-4, 0, -2), turned -90 degrees about z.
	/// </summary>
	public void NextGoldMine1()
	{
		Debug.LogError("nextgoldmine1");
		Transform ButtonBuild = Helper.FindInChild(MultiplayerBuildController.Instance.ShopInfoHolder.transform, "ButtonBuild");
		Vector3 pos = new Vector3(-4, 0, -2);
		Arrow.transform.parent = ButtonBuild;
		Arrow.transform.localPosition = pos;
		Arrow.transform.localEulerAngles = new Vector3(0, 0, -90);
	}
	/// <summary>
	/// Removing before adding keeps a single subscription however often this step is entered.
	/// </summary>
	void BuildGoldMine()
	{
		Selecter.Instance.OnSelect -= OnSelectGoldMine;
		Selecter.Instance.OnSelect += OnSelectGoldMine;
	}
	
	/// <summary>
	/// Selections without a GhostMover are ignored, so only picking up the ghost of the building
	/// being placed triggers the popup. The handler then removes itself so the popup appears once.
	/// </summary>
	void OnSelectGoldMine()
	{
		if(Selecter.Instance.Active.GetComponent<GhostMover>() == null)
		{
			return;
		}
		
		Selecter.Instance.OnSelect -= OnSelectGoldMine;
		
		TutorialController Tutorial = TutorialWelcome1.GetComponent<TutorialController>();
		
		Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;
		
		Tutorial.transform.position = new Vector3(MultiplayerCamera.Instance.transform.position.x,MultiplayerCamera.Instance.transform.position.y,Tutorial.transform.position.z);
		Scene.i18n.TranslateGameObject(Tutorial.gameObject);
		Tutorial.StartManualTutorial(new Vector2(-2.89f, 1.93f), i18n.i.t("MultiplayerTutorial4"), false, true, false, true);
		
		// Either confirming or cancelling the placement closes the popup.
		Selecter.Instance.Active.GetComponent<GhostMover>().OnConfirm += delegate {
			Tutorial.OnOk(null);
		};
		Selecter.Instance.Active.GetComponent<GhostMover>().OnCancel += delegate {
			Tutorial.OnOk(null);
		};
		Tutorial.TutorialStreakDone += delegate(TutorialController Controller) {
			// If something is still selected the mine counts as placed and the state moves to
			// BuildingGoldMine. Otherwise the state stays BuildGoldMine and is re-checked against
			// the building counts.
			if(Selecter.Instance.Active != null){
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.BuildingGoldMine;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}else{
				NextMultiplayerMainTutorial();
			}
		};
		
	}

		
	/// <summary>
	/// Uses the same remove-then-add pattern so a repeated wait leaves one handler.
	/// </summary>
	void WaitForGoldMine()
	{
		ShowHelper(i18n.i.t("WaitForGoldMine"));
		CampManager.Instance.OnBuildingFinished -= OnGoldMineFinished;
		CampManager.Instance.OnBuildingFinished += OnGoldMineFinished;
	}
	
	void OnGoldMineFinished(MultiplayerBuilding Building)
	{
		// Other buildings finishing are ignored. Only a gold mine removes the handler and advances
		// the state.
		if(Building.Data.Type == BuildingItem.types.GoldMine)
		{
			CampManager.Instance.OnBuildingFinished -= OnGoldMineFinished;
			HideHelper();
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.CollectResources;
			UserManager.Instance.SaveUser();
			NextMultiplayerMainTutorial();
		}
	}

	void OnGiveDiamonds()
	{
		NetworkAdapter.Instance.OnNoMoreOnGoingRequests -= OnGiveDiamonds;
		Camera.main.GetComponent<MultiplayerCamera>().ZoomToDefault();
		MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();

		TutorialController Tutorial = TutorialWelcome1.GetComponent<TutorialController>();
		
		Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;
		
		Tutorial.transform.position = new Vector3(MultiplayerCamera.Instance.transform.position.x,MultiplayerCamera.Instance.transform.position.y,Tutorial.transform.position.z);
		Scene.i18n.TranslateGameObject(Tutorial.gameObject);
		Tutorial.StartManualTutorial(Vector2.zero, i18n.i.t("GiveDiamondsTutorial"), true);
		
		Tutorial.TutorialStreakDone += delegate(TutorialController Controller) {
			UserManager.Instance.User.Diamonds++;
			NetworkAdapter.Instance.GiveDiamonds(1, delegate(OkRequest request) {
				NextMultiplayerMainTutorial();
			}, delegate(string Error) {
				Debug.LogError(Error);
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.CollectResources;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			});
		};	
	}
	
	void SpeedupGoldMine()
	{
		if(Multiplayer.Instance.WillHaveBuildings[(int)BuildingItem.types.GoldMine] == 0)
		{
			return;
		}
		MultiplayerCamera.Instance.DisableDrag();
		Selecter.Instance.Deselect();
		HideHelper();
		Miner GoldMine = (Miner)CampManager.Instance.GetBuildingsWithType(BuildingItem.types.GoldMine)[0];
		TutorialController Tutorial = TutorialWelcome2.GetComponent<TutorialController>();

		Scene.i18n.TranslateGameObject(Tutorial.gameObject);
		Vector3 pos = GoldMine.GetCenter();
		Selecter.Instance.Select(GoldMine.GetComponent<SelectableBuilding>());
		
		MultiplayerCamera.Instance.PreventGoingToDefaultPosition = true;
		Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;		
		Tutorial.transform.position = MultiplayerCamera.Instance.transform.position;
		
		
		MultiplayerCamera.Instance.ZoomInOn(pos);


		MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();
		
		Tutorial.StartManualTutorial(new Vector2(MenuBottom.Instance.UpgradingMenu.GetComponent<UpgradingMenu>().ButtonSpeedup.transform.position.x, MenuBottom.Instance.UpgradingMenu.GetComponent<UpgradingMenu>().ButtonSpeedup.transform.position.y  - 0.7f), i18n.i.t("SpeedupGoldMineTutorial"), false, true);
		MenuBottom.Instance.UpgradingMenu.GetComponent<UpgradingMenu>().ButtonSpeedup.Click += delegate(GameObject button) {
			Tutorial.OnOk(null);
		};
		
		Tutorial.TutorialStreakDone += delegate(TutorialController Controller) {
			Selecter.Instance.Enable();
			MultiplayerCamera.Instance.EnableDrag();
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.CollectResources;
			UserManager.Instance.SaveUser();
			NextMultiplayerMainTutorial();
		};	
	}
	
	/// <summary>
	/// With no finished gold mine the collect step is skipped and the state moves on to
	/// BuildOilWell.
	/// </summary>
	void CollectResources()
	{
		if(Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.GoldMine] == 0)
		{
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.BuildOilWell;
			UserManager.Instance.SaveUser();
			NextMultiplayerMainTutorial();
			return;
		}
		
		MultiplayerCamera.Instance.DisableDrag();
		Selecter.Instance.Deselect();
		HideHelper();
		// Takes the first gold mine and casts it to Miner. This needs HasBuildings above 0, which
		// the check above guarantees.
		Miner GoldMine = (Miner)CampManager.Instance.GetBuildingsWithType(BuildingItem.types.GoldMine)[0];
		GoldMine.ForceShowMarker();
		TutorialController Tutorial = TutorialWelcome1.GetComponent<TutorialController>();
		
		Scene.i18n.TranslateGameObject(Tutorial.gameObject);
		Vector3 pos = GoldMine.GetCenter();
		// The camera goes to its default view first, so the popup is centred on that view. Only
		// then does it zoom onto the mine, with the return to default suppressed.
		MultiplayerCamera.Instance.ZoomToDefault();

		MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();

		Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;		
		Tutorial.transform.position = new Vector3(MultiplayerCamera.Instance.transform.position.x,MultiplayerCamera.Instance.transform.position.y,Tutorial.transform.position.z);

		MultiplayerCamera.Instance.PreventGoingToDefaultPosition = true;
		MultiplayerCamera.Instance.ZoomInOn(pos);

		MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();

		// The pointer sits one unit above the mine's centre. Gathering from the mine closes the
		// popup, which moves the state to BuildOilWell.
		Tutorial.StartManualTutorial(new Vector2(pos.x, pos.y + 1), i18n.i.t("MultiplayerTutorial5"), false, true);
		GoldMine.OnGatherResources += delegate() {
			Tutorial.OnOk(null);
		};
		
		Tutorial.TutorialStreakDone += delegate(TutorialController Controller) {
			MultiplayerCamera.Instance.EnableDrag();
			
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.BuildOilWell;
			UserManager.Instance.SaveUser();
			NextMultiplayerMainTutorial();
		};
	}

	void BuildOilWell()
	{
		MultiplayerCamera.Instance.DisableDrag();
		Selecter.Instance.Deselect();
		TutorialController Tutorial = TutorialWelcome2.GetComponent<TutorialController>();
		
		Scene.i18n.TranslateGameObject(Tutorial.gameObject);	
		Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;	
		MultiplayerCamera.Instance.ZoomToDefault();

		MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();

		Tutorial.transform.position = new Vector3(MultiplayerCamera.Instance.transform.position.x,MultiplayerCamera.Instance.transform.position.y,Tutorial.transform.position.z);
				
		// The pointer is offset 0.2 right and 2 down from the build button.
		Tutorial.StartManualTutorial(new Vector2(MenuBottom.Instance.ButtonBuild.transform.position.x + 0.2f, MenuBottom.Instance.ButtonBuild.transform.position.y - 2), i18n.i.t("MultiplayerTutorial6"), false, true);
		MenuBottom.Instance.ButtonBuild.Click += delegate(GameObject button) {
			Tutorial.OnOk(null);
		};
		
		Tutorial.TutorialStreakDone += delegate(TutorialController Controller) {
			MultiplayerCamera.Instance.EnableDrag();
			// PlacingOilWell is saved before GoToBuildScreen so that NextMultiplayerBuildTutorial
			// sees it when the build scene loads.
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.PlacingOilWell;
			UserManager.Instance.SaveUser();
			Multiplayer.Instance.GoToBuildScreen();
		};	
	}
	
	/// <summary>
	/// On the next section change the arrow is reparented to the shop's OilWell entry and set at
	/// local y -1, z -1. The closure captures both pos and the local arrow.
	/// </summary>
	void PointOilWell()
	{
		GameObject Arrow = GameObject.Instantiate(ArrowPrefab);
		Vector3 scale = Arrow.transform.localScale;
		scale.y *= -1;
		Arrow.transform.localScale = scale;
		
		Vector3 pos = MultiplayerBuildController.Instance.ButtonResource.transform.position;
		pos.z = -1;
		pos.y = -2.5f;
		Arrow.transform.position = pos;
		
		MultiplayerBuildController.Instance.OnSectionChange += delegate() {
		
			pos = Helper.FindInChild(MultiplayerBuildController.Instance.ResourceHolder.transform, "OilWell").position;
			Arrow.transform.parent = Helper.FindInChild(MultiplayerBuildController.Instance.ResourceHolder.transform, "OilWell");
			Arrow.transform.position = pos;
			pos = Arrow.transform.localPosition;
			pos.y = -1;
			pos.z = -1;
			Arrow.transform.localPosition = pos;
		};
	}
	
	void PlaceOilWell()
	{
		Selecter.Instance.OnSelect -= OnSelectOilWell;
		Selecter.Instance.OnSelect += OnSelectOilWell;
	}
	
	/// <summary>
	/// As with the gold mine, only a GhostMover selection counts. Confirm and cancel both re-enter
	/// the state machine, and PlacingOilWell then chooses wait, place again or the shop hint from
	/// the counts.
	/// </summary>
	void OnSelectOilWell()
	{
		if(Selecter.Instance.Active.GetComponent<GhostMover>() == null)
		{
			return;
		}
		Selecter.Instance.OnSelect -= OnSelectOilWell;
		ShowHelper(i18n.i.t("PlaceOilWell"));
		Selecter.Instance.Active.GetComponent<GhostMover>().OnConfirm += delegate {
			NextMultiplayerMainTutorial();
		};
		Selecter.Instance.Active.GetComponent<GhostMover>().OnCancel += delegate {
			NextMultiplayerMainTutorial();
		};
	}
	
	/// <summary>
	/// The previous closure stored in OilWellFinished is removed before a new one replaces it, so
	/// only one is ever subscribed from here.
	/// </summary>
	void WaitForOilWell()
	{
		ShowHelper(i18n.i.t("WaitForOilWell"));
		CampManager.Instance.OnBuildingFinished -= OilWellFinished;
		OilWellFinished = delegate(MultiplayerBuilding Building) {
			if(Building.Data.Type == BuildingItem.types.OilWell)
			{
				CampManager.Instance.OnBuildingFinished -= OilWellFinished;
				HideHelper();
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.RemoveTree;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
		};
		CampManager.Instance.OnBuildingFinished += OilWellFinished;
	}

	/// <summary>
	/// Circles are drawn before the camera moves. The camera zooms onto raster cell (23, 6) and the
	/// popup has no pointer target.
	/// </summary>
	void RemoveTrees()
	{
		MultiplayerCamera.Instance.DisableDrag();
		HideHelper();

		HighlightTrees();

		MultiplayerCamera.Instance.ZoomToDefault();
		MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();
		TutorialController Tutorial = TutorialWelcome2.GetComponent<TutorialController>();
		
		Scene.i18n.TranslateGameObject(Tutorial.gameObject);
		Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;				
		Tutorial.transform.position = new Vector3(MultiplayerCamera.Instance.transform.position.x,MultiplayerCamera.Instance.transform.position.y,Tutorial.transform.position.z);
		MultiplayerCamera.Instance.ZoomInOn(new Vector3(MultiplayerSettings.RasterToUnit(23), MultiplayerSettings.RasterToUnit(6)));
		Tutorial.StartManualTutorial(Vector2.zero, i18n.i.t("MultiplayerTutorial7"), true);
		
		// Clicking the build button also closes this popup.
		MenuBottom.Instance.ButtonBuild.Click += delegate(GameObject button) {
			Tutorial.OnOk(null);
		};
		
		// Only the state is saved here. Progress afterwards comes from the removal counter set up
		// by HighlightTrees.
		Tutorial.TutorialStreakDone += delegate(TutorialController Controller) {
			MultiplayerCamera.Instance.EnableDrag();
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.RemovingTrees;
			UserManager.Instance.SaveUser();
		};	
	}

	/// <summary>
	/// Counts only buildings of type Tree among those the camp returns for the range (18, 6, 26,
	/// 6). For example, three trees and one other building give 3.
	/// </summary>
	int CountTrees()
	{
		List<MultiplayerBuilding> Buildings = CampManager.Instance.GetBuildingOnUnitRange(18, 6, 26, 6);
		int Count = 0;
		foreach(MultiplayerBuilding Building in Buildings)
		{
			if(Building.Data.Type == BuildingItem.types.Tree)
			{
				Count++;
			}
		}
		Debug.LogError("trees:"+Count);
		return Count;
	}

	/// <summary>
	/// Returns the number of trees in the range (CountTrees). The closure below keeps its own copy
	/// of Count and decrements it for removed trees. It re-runs the state machine when that copy
	/// reaches zero; a later call replaces it.
	/// </summary>
	int HighlightTrees()
	{
		List<MultiplayerBuilding> Buildings = CampManager.Instance.GetBuildingOnUnitRange(18, 6, 26, 6);
		foreach(MultiplayerBuilding Building in Buildings)
		{
			// Each circle sits at the building's position plus half its width and height,
			// converted from raster cells to units. It is parented to the building so a click can
			// reach the building through its parent.
			GameObject Circle = GameObject.Instantiate(RemoveTreeCircle, Building.transform.position + new Vector3(MultiplayerSettings.RasterToUnit(Building.Width)/2,  MultiplayerSettings.RasterToUnit(Building.Height)/2, 0), new Quaternion(0,0,0,0));
			Circle.transform.parent = Building.transform;
			Circle.GetComponent<MyButton>().Click += delegate(GameObject button) {
				// A click selects the building under the circle and shows a popup pointing 0.7
				// units below the remove button.
				Selecter.Instance.Select(button.transform.parent.GetComponent<SelectableBuilding>());
				MultiplayerCamera.Instance.ZoomToDefault();
				MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();
				TutorialController Tutorial = TutorialWelcome2.GetComponent<TutorialController>();
				
				Scene.i18n.TranslateGameObject(Tutorial.gameObject);			
				Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;
				Tutorial.transform.position = new Vector3(MultiplayerCamera.Instance.transform.position.x,MultiplayerCamera.Instance.transform.position.y,Tutorial.transform.position.z);				
				Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;				
				MultiplayerCamera.Instance.ZoomInOn(button.transform.parent.position);
				Tutorial.StartManualTutorial(new Vector2(MenuBottom.Instance.ButtonRemove.transform.position.x, MenuBottom.Instance.ButtonRemove.transform.position.y  - 0.7f), i18n.i.t("MultiplayerTutorial8"), true, true);
			};
		}

		// Taken from CountTrees, so the counter tracks trees only and not every circled building.
		int Count = CountTrees();

		// Any closure from an earlier call is removed before TreeRemoved is replaced.
		CampManager.Instance.OnBuildingRemoved -= TreeRemoved;
		TreeRemoved = delegate(BuildingItem.types Type) {
			if(Type == BuildingItem.types.Tree)
			{
				Count--;
				if(Count == 0)
				{
					CampManager.Instance.OnBuildingRemoved -= TreeRemoved;
					NextMultiplayerMainTutorial();
				}
			}
		};
		CampManager.Instance.OnBuildingRemoved += TreeRemoved;

		return Count;
	}

	/// <summary>
	/// If the player is already placing a hangar, the selection hook is added as well. The build
	/// prompt still follows in either case.
	/// </summary>
	void BuildHangar()
	{
		if(Builder.Instance != null && Builder.Instance.TypeToBuild == BuildingItem.types.Hangar)
		{
			PlaceHangar();
		}

		MultiplayerCamera.Instance.DisableDrag();
		TutorialController Tutorial = TutorialWelcome2.GetComponent<TutorialController>();
		
		Scene.i18n.TranslateGameObject(Tutorial.gameObject);
		Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;	
		MultiplayerCamera.Instance.ZoomToDefault();
		MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();
		Tutorial.transform.position = new Vector3(MultiplayerCamera.Instance.transform.position.x,MultiplayerCamera.Instance.transform.position.y,Tutorial.transform.position.z);
		Tutorial.StartManualTutorial(new Vector2(MenuBottom.Instance.ButtonBuild.transform.position.x, MenuBottom.Instance.ButtonBuild.transform.position.y  - 0.7f), i18n.i.t("MultiplayerTutorial9"), false, true);
		MenuBottom.Instance.ButtonBuild.Click += delegate(GameObject button) {
			Tutorial.OnOk(null);
		};

		Tutorial.TutorialStreakDone += delegate(TutorialController Controller) {
			MultiplayerCamera.Instance.EnableDrag();
			// PlacingHangar is saved before the build screen opens, so returning to the main scene
			// resumes placement.
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.PlacingHangar;
			UserManager.Instance.SaveUser();
			Multiplayer.Instance.GoToBuildScreen();

		};	
	}

	void PlaceHangar()
	{
		Selecter.Instance.OnSelect -= OnSelectHangar;
		Selecter.Instance.OnSelect += OnSelectHangar;
	}
	
	/// <summary>
	/// Unlike the oil well, confirming goes straight to waiting for the hangar. Cancelling
	/// re-checks the state.
	/// </summary>
	void OnSelectHangar()
	{
		if(Selecter.Instance.Active.GetComponent<GhostMover>() == null)
		{
			return;
		}
		Selecter.Instance.OnSelect -= OnSelectHangar;

		ShowHelper(i18n.i.t("PlaceHangar"));

		Selecter.Instance.Active.GetComponent<GhostMover>().OnConfirm += delegate {
			WaitForHangar();
		};
		Selecter.Instance.Active.GetComponent<GhostMover>().OnCancel += delegate {
			NextMultiplayerMainTutorial();
		};
	}
	
	/// <summary>
	/// Uses the same stored-closure pattern as WaitForOilWell. It logs every finished building but
	/// reacts only to a hangar.
	/// </summary>
	void WaitForHangar()
	{
		ShowHelper(i18n.i.t("WaitForHangar"));
		CampManager.Instance.OnBuildingFinished -= HangarFinished;
		HangarFinished = delegate(MultiplayerBuilding Building) {
			Debug.Log("Building finished " + Building.Data.Type.ToString());
			if(Building.Data.Type == BuildingItem.types.Hangar)
			{
				CampManager.Instance.OnBuildingFinished -= HangarFinished;
				HideHelper();
				UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.AttackCamp;
				UserManager.Instance.SaveUser();
				NextMultiplayerMainTutorial();
			}
		};
		CampManager.Instance.OnBuildingFinished += HangarFinished;
	}

	/// <summary>
	/// The popup is positioned one unit left of the camera centre before being parented to the
	/// interface.
	/// </summary>
	void AttackCamp()
	{
		HideHelper();
		Selecter.Instance.Deselect();
		
		TutorialController Tutorial = TutorialWelcome2.GetComponent<TutorialController>();
		
		Scene.i18n.TranslateGameObject(Tutorial.gameObject);


		MultiplayerCamera.Instance.ZoomToDefault();
		MultiplayerCamera.Instance.GetComponent<CameraLock>().Update();
		
		Tutorial.transform.position = new Vector3(MultiplayerCamera.Instance.transform.position.x - 1,MultiplayerCamera.Instance.transform.position.y,Tutorial.transform.position.z);
		Tutorial.transform.parent = MultiplayerCamera.Instance.Interface.transform;
		
		
		Tutorial.StartManualTutorial(new Vector2(MenuBottom.Instance.ButtonAttack.transform.position.x, MenuBottom.Instance.ButtonAttack.transform.position.y  - 0.7f), i18n.i.t("MultiplayerTutorial10"), false, true);

		
		// Any popup spawning, or the attack button closing this popup, marks the tutorial finished
		// and saved. Both paths write the same Finish state.
		PopupManager.Instance.OnPopupSpawned += delegate() {
			MultiplayerCamera.Instance.EnableDrag();
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.Finish;
			UserManager.Instance.SaveUser();
		};




		MenuBottom.Instance.ButtonAttack.Click += delegate(GameObject button) {
			Tutorial.OnOk(null);
		};
		Tutorial.TutorialStreakDone += delegate(TutorialController Controller) {
			MultiplayerCamera.Instance.EnableDrag();
			UserManager.Instance.User.MultiplayerProgressState = User.MultiplayerProgressStates.Finish;
			UserManager.Instance.SaveUser();

		};	
	}

	/// <summary>
	/// Writes the text to the Message object under the TextCloud child.
	/// </summary>
	void ShowHelper(string text)
	{
		TutorialHelper.SetActive(true);
		Helper.FindInChild(TutorialHelper.transform, "TextCloud").Find("Message").GetComponent<TextMeshPro>().text = text;
	}

	void HideHelper()
	{
		// The text is cleared before the bubble is hidden, so it never reappears with stale text.
		ShowHelper("");
		TutorialHelper.SetActive(false);
	}

	/// <summary>
	/// The gold-mine selection handler refers to this component, so it is removed when Selecter
	/// still exists. Selecter may already be destroyed at this point.
	/// </summary>
	void OnDestroy()
	{
		if(Selecter.Instance == null)
		{
			return;
		}
		Selecter.Instance.OnSelect -= OnSelectGoldMine;
	}
}
