/*
 * Plays the game's first minutes from the EntryScene splash, advancing time with Host.Run and
 * acting through Device command strings. A new player passes the intro video, the language and
 * controls choice, a tutorial cloud, a typed name and a pilot, and arrives in the hangar with
 * those choices stored on the device and on the server. A later run skips the video, a device
 * language with no translation still gets through, and an unreadable saved user is replaced by a
 * new one.
 */
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class FirstRunTests
{
    [Fact]
    public void ANewPlayerGoesFromTheSplashThroughTheVideoControlsNameAndPilotOnToTheHangar()
    {
        using (GameServer server = Play.Server())
        {
            Play.Scene("EntryScene");
            Host.Run(2.5f);
            Assert.Equal("IntroVideo", Application.loadedLevelName);
            // The subtitles follow the wall clock from the video's start.
            Device.Execute("pass 2");
            Assert.Equal("The war in the skies has begun.", Device.FindPath("IntroVideo/Subtitle").GetComponent<TMPro.TextMeshPro>().text);

            // Space skips the rest of the video, and each wait gives a scene change or fade time
            // to finish before the next click. Choosing Keyboard is stored as the "Controllers"
            // setting, as the assertion below expects.
            foreach (string command in new[] { "key Space", "wait 0.5", "click ChooseControls/Language/English", "wait 2",
                "click ChooseControls/Controls/Keyboard", "wait 2", "click ChooseControls/Info/Continue", "wait 7.5",
                "click TutorialController/Cloud/Ok", "wait 1.5", "type Ann", "click NewUser/Next", "wait 1",
                "click SelectPilot/Group/Zorra", "wait 0.5", "click SelectPilot/Next", "wait 0.5" })
                Device.Execute(command);

            Assert.Equal("Hangar", Application.loadedLevelName);
            Assert.Equal("Controllers", PlayerPrefs.GetString("Controls"));
            Assert.Equal(User.ProgressStates.IntroHangar, UserManager.Instance.User.ProgressState);
            JObject stored = Play.Stored(server, "user?user=" + UserManager.Instance.User.Id);
            Assert.Equal("Ann", (string)stored["username"]);
            Assert.Equal((int)User.Avatars.Zorra, (int)stored["avatar"]);
        }
    }

    [Fact]
    public void ALaterRunGoesFromTheSplashToTheLoaderWithoutTheVideo()
    {
        Play.Scene("EntryScene");
        // The pref is set before Host.Run lets any time pass, so the splash finds the video
        // already played.
        PlayerPrefs.SetInt("introVideoPlayed", 1);
        Host.Run(2.5f);
        // Without controls chosen, the loader sends the player on to choose them.
        Assert.Equal("ChooseControls", Application.loadedLevelName);
        Assert.False(PlayerPrefs.HasKey("videotoplay"));
    }

    [Fact]
    public void ADeviceInALanguageWithoutTranslationStaysOnTheChooserUntilALanguageIsChosen()
    {
        using (GameServer server = Play.Server())
        {
            // Host.Language is shared by all tests, which is why the finally puts English back
            // even when an assert fails.
            Host.Language = SystemLanguage.German;
            try
            {
                Play.Scene("EntryScene");
                PlayerPrefs.SetInt("introVideoPlayed", 1);
                Host.Run(4);
                // Nothing is translated yet: the tracker asks about Google Play with the texts' keys.
                Assert.Contains("alert: Google Play: GoogleGameServices [Yes] [No]", Device.Screen());
                foreach (string command in new[] { "answer No", "click ChooseControls/Language/English", "wait 2",
                    "click ChooseControls/Controls/Keyboard", "wait 2", "click ChooseControls/Info/Continue", "wait 7.5" })
                    Device.Execute(command);
                Assert.Equal("English", PlayerPrefs.GetString("Language"));
                Assert.Equal("NewUser", Application.loadedLevelName);
            }
            finally
            {
                Host.Language = SystemLanguage.English;
            }
        }
    }

    [Fact]
    public void AnOldSaveThatCannotBeReadStartsTheDeviceAsANewPlayer()
    {
        using (GameServer server = Play.Server())
        {
            Play.Scene("EntryScene");
            PlayerPrefs.SetInt("introVideoPlayed", 1);
            // With a saved user that cannot be read, the loader drops it, takes id 1 from the
            // fresh server and deletes the key.
            PlayerPrefs.SetString("User", "unreadable");
            Host.Run(2.5f);
            Assert.Equal("ChooseControls", Application.loadedLevelName);
            Assert.Equal(1, UserManager.Instance.User.Id);
            Assert.False(PlayerPrefs.HasKey("User"));
        }
    }
}
