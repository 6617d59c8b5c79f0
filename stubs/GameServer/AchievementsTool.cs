// The game-server stand-in's achievements tool (Achievements.cs posts operation=check with aclist, or
// operation=register with acid and status, form-encoded): each player's statuses (0 locked, 1 unlocked,
// 2 claimed), answered as plain text "id,status,id,status…". A claim credits the achievement's diamonds,
// from achievements.json beside the program, to the player that /api/user serves.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    sealed class AchievementsTool
    {
        readonly Dictionary<int, Player> players;
        readonly JObject diamonds;
        readonly Dictionary<string, int> statuses = new Dictionary<string, int>();

        public AchievementsTool(Dictionary<int, Player> players, string file)
        {
            this.players = players;
            diamonds = GameServer.ParseJson(File.ReadAllText(file));
        }

        public string Handle(NameValueCollection form)
        {
            string user = form["userid"] + ":";
            switch (form["operation"])
            {
                case "check":
                    return string.Join(",", (form["aclist"] ?? "").Split(',').Select(id => id + "," + Status(user + id)));
                case "register":
                    string id = form["acid"];
                    int status = int.Parse(form["status"]);
                    Player player;
                    if (status == 2 && Status(user + id) != 2 && players.TryGetValue(int.Parse(form["userid"]), out player))
                        player.diamonds += (int)diamonds[id];
                    statuses[user + id] = status;
                    return id + "," + status;
            }
            throw new ApiError("Unknown operation: " + form["operation"]);
        }

        int Status(string key)
        {
            int status;
            return statuses.TryGetValue(key, out status) ? status : 0;
        }
    }
}
