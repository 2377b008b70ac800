/// <summary>
/// Kind of damage of a typed Damage_Info.
/// </summary>
public enum DamageType {
    Normal,
}
