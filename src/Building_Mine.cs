/*
 * Mine building that counts a timer down each frame and calls SpawnCart every 10 seconds. It
 * demolishes itself when damaged to death. Its health is fixed at 30, and Spawn ties it to a
 * capture point whose side decides the mine's side.
 */
using UnityEngine;
using CodeMonkey;

public class Building_Mine : Building {

    private float spawnCartTimer;
    private float spawnCartTimerMax;

    protected override void Awake() {
        base.Awake();
        spawnCartTimerMax = 10f;
        spawnCartTimer = spawnCartTimerMax;

        // With the timer at 0, the first SpawnCart call happens on the first Update.
        spawnCartTimer = 0f;
    }

    protected override void Update() {
        spawnCartTimer -= Time.deltaTime;
        if (spawnCartTimer <= 0f) {
            SpawnCart();
            // Adding the period instead of resetting the timer carries the frame's overshoot into
            // the next interval.
            spawnCartTimer += spawnCartTimerMax;
        }
    }

    private void SpawnCart() {
    }

    protected override void DamagedToDeath() {
        Demolish();
    }

    protected override void SetMaxHealth() {
        health = 30;
    }

    public override float GetSize() {
        return 12f;
    }

    public override int GetPriority() {
        return 90;
    }

    public static void Spawn(Vector3 pos, CapturePoint capturePoint) {
        Transform buildingTransform = Instantiate(GameHandler.pfBuilding_Mine, pos, Quaternion.identity);
        Building_Mine building = buildingTransform.GetComponent<Building_Mine>();
        building.SetCapturePoint(capturePoint);
        building.Setup(capturePoint.IsEnemy());
    }
}
