/// <summary>
/// What a typed Damage_Info does to its target.
/// </summary>
public enum ActionType {
    Damage,
}
