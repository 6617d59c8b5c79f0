/*
 * Holds one combat event: its kind, its time in seconds, a text payload and a 2D position. It can
 * be built from an AttackEventItem, and every construction is logged.
 */
using UnityEngine;
using System;

public class AttackEvent {
    public enum Types {
        AirplaneSpawned,
        BuildingDestroyed,
        AirplaneDestroyed,
        BuildingStatus,
        BeginCombat,
        EndCombat
    }

    public static AttackEvent FromJson(AttackEventItem Json)
    {
        // The integer type is cast straight to Types, so it must follow the enum's order; z is
        // always 0.
        return new AttackEvent((Types)Json.type, Json.seconds, Json.data, new Vector3((float)Json.x, (float)Json.y, 0));
    }

    public Types Type;
    public double Seconds;
    
    public string Data;

    public Vector3 Position;

    public AttackEvent(Types Type, double Seconds, string Data = "", Vector3 Position = new Vector3()) {
        this.Type = Type;
        this.Seconds = Seconds;
        this.Data = Data;
        this.Position = Position;
        Debug.Log("New attack event of type " + Type + ": " + Seconds + " sec. with data: " + Data);
    }
}
