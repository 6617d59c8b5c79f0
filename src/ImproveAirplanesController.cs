/*
 * Runs the plane upgrade screen. Start needs the Selecter carried over from the camp, keeps the
 * armoury level from it, refreshes the tiles and resumes the upgrade bar when the user's
 * planebegin is set. Select shows the chosen tile's upgrade time and price and fills upgradeBox
 * with the next rank. The train button appears only when the armoury level meets that rank's
 * requirement and no upgrade runs. OnTrain charges oil, records the start time on the user and
 * sends the request; OnBack saves the user and loads the camp scene.
 */
using UnityEngine;
using TMPro;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;
using System;

public class ImproveAirplanesController : MonoBehaviour
{
    public TextMeshPro RequiredText;

    public TextMeshPro DescriptionTitle;
    public TextMeshPro Description;

    public TextMeshPro UsedSpace;
    public TextMesh health;
    public TextMesh fire;

    public MyButton ButtonTrain;
    public MyButton ButtonBack;

    public GameObject BoxHolder;
    public GameObject InfoHolder;

    public Transform SelectBorder;
    public ImproveAirplaneScreenItem upgradeBox;
    public ImproveAirplaneScreenItem[] Items;

    private int BuildingLevel;
    private int requiredLevelForSeaPlane = 3;
    private ImproveAirplaneScreenItem ActiveItem;
    /// <summary>
    /// Set once by OnBack; after that OnTrain and further back clicks do nothing.
    /// </summary>
    private bool goingBack;

    void Start()
    {
        // Without a Selecter there is no level to read, so the loader scene is loaded and setup
        // stops.
        if(Selecter.Instance == null)
        {
            UnitySceneManager.LoadScene("MultiplayerLoader");
            return;
        }
        // The armoury's level, kept from the camp: the selected building went with the camp scene.
        BuildingLevel = Selecter.Instance.SelectedLevel;

        ButtonTrain.Click += OnTrain;
        ButtonBack.Click += OnBack;
        ButtonTrain.gameObject.SetActive(false);

        // Runs before the loop, so the tiles already show the user's ranks; the loop then disables
        // Seaplane and None tiles again and sets the airplane tile's Rank to planerank.
        RecalculateLevel();

        foreach (ImproveAirplaneScreenItem item in Items)
        {
            if (item != null)
            {
                if (item.airplaneType == MultiplayerAirplaneType.None || item.airplaneType == MultiplayerAirplaneType.Seaplane)
                {
                    item.Disable();
                }
                else if (item.airplaneType == MultiplayerAirplaneType.Airplane)
                {
                    item.Rank = UserManager.Instance.User.planerank;
                    // DateTime.MinValue means no upgrade is running; any other value is the start
                    // of one, and the tile's bar starts from it with the upgrade time of the
                    // current rank.
                    if (UserManager.Instance.User.planebegin != DateTime.MinValue)
                    {
                        item.QueueOne(UserManager.Instance.User.planebegin, ServerCaller.Instance.airplaneInfo.upgradetime[item.Rank - 1]);
                    }
                }
            }
        }
    }

    void OnDrag(DragGesture gesture)
    {

    }
	/// <summary>
	/// Takes the oil locally and starts the timer before the server replies; on failure the error
	/// callback gives the oil back and clears the begin time and the timer.
	/// </summary>
	public void OnTrain(GameObject Button)
	{
        if (ActiveItem == null || goingBack)
        {
            return;
        }
        // The cost of moving up from the current rank sits at index Rank minus 1: rank 2 reads
        // upgradeprice[1] and upgradetime[1]. A tile of type None keeps price and time at 0.
        int price = 0;
        int secondsPerPlane = 0;

        if (ActiveItem.airplaneType == MultiplayerAirplaneType.Airplane)
        {
            price = ServerCaller.Instance.airplaneInfo.upgradeprice[ActiveItem.Rank - 1];
            secondsPerPlane = ServerCaller.Instance.airplaneInfo.upgradetime[ActiveItem.Rank - 1];
        }
        else if (ActiveItem.airplaneType == MultiplayerAirplaneType.Seaplane)
        {
            price = ServerCaller.Instance.seaplaneInfo.upgradeprice[ActiveItem.Rank - 1];
            secondsPerPlane = ServerCaller.Instance.seaplaneInfo.upgradetime[ActiveItem.Rank - 1];
        }

        if (UserManager.Instance.User.Oil < price)
        {
            MessageController.Instance.Spawn(i18n.i.t("Not enough oil", true));
            return;
        }
        ButtonTrain.gameObject.SetActive(false);
        UserManager.Instance.User.Oil -= price;

        if (ActiveItem.airplaneType == MultiplayerAirplaneType.Airplane)
        {
            UserManager.Instance.User.planebegin = ServerCaller.Instance.GetNow();
        }
        else if (ActiveItem.airplaneType == MultiplayerAirplaneType.Seaplane)
        {
            UserManager.Instance.User.seaplanebegin = ServerCaller.Instance.GetNow();
        }
        
        ActiveItem.QueueOne(ServerCaller.Instance.GetNow(), secondsPerPlane);
        // The tile is captured so the error callback refers to the tile that was upgraded, even if
        // another is selected before the reply. Select(ActiveItem) then re-runs for whichever tile
        // is active, so with the begin time cleared its train button can show again.
        ImproveAirplaneScreenItem item = ActiveItem;
        NetworkAdapter.Instance.SendUpgradeWeapon(UserManager.Instance.User.Id, ActiveItem.airplaneType, OnUpgradeWeapon, (error)=>
        {
            Debug.LogError("failed:" + error);
            UserManager.Instance.User.Oil += price;
            if (item.airplaneType == MultiplayerAirplaneType.Airplane)
                UserManager.Instance.User.planebegin = DateTime.MinValue;
            else if (item.airplaneType == MultiplayerAirplaneType.Seaplane)
                UserManager.Instance.User.seaplanebegin = DateTime.MinValue;
            item.progressBar._ProgressBar.gameObject.SetActive(false);
            Select(ActiveItem);
            return;
        });
    }
    /// <summary>
    /// Success changes nothing more here: the oil and begin time were already set in OnTrain.
    /// </summary>
    public void OnUpgradeWeapon(OkRequest req)
    {
        
    }
    private void OnBack(GameObject Button)
    {
        if (goingBack)
        {
            return;
        }
        // Set before saving and leaving, so repeated clicks during the load are ignored.
        goingBack = true;
        // The camp's UserManager loads the user from the device.
        UserManager.Instance.SaveUser(false);
        UnitySceneManager.LoadScene("MultiplayerMain");
    }

    public void Select(ImproveAirplaneScreenItem o)
    {
        // A disabled tile hides the train button and the preview, but still gets the border and
        // the info below.
        if (o.IsDisabled())
        {
            ButtonTrain.gameObject.SetActive(false);
            upgradeBox.gameObject.SetActive(false);
        }
        else
        {
            int maxRank = 0;
            bool isUpgrading = false;
            if (o.airplaneType == MultiplayerAirplaneType.Airplane)
            {
                // The price table's length is the top rank: with 5 entries, a rank 5 tile skips
                // the preview block.
                maxRank = ServerCaller.Instance.airplaneInfo.price.Length;
                isUpgrading = UserManager.Instance.User.planebegin != DateTime.MinValue;
            }
            else if (o.airplaneType == MultiplayerAirplaneType.Seaplane)
            {
                maxRank = ServerCaller.Instance.seaplaneInfo.price.Length;
                isUpgrading = UserManager.Instance.User.seaplanebegin != DateTime.MinValue;            
            }
            else
            {
                maxRank = 0;
            }
            
            if (o.Rank < maxRank)
            {
                int armoryLevelRequired = 0;
                if (o.airplaneType == MultiplayerAirplaneType.Airplane)
                {
                    // Indexed by Rank itself, which is the entry for the next rank: a rank 2 tile
                    // reads requiredmain[2], the level needed for rank 3.
                    armoryLevelRequired = ServerCaller.Instance.airplaneInfo.requiredmain[o.Rank];
                }
                else if (o.airplaneType == MultiplayerAirplaneType.Seaplane)
                {
                    armoryLevelRequired = ServerCaller.Instance.seaplaneInfo.requiredmain[o.Rank];
                }
                else
                {
                    armoryLevelRequired = 0;
                }

                if (BuildingLevel < armoryLevelRequired)
                {
                    RequiredText.gameObject.SetActive(true);
                    ButtonTrain.gameObject.SetActive(false);
                    // Every 5 in the translated text is replaced by the required level.
                    RequiredText.text = i18n.i.t("ArmoryLevelRequired", true).Replace("5", "" + armoryLevelRequired);
                }
                else 
                {
                    RequiredText.gameObject.SetActive(false);
                    // The button shows only when no upgrade of this type is running, judged by its
                    // begin time.
                    ButtonTrain.gameObject.SetActive(!isUpgrading);
                }
                upgradeBox.airplaneType = o.airplaneType;
                // A nonzero Rank makes RefreshInfo show that rank instead of the user's.
                upgradeBox.Rank = o.Rank + 1;
                upgradeBox.RefreshInfo();
                upgradeBox.gameObject.SetActive(true);
            }
        }
        ActiveItem = o;
        SelectBorder.position = ActiveItem.transform.position;
        SelectBorder.transform.parent = ActiveItem.transform;
        ShowInfo(o);
    }

    public void RecalculateLevel()
    {
        Multiplayer.Instance.RecalculateLevel();
        foreach (ImproveAirplaneScreenItem item in Items)
        {
            if (item != null)
            {
                if (item.airplaneType == MultiplayerAirplaneType.None || item.airplaneType == MultiplayerAirplaneType.Seaplane)
                {
                    item.Disable();
                }
                else
                {
                    // Rank 0 makes RefreshInfo read the user's current planerank after Multiplayer
                    // has recalculated.
                    item.Rank = 0;
                    item.RefreshInfo();
                }
            }
        }
    }

    /// <summary>
    /// The health and fire texts are reused for the upgrade time and upgrade price of the current
    /// rank: a rank 2 airplane shows upgradetime[1] and upgradeprice[1] under a title ending in
    /// (3).
    /// </summary>
    void ShowInfo(ImproveAirplaneScreenItem o)
    {
        InfoHolder.SetActive(true);
        int maxRank = 0;
        if (o.airplaneType == MultiplayerAirplaneType.Airplane)
        {
            maxRank = ServerCaller.Instance.airplaneInfo.price.Length;
        }
        else if (o.airplaneType == MultiplayerAirplaneType.Seaplane)
        {
            maxRank = ServerCaller.Instance.seaplaneInfo.price.Length;
        }
        else
        {
            maxRank = 0;
        }

        // At the top rank both texts show a dash and the title has no upgrade level.
        if (o.Rank < maxRank)
        {
            if (o.airplaneType == MultiplayerAirplaneType.Airplane)
            {
                health.text = MultiplayerSettings.SecondsToCute(ServerCaller.Instance.airplaneInfo.upgradetime[o.Rank - 1]);
                fire.text = ServerCaller.Instance.airplaneInfo.upgradeprice[o.Rank - 1].ToString();
            }
            else if (o.airplaneType == MultiplayerAirplaneType.Seaplane)
            {
                health.text = MultiplayerSettings.SecondsToCute(ServerCaller.Instance.seaplaneInfo.upgradetime[o.Rank - 1]);
                fire.text = ServerCaller.Instance.seaplaneInfo.upgradeprice[o.Rank - 1].ToString();
            }
            else
            {
                health.text = "-";
                fire.text = "-";
            }
            DescriptionTitle.text = o.DescriptionTitle + " " + i18n.i.t("UpgradeLevel", true) + " (" + (o.Rank + 1) + ")";
            Description.text = o.Description;
        }
        else
        {
            health.text = "-";
            fire.text = "-";
            DescriptionTitle.text = o.DescriptionTitle;
            Description.text = o.Description;
        }
    }
}
