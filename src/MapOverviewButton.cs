/*
 * Map button on the overview screen that opens a popup of level buttons for levels StartLevel
 * through EndLevel. A locked map, whose first level exceeds the user's MaxLevel, gets a cross and
 * loses its scene. An unlocked map builds the popup on click, grows it from 0.1 scale in Update,
 * and loads its scene with the chosen level when an open level button is pressed.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MapOverviewButton : MyButton
{
    public int StartLevel;
    public int EndLevel;
    GameObject Popup;
    MapOverviewController Controller;
    bool LevelButtonClicked;

    protected override void Start()
    {
        base.Start();

        Controller = transform.parent.GetComponent<MapOverviewController>();

        if (StartLevel > UserManager.Instance.User.MaxLevel)
        {
            Instantiate(Resources.Load("Cross"), transform.position, transform.rotation);
            SceneName = null;
        }
        else
        {
            Click += OnMapSelected;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Popup != null)
        {
            if (Popup.transform.localScale.x < 1)
            {
                Popup.transform.localScale += Vector3.one * 0.1f;
            }
        }
    }

    void OnMapSelected(GameObject button)
    {
        Popup = Controller.CreatePopUp();

        Helper.FindInChild(Popup.transform, "MapTitle").GetComponent<TMPro.TextMeshPro>().text = button.name;

        // The loop index i is zero-based, so level numbers are i + 1; levels above MaxLevel use
        // the closed prefab and get no click handler.
        for (var i = StartLevel - 1; i <= EndLevel - 1; i++)
        {
            GameObject levelButton;
            if (i + 1 <= UserManager.Instance.User.MaxLevel)
            {
                levelButton = (GameObject)Instantiate(Resources.Load("LevelButton-" + (i + 1)),
                    Vector3.zero, Quaternion.identity);
            }
            else
            {
                levelButton = (GameObject)Instantiate(Resources.Load("LevelButton-Closed"),
                    Vector3.zero, Quaternion.identity);
            }

            levelButton.name = (i + 1).ToString();

            levelButton.transform.parent = Popup.transform;
            // Lays the buttons out four per row, 1.3 units apart: the sixth button (offset 5) sits
            // at x -0.7, y -0.3, because integer division gives row 1.
            levelButton.transform.position = new Vector3(-2 + ((i - (StartLevel - 1)) % 4) * 1.3f,
                1f - Mathf.Floor((i - (StartLevel - 1)) / 4) * 1.3f, -2f);

            if (i + 1 <= UserManager.Instance.User.MaxLevel)
            {
                var level = levelButton.GetComponent<MyButton>();
                level.Click += OnLevelSelected;
                level.Action = Actions.Scale;
            }
        }

        Popup.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
    }

    void OnLevelSelected(GameObject button)
    {
        // The flag stops a second click from loading the scene again. SceneName must parse as a
        // Level.MapTypes name, and the button name is the level number set above.
        if (LevelButtonClicked)
            return;

        LevelButtonClicked = true;

        Level.NextLevel = new LevelState((Level.MapTypes)System.Enum.Parse(typeof(Level.MapTypes), SceneName), int.Parse(button.name));

        SceneManager.LoadScene(SceneName);
    }
}
