using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Another player in an online match, moved by the player data that player sends. Its own game
/// runs it: here it walks to where that game last had it, and its hits on units count only where
/// the units are run (the server).
/// </summary>
public class RemotePlayer : MonoBehaviour, ITargetable {

    public static List<RemotePlayer> instanceList;

    // Farther than this from where its game has it, it is put there at once
    private const float TELEPORT_DISTANCE = 50f;
    private const float DASH_DISTANCE = 45f;
    private const float DASH_TIME = .15f;

    public Player.DelOnPlayerDeath OnPlayerDeath;

    private ushort uniqueId;
    private PlayerInfo playerInfo;
    private int health;
    private int healthMax;
    private float moveSpeed;
    private bool dead;
    private Vector3 moveVector;
    private Vector3 networkPosition;
    private float dashTimer;
    private Vector3 dashDir;

    public static void Init_Static() {
        instanceList = new List<RemotePlayer>();
    }

    public static RemotePlayer GetInstanceWithUniqueId(ushort uniqueId) {
        return instanceList.Find(remotePlayer => remotePlayer.uniqueId == uniqueId);
    }

    public void Init(PlayerInfo playerInfo, ComboInfo comboInfo) {
        if (!instanceList.Contains(this)) instanceList.Add(this);
        this.playerInfo = playerInfo;
        healthMax = playerInfo.GetHealth(playerInfo.upgradeLevelHealth);
        health = healthMax;
        moveSpeed = playerInfo.GetMovementSpeed(playerInfo.upgradeLevelMovementSpeed);
        networkPosition = transform.position;
    }

    private void OnDestroy() {
        instanceList.Remove(this);
    }

    public void SetUniqueId(ushort uniqueId) {
        this.uniqueId = uniqueId;
    }

    public void SetSkeletonSpriteSheet(Texture2D spriteSheet) {
        transform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = spriteSheet;
    }

    // Its upgrades changed (SyncTriggerUpgrade): health and speed as its new levels give them
    public void RefreshPlayerInfoUpgrades() {
        healthMax = playerInfo.GetHealth(playerInfo.upgradeLevelHealth);
        moveSpeed = playerInfo.GetMovementSpeed(playerInfo.upgradeLevelMovementSpeed);
    }

    private void Update() {
        float deltaTime = Time.deltaTime;
        if (dashTimer > 0f) {
            dashTimer -= deltaTime;
            transform.position += dashDir * (DASH_DISTANCE / DASH_TIME) * deltaTime;
            return;
        }
        float distance = Vector3.Distance(transform.position, networkPosition);
        if (distance > TELEPORT_DISTANCE || distance <= moveSpeed * deltaTime) {
            transform.position = networkPosition;
        } else {
            transform.position += (networkPosition - transform.position).normalized * moveSpeed * deltaTime;
        }
    }

    // ITargetable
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

    // What hits it here is stopped by it; its own game takes the damage
    public bool CanBeDamagedBy(ITargetableObject attacker) {
        return !dead && dashTimer <= 0f;
    }

    public void Damage(ITargetableObject attacker, Damage_Info damageInfo) {
        Blood_Handler.SpawnBlood(GetPosition(), Vector3.up);
    }

    public void DamagePlayerCombo(Player.Combo combo) {
    }

    public List<Player.GamepadButton> GetHealthButtonList() {
        return null;
    }

    public void GetStunned() {
    }

    public void Knockback(Vector3 knockbackFrom, float knockbackAmount) {
    }

    // Player data handlers (types 16-22), set up through Multiplayer_Player.SetupGameSceneDelegates.
    public void SetNetworkPlayerFullState(byte[] byteArr) {
        Player.Network_PlayerFullState fullState = Player.Network_PlayerFullState.Load(byteArr);
        networkPosition = fullState.position;
        moveVector = fullState.moveVector;
        health = fullState.health;
        healthMax = fullState.healthMax;
        dead = fullState.dead;
    }

    public void SetNetworkPlayerDash(byte[] byteArr) {
        dashDir = Player.Network_PlayerAction.Load(Player.Network_PlayerData_Type.Dash, byteArr).dir;
        dashTimer = DASH_TIME;
        networkPosition = transform.position + dashDir * DASH_DISTANCE;
        Sound_Manager.PlaySound(myNameSpace.Sound.Dash, GetPosition());
    }

    public void SetNetworkPlayerAttack(byte[] byteArr) {
        moveVector = Player.Network_PlayerAction.Load(Player.Network_PlayerData_Type.Attack, byteArr).dir;
        Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Hit, GetPosition());
    }

    // A combo of its player reached a target; it takes it where the units are run
    public void SetNetworkPlayerCombo(byte[] byteArr) {
        Player.Network_PlayerAction action = Player.Network_PlayerAction.Load(Player.Network_PlayerData_Type.Combo, byteArr);
        if (action.target != null && Multiplayer.CanDamageUnits()) action.target.DamagePlayerCombo((Player.Combo)action.value);
    }

    public void SetNetworkPlayerDamage(byte[] byteArr) {
        health = Player.Network_PlayerAction.Load(Player.Network_PlayerData_Type.Damage, byteArr).value;
        Blood_Handler.SpawnBlood(GetPosition(), Vector3.up);
    }

    public void SetNetworkPlayerSimpleAction(byte[] byteArr) {
        switch ((Player.Network_PlayerAction.SimpleAction)Player.Network_PlayerAction.Load(Player.Network_PlayerData_Type.SimpleAction, byteArr).value) {
            case Player.Network_PlayerAction.SimpleAction.Died:
                dead = true;
                health = 0;
                if (OnPlayerDeath != null) OnPlayerDeath(this);
                break;
            case Player.Network_PlayerAction.SimpleAction.Respawned:
                dead = false;
                health = healthMax;
                break;
        }
    }

    // A sword hit its game already checked against the target's first health button
    public void SetNetworkPlayerAttackTarget(byte[] byteArr) {
        ITargetable target = Player.Network_PlayerAction.Load(Player.Network_PlayerData_Type.AttackTarget, byteArr).target;
        if (!Multiplayer.CanDamageUnits()) return;
        if (target is Unit) {
            (target as Unit).DamageButton(Player.GamepadButton.All, this);
        } else if (target is Hero) {
            (target as Hero).DamageButton(Player.GamepadButton.All, this);
        }
    }
}
