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
        return Object.FindObjectsOfType<TutorialController>().Last(t => t.name == tutorial).Message.text;
    }

    static int StoredStep(GameServer server)
    {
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

            Assert.StartsWith("Now your squadron needs a home", Said("TutorialWelcome2(Clone)"));
            Assert.Equal((int)User.MultiplayerProgressStates.BuildHangar, StoredStep(server));
        }
    }

    [Fact]
    public void ASecondOilWellFinishedAfterTheFirstLeavesTheTreesStepAsItIs()
    {
        using (GameServer server = Play.Server())
        {
            // Two oil wells are being built: one is done by now, the other in 6 seconds.
            string now = System.DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            server.Seed("{\"players\": [{\"id\": 4, \"username\": \"Bob\", \"avatar\": 1, \"progress_state\": 4, \"multiplayer_progress_state\": 5, \"amountOfWorkers\": 2, \"objects\": [" +
                "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, {\"type\": \"Tree\", \"x\": 22, \"y\": 6}, " +
                "{\"type\": \"OilWell\", \"x\": 8, \"y\": 9, \"level\": 0, \"state\": \"Building\", \"state_end\": 10, \"state_start\": \"2020-01-01T00:00:00\"}, " +
                "{\"type\": \"OilWell\", \"x\": 3, \"y\": 9, \"level\": 0, \"state\": \"Building\", \"state_end\": 6, \"state_start\": \"" + now + "\"}]}]}");
            Play.Player("Touch", "{\"id\": \"4\", \"username\": \"Bob\", \"avatar\": \"1\", \"progress_state\": \"4\"}");
            SceneManager.LoadScene("MultiplayerLoader");
            Host.Run(5f);
            Assert.StartsWith("Trees are in the way", Said("TutorialWelcome2(Clone)"));
            Device.Execute("click Main Camera/Interface/TutorialWelcome2(Clone)/Cloud/Ok");
            Host.Run(1f);
            Assert.Equal((int)User.MultiplayerProgressStates.RemovingTrees, StoredStep(server));

            Device.Execute("pass 7");
            Host.Run(11f);
            Assert.Equal(2, CampManager.Instance.GetBuildingsWithType(BuildingItem.types.OilWell).Count(o => o.Data.State == BuildingItem.status.Mining));
            Assert.Equal((int)User.MultiplayerProgressStates.RemovingTrees, StoredStep(server));
        }
    }

    [Fact]
    public void ASecondHangarFinishedAfterTheTutorialLeavesItFinished()
    {
        using (GameServer server = Play.Server())
        {
            // Two hangars are being built: one is done by now, the other in 6 seconds.
            string now = System.DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            server.Seed("{\"players\": [{\"id\": 4, \"username\": \"Bob\", \"avatar\": 1, \"progress_state\": 4, \"multiplayer_progress_state\": 9, \"amountOfWorkers\": 2, \"objects\": [" +
                "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, " +
                "{\"type\": \"Hangar\", \"x\": 13, \"y\": 18, \"level\": 0, \"state\": \"Building\", \"state_end\": 10, \"state_start\": \"2020-01-01T00:00:00\"}, " +
                "{\"type\": \"Hangar\", \"x\": 47, \"y\": 18, \"level\": 0, \"state\": \"Building\", \"state_end\": 6, \"state_start\": \"" + now + "\"}]}]}");
            Play.Player("Touch", "{\"id\": \"4\", \"username\": \"Bob\", \"avatar\": \"1\", \"progress_state\": \"4\"}");
            SceneManager.LoadScene("MultiplayerLoader");
            Host.Run(5f);
            Assert.StartsWith("Your camp is ready", Said("TutorialWelcome2(Clone)"));
            Device.Execute("click Main Camera/Interface/MenuBottom/DefaultMenu/ButtonAttack");
            Host.Run(1f);
            Assert.Equal((int)User.MultiplayerProgressStates.Finish, StoredStep(server));

            Device.Execute("pass 7");
            Host.Run(11f);
            Assert.Equal(2, CampManager.Instance.GetBuildingsWithType(BuildingItem.types.Hangar).Count(o => o.Data.State == BuildingItem.status.Mining));
            Assert.Equal((int)User.MultiplayerProgressStates.Finish, StoredStep(server));
        }
    }
}
