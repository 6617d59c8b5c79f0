using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FlyingTests : System.IDisposable
{
    // The game's statics outlive a test as they outlive a scene: leave no level behind, paused or not.
    public void Dispose()
    {
        Scene.Resume();
        Scene.level = null;
    }

    // A player past the first game, flying with the keyboard, starts level NUMBER on MAP as the level selection does
    // (or at WAVE, as a repair in the hangar goes back to it).
    static void StartLevel(Level.MapTypes map, int number, string user = "", int wave = 0)
    {
        Play.Player("Controllers", "{" + user + "\"id\": \"7\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"3\", " +
            "\"hangar\": {\"bought_planes\": {\"11\": {\"type\": \"11\"}}}}");
        MyInputManager unused = MyInputManager.Instance;
        Scene.Started = false;
        Level.NextLevel = new LevelState(map, number, wave, 0);
        SceneManager.LoadScene(map.ToString());
        Host.Frame();
    }

    [Fact]
    public void ThePlayerShootsDownTheLastEnemyOfAShortLevelAndWinsIt()
    {
        StartLevel(Level.MapTypes.Forest, 91);
        Host.Run(3.5f);
        Assert.Matches("WaveText .*: 1/1", Device.Screen());
        Assert.Matches("AmountOfPlanes .*: x1", Device.Screen());

        // Steer at the enemy and fire until it has crashed.
        for (int i = 0; i < 300 && Scene.level.State == Level.GameState.BUSY; i++)
        {
            GameObject enemy = GameObject.FindWithTag("Enemy");
            if (enemy != null)
            {
                Vector3 to = enemy.GetComponent<Enemy>().plane.position - Scene.level._player.plane.position;
                Device.Execute("axis Horizontal " + to.x);
                Device.Execute("axis Vertical " + to.y);
            }
            Device.Execute("hold Space 0.1");
        }

        Assert.Equal(Level.GameState.WON, Scene.level.State);
        Assert.Equal(0, Scene.level.CurrentEnemyCount);
        // Each hit scores and the kill adds the plane's 30; the HUD shows the sum.
        Assert.True(Scene.level.Score > 30);
        Assert.Equal("+" + Scene.level.Score, Device.FindPath("Main Camera/ScoreNew").GetComponent<TMPro.TextMeshPro>().text);
        Assert.Equal(1, UserManager.Instance.User.KilledAirplanes);
    }

    // Aims the plane at a point and lets a tenth of a second pass.
    static void SteerAt(Vector3 point)
    {
        Vector3 to = point - Scene.level._player.plane.position;
        Device.Execute("axis Horizontal " + to.x);
        Device.Execute("axis Vertical " + to.y);
        Device.Execute("wait 0.1");
    }

    [Fact]
    public void APickedUpBombDroppedWithBDestroysTheCannonBelow()
    {
        StartLevel(Level.MapTypes.Forest, 92, "\"did_bomb_tutorial\": \"True\", ");
        TMPro.TextMeshPro bombs = Device.FindPath("Main Camera/ButtonSpecial/Count").GetComponent<TMPro.TextMeshPro>();
        Host.Run(5.5f);
        // Fly into the crate of bombs as it falls.
        for (int i = 0; i < 300 && bombs.text != "3"; i++)
            SteerAt(GameObject.Find("Item-Bombs(Clone)").transform.position);
        Assert.Equal("3", bombs.text);

        // Low over the cannon, heading right, one is dropped.
        Cannon cannon = Object.FindObjectOfType<Cannon>();
        for (int i = 0; i < 300 && Vector3.Distance(Scene.level._player.plane.position, cannon.transform.position + new Vector3(-6, 2.5f)) > 0.5f; i++)
            SteerAt(cannon.transform.position + new Vector3(-6, 2.5f));
        for (int i = 0; i < 100 && Scene.level._player.plane.position.x < cannon.transform.position.x - 0.8f; i++)
            SteerAt(Scene.level._player.plane.position + new Vector3(1, cannon.transform.position.y + 2.5f - Scene.level._player.plane.position.y));
        Device.Execute("key B");
        Assert.Equal("2", bombs.text);
        Host.Run(2f);

        Assert.Equal(Cannon.States.Death, cannon.State);
        Assert.Equal(1, UserManager.Instance.User.KilledCannons);
        Assert.Equal(Level.GameState.WON, Scene.level.State);
    }

    [Fact]
    public void PStopsTheLevelAndThePauseOverlaysButtonGoesOn()
    {
        StartLevel(Level.MapTypes.Forest, 91);
        Host.Run(1f);
        Device.Execute("key P");
        Host.Run(0.5f);
        Vector3 at = Scene.level._player.plane.position;
        Host.Run(1f);
        Assert.True(Scene.IsPaused());
        Assert.Equal(at, Scene.level._player.plane.position);

        Device.Execute("click Main Camera/Overlay-Pause(Clone)/ButtonResume");
        Host.Run(0.5f);
        Assert.False(Scene.IsPaused());
        Assert.Null(GameObject.Find("Overlay-Pause(Clone)"));
        Assert.NotEqual(at, Scene.level._player.plane.position);
    }

    [Fact]
    public void ACannonDrivesInThenPatrolsTheWayItFacesAndADeadOneStandsStill()
    {
        // Level 2's last wave: a mortar drives in from the right to x 12.
        StartLevel(Level.MapTypes.Forest, 2, "", 3);
        Host.Run(4f);
        Cannon cannon = Object.FindObjectOfType<Cannon>();
        for (int i = 0; i < 40 && cannon.State == Cannon.States.Spawning; i++)
            Host.Run(1f);
        Assert.Equal(Cannon.States.Idle, cannon.State);

        float x = cannon.transform.position.x;
        Host.Run(1f);
        Assert.True(cannon.transform.position.x < x - 0.4f, "at " + cannon.transform.position.x + " from " + x);

        // What a lethal hit calls: the cannon goes invisible and is removed after its explosion sound.
        cannon.OnDie();
        float at = cannon.transform.position.x;
        Host.Frame();
        Assert.Equal(at, cannon.transform.position.x, 4);
    }

    [Fact]
    public void TheLastEnemyFallingAfterThePlayerGaveUpWinsNothing()
    {
        StartLevel(Level.MapTypes.Forest, 91);
        Host.Run(3.5f);
        // What giving up in the repair overlay calls.
        Scene.level.Lose();
        Host.Run(1f);
        Object.FindObjectOfType<Enemy>().OnDie();
        Host.Run(1f);

        Assert.Equal(Level.GameState.LOST, Scene.level.State);
        Assert.Null(GameObject.Find("Overlay-Win(Clone)"));
        Assert.NotNull(GameObject.Find("Overlay-Lose(Clone)"));
    }

    [Fact]
    public void AMapSceneOpenedWithoutAChosenLevelRunsNoLevelNotEvenTheOneBefore()
    {
        StartLevel(Level.MapTypes.Forest, 91);
        Host.Run(1f);
        Level.NextLevel = null;
        SceneManager.LoadScene("Forest");
        Host.Run(1f);

        Assert.Null(Scene.level);
        Assert.DoesNotContain(Host.Errors, e => e.StartsWith("Scene."));
    }
}
