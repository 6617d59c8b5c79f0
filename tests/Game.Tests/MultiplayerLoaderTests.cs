/*
 * With a seeded server player who owns a main building, the MultiplayerLoader scene fetches the
 * airplane information and the server time, then moves on to MultiplayerMain within 0.2 seconds.
 */
using System;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MultiplayerLoaderTests
{
    [Fact]
    public void APlayerPastTheFirstStepsGetsTheServerInformationAndGoesToTheCamp()
    {
        using (GameServer server = Play.Server())
        {
            server.Seed("{\"players\": [{\"id\": 7, \"username\": \"Ann\", \"avatar\": 1, \"progress_state\": 3, \"objects\": [{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}]}]}");
            Play.Player("Touch", "{\"id\": \"7\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"3\"}");
            SceneManager.LoadScene("MultiplayerLoader");
            Host.Run(0.2f);

            Assert.NotNull(ServerCaller.Instance.airplaneInfo);
            // The server's clock, as the loader keeps it, must be within two seconds of the test's
            // own UTC time.
            Assert.InRange((ServerCaller.Instance.GetNow() - DateTime.UtcNow).TotalSeconds, -2, 2);
            Assert.Equal("MultiplayerMain", Application.loadedLevelName);
        }
    }
}
