using GameServerStandIn;
using SimpleJSONOld;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OneVsOneTests : System.IDisposable
{
    // The game's statics outlive a test as they outlive a scene: leave no level behind, paused or not.
    public void Dispose()
    {
        Scene.Resume();
        Scene.level = null;
    }

    static Transform Door { get { return GameObject.Find("HangarController/Doors/DoorLeft").transform; } }

    // A player past the tutorial with the Fokker bought, in the hangar with its doors open; Multiplayer pressed.
    static void SearchingInTheHangar()
    {
        Host.Reset();
        MyInputManager unused = MyInputManager.Instance;
        // A level another test chose would open the reduced hangar.
        Level.NextLevel = null;
        PlayerPrefs.SetString("Controls", "Controllers");
        PlayerPrefs.SetString("NewFormatUser", JSON.Parse("{\"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"3\", \"plane_type\": \"5\"," +
            " \"hangar\": {\"available_planes\": [\"11\", \"5\"], \"bought_planes\": {\"5\": {\"type\": \"5\", \"time_left\": \"0\", \"items\": {}}}}}").SaveToBase64());
        SceneManager.LoadScene("Hangar");
        Device.Execute("wait 2");
        Device.Execute("click HangarController/Actions/Multiplayer");
    }

    [Fact]
    public void WithNobodyJoiningTheCountdownCancelsTheSearchAndOpensTheDoors()
    {
        using (GameServer server = GameServer.Start())
        {
            Host.HostMap["tools.server.example"] = server.Url;
            SearchingInTheHangar();
            Device.Execute("wait 3");
            Assert.Equal("59", GameObject.Find("HangarController/Loading/Counter").GetComponent<TMPro.TextMeshPro>().text);
            Assert.NotNull(PhotonNetwork.room);
            Assert.Equal(-3.4f, Door.localPosition.x, 2);

            Device.Execute("wait 60");
            Assert.Null(GameObject.Find("HangarController/Loading"));
            Assert.Null(PhotonNetwork.room);
            Assert.False(PhotonNetwork.connected);
            Device.Execute("wait 2");
            Assert.Equal(-10f, Door.localPosition.x, 2);
            Assert.Equal("Hangar", Application.loadedLevelName);
        }
    }
}
