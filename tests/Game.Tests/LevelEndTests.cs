using System.Linq;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using SimpleJSONOld;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelEndTests : System.IDisposable
{
    // The game's statics outlive a test as they outlive a scene: leave no level behind, paused or not.
    public void Dispose()
    {
        Scene.Resume();
        Scene.level = null;
    }

    // Ann, past the first game with the DH.2 and level 2 open, the same on the server and on the device, starts level 2 in
    // the forest as the level selection does.
    static GameServer StartLevel2()
    {
        GameServer server = Play.Server();
        server.Seed("{\"players\": [{\"id\": 7, \"username\": \"Ann\", \"avatar\": 3, \"progress_state\": 4, \"plane_type\": 11, \"max_level\": 2, " +
            "\"money\": 300, \"purchasedPlanes\": [{\"type\": 11, \"bought\": true}]}]}");
        Play.Player("Controllers", "{\"id\": \"7\", \"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"4\", \"plane_type\": \"11\", " +
            "\"max_level\": \"2\", \"money\": \"300\", \"diamonds\": \"20\", \"did_crash_tutorial\": \"True\", " +
            "\"hangar\": {\"available_planes\": [\"11\"], \"bought_planes\": {\"11\": {\"type\": \"11\"}}}}");
        MyInputManager unused = MyInputManager.Instance;
        Level.NextLevel = new LevelState(Level.MapTypes.Forest, 2);
        SceneManager.LoadScene("Forest");
        Host.Run(1);
        return server;
    }

    [Fact]
    public void WinningTheLevelOpensTheNextAndCountsItsPrizeIntoTheMoney()
    {
        using (GameServer server = StartLevel2())
        {
            // What the last kill of the last wave calls.
            Scene.level.Win();
            Host.Run(7);
            Assert.Equal("450", Device.FindPath("Main Camera/Overlay-Win(Clone)/Money").GetComponent<TMPro.TextMeshPro>().text);

            Device.Execute("click Main Camera/Overlay-Win(Clone)/ButtonLevelSelection");
            Host.Run(1);
            Assert.Equal("LevelSelection", Application.loadedLevelName);
            Assert.Equal(3, JSONNode.LoadFromBase64(PlayerPrefs.GetString("NewFormatUser"))["max_level"].AsInt);
            JObject stored = Play.Stored(server, "user?user=7");
            Assert.Equal(3, (int)stored["max_level"]);
            Assert.Equal(450, (int)stored["money"]);
        }
    }

    [Fact]
    public void AShotDownPlayerWhoGivesUpLosesTheLevelAndGoesToTheHangar()
    {
        using (GameServer server = StartLevel2())
        {
            // A fatal hit: the plane crashes into the ground.
            Scene.level._player.CurrentHealth = 0;
            Host.Run(6);
            Device.Execute("click Main Camera/Overlay-Repair(Clone)/ButtonGiveUp");
            Host.Run(1);

            Assert.Equal(Level.GameState.LOST, Scene.level.State);
            Assert.Null(GameObject.Find("Overlay-Repair(Clone)"));
            // Too damaged to fly on: the lose overlay offers the hangar alone.
            Assert.Null(GameObject.Find("Overlay-Lose(Clone)/ButtonLevelSelection"));
            Assert.True((double)Play.Stored(server, "user?user=7")["purchasedPlanes"].Single(p => (int)p["type"] == 11)["time_left"] > 0);
            Device.Execute("click Main Camera/Overlay-Lose(Clone)/ButtonHangar");
            Host.Run(1);
            Assert.Equal("Hangar", Application.loadedLevelName);
        }
    }

    [Fact]
    public void RepairTakesADiamondForTheMinuteOfRepairAndThePlayerFliesOn()
    {
        using (GameServer server = StartLevel2())
        {
            Scene.level._player.CurrentHealth = 0;
            Host.Run(6);
            Assert.Equal("x1", Device.FindPath("Main Camera/Overlay-Repair(Clone)/ButtonRepair/Diamonds").GetComponent<TextMesh>().text);
            Device.Execute("click Main Camera/Overlay-Repair(Clone)/ButtonRepair");
            Host.Run(1);

            Assert.Null(GameObject.Find("Overlay-Repair(Clone)"));
            Assert.False(Scene.IsPaused());
            Assert.Equal(PlaneController.AI_STATE.IDLE, Scene.level._player.ai_state);
            Assert.Equal(19, UserManager.Instance.User.Diamonds);
            Assert.Equal(19, (int)Play.Stored(server, "user?user=7")["diamonds"]);
        }
    }

    [Fact]
    public void AScoreThatIsNoMultipleOfItsCountingStepCountsExactlyIntoTheMoney()
    {
        using (GameServer server = StartLevel2())
        {
            // 201 counts down by 2 a frame: its last step is the 1 left.
            Scene.level.AddScore(201);
            Scene.level.Win();
            Host.Run(15);
            Assert.Equal("651", Device.FindPath("Main Camera/Overlay-Win(Clone)/Money").GetComponent<TMPro.TextMeshPro>().text);
            Assert.Equal(651, UserManager.Instance.User.Money);
        }
    }
}
