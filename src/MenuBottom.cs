/*
 * Runs the bottom menu bar, which switches between five panels for the selected building and wires
 * its buttons to popups, scene loads and selection actions. Each Show method first fills in its
 * panel's text. If the panel type changed, it then records ActiveType and reverses Fade. When that
 * fade-out finishes, OnFadeDone activates only the panel for ActiveType and starts the fade in
 * again, along with the special button fade if a special button is showing. The unread-mail badge
 * is updated on start and on every user data refresh.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuBottom : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by Instance; once the object is destroyed, Unity's null check is true again
    /// and the next access searches the scene.
    /// </summary>
    static MenuBottom _Instance;
    public enum Types { DefaultMenu, ObjectMenu, RemoveMenu, UpgradingMenu, RemovingMenu }
    /// <summary>
    /// Set before the fade-out starts, so OnFadeDone knows which panel to show.
    /// </summary>
    public Types ActiveType;
    public enum SpecialButtons { None, BuildAirplane, ImproveAirplane }

    public FadeIn Fade;
    public GameObject DefaultMenu;
    public GameObject ObjectMenu;
    public GameObject RemoveMenu;
    public GameObject UpgradingMenu;
    public GameObject RemovingMenu;
    public GameObject ResourcesPanel;
    public MyButton ButtonUpgrade;
    public ButtonCurrency buttonCurrencyUpgrade;
    public MyButton ButtonRemove;
    public MyButton ButtonSell;
    public MyButton ButtonInfo;
    public MyButton ButtonMessages;
    public MyButton ButtonAttack;
    public MyButton ButtonBuild;
    public MyButton ButtonBuildAirplane;
    public MyButton ButtonImproveAirplane;
    public FadeIn SpecialButtonFade;
    public TextMeshPro OneLineDescription;
    public TextMeshPro OneLineDescriptionSpeedUp;
    public TextMeshPro UnreadMessages;

    public static MenuBottom Instance
    {
        get
        {
            if (_Instance == null) _Instance = FindObjectOfType<MenuBottom>();
            return _Instance;
        }
    }

    private void Start()
    {
        Fade.Done += OnFadeDone;
        ButtonUpgrade.Click += OnUpgrade;
        ButtonRemove.Click += OnRemove;
        // Sell and Remove share one handler; OnRemove decides what to do from the building type.
        ButtonSell.Click += OnRemove;
        ButtonInfo.Click += OnInfo;
        ButtonMessages.Click += OnMessages;
        ButtonAttack.Click += OnAttack;
        ButtonBuild.Click += OnBuild;
        ButtonBuildAirplane.Click += OnBuildAirplane;
        ButtonImproveAirplane.Click += OnImproveAirplane;

        Multiplayer.Instance.UserDataRefresh += OnUserDataRefresh;

        SetMailNotification();
    }

    void OnUserDataRefresh(UserRequest Json)
    {
        SetMailNotification();
    }

    void SetMailNotification()
    {
        // The badge shows only while there are unread messages.
        if ( UserManager.Instance.User.UnreadMessages == 0)
        {
            UnreadMessages.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            UnreadMessages.transform.parent.gameObject.SetActive(true);
            // Counts above nine show as "9+", so 12 unread messages display as 9+.
            UnreadMessages.text = UserManager.Instance.User.UnreadMessages > 9 ? "9+" : UserManager.Instance.User.UnreadMessages.ToString();
        }
    }

    void OnFadeDone(bool reverse)
    {
        // True only when the fade-out has finished; the panels are swapped while hidden and then
        // faded back in.
        if(reverse)
        {
            ShowButtons(ActiveType);
            Fade.ManualStart(0, false);
            if(HasSpecialButton)
            {
                SpecialButtonFade.ManualStart(0, false);
            }
        }
    }

    /// <summary>
    /// Tells OnFadeDone whether to bring the special button back after a panel swap.
    /// </summary>
    bool HasSpecialButton;


    public void ShowDefaultMenu()
    {
        // If this panel is already showing, no fade is started, so it is not hidden and shown
        // again.
        if (ActiveType == Types.DefaultMenu) return;
        ActiveType = Types.DefaultMenu;
        Fade.Reverse();
    }

    public void ShowObjectMenu()
    {
        BuildingModel data = Selecter.Instance.Active.Building.Data;

        //No upgrade option on bush
        if (data.Level == 0)
        {
            ButtonUpgrade.gameObject.SetActive(false);
            // Returning here leaves ActiveType and the description unchanged, so selecting a level
            // 0 object does not switch panels.
            return;
        }
        else if (data.State != BuildingItem.status.Mining || data.IsMaxUpgraded())
        {
            ButtonUpgrade.gameObject.SetActive(false);
        }
        else
        {
            ButtonUpgrade.gameObject.SetActive(true);
            buttonCurrencyUpgrade.SetAmount(data.GetCurrency(), data.GetPriceToUpgrade());
        }

        OneLineDescription.text = i18n.i.t(data.Type.ToString()) + " (" + i18n.i.t("Level") + " " + data.Level + ")";

        // The description above is updated even if this panel is already open, so picking another
        // building changes it without a fade.
        if (ActiveType == Types.ObjectMenu) return;
        ActiveType = Types.ObjectMenu;
        Fade.Reverse();
    }

    public void ShowUpgradingMenu()
    {
        BuildingModel data = Selecter.Instance.Active.Building.Data;

        int level = data.Level;
        // Level 0 is shown as level 1 in the speed-up label.
        if (level == 0) level = 1;

        OneLineDescriptionSpeedUp.text = i18n.i.t(data.Type.ToString()) + " (" + i18n.i.t("Level") + " " + level + ")";
        UpgradingMenu.GetComponent<UpgradingMenu>().SetSpeedupDiamonds(data.GetDiamondsToFinishUpgrade());

        if (ActiveType == Types.UpgradingMenu) return;
        ActiveType = Types.UpgradingMenu;
        Fade.Reverse();
    }

    public void ShowRemoveMenu()
    {
        Helper.FindInChild(RemoveMenu.transform, "CostBox").Find("Cost").GetComponent<TextMesh>().text = Selecter.Instance.Active.Building.Data.GetDemolishPrice().ToString(); 

        if (ActiveType == Types.RemoveMenu) return;
        ActiveType = Types.RemoveMenu;
        Fade.Reverse();
    }

    public void ShowRemovingMenu()
    {
        RemovingMenu.GetComponent<RemovingMenu>().SetSpeedupDiamonds(Selecter.Instance.Active.Building.Data.GetDiamondsToFinishUpgrade());

        if (ActiveType == Types.RemovingMenu) return;
        ActiveType = Types.RemovingMenu;
        Fade.Reverse();
    }

    void ShowButtons(Types Type)
    {
        // Deactivates all five panels and then enables only the one matching Type.
        DefaultMenu.SetActive(false);
        ObjectMenu.SetActive(false);
        RemoveMenu.SetActive(false);
        UpgradingMenu.SetActive(false);
        RemovingMenu.SetActive(false);

        if (Type == Types.DefaultMenu)
        {
            DefaultMenu.SetActive(Type == Types.DefaultMenu);
        }
        if (Type == Types.ObjectMenu)
        {
            ObjectMenu.SetActive(Type == Types.ObjectMenu);
        }
        if (Type == Types.RemoveMenu)
        {
            RemoveMenu.SetActive(Type == Types.RemoveMenu);
        }
        if (Type == Types.UpgradingMenu)
        {
            UpgradingMenu.SetActive(Type == Types.UpgradingMenu);
        }
        if (Type == Types.RemovingMenu)
        {
            RemovingMenu.SetActive(Type == Types.RemovingMenu);
        }
    }

    void OnBuildAirplane(GameObject Button)
    {
        // HasBuildings holds a count per building type; with no airfield, both airplane scenes are
        // blocked.
        if(Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.AirField] == 0)
        {
            MessageController.Instance.Spawn(i18n.i.t("Construct an airfield first"));
            return;
        }

        SceneManager.LoadScene("ConcstructAirplanes");
    }

    void OnImproveAirplane(GameObject Button)
    {
        if (Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.AirField] == 0)
        {
            MessageController.Instance.Spawn(i18n.i.t("Construct an airfield first"));
            return;
        }

        SceneManager.LoadScene("ImproveAirplanes");
    }

    void OnBuild(GameObject Build)
    {
        //Refuse if tutorial is still doing something: in these states its popup takes the build button itself
        User.MultiplayerProgressStates state = UserManager.Instance.User.MultiplayerProgressState;
        if (state == User.MultiplayerProgressStates.BuildOilWell || state == User.MultiplayerProgressStates.RemoveTree || state == User.MultiplayerProgressStates.BuildHangar) return;

        Multiplayer.Instance.GoToBuildScreen();
    }

    void OnUpgrade(GameObject Button)
    {
        PopupManager.Instance.ShowUpgradePopup();
    }

    void OnRemove(GameObject Button)
    {
        // The main building can never be removed or sold, so the click does nothing.
        if(Selecter.Instance.GetBuildingType() == BuildingItem.types.MainBuilding)
        {
            return;
        }

        // Trees are removed at once; other buildings are removed only after the demolish
        // confirmation fires Next, which also clears the popups.
        if(Selecter.Instance.GetBuildingType() == BuildingItem.types.Tree)
        {
            Selecter.Instance.RemoveActiveObject();
        }
        else
        {
            PopupManager.Instance.ShowDemolishConfirm().Next += () =>
            {
                Selecter.Instance.RemoveActiveObject();
                PopupManager.Instance.MoveTooFarAndClear();
            };
        }
    }

    void OnInfo(GameObject Button)
    {
        PopupManager.Instance.ShowInfoPopup();
    }

    void OnMessages(GameObject Button)
    {
        // Hides the badge when messages are opened; the next call to SetMailNotification shows it
        // again if unread messages remain.
        UnreadMessages.transform.parent.gameObject.SetActive(false);
        PopupManager.Instance.ShowMessagesPopup();
    }

    void OnAttack(GameObject Button)
    {
        if(Multiplayer.Instance.HasBuildings[(int)BuildingItem.types.Hangar] == 0)
        {
            MessageController.Instance.Spawn(i18n.i.t("No hangar in camp"));
            return;
        }

            Selecter.Instance.Deselect();
            PopupManager.Instance.ShowAttackPopup();
    }

    public void ShowSpecialButton(SpecialButtons Type, bool Disabled = false)
    {
        // Set before the fade check so that OnFadeDone also restores this button after later panel
        // swaps.
        HasSpecialButton = true;

        // Hides every child so that only the one whose name matches the enum name, for example
        // "BuildAirplane", stays visible.
        foreach (Transform child in SpecialButtonFade.transform)
        {
            child.gameObject.SetActive(false);
        }

        Transform Button = Helper.FindInChild(SpecialButtonFade.transform, Type.ToString());

        Button.gameObject.SetActive(true);

        if (Disabled)
        {
            Button.GetComponent<MyButton>().Disable();
            // Disabled buttons are drawn at 60% opacity.
            Button.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.6f);
        }
        else
        {
            Button.GetComponent<MyButton>().Enable();
            Button.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
        }

        // Starts the special fade now only when the main fade is done; otherwise OnFadeDone starts
        // it after the panel swap.
        if (Fade.IsDone)
        {
            SpecialButtonFade.ManualStart(0, false);
        }
    }

    public void HideSpecialButton()
    {
        HasSpecialButton = false;
        SpecialButtonFade.Reverse(false);
    }

    public void Show()
    {
        // Show and Hide jump straight to the fade's end and start positions without animating.
        transform.localPosition = Fade.GoalPosition;
    }

    public void Hide()
    {
        transform.localPosition = Fade.StartPosition;
    }

    public void Disable()
    {
        ResourcesPanel.SetActive(false);
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // Skips the unsubscribe when Multiplayer is already gone.
        if (Multiplayer.Instance == null) return;

        Multiplayer.Instance.UserDataRefresh -= OnUserDataRefresh;
    }
}
