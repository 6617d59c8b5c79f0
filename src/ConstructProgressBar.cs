using System;
using UnityEngine;

public class ConstructProgressBar : MonoBehaviour
{
    public HangarScreenItem hangarItem;
    public ProgressBar _ProgressBar;

    private DateTime beginTime; // start of the construction
    private int secondsPerPlane = 0;
    private int amount = 0;

    private bool paused;

    /// <summary>
    /// Polls EverySecond once per second from the first frame; the poll returns early while no
    /// planes remain or the bar is paused.
    /// </summary>
    private void Start()
    {
        _ProgressBar.GoGreen();
        InvokeRepeating("EverySecond", 0.0f, 1.0f);
    }

    /// <summary>
    /// The bar is shown and unpaused only if planes are queued and it is hidden; otherwise only the
    /// timing values change, and the next poll picks them up.
    /// </summary>
    public void Init(DateTime beginTime, int secondsPerPlane, int amount)
    {
        this.beginTime = beginTime;
        this.secondsPerPlane = secondsPerPlane;
        this.amount = amount;

        if (amount > 0 && !_ProgressBar.gameObject.activeSelf)
        {
            _ProgressBar.gameObject.SetActive(true);
            paused = false;
            EverySecond();
        }
    }

    /// <summary>
    /// Resuming with planes queued restarts the current plane's timer from now, so time that passed
    /// before the pause is not counted.
    /// </summary>
    public void Pause(bool pause)
    {
        paused = pause;

        if (paused)
        {
            _ProgressBar.gameObject.SetActive(true);

            _ProgressBar.SetPercentage(0);
            _ProgressBar.SetText(i18n.i.t("Paused", true));
        }
        else
        {
            _ProgressBar.SetText("");
            if (amount > 0)
            {
                beginTime = ServerCaller.Instance.GetNow();
                RecalculateQueue();
            }
        }
    }

    private void EverySecond()
    {
        if (amount < 1 || paused)
            return;

        // Whole seconds left for the current plane, e.g. 120 per plane and 90.7 elapsed floors to
        // 90, leaving 30; the clamp makes overruns read 0.
        int remainingTime = secondsPerPlane - (int)Math.Floor(ServerCaller.Instance.GetNow().Subtract(beginTime).TotalSeconds);
        remainingTime = Math.Max(remainingTime, 0);

        if (remainingTime <= 0)
        {
            _ProgressBar.gameObject.SetActive(false);
            // One plane is finished; with more queued the timer restarts at once, while the last
            // one asks the hangar to recalculate after one second.
            amount--;

            if (amount > 0)
            {
                beginTime = ServerCaller.Instance.GetNow();
                RecalculateQueue();
            }
            else
            {
                Invoke("RecalculateQueue", 1);
            }
        }
        else
        {
            // The remaining fraction, e.g. 30 of 120 seconds left gives 0.25 and a bar
            // three-quarters full.
            float remainingFraction = ((float)remainingTime / secondsPerPlane);
            _ProgressBar.SetPercentage(1 - remainingFraction);
            _ProgressBar.SetText(MultiplayerSettings.SecondsToTimeString(remainingTime));
        }
    }

    public void RecalculateQueue()
    {
        hangarItem.RecalculateTrainingQueue();
    }
}
