/*
 * Holds one squadron entry and builds it from a training queue item or from JSON, and writes it
 * back to JSON. Both ways of building it replace the space of airplanes and seaplanes with the
 * per-rank value from ServerCaller's tables. Other types keep the queue item's space, or zero when
 * read from JSON.
 */
using SimpleJSONOld;

public class SquadronItem {
    public int id;
    public int user;
    public int building;
    public MultiplayerAirplaneType airplanetype;
    public int rank;
    public int amount;
    public int space;

    private SquadronItem() { }

    public SquadronItem(HangarTrainingQueue item) {
        id = item.id;
        user = item.user;
        building = item.building;
        airplanetype = item.airplanetype;
        rank = item.rank;
        amount = item.amount;
        space = item.space;

        // Rank counts from 1, so rank 1 reads index 0 of the space table, and the rank has to lie
        // between 1 and the table length.
        if (airplanetype == MultiplayerAirplaneType.Airplane)
            space = ServerCaller.Instance.airplaneInfo.space[rank - 1];
        else if (airplanetype == MultiplayerAirplaneType.Seaplane)
            space = ServerCaller.Instance.seaplaneInfo.space[rank - 1];
    }

    public static SquadronItem FromJson(JSONNode json) {
        SquadronItem squadron = new SquadronItem();

        squadron.id = json["id"].AsInt;
        squadron.user = json["user"].AsInt;
        squadron.building = json["building"].AsInt;
        squadron.rank = json["rank"].AsInt;
        squadron.airplanetype = (MultiplayerAirplaneType)json["airplanetype"].AsInt;
        squadron.amount = json["amount"].AsInt;

        // The JSON's own space field is never read here; space comes only from the table.
        if (squadron.airplanetype == MultiplayerAirplaneType.Airplane)
            squadron.space = ServerCaller.Instance.airplaneInfo.space[squadron.rank - 1];
        else if (squadron.airplanetype == MultiplayerAirplaneType.Seaplane)
            squadron.space = ServerCaller.Instance.seaplaneInfo.space[squadron.rank - 1];

        return squadron;
    }

    public JSONNode ToJson() {
        JSONNode json = new JSONObject();
        // Every value, numbers included, is written as a string, and the type is written as its
        // enum number.
        json["airplanetype"] = ((int)airplanetype).ToString();
        json["id"] = id.ToString();
        json["user"] = user.ToString();
        json["building"] = building.ToString();
        json["rank"] = rank.ToString();
        json["amount"] = amount.ToString();
        json["space"] = space.ToString();
        return json;
    }
}
