/*
 * Static shared settings and helpers: building the server URL, loading JSON text assets from
 * Resources, converting between world units and raster grid cells, testing rectangle overlap,
 * serializing queues to JSON arrays, and formatting durations. The members are all static, so the
 * component holds no per-instance state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSONOld;

public class MultiplayerSettings : MonoBehaviour {
    public static string Domain = "https://tools.server.example/api";
    public static string Port = "";
    public static bool EverythingFree = false;
    public static bool Everything5Sec = false;
    public static bool DebugBuild = Application.isEditor;
    public static float RasterUnitSize = 0.32f; // unity size for one raster unit.

    public static string GetServerUrl() {
        // The port and its colon are appended only when Port is non-empty; with Port "8080" the
        // result is Domain followed by ":8080".
        return Domain + (Port != "" ? ":" + Port : "");
    }

    public static bool IsDebug() {
        return DebugBuild;
    }

    public static JSONNode LoadJsonFile(string filename) {
        // The asset name gets a "-json" suffix. A missing asset is logged and yields an empty
        // JSONObject, so callers still receive a node.
        TextAsset txt = (TextAsset)Resources.Load(filename + "-json");
        if (txt == null) {
            Debug.Log("File " + filename + "-json not loaded");
            return new JSONObject();
        }

        return JSON.Parse(txt.text);
    }

    #region raster
    public static float RasterToUnit(float n) {
        return n * RasterUnitSize;
    }

    /// <summary>
    /// Index 0 becomes x and index 1 becomes y; z is always 0.
    /// </summary>
    public static Vector3 RasterToUnit(int[] ras) {
        return new Vector3(
            RasterToUnit(ras[0]),
            RasterToUnit(ras[1]),
            0);
    }

    public static int UnitToRaster(float n) {
        // Rounds to the nearest cell: with a size of 0.32, 1.0 / 0.32 = 3.125 gives cell 3.
        return (int)Mathf.Round(n / RasterUnitSize);
    }

    public static int[] UnitToRaster(Vector3 v) {
        return new int[] { UnitToRaster(v.x), UnitToRaster(v.y)};
    }

    public static Vector2 PositionToRaster(Vector2 pos) {
        return new Vector2(MultiplayerSettings.UnitToRaster(pos.x), MultiplayerSettings.UnitToRaster(pos.y));
    }

    /// <summary>
    /// Each array is laid out as x, y, width, height. By default the result is true when the
    /// rectangles overlap with positive area, so {0,0,2,2} and {2,0,2,2} only touch and return
    /// false. With fullCollide it is true only when obj1 lies entirely inside obj2, edges included.
    /// </summary>
    public static bool RasterCollide(int[] obj1, int[] obj2, bool fullCollide = false) {
        if (!fullCollide) {
            if (
                obj1[0] + obj1[2] <= obj2[0] ||
                obj1[0] >= obj2[0] + obj2[2] ||
                obj1[1] + obj1[3] <= obj2[1] ||
                obj1[1] >= obj2[1] + obj2[3]) {
            return false;
        }
        }
        else {
            if (
                obj1[0] < obj2[0] ||
                obj1[0] + obj1[2] > obj2[0] + obj2[2] ||
                obj1[1] < obj2[1] ||
                obj1[1] + obj1[3] > obj2[1] + obj2[3]) {
                return false;
            }
        }

	    return true;
    }
    #endregion

    #region json
    /// <summary>
    /// Each item's own ToJson result is added in list order; an empty list gives an empty array.
    /// </summary>
    public static JSONArray QueueToJson(List<SquadronItem> queue) {
        JSONArray queue_json = new JSONArray();

        foreach (SquadronItem item in queue) {
            queue_json.Add(item.ToJson());
        }
        return queue_json;
    }
    public static JSONArray QueueToJson(List<HangarTrainingQueue> queue) {
        JSONArray queue_json = new JSONArray();

        foreach (HangarTrainingQueue item in queue) {
            queue_json.Add(item.ToJson());
        }
        return queue_json;
    }
    #endregion

    public static string SecondsToTimeString(int seconds) {
        // Negative input is clamped to zero, which shows as "00:00".
        seconds = seconds < 0 ? 0 : seconds;

        int f_sec = seconds % 60;
        int f_min = (int)Math.Floor((seconds % 3600) / 60f);
        int f_hou = (int)Math.Floor(seconds / 3600f);

        string label = "";

        // Hours appear only when nonzero, padded to two digits: 3725 gives "01:02:05", while 125
        // gives "02:05".
        if (f_hou > 0) {
            label += (f_hou.ToString().Length == 1 ? "0" + f_hou.ToString() : f_hou.ToString()) + ":";
        }

        return label + (f_min.ToString().Length == 1 ? "0" + f_min.ToString() : f_min.ToString()) + ":" + (f_sec.ToString().Length == 1 ? "0" + f_sec.ToString() : f_sec.ToString());
    }

    /// <summary>
    /// Builds a compact label that leaves out zero parts: 3725 gives "1h2m5s", 3600 gives "1h", and
    /// 0 gives an empty string.
    /// </summary>
    public static string SecondsToCute(int seconds)
    {
        seconds = seconds < 0 ? 0 : seconds;
        int f_sec = seconds % 60;
        int f_min = (int)Math.Floor((seconds % 3600) / 60f);
        int f_hou = (int)Math.Floor(seconds / 3600f);
        string label = "";
        if (f_sec > 0)
        {
            label = f_sec + "s";
        }
        if (f_min > 0)
        {
            label = f_min + "m" + label;
        }
        if (f_hou > 0)
        {
            label = f_hou + "h" + label;
        }
        return label;
    }
}
