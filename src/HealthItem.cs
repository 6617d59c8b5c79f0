/*
 * Heals the plane on Start by passing a restore fraction of 0.5 to AddHealth; Do and Stop do
 * nothing.
 */
using UnityEngine;

public class HealthItem : Item
{
    public HealthItem(int Level, ItemController _controller, PlaneController _plane) : base(Level, _controller, _plane)
    {
        Type = Types.Health;
        Level = 1;
    }

    float HealthRestorePercentage = 0.5f;

    public override void Start(PlaneController _plane)
    {
        _plane.AddHealth(HealthRestorePercentage);
    }

    public override void Do()
    {
    }

    public override void Stop()
    {
    }
}
