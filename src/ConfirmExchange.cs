using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Content of the confirm popup that trades diamonds for the gold or oil still missing. The server
/// sets the diamond price and answers with the new totals.
/// </summary>
public class ConfirmExchange : MonoBehaviour
{
    public enum Types { Gold, Oil }

    public TextMeshPro Amount;
    public GameObject GoldIcon;
    public GameObject OilIcon;

    /// <summary>
    /// Shows the amount and, once the popup's OK is pressed, asks the server for the trade; on
    /// success the popups close and OnExchanged runs.
    /// </summary>
    public void Exchange(Types Type, int amount, Action OnExchanged)
    {
        Amount.text = amount.ToString();
        GoldIcon.SetActive(Type == Types.Gold);
        OilIcon.SetActive(Type == Types.Oil);

        // PopupManager.SpawnConfirm has already put this content under its popup.
        transform.parent.GetComponent<MultiplayerPopup>().Next += delegate ()
        {
            NetworkAdapter.Instance.ExchangeDiamonds(Type.ToString().ToLowerInvariant(), amount, delegate (ExchangeRequest request)
            {
                User user = UserManager.Instance.User;
                user.Gold = request.gold;
                user.Oil = request.oil;
                user.Diamonds = request.diamonds;

                PopupManager.Instance.MoveTooFarAndClear();
                OnExchanged();
            }, delegate (string Error)
            {
                MessageController.Instance.Spawn(Error);
            });
        };
    }
}
