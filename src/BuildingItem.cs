/*
 * Holds one building's record as read from a JSON node, in a form that
 * BuildingModel.FromBuildingItem copies into a scene component. FromJson reads each scalar key and
 * parses the three enum-valued keys by member name. It converts the start date through
 * ServerCaller.ParseDate and builds the training queue by passing each element of the "queue"
 * array to HangarTrainingQueue.FromJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SimpleJSONOld;

// use it as a class for your items
public class BuildingItem
{
    // first a list of the available properties
    public enum status { Ghost, Building, Upgrading, Mining, Constructing, Demolishing }
    public enum types { None, Tree, GoldMine, OilWell, GoldStorage, OilStorage, Hangar, AirField, MainBuilding, WorkHouse, Cannon, Tank, Armery }
    public enum prizeType { diamonds, gold, oil}

    // then a list of the member fields
    public int id { get; set; }
    public int camp { get; set; }
    public types type { get; set; }
    public status state { get; set; }
    public DateTime state_start { get; set; }
    /// <summary>
    /// BuildingModel copies this into StateEndInSeconds and uses it as a duration in seconds
    /// counted from state_start, not as a timestamp.
    /// </summary>
    public int state_end { get; set; }
    public int x { get; set; }
    public int y { get; set; }
    public int level { get; set; }
    public bool flipped { get; set; }

    public int prize { get; set; }
    public int health { get; set; }
    public prizeType prizetype { get; set; }

    public List<HangarTrainingQueue> queue { get; set; }

    // then a static method to return an instance from a JSON string
    public static BuildingItem FromJson(JSONNode json)
    {
        var retVal = new BuildingItem();

        // and basic types
        retVal.id = json["id"].AsInt;
        retVal.camp = json["camp"].AsInt;
        // Enum.Parse needs the exact member name and throws on an empty or unknown string, so one
        // bad type, state or prizetype value aborts the whole parse.
        retVal.type = (types)Enum.Parse(typeof(types), json["type"].Value);
        retVal.state = (status)Enum.Parse(typeof(status), json["state"].Value);
        retVal.state_start = ServerCaller.ParseDate(json["state_start"].Value);
        retVal.state_end = json["state_end"].AsInt;
        retVal.level = json["level"].AsInt;
        retVal.x = json["x"].AsInt;
        retVal.y = json["y"].AsInt;
        retVal.flipped = json["flipped"].AsBool;
        retVal.prize = json["prize"].AsInt;
        retVal.prizetype = (prizeType)Enum.Parse(typeof(prizeType), json["prizetype"].Value);
        retVal.health = json["health"].AsInt;

        // instantiate the list
        retVal.queue = new List<HangarTrainingQueue>();
        var arr = json["queue"].AsArray;
        for (int i = 0; i < arr.Count; i++)
        {
            retVal.queue.Add(HangarTrainingQueue.FromJson(arr[i]));
        }

        return retVal;
    }
}
