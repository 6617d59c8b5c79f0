/*
 * Parses one attack record from JSON: the attacker and defender ids, the result and resource
 * amounts, a start time converted by ServerCaller.ParseDate, and its list of events, each built by
 * AttackEventItem.FromJson.
 */
using System;
using System.Collections.Generic;

public class AttackItem
{
    public int id{ get; set;}
    public DateTime start  { get; set;}
    public int attacker  { get; set;}
    public int defender  { get; set;}
    public int win  { get; set;}
    public int gold  { get; set;}
    public int oil  { get; set;}
    public int won_gold  { get; set;}
    public int won_oil  { get; set;}

    public List<AttackEventItem > events;

    public static AttackItem FromJson(SimpleJSONOld.JSONNode json)
    {
        AttackItem attackItem = new AttackItem();

        attackItem.id = json["id"].AsInt;
        attackItem.start = ServerCaller.ParseDate(json["start"].Value);
        attackItem.attacker = json["attacker"].AsInt;
        attackItem.defender = json["defender"].AsInt;
        attackItem.win = json["win"].AsInt;
        attackItem.gold = json["gold"].AsInt;
        attackItem.oil = json["oil"].AsInt;
        attackItem.won_gold = json["won_gold"].AsInt;
        attackItem.won_oil = json["won_oil"].AsInt;
        // events is always a list, empty when the JSON array has no entries, so callers can
        // iterate it without a null check.
        attackItem.events = new List<AttackEventItem>();

        SimpleJSONOld.JSONArray list = json["events"].AsArray;
        for(int i = 0; i < list.Count; i++)
        {
            attackItem.events.Add(AttackEventItem.FromJson(list[i]));
        }

        return attackItem;
    }
}
