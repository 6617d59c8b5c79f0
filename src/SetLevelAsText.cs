/*
 * Shows the user's level plus one in the attached TextMesh and updates it whenever the user's XP
 * changes.
 */
using UnityEngine;

public class SetLevelAsText : MonoBehaviour {

    void Start() {
        OnXpChange();
        UserManager.Instance.User.OnXpChange += OnXpChange;
    }

    void OnXpChange() {
        GetComponent<TextMesh>().text = (UserManager.Instance.User.GetLevel(false) + 1).ToString();
    }

    void OnDestroy() {
        // Skips unsubscribing when the user manager or its user is already gone during teardown.
        if (UserManager.Instance == null || UserManager.Instance.User == null) {
            return;
        }
        UserManager.Instance.User.OnXpChange -= OnXpChange;

    }

}
