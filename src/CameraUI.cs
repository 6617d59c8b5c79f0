/*
 * Drives the in-game HUD: score, diamonds, wave and enemy counters, the special-item button, the
 * joystick graphics and the health gauge with its avatar and hit overlay. Start subscribes to user
 * and level events so the display updates as they fire, which requires Scene.level and the
 * UserManager user to exist by then. Other code calls its setters and position getters directly.
 * It also hosts KillAll, which scores and kills every non-player hittable.
 */
using UnityEngine;
using TMPro;

public class CameraUI : MonoBehaviour
{
    public Transform Interface;
    private Transform pWaveText;
    /// <summary>
    /// Found by object name on first use and cached; the named object must exist in the scene.
    /// </summary>
    public Transform WaveText {
        get {
            if (pWaveText == null)
            {
                pWaveText = GameObject.Find("WaveText").transform;
            }
            return pWaveText;
        }
    }
    private Transform pAmountOfPlanes;
    public Transform AmountOfPlanes {
        get {
            if (pAmountOfPlanes == null)
            {
                pAmountOfPlanes = GameObject.Find("AmountOfPlanes").transform;
            }
            return pAmountOfPlanes;
        }
    }
    public Transform ButtonSpecial;
    public Transform ButtonFire;
    public Transform Joystick;
    public Transform JoystickActive;
    public TextMeshPro ScoreNew, ScoreTotal, Diamonds;
    public TextMeshPro FallingText;
    public TextMeshPro DebugMessage;
    public MyButton PauseButton;
    public MyButton KillAllButton;
    public FuelDisplay FuelPin;
    public SpriteRenderer AvatarSprite;
    public GameObject Distorsion;
   
    private int AvatarIndex;
    private GameObject respawnPopup;
    private GameObject noticeText;

    /// <summary>
    /// Hides the special button until an item arrives, the active joystick until it is used, and
    /// the debug and distortion overlays. Touch control removes the joystick and fire button
    /// entirely.
    /// </summary>
    void Awake()
    {
        DebugMessage.gameObject.SetActive(false);
        ButtonSpecial.GetComponent<Renderer>().enabled = false;
        JoystickActive.GetComponent<Renderer>().enabled = false;
        DisableDistorsion();

        if (Scene.Control == Scene.Controls.Touch)
        {
            Joystick.gameObject.SetActive(false);
            JoystickActive.gameObject.SetActive(false);
            ButtonFire.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        float Height = 2f * Camera.main.orthographicSize;
        float Width = Height * Camera.main.aspect;
        if (Scene.Control == Scene.Controls.Touch)
        {
            // With touch control the fire button is hidden, so the special button takes its screen
            // spot.
            ButtonSpecial.position = ButtonFire.position;
        }

        // Index 4 is the full-health face, the top of the quarter scale used by
        // OnPlayerHealthChange.
        SetAvatarIndex(4);
        
        ScoreTotal.text = UserManager.Instance.User.Money.ToString();
        ScoreNew.text = "+" + Scene.level.Score.ToString();
        Diamonds.text = UserManager.Instance.User.Diamonds.ToString();
        
        UserManager.Instance.User.DiamondsChange += new User.OnDiamontsChangeEventHandler(OnDiamondsChange);
        // Health updates come both from the player plane and through the level, and both use the
        // same handler.
        Scene.level._player.HealthChange += new PlaneController.OnHealthChangeEventHandler(OnPlayerHealthChange);
        Scene.level.PlayerHealthChange += new Level.OnPlayerHealthChangeEventHandler(OnPlayerHealthChange);
        Scene.level.EnemyKilled += new Level.OnEnemyKilledEventHandler(OnEnemyKilled);
        Scene.level.WaveStarted += new Level.OnWaveStartedEventHandler(OnWaveStarted);
        Scene.level.LevelReady += new Level.OnLevelReadyEventHandler(OnLevelReady);
        Scene.level.ItemChanged += new Level.OnItemChangedEventHandler(OnItemChanged);
        Scene.level.Pause += new Level.OnPauseEventHandler(OnPause);
        Scene.level.Resume += new Level.OnResumeEventHandler(OnResume);
        PauseButton.Click += new MyButton.EventHandler(OnPauseButton);
    }

    private void OnPauseButton(GameObject Button)
    {
        Scene.level.OnPause(true, "ManualPauseButton");
    }
    /// <summary>
    /// The pause button is hidden while paused and shown again on resume.
    /// </summary>
    private void OnPause(bool ByPlayer, string key)
    {
        PauseButton.gameObject.SetActive(false);
    }
    private void OnResume(bool ByPlayer)
    {
        PauseButton.gameObject.SetActive(true);
    }
    public void OnWaveStarted(int CurrentWave, int TotalWaves, int EnemyCount)
    {
        SetAmountOfEnemiesLeft(EnemyCount);
        SetWaveText(CurrentWave, TotalWaves);
    }
    public void OnEnemyKilled(int EnemyCount)
    {
        // Clamped so the counter never shows a negative number.
        SetAmountOfEnemiesLeft(EnemyCount < 0 ? 0 : EnemyCount);
    }
    public void OnLevelReady(int EnemyCount, int TotalWaves)
    {
        SetAmountOfEnemiesLeft(EnemyCount);
        SetWaveText(0, TotalWaves);
    }
    public void OnItemChanged(Item.Types Type, int count)
    {
        // Any item change reveals the special button and loads a sprite named "Button-" plus the
        // item type from Resources.
        ButtonSpecial.GetComponent<Renderer>().enabled = true;
        ButtonSpecial.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Button-" + Type.ToString());
        ButtonSpecial.Find("Count").GetComponent<TextMeshPro>().text = count.ToString(); ;
    }
    public void OnDiamondsChange(int n)
    {
        Diamonds.text = n.ToString();
    }
   
    public void SetWaveText(int CurrentWave, int TotalWaves)
    {
        WaveText.GetComponent<TextMeshPro>().text = CurrentWave + "/" + TotalWaves;
    }
    public void SetAmountOfEnemiesLeft(int EnemyCount)
    {
        if (AmountOfPlanes != null)
        {
            AmountOfPlanes.GetComponent<TextMeshPro>().text = "x" + EnemyCount;
        }
    }

    public void SetScoreText(int n)
    {
        ScoreTotal.text = UserManager.Instance.User.Money.ToString();
        // Both totals are re-read from the user and the level.
        ScoreNew.text = "+" + Scene.level.Score;
    }

    public void SetNoticeText(string text)
    {
        // Only one notice exists at a time; a new one replaces the previous instance and is
        // parented under this HUD.
        if (noticeText != null)
        {
            Destroy(noticeText);
        }

        noticeText = (GameObject) Instantiate(Resources.Load("NoticeText"), transform);
        noticeText.GetComponent<TextMeshPro>().SetText(text);
    }
    public Vector3 GetJoystickPosition()
    {
        return Joystick.position;
    }
    public Vector3 GetShootButtonPosition()
    {
        return ButtonFire.position;
    }
    public Vector3 GetSpecailButtonPosition()
    {
        return ButtonSpecial.position;
    }
    public void ActivatedJoystick()
    {
        Joystick.GetComponent<Renderer>().enabled = false;
        JoystickActive.GetComponent<Renderer>().enabled = true;
    }
    public void DeactivatedJoystick()
    {
        Joystick.GetComponent<Renderer>().enabled = true;
        JoystickActive.GetComponent<Renderer>().enabled = false;
    }
    public void JoystickRotation(float rot)
    {
        JoystickActive.transform.rotation = Quaternion.Euler(0, 0, rot);
    }
    
    public void OnPlayerHealthChange(double CurrentHealth, double TotalHealth, bool hit)
    {
        FuelPin.SetPin((float)(CurrentHealth / TotalHealth));

        // Health split into quarters, rounded up: 60 of 100 gives ceil(60 / 25) = 3, and 1 of 100
        // gives 1.
        int quarter = (int) Mathf.Ceil((float) CurrentHealth / ((float)TotalHealth / 4)); // quarter of health
        // A hit can only lower the face, while non-hit changes such as healing may move it either
        // way. Quarter 0, health at or below zero, keeps the last face.
        if (quarter < AvatarIndex || !hit)
        {
            if (quarter > 0)
            {
                SetAvatarIndex(quarter);
            }
        }

        if (hit)
        {
            // Shows the overlay for half a second. A second hit within that time does not extend
            // it, because the earlier scheduled hide still fires.
            Distorsion.GetComponent<Renderer>().enabled = true;
            Invoke("DisableDistorsion", 0.5f);
        }
    }
    private void DisableDistorsion()
    {
        Distorsion.GetComponent<Renderer>().enabled = false;
    }
    public void SetAvatarIndex(int index)
    {
        AvatarIndex = index;
        // The sprite name is "Game-" plus the avatar name plus the index, so index 3 appends 3.
        AvatarSprite.sprite = Resources.Load<Sprite>("Game-" + UserManager.Instance.User.Avatar.ToString() + AvatarIndex);
    }
    private void OnDestroy()
    {
        UserManager.Instance.User.DiamondsChange -= new User.OnDiamontsChangeEventHandler(OnDiamondsChange);
    }
   
    public void ShowFallingText()
    {
        FallingText.gameObject.SetActive(true);
    }
    public void HideFallingText()
    {
        FallingText.gameObject.SetActive(false);
    }
    public void KillAll(GameObject Button)
    {
        // Each non-player hittable scores floor(points * 3.85), or 2.85 for planes, before it
        // dies: 50 points give 192, and a plane worth 100 gives 285.
        foreach(HittableObject target in FindObjectsOfType<HittableObject>())
        {
            if (!target.GetIsPlayer())
            {
                float multiplyer = 3.85f;
                if (target.GetComponent<PlaneController>() != null)
                {
                    multiplyer--;
                }
                Scene.level.AddScore((int) Mathf.Floor(target.GetPointsForKill() * multiplyer));
                target.OnDie();
            }
        }
    }
}
