/*
 * Runs the hangar screen, where the player browses the planes in their hangar one at a time and
 * then buys, repairs, upgrades or flies the selected one. Start picks an intro path from the
 * tutorial stage and the rating check. It then builds the plane list and shows the user's current
 * plane. Last, it wires either the normal hangar or the temporary hangar, which is used when a
 * level or a PvP match is pending. ShowPlane is the central refresh: it sets ActiveType, which
 * every button handler reads, and it raises PlaneChange. Leaving the screen always closes the two
 * door fades first, and a Done handler on the left door loads the next scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HangarController : MonoBehaviour
{
    public SpriteRenderer PlaneSprite;
    public TextMesh PlaneName;
    public TMPro.TextMeshPro LoadingText;

    public MyButton ButtonLeft;
    public MyButton ButtonRight;
    public MyButton ButtonUpgrade;
    public MyButton ButtonChoose;
    public MyButton ButtonMultiplayer;
    public MyButton ButtonBuyPlane;
    public MyButton ButtonPlaneSprite;
    public MyButton ButtonBack;
    public MyButton ButtonCancelMultiplayer;
    public MyButton ButtonCancel;
    public MyButton ButtonResume;
    public MyButton ButtonShop;
    public MyButton ButtonOptions;
    public GameObject HolderButtonBuy;

    public GameObject HolderHangarDefault;
    public GameObject HolderHangarTemp;
    public TMPro.TextMeshPro CounterText;
    public TextMesh PlanePrice;
    public RepairHolder RepairHolder;
    public Stars SpeedStars_Blue;
    public Stars AgilityStars_Blue;
    public Stars WeaponsStars_Blue;
    public Stars ArmorStars_Blue;

    public Stars SpeedStars;
    public Stars AgilityStars;
    public Stars WeaponsStars;
    public Stars ArmorStars;
    /// <summary>
    /// The plane on display, set only by ShowPlane and read by the buy, repair, choose, upgrade and
    /// multiplayer handlers.
    /// </summary>
    PlaneType ActiveType;

    public FadeIn PilotHolderFade;
    public FadeIn StatsHolderFade;
    public FadeIn ActionButtonsHolderFade;
    public FadeIn UpgradeBoxesHolderFade;
    public FadeIn DoorLeft;
    public FadeIn DoorRight;

    public static string NextScene = "";
    public HangarTutorialController Tutorial;

    /// <summary>
    /// Raised through OnPlaneChange by ShowPlane and by OnUpgrade, so listeners refresh when the
    /// plane or the upgrade view changes.
    /// </summary>
    public delegate void OnPlaneChangeEventHandler(PlaneType Type);
    public event OnPlaneChangeEventHandler PlaneChange;

    /// <summary>
    /// Gates the buy holder for unbought planes in ShowPlane; every Start branch except the
    /// tutorial one sets it true again.
    /// </summary>
    public bool CanShowBuyButtonHolder = true;
    public virtual void OnPlaneChange(PlaneType Type)
    {
        if (PlaneChange != null)
            PlaneChange(Type);
    }

    /// <summary>
    /// Order of the hangar's available-plane keys; arrow and swipe navigation step through this
    /// list by index.
    /// </summary>
    List<PlaneType> Planes;
    public RatingOverlay RatingOverlay;
    public NotificationNumber UpgradeNotification;
    /// <summary>
    /// Set only by SetupTempHangar; it makes GoBack return to the pending level or the multiplayer
    /// loader instead of the Back button's scene.
    /// </summary>
    bool IsTempHangar;
    /// <summary>
    /// Seconds left on the multiplayer wait; LoadOneVsOne resets it to 60 before each wait.
    /// </summary>
    int counter = 60;

    void Start()
    {
        Debug.Log("hangar controller");
        // First hangar visit with no bought planes: the tutorial controller takes over, and the
        // doors and fades are not started here.
        if (TutorialManager.Instance.CurrentStage == User.ProgressStates.IntroHangar && UserManager.Instance.User.hangar.BoughtPlanes.Count == 0)
        {
            Debug.Log("Beginning tutorial, progressstate:" + TutorialManager.Instance.CurrentStage);
            GameObject go = new GameObject("HangarTutorialController", typeof(HangarTutorialController));
            Tutorial = go.GetComponent<HangarTutorialController>();
            Tutorial.Init(this);
        }
        else if (TutorialManager.Instance.CurrentStage == User.ProgressStates.FirstGame && UserManager.Instance.User.MaxLevel > 2)
        {
            // A user who passed level 2 but is still at the FirstGame stage is marked Completed
            // and sent on; the rest of Start still runs this frame, because the scene load happens
            // later.
            Debug.LogError("hangar controller currentlevel:" + Application.loadedLevelName + " current stage:" + TutorialManager.Instance.CurrentStage);
            TutorialManager.Instance.CurrentStage = User.ProgressStates.Completed;
            UserManager.Instance.SaveUser();
            SceneManager.LoadScene("MultiplayerLoader");
        }
        else if (RatingOverlay.Check())
        {
            if (TutorialManager.Instance.CurrentStage == User.ProgressStates.IntroHangar)
            {
                TutorialManager.Instance.CurrentStage = User.ProgressStates.FirstGame;
                UserManager.Instance.SaveUser();
            }
            RatingOverlay.Overlay.GetComponent<FadeIn>().ManualStart();
            RatingOverlay.Dismiss += OnRatingOverlayDismiss;

            StatsHolderFade.ManualStart();
            ActionButtonsHolderFade.ManualStart();
            PilotHolderFade.ManualStart();
            CanShowBuyButtonHolder = true;
        }
        else
        {
            if (TutorialManager.Instance.CurrentStage == User.ProgressStates.IntroHangar)
            {
                TutorialManager.Instance.CurrentStage = User.ProgressStates.FirstGame;
                UserManager.Instance.SaveUser();
            }

            DoorLeft.ManualStart();
            DoorRight.ManualStart();
            StatsHolderFade.ManualStart();
            ActionButtonsHolderFade.ManualStart();
            PilotHolderFade.ManualStart();
            CanShowBuyButtonHolder = true;
        }

        Planes = new List<PlaneType>(UserManager.Instance.User.hangar.AvailablePlanes.Keys);

        ButtonLeft.Click += OnArrow;
        ButtonRight.Click += OnArrow;
        ButtonBuyPlane.Click += OnBuyPlane;
        RepairHolder.ButtonRepairNow.Click += OnRepairNow;
        // If the user's plane is not in the list, IndexOf returns -1 and NextPlane clamps it to 0,
        // the first plane.
        NextPlane(Planes.IndexOf(UserManager.Instance.User.PlaneType));
        // The scene must contain an object named SwipeListener, or this lookup fails.
        GameObject.Find("SwipeListener").GetComponent<SwipeListener>().Swipe += OnSwipe;
        // A pending level or PvP match means the player came here mid-flow, so the reduced
        // temporary hangar is used.
        if (Level.NextLevel != null || Level.LoadPvP)
            SetupTempHangar();
        else
            SetupHangar();
    }

    bool ShowOverview = true;
    /// <summary>
    /// Before the FirstGame stage, the back input quits the app, because there is no earlier screen
    /// to return to.
    /// </summary>
    public void Update()
    {
        if (TutorialManager.Instance.CurrentStage < User.ProgressStates.FirstGame && InputMine.IsBackPressed())
        {
            Debug.LogError("quitting update here");
            Application.Quit();
        }
    }

    /// <summary>
    /// Wires the full hangar. The repair display is refreshed right away and then once a second, so
    /// a timed repair counts down live.
    /// </summary>
    void SetupHangar()
    {
        Debug.LogError("setuphangar");
        UserManager.Instance.User.Status = User.Statuses.Idle;

        if (GameObject.Find("Avatar") != null)
        {
            GameObject.Find("Avatar").GetComponent<SpriteRenderer>().sprite =
                Resources.Load<Sprite>(UserManager.Instance.User.Avatar.ToString());
        }
        ButtonUpgrade.Click += OnUpgrade;
        ButtonChoose.Click += OnChoose;
        ButtonMultiplayer.Click += OnMultiplayer;
        ButtonBack.Click += OnBack;
        ButtonCancelMultiplayer.Click += CancelMultiplayer;
        ActionButtonsHolderFade.Done += OnActionButtonsFade;
        // Back appears only after level 2 and then leads to the multiplayer loader; otherwise the
        // button stays hidden.
        ButtonBack.gameObject.SetActive(UserManager.Instance.User.MaxLevel > 2);

        if (UserManager.Instance.User.MaxLevel > 2)
            ButtonBack.GetComponent<MyButton>().SceneName = "MultiplayerLoader";

        ButtonOptions.gameObject.SetActive(true);
        // Options and Shop share one handler, and each button's own SceneName picks the target.
        ButtonOptions.Click += OnNextScene;
        ButtonShop.Click += OnNextScene;

        InvokeRepeating("UpdateRepairTime", 0, 1f);
    }

    /// <summary>
    /// Unlike the normal hangar, the repair display is refreshed once here and not on a timer.
    /// Cancel goes back and Resume acts like Choose.
    /// </summary>
    void SetupTempHangar()
    {
        Debug.LogError("setuptemphangar");

        IsTempHangar = true;
        RepairHolder.ShowPercentage();

        HolderHangarDefault.SetActive(false);
        ButtonBack.gameObject.SetActive(false);
        HolderHangarTemp.SetActive(true);
        ButtonCancel.Click += OnBack;
        ButtonResume.Click += OnChoose;

        UpdateRepairTime();

        UpgradeNotification.gameObject.SetActive(false);
        Scene.ButtonController.Select(13);
    }

    /// <summary>
    /// Only buttons named "Right" or "Left" move the selection; any other name yields index 0, the
    /// first plane.
    /// </summary>
    void OnArrow(GameObject button)
    {
        int candidate = 0;
        if (button.name == "Right")
            candidate = Planes.IndexOf(ActiveType) + 1;
        else if (button.name == "Left")
            candidate = Planes.IndexOf(ActiveType) - 1;

        NextPlane(candidate);
    }

    /// <summary>
    /// Swiping left moves to the next plane and swiping right to the previous one, like dragging a
    /// carousel.
    /// </summary>
    void OnSwipe(SwipeListener.Directions Direction)
    {
        Debug.Log("Swipe");
        int candidate = 0;

        if (Direction == SwipeListener.Directions.Left)
            candidate = Planes.IndexOf(ActiveType) + 1;
        else if (Direction == SwipeListener.Directions.Right)
            candidate = Planes.IndexOf(ActiveType) - 1;

        NextPlane(candidate);
    }

    /// <summary>
    /// Clamps the index to the list and dims the arrow at an edge to alpha 0.3, also removing its
    /// click handler. The alpha check re-adds the handler only while the arrow is dimmed, so it is
    /// not subscribed twice. Example with 3 planes and index 2: Right is dimmed and the index stays
    /// 2, while Left is restored if it was dimmed.
    /// </summary>
    void NextPlane(int index)
    {
        if (index >= Planes.Count - 1)
        {
            ButtonRight.gameObject.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0.3f);
            ButtonRight.Click -= OnArrow;
            index = Planes.Count - 1;
        }
        else if (ButtonRight.gameObject.GetComponent<Renderer>().material.color.a < 1.0f)
        {
            ButtonRight.gameObject.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
            ButtonRight.Click += OnArrow;
        }

        if (index <= 0)
        {
            ButtonLeft.gameObject.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0.3f);
            ButtonLeft.Click -= OnArrow;
            index = 0;
        }
        else if (ButtonLeft.gameObject.GetComponent<Renderer>().material.color.a < 1.0f)
        {
            ButtonLeft.gameObject.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
            ButtonLeft.Click += OnArrow;
        }

        ShowPlane(Planes[index]);
    }

    /// <summary>
    /// In a PvP temp hangar Resume starts matchmaking. Otherwise the plane must be bought and able
    /// to fly before it is stored as the user's plane and the doors close.
    /// </summary>
    void OnChoose(GameObject button)
    {
        if (Level.LoadPvP)
        {
            OnMultiplayer(button);
            return;
        }

        UserManager.Instance.PlayingMultiplayer = false;
        if (!UserManager.Instance.User.hangar.IsBought(ActiveType))
        {
            Scene.DisplayMessage(Scene.i18n.t("Airplane not yet bought", true));
            return;
        }

        if (UserManager.Instance.User.hangar.IsTooDamagedToFly(ActiveType))
        {
            Scene.DisplayMessage(Scene.i18n.t("This airplane is to damaged", true));
            return;
        }

        // Picking a plane during the intro stage also advances the tutorial to FirstGame.
        if (TutorialManager.Instance.CurrentStage == User.ProgressStates.IntroHangar)
        {
            UserManager.Instance.User.PlaneType = ActiveType;
            TutorialManager.Instance.CurrentStage = User.ProgressStates.FirstGame;
            UserManager.Instance.SaveUser();
        }
        else
        {
            UserManager.Instance.User.PlaneType = ActiveType;
            UserManager.Instance.SaveUser(false);
        }

        DoorLeft.Reverse();
        DoorRight.Reverse();
        // Both doors close together; only the left door's completion triggers the scene load.
        DoorLeft.Done += GoToNextScene;
    }

    void OnBack(GameObject Button)
    {
        DoorLeft.Reverse();
        DoorRight.Reverse();
        DoorLeft.Done += GoBack;
    }

    /// <summary>
    /// In the temp hangar: a PvP wait returns to the multiplayer loader, a pending level reloads
    /// its map, and anything else goes to the multiplayer loader. In the normal hangar it loads the
    /// Back button's SceneName. Every path clears LoadPvP.
    /// </summary>
    void GoBack(bool reverse)
    {
        Debug.LogError("GoBack");
        if (IsTempHangar)
        {
            if (Level.LoadPvP)
            {
                Level.LoadPvP = false;
                Debug.LogError("back from pvp");
                SceneManager.LoadScene("MultiplayerLoader");
            }
            else if (Level.NextLevel != null)
            {
                Level.LoadPvP = false;
                Debug.LogError("trying to go back:" + Level.NextLevel.Map);
                SceneManager.LoadScene(Level.NextLevel.Map.ToString());
            }
            else
            {
                Level.LoadPvP = false;
                Debug.LogError("back from waiting for multiplayer unsuccessfully");
                SceneManager.LoadScene("MultiplayerLoader");
            }
        }
        else
        {
            Level.LoadPvP = false;
            Debug.LogError("2trying to go back:" + ButtonBack.GetComponent<MyButton>().SceneName);
            SceneManager.LoadScene(ButtonBack.GetComponent<MyButton>().SceneName);
        }
    }

    /// <summary>
    /// LoadPvP is cleared before the checks, so it stays false even when the plane is rejected.
    /// </summary>
    void OnMultiplayer(GameObject Button)
    {
        Debug.LogError("OnMultiplayer");
        Level.LoadPvP = false;
        if (!UserManager.Instance.User.hangar.IsBought(ActiveType))
        {
            Scene.DisplayMessage(Scene.i18n.t("Airplane not yet bought", true));
            return;
        }

        if (UserManager.Instance.User.hangar.IsTooDamagedToFly(ActiveType))
        {
            Scene.DisplayMessage(Scene.i18n.t("This airplane is to damaged", true));
            return;
        }

        UserManager.Instance.User.PlaneType = ActiveType;
        UserManager.Instance.SaveUser(false);
        DoorLeft.Reverse();
        DoorRight.Reverse();
        DoorLeft.Done += LoadOneVsOne;
    }

    /// <summary>
    /// Unsubscribes itself first, so later door closings for other reasons do not reconnect. It
    /// then shows the loading text and starts the countdown alongside the connection.
    /// </summary>
    void LoadOneVsOne(bool reverse)
    {
        DoorLeft.Done -= LoadOneVsOne;
        counter = 60;
        LoadingText.gameObject.SetActive(true);
        Counter();
        NetworkManager.Instance.Connect();
    }

    /// <summary>
    /// Reached from the cancel button or from the countdown running out, with a null button. Hiding
    /// the loading text also stops the Counter loop.
    /// </summary>
    void CancelMultiplayer(GameObject button)
    {
        LoadingText.gameObject.SetActive(false);
        DoorLeft.ManualStart(0, false);
        DoorRight.ManualStart(0, false);
        NetworkManager.Instance.LeaveRoom();
    }
    /// <summary>
    /// Reschedules itself every second while the loading text is visible. Starting from 60 it shows
    /// 60 down to 1; on the next call the count is 0, so it cancels the wait, about 60 seconds
    /// after it began.
    /// </summary>
    void Counter()
    {
        if (LoadingText == null || !LoadingText.gameObject.activeInHierarchy)
            return;

        if (counter > 0)
        {
            CounterText.SetText("" + counter);
            counter--;
            Invoke("Counter", 1);
        }
        else
            CancelMultiplayer(null);
    }

    void OnNextScene(GameObject button)
    {
        DoorLeft.Reverse();
        DoorRight.Reverse();
        // The lambda captures the clicked button, so its own SceneName is loaded once the doors
        // close.
        DoorLeft.Done += (reverse) => GoNextScene(reverse, button);
    }

    void GoNextScene(bool reverse, GameObject Button)
    {
        // Tells the target menu to return to the hangar.
        Menu.BackScene = "Hangar";
        SceneManager.LoadScene(Button.GetComponent<MyButton>().SceneName);
    }

    /// <summary>
    /// Toggles between the overview panels and the upgrade boxes. Both branches reverse the action
    /// buttons, whose Done handler then relabels them and fades them back in.
    /// </summary>
    void OnUpgrade(GameObject button)
    {
        if (!UserManager.Instance.User.hangar.IsBought(ActiveType))
        {
            Scene.DisplayMessage(Scene.i18n.t("Airplane not yet bought", true));
            return;
        }

        ShowOverview = !ShowOverview;

        OnPlaneChange(ActiveType);
        if (ShowOverview)
        {
            PilotHolderFade.ManualStart(0.5f, false);
            StatsHolderFade.ManualStart(0.5f, false);
            ActionButtonsHolderFade.Reverse();
            UpgradeBoxesHolderFade.Reverse(true);
        }
        else
        {
            PilotHolderFade.Reverse();
            StatsHolderFade.Reverse();
            ActionButtonsHolderFade.Reverse();
            UpgradeBoxesHolderFade.ManualStart(0, false);
            // Opening the upgrade view records that the upgrades notification should be hidden.
            UserManager.Instance.User.HideUpgradesNotification = true;
            UserManager.Instance.SaveUser(false);
        }
    }

    /// <summary>
    /// Acts only once the fade-out has finished. The label names the view that the next click
    /// opens.
    /// </summary>
    void OnActionButtonsFade(bool reverse)
    {
        if (reverse)
        {
            var buttonText = Helper.FindInChild(ButtonUpgrade.transform, "Text").GetComponent<TMPro.TextMeshPro>();
            buttonText.text = ShowOverview ? "Upgrade" : "Overview";
            Scene.i18n.t(buttonText, true);

            ActionButtonsHolderFade.ManualStart(0, false);
            if (ShowOverview)
            {
                UpgradeNotification.gameObject.SetActive(true);
                UpgradeNotification.ShowForPlane(ActiveType);
            }
            else
                UpgradeNotification.gameObject.SetActive(false);
        }
    }

    void OnBuyPlane(GameObject Button)
    {
        // If the plane already counts as bought locally, this only repeats the purchase feedback
        // and saves.
        if (UserManager.Instance.User.hangar.IsBought(ActiveType))
        {
            PlayBuySound();
            UserManager.Instance.SaveUser();
            Debug.Log("Plane bought");
            Scene.DisplayMessage(Scene.i18n.t("Airplane bought!", true));
            ShowPlane(ActiveType);
            Analytics.SendEvent("airplane:buy:" + ActiveType);
        }
        else
        {
            MyPlane p = null;
            if (UserManager.Instance.User.hangar.AvailablePlanes.ContainsKey(ActiveType))
                p = UserManager.Instance.User.hangar.AvailablePlanes[ActiveType];
            else
                p = new MyPlane(ActiveType);

            // The price is first checked against local money; the server then decides.
            if (p.Price > UserManager.Instance.User.Money)
            {
                Scene.DisplayMessage(Scene.i18n.t("Not enough money", true));
            }
            else
            {
                NetworkAdapter.Instance.SendBuyAirplane(UserManager.Instance.User.Id, ActiveType, (bought) =>
                {
                    // On success the plane is keyed by the airplane the server returns, and local
                    // money is replaced with the server's value. ShowPlane and the analytics event
                    // use whatever plane is displayed when the reply arrives.
                    p.Bought = true;
                    UserManager.Instance.User.hangar.BoughtPlanes.Add((PlaneType)bought.airplane, p);
                    UserManager.Instance.User.Money = bought.money;
                    PlayBuySound();
                    UserManager.Instance.SaveUser(false);
                    Debug.Log("Plane bought");
                    Scene.DisplayMessage(Scene.i18n.t("Airplane bought!", true));
                    ShowPlane(ActiveType);
                    Analytics.SendEvent("airplane:buy:" + ActiveType);
                }, (error) =>
                {
                    Debug.LogError("error buying airplane:" + error.error);
                    // Every server error is reported to the player as a lack of money.
                    Scene.DisplayMessage(Scene.i18n.t("Not enough money", true));
                });
            }
        }
    }

    /// <summary>
    /// Blocks repeat taps while a repair request is pending; every exit path resets it.
    /// </summary>
    private bool repairClicked = false;
    void OnRepairNow(GameObject Button)
    {
        if (repairClicked)
            return;

        repairClicked = true;
        if (!UserManager.Instance.User.hangar.IsDamaged(ActiveType))
        {
            repairClicked = false;
            return;
        }

        Debug.Log("OnRepairNow");
        int price = UserManager.Instance.User.hangar.GetDiamondsForRepair(ActiveType);
        if (UserManager.Instance.User.Diamonds >= price)
        {
            Debug.Log("Repairing");
            // On success, diamonds come from the server and health is set to 100 before the plane
            // is redrawn.
            NetworkAdapter.Instance.SendRepairAirplane(UserManager.Instance.User.Id, ActiveType, (okrequest) =>
            {
                repairClicked = false;
                UserManager.Instance.User.Diamonds = okrequest.diamonds;
                UserManager.Instance.User.hangar.SetHealthOfPlane(ActiveType, 100);
                ShowPlane(ActiveType);
                UserManager.Instance.SaveUser(false);
            }, (error) =>
            {
                Debug.LogError("Not enough diamonds or server error:" + error.message);
                // The server's diamond count is applied even when the repair fails.
                UserManager.Instance.User.Diamonds = error.diamonds;
                repairClicked = false;
            });
        }
        else
        {
            repairClicked = false;
            Debug.LogError("Not enough diamonds, go to shop");
            Scene.DisplayMessage(Scene.i18n.t("Not enough diamonds", true));
            // Not enough diamonds: the player goes to the shop, and the shop returns to this
            // scene.
            Menu.BackScene = Application.loadedLevelName;
            SceneManager.LoadScene("Shop");
        }
    }

    /// <summary>
    /// Loads the plane's properties and hangar sprite from Resources by type name. It then shows
    /// one of three states: unbought at half alpha with its price, damaged with the repair holder,
    /// or ready with both holders hidden.
    /// </summary>
    public void ShowPlane(PlaneType Type)
    {
        ActiveType = Type;
        PlaneProperties properties = Resources.Load<PlaneProperties>("Planes/" + Type.ToString());

        PlaneSprite.sprite = Resources.Load<Sprite>("Hangar-" + Type.ToString() + "x");

        PlaneName.text = PlaneProperties.GetNameByType(Type);

        Color color = PlaneSprite.color;

        if (!UserManager.Instance.User.hangar.IsBought(Type))
        {
            PlanePrice.text = properties.Price + "";
            RepairHolder.gameObject.SetActive(false);
            HolderButtonBuy.SetActive(CanShowBuyButtonHolder);
            color.a = 0.5f;
        }
        else if (UserManager.Instance.User.hangar.IsDamaged(Type))
        {
            color.a = 1f;
            RepairHolder.gameObject.SetActive(true);
            UpdateRepairTime();
            HolderButtonBuy.SetActive(false);
        }
        else
        {
            color.a = 1f;
            RepairHolder.gameObject.SetActive(false);
            HolderButtonBuy.SetActive(false);
        }

        PlaneSprite.color = color;

        // Base stars are the stat divided by 15 and rounded up; for example, speed 40 gives
        // ceil(2.67), which is 3 stars.
        SpeedStars.ShowStars((int)Mathf.Ceil(properties.Speed / 15f));
        AgilityStars.ShowStars((int)Mathf.Ceil(properties.Agility / 15f));
        WeaponsStars.ShowStars((int)Mathf.Ceil(properties.Attack / 15f));
        ArmorStars.ShowStars((int)Mathf.Ceil(properties.Defense / 15f));

        // Blue stars scale the stat by the plane's item level. Speed uses 0.8 + 0.2 per level and
        // the others use 0.5 + 0.5 per level, so level 1 gives 1.0 for each. For example, agility
        // 40 at level 2 gives 40 × 1.5 = 60, which is 4 stars.
        SpeedStars_Blue.ShowStarsBlue((int)Mathf.Ceil(properties.Speed * (0.8f + UserManager.Instance.User.hangar.GetItemLevelOfPlane(properties.type, Item.Types.Speed) * 0.2f) / 15f));
        AgilityStars_Blue.ShowStarsBlue((int)Mathf.Ceil(properties.Agility * (0.5f + UserManager.Instance.User.hangar.GetItemLevelOfPlane(properties.type, Item.Types.Agility) * 0.5f) / 15f));
        WeaponsStars_Blue.ShowStarsBlue((int)Mathf.Ceil(properties.Attack * (0.5f + UserManager.Instance.User.hangar.GetItemLevelOfPlane(properties.type, Item.Types.FireFormation) * 0.5f) / 15f));
        ArmorStars_Blue.ShowStarsBlue((int)Mathf.Ceil(properties.Defense * (0.5f + UserManager.Instance.User.hangar.GetItemLevelOfPlane(properties.type, Item.Types.Defense) * 0.5f) / 15f));

        // The upgrade notification appears only in the overview and only for owned planes.
        if (ShowOverview && UserManager.Instance.User.hangar.IsBought(ActiveType))
        {
            UpgradeNotification.gameObject.SetActive(true);
            UpgradeNotification.ShowForPlane(ActiveType, properties.Price);
        }
        else
            UpgradeNotification.gameObject.SetActive(false);

        OnPlaneChange(ActiveType);

        // Releases assets no longer referenced, such as the previous plane's sprite.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Without a pending level the player goes to level selection; otherwise the pending level's
    /// map scene loads.
    /// </summary>
    void GoToNextScene(bool reverse)
    {
        Debug.Log("GoToNextScene");
        if (Level.NextLevel == null)
        {
            Debug.Log("GoToNextScene LevelSelection");
            SceneManager.LoadScene("LevelSelection");
        }
        else
        {
            Debug.Log("GoToNextScene Level.NextLevel.Map");
            SceneManager.LoadScene(Level.NextLevel.Map.ToString());
        }
    }

    /// <summary>
    /// Returns early while the repair holder is hidden. Once a repair has finished, it calls
    /// ShowPlane to hide the holder. ShowPlane calls back here only for damaged planes, so the two
    /// calls never loop.
    /// </summary>
    void UpdateRepairTime()
    {
        if (!RepairHolder.gameObject.activeSelf)
            return;


        if (!UserManager.Instance.User.hangar.IsDamaged(ActiveType))
        {
            ShowPlane(ActiveType);
            return;
        }

        int seconds = UserManager.Instance.User.hangar.GetSecondsForRepair(ActiveType);
        int healthPercentage = UserManager.Instance.User.hangar.GetHealth(ActiveType);

        // Below 55 the holder turns red and above 55 it turns green; at exactly 55 it keeps its
        // current colour.
        if (healthPercentage < 55 && RepairHolder.IsGreen())
            RepairHolder.GoRed();
        else if (healthPercentage > 55 && RepairHolder.IsRed())
            RepairHolder.GoGreen();

        if (healthPercentage < 0)
            Debug.LogError("healthpercentage is less than 0, wtf:" + healthPercentage);

        // Health is a whole percentage, so 40 becomes 0.4 for the bar.
        RepairHolder.SetPercentage(healthPercentage / 100f);
        RepairHolder.SetTimeInSeconds(seconds);
        RepairHolder.SetDiamonds(UserManager.Instance.User.hangar.GetDiamondsForRepair(ActiveType));
    }

    /// <summary>
    /// Needs an AudioSource on this object and loads the clip on every call.
    /// </summary>
    public void PlayBuySound()
    {
        GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/Buy");
        GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Finishes the rating path: fades the overlay out and opens the doors that Start left closed.
    /// </summary>
    void OnRatingOverlayDismiss()
    {
        RatingOverlay.Overlay.GetComponent<FadeIn>().Reverse();
        DoorLeft.ManualStart(0, false);
        DoorRight.ManualStart(0, false);
    }
}
