/*
 * Holds the music volume, read once from the MusicVolume preference (default 1) when the class is
 * first used. Each assignment caps the value, raises MusicVolumeChange and saves the preference at
 * once.
 */
using UnityEngine;

public static class Settings
{
    static Settings()
    {
        _MusicVolume = 1;
        MusicVolume = PlayerPreferences.GetFloat("MusicVolume", 1);
    }
    
    private static float _MusicVolume;

    public delegate void OnMusicVolumeChangeEventHandler(float volume);
    public static event OnMusicVolumeChangeEventHandler MusicVolumeChange;
    
    public static float MusicVolume
    {
        get
        {
            return _MusicVolume;
        }
        set
        {
            // Only the upper bound is enforced: 1.5 becomes 1, but -0.2 is kept.
            _MusicVolume = value > 1 ? 1 : value;
            OnMusicVolumeChange(_MusicVolume);
            PlayerPreferences.SetFloat("MusicVolume", _MusicVolume);
            PlayerPreferences.Save();
        }
    }

    public static void OnMusicVolumeChange(float volume)
    {
        if (MusicVolumeChange != null)
        {
            MusicVolumeChange(volume);
        }
    }
}
