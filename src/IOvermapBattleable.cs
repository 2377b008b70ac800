using UnityEngine;

// Anything on the overmap that can take part in an Overmap_Battle.
public interface IOvermapBattleable {

    Vector3 GetPosition();
    bool IsEnemy();
    bool IsPlayer();
    bool IsDead();
    Army GetArmy();
    bool CanBeAttacked();

    int GetOvermapBattleDamage();
    void OvermapDamage(int damage);
    void BeginOvermapBattle(Overmap_Battle overmapBattle);
    void EndOvermapBattle();
    OvermapNode GetDefendingOvermapNode();
}
