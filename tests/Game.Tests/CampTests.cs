using System;
using System.Globalization;
using System.Net.Http;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using SimpleJSONOld;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CampTests
{
    [Fact]
    public void ASeededPlayerReachesTheCampAndGathersAMineUpToTheStoragesMaximum()
    {
        using (GameServer server = GameServer.Start())
        {
            Host.HostMap["tools.server.example"] = server.Url;
            // A level 1 gold mine fills 200 an hour; the player has room for 100 more gold.
            string hourAgo = DateTime.UtcNow.AddHours(-1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            server.Seed("{\"players\": [{\"id\": 3, \"username\": \"Ann\", \"avatar\": 1, \"progress_state\": 4, \"gold\": 400, \"max_gold\": 500, \"planerank\": 2, \"amountOfWorkers\": 2, \"objects\": [" +
                "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, {\"type\": \"GoldMine\", \"x\": 3, \"y\": 9, \"state_start\": \"" + hourAgo + "\"}]}]}");
            Host.Reset();
            PlayerPrefs.SetString("Controls", "Touch");
            PlayerPrefs.SetString("NewFormatUser", JSON.Parse("{\"id\": \"3\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\", " +
                "\"gold\": \"400\", \"max_gold\": \"500\", \"planerank\": \"2\", \"amountOfWorkers\": \"2\"}").SaveToBase64());
            SceneManager.LoadScene("MultiplayerLoader");
            Host.Run(1f);

            Assert.Equal("MultiplayerMain", Application.loadedLevelName);
            // Each scene reloads the user from the device.
            Assert.Equal(2, UserManager.Instance.User.planerank);
            Assert.Equal(2, UserManager.Instance.User.AmountOfWorkers);
            Device.Execute("click GoldMine(Clone)/ResourceMarker");
            Host.Run(0.5f);

            Assert.Equal("+200", GameObject.Find("AmountLabel(Clone)").GetComponent<TMPro.TextMeshPro>().text);
            Assert.Equal(500, UserManager.Instance.User.Gold);
            JObject stored = JObject.Parse(new HttpClient().GetStringAsync(server.Url + "/api/user?user=3").Result);
            Assert.Equal(500, (int)stored["gold"]);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void AServerThatIsDownShowsTheConnectionOverlayWhoseTryAgainReloadsTheLoader()
    {
        string url;
        using (GameServer server = GameServer.Start())
            url = server.Url;
        Host.HostMap["tools.server.example"] = url;
        Host.Reset();
        PlayerPrefs.SetString("Controls", "Touch");
        PlayerPrefs.SetString("NewFormatUser", JSON.Parse("{\"id\": \"3\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\"}").SaveToBase64());
        SceneManager.LoadScene("MultiplayerLoader");
        Host.Run(0.5f);

        Assert.True(ConnectionChecker.Instance.IsOverlayActive);
        Device.Execute("click ConnectionOverlay(Clone)/ButtonTryAgain");
        Assert.Equal("MultiplayerLoader", Application.loadedLevelName);
        Assert.False(ConnectionChecker.Instance.IsOverlayActive);
    }
}
