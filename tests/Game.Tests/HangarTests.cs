/*
 * Loads the Hangar scene for a device player described by JSON and drives it with Device commands.
 * It then checks the outcome in memory and, where a GameServer runs, in the server's stored user.
 * The tests cover a new player's guided first purchase, paying diamonds to finish a repair, buying
 * an upgrade, creating the intro tutorial only once, the reduced Temp hangar's repair figures, and
 * swipes between planes. Tests without a server only look at the scene.
 */
using System.Linq;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HangarTests
{
    // A player of the device, without a server id yet, as PlayerPrefs keeps it.
    static void Player(string json)
    {
        Play.Player("Controllers", json);
        SceneManager.LoadScene("Hangar");
    }

    /// <summary>
    /// Reads the server's copy of the current device user, found by the id UserManager holds once
    /// the scene has talked to the server.
    /// </summary>
    static JObject Stored(GameServer server)
    {
        return Play.Stored(server, "user?user=" + UserManager.Instance.User.Id);
    }

    [Fact]
    public void ANewPlayerIsShownAroundTheHangarAndBuysTheFirstPlane()
    {
        using (GameServer server = Play.Server())
        {
            Player("{\"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"2\"}");
            foreach (string command in new[] { "wait 3", "click TutorialController-Door(Clone)/Cloud/Ok", "wait 3", "click HangarController/Left",
                "wait 3", "click TutorialController-TopRight(Clone)/Cloud/Ok", "wait 3", "click HangarController/HolderButtonBuy/Buy", "wait 1" })
                Device.Execute(command);

            Assert.Equal("HangarTutorial5", Object.FindObjectOfType<TutorialController>().ActiveTutorial.message);
            // The tutorial's update, posted in the same click, leaves the purchase standing.
            Assert.True(UserManager.Instance.User.hangar.IsBought(PlaneType.DH2Normal));
            // The money is checked in three places: the running User, the device's saved JSON and
            // the server, so the purchase reached each of them.
            Assert.Equal(250, UserManager.Instance.User.Money);
            Assert.Equal(250, Play.DeviceUser()["money"].AsInt);
            JObject stored = Stored(server);
            Assert.Equal(250, (int)stored["money"]);
            Assert.Equal((int)User.ProgressStates.FirstGame, (int)stored["progress_state"]);
            Assert.True((bool)stored["purchasedPlanes"].Single(p => (int)p["type"] == (int)PlaneType.DH2Normal)["bought"]);
        }
    }

    [Fact]
    public void RepairNowTakesADiamondForEachMinuteOfRepairLeft()
    {
        using (GameServer server = Play.Server())
        {
            // Plane type 5 is bought with 100 on time_left, so it is under repair; the asserts
            // below read that type as FokkerE3Normal.
            Player("{\"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"3\", \"plane_type\": \"5\", \"hangar\": {\"available_planes\": [\"11\", \"5\"]," +
                " \"bought_planes\": {\"5\": {\"type\": \"5\", \"time_left\": \"100\", \"items\": {}}}}}");
            Device.Execute("wait 1");
            Assert.True(GameObject.Find("RepairHolder").activeSelf);
            Device.Execute("click HangarController/RepairHolder/RepairNow");
            Device.Execute("wait 0.5");

            // RepairNow is paid in diamonds for the time left. Afterwards the plane is whole,
            // RepairHolder is no longer found because GameObject.Find returns only active objects,
            // and the server stores time_left 0.
            Assert.Equal(18, UserManager.Instance.User.Diamonds);
            Assert.False(UserManager.Instance.User.hangar.IsDamaged(PlaneType.FokkerE3Normal));
            Assert.Null(GameObject.Find("RepairHolder"));
            JObject stored = Stored(server);
            Assert.Equal(18, (int)stored["diamonds"]);
            Assert.Equal(0, (double)stored["purchasedPlanes"].Single(p => (int)p["type"] == (int)PlaneType.FokkerE3Normal)["time_left"]);
        }
    }

    [Fact]
    public void AnUpgradeIsKeptOnTheServer()
    {
        using (GameServer server = Play.Server())
        {
            Player("{\"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"3\", \"money\": \"2000\", \"plane_type\": \"5\", \"hangar\": {\"available_planes\": [\"11\", \"5\"]," +
                " \"bought_planes\": {\"5\": {\"type\": \"5\", \"time_left\": \"0\", \"items\": {}}}}}");
            foreach (string command in new[] { "wait 1", "click HangarController/Actions/Upgrade", "wait 1", "click HangarController/UpgradeBoxes/Speed/BuyButton", "wait 1" })
                Device.Execute(command);

            // Money going from 2000 down to 1400 means the first Speed upgrade costs 600 here, and
            // the server's Speed level for the plane then reads 2.
            Assert.Equal(1400, UserManager.Instance.User.Money);
            JObject stored = Stored(server);
            Assert.Equal(1400, (int)stored["money"]);
            Assert.Equal(2, (int)stored["purchasedPlanes"].Single(p => (int)p["type"] == (int)PlaneType.FokkerE3Normal)["Speed"]);
        }
    }

    [Fact]
    public void TheIntroTutorialIsMadeOnce()
    {
        Player("{\"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"2\"}");
        Device.Execute("wait 1");
        // Assert.Single fails if the scene made the tutorial controller twice.
        Assert.Single(Object.FindObjectsOfType<HangarTutorialController>());
    }

    [Fact]
    public void TheTempHangarShowsTheRepairOfTheDamagedPlaneItTurnsTo()
    {
        // A chosen next level makes the hangar open in its reduced Temp form; the finally clears
        // it so other tests get the full hangar.
        Level.NextLevel = new LevelState(Level.MapTypes.GrassField, 2);
        try
        {
            Player("{\"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"3\", \"plane_type\": \"11\", \"hangar\": {\"available_planes\": [\"11\", \"5\"]," +
                " \"bought_planes\": {\"11\": {\"type\": \"11\", \"time_left\": \"0\", \"items\": {}}, \"5\": {\"type\": \"5\", \"time_left\": \"100\", \"items\": {}}}}}");
            // Right turns from plane 11, which has no repair time, to the damaged plane 5.
            foreach (string command in new[] { "wait 1", "click HangarController/Right", "wait 0.5" })
                Device.Execute(command);

            Assert.True(Device.FindPath("HangarController/Temp").activeSelf);
            Hangar hangar = UserManager.Instance.User.hangar;
            // The labels must match what Hangar itself computes for the damaged plane: the health
            // with a percent sign, and the diamond price after an x.
            Assert.Equal(hangar.GetHealth(PlaneType.FokkerE3Normal) + "%", Device.FindPath("HangarController/RepairHolder/Time").GetComponent<TextMesh>().text);
            Assert.Equal("x" + hangar.GetDiamondsForRepair(PlaneType.FokkerE3Normal), Device.FindPath("HangarController/RepairHolder/Diamonds").GetComponent<TextMesh>().text);
        }
        finally
        {
            Level.NextLevel = null;
        }
    }

    [Fact]
    public void AQuickSwipeGoesOneWayOnly()
    {
        using (GameServer server = Play.Server())
        {
            Player("{\"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"3\", \"plane_type\": \"11\", \"hangar\": {\"available_planes\": [\"11\", \"5\", \"0\"]," +
                " \"bought_planes\": {\"11\": {\"type\": \"11\", \"time_left\": \"0\", \"items\": {}}}}}");
            Device.Execute("wait 1");
            // Every direction SwipeListener reports is recorded, to show that each drag raises
            // exactly one event.
            var swipes = new System.Collections.Generic.List<SwipeListener.Directions>();
            Object.FindObjectOfType<SwipeListener>().Swipe += d => swipes.Add(d);
            // Two swipes of 30 pixels to the left, each the next plane, then one straight up.
            foreach (string command in new[] { "mousedrag HangarController/Plane -30 0", "wait 1", "mousedrag HangarController/Plane -30 0", "wait 1" })
                Device.Execute(command);
            // Two steps along the available list 11, 5, 0 end on its third plane, whose name shows
            // here.
            Assert.Equal("Sopwith Camel", Device.FindPath("HangarController/Name").GetComponent<TextMesh>().text);
            Device.Execute("mousedrag HangarController/Plane 0 30");
            Device.Execute("wait 1");

            Assert.Equal(new[] { SwipeListener.Directions.Left, SwipeListener.Directions.Left, SwipeListener.Directions.Up }, swipes);
        }
    }
}
