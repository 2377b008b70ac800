/*
 * Neutral resource node that loses one health per second while the player harvests it. It
 * broadcasts an event on each harvest and another when depleted, and it then removes itself from
 * both instance lists. SpawnAllBuildingResources scatters five nodes around each list of roam
 * positions. Init_Static must run before any Setup.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Building_Resources : Building {

    public static List<Building_Resources> resourcesInstanceList;
    public static void Init_Static() {
        resourcesInstanceList = new List<Building_Resources>();
    }

    public bool playerIsHarvesting;
    private float harvestingTimer;

    public override void Setup(bool m_isEnemy) {
        harvestingTimer = 1f;
        resourcesInstanceList.Add(this);
        healthMax = 10;
        // Marked neutral before base.Setup runs.
        m_isNeutral = true;
        base.Setup(m_isEnemy);
        transform.Find("Minimap").GetComponent<SpriteRenderer>().material = SpriteHolder.GetMaterial("MinimapYellow");
    }

    public override float GetSize() {
        return 6f;
    }

    public override int GetPriority() {
        return 90;
    }

    protected override void Update() {
        if (playerIsHarvesting) {
            harvestingTimer -= Time.deltaTime;
            if (harvestingTimer <= 0f) {
                // Adding 1 rather than resetting keeps the ticks one second apart even when a
                // frame overshoots.
                harvestingTimer += 1f;
                Harvest();
            }
        }
    }

    public void PlayerStartHarvesting() {
        playerIsHarvesting = true;
        // Restarting resets the timer, so the first harvest after resuming waits a full second.
        harvestingTimer = 1f;
    }

    public void PlayerStopHarvesting() {
        playerIsHarvesting = false;
    }

    public void Harvest() {
        health -= 1;
        Event_Speaker.Broadcast(Event_Trigger.Resources_Harvested);
        if (health > 0) {
            UpdateVisualHealth();
        } else {
            Event_Speaker.Broadcast(Event_Trigger.Resources_Building_Depleted, this);
            Demolish();
        }
    }

    /// <summary>
    /// Does not call the base version; it marks itself dead, leaves both lists and destroys the
    /// object itself.
    /// </summary>
    public override void Demolish() {
        dead = true;
        instanceList.Remove(this);
        resourcesInstanceList.Remove(this);
        Destroy(gameObject);
    }

    public static void SpawnAllBuildingResources(List<List<Vector3>> allRoamPositionsLists) {
        // Mine
        foreach (List<Vector3> list in allRoamPositionsLists) {
            // Each list needs at least five points; the clone lets picks be removed so that no
            // point is used twice, and the caller's list is left unchanged.
            List<Vector3> pointsClone = new List<Vector3>(list);
            for (int i = 0; i < 5; i++) {
                int index = UnityEngine.Random.Range(0, pointsClone.Count);
                Vector3 position = pointsClone[index];
                pointsClone.RemoveAt(index);
                // Moves each node in a random direction by 8 to 40 units from the chosen point.
                position += new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * UnityEngine.Random.Range(8f, 40f);
                Transform buildingTransform = UnityEngine.Object.Instantiate(GameHandler.pfBuilding_Resources, position, Quaternion.identity);
                Building_Resources building = buildingTransform.GetComponent<Building_Resources>();
                building.Setup(false);
            }
        }
    }
}
