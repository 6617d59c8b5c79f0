using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's squadrons and the training queue of each camp hangar, by building id. Multiplayer
/// keeps it across scenes, so the queues outlive the camp scene.
/// </summary>
public class SquadronManager : MonoBehaviour
{
    /// <summary>
    /// Made on first use when no scene holds one.
    /// </summary>
    public static SquadronManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<SquadronManager>();
                if (_Instance == null)
                {
                    _Instance = new GameObject("SquadronManager").AddComponent<SquadronManager>();
                }
            }
            return _Instance;
        }
    }
    private static SquadronManager _Instance;

    /// <summary>
    /// Level of the highest hangar, which decides the airplanes that squadrons may use.
    /// </summary>
    public int HighestHangarLevel { get; private set; }

    private List<SquadronItem> Squadrons = new List<SquadronItem>();
    private Dictionary<int, List<HangarTrainingQueue>> TrainingQueues = new Dictionary<int, List<HangarTrainingQueue>>();

    public void SetData(List<SquadronItem> squadrons)
    {
        Squadrons = squadrons;
    }

    public List<SquadronItem> GetSquadrons()
    {
        return Squadrons;
    }

    public void SetAllowedAirplanes(int hangarLevel)
    {
        HighestHangarLevel = hangarLevel;
    }

    /// <summary>
    /// Null for a building whose queue was never set.
    /// </summary>
    public List<HangarTrainingQueue> getTrainingQueue(int buildingId)
    {
        List<HangarTrainingQueue> queue;
        TrainingQueues.TryGetValue(buildingId, out queue);
        return queue;
    }

    public void setTrainingQueueForBuilding(int buildingId, List<HangarTrainingQueue> queue)
    {
        TrainingQueues[buildingId] = queue;
    }

    /// <summary>
    /// Counts squadron space, as MaxPlanesCapacity does: three planes of space 2 give 6.
    /// </summary>
    public int GetAmountInSquadron()
    {
        int count = 0;
        foreach (SquadronItem squadron in Squadrons)
        {
            count += squadron.amount * squadron.space;
        }
        return count;
    }

    /// <summary>
    /// The squadron's space plus the space of every plane still in one of the player's queues.
    /// </summary>
    public int AmountOfFuturePlanes()
    {
        int count = GetAmountInSquadron();
        foreach (List<HangarTrainingQueue> queue in TrainingQueues.Values)
        {
            foreach (HangarTrainingQueue item in queue)
            {
                if (IsOwn(item))
                {
                    count += item.amount * item.space;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Moves the planes whose training time has passed into the squadron. A hangar trains its queue
    /// in order, one plane after the other, each taking secondsPerPlane; the next entry starts when
    /// the one before it is done. A full squadron holds the next plane back, and its training
    /// starts over once there is room.
    /// </summary>
    public void RecalculateTrainingQueue()
    {
        DateTime now = ServerCaller.Instance.GetNow();
        foreach (List<HangarTrainingQueue> queue in TrainingQueues.Values)
        {
            while (queue.Count > 0 && IsOwn(queue[0]))
            {
                HangarTrainingQueue head = queue[0];
                int done = head.amount;
                if (head.secondsPerPlane > 0)
                {
                    done = Math.Min(done, (int)Math.Floor(now.Subtract(head.beginTime).TotalSeconds / head.secondsPerPlane));
                }
                int fit = head.AmountThatFitInSquadron();
                if (done > 0 && fit <= 0)
                {
                    head.beginTime = now;
                    break;
                }
                done = Math.Min(done, fit);
                if (done > 0)
                {
                    AddToSquadron(head, done);
                    head.amount -= done;
                    head.beginTime = head.beginTime.AddSeconds(done * head.secondsPerPlane);
                }
                if (head.amount > 0)
                {
                    break;
                }

                queue.RemoveAt(0);
                if (queue.Count > 0 && queue[0].beginTime < head.beginTime)
                {
                    queue[0].beginTime = head.beginTime;
                }
            }
        }
    }

    /// <summary>
    /// Planes of one type and rank make one squadron.
    /// </summary>
    private void AddToSquadron(HangarTrainingQueue item, int amount)
    {
        foreach (SquadronItem squadron in Squadrons)
        {
            if (squadron.airplanetype == item.airplanetype && squadron.rank == item.rank)
            {
                squadron.amount += amount;
                return;
            }
        }
        SquadronItem newSquadron = new SquadronItem(item);
        newSquadron.amount = amount;
        Squadrons.Add(newSquadron);
    }

    /// <summary>
    /// A camp under attack fills the queues of its own hangars too; only the player's planes count.
    /// </summary>
    private bool IsOwn(HangarTrainingQueue item)
    {
        return item.user == UserManager.Instance.User.Id;
    }
}
