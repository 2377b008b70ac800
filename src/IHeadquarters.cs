/*
 * Declares what each side's headquarters offers a battle: spawn points for the hero and squads,
 * per-unit roam, defender and wilderness positions, its squads and unit cap, and an Update of its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A side's headquarters in battle: Headquarters_Campaign, _Multiplayer_Lobby or _Empty.
/// </summary>
public interface IHeadquarters {
    void Update();
    bool IsEnemy();
    Vector3 GetPosition();
    Vector3 GetHeroSpawnPosition();
    Vector3 GetSquadSpawnPosition();
    Vector3 GetRoamPosition(Unit unit, bool firstRequest);
    Vector3 GetDefenderPosition(Unit unit);
    Vector3 GetWildernessPosition(Unit unit);
    void SetIdlePositionList(List<Vector3> idlePositionList);
    void AddSquad(Squad squad);
    Squad GetHeroSquad();
    void RefreshSquadUnits(int unitsMax);
    void ReCalculateUnitsMax();
}
