/*
 * Replays a recorded attack by feeding its logged events to AttackManager at their recorded times.
 * When a level loads, the events of JsonAttack are converted into EventLog and replay mode is
 * switched on. Update stays idle until AttackManager raises OnReady, then sends events in list
 * order as time passes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReplayManager : MonoBehaviour {

    #region public members

    /// <summary>
    /// JsonAttack must be set before the level loads, since OnLevelWasLoaded reads its events and
    /// winnings.
    /// </summary>
    public int AttackId;
    public AttackItem JsonAttack;
    public int WonGold;
    public int WonOil;

    public static ReplayManager Instance {
        get { 
            if (_Instance == null)
                _Instance = FindObjectOfType<ReplayManager>();
            return _Instance;
        }
    }
    #endregion

    #region private members

    private static ReplayManager _Instance;
    private List<AttackEvent> EventLog = new List<AttackEvent>();
    private float TimePassed;
    private bool IsLoading = true;
    #endregion

    /// <summary>
    /// Unity message run after a scene loads; it reads JsonAttack without a null check.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        AttackManager.Instance.replayMode = true;

        foreach (AttackEventItem JsonEvent in JsonAttack.events) {
            EventLog.Add(AttackEvent.FromJson(JsonEvent));
            // The reset runs once for each event; its effect is that replay time starts at 0.
            TimePassed = 0;
        }

        WonGold = JsonAttack.won_gold;
        WonOil = JsonAttack.won_oil;

        // Update holds every event back until AttackManager reports it is ready.
        AttackManager.Instance.OnReady += () => {
            IsLoading = false;
        };
    }

    /// <summary>
    /// Handles at most one event per frame, and only the one at the head of EventLog.
    /// </summary>
    void Update () {
        if (IsLoading || EventLog.Count == 0)
            return;

        TimePassed += Time.deltaTime;
        // TimePassed is never reset here, so Seconds counts from the start of the replay; an event
        // at 3.0 fires on the first frame after 3 seconds.
        if (TimePassed > EventLog[0].Seconds) {
            if (EventLog[0].Type == AttackEvent.Types.AirplaneSpawned) {
                Debug.LogError("airplane spawn!");
                // Airplane data is expected as "TypeName:number"; Enum.Parse and Convert.ToInt32
                // throw if either part does not match that form.
                string[] values = EventLog[0].Data.Split(':');
                AttackManager.Instance.Spawn((MultiplayerAirplaneType) System.Enum.Parse(typeof(MultiplayerAirplaneType), values[0]), System.Convert.ToInt32(values[1]), EventLog[0].Position.x, EventLog[0].Position.y);
            } else if (EventLog[0].Type == AttackEvent.Types.AirplaneDestroyed) {
                AttackManager.Instance.DestroyAirplane(System.Convert.ToInt32(EventLog[0].Data));
            } else if (EventLog[0].Type == AttackEvent.Types.BuildingDestroyed) {
                AttackManager.Instance.DestroyBuilding(System.Convert.ToInt32(EventLog[0].Data));
            } else if (EventLog[0].Type == AttackEvent.Types.BeginCombat) {
                Debug.LogError("begin combat!");
                AttackManager.Instance.BeginCombat();
            } else if (EventLog[0].Type == AttackEvent.Types.EndCombat) {
                AttackManager.Instance.EndCombat();

            }
            // Every head event is removed once its time passes, whatever its type, so unmatched
            // types are dropped silently.
            EventLog.RemoveAt(0);
        }
    }
}
