/*
 * Base type for power-ups tied to a plane: Instantiate maps a Types value to a subclass built with
 * the given level, controller and plane, and subclasses override the empty Start and Do hooks.
 * Stop reports the item back to its controller through Finish.
 */
using UnityEngine;

public class Item
{
    public enum Types
    {
        FireSize, FireFormation, Defense, Speed, Health, Invisible, Bombs, SpreadFire, Agility
    }
    public Types Type;
    public float Time;
    public bool ActivateManual;
    public int Level = 1;
    public float Cooldown = 2f;
    protected ItemController _controller;
    protected PlaneController _plane;

    public Item(int Level, ItemController _controller, PlaneController _plane)
    {
        this._controller = _controller;
        this._plane = _plane;
        this.Level = Level;
    }
    public virtual void Start(PlaneController _plane)
    {

    }
    public virtual void Do()
    {

    }

    /// <summary>
    /// Overrides reach the controller's Finish only if they call this base; with a null controller
    /// nothing is reported.
    /// </summary>
    public virtual void Stop()
    {
        if (_controller != null)
            _controller.Finish(this);
    }

    /// <summary>
    /// Checks the supported types in turn; Invisible and Agility have no branch, so for them this
    /// returns null.
    /// </summary>
    public static Item Instantiate(Types Type, int Level, ItemController _controller, PlaneController _plane)
    {
        if (Type == Types.Bombs)
        {
            return new BombItem(Level, _controller, _plane);
        }
        else if (Type == Types.FireFormation)
        {
            return new FireFormationItem(Level, _controller, _plane);
        }
        else if (Type == Types.FireSize)
        {
            return new FireSizeItem(Level, _controller, _plane);
        }
        else if (Type == Types.Health)
        {
            return new HealthItem(Level, _controller, _plane);
        }
        else if (Type == Types.SpreadFire)
        {
            return new SpreadFireItem(Level, _controller, _plane);
        }
        else if (Type == Types.Defense)
        {
            return new DefenseItem(Level, _controller, _plane);
        }
        else if (Type == Types.Speed)
        {
            return new SpeedItem(Level, _controller, _plane);
        }
        else return null;
    }
}
