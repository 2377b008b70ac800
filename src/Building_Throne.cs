/*
 * Throne whose max health comes from the current overmap node. It accepts up to 30 attackers and
 * shows four side-coloured sprites by health fraction. Spawn takes its prefab from SpriteHolder,
 * instantiates it and runs Setup.
 */
using UnityEngine;

public class Building_Throne : Building {

    public override void Setup(bool m_isEnemy) {
        healthMax = GameHandler.overmapNode.GetCapturePointThroneHealth();
        attackerPositionOffset = new Vector3(0, 12f);
        base.Setup(m_isEnemy);
        // The undamaged sprite is set after base.Setup, once the side is known.
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_ThroneEnemy_1 : SpriteHolder.instance.s_ThroneFriendly_1;
        SetMaxAttackerCount(30);
    }

    protected override void UpdateVisualHealth() {
        base.UpdateVisualHealth();
        float hp01 = (float)health / healthMax;
        // The thresholds are tested in order and the last match wins: at 0.5 the throne shows
        // stage 2, at 0.35 stage 3, and at 0 stage 4.
        if (hp01 <= 0.7f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_ThroneEnemy_2 : SpriteHolder.instance.s_ThroneFriendly_2;
        }
        if (hp01 <= 0.4f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_ThroneEnemy_3 : SpriteHolder.instance.s_ThroneFriendly_3;
        }
        if (hp01 <= 0.0f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_ThroneEnemy_4 : SpriteHolder.instance.s_ThroneFriendly_4;
        }
    }

    protected override void SetVisualDead() {
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_ThroneEnemy_4 : SpriteHolder.instance.s_ThroneFriendly_4;
    }

    protected override void DestroySelf() {
        base.DestroySelf();
    }

    public override float GetSize() {
        return 10f;
    }

    public override int GetPriority() {
        return 90;
    }

    /// <summary>
    /// Setup runs after instantiation, so the side, health and attacker cap are applied before the
    /// throne is returned.
    /// </summary>
    public static Building_Throne Spawn(Vector3 pos, bool isEnemy) {

         Transform buildingTransform = Instantiate(SpriteHolder.instance.t_pfBuilding_Throne, pos, Quaternion.identity);
        Building_Throne buildingDefence = buildingTransform.GetComponent<Building_Throne>();
        buildingDefence.Setup(isEnemy);
        return buildingDefence;
    }
}
