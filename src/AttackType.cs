/// <summary>
/// Where a typed Damage_Info comes from.
/// </summary>
public enum AttackType {
    Combo,
}
