/*
 * Plays one-against-one matches through PhotonNetwork calls that make a second player, Bob, join,
 * place his plane, send events, change room properties or leave. The player searches from the
 * hangar. If nobody joins, the search times out and the hangar doors open again. If Bob joins, the
 * Forest arena loads, the countdown runs and the master's waves start. The tests then check how
 * Bob's moves, shots, pickups, third defeat or leaving reach the player's game.
 */
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OneVsOneTests : System.IDisposable
{
    // The game's statics outlive a test as they outlive a scene: leave no level behind, paused or not.
    public void Dispose()
    {
        // xUnit calls Dispose after each test because the class is IDisposable, so every test
        // starts unpaused and with no level.
        Scene.Resume();
        Scene.level = null;
    }

    /// <summary>
    /// The left door's x shows whether the doors are shut, at -3.4, or open, at -10, as the first
    /// test expects.
    /// </summary>
    static Transform Door { get { return GameObject.Find("HangarController/Doors/DoorLeft").transform; } }

    // A player past the tutorial with the Fokker bought, in the hangar with its doors open; Multiplayer pressed.
    static void SearchingInTheHangar()
    {
        Play.Player("Controllers", "{\"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"3\", \"plane_type\": \"5\"," +
            " \"hangar\": {\"available_planes\": [\"11\", \"5\"], \"bought_planes\": {\"5\": {\"type\": \"5\", \"time_left\": \"0\", \"items\": {}}}}}");
        // Only the Instance getter's effect matters here; the local is never read.
        MyInputManager unused = MyInputManager.Instance;
        // A level another test chose would open the reduced hangar.
        Level.NextLevel = null;
        SceneManager.LoadScene("Hangar");
        Device.Execute("wait 2");
        Device.Execute("click HangarController/Actions/Multiplayer");
    }

    [Fact]
    public void WithNobodyJoiningTheCountdownCancelsTheSearchAndOpensTheDoors()
    {
        using (GameServer server = Play.Server())
        {
            SearchingInTheHangar();
            Device.Execute("wait 3");
            // Three seconds into the search the counter reads 59, a room exists and the doors are
            // shut.
            Assert.Equal("59", GameObject.Find("HangarController/Loading/Counter").GetComponent<TMPro.TextMeshPro>().text);
            Assert.NotNull(PhotonNetwork.room);
            Assert.Equal(-3.4f, Door.localPosition.x, 2);

            // After the full countdown the search is cancelled: the loading display is gone, the
            // room is left and Photon is disconnected. Two seconds later the doors stand open in
            // the same scene.
            Device.Execute("wait 60");
            Assert.Null(GameObject.Find("HangarController/Loading"));
            Assert.Null(PhotonNetwork.room);
            Assert.False(PhotonNetwork.connected);
            Device.Execute("wait 2");
            Assert.Equal(-10f, Door.localPosition.x, 2);
            Assert.Equal("Hangar", Application.loadedLevelName);
        }
    }

    // Multiplayer in the hangar; Bob joins the room and his client puts his plane into the arena (level 2: Forest).
    static PhotonPlayer IntoTheArenaWithBob()
    {
        SearchingInTheHangar();
        Device.Execute("wait 3");
        PhotonPlayer bob = PhotonNetwork.OtherPlayerJoins("Bob");
        Device.Execute("wait 0.5");
        Assert.Equal("Forest", Application.loadedLevelName);
        // The data array is passed the way Bob's client would send it, and the plane name in it,
        // DH2Normal, is what his plane is made from.
        PhotonNetwork.OtherPlayerInstantiates(bob, "Player", new Vector3(-16.96984f, -1.067491f, 0), Quaternion.identity,
            new object[] { "DH2Normal", 100, 1, 1, 1, 1 });
        // The countdown 3, 2, 1; then the master begins the game.
        Device.Execute("wait 7");
        return bob;
    }

    [Fact]
    public void BobsPlaneFollowsHisPositionAndShotAndLeavingTheMatchGoesBackToTheHangar()
    {
        using (GameServer server = Play.Server())
        {
            PhotonPlayer bob = IntoTheArenaWithBob();
            Player[] players = Object.FindObjectsOfType<Player>();
            // Exactly one Player is the device's own, by its photonView; the other is Bob's, on
            // the MultiPlayer team.
            Player mine = players.Single(p => p.photonView.isMine), his = players.Single(p => !p.photonView.isMine);
            Assert.Equal(HittableObject.Teams.Player, mine.Team);
            Assert.Equal(HittableObject.Teams.MultiPlayer, his.Team);
            Assert.Equal("FokkerE3Normal(Clone)", mine.plane.name);
            Assert.Equal("DH2Normal(Clone)", his.plane.name);
            Assert.Matches(@"Player\(Clone\)/PlayerName\(Clone\) .*: Bob", Device.Screen());
            Assert.False(Scene.IsPaused());
            // The master's first wave.
            Device.Execute("wait 3");
            Assert.Matches("WaveText .*: 1/3", Device.Screen());

            // A Position event carries a Vector2 that sets Bob's plane x and y and keeps its z; a
            // Shoot event makes a bullet owned by his Player.
            PhotonNetwork.OtherPlayerRaisesEvent(bob, (byte)NetworkManager.EventType.Position, new Vector2(5, 2));
            PhotonNetwork.OtherPlayerRaisesEvent(bob, (byte)NetworkManager.EventType.Shoot, (byte)1);
            Device.Execute("wait 0.1");
            Assert.Equal(new Vector3(5, 2, his.plane.position.z), his.plane.position);
            Assert.Contains(Object.FindObjectsOfType<Bullet>(), b => b.Owner == his);

            // P pauses the match. Leaving from the pause overlay shows the lose overlay, whose
            // hangar button returns to the hangar with the room left.
            Device.Execute("key P");
            Device.Execute("wait 0.5");
            Device.Execute("click Main Camera/Overlay-MultiplayerPause(Clone)/ButtonLeave");
            Device.Execute("wait 0.5");
            Device.Execute("click Main Camera/Overlay-Lose(Clone)/ButtonHangar");
            Device.Execute("wait 0.5");
            Assert.Equal("Hangar", Application.loadedLevelName);
            Assert.Null(PhotonNetwork.room);
        }
    }

    [Fact]
    public void BobGoingDownTheThirdTimeWinsTheMatch()
    {
        using (GameServer server = Play.Server())
        {
            IntoTheArenaWithBob();
            // What Bob's client writes when his plane goes down the third time.
            PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "gamesAWon", 3 } });
            Device.Execute("wait 0.5");
            Assert.Equal(Level.GameState.WON, Scene.level.State);
            // Bob's three defeats show as the player's 3 - 0 win.
            Assert.Contains("GameOver\nYou Win\n3 - 0", Device.Screen());
            Device.Execute("click Main Camera/Overlay-Win(Clone)/ButtonHangar");
            Device.Execute("wait 0.5");
            Assert.Equal("Hangar", Application.loadedLevelName);
        }
    }

    [Fact]
    public void BobLeavingInTheMiddleOfTheMatchSendsThePlayerBackToTheHangar()
    {
        using (GameServer server = Play.Server())
        {
            PhotonPlayer bob = IntoTheArenaWithBob();
            PhotonNetwork.OtherPlayerLeaves(bob);
            Device.Execute("wait 0.5");
            Assert.Equal("Hangar", Application.loadedLevelName);
            // Bob leaving ends the match at once and also disconnects from Photon.
            Assert.False(PhotonNetwork.connected);
        }
    }

    [Fact]
    public void APickupThatBobsClientDropsFallsOnce()
    {
        using (GameServer server = Play.Server())
        {
            PhotonPlayer bob = IntoTheArenaWithBob();
            int before = Object.FindObjectsOfType<PickupItem>().Length;
            PhotonNetwork.OtherPlayerRaisesEvent(bob, (byte)NetworkManager.EventType.SpawnPickup, new object[] { Item.Types.Health, 1, new Vector2(0, 5) });
            Device.Execute("wait 0.1");
            // The event adds exactly one pickup, counted against those already in the scene.
            Assert.Equal(before + 1, Object.FindObjectsOfType<PickupItem>().Length);
        }
    }
}
