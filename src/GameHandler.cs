/*
 * Sets up and runs one battle scene. Awake resets the static state of the game's subsystems,
 * builds the map chosen by the static overmapNode and scans pathfinding. It then spawns capture
 * points, headquarters, squads and heroes, and Start fades in and hands control to the game-mode
 * logic. Each frame, Update ticks the static subsystems in a fixed order, eases the camera toward
 * the player, starts enemy hero intros and advances the overmap clock. Static helpers reach the
 * scene through the instance set in Awake; they spawn heroes, units and pooled dead bodies, hand
 * out ranged unique ids, compare save versions, and encode or replay multiplayer game data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Pathfinding;
using myNameSpace;

public class GameHandler : MonoBehaviour
{

    public const string version = "1.05";
    public const string versionDate = "15-08-2017";
    /// <summary>
    /// Oldest version first. An entry's position is its save-version byte (see GetVersionFromByte),
    /// and GetPreviousSaveVersions and IsOldOrEqualVersion both rely on this order.
    /// </summary>
    private static string[] prevVersions = new string[] { "0.01", "0.02", "0.03", "0.04", "0.05", "0.06", "0.07", "0.08", "0.09", "0.10", "0.11", "0.12", "0.13", "0.14", "0.15", "0.16", "0.17", "0.17a", "0.17b", "0.18", "0.18a", "0.19", "0.19a", "1.00", "1.00a", "1.00b", "1.01", "1.01a", "1.01b", "1.02", "1.03", "1.04", "1.04a", "1.04b", "1.04c" };                                                    // All previous versions that are compatable, version must be at the end
    /// <summary>
    /// Equals the number of previous versions (35 here), so the current version gets the byte just
    /// past the last index of prevVersions.
    /// </summary>
    public static byte versionByte = (byte)prevVersions.Length;

    public const bool SKIP_INTRO = false;
    public const bool DEBUG_MESSAGES = false;
    public const bool MULTIPLAYER_TESTING = false;

    // Steamworks & Unity Analytics
    public const bool analytics = true;
    public const bool steamworks = true;
    public const bool steamworks_Stats = true;
    public const bool steamworks_Workshop = true;
    public const int appId = 597150;
    public const int STEAMWORKS_DLC_APPID_CHALLENGES = 694200;

    /// <summary>
    /// Assigned in Awake; every static method that reads it needs Awake to have run in the current
    /// scene.
    /// </summary>
    private static GameHandler instance;

    /// <summary>
    /// Static copies of the inspector prefab fields below, filled in Awake so static spawn helpers
    /// can instantiate without a reference to this component.
    /// </summary>
    public static Transform pfHero;
    public static Transform pfEnemy_Minion;
    public static Transform pfEnemy_Arrow;
    public static Transform pfEnemy_Shielder;
    public static Transform pfEnemy_Stunner;
    public static Transform pfEnemy_Trapper;
    public static Transform pfEnemy_ArrowElite;
    public static Transform pfEnemy_Cart;
    public static Transform pfFriendly_Minion;
    public static Transform pfFriendly_Arrow;
    public static Transform pfFriendly_Shielder;
    public static Transform pfFriendly_Stunner;
    public static Transform pfFriendly_Trapper;
    public static Transform pfObject_Arrow;
    public static Transform pfObject_Trap;
    public static Transform pfObject_TurretProjectile;
    public static Transform pfObject_Guided_Drone;
    public static Transform pfObject_MiniTurretProjectile;
    public static Transform pfObject_StunRock;
    public static Transform pfBuilding_Spawner;
    public static Transform pfBuilding_OutpostTent;
    public static Transform pfBuilding_Mine;
    public static Transform pfBuilding_Turret;
    public static Transform pfBuilding_Resources;
    public static Transform pfBuilding_MiniTurret;
    public static Transform pfBuilding_ExtraCapturePointTurret;
    public static Transform pfBuilding_Convoy;
    public static Transform pfBuilding_Gate_L;
    public static Transform pfBuilding_Gate_R;
    public static Transform pfBuilding_Gate_Double;
    public static Transform pfBuilding_House_1;
    public static Transform pfBuilding_House_2;
    public static Transform pfBuilding_House_3;
    /// <summary>
    /// Unity layer masks: 256 is bit 8 alone, 16384 is bit 14, its complement matches every layer
    /// except 14, and 0x1100 sets bits 8 and 12.
    /// </summary>
    public static int layerMaskObstacles = 256;
    public static int layerMaskObjects = 16384;
    public static int layerMaskExceptObjects = ~16384;
    public static int layerMaskPathBlockers = 0x1100;
    public bool STOP_CAMERA = false;

    /// <summary>
    /// Inspector-assigned prefabs; Awake copies each one into the static field of the same name
    /// without the m_ prefix.
    /// </summary>
    public Transform m_pfHero;
    public Transform m_pfEnemy_Minion;
    public Transform m_pfEnemy_Arrow;
    public Transform m_pfEnemy_Shielder;
    public Transform m_pfEnemy_Stunner;
    public Transform m_pfEnemy_Trapper;
    public Transform m_pfEnemy_ArrowElite;
    public Transform m_pfEnemy_Cart;
    public Transform m_pfFriendly_Minion;
    public Transform m_pfFriendly_Arrow;
    public Transform m_pfFriendly_Shielder;
    public Transform m_pfFriendly_Stunner;
    public Transform m_pfFriendly_Trapper;
    public Transform m_pfObject_Arrow;
    public Transform m_pfObject_Trap;
    public Transform m_pfObject_TurretProjectile;
    public Transform m_pfObject_Guided_Drone;
    public Transform m_pfObject_MiniTurretProjectile;
    public Transform m_pfObject_StunRock;
    public Transform m_pfBuilding_Spawner;
    public Transform m_pfBuilding_OutpostTent;
    public Transform m_pfBuilding_Mine;
    public Transform m_pfBuilding_Turret;
    public Transform m_pfBuilding_Resources;
    public Transform m_pfBuilding_MiniTurret;
    public Transform m_pfBuilding_ExtraCapturePointTurret;
    public Transform m_pfBuilding_Convoy;
    public Transform m_pfBuilding_Gate_L;
    public Transform m_pfBuilding_Gate_R;
    public Transform m_pfBuilding_Gate_Double;
    public Transform m_pfBuilding_House_1;
    public Transform m_pfBuilding_House_2;
    public Transform m_pfBuilding_House_3;

    public MapAreas mapAreas;
    public Player PlayerInstance;
    public AstarPath astarPath;

    /// <summary>
    /// True until the first Update, which clamps the camera to the map bounds and broadcasts the
    /// first-tick events once.
    /// </summary>
    private bool firstTick = true;
    private Camera mainCamera;
    private Camera effectsCamera;
    private Transform mainCameraTrans;
    private Transform effectsCameraTrans;
    /// <summary>
    /// The default zoom comes from the player's info. mainCameraOrthoTarget is the current target
    /// that HandleCamera eases toward and that SetZoom and SetZoomReset change.
    /// </summary>
    private float mainCameraDefaultOrthoTarget;
    private float mainCameraOrthoTarget;
    /// <summary>
    /// Multiplies the camera follow speed in HandleCamera; Awake resets it to 1.
    /// </summary>
    private float cameraMoveSpeedModifier;
    /// <summary>
    /// Recreated empty by Init_Static on every scene Awake.
    /// </summary>
    public static List<ICounterable> counterList;
    /// <summary>
    /// Must be assigned before the scene loads; Awake, BuildMap, camera bounding and the hero
    /// spawners all read it.
    /// </summary>
    public static OvermapNode overmapNode;
    public static MapArmiesFighting mapArmiesFighting;
    /// <summary>
    /// Multiplier applied to Time.deltaTime for the overmap clock while this battle runs; Awake
    /// overwrites it from Overmap.
    /// </summary>
    public static float overmapTimerModifier = 0.13f;
    /// <summary>
    /// Enemy heroes whose intro has already started, so each hero gets at most one intro per scene.
    /// </summary>
    private List<Hero> heroIntroCompletedList;
    /// <summary>
    /// hqPlayer and hqEnemy alias the attacker and defender, chosen by whether the node is being
    /// attacked.
    /// </summary>
    private IHeadquarters hqAttacker, hqDefender, hqPlayer, hqEnemy;
    /// <summary>
    /// For each unit type, an array whose element 0 is a cursor and whose later elements are the
    /// spawn levels that GetNextSpawnLevel cycles through.
    /// </summary>
    private Dictionary<Unit.Type, int[]> unitTypeSpawnLevelDic;

    // Game Mode Logic
    private IGameHandlerLogic gameHandlerLogic;

    /// <summary>
    /// When false, Update skips camera and input handling, unless forceActiveCamera is set, which
    /// keeps only the camera running.
    /// </summary>
    public static bool activeControls;
    public static bool forceActiveCamera;

    /// <summary>
    /// Set when a pathfinding scan throws; LateUpdate then reloads the scene.
    /// </summary>
    private static bool PATHFINDING_BUGGED_GO_RESET = false;

    // Sound Footsteps
    private static bool b_CanPlayFootstepsSound;
    /// <summary>
    /// Optional hooks that FootstepsSoundPause and FootstepsSoundResume invoke after changing the
    /// flag; Awake clears them.
    /// </summary>
    public static MyUtils.DelVoid footstepsSoundPauseFunc = null, footstepsSoundResumeFunc = null;

    // Function Delegates
    public delegate float GetPlayerRespawnTimerFunc();
    /// <summary>
    /// Awake resets it to a function that returns 30.
    /// </summary>
    public static GetPlayerRespawnTimerFunc GetPlayerRespawnTimer;
    /// <summary>
    /// When set, replaces the player-based camera target in both TeleportCamera and HandleCamera;
    /// Awake clears it.
    /// </summary>
    public static MyUtils.DelVector3 GetCameraFollowPosition = null;


    /// <summary>
    /// Resets the counter list and the unique id counters. Awake calls it before any unit, hero or
    /// building is created, so ids start again from their range bases.
    /// </summary>
    private static void Init_Static()
    {
        counterList = new List<ICounterable>();

        ResetUniqueIds();
    }

    /// <summary>
    /// Builds the battle from static game state, and the order matters. Static systems are reset
    /// first because static fields outlive scene reloads. BuildMap must come before the first scan
    /// since it sizes the grid graph. Capture points must exist before SetupLinks. Headquarters
    /// must exist before squads and heroes are added to them. The second scan runs once everything
    /// has been placed.
    /// </summary>
    private void Awake()
    {
        // Cleared first, so a failure flagged before a reload does not immediately trigger another
        // reload.
        PATHFINDING_BUGGED_GO_RESET = false;

        Event_Speaker.Reset_Listeners();
        // Without an initialised overmap there is no node to build from, so another scene is
        // loaded and the rest of Awake is skipped.
        if (!Overmap.AlreadyRanInit())
        {
            Loader.Load("ControllerRecommended");
            return;
        }
        Debug.Log("Loading OvermapNode: " + overmapNode.type + ", " + overmapNode.nodeMap + ", " + overmapNode.IsEnemy() + ", " + overmapNode.position + ", " + Overmap.GetOvermapTimerModifier());

        // The game-mode logic is created before the static resets, so its Awake_Before hook runs
        // ahead of them; its Awake runs at the very end.
        gameHandlerLogic = GameState.SpawnGameHandlerLogic(GameState.GetGameMode());
        gameHandlerLogic.Awake_Before();

        // Replaces the static default with the overmap's current value, so Update scales the
        // overmap clock by the live setting.
        overmapTimerModifier = Overmap.GetOvermapTimerModifier();

        activeControls = true;
        forceActiveCamera = false;

        Init_Static();
        TimeScaleManager.ResetEffects();
        Blood_Handler.ResetStatic();
        FunctionPeriodic.Init_Static();
        FunctionTimer.Init_Static();
        FunctionUpdater.Init_Static();

        // The static registries of the gameplay types are reset here because static lists keep
        // entries from the previous scene otherwise.
        CapturePoint.Init_Static();
        Squad.Init_Static();
        Unit.Init_Static();
        Hero.Init_Static();
        Building.Init_Static();
        Object_Bolt.Init_Static();
        Object_TurretProjectile.Init_Static();
        Object_MiniTurretProjectile.Init_Static();
        Object_Guided_Drone.Init_Static();
        Object_Arrow.Init_Static();
        Object_StunRock.Init_Static();
        Object_TrebuchetRock.Init_Static();
        Object_Twitch_MeteorShower_Rock.Init_Static();
        ExtraCapturePoint.Init_Static();
        Headquarters.Init_Static();
        Building_Turret.Init_Static();
        Building_Resources.Init_Static();
        Building_MiniTurret.Init_Static();
        Building_ExtraCapturePointTurret.Init_Static();
        Building_Convoy.Init_Static();
        Building_Gate.Init_Static();
        Window_ObjectiveArrow.Init_Static();
        Clock.Init();
        Hero_Intro.Init();
        SecondChance.Init_Static();
        Combo_Refresh.Init_Static();
        Combo_SuperSelf.Init_Static();
        Combo_Bolt.Init_Static();
        Combo_SuperSlash.Init_Static();
        RemotePlayer.Init_Static();

        // Reads the node's spawn-level arrays; RefreshUnitTypeSpawnLevelDic rebuilds the table
        // later from the same source.
        InitUnitTypeSpawnLevelDic();
        // Refills the static dead-body pool with fresh inactive objects for this scene.
        DeadBody_PoolObjects();

        InputHandler.onControllerDisconnected = OnControllerDisconnected;
        GetPlayerRespawnTimer = () => 30f;
        GetCameraFollowPosition = null;
        footstepsSoundPauseFunc = null;
        footstepsSoundResumeFunc = null;
        b_CanPlayFootstepsSound = true;

        // From this point the static helpers that go through instance can be used.
        instance = this;
        mainCamera = Camera.main;
        mainCameraTrans = mainCamera.transform;
        mainCameraDefaultOrthoTarget = GameState.playerInfo.GetCameraOrthographicSize() ;
        mainCameraOrthoTarget = mainCameraDefaultOrthoTarget;
        // The effects camera is a child named EffectsCamera under the main camera; it starts
        // hidden and EffectsCamera_Enable turns it on.
        effectsCamera = mainCameraTrans.Find("EffectsCamera").GetComponent<Camera>();
        effectsCameraTrans = mainCameraTrans.Find("EffectsCamera");
        effectsCameraTrans.gameObject.SetActive(false);
        cameraMoveSpeedModifier = 1f;

        heroIntroCompletedList = new List<Hero>();

        pfHero = m_pfHero;
        pfEnemy_Minion = m_pfEnemy_Minion;
        pfEnemy_Arrow = m_pfEnemy_Arrow;
        pfEnemy_Shielder = m_pfEnemy_Shielder;
        pfEnemy_Stunner = m_pfEnemy_Stunner;
        pfEnemy_Trapper = m_pfEnemy_Trapper;
        pfEnemy_ArrowElite = m_pfEnemy_ArrowElite;
        pfEnemy_Cart = m_pfEnemy_Cart;
        pfFriendly_Minion = m_pfFriendly_Minion;
        pfFriendly_Arrow = m_pfFriendly_Arrow;
        pfFriendly_Shielder = m_pfFriendly_Shielder;
        pfFriendly_Stunner = m_pfFriendly_Stunner;
        pfFriendly_Trapper = m_pfFriendly_Trapper;
        pfObject_Arrow = m_pfObject_Arrow;
        pfObject_Trap = m_pfObject_Trap;
        pfObject_TurretProjectile = m_pfObject_TurretProjectile;
        pfObject_Guided_Drone = m_pfObject_Guided_Drone;
        pfObject_StunRock = m_pfObject_StunRock;
        pfObject_MiniTurretProjectile = m_pfObject_MiniTurretProjectile;
        pfBuilding_Spawner = m_pfBuilding_Spawner;
        pfBuilding_OutpostTent = m_pfBuilding_OutpostTent;
        pfBuilding_Mine = m_pfBuilding_Mine;
        pfBuilding_Turret = m_pfBuilding_Turret;
        pfBuilding_Resources = m_pfBuilding_Resources;
        pfBuilding_MiniTurret = m_pfBuilding_MiniTurret;
        pfBuilding_ExtraCapturePointTurret = m_pfBuilding_ExtraCapturePointTurret;
        pfBuilding_Convoy = m_pfBuilding_Convoy;
        pfBuilding_Gate_L = m_pfBuilding_Gate_L;
        pfBuilding_Gate_R = m_pfBuilding_Gate_R;
        pfBuilding_Gate_Double = m_pfBuilding_Gate_Double;
        pfBuilding_House_1 = m_pfBuilding_House_1;
        pfBuilding_House_2 = m_pfBuilding_House_2;
        pfBuilding_House_3 = m_pfBuilding_House_3;
        
        // Initialised before any hero spawns, because the overmap-hero spawner registers each hero
        // with MapResults.
        MapResults.Init();

        PlayerInstance.Init(GameState.playerInfo, GameState.comboInfo);

        BuildMap();

        // Scan the map
        try
        {
            // A failed scan is only logged here. The flag makes LateUpdate reload the scene with
            // multithreaded pathfinding turned off.
            astarPath.Scan();
        }
        catch (System.Exception e)
        {
            Debug.Log("ERROR: " + e);
            PATHFINDING_BUGGED_GO_RESET = true;
        }

        // Spawn all the capture points
        foreach (CapturePoint.Info capturePointInfo in overmapNode.capturePointInfoList)
        {
            // The second argument tells each capture point whether the player's side is attacking
            // this node.
            new CapturePoint(capturePointInfo, overmapNode.IsAttacking());
        }
        // Called after every capture point exists, so links between them can be resolved.
        CapturePoint.SetupLinks();

        // Campaign and NewGamePlus use campaign headquarters, both multiplayer modes use the lobby
        // type, and every other mode gets empty headquarters. The second argument is true for the
        // attacker when the player is not attacking, and true for the defender when the player is
        // not defending.
        switch (GameState.GetGameMode())
        {
            default:
                hqAttacker = new Headquarters_Empty(overmapNode.hqInfoAttacker, !overmapNode.IsAttacking());
                hqDefender = new Headquarters_Empty(overmapNode.hqInfoDefender, !overmapNode.IsDefending());
                break;
            case GameState.GameMode.Campaign:
            case GameState.GameMode.NewGamePlus:
                hqAttacker = new Headquarters_Campaign(overmapNode.hqInfoAttacker, !overmapNode.IsAttacking());
                hqDefender = new Headquarters_Campaign(overmapNode.hqInfoDefender, !overmapNode.IsDefending());
                break;
            case GameState.GameMode.Multiplayer_Lobby:
                hqAttacker = new Headquarters_Multiplayer_Lobby(overmapNode.hqInfoAttacker, !overmapNode.IsAttacking());
                hqDefender = new Headquarters_Multiplayer_Lobby(overmapNode.hqInfoDefender, !overmapNode.IsDefending());
                break;
            case GameState.GameMode.Multiplayer_Defense:
                hqAttacker = new Headquarters_Multiplayer_Lobby(overmapNode.hqInfoAttacker, !overmapNode.IsAttacking());
                hqDefender = new Headquarters_Multiplayer_Lobby(overmapNode.hqInfoDefender, !overmapNode.IsDefending());
                break;
        }

        // hqPlayer is the headquarters of the player's side; squads, the player's hero squad and
        // friendly heroes are attached to it.
        hqPlayer = overmapNode.IsAttacking() ? hqAttacker : hqDefender;
        hqEnemy = overmapNode.IsAttacking() ? hqDefender : hqAttacker;

        // Create the squads for the player
        if (overmapNode.CanUsePlayerSquads())
        {
            // One squad is made per saved squad info, keyed by its gamepad button and colour. Each
            // is sent to the player's headquarters position and registered there.
            foreach (GameState.SquadInfo squadInfo in GameState.playerSquadList)
            {
                Player.GamepadButton gamepadButton = squadInfo.gamepadButton;
                Color squadColor = squadInfo.squadColor;

                Squad squad = new Squad(gamepadButton, squadColor);
                squad.SetMoveTo(hqPlayer.GetPosition() + new Vector3(0f, 0f));
                hqPlayer.AddSquad(squad);
            }
        }

        // Setup all Map Areas
        mapAreas.Init();

        Scenario_Event.Init();
        GameState_CastleSiege.Init();
        GameState_Tutorial.Init();
        GameState_TutorialVillage.Init();

        // Spawn heroes that are coming to the battle or continuing existing battle
        List<Overmap_Hero> heroesInBattle = mapArmiesFighting.GetHeroesInBattle();
        foreach (Overmap_Hero overmapHero in heroesInBattle)
        {
            if (overmapHero.IsPlayer()) continue; // Don't spawn the player
            overmapHero.heroInfo.SetupAll();
            SpawnHero(overmapHero);
            if (!overmapHero.IsEnemy())
            {
                // Every friendly knight arriving from the overmap triggers the achievement
                // attempt.
                Steamworks_Stats.TryAchievement("joinFriendlyKnight");
            }
        }

        // Spawn heroes that are already in the battle
        foreach (Hero_Info heroInfo in overmapNode.nodeHeroList)
        {
            // Heroes already stationed on the node fight for the node's side.
            heroInfo.isEnemy = overmapNode.IsEnemy();
            SpawnHero(heroInfo);
        }
        // Called after all heroes exist, so squad units are refreshed with them included.
        Headquarters.RefreshSquadUnits();

        

        // A trebuchet scene object is created only when GetBuildingWithRange finds a trebuchet for
        // this node's position and that building is built. Otherwise GameScene_Trebuchet.Reset
        // clears its static state.
        Overmap_Building trebuchetBuilding = Overmap_Building.GetBuildingWithRange(overmapNode.GetPosition(), Overmap_Building.Type.Trebuchet);
        if (trebuchetBuilding != null && trebuchetBuilding.IsBuilt())
        {
            new GameScene_Trebuchet(trebuchetBuilding);
        }
        else
        {
            GameScene_Trebuchet.Reset();
        }

        // Scan the map again with the squads spawned
        try
        {
            // Rescans so the grid reflects everything spawned since the first scan.
            astarPath.Scan();
        }
        catch (System.Exception e)
        {
            Debug.Log("ERROR: " + e);
            PATHFINDING_BUGGED_GO_RESET = true;
        }

        // Add the GameHandler Logic
        Event_Speaker.Add_Listener(gameHandlerLogic.Event_Callback, "GameHandler");

        GameState.autosave = true;

        // Awake ends on the black screen; Start schedules the fade back out.
        Window_FadeToBlack.Show(0f, 0f, 1f);

        if (TwitchIrc_Single.IsEnabled())
        {
            GameHandler_Twitch.Init();
        }

        Window_HitCounter.SetSpecialBarsMax(GameState.playerInfo.GetSpecialsBarsMax());

        // The mode logic's main Awake runs last, once the scene is fully built.
        gameHandlerLogic.Awake();
    }

    private void Start()
    {
        // Faded out of black screen
        FunctionTimer.NewTimer(() =>
        {
            Window_FadeToBlack.Show(2f, 1f, 0f);
        }, 0.01f, true);

        // Nag the player to continue if this is the final region that contains the final castle
        if (overmapNode.IsNodeInFinalRegion())
        {
            FunctionTimer.NewTimer(() =>
            {
                Overmap_Hero.PlayerRequestHelpForFinalRegion(overmapNode);
            }, 1f);
        }

        // Applies the zoom target immediately, so the first frames do not ease in from the scene's
        // default size.
        Camera.main.orthographicSize = mainCameraOrthoTarget;

        GameState.GameScene_Loaded();

        // Music!
        Music_Player.Play(Music_Player.Music.PirateAction);
        
        // Teleport camera to correct position and zoom to prevent initial camera movement
        TeleportCamera();

        // The controls tutorial window appears only outside both tutorials, outside multiplayer,
        // and while the player is level 4 or below.
        if (!GameState_Tutorial.IsActive() && !GameState_TutorialVillage.IsActive())
        {
            if (!Multiplayer.IsActive() && GameState.playerInfo.level <= 4)
            {
                // Player level 4 or lower, show tutorial window
                Window_Tutorial.Show(Window_Tutorial.State.Controls);
            }
        }

        gameHandlerLogic.Start();
    }
    /// <summary>
    /// Runs after every Update, so the reload happens at the end of the frame in which a scan
    /// failure was flagged. The multithreading option is turned off before the scene loads again.
    /// </summary>
    private void LateUpdate()
    {
        if (PATHFINDING_BUGGED_GO_RESET)
        {
            // Update glitched, fix it!
            Options.PathfindingUseMultithreading = false;
            Loader.Load("GameScene");
        }
    }

    /// <summary>
    /// Re-reads the default zoom after the player's info changes, then points the zoom target back
    /// at it.
    /// </summary>
    public static void RefreshPlayerInfo()
    {
        instance.mainCameraDefaultOrthoTarget = GameState.playerInfo.GetCameraOrthographicSize();
        SetZoomReset();
    }

    /// <summary>
    /// Registered on InputHandler in Awake. It shows the game menu with a disconnect message, but
    /// only while the battle scene is the active scene.
    /// </summary>
    private void OnControllerDisconnected()
    {
        if (Loader.GetActiveScene() == "GameScene")
        {
            Window_GameMenu.Show();
            Window_GameMenu.ShowControllerDisconnectedMessage();
        }
    }

    /// <summary>
    /// Rebuilds the table from the node's current arrays; the cursors become whatever those arrays
    /// hold.
    /// </summary>
    public static void RefreshUnitTypeSpawnLevelDic()
    {
        instance.InitUnitTypeSpawnLevelDic();
    }

    private void InitUnitTypeSpawnLevelDic()
    {
        unitTypeSpawnLevelDic = new Dictionary<Unit.Type, int[]>();
        unitTypeSpawnLevelDic[Unit.Type.Minion] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.Minion);
        unitTypeSpawnLevelDic[Unit.Type.Shielder] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.Shielder);
        unitTypeSpawnLevelDic[Unit.Type.Arrow] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.Arrow);
        unitTypeSpawnLevelDic[Unit.Type.FMinion] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.FMinion);
        unitTypeSpawnLevelDic[Unit.Type.FShielder] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.FShielder);
        unitTypeSpawnLevelDic[Unit.Type.FArrow] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.FArrow);
    }

    public static bool CanPlayFootstepsSound()
    {
        return b_CanPlayFootstepsSound;
    }
    /// <summary>
    /// Sets the flag before calling the optional hook, so the hook already sees footsteps as
    /// allowed.
    /// </summary>
    public static void FootstepsSoundResume()
    {
        b_CanPlayFootstepsSound = true;
        if (footstepsSoundResumeFunc != null)
        {
            footstepsSoundResumeFunc();
        }
    }
    public static void FootstepsSoundPause()
    {
        b_CanPlayFootstepsSound = false;
        if (footstepsSoundPauseFunc != null)
        {
            footstepsSoundPauseFunc();
        }
    }

    /// <summary>
    /// Sets only the target; HandleCamera eases the camera's orthographic size toward it each
    /// frame.
    /// </summary>
    public static void SetZoom(float orthoTarget)
    {
        instance.mainCameraOrthoTarget = orthoTarget;
    }
    public static void SetZoomReset()
    {
        instance.mainCameraOrthoTarget = instance.mainCameraDefaultOrthoTarget;
    }

    public static void SetCameraMoveSpeedModifier(float cameraMoveSpeedModifier)
    {
        instance.cameraMoveSpeedModifier = cameraMoveSpeedModifier;
    }

    /// <summary>
    /// The same container that receives the map prefab's Specials children in BuildMap.
    /// </summary>
    public static Transform GetMapSpecialsContainer()
    {
        return instance.transform.Find("Specials");
    }

    /// <summary>
    /// Instantiates the node's map prefab and moves its parts into this object's containers. From
    /// the node's map-area rectangle it then derives the pathfinding grid, the map-render camera
    /// and the start positions. Finally it turns named marker transforms into real buildings,
    /// houses and environment-specific trees.
    /// </summary>
    private void BuildMap()
    {
        Debug.Log("Building map");

        if (overmapNode.type == OvermapNode.Type.Wilderness)
        {
            // Choose different map for a much larger army
            int totalSoldierAmount = mapArmiesFighting.GetSoldierAmount(true) + mapArmiesFighting.GetSoldierAmount(false);
            // Under 100 soldiers in total picks the small map, 100 to 199 the medium one, and 200
            // or more the large one. For example, 80 + 70 = 150 gives Medium.
            if (totalSoldierAmount < 100)
            {
                overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_Small);
            }
            else if (totalSoldierAmount < 200)
            {
                overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_Medium);
            }
            else
            {
                overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_Large);
            }
        }

        Transform map = Instantiate(overmapNode.mapPrefab);
        
        Transform wallContainer = transform.Find("WallContainer");
        Transform mapAreasContainer = transform.Find("MapAreas");

        // The bounds of the map-area component are taken from the node, not from the prefab.
        MapAreas mapAreasComponent = mapAreasContainer.Find("Camera").GetComponent<MapAreas>();
        mapAreasComponent.minX = overmapNode.mapAreasMin.x;
        mapAreasComponent.minY = overmapNode.mapAreasMin.y;
        mapAreasComponent.maxX = overmapNode.mapAreasMax.x;
        mapAreasComponent.maxY = overmapNode.mapAreasMax.y;

        // Reparenting removes the child from the source, so index 0 always yields the next child
        // until the source is empty. Specials is optional in the prefab, hence the extra null
        // check on that loop.
        while (map.Find("WallContainer").childCount > 0)
        {
            map.Find("WallContainer").GetChild(0).parent = wallContainer;
        }
        while (map.Find("MapAreas").childCount > 0)
        {
            map.Find("MapAreas").GetChild(0).parent = mapAreasContainer;
        }
        while (map.Find("Specials") != null && map.Find("Specials").childCount > 0)
        {
            map.Find("Specials").GetChild(0).parent = transform.Find("Specials");
        }

        GridGraph gridGraph = astarPath.astarData.gridGraph;
        float mapWidth = (mapAreasComponent.maxX - mapAreasComponent.minX);
        float mapHeight = (mapAreasComponent.maxY - mapAreasComponent.minY);

        // One grid node per 20 world units, truncated. A 1000 by 610 area gives a 50 by 30 grid
        // centred on the area.
        gridGraph.width = (int)(mapWidth / 20f);
        gridGraph.depth = (int)(mapHeight / 20f);
        gridGraph.center = new Vector3(mapAreasComponent.minX + mapWidth / 2f, mapAreasComponent.minY + mapHeight / 2f, 0f);
        gridGraph.UpdateSizeFromWidthDepth();

        transform.Find("CameraMapRender").position = new Vector3(mapAreasComponent.minX + mapWidth / 2f, mapAreasComponent.minY + mapHeight / 2f, -10f);
        float mapOrthoVertical_max = (mapHeight / 2f);
        float mapOrthoHorizontal_max = (mapWidth / 2f);
        // Uses the larger of the half width and half height as the orthographic size; the 1000 by
        // 610 area gives 500.
        transform.Find("CameraMapRender").GetComponent<Camera>().orthographicSize = (mapOrthoHorizontal_max > mapOrthoVertical_max) ? mapOrthoHorizontal_max : mapOrthoVertical_max;

        // The player starts at the node's attack or defend position, with the camera 3 units above
        // it at its current depth.
        Vector3 playerStartPosition = overmapNode.IsAttacking() ? overmapNode.playerStartPosition_Attack : overmapNode.playerStartPosition_Defend;
        PlayerInstance.transform.position = playerStartPosition;
        Camera.main.transform.position = new Vector3(playerStartPosition.x, playerStartPosition.y + 3f, Camera.main.transform.position.z);

        Transform specialsContainerT = transform.Find("Specials");
        // Looks for markers Convoy_1 to Convoy_9. Each one found becomes a convoy building, set up
        // with whether the player is attacking, and the marker is destroyed.
        for (int i = 1; i < 10; i++)
        {
            Transform convoyT = specialsContainerT.Find("Convoy_" + i);
            if (convoyT != null)
            {
                Building_Convoy convoy = Instantiate(pfBuilding_Convoy, convoyT.position, Quaternion.identity).GetComponent<Building_Convoy>();
                bool isAttacker = overmapNode.IsAttacking();
                convoy.Setup(isAttacker);
                Destroy(convoyT.gameObject);
            }

            if (overmapNode.type == OvermapNode.Type.Castle)
            {
                foreach (Transform shieldT in specialsContainerT.Find("Shields"))
                {
                    // Castle shields are red on enemy nodes and blue otherwise.
                    shieldT.GetComponent<SpriteRenderer>().sprite = overmapNode.IsEnemy() ? SpriteHolder.instance.s_ShieldRed : SpriteHolder.instance.s_ShieldBlue;
                }
            }
        }

        Transform housesT = specialsContainerT.Find("Houses");
        // House markers become house buildings only on village nodes; on every other node the
        // container is just destroyed. Unity defers Destroy until the end of the frame.
        if (overmapNode.type == OvermapNode.Type.Village)
        {
            if (housesT != null)
            {
                foreach (Transform houseT in housesT)
                {
                    // Okay, I cheated a little bit here, since the Prefabs and the Sprites are the same, I don't have to do anything except instantiate!
                    switch (houseT.name)
                    {
                        // Marker names other than the three houses are ignored.
                        case "House_1": Instantiate(pfBuilding_House_1, houseT.position, Quaternion.identity); break;
                        case "House_2": Instantiate(pfBuilding_House_2, houseT.position, Quaternion.identity); break;
                        case "House_3": Instantiate(pfBuilding_House_3, houseT.position, Quaternion.identity); break;
                    }
                }
                Destroy(housesT.gameObject);
            }
        }
        else
        {
            // Destroy Houses
            if (housesT != null)
            {
                Destroy(housesT.gameObject);
            }
        }

        Transform buildingT = specialsContainerT.Find("Buildings");
        if (buildingT != null)
        {
            foreach (Transform building in buildingT)
            {
                // Tent and Tower markers spawn buildings only on outpost and castle nodes, while
                // Flag markers spawn on every node. Each building is set up for the node's side,
                // and the marker container is destroyed afterwards.
                switch (building.name)
                {
                    case "Tent":
                        if (overmapNode.type == OvermapNode.Type.Outpost || overmapNode.type == OvermapNode.Type.Castle)
                        {
                            Transform tentT = Instantiate(SpriteHolder.instance.t_pfBuilding_Tent, building.position, Quaternion.identity);
                            tentT.GetComponent<Building_Tent>().Setup(overmapNode.IsEnemy());
                            // A tent faces right when its marker is mirrored with a negative x
                            // scale.
                            tentT.GetComponent<Building_Tent>().SetDirRight(building.localScale.x < 0f ? true : false);
                        }
                        break;
                    case "Tower":
                        if (overmapNode.type == OvermapNode.Type.Outpost || overmapNode.type == OvermapNode.Type.Castle)
                        {
                            Transform towerT = Instantiate(SpriteHolder.instance.t_pfBuilding_Tower, building.position, Quaternion.identity);
                            towerT.GetComponent<Building_Tower>().Setup(overmapNode.IsEnemy());
                        }
                        break;
                    case "Flag":
                        Transform flagT = Instantiate(SpriteHolder.instance.t_pfBuilding_Flag, building.position, Quaternion.identity);
                        flagT.GetComponent<Building_Flag>().Setup(overmapNode.IsEnemy());
                        break;
                }
            }
            Destroy(buildingT.gameObject);
        }

        // Show Tree Sprites
        if (specialsContainerT.Find("Trees") != null)
        {
            // Tree markers are authored with the grass sprites. Each is swapped for the matching
            // sprite of the node's environment; environments not listed keep the grass sprite.
            specialsContainerT.Find("Trees").gameObject.SetActive(true);
            foreach (Transform treeT in specialsContainerT.Find("Trees"))
            {
                SpriteRenderer treeSR = treeT.GetComponent<SpriteRenderer>();

                // Tree 1
                if (treeSR.sprite == SpriteHolder.instance.s_Tree_1_Grass)
                {
                    switch (overmapNode.environment)
                    {
                        case OvermapNode.Environment.Grass: treeSR.sprite = SpriteHolder.instance.s_Tree_1_Grass; break;
                        case OvermapNode.Environment.Desert: treeSR.sprite = SpriteHolder.instance.s_Tree_1_Desert; break;
                        case OvermapNode.Environment.Volcano: treeSR.sprite = SpriteHolder.instance.s_Tree_1_Volcano; break;
                    }
                }
                // Tree 2
                if (treeSR.sprite == SpriteHolder.instance.s_Tree_2_Grass)
                {
                    switch (overmapNode.environment)
                    {
                        case OvermapNode.Environment.Grass: treeSR.sprite = SpriteHolder.instance.s_Tree_2_Grass; break;
                        case OvermapNode.Environment.Desert: treeSR.sprite = SpriteHolder.instance.s_Tree_2_Desert; break;
                        case OvermapNode.Environment.Volcano: treeSR.sprite = SpriteHolder.instance.s_Tree_2_Volcano; break;
                    }
                }
                // Tree 3
                if (treeSR.sprite == SpriteHolder.instance.s_Tree_3_Grass)
                {
                    switch (overmapNode.environment)
                    {
                        case OvermapNode.Environment.Grass: treeSR.sprite = SpriteHolder.instance.s_Tree_3_Grass; break;
                        case OvermapNode.Environment.Desert: treeSR.sprite = SpriteHolder.instance.s_Tree_3_Desert; break;
                        case OvermapNode.Environment.Volcano: treeSR.sprite = SpriteHolder.instance.s_Tree_3_Volcano; break;
                    }
                }

            }
        }

    }

    /// <summary>
    /// Static entry point for an overmap hero that arrives mid-battle; it needs this scene's
    /// instance.
    /// </summary>
    public static void HeroJoinedBattle(Overmap_Hero hero)
    {
        instance.HeroJoinedBattle_Instance(hero);
    }

    private void HeroJoinedBattle_Instance(Overmap_Hero hero)
    {
        // Both branches show the same message, chosen by the hero's side; they differ only in the
        // log line, which depends on whether the hero's side matches the node's side.
        if (hero.IsEnemy() == overmapNode.IsEnemy())
        {
            // Add to the target
            int soldierAmount = hero.GetArmy().soldierAmount;
            Debug.Log("Hero joined and " + soldierAmount + " units added to defenders!");

            if (hero.IsEnemy())
            {
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.KnightJoinedEnemies, hero.heroInfo.GetName(), "" + soldierAmount), true, hero.IsEnemy());
            }
            else
            {
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.KnightJoinedFriendlies, hero.heroInfo.GetName(), "" + soldierAmount), true, hero.IsEnemy());
            }
        }
        else
        {
            int soldierAmount = hero.GetArmy().soldierAmount;
            Debug.Log("" + soldierAmount + " units added to attackers!");

            if (hero.IsEnemy())
            {
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.KnightJoinedEnemies, hero.heroInfo.GetName(), "" + soldierAmount), true, hero.IsEnemy());
            }
            else
            {
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.KnightJoinedFriendlies, hero.heroInfo.GetName(), "" + soldierAmount), true, hero.IsEnemy());
            }
        }

        // After spawning, squads are refreshed, the unit cap of the hero's side is recalculated,
        // and the reinforcement display is updated.
        SpawnHero(hero);
        Headquarters.RefreshSquadUnits();
        Headquarters.GetHeadquarters(hero.IsEnemy()).ReCalculateUnitsMax();
        Window_Info.RefreshReinforcementAmount();
    }

    private void Update()
    {
        if (firstTick)
        {
            HandleCameraBounds();
            firstTick = false;

            // First_Tick is broadcast before First_Tick_Late in the same frame.
            Event_Speaker.Broadcast(Event_Trigger.First_Tick);
            Event_Speaker.Broadcast(Event_Trigger.First_Tick_Late);
            Debug.Log("First Tick Living friendlies: " + Unit.friendlyList.Count + " \t Living Enemies: " + Unit.enemyList.Count);
        }

        // This needs to be at before all other things are updated so the blood flow happens before units are destroyed
        Blood_Handler.Update_Static();
        Dirt_Handler.Update_Static();

        // The static systems tick before the camera and controls, so the camera follows positions
        // already updated this frame.
        Headquarters.Update_Static();
        CapturePoint.Static_Update();
        Combo_SuperSlash.Update_Static();
        Combo_Refresh.Update_Static();
        Combo_SuperSelf.Update_Static();
        Combo_Bolt.Update_Static();
        SecondChance.Update_Static();

        GameScene_Trebuchet.Update();

        Twitch_MeteorShower.Update();
        GameState_Tutorial.Update();
        GameState_TutorialVillage.Update();

        // Controls
        if (activeControls)
        {
            HandleCamera();

            // Movement gamepad
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton))
            {
                Window_GameMenu.Show();
            }

            // DEBUG: Reinforce Player
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Prev))
            {
                overmapNode.EnablePlayerReinforcements();
            }
        }
        else if (forceActiveCamera)
        {
            // Active camera but no controls
            HandleCamera();
        }

        // Intros are checked every frame, even when controls are inactive.
        HandleEnemyHeroIntros();

        // The overmap clock advances only while the map is not over and the tutorial is inactive,
        // scaled by overmapTimerModifier. For example, 0.13 × a 0.016 s frame advances it 0.00208
        // s.
        if (!IsMapOver() && !GameState_Tutorial.active)
        {
            Overmap.Update(Time.deltaTime * overmapTimerModifier);
        }

        // The game-mode logic ticks last, after every subsystem.
        gameHandlerLogic.Update();
    }

    private void HandleEnemyHeroIntros()
    {
        // Starts at most one intro per frame, and only when no intro, combo window, super combo or
        // end of map is in progress. An enemy hero qualifies once: alive, allowed an intro, not
        // already in heroIntroCompletedList, and inside the camera view shrunk by 20 units on
        // every side.
        if (!Hero_Intro.IsActive() && !Window_Combo.IsActive() && !Combo_SuperSelf.IsActive() && !Combo_SuperSlash.IsActive() && !IsMapOver())
        {
            Camera mainCamera = Camera.main;
            Transform mainCameraTrans = mainCamera.transform;
            Vector3 cameraPos = mainCameraTrans.position;
            // Half width of the view. For example, size 50 at a 16:9 aspect gives about 88.9.
            float orthographicSizeHorizontal = mainCamera.orthographicSize * mainCamera.aspect;
            // Spawn intro
            foreach (Hero hero in Hero.instanceList)
            {
                if (hero.IsEnemy())
                {
                    if (!hero.IsDead())
                    {
                        if (hero.CanPlayHeroIntro())
                        {
                            if (heroIntroCompletedList.IndexOf(hero) == -1)
                            {
                                Vector3 heroPos = hero.GetPosition();
                                // With the camera at (0, 0) and size 50, a hero's y must lie
                                // between -30 and 30.
                                if (heroPos.y < cameraPos.y + mainCamera.orthographicSize - 20f && heroPos.y > cameraPos.y - mainCamera.orthographicSize + 20f &&
                                    heroPos.x > cameraPos.x - orthographicSizeHorizontal + 20f && heroPos.x < cameraPos.x + orthographicSizeHorizontal - 20f)
                                {
                                    // Within Camera View
                                    hero.StopMoving();
                                    heroIntroCompletedList.Add(hero);
                                    new Hero_Intro(hero);
                                    // Returns after one intro, so other heroes wait until it has
                                    // ended.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        // While an intro is running, the dash button advances it.
        if (Hero_Intro.IsActive())
        {
            // Finish the Intro on Dash
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash))
            {
                Hero_Intro.Continue();
            }
        }
    }

    public static int GetAliveUnitCount(bool IsEnemy)
    {
        if (IsEnemy)
        {
            return Unit.enemyList.Count;
        }
        else
        {
            return Unit.friendlyList.Count;
        }
    }
    /// <summary>
    /// Returns the live list from Unit itself, so callers see later changes to it.
    /// </summary>
    public static List<Unit> GetAliveUnitList(bool IsEnemy)
    {
        if (IsEnemy)
        {
            return Unit.enemyList;
        }
        else
        {
            return Unit.friendlyList;
        }
    }

    /// <summary>
    /// Each frame undoes the previous offset and applies a new random one of length intensity, so
    /// offsets do not accumulate. It runs on unscaled time, so it keeps its pace under slow motion.
    /// Returning true once the timer runs out ends the updater.
    /// </summary>
    public static void ShakeCamera(float intensity, float timer)
    {
        Vector3 lastCameraMovement = Vector3.zero;

        FunctionUpdater.NewFunc(() =>
        {
            timer -= Time.unscaledDeltaTime;
            Vector3 cameraMovement = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * intensity;

            instance.mainCameraTrans.position = instance.mainCameraTrans.position - lastCameraMovement + cameraMovement;
            lastCameraMovement = cameraMovement;

            return timer <= 0f;
        }, "CAMERA_SHAKE");
    }

    /*
     * Teleports camera to its correct position, used when reloading scene and resuming
    */
    private void TeleportCamera()
    {
        // Camera Follow Position
        Vector3 cameraFollow = Player.instance.GetPosition() +
            Player.instance.GetMoveVector() * (Player.instance.GetMoveSpeed() * (Combo_SuperSelf.IsActive() ? (0.16f) : 1f)) * 0.5f; // Camera offset with movement
        // Places the camera at the same target HandleCamera would aim for, without easing or
        // bounds; the first Update then clamps it. In the follow point, moving at speed 60 along x
        // puts the target 30 units ahead, and only 0.16 of that while SuperSelf is active.
        Vector3 targetPosition;

        if (GetCameraFollowPosition != null)
        {
            targetPosition = GetCameraFollowPosition();
        }
        else
        {
            targetPosition = cameraFollow;
        }

        targetPosition.z = mainCameraTrans.position.z;

        mainCameraTrans.position = targetPosition;
    }

    /*
     * Player Controlled Camera
    */
    private void HandleCamera()
    {
        // STOP_CAMERA freezes the camera entirely, zoom included.
        if (STOP_CAMERA) return;

        // Camera Follow Position
        Vector3 cameraFollow = Player.instance.GetPosition() +
            Player.instance.GetMoveVector() * (Player.instance.GetMoveSpeed() * (Combo_SuperSelf.IsActive() ? (0.16f) : 1f)) * 0.5f; // Camera offset with movement

        if (GameState_Tutorial.active)
        {
            // Tutorial needs a bit more view ahead
            cameraFollow.y += 30f;
        }

        Vector3 targetPosition;
        // A custom follow position overrides the player target. The secondary-stick offset, scaled
        // by 150, applies only when no custom position is set.
        if (GetCameraFollowPosition != null)
        {
            targetPosition = GetCameraFollowPosition();
        }
        else
        {
            targetPosition = cameraFollow;

            // Secondary movement vector forces the camera to focus where the player is points the secondary points
            Vector3 secondaryMovementVector = InputHandler.GetSecondaryMovementVector();
            targetPosition += secondaryMovementVector * 150f;
        }

        targetPosition.z = mainCameraTrans.position.z;

        Vector3 cameraMoveDir = (targetPosition - mainCameraTrans.position).normalized;

        float cameraTargetDistance = Vector3.Distance(targetPosition, mainCameraTrans.position);

        // Speed equals the remaining distance, so the camera closes a fixed fraction of the gap
        // per second and slows as it arrives. Beyond 30, 60 and 90 units it gains 20% each time;
        // at 100 units that is 100 × 1.728 = 172.8 per second.
        float cameraMoveSpeed = cameraTargetDistance;
        if (cameraTargetDistance > 30f) cameraMoveSpeed *= 1.2f;
        if (cameraTargetDistance > 60f) cameraMoveSpeed *= 1.2f;
        if (cameraTargetDistance > 90f) cameraMoveSpeed *= 1.2f;

        // Camera Move Speed Modifier
        cameraMoveSpeed *= cameraMoveSpeedModifier;

        // Reposition Camera
        float deltaTime = Time.unscaledDeltaTime;
        // Capping a long frame at 0.1 s keeps a hitch from throwing the camera or the zoom far
        // past their targets.
        if (deltaTime > .1f) deltaTime = .1f;

        // Zoom in/out
        float zoomTargetDistance = (mainCameraOrthoTarget - Camera.main.orthographicSize) * 10f * deltaTime;
        // The zoom closes 10 × deltaTime of the gap each frame: 16% at 0.016 s, and the whole gap
        // at the 0.1 s cap. The checks below snap to the target if a step passes it.
        Camera.main.orthographicSize += zoomTargetDistance;
        
        // Capper
        if (zoomTargetDistance > 0f && Camera.main.orthographicSize > mainCameraOrthoTarget)
        {
            Camera.main.orthographicSize = mainCameraOrthoTarget;
        }
        if (zoomTargetDistance < 0f && Camera.main.orthographicSize < mainCameraOrthoTarget)
        {
            Camera.main.orthographicSize = mainCameraOrthoTarget;
        }
        
        // Synchronize EffectsCamera with the Main Camera
        effectsCamera.orthographicSize = Camera.main.orthographicSize;

        // The move below keeps the view's edges inside the node's map-area rectangle. It clamps y
        // with the half height and x with half height × aspect.
        if (cameraTargetDistance > 0f)
        {
            Vector3 newCameraPosition = mainCameraTrans.position + cameraMoveDir * cameraMoveSpeed * deltaTime;

            float distToNewCameraPosition = Vector3.Distance(targetPosition, mainCameraTrans.position);

            if (distToNewCameraPosition > cameraTargetDistance)
            {
                // Overshot
                mainCameraTrans.position = targetPosition;
            }

            // Bounds the Camera
            if (newCameraPosition.y < overmapNode.mapAreasMin.y + Camera.main.orthographicSize)
            {
                newCameraPosition.y = overmapNode.mapAreasMin.y + Camera.main.orthographicSize;
            }
            if (newCameraPosition.y > overmapNode.mapAreasMax.y - Camera.main.orthographicSize)
            {
                newCameraPosition.y = overmapNode.mapAreasMax.y - Camera.main.orthographicSize;
            }

            // With size 50 and a 16:9 aspect, the camera's x stays at least about 88.9 units
            // inside each side edge.
            float orthographicSizeHorizontal = Camera.main.orthographicSize * Camera.main.aspect;
            if (newCameraPosition.x < overmapNode.mapAreasMin.x + orthographicSizeHorizontal)
            {
                newCameraPosition.x = overmapNode.mapAreasMin.x + orthographicSizeHorizontal;
            }
            if (newCameraPosition.x > overmapNode.mapAreasMax.x - orthographicSizeHorizontal)
            {
                newCameraPosition.x = overmapNode.mapAreasMax.x - orthographicSizeHorizontal;
            }
            
            mainCameraTrans.position = newCameraPosition;
        }        
    }

    /// <summary>
    /// Applies the same clamping as HandleCamera to the current position. It runs once on the first
    /// tick, after TeleportCamera may have placed the camera near an edge.
    /// </summary>
    private void HandleCameraBounds()
    {
        Vector3 newCameraPosition = mainCameraTrans.position;
        if (newCameraPosition.y < overmapNode.mapAreasMin.y + Camera.main.orthographicSize)
        {
            newCameraPosition.y = overmapNode.mapAreasMin.y + Camera.main.orthographicSize;
        }
        if (newCameraPosition.y > overmapNode.mapAreasMax.y - Camera.main.orthographicSize)
        {
            newCameraPosition.y = overmapNode.mapAreasMax.y - Camera.main.orthographicSize;
        }

        float orthographicSizeHorizontal = Camera.main.orthographicSize * Camera.main.aspect;
        if (newCameraPosition.x < overmapNode.mapAreasMin.x + orthographicSizeHorizontal)
        {
            newCameraPosition.x = overmapNode.mapAreasMin.x + orthographicSizeHorizontal;
        }
        if (newCameraPosition.x > overmapNode.mapAreasMax.x - orthographicSizeHorizontal)
        {
            newCameraPosition.x = overmapNode.mapAreasMax.x - orthographicSizeHorizontal;
        }

        mainCameraTrans.position = newCameraPosition;
    }

    /// <summary>
    /// Instantiates the hero prefab at the headquarters spawn point for this overmap hero. Enemy
    /// heroes are listed in the hero info window, and every hero is registered with MapResults.
    /// When the node allows player squads, a friendly hero joins the player's hero squad, and an
    /// enemy hero that has a squad gets a new squad at its spawn point that follows it.
    /// </summary>
    private Hero SpawnHero(Overmap_Hero overmapHero)
    {
        Vector3 spawnPos = Headquarters.GetHeroSpawnPosition(overmapHero);

        Transform heroProto = pfHero;
        Transform heroTrans = Instantiate(heroProto).transform;
        heroTrans.position = spawnPos;

        Hero hero = heroTrans.GetComponent<Hero>();

        hero.SetSpawnPosition(spawnPos);
        hero.SetOvermapHero(overmapHero);

        overmapHero.heroInfo.PrintInfo();

        if (overmapHero.IsEnemy())
        {
            Window_HeroInfoList.AddHero(overmapHero.heroInfo);
        }

        MapResults.AddOvermapHero(overmapHero);

        if (overmapNode.CanUsePlayerSquads() && !overmapHero.IsEnemy())
        {
            // Spawn in Player's Squad
            Squad playerSquad = hqPlayer.GetHeroSquad();
            playerSquad.AddHeroToSquad(hero);
            hero.SetPlayerSquad(playerSquad);
        }
        if (overmapNode.CanUsePlayerSquads() && overmapHero.heroInfo.HasSquad() && overmapHero.IsEnemy())
        {
            // Enemy Squad has been defined by overmap
            Color color = MyUtils.GetColor255(76f, 31f, 191f, 255f);
            // Random.Range with int bounds excludes the maximum, so each colour channel lands
            // between 0 and 254.
            color = MyUtils.GetColor255(UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), 255);

            Squad heroSquad = new Squad(Player.GamepadButton.X, color);
            heroSquad.SetMoveTo(spawnPos);

            IHeadquarters headquarters = Headquarters.GetHeadquarters(overmapHero.IsEnemy());

            headquarters.AddSquad(heroSquad);
            hero.SetFollowerSquad(heroSquad);
            heroSquad.SetFollowable(hero);
            // The squad is told to follow its hero after the hero has been set as its followable.
            heroSquad.SetBehaviourType(Unit.BehaviourType.FollowFollowable);
        }

        return hero;
    }

    /// <summary>
    /// Same as the overmap-hero overload, for heroes already on the node, except that these heroes
    /// are not added to MapResults.
    /// </summary>
    private Hero SpawnHero(Hero_Info heroInfo)
    {
        Vector3 spawnPos = Headquarters.GetHeroSpawnPosition(heroInfo);

        Transform heroProto = pfHero;
        Transform heroTrans = Instantiate(heroProto).transform;
        heroTrans.position = spawnPos;

        Hero hero = heroTrans.GetComponent<Hero>();

        hero.SetSpawnPosition(spawnPos);
        hero.SetHeroInfo(heroInfo);
        heroInfo.PrintInfo();

        if (heroInfo.IsEnemy())
        {
            Window_HeroInfoList.AddHero(heroInfo);
        }

        if (overmapNode.CanUsePlayerSquads() && !heroInfo.IsEnemy())
        {
            // Spawn in Player's Squad
            Squad playerSquad = hqPlayer.GetHeroSquad();
            playerSquad.AddHeroToSquad(hero);
            hero.SetPlayerSquad(playerSquad);
        }
        if (overmapNode.CanUsePlayerSquads() && heroInfo.HasSquad() && heroInfo.IsEnemy())
        {
            // Enemy Squad has been defined by overmap
            Color color = MyUtils.GetColor255(76f, 31f, 191f, 255f);
            color = MyUtils.GetColor255(UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), 255);

            Squad heroSquad = new Squad(Player.GamepadButton.X, color);
            heroSquad.SetMoveTo(spawnPos);

            IHeadquarters headquarters = Headquarters.GetHeadquarters(heroInfo.IsEnemy());

            headquarters.AddSquad(heroSquad);
            hero.SetFollowerSquad(heroSquad);
            heroSquad.SetFollowable(hero);
            heroSquad.SetBehaviourType(Unit.BehaviourType.FollowFollowable);
        }

        return hero;
    }

    /// <summary>
    /// Bare spawn with no headquarters position, squad, hero info list or MapResults registration.
    /// </summary>
    public static Hero SpawnHero(Vector3 pos, Hero_Info heroInfo)
    {
        Transform heroProto = pfHero;
        Transform heroTrans = Instantiate(heroProto).transform;
        heroTrans.position = pos;

        Hero hero = heroTrans.GetComponent<Hero>();

        hero.SetSpawnPosition(pos);
        hero.SetHeroInfo(heroInfo);
        heroInfo.PrintInfo();

        return hero;
    }

    /// <summary>
    /// Passes the custom info to the positional overload, then attaches the given behaviour.
    /// </summary>
    public static Hero SpawnHero(CustomHero_Info customHeroInfo, Vector3 position, BehaviourHero behaviourHero)
    {
        Hero hero = SpawnHero(position, customHeroInfo);

        hero.SetBehaviourHero(behaviourHero);

        return hero;
    }

    /// <summary>
    /// Spawns with the CustomBehaviour type and links the unit and its behaviour to each other.
    /// </summary>
    public static Unit SpawnUnit(Unit.Type type, Vector3 pos, int level, BehaviourUnit behaviourUnit)
    {
        Unit unit = SpawnUnit(type, pos, Unit.BehaviourType.CustomBehaviour, level);

        unit.SetBehaviourUnit(behaviourUnit);
        behaviourUnit.SetUnit(unit);

        return unit;
    }

    /// <summary>
    /// The level is set after instantiation and before the spawn record is requested and handed to
    /// Multiplayer_Both.
    /// </summary>
    public static Unit SpawnUnit(Unit.Type type, Vector3 pos, Unit.BehaviourType behaviourType, int level)
    {
        Unit unit = instance.SpawnUnit_Instance(type, pos, behaviourType);

        unit.SetLevel(level);
        Multiplayer_Both.Send_UnitData_ServerOnly(unit.GetNetwork_UnitSpawn());

        return unit;
    }

    private Unit SpawnUnit_Instance(Unit.Type type, Vector3 pos, Unit.BehaviourType behaviourType)
    {
        // Units are placed at z 0 whatever depth the caller passed.
        pos.z = 0f;

        Transform prefab = Unit.GetPrefab(type);

        Transform unitTransform = Instantiate(prefab).transform;
        Unit unitComponent = unitTransform.GetComponent<Unit>();

        unitComponent.SetBehaviourType(behaviourType);
        unitTransform.position = pos;

        // Defenders, roamers and extra capture point defenders are not squad members, so their
        // squad icon is removed.
        switch (behaviourType)
        {
            case Unit.BehaviourType.Defender:
            case Unit.BehaviourType.Roamer:
            case Unit.BehaviourType.ExtraCapturePointDefender:
                // Not a squad member
                unitComponent.DestroySquadIcon();
                break;
        }

        // Enemies spawned while SuperSelf is active are moved to the effects camera layer and get
        // their health buttons adjusted; this is deferred until the unit raises onStart.
        if (unitComponent.IsEnemy() && Combo_SuperSelf.IsActive())
        {
            unitComponent.onStart += () =>
            {
                (unitComponent as Enemy).SetHealthButtonsAsAny(true);
                unitComponent.ChangeLayerToEffectsCamera(true);
                unitComponent.ChangeHealthButtonsLayerToEffectsCamera(true);
                (unitComponent as Enemy).SetHealthButtonsToNMaximum(2);
            };
        }

        return unitComponent;
    }

    /// <summary>
    /// Sends the event first, then reuses a pooled body. It picks a material by type: Shielder and
    /// Arrow have their own sprite sheets and every other type uses Minion's. It then sets the
    /// position at z 0, adds and sets up a new Enemy_DeadBody with level and origin, turns on
    /// random direction during SuperSlash, and activates the body.
    /// </summary>
    public static Transform SpawnUnit_DeadBody(Unit.Type unitType, Vector3 pos, int level, Vector3 fromPos)
    {
        // Send data as Multiplayer
        Multiplayer_Both.Send_GameData(new Network_GameFlyingDeadBody(unitType, pos, level, fromPos));



        pos.z = 0f;

        Material spriteSheetMaterial = null;
        switch (unitType)
        {
            default:
            // The default label is stacked with Minion, so unlisted types fall back to the minion
            // sheet.
            case Unit.Type.Minion: spriteSheetMaterial = SpriteHolder.instance.m_EnemyMinionSpriteSheet; break;
            case Unit.Type.Shielder: spriteSheetMaterial = SpriteHolder.instance.m_EnemyShielderSpriteSheet; break;
            case Unit.Type.Arrow: spriteSheetMaterial = SpriteHolder.instance.m_EnemyArrowSpriteSheet; break;
        }


        GameObject pooledDeadBody = DeadBody_GetPooledObject();
        pooledDeadBody.transform.position = pos;

        pooledDeadBody.AddComponent<Enemy_DeadBody>().Setup(level, spriteSheetMaterial, fromPos);
        if (Combo_SuperSlash.IsActive()) pooledDeadBody.GetComponent<Enemy_DeadBody>().useRandomDir = true;

        pooledDeadBody.SetActive(true);

        return pooledDeadBody.transform;
    }

    /// <summary>
    /// Static pool of dead-body objects; an inactive object counts as free.
    /// </summary>
    private static GameObject[] deadBody_poolArr = null;
    /// <summary>
    /// Grows by one whenever every body is in use and never shrinks, so a rebuilt pool keeps the
    /// grown size.
    /// </summary>
    private static int deadBody_poolAmount = 10;

    /// <summary>
    /// Builds a fresh pool of deadBody_poolAmount inactive bodies named by index. Awake calls it
    /// per scene because instantiated scene objects do not survive a scene load.
    /// </summary>
    private static void DeadBody_PoolObjects()
    {
        // Pre-Generate starting amount
        List<GameObject> poolList = new List<GameObject>();
        for (int i = 0; i < deadBody_poolAmount; i++)
        {
            GameObject poolObj = DeadBody_CreatePooledObject(i);
            poolList.Add(poolObj);
        }

        deadBody_poolArr = poolList.ToArray();
    }
    private static GameObject DeadBody_GetPooledObject()
    {
        // Rebuilds when the pool was never made, is shorter than 10, or its first entry has been
        // destroyed (a destroyed Unity object compares equal to null), as after a scene change.
        if (deadBody_poolArr == null || deadBody_poolArr.Length < 10 || deadBody_poolArr[0] == null)
        {
            // Error with pooled objects
            DeadBody_PoolObjects();
        }

        // Find an unused projectile
        for (int i = 0; i < deadBody_poolAmount; i++)
        {
            // Returns the first inactive body, so the caller must activate it before asking for
            // another.
            if (!deadBody_poolArr[i].activeSelf)
            {
                return deadBody_poolArr[i];
            }
        }

        // No unused existing projectiles, create new
        GameObject newDeadBody = DeadBody_CreatePooledObject(deadBody_poolAmount);
        // Copies the array into a list to append, so the pool grows by exactly one, for example
        // from 10 to 11; the new body's name carries its index.
        List<GameObject> poolList = new List<GameObject>(deadBody_poolArr);
        poolList.Add(newDeadBody);
        deadBody_poolAmount = deadBody_poolAmount + 1;
        deadBody_poolArr = poolList.ToArray();
        return newDeadBody;
    }

    private static GameObject DeadBody_CreatePooledObject(int index = -1)
    {
        // New bodies start inactive, so the pool treats them as free.
        GameObject deadBody = Instantiate(SpriteHolder.instance.t_pfEnemy_Minion_DeadBody).gameObject;
        deadBody.name = "Pooled_DeadBody_" + index;
        deadBody.SetActive(false);
        return deadBody;
    }

    private void OnDestroy()
    {
        // Save anything
        GameHandler_Twitch.OnDestroy();
    }

    public static int GetNextSpawnLevel(Unit.Type unitType)
    {
        // arr[0] is the cursor into arr[1..]. The method returns the level under the cursor and
        // advances it, wrapping to 1; for example, {1, 3, 5, 7} yields 3, 5, 7, 3 and so on. The
        // cursor is written back into the stored array. Only six types are stored, so any other
        // type throws KeyNotFoundException.
        int[] arr = instance.unitTypeSpawnLevelDic[unitType];
        int index = arr[0];
        int ret = arr[index];

        index = index + 1;
        if (index > arr.Length - 1)
        {
            index = 1;
        }
        arr[0] = index;

        return ret;
    }

    /// <summary>
    /// Scratch dictionary reused across calls; its contents are meaningful only during a call.
    /// </summary>
    private static Dictionary<Unit.Type, float> GetNextSpawnType_dicRatio = new Dictionary<Unit.Type, float>();
    private static Unit.Type GetNextSpawnType_ret;
    public static Unit.Type GetNextSpawnType(List<Unit> unitList, Dictionary<Unit.Type, float> dicUnitRatios)
    {
        // Calculate the current state of the squad type ratios
        GetNextSpawnType_dicRatio.Clear();
        // Each unit adds 1/count to its type's share, so the shares sum to 1. With an empty list
        // this is infinity, but the loop then adds nothing.
        float increaseAmount = 1f / unitList.Count;
        for (int i = 0; i < unitList.Count; i++)
        {
            Unit unit = unitList[i];
            if (!GetNextSpawnType_dicRatio.ContainsKey(unit.type))
            {
                GetNextSpawnType_dicRatio[unit.type] = 0f;
            }

            GetNextSpawnType_dicRatio[unit.type] += increaseAmount;
        }

        // Measures each type's share of unitList, then walks the desired ratios and picks the last
        // type, in enumeration order, whose share is below its target. If none is below, it keeps
        // the first key. For example, 3 Minions and 1 Arrow give shares of 0.75 and 0.25; with
        // targets of 0.5 each, Arrow is picked. An empty dicUnitRatios throws on the first key.
        GetNextSpawnType_ret = new List<Unit.Type>(dicUnitRatios.Keys)[0];
        foreach (Unit.Type _unitType in dicUnitRatios.Keys)
        {
            if (!GetNextSpawnType_dicRatio.ContainsKey(_unitType))
            {
                // Unit does not exist at all, force spawn!
                GetNextSpawnType_dicRatio[_unitType] = 0f;
            }

            // A type missing from unitList has a share of 0, so any positive target makes it a
            // candidate.
            if (GetNextSpawnType_dicRatio[_unitType] < dicUnitRatios[_unitType])
            {
                GetNextSpawnType_ret = _unitType;
            }
        }
        return GetNextSpawnType_ret;
    }

    // Static get if the game is an active battle
    public static bool IsBattleActive()
    {
        // Both checks compare the active scene's name.
        return Loader.GetActiveScene() == "GameScene";
    }
    public static bool IsOvermapActive()
    {
        return Loader.GetActiveScene() == "Overmap";
    }

    public static bool IsMapOver()
    {
        return MapResults.IsMapOver();
    }

    /// <summary>
    /// Turns on the effects camera and fades its black background from transparent to colorAMax
    /// over fadeTimer seconds of unscaled time; for example, 0.7 over 0.5 s is 1.4 per second. Both
    /// fades share the updater name EffectCamera_Fade.
    /// </summary>
    public static void EffectsCamera_Enable(float fadeTimer, float colorAMax = .7f)
    {
        instance.effectsCameraTrans.gameObject.SetActive(true);
        SpriteRenderer effectsCameraBackground = instance.effectsCameraTrans.Find("EffectsCamera_Background").GetComponent<SpriteRenderer>();
        Color color = new Color(0f, 0f, 0f, 0f);
        effectsCameraBackground.color = color;
        float colorA = 0f;
        float fadeSpeed = colorAMax / fadeTimer;
        FunctionUpdater.NewFunc(() =>
            {
                colorA += fadeSpeed * Time.unscaledDeltaTime;
                if (colorA >= colorAMax)
                {
                    colorA = colorAMax;
                    color.a = colorA;
                    effectsCameraBackground.color = color;
                    return true;
                }
                else
                {
                    color.a = colorA;
                    effectsCameraBackground.color = color;
                    return false;
                }
            }, "EffectCamera_Fade", true);
    }

    /// <summary>
    /// Fades from the current alpha to 0 over fadeTimer seconds, then hides the effects camera.
    /// Starting from alpha 0 gives a speed of 0, and the fade finishes on the first update.
    /// </summary>
    public static void EffectsCamera_Disable(float fadeTimer)
    {
        SpriteRenderer effectsCameraBackground = instance.effectsCameraTrans.Find("EffectsCamera_Background").GetComponent<SpriteRenderer>();
        Color color = effectsCameraBackground.color;
        float colorA = color.a;
        float fadeSpeed = colorA / fadeTimer;
        FunctionUpdater.NewFunc(() =>
            {
                colorA -= fadeSpeed * Time.unscaledDeltaTime;
                if (colorA <= 0f)
                {
                    colorA = 0f;
                    color.a = colorA;
                    effectsCameraBackground.color = color;
                    instance.effectsCameraTrans.gameObject.SetActive(false);
                    return true;
                }
                else
                {
                    color.a = colorA;
                    effectsCameraBackground.color = color;
                    return false;
                }
            }, "EffectCamera_Fade", true);
    }

    public static string GetVersionFromByte(byte b)
    {
        // versionByte (35) maps to the current version, and smaller bytes index prevVersions, so 0
        // gives "0.01". Bytes above 35 fall outside the array and throw IndexOutOfRangeException.
        if (b == versionByte)
        {
            return version;
        }
        else
        {
            return prevVersions[b];
        }
    }

    public static List<string> GetPreviousSaveVersions()
    {
        // Uses the loaded save's version.
        return GetPreviousSaveVersions(SaveLoad.saveVersion);
    }

    /// <summary>
    /// Returns testVersion and every later entry of prevVersions; for example, "1.04" gives "1.04",
    /// "1.04a", "1.04b" and "1.04c". A version not in the list, including the current one, gives an
    /// empty list.
    /// </summary>
    public static List<string> GetPreviousSaveVersions(string testVersion)
    {
        List<string> list = new List<string>();
        bool beginLoading = false;

        foreach (string s in prevVersions)
        {
            if (s == testVersion)
            {
                beginLoading = true;
            }
            if (beginLoading)
            {
                list.Add(s);
            }
        }

        return list;
    }

    /// <summary>
    /// True when the versions are equal, or when testVersion appears in prevVersions before
    /// compareVersion does. For example, ("1.02", "1.04") is true and ("1.04", "1.02") is false. If
    /// compareVersion is missing from the list, such as the current version, any listed testVersion
    /// returns true; an unlisted testVersion gives false unless the two are equal.
    /// </summary>
    public static bool IsOldOrEqualVersion(string testVersion, string compareVersion)
    {
        // Same Version, this isn't meant to compare the version with itself
        if (testVersion == compareVersion)
        {
            return true;
        }

        foreach (string s in prevVersions)
        {
            if (s == testVersion)
            {
                // First is older
                return true;
            }
            if (s == compareVersion)
            {
                // Second is older
                break;
            }
        }

        return false;
    }

    /*
     * Unique Id's
    */
    private static void ResetUniqueIds()
    {
        // Each counter starts at its range's base, and ids are handed out after incrementing, so
        // the first hero id is 11 and the first unit id is 1001.
        nextUniqueId_Player = 0;
        nextUniqueId_Hero = 10;
        nextUniqueId_Building = 200;
        nextUniqueId_Unit = 1000;
        nextUniqueId_Object = 60000;
    }

    /// <summary>
    /// The ranges are player ids below 10, heroes 10-199, buildings 200-999, units 1000-59999 and
    /// objects 60000-61000. GetITargetableWithUniqueId routes by the same ranges, so both must
    /// change together.
    /// </summary>
    private static ushort nextUniqueId_Player;
    private static ushort nextUniqueId_Hero;
    private static ushort nextUniqueId_Building;
    private static ushort nextUniqueId_Unit;
    private static ushort nextUniqueId_Object;

    public static ushort GetNextUniqueId_Hero()
    {
        return GetNextUniqueId(ref nextUniqueId_Hero, 10, 199);
    }
    public static ushort GetNextUniqueId_Building()
    {
        return GetNextUniqueId(ref nextUniqueId_Building, 200, 999);
    }
    public static ushort GetNextUniqueId_Unit()
    {
        return GetNextUniqueId(ref nextUniqueId_Unit, 1000, 59999);
    }
    public static ushort GetNextUniqueId_Object()
    {
        return GetNextUniqueId(ref nextUniqueId_Object, 60000, 61000);
    }

    private static ushort GetNextUniqueId(ref ushort nextUniqueId, ushort min, ushort max)
    {
        // Increments, then wraps to min once the value reaches max, so max is never returned and
        // min only after a wrap. Heroes run from 11 to 198, then 10, 11 and so on.
        nextUniqueId = (ushort)(nextUniqueId + 1);
        if (nextUniqueId >= max)
        {
            nextUniqueId = min;
        }

        return nextUniqueId;
    }


    /*
     * UniqueId Sync With ITargetable Children
    */
    public static ITargetable GetITargetableWithUniqueId(ushort uniqueId)
    {
        // Id 0 means none, because the network structs write 0 for a null reference, so it maps
        // back to null.
        if (uniqueId == 0) return null;

        int test = 0;      // Integer to test with range because the range checker wasn't working
        // Routes by id range to the registry of that kind: 1-9 go to the local player or a remote
        // player, 10-199 to heroes, 200-999 to buildings and 1000-59999 to units. Ids 60000-61000
        // belong to objects, which this method does not resolve, so they return null.
        if (uniqueId <= 9)                              // >= 0
        {
            test = 0;
        }
        else if (uniqueId <= 199)                       // >= 10
        {
            test = 1;
        }
        else if (uniqueId <= 999)                       // >= 200
        {
            test = 2;
        }
        else if (uniqueId <= 59999)                     // >= 1000
        {
            test = 3;
        }
        else if (uniqueId <= 61000)                     // >= 60000
        {
            test = 4;
        }

        switch (test)
        {
            case 0:
                // Players
                if (uniqueId == Player.instance.GetUniqueId())
                {
                    return Player.instance;
                }
                else
                {
                    return RemotePlayer.GetInstanceWithUniqueId(uniqueId);
                }
            case 1:
                return Hero.GetInstanceWithUniqueId(uniqueId);
            case 2:
                return Building.GetInstanceWithUniqueId(uniqueId);
            case 3:
                return Unit.GetUnitWithUniqueId(uniqueId);
            case 4:
                // ImpossibleException
                break;
        }

        return null;
    }

    public static ITargetableObject GetITargetableObjectWithUniqueId(ushort uniqueId)
    {
        if (uniqueId == 0) return null;

        int test = 0;      // Integer to test with range because the range checker wasn't working
        // Every id up to 61000 is searched among the live objects; larger ids return null.
        if (uniqueId <= 61000)                     // >= 60000
        {
            test = 0;
        }

        switch (test)
        {
            case 0:
                // Objects
                return GetObjectWithUniqueId(uniqueId);
        }

        // Not found
        return null;
    }

    public static ITargetableObject GetObjectWithUniqueId(ushort uniqueId)
    {
        // Linear search of live arrows, then of stun rocks; returns null when neither has the id.
        foreach (Object_Arrow arrow in Object_Arrow.instanceList)
        {
            if (arrow.GetUniqueId() == uniqueId)
            {
                return arrow;
            }
        }
        foreach (Object_StunRock stunRock in Object_StunRock.instanceList)
        {
            if (stunRock.GetUniqueId() == uniqueId)
            {
                return stunRock;
            }
        }
        return null;
    }

    /// <summary>
    /// A game event that can be sent. Save produces its payload headed by the data type byte,
    /// GetNetworkTypeByte gives the matching Multiplayer message type, and DoSendAsReliable chooses
    /// the delivery mode.
    /// </summary>
    public interface Network_GameData
    {
        Network_GameData_Type GetDataType();
        byte[] Save();
        byte GetNetworkTypeByte();
        bool DoSendAsReliable();
    }

    /// <summary>
    /// Each value is written as a payload's first byte, so the order of the values must stay fixed.
    /// </summary>
    public enum Network_GameData_Type
    {
        FlyingDeadBody, SimpleAction, ObjectArrowSpawn, ObjectStunRockSpawn
    }

    public struct Network_GameFlyingDeadBody : Network_GameData
    {
        public Unit.Type unitType;
        public Vector3 pos;
        public int level;
        public Vector3 fromPos;
        public Network_GameFlyingDeadBody(Unit.Type unitType, Vector3 pos, int level, Vector3 fromPos)
        {
            this.unitType = unitType;
            this.pos = pos;
            this.level = level;
            this.fromPos = fromPos;
        }

        public GameHandler.Network_GameData_Type GetDataType()
        {
            return GameHandler.Network_GameData_Type.FlyingDeadBody;
        }
        public byte GetNetworkTypeByte()
        {
            return (byte)Multiplayer.NetworkType.GameData_FlyingDeadBody;
        }

        public bool DoSendAsReliable()
        {
            return true;
        }

        public byte[] Save()
        {
            // Payload layout: data type, unit type, level, pos, fromPos. The level is cast to a
            // byte, so levels above 255 wrap.
            List<byte> byteList = new List<byte> { (byte)GetDataType() };
            byteList.Add((byte)unitType);
            byteList.Add((byte)level);
            byteList.AddRange(MyUtils.Save_BytePos(pos));
            byteList.AddRange(MyUtils.Save_BytePos(fromPos));
            return byteList.ToArray();
        }

        public static Network_GameFlyingDeadBody Load(byte[] byteArr)
        {
            Network_GameFlyingDeadBody networkGameFlyingDeadBody;
            // Reads the unit type from index 0, so it expects the payload without the leading data
            // type byte that Save writes. The offsets 2 and 6 mean each position takes four bytes.
            networkGameFlyingDeadBody.unitType = (Unit.Type)byteArr[0];
            networkGameFlyingDeadBody.level = byteArr[1];
            networkGameFlyingDeadBody.pos = MyUtils.Load_BytePos(byteArr, 2);
            networkGameFlyingDeadBody.fromPos = MyUtils.Load_BytePos(byteArr, 6);
            return networkGameFlyingDeadBody;
        }
    }

    public struct Network_GameSimpleAction : Network_GameData
    {
        public Type type;
        public Multiplayer.Network_ExtraData extraData;
        public Network_GameSimpleAction(Type type, Multiplayer.Network_ExtraData extraData = null)
        {
            this.type = type;
            this.extraData = extraData;
        }

        public GameHandler.Network_GameData_Type GetDataType()
        {
            return GameHandler.Network_GameData_Type.SimpleAction;
        }
        public byte GetNetworkTypeByte()
        {
            return (byte)Multiplayer.NetworkType.GameData_SimpleAction;
        }

        public bool DoSendAsReliable()
        {
            return true;
        }

        public byte[] Save()
        {
            // The payload is the data type, the action type, and then the extra data's own bytes
            // when extra data is present.
            List<byte> byteList = new List<byte> { (byte)GetDataType() };
            byteList.Add((byte)type);
            if (extraData != null) byteList.AddRange(extraData.Save());
            return byteList.ToArray();
        }

        public static Network_GameSimpleAction Load(byte[] byteArr)
        {
            Network_GameSimpleAction networkGameFlyingDeadBody;
            // The action type is read from index 0, so the data type byte must already have been
            // removed; extra data is read from index 1 on.
            networkGameFlyingDeadBody.type = (Type)byteArr[0];
            networkGameFlyingDeadBody.extraData = Multiplayer.Network_ExtraData.StoreByteArr_Static(byteArr, 1);
            return networkGameFlyingDeadBody;
        }

        /// <summary>
        /// Sent as a single byte, so the order of the values must stay fixed.
        /// </summary>
        public enum Type
        {
            Nothing,
            Multiplayer_Defense_UpgradeLevels,
            Multiplayer_Defense_Score,
            Multiplayer_Defense_HitCounter,
            Multiplayer_Defense_GlobalUpgrade,
            Multiplayer_Defense_State,
            Multiplayer_Defense_LoadNextLevel,
            Multiplayer_Defense_UnitKills,
            Multiplayer_Defense_MainBarSize,
            Multiplayer_Defense_CrateBarSize,
            Multiplayer_Defense_GameOverStats,
            Multiplayer_Defense_WaveIndex,
            Multiplayer_Defense_Timer,

            SpecialSkill_Minion_Anim,
            SpecialSkill_Minion_FireRock,
            RetryQuestion,
            RetryYes,
            RetryNo,
            ObjectCountered

        }
    }

    public struct Network_GameObjectArrowSpawn : Network_GameData
    {
        public ushort uniqueId;
        public ITargetable from;
        public ITargetable target;
        public int level;
        public Damage_Info damageInfo;
        public Network_GameObjectArrowSpawn(ushort uniqueId, ITargetable from, ITargetable target, int level, Damage_Info damageInfo)
        {
            this.uniqueId = uniqueId;
            this.from = from;
            this.target = target;
            this.level = level;
            this.damageInfo = damageInfo;
        }

        public GameHandler.Network_GameData_Type GetDataType()
        {
            return GameHandler.Network_GameData_Type.ObjectArrowSpawn;
        }
        public byte GetNetworkTypeByte()
        {
            return (byte)Multiplayer.NetworkType.GameData_ObjectArrowSpawn;
        }

        public bool DoSendAsReliable()
        {
            return true;
        }

        public byte[] Save()
        {
            // Layout after the data type: arrow id (2 bytes), shooter id, target id, level and
            // damage info. A null shooter or target is written as id 0.
            List<byte> byteList = new List<byte> { (byte)GetDataType() };
            byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            ushort fromUniqueId = 0;
            if (from != null) fromUniqueId = from.GetUniqueId();
            ushort targetUniqueId = 0;
            if (target != null) targetUniqueId = target.GetUniqueId();
            byteList.AddRange(MyUtils.Save_ByteUShort(fromUniqueId));
            byteList.AddRange(MyUtils.Save_ByteUShort(targetUniqueId));
            byteList.Add((byte)level);
            byteList.AddRange(damageInfo.Save_Byte());
            return byteList.ToArray();
        }

        public static Network_GameObjectArrowSpawn Load(byte[] byteArr)
        {
            Network_GameObjectArrowSpawn networkGameFlyingDeadBody;
            networkGameFlyingDeadBody.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            // Shooter and target are resolved through GetITargetableWithUniqueId, so id 0 or an
            // unknown id gives null. Damage info is read from index 7 to the end.
            networkGameFlyingDeadBody.from = GetITargetableWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 2));
            networkGameFlyingDeadBody.target = GetITargetableWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 4));
            networkGameFlyingDeadBody.level = byteArr[6];
            networkGameFlyingDeadBody.damageInfo = Damage_Info.Load_Byte(MyUtils.SubstringByteArr(byteArr, 7));
            return networkGameFlyingDeadBody;
        }
    }

    public struct Network_GameObjectStunRockSpawn : Network_GameData
    {
        public ushort uniqueId;
        public Unit from;
        public ITargetable target;

        public Network_GameObjectStunRockSpawn(ushort uniqueId, Unit from, ITargetable target)
        {
            this.uniqueId = uniqueId;
            this.from = from;
            this.target = target;
        }

        public GameHandler.Network_GameData_Type GetDataType()
        {
            return GameHandler.Network_GameData_Type.ObjectStunRockSpawn;
        }
        public byte GetNetworkTypeByte()
        {
            return (byte)Multiplayer.NetworkType.GameData_ObjectStunRockSpawn;
        }

        public bool DoSendAsReliable()
        {
            return true;
        }

        public byte[] Save()
        {
            // Same header as the arrow: rock id, then the shooter and target ids, with 0 written
            // for a null reference.
            List<byte> byteList = new List<byte> { (byte)GetDataType() };
            byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            ushort fromUniqueId = 0;
            if (from != null) fromUniqueId = from.GetUniqueId();
            ushort targetUniqueId = 0;
            if (target != null) targetUniqueId = target.GetUniqueId();
            byteList.AddRange(MyUtils.Save_ByteUShort(fromUniqueId));
            byteList.AddRange(MyUtils.Save_ByteUShort(targetUniqueId));
            return byteList.ToArray();
        }

        public static Network_GameObjectStunRockSpawn Load(byte[] byteArr)
        {
            Network_GameObjectStunRockSpawn networkGameFlyingDeadBody;
            networkGameFlyingDeadBody.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            ITargetable _from = GetITargetableWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 2));
            networkGameFlyingDeadBody.from = null;
            // The shooter is kept only when the resolved id is a Unit; anything else becomes null.
            if (_from != null && _from is Unit)
            {
                networkGameFlyingDeadBody.from = (Unit)_from;
            }
            networkGameFlyingDeadBody.target = GetITargetableWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 4));
            return networkGameFlyingDeadBody;
        }
    }

    public static void SetGameFlyingDeadBody(Network_GameFlyingDeadBody networkGameFlyingDeadBody)
    {
        // Replays a received event locally with IgnoreSendData raised for the duration of the
        // spawn, which also covers the send made inside SpawnUnit_DeadBody, then lowers it.
        Multiplayer_Both.IgnoreSendData = true;
        SpawnUnit_DeadBody(networkGameFlyingDeadBody.unitType, networkGameFlyingDeadBody.pos, networkGameFlyingDeadBody.level, networkGameFlyingDeadBody.fromPos);
        Multiplayer_Both.IgnoreSendData = false;
    }
    public static void SetGameObjectArrowSpawn(Network_GameObjectArrowSpawn networkGameObjectArrowSpawn)
    {
        Multiplayer_Both.IgnoreSendData = true;
        // The spawned arrow takes the sender's id, so later messages naming that id resolve to
        // this arrow.
        Object_Arrow.Spawn(networkGameObjectArrowSpawn.from, networkGameObjectArrowSpawn.target, networkGameObjectArrowSpawn.level, networkGameObjectArrowSpawn.damageInfo).SetUniqueId(networkGameObjectArrowSpawn.uniqueId);
        Multiplayer_Both.IgnoreSendData = false;
    }
    public static void SetGameObjectStunRockSpawn(Network_GameObjectStunRockSpawn networkGameObjectStunRockSpawn)
    {
        Multiplayer_Both.IgnoreSendData = true;
        Object_StunRock.Spawn(networkGameObjectStunRockSpawn.from, networkGameObjectStunRockSpawn.target).SetUniqueId(networkGameObjectStunRockSpawn.uniqueId);
        Multiplayer_Both.IgnoreSendData = false;
    }
    public static void SetGameSimpleAction(Network_GameSimpleAction networkGameSimpleAction)
    {
        // Defense-mode actions go to the defense game logic and retry actions to the game-over
        // window. ObjectCountered carries the countered object's id as a ushort; if no live arrow
        // or stun rock has that id, nothing happens.
        switch (networkGameSimpleAction.type)
        {
            case Network_GameSimpleAction.Type.Nothing:
                break;

            case Network_GameSimpleAction.Type.Multiplayer_Defense_UpgradeLevels:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_Score:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_HitCounter:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_GlobalUpgrade:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_State:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_LoadNextLevel:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_UnitKills:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_MainBarSize:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_CrateBarSize:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_GameOverStats:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_WaveIndex:
            case Network_GameSimpleAction.Type.Multiplayer_Defense_Timer:
                GameHandlerLogic_Multiplayer_Defense.SetGameSimpleAction(networkGameSimpleAction);
                break;

            case Network_GameSimpleAction.Type.RetryQuestion: Window_Multiplayer_Defense_GameOver.Retry_Question(); break;
            case Network_GameSimpleAction.Type.RetryYes: Window_Multiplayer_Defense_GameOver.Retry_Yes(); break;
            case Network_GameSimpleAction.Type.RetryNo: Window_Multiplayer_Defense_GameOver.Retry_No(); break;

            case Network_GameSimpleAction.Type.ObjectCountered:
                ushort uq = new Multiplayer.Network_ExtraData_UShort(networkGameSimpleAction.extraData).us;
                ITargetableObject obj = GetITargetableObjectWithUniqueId(uq);
                if (obj != null)
                {
                    Multiplayer_Both.IgnoreSendData = true;
                    obj.GetCountered();
                    Multiplayer_Both.IgnoreSendData = false;
                }
                break;
        }
    }    
    
}
