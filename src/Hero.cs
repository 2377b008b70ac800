/*
 * Runs one battle knight each frame and is the target others strike through ITargetable. Update
 * decides in a fixed order: a dead knight counts down to respawn, a pushed one slides, a stunned
 * or intro-playing one stands still, passive actions tick, an active action holds the knight, and
 * otherwise it picks a target every half second and uses an action, walks, or swings its sword.
 * Health is a number plus a row of gamepad buttons; the player's sword must press the row in
 * order, and clearing it costs healthAmountPerCombo. Init_Static must run before any knight wakes,
 * and SetHeroInfo or SetOvermapHero before its first Update, since IsEnemy and most methods read
 * heroInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/*
 * Battle knight on either side, built from a Hero_Info
 * Fights with its sword and the Hero_Actions its info holds, the passive ones all the time; the
 * player's knights join the hero squad
**/
public class Hero : MonoBehaviour, ITargetable {

    /// <summary>
    /// Per-hero switches the challenges change right after spawning.
    /// </summary>
    public struct HeroParameters {
        public bool showHeroIntro;
    }

    /// <summary>
    /// Die calls it with the dying knight, after the stats are counted and before the Hero_Died
    /// broadcast.
    /// </summary>
    public delegate void DelOnStateDead(Hero hero);

    // Reach of a sword swing, the time between swings, how far a knight looks for a fight
    private const float ATTACK_DISTANCE = 16f;
    /// <summary>
    /// Shared by sword swings and action spawns, since both reset the same attackTimer.
    /// </summary>
    private const float ATTACK_TIME = 1f;
    private const float FIND_TARGET_DISTANCE = 150f;
    private const float STUN_TIME = 1.5f;
    // Reach within which a knight uses its actions on its target
    private const float ACTION_DISTANCE = 100f;

    /// <summary>
    /// Every hero in the battle, dead ones too; Init_Static creates it for every battle.
    /// </summary>
    public static List<Hero> instanceList;

    /// <summary>
    /// Each Awake adds to this list, so it must exist first; calling it again drops the earlier
    /// battle's heroes from every lookup.
    /// </summary>
    public static void Init_Static() {
        instanceList = new List<Hero>();
    }

    /// <summary>
    /// A linear search that gives null when no knight has the id, as after OnDestroy took it out of
    /// the list.
    /// </summary>
    public static Hero GetInstanceWithUniqueId(ushort uniqueId) {
        foreach (Hero hero in instanceList) {
            if (hero.uniqueId == uniqueId) return hero;
        }
        return null;
    }

    /// <summary>
    /// The living heroes of the isEnemy side within range of the position.
    /// </summary>
    public static List<ITargetable> GetHeroesInsideAoeArea_Alive(Vector3 position, float range, bool isEnemy) {
        List<ITargetable> heroList = new List<ITargetable>();
        foreach (Hero hero in instanceList) {
            // Dead knights and the other side are skipped; the distance test is strict, so a
            // knight exactly at range is left out.
            if (hero.IsDead() || hero.IsEnemy() != isEnemy) continue;
            if (Vector3.Distance(position, hero.GetPosition()) < range) heroList.Add(hero);
        }
        return heroList;
    }

    /// <summary>
    /// Also true when the side has no knights at all, because the loop then finds nobody alive.
    /// </summary>
    public static bool AreAllHeroesDead(bool isEnemy) {
        foreach (Hero hero in instanceList) {
            if (hero.IsEnemy() == isEnemy && !hero.IsDead()) return false;
        }
        return true;
    }


    public Hero_Info heroInfo;
    public HeroParameters heroParameters;
    /// <summary>
    /// Awake sets it; Suicide and SuicideVisual clear it so the knight stays dead.
    /// </summary>
    public bool b_CanRespawn;
    public DelOnStateDead OnStateDead;

    private ushort uniqueId;
    private Overmap_Hero overmapHero;
    private Vector3 spawnPosition;
    private Squad playerSquad;
    private Squad followerSquad;
    private BehaviourHero behaviourHero;
    private int health;
    /// <summary>
    /// Index 0 is the button the next hit must match; an emptied row is refilled at random.
    /// </summary>
    private List<Player.GamepadButton> healthButtonList;
    private bool dead;
    private float respawnTimer;
    private bool introPlaying;
    private bool stopMoving;
    /// <summary>
    /// Picked again every half second and dropped once it dies or cannot be targeted.
    /// </summary>
    private ITargetable target;
    private float attackTimer;
    private float findTargetTimer;
    /// <summary>
    /// While set, the knight stands still and does nothing but tick it.
    /// </summary>
    private Hero_Action activeHeroAction;
    private List<Hero_Action> passiveHeroActionList;
    private UnitAnimation_Hero unitAnimation;
    private float stunTimer;
    private Vector3 moveVector;
    /// <summary>
    /// The push still left to slide through, eased out in Update.
    /// </summary>
    private Vector3 knockbackVector;

    private void Awake() {
        uniqueId = GameHandler.GetNextUniqueId_Hero();
        // Defaults a challenge may change right after spawning.
        heroParameters.showHeroIntro = true;
        b_CanRespawn = true;
        healthButtonList = new List<Player.GamepadButton>();
        passiveHeroActionList = new List<Hero_Action>();
        unitAnimation = new UnitAnimation_Hero();
        instanceList.Add(this);
    }

    public void SetSpawnPosition(Vector3 spawnPosition) {
        this.spawnPosition = spawnPosition;
    }

    public void SetOvermapHero(Overmap_Hero overmapHero) {
        this.overmapHero = overmapHero;
        SetHeroInfo(overmapHero.heroInfo);
    }

    public void SetHeroInfo(Hero_Info heroInfo) {
        this.heroInfo = heroInfo;
        health = heroInfo.health;
        RefreshHealthButtons();
        // Replaces the list, so passives of an earlier info stop being ticked.
        passiveHeroActionList = heroInfo.GetPassiveHeroActionList(this);
    }

    public void SetPlayerSquad(Squad squad) {
        playerSquad = squad;
    }

    public void SetFollowerSquad(Squad squad) {
        followerSquad = squad;
    }

    public void SetBehaviourHero(BehaviourHero behaviourHero) {
        this.behaviourHero = behaviourHero;
        behaviourHero.SetHero(this);
    }

    public int GetSquadUnitMaxAmount() {
        return heroInfo.squadMaxUnitAmount;
    }

    public bool CanPlayHeroIntro() {
        return heroParameters.showHeroIntro;
    }

    public void PlayAnimHeroIntro() {
        introPlaying = true;
        // Update returns early while this is set, and CanBeTargeted is false, so nobody picks the
        // knight as a target.
        moveVector = Vector3.zero;
    }

    public void StopAnimHeroIntro() {
        introPlaying = false;
    }

    public void ShowHeroName() {
        transform.Find("HeroName").gameObject.SetActive(true);
    }

    public void HideHeroName() {
        transform.Find("HeroName").gameObject.SetActive(false);
    }

    public void SetHealthButtonsVisible(bool visible) {
        transform.Find("HealthButtons").gameObject.SetActive(visible);
    }

    public void ChangeLayerToEffectsCamera(bool set) {
        transform.Find("Sprite").gameObject.layer = set ? 13 : 0;
    }

    public void CancelActiveHeroAction() {
        activeHeroAction = null;
    }

    public void StopMoving() {
        // Keeps a knight with no target in place; Update clears it as soon as a target is found.
        stopMoving = true;
        moveVector = Vector3.zero;
    }

    public void TeleportTo(Vector3 position) {
        position.z = 0f;
        transform.position = position;
    }

    public void Heal(int amount) {
        if (IsDead()) return;
        // Capped at full health: 9 of 10 healed by 5 gives 10. A dead knight gains nothing.
        health = Mathf.Min(heroInfo.health, health + amount);
    }

    // An action that is not passive and whose wait is over
    private bool CanSpawnHeroAction() {
        // Passives are left out since they run all the time; CanUse checks the action's cooldown.
        foreach (Hero_ActionInfo heroActionInfo in heroInfo.actionInfoList) {
            if (!heroActionInfo.IsPassive() && heroActionInfo.CanUse()) return true;
        }
        return false;
    }

    public void AddKill() {
        foreach (MapResults.HeroStats heroStats in MapResults.heroStatsList) {
            // Only knights that came from the overmap are counted.
            if (overmapHero != null && heroStats.overmapHero == overmapHero) heroStats.kills++;
        }
    }

    /// <summary>
    /// A flat amount, as the projectiles deal to heroes instead of their Damage_Info.
    /// </summary>
    public void Damage(ITargetableObject attacker, int damageAmount) {
        // The attacker is dropped, so there is no knockback and no attacker reaches Die.
        TakeDamage(damageAmount, null);
    }

    /// <summary>
    /// Hit by someone standing next to it: a soldier or a knight.
    /// </summary>
    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        TakeDamage(attacker is Hero ? damageInfo.hero : damageInfo.minion, attacker);
    }

    /// <summary>
    /// The player's sword: the first health button (or All) takes it; the last one of the row
    /// takes healthAmountPerCombo health and a new row comes up. False for a wrong button.
    /// </summary>
    public bool DamageButton(Player.GamepadButton gamepadButton, ITargetable attacker) {
        if (IsDead() || healthButtonList.Count == 0) return false;
        // All on either side matches anything. With row X, Y: pressing Y fails; X leaves Y and
        // returns true; then Y empties the row and deals the combo damage. On a miss every passive
        // hears it, though only the riposte reacts.
        if (healthButtonList[0] != gamepadButton && healthButtonList[0] != Player.GamepadButton.All && gamepadButton != Player.GamepadButton.All) {
            foreach (Hero_Action heroAction in passiveHeroActionList) {
                heroAction.WrongButton(attacker);
            }
            return false;
        }
        healthButtonList.RemoveAt(0);
        if (healthButtonList.Count == 0) {
            TakeDamage(heroInfo.healthAmountPerCombo, attacker);
            // The new row is drawn even when the hit was lethal; Respawn draws another anyway.
            RefreshHealthButtons();
        }
        return true;
    }

    private void RefreshHealthButtons() {
        healthButtonList.Clear();
        // A heroHealthSize of 0 leaves the row empty, and DamageButton then refuses every press.
        for (int i = 0; i < heroInfo.heroHealthSize; i++) {
            healthButtonList.Add(Random.Range(0, 2) == 0 ? Player.GamepadButton.X : Player.GamepadButton.Y);
        }
    }

    private void TakeDamage(int amount, ITargetable attacker) {
        if (IsDead()) return;
        health -= amount;
        // Pushed 4 units away from a known attacker; an overkill is set back to 0 in Die.
        if (attacker != null) Knockback(attacker.GetPosition(), 4f);
        if (health <= 0) {
            Die(attacker);
        }
    }

    private void Die(ITargetable attacker) {
        health = 0;
        // State is set before the callbacks, so listeners already see the knight dead with no
        // action.
        dead = true;
        moveVector = Vector3.zero;
        activeHeroAction = null;
        // Only the sprite hides; the object stays so Update can count down the respawn.
        transform.Find("Sprite").gameObject.SetActive(false);
        SetHealthButtonsVisible(false);
        HideHeroName();

        foreach (MapResults.HeroStats heroStats in MapResults.heroStatsList) {
            if (overmapHero != null && heroStats.overmapHero == overmapHero) heroStats.deaths++;
        }
        if (IsEnemy()) {
            GameState_Stats.AddStats(GameState_Stats.Type.KnightKilled);
        } else {
            GameState_Stats.AddStats(GameState_Stats.Type.FriendlyKnightKilled);
        }
        if (attacker != null && attacker.IsPlayer()) {
            GameState_Stats.AddStats(GameState_Stats.Type.PlayerKnightsKilled);
        }
        respawnTimer = heroInfo.respawnTimer;

        if (OnStateDead != null) OnStateDead(this);
        Event_Speaker.Broadcast(Event_Trigger.Hero_Died, this);
    }

    /// <summary>
    /// Returns to spawnPosition, which is the zero vector when SetSpawnPosition was never called.
    /// </summary>
    private void Respawn() {
        dead = false;
        health = heroInfo.health;
        RefreshHealthButtons();
        transform.position = spawnPosition;
        transform.Find("Sprite").gameObject.SetActive(true);
        SetHealthButtonsVisible(true);
        ShowHeroName();
    }

    public void Suicide() {
        // Die runs before the flag is cleared, so OnStateDead listeners still see b_CanRespawn
        // true.
        Die(null);
        b_CanRespawn = false;
    }

    // Gone without a trace: no events; it leaves the list as it goes (the callers walk the list
    // while they order it)
    public void SuicideVisual() {
        dead = true;
        b_CanRespawn = false;
        // Unity destroys the object at the end of the frame, so OnDestroy leaves the list after
        // the callers are done walking it.
        Destroy(gameObject);
    }

    private void OnDestroy() {
        instanceList.Remove(this);
    }

    private void Update() {
        float deltaTime = Time.deltaTime;
        if (dead) {
            // The countdown halts once the map is over; enemy knights report it to the knight list
            // window.
            if (b_CanRespawn && !GameHandler.IsMapOver()) {
                respawnTimer -= deltaTime;
                if (IsEnemy()) Window_HeroInfoList.UpdateHeroDead(heroInfo, respawnTimer, heroInfo.respawnTimer);
                if (respawnTimer <= 0f) Respawn();
            }
            return;
        }
        if (knockbackVector != Vector3.zero) {
            // Each frame moves a min(1, 10·dt) share of the push: at 60 fps about a sixth, so a
            // push of 4 moves about 0.67 and leaves 3.33. It still slides during a stun.
            transform.position += knockbackVector * Mathf.Min(1f, 10f * deltaTime);
            knockbackVector -= knockbackVector * Mathf.Min(1f, 10f * deltaTime);
            if (knockbackVector.magnitude < .1f) knockbackVector = Vector3.zero;
        }
        if (introPlaying || stunTimer > 0f) {
            // Also runs during an intro, where it may go below zero; only a positive value stuns.
            stunTimer -= deltaTime;
            return;
        }
        // Passives keep working while an active action winds up.
        foreach (Hero_Action heroAction in passiveHeroActionList) {
            heroAction.Update(deltaTime);
        }
        if (activeHeroAction != null) {
            moveVector = Vector3.zero;
            if (activeHeroAction.Update(deltaTime)) activeHeroAction = null;
            return;
        }

        attackTimer -= deltaTime;
        findTargetTimer -= deltaTime;
        if (target != null && (target.IsDead() || !target.CanBeTargeted())) target = null;
        if (findTargetTimer <= 0f) {
            // The search replaces the target even when the old one is still valid; enemy knights
            // use the search that puts units first.
            findTargetTimer = .5f;
            target = IsEnemy() ?
                Unit.GetFriendlyTargetPrioritizeUnits(GetPosition(), FIND_TARGET_DISTANCE) :
                Unit.GetEnemyTarget(GetPosition(), FIND_TARGET_DISTANCE);
        }

        if (target != null) {
            stopMoving = false;
            float distance = Vector3.Distance(GetPosition(), target.GetPosition());
            // ACTION_DISTANCE is far beyond sword reach, so a knight with an action ready uses it
            // from up to 100 away instead of walking in; buildings only ever take the sword.
            if (attackTimer <= 0f && distance < ACTION_DISTANCE && !(target is Building) && CanSpawnHeroAction()) {
                attackTimer = ATTACK_TIME;
                moveVector = Vector3.zero;
                activeHeroAction = heroInfo.SpawnHeroAction(this, unitAnimation, target);
            } else if (distance > ATTACK_DISTANCE + (target is Building ? (target as Building).GetSize() : 0f)) {
                MoveTowards(target.GetPosition(), deltaTime);
            } else {
                moveVector = Vector3.zero;
                if (attackTimer <= 0f) {
                    attackTimer = ATTACK_TIME;
                    Attack(target);
                }
            }
        } else if (!stopMoving) {
            MoveTowards(GetDestination(), deltaTime);
        }
    }

    private void Attack(ITargetable target) {
        // The player is matched by reference first; any other kind falls to the interface call
        // with no attacker.
        if (target == (ITargetable)Player.instance) {
            Player.instance.Damage(heroInfo.damageInfo);
        } else if (target is Unit) {
            (target as Unit).Damage(this, heroInfo.damageInfo);
        } else if (target is Hero) {
            (target as Hero).Damage(this, heroInfo.damageInfo);
        } else if (target is Building) {
            (target as Building).Damage(this, heroInfo.damageInfo);
        } else {
            target.Damage(null, heroInfo.damageInfo);
        }
    }

    // With no one to fight: its squad's orders, else toward the other side's headquarters
    private Vector3 GetDestination() {
        Vector3 moveToPosition;
        // Squad orders come before the march on the opposing headquarters; with neither, the
        // knight stays put.
        if (behaviourHero != null && behaviourHero.GetMoveToPosition(out moveToPosition)) return moveToPosition;
        if (playerSquad != null) return playerSquad.GetMoveTo();
        IHeadquarters opponent = Headquarters.GetHeadquarters(!IsEnemy());
        if (opponent != null) return opponent.GetPosition();
        return GetPosition();
    }

    private void MoveTowards(Vector3 destination, float deltaTime) {
        destination.z = 0f;
        // Within 5 units counts as arrived, which stops jitter around the point.
        if (Vector3.Distance(GetPosition(), destination) < 5f) {
            moveVector = Vector3.zero;
            return;
        }
        moveVector = (destination - GetPosition()).normalized;
        // The step never passes the destination: speed 50 at dt .02 gives 1, and with 0.5 left it
        // moves 0.5.
        transform.position += moveVector * Mathf.Min(GetMoveSpeed() * deltaTime, Vector3.Distance(GetPosition(), destination));
    }


    /* BEGIN: ITargetable */
    public Vector3 GetPosition() {
        return transform.position;
    }

    public Vector3 GetMoveVector() {
        return moveVector;
    }

    public float GetMoveSpeed() {
        return heroInfo.speed;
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
        return heroInfo.IsEnemy();
    }

    public bool IsDead() {
        return dead;
    }

    public bool CanBeTargeted() {
        // Knights in their intro cannot be picked as targets.
        return !dead && !introPlaying;
    }

    public bool CanBeDamagedBy(ITargetableObject attacker) {
        return !dead;
    }

    public void Damage(ITargetableObject attacker, Damage_Info damageInfo) {
        // Always the hero part of the info, with no attacker, so there is no knockback.
        TakeDamage(damageInfo.hero, null);
    }

    /// <summary>
    /// A combo takes a row of health.
    /// </summary>
    public void DamagePlayerCombo(Player.Combo combo) {
        // The combo itself is ignored; the knight is pushed away from the player.
        TakeDamage(heroInfo.healthAmountPerCombo, Player.instance);
    }

    public List<Player.GamepadButton> GetHealthButtonList() {
        // The live list is returned, so a caller that changes it changes the knight's row.
        return healthButtonList;
    }

    public void GetStunned() {
        // Sets the stun again rather than adding to what is left.
        stunTimer = STUN_TIME;
        moveVector = Vector3.zero;
    }

    public void Knockback(Vector3 knockbackFrom, float knockbackAmount) {
        // Adds to any push still sliding; from the knight's own position normalized gives zero, so
        // nothing happens.
        knockbackVector += (GetPosition() - knockbackFrom).normalized * knockbackAmount;
    }
    /* END: ITargetable */
}
