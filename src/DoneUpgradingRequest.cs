/*
 * Builds a DoneUpgradingRequest from a server JSON reply to a finished upgrade: either an error
 * message, or the player's new caps and xp plus the building's level, plane capacity and state
 * start.
 */
using UnityEngine;
using System;

public class DoneUpgradingRequest
{
	public bool error;
	public string message;

	//player variables
	public int maxgold;
	public int maxoil;
	public int xp;

	//building variables
	public int maxPlanes;
	public int level;
	public System.DateTime state_start;


	public static DoneUpgradingRequest FromJson (SimpleJSONOld.JSONNode json)
	{
		DoneUpgradingRequest ret = new DoneUpgradingRequest();

		//error
		ret.error = json["error"].AsBool;
		// On error the numeric and date fields stay at their defaults.
		if(ret.error)
		{
			ret.message = json["message"];
		}
		else
		{
			ret.maxgold = json["maxgold"].AsInt;
			ret.maxoil = json["maxoil"].AsInt;
			ret.xp = json["xp"].AsInt;
			ret.maxPlanes = json["maxPlanes"].AsInt;
			ret.level = json["level"].AsInt;
			ret.state_start = ServerCaller.ParseDate(json["state_start"].Value);
		}

		return ret;
	}
}
