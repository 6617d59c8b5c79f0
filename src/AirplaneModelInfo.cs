/// <summary>
/// Holds an airplane model's stats as integer and enum arrays read from one JSON object. FromJson
/// fills the integer arrays through getIntArray, then reads shootformations and planetype the same
/// way and casts each integer to its enum. A field whose JSON value is the quoted text null stays a
/// null array rather than an empty one, so callers must check for null before indexing.
/// </summary>
public class AirplaneModelInfo
{
    public int[] attack;
    public PlaneProperties.ShootFormations[] shootformations;
    public PlaneType[] planetype;
	public int[] requiredmain;
	public int[] price;
	public int[] health;
	public int[] buildtime;
	public int[] space;
	public int[] upgradeprice;
	public int[] upgradetime;

    private static int[] getIntArray(SimpleJSONOld.JSONNode json, string name){
        int[] value = null;
        // Only the serialized form "null" in quotes counts as absent; an empty JSON array gives a
        // zero-length array, not null.
        if (json[name].ToString() != "\"null\""){
            value = new int[json[name].AsArray.Count];
            var jarray = json[name].AsArray;
            for(int i =0; i < jarray.Count; i++ ) {
                value[i] = jarray[i].AsInt;
            }
        }
        return value;
    }

    public static AirplaneModelInfo FromJson(SimpleJSONOld.JSONNode json)
    {
        AirplaneModelInfo info = new AirplaneModelInfo()
        {
            attack = getIntArray(json, "attack"),
            requiredmain = getIntArray(json, "requiredmain"),
            price = getIntArray(json, "price"),
            health = getIntArray(json, "health"),
            buildtime = getIntArray(json, "buildtime"),
            space = getIntArray(json, "space"),
            upgradeprice = getIntArray(json, "upgradeprice"),
            upgradetime = getIntArray(json, "upgradetime")
        };

        int[] formations = getIntArray(json, "shootformations");
        if (formations != null){
            info.shootformations = new PlaneProperties.ShootFormations[formations.Length];
            for(int i = 0; i < formations.Length; i++ ) {
                // The integers are cast directly, so the JSON must hold the enum's underlying
                // numbers; no range check is made.
                info.shootformations[i] = (PlaneProperties.ShootFormations)formations[i];
            }
        }

        int[] types = getIntArray(json, "planetype");
        if (types != null){
            info.planetype = new PlaneType[types.Length];
            for(int i = 0; i < types.Length; i++ ) {
                info.planetype[i] = (PlaneType)types[i];
            }
        }

        return info;
    }

}
