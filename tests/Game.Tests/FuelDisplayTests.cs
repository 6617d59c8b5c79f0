/*
 * Sets the fuel needle for a half tank and for a below-empty fraction, then reads its z rotation
 * to three decimal places.
 */
using UnityEngine;
using Xunit;

public class FuelDisplayTests
{
    static float PinAngle(float factor)
    {
        Play.Scene("TestFuelDisplay");
        Object.FindObjectOfType<FuelDisplay>().SetPin(factor);
        return Device.FindPath("Gauge/FuelPin").transform.rotation.eulerAngles.z;
    }

    [Fact]
    public void HalfATankPointsTheNeedleStraightDown()
    {
        Assert.Equal(270, PinAngle(0.5f), 3);
    }

    [Fact]
    public void BelowEmptyTheNeedleStopsAtTheEmptyMark()
    {
        // eulerAngles gives z between 0 and 360, so a needle held at -177 degrees reads 183.
        Assert.Equal(360 - 177, PinAngle(-0.5f), 3);
    }
}
