using System.Collections.Generic;
using UnityEngine;

/*
 * The battle player: movement, dash, attacks, parry, combos
 * Lives in GameScene; GameHandler calls Init with the player and combo info
**/
public class Player : MonoBehaviour, ITargetable {

    public enum GamepadButton {
        X,
        Y,
        A,
        B,
        All,
    }

    public enum Combo {
        Spike,
        Whirlwind,
        Healing,
        Shield,
        Flurry,
        Inspire,
        Earthshatter,
        Refresh,
        Bolt,
        SuperSlash,
        SuperSelf,
    }

    /// <summary>
    /// A player message sent with Multiplayer_Both.Send_PlayerData; the receivers use type bytes
    /// 16-23.
    /// </summary>
    public interface Network_PlayerData {
        byte[] Save();
        byte GetNetworkTypeByte();
        bool DoSendAsReliable();
    }

    // Each player message starts with its kind and goes with type byte 16 + its kind (16, the full state, unreliable)
    public enum Network_PlayerData_Type {
        FullState,
        Dash,
        Attack,
        Combo,
        Damage,
        SimpleAction,
        AttackTarget,
    }

    // Where the player is and how it fares, sent many times a second
    public struct Network_PlayerFullState : Network_PlayerData {
        public Vector3 position;
        public Vector3 moveVector;
        public int health;
        public int healthMax;
        public bool dead;

        // kind, position (4 bytes), move vector in hundredths (4 bytes), health, health max, dead
        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)Network_PlayerData_Type.FullState };
            byteList.AddRange(MyUtils.Save_BytePos(position));
            byteList.AddRange(MyUtils.Save_BytePos(moveVector * 100f));
            byteList.Add((byte)health);
            byteList.Add((byte)healthMax);
            byteList.Add((byte)(dead ? 1 : 0));
            return byteList.ToArray();
        }

        // Without the kind byte
        public static Network_PlayerFullState Load(byte[] byteArr) {
            Network_PlayerFullState fullState = new Network_PlayerFullState();
            fullState.position = MyUtils.Load_BytePos(byteArr, 0);
            fullState.moveVector = (Vector3)MyUtils.Load_BytePos(byteArr, 4) / 100f;
            fullState.health = byteArr[8];
            fullState.healthMax = byteArr[9];
            fullState.dead = byteArr[10] == 1;
            return fullState;
        }

        public byte GetNetworkTypeByte() {
            return 16;
        }

        public bool DoSendAsReliable() {
            return false;
        }
    }

    /// <summary>
    /// One thing the player did: a dash or a swing (dir), a combo on a target (value: the combo), a hit taken
    /// (value: the health left), died or respawned (value: SimpleAction), a sword hit on a target (value: the button).
    /// </summary>
    public struct Network_PlayerAction : Network_PlayerData {
        public enum SimpleAction {
            Died,
            Respawned,
        }

        public Network_PlayerData_Type type;
        public ITargetable target;
        public Vector3 dir;
        public byte value;

        public Network_PlayerAction(Network_PlayerData_Type type, ITargetable target, Vector3 dir, int value) {
            this.type = type;
            this.target = target;
            this.dir = dir;
            this.value = (byte)value;
        }

        // kind, target id (2 bytes, 0 for none), dir in hundredths (4 bytes), value
        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)type };
            byteList.AddRange(MyUtils.Save_ByteUShort(target != null ? target.GetUniqueId() : 0));
            byteList.AddRange(MyUtils.Save_BytePos(dir * 100f));
            byteList.Add(value);
            return byteList.ToArray();
        }

        // Without the kind byte
        public static Network_PlayerAction Load(Network_PlayerData_Type type, byte[] byteArr) {
            return new Network_PlayerAction(type, GameHandler.GetITargetableWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 0)), (Vector3)MyUtils.Load_BytePos(byteArr, 2) / 100f, byteArr[6]);
        }

        public byte GetNetworkTypeByte() {
            return (byte)(16 + (int)type);
        }

        public bool DoSendAsReliable() {
            return true;
        }
    }

    public delegate void DelOnPlayerDeath(object sender);
    public delegate void DelOnPlayerComboComplete(object sender, Combo? combo);
    public delegate void DelOnPlayerComboKill(object sender, Combo combo, int killCount);
    public delegate void DelOnPlayerHealed(Player player, int amount);
    public delegate void DelOnJuicyComboCounter_Add(int amount);

    public static Player instance;

    // Reach of the sword, the dash's length and time, the parry's reach is each projectile's own
    private const float ATTACK_DISTANCE = 30f;
    private const float DASH_DISTANCE = 45f;
    private const float DASH_TIME = .15f;
    private const int DASH_MAX = 4;
    private const float STUN_TIME = 1f;
    private const float HARVEST_DISTANCE = 20f;
    private const float BODY_RADIUS = 3f;
    // A combo's damage to a building, the share of health a second chance gives back, how much
    // faster inspired soldiers act
    private const int COMBO_BUILDING_DAMAGE = 10;
    private const float SECOND_CHANCE_HEALTH = .5f;
    private const float INSPIRE_FRAME_RATE_MOD = 1.5f;

    public static void StopSoundFootsteps() {
        GameHandler.FootstepsSoundPause();
    }

    public static void RefreshPlayerInfoUpgrades() {
        instance.Init(GameState.playerInfo, GameState.comboInfo);
        instance.RefreshHUD();
    }

    public static Network_PlayerFullState GetNetwork_PlayerFullState() {
        Network_PlayerFullState fullState = new Network_PlayerFullState();
        fullState.position = instance.GetPosition();
        fullState.moveVector = instance.moveVector;
        fullState.health = instance.health;
        fullState.healthMax = instance.healthMax;
        fullState.dead = instance.dead;
        return fullState;
    }

    // Tells the other games in a match what this player did
    private static void SendAction(Network_PlayerData_Type type, ITargetable target, Vector3 dir, int value) {
        Multiplayer_Both.Send_PlayerData(new Network_PlayerAction(type, target, dir, value));
    }

    /// <summary>
    /// Window_Combo calls this after four buttons, with null when no combo matched or it can't be
    /// activated.
    /// </summary>
    public static void ComboCompleted(Combo? combo) {
        instance.ComboCompleted_Instance(combo);
    }


    // Set by the challenges: false keeps SecondChance from reviving the player
    public MyUtils.DelBool CanTriggerSecondChance;
    public DelOnPlayerDeath OnPlayerDeath;
    public DelOnPlayerComboComplete OnPlayerComboComplete;
    public DelOnPlayerComboKill OnPlayerComboKill;
    public DelOnPlayerHealed OnPlayerHealed;
    public DelOnJuicyComboCounter_Add OnJuicyComboCounter_Add;

    private ushort uniqueId;
    private PlayerInfo playerInfo;
    private ComboInfo comboInfo;
    private int health;
    private int healthMax;
    private float moveSpeed;
    private Vector3 moveVector;
    private Vector3 lastMoveDir;
    private bool dead;
    private float respawnTimer;
    private float stunTimer;
    private Vector3 knockbackVector;

    private int dashCount;
    private float dashRechargeTimer;
    private float dashRechargeTimerMax;
    private float dashTimer;
    private Vector3 dashDir;

    private int specialsBars;
    private int specialsBarsMax;
    private int specialsCounter;
    private int specialsCounterMax;
    private float passiveComboTimer;
    private float passiveComboTimerMax;

    private Building_Resources harvesting;
    private bool secondChance;
    // Enemy deaths when the Super Slash began, and the kills during the Super Self
    private int superSlashEnemyDeaths;
    private int superSelfKills;

    private void Awake() {
        instance = this;
        lastMoveDir = new Vector3(0f, 1f);
    }

    public void Init(PlayerInfo playerInfo, ComboInfo comboInfo) {
        instance = this;
        this.playerInfo = playerInfo;
        this.comboInfo = comboInfo;
        healthMax = playerInfo.GetHealth(playerInfo.upgradeLevelHealth);
        health = healthMax;
        moveSpeed = playerInfo.GetMovementSpeed(playerInfo.upgradeLevelMovementSpeed);
        dashRechargeTimerMax = playerInfo.GetDashRecharge(playerInfo.upgradeLevelDashRecharge);
        dashCount = DASH_MAX;
        specialsCounterMax = playerInfo.GetSpecialsCounterMax(playerInfo.upgradeLevelSpecialsCounterMax);
        specialsBarsMax = playerInfo.GetSpecialsBarsMax();
        specialsBars = Mathf.Min(specialsBarsMax, playerInfo.GetStartingCombo(playerInfo.GetUpgradeLevelStartingCombo()));
        passiveComboTimerMax = playerInfo.GetPassiveCombo(playerInfo.GetUpgradeLevelPassiveCombo());
        passiveComboTimer = passiveComboTimerMax;
        dead = false;
        // In a match the other games know this player by 1 + its id, as their RemotePlayer
        if (Multiplayer.IsActive()) uniqueId = (ushort)(1 + Multiplayer_Match.GetPlayerMe().id);
    }

    // The HUD wakes after the battle's Awake that calls Init
    private void Start() {
        RefreshHUD();
    }

    public void TeleportTo(Vector3 position) {
        position.z = 0f;
        transform.position = position;
    }

    /// <summary>
    /// A hit from a sword next to it.
    /// </summary>
    public void Damage(Damage_Info damageInfo) {
        TakeDamage(damageInfo.player);
    }

    public float GetHealthRatio() {
        return (float)health / healthMax;
    }

    public int GetSpecialsBars() {
        return specialsBars;
    }

    public int GetSpecialsCounter() {
        return specialsCounter;
    }

    // Flashes the "requires bars" message when the combo costs more bars than are filled
    public void TestEnoughComboBars(Combo combo) {
        if (specialsBars < ComboInfo.GetComboBarCost(combo)) {
            Window_HitCounter.ShowInsufficientBars(ComboInfo.GetComboBarCost(combo));
        }
    }

    public bool CanActivateCombo(Combo combo) {
        return !dead && specialsBars >= ComboInfo.GetComboBarCost(combo);
    }

    // Combo_SuperSlash carries the player from enemy to enemy; it faces the way it slides
    public void SuperSlash_Slide(Vector3 dir) {
        lastMoveDir = dir;
        moveVector = dir;
    }

    public void SuperSlash_BackToInitialPosition() {
        moveVector = Vector3.zero;
        GameHandler.SetCameraMoveSpeedModifier(1f);
        GameHandler.SetZoomReset();
    }

    public void SuperSlash_EnemiesDamaged() {
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);
        ComboKills(Combo.SuperSlash, MapResults.enemyDeaths - superSlashEnemyDeaths, false);
    }

    // Combo_SuperSelf is over: the enemies' buttons come back
    public void Combo_SuperSelf_End() {
        foreach (Unit unit in Unit.enemyList) {
            (unit as Enemy).SetHealthButtonsAsAny(false);
            unit.ChangeLayerToEffectsCamera(false);
            unit.ChangeHealthButtonsLayerToEffectsCamera(false);
        }
        ComboKills(Combo.SuperSelf, superSelfKills, true);
    }

    /// <summary>
    /// Window_Combo's four buttons are in: a known combo the bars pay for takes effect, else the
    /// window fails with the wrong sound.
    /// </summary>
    private void ComboCompleted_Instance(Combo? combo) {
        if (combo == null) {
            Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Wrong, GetPosition());
            TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);
            if (OnPlayerComboComplete != null) OnPlayerComboComplete(this, null);
            return;
        }
        specialsBars -= ComboInfo.GetComboBarCost(combo.Value);
        RefreshHUD();
        GameState_Stats.AddStats(GameState_Stats.Type.ComboUsedCount, (GameState_Stats.Type)System.Enum.Parse(typeof(GameState_Stats.Type), "Combo_" + combo.Value));
        // The Super Slash keeps the slowdown until its last dash is over
        if (combo != Combo.SuperSlash) TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);

        Vector3 aimDir = lastMoveDir;
        object effect = comboInfo.GetEffect(combo.Value);
        switch (combo.Value) {
            case Combo.Spike:
                // Spikes burst from the ground ahead: range and the width of the cone
                ComboKills(combo.Value, ComboDamageArea(combo.Value, ((float[])effect)[0], ((float[])effect)[1], aimDir), true);
                break;
            case Combo.Whirlwind:
                ComboKills(combo.Value, ComboDamageArea(combo.Value, (float)effect, 360f, aimDir), true);
                break;
            case Combo.Healing:
                health = Mathf.Min(healthMax, health + (int)effect);
                RefreshHUD();
                if (OnPlayerHealed != null) OnPlayerHealed(this, (int)effect);
                break;
            case Combo.Shield:
                // Lasts the first value, as wide as the second
                Transform shieldTransform = Instantiate(SpriteHolder.instance.t_pfCombo_Shield, GetPosition(), Quaternion.identity);
                shieldTransform.localScale = Vector3.one * ((float[])effect)[1];
                shieldTransform.GetComponent<Combo_Shield>().SetTimer(((float[])effect)[0]);
                break;
            case Combo.Flurry:
                // A quick run of strikes, each on the closest enemy in reach
                int kills = 0;
                for (int i = 0; i < (int)effect; i++) {
                    ITargetable target = GetAttackTarget();
                    if (target == null) break;
                    target.DamagePlayerCombo(combo.Value);
                    SendAction(Network_PlayerData_Type.Combo, target, lastMoveDir, (int)combo.Value);
                    if (target.IsDead()) kills++;
                }
                ComboKills(combo.Value, kills, true);
                break;
            case Combo.Inspire:
                // The friendly soldiers around act faster for a while
                foreach (ITargetable target in Unit.GetUnitsInsideAoeArea(GetPosition(), ((float[])effect)[0], false)) {
                    Unit unit = target as Unit;
                    unit.SetBaseFrameRateMod(INSPIRE_FRAME_RATE_MOD);
                    FunctionTimer.NewTimer(() => { if (unit != null) unit.SetBaseFrameRateMod(1f); }, ((float[])effect)[1]);
                }
                break;
            case Combo.Earthshatter:
                // Stuns every enemy around and breaks the buildings near
                List<ITargetable> stunList = Unit.GetUnitsInsideAoeArea(GetPosition(), ((float[])effect)[0], true);
                stunList.AddRange(Hero.GetHeroesInsideAoeArea_Alive(GetPosition(), ((float[])effect)[0], true));
                foreach (ITargetable target in stunList) {
                    target.GetStunned();
                    target.Knockback(GetPosition(), 10f);
                }
                foreach (ITargetable target in Building.GetTargetsInsideAoeArea_Alive(GetPosition(), ((float[])effect)[0], true)) {
                    (target as Building).Damage(this, new Damage_Info(0, 0, 0, 0, 0, (int)((float[])effect)[1]));
                }
                GameHandler.ShakeCamera(3f, .3f);
                break;
            case Combo.Refresh:
                dashCount = DASH_MAX;
                new Combo_Refresh(GetMaterial(), comboInfo);
                RefreshHUD();
                break;
            case Combo.Bolt:
                Combo_Bolt comboBolt = new Combo_Bolt(this, aimDir, comboInfo);
                comboBolt.OnTargetKilled += (Combo_Bolt bolt, ITargetable target) => ComboKills(Combo.Bolt, 1, false);
                break;
            case Combo.SuperSlash:
                superSlashEnemyDeaths = MapResults.enemyDeaths;
                StopSoundFootsteps();
                new Combo_SuperSlash(comboInfo);
                break;
            case Combo.SuperSelf:
                // The world slows down around the player, and any button takes an enemy's
                superSelfKills = 0;
                Combo_SuperSelf comboSuperSelf = new Combo_SuperSelf(GetMaterial(), ((float[])effect)[0]);
                comboSuperSelf.OnAddKill += (int amount) => superSelfKills += amount;
                TimeScaleManager.AddEffect(TimeScaleManager.Effect.Combo_SuperSelf);
                foreach (Unit unit in Unit.enemyList) {
                    (unit as Enemy).SetHealthButtonsAsAny(true);
                    (unit as Enemy).SetHealthButtonsToNMaximum(2);
                    unit.ChangeLayerToEffectsCamera(true);
                    unit.ChangeHealthButtonsLayerToEffectsCamera(true);
                }
                break;
        }
        if (OnPlayerComboComplete != null) OnPlayerComboComplete(this, combo);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Combo_Complete, combo.Value);
    }

    // Every enemy within range, and within the cone of that angle around dir, takes the combo
    private int ComboDamageArea(Combo combo, float range, float angle, Vector3 dir) {
        List<ITargetable> targetList = Unit.GetUnitsInsideAoeArea(GetPosition(), range, true);
        targetList.AddRange(Hero.GetHeroesInsideAoeArea_Alive(GetPosition(), range, true));
        targetList.AddRange(Building.GetTargetsInsideAoeArea_Alive(GetPosition(), range, true));
        int kills = 0;
        foreach (ITargetable target in targetList) {
            if (!target.CanBeTargeted()) continue;
            if (angle < 360f && Vector3.Dot(dir, (target.GetPosition() - GetPosition()).normalized) < Mathf.Cos(angle * .5f * Mathf.Deg2Rad)) continue;
            if (target is Building) {
                (target as Building).Damage(this, new Damage_Info(0, 0, 0, 0, 0, COMBO_BUILDING_DAMAGE));
            } else {
                target.DamagePlayerCombo(combo);
                SendAction(Network_PlayerData_Type.Combo, target, dir, (int)combo);
            }
            if (target.IsDead()) kills++;
        }
        return kills;
    }

    // Combo_Bolt and Combo_SuperSlash count their kills in the stats themselves
    private void ComboKills(Combo combo, int kills, bool addStats) {
        if (kills <= 0) return;
        if (addStats) GameState_Stats.AddStats(GameState_Stats.Type.ComboKills, kills);
        GameState_Stats.ReplaceStatsIfBetter(GameState_Stats.Type.BestKillCountWithSingleCombo, kills);
        if (OnPlayerComboKill != null) OnPlayerComboKill(this, combo, kills);
    }

    private Material GetMaterial() {
        return transform.Find("Sprite").GetComponent<SpriteRenderer>().material;
    }

    // The combo window's buttons: the sword buttons, dash (A) and counter (B); the combo key again
    // cancels it. The movement keys aim, as the window's arrow shows.
    private void HandleComboWindow() {
        if (InputHandler.GetMovementVectorNormalized() != Vector3.zero) lastMoveDir = InputHandler.GetMovementVectorNormalized();
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow)) {
            Window_Combo.CancelCombo();
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) {
            Window_Combo.AddGamepadButton(GamepadButton.X);
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y)) {
            Window_Combo.AddGamepadButton(GamepadButton.Y);
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash)) {
            Window_Combo.AddGamepadButton(GamepadButton.A);
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) {
            Window_Combo.AddGamepadButton(GamepadButton.B);
        }
    }

    /// <summary>
    /// Parry: of the enemy projectiles within their counter reach, the one of the highest priority,
    /// then the nearest, is countered.
    /// </summary>
    private void Counter() {
        ICounterable best = null;
        float bestDistance = 0f;
        foreach (ICounterable counterable in GameHandler.counterList) {
            if (!counterable.CanBeCountered()) continue;
            float distance = Vector3.Distance(GetPosition(), counterable.GetPosition());
            if (distance > counterable.GetMaxCounterDistance()) continue;
            if (best == null || counterable.GetCounterPriority() > best.GetCounterPriority() ||
                (counterable.GetCounterPriority() == best.GetCounterPriority() && distance < bestDistance)) {
                best = counterable;
                bestDistance = distance;
            }
        }
        if (best == null) return;
        lastMoveDir = (best.GetPosition() - GetPosition()).normalized;
        best.GetCountered();
    }

    public bool IsInSecondChance() {
        return secondChance;
    }

    // SecondChance is over: a success gets up again, a failure is the death held back
    public void SecondChance_End(bool success) {
        secondChance = false;
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Player_Dead);
        if (success) {
            health = Mathf.RoundToInt(healthMax * SECOND_CHANCE_HEALTH);
            RefreshHUD();
        } else {
            Die();
        }
    }

    private void Update() {
        // The player keeps its own pace through the Super Self's slowdown
        float deltaTime = Combo_SuperSelf.IsActive() ? Time.unscaledDeltaTime : Time.deltaTime;
        if (dead) {
            HandleRespawn(deltaTime);
            return;
        }
        if (secondChance || Combo_SuperSlash.IsActive()) return;

        HandleDashRecharge(deltaTime);
        HandlePassiveCombo(deltaTime);
        if (knockbackVector != Vector3.zero) {
            transform.position += knockbackVector * Mathf.Min(1f, 10f * deltaTime);
            knockbackVector -= knockbackVector * Mathf.Min(1f, 10f * deltaTime);
            if (knockbackVector.magnitude < .1f) knockbackVector = Vector3.zero;
        }
        if (stunTimer > 0f) {
            stunTimer -= deltaTime;
            moveVector = Vector3.zero;
            return;
        }
        if (dashTimer > 0f) {
            dashTimer -= deltaTime;
            Move(dashDir * (DASH_DISTANCE / DASH_TIME) * deltaTime);
            return;
        }
        if (Window_Combo.IsActive()) {
            moveVector = Vector3.zero;
            HandleComboWindow();
            return;
        }
        if (!GameHandler.activeControls || GameHandler.IsMapOver() || Window_Map.IsVisible_Static()) {
            moveVector = Vector3.zero;
            StopHarvesting();
            return;
        }

        HandleMovement(deltaTime);
        HandleHarvesting();

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton)) {
            Window_Map.ToggleShow();
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash)) {
            Dash();
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) {
            Attack(GamepadButton.X);
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y)) {
            Attack(GamepadButton.Y);
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow)) {
            StopHarvesting();
            moveVector = Vector3.zero;
            Window_Combo.Show();
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) {
            Counter();
        }
    }

    private void HandleMovement(float deltaTime) {
        moveVector = InputHandler.GetMovementVectorNormalized();
        if (moveVector != Vector3.zero) {
            lastMoveDir = moveVector;
            Move(moveVector * moveSpeed * deltaTime);
        }
    }

    // Walls and the castle's gates stop the player
    private void Move(Vector3 delta) {
        if (Physics2D.OverlapCircle(transform.position + delta, BODY_RADIUS, GameHandler.layerMaskPathBlockers) == null) {
            transform.position += delta;
        }
    }

    private void Dash() {
        if (dashCount <= 0) return;
        if (dashCount == DASH_MAX) dashRechargeTimer = 0f;
        dashCount--;
        dashDir = lastMoveDir;
        dashTimer = DASH_TIME;
        StopHarvesting();
        SendAction(Network_PlayerData_Type.Dash, null, dashDir, 0);
        Sound_Manager.PlaySound(myNameSpace.Sound.Dash, GetPosition());
        RefreshHUD();
    }

    private void HandleDashRecharge(float deltaTime) {
        if (dashCount >= DASH_MAX) return;
        dashRechargeTimer += deltaTime * Combo_Refresh.GetDashRechargeModifier();
        if (dashRechargeTimer >= dashRechargeTimerMax) {
            dashRechargeTimer -= dashRechargeTimerMax;
            dashCount++;
        }
        Window_HitCounter.UpdateDashBar(dashCount, dashRechargeTimer, dashRechargeTimerMax);
    }

    // With the passive combo upgrade a bar fills by itself every so often
    private void HandlePassiveCombo(float deltaTime) {
        if (passiveComboTimerMax <= 0f || specialsBars >= specialsBarsMax) return;
        passiveComboTimer -= deltaTime;
        if (passiveComboTimer <= 0f) {
            passiveComboTimer += passiveComboTimerMax;
            specialsBars++;
            RefreshHUD();
        }
    }

    /// <summary>
    /// A sword hit on the closest enemy in reach: the first of its health buttons must be the one
    /// pressed. A right press takes the button and counts a hit; a wrong one breaks the hit run.
    /// </summary>
    private void Attack(GamepadButton gamepadButton) {
        ITargetable target = GetAttackTarget();
        if (target == null) return;
        lastMoveDir = (target.GetPosition() - GetPosition()).normalized;
        SendAction(Network_PlayerData_Type.Attack, null, lastMoveDir, (int)gamepadButton);

        bool hit;
        if (target is Unit) {
            hit = (target as Unit).DamageButton(gamepadButton, this);
        } else if (target is Hero) {
            hit = (target as Hero).DamageButton(gamepadButton, this);
        } else {
            hit = (target as Building).Damage(gamepadButton, this);
        }

        if (hit) {
            Sound_Manager.PlaySound(target.IsDead() ? myNameSpace.Sound.Sword_Kill : myNameSpace.Sound.Sword_Hit, GetPosition());
            if (target.IsDead() && target is Unit && Combo_SuperSelf.IsActive()) Combo_SuperSelf.AddKill(1);
            Window_HitCounter.AddHitCounter(1);
            Juicy_ComboCounter.Add(1);
            if (OnJuicyComboCounter_Add != null) OnJuicyComboCounter_Add(1);
            AddSpecialsCounter(1);
            if (Multiplayer.IsActive()) GameHandlerLogic_Multiplayer_Defense.UpdateHitCounter_One(1);
        } else {
            Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Wrong, GetPosition());
            Window_HitCounter.ResetHitCounter();
            Juicy_ComboCounter.Reset();
            if (Multiplayer.IsActive()) GameHandlerLogic_Multiplayer_Defense.ResetHitCounter_One();
        }
    }

    private ITargetable GetAttackTarget() {
        ITargetable closest = null;
        float closestDistance = ATTACK_DISTANCE;
        List<ITargetable> targetList = new List<ITargetable>(Unit.enemyList.ToArray());
        foreach (Hero hero in Hero.instanceList) {
            if (hero.IsEnemy()) targetList.Add(hero);
        }
        foreach (Building building in Building.instanceList) {
            if (building.IsEnemy() && building.CanBeTargetedByPlayer()) targetList.Add(building);
        }
        foreach (ITargetable target in targetList) {
            if (target.IsDead()) continue;
            if ((target is Unit || target is Hero) && !target.CanBeTargeted()) continue;
            float distance = Vector3.Distance(GetPosition(), target.GetPosition());
            if (target is Building) distance -= (target as Building).GetSize();
            if (distance < closestDistance) {
                closest = target;
                closestDistance = distance;
            }
        }
        return closest;
    }

    // Hits, and the SuperSelf challenge's pickups
    public void AddSpecialsCounter(int amount) {
        if (specialsBars >= specialsBarsMax) return;
        specialsCounter += amount;
        if (specialsCounter >= specialsCounterMax) {
            specialsCounter = 0;
            specialsBars++;
        }
        RefreshHUD();
    }

    // Standing by a resource node gathers from it
    private void HandleHarvesting() {
        Building_Resources closest = null;
        foreach (Building_Resources resources in Building_Resources.resourcesInstanceList) {
            if (Vector3.Distance(GetPosition(), resources.GetPosition()) < HARVEST_DISTANCE) {
                closest = resources;
                break;
            }
        }
        if (closest == harvesting) return;
        StopHarvesting();
        harvesting = closest;
        if (harvesting != null) harvesting.PlayerStartHarvesting();
    }

    private void StopHarvesting() {
        if (harvesting != null) {
            harvesting.PlayerStopHarvesting();
            harvesting = null;
        }
    }

    private void TakeDamage(int amount) {
        if (dead || secondChance || dashTimer > 0f || Combo_SuperSlash.IsActive()) return;
        health -= amount;
        Window_HitCounter.ResetHitCounter();
        Juicy_ComboCounter.Reset();
        SendAction(Network_PlayerData_Type.Damage, null, Vector3.zero, Mathf.Max(0, health));
        if (Multiplayer.IsActive()) GameHandlerLogic_Multiplayer_Defense.ResetHitCounter_One();
        if (health <= 0) {
            health = 0;
            if (Window_Combo.IsActive()) Window_Combo.CancelCombo(true);
            if ((CanTriggerSecondChance == null || CanTriggerSecondChance()) && SecondChance.TryTrigger()) {
                // Down, fighting for its life while the world slows
                secondChance = true;
                moveVector = Vector3.zero;
                StopHarvesting();
                TimeScaleManager.AddEffect(TimeScaleManager.Effect.Player_Dead);
            } else {
                Die();
            }
        }
        RefreshHUD();
    }

    private void Die() {
        health = 0;
        dead = true;
        moveVector = Vector3.zero;
        StopHarvesting();
        MapResults.playerDeaths++;
        GameState_Stats.AddStats(GameState_Stats.Type.Deaths);
        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Player_Dead);
        respawnTimer = GameHandler.GetPlayerRespawnTimer();
        Window_Info.ShowRespawnBar();
        SendAction(Network_PlayerData_Type.SimpleAction, null, Vector3.zero, (int)Network_PlayerAction.SimpleAction.Died);
        if (OnPlayerDeath != null) OnPlayerDeath(this);
    }

    // Back at the start after the respawn time, paid for with soldiers of the army
    private void HandleRespawn(float deltaTime) {
        // The wait runs in real time, as the game is slowed meanwhile, but not while it is paused
        if (Time.timeScale == 0f) return;
        respawnTimer -= Time.unscaledDeltaTime;
        Window_Info.UpdateRespawnBar(respawnTimer);
        if (respawnTimer > 0f || GameHandler.IsMapOver()) return;
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Player_Dead);
        Window_Info.HideRespawnBar();
        GameHandler.mapArmiesFighting.GetArmyPlayer().PlayerRespawned();
        Window_Info.RefreshReinforcementAmount();
        dead = false;
        health = healthMax;
        OvermapNode overmapNode = GameHandler.overmapNode;
        TeleportTo(overmapNode.IsAttacking() ? overmapNode.playerStartPosition_Attack : overmapNode.playerStartPosition_Defend);
        SendAction(Network_PlayerData_Type.SimpleAction, null, Vector3.zero, (int)Network_PlayerAction.SimpleAction.Respawned);
        RefreshHUD();
    }

    private void RefreshHUD() {
        Window_HitCounter.UpdateHealthBar(health, healthMax);
        Window_HitCounter.UpdateDashBar(dashCount, dashRechargeTimer, dashRechargeTimerMax);
        Window_HitCounter.UpdateSpecialsBar(specialsBars, specialsBarsMax, specialsCounter, specialsCounterMax);
    }


    /* BEGIN: ITargetable */
    public Vector3 GetPosition() {
        return transform.position;
    }

    public Vector3 GetMoveVector() {
        return moveVector;
    }

    public float GetMoveSpeed() {
        return moveSpeed;
    }

    public Transform GetTransform() {
        return transform;
    }

    public ushort GetUniqueId() {
        return uniqueId;
    }

    public bool IsPlayer() {
        return true;
    }

    public bool IsEnemy() {
        return false;
    }

    public bool IsDead() {
        return dead;
    }

    public bool CanBeTargeted() {
        return !dead;
    }

    // Nothing hurts it while it dashes, slashes or fights for its life
    public bool CanBeDamagedBy(ITargetableObject attacker) {
        return !dead && !secondChance && dashTimer <= 0f && !Combo_SuperSlash.IsActive();
    }

    public void Damage(ITargetableObject attacker, Damage_Info damageInfo) {
        TakeDamage(damageInfo.player);
    }

    public void DamagePlayerCombo(Combo combo) {
        TakeDamage(healthMax / 4);
    }

    public List<GamepadButton> GetHealthButtonList() {
        return null;
    }

    public void GetStunned() {
        if (dead) return;
        stunTimer = STUN_TIME;
        StopHarvesting();
    }

    public void Knockback(Vector3 knockbackFrom, float knockbackAmount) {
        knockbackVector += (GetPosition() - knockbackFrom).normalized * knockbackAmount;
    }
    /* END: ITargetable */
}
