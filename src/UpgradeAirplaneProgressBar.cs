/*
 * Counts down the time until one plane's upgrade finishes and draws it on a progress bar. When the
 * time runs out, it asks the screen item to recalculate the level.
 */
using UnityEngine;

using System;

public class UpgradeAirplaneProgressBar : MonoBehaviour {
    public ProgressBar _ProgressBar;
    public ImproveAirplaneScreenItem screenItem;

    private DateTime beginTime;
    private int secondsPerPlane;

    private void Start() {
        _ProgressBar.GoGreen();

        InvokeRepeating("EverySecond", 0f, 1f);
    }

    public void Init(DateTime beginTime, int secondsPerPlane) {
        this.beginTime = beginTime;
        this.secondsPerPlane = secondsPerPlane;

        // Only a hidden bar is reopened and drawn at once; a bar that is already showing keeps its
        // one-second updates.
        if (!_ProgressBar.gameObject.activeSelf)
        {
            _ProgressBar.gameObject.SetActive(true);
            EverySecond();
        }
    }

    private void EverySecond() {
        if (!_ProgressBar.gameObject.activeSelf)
            return;

        // Elapsed time is rounded down to whole seconds. With 60 seconds per plane and 45.7
        // seconds elapsed, 15 seconds are left and the bar shows 0.75.
        int secondsLeft = secondsPerPlane - (int)System.Math.Floor(ServerCaller.Instance.GetNow().Subtract(beginTime).TotalSeconds);
        secondsLeft = Math.Max(secondsLeft, 0);

        // The hidden bar makes later ticks return early until Init shows it again, and the level
        // is recalculated one second later.
        if (secondsLeft <= 0) {
            _ProgressBar.gameObject.SetActive(false);

            Invoke("RecalculateLevel", 1f);

            return;
        }

        _ProgressBar.SetPercentage(1f - (float)secondsLeft / (float)secondsPerPlane);
        _ProgressBar.SetText(MultiplayerSettings.SecondsToTimeString(secondsLeft));
    }

    public void RecalculateLevel() {
        screenItem.RecalculateLevel();
    }
}
