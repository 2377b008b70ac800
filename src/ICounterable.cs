using UnityEngine;

/// <summary>
/// An enemy projectile the player can parry; the live ones are kept in GameHandler.counterList.
/// </summary>
public interface ICounterable {
    bool IsDead();
    bool CanBeCountered();
    void GetCountered();
    Vector3 GetPosition();
    float GetMaxCounterDistance();
    int GetCounterPriority();
}
