/*
 * Offers three choices for the player's damaged plane: pay diamonds to repair and respawn, give
 * up, or go to the hangar to change planes. Start writes the running level's player health into
 * the hangar, reports the repair time to the server, saves the user and shows the diamond cost,
 * which is zero while MaxLevel is 1. Each click handler ignores input while a child FadeIn is
 * still running and unsubscribes itself before acting, so a button fires once until it is
 * subscribed again. The back key, limited by nextFire, takes the same path as the change-plane
 * button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RepairOverlay : Overlay {

	public GameObject Character;
	public GameObject Diamond;
	public MyButton ButtonRepair;
    public MyButton ButtonGiveUp;
    public MyButton ButtonChangePlane;
    public TextMesh RepairButtonText;
	public TextMesh DiamondsText;

	private int Cost = 0;
    /// <summary>
    /// Minimum gap in real seconds between accepted back presses; nextFire holds the earliest
    /// realtime at which the next press counts.
    /// </summary>
    private float fireRate = 0.5f;
    private float nextFire;


    protected override void Start ()
	{
		// Seeding nextFire half a second ahead makes a back press in the first 0.5 seconds do
		// nothing; the realtime clock advances even when timeScale is zero.
		nextFire = Time.realtimeSinceStartup + fireRate;
		Scene.ButtonController.Clear ();
		Scene.ButtonController.Add(ButtonChangePlane, -1, false, 0.0f);
		Scene.ButtonController.Add(ButtonRepair, -1, false, 0.0f);
		Scene.ButtonController.Add(ButtonGiveUp, -1, false, 0.0f);
		Scene.ButtonController.Select(0, 0.5f);

        // Health is stored first because the repair seconds sent next and the diamond price shown
        // below are both read back from the hangar afterwards.
        UserManager.Instance.User.hangar.SetHealthOfPlane(UserManager.Instance.User.PlaneType, Scene.level._player.GetHealthPercentage());
        // The success callback does nothing and a failure is only logged, so the overlay continues
        // the same way either way.
        NetworkAdapter.Instance.SendHealthAirplane(UserManager.Instance.User.Id,
    UserManager.Instance.User.PlaneType,
    UserManager.Instance.User.hangar.GetSecondsForRepair(UserManager.Instance.User.PlaneType),
    delegate (OkRequest ok)
    {
    },
    delegate (string error)
    {
        Debug.LogError("error:" + error);
    });
        UserManager.Instance.SaveUser(false, null, null);

        // The controller comes from the Animator on a Resources asset under Repair named after the
        // avatar; only its runtimeAnimatorController is copied.
        Character.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<Animator>("Repair/" + UserManager.Instance.User.Avatar.ToString()).runtimeAnimatorController;
        // While MaxLevel is 1 the repair is shown as free, matching the zero cost that
        // OnRepairClick uses.
        if (UserManager.Instance.User.MaxLevel== 1)
        {
            DiamondsText.text = "x0";
        } else
        {
            DiamondsText.text = "x" + UserManager.Instance.User.hangar.GetDiamondsForRepair(UserManager.Instance.User.PlaneType);
        }
		ButtonRepair.Click += OnRepairClick;
		ButtonGiveUp.Click += OnGiveUp;
        ButtonChangePlane.Click += OnChangePlane;
        base.Start ();
	}

    /// <summary>
    /// Records this scene name for the hangar, stores the map type, level number, wave and score in
    /// Level.NextLevel, resumes the level and loads the Hangar scene.
    /// </summary>
    protected void OnChangePlane(GameObject Button)
    {
        if (GetComponentInChildren<FadeIn>(true) != null && !GetComponentInChildren<FadeIn>(true).IsDone)
        {
            return;
        }
        ButtonChangePlane.Click -= OnChangePlane;
        HangarController.NextScene = Application.loadedLevelName;
        Level.NextLevel = new LevelState(Level.ParseMapType(Application.loadedLevelName), Scene.level.LevelNumber, Scene.level.GetCurrentWave(), Scene.level.Score);
        Scene.level.OnResume(true);

        SceneManager.LoadScene("Hangar");
    }

    protected void OnGiveUp (GameObject Button)
	{
		if (GetComponentInChildren<FadeIn>(true) != null && !GetComponentInChildren<FadeIn>(true).IsDone) {
			return;
		}
		ButtonGiveUp.Click -= OnGiveUp;
		// OnLose runs as the callback once Dissolve has finished.
		Dissolve (OnLose);
	}

    public void Update()
    {
        // A press counts only after nextFire, and each accepted press pushes nextFire another
        // fireRate ahead.
        if (Time.realtimeSinceStartup > nextFire && InputMine.IsBackPressed())
        {
            nextFire = Time.realtimeSinceStartup + fireRate;
            OnChangePlane(ButtonChangePlane.gameObject);
        }
    }
    
	/// <summary>
	/// Too few diamonds opens the diamond purchase; otherwise the server performs the repair. On
	/// success the server's diamond count is adopted, the plane is set to health 100, the user is
	/// saved and the overlay dissolves into OnRespawn. On failure the server's count is adopted too
	/// and the handler is subscribed again so the player can retry.
	/// </summary>
	private void OnRepairClick (GameObject Button)
	{
		if (GetComponentInChildren<FadeIn>(true) != null && !GetComponentInChildren<FadeIn>(true).IsDone) {
			return;
		}
		ButtonRepair.Click -= OnRepairClick;
			int neededDiamonds;
            if (UserManager.Instance.User.MaxLevel == 1)
            {
                neededDiamonds = 0;
            }
            else
            {
                neededDiamonds = UserManager.Instance.User.hangar.GetDiamondsForRepair(UserManager.Instance.User.PlaneType);
            }
			if (UserManager.Instance.User.Diamonds < neededDiamonds) {
				Debug.Log("Not enough diamonds to repair plane");
                BuyDiamonds();
            }
			else {
					NetworkAdapter.Instance.SendRepairAirplane(
						UserManager.Instance.User.Id,
						UserManager.Instance.User.PlaneType,
						delegate (RepairAirplaneRequest okrequest)
						{
							UserManager.Instance.User.Diamonds = okrequest.diamonds;
				            UserManager.Instance.User.hangar.SetHealthOfPlane(UserManager.Instance.User.PlaneType, 100);
                            UserManager.Instance.SaveUser(false, null, null);
							Dissolve (OnRespawn);

						},
						delegate (RepairAirplaneRequest error)
						{
							Debug.LogError("Not enough diamonds or server error:" + error.message);
							UserManager.Instance.User.Diamonds = error.diamonds;
							ButtonRepair.Click += OnRepairClick;
						});
				}
		}

	/// <summary>
	/// Resumes the level and respawns the player before OnDone runs and the overlay object is
	/// destroyed.
	/// </summary>
	private void OnRespawn()
	{
		Scene.level.OnResume(true);
        Scene.level.OnRespawn();
		OnDone ();
		Destroy (gameObject);
	}

}
