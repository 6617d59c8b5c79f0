using GameServerStandIn;
using SimpleJSONOld;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OneVsOneTests
{
    // A player past the tutorial with the Fokker bought, in the hangar with its doors open (they wait as long
    // as the clock has run when the hangar's Start comes before theirs).
    static void InTheHangar()
    {
        Host.Reset();
        PlayerPrefs.SetString("Controls", "Controllers");
        PlayerPrefs.SetString("NewFormatUser", JSON.Parse("{\"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"3\", \"plane_type\": \"5\"," +
            " \"hangar\": {\"available_planes\": [\"11\", \"5\"], \"bought_planes\": {\"5\": {\"type\": \"5\", \"time_left\": \"0\", \"items\": {}}}}}").SaveToBase64());
        SceneManager.LoadScene("Hangar");
        Host.Frame();
        FadeIn door = GameObject.Find("HangarController/Doors/DoorLeft").GetComponent<FadeIn>();
        for (int i = 0; i < 10000 && !door.IsDone; i++)
            Host.Frame();
    }

    [Fact]
    public void WithNobodyJoiningTheCountdownCancelsTheSearchAndOpensTheDoors()
    {
        using (GameServer server = GameServer.Start())
        {
            Host.HostMap["tools.server.example"] = server.Url;
            InTheHangar();
            Device.Execute("click HangarController/Actions/Multiplayer");
            Device.Execute("wait 3");
            Assert.Equal("59", GameObject.Find("HangarController/Loading/Counter").GetComponent<TMPro.TextMeshPro>().text);
            Assert.NotNull(PhotonNetwork.room);
            Assert.Equal(-3.4f, GameObject.Find("HangarController/Doors/DoorLeft").transform.localPosition.x, 2);

            Device.Execute("wait 60");
            Assert.Null(GameObject.Find("HangarController/Loading"));
            Assert.Null(PhotonNetwork.room);
            Assert.False(PhotonNetwork.connected);
            Assert.Equal(-10f, GameObject.Find("HangarController/Doors/DoorLeft").transform.localPosition.x, 2);
            Assert.Equal("Hangar", Application.loadedLevelName);
        }
    }
}
