/*
 * Builds a scrolling list of achievement items under Holder, with a window of four rows visible,
 * and scrolls it one row at a time with the arrow buttons. Move hides the row leaving the window
 * and starts the holder's motion. When the motion raises Done, ShowMissingAchievement shows the
 * row entering the window and clears Moving, so arrow clicks during a scroll are ignored. Back
 * loads Menu.BackScene if it is set, otherwise the button's own scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class AchievementsController : MonoBehaviour
{

	public GameObject Holder;
	public Motion HolderMotion;
	public MyButton ArrowUp;
	public MyButton ArrowDown;
	public MyButton ButtonBack;

	private GameObject[] Items;
    private int ActiveIndex;
    /// <summary>
    /// Set while the holder is scrolling and cleared in ShowMissingAchievement.
    /// </summary>
    private bool Moving;


	void Start ()
	{
		LoadAchievements ();
		ArrowUp.Click += OnArrowUp;
		ArrowDown.Click += OnArrowDown;
        ButtonBack.Click += OnBack;

		HolderMotion.Done += ShowMissingAchievement;

		// Moving by zero runs the normal Move path, which sets the arrow states for the first
		// window.
		Move (0);
	}

	private void OnArrowUp (GameObject Button)
	{
		Move (-1);
	}

	private void OnArrowDown (GameObject Button)
	{
		Move (1);
	}

	private void OnBack (GameObject Button)
	{
		if (Menu.BackScene != "") {
			SceneManager.LoadScene (Menu.BackScene);
			Menu.BackScene = "";
		} else {
			SceneManager.LoadScene (Button.GetComponent<MyButton> ().SceneName);
		}
	}

	private void Move (int n)
	{
		if (Moving) {
			return;
		}

		// An index past either end is clamped and the method returns before Moving is set, so such
		// a click does nothing. For example, with 10 items ActiveIndex stays between 0 and 6.
		ActiveIndex += n;
		if (ActiveIndex < 0) {
			ActiveIndex = 0;
			return;
		} else if (ActiveIndex + 4 > Items.Length) {
			ActiveIndex = Items.Length - 4;
			return;
		}
		Moving = true;
		UpdateArrows ();
		// Scrolling down (n = 1) hides ActiveIndex - 1, the row that left the top. Scrolling up,
		// or n = 0, hides ActiveIndex + 4, the row below the window.
		Items [ActiveIndex + (n < 1 ? 4 : -1)].SetActive (false);

		// The 1.25 step per row matches the item spacing used in LoadAchievements.
		HolderMotion.Move (new Vector3 (0, n * 1.25f, 0), 15);
	}

	private void ShowMissingAchievement ()
	{
		if (!Items [ActiveIndex].activeSelf) {
			Items [ActiveIndex].SetActive (true);
		} else if (!Items [ActiveIndex + 3].activeSelf) {
			Items [ActiveIndex + 3].SetActive (true);
		}

		Moving = false;
	}

	private void UpdateArrows ()
	{
		const float disabledOpaque = 0.3f;
		Color colorEnabled = new Color (1f, 1f, 1f, 1f);
		Color colorDisabled = new Color (1f, 1f, 1f, disabledOpaque);

		// At either end the arrow is dimmed and its handler removed. The alpha check means the
		// handler is added back only for an arrow that had been dimmed, so it is not subscribed
		// twice.
		if (ActiveIndex + 4 == Items.Length) {
			ArrowDown.GetComponent<SpriteRenderer> ().color = colorDisabled;
			ArrowDown.Click -= OnArrowDown;
		} else if (ArrowDown.GetComponent<SpriteRenderer> ().color.a < 1) {
			ArrowDown.GetComponent<SpriteRenderer> ().color = colorEnabled;
			ArrowDown.Click += OnArrowDown;
		}

		if (ActiveIndex == 0) {
			ArrowUp.GetComponent<SpriteRenderer> ().color = colorDisabled;
			ArrowUp.Click -= OnArrowUp;
		} else if (ArrowUp.GetComponent<SpriteRenderer> ().color.a < 1) {
			ArrowUp.GetComponent<SpriteRenderer> ().color = colorEnabled;
			ArrowUp.Click += OnArrowUp;
		}
	}

	private void LoadAchievements ()
	{
		int i = 0;
		Items = new GameObject[Achievements.allAchievements.Length];
		foreach (Achievement achievement in Achievements.allAchievements) {
			GameObject achievementItem = (GameObject)Instantiate (Resources.Load ("AchievementItem"));
			achievementItem.GetComponent<AchievementItem> ().SetAchievement (achievement);
			achievementItem.transform.parent = Holder.transform;
			// Rows are stacked downward 1.25 apart from y 1.9. Only indexes 0 to 3 start active.
			achievementItem.transform.localPosition = new Vector3 (0, 1.9f - i * 1.25f, -0.1f);

			if (i > 3) {
				achievementItem.gameObject.SetActive (false);
			}
			Items [i] = achievementItem;
			i++;
		}
	}

}
