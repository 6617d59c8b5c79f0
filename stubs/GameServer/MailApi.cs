// The game-server stand-in's /mail: a player's mails (NetworkAdapter.GetMail), newest first, as MailItem.FromJson
// reads them. Reading them clears the player's unread count. Mails are kept with the player (Add): from a seed's
// "mails", or sent by the game's other calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    sealed class MailApi
    {
        readonly UserApi users;
        // The last mail id given, over all players.
        int lastMail;

        public MailApi(UserApi users)
        {
            this.users = users;
        }

        public JObject Handle(ApiCall call)
        {
            Player player = users.Find(call);
            if (call.Method != "GET")
                throw new ApiError("Unknown mail call: " + call.Method);
            JArray mails = JArray.FromObject(player.mails.OrderByDescending(m => m.datetime, StringComparer.Ordinal).ThenByDescending(m => m.id));
            foreach (Player.Mail mail in player.mails)
                mail.unread = false;
            player.unreadMessages = 0;
            return new JObject { ["error"] = false, ["mails"] = mails };
        }

        // Gives the player a mail with a new id; one without a datetime is sent now, an unread one counts.
        internal void Add(Player player, Player.Mail mail)
        {
            mail.id = ++lastMail;
            mail.user = player.id;
            mail.datetime = mail.datetime ?? GameServer.Date(DateTime.UtcNow);
            player.mails.Add(mail);
            if (mail.unread)
                player.unreadMessages++;
        }

        /// <summary>Stores the mails of a seed: {"mails": [a mail with its "user"]}, to players already stored.</summary>
        public void Seed(JObject seed)
        {
            foreach (JObject record in seed["mails"] ?? new JArray())
                Add(users.Find((int)record["user"]), record.ToObject<Player.Mail>());
        }
    }
}
