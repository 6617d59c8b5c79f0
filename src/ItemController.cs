/*
 * Holds the items a plane carries and runs the one in use. Add replaces the whole list and, for
 * the player's plane, refreshes the level's item display. Use starts the first item once the
 * cooldown has run out. Update calls the active item's Do each frame and counts the cooldown down
 * by frame time. Finish takes an item off the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
//Handles Items
//This class is for de Items the players collect between a match
public class ItemController
{
    private PlaneController _plane;
    public ItemController(PlaneController _plane)
    {
        this._plane = _plane;
    }

    private List<Item> Items = new List<Item>();
    private Item ActiveItem;
    private float CooldownTimer;

    public void Update()
    {
        if (ActiveItem != null)
            ActiveItem.Do();

        CooldownTimer -= Time.deltaTime;
    }

    public void Use()
    {
        if (CooldownTimer > 0)
        {
            Debug.Log("Cooldown not yet at zero");
            return;
        }
        if (Items.Count == 0)
        {
            Debug.Log("No items to use");
            return;
        }
        ActiveItem = Items[0];
        // Use does not remove the item; it stays first in the list until Finish drops it.
        CooldownTimer = ActiveItem.Cooldown;
        ActiveItem.Start(_plane);
        //Reset the displays
        Scene.level.OnItemChanged(ActiveItem.Type, Items.Count);
    }

    public void Finish(Item item)
    {
        Items.Remove(item);
    }

    public void Add(Item item)
    {
        Items.Clear();
        Items.Add(item);
        if (_plane.IsPlayer) Scene.level.OnItemChanged(Items[0].Type, Items.Count);
    }

    public void Add(Item[] items)
    {
        Items.Clear();
        foreach (Item item in items)
        {
            Items.Add(item);
        }
        if (_plane.IsPlayer) Scene.level.OnItemChanged(Items[0].Type, Items.Count);
    }
}
