/*
 * Runs a timed meteor shower around the player, advanced by the static Update, which must be
 * called each frame while an instance exists. Creating one makes it the current instance. It ends
 * after 10 seconds, or when the map is over, by clearing that instance. About every 0.2 seconds it
 * picks a target from a spot near the player and the buildings, heroes and units in range, leading
 * moving ones. It then spawns a rock 500 units below or above the player, aimed at that target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Twitch_MeteorShower {

    public static Twitch_MeteorShower instance;

    private float timer;
    private float timerMax;
    private float activeTimer;

    private bool targetTeamIsEnemy;
    private bool hitPlayer;

    public Twitch_MeteorShower(bool targetTeamIsEnemy) {
        instance = this;
        this.targetTeamIsEnemy = targetTeamIsEnemy;

        if (targetTeamIsEnemy) {
            hitPlayer = false;
        } else {
            hitPlayer = true;
        }

        timerMax = .2f;
        activeTimer = 10f;
    }

    private void Update_Instance() {
        activeTimer -= Time.deltaTime;
        if (GameHandler.IsMapOver() || activeTimer <= 0) {
            Reset();
            return;
        }

        timer += Time.deltaTime;
        if (timer >= timerMax) {
            // Subtracting a jittered 0.16 to 0.24 keeps any leftover time and spreads the shots
            // unevenly.
            timer -= timerMax * UnityEngine.Random.Range(.8f, 1.2f);
            float range = 300f;
            Vector3 playerPos = Player.instance.GetPosition();

            List<Vector3> targetPosList = new List<Vector3>();
            // When hitPlayer is set, the first shot goes straight at the player and the flag is
            // cleared.
            if (hitPlayer) {
                targetPosList.Add(playerPos);
                hitPlayer = false;
            } else {
                targetPosList.Add(playerPos + new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-200f, 200f)));

                List<ITargetable> buildingList = Building.GetTargetsInsideAoeArea_Alive(playerPos, range, targetTeamIsEnemy);
                foreach (ITargetable building in buildingList) {
                    targetPosList.Add(building.GetPosition() + MyUtils.GetRandomDir() * 5);
                }

                List<ITargetable> heroList = Hero.GetHeroesInsideAoeArea_Alive(playerPos, range, targetTeamIsEnemy);
                foreach (ITargetable hero in heroList) {
                    // Leads a moving hero by its speed times the rock's travel time from the
                    // player; at 150 units away and a rock speed of 300, that adds half a second
                    // of movement.
                    targetPosList.Add(hero.GetPosition() + hero.GetMoveVector() * hero.GetMoveSpeed() * (Vector3.Distance(playerPos, hero.GetPosition()) / Object_Twitch_MeteorShower_Rock.GetSpeed()) + MyUtils.GetRandomDir() * 5);
                }

                List<ITargetable> unitList = Unit.GetUnitsInsideAoeArea(playerPos, range, targetTeamIsEnemy);
                foreach (ITargetable unit in unitList) {
                    targetPosList.Add(unit.GetPosition() + unit.GetMoveVector() * unit.GetMoveSpeed() * (Vector3.Distance(playerPos, unit.GetPosition()) / Object_Twitch_MeteorShower_Rock.GetSpeed()) + MyUtils.GetRandomDir() * 5);
                }
            }
            // Every candidate is equally likely, and the list is never empty because one position
            // is always added first.
            Vector3 targetPos = targetPosList[UnityEngine.Random.Range(0, targetPosList.Count)];



            float spawnX = targetPos.x + UnityEngine.Random.Range(-200f, 200f);
            float spawnY;
            if (targetTeamIsEnemy) {
                spawnY = playerPos.y - 500;
            } else {
                spawnY = playerPos.y + 500;
            }
            Vector3 spawnPos = new Vector3(spawnX, spawnY);

            Object_Twitch_MeteorShower_Rock.Spawn(spawnPos, targetPos, targetTeamIsEnemy);
        }
    }

    public static void Reset() {
        instance = null;
    }

    public static void Update() {
        if (instance != null) instance.Update_Instance();
    }

}
