/*
 * Shows story prefabs for the current level, choosing them from the story list in the level data.
 * Start subscribes to wave starts and to data loading. SetData caches the stories and looks for an
 * opening or level-won story. Each wave start shows the stories tied to that wave. Nothing is
 * shown in multiplayer.
 */
using UnityEngine;
using SimpleJSONOld;
using System;

public class StoryController : MonoBehaviour {

	public int ButtonIndex = 0;

	JSONArray Stories = null;
	JSONNode ActiveStory = null;

	public delegate void OnStoryClosedEventHandler();
	public event OnStoryClosedEventHandler StoryClosed;
	
    public virtual void OnStoryClosed()
    {
        if (StoryClosed != null)
        {
            StoryClosed();
        }
    }
    // Use this for initialization
    void Start () {
		if (Scene.level != null) {
			Scene.level.WaveStarted += new Level.OnWaveStartedEventHandler(OnWaveStarted);
		}
		if (Scene.level != null) {
			if (Scene.level.data.IsLoaded) {
				SetData(Scene.level.data);
			} else {
				Scene.level.data.LevelDataLoaded += new LevelData.OnLevelDataLoadedEventHandler(OnLevelDataLoaded);
			}
		}
	}

	/// <summary>
	/// When the data is not loaded yet, this registers OnLevelDataLoaded, which calls SetData again
	/// once loading ends.
	/// </summary>
	public void SetData(LevelData Data) {
		if (Data.IsLoaded) {
			Stories = Data.GetStories ();
			
			CheckStories();
		} else {
			Data.LevelDataLoaded += new LevelData.OnLevelDataLoadedEventHandler (OnLevelDataLoaded);
		}
	}

	void OnLevelDataLoaded(LevelData Data) {
		SetData (Data);
	}

	void OnWaveStarted(int CurrentWave, int TotalWaves, int EnemyCount) {
		Debug.Log ("StoryController OnWaveStarted " + CurrentWave);
		if (UserManager.Instance.PlayingMultiplayer) {
			return;
		}
		for (int i = 0; i < Stories.Count; i++) {
			JSONObject story = Stories [i].AsObject;
			
			Debug.Log(story);

			// Every matching wave entry is shown, so two stories for the same wave both appear.
			if (story["type"].Value == "wave" && story["index"].AsInt == CurrentWave) {
				ShowStory(story);
			}
		}
	}

	public Boolean CheckStories() {
		if (UserManager.Instance.PlayingMultiplayer) {
			return false;
		}

        for (int i = 0; i < Stories.Count; i++)
        {
			JSONNode story = Stories [i];


			// At most one story is shown per call. The first matching "initial" or "level-won"
			// entry wins, and the method returns true.
			if (Scene.level.State == Level.GameState.BUSY && Scene.level.GetCurrentWave () < 2 && WaveController.JumpToWave == 0 && story ["type"].Value == "initial") {
				ShowStory(story);
				return true;
			} else if (Scene.level.State == Level.GameState.WON && story ["type"].Value == "level-won") {
				ShowStory(story);
				return true;
			}
        }
		return false;
    }

	public void ShowStory(JSONNode Story) {

		GameObject StoryObject = (GameObject)Instantiate (Resources.Load ("Stories/"+ Story["prefab"].Value));
		StoryObject.transform.parent = Camera.main.transform;
		// As a child of the main camera, the story sits 8 units in front of the view and follows
		// it.
		StoryObject.transform.localPosition = new Vector3 (0, 0, 8);
		Scene.i18n.TranslateGameObject (StoryObject);

		// Manual stories only pause the level. They get no conversation and no close handler here,
		// so they never raise StoryClosed.
		if (Story ["manual"].AsBool) {
			Scene.level.OnPause(false, "ManualStory");

		}
		else {
			SingleStory SingleStory = StoryObject.GetComponent<SingleStory>();
			SingleStory.SetMessages(Story ["conversation"].AsArray);
			SingleStory.Next += new Story.OnNextEventHandler(OnStoryClosed);
			SingleStory.AddButtonToScene (ButtonIndex);
		}
    }
}
