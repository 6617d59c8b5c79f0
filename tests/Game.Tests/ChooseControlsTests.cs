using TMPro;
using UnityEngine;
using Xunit;

public class ChooseControlsTests
{
    [Fact]
    public void TheChosenLanguageTranslatesTheControlsAndTouchGoesOnWithoutTheKeyboardHelp()
    {
        Play.Scene("ChooseControls");
        // Buttons share a 0.3 s click throttle on the real-time clock, which runs on from the test before.
        Host.Run(0.5f);
        Device.Execute("click ChooseControls/Language/Spanish");
        Host.Run(2);
        Assert.Equal("¿Cómo quieres volar?", GameObject.Find("ChooseControls/Controls/Title").GetComponent<TextMeshPro>().text);

        Device.Execute("click ChooseControls/Controls/Touch");
        Host.Run(1);
        Assert.Equal("Spanish", PlayerPrefs.GetString("Language"));
        Assert.Equal("Touch", PlayerPrefs.GetString("Controls"));
        // Through the loader, a new player goes on to choose a name.
        Assert.Equal("NewUser", Application.loadedLevelName);
    }
}
