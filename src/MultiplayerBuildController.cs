using UnityEngine;
using System;

/**
 * Controller that handles the bulding new buildings
 */
public class MultiplayerBuildController : MonoBehaviour
{
    private static MultiplayerBuildController _Instance;
    /**
     * Singleton
     */
    public static MultiplayerBuildController Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<MultiplayerBuildController>();
            }
            return _Instance;
        }
    }

    public GameObject ShopInfoHolder;
    public GameObject PreMenuHolder;
    public GameObject ResourceHolder;
    public GameObject DefenseHolder;
    public BuildScreenItem[] BuildingItems;
    public MyButton ButtonResource;
    public MyButton ButtonDefense;
    public MyButton ButtonBack;

    public event System.Action OnSectionChange = () => { };
    public enum Sections { Overview, Resource, Defense };
    public Sections Section;

    private GameObject BoxHolder;

    private void Awake() {
        // Without the Multiplayer object, go to the loader first; no buttons are wired in that
        // case.
        if(Multiplayer.Instance == null)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("MultiplayerLoader");
            return;
        }


        //Click "Resource" TopMenu Button
        ButtonResource.Click += delegate (GameObject button) {
            PreMenuHolder.SetActive(false);
            ShopInfoHolder.SetActive(true);
            ResourceHolder.SetActive(true);
            // The dragged holder; it is null on the overview, where OnDrag does nothing.
            BoxHolder = ResourceHolder;
            i18n.i.TranslateGameObject(ShopInfoHolder);
            Section = Sections.Resource;
            OnSectionChange();
            //Select Gold mine by default
            BuildingItems[2].Select();
        };

        //Click "Defence" TopMenu Button,
        ButtonDefense.Click += delegate (GameObject button)
        {
            PreMenuHolder.SetActive(false);
            ShopInfoHolder.SetActive(true);
            DefenseHolder.SetActive(true);
            BoxHolder = DefenseHolder;

            i18n.i.TranslateGameObject(ShopInfoHolder);

            Section = Sections.Defense;
            OnSectionChange();
            //Select Cannon by default.
            BuildingItems[10].Select();
        };

        //Click "Back" ,
        ButtonBack.Click += delegate (GameObject button)
        {
            //Checks if the overview is shown
            if (PreMenuHolder.activeSelf == true)
            {
                //Go back to the camp

                UnityEngine.SceneManagement.SceneManager.LoadScene("MultiplayerMain");

            }
            else//Return to the overview
            {
                // Deselect before the sections are hidden.
                Builder.Instance.Deselect();

                PreMenuHolder.SetActive(true);
                ShopInfoHolder.SetActive(false);
                DefenseHolder.SetActive(false);
                ResourceHolder.SetActive(false);
                BoxHolder = null;
                Section = Sections.Overview;
                OnSectionChange();
            }
        };

        // Items are fixed positions in BuildingItems, matching index 2 as gold mine and 10 as
        // cannon above. Item 4 stays disabled while placing the oil well or while no gold mine is
        // built.
        if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.PlacingOilWell || Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.GoldMine] == 0)
        {
            BuildingItems[4].Disable();
        }

        // Item 5 follows the same rule, keyed on the oil wells.
        if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.PlacingOilWell || Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.OilWell] == 0)
        {
            BuildingItems[5].Disable();
        }

        if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.BuildGoldMine)
        {
            BuildingItems[3].Disable();
        }

        if (UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.PlacingOilWell)
        {
            BuildingItems[2].Disable();
        }

        // Items 6, 7 and 9 need both a gold mine and an oil well.
        if (Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.GoldMine] == 0 || Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.OilWell] == 0)
        {
            BuildingItems[7].Disable();
            BuildingItems[6].Disable();
            BuildingItems[9].Disable();
        }

        // While placing the hangar, most items stay disabled. The checks only ever disable, so the
        // rules add up.
        if(UserManager.Instance.User.MultiplayerProgressState == User.MultiplayerProgressStates.PlacingHangar)
        {
            BuildingItems[7].Disable();
            BuildingItems[9].Disable();
            BuildingItems[4].Disable();
            BuildingItems[5].Disable();
            BuildingItems[3].Disable();
            BuildingItems[2].Disable();

            BuildingItems[12].Disable();
        }
    }

    /**
     * Move shop by dragging it
     */
    void OnDrag(DragGesture gesture)
	{
		// Only horizontal drags scroll the shop, and only inside a section.
		if (gesture.DeltaMove.x != 0 && BoxHolder != null)
        {
            // Deselect any selected slot
            Builder.Instance.Deselect();
            
            // A drag delta of 120 moves the holder 2 world units.
            BoxHolder.transform.Translate(new Vector3(gesture.DeltaMove.x / 60, 0, 0));
        }
	}
}
