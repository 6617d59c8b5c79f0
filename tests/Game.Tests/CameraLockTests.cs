using UnityEngine;
using Xunit;

public class CameraLockTests
{
    // Limits span x -21..21 and y -5..5; the view is 4 high and 4 * 16 / 9 wide, so its centre stays
    // within x ±(21 - 32 / 9) and y -3..5 (the top gets ExtraYLimit 2).
    const float XMax = 21 - 32f / 9;

    [Fact]
    public void CameraFollowsThePlayerUpToTheLimitsAndDragsTheParallax()
    {
        Play.Scene("TestCameraLock");
        Host.Run(1);
        Assert.Equal(10, Camera.main.transform.position.x, 1);

        Host.Run(2);
        Assert.Equal(XMax, Camera.main.transform.position.x, 3);
        Assert.Equal(XMax / 2, GameObject.Find("Background").transform.position.x, 3);
    }

    [Fact]
    public void WithoutAPlayerTheCameraItselfIsKeptInside()
    {
        Play.Scene("TestCameraLock");
        GameObject.Find("Player").SetActive(false);
        Camera.main.transform.position = new Vector3(30, -20, -10);
        Host.Frame();
        Assert.Equal(new Vector3(XMax, -3, -10), Camera.main.transform.position);
    }
}
