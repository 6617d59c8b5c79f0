/*
 * Drives the main menu's Facebook button against a running GameServer in two rounds. With no
 * Facebook account, the login is cancelled and nothing changes. With an account set, the player's
 * Facebook id and short name land in PlayerPrefs, a register request reaches the server log, and
 * one invite goes out.
 */
using System.IO;
using Facebook.Unity;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FacebookTests
{
    [Fact]
    public void TheInviteButtonLogsInRegistersAndThenSendsTheInvite()
    {
        using (GameServer server = Play.Server())
        {
            StringWriter log = new StringWriter();
            server.Log = log;
            // Requests for the tools.example host go to this test server, which is how the
            // register call ends up in log.
            Host.HostMap["tools.example"] = server.Url;
            Play.Player("Touch", "{\"id\": \"0\", \"username\": \"Ann\", \"avatar\": \"3\", \"progress_state\": \"4\"}");
            SceneManager.LoadScene("MainMenu");
            Host.Run(1);

            // Nobody is signed in to Facebook: the login is cancelled and nothing is sent.
            Device.Execute("click MainMenu/Facebook");
            Host.Run(0.5f);
            Assert.Contains(Host.Errors, e => e.Contains("Facebook login failed: Login cancelled by Player"));
            Assert.Equal("0", FacebookRegistration.Instance.fbId);
            Assert.Empty(FB.Invites);

            FB.SetAccount("1001", "Ann", "Smith", "ann@example.com");
            Device.Execute("click MainMenu/Facebook");
            Host.Run(0.5f);
            Assert.Equal("1001", PlayerPrefs.GetString("fbId"));
            Assert.Equal("Ann S.", PlayerPrefs.GetString("fullName"));
            Assert.Contains("registerfacebook.php userid=1&fbid=1001&operation=register", log.ToString());
            Assert.Equal(new[] { "Are you better than me at Mini Dogfight school?" }, FB.Invites);
        }
    }
}
