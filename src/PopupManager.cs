/*
 * Shows a stack of popups laid out side by side on this object's local x axis and slides the whole
 * object with Motion to bring one into view. Each spawn creates a frame at -popupDistance times
 * the new count, adds it to Popups and calls MoveTo with that count, which moves this object to
 * +popupDistance times the count. ActiveIndex counts from 1 for the popup being shown, and 0 means
 * the empty resting position. Back buttons step ActiveIndex down by one, and reaching 0 destroys
 * every popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour {
    #region public members
    /// <summary>
    /// Starts with an empty delegate so Spawn can raise it with no null check; only Spawn raises
    /// it, not SpawnMessagePopup or SpawnConfirm.
    /// </summary>
    public event Action OnPopupSpawned = delegate {};

    public GameObject PopupPrefab;
    public GameObject ConfirmPrefab;
    public GameObject MessagePopup;
    public GameObject TextPopupPrefab;
    public GameObject TextImagePopupPrefab;
    public GameObject PopupInfo;
    public GameObject PopupUpgrade;
    public GameObject PopupMessages;
    public GameObject PopupAttack;
    public GameObject ConfirmSpeedup;
    public GameObject ConfirmDemolish;
    public GameObject ConfirmExchange;
    
    public Motion Motion;

    /// <summary>
    /// Lazily finds the first PopupManager in the scene and caches it, so it returns null while
    /// none exists.
    /// </summary>
    public static PopupManager Instance {
        get { 
            if (_Instance == null)
                _Instance = FindObjectOfType<PopupManager>();
            return _Instance;
        }
    }
    #endregion

    #region private members
    private static PopupManager _Instance;

    private List<GameObject> Popups = new List<GameObject>();
    /// <summary>
    /// Spacing in local units between neighbouring popups, also used as the step size for MoveTo.
    /// </summary>
    private float popupDistance = 4.77f;
    private int ActiveIndex;
    #endregion

    #region lifecycle
    void Start () {
        
    }

    /// <summary>
    /// Fills the title and description on a fresh copy of the text prefab, then passes it to Spawn
    /// with alreadyInstantiated set so it is neither copied again nor scanned for an upgrade
    /// button.
    /// </summary>
    public MultiplayerPopup SpawnText(string title, string description)
    {
        GameObject TextPopup = Instantiate(TextPopupPrefab);
        Helper.FindInChild(TextPopup.transform, "Title").GetComponent<TMPro.TextMeshPro>().text = title;
        Helper.FindInChild(TextPopup.transform, "Description").GetComponent<TMPro.TextMeshPro>().text = description;
        return Spawn(TextPopup, true);
    }

    public MultiplayerPopup SpawnTextAndImage(string title, string description, Sprite image) {
        GameObject TextImagePopup = Instantiate(TextImagePopupPrefab);
        Helper.FindInChild(TextImagePopup.transform, "Title").GetComponent<TMPro.TextMeshPro>().text = title;
        Helper.FindInChild(TextImagePopup.transform, "Description").GetComponent<TMPro.TextMeshPro>().text = description;
        Helper.FindInChild(TextImagePopup.transform, "Sprite").GetComponent<SpriteRenderer>().sprite = image;
        return Spawn(TextImagePopup, true);
    }

    /// <summary>
    /// Wraps content in a new frame from PopupPrefab. With one popup already open, the frame goes
    /// to x = -9.54 and MoveTo(2) slides this object to +9.54, so both values sum to zero.
    /// </summary>
    public MultiplayerPopup Spawn(GameObject prefab, bool alreadyInstantiated = false) {
        GameObject GO = Instantiate(PopupPrefab);
        GO.transform.parent = transform;

        GO.transform.localPosition = new Vector3(-popupDistance * (Popups.Count + 1), 0, 0);
        GO.transform.localScale = new Vector3(0.32f, 0.32f, 0.32f);
        
        // Wires the frame's back button to OnPopupBack; the handler is not removed and goes away
        // with the frame when it is destroyed.
        Helper.FindInChild(GO.transform, "ButtonBack").GetComponent<MyButton>().Click += OnPopupBack;

        // Only content copied here is searched for ButtonUpgrade, so a click on upgrade also steps
        // the stack back.
        if (!alreadyInstantiated)
        {
            prefab = Instantiate(prefab);
            Transform upgradeButtonFound = Helper.FindInChild(prefab.transform, "ButtonUpgrade");
            if (upgradeButtonFound != null)
            {
                upgradeButtonFound.GetComponent<MyButton>().Click += OnPopupBack;
            }
        }

        // SetContent gets the content before it is re-parented, and ShowX methods later fetch it
        // again through GetContent.
        GO.GetComponent<MultiplayerPopup>().SetContent(prefab);
        prefab.transform.parent = GO.transform;
        prefab.transform.localPosition = new Vector3(0, 0, -0.1f);
        prefab.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);

        Popups.Add(GO);
        MoveTo(Popups.Count);

        // Translation runs after the content is attached, so the content's text is translated as
        // well as the frame's.
        i18n.i.TranslateGameObject(GO);
        
        OnPopupSpawned();

        return GO.GetComponent<MultiplayerPopup>();
    }

    /// <summary>
    /// Sets up the message frame without a content prefab and with a smaller scale; its OK button
    /// steps the stack back like a back button.
    /// </summary>
    public MultiplayerPopup SpawnMessagePopup(string title, string message) {
        GameObject GO = Instantiate(MessagePopup);
        GO.transform.parent = transform;

        GO.transform.localPosition = new Vector3(-popupDistance * (Popups.Count + 1), 0, 0);
        GO.transform.localScale = new Vector3(0.16f, 0.16f, 0.16f);
        
        Helper.FindInChild(GO.transform, "ButtonOk").GetComponent<MyButton>().Click += OnPopupBack;
        Helper.FindInChild(GO.transform, "Title").GetComponent<TMPro.TextMeshPro>().text = title;
        Helper.FindInChild(GO.transform, "Text").GetComponent<TMPro.TextMeshPro>().text = message;

        Popups.Add(GO);
        MoveTo(Popups.Count);
        
        return GO.GetComponent<MultiplayerPopup>();
    }

    /// <summary>
    /// Wraps a fresh copy of the given content prefab in a confirm frame whose cancel button steps
    /// back; the content keeps unit scale inside the frame.
    /// </summary>
    public MultiplayerPopup SpawnConfirm(GameObject prefab) {
        GameObject GO = Instantiate(ConfirmPrefab);
        GO.transform.parent = transform;

        GO.transform.localPosition = new Vector3(-popupDistance * (Popups.Count + 1), 0, 0);
        GO.transform.localScale = new Vector3(0.16f, 0.16f, 0.16f);
        
        Helper.FindInChild(GO.transform, "ButtonCancel").GetComponent<MyButton>().Click += OnPopupBack;

        prefab = Instantiate(prefab);
        GO.GetComponent<MultiplayerPopup>().SetContent(prefab);
        prefab.transform.parent = GO.transform;
        prefab.transform.localPosition = new Vector3(0, 0, -0.1f);
        prefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        Popups.Add(GO);
        MoveTo(Popups.Count);
        
        return GO.GetComponent<MultiplayerPopup>();
    }
    #endregion

    #region public methods
    public void ShowInfoPopup() {
        Instance.Spawn(PopupInfo).HideNextButton();
    }

    public void ShowUpgradePopup() {
        Instance.Spawn(PopupUpgrade).HideNextButton();
    }

    public MultiplayerPopup ShowMessagePopup(string title, string message) {
        return Instance.SpawnMessagePopup(title, message);
    }

    /// <summary>
    /// Fills the confirm text with the translated SpeedupBuildTime string and shows the amount as,
    /// for example, "x 25".
    /// </summary>
    public MultiplayerPopup ShowSpeedupConfirm(int diamonds) {
        MultiplayerPopup Popup = Instance.SpawnConfirm(ConfirmSpeedup);

        Helper.FindInChild(Popup.GetContent().transform, "Text").GetComponent<TMPro.TextMeshPro>().text = i18n.i.t("SpeedupBuildTime", true);
        Helper.FindInChild(Popup.GetContent().transform, "Amount").GetComponent<TMPro.TextMeshPro>().text = "x " + diamonds;
        return Popup;
    }

    public MultiplayerPopup ShowDemolishConfirm() {
        MultiplayerPopup Popup = Instance.SpawnConfirm(ConfirmDemolish);
        Helper.FindInChild(Popup.GetContent().transform, "Text").GetComponent<TMPro.TextMeshPro>().text = i18n.i.t("ConfirmDemolish", true);
        return Popup;
    }

    /// <summary>
    /// Hands the type, the amount and the callback to the ConfirmExchange component on the new
    /// content.
    /// </summary>
    public MultiplayerPopup ShowExchangeConfirm(ConfirmExchange.Types Type, int amount, Action OnExchanged)
    {
        MultiplayerPopup Popup = Instance.SpawnConfirm(ConfirmExchange);
        Popup.GetContent().GetComponent<ConfirmExchange>().Exchange(Type, amount, OnExchanged);
        return Popup;
    } 

    public void ShowMessagesPopup() {
        Instance.Spawn(PopupMessages).HideNextButton();
    }

    public void ShowAttackPopup() {
        Instance.Spawn(PopupAttack).HideNextButton();
    }
    
    /// <summary>
    /// Moves this object to popupDistance times index along x, keeping y and z, and records index
    /// as active at once, before the motion completes.
    /// </summary>
    public void MoveTo(int index) {
        Motion.MoveTo(new Vector3(popupDistance * index, this.transform.localPosition.y, this.transform.localPosition.z), 4);
        ActiveIndex = index;
    }

    /// <summary>
    /// Unsubscribes itself so one back step runs once; when the step lands on 0, the whole stack is
    /// destroyed.
    /// </summary>
    private void OnMotionBackDone() {
        Motion.Done -= OnMotionBackDone;
        if (ActiveIndex == 0)
            Clear();
    }

    /// <summary>
    /// Subscribes before moving so the Done of this step is caught; popups above the new index stay
    /// in Popups until Clear runs.
    /// </summary>
    private void OnPopupBack(UnityEngine.GameObject Button) {
        Motion.Done += OnMotionBackDone;
        MoveTo(ActiveIndex - 1);
    }

    public int GetPopupCount() {
        return Popups.Count;
    }

    /// <summary>
    /// Also detaches itself from Motion.Done so the Clear queued by MoveTooFarAndClear fires once,
    /// then empties the list and returns to position 0.
    /// </summary>
    public void Clear() {
        Motion.Done -= Clear;
        foreach (GameObject Popup in Popups)
            Destroy(Popup);

        Popups.Clear();
        MoveTo(0);
    }

    /// <summary>
    /// Slides one step past the newest popup, where no popup sits, and clears everything once that
    /// motion is done.
    /// </summary>
    public void MoveTooFarAndClear() {
        Motion.Done += Clear;
        MoveTo(Popups.Count + 1);
    }

    /// <summary>
    /// Expects a popup to be showing; with ActiveIndex at 0 the index is -1 and the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public GameObject GetActivePopup() {
        return Popups[ActiveIndex - 1];
    }
    #endregion
}
