using UnityEngine;

/// <summary>
/// A side's headquarters in battle: Headquarters_Campaign, _Multiplayer_Lobby or _Empty.
/// </summary>
public interface IHeadquarters {
    void Update();
    bool IsEnemy();
    Vector3 GetPosition();
    Vector3 GetHeroSpawnPosition();
    void AddSquad(Squad squad);
    Squad GetHeroSquad();
    void RefreshSquadUnits(int unitsMax);
    void ReCalculateUnitsMax();
}
