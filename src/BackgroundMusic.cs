/*
 * Plays an optional intro clip once and then a looping clip on the same AudioSource, scaling the
 * inspector volume by the music setting. Without an intro, the loop starts silent and fades in. A
 * settings-event handler keeps the volume in step until the object is destroyed.
 */
using UnityEngine;

public class BackgroundMusic : MonoBehaviour
{
    public AudioClip Intro;
    public AudioClip Loop;
    private float MaxVolume;
    private float InitialVolume;
    private bool IsFadingIn;

    void Start()
    {
        // Keeps the unscaled inspector level so later setting changes scale from it instead of
        // compounding on an already scaled value.
        InitialVolume = GetComponent<AudioSource>().volume;
        GetComponent<AudioSource>().volume *= Settings.MusicVolume;

        MaxVolume = GetComponent<AudioSource>().volume;
        if (Intro != null)
        {
            StartIntro();
        } else
        {
            FadeInLoop();
        }

        Settings.MusicVolumeChange += new Settings.OnMusicVolumeChangeEventHandler(OnMusicVolumeChange);
    }

    void Update()
    {
        // Switches to the loop once the intro has ended and nothing is playing. The clip check
        // stops this from retriggering while the loop plays, and no switch happens while the time
        // scale is zero.
        if (Time.timeScale > 0 && !GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().clip != Loop)
        {
            StartLoop();
        }

        if (IsFadingIn)
        {
            // The step is per frame, not per second: at 60 fps a MaxVolume of 0.6 is reached after
            // 600 frames, about ten seconds.
            GetComponent<AudioSource>().volume += 0.001f;
            if (GetComponent<AudioSource>().volume >= MaxVolume)
            {
                GetComponent<AudioSource>().volume = MaxVolume;
                IsFadingIn = false;
            }
        }
    }

    private void StartIntro()
    {
        GetComponent<AudioSource>().clip = Intro;
        GetComponent<AudioSource>().loop = false;
        GetComponent<AudioSource>().Play();
    }

    private void StartLoop()
    {
        GetComponent<AudioSource>().clip = Loop;
        GetComponent<AudioSource>().loop = true;
        GetComponent<AudioSource>().Play();
    }

    private void FadeInLoop()
    {
        GetComponent<AudioSource>().clip = Loop;
        GetComponent<AudioSource>().loop = true;
        GetComponent<AudioSource>().volume = 0;
        GetComponent<AudioSource>().Play();
        IsFadingIn = true;
    }

    void OnDestroy()
    {
        Settings.MusicVolumeChange -= new Settings.OnMusicVolumeChangeEventHandler(OnMusicVolumeChange);
    }

    private void OnMusicVolumeChange(float volume)
    {
        Debug.Log("OnMusicVolumeChange " + volume);
        // MaxVolume follows the change, so a fade-in still running ends at the new level.
        GetComponent<AudioSource>().volume = InitialVolume * volume;
        MaxVolume = InitialVolume * volume;
    }
}
