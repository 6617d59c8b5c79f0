/*
 * Checks the pure helpers for the camp's grid. These cover overlap of rectangles, with the arrays
 * read as x, y, width and height, conversion between world units and grid cells, and time text.
 */
using UnityEngine;
using Xunit;

public class MultiplayerSettingsTests
{
    [Fact]
    public void RastersCollideOnOverlapButNotOnTouchingEdges()
    {
        int[] a = { 0, 0, 2, 2 };
        Assert.True(MultiplayerSettings.RasterCollide(a, new[] { 1, 1, 2, 2 }));
        // b starts at x 2, exactly where a's width of 2 ends, so the edges only touch.
        Assert.False(MultiplayerSettings.RasterCollide(a, new[] { 2, 0, 2, 2 }));
        Assert.False(MultiplayerSettings.RasterCollide(a, new[] { 0, -2, 2, 2 }));
    }

    [Fact]
    public void AFullCollideNeedsTheFirstWhollyInsideTheSecond()
    {
        int[] area = { 0, 0, 4, 4 };
        Assert.True(MultiplayerSettings.RasterCollide(new[] { 2, 2, 2, 2 }, area, true));
        Assert.False(MultiplayerSettings.RasterCollide(new[] { 3, 1, 2, 2 }, area, true));
        // The order matters: the larger area is not inside the smaller one.
        Assert.False(MultiplayerSettings.RasterCollide(area, new[] { 1, 1, 2, 2 }, true));
    }

    [Fact]
    public void PositionsSnapToTheNearestRasterCell()
    {
        // A cell is 0.32 units wide, so 1 / 0.32 = 3.125 rounds to 3 and ±0.5 / 0.32 = ±1.5625
        // rounds to ±2, with z dropped. Going back, cells 3 and 2 give 0.96 and 0.64.
        Assert.Equal(3, MultiplayerSettings.UnitToRaster(1f));
        Assert.Equal(new[] { 2, -2 }, MultiplayerSettings.UnitToRaster(new Vector3(0.5f, -0.5f, 7)));
        Assert.Equal(new Vector3(0.96f, 0.64f, 0), MultiplayerSettings.RasterToUnit(new[] { 3, 2 }));
    }

    [Fact]
    public void TimeStringsShowHoursOnlyFromAnHourUp()
    {
        Assert.Equal("01:02:05", MultiplayerSettings.SecondsToTimeString(3725));
        Assert.Equal("02:05", MultiplayerSettings.SecondsToTimeString(125));
        Assert.Equal("00:00", MultiplayerSettings.SecondsToTimeString(-5));
    }

    [Fact]
    public void CuteTimesSkipTheZeroParts()
    {
        Assert.Equal("1h2m5s", MultiplayerSettings.SecondsToCute(3725));
        Assert.Equal("1h", MultiplayerSettings.SecondsToCute(3600));
        Assert.Equal("", MultiplayerSettings.SecondsToCute(0));
    }
}
