/*
 * Follows the camp tutorial that starts when a player enters multiplayer, checking the text of the
 * newest tutorial cloud and the multiplayer_progress_state the server stores. Players are either
 * new to the server at a given step, or come from a seeded camp whose objects show trees removed
 * or buildings finishing. Each test loads MultiplayerLoader and runs five seconds before checking
 * anything.
 */
using System.Linq;
using GameServerStandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MultiplayerTutorialTests
{
    // A player past the first game, new to the server: getOrCreate gives the starting camp.
    static void EnterTheCamp(string tutorialStep)
    {
        Play.Player("Touch", "{\"username\": \"Bob\", \"avatar\": \"1\", \"progress_state\": \"4\", " +
            "\"multiplayer_progress_state\": \"" + tutorialStep + "\"}");
        SceneManager.LoadScene("MultiplayerLoader");
        Host.Run(5f);
    }

    // What the newest cloud of that prefab says (each step makes a new one).
    static string Said(string tutorial)
    {
        // Each step makes a new cloud with the same clone name, so the tests match on the name and
        // take the last one as the newest.
        return Object.FindObjectsOfType<TutorialController>().Last(t => t.name == tutorial).Message.text;
    }

    static int StoredStep(GameServer server)
    {
        // Reads the step from the server's stored user, not from the device, to show that it was
        // sent.
        return (int)Play.Stored(server, "user?user=" + UserManager.Instance.User.Id)["multiplayer_progress_state"];
    }

    [Fact]
    public void ANewCampIsWelcomedThroughThreeCloudsAndTheServerKeepsTheStepOfBuildingAGoldMine()
    {
        using (GameServer server = Play.Server())
        {
            EnterTheCamp("0");
            Assert.Equal("MultiplayerMain", Application.loadedLevelName);
            Assert.StartsWith("Welcome to your own camp", Said("TutorialWelcome1(Clone)"));
            // The bottom menu stays hidden during the welcome clouds and is shown once the step
            // asks for a gold mine.
            Assert.False(MenuBottom.Instance.gameObject.activeSelf);

            Device.Execute("click Main Camera/Interface/TutorialWelcome1(Clone)/Cloud/Ok");
            Host.Run(5f);
            Assert.StartsWith("This is your headquarters", Said("TutorialWelcome1(Clone)"));
            Assert.Equal(0, StoredStep(server));

            Device.Execute("click TutorialWelcome1(Clone)/Cloud/Ok");
            Host.Run(5f);
            Assert.StartsWith("A camp runs on gold", Said("TutorialWelcome2(Clone)"));
            Assert.True(MenuBottom.Instance.gameObject.activeSelf);
            Assert.Equal((int)User.MultiplayerProgressStates.BuildGoldMine, StoredStep(server));

            // The Build button now leads to the build scene with a tutorial arrow present.
            Device.Execute("click Main Camera/Interface/MenuBottom/DefaultMenu/ButtonBuild");
            Host.Run(1f);
            Assert.Equal("MultiplayerBuild", Application.loadedLevelName);
            Assert.NotNull(GameObject.Find("Tutorial-Arrow(Clone)"));
        }
    }

    [Fact]
    public void TheTreesToRemoveAreCountedOnceTheCampHasLoaded()
    {
        using (GameServer server = Play.Server())
        {
            EnterTheCamp(((int)User.MultiplayerProgressStates.RemoveTree).ToString());
            Assert.StartsWith("Trees are in the way", Said("TutorialWelcome2(Clone)"));
            // Three trees in the starting camp carry a remove circle once the camp has loaded.
            Assert.Equal(3, Object.FindObjectsOfType<MyButton>().Count(b => b.name == "RemoveTreeCircle(Clone)"));

            Device.Execute("click Main Camera/Interface/TutorialWelcome2(Clone)/Cloud/Ok");
            Host.Run(1f);
            Assert.Equal((int)User.MultiplayerProgressStates.RemovingTrees, StoredStep(server));
            Device.Execute("click Tree(Clone)/RemoveTreeCircle(Clone)");
            Host.Run(5f);
            Assert.Equal(BuildingItem.types.Tree, Selecter.Instance.GetBuildingType());
            Assert.StartsWith("Press Remove", Said("TutorialWelcome2(Clone)"));
        }
    }

    [Fact]
    public void TheLastTreeRemovedLeadsOnToBuildingTheHangar()
    {
        using (GameServer server = Play.Server())
        {
            // The last tree in the way is demolished by now: the camp's first refresh reports it.
            server.Seed("{\"players\": [{\"id\": 4, \"username\": \"Bob\", \"avatar\": 1, \"progress_state\": 4, \"multiplayer_progress_state\": 8, \"objects\": [" +
                "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, {\"type\": \"Tree\", \"x\": 22, \"y\": 6, \"state\": \"Demolishing\", \"state_end\": 10, " +
                "\"state_start\": \"2020-01-01T00:00:00\"}]}]}");
            // The device player carries the seeded id 4, so the loader uses the seeded camp
            // instead of creating a new one.
            Play.Player("Touch", "{\"id\": \"4\", \"username\": \"Bob\", \"avatar\": \"1\", \"progress_state\": \"4\"}");
            SceneManager.LoadScene("MultiplayerLoader");
            Host.Run(5f);

            Assert.Null(GameObject.Find("Tree(Clone)"));
            Assert.StartsWith("Now your squadron needs a home", Said("TutorialWelcome2(Clone)"));
            Assert.Equal((int)User.MultiplayerProgressStates.BuildHangar, StoredStep(server));
        }
    }

    [Fact]
    public void WithTheTreesGoneABuildingLeftInTheirRowLeadsOnToBuildingTheHangar()
    {
        using (GameServer server = Play.Server())
        {
            // The trees in the way are gone; an oil well stands in their row.
            server.Seed("{\"players\": [{\"id\": 4, \"username\": \"Bob\", \"avatar\": 1, \"progress_state\": 4, \"multiplayer_progress_state\": 8, \"objects\": [" +
                "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, {\"type\": \"OilWell\", \"x\": 20, \"y\": 6}]}]}");
            Play.Player("Touch", "{\"id\": \"4\", \"username\": \"Bob\", \"avatar\": \"1\", \"progress_state\": \"4\"}");
            SceneManager.LoadScene("MultiplayerLoader");
            Host.Run(5f);

            // No tree is left to count, so a row holding only the oil well counts as cleared.
            Assert.StartsWith("Now your squadron needs a home", Said("TutorialWelcome2(Clone)"));
            Assert.Equal((int)User.MultiplayerProgressStates.BuildHangar, StoredStep(server));
        }
    }

    // The step that a building's wait leads to is left as it is when a second one of that type is done later.
    [Theory]
    [InlineData("OilWell", User.MultiplayerProgressStates.BuildOilWell, "{\"type\": \"Tree\", \"x\": 22, \"y\": 6}, ", 8, 9, 3, "Trees are in the way",
        "Main Camera/Interface/TutorialWelcome2(Clone)/Cloud/Ok", User.MultiplayerProgressStates.RemovingTrees)]
    [InlineData("Hangar", User.MultiplayerProgressStates.BuildHangar, "", 13, 18, 47, "Your camp is ready",
        "Main Camera/Interface/MenuBottom/DefaultMenu/ButtonAttack", User.MultiplayerProgressStates.Finish)]
    public void ASecondBuildingFinishedAfterTheFirstLeavesTheTutorialStepAsItIs(string type, User.MultiplayerProgressStates step, string others,
        int x, int y, int x2, string said, string click, User.MultiplayerProgressStates expected)
    {
        // The OilWell row starts at BuildOilWell with a tree still standing, so its cloud's Ok
        // leads on to RemovingTrees. The Hangar row starts at BuildHangar, and its Attack click
        // ends at Finish. x and x2 place the two buildings of the type on row y.
        using (GameServer server = Play.Server())
        {
            // Two are being built: one is done by now, the other in 6 seconds.
            string now = System.DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // Two workers let both buildings be under construction at once: the first started long
            // before now and is done on load, while the second started now with a 6-second end.
            server.Seed("{\"players\": [{\"id\": 4, \"username\": \"Bob\", \"avatar\": 1, \"progress_state\": 4, \"multiplayer_progress_state\": " + (int)step + ", \"amountOfWorkers\": 2, \"objects\": [" +
                "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, " + others +
                "{\"type\": \"" + type + "\", \"x\": " + x + ", \"y\": " + y + ", \"level\": 0, \"state\": \"Building\", \"state_end\": 10, \"state_start\": \"2020-01-01T00:00:00\"}, " +
                "{\"type\": \"" + type + "\", \"x\": " + x2 + ", \"y\": " + y + ", \"level\": 0, \"state\": \"Building\", \"state_end\": 6, \"state_start\": \"" + now + "\"}]}]}");
            Play.Player("Touch", "{\"id\": \"4\", \"username\": \"Bob\", \"avatar\": \"1\", \"progress_state\": \"4\"}");
            SceneManager.LoadScene("MultiplayerLoader");
            Host.Run(5f);
            Assert.StartsWith(said, Said("TutorialWelcome2(Clone)"));
            Device.Execute("click " + click);
            Host.Run(1f);
            Assert.Equal((int)expected, StoredStep(server));

            // Moving the clock 7 seconds passes the second building's 6-second end, and running 11
            // more seconds lets the camp handle it.
            Device.Execute("pass 7");
            Host.Run(11f);
            BuildingItem.types built = (BuildingItem.types)System.Enum.Parse(typeof(BuildingItem.types), type);
            // Both buildings of the type have finished and are mining, yet the stored step is
            // still the one the click set.
            Assert.Equal(2, CampManager.Instance.GetBuildingsWithType(built).Count(o => o.Data.State == BuildingItem.status.Mining));
            Assert.Equal((int)expected, StoredStep(server));
        }
    }
}
