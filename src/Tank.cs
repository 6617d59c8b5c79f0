/*
 * Replaces a building's level model with a separately spawned tank object that takes over the
 * building's damage handling and carries its guns. A level change removes the old tank and spawns
 * a new one, unless the building is still under construction. Clicking a selected mining building
 * removes the tank and shows the model again. Releasing it while it is being moved spawns the tank
 * again, and Enable later switches on the collected guns.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tank : MultiplayerBuilding {
    public GameObject[] TankPrefabs;

    private GameObject TankPrefab;

    private List<MGun> Guns = new List<MGun>();

    protected override void OnLevelChange() {
        base.OnLevelChange();

        if (TankPrefab != null)
            Destroy(TankPrefab);

        Guns.Clear();

        if (Data.State == BuildingItem.status.Building)
            return;

        SpawnTank();
    }

    /// <summary>
    /// Damage goes to the tank once it exists, because SpawnTank moves the DamageableBuilding
    /// component from the building onto the tank.
    /// </summary>
    public override DamageableBuilding GetDamageableBuilding() {
        if (TankPrefab != null)
            return TankPrefab.GetComponent<DamageableBuilding>();
        else
            return GetComponent<DamageableBuilding>();
    }

    public void SpawnTank() {
        // The first child of the level model marks where the tank goes, so no tank spawns without
        // it.
        if (LevelPrefab == null || LevelPrefab.transform.childCount == 0) {
            return;
        }

        if (TankPrefab)
            Destroy(TankPrefab);

        // Levels count from 1, and level 0 is treated as 1. Level 3 uses index 2, and a level past
        // the end of the array uses the last prefab and logs an error.
        if (Data.Level <= TankPrefabs.Length) {
            TankPrefab = Instantiate(TankPrefabs[Data.Level == 0 ? Data.Level : Data.Level - 1]);
        } else {
            TankPrefab = Instantiate(TankPrefabs[TankPrefabs.Length - 1]);
            Debug.LogError("No tank prefab available for " + Data.Type + " level " + Data.Level);
        }

        Debug.Log("Spawn tank at:");
        Debug.Log(LevelPrefab.transform.GetChild(0).position);

        // The tank is placed one renderer width to the left of the model's first child, at the
        // building's own height.
        TankPrefab.transform.position = new Vector3(LevelPrefab.transform.GetChild(0).position.x - LevelPrefab.transform.GetChild(0).GetComponent<Renderer>().bounds.size.x, transform.position.y, LevelPrefab.transform.GetChild(0).position.z);
        TankPrefab.GetComponent<MoveOnPlatform>().platform = AllowedTerrain.Instance.GetPlatform(Data.Units);
        TankPrefab.AddComponent<DamageableBuilding>();
        TankPrefab.GetComponent<DamageableBuilding>().Building = this;

        // With the building's own component removed, the tank is the only object that passes
        // damage on to this building.
        Destroy(GetComponent<DamageableBuilding>());

        LevelPrefab.transform.GetChild(0).gameObject.SetActive(false);

        // The guns are those of the tank just spawned, also when a dropped building spawns it again.
        Guns.Clear();
        foreach (Transform child in TankPrefab.transform) {
            if (child.name == "Gun") {
                MGun gun = child.GetComponent<MGun>();
                Guns.Add(gun);
            }
        }
    }

    void OnMouseDown() {
        if (Selecter.Instance.IsSelected(GetComponent<SelectableBuilding>()) && Data.State == BuildingItem.status.Mining) {
            Destroy(TankPrefab);
            LevelPrefab.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    void OnMouseUp() {
        if (Mover.Instance.IsMoving(GetComponent<MoveableBuilding>()) && Data.State == BuildingItem.status.Mining) {
            SpawnTank();
        }
    }

    public void Enable() {
        foreach (MGun gun in Guns) {
            gun.enabled = true;
            // Each gun is started again by hand after it is enabled.
            gun.Start();
        }
    }
}
