/*
 * Shows the result of a lost level once, in Start. It prints the score as money, flags a new
 * highscore, shows the stored highscore, raises it if beaten, adds any positive score to the
 * user's money and saves. Continue loads the scene named by Level.NextLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class LevelFailedController : MonoBehaviour {
	private GameObject ContinueButton;
	private TextMeshPro ScoreText;
	private TextMeshPro HighscoreText;

	// Use this for initialization
	void Start () {
		ContinueButton = GameObject.Find("Continue");
		ContinueButton.GetComponent<MyButton>().Click += OnContinue;
		

		ScoreText = GameObject.Find("score").GetComponent<TextMeshPro>();
		// A score of -250 prints "-$250"; zero also takes this branch and prints "-$0".
		ScoreText.text = Scene.level.Score > 0 ? "$"+Scene.level.Score : "-$"+Mathf.Abs(Scene.level.Score);
		// Level numbers start at 1, so level 1 uses Highscores[0].
		if (Scene.level.Score > UserManager.Instance.User.Highscores[Scene.level.LevelNumber - 1] ) {
			ScoreText.text += "(New Highscore!)";
			
		}
		HighscoreText = GameObject.Find("highscore").GetComponent<TextMeshPro>();
        Debug.Log(HighscoreText);
        Debug.Log(UserManager.Instance.User.Highscores);
        Debug.Log(Scene.level.LevelNumber);
		// Displays the old highscore, because this line runs before it is overwritten below.
		HighscoreText.text = "$"+UserManager.Instance.User.Highscores[Scene.level.LevelNumber-1];
		
		UserManager.Instance.User.Highscores[Scene.level.LevelNumber-1] = UserManager.Instance.User.Highscores[Scene.level.LevelNumber-1] < Scene.level.Score ? Scene.level.Score : UserManager.Instance.User.Highscores[Scene.level.LevelNumber-1];
		// Only positive scores add money; a loss costs nothing.
		UserManager.Instance.User.AddMoney(Scene.level.Score > 0 ? Scene.level.Score : 0);
	

		UserManager.Instance.SaveUser();
	}
	
	private void OnContinue(GameObject button){
		// NextLevel is not changed here, so the scene loaded is whatever it was already set to.
		SceneManager.LoadScene(Level.NextLevel.Map.ToString());
	}
}
