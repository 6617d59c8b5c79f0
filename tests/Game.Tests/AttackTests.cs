using System.Linq;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class AttackTests
{
    /// <summary>
    /// Both constants are paths in the scene tree, and the (Clone) parts are the names Unity gives
    /// instantiated prefabs. Attack is a whole device command; Popup is only a path, so the tests
    /// add the child they want and the click verb.
    /// </summary>
    const string Attack = "click Main Camera/Interface/MenuBottom/DefaultMenu/ButtonAttack";
    const string Popup = "Main Camera/Interface/PopupManager/Popup(Clone)/PopupAttack(Clone)";
    // Ann (5) has a hangar (2) that has trained two planes, her squadron once the camp is asked for.
    const string Ann = "{\"id\": 5, \"username\": \"Ann\", \"avatar\": 1, \"progress_state\": 4, \"multiplayer_progress_state\": 13, \"oil\": 100, \"battlepoints\": 12, \"objects\": [" +
        "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, {\"type\": \"Hangar\", \"x\": 13, \"y\": 18, \"queue\": [{\"user\": 5, \"building\": 2, " +
        "\"airplanetype\": 1, \"rank\": 1, \"amount\": 2, \"secondsPerPlane\": 30, \"begintime\": \"2026-01-01T00:00:00\"}]}]}";

    /// <summary>
    /// The device user is written with string values, unlike the server seed's numbers. It carries
    /// no battle points or objects, so the popup's opponent and the later totals come from the
    /// server. The one second after the click lets the popup fill in before the tests look at it.
    /// </summary>
    static void StartInCamp(GameServer server, string seed)
    {
        Play.Camp(server, seed, "{\"id\": \"5\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\", \"oil\": \"100\"}");
        Device.Execute(Attack);
        Host.Run(1f);
    }

    [Fact]
    public void TheSquadronDestroysTheOpponentsCampAndTheServerMovesTheWonOilAndPointsAndMailsTheDefender()
    {
        using (GameServer server = Play.Server())
        {
            // Bob (6): a full oil well (3) and a cannon (4).
            StartInCamp(server, "{\"players\": [" + Ann + ", {\"id\": 6, \"username\": \"Bob\", \"oil\": 300, \"battlepoints\": 20, \"objects\": [" +
                "{\"type\": \"OilWell\", \"x\": 8, \"y\": 9, \"state_start\": \"2026-01-01T00:00:00\"}, {\"type\": \"Cannon\", \"x\": 12, \"y\": 15}]}]}");

            // The label is the opponent's username followed by its battle points, 20 from the
            // seed.
            Assert.Equal("Bob (20)", GameObject.Find(Popup + "/Opponent").GetComponent<TMPro.TextMeshPro>().text);
            Device.Execute("click " + Popup + "/ButtonAttack");
            Host.Run(3f);
            // The switch to Attack mode happens within the three seconds, with one AttackAirplane
            // for each of the amount 2 in player 5's hangar queue.
            Assert.Equal(CampManager.Modes.Attack, CampManager.Instance.Mode);
            Assert.Equal(2, Object.FindObjectsOfType<AttackAirplane>().Length);
            Host.Run(75f);

            // Back in the own camp with the won oil (Bob's 300 of the well's 500).
            Assert.Equal(CampManager.Modes.Design, CampManager.Instance.Mode);
            // 400 is player 5's seeded 100 oil plus the 300 held by player 6. Battle points move
            // by 5 in each direction: player 5 goes from 12 to 17 and player 6 from 20 to 15.
            Assert.Equal(400, UserManager.Instance.User.Oil);
            Assert.Equal(new[] { 400, 17 }, new[] { (int)Play.Stored(server, "user?user=5")["oil"], (int)Play.Stored(server, "user?user=5")["battlepoints"] });
            // The device's stored user must agree with the server record checked on the line
            // before, so both sides of the result are saved.
            Assert.Equal(new[] { 400, 17 }, new[] { Play.DeviceUser()["oil"].AsInt, Play.DeviceUser()["battlepoints"].AsInt });
            JObject bob = Play.Stored(server, "user?user=6");
            // unreadMessages of 1 is the single mail whose data is read on the next lines.
            Assert.Equal(new[] { 0, 15, 1 }, new[] { (int)bob["oil"], (int)bob["battlepoints"], (int)bob["unreadMessages"] });
            JObject mail = (JObject)Play.Stored(server, "mail?user=6")["mails"][0];
            // The mail's data field is passed as the param of getattack to load the stored attack
            // record.
            JObject attack = (JObject)Play.Stored(server, "attack?user=6&method=getattack&param=" + mail["data"])["attack"];
            // Events of type 3 are left out, so only the order of the remaining types is checked.
            Assert.Equal(new[] { 4, 0, 0, 1, 1, 5 }, attack["events"].Where(e => (int)e["type"] != 3).Select(e => (int)e["type"]));
            // The data of the type 1 events are the seeded building ids 3 and 4. They are sorted
            // so that the order in which the two buildings fall does not matter.
            Assert.Equal(new[] { "3", "4" }, attack["events"].Where(e => (int)e["type"] == 1).Select(e => (string)e["data"]).OrderBy(d => d));
            // Error entries beginning with "Error: " are allowed; any other entry fails the test.
            Assert.DoesNotContain(Host.Errors, e => !e.StartsWith("Error: "));
        }
    }

    [Fact]
    public void WithNoOtherCampThePopupShowsTheServersMessageAndTheCampStays()
    {
        using (GameServer server = Play.Server())
        {
            // Only player 5 is seeded, so the server has no other camp to offer.
            StartInCamp(server, "{\"players\": [" + Ann + "]}");

            Assert.Equal("No camp to attack", GameObject.Find(Popup + "/Message").GetComponent<TMPro.TextMeshPro>().text);
            // With no opponent, no attack button is built, no AttackManager comes into being and
            // the camp's mode stays Design.
            Assert.Null(GameObject.Find(Popup + "/ButtonAttack"));
            Assert.Null(AttackManager.Instance);
            Assert.Equal(CampManager.Modes.Design, CampManager.Instance.Mode);
        }
    }

    [Fact]
    public void TheDefendersCannonFiresOneBulletFromItsOneShootPoint()
    {
        using (GameServer server = Play.Server())
        {
            StartInCamp(server, "{\"players\": [" + Ann + ", {\"id\": 6, \"username\": \"Bob\", \"objects\": [{\"type\": \"Cannon\", \"x\": 12, \"y\": 15}]}]}");
            Device.Execute("click " + Popup + "/ButtonAttack");
            Host.Run(3f);
            // The cannon waits its cooldown of 3 seconds from the combat's start, then fires.
            int frames = 0;
            // The loop stops at the first frame with an enemy bullet, or after at most 90
            // Host.Frame calls. The assertion below then needs exactly one such bullet, so a
            // cannon firing two at once also fails.
            while (Object.FindObjectsOfType<Bullet>().Count(b => b.Team == HittableObject.Teams.Enemy) == 0 && frames++ < 90)
                Host.Frame();

            Assert.Equal(1, Object.FindObjectsOfType<Bullet>().Count(b => b.Team == HittableObject.Teams.Enemy));
        }
    }

    [Fact]
    public void AGunThatNeedsATargetHoldsItsFireWithoutOne()
    {
        // The TestGun scene is loaded without a server. After four seconds there must be no Bullet
        // of any team.
        Play.Scene("TestGun");
        Host.Run(4f);

        Assert.Empty(Object.FindObjectsOfType<Bullet>());
    }
}
