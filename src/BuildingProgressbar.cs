/*
 * Drives a countdown bar on a child of a MultiplayerBuilding. Init finds the building on the
 * parent and the ProgressBar on this object, sets the colour, and schedules EverySecond once per
 * second starting immediately. Each tick recomputes the remaining seconds from the model's
 * duration and StateStart against the server clock, updates the fill and the text, and asks the
 * building to refresh when time has run out.
 */
using System;
using UnityEngine;


public class BuildingProgressbar : MonoBehaviour
{

    
    public ProgressBar _ProgressBar;
    private MultiplayerBuilding _Building;

    public void Init(ProgressBar.Colors color = ProgressBar.Colors.Green)
    {
        _Building = this.transform.parent.GetComponent<MultiplayerBuilding>();
        _ProgressBar = this.gameObject.GetComponent<ProgressBar>();

        if (color == ProgressBar.Colors.Green)
            _ProgressBar.GoGreen();
        else
            _ProgressBar.GoRed();

        // The repeating call is scheduled only when both components were found.
        if (_Building != null && _ProgressBar != null)
            this.InvokeRepeating("EverySecond", 0f, 1f);
    }

    private void EverySecond()
    {
        if (_ProgressBar == null)
            return;

        int remainingSeconds = _Building.Data.GetRemainingBuildTime(-1) - (int)Math.Floor(ServerCaller.Instance.GetNow().Subtract(_Building.Data.StateStart).TotalSeconds);

        // Duration 100 with 25 seconds elapsed leaves 75, giving a fill of 1 - 0.75 = 0.25.
        _ProgressBar.SetPercentage(1 - (float)remainingSeconds / _Building.Data.GetRemainingBuildTime(-1));
        _ProgressBar.SetText(MultiplayerSettings.SecondsToTimeString(remainingSeconds));

        if (remainingSeconds <= 0)
        {
            // The repeat is not cancelled here, so this runs on every tick while the remaining
            // time stays at or below zero.
            _Building.RefreshData();
        }
    }

    public void SetWidth(float width)
    {
        _ProgressBar.SetWidth(width);
    }
}
