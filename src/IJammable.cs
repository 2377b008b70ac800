using UnityEngine;

/// <summary>
/// A building whose firing the player can jam (Building_Turret, Building_Tower).
/// </summary>
public interface IJammable {
}
