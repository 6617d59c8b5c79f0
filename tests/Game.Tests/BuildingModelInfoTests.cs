/*
 * Checks that BuildingModelInfo.FromJson maps a SimpleJSONOld node onto fields, reading maxLevel
 * into maxAllowedPerLevel and currency 1 as Oil, and that the string "null" leaves nullable fields
 * unset.
 */
using SimpleJSONOld;
using Xunit;

public class BuildingModelInfoTests
{
    [Fact]
    public void FieldsTheServerSendsAsNullStayUnset()
    {
        // The nulls are quoted strings, not JSON null literals.
        var info = BuildingModelInfo.FromJson(JSON.Parse(
            "{ \"currency\": 1, \"price\": [150, 600], \"buildTime\": [60, 600], \"maxLevel\": [1, 2]," +
            " \"damagepersecond\": \"null\", \"maxHealth\": \"null\" }"));
        Assert.Equal(BuildingModelInfo.Currency.Oil, info.currency);
        Assert.Equal(new[] { 150, 600 }, info.price);
        Assert.Equal(new[] { 60, 600 }, info.buildTime);
        Assert.Equal(new[] { 1, 2 }, info.maxAllowedPerLevel);
        Assert.Null(info.damagepersecond);
        Assert.Null(info.maxHealth);
        // diamondPerSecondUpgrade is absent from the input, so it keeps its default of 0.
        Assert.Equal(0, info.diamondPerSecondUpgrade);
    }
}
