/*
 * Loads one level's definition from a JSON text resource and exposes its fields through getters.
 * Every constructor goes through Init, which loads synchronously and raises LevelDataLoaded before
 * the constructor returns. So only the constructor that takes a handler subscribes in time to hear
 * that event. If the resource is missing, an empty JSON object takes the place of the parsed data.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelData {
	public delegate void OnLevelDataLoadedEventHandler (LevelData data);
	public event OnLevelDataLoadedEventHandler LevelDataLoaded;
	
	public virtual void OnLevelDataLoaded (LevelData data)
	{
		// IsLoaded is set before subscribers run, so they already see the data as loaded.
		IsLoaded = true;
		if (LevelDataLoaded != null) {
			LevelDataLoaded (data);
		}
	}
	
	private int LevelNumber;
	private SimpleJSONOld.JSONNode data;
	public bool IsLoaded;
	
	public LevelData (int LevelNumber)
	{
		Init (LevelNumber);
	}
	public LevelData (string FileName)
	{
		Init (0, FileName);
	}
	
	public LevelData (int LevelNumber, OnLevelDataLoadedEventHandler e)
	{
		LevelDataLoaded += e;
		Init (LevelNumber);
	}
	
	private void Init (int LevelNumber, string FileName = "")
	{
		this.LevelNumber = LevelNumber;
		// Level 3 gives "level-3", and LoadJsonFile then appends "-json". The constructor that
		// takes a file name passes level 0.
		FileName = (FileName == "") ? "level-" + LevelNumber : FileName;

		data = LoadJsonFile (FileName);
		OnLevelDataLoaded (this);
	}
	
	public string GetTitle ()
	{
		if (data ["title"] != null) {
			return data ["title"].Value;
		} else {
			// Data loaded by file name has LevelNumber 0, so without a title it reads "Mission 0".
			return "Mission " + LevelNumber;
		}
	}
	
	public int GetLevelNumber ()
	{
		return LevelNumber;
	}
	
	public string GetMap ()
	{
		if (data ["map"].Value != null) {
			return data ["map"].Value;
		} else {
			return "Unknown";
		}
	}
	
	public SimpleJSONOld.JSONArray GetWaves ()
	{
		return data ["waves"].AsArray;
	}
	public SimpleJSONOld.JSONArray GetPrizes ()
	{
		return data ["prizes"].AsArray;
	}
	public SimpleJSONOld.JSONArray GetTutorials ()
	{
		return data ["tutorials"].AsArray;
	}
	public SimpleJSONOld.JSONArray GetStories ()
	{
		return data ["stories"].AsArray;
	}
	public SimpleJSONOld.JSONObject GetPilot ()
	{
		return data ["pilot"].AsObject;
	}
	public string GetVideo ()
	{
		return data ["video"].Value;
	}
	public string GetVideoUrl ()
	{
		return data ["videourl"].Value;
	}

	/// <summary>
	/// Collects each distinct plane type across all waves, in the order it is first seen.
	/// </summary>
	public List<string> GetPlaneNames () {
		List<string> Names = new List<string>();
		foreach (SimpleJSONOld.JSONObject wave in data["waves"].AsArray) {
			foreach (SimpleJSONOld.JSONObject plane in wave["planes"].AsArray) {
				if (!Names.Contains(plane["type"].Value)) {
					Names.Add(plane["type"].Value);
				}
			}
		}
		return Names;
	}
	
	private SimpleJSONOld.JSONNode LoadJsonFile (string filename)
	{
		// The name is looked up under the project's Resources folders, with "-json" appended.
		TextAsset jsonFile = (TextAsset)Resources.Load (filename + "-json");
		
		if (jsonFile == null) {
			Debug.Log ("File " + filename + "-json not loaded");
			return new SimpleJSONOld.JSONObject ();
		} else {
			return SimpleJSONOld.JSON.Parse (jsonFile.text);
		}
	}
}
