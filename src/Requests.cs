/*
 * Turns JSON server responses into typed result objects, one class per kind of call, each built by
 * a static FromJson. Most parsers read the error flag first and then fill either message or the
 * payload fields, so callers must check error before trusting any payload value. Nested
 * collections are built by handing each array element to the item type's own FromJson, in array
 * order. Date strings go through ServerCaller.ParseDate. HighScoreItem and PurchasedPlaneItem can
 * also go back to JSON through ToJson, which writes numbers as invariant-culture strings.
 */
using System;
using System.Collections.Generic;
using SimpleJSONOld;
using Newtonsoft.Json;
using System.Globalization;

/// <summary>
/// Snapshot of a player's account. On success every property is read from the JSON key with the
/// same name. On error only message is set, so all numbers stay 0, the dates stay default and
/// purchasedPlanes stays null.
/// </summary>
public class UserRequest
{
    /// <summary>
    /// error decides which branch FromJson takes, so message and the account properties are never
    /// filled by the same parse.
    /// </summary>
    public bool error;
    public string message;
    
    public int id { get; set; }
    public string username { get; set; }
    public string password { get; set; }
    public int camp { get; set; }
    public int xp { get; set; }
    public DateTime lastlogin { get; set; }
    public int battlepoints { get; set; }
    public int gold { get; set; }
    public int max_gold { get; set; }
    public int oil { get; set; }
    public int max_oil { get; set; }
    public DateTime shield { get; set; }
    public string deviceid { get; set; }
    public string fbid { get; set; }
    public string appleid { get; set; }
    public string googleid { get; set; }
    public string amazonid { get; set; }
    public int money { get; set; }
    public int progress_state { get; set; }
    public int avatar { get; set; }
    public int plane_type { get; set; }
    public int max_level { get; set; }
    public int status { get; set; }
    public int KilledAirplanes { get; set; }
    public int KilledCannons { get; set; }
    public int KilledBalloons { get; set; }
    public int diamonds { get; set; }
    public DateTime version { get; set; }
    public int maxPlanes { get; set; }
    public int amountOfPlanes { get; set; }
    public int amountOfFuturePlanes { get; set; }
    public int amountOfWorkers { get; set; }
    public int unreadMessages { get; set; }
    public List<PurchasedPlaneItem> purchasedPlanes { get; set; }
    public int multiplayer_progress_state { get; set; }
    public int planerank { get; set; }
    public int seaplanerank { get; set; }
    public DateTime planebegin { get; set; }
    public DateTime seaplanebegin { get; set; }
    
    public static UserRequest FromJson(JSONNode json)
    {
        UserRequest ur = new UserRequest();
        ur.error = json["error"].AsBool;
        if (ur.error)
        {
            ur.message = json["message"];
        }
        else
        {
            ur.id = json["id"].AsInt;
            ur.username = json["username"].Value;
            ur.password = json["password"].Value;
            ur.camp = json["camp"].AsInt;
            ur.xp = json["xp"].AsInt;
            // Date fields are read as raw strings through .Value and converted by
            // ServerCaller.ParseDate rather than by a JSON accessor; the same applies to shield,
            // version, planebegin and seaplanebegin below.
            ur.lastlogin = ServerCaller.ParseDate(json["lastlogin"].Value);
            ur.battlepoints = json["battlepoints"].AsInt;
            ur.gold = json["gold"].AsInt;
            ur.max_gold = json["max_gold"].AsInt;
            ur.oil = json["oil"].AsInt;
            ur.max_oil = json["max_oil"].AsInt;
            ur.shield = ServerCaller.ParseDate(json["shield"].Value);
            ur.deviceid = json["deviceid"].Value;
            ur.fbid = json["fbid"].Value;
            ur.appleid = json["appleid"].Value;
            ur.googleid = json["googleid"].Value;
            ur.amazonid = json["amazonid"].Value;
            ur.money = json["money"].AsInt;
            ur.progress_state = json["progress_state"].AsInt;
            ur.avatar = json["avatar"].AsInt;
            ur.plane_type = json["plane_type"].AsInt;
            ur.max_level = json["max_level"].AsInt;
            ur.status = json["status"].AsInt;
            ur.KilledAirplanes = json["KilledAirplanes"].AsInt;
            ur.KilledCannons = json["KilledCannons"].AsInt;
            ur.KilledBalloons = json["KilledBalloons"].AsInt;
            ur.diamonds = json["diamonds"].AsInt;
            ur.version = ServerCaller.ParseDate(json["version"].Value);
            ur.maxPlanes = json["maxPlanes"].AsInt;
            ur.amountOfPlanes = json["amountOfPlanes"].AsInt;
            ur.amountOfFuturePlanes = json["amountOfFuturePlanes"].AsInt;
            ur.amountOfWorkers = json["amountOfWorkers"].AsInt;
            ur.unreadMessages = json["unreadMessages"].AsInt;
            // The list is created before the loop, so a successful response with an empty array
            // yields an empty list rather than null. Each element becomes one PurchasedPlaneItem,
            // kept in array order.
            ur.purchasedPlanes = new List<PurchasedPlaneItem>();
            JSONArray arr = json["purchasedPlanes"].AsArray;
            for (int i = 0; i < arr.Count; i++)
            {
                ur.purchasedPlanes.Add(PurchasedPlaneItem.FromJson(arr[i]));
            }
            ur.multiplayer_progress_state = json["multiplayer_progress_state"].AsInt;
            ur.planerank = json["planerank"].AsInt;
            ur.seaplanerank = json["seaplanerank"].AsInt;
            ur.planebegin = ServerCaller.ParseDate(json["planebegin"].Value);
            ur.seaplanebegin = ServerCaller.ParseDate(json["seaplanebegin"].Value);
        }
        return ur;
    }
}

/// <summary>
/// A level/score pair that round-trips through JSON: FromJson reads the two integers, and ToJson
/// writes them back under the same keys.
/// </summary>
public class HighScoreItem
{
    public int level { get; set; }
    public int score { get; set; }

    /// <summary>
    /// The parameterless constructor is what the object initializer in FromJson uses.
    /// </summary>
    public HighScoreItem()
    {
    }

    public HighScoreItem(int level, int score)
    {
        this.level = level;
        this.score = score;
    }

    public static HighScoreItem FromJson(JSONNode json)
    {
        return new HighScoreItem
            {
               level = json["level"].AsInt,
               score = json["score"].AsInt
            };
    }
    
    public JSONNode ToJson()
    {
        JSONObject json = new JSONObject();
        // Both numbers are stored as invariant-culture strings, so the text written does not
        // depend on the device's culture settings.
        json["level"] = level.ToString(CultureInfo.InvariantCulture);
        json["score"] = score.ToString(CultureInfo.InvariantCulture);
        return json;
    }
}

/// <summary>
/// A camp as returned by the server: its id, the user value, and the buildings and squadrons it
/// holds, filled only on success.
/// </summary>
public class CampRequest
{
    public bool error;
    public string message;

    public int id { get; set; }
    public int user { get; set; }
    public List<BuildingItem> buildings { get; set; }
    public List<SquadronItem> squadrons { get; set; }
    
    public static CampRequest FromJson(JSONNode json)
    {
        CampRequest cr = new CampRequest();
        cr.error = json["error"].AsBool;
        if (cr.error)
        {
            cr.message = json["message"];
        }
        else
        {
            cr.id = json["id"].AsInt;
            cr.user = json["user"].AsInt;
            cr.buildings = new List<BuildingItem>();
            // Buildings come from the JSON key "objects" and squadrons from "squadron", not from
            // keys that match the property names.
            JSONArray arr = json["objects"].AsArray;
            for (int i = 0; i < arr.Count; i++)
            {
                cr.buildings.Add(BuildingItem.FromJson(arr[i]));
            }

            cr.squadrons = new List<SquadronItem>();
            // arr is reused for the second array. Both lists start empty and get one item per
            // element, in order, so an empty array leaves an empty list.
            arr = json["squadron"].AsArray;
            for (int i = 0; i < arr.Count; i++)
            {
                cr.squadrons.Add(SquadronItem.FromJson(arr[i]));
            }
        }
        return cr;
    }
}

/// <summary>
/// One purchased airplane with its repair timing and stat values. FromJson and ToJson do not cover
/// the same set of keys.
/// </summary>
public class PurchasedPlaneItem
{
    public int user { get; set; }
    public int type { get; set; }
    public bool bought { get; set; }
    public DateTime done_repair { get; set; }
    public double time_left { get; set; }
    public bool repairing { get; set; }
    public int FireSize { get; set; }
    public int FireFormation { get; set; }
    public int Defense { get; set; }
    public int Speed { get; set; }
    public int Health { get; set; }
    public int Invisible { get; set; }
    public int Bombs { get; set; }
    public int SpreadFire { get; set; }
    public int Agility { get; set; }

    public static PurchasedPlaneItem FromJson(JSONNode json)
    {
        PurchasedPlaneItem item = new PurchasedPlaneItem();
        item.user = json["user"].AsInt;
        item.type = json["type"].AsInt;
        item.bought = json["bought"].AsBool;
        // time_left must be read before done_repair, because done_repair is derived from it as
        // seconds from the local UTC clock at parse time. For example, time_left 90 parsed at
        // 12:00:00 UTC gives done_repair 12:01:30 UTC. A second parse of the same JSON later gives
        // a later done_repair.
        item.time_left = json["time_left"].AsDouble;
        item.done_repair = DateTime.UtcNow.AddSeconds(item.time_left);
        item.repairing = json["repairing"].AsBool;
        item.FireSize = json["FireSize"].AsInt;
        item.FireFormation = json["FireFormation"].AsInt;
        item.Defense = json["Defense"].AsInt;
        item.Health = json["Health"].AsInt;
        item.Invisible = json["Invisible"].AsInt;
        item.Bombs = json["Bombs"].AsInt;
        item.SpreadFire = json["SpreadFire"].AsInt;
        item.Agility = json["Agility"].AsInt;
        item.Speed = json["Speed"].AsInt;
        return item;
    }

    /// <summary>
    /// Builds the outgoing form of the plane. user and done_repair are not written. last_repair is
    /// always the formatted DateTime.MinValue. The booleans use bool.ToString, so they appear as
    /// "True" or "False".
    /// </summary>
    public JSONNode ToJson()
    {
        JSONObject node = new JSONObject();
        node["type"] = type.ToString(CultureInfo.InvariantCulture);
        node["bought"] = bought.ToString();
        node["last_repair"] =
            ServerCaller.DateToString(DateTime.MinValue);
        // time_left is a double, so invariant culture keeps a point as the decimal separator: 1.5
        // is written "1.5" even where the device culture would use "1,5".
        node["time_left"] = time_left.ToString(CultureInfo.InvariantCulture);
        node["repairing"] = repairing.ToString();
        node["FireSize"] = FireSize.ToString(CultureInfo.InvariantCulture);
        node["FireFormation"] = FireFormation.ToString(CultureInfo.InvariantCulture);
        node["Defense"] = Defense.ToString(CultureInfo.InvariantCulture);
        node["Health"] = Health.ToString(CultureInfo.InvariantCulture);
        node["Invisible"] = Invisible.ToString(CultureInfo.InvariantCulture);
        node["Bombs"] = Bombs.ToString(CultureInfo.InvariantCulture);
        node["SpreadFire"] = SpreadFire.ToString(CultureInfo.InvariantCulture);
        node["Agility"] = Agility.ToString(CultureInfo.InvariantCulture);
        node["Speed"] = Speed.ToString(CultureInfo.InvariantCulture);
        return node;
    }
}

/// <summary>
/// Result of an upgrade call: updated gold, oil and diamond totals, plus the new state_start date
/// and the state_end value, filled only on success.
/// </summary>
public class UpgradeRequest
{
    public bool error;
    public string message;

    public int gold;
    public int oil;
    public int diamonds;
    public DateTime state_start;
    /// <summary>
    /// state_end is read as a plain integer, while state_start is parsed as a date; the code keeps
    /// them as separate values.
    /// </summary>
    public int state_end;

    public static UpgradeRequest FromJson(JSONNode json)
    {
        UpgradeRequest ur = new UpgradeRequest();
        ur.error = json["error"].AsBool;
        if (ur.error)
        {
            ur.message = json["message"];
        }
        else
        {
            ur.gold = json["gold"].AsInt;
            ur.oil = json["oil"].AsInt;
            ur.diamonds = json["diamonds"].AsInt;
            ur.state_start = ServerCaller.ParseDate(json["state_start"].Value);
            ur.state_end = json["state_end"].AsInt;
        }
        return ur;
    }
}

/// <summary>
/// Carries only the outcome of the call. A successful response leaves message null, because message
/// is assigned only in the error branch.
/// </summary>
public class ConstructRequest
{
    public bool error;
    public string message;

    public static ConstructRequest FromJson(JSONNode json)
    {
        ConstructRequest cr = new ConstructRequest();
        cr.error = json["error"].AsBool;
        if (cr.error)
        {
            cr.message = json["message"];
        }
        return cr;
    }
}

/// <summary>
/// Resource totals after an exchange. On success FromJson reads gold, oil and diamonds.
/// </summary>
public class ExchangeRequest
{
    public bool error;
    public string message;

    public int gold;
    public int oil;
    public int diamonds;
    public DateTime state_start;
    public int state_end;

    public static ExchangeRequest FromJson(JSONNode json)
    {
        ExchangeRequest er = new ExchangeRequest();
        er.error = json["error"].AsBool;
        if (er.error)
        {
            er.message = json["message"];
        }
        else
        {
            er.gold = json["gold"].AsInt;
            er.oil = json["oil"].AsInt;
            er.diamonds = json["diamonds"].AsInt;
        }
        return er;
    }
}

/// <summary>
/// Resource totals after a gather call, plus a new state_start date, read only when error is false.
/// </summary>
public class GatherRequest
{
    public bool error;
    public string message;

    public int gold;
    public int oil;
    public DateTime state_start;

    public static GatherRequest FromJson(JSONNode json)
    {
        GatherRequest gr = new GatherRequest();
        gr.error = json["error"].AsBool;
        if (gr.error)
        {
            gr.message = json["message"];
        }
        else
        {
            gr.gold = json["gold"].AsInt;
            gr.oil = json["oil"].AsInt;
            gr.state_start = ServerCaller.ParseDate(json["state_start"].Value);
        }
        return gr;
    }
}

/// <summary>
/// Result of a build call: the buildingid value, the resource totals and the timer fields, all
/// filled only on success.
/// </summary>
public class BuildRequest
{
    public bool error;
    public string message;

    public int gold;
    public int oil;
    public int diamonds;
    public int buildingid;
    public DateTime state_start;
    public int state_end;

    public static BuildRequest FromJson(JSONNode json)
    {
        BuildRequest br = new BuildRequest();
        br.error = json["error"].AsBool;
        if (br.error)
        {
            br.message = json["message"];
        }
        else
        {
            br.buildingid = json["buildingid"].AsInt;
            br.gold = json["gold"].AsInt;
            br.oil = json["oil"].AsInt;
            br.diamonds = json["diamonds"].AsInt;
            br.state_start = ServerCaller.ParseDate(json["state_start"].Value);
            br.state_end = json["state_end"].AsInt;
        }
        return br;
    }
}

/// <summary>
/// Diamonds left and the new timer values after a speed-up. Gold and oil are not part of this
/// response.
/// </summary>
public class SpeedUpRequest
{
    public bool error;
    public string message;

    public int diamonds;
    public DateTime state_start;
    public int state_end;

    public static SpeedUpRequest FromJson(JSONNode json)
    {
        SpeedUpRequest sur = new SpeedUpRequest();
        sur.error = json["error"].AsBool;
        if (sur.error)
        {
            sur.message = json["message"];
        }
        else
        {
            sur.diamonds = json["diamonds"].AsInt;
            sur.state_start = ServerCaller.ParseDate(json["state_start"].Value);
            sur.state_end = json["state_end"].AsInt;
        }
        return sur;
    }
}

/// <summary>
/// Outcome-only result; on success message stays null.
/// </summary>
public class CancelRequest
{
    public bool error;
    public string message;

    public static CancelRequest FromJson(JSONNode json)
    {
        CancelRequest cr = new CancelRequest();
        cr.error = json["error"].AsBool;
        if (cr.error)
        {
            cr.message = json["message"];
        }
        return cr;
    }
}



/// <summary>
/// Unlike the branch-based parsers above, this parser reads message and diamonds whatever the flag
/// says. A successful response can therefore still carry a message, and an error response still
/// gets a diamonds value.
/// </summary>
public class DiamondRequest
{
    public bool error;
    public string message;

    public int diamonds;

    public static DiamondRequest FromJson(JSONNode json)
    {
        return new DiamondRequest
            {
                error = json["error"].AsBool,
                message = json["message"],
                
                diamonds = json["diamonds"].AsInt
            };
    }
}

/// <summary>
/// Generic outcome holder: the flag and the message, both read regardless of the flag's value.
/// </summary>
public class OkRequest
{
    public bool error;
    public string message;

    public static OkRequest FromJson(JSONNode json)
    {
        return new OkRequest
            {
                error = json["error"].AsBool,
                message = json["message"],
            };
    }
}

/// <summary>
/// Has no error flag, unlike the other parsers here. It reads the "mails" array directly and builds
/// one MailItem per element in order, so an empty array gives an empty list.
/// </summary>
public class MailRequest
{
    public List<MailItem> mails { get; set; }

    public static MailRequest FromJson(JSONNode json)
    {
        MailRequest mr = new MailRequest();
        mr.mails = new List<MailItem>();
        JSONArray arr = json["mails"].AsArray;
        for (int i = 0; i < arr.Count; i++)
        {
            mr.mails.Add(MailItem.FromJson(arr[i]));
        }
        return mr;
    }
}

/// <summary>
/// Static game data sent by the server: a time difference, per-building model data keyed by
/// building type, and airplane and seaplane model data.
/// </summary>
public class ServerInfoRequest
{
    public bool error;
    public string message;

    public int timeDiff;
    public Dictionary<BuildingItem.types, BuildingModelInfo> buildingData;
    public AirplaneModelInfo airplaneInfo;
    public AirplaneModelInfo seaplaneInfo;

    public static ServerInfoRequest FromJson(JSONNode json)
    {
        ServerInfoRequest res = new ServerInfoRequest();
        res.error = json["error"].AsBool;
        if (res.error)
        {
            res.message = json["message"];
        }
        else
        {
            // The field timeDiff comes from the lower-case JSON key "timediff".
            res.timeDiff = json["timediff"].AsInt;
            res.buildingData = new Dictionary<BuildingItem.types, BuildingModelInfo>();
            JSONObject buildings = json["buildingData"].AsObject;
            // Each object key is a numeric string cast to BuildingItem.types; for example, key "3"
            // becomes (types)3, and the cast does not check that the value is a defined member. A
            // non-numeric key makes Convert.ToInt32 throw FormatException. Two keys that convert
            // to the same number, such as "3" and "03", make Dictionary.Add throw.
            foreach (string key in buildings.Keys)
            {
                res.buildingData.Add((BuildingItem.types)Convert.ToInt32(key), BuildingModelInfo.FromJson(buildings[key]));
            }
            // Plane and seaplane data use the same AirplaneModelInfo type and parser, read from
            // separate keys.
            res.airplaneInfo = AirplaneModelInfo.FromJson(json["airplaneInfo"]);
            res.seaplaneInfo = AirplaneModelInfo.FromJson(json["seaplaneInfo"]);
        }

        return res;
    }
}

public class ChangeNameRequest
{
    public bool error;
    public string message;

    public string newName;

    public static ChangeNameRequest FromJson(JSONNode json)
    {
        ChangeNameRequest cnr = new ChangeNameRequest();
        cnr.error = json["error"].AsBool;
        if (cnr.error)
        {
            cnr.message = json["message"];
        }
        else
        {
            // newName is read from the lower-case key "newname" and only on success; after an
            // error it stays null.
            cnr.newName = json["newname"];
        }
        return cnr;
    }
}

/// <summary>
/// Diamond balance after a repair. error, message and diamonds are all read regardless of the flag.
/// </summary>
public class RepairAirplaneRequest
{
    public bool error;
    public string message;
    
    public int diamonds;
    
    public static RepairAirplaneRequest FromJson(JSONNode json)
    {
        return new RepairAirplaneRequest
            {
                error = json["error"].AsBool,
                message = json["message"],
                
                diamonds = json["diamonds"].AsInt               
            };
    }
}

/// <summary>
/// Result of a purchase: the money left and the airplane value, both read regardless of error.
/// </summary>
public class BuyAirplaneRequest
{
    public bool error;
    public string message;
    
    public int money;
    public int airplane;
    
    public static BuyAirplaneRequest FromJson(JSONNode json)
    {
        return new BuyAirplaneRequest
            {
                error = json["error"].AsBool,
                message = json["message"],
                
                money = json["money"].AsInt,
                airplane = json["airplane"].AsInt
            };
    }
}

/// <summary>
/// Result of a finished demolition: new storage caps, XP, diamonds and a prize amount with its
/// type, filled only on success.
/// </summary>
public class DoneDemolishingRequest
{
    public bool error;
    public string message;
    
    public int maxgold;
    public int maxoil;
    public int prize;
    public BuildingItem.prizeType prizetype;
    public int xp;
    public int diamonds;
    
    public static DoneDemolishingRequest FromJson(JSONNode json)
    {
        DoneDemolishingRequest result = new DoneDemolishingRequest();
        result.error = json["error"].AsBool;
        if (result.error)
        {
            result.message = json["message"];
        }
        else
        {
            result.maxgold = json["maxgold"].AsInt;
            result.maxoil = json["maxoil"].AsInt;
            result.xp = json["xp"].AsInt;
            result.diamonds = json["diamonds"].AsInt;
            result.prize = json["prize"].AsInt;
            // Enum.Parse accepts either a member name, matched case-sensitively, or any numeric
            // string for prizetype. A non-numeric value that matches no member, including an empty
            // string, throws ArgumentException, so the whole parse fails.
            result.prizetype = (BuildingItem.prizeType)Enum.Parse(typeof(BuildingItem.prizeType), json["prizetype"].Value);
        }
        return result;
    }
}
