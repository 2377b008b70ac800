/*
 * Runs a timed enemy trebuchet attack during a battle. The constructor stores itself as the static
 * instance and fixes a launch X and a firing interval from the given building. The static Update
 * forwards each frame to that instance, and Reset clears it. Each time the timer fills, the code
 * picks a random target within 200 of the player, preferring buildings, then heroes, then units.
 * It aims ahead of moving targets and spawns a rock below the player.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Handles the trebuchet battle logic on the battle scene
 * */
public class GameScene_Trebuchet {

    public static GameScene_Trebuchet instance;



    private float timer;
    private float timerMax;
    private float spawnX;

    public GameScene_Trebuchet(Overmap_Building trebuchet) {
        instance = this;

        // The launch X is picked once here, so every shot starts near the same X, offset by up to
        // 20 either way.
        spawnX = Random.Range(MapAreas.instance.minX, MapAreas.instance.maxX);
        timerMax = trebuchet.GetTrebuchetBattleTimerMax();
    }


    private void Update_Instance() {
        if (GameHandler.IsMapOver()) {
            // Map over, disable spawning
            return;
        }

        timer += Time.deltaTime;
        if (timer >= timerMax) {
            // Subtracting keeps any time past the interval. For example, with timerMax 3 and timer
            // 3.1, 0.1 carries into the next cycle.
            timer -= timerMax;

            // Enemy spawn
            bool attackTargetIsValid = false;
            float attackRadius = 200f;

            Vector3 myTurretPosition = Player.instance.GetPosition();
            Vector3 attackPosition = myTurretPosition + new Vector3(0, attackRadius);

            // Shoot random building first
            List<ITargetable> enemyBuildingsInRange = Building.GetTargetsInsideAoeArea_Alive(myTurretPosition, attackRadius, true);
            if (enemyBuildingsInRange.Count > 0) {
                // Enemy building alive nearby, attack it
                attackTargetIsValid = true;
                attackPosition = enemyBuildingsInRange[Random.Range(0, enemyBuildingsInRange.Count)].GetPosition() + MyUtils.GetRandomDir() * 5f;
            } else {
                List<ITargetable> enemyHeroesInRange = Hero.GetHeroesInsideAoeArea_Alive(myTurretPosition, attackRadius, true);
                if (enemyHeroesInRange.Count > 0) {
                    // Enemy hero alive nearby, attack it
                    attackTargetIsValid = true;
                    ITargetable enemyHero = enemyHeroesInRange[Random.Range(0, enemyHeroesInRange.Count)];
                    // The lead time is distance divided by rock speed. For example, at distance
                    // 100 and speed 50 it is 2, so the aim shifts by move vector × move speed × 2.
                    float enemyHeroTravelTime = Vector3.Distance(myTurretPosition, enemyHero.GetPosition()) / Object_TrebuchetRock.GetSpeed();
                    attackPosition = enemyHero.GetPosition() + enemyHero.GetMoveVector() * (enemyHero.GetMoveSpeed() * enemyHeroTravelTime) + MyUtils.GetRandomDir() * 5f;
                } else {
                    List<ITargetable> enemyUnitsInRange = Unit.GetUnitsInsideAoeArea(myTurretPosition, attackRadius, true);
                    if (enemyUnitsInRange.Count > 0) {
                        // Enemy unit alive nearby, attack it
                        attackTargetIsValid = true;
                        ITargetable enemyUnit = enemyUnitsInRange[Random.Range(0, enemyUnitsInRange.Count)];
                        float enemyUnitTravelTime = Vector3.Distance(myTurretPosition, enemyUnit.GetPosition()) / Object_TrebuchetRock.GetSpeed();
                        attackPosition = enemyUnit.GetPosition() + enemyUnit.GetMoveVector() * (enemyUnit.GetMoveSpeed() * enemyUnitTravelTime) + MyUtils.GetRandomDir() * 5f;
                    } else {
                        // No units or buildings around, don't attack
                    }
                }
            }

            if (attackTargetIsValid) {
                // The rock starts 400 below the player's y.
                Object_TrebuchetRock.Spawn(new Vector3(spawnX + Random.Range(-20f, 20f), myTurretPosition.y - 400f), attackPosition, true);
            }
        }
    }

    public static void Reset() {
        instance = null;
    }

    public static void Update() {
        // Does nothing before the constructor runs or after Reset.
        if (instance != null) {
            instance.Update_Instance();
        }
    }

}
