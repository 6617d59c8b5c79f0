/*
 * Builds the action menu for a building under construction or upgrade, with info, speed-up and
 * cancel buttons. Speed-up and cancel act on the building currently selected through Selecter.
 * Speed-up checks the diamond cost against the user's balance, asks for confirmation, sends the
 * request and applies the timing the server returns. Cancel undoes the building's state locally
 * first and then notifies the server.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class UpgradingMenu : MonoBehaviour
{
    public MyButton ButtonInfo;
    public MyButton ButtonSpeedup;
    public MyButton ButtonCancel;

    void Start()
    {
        this.ButtonInfo.Click += OnInfo;
        this.ButtonSpeedup.Click += OnSpeedup;
        this.ButtonCancel.Click += OnCancel;
    }

    private void OnInfo(GameObject Button)
    {
        PopupManager.Instance.ShowInfoPopup();
    }
    private void OnSpeedup(GameObject Button)
    {
        // The building is held in a local so the confirmation callback acts on it even if the
        // selection changes before the user confirms.
        MultiplayerBuilding building = Selecter.Instance.Active.Building;
        int diamonds = building.Data.GetDiamondsToFinishUpgrade();

        // Only a cost above the balance sends the user to the shop; a balance of 30 with a cost of
        // 30 proceeds.
        if(diamonds > UserManager.Instance.User.Diamonds)
        {
            MessageController.Instance.Spawn(i18n.i.t("Not enough diamonds", true));
            SceneManager.LoadScene("Shop");
            return;
        }

        PopupManager.Instance.ShowSpeedupConfirm(diamonds).Next += delegate ()
        {
            NetworkAdapter.Instance.SendSpeedUp(UserManager.Instance.User.Id, building, diamonds, OnSpeedUpRequest,
            delegate (string Error)
            {
                Debug.LogError("Error speedup:" + Error);
                return;
            });
        };
    }

    public void OnSpeedUpRequest(SpeedUpRequest request, MultiplayerBuilding Building)
    {
        // Deducts the diamond count the server reports rather than the locally computed cost, then
        // replaces the state timing with the server's values.
        UserManager.Instance.User.Diamonds -= request.diamonds;
        Building.Data.StateStart = request.state_start;
        Building.Data.StateEndInSeconds = request.state_end;

        PopupManager.Instance.MoveTooFarAndClear();
    }

    private void OnCancel(GameObject Button)
    {
        var building = Selecter.Instance.Active.Building;
        // Only the Upgrading and Building states are undone locally, but the cancel request is
        // sent to the server in every state.
        if (building.Data.State == BuildingItem.status.Upgrading)
        {
            building.GetComponent<UpgradableBuilding>().CancelUpgrading();
        }
        else if(building.Data.State == BuildingItem.status.Building)
        {
            building.GetComponent<DemolishableBuilding>().CancelBuilding();
        }

        NetworkAdapter.Instance.SendCancelAction(UserManager.Instance.User.Id,building, OnCancelRequest,
        delegate (string Error)
        {
            Debug.LogError("Error cancelling:" + Error);
            return;
        });
    }
    public void OnCancelRequest(CancelRequest request, MultiplayerBuilding Building)
    {
    }

    public void SetSpeedupDiamonds(int diamonds)
    {
        // Writes the diamond cost onto the speed-up button's Amount child.
        Helper.FindInChild(ButtonSpeedup.transform,"Amount").GetComponent<TextMeshPro>().text = diamonds.ToString();
    }
}
