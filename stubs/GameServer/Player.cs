// The game-server stand-in's record of one player, named field for field as UserRequest.FromJson and
// PurchasedPlaneItem.FromJson read it, with the player's camp (/camp) and mails (/mail) beside it. A new
// one starts as a new User of the game does.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    sealed class Player
    {
        public int id;
        public string username = "";
        public string password = "";
        public int camp;
        public int xp;
        public string lastlogin = GameServer.Date(DateTime.UtcNow);
        public int battlepoints;
        public int gold = 500;
        public int max_gold = 500;
        public int oil = 500;
        public int max_oil = 500;
        public string shield = GameServer.Date(DateTime.MinValue);
        public string deviceid = "";
        public string fbid = "0";
        public string appleid = "0";
        public string googleid = "0";
        public string amazonid = "0";
        public int money = 750;
        public int progress_state;
        public int avatar;
        public int plane_type;
        public int max_level = 1;
        public int status;
        public int KilledAirplanes;
        public int KilledCannons;
        public int KilledBalloons;
        // Kept as posted (UserManager.ToServerJson: each {level, score}); UserRequest does not read it back.
        public List<JObject> highScores = new List<JObject>();
        public int diamonds = 20;
        public string version = GameServer.Date(DateTime.MinValue);
        public int maxPlanes = 10;
        public int amountOfPlanes = 2;
        public int amountOfFuturePlanes;
        public int amountOfWorkers = 1;
        public int unreadMessages;
        public List<Plane> purchasedPlanes = new List<Plane>();
        public int multiplayer_progress_state;
        public int planerank = 1;
        public int seaplanerank = 1;
        public string planebegin = GameServer.Date(DateTime.MinValue);
        public string seaplanebegin = GameServer.Date(DateTime.MinValue);
        // The camp, as CampRequest.FromJson reads it; not part of the /user reply.
        [JsonIgnore] public List<Building> objects = new List<Building>();
        [JsonIgnore] public List<JObject> squadron = new List<JObject>();
        // The player's mails (/mail).
        [JsonIgnore] public List<Mail> mails = new List<Mail>();

        // Gold (or else oil) that the player gets, up to the storage's maximum.
        public void Credit(string resource, int amount)
        {
            if (resource == "gold")
                gold = Math.Min(gold + amount, max_gold);
            else
                oil = Math.Min(oil + amount, max_oil);
        }

        // One camp object, as BuildingItem.FromJson reads it (type, state and prizetype by their enum names).
        public sealed class Building
        {
            public int id;
            public int camp;
            public string type;
            public string state = "Mining";
            public string state_start;
            public int state_end;
            public int x;
            public int y;
            public int level = 1;
            public bool flipped;
            public int prize;
            public string prizetype = "diamonds";
            public int health;
            public List<JObject> queue = new List<JObject>();
        }

        // One mail, as MailItem.FromJson reads it; data is an attack's id, or "-1" for none.
        public sealed class Mail
        {
            public int id;
            public int user;
            public string subject = "";
            public int type;
            public string data = "-1";
            public string datetime;
            public bool unread = true;
        }

        public sealed class Plane
        {
            public int user;
            public int type;
            public bool bought;
            public double time_left;
            public bool repairing;
            // Item levels; a plane bought here starts with each at 1, as a new MyPlane.
            public int FireSize = 1;
            public int FireFormation = 1;
            public int Defense = 1;
            public int Speed = 1;
            public int Health = 1;
            public int Invisible = 1;
            public int Bombs = 1;
            public int SpreadFire = 1;
            public int Agility = 1;
        }
    }
}
