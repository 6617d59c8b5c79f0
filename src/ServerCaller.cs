using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSONOld;
using UnityEngine;

/// <summary>
/// The game's link to its server: starts one ServerCall for each request and holds what the server
/// tells at the start (its clock and the building, airplane and seaplane tables).
/// </summary>
public class ServerCaller : MonoBehaviour
{
    /// <summary>
    /// Made on first use when no scene holds one, and kept across scenes.
    /// </summary>
    public static ServerCaller Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<ServerCaller>();
                if (_Instance == null)
                {
                    _Instance = new GameObject("ServerCaller").AddComponent<ServerCaller>();
                    DontDestroyOnLoad(_Instance.gameObject);
                }
            }
            return _Instance;
        }
    }
    private static ServerCaller _Instance;

    // The one date format of the server's JSON, in UTC, e.g. "2018-03-01T14:05:09".
    private const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss";

    /// <summary>
    /// The query of the next call, e.g. "?user=12". It is added to that call's URL only, then
    /// cleared.
    /// </summary>
    public string AppendToUrl = "";

    public Dictionary<BuildingItem.types, BuildingModelInfo> buildingData;
    public AirplaneModelInfo airplaneInfo;
    public AirplaneModelInfo seaplaneInfo;

    // Seconds that the server's clock is ahead of the device's.
    private int TimeDiff;

    /// <summary>
    /// Keeps the reply of NetworkAdapter.GetServerInfo.
    /// </summary>
    public void SetServerInfo(ServerInfoRequest info)
    {
        TimeDiff = info.timeDiff;
        buildingData = info.buildingData;
        airplaneInfo = info.airplaneInfo;
        seaplaneInfo = info.seaplaneInfo;
    }

    /// <summary>
    /// Now by the server's clock.
    /// </summary>
    public DateTime GetNow()
    {
        return DateTime.UtcNow.AddSeconds(TimeDiff);
    }

    public ServerCall Get(string url)
    {
        ServerCall call = NewCall();
        call.Get(url + TakeAppendToUrl());
        return call;
    }

    public ServerCall Post(string url, JSONNode json)
    {
        ServerCall call = NewCall();
        call.Post(url + TakeAppendToUrl(), json);
        return call;
    }

    /// <summary>
    /// Each call gets its own object, kept across scene loads so that its reply still arrives;
    /// ServerCall destroys it once it has reported.
    /// </summary>
    private ServerCall NewCall()
    {
        GameObject callObject = new GameObject("ServerCall");
        DontDestroyOnLoad(callObject);
        return callObject.AddComponent<ServerCall>();
    }

    private string TakeAppendToUrl()
    {
        string query = AppendToUrl;
        AppendToUrl = "";
        return query;
    }

    /// <summary>
    /// An empty or unreadable date (a missing key) gives DateTime.MinValue, the game's "no date".
    /// </summary>
    public static DateTime ParseDate(string date)
    {
        DateTime result;
        if (!DateTime.TryParseExact(date, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
        {
            return DateTime.MinValue;
        }
        return result;
    }

    public static string DateToString(DateTime date)
    {
        return date.ToString(DateFormat, CultureInfo.InvariantCulture);
    }
}
