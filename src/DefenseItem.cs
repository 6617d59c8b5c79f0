/*
 * Raises the plane's defense on Start: level 2 sets Better and level 3 sets Best, while any other
 * level leaves DefenseLevel as it was. Do and Stop are empty, so nothing here lowers it again.
 */
using UnityEngine;

public class DefenseItem : Item
{
    public DefenseItem(int Level, ItemController _controller, PlaneController _plane) : base(Level, _controller, _plane)
    {
        Type = Types.Defense;
    }

    public override void Start(PlaneController _plane)
    {
        //Raise the defense level
        if (Level == 2)
        {
            _plane.Props.DefenseLevel = PlaneProperties.DefenseLevels.Better;
        }
        else if (Level == 3)
        {
            _plane.Props.DefenseLevel = PlaneProperties.DefenseLevels.Best;
        }
    }

    public override void Do()
    {
    }

    public override void Stop()
    {
    }
}
