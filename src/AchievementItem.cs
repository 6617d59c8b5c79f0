/*
 * Fills one achievement row. SetAchievement wires the claim button, loads the icon by achievement
 * name, looks up the localized text and shows the diamond reward. It then hides controls by
 * status: locked rows hide both the unlocked marker and the claim button, claimed rows hide only
 * the button, and other statuses leave both visible.
 */
using UnityEngine;

using TMPro;

public class AchievementItem : MonoBehaviour
{
    public SpriteRenderer Icon;
    public TextMeshPro Description;
    public TextMeshPro Diamonds;
    public GameObject UnlockedIcon;
    public MyButton ButtonClaim;
    private Achievement Achievement;
    
    public void SetAchievement(Achievement a)
    {
        Achievement = a;

        ButtonClaim.Click += new MyButton.EventHandler(OnClaim);
        Scene.ButtonController.Add(ButtonClaim, -1, false);

        // The sprite must sit under Resources/Achievements with the achievement's exact name.
        Icon.sprite = Resources.Load<Sprite>("Achievements/" + a.Name);
        Description.text = Scene.i18n.t("Achievement" + a.Name, true);
        Diamonds.text = "x" + a.Diamonds;

        if (a.Status == AchievementStatus.Locked)
        {
            UnlockedIcon.SetActive(false);
            ButtonClaim.gameObject.SetActive(false);
        } else
        {
            if (a.Status == AchievementStatus.Claimed)
            {
                ButtonClaim.gameObject.SetActive(false);
            }
        }
    }

    private void OnClaim(GameObject Button)
    {
        Achievements.claimAchievement(Achievement);
        ButtonClaim.gameObject.SetActive(false);
    }
}
