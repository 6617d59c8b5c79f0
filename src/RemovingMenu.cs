/*
 * Drives the speed-up button of the panel shown while a building is being removed.
 * SetSpeedupDiamonds writes the price into the button's Amount label. A click reads the price
 * again and sends the player to the Shop if they lack diamonds. Otherwise it asks for confirmation
 * before sending the speed-up request.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RemovingMenu : MonoBehaviour
{
    public MyButton ButtonSpeedup;

    private void Start()
    {
        ButtonSpeedup.Click += OnSpeedup;
    }

    void OnSpeedup(GameObject Button)
    {
        MultiplayerBuilding Building = Selecter.Instance.Active.Building;
        int diamonds = Building.Data.GetDiamondsToFinishUpgrade();

        // An equal balance is enough; only a strictly larger cost leads to the shop.
        if (diamonds > UserManager.Instance.User.Diamonds)
        {
            MessageController.Instance.Spawn(i18n.i.t("Not enough diamonds"));
            SceneManager.LoadScene("Shop");
            return;
        }

        PopupManager.Instance.ShowSpeedupConfirm(diamonds).Next += () =>
        {
            NetworkAdapter.Instance.SendSpeedUp(UserManager.Instance.User.Id,
                                  Building,
                                  diamonds,
                                  OnSpeedUpRequest, //Callback onSuccess
                                  Error => { Debug.LogError("Error speedup:" + Error); } //Callback onError
            )
            ;
        };
    }

    public void OnSpeedUpRequest(SpeedUpRequest request, MultiplayerBuilding Building)
    {
        // On success, the server's diamond cost is deducted and the building's state times are
        // replaced with the ones the server returned.
        UserManager.Instance.User.Diamonds -= request.diamonds;
        Building.Data.StateStart = request.state_start;
        Building.Data.StateEndInSeconds = request.state_end;

        PopupManager.Instance.MoveTooFarAndClear();
    }

    public void SetSpeedupDiamonds(int diamonds)
    {
        Helper.FindInChild(ButtonSpeedup.transform, "Amount").GetComponent<TextMeshPro>().text = diamonds.ToString();
    }
}
