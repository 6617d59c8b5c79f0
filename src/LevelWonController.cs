/*
 * Shows the result of a won level with the same score, highscore, money and save steps as the
 * failed screen. It also offers Retry. Continue sets Level.NextLevel to the next level number on
 * the same map type, and Retry sets it to the current number. Both then load the scene named by
 * the map.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class LevelWonController : MonoBehaviour {

	private GameObject ContinueButton;
	private TextMeshPro ScoreText;
	private TextMeshPro HighscoreText;
	
	// Use this for initialization
	void Start () {
        Debug.LogError("levelwoncontroller start");
		ContinueButton = GameObject.Find("Continue");
		ContinueButton.GetComponent<MyButton>().Click += OnContinue;
		GameObject.Find("Retry").GetComponent<MyButton>().Click += OnRetry;

		ScoreText = GameObject.Find("score").GetComponent<TextMeshPro>();
		ScoreText.text = Scene.level.Score > 0 ? "$"+Scene.level.Score : "-$"+Mathf.Abs(Scene.level.Score);
		// The comparison must come before the update below, or a beaten highscore would never be
		// flagged.
		if (Scene.level.Score > UserManager.Instance.User.Highscores[Scene.level.LevelNumber-1] ) {
			ScoreText.text += " (New Highscore!)";
		}
		HighscoreText = GameObject.Find("highscore").GetComponent<TextMeshPro>();
		// With an old highscore of 300 and a score of 450, the screen shows "$450 (New
		// Highscore!)" and "$300", and 450 is then stored.
		HighscoreText.text = "$"+UserManager.Instance.User.Highscores[Scene.level.LevelNumber-1];


		UserManager.Instance.User.Highscores[Scene.level.LevelNumber-1] = UserManager.Instance.User.Highscores[Scene.level.LevelNumber-1] < Scene.level.Score ? Scene.level.Score : UserManager.Instance.User.Highscores[Scene.level.LevelNumber-1];
		UserManager.Instance.User.AddMoney(Scene.level.Score > 0 ? Scene.level.Score : 0);

		UserManager.Instance.SaveUser();
		
	}

	private void OnContinue(GameObject button){
        Debug.LogError("levelwoncontroller oncontinue");
        // The scene name comes only from Map, so the level number reaches the next scene through
        // Level.NextLevel.
        Level.NextLevel = new LevelState( Scene.level.MapType, Scene.level.LevelNumber + 1);

        SceneManager.LoadScene(Level.NextLevel.Map.ToString());
	}

	private void OnRetry(GameObject button){
        Debug.LogError("levelwoncontroller onretry");
        Level.NextLevel = new LevelState(Scene.level.MapType, Scene.level.LevelNumber);
        SceneManager.LoadScene(Level.NextLevel.Map.ToString());
		
	}
}
