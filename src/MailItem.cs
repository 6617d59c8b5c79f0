/*
 * Holds one mail message read from a server JSON node. FromJson copies each field by its key. It
 * reads the numbers and the unread flag through the node's As accessors, and it parses the
 * datetime string with ServerCaller.ParseDate.
 */
using System;
using MiniJSON;
using SimpleJSONOld;
using UnityEngine;

public class MailItem
{
    public int id { get; set; }
    public int user { get; set; }
    public string subject { get; set; }
    public int type { get; set; }
    public string data { get; set; }
    public DateTime datetime { get; set; }
    public bool unread { get; set; }

    public static MailItem FromJson(JSONNode json)
    {
        return new MailItem
        {
            id = json["id"].AsInt,
            user = json["user"].AsInt,
            subject = json["subject"],
            type = json["type"].AsInt,
            data = json["data"],
            datetime = ServerCaller.ParseDate(json["datetime"].Value),
            unread = json["unread"].AsBool,
        };
    }
}
