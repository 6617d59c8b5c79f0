/*
 * Runs a pilot-avatar selection screen. Card and avatar buttons and left/right navigation input
 * all route through MoveSelectBoxTo and then set ActiveAvatar. MoveSelectBoxTo greys the previous
 * card's sprite, colors the new one, and sets a target that Update slides the highlight box toward
 * each frame. The next button stores the avatar; once that call's callback runs, it advances the
 * tutorial stage, saves, sends an analytics event and loads the Hangar scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectPilotController : MonoBehaviour 
{
	public GameObject SelectBox;
	
	private GameObject SelectBoxTarget;

	public MyButton GatoCard;
	public MyButton PerroCard;
	public MyButton ZorraCard;
	public MyButton Gato;
	public MyButton Perro;
	public MyButton Zorra;
	public GameObject Cards;
	public GameObject Group;
	public MyButton ButtonBack;
	public MyButton ButtonNext;

	/// <summary>
	/// Perro is highlighted by Start before any input arrives.
	/// </summary>
	User.Avatars ActiveAvatar = User.Avatars.Perro;


	// Use this for initialization
	void Start () {
		GatoCard.Click += OnAvatar;
		PerroCard.Click += OnAvatar;
		ZorraCard.Click += OnAvatar;
		Gato.Click += OnAvatar;
		Perro.Click += OnAvatar;
		Zorra.Click += OnAvatar;
		ButtonNext.Click += OnNext;
		ButtonBack.gameObject.SetActive(false);

		MoveSelectBoxTo(ActiveAvatar);
	}

	// Update is called once per frame
	void Update ()
	{
		if (SelectBoxTarget != null) 
		{			
			// Stops once within 0.005 units on x; only x ever moves, y and z are kept.
			if (Mathf.Abs(SelectBox.transform.position.x - SelectBoxTarget.transform.position.x) < 0.005f) 
			{
				SelectBoxTarget = null;
				return;
			}
			// Each frame covers 15% of the remaining gap, so a gap of 1.0 becomes 0.85, then about
			// 0.72, easing into place.
			SelectBox.transform.position = new Vector3(Mathf.Lerp (SelectBox.transform.position.x, SelectBoxTarget.transform.position.x, 0.15f),
			                                           SelectBox.transform.position.y,
			                                           SelectBox.transform.position.z);
		}

		if (InputMine.IsNavigationLeft ()) 
		{
			OnLeft();
		}
		
		if (InputMine.IsNavigationRight()) 
		{
			OnRight();
		}
	}

	void OnNext(GameObject button)
	{
		UserManager.Instance.SetAvatar (ActiveAvatar, () =>
		{
			TutorialManager.Instance.CurrentStage = User.ProgressStates.IntroHangar;
			UserManager.Instance.SaveUser (true, null, null);
			Analytics.SendEvent ("tutorial:step:2");
			SceneManager.LoadScene ("Hangar");
		});
	}

	private void OnAvatar(GameObject avatar) 
	{
		// The clicked object's name must match an enum member exactly, or Enum.Parse throws.
		User.Avatars crAvatar = (User.Avatars)System.Enum.Parse (typeof(User.Avatars), avatar.name);

		MoveSelectBoxTo (crAvatar);

		ActiveAvatar = crAvatar;
	}

	private void OnLeft()
	{
		int newDest = (int)ActiveAvatar - 1;
		// Clamps at Gato instead of wrapping around to Zorra.
		if (newDest < (int)User.Avatars.Gato) {
			newDest = (int)User.Avatars.Gato;
		}

		SelectAvatarByIndex (newDest);
	}

	private void OnRight()
	{
		int newDest = (int)ActiveAvatar + 1;
		if (newDest > (int)User.Avatars.Zorra) {
			newDest = (int)User.Avatars.Zorra;
		}
		
		SelectAvatarByIndex (newDest);
	}

	void SelectAvatarByIndex (int i)
	{
		User.Avatars avatar = (User.Avatars)i;
		
		MoveSelectBoxTo (avatar);
		
		ActiveAvatar = avatar;
	}

	/// <summary>
	/// Must run before ActiveAvatar changes, because it greys the card of the still-current
	/// ActiveAvatar.
	/// </summary>
	private void MoveSelectBoxTo(User.Avatars avatar)
	{
		//set the grey image for the current avatar card
		Helper.FindInChild (Group.transform, ActiveAvatar.ToString ()).GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> ("SelectPilot" + ActiveAvatar.ToString () + "Grey");

		SelectBoxTarget = Helper.FindInChild (Cards.transform, avatar.ToString ()).gameObject;

		//set the color image for the next avatar card
		Helper.FindInChild (Group.transform, avatar.ToString ()).GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> ("SelectPilot" + avatar.ToString ());
	}
}
