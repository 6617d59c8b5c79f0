/*
 * Shows a hangar's plane training on a progress bar and places one soldier figure beside the
 * building. SetQueue stores the list in the building data, which the Queue property only wraps,
 * and starts EverySecond as a once-a-second Unity invoke. Each tick reads the front batch's
 * elapsed time on the server clock and updates the bar. When a plane is done, the tick asks
 * SquadronManager to recalculate the queue. The timer stops itself when the queue is empty or the
 * squadron is full.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HangarObject : MultiplayerBuilding
{
	public ProgressBar ProgressBar;
	public GameObject SoldierPrefab;
	private bool Calling;
	/// <summary>
	/// A view of Data.Queue with no list of its own, so assigning it replaces the list stored in
	/// the building data.
	/// </summary>
	private List<HangarTrainingQueue> Queue
    {
        get
        {
            return Data.Queue;
        }
        set
        {
            Data.Queue = value;
        }
    }
	private GameObject Soldier;

    protected override void Awake()
    {
        ProgressBar.gameObject.SetActive(false);
        base.Awake();
    }

    public override void Initialize()
    {
        base.Initialize();
        if(Data.Queue != null)
        {
            SetQueue(Data.Queue);
        }
    }

    protected override void OnStateChange()
	{
		base.OnStateChange();
		SpawnSoldier();
	}

    protected override void OnLevelChange()
    {
        base.OnLevelChange();
        // Only a new highest hangar level widens the allowed airplanes: with a highest level of 2,
        // upgrading this hangar to 3 calls SetAllowedAirplanes(3), while bringing another hangar
        // to 2 does not.
        if (SquadronManager.Instance.HighestHangarLevel < Data.Level)
        {
            SquadronManager.Instance.SetAllowedAirplanes(Data.Level);
        }
        SpawnSoldier();
    }
    /// <summary>
    /// Last plane type drawn on the bar; starting at Zeppelin makes the first updateSprite call
    /// load a sprite unless the front type is also Zeppelin.
    /// </summary>
    PlaneType prevType = PlaneType.Zeppelin;
    void updateSprite(HangarTrainingQueue item)
    {
        PlaneType newtype = PlaneType.DH2Normal;
        if(item.airplanetype == MultiplayerAirplaneType.Airplane)
        {
            newtype = ServerCaller.Instance.airplaneInfo.planetype[item.rank - 1];
        }
        else if(item.airplanetype == MultiplayerAirplaneType.Seaplane)
        {
            newtype = ServerCaller.Instance.seaplaneInfo.planetype[item.rank - 1];
        }
        // The sprite is loaded only when the type changes, so the once-a-second ticks don't call
        // Resources.Load each time.
        if(prevType != newtype)
        {
            Helper.FindInChild(ProgressBar.transform, "PlaneSprite").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(newtype.ToString() + "/" + newtype.ToString() + "1");
            prevType = newtype;
        }
    }

    void EverySecond()
    {
        if(Queue == null || Queue.Count == 0 || Queue[0].amount == 0)
        {
            if(Data.State == BuildingItem.status.Constructing)
            {
                Data.State = BuildingItem.status.Mining;
                Data.StateEndInSeconds = 0;
            }
            ProgressBar.gameObject.SetActive(false);
            CancelInvoke("EverySecond");
            return;
        }
        // With no room for even one plane of the front batch's space, the bar shows 0% and Paused,
        // and the timer stops until SetQueue is called again.
        if(Queue[0].AmountThatFitInSquadron() <= 0)
        {
            ProgressBar.SetPercentage(0);
            ProgressBar.SetText(i18n.i.t("Paused", true));
            updateSprite(Queue[0]);
            CancelInvoke("EverySecond");
            return;
        }

        DateTime beginTime = Queue[0].beginTime;
        int secondsPerPlane = Queue[0].secondsPerPlane;
        // Elapsed seconds are floored before subtracting: with 60 seconds per plane and a begin
        // time 45.7 seconds ago, 45 is subtracted and 15 seconds remain.
        int secondsLeft = secondsPerPlane - (int)Math.Floor(ServerCaller.Instance.GetNow().Subtract(beginTime).TotalSeconds);
        secondsLeft = Math.Max(0, secondsLeft);

        if (secondsLeft <= 0)
        {
            // Photon and tablets don't always run at the same speed => recalculate training queue
            SquadronManager.Instance.RecalculateTrainingQueue();

            // Stop progress bar if all units are trained
            if (Queue.Count == 0 || Queue[0].amount == 0)
            {
                ProgressBar.gameObject.SetActive(false);
                Data.State = BuildingItem.status.Mining;
                Data.StateEndInSeconds = 0;
                CancelInvoke("EverySecond");
            }
        }
        else
        {
            // The float cast keeps the division from truncating to 0: 15 of 60 seconds left gives
            // 0.75.
            ProgressBar.SetPercentage(1 - secondsLeft / (float)secondsPerPlane);
            ProgressBar.SetText(MultiplayerSettings.SecondsToTimeString(secondsLeft) );
            updateSprite(Queue[0]);
        }
    }

    /// <summary>
    /// Does nothing while the building is a ghost or being built, upgraded or demolished, and never
    /// makes a second soldier.
    /// </summary>
    private void SpawnSoldier()
    {
        if(Data.State == BuildingItem.status.Ghost || Data.State == BuildingItem.status.Building || Data.State == BuildingItem.status.Upgrading || Data.State == BuildingItem.status.Demolishing)
        {
            return;
        }
    	if(LevelPrefab == null || Soldier != null)
        {
            return;
        }
        Soldier = GameObject.Instantiate(SoldierPrefab);
        Soldier.transform.position = new Vector3(GetCenter().x, this.transform.position.y, -1);
        Soldier.GetComponent<MoveOnPlatform>().platform = AllowedTerrain.Instance.GetPlatform(Data.Units);
    }
    public void SetQueue(List<HangarTrainingQueue> queue)
    {
        Queue = queue;
        // The Constructing state is cleared before the emptiness check, so it is reset even when
        // the new queue is empty.
        if (Data.State == BuildingItem.status.Constructing)
        {
            Data.State = BuildingItem.status.Mining;
            Data.StateEndInSeconds = 0;
        }
        if (Queue == null || Queue.Count == 0 || Queue[0].amount == 0)
        {
            return;
        }

        ProgressBar.gameObject.SetActive(true);

        // A timer that already runs is replaced, so it ticks once a second; EverySecond cancels
        // it whenever the queue empties or the squadron fills.
        CancelInvoke("EverySecond");
        InvokeRepeating("EverySecond", 0, 1);
    }

    public List<HangarTrainingQueue> GetQueue()
    {
        return Queue;
    }

    /// <summary>
    /// Counts squadron space, not planes: 3 planes of space 2 plus 1 plane of space 4 give 10; a
    /// null queue gives 0.
    /// </summary>
    public int GetAmountInQueue()
    {
        int count = 0;
        if (Queue == null)
            return count;
        foreach(var queuepart in Queue)
        {
            count += queuepart.amount * queuepart.space;
        }
        return count;
    }
}
