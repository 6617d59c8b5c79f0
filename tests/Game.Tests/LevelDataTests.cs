/*
 * Loads level data from text resources, by number or by name, and checks the parsed title, map,
 * waves and enemy plane names, as well as the defaults used when no file exists.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelDataTests
{
    [Fact]
    public void ALevelNumberReadsItsFileAndTellsTheHandlerAtOnce()
    {
        // Assets/Resources/level-90-json.txt: beyond the game's own levels.
        Host.Reset();
        LevelData told = null;
        // The handler is called before the constructor returns, so told is already set on the next
        // line.
        var data = new LevelData(90, d => told = d);
        Assert.Same(data, told);
        Assert.True(data.IsLoaded);
        Assert.Equal("Test Mission", data.GetTitle());
        Assert.Equal("Coast", data.GetMap());
        Assert.Equal(2, data.GetWaves().Count);
        Assert.Equal(new List<string> { "Fighter", "Bomber", "Zeppelin" }, data.GetPlaneNames());
    }

    [Fact]
    public void AMissingFileLoadsAsAnEmptyLevel()
    {
        Host.Reset();
        var data = new LevelData("TestNoSuchLevel");
        Assert.True(data.IsLoaded);
        Assert.Equal("Mission 0", data.GetTitle());
        Assert.Equal(0, data.GetWaves().Count);
        Assert.Equal(0, data.GetTutorials().Count);
        Assert.Empty(data.GetPlaneNames());
    }
}
