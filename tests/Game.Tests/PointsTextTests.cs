/*
 * Checks that PointsText shows its points with a sign, fades its alpha and rises while doing so,
 * and is destroyed about a second after its last change.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class PointsTextTests
{
    [Fact]
    public void PointsRiseFadeAndGoAfterASecond()
    {
        Play.Scene("TestPointsText");
        var points = Object.FindObjectOfType<PointsText>();
        points.positive = false;
        points.points = 40;
        var text = points.GetComponent<TextMeshPro>();
        // The text is expected straight after the fields are set, with no frame run; positive
        // false gives the minus sign.
        Assert.Equal("-40", text.text);

        Host.Run(0.5f);
        // Alpha 0.5 at half a second means the alpha falls by about 1 per second.
        Assert.Equal(0.5f, text.color.a, 2);
        // The test expects y = 0.81 × 0.5 ≈ 0.405 at half a second.
        Assert.Equal(0.81f * 0.5f, points.transform.position.y, 2);
        Assert.Equal(points.NegativeColor.r, text.color.r);

        Host.Run(0.6f);
        // At 1.1 s the fade is over and the object is gone.
        Assert.Null(Device.FindPath("Points"));
    }

    [Fact]
    public void MorePointsOnAFadingTextShowItWholeForAnotherSecond()
    {
        Play.Scene("TestPointsText");
        var points = Object.FindObjectOfType<PointsText>();
        points.points = 10;
        var text = points.GetComponent<TextMeshPro>();
        Host.Run(0.5f);

        // A hit soon after on the same target adds to the text, as HittableObject does.
        points.points += 10;
        Host.Run(0.1f);
        // positive keeps its default here, so the sign is a plus.
        Assert.Equal("+20", text.text);
        // Alpha 0.9 just 0.1 s after the change shows the fade started again from full.
        Assert.Equal(0.9f, text.color.a, 1);
        Host.Run(0.6f);
        // 0.7 s after the change the text still exists, though 1.2 s have passed in all.
        Assert.NotNull(Device.FindPath("Points"));
        Host.Run(0.5f);
        // 1.2 s after the change it is gone.
        Assert.Null(Device.FindPath("Points"));
    }
}
