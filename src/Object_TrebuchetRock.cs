/*
 * Flies a trebuchet rock from a launch point to a fixed ground position, spinning and shrinking
 * from scale 3 to 0.7 on the way. On arrival it hits everything in a 35-unit area. Setup fixes the
 * direction, the start scale and the per-second scale change. Update steps the rock toward the
 * target. At impact it damages units and buildings on the side chosen by damageIsEnemy, stuns
 * non-heroes, knocks units back, and records damage and kill stats. GetCountered is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class Object_TrebuchetRock : MonoBehaviour, ITargetableObject {
    
    public static List<Object_TrebuchetRock> instanceList;

    /// <summary>
    /// The field initialiser reads the public static GetSpeed (500), so the flight speed is known
    /// without an instance.
    /// </summary>
    private float speed = GetSpeed();
    
    private Vector3 aimVector;
    private Vector3 flyingEuler;
    private Vector3 targetPos;
    /// <summary>
    /// Selects which side the impact damages; IsEnemy returns its opposite.
    /// </summary>
    private bool damageIsEnemy;
    private const float startSize = 3f;
    private const float endSize = .7f;
    private Vector3 localScale;
    private float sizeChanger;

    private ushort uniqueId;
    private Damage_Info damageInfo;
    
    public static float GetSpeed() {
        return 500f;
    }

    public static void Init_Static() {
        instanceList = new List<Object_TrebuchetRock>();
    }

    public void Setup(Vector3 fromPos, Vector3 targetPos, bool damageIsEnemy) {
        this.damageIsEnemy = damageIsEnemy;
        this.targetPos = targetPos;
        damageInfo = new Damage_Info(0, 2, 3, 3, 3, 20);

        //Center Target
        Vector3 aimVector = targetPos - fromPos;
        aimVector = aimVector.normalized;
        transform.position = fromPos;
        this.aimVector = aimVector;
        float angle = Mathf.Atan2(aimVector.y, aimVector.x) * 180f / Mathf.PI;
        flyingEuler = new Vector3(0, 0, angle);
        transform.localEulerAngles = flyingEuler;
        localScale = new Vector3(startSize, startSize);
        transform.localScale = localScale;
        // Scale change per second, so the rock reaches endSize on arrival. For example, 250 units
        // at 500 per second takes 0.5 s, giving (0.7 - 3) / 0.5 = -4.6 per second.
        sizeChanger = (endSize - startSize) / (Vector3.Distance(fromPos, targetPos) / speed);
        instanceList.Add(this);
    }

    void Update() {
        float moveAmount = Mathf.Min(speed * Time.deltaTime, Vector3.Distance(GetPosition(), targetPos));
        // Spins 1440° per second, separate from aimVector.
        flyingEuler.z += 1440f * Time.deltaTime;
        transform.localEulerAngles = flyingEuler;
        transform.position += aimVector * moveAmount;
        localScale.x += sizeChanger * Time.deltaTime;
        localScale.y += sizeChanger * Time.deltaTime;
        transform.localScale = localScale;
        // Impact triggers within 10 units, because a 500-per-second rock can step past the exact
        // point. The step is capped at the remaining distance, so a long frame still lands.
        if (Vector3.Distance(GetPosition(), targetPos) < 10f) {
            float aoeSize = 35f;
            // Damage is applied once, on the impact frame, to every qualifying target rather than
            // to the first.
            List<ITargetable> units = Unit.GetUnitsInsideAoeArea(GetPosition(), aoeSize, damageIsEnemy);
            foreach (ITargetable unitTarget in units) {
                if (!unitTarget.CanBeDamagedBy(this)) continue;
                // Heroes are not stunned. The damage stat uses damageInfo's minion or hero field
                // to match the target type.
                if (!(unitTarget is Hero)) {
                    unitTarget.GetStunned();
                    GameState_Stats.AddStats(GameState_Stats.Type.TrebuchetBattleUnitDamage, damageInfo.minion);
                } else {
                    GameState_Stats.AddStats(GameState_Stats.Type.TrebuchetBattleUnitDamage, damageInfo.hero);
                }
                // Knockback comes before damage, and the kill stat is checked after damage, so a
                // target killed by this hit is counted.
                unitTarget.Knockback(GetPosition(), 20f);
                unitTarget.Damage(this, damageInfo);
                if (unitTarget.IsDead()) {
                    GameState_Stats.AddStats(GameState_Stats.Type.TrebuchetBattleUnitKills);
                }
            }
            // Buildings take damage only, with no stun or knockback.
            List<ITargetable> buildings = Building.GetTargetsInsideAoeArea_Alive(GetPosition(), aoeSize, damageIsEnemy);
            foreach (ITargetable building in buildings) {
                if (!building.CanBeDamagedBy(this)) continue;
                building.Damage(this, damageInfo);
                GameState_Stats.AddStats(GameState_Stats.Type.TrebuchetBattleBuildingDamage, damageInfo.building);
                if (building.IsDead()) {
                    GameState_Stats.AddStats(GameState_Stats.Type.TrebuchetBattleBuildingKills);
                }
            }
            // Debris and camera shake, then removal, all on the impact frame.
            Emiter_DebrisFlying.Spawn(GetPosition(), aimVector);
            GameHandler.ShakeCamera(2f, .1f);
            DestroySelf();
        }
    }

    private void DestroySelf() {
        instanceList.Remove(this);
        Destroy(gameObject);
    }

    public void SetUniqueId(ushort uniqueId) {
        this.uniqueId = uniqueId;
    }
    
    public ushort GetUniqueId() {
        return uniqueId;
    }

    /* BEGIN: ITargetableObject */
    public Vector3 GetPosition() {
        return transform.position;
    }
    
    public bool IsEnemy() {
        return !damageIsEnemy;
    }

    public bool IsFromEnemy() {
        return !damageIsEnemy;
    }
    
    public bool IsFromPlayer() {
        return false;
    }

    /// <summary>
    /// Left empty, so calling it has no effect on the rock.
    /// </summary>
    public void GetCountered() {
    }
    /* END: ITargetableObject */

    
    //////                     ///////
    /* BEGIN: STATIC FUNCTIONS */
    //////                     ///////

    public static void Spawn(Vector3 fromPos, Vector3 targetPos, bool damageIsEnemy) {
        // The prefab comes from SpriteHolder, while the other objects here use GameHandler.
        Transform trans = ((Transform)Object.Instantiate(SpriteHolder.instance.t_pfObject_TrebuchetRock)).transform;
        trans.GetComponent<Object_TrebuchetRock>().Setup(fromPos, targetPos, damageIsEnemy);
    }
    /* END: STATIC FUNCTIONS */
}
