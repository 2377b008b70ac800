using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Convoy building placed on the Convoy_N markers of a convoy map.
/// </summary>
public class Building_Convoy : Building {

    private static List<Building_Convoy> convoyList;

    public static void Init_Static() {
        convoyList = new List<Building_Convoy>();
    }

    /// <summary>
    /// A Convoy battle is won only once this is true.
    /// </summary>
    public static bool AllConvoysDead() {
        foreach (Building_Convoy convoy in convoyList) {
            if (!convoy.IsDead()) return false;
        }
        return true;
    }

    protected override void Awake() {
        convoyList.Add(this);
        base.Awake();
    }

    public override void Setup(bool m_isEnemy) {
        healthMax = GameHandler.overmapNode.GetConvoyHealth();
        attackerPositionOffset = new Vector3(0f, 10f);
        base.Setup(m_isEnemy);
    }

    public override float GetSize() {
        return 15f;
    }
}
