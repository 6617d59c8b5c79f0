/*
 * Shows the user's battle points on this object's TextMeshPro, and the rank if one is set,
 * refreshing both on each OnBattlePointsChange event until destroyed.
 */
using UnityEngine;
using TMPro;

public class SetBattlePointsAsText: MonoBehaviour
{
	
	public TextMeshPro Rank;
	
	// Use this for initialization
	private void Start () {
		TextMeshPro Label = GetComponent<TextMeshPro>();
		Label.text = UserManager.Instance.User.BattlePoints.ToString();
		if(Rank != null) {
			Rank.text = UserManager.Instance.User.GetRank();
		}

		UserManager.Instance.User.OnBattlePointsChange += OnBattlePointsChange;
	}

	private void OnBattlePointsChange() {
		GetComponent<TextMeshPro>().text = UserManager.Instance.User.BattlePoints.ToString();
		if(Rank != null) {
			Rank.text = UserManager.Instance.User.GetRank();
		}
	}

	private void OnDestroy() {
		// Skips unsubscribing when the user manager or the user is already gone.
		if(UserManager.Instance == null || UserManager.Instance.User == null) {
			return;
		}

		UserManager.Instance.User.OnBattlePointsChange -= OnBattlePointsChange;
	}
}
