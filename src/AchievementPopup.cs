/*
 * Shows an achievement popup that slides down from above the camera's top edge through a FadeIn.
 * SetAchievement fills in the icon, localized text and diamond count, then starts the slide. After
 * the slide-in the diamond bounces and Hide is scheduled, and once the reversed slide finishes the
 * popup destroys itself.
 */
using TMPro;
using UnityEngine;

public class AchievementPopup : MonoBehaviour
{
    public Achievement Achievement;

    public FadeIn Fade;

    public SpriteRenderer Icon;
    public TextMeshPro Description;
    public TextMesh Diamonds;

    public Motion Diamond;

    // Start is called before the first frame update
    void Start()
    {
        if (Scene.menu != null)
        {
            // With a menu open, the popup is enlarged 1.3 times and rests 0.9 units below the top
            // edge.
            transform.localScale *= 1.3f;
            transform.localPosition = new Vector3(0, Scene.CameraHeight / 2 - 0.9f, 5);
            Fade.StartPosition = new Vector3(0, Scene.CameraHeight / 2 + 2, 5);
        }
        else
        {
            transform.localPosition = new Vector3(0, Scene.CameraHeight / 2, 5);
            Fade.StartPosition = new Vector3(0, Scene.CameraHeight / 2 + 2, 5);
        }

        Fade.GoalPosition = transform.localPosition;
        Fade.Speed = 6;        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetAchievement(Achievement achievement)
    {
        Achievement = achievement;
        Icon.sprite = Resources.Load<Sprite>("Achievements/" + achievement.Name);

        Description.text = Scene.i18n.t("Achievement" + achievement.Name, true);
        Diamonds.text = "x" + achievement.Diamonds;
        
        Fade.ManualStart(0, true, 1);
        Fade.Done += OnFadeDone;

        // Hide is also scheduled here, so it can run from both timers.
        Invoke("Hide", 3);
    }

    void OnFadeDone(bool reverse)
    {
        if (!reverse)
        {
            Diamond.ScaleBounce(1.5f);
            Invoke("Hide", 2);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Hide()
    {
        Fade.Reverse(false);
    }
}
