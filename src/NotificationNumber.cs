using UnityEngine;
using TMPro;

/// <summary>
/// The hangar's badge with the number of upgrades of a plane that the player's money can buy. It
/// hides itself when there are none, or when the player has seen the upgrades since the last money
/// was won (User.HideUpgradesNotification).
/// </summary>
public class NotificationNumber : MonoBehaviour {

	public TextMeshPro Number;

	public void ShowForPlane(PlaneType Type) {
		Show(Type, Resources.Load<PlaneProperties>("Planes/" + Type).Price);
	}

	public void ShowForPlane(PlaneType Type, int PlanePrice) {
		Show(Type, PlanePrice);
	}

	private void Show(PlaneType Type, int PlanePrice) {
		User user = UserManager.Instance.User;
		int amount = user.hangar.IsBought(Type) ? user.hangar.GetAmountOfPossibleUpgrades(Type, user.Money, PlanePrice) : 0;
		Number.text = amount.ToString();
		gameObject.SetActive(amount > 0 && !user.HideUpgradesNotification);
	}
}
