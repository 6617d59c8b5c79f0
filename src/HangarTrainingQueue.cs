/*
 * One batch of planes in training: its type and rank, how many remain, when the current plane
 * began and how long each takes. It is built either locally for a single plane or from a server
 * JSON node. Both paths look up space in the per-rank tables, and ToJson writes every field except
 * space.
 */
using System;

public class HangarTrainingQueue
{
    public int id;

    public int user;
    public int building;
    public MultiplayerAirplaneType airplanetype;
    public int rank;
    public int amount;
    public DateTime beginTime;
    public int secondsPerPlane;

    /// <summary>
    /// Slots one plane takes; FromJson leaves it 0 for types other than Airplane and Seaplane,
    /// while the local constructor starts it at 1.
    /// </summary>
    public int space; // not in json, calculated

	private HangarTrainingQueue()
    {
    }
    public HangarTrainingQueue(int building, MultiplayerAirplaneType airplaneType, int rank) : this()
    {
        user = UserManager.Instance.User.Id;
        this.building = building;
        airplanetype = airplaneType;
        this.rank = rank;
        amount = 1;
        beginTime = ServerCaller.Instance.GetNow();
        // For other types space stays 1 and secondsPerPlane stays 0.
        space = 1;
        if(airplanetype == MultiplayerAirplaneType.Airplane)
        {
            secondsPerPlane = ServerCaller.Instance.airplaneInfo.buildtime[rank - 1];
            space = ServerCaller.Instance.airplaneInfo.space[rank - 1];

        }
        else if(airplanetype == MultiplayerAirplaneType.Seaplane)
        {
            secondsPerPlane = ServerCaller.Instance.seaplaneInfo.buildtime[rank - 1];
            space = ServerCaller.Instance.seaplaneInfo.space[rank - 1];
        }
    }

    /// <summary>
    /// Free squadron slots divided by space, floored: a capacity of 20, 14 planes in the squadron
    /// and space 4 give floor(6/4) = 1; a full squadron gives 0.
    /// </summary>
    public int AmountThatFitInSquadron()
    {
        return (int)Math.Floor((double)(UserManager.Instance.User.MaxPlanesCapacity - SquadronManager.Instance.GetAmountInSquadron()) / (double)space);
    }

	public static HangarTrainingQueue FromJson(SimpleJSONOld.JSONNode json)
	{
        var queue = new HangarTrainingQueue();
        queue.id = json["id"].AsInt;
        queue.user = json["user"].AsInt;
        queue.building = json["building"].AsInt;
        queue.rank = json["rank"].AsInt;
        queue.airplanetype = (MultiplayerAirplaneType)json["airplanetype"].AsInt;
        queue.amount = json["amount"].AsInt;
        queue.secondsPerPlane = json["secondsPerPlane"].AsInt;
        // The begin time key is lowercase begintime, the same key ToJson writes.
        queue.beginTime = ServerCaller.ParseDate(json["begintime"].Value);
        if (queue.airplanetype == MultiplayerAirplaneType.Airplane)
        {
            queue.space = ServerCaller.Instance.airplaneInfo.space[queue.rank - 1];
        }
        else if (queue.airplanetype == MultiplayerAirplaneType.Seaplane)
        {
            queue.space = ServerCaller.Instance.seaplaneInfo.space[queue.rank - 1];
        }
        return queue;
	}

    public SimpleJSONOld.JSONNode ToJson()
    {
        // Every value goes out as a string.
        return new SimpleJSONOld.JSONObject
        {
            ["airplanetype"] = ((int)airplanetype).ToString(),
            ["begintime"] = ServerCaller.DateToString(beginTime),
            ["id"] = id.ToString(),
            ["user"] = user.ToString(),
            ["building"] = building.ToString(),
            ["rank"] = rank.ToString(),
            ["amount"] = amount.ToString(),
            ["secondsPerPlane"] = secondsPerPlane.ToString()
        };
    }
}
