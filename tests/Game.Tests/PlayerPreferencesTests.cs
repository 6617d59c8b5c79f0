/*
 * Checks that PlayerPreferences gives the caller's default for a missing key and a stored value
 * once one is set.
 */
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
        // A stored 0 wins over the default of 7, so zero is not treated as missing.
        Assert.Equal(0, PlayerPreferences.GetInt("Level", 7));
    }
}
