using UnityEngine;

/// <summary>
/// Starts the demolition of a camp building and cancels one under construction. The building
/// reports the finished demolition itself (MultiplayerBuilding.RefreshData).
/// </summary>
public class DemolishableBuilding : MonoBehaviour
{
    public MultiplayerBuilding Building { get { return GetComponent<MultiplayerBuilding>(); } }

    /// <summary>
    /// A ghost was never built and goes at once (CampManager.Remove). Any other building needs a
    /// free worker and is demolished on the device before the server answers.
    /// </summary>
    public void Remove()
    {
        BuildingModel data = Building.Data;

        if (data.State == BuildingItem.status.Ghost)
        {
            // Deselecting a ghost cancels it, and GhostMover removes it through CampManager.Remove.
            Selecter.Instance.Deselect();
            return;
        }

        if (!CampManager.Instance.CanBuildOrUpgradeOrRemove())
        {
            MessageController.Instance.Spawn(i18n.i.t("Not enough workers", true));
            return;
        }

        // The state comes first, as the demolition time depends on it.
        data.StateStart = ServerCaller.Instance.GetNow();
        data.State = BuildingItem.status.Demolishing;
        data.StateEndInSeconds = data.preCalculateBuildTime();

        NetworkAdapter.Instance.SendDemolish(UserManager.Instance.User.Id, data, delegate (DemolishRequest request)
        {
            UserManager.Instance.User.Oil = request.oil;
            request.building.StateStart = request.state_start;
            request.building.StateEndInSeconds = request.state_end;
        }, delegate (string Error)
        {
            MessageController.Instance.Spawn(Error);
        });

        Selecter.Instance.Deselect();
    }

    /// <summary>
    /// Undoes a building under construction on the device only; UpgradingMenu sends the cancel
    /// itself.
    /// </summary>
    public void CancelBuilding()
    {
        Selecter.Instance.Deselect();
        CampManager.Instance.BuildingCancelled(Building.Data.Type);
        Destroy(gameObject);
    }
}
