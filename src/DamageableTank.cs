/*
 * Replaces the base Awake and only looks up its MultiplayerBuilding.
 */
using UnityEngine;

public class DamageableTank : DamageableBuilding
{
    protected override void Awake()
    {
        Building = GetComponent<MultiplayerBuilding>();   
    }
}
