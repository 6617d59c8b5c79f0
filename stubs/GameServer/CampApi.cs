// The game-server stand-in's /camp: the player's camp (NetworkAdapter.GetCamp) and the camp's actions that
// report what the device saw happen: gather, done-building, done-upgrading, done-demolishing, position; the
// air force's addqueue (a hangar's training queue) and upgradeweapon (a plane rank's upgrade).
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
                return new JObject
                {
                    ["error"] = false, ["id"] = player.camp, ["user"] = player.id,
                    ["objects"] = JArray.FromObject(player.objects), ["squadron"] = new JArray(player.squadron)
                };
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
                case "done-demolishing":
                    Player.Building demolished = Find(player, call.Param("buildingid"));
                    Finished(demolished, "Demolishing");
                    player.objects.Remove(demolished);
                    SetStorage(player);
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

        // What a mine or well has filled since its state_start (its level's production an hour, up to its
        // level's maximum) goes to the player, up to the storage's maximum; it starts filling again now.
        JObject Gather(Player player, Player.Building mine)
        {
            if (mine.type != "GoldMine" && mine.type != "OilWell" || mine.state != "Mining")
                throw new ApiError("Nothing to gather");
            double hours = (DateTime.UtcNow - Date(mine.state_start)).TotalHours;
            int amount = (int)Math.Min(hours * Table(mine, "productionEachHour"), Table(mine, "maxAmountToMine"));
            if (mine.type == "GoldMine")
                player.gold = Math.Min(player.gold + amount, player.max_gold);
            else
                player.oil = Math.Min(player.oil + amount, player.max_oil);
            mine.state_start = GameServer.Date(DateTime.UtcNow);
            return new JObject { ["error"] = false, ["gold"] = player.gold, ["oil"] = player.oil, ["state_start"] = mine.state_start };
        }

        // A build or upgrade whose time has passed: the building works at its new level from now.
        JObject Done(Player player, Player.Building building, string state)
        {
            Finished(building, state);
            if (state == "Upgrading" || building.level == 0)
                building.level++;
            building.state = "Mining";
            building.state_start = GameServer.Date(DateTime.UtcNow);
            building.state_end = 0;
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

        // The building's figure at its level from info.json.
        int Table(Player.Building building, string name)
        {
            JArray levels = (JArray)buildingData[Array.IndexOf(Types, building.type).ToString(CultureInfo.InvariantCulture)][name];
            return (int)levels[Math.Min(Math.Max(building.level, 1), levels.Count) - 1];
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
