using System.Net.Http;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using SimpleJSONOld;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine stand-in is static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    // A fresh engine with the scene Assets/Scenes/NAME.json built (it is built at the end of the first frame).
    public static void Scene(string name)
    {
        Host.Reset();
        SceneManager.LoadScene(name);
        Host.Frame();
    }

    // The game-server stand-in, run in-process, with the game's server host mapped to it.
    public static GameServer Server()
    {
        GameServer server = GameServer.Start();
        Host.HostMap["tools.server.example"] = server.Url;
        return server;
    }

    // A fresh engine whose device keeps these controls and this player (NewFormatUser, as JSON).
    public static void Player(string controls, string user)
    {
        Host.Reset();
        PlayerPrefs.SetString("Controls", controls);
        PlayerPrefs.SetString("NewFormatUser", JSON.Parse(user).SaveToBase64());
    }

    // The server seeded, the player on a touch device, in the camp the multiplayer loader leads to.
    public static void Camp(GameServer server, string seed, string user)
    {
        server.Seed(seed);
        Player("Touch", user);
        SceneManager.LoadScene("MultiplayerLoader");
        Host.Run(1f);
    }

    // The player that the device keeps (NewFormatUser).
    public static JSONNode DeviceUser()
    {
        return JSONNode.LoadFromBase64(PlayerPrefs.GetString("NewFormatUser"));
    }

    // What the server answers to /api/PATH.
    public static JObject Stored(GameServer server, string path)
    {
        return JObject.Parse(new HttpClient().GetStringAsync(server.Url + "/api/" + path).Result);
    }
}
