/*
 * The back button reverses the holder's fade. On Done it loads Menu.BackScene, or
 * MultiplayerLoader when that is empty, and leaves BackScene unchanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class CreditsController : MonoBehaviour
{
	public MyButton ButtonBack;
	public FadeIn HolderFade;

	void Start ()
	{
		ButtonBack.Click += OnBack;
	}

	private void OnBack (GameObject Button)
	{
		HolderFade.Reverse ();
		HolderFade.Done += GoTo;
	}

	private void GoTo (bool reverse)
	{
        if (Menu.BackScene != "")
        {
            SceneManager.LoadScene(Menu.BackScene);
        } else {
            SceneManager.LoadScene("MultiplayerLoader");
        }
    }
}
