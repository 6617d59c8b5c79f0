/*
 * Builds a DemolishRequest from a server JSON reply: either an error message, or the player's oil
 * plus the building's state timing.
 */
using UnityEngine;
using System;

public class DemolishRequest
{
	public bool error;
	public string message;
	public BuildingModel building;

	//player variables
	public int oil;

	//building variables
	public System.DateTime state_start;
	public int state_end;



	public static DemolishRequest FromJson (SimpleJSONOld.JSONNode json)
	{
		DemolishRequest ret = new DemolishRequest();

		//error
		ret.error = json["error"].AsBool;
		if(ret.error)
		{
			ret.message = json["message"];
			// On error only the message is read; the other fields keep their defaults.
			return ret;
		}

		//ints
		ret.oil = json["oil"].AsInt;
		ret.state_end = json["state_end"].AsInt;

		//dates
		ret.state_start = ServerCaller.ParseDate(json["state_start"].Value);

		return ret;
	}
}
