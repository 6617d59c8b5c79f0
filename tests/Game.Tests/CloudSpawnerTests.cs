using UnityEngine;
using Xunit;

public class CloudSpawnerTests
{
    [Fact]
    public void CloudsDriftLeftAndComeBackOnTheRight()
    {
        Play.Scene("TestClouds");
        Host.Run(3);
        var clouds = Device.FindPath("Sky").GetComponentsInChildren<SpriteRenderer>();
        Assert.Equal(3, clouds.Length);
        // Each has drifted about 6 units, past the spawner's x, and was put back within the spawn width.
        Assert.All(clouds, c => Assert.InRange(c.transform.position.x, -0.7f, 4.7f));
    }

    [Fact]
    public void WithoutLoopTheSpawnerGoesOnceACloudHasPassed()
    {
        Play.Scene("TestClouds");
        Object.FindObjectOfType<CloudSpawner>().Loop = false;
        Host.Run(3);
        Assert.Null(Device.FindPath("Sky"));
    }
}
