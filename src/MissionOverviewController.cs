/*
 * Shows one mission card per level on a horizontally sliding strip, opens on the player's highest
 * level, and starts the level the player picks. Buttons and swipes call Move with a relative step.
 * Move spawns a missing card through SpawnOverview, slides OverviewHolder to it, updates the arrow
 * buttons and removes cards two steps away. The start button on a card runs OnStart, which shows
 * the level's "level-selection" story. When StoryController reports that story closed, OnStoryDone
 * stores the next level and loads either the intro video scene or the level's map scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using SimpleJSONOld;

public class MissionOverviewController : MonoBehaviour
{

	public GameObject MissionOverviewPrefab;
	public GameObject MoreLevelsComingPrefab;
	public GameObject SergeantShark;
	public GameObject InfoHolder;
	public GameObject OverviewHolder;
	public GameObject LoadingHolder;
	public GameObject TextCloud;
	public TextMesh TextCloudMessage;
	public MyButton ButtonRight;
	public MyButton ButtonLeft;
	public MyButton TextCloudNext;
	public StoryController StoryController;
	public FadeIn DoorLeft;
	public FadeIn DoorRight;
	Motion motion;
	/// <summary>
	/// Slot i holds the card for level i + 1, or null when that card is not spawned or has been
	/// removed; LevelData uses the same indexing and stores null for the coming-soon card.
	/// </summary>
	GameObject[] Overviews;
	LevelData[] LevelData;
	LevelData ActiveLevelData;
	LevelData ActiveLevel;
	JSONArray ActiveConversation;
	/// <summary>
	/// One-based level number of the card in view; it is 0 until the first Move, which is why
	/// Move(MaxLevel) in Start lands on level MaxLevel.
	/// </summary>
	int CurrentPos;

	void Start()
	{
		UserManager.Instance.User.Status = User.Statuses.Idle;

		Overviews = new GameObject[Level.TOTAL_AMOUNT_OF_LEVELS];
		LevelData = new LevelData[Level.TOTAL_AMOUNT_OF_LEVELS];


		motion = OverviewHolder.GetComponent<Motion>();
		motion.Done += OnMotionDone;
		ButtonLeft.Click += OnLeft;
		ButtonRight.Click += OnRight;

		Debug.Log("MaxLevel: " + UserManager.Instance.User.MaxLevel);
		Move(UserManager.Instance.User.MaxLevel);

	
		GameObject.Find("SwipeListener").GetComponent<SwipeListener>().Swipe += OnSwipe;

	}

	void OnLeft(GameObject Button)
	{
		Move(-1);
	}

	void OnRight(GameObject Button)
	{
		Move(1);
	}

	void OnSwipe(SwipeListener.Directions Direction)
	{
		if (Direction == SwipeListener.Directions.Left)
			Move(1);
		else
			if (Direction == SwipeListener.Directions.Right)
				Move(-1);
	}

	void destroyOverView(int pos)
	{
		if (pos < 0 || pos >= Overviews.Length)
			return;

		if (Overviews[pos] != null)
		{
			DestroyImmediate(Overviews[pos]);
		}
		Overviews[pos] = null;
	}

	void Move(int n)
	{
		// The step is relative: with CurrentPos 4 and n = -1, index 2 is level 3's slot, and a
		// step out of range does nothing.
		int index = CurrentPos + n - 1;

		if (index < 0 || index >= Overviews.Length)
			return;

		if (Overviews[index] != null)
		{
			motion.Move(new Vector3(-Overviews[index].transform.position.x, 0, 0), 3f);

			CurrentPos += n;

			// Alpha also records the subscription: a dimmed arrow has had its handler removed, so
			// the handler is added back only when alpha differs from 1, which keeps a single
			// subscription.
			if (CurrentPos == Overviews.Length)
			{
				SetAlpha(ButtonRight, .4f);
				ButtonRight.Click -= OnRight;
			}
			else if (ButtonRight.GetComponent<SpriteRenderer>().color.a != 1f)
			{
				SetAlpha(ButtonRight, 1f);
				ButtonRight.Click += OnRight;
			}

			if (CurrentPos == 1)
			{
				SetAlpha(ButtonLeft, .4f);
				ButtonLeft.Click -= OnLeft;
			}
			else if (ButtonLeft.GetComponent<SpriteRenderer>().color.a != 1f)
			{
				SetAlpha(ButtonLeft, 1f);
				ButtonLeft.Click += OnLeft;
			}

			// Removes cards two levels away on each side; at CurrentPos 5 this frees slot 2 (level
			// 3) and slot 6 (level 7) and keeps the neighbours that a single step may return to.
			destroyOverView(CurrentPos - 3);
			destroyOverView(CurrentPos + 1);

			// On the coming-soon card this is null.
			ActiveLevelData = LevelData[CurrentPos - 1];
		}
		else
		{
			// Spawns the target card and retries; the second call finds it and slides there.
			SpawnOverview(CurrentPos + n);
			Move(n);
		}

	}

	void OnMotionDone()
	{
		// The count includes the coming-soon card.
		if (Overviews.Count(s => s != null) == 1)
		{
			Scene.ButtonController.Select(0);
		}
		else
		{
			Scene.ButtonController.SelectButton(0);
		}
	}

	void SetAlpha(MyButton b, float a)
	{
		Color c = b.GetComponent<SpriteRenderer>().color;
		c.a = a;
		b.GetComponent<SpriteRenderer>().color = c;
	}

	void SpawnOverview(int LevelNumber)
	{
		GameObject Overview = null;
		LevelData ld = null;

		// The slot after the last real level shows the coming-soon card, which has no LevelData.
		if (LevelNumber == Level.TOTAL_AMOUNT_OF_LEVELS) //Coming soon
		{
			Overview = Instantiate(MoreLevelsComingPrefab);
			Overview.transform.parent = OverviewHolder.transform;
			// Cards sit 12 units apart, and Move slides the holder by the card's negative x to
			// centre it.
			Overview.transform.localPosition = new Vector3(LevelNumber * 12, 0f, 0f);

			Scene.i18n.TranslateGameObject(Overview);
		}
		else
		{

			Overview = Instantiate(MissionOverviewPrefab);

			Overview.transform.parent = OverviewHolder.transform;

			Overview.transform.localPosition = new Vector3(LevelNumber * 12, 0f, 0f);

			Scene.i18n.TranslateGameObject(Overview);

			ld = new LevelData(LevelNumber);
			var mo = Overview.GetComponent<MissionOverview>();
			mo.SetData(ld);
			mo.ButtonStart.Click += OnStart;
			Scene.ButtonController.Add(mo.ButtonStart);
		}


		LevelData[LevelNumber - 1] = ld;
		Overviews[LevelNumber - 1] = Overview;


	}

	void OnStart(GameObject Button)
	{		
		PlayStartLevelSound();

		
		SergeantShark.SetActive(false);

		Destroy(Button);

		// Only the first "level-selection" stage is shown and removed from the list; if none
		// exists, no story opens and OnStoryDone is never subscribed.
		var Stories = ActiveLevelData.GetStories();

		for (var i = 0; i < Stories.Count; i++)
		{
			var stage = Stories[i];
			if (stage["type"].Value == "level-selection")
			{
				StoryController.ShowStory(stage);
				StoryController.StoryClosed += OnStoryDone;

				InfoHolder.GetComponent<Motion>().Move(new Vector3(0f,7f,0f), 4f);
				Stories.Remove(stage);

				break;
			
			}
		}		

	}

	void OnStoryDone()
	{
		Debug.Log("OnStoryDone");
		// The map string has to match a Level.MapTypes name, or Enum.Parse throws.
		Level.NextLevel = new LevelState((Level.MapTypes)System.Enum.Parse(typeof(Level.MapTypes), ActiveLevelData.GetMap()), ActiveLevelData.GetLevelNumber());

		// With a video, the video scene gets the follow-up map, subtitle key and video URL through
		// saved preferences instead of loading the map directly.
		if(!string.IsNullOrEmpty(ActiveLevelData.GetVideo()))				
		{
			Debug.Log("Loading video:" + ActiveLevelData.GetVideo());
			PlayerPreferences.SetString("sceneaftervideo",Level.NextLevel.Map.ToString());
			
			PlayerPreferences.SetString("subtitletoplay", ActiveLevelData.GetVideo());
			PlayerPreferences.SetString("videotoplay", ActiveLevelData.GetVideoUrl());
			PlayerPreferences.Save();

			Debug.LogError("after video scene:" + Level.NextLevel.Map.ToString());
			UnityEngine.SceneManagement.SceneManager.LoadScene("IntroVideo");
		}
		else
		{
			Debug.Log("No video loading");
			LoadingHolder.SetActive(true);
			Scene.i18n.TranslateGameObject(LoadingHolder);
			UnityEngine.SceneManagement.SceneManager.LoadScene(Level.NextLevel.Map.ToString());
		}
	}

	public void PlayStartLevelSound()
	{
		GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/MissionAccept");
		GetComponent<AudioSource>().Play();	
	}


}
