using System;
using GameServerStandIn;
using SimpleJSONOld;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MultiplayerLoaderTests
{
    [Fact]
    public void APlayerPastTheFirstStepsGetsTheServerInformationAndGoesToTheCamp()
    {
        using (GameServer server = GameServer.Start())
        {
            Host.HostMap["tools.server.example"] = server.Url;
            server.Seed("{\"players\": [{\"id\": 7, \"username\": \"Ann\", \"avatar\": 1, \"progress_state\": 3, \"objects\": [{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}]}]}");
            Host.Reset();
            PlayerPrefs.SetString("Controls", "Touch");
            PlayerPrefs.SetString("NewFormatUser", JSON.Parse("{\"id\": \"7\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"3\"}").SaveToBase64());
            SceneManager.LoadScene("MultiplayerLoader");
            Host.Run(0.2f);

            Assert.NotNull(ServerCaller.Instance.airplaneInfo);
            Assert.InRange((ServerCaller.Instance.GetNow() - DateTime.UtcNow).TotalSeconds, -2, 2);
            Assert.Equal("MultiplayerMain", Application.loadedLevelName);
        }
    }
}
