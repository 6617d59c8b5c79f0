/*
 * Wires the main menu. Start marks the user idle, hooks up the buttons and hides the reset button
 * and login label. Options, Credits, Achievements and Shop share OnGoTo, which closes the menu
 * camera's doors toward the scene named on the clicked button. Play picks its target from the
 * user's state. Facebook opens a friend invite, and a back press quits the application.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour {

    public GUIStyle CustomGuiStyle;
    
    public MyButton ButtonPlay;
    public MyButton ButtonOptions;
    public MyButton ButtonCredits;
    public MyButton ButtonReset;
    public MyButton ButtonAchievements;
    public MyButton ButtonVideo;
    public MyButton ButtonShop;
    public MyButton ButtonFacebook;
    public GameObject LoginAs;

    private bool LeavingScene;

    // Use this for initialization
    void Start() {
        UserManager.Instance.User.Status = User.Statuses.Idle;
        // Stores the user id as text in the Name field.
        Name = UserManager.Instance.User.Id.ToString();
	    ButtonPlay.Click  += OnPlay;
	    ButtonOptions.Click  += OnGoTo;
	    ButtonCredits.Click  += OnGoTo;
	    ButtonAchievements.Click  += OnGoTo;
	    ButtonShop.Click += OnGoTo;
        
       
	    ButtonFacebook.Click += ButtonFacebook_Click;
	    ButtonReset.gameObject.SetActive(false);
        LoginAs.gameObject.SetActive(false);
        
       
    }

    private void ButtonFacebook_Click(GameObject button)
    {
        FacebookRegistration.Instance.InviteFriends("Are you better than me at Mini Dogfight school?");
    }


    
    private void OnGoTo(GameObject Button){
		LeavingScene=true;
		// The target scene is read from the button that fired, which lets one handler serve four
		// buttons.
		Camera.main.GetComponent<MenuCamera>().CloseDoors(Button.GetComponent<MyButton>().SceneName);
	}
    private void OnPlay(GameObject Button)
    {
        LeavingScene = true;
        MenuCamera MenuCamera = Camera.main.GetComponent<MenuCamera>();

        // A non-zero OverrideUser replaces the user id before the scene is chosen; zero leaves the
        // id as it is.
        if (Multiplayer.OverrideUser != 0)
        {
            UserManager.Instance.User.Id = Multiplayer.OverrideUser;
        }
        string sceneName;
        // The checks run in order: a complete user goes to the button's scene, a user with an
        // empty name goes to NewUser, and any other user goes to SelectPilot.
        if (Scene.IsCompleteUser())
        {
            sceneName = Button.GetComponent<MyButton>().SceneName;
        }
        else if (string.IsNullOrEmpty(UserManager.Instance.User.Name))
        {
            sceneName = "NewUser";
        }
        else
        {
            sceneName = "SelectPilot";
        }
        MenuCamera.CloseDoors(sceneName);

    }
    private void OnReset(GameObject Button) {
		Scene.ResetGame();
	}
	
    string Name = "";

    // Update is called once per frame
        void Update()
    {
        // Checked every frame, so a back press anywhere on the main menu exits the application.
        if (InputMine.IsBackPressed())
        {
            UnityEngine.Debug.LogError("quitting update mainmenucontroller");
            Application.Quit();
        }
    }
}
