/*
 * Gate building that registers itself in a shared static list, builds grids of standing spots for
 * attackers outside and inside the gate, and hands each attacking unit one spot drawn at random
 * without replacement. A Left and a Right gate can be linked as neighbours so that their combined
 * health drives one damaged sprite on the Left gate. The Right gate hides its own sprite and
 * forwards health refreshes to its neighbour. Init_Static must run before any gate wakes, because
 * Awake adds to the list. Spawn picks the prefab from an integer type, instantiates it and calls
 * Setup.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey;

public class Building_Gate : Building {

    /// <summary>
    /// Created by Init_Static and filled by each gate's Awake, so it is null until Init_Static has
    /// run.
    /// </summary>
    public static List<Building_Gate> buildingGateList;

    /// <summary>
    /// Left and Right are the two halves of a paired gate, and the Left half draws the shared
    /// damage sprite; Double stands alone and uses its own health for its sprites.
    /// </summary>
    public enum GateType {
        Left,
        Right,
        Double,
    }

    public static void Init_Static() {
        buildingGateList = new List<Building_Gate>();
    }

    public GateType gateType;
    public Building_Gate neighbourGate;
    /// <summary>
    /// The full lists are fixed templates; the Remaining copies shrink as spots are handed out and
    /// are refilled from the templates once empty.
    /// </summary>
    private List<Vector3> attackerPositionListInside;
    private List<Vector3> attackerPositionListOutside;
    private List<Vector3> attackerPositionListInsideRemaining;
    private List<Vector3> attackerPositionListOutsideRemaining;
    private Vector3 positionInside;
    private Vector3 positionOutside;

    protected override void Awake() {
        buildingGateList.Add(this);

        attackerPositionListOutside = new List<Vector3>();
        // The first outside spot sits at offset (17, -17); for Right and Double the grid is then
        // recentred on x = 0, while for Left it stays centred at x = 17.
        Vector3 offset = new Vector3(17f, -17f);
        attackerPositionListOutside.Add(GetPosition() + offset);
        if (gateType == GateType.Right) {
            offset.x = 0f;
        }
        if (gateType == GateType.Double) {
            offset.x = 0f;
        }

        // 3 rows times 5 columns on each side give 30 spots, plus the first one, 31 in all; for
        // example i = 1, j = 2 adds offset + (14, -10) and offset + (-14, -10).
        for (int i = 0; i < 3; i++) {
            for (int j = 1; j < 6; j++) {

                attackerPositionListOutside.Add(GetPosition() + offset + new Vector3(7 * j, -10 * i));
                attackerPositionListOutside.Add(GetPosition() + offset + new Vector3(-7 * j, -10 * i));
            }
        }


        attackerPositionListInside = new List<Vector3>();
        // The inside grid has 3 rows of 3 columns on each side at 10-unit spacing above the gate,
        // 18 spots plus the (17, 20) one, 19 in all; its x offset stays 17 for every gate type.
        offset = new Vector3(17f, 20f);
        attackerPositionListInside.Add(GetPosition() + offset);

        for (int i = 0; i < 3; i++) {
            for (int j = 1; j < 4; j++) {
                attackerPositionListInside.Add(GetPosition() + offset + new Vector3(10 * j, 10 * i));
                attackerPositionListInside.Add(GetPosition() + offset + new Vector3(-10 * j, 10 * i));
            }
        }

        // Copies, so that removals while assigning spots leave the templates intact.
        attackerPositionListInsideRemaining = new List<Vector3>(attackerPositionListInside);
        attackerPositionListOutsideRemaining = new List<Vector3>(attackerPositionListOutside);

        unitAttackPositionDic = new Dictionary<Unit, Vector3>();

        base.Awake();
    }

    /// <summary>
    /// Health max and the attacker cap of 30 are set before base.Setup so they are already in place
    /// when it runs.
    /// </summary>
    public override void Setup(bool m_isEnemy) {
        healthMax = 200;
        SetMaxAttackerCount(30);
        switch (gateType) {
        case GateType.Left: break;
        case GateType.Right:
            // Only the Right half hides its sprite, so a linked pair shows a single picture drawn
            // by the Left half.
            transform.Find("Sprite").GetComponent<SpriteRenderer>().enabled = false;
            break;
        }
        transform.Find("Shield").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_ShieldRed : SpriteHolder.instance.s_ShieldBlue;

        base.Setup(m_isEnemy);
    }

    protected override void UpdateVisualHealth() {
        base.UpdateVisualHealth();
        float hp01 = (float)health / healthMax;
        switch (gateType) {
        case GateType.Left:
            // With a neighbour the two fractions are averaged: Left at 200/200 and Right at 80/200
            // give (1.0 + 0.4) / 2 = 0.7, which meets the first threshold.
            if (neighbourGate != null) {
            hp01 += (float)neighbourGate.health / neighbourGate.healthMax;
            hp01 /= 2f;
            }
    // The thresholds are tested in order and the last match wins: at 0.25 both 0.7 and 0.3 match,
    // so the stage-3 sprite stays. Above 0.7 the sprite is left unchanged.
    if (hp01 <= 0.7f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_DoubleGate_2 : SpriteHolder.instance.s_DoubleGate_2; ;
    }
    if (hp01 <= 0.3f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_DoubleGate_3 : SpriteHolder.instance.s_DoubleGate_3; ;
    }
    if (hp01 <= 0.0f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_DoubleGate_4 : SpriteHolder.instance.s_DoubleGate_4; ;
    }
            break;
        case GateType.Right:
            // The Right half updates its neighbour, so damage to it shows on the Left half's
            // shared sprite.
            if (neighbourGate != null) {
            neighbourGate.UpdateVisualHealth();
            }
  break;
        case GateType.Double:
if (hp01 <= 0.7f) {
    transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_SingleGate_2 : SpriteHolder.instance.s_SingleGate_2; ;
}
if (hp01 <= 0.3f) {
    transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_SingleGate_3 : SpriteHolder.instance.s_SingleGate_3; ;
}
if (hp01 <= 0.0f) {
    transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_SingleGate_4 : SpriteHolder.instance.s_SingleGate_4; ;
}
            break;
        }
    }

    /// <summary>
    /// Only Double switches to a destroyed sprite here; Left and Right keep the sprite they already
    /// show.
    /// </summary>
    protected override void SetVisualDead() {
        switch (gateType) {
        case GateType.Left: break;
        case GateType.Right: break;
        case GateType.Double:
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_SingleGate_4 : SpriteHolder.instance.s_SingleGate_4; ;
            break;
        }
    }

    /// <summary>
    /// Refills current health to the new maximum as well.
    /// </summary>
    public void SetHealthMax(int healthMax) {
        this.healthMax = healthMax;
        health = healthMax;
    }

    public override float GetSize() {
        return 15f;
    }

    public override int GetPriority() {
        return 50;
    }

    public void SetNeighbourGate(Building_Gate gate) {
        this.neighbourGate = gate;
    }

    /// <summary>
    /// A unit keeps the spot it got first, and later calls return it whatever outsideAttack says.
    /// Spots are drawn without replacement, so once all 31 outside (or 19 inside) spots are taken
    /// the pool refills and later units share spots.
    /// </summary>
    public Vector3 GetUnitAttackPosition(Unit unit, bool outsideAttack) {
        if (!unitAttackPositionDic.ContainsKey(unit)) {
            if (outsideAttack) {
                int index = UnityEngine.Random.Range(0, attackerPositionListOutsideRemaining.Count);
                unitAttackPositionDic[unit] = this.attackerPositionListOutsideRemaining[index];
                attackerPositionListOutsideRemaining.RemoveAt(index);
                if (attackerPositionListOutsideRemaining.Count <= 0) {
                    attackerPositionListOutsideRemaining = new List<Vector3>(attackerPositionListOutside);
                }
            } else {
                int index = UnityEngine.Random.Range(0, attackerPositionListInsideRemaining.Count);
                unitAttackPositionDic[unit] = this.attackerPositionListInsideRemaining[index];
                attackerPositionListInsideRemaining.RemoveAt(index);
                if (attackerPositionListInsideRemaining.Count <= 0) {
                    attackerPositionListInsideRemaining = new List<Vector3>(attackerPositionListInside);
                }
            }
        }
        return unitAttackPositionDic[unit];
    }

    public Bounds GetBoxColliderBounds() {
        return transform.GetComponent<BoxCollider2D>().bounds;
    }

    protected override void DestroySelf() {
        // Makes the shield fully transparent before the base teardown runs.
        transform.Find("Shield").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0f);
        base.DestroySelf();
    }

    public void DestroyBoxCollider() {
        transform.GetComponent<BoxCollider2D>().enabled = false;
    }

    /// <summary>
    /// gateType 1 selects the Right prefab, 2 the Double prefab, and any other value keeps the Left
    /// prefab.
    /// </summary>
    public static Building_Gate Spawn(Vector3 pos, bool isEnemy, int gateType) {
        Transform buildingTransform;
        Transform prefab = GameHandler.pfBuilding_Gate_L;
        switch (gateType) {
        case 1: prefab = GameHandler.pfBuilding_Gate_R; break;
        case 2: prefab = GameHandler.pfBuilding_Gate_Double; break;
        }
        buildingTransform = Instantiate(prefab, pos, Quaternion.identity).transform;
        Building_Gate buildingGate = buildingTransform.GetComponent<Building_Gate>();
        // The attacker grids were built in Awake from the prefab's own gateType, so Setup only
        // adds health, cap and side visuals.
        buildingGate.Setup(isEnemy);
        return buildingGate;
    }
}
