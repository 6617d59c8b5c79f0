/*
 * Opens the LevelSelection scene for a keyboard player at a chosen max level and follows a level
 * start through the mission cards and through the map popup. It then checks every level's data
 * file against the game's resources.
 */
using SimpleJSONOld;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelSelectionTests
{
    /// <summary>
    /// This is the path of the first mission card, whose start button begins level 1.
    /// </summary>
    const string Card = "MissionOverview/Info/Overviews/MissionOverview(Clone)";

    // A player past the hangar's first steps, on keyboard, who has reached maxLevel.
    static void Open(int maxLevel)
    {
        Play.Player("Controllers", "{\"id\": \"7\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"3\", \"max_level\": \"" + maxLevel + "\"}");
        Level.NextLevel = null;
        SceneManager.LoadScene("LevelSelection");
        Host.Run(1.5f);
    }

    [Fact]
    public void TheOpenCardStartsItsLevelAfterTheSergeantsBriefing()
    {
        Open(1);
        Device.Execute("click MissionOverview/Info/Right");
        Host.Run(1f);
        // Level 2 lies beyond the player's max level.
        Transform second = Device.FindPath("MissionOverview/Info/Overviews").transform.GetChild(1);
        Assert.True(second.Find("Locked").gameObject.activeSelf);
        Assert.False(second.Find("ButtonStart").gameObject.activeSelf);
        Device.Execute("click MissionOverview/Info/Left");
        Host.Run(1f);

        Device.Execute("click " + Card + "/ButtonStart");
        // The cloud fades in, then the first line types out, a letter a frame.
        Host.Run(5f);
        Assert.Equal(i18n.i.t("Level1Story1"), Device.FindPath("Main Camera/Sergeant(Clone)/Cloud/Message").GetComponent<TMPro.TextMeshPro>().text);
        // Three Next clicks step through the rest of the briefing, and after the last one the
        // level is handed to the map scene.
        for (int i = 0; i < 3; i++)
        {
            Device.Execute("click Main Camera/Sergeant(Clone)/Cloud/Next");
            Host.Run(0.5f);
        }

        // The map scene takes the level over.
        Assert.Equal(Level.MapTypes.GrassField, Scene.level.MapType);
        Assert.Equal(1, Scene.level.LevelNumber);
    }

    [Fact]
    public void TheMapOverviewOpensOnlyLevelsUpToTheMaxLevel()
    {
        Open(3);
        Assert.NotNull(Device.FindPath("Cross(Clone)"));
        Device.Execute("click MapOverview/Forest");
        Host.Run(1f);
        // Only level numbers up to max_level 3 get a MyButton, so 4 cannot be clicked.
        Assert.NotNull(Device.FindPath("PopupBackground(Clone)/3").GetComponent<MyButton>());
        Assert.Null(Device.FindPath("PopupBackground(Clone)/4").GetComponent<MyButton>());

        Device.Execute("click PopupBackground(Clone)/3");
        Host.Run(1f);
        Assert.Equal(Level.MapTypes.Forest, Scene.level.MapType);
        Assert.Equal(3, Scene.level.LevelNumber);
    }

    [Fact]
    public void EveryLevelNamesAMapAndHasABriefingAndEnemiesTheFirstPlaneShootsDown()
    {
        Host.Reset();
        PlaneProperties first = Resources.Load<PlaneProperties>("Planes/DH2Normal");
        // Covers levels 1 up to TOTAL_AMOUNT_OF_LEVELS - 1; the failure messages name the level,
        // and the plane, that broke the rule.
        for (int n = 1; n < Level.TOTAL_AMOUNT_OF_LEVELS; n++)
        {
            var data = new LevelData(n);
            // Called for its parse of the map name; the result is not kept.
            Level.ParseMapType(data.GetMap());
            Assert.True(data.GetWaves().Count > 0, "level " + n);
            foreach (string plane in data.GetPlaneNames())
            {
                PlaneProperties enemy = Resources.Load<PlaneProperties>("Planes/" + plane);
                // Health divided by the damage DH2Normal's attack does against the enemy's defence
                // is the number of hits needed to shoot it down; for example, health 100 and
                // damage 10 give 10, under the limit of 20.
                Assert.True(enemy.Health / Level.GetDamage(first.GetAttack(), enemy.GetDefense()) < 20, "level " + n + ": " + plane);
            }
            JSONNode story = data.GetStories()[0];
            Assert.Equal("level-selection", story["type"].Value);
            Assert.NotNull(Resources.Load("Stories/" + story["prefab"].Value));
        }
    }
}
