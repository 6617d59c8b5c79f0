/*
 * Runs the hangar tutorial as a chain of steps, where each step subscribes the next step's handler
 * to a tutorial, door or button event. Init hides the shop, options and back buttons, blocks the
 * buy holder and shows the door text. Finishing that text opens both doors, and the left door's
 * Done event then shows the navigation hint. An arrow click leads to the stats text, then the buy
 * prompt, the upgrade text and the final proceed text. The Tutorial field holds the current
 * overlay; it is replaced by a new prefab for the first three steps and reused after that.
 */
using UnityEngine;

public class HangarTutorialController : MonoBehaviour {

    private HangarController _Hangar;
    /// <summary>
    /// Current tutorial overlay; later handlers call into it and subscribe to it, so it must point
    /// at the live instance.
    /// </summary>
    private TutorialController Tutorial;
    // Use this for initialization
    public void Init(HangarController Hangar) {
        _Hangar = Hangar;
        // Options comes back in ShowUpgradeTutorial; the buy holder is opened in ShowBuyTutorial.
        _Hangar.ButtonShop.gameObject.SetActive(false);
        _Hangar.ButtonOptions.gameObject.SetActive(false);
        _Hangar.ButtonBack.gameObject.SetActive(false);
        _Hangar.CanShowBuyButtonHolder = false;
        ShowDoorTutorial();
    }
	
    private void ShowDoorTutorial() {
        GameObject ObjTutorial = (GameObject)GameObject.Instantiate(Resources.Load("Hangar/TutorialController-Door"));
        Tutorial = ObjTutorial.GetComponent<TutorialController>();
        // Translation runs before StartManualTutorial so the overlay's text is already localized
        // when it appears.
        Scene.i18n.TranslateGameObject(ObjTutorial);
        Tutorial.StartManualTutorial(Vector2.zero, "HangarTutorial1", true, true, false, true);
        Tutorial.TutorialStreakDone += OpenDoors;
    }

    private void OpenDoors(TutorialController Controller) {
        _Hangar.DoorLeft.ManualStart(0, false, 1);
        _Hangar.DoorRight.ManualStart(0, false, 1);
        // Only the left door's Done drives the next step, and the bool it passes is ignored.
        _Hangar.DoorLeft.Done += ShowNavigateTutorial;
    }

    private void ShowNavigateTutorial(bool reverse) {
        // The door overlay is destroyed before the next prefab is made, so only one overlay is on
        // screen.
        Destroy(Tutorial.gameObject);
        GameObject ObjTutorial = (GameObject)GameObject.Instantiate(Resources.Load("Hangar/TutorialController-TopLeft"));
        Tutorial = ObjTutorial.GetComponent<TutorialController>();
        Scene.i18n.TranslateGameObject(ObjTutorial);
        Tutorial.StartManualTutorial(new Vector2(4.18f, -.63f), "HangarTutorial2", false, true, false, true);
        Scene.ButtonController.Select(_Hangar.ButtonLeft);
        // Both arrows share one handler, so either arrow advances the tutorial.
        _Hangar.ButtonLeft.Click += ShowSpecTutorial;
        _Hangar.ButtonRight.Click += ShowSpecTutorial;

    }

    private void ShowSpecTutorial(GameObject Button) {
        // Both subscriptions are removed at once, so a later press of the other arrow does not run
        // this step again.
        _Hangar.ButtonLeft.Click -= ShowSpecTutorial;
        _Hangar.ButtonRight.Click -= ShowSpecTutorial;
        Tutorial.OnOk();
        Destroy(Tutorial.gameObject);
        GameObject ObjTutorial = (GameObject)GameObject.Instantiate(Resources.Load("Hangar/TutorialController-TopRight"));
        Tutorial = ObjTutorial.GetComponent<TutorialController>();
        Scene.i18n.TranslateGameObject(ObjTutorial);
        Tutorial.StartManualTutorial(new Vector2(-2.89f, 1.93f), "HangarTutorial3", true, true, false, true);

        Tutorial.TutorialStreakDone += ShowBuyTutorial;
        _Hangar.StatsHolderFade.ManualStart(0, false);
    }
    
    private void ShowBuyTutorial(TutorialController Controller) {
        _Hangar.CanShowBuyButtonHolder = true;
        _Hangar.HolderButtonBuy.SetActive(true);
        // The TopRight overlay is reused from here on, so this handler is removed before the next
        // streak, or finishing step 4 would re-enter it.
        Tutorial.TutorialStreakDone -= ShowBuyTutorial;
        Tutorial.StartManualTutorial(new Vector2(0.02f, -1.57f), "HangarTutorial4", false, true, false, true);
        Scene.ButtonController.Select(_Hangar.ButtonBuyPlane, 0.3f);
        // Step 4 ends on a buy click rather than on a finished streak.
        _Hangar.ButtonBuyPlane.Click += ShowUpgradeTutorial;
    }

    private void ShowUpgradeTutorial(GameObject Button) {
        _Hangar.ButtonBuyPlane.Click -= ShowUpgradeTutorial;
        _Hangar.ButtonOptions.gameObject.SetActive(true);

        _Hangar.ActionButtonsHolderFade.ManualStart(0, false);
        Tutorial.StartManualTutorial(new Vector2(3.53f, -2.38f), "HangarTutorial5", true, true, false, true);
        // Whichever comes first, the finished streak or an upgrade click, moves on;
        // ShowProceedTutorial removes both subscriptions so it runs once.
        Tutorial.TutorialStreakDone += ShowProceedTutorial;
        _Hangar.ButtonUpgrade.Click += ShowProceedTutorial;
        // Progress is saved as FirstGame at this step, before the last two texts are shown.
        TutorialManager.Instance.CurrentStage = User.ProgressStates.FirstGame;
        Analytics.SendEvent("tutorial:step:3");
        UserManager.Instance.SaveUser();
    }

    private void ShowProceedTutorial(TutorialController Controller) {
        // Adapts the streak event's signature to the click handler; the button argument is not
        // used, so null is passed.
        ShowProceedTutorial((GameObject)null);
       
    }

    private void ShowProceedTutorial(GameObject Button) {

        _Hangar.ButtonUpgrade.Click -= ShowProceedTutorial;
        Tutorial.TutorialStreakDone -= ShowProceedTutorial;
        Tutorial.StartManualTutorial(new Vector2(3.24f, -3.16f), "HangarTutorial6", true, true, false, true);
        Tutorial.TutorialStreakDone += SelectUpgradeButton;
    }

    private void SelectUpgradeButton(TutorialController Controller) {
        Scene.ButtonController.Select(_Hangar.ButtonUpgrade);
    }



}
