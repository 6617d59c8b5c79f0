/*
 * Builds the static settings of one building type from a SimpleJSON node through FromJson, which
 * copies each JSON array of integers into a matching int array. Optional arrays are skipped when
 * their node reads as the quoted text "null", so those fields stay null and readers must check
 * before indexing. The price array and the two scalar fields are always assigned.
 */
using SimpleJSONOld;

/// <summary>
/// Holds parallel integer tables for one building type, each read element by element from the JSON,
/// plus the currency its price is paid in.
/// </summary>
public class BuildingModelInfo {
    public int[] buildTime;
    /// <summary>
    /// The initializer value only survives on instances made with new directly, because FromJson
    /// always overwrites this field.
    /// </summary>
    public int diamondPerSecondUpgrade = 600;
    public int[] price;
    public int[] damagepersecond;
    public int[] maxAmountToMine;
    public int[] productionEachHour;
    public int[] maxHealth;
    public int[] maxAllowedPerLevel;
    public int[] requiredLevelToUpgrade;
    public Currency currency;

    /// <summary>
    /// The declaration order fixes the integers read from the JSON: 0 is Gold, 1 is Oil, 2 is
    /// Diamonds.
    /// </summary>
    public enum Currency {
        Gold,
        Oil,
        Diamonds
    }

    /// <summary>
    /// Returns a new instance for each call; it writes no shared state.
    /// </summary>
    public static BuildingModelInfo FromJson(JSONNode json) {
        BuildingModelInfo BuildingModelInfo = new BuildingModelInfo();

        // ToString keeps JSON quoting, so a string value null prints as "null" with its quotes,
        // and only that exact text skips the array and leaves the field null.
        if (json["buildTime"].ToString() != "\"null\"") {
            JSONArray BuildTime = json["buildTime"].AsArray;
            BuildingModelInfo.buildTime = new int[BuildTime.Count];
            for (int i = 0; i < BuildTime.Count; i++)
                BuildingModelInfo.buildTime[i] = BuildTime[i].AsInt;
        }

        // The price key has no "null" guard, so every building JSON must supply it as an array.
        JSONArray Price = json["price"].AsArray;
        BuildingModelInfo.price = new int[Price.Count];
        for (int i = 0; i < Price.Count; i++)
            BuildingModelInfo.price[i] = Price[i].AsInt;

        // When the lookup compares equal to null, 0 is stored rather than the 600 initializer.
        BuildingModelInfo.diamondPerSecondUpgrade = json["diamondPerSecondUpgrade"] != null ? json["diamondPerSecondUpgrade"].AsInt : 0;

        if (json["maxAmountToMine"].ToString() != "\"null\"") {
            JSONArray MaxAmountToMine = json["maxAmountToMine"].AsArray;
            BuildingModelInfo.maxAmountToMine = new int[MaxAmountToMine.Count];
            for (int i = 0; i < MaxAmountToMine.Count; i++)
                BuildingModelInfo.maxAmountToMine[i] = MaxAmountToMine[i].AsInt;
        }

        if (json["damagepersecond"].ToString() != "\"null\"") {
            JSONArray DamagePerSecond = json["damagepersecond"].AsArray;
            BuildingModelInfo.damagepersecond = new int[DamagePerSecond.Count];
            for (int i = 0; i < DamagePerSecond.Count; i++)
                BuildingModelInfo.damagepersecond[i] = DamagePerSecond[i].AsInt;
        }

        if (json["productionEachHour"].ToString() != "\"null\"") {
            JSONArray ProductionEachHour = json["productionEachHour"].AsArray;
            BuildingModelInfo.productionEachHour = new int[ProductionEachHour.Count];
            for (int i = 0; i < ProductionEachHour.Count; i++)
                BuildingModelInfo.productionEachHour[i] = ProductionEachHour[i].AsInt;
        }
            
        if (json["maxHealth"].ToString() != "\"null\"") {
            JSONArray MaxHealth = json["maxHealth"].AsArray;
            BuildingModelInfo.maxHealth = new int[MaxHealth.Count];
            for (int i = 0; i < MaxHealth.Count; i++)
                BuildingModelInfo.maxHealth[i] = MaxHealth[i].AsInt;
        }

        // The JSON key maxLevel fills maxAllowedPerLevel; the names differ, so renaming either
        // side breaks the mapping.
        if (json["maxLevel"].ToString() != "\"null\"") {
            JSONArray maxAllowed = json["maxLevel"].AsArray;
            BuildingModelInfo.maxAllowedPerLevel = new int[maxAllowed.Count];
            for (int i = 0; i < maxAllowed.Count; i++)
                BuildingModelInfo.maxAllowedPerLevel[i] = maxAllowed[i].AsInt;
        }

        if (json["requiredLevelToUpgrade"].ToString() != "\"null\"") {
            JSONArray requiredLevelToUpgrade = json["requiredLevelToUpgrade"].AsArray;
            BuildingModelInfo.requiredLevelToUpgrade = new int[requiredLevelToUpgrade.Count];
            for (int i = 0; i < requiredLevelToUpgrade.Count; i++)
                BuildingModelInfo.requiredLevelToUpgrade[i] = requiredLevelToUpgrade[i].AsInt;
        }

        // The integer is cast straight to the enum, so "currency": 2 gives Diamonds; the cast does
        // not check range, so a value such as 5 gives an undefined Currency.
        BuildingModelInfo.currency = json["currency"] != null ? (Currency)json["currency"].AsInt : Currency.Gold;

        return BuildingModelInfo;
    }
}
