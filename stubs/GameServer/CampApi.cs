// The game-server stand-in's /camp: the player's camp (NetworkAdapter.GetCamp) and the camp's actions that
// report what the device saw happen: gather, done-building, done-upgrading, done-demolishing, position; those
// that change it, paid from the player's resources by the building table: build, upgrade, speedup, cancel,
// demolish; the air force's addqueue (a hangar's training queue) and upgradeweapon (a plane rank's upgrade).
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    sealed class CampApi
    {
        // BuildingItem.types, whose numbers key the building table of info.json.
        static readonly string[] Types = { "None", "Tree", "GoldMine", "OilWell", "GoldStorage", "OilStorage", "Hangar", "AirField", "MainBuilding", "WorkHouse", "Cannon", "Tank", "Armery" };

        readonly UserApi users;
        readonly JObject buildingData;
        readonly JObject tables;
        // The last queue entry and squadron ids given, over all camps.
        int lastQueue, lastSquadron;

        public CampApi(UserApi users, JObject tables)
        {
            this.users = users;
            buildingData = (JObject)tables["buildingData"];
            this.tables = tables;
        }

        public JObject Handle(ApiCall call)
        {
            Player player = users.Find(call);
            if (call.Method == "GET")
            {
                TrainAndUpgrade(player);
                JObject camp = Camp(player);
                camp.AddFirst(new JProperty("error", false));
                return camp;
            }

            string action = call.Param("action");
            switch (action)
            {
                case "gather":
                    return Gather(player, Find(player, call.Param("buildingid")));
                case "done-building":
                    return Done(player, Find(player, call.Param("buildingid")), "Building");
                case "done-upgrading":
                    return Done(player, Find(player, call.Param("buildingid")), "Upgrading");
                case "build":
                    return Build(player, Types[int.Parse(call.Param("type"))], (int)call.Body["position"]["x"], (int)call.Body["position"]["y"]);
                case "upgrade":
                    return Upgrade(player, Find(player, call.Param("buildingid")));
                case "speedup":
                    return SpeedUp(player, Find(player, call.Param("buildingid")));
                case "cancel":
                    return Cancel(player, Find(player, call.Param("buildingid")));
                case "demolish":
                    return Demolish(player, Find(player, call.Param("buildingid")));
                case "done-demolishing":
                    Player.Building demolished = Find(player, call.Param("buildingid"));
                    Finished(demolished, "Demolishing");
                    player.objects.Remove(demolished);
                    SetStorage(player);
                    // Its prize (a tree's) goes to the player.
                    if (demolished.prizetype == "diamonds")
                        player.diamonds += demolished.prize;
                    else
                        player.Credit(demolished.prizetype, demolished.prize);
                    return new JObject
                    {
                        ["error"] = false, ["maxgold"] = player.max_gold, ["maxoil"] = player.max_oil, ["xp"] = player.xp,
                        ["diamonds"] = player.diamonds, ["prize"] = demolished.prize, ["prizetype"] = demolished.prizetype
                    };
                case "position":
                    Player.Building moved = Find(player, call.Param("id"));
                    moved.flipped = bool.Parse(call.Param("flipped"));
                    moved.x = (int)call.Body["position"]["x"];
                    moved.y = (int)call.Body["position"]["y"];
                    return new JObject { ["error"] = false };
                case "addqueue":
                    foreach (JObject entry in call.Body["queue"])
                    {
                        Take(player, Plane((int)entry["airplanetype"], "price", (int)entry["rank"]));
                        entry["id"] = ++lastQueue;
                        Find(player, (string)entry["building"]).queue.Add(entry);
                    }
                    return new JObject { ["error"] = false };
                case "upgradeweapon":
                    bool seaplane = call.Param("type") == "2";
                    Take(player, Plane(seaplane ? 2 : 1, "upgradeprice", seaplane ? player.seaplanerank : player.planerank));
                    if (seaplane)
                        player.seaplanebegin = GameServer.Date(DateTime.UtcNow);
                    else
                        player.planebegin = GameServer.Date(DateTime.UtcNow);
                    return new JObject { ["error"] = false };
            }
            throw new ApiError("Unknown camp action: " + action);
        }

        // The player's camp, as CampRequest.FromJson reads it.
        internal static JObject Camp(Player player)
        {
            return new JObject
            {
                ["id"] = player.camp, ["user"] = player.id,
                ["objects"] = JArray.FromObject(player.objects), ["squadron"] = new JArray(player.squadron)
            };
        }

        // What a mine or well has filled since its state_start (its level's production an hour, up to its
        // level's maximum) goes to the player, up to the storage's maximum; it starts filling again now.
        JObject Gather(Player player, Player.Building mine)
        {
            if (mine.type != "GoldMine" && mine.type != "OilWell" || mine.state != "Mining")
                throw new ApiError("Nothing to gather");
            double hours = (DateTime.UtcNow - Date(mine.state_start)).TotalHours;
            int amount = (int)Math.Min(hours * Table(mine, "productionEachHour"), Table(mine, "maxAmountToMine"));
            player.Credit(mine.type == "GoldMine" ? "gold" : "oil", amount);
            mine.state_start = GameServer.Date(DateTime.UtcNow);
            return new JObject { ["error"] = false, ["gold"] = player.gold, ["oil"] = player.oil, ["state_start"] = mine.state_start };
        }

        // A new building at level 0 under construction for its level 1 build time, paid its level 1 price.
        JObject Build(Player player, string type, int x, int y)
        {
            Player.Building building = new Player.Building { type = type, x = x, y = y, level = 0, state = "Building" };
            Pay(player, building, 1);
            building.state_end = Table(building, "buildTime");
            users.Add(player, building);
            JObject reply = Resources(player, building);
            reply["buildingid"] = building.id;
            return reply;
        }

        // A working building goes to its next level over that level's build time, paid that level's price.
        JObject Upgrade(Player player, Player.Building building)
        {
            if (building.state != "Mining" || building.level >= ((JArray)Info(building)["price"]).Count)
                throw new ApiError("Can't upgrade this");
            Pay(player, building, building.level + 1);
            building.state = "Upgrading";
            building.state_start = GameServer.Date(DateTime.UtcNow);
            building.state_end = Table(building, "buildTime", building.level + 1);
            return Resources(player, building);
        }

        // The time left of a build, upgrade or demolition, one diamond for each diamondPerSecondUpgrade
        // seconds begun, ends now; the reply tells the diamonds taken.
        JObject SpeedUp(Player player, Player.Building building)
        {
            if (building.state != "Building" && building.state != "Upgrading" && building.state != "Demolishing")
                throw new ApiError("Nothing to speed up");
            double left = building.state_end - Math.Floor((DateTime.UtcNow - Date(building.state_start)).TotalSeconds);
            int diamonds = Math.Max(0, (int)Math.Ceiling(left / (int)Info(building)["diamondPerSecondUpgrade"]));
            if (diamonds > player.diamonds)
                throw new ApiError("Not enough diamonds");
            player.diamonds -= diamonds;
            building.state_start = GameServer.Date(DateTime.UtcNow);
            building.state_end = 0;
            return new JObject { ["error"] = false, ["diamonds"] = diamonds, ["state_start"] = building.state_start, ["state_end"] = 0 };
        }

        // An upgrade stops and the building works on at its level from now; a building under construction
        // goes. What was paid is not given back.
        JObject Cancel(Player player, Player.Building building)
        {
            if (building.state == "Building")
                player.objects.Remove(building);
            else if (building.state == "Upgrading")
            {
                building.state = "Mining";
                building.state_start = GameServer.Date(DateTime.UtcNow);
                building.state_end = 0;
            }
            else
                throw new ApiError("Nothing to cancel");
            return new JObject { ["error"] = false };
        }

        // As BuildingModel counts it: a tree goes in half its build time for half its price in oil, any
        // other building in 5 seconds for nothing.
        JObject Demolish(Player player, Player.Building building)
        {
            if (building.state != "Mining" || building.type == "MainBuilding")
                throw new ApiError("Can't demolish this");
            bool tree = building.type == "Tree";
            int price = tree ? Table(building, "price") / 2 : 0;
            if (price > player.oil)
                throw new ApiError("Not enough oil");
            player.oil -= price;
            building.state = "Demolishing";
            building.state_start = GameServer.Date(DateTime.UtcNow);
            building.state_end = tree ? Table(building, "buildTime") / 2 : 5;
            return new JObject { ["error"] = false, ["oil"] = player.oil, ["state_start"] = building.state_start, ["state_end"] = building.state_end };
        }

        // The price of a level in the table's currency (0 gold, 1 oil, 2 diamonds), if the player has it.
        void Pay(Player player, Player.Building building, int level)
        {
            int price = Table(building, "price", level);
            int currency = (int)Info(building)["currency"];
            if (price > (currency == 0 ? player.gold : currency == 1 ? player.oil : player.diamonds))
                throw new ApiError(currency == 0 ? "Not enough gold" : currency == 1 ? "Not enough oil" : "Not enough diamonds");
            if (currency == 0)
                player.gold -= price;
            else if (currency == 1)
                player.oil -= price;
            else
                player.diamonds -= price;
        }

        static JObject Resources(Player player, Player.Building building)
        {
            return new JObject
            {
                ["error"] = false, ["gold"] = player.gold, ["oil"] = player.oil, ["diamonds"] = player.diamonds,
                ["state_start"] = building.state_start, ["state_end"] = building.state_end
            };
        }

        // A build or upgrade whose time has passed: the building works at its new level, at its full health,
        // from now.
        JObject Done(Player player, Player.Building building, string state)
        {
            Finished(building, state);
            if (state == "Upgrading" || building.level == 0)
                building.level++;
            building.state = "Mining";
            building.state_start = GameServer.Date(DateTime.UtcNow);
            building.state_end = 0;
            building.health = Table(building, "maxHealth");
            SetStorage(player);
            return new JObject
            {
                ["error"] = false, ["maxgold"] = player.max_gold, ["maxoil"] = player.max_oil, ["xp"] = player.xp,
                ["maxPlanes"] = player.maxPlanes, ["level"] = building.level, ["state_start"] = building.state_start
            };
        }

        // The planes whose training time is over join the squadron (one per type and rank): a hangar trains
        // its queue in order, each plane taking its secondsPerPlane, an entry starting once the one before it
        // is done. A rank upgrade whose time is over raises the rank.
        void TrainAndUpgrade(Player player)
        {
            DateTime now = DateTime.UtcNow;
            foreach (Player.Building hangar in player.objects)
            {
                DateTime free = DateTime.MinValue;
                while (hangar.queue.Count > 0)
                {
                    JObject head = hangar.queue[0];
                    DateTime begin = Date((string)head["begintime"]) > free ? Date((string)head["begintime"]) : free;
                    int seconds = (int)head["secondsPerPlane"], amount = (int)head["amount"];
                    int done = seconds > 0 ? Math.Min(amount, (int)((now - begin).TotalSeconds / seconds)) : amount;
                    if (done > 0)
                        AddToSquadron(player, head, done);
                    free = begin.AddSeconds(done * seconds);
                    if (done < amount)
                    {
                        head["amount"] = amount - done;
                        head["begintime"] = GameServer.Date(free);
                        break;
                    }
                    hangar.queue.RemoveAt(0);
                }
            }
            if (player.planebegin != GameServer.Date(DateTime.MinValue) && Date(player.planebegin).AddSeconds(Plane(1, "upgradetime", player.planerank)) < now)
            {
                player.planebegin = GameServer.Date(DateTime.MinValue);
                player.planerank++;
            }
            if (player.seaplanebegin != GameServer.Date(DateTime.MinValue) && Date(player.seaplanebegin).AddSeconds(Plane(2, "upgradetime", player.seaplanerank)) < now)
            {
                player.seaplanebegin = GameServer.Date(DateTime.MinValue);
                player.seaplanerank++;
            }
        }

        void AddToSquadron(Player player, JObject entry, int amount)
        {
            JObject squadron = player.squadron.FirstOrDefault(s => (int)s["airplanetype"] == (int)entry["airplanetype"] && (int)s["rank"] == (int)entry["rank"]);
            if (squadron == null)
                player.squadron.Add(squadron = new JObject
                {
                    ["id"] = ++lastSquadron, ["user"] = player.id, ["building"] = (int)entry["building"],
                    ["airplanetype"] = (int)entry["airplanetype"], ["rank"] = (int)entry["rank"], ["amount"] = 0
                });
            squadron["amount"] = (int)squadron["amount"] + amount;
        }

        // A figure of a plane type's rank (MultiplayerAirplaneType: 1 airplane, 2 seaplane) from info.json.
        int Plane(int type, string name, int rank)
        {
            return (int)tables[type == 2 ? "seaplaneInfo" : "airplaneInfo"][name][rank - 1];
        }

        static void Take(Player player, int oil)
        {
            if (player.oil < oil)
                throw new ApiError("Not enough oil");
            player.oil -= oil;
        }

        static void Finished(Player.Building building, string state)
        {
            if (building.state != state || Date(building.state_start).AddSeconds(building.state_end) > DateTime.UtcNow)
                throw new ApiError("Not done yet");
        }

        // A new player's 500 of each, and what the finished storages of the camp hold.
        void SetStorage(Player player)
        {
            player.max_gold = 500 + player.objects.Where(b => b.type == "GoldStorage" && b.state != "Building").Sum(b => Table(b, "maxAmountToMine"));
            player.max_oil = 500 + player.objects.Where(b => b.type == "OilStorage" && b.state != "Building").Sum(b => Table(b, "maxAmountToMine"));
        }

        // The building's figure at its level (or the level given) from info.json.
        int Table(Player.Building building, string name, int level = -1)
        {
            JArray levels = (JArray)Info(building)[name];
            return (int)levels[Math.Min(Math.Max(level == -1 ? building.level : level, 1), levels.Count) - 1];
        }

        JObject Info(Player.Building building)
        {
            return (JObject)buildingData[Array.IndexOf(Types, building.type).ToString(CultureInfo.InvariantCulture)];
        }

        static Player.Building Find(Player player, string id)
        {
            Player.Building building = player.objects.FirstOrDefault(b => b.id.ToString(CultureInfo.InvariantCulture) == id);
            if (building == null)
                throw new ApiError("Unknown building: " + id);
            return building;
        }

        static DateTime Date(string date)
        {
            return DateTime.ParseExact(date, "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
    }
}
