/*
 * Shows the user's diamonds between PreString and AfterString, updates them from the
 * DiamondsChange event, and reads them again when the app resumes.
 */
using UnityEngine;
using TMPro;

public class SetDiamontsAsText: MonoBehaviour {
  public TextMeshPro Label;
  
  public string PreString = "";
  public string AfterString = "";
  
  private void Start() {
    // Without a user there is no text and no subscription.
    if(UserManager.Instance.User == null) return;
    Label.text = PreString + UserManager.Instance.User.Diamonds + AfterString;
    UserManager.Instance.User.DiamondsChange += OnDiamondsChange;
  }

    private void OnDiamondsChange(int NewValue)
    {
        if (Label != null) {
            Label.text = PreString + NewValue + AfterString;
        }
    }

    public void OnApplicationPause(bool paused) {
        // Refreshes only on resume, and not in MultiplayerLoader or without a user.
        if(paused || Application.loadedLevelName == "MultiplayerLoader" || UserManager.Instance == null || UserManager.Instance.User == null) return;
        Label.text = PreString + UserManager.Instance.User.Diamonds + AfterString;
    }

    private void OnDestroy() {
        if(UserManager.Instance == null || UserManager.Instance.User == null) {
            return;
        }
        UserManager.Instance.User.DiamondsChange -= OnDiamondsChange;
    }
}
