/*
 * Creates the lobby scene's networked actors and keeps their state in sync. Awake spawns one
 * RemotePlayer for each player in the match other than the local one and routes that player's
 * network messages to it through delegates. It also routes unit messages from the match to static
 * Unit handlers. After that, Event_Callback runs the per-frame sync: on every 60 FPS tick it sends
 * the local player's state, and on the server it also sends unit states, spread round-robin across
 * 50 ticks.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class GameHandlerLogic_Multiplayer_Lobby : IGameHandlerLogic {

    /// <summary>
    /// Round-robin slot from 0 to 49, advanced once per 60 FPS tick on the server only; a unit is
    /// sent when its unique id modulo sendMinionStateIndexMax equals this slot.
    /// </summary>
    private int sendMinionStateIndex;
    private const int sendMinionStateIndexMax = 50;

    public GameHandlerLogic_Multiplayer_Lobby() {
        
    }

    public void Awake_Before() {
    }

    public void Awake() {
        // Spawn the Remote Players
        List<Multiplayer_Player> playerList = Multiplayer_Match.GetPlayerList();
        for (int i = 0; i < playerList.Count; i++) {
            Multiplayer_Player multiplayer_Player = playerList[i];
            // The local player is driven by Player, so it gets no RemotePlayer and no delegates.
            if (multiplayer_Player.isMe) {
                // This cannot be me...
                continue;
            }

            // The skeleton string is loaded in SpriteName format with single-character separators,
            // so each remote player takes on the look of its own customized character.
            Transform remotePlayerTransform = GameObject.Instantiate(SpriteHolder.instance.t_pfRemotePlayer, Vector3.zero, Quaternion.identity);
            RemotePlayer remotePlayer = remotePlayerTransform.GetComponent<RemotePlayer>();
            // Setup the SpriteSheet
            ISkeleton skeleton = Skeleton.LoadSkeleton(multiplayer_Player.skeletonString, Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter);
            remotePlayer.SetSkeletonSpriteSheet(skeleton.GetSkeletonSpriteSheet());
            // Setup Game Delegates
            multiplayer_Player.SetupGameSceneDelegates(
                remotePlayer.SetNetworkPlayerFullState,
                remotePlayer.SetNetworkPlayerDash,
                remotePlayer.SetNetworkPlayerAttack,
                remotePlayer.SetNetworkPlayerCombo,
                remotePlayer.SetNetworkPlayerDamage,
                remotePlayer.SetNetworkPlayerSimpleAction,
                remotePlayer.SetNetworkPlayerAttackTarget
            );

            // Setup Remote Player UniqueID
            ushort uniqueId = (ushort) (1 + multiplayer_Player.id); // +1 because the Host is on Id 0
            // For example, match player id 2 becomes unique id 3.
            remotePlayer.SetUniqueId(uniqueId);
        }

        // Setup the Armies
        Multiplayer_Match.SetupGameSceneDelegates(
            Unit.SetUnitSpawn,
            Unit.SetUnitFullState,
            Unit.SetUnitDeath,
            Unit.SetUnitSimpleAction,
            Unit.SetUnitTarget,
            Unit.SetUnitMoveTo,
            Unit.SetUnitTeleportTo,
            Unit.SetUnitTargetAttack
        );
    }
	
    public void Start() {
	}
	
    public void Update() {
	}

    public void Event_Callback(Event_Trigger trigger, object obj) {
        OvermapNode overmapNode = GameHandler.overmapNode;
        switch (trigger) {
        case Event_Trigger.UnitDied_ByPlayer:
            break;
        case Event_Trigger.UnitDied:
        case Event_Trigger.Hero_Died:
            // Unit or Hero Died
            TestMapOver();
            break;
        case Event_Trigger.Time_60FPS_Unscaled:
            // Sent by both server and client on every tick, so the player state is not throttled
            // the way unit state is.
            Multiplayer_Both.Send_PlayerData(Player.GetNetwork_PlayerFullState());
            if (Multiplayer_Both.IsServer()) {
                // We are the server, not a client, nobody will send Unit Data back for us to stay sane.
                sendMinionStateIndex = (sendMinionStateIndex + 1) % sendMinionStateIndexMax;
                // The slot is advanced before the loop, so the first server tick uses slot 1. Dead
                // units are skipped and never sent.
                foreach (Unit unit in Unit.GetFullUnitList()) {
                    if (unit.IsDead()) {
                        continue;
                    }

                    // Only update each Minion Unit once every sendMinionStateIndexMax ticks, based on ID
                    if (unit.GetUniqueId() % sendMinionStateIndexMax == sendMinionStateIndex) {
                        // For example, a unit with id 123 has 123 % 50 = 23, so it is sent only on
                        // ticks where the slot is 23. That is once every 50 ticks, and units with
                        // different remainders are spread across different ticks.
                        Multiplayer_Both.Send_UnitData_ServerOnly(unit.GetNetwork_UnitFullState());
                    }
                }
            }
            break;
        case Event_Trigger.Time_50ms_Unscaled:
            break;
        }
    }
    private static void TestMapOver() {
    }

    /// <summary>
    /// Ends the battle. It cancels an active Combo_SuperSelf, stops all pending Twitch timers and
    /// votes so none fire after the map ends, then records and uploads battle stats.
    /// </summary>
    private static void MapOver() {
        MapArmiesFighting mapArmiesFighting = GameHandler.mapArmiesFighting;

        if (Combo_SuperSelf.IsActive()) {
            Combo_SuperSelf.Cancel();
        }

        GameHandler_Twitch.Twitch_StopPendingTimers();

        if (MapResults.friendlyWin) {
            // Friendly Win!
        } else {
            // Friendly Loss...
        }

        // Steam Stats
        GameState_Stats.BattleOver();
        Steamworks_Stats.SendAllStats();
    }

    /// <summary>
    /// Forces a loss. The player army's reserve is depleted, then every friendly unit and every
    /// living non-enemy hero is made to suicide.
    /// </summary>
    public static void Retreat() {
        // Retreat

        // Deplete/Kill the Player Armies
        GameHandler.mapArmiesFighting.GetArmyPlayer().Deplete();
        foreach (Unit unit in Unit.friendlyList) {
            unit.Suicide();
        }

        // Go through the friendly Heroes and kill every living one
        foreach (Hero hero in Hero.instanceList) {
            if (hero.IsDead()) {
                continue;
            }
            // Enemy heroes are spared, so only the player's side is wiped.
            if (hero.IsEnemy()) {
                continue;
            }

            hero.Suicide();
        }
    }
}
