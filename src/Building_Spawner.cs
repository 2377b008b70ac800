/*
 * Building with a fixed health of 10, size 8 and priority 100.
 */
using UnityEngine;

public class Building_Spawner : Building {

    protected override void SetMaxHealth() {
        health = 10;
    }

    public override float GetSize() {
        return 8f;
    }

    public override int GetPriority() {
        return 100;
    }
}
