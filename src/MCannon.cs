/*
 * Finds the MGun on each direct child named "Gun" of the level prefab whenever the level changes.
 * Flips are passed on to those guns, and Enable switches them on. Enable calls Start on each gun
 * again, so the gun reloads its shoot points, audio source and sounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class MCannon : MultiplayerBuilding
{
    private List<MGun> Guns = new List<MGun>();

    protected override void OnLevelChange() 
    { 
        base.OnLevelChange();

        if (AttackManager.Instance == null || LevelPrefab == null) return;

        foreach (Transform child in LevelPrefab.transform)
        { 
            if (child.name == "Gun")
            {
                MGun gun = child.GetComponent<MGun>();
                Guns.Add(gun);
            }
        }
    }

    public override void Flip(bool post = false) 
    {
        base.Flip(post);
        foreach (MGun gun in Guns)
        {
            gun.FlipAngles();
        }
     }

    public void Enable()
    {
        foreach (MGun gun in Guns)
        {
           gun.enabled = true;
           gun.Start();
        }
    }
}
