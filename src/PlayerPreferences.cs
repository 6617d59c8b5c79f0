using UnityEngine;

/// <summary>
/// Thin wrapper over PlayerPrefs. The getters check HasKey, so a missing key returns the caller's
/// default instead of PlayerPrefs' own.
/// </summary>
public static class PlayerPreferences
{
    #region Functions
    #region Functions :: Set

    // FLOAT

    //set a float key to be the value passed
    public static void SetFloat(string key, float value)
    {
        // Set calls are not persisted until Save or Flush runs, or the game quits.
        PlayerPrefs.SetFloat(key, value);
    }

    //INT
    //set an int key to be the value passed
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    //STRING
    //set a string key to be the value passed
    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
    #endregion

    #region Functions :: Get
    //FLOAT

    //returns a float key if it exists, otherwise return the default
    public static float GetFloat(string key, float defaultValue = 0f)
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetFloat(key);

        return defaultValue;
    }

    //INT
    //returns an int key if it exists, otherwise return the default
    public static int GetInt(string key, int defaultValue = 0)
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetInt(key);

        return defaultValue;
    }

    //STRING
    //returns a string key if it exists, otherwise return the default
    public static string GetString(string key, string defaultValue = null)
    {
        // The default is null, which callers such as LoadUser treat the same as an empty save.
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetString(key);

        return defaultValue;
    }

    //returns whether the key is stored, whatever its type
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
    #endregion

    #region Functions :: Delete

    /// Deletes the specified key and its value from 
    /// the player preferences.
    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    #endregion

    #region Functions :: Utilities
    /// Deletes all player preferences for this game.
    /// Cannot be undone, so use with caution!
    public static void DeleteSaveDevice()
    {
        // Also removes the saved user profile and the music volume.
        PlayerPrefs.DeleteAll();
    }

    /// Flushes the player preferences to disk at any time 
    /// (normally happens whenever game is closed). Useful for 
    /// ensuring no lost data when quitting while static data
    /// is being manipulated. 
    public static void Flush()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same effect as Flush.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }
    #endregion
    #endregion
}
