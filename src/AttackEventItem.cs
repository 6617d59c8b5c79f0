/// <summary>
/// Describes one event of an attack, read field by field from JSON by FromJson; id, attack and type
/// are integers, seconds and the x and y position are doubles, and data stays raw text.
/// </summary>
public class AttackEventItem
{
    public int id { get; set; }
    public int attack { get; set;}
    public double seconds { get; set;}
    public int type { get; set;}
    public double x { get; set;}
    public double y { get; set;}
    public string data { get; set; }

    public static AttackEventItem FromJson(SimpleJSONOld.JSONNode json)
    {
        return new AttackEventItem()
        {
            id = json["id"].AsInt,
            attack = json["attack"].AsInt,
            seconds = json["seconds"].AsDouble,
            type = json["type"].AsInt,
            x = json["x"].AsDouble,
            y = json["y"].AsDouble,
            data = json["data"]
        };
    }
}
