/*
 * Tent with four side- and facing-dependent sprite stages chosen by health fraction. Setup takes
 * max health from the overmap node, and SetMaxHealth sets a fixed maximum of 15. Its priority is
 * 50.
 */
using UnityEngine;

public class Building_Tent : Building {

    private bool dirRight;

    public override void Setup(bool m_isEnemy) {
        healthMax = GameHandler.overmapNode.GetCapturePointTentHealth();
        attackerPositionOffset = new Vector3(0, 12f);
        base.Setup(m_isEnemy);
        // Reapplies the stored facing after base setup so the stage-1 sprite matches the side.
        SetDirRight(dirRight);
    }

    /// <summary>
    /// Sets the maximum to 15, refills health to it and refreshes the sprite.
    /// </summary>
    protected override void SetMaxHealth() {
        healthMax = 15;
        health = healthMax;
        UpdateVisualHealth();
    }

    protected override void UpdateVisualHealth() {
        base.UpdateVisualHealth();
        float hp01 = (float)health / healthMax;
        // The thresholds are tested in order and later ones override: at 0.5 the tent shows stage
        // 2, at 0.2 stage 3 and at 0 stage 4. Above 0.7 the sprite is left as it is.
        if (hp01 <= 0.7f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? dirRight ? SpriteHolder.instance.s_TentEnemy_R_2 : SpriteHolder.instance.s_TentEnemy_2 : dirRight ? SpriteHolder.instance.s_TentFriendly_R_2 : SpriteHolder.instance.s_TentFriendly_2;
        }
        if (hp01 <= 0.3f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? dirRight ? SpriteHolder.instance.s_TentEnemy_R_3 : SpriteHolder.instance.s_TentEnemy_3 : dirRight ? SpriteHolder.instance.s_TentFriendly_R_3 : SpriteHolder.instance.s_TentFriendly_3;
        }
        if (hp01 <= 0.0f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? dirRight ? SpriteHolder.instance.s_TentEnemy_R_4 : SpriteHolder.instance.s_TentEnemy_4 : dirRight ? SpriteHolder.instance.s_TentFriendly_R_4 : SpriteHolder.instance.s_TentFriendly_4;
        }
    }

    protected override void SetVisualDead() {
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? dirRight ? SpriteHolder.instance.s_TentEnemy_R_4 : SpriteHolder.instance.s_TentEnemy_4 : dirRight ? SpriteHolder.instance.s_TentFriendly_R_4 : SpriteHolder.instance.s_TentFriendly_4;
    }

    protected override void DestroySelf() {
        base.DestroySelf();
        // The collider is switched off after the base teardown, so the wreck no longer collides.
        transform.GetComponent<BoxCollider2D>().enabled = false;
    }

    public override float GetSize() {
        return 10f;
    }

    public override int GetPriority() {
        return 50;
    }

    /// <summary>
    /// Changing the facing also resets the sprite to the undamaged stage, whatever the current
    /// health.
    /// </summary>
    public void SetDirRight(bool set) {
        this.dirRight = set;
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? dirRight ? SpriteHolder.instance.s_TentEnemy_R_1 : SpriteHolder.instance.s_TentEnemy_1 : dirRight ? SpriteHolder.instance.s_TentFriendly_R_1 : SpriteHolder.instance.s_TentFriendly_1;
    }
}
