using System;
using System.Globalization;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CampTests
{
    [Fact]
    public void ASeededPlayerReachesTheCampAndGathersAMineUpToTheStoragesMaximum()
    {
        using (GameServer server = Play.Server())
        {
            // A level 1 gold mine fills 200 an hour; the player has room for 100 more gold.
            string hourAgo = DateTime.UtcNow.AddHours(-1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            Play.Camp(server, "{\"players\": [{\"id\": 3, \"username\": \"Ann\", \"avatar\": 1, \"progress_state\": 4, \"multiplayer_progress_state\": 13, \"gold\": 400, \"max_gold\": 500, \"planerank\": 2, \"amountOfWorkers\": 2, \"objects\": [" +
                "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, {\"type\": \"GoldMine\", \"x\": 3, \"y\": 9, \"state_start\": \"" + hourAgo + "\"}]}]}",
                "{\"id\": \"3\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\", \"gold\": \"400\", \"max_gold\": \"500\", \"planerank\": \"2\", \"amountOfWorkers\": \"2\"}");

            Assert.Equal("MultiplayerMain", Application.loadedLevelName);
            // Each scene reloads the user from the device.
            Assert.Equal(2, UserManager.Instance.User.planerank);
            Assert.Equal(2, UserManager.Instance.User.AmountOfWorkers);
            // Clicking the mine's ResourceMarker child collects the gold.
            Device.Execute("click GoldMine(Clone)/ResourceMarker");
            Host.Run(0.5f);

            // The label shows the full 200 taken from the mine, while the gold only reaches 500:
            // 400 plus 200 is capped at max_gold.
            Assert.Equal("+200", GameObject.Find("AmountLabel(Clone)").GetComponent<TMPro.TextMeshPro>().text);
            Assert.Equal(500, UserManager.Instance.User.Gold);
            Assert.Equal(500, (int)Play.Stored(server, "user?user=3")["gold"]);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void AServerThatIsDownShowsTheConnectionOverlayWhoseTryAgainReloadsTheLoader()
    {
        string url;
        // The server is started and disposed at once, so its URL points to a server that has
        // stopped.
        using (GameServer server = GameServer.Start())
            url = server.Url;
        // HostMap sends the game's server host to that dead URL.
        Host.HostMap["tools.server.example"] = url;
        Play.Player("Touch", "{\"id\": \"3\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\"}");
        // The loader scene is loaded directly. Half a second is enough for its connection check to
        // fail and show the overlay.
        SceneManager.LoadScene("MultiplayerLoader");
        Host.Run(0.5f);

        Assert.True(ConnectionChecker.Instance.IsOverlayActive);
        Device.Execute("click ConnectionOverlay(Clone)/ButtonTryAgain");
        // No time passes after the click, so the reload and the hiding of the overlay must both
        // happen while the click is handled.
        Assert.Equal("MultiplayerLoader", Application.loadedLevelName);
        Assert.False(ConnectionChecker.Instance.IsOverlayActive);
    }

    [Fact]
    public void APopupClosedWithBackLeavesThePopupManagerAtRest()
    {
        using (GameServer server = Play.Server())
        {
            Play.Camp(server, "{\"players\": [{\"id\": 3, \"username\": \"Ann\", \"progress_state\": 4, \"multiplayer_progress_state\": 13, \"objects\": [" +
                "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}]}]}", "{\"id\": \"3\", \"username\": \"Ann\", \"progress_state\": \"4\"}");
            // The popup is opened and closed twice, so the second pass shows that the first close
            // left the manager able to open a popup again.
            for (int i = 0; i < 2; i++)
            {
                Device.Execute("click Main Camera/Interface/MenuBottom/DefaultMenu/ButtonMessages");
                Host.Run(1f);
                Device.Execute("click Main Camera/Interface/PopupManager/Popup(Clone)/ButtonBack");
                Host.Run(1f);

                Assert.Equal(0, PopupManager.Instance.GetPopupCount());
                // Besides having no popups left, the manager's Motion must have finished, so no
                // closing animation is still running.
                Assert.True(PopupManager.Instance.Motion.IsDone);
            }
        }
    }
}
