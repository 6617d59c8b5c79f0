/*
 * Shows the user's gold between PreString and AfterString, rewrites it on each GoldChange event,
 * and unsubscribes on destroy if the user still exists.
 */
using UnityEngine;
using TMPro;

public class SetGoldAsText: MonoBehaviour {
  public TextMeshPro Label = null;
  
  public string PreString = "";
  public string AfterString = "";
  
  private void Start() {
    if(UserManager.Instance.User == null) return;
	  Label.text = PreString + UserManager.Instance.User.Gold + AfterString;
    UserManager.Instance.User.GoldChange += OnGoldChange;
  }

    private void OnGoldChange(int NewValue)
    {
        if (Label != null)
        {
            Label.text = PreString + NewValue + AfterString;
        }
    }

    private void OnDestroy() {
        if(UserManager.Instance == null || UserManager.Instance.User == null) {
            return;
        }
        
        UserManager.Instance.User.GoldChange -= OnGoldChange;
    }
}
