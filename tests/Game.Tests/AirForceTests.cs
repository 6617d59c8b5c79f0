using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class AirForceTests
{
    // A player past the first game with a finished hangar, airfield and armoury, on the server and the device,
    // in the camp with the building of that type selected and its special button clicked.
    static GameServer Camp(string building, string button)
    {
        GameServer server = Play.Server();
        Play.Camp(server, "{\"players\": [{\"id\": 3, \"username\": \"Ann\", \"avatar\": 1, \"progress_state\": 4, \"multiplayer_progress_state\": 13, \"oil\": 1200, \"max_oil\": 1500, \"objects\": [" +
            "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, {\"type\": \"Hangar\", \"x\": 13, \"y\": 18}, {\"type\": \"AirField\", \"x\": 47, \"y\": 18}, " +
            "{\"type\": \"Armery\", \"x\": 64, \"y\": 24}]}]}",
            "{\"id\": \"3\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\", " +
            "\"oil\": \"1200\", \"max_oil\": \"1500\", \"planerank\": \"1\", \"seaplanerank\": \"1\"}");
        Device.Execute("click " + building + "(Clone)");
        Host.Run(0.5f);
        Device.Execute("click Main Camera/Interface/MenuBottom/SpecialButtons/" + button);
        Host.Run(1f);
        return server;
    }

    [Fact]
    public void APlaneTrainedInTheHangarJoinsTheSquadronOnceItsTimeIsOver()
    {
        using (GameServer server = Camp("Hangar", "BuildAirplane"))
        {
            Device.Execute("click HangarController/Airplane");
            Host.Run(0.5f);
            Device.Execute("click HangarController/ButtonTrain");
            Host.Run(0.5f);

            GameObject amount = GameObject.Find("HangarController/Airplane/Amount");
            Assert.Equal("1x", amount.GetComponent<TextMesh>().text);
            Assert.Equal(1100, UserManager.Instance.User.Oil);
            Assert.Equal(1100, (int)Play.Stored(server, "user?user=3")["oil"]);
            // The rank's training time of info.json (5 s) passes; then the bar's next tick and the second it waits.
            Device.Execute("pass 5.5");
            Host.Run(2.5f);

            Assert.Equal("1/10", GameObject.Find("HangarController/UsedSpace").GetComponent<TMPro.TextMeshPro>().text);
            Assert.False(amount.activeSelf);
            JObject camp = Play.Stored(server, "camp?user=3");
            Assert.Equal(1, (int)camp["squadron"][0]["amount"]);
            Assert.Empty(camp["objects"][1]["queue"]);

            // Back in the camp, the device keeps the oil paid.
            Device.Execute("click HangarController/ButtonBack");
            Host.Run(1f);
            Assert.Equal(1100, Play.DeviceUser()["oil"].AsInt);
        }
    }

    [Fact]
    public void TheArmouryStartsARankUpgradeByItsLevelKeptFromTheCamp()
    {
        using (GameServer server = Camp("Armery", "ImproveAirplane"))
        {
            Assert.Equal("ImproveAirplanes", Application.loadedLevelName);
            Device.Execute("click ImproveAirplanesController/Airplane");
            Host.Run(0.5f);
            Device.Execute("click ImproveAirplanesController/ButtonTrain");
            Host.Run(0.5f);

            Assert.Equal(200, UserManager.Instance.User.Oil);
            JObject user = Play.Stored(server, "user?user=3");
            Assert.Equal(200, (int)user["oil"]);
            Assert.NotEqual("0001-01-01T00:00:00", (string)user["planebegin"]);

            // Back in the camp, the device keeps the oil paid and the upgrade's start.
            Device.Execute("click ImproveAirplanesController/ButtonBack");
            Host.Run(1f);
            Assert.Equal("MultiplayerMain", Application.loadedLevelName);
            Assert.Equal(200, Play.DeviceUser()["oil"].AsInt);
            Assert.NotEqual(System.DateTime.MinValue, UserManager.Instance.User.planebegin);
        }
    }

    [Fact]
    public void ARankUpgradeThatFailsOnTheServerGivesTheOilBackAndDoesNotRun()
    {
        using (GameServer server = Camp("Armery", "ImproveAirplane"))
        {
            Device.Execute("click ImproveAirplanesController/Airplane");
            Host.Run(0.5f);
            // The server is gone: the upgrade's request fails.
            server.Dispose();
            Device.Execute("click ImproveAirplanesController/ButtonTrain");
            Host.Run(1f);

            Assert.Equal(1200, UserManager.Instance.User.Oil);
            Assert.Equal(System.DateTime.MinValue, UserManager.Instance.User.planebegin);
            Assert.NotNull(GameObject.Find("ImproveAirplanesController/ButtonTrain"));
        }
    }
}
