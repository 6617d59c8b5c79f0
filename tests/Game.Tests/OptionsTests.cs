/*
 * Drives the options screen with simulated mouse drags and a click, then checks the volumes kept
 * in PlayerPrefs, the background music's AudioSource and the scene the back button loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OptionsTests
{
    [Fact]
    public void DraggingTheSlidersSetsTheVolumesAndBackSavesThemAndReturns()
    {
        Host.Reset();
        PlayerPrefs.SetString("Controls", "Controllers");
        Settings.MusicVolume = 1;
        // Back must lead to this scene, as the last assertion checks.
        Menu.BackScene = "Credits";
        SceneManager.LoadScene("Options");
        Host.Run(1.5f);

        // The handles sit at the right end; 94 pixels to the left is a quarter of a slider's range.
        Device.Execute("mousedrag Options/Holder/Sound/DragPoint -94 0");
        Device.Execute("mousedrag Options/Holder/Music/DragPoint -94 0");
        // The music volume is expected in PlayerPrefs right after the drag, before Back is
        // pressed; the ranges allow for rounding from pixels to slider values.
        Assert.InRange(PlayerPrefs.GetFloat("MusicVolume"), 0.49f, 0.51f);
        Assert.InRange(Menu.BackgroundMusic.GetComponent<AudioSource>().volume, 0.19f, 0.21f);

        Device.Execute("click Options/Holder/Back");
        Host.Run(1.5f);
        // The overall volume is only checked once Back has been clicked.
        Assert.InRange(PlayerPrefs.GetFloat("OverallVolume"), 0.74f, 0.76f);
        Assert.Equal("Credits", Application.loadedLevelName);
    }
}
