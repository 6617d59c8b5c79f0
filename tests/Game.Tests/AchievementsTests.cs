using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Xml.Serialization;
using GameServerStandIn;
using SimpleJSONOld;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AchievementsTests : System.IDisposable
{
    // The level's statics outlive the test as they outlive a scene (a crash pauses it).
    public void Dispose()
    {
        Scene.Resume();
        Scene.level = null;
    }

    // What the achievements tool holds for the player, as the game's check asks it.
    static string Check(GameServer server, int user)
    {
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["operation"] = "check", ["userid"] = user.ToString(),
            ["aclist"] = Achievements.DESTROY30BALLOONS.Id + "," + Achievements.BOMB25.Id });
        return new HttpClient().PostAsync(server.Url + "/games/management/minidogfight/achievements.php", form).Result.Content.ReadAsStringAsync().Result;
    }

    [Fact]
    public void TheThirtiethBalloonUnlocksItsAchievementAndTheListClaimsItsDiamonds()
    {
        using (GameServer server = Play.Server())
        {
            Host.HostMap["tools.game-services.example"] = server.Url;
            Play.Player("Controllers", "{\"id\": \"0\", \"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"4\", \"killed_balloons\": \"29\", " +
                "\"hangar\": {\"bought_planes\": {\"11\": {\"type\": \"11\"}}}}");
            Scene.Started = false;
            PlayerPrefs.SetInt("introVideoPlayed", 1);
            SceneManager.LoadScene("EntryScene");
            // The splash, then the loader, where the tracker asks about Google Play, then the camp.
            Host.Run(4);
            Device.Execute("answer No");
            Assert.Equal(1, UserManager.Instance.User.Id);

            // A level whose one balloon floats ahead of the plane, started as LevelSelection starts one.
            Level.NextLevel = new LevelState(Level.MapTypes.Forest, 93);
            SceneManager.LoadScene("Forest");
            Host.Run(3.5f);
            // Firing, the plane flies on into it: the balloon bursts.
            Device.Execute("hold Space 1.5");
            Assert.Matches(@"Main Camera/Achievement\(Clone\)/Description .*: Burst 30 balloons", Device.Screen());
            Assert.Equal(Achievements.DESTROY30BALLOONS.Id + ",1," + Achievements.BOMB25.Id + ",0", Check(server, 1));

            SceneManager.LoadScene("Achievements");
            Host.Run(1);
            Device.Execute("click Achievements/Holder/AchievementItem(Clone)/Claim");
            Host.Run(1);

            Assert.Equal(Achievements.DESTROY30BALLOONS.Id + ",2," + Achievements.BOMB25.Id + ",0", Check(server, 1));
            Assert.Equal(40, (int)Play.Stored(server, "user?user=1")["diamonds"]);
            Assert.Equal(40, UserManager.Instance.User.Diamonds);
            Assert.Equal(2, PlayerPrefs.GetInt("ACH" + Achievements.DESTROY30BALLOONS.Id));
        }
    }

    // A returning player's start with the tracker's queue stored on the device; what the achievements tool was asked.
    static StringWriter StartWithQueue(GameServer server, string queue)
    {
        StringWriter log = new StringWriter();
        server.Log = log;
        Host.HostMap["tools.game-services.example"] = server.Url;
        Play.Player("Controllers", "{\"id\": \"0\", \"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"4\"}");
        PlayerPrefs.SetString("achievementsQueue", queue);
        Scene.Started = false;
        PlayerPrefs.SetInt("introVideoPlayed", 1);
        SceneManager.LoadScene("EntryScene");
        Host.Run(4);
        return log;
    }

    [Fact]
    public void AQueuedRequestForAnAchievementOutsideTheListIsSentAgain()
    {
        using (GameServer server = Play.Server())
        {
            // An unlock that could not reach the server, kept on the device as the tracker keeps its queue.
            MemoryStream queue = new MemoryStream();
            new XmlSerializer(typeof(List<Achievement>)).Serialize(queue, new List<Achievement> { new Achievement(Achievements.CONNECTFACEBOOK.Name,
                Achievements.CONNECTFACEBOOK.Id, Achievements.CONNECTFACEBOOK.Diamonds, AchievementStatus.Unlocked) });
            StringWriter log = StartWithQueue(server, System.Convert.ToBase64String(queue.ToArray()));
            Device.Execute("answer No");
            Host.Run(1.5f);

            Assert.Contains("achievements.php operation=register&userid=1&acid=" + Achievements.CONNECTFACEBOOK.Id + "&status=1", log.ToString());
            Assert.DoesNotContain(Host.Errors, e => e.Contains("NullReferenceException"));
        }
    }

    [Fact]
    public void AQueueThatCannotBeReadIsDroppedAndTheTrackerStillChecksTheServer()
    {
        using (GameServer server = Play.Server())
        {
            StringWriter log = StartWithQueue(server, "unreadable");

            Assert.Contains("achievements.php operation=check&userid=0&aclist=" + Achievements.UPGRADEMAXPLANE.Id, log.ToString());
            Assert.False(PlayerPrefs.HasKey("achievementsQueue"));
        }
    }
}
