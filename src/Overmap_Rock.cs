/*
 * Moves a projectile in a straight line at 35 units per second toward an overmap battleable and
 * deals a fixed amount of damage when it reaches it. Each Update re-aims at the target's current
 * position. The rock is removed through Overmap.DestroyRock when the target is missing, fighting,
 * or a dead unit that is not a node or node holder. A saved rock gets its target back by index
 * when SaveLoad runs LinkReferences.
 */
using UnityEngine;
using System;
using Pathfinding;

public class Overmap_Rock {

    public IOvermapBattleable target;
    public Vector2 position;

    int damage;
    private float speed = 35f;

    public Overmap_Rock(Vector2 position, IOvermapBattleable target, int damage) {
        this.position = position;
        this.target = target;
        this.damage = damage;
    }

    public Overmap_Rock(string save) {
        string[] content = MyUtils.SplitString(save, "#OVERMAPROCK#");
        position = MyUtils.Load_Vector2(content[1], 1000f);
        damage = int.Parse(content[2]);

        SaveLoad.LinkReferences += delegate () {
            target = Overmap.Load_Index_IOvermapBattleable(content[0]);
        };
    }

    public void Update() {
        if (target == null) {
            Overmap.DestroyRock(this);
            return;
        }

        if (Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
            Overmap.DestroyRock(this);
            return;
        }

        if (target.IsDead()) {
            // Nodes and node holders stay valid targets even when they are dead.
            if (!(target is OvermapNode) && !(target is Overmap_NodeArmyHolder)) {
                Overmap.DestroyRock(this);
                return;
            }
        }

        Vector2 dir = (Vector2)target.GetPosition() - position;
        dir.Normalize();

        float targetDist = Vector3.Distance(target.GetPosition(), position);

        position += dir * speed * Overmap.deltaTime;

        float targetDistAfterMoving = Vector3.Distance(target.GetPosition(), position);
        // A hit is counted within 3 units, or when the step overshoots and the distance grows. For
        // example, with a 14-unit step from 4 units away, the rock lands 10 beyond the target, 10
        // is greater than 4, and the hit counts.
        if (targetDistAfterMoving < 3f || targetDistAfterMoving > targetDist) {
            target.OvermapDamage(damage);
            GameState_Stats.AddStats(GameState_Stats.Type.TrebuchetOvermapKills, damage);
            Overmap.DestroyRock(this);
        }
    }

    public Vector3 GetPosition() {
        return position;
    }

    #region SAVE_LOAD
    public static string Save_Static(Overmap_Rock single) {
        return single.Save();
    }
    /// <summary>
    /// The target is saved first because the load constructor reads it from index 0.
    /// </summary>
    public string Save() {
        string[] content = new[] {
            "" + Overmap.Save_Index_IOvermapBattleable(target),
            MyUtils.Save_Vector2(position, 1000f),
            "" + damage
        };
        return string.Join("#OVERMAPROCK#", content);
    }
    public static Overmap_Rock Load(string save) {
        return new Overmap_Rock(save);
    }
    #endregion
}
