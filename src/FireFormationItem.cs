/*
 * Changes the plane's shot pattern on Start: level 2 gives a Double formation and level 3 a
 * Triple, while other levels change nothing. Do and Stop are empty, so the formation stays after
 * the item ends.
 */
using UnityEngine;

public class FireFormationItem : Item
{
    public FireFormationItem(int Level, ItemController _controller, PlaneController _plane) : base(Level, _controller, _plane)
    {
        Type = Types.FireFormation;
    }

    public override void Start(PlaneController _plane)
    {
        //Set the shoot formation
        if (Level == 2)
        {
            _plane.Props.ShootFormation = PlaneProperties.ShootFormations.Double;
        }
        else if (Level == 3)
        {
            _plane.Props.ShootFormation = PlaneProperties.ShootFormations.Triple;
        }
    }

    public override void Do()
    {
    }

    public override void Stop()
    {
    }
}
