using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// Hangar screen ("ConcstructAirplanes") where the selected camp hangar trains planes for oil. Its
/// training queue lives in SquadronManager, by the hangar's building id.
/// </summary>
public class MultiplayerHangarController : MonoBehaviour
{
    public TextMeshPro DescriptionTitle;
    public TextMeshPro Description;

    public TextMeshPro UsedSpace;
    public TextMesh health;
    public TextMesh fire;

    public MyButton ButtonTrain;
    public MyButton ButtonBack;

    public Transform SelectBorder;
    public HangarScreenItem[] Items;

    private int requiredLevelForSeaPlane = 3;
    private int hangarId;
    private HangarScreenItem ActiveItem;
    private List<HangarScreenItem> PausedItems = new List<HangarScreenItem>();
    private bool goingBack;

    void Start()
    {
        // Opened without a selection, for example straight from the editor, it goes back to the
        // loader scene.
        if (Selecter.Instance == null)
        {
            UnitySceneManager.LoadScene("MultiplayerLoader");
            return;
        }
        hangarId = Selecter.Instance.SelectedId;

        ButtonTrain.Click += OnTrain;
        ButtonBack.Click += OnBack;
        ButtonTrain.gameObject.SetActive(false);

        // Empty slots never train; seaplanes wait for a hangar of the required level.
        foreach (HangarScreenItem item in Items)
        {
            if (item != null && (item.airplaneType == MultiplayerAirplaneType.None
                || (item.airplaneType == MultiplayerAirplaneType.Seaplane && SquadronManager.Instance.HighestHangarLevel < requiredLevelForSeaPlane)))
            {
                item.Disable();
            }
        }

        RecalculateTrainingQueue(null);
    }

    /// <summary>
    /// Called when an item's plane is done: the finished planes join the squadron and every item
    /// shows the queue again.
    /// </summary>
    public void RecalculateTrainingQueue(HangarScreenItem item)
    {
        SquadronManager.Instance.RecalculateTrainingQueue();
        ShowQueue();
    }

    /// <summary>
    /// Only the head of the queue trains; an item whose planes wait for their turn, or for room in
    /// the squadron, shows as paused with its count.
    /// </summary>
    private void ShowQueue()
    {
        List<HangarTrainingQueue> queue = SquadronManager.Instance.getTrainingQueue(hangarId) ?? new List<HangarTrainingQueue>();

        foreach (HangarScreenItem item in Items)
        {
            if (item == null || item.IsDisabled())
            {
                continue;
            }

            int count = 0;
            foreach (HangarTrainingQueue entry in queue)
            {
                if (entry.airplanetype == item.airplaneType)
                {
                    count += entry.amount;
                }
            }

            bool training = count > 0 && queue[0].airplanetype == item.airplaneType && queue[0].AmountThatFitInSquadron() > 0;
            if (count > 0 && !training)
            {
                if (!PausedItems.Contains(item))
                {
                    PausedItems.Add(item);
                }
                item.Pause(count, true);
            }
            else
            {
                if (PausedItems.Remove(item))
                {
                    item.Pause(false);
                }
                if (training)
                {
                    item.QueueOne(queue[0].beginTime, queue[0].secondsPerPlane, count);
                }
                else
                {
                    item.QueueOne(ServerCaller.Instance.GetNow(), 0, 0);
                }
            }
        }

        UsedSpace.text = SquadronManager.Instance.GetAmountInSquadron() + "/" + UserManager.Instance.User.MaxPlanesCapacity;
    }

    /// <summary>
    /// Queues one plane of the selected item at the user's rank, if the oil and the squadron's room
    /// allow. The oil is taken and the queue shown before the server replies; the error callback
    /// only logs.
    /// </summary>
    public void OnTrain(GameObject Button)
    {
        if (ActiveItem == null || ActiveItem.IsDisabled() || goingBack)
        {
            return;
        }

        if (UserManager.Instance.User.Oil < ActiveItem.Price)
        {
            MessageController.Instance.Spawn(i18n.i.t("Not enough oil", true));
            return;
        }
        // The planes in the squadron and in every queue, with this one, must fit in the squadron.
        HangarTrainingQueue added = new HangarTrainingQueue(hangarId, ActiveItem.airplaneType, ActiveItem.Rank);
        if (UserManager.Instance.User.AmountOfFuturePlanes + added.space > UserManager.Instance.User.MaxPlanesCapacity)
        {
            MessageController.Instance.Spawn(i18n.i.t("Not enough space", true));
            return;
        }
        UserManager.Instance.User.Oil -= ActiveItem.Price;

        // A plane like the last one in the queue joins that entry.
        List<HangarTrainingQueue> queue = SquadronManager.Instance.getTrainingQueue(hangarId) ?? new List<HangarTrainingQueue>();
        HangarTrainingQueue last = queue.Count > 0 ? queue[queue.Count - 1] : null;
        if (last != null && last.airplanetype == added.airplanetype && last.rank == added.rank)
        {
            last.amount++;
        }
        else
        {
            queue.Add(added);
        }
        SquadronManager.Instance.setTrainingQueueForBuilding(hangarId, queue);
        ShowQueue();

        NetworkAdapter.Instance.SendConstruct(UserManager.Instance.User.Id, new List<HangarTrainingQueue> { added }, null, (error) =>
        {
            Debug.LogError("failed:" + error);
        });
    }

    private void OnBack(GameObject Button)
    {
        if (goingBack)
        {
            return;
        }
        goingBack = true;
        // The camp's UserManager loads the user from the device.
        UserManager.Instance.SaveUser(false);
        UnitySceneManager.LoadScene("MultiplayerMain");
    }

    public void Select(HangarScreenItem o)
    {
        ButtonTrain.gameObject.SetActive(!o.IsDisabled());

        ActiveItem = o;
        SelectBorder.position = ActiveItem.transform.position;
        // The border is reparented so it moves with the chosen item.
        SelectBorder.transform.parent = ActiveItem.transform;

        DescriptionTitle.text = o.DescriptionTitle;
        Description.text = o.Description;
        health.text = o.IsDisabled() ? "-" : o.Health.ToString();
        fire.text = o.IsDisabled() ? "-" : o.Fire.ToString();
    }
}
