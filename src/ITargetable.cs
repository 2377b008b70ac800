using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anything in battle that can be aimed at and hurt: Player, RemotePlayer, Unit, Hero, Building.
/// </summary>
public interface ITargetable {
    Vector3 GetPosition();
    Vector3 GetMoveVector();
    float GetMoveSpeed();
    Transform GetTransform();
    ushort GetUniqueId();
    bool IsPlayer();
    bool IsEnemy();
    bool IsDead();
    bool CanBeTargeted();
    bool CanBeDamagedBy(ITargetableObject attacker);
    void Damage(ITargetableObject attacker, Damage_Info damageInfo);
    void DamagePlayerCombo(Player.Combo combo);
    List<Player.GamepadButton> GetHealthButtonList();
    void GetStunned();
    void Knockback(Vector3 knockbackFrom, float knockbackAmount);
}
