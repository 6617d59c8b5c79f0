/*
 * Keeps the single building selection in the camp. Select tints the chosen building red, moves
 * this object and its arrows onto it, and sets the bottom menu and special button to match the
 * building's type and state; Deselect undoes this and restores the default menu. SelectedId
 * outlives a scene load, so the same building can be reselected once the camp has loaded. Mouse
 * presses on this object hand the selected movable building to the Mover.
 */
using UnityEngine;
using System.Collections.Generic;

public class Selecter : MonoBehaviour {

	/// <summary>
	/// Looks up the scene's Selecter on first use, and again whenever the cached reference compares
	/// null, as it does once the object is destroyed.
	/// </summary>
	public static Selecter Instance {
		get {
			if ( _Instance == null )
				_Instance = FindObjectOfType<Selecter>();
			
			return _Instance;
		}
	}
	private static Selecter _Instance;

	//raw refs
	public Transform ArrowUp;
	public Transform ArrowRight;
	public Transform ArrowDown;
	public Transform ArrowLeft;
	public MyButton ButtonFlip;

	//cache
	public int SelectedId;
	public int SelectedLevel;
	/// <summary>
	/// The setter tints the old building's sprite white and the new one's red, and copies the new
	/// building's level into SelectedLevel (0 when cleared). Assigning the same building again
	/// leaves it red.
	/// </summary>
	private SelectableBuilding _Active; public SelectableBuilding Active {
		//getter
		get {
			return _Active;
		}

		//setter
		set {
			//old
			if( _Active != null && _Active != value )
			{
				//deselect
				_Active.Building.LevelPrefab.GetComponentInChildren<SpriteRenderer>().color = Color.white;
			}
			
			//set
			_Active = value;

			//new
			if( value != null )
			{
				//select
				SelectedLevel = value.Building.Data.Level;
				_Active.Building.LevelPrefab.GetComponentInChildren<SpriteRenderer>().color = Color.red;
			}
			else
			{
				//deselect
				SelectedLevel = 0;
			}
		}
	}
	public SimpleJSONOld.JSONNode JsonCache;
	/// <summary>
	/// Set by Select and cleared by the next Update while something is selected, so IsSelected(s)
	/// answers false in the selecting frame and a Deselect(s) made in that frame is ignored.
	/// </summary>
	private bool IsSelectedThisFrame = false;
	private bool Disabled;

	/// <summary>
	/// Triggered when a selection is actually different from the previous selection
	/// </summary>
	public event System.Action OnSelect = delegate { };

	void Awake()
	{
	}

	void Start()
	{
		//arrows
		SwitchVisibilityArrows(false);

		ButtonFlip.Click += delegate(GameObject button) {
			Active.GetComponent<MultiplayerBuilding>().Flip(true);
		};
	}

	void Update()
	{
		if(IsSelected() && IsSelectedThisFrame)
		{
			IsSelectedThisFrame = false;
		}
	}





	//public methods
	public void Select (SelectableBuilding Selectable)
	{
		// While disabled, calls are ignored and the current selection is kept.
		if (Disabled)
			return;

		//temp
		bool isSame = Active == Selectable;

		//disable current
		if(Active != null)
			Deselect();

		//null check
		if (Selectable == null)
			return;


		//if we hit a gold mine, first gather resources!
		if (Selectable.Building.Data.Type == BuildingItem.types.GoldMine || Selectable.Building.Data.Type == BuildingItem.types.OilWell)
		{
			// A mine or well showing its marker is harvested instead of selected; the previous
			// selection is already cleared, so the click ends with nothing selected.
			Miner miner = Selectable.GetComponent<Miner>();
			if (miner.ShouldShowMarker())
			{
				miner.GatherResources();
				return;
			}
		}

		Active = Selectable;
		SelectedId = Active.Building.Data.Id;
		IsSelectedThisFrame = true;

		//update
		UpdatePosition ();

		//show filled square
		Active.ShowOccupiedSpace();
		// The footprint turns semi-transparent red when the building stands on a position that is
		// not available.
		if(!Active.Building.IsAtAvailablePosition())
			Active.SetOccupiedSpaceColor(new Color(1.0f, 0.0f, 0.0f, 0.5f));

		//arrows
		SwitchVisibilityArrows( Active.GetComponent<MoveableBuilding>() != null );



		//
		//menu
		//

		//trees
		if (Active.Building.Data.Type == BuildingItem.types.Tree)
		{
			if (Active.Building.Data.State == BuildingItem.status.Demolishing)
			{
				MenuBottom.Instance.ShowRemovingMenu();
			}
			else
			{
				MenuBottom.Instance.ShowRemoveMenu();
			}
		
		}
		//upgradeable building
		else if (Active.Building.Data.State == BuildingItem.status.Upgrading || Active.Building.Data.State == BuildingItem.status.Building)
		{
			MenuBottom.Instance.ShowUpgradingMenu();
		}
		//normal building
		else
		{
			MenuBottom.Instance.ShowObjectMenu();
		}



		if (Active.Building.Data.Type == BuildingItem.types.Hangar)
		{
			// The second argument is true only for the Building, Ghost, Demolishing and Upgrading
			// states.
			MenuBottom.Instance.ShowSpecialButton(MenuBottom.SpecialButtons.BuildAirplane, Active.Building.Data.State == BuildingItem.status.Building || Active.Building.Data.State == BuildingItem.status.Ghost || Active.Building.Data.State == BuildingItem.status.Demolishing || Active.Building.Data.State == BuildingItem.status.Upgrading);
		}
		else if (Active.Building.Data.Type == BuildingItem.types.Armery)
		{
			// Same rule as the hangar: the improve button gets true for the four in-progress
			// states.
			MenuBottom.Instance.ShowSpecialButton(MenuBottom.SpecialButtons.ImproveAirplane, Active.Building.Data.State == BuildingItem.status.Building || Active.Building.Data.State == BuildingItem.status.Ghost || Active.Building.Data.State == BuildingItem.status.Demolishing || Active.Building.Data.State == BuildingItem.status.Upgrading);
		}
		else
		{	
			MenuBottom.Instance.HideSpecialButton();
		}

		//birds
		if (isSame == false && UnityEngine.Random.value > 0.5f)
		{
			// Only on a new selection, at even odds: RoundToInt(value * 3) gives 0 to 3, so 1 to 4
			// birds spawn at the building's center x, a quarter unit above its transform.
			BirdSpawner.Instance.SpawnGroup(new Vector3(Active.Building.GetCenter().x, Active.Building.transform.position.y + 0.25f, 0.0f), 1 + Mathf.RoundToInt(UnityEngine.Random.value * 3));
		}

		//select event
		if (!isSame)
			OnSelect();
	}

	public void SelectById (int id)
	{
		MultiplayerBuilding building = CampManager.Instance.GetById(id);
		if (building != null) {
			Select( building.GetComponent<SelectableBuilding>() );
		}
	}

	public void Deselect ()
	{
		//deselect
		if( Active != null )
		{
			Active.OnDeselect();
			Active.HideOccupiedSpace();

			Active = null;
			JsonCache = null;
		}
		// Reset to -1 even when nothing was selected.
		SelectedId = -1;

		//arrows
		SwitchVisibilityArrows(false);

		//menu
		MenuBottom.Instance.ShowDefaultMenu();
		MenuBottom.Instance.HideSpecialButton();
	}

	public void Deselect (SelectableBuilding s)
	{
		if(IsSelected(s))
		{
			Deselect();
		}
	}

	public bool IsSelected( SelectableBuilding s )
	{
		if(IsSelectedThisFrame == true)
		{
			return false;
		}
		return Active == s;
	}

	public bool IsSelected()
	{
		return Active != null;
	}

	public void UpdatePosition ()
	{
		//position
		Vector3 ActivePosition = Active.gameObject.transform.position;
		// Only x and y follow the building; this object keeps its own z.
		transform.position = new Vector3(ActivePosition.x, ActivePosition.y, transform.position.z);

		//arrows
		ArrowUp.localPosition = new Vector3(MultiplayerSettings.RasterToUnit(Active.Building.Width) / 2f, Active.Building.GetTop() + MultiplayerSettings.RasterUnitSize, 0);
		// Each arrow sits one raster unit outside an edge of the building and is centered along
		// the other axis, measured from the building's position, which this object now shares.
		ArrowDown.localPosition = new Vector3(MultiplayerSettings.RasterToUnit(Active.Building.Width) / 2f, Active.Building.GetBottom() - MultiplayerSettings.RasterUnitSize, 0);
		ArrowLeft.localPosition = new Vector3(-MultiplayerSettings.RasterUnitSize , MultiplayerSettings.RasterToUnit(Active.Building.Height) / 2f, 0);
		ArrowRight.localPosition = new Vector3(MultiplayerSettings.RasterToUnit(Active.Building.Width) + MultiplayerSettings.RasterUnitSize, MultiplayerSettings.RasterToUnit(Active.Building.Height) / 2f, 0);
	}

	private void SwitchVisibilityArrows (bool show)
	{
		ArrowUp.gameObject.SetActive(show);
		ArrowDown.gameObject.SetActive(show);
		ArrowLeft.gameObject.SetActive(show);
		ArrowRight.gameObject.SetActive(show);
		// The flip button shares the arrows' visibility, so it appears only for movable buildings.
		ButtonFlip.gameObject.SetActive(show);
	}
		
	public void UpgradeActiveObject ()
	{
		Active.GetComponent<UpgradableBuilding>().StartUpgrade();
	}

	public void RemoveActiveObject ()
	{
		if (Active.GetComponent<DemolishableBuilding>() != null)
		{
			Active.GetComponent<DemolishableBuilding>().Remove();
		}
	}

	public BuildingItem.types GetBuildingType ()
	{
		//building
		if (Active != null)
			return Active.Building.GetBuildingType();
		

		return BuildingItem.types.None;
	}

	public void Disable ()
	{
		Disabled = true;
	}

	public void Enable ()
	{
		Disabled = false;
	}

	private void OnLevelWasLoaded (int level)
	{
		// In a scene with a Mover, the selection is restored after the camp loads; in any other
		// scene the arrows are just hidden.
		if (Mover.Instance != null)
		{
			CampManager.Instance.CampLoaded += OnCampLoaded; 
		}
		else
		{
			SwitchVisibilityArrows(false);
		}
	}

	private void OnCampLoaded ()
	{
		// Reselects by the stored id, which Deselect has set to -1 if the selection was cleared.
		SelectById (SelectedId);
	}

	private void OnMouseDown ()
	{
		// Dragging starts only for a selected building with a MoveableBuilding.
		if (Active == null || Active.GetComponent<MoveableBuilding>() == null)
		{
			return ;
		}

		Mover.Instance.StartMoving(Active.GetComponent<MoveableBuilding>());
	}

	private void OnMouseUp ()
	{
		// Releasing the mouse stops any move in progress, whatever is selected.
		Mover.Instance.StopMoving();
	}
}
