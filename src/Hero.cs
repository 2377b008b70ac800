using System.Collections.Generic;
using UnityEngine;

/*
 * Battle knight on either side, built from a Hero_Info
 * Fights with the Hero_Actions its info holds; the player's knights join the hero squad
**/
public class Hero : MonoBehaviour, ITargetable {

    /// <summary>
    /// Per-hero switches the challenges change right after spawning.
    /// </summary>
    public struct HeroParameters {
        public bool showHeroIntro;
    }

    public delegate void DelOnStateDead(Hero hero);

    /// <summary>
    /// Every hero in the battle, dead ones too; Init_Static creates it for every battle.
    /// </summary>
    public static List<Hero> instanceList;

    public static void Init_Static() {
        instanceList = new List<Hero>();
    }

    public static Hero GetInstanceWithUniqueId(ushort uniqueId) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The living heroes of the isEnemy side within range of the position.
    /// </summary>
    public static List<ITargetable> GetHeroesInsideAoeArea_Alive(Vector3 position, float range, bool isEnemy) {
        throw new System.NotImplementedException();
    }

    public static bool AreAllHeroesDead(bool isEnemy) {
        throw new System.NotImplementedException();
    }


    public Hero_Info heroInfo;
    public HeroParameters heroParameters;
    public bool b_CanRespawn;
    public DelOnStateDead OnStateDead;

    private ushort uniqueId;

    public void SetSpawnPosition(Vector3 spawnPosition) {
        throw new System.NotImplementedException();
    }

    public void SetOvermapHero(Overmap_Hero overmapHero) {
        throw new System.NotImplementedException();
    }

    public void SetHeroInfo(Hero_Info heroInfo) {
        throw new System.NotImplementedException();
    }

    public void SetPlayerSquad(Squad squad) {
        throw new System.NotImplementedException();
    }

    public void SetFollowerSquad(Squad squad) {
        throw new System.NotImplementedException();
    }

    public void SetBehaviourHero(BehaviourHero behaviourHero) {
        throw new System.NotImplementedException();
    }

    public int GetSquadUnitMaxAmount() {
        throw new System.NotImplementedException();
    }

    public bool CanPlayHeroIntro() {
        throw new System.NotImplementedException();
    }

    public void PlayAnimHeroIntro() {
        throw new System.NotImplementedException();
    }

    public void StopAnimHeroIntro() {
        throw new System.NotImplementedException();
    }

    public void ShowHeroName() {
        throw new System.NotImplementedException();
    }

    public void HideHeroName() {
        throw new System.NotImplementedException();
    }

    public void SetHealthButtonsVisible(bool visible) {
        throw new System.NotImplementedException();
    }

    public void ChangeLayerToEffectsCamera(bool set) {
        throw new System.NotImplementedException();
    }

    public void CancelActiveHeroAction() {
        throw new System.NotImplementedException();
    }

    public void StopMoving() {
        throw new System.NotImplementedException();
    }

    public void TeleportTo(Vector3 position) {
        throw new System.NotImplementedException();
    }

    public void AddKill() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// A flat amount, as the projectiles deal to heroes instead of their Damage_Info.
    /// </summary>
    public void Damage(ITargetableObject attacker, int damageAmount) {
        throw new System.NotImplementedException();
    }

    public void Suicide() {
        throw new System.NotImplementedException();
    }

    public void SuicideVisual() {
        throw new System.NotImplementedException();
    }


    /* BEGIN: ITargetable */
    public Vector3 GetPosition() {
        return transform.position;
    }

    public Vector3 GetMoveVector() {
        throw new System.NotImplementedException();
    }

    public float GetMoveSpeed() {
        throw new System.NotImplementedException();
    }

    public Transform GetTransform() {
        return transform;
    }

    public ushort GetUniqueId() {
        return uniqueId;
    }

    public bool IsPlayer() {
        return false;
    }

    public bool IsEnemy() {
        throw new System.NotImplementedException();
    }

    public bool IsDead() {
        throw new System.NotImplementedException();
    }

    public bool CanBeTargeted() {
        throw new System.NotImplementedException();
    }

    public bool CanBeDamagedBy(ITargetableObject attacker) {
        throw new System.NotImplementedException();
    }

    public void Damage(ITargetableObject attacker, Damage_Info damageInfo) {
        throw new System.NotImplementedException();
    }

    public void DamagePlayerCombo(Player.Combo combo) {
        throw new System.NotImplementedException();
    }

    public List<Player.GamepadButton> GetHealthButtonList() {
        throw new System.NotImplementedException();
    }

    public void GetStunned() {
        throw new System.NotImplementedException();
    }

    public void Knockback(Vector3 knockbackFrom, float knockbackAmount) {
        throw new System.NotImplementedException();
    }
    /* END: ITargetable */
}
