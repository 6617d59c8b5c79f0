/*
 * Spawns a bomb once when the item is used. Start loads the "Bullet-Bomb" resource, drops it at
 * the plane's position, and marks it with the plane as owner, as a bomb and with the plane's team.
 * It then ends itself at once through Stop.
 */
using UnityEngine;
public class BombItem : Item
{
    public BombItem(int Level, ItemController _controller, PlaneController _plane) : base(Level, _controller, _plane)
    {
        Type = Types.Bombs;
        Level = 1;
        ActivateManual = true;
    }

    public override void Start(PlaneController _plane)
    {
        //Drop a bomb at the plane's position
        GameObject bomb = _plane.Drop(Resources.Load("Bullet-Bomb"), _plane.plane.transform.position, new Quaternion(0, 0, 0, 0));
		Bullet bulletComponent = bomb.GetComponent<Bullet>();

		bulletComponent.Owner = _plane;
		bulletComponent.IsBomb = true;
		bulletComponent.Team = _plane.Team;

        //Dont repeat
        Stop();
    }

    public override void Do()
    {

    }

    public override void Stop()
    {
        base.Stop();
    }
}
