/*
 * Seeds a GameServer with one player's camp, an attack on it and two mails, then works the game
 * through its messages popup. It checks the unread badge, that opening the messages clears the
 * count both in the game and on the server, that mails list newest first, and that a mail carrying
 * an attack id replays that attack. The replay is run twice, because after the combat ends the
 * game must be back on the own camp with its objects, and must then be able to open the messages
 * and replay again.
 */
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

public class ReplayTests
{
    const string Messages = "click Main Camera/Interface/MenuBottom/DefaultMenu/ButtonMessages";
    /// <summary>
    /// The action button of a mail item in the messages popup; the attack mail carries the attack
    /// id 1 as its data.
    /// </summary>
    const string Replay = "click Main Camera/Interface/PopupManager/Popup(Clone)/PopupMessages(Clone)/MailItem(Clone)/ButtonAction";

    [Fact]
    public void TheMailOfAnAttackReplaysItOnTheCampAndLeadsBackToTheOwnCampForASecondReplay()
    {
        using (GameServer server = Play.Server())
        {
            // The camp's objects get ids 1, 2, 3; the attack id 1. Combat begins at 0.1 s, a plane comes at 0.5 s,
            // the oil well (3) goes at 1 s, the combat ends at 4.5 s.
            Play.Camp(server, "{\"players\": [{\"id\": 5, \"username\": \"Ann\", \"avatar\": 1, \"progress_state\": 4, \"multiplayer_progress_state\": 13, \"objects\": [" +
                "{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12}, {\"type\": \"Cannon\", \"x\": 2, \"y\": 15}, {\"type\": \"OilWell\", \"x\": 8, \"y\": 9}]}]," +
                "\"attacks\": [{\"attacker\": 2, \"defender\": 5, \"events\": [{\"seconds\": 4.5, \"type\": 5}, {\"seconds\": 0.1, \"type\": 4}," +
                "{\"seconds\": 0.5, \"type\": 0, \"x\": 3.5, \"y\": 6.5, \"data\": \"Airplane:1\"}, {\"seconds\": 1, \"type\": 1, \"data\": \"3\"}]}]," +
                "\"mails\": [{\"user\": 5, \"subject\": \"Welcome\", \"datetime\": \"2026-01-01T10:00:00\"}," +
                "{\"user\": 5, \"subject\": \"Bob attacked\", \"data\": \"1\", \"datetime\": \"2026-01-02T10:00:00\"}]}",
                "{\"id\": \"5\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\"}");

            // Both mails are unread, so the badge reads 2 and its parent object is shown.
            Assert.Equal("2", MenuBottom.Instance.UnreadMessages.text);
            Assert.True(MenuBottom.Instance.UnreadMessages.transform.parent.gameObject.activeInHierarchy);
            Device.Execute(Messages);
            Host.Run(1f);

            // The mails come back in the reverse of their seeded order, the later-dated attack
            // mail first.
            Assert.Equal(new[] { "Bob attacked", "Welcome" }, Object.FindObjectsOfType<MailPopupItem>().Select(i => Helper.FindInChild(i.transform, "Subject").GetComponent<TMPro.TextMeshPro>().text));
            Assert.Equal(0, UserManager.Instance.User.UnreadMessages);
            // The stored count must be zero as well, so opening the messages also updates the
            // server.
            Assert.Equal(0, (int)Play.Stored(server, "user?user=5")["unreadMessages"]);

            for (int replay = 1; replay <= 2; replay++)
            {
                Device.Execute(Replay);
                // 1.5 s in, the events at 0.1, 0.5 and 1 s have run but the end event at 4.5 s has
                // not, although it is listed first: events go by their seconds, not by list order.
                Host.Run(1.5f);
                Assert.Equal(CampManager.Modes.Attack, CampManager.Instance.Mode);
                // The plane keeps the event's x and y, with a z of -1.
                Assert.Equal(new Vector3(3.5f, 6.5f, -1), GameObject.Find("Airplane").transform.position);
                Assert.Null(CampManager.Instance.GetById(3));
                Assert.NotNull(GameObject.Find("Explosion(Clone)"));
                Host.Run(2.5f);
                // At 4 s, still inside the combat, bullets are expected in flight.
                Assert.NotEmpty(Object.FindObjectsOfType<Bullet>());
                // This brings the replay to 5.5 s, past the end event at 4.5 s.
                Host.Run(1.5f);

                // The combat has ended: the own camp again, with its oil well.
                Assert.Equal(CampManager.Modes.Design, CampManager.Instance.Mode);
                Assert.NotNull(CampManager.Instance.GetById(3));
                Assert.Null(GameObject.Find("Airplane"));
                // The messages popup is opened again so the next round can find the replay button.
                Device.Execute(Messages);
                Host.Run(1f);
            }
            // Only errors whose text starts with "Error: " are allowed.
            Assert.DoesNotContain(Host.Errors, e => !e.StartsWith("Error: "));
        }
    }
}
