/*
 * Enlarges the plane's bullets on Start, to Big at level 2 and Biggest at level 3; other levels
 * leave BulletSize as it is, and nothing here undoes it.
 */
using UnityEngine;
public class FireSizeItem : Item
{
    public FireSizeItem(int Level, ItemController _controller, PlaneController _plane) : base(Level, _controller, _plane)
    {
        Type = Types.FireSize;
    }

    public override void Start(PlaneController _plane)
    {
        if (Level == 2)
        {
            _plane.Props.BulletSize = Bullet.Sizes.Big;
        }
        else if (Level == 3)
        {
            _plane.Props.BulletSize = Bullet.Sizes.Biggest;
        }
    }

    public override void Do()
    {
    }

    public override void Stop()
    {
    }
}
