using System.IO;
using UnityEngine;
using Xunit;

public class PlayerPreferencesTests
{
    [Fact]
    public void MissingKeysGiveTheCallersDefault()
    {
        Host.Reset();
        Assert.Equal(7, PlayerPreferences.GetInt("Level", 7));
        Assert.Null(PlayerPreferences.GetString("User"));
        PlayerPreferences.SetInt("Level", 0);
        Assert.Equal(0, PlayerPreferences.GetInt("Level", 7));
    }

    [Fact]
    public void FlushKeepsTheValuesForTheNextStartAndDeleteSaveDeviceDropsThem()
    {
        var file = Path.GetTempFileName();
        try
        {
            Host.Reset();
            Host.PrefsFile = file;
            PlayerPreferences.SetFloat("Volume", 0.25f);
            PlayerPreferences.Flush();
            Host.Reset();
            Host.PrefsFile = file;
            Assert.Equal(0.25f, PlayerPreferences.GetFloat("Volume", 1));
            PlayerPreferences.DeleteSaveDevice();
            Assert.Equal(1, PlayerPreferences.GetFloat("Volume", 1));
        }
        finally
        {
            Host.PrefsFile = null;
            File.Delete(file);
        }
    }
}
