// The game-server stand-in's /attack: the attacks it keeps (Add: from a seed's "attacks", or recorded by the
// game's other calls) and the method getattack (NetworkAdapter.GetAttack): the defender, the attack with its
// events sorted by their seconds, and the defender's camp, as AttackRequest.FromJson reads them; the method
// getattackable (NetworkAdapter.GetAttackable: another player's camp, as AttackableRequest reads it) and the
// action attackfinish (NetworkAdapter.SendAttackFinish: the attack is kept, the defender told by mail).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    sealed class AttackApi
    {
        // Battle points a won attack takes from the defender (a lost one gives them to the defender).
        const int BattlePoints = 5;

        readonly UserApi users;
        readonly MailApi mails;
        readonly List<Attack> attacks = new List<Attack>();
        // The last attack and event ids given.
        int lastAttack;
        int lastEvent;

        public AttackApi(UserApi users, MailApi mails)
        {
            this.users = users;
            this.mails = mails;
        }

        public JObject Handle(ApiCall call)
        {
            Player player = users.Find(call);
            if (call.Method == "POST" && call.Param("action") == "attackfinish")
                return AttackFinish(player, call.Body);
            string method = call.Param("method");
            switch (method)
            {
                case "getattack":
                    return GetAttack(call.Param("param"));
                case "getattackable":
                    return GetAttackable(player, int.Parse(call.Param("param"), CultureInfo.InvariantCulture));
            }
            throw new ApiError("Unknown attack method: " + method);
        }

        // Of the other players with a camp, the one whose xp is nearest to the param (the lowest id first).
        JObject GetAttackable(Player player, int xp)
        {
            Player defender = users.All.Where(p => p.id != player.id && p.objects.Count > 0).OrderBy(p => Math.Abs(p.xp - xp)).ThenBy(p => p.id).FirstOrDefault();
            if (defender == null)
                throw new ApiError("No camp to attack");
            return new JObject { ["error"] = false, ["user"] = JObject.FromObject(defender), ["camp"] = CampApi.Camp(defender) };
        }

        // The attack as the attacker's device saw it: the won gold and oil (as much as the defender has) go over, a won
        // attack takes battle points from the defender, a lost one gives them; the squadron left is the attacker's.
        JObject AttackFinish(Player attacker, JObject posted)
        {
            Player defender = users.Find((int)posted["defender"]);
            Attack attack = new Attack
            {
                attacker = attacker.id, defender = defender.id, win = (int)posted["win"], gold = defender.gold, oil = defender.oil,
                won_gold = Math.Min((int)posted["won_gold"], defender.gold), won_oil = Math.Min((int)posted["won_oil"], defender.oil),
                events = posted["events"].ToObject<List<Attack.Event>>()
            };
            Add(attack);
            defender.gold -= attack.won_gold;
            defender.oil -= attack.won_oil;
            attacker.Credit("gold", attack.won_gold);
            attacker.Credit("oil", attack.won_oil);
            int points = attack.win == 1 ? BattlePoints : -BattlePoints;
            attacker.battlepoints = Math.Max(0, attacker.battlepoints + points);
            defender.battlepoints = Math.Max(0, defender.battlepoints - points);
            attacker.squadron = posted["squadron"].ToObject<List<JObject>>();
            mails.Add(defender, new Player.Mail
            {
                subject = attacker.username + " attacked your camp: " + attack.won_gold + " gold and " + attack.won_oil + " oil lost",
                data = attack.id.ToString(CultureInfo.InvariantCulture)
            });
            return new JObject { ["error"] = false, ["user"] = JObject.FromObject(attacker), ["won_gold"] = attack.won_gold, ["won_oil"] = attack.won_oil };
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
                ["error"] = false, ["defender"] = JObject.FromObject(defender), ["attack"] = reply, ["camp"] = CampApi.Camp(defender)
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
