// The game-server stand-in's /attack: the attacks it keeps (Add: from a seed's "attacks", or recorded by the
// game's other calls) and the method getattack (NetworkAdapter.GetAttack): the defender, the attack with its
// events sorted by their seconds, and the defender's camp, as AttackRequest.FromJson reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    sealed class AttackApi
    {
        readonly UserApi users;
        readonly List<Attack> attacks = new List<Attack>();
        // The last attack and event ids given.
        int lastAttack;
        int lastEvent;

        public AttackApi(UserApi users)
        {
            this.users = users;
        }

        public JObject Handle(ApiCall call)
        {
            users.Find(call);
            string method = call.Param("method");
            switch (method)
            {
                case "getattack":
                    return GetAttack(call.Param("param"));
            }
            throw new ApiError("Unknown attack method: " + method);
        }

        JObject GetAttack(string id)
        {
            Attack attack = attacks.FirstOrDefault(a => a.id.ToString(CultureInfo.InvariantCulture) == id);
            if (attack == null)
                throw new ApiError("Unknown attack: " + id);
            Player defender = users.Find(attack.defender);
            JObject reply = JObject.FromObject(attack);
            reply["events"] = JArray.FromObject(attack.events.OrderBy(e => e.seconds));
            return new JObject
            {
                ["error"] = false, ["defender"] = JObject.FromObject(defender), ["attack"] = reply,
                ["camp"] = new JObject
                {
                    ["id"] = defender.camp, ["user"] = defender.id,
                    ["objects"] = JArray.FromObject(defender.objects), ["squadron"] = new JArray(defender.squadron)
                }
            };
        }

        // Keeps an attack with new ids for it and its events; one without a start began now.
        internal void Add(Attack attack)
        {
            attack.id = ++lastAttack;
            attack.start = attack.start ?? GameServer.Date(DateTime.UtcNow);
            foreach (Attack.Event e in attack.events)
            {
                e.id = ++lastEvent;
                e.attack = attack.id;
            }
            attacks.Add(attack);
        }

        /// <summary>Stores the attacks of a seed: {"attacks": [an attack with its "events"]}, given ids 1, 2, ... in order.</summary>
        public void Seed(JObject seed)
        {
            foreach (JObject record in seed["attacks"] ?? new JArray())
                Add(record.ToObject<Attack>());
        }

        // One attack, as AttackItem.FromJson reads it.
        public sealed class Attack
        {
            public int id;
            public string start;
            public int attacker;
            public int defender;
            public int win;
            public int gold;
            public int oil;
            public int won_gold;
            public int won_oil;
            public List<Event> events = new List<Event>();

            // What happened when (seconds from the start, at x, y), as AttackEventItem.FromJson reads it:
            // type is the number of AttackEvent.Types, data what that type needs.
            public sealed class Event
            {
                public int id;
                public int attack;
                public double seconds;
                public int type;
                public double x;
                public double y;
                public string data = "";
            }
        }
    }
}
