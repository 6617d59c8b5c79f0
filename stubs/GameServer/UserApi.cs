// The game-server stand-in's /user: the players, created, changed and answered as NetworkAdapter's
// user calls (UserManager's and the hangar's) send and read them; the planes' prices are in
// airplaneprices.json beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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
        // The last camp object id given, over all camps.
        int lastBuilding;
        // The planes' prices, by the prefab's name with the number the game sends as "airplane".
        readonly JObject prices;
        // The gold or oil one diamond buys (exchangeDiamonds).
        const int ResourcesPerDiamond = 10;

        public UserApi(string pricesFile)
        {
            prices = GameServer.ParseJson(File.ReadAllText(pricesFile));
        }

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
                    Player updated = Find(call);
                    // Posted before a purchase that the server has since made (that plane is still not
                    // bought in it), so its money and planes are older than the purchase, which stands.
                    List<Player.Plane> posted = call.Body?["purchasedPlanes"]?.ToObject<List<Player.Plane>>(Reader) ?? new List<Player.Plane>();
                    if (updated.purchasedPlanes.Any(p => p.bought && !posted.Any(q => q.type == p.type && q.bought)))
                    {
                        call.Body?.Remove("money");
                        call.Body?.Remove("purchasedPlanes");
                    }
                    return Reply(Take(updated, call.Body));
                case "changename":
                    Player named = Find(call);
                    named.username = call.Param("username") ?? "";
                    return new JObject { ["error"] = false, ["newname"] = named.username };
                case "changeavatar":
                    Find(call).avatar = int.Parse(call.Param("avatar"));
                    return new JObject { ["error"] = false };
                case "buydiamonds":
                    Find(call).diamonds += int.Parse(call.Param("amount"));
                    return new JObject { ["error"] = false };
                case "buyairplane":
                    return BuyAirplane(Find(call), int.Parse(call.Param("airplane")));
                case "repairairplane":
                    return RepairAirplane(Find(call), int.Parse(call.Param("airplane")));
                case "healthairplane":
                    // The seconds the plane needs to be repaired.
                    Plane(Find(call), int.Parse(call.Param("airplane"))).time_left = double.Parse(call.Param("health"), CultureInfo.InvariantCulture);
                    return new JObject { ["error"] = false };
                case "ping":
                    Find(call);
                    return new JObject { ["error"] = false };
                case "exchangeDiamonds":
                    return ExchangeDiamonds(Find(call), call.Param("resource"), int.Parse(call.Param("amount")));
            }
            throw new ApiError("Unknown user action: " + action);
        }

        JObject BuyAirplane(Player player, int airplane)
        {
            JProperty price = prices.Properties().FirstOrDefault(p => (int)p.Value["airplane"] == airplane);
            if (price == null)
                throw new ApiError("Unknown airplane: " + airplane);
            if ((int)price.Value["price"] > player.money)
                throw new ApiError("Not enough money");
            Player.Plane plane = player.purchasedPlanes.FirstOrDefault(p => p.type == airplane);
            if (plane == null)
                player.purchasedPlanes.Add(plane = new Player.Plane { user = player.id, type = airplane });
            plane.bought = true;
            player.money -= (int)price.Value["price"];
            return new JObject { ["error"] = false, ["money"] = player.money, ["airplane"] = airplane };
        }

        // One diamond a minute of repair time left; a refusal tells the diamonds the player has.
        JObject RepairAirplane(Player player, int airplane)
        {
            Player.Plane plane = Plane(player, airplane);
            int diamonds = (int)Math.Ceiling(plane.time_left / 60);
            if (diamonds > player.diamonds)
                return new JObject { ["error"] = true, ["message"] = "Not enough diamonds", ["diamonds"] = player.diamonds };
            player.diamonds -= diamonds;
            plane.time_left = 0;
            return new JObject { ["error"] = false, ["diamonds"] = player.diamonds };
        }

        // Gold or oil for diamonds, ResourcesPerDiamond a diamond begun, up to the storage's maximum.
        JObject ExchangeDiamonds(Player player, string resource, int amount)
        {
            if (resource != "gold" && resource != "oil" || amount <= 0)
                throw new ApiError("Can't exchange this");
            int diamonds = (int)Math.Ceiling(amount / (double)ResourcesPerDiamond);
            if (diamonds > player.diamonds)
                throw new ApiError("Not enough diamonds");
            player.diamonds -= diamonds;
            player.Credit(resource, amount);
            return new JObject { ["error"] = false, ["gold"] = player.gold, ["oil"] = player.oil, ["diamonds"] = player.diamonds };
        }

        static Player.Plane Plane(Player player, int airplane)
        {
            Player.Plane plane = player.purchasedPlanes.FirstOrDefault(p => p.type == airplane && p.bought);
            if (plane == null)
                throw new ApiError("Airplane not bought: " + airplane);
            return plane;
        }

        // The player of the device that asks (UserManager asks while it has no id), or a new one made
        // from what it posted.
        Player GetOrCreate(ApiCall call)
        {
            string device = call.Param("deviceid");
            Player player = players.Values.FirstOrDefault(p => !string.IsNullOrEmpty(device) && p.deviceid == device);
            if (player != null)
                return Touch(player);

            player = new Player { id = players.Keys.DefaultIfEmpty().Max() + 1 };
            player.camp = player.id;
            players.Add(player.id, player);
            // The camp MultiplayerTutorial starts from: the main building, and trees on cells 18-26 of row 6,
            // each with a prize of diamonds for demolishing it; all at their full health.
            Add(player, new Player.Building { type = "MainBuilding", x = 28, y = 12, health = 1500 });
            foreach (int x in new[] { 19, 22, 25 })
                Add(player, new Player.Building { type = "Tree", x = x, y = 6, prize = 2, health = 100 });
            return Take(player, call.Body);
        }

        // Adds a camp object with a new id; one without a state_start starts now.
        internal void Add(Player player, Player.Building building)
        {
            building.id = ++lastBuilding;
            building.camp = player.camp;
            building.state_start = building.state_start ?? GameServer.Date(DateTime.UtcNow);
            player.objects.Add(building);
        }

        /// <summary>Stores the players of a seed: {"players": [a /user record with its camp's "objects"]}.</summary>
        public void Seed(JObject seed)
        {
            foreach (JObject record in seed["players"] ?? new JArray())
            {
                Player player = new Player();
                Reader.Populate(record.CreateReader(), player);
                player.camp = player.id;
                players[player.id] = player;
                foreach (Player.Building building in record["objects"]?.ToObject<List<Player.Building>>() ?? new List<Player.Building>())
                    Add(player, building);
            }
        }

        internal IEnumerable<Player> All
        {
            get { return players.Values; }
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

        internal Player Find(ApiCall call)
        {
            return Touch(Find(call.User));
        }

        internal Player Find(int id)
        {
            Player player;
            if (!players.TryGetValue(id, out player))
                throw new ApiError("Unknown user: " + id);
            return player;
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
