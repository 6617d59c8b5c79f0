using UnityEngine;

/// <summary>
/// Starts and cancels the upgrade of a camp building. The building reports the finished upgrade
/// itself (MultiplayerBuilding.RefreshData).
/// </summary>
public class UpgradableBuilding : MonoBehaviour
{
    public MultiplayerBuilding Building { get { return GetComponent<MultiplayerBuilding>(); } }

    /// <summary>
    /// Checks workers and money as CampManager.Build does, then pays and starts the upgrade on the
    /// device before the server answers; the answer overwrites the totals and times.
    /// </summary>
    public void StartUpgrade()
    {
        BuildingModel data = Building.Data;
        User user = UserManager.Instance.User;

        if (!CampManager.Instance.CanBuildOrUpgradeOrRemove())
        {
            MessageController.Instance.Spawn(i18n.i.t("Not enough workers", true));
            return;
        }

        if (!CampManager.Instance.HasMoneyToUpgrade(data, -1) || !data.HasMoneyToUpgrade(user, -1))
        {
            MessageController.Instance.Spawn(i18n.i.t(data.GetNotEnoughString(), true));
            return;
        }

        data.DeductPriceToUpgrade(user, -1);
        data.StateStart = ServerCaller.Instance.GetNow();
        data.StateEndInSeconds = data.GetBuildTime(data.Level + 1);
        data.State = BuildingItem.status.Upgrading;

        NetworkAdapter.Instance.SendUpgrade(user.Id, data.Id, delegate (UpgradeRequest request)
        {
            user.Gold = request.gold;
            user.Oil = request.oil;
            user.Diamonds = request.diamonds;
            data.StateStart = request.state_start;
            data.StateEndInSeconds = request.state_end;
        }, delegate (string Error)
        {
            MessageController.Instance.Spawn(Error);
        });

        Selecter.Instance.Deselect();
    }

    /// <summary>
    /// Undoes the upgrade on the device only; UpgradingMenu sends the cancel itself. Work starts
    /// again from now.
    /// </summary>
    public void CancelUpgrading()
    {
        Building.Data.StateStart = ServerCaller.Instance.GetNow();
        Building.Data.StateEndInSeconds = 0;
        Building.Data.State = BuildingItem.status.Mining;

        Selecter.Instance.Deselect();
    }
}
