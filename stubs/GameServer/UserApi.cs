// The game-server stand-in's /user: the players, created, changed and answered as NetworkAdapter's
// user calls (UserManager's) send and read them.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    sealed class UserApi
    {
        // Posted values ("750", "True") into the record's types; a posted list replaces the stored one.
        static readonly JsonSerializer Reader = JsonSerializer.Create(new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });

        // Also the achievements tool's, which credits a claim's diamonds.
        internal readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

        public JObject Handle(ApiCall call)
        {
            if (call.Method == "GET")
                return Reply(Find(call));

            string action = call.Param("action");
            switch (action)
            {
                case "getOrCreate":
                    return Reply(GetOrCreate(call));
                case "update":
                    // The name changes through changename alone.
                    call.Body?.Remove("username");
                    return Reply(Take(Find(call), call.Body));
                case "changename":
                    Player named = Find(call);
                    named.username = call.Param("username") ?? "";
                    return new JObject { ["error"] = false, ["newname"] = named.username };
                case "changeavatar":
                    Find(call).avatar = int.Parse(call.Param("avatar"));
                    return new JObject { ["error"] = false };
                case "ping":
                    Find(call);
                    return new JObject { ["error"] = false };
            }
            throw new ApiError("Unknown user action: " + action);
        }

        // The player of the device that asks (UserManager asks while it has no id), or a new one made
        // from what it posted.
        Player GetOrCreate(ApiCall call)
        {
            string device = call.Param("deviceid");
            Player player = players.Values.FirstOrDefault(p => !string.IsNullOrEmpty(device) && p.deviceid == device);
            if (player != null)
                return Touch(player);

            player = new Player { id = players.Count + 1 };
            player.camp = player.id;
            players.Add(player.id, player);
            return Take(player, call.Body);
        }

        // UserManager.ToServerJson: what the device keeps (money, progress, avatar, planes, counters).
        Player Take(Player player, JObject posted)
        {
            if (posted == null)
                throw new ApiError("Nothing posted");
            int id = player.id;
            Reader.Populate(posted.CreateReader(), player);
            player.id = id;
            foreach (Player.Plane plane in player.purchasedPlanes)
                plane.user = id;
            return player;
        }

        Player Find(ApiCall call)
        {
            Player player;
            if (!players.TryGetValue(call.User, out player))
                throw new ApiError("Unknown user: " + call.User);
            return Touch(player);
        }

        static Player Touch(Player player)
        {
            player.lastlogin = GameServer.Date(DateTime.UtcNow);
            return player;
        }

        static JObject Reply(Player player)
        {
            JObject reply = JObject.FromObject(player);
            reply.AddFirst(new JProperty("error", false));
            return reply;
        }
    }
}
