/*
 * Holds the game's art assets (sprites, textures, materials, prefabs, fonts, text assets and map
 * region data), all set in the inspector and reached through a static instance. Awake publishes
 * that instance and, in low-memory mode, compresses a fixed set of large textures. It then turns
 * the serialized arrays for keyboard keys, hero action icons and gamepad buttons into dictionaries
 * keyed by key code, action type or button action. The static getters read those dictionaries or
 * switch on an int or string, and most fall back to a default sprite for unknown input. Every
 * getter dereferences instance and its dictionaries, so it only works after Awake has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpriteHolder : MonoBehaviour {
    /// <summary>
    /// Pairs a hero action type with its icon; Awake copies each entry into heroActionIconDic, and
    /// a later entry with the same type replaces an earlier one.
    /// </summary>
    [Serializable]
    public struct HeroActionIcon {
        public Hero_ActionInfo.Type type;
        public Sprite               sprite;
    }

    /// <summary>
    /// One keyboard key with a plain sprite and four colour variants; Awake spreads each variant
    /// into its own dictionary under the same keyCode, so all five dictionaries end up with the
    /// same set of keys.
    /// </summary>
    [Serializable]
    public struct KeyboardSprite {
        public KeyCode keyCode;
        public Sprite  sprite;
        public Sprite  spriteGreen;
        public Sprite  spriteBlue;
        public Sprite  spriteRed;
        public Sprite  spriteYellow;
    }

    /// <summary>
    /// Region textures and sprites for one map region; this class only stores them in the per-map
    /// arrays and reads none of their fields itself.
    /// </summary>
    [Serializable]
    public struct MapRegionInfo {
        public Texture2D regionArea;
        public Texture2D regionLines;
        public Sprite    regionLinesSprite;
        public Sprite    regionLinesSpriteBlue;
        public Sprite    regionLinesSpriteRed;
        public Vector2   regionAreaPixelsOrigin;
    }

    /// <summary>
    /// Maps a button action to the sprite drawn for it; one array per controller family feeds its
    /// own dictionary in Awake.
    /// </summary>
    [Serializable]
    public struct GamepadSprite {
        public InputHandler.ButtonAction buttonAction;
        public Sprite sprite;
    }

    /// <summary>
    /// Assigned in Awake and read by every static getter; it stays null until Awake runs, and if
    /// several SpriteHolder objects exist, the one whose Awake runs last wins.
    /// </summary>
    public static SpriteHolder instance;

    /* SPRITES */
    public Sprite s_White;
    public Sprite s_BlueBar;
    public Sprite s_YellowBar;
    public Sprite s_Circle;
    public Sprite s_KeyboardSquare;
    public Sprite s_RouteVisual_Circle;
    public Sprite s_RouteVisual_Dash;
    public Sprite s_Arrow_Full;
    public Sprite s_GamepadButton_X;
    public Sprite s_GamepadButton_Y;
    public Sprite s_GamepadButton_A;
    public Sprite s_GamepadButton_B;
    public Sprite s_GamepadButton_XY;
    public Sprite s_GamepadButton_WhiteOutline;
    public Sprite s_GamepadRB;
    public Sprite s_GamepadLB;
    public Sprite s_GamepadSelect;
    public Sprite s_GamepadStart;
    public Sprite s_GamepadLThumbstick;
    public Sprite s_GamepadRThumbstick;
    public Sprite s_HeroRank_Wood;
    public Sprite s_HeroRank_Silver;
    public Sprite s_HeroRank_Gold;
    public Sprite s_HeroRank_Platinum;
    public Sprite s_ShieldRed;
    public Sprite s_ShieldBlue;

    /* MATERIALS */
    public Material m_Minimap_Red;
    public Material m_Minimap_Green;
    public Material m_Minimap_Blue;
    public Material m_Minimap_Orange;
    public Material m_Minimap_Yellow;
    public Material m_Minimap_Grey;
    /// <summary>
    /// GetMaterial has no string case for the purple and cyan minimap materials or the two
    /// materials below, so callers reach them only through these fields.
    /// </summary>
    public Material m_Minimap_Purple;
    public Material m_Minimap_Cyan;
    public Material m_AttackAngleFriendly;
    public Material m_RouteVisual_Dash;
    public Sprite s_Angle90;
    public Sprite s_Angle180;

    /* MEDALS */
    public Sprite s_MedalBronze;
    public Sprite s_MedalSilver;
    public Sprite s_MedalGold;
    public Sprite s_MedalEmpty;
    public Sprite s_MedalWhite;

    /* HERO TEXTURES */
    public Texture2D heroTexture_HeadAccessories;
    public Texture2D heroTexture_Head;
    public Texture2D heroTexture_Body;
    public Texture2D heroTexture_BodyHighlights;
    public Texture2D heroTexture_HandsFoot;
    public Texture2D heroTexture_Weapons;
    public Texture2D heroTexture_WeaponsEnemy;
    public Texture2D heroTexture_Eyes;
    public Texture2D heroTexture_Beard;
    public Texture2D heroTexture_Hair;
    public Texture2D heroTexture_Helmet;
    public Texture2D heroTexture_BodyEnemy;
    public Texture2D overmapTexture_BodyMask;

    /* REGION TEXTURES */
    public Texture2D tex_RegionsColorAreas;
    public Texture2D tex_Regions_Lines;
    public Texture2D tex_RegionsColorAreas_Large;
    public Texture2D tex_Regions_Lines_Large;
    public Texture2D tex_RegionsColorAreas_Empty;
    public Texture2D tex_Regions_Lines_Empty;

    /* OVERMAP TEXTURES */
    public Sprite s_overmapArmyEnemy;
    public Sprite s_overmapArmyFriendly;

    /* FX TEXTURES */
    public Sprite s_Particle_Fire_1;
    public Sprite s_Particle_Fire_2;
    public Sprite s_Particle_Fire_3;
    public Sprite s_Particle_Fire_4;
    public Sprite s_Particle_Fire_5;
    public Sprite s_Particle_Fire_6;
    public Sprite s_Particle_Fire_7;
    public Sprite s_Particle_Fire_8;
    public Sprite s_Particle_Fire_Round_1;
    public Sprite s_Particle_Smoke_1;
    public Sprite s_Particle_Smoke_2;
    public Sprite s_Particle_Smoke_3;

    /* TREES */
    public Sprite s_Tree_1_Grass;
    public Sprite s_Tree_2_Grass;
    public Sprite s_Tree_3_Grass;
    public Sprite s_Tree_1_Desert;
    public Sprite s_Tree_2_Desert;
    public Sprite s_Tree_3_Desert;
    public Sprite s_Tree_1_Volcano;
    public Sprite s_Tree_2_Volcano;
    public Sprite s_Tree_3_Volcano;

    /* BUILDINGS */
    public Sprite s_TentFriendly_1;
    public Sprite s_TentFriendly_2;
    public Sprite s_TentFriendly_3;
    public Sprite s_TentFriendly_4;
    public Sprite s_TentEnemy_1;
    public Sprite s_TentEnemy_2;
    public Sprite s_TentEnemy_3;
    public Sprite s_TentEnemy_4;
    public Sprite s_TentFriendly_R_1;
    public Sprite s_TentFriendly_R_2;
    public Sprite s_TentFriendly_R_3;
    public Sprite s_TentFriendly_R_4;
    public Sprite s_TentEnemy_R_1;
    public Sprite s_TentEnemy_R_2;
    public Sprite s_TentEnemy_R_3;
    public Sprite s_TentEnemy_R_4;
    public Sprite s_TurretEnemy_1;
    public Sprite s_TurretEnemy_2;
    public Sprite s_TurretEnemy_3;
    public Sprite s_TurretEnemy_4;
    public Sprite s_TurretFriendly_1;
    public Sprite s_TurretFriendly_2;
    public Sprite s_TurretFriendly_3;
    public Sprite s_TurretFriendly_4;
    public Sprite s_ConvoyEnemy_1;
    public Sprite s_ConvoyEnemy_2;
    public Sprite s_ConvoyEnemy_3;
    public Sprite s_ConvoyEnemy_4;
    public Sprite s_ConvoyFriendly_1;
    public Sprite s_ConvoyFriendly_2;
    public Sprite s_ConvoyFriendly_3;
    public Sprite s_ConvoyFriendly_4;

    public Sprite s_DoubleGate_1;
    public Sprite s_DoubleGate_2;
    public Sprite s_DoubleGate_3;
    public Sprite s_DoubleGate_4;

    public Sprite s_SingleGate_1;
    public Sprite s_SingleGate_2;
    public Sprite s_SingleGate_3;
    public Sprite s_SingleGate_4;
    public Sprite s_FlagEnemy_1;
    public Sprite s_FlagEnemy_2;
    public Sprite s_FlagEnemy_3;
    public Sprite s_FlagEnemy_4;
    public Sprite s_FlagFriendly_1;
    public Sprite s_FlagFriendly_2;
    public Sprite s_FlagFriendly_3;
    public Sprite s_FlagFriendly_4;
    public Sprite s_Crate;
    public Sprite s_Crate_Destroyed;
    public Sprite s_ThroneEnemy_1;
    public Sprite s_ThroneEnemy_2;
    public Sprite s_ThroneEnemy_3;
    public Sprite s_ThroneEnemy_4;
    public Sprite s_ThroneFriendly_1;
    public Sprite s_ThroneFriendly_2;
    public Sprite s_ThroneFriendly_3;
    public Sprite s_ThroneFriendly_4;

    /* PREFABS */
    public Transform t_pfOvermap_Map;
    public Transform t_pfOvermap_Map_Large;
    public Transform t_pfOvermap_Map_Empty;
    public Transform t_pfOvermap_Map_Walls;
    public Transform t_pfOvermap_Map_Large_Walls;
    public Transform t_pfOvermap_Map_Empty_Walls;
    public Transform t_pfOvermap_Map_MapAreas;
    public Transform t_pfOvermap_Map_Large_MapAreas;
    public Transform t_pfOvermap_Map_Empty_MapAreas;


    public Transform t_pfEffect_BoostMinionsCircle;
    public Transform t_pfEffect_BoostMinionsFire;
    public Transform t_pfEffect_SuperSlash_Dash;
    public Transform t_pfEffect_Text;
    public Transform t_pfCombo_Shield;
    public Transform t_pfEffect_Earthshatter;
    public Transform t_pfEffect_MortarSingle;
    public Transform t_pfEffect_ThrowTrap;
    public Transform t_pfEffect_MinionSlowedDown;

    public Transform t_pfObject_Bolt;
    public Transform t_pfCombo_Bolt;

    public Transform t_pfOvermap_Battle;
    public Transform t_pfOvermapFogOfWarClearer;

    public Transform t_pfBuildingDumb_FirePit;
    public Transform t_pfBuilding_Tent;
    public Transform t_pfBuilding_Tower;
    public Transform t_pfBuilding_Flag;
    public Transform t_pfBuilding_Throne;
    public Transform t_pfBuilding_UpgradeBox;
    public Transform t_pfBuilding_Pickup_ComboBar;
    public Transform t_pfObject_TrebuchetRock;
    public Transform t_pfObject_Twitch_MeteorShower_Rock;

    public Transform t_pfEnemy_Minion_DeadBody;
    public Transform t_pfEnemy_Shielder_DeadBody;
    public Transform t_pfEnemy_Arrow_DeadBody;

    public Transform t_pfSkeleton_Camera;
    public Transform t_pfScreamer;

    public Transform t_pfRemotePlayer;

    public Transform t_pfPathfindingWalkable;
    public Transform t_pfPathfindingUnwalkable;

    public Transform t_pfGameHandlerLogic_Multiplayer_Defense;
    public Transform t_pfGameHandlerLogic_Challenge_SuperSelf;

    public Material m_EnemyMinionSpriteSheet;
    public Material m_EnemyShielderSpriteSheet;
    public Material m_EnemyArrowSpriteSheet;


    /// <summary>
    /// Returned by GetHeroSkillSprite for its five skill names; s_sBlocksArrows also serves as the
    /// fallback for any unmatched name.
    /// </summary>
    public Sprite s_sBlocksArrows;
    public Sprite s_sAngleAttack;
    public Sprite s_sAreaAttack;
    public Sprite s_sDashes;
    public Sprite s_sHealthRegen;

    /// <summary>
    /// Indexed 0 to 3 by GetOvermapNodeUpgradeLevelSprite; level 0 also covers every out-of-range
    /// value.
    /// </summary>
    public Sprite s_OvermapUpgradeLevel_0;
    public Sprite s_OvermapUpgradeLevel_1;
    public Sprite s_OvermapUpgradeLevel_2;
    public Sprite s_OvermapUpgradeLevel_3;

    /// <summary>
    /// Indexed 0 to 3 by GetPlayerUpgradeLevelSprite, with the same fallback to level 0 as the
    /// overmap set.
    /// </summary>
    public Sprite s_PlayerUpgradeLevel_0;
    public Sprite s_PlayerUpgradeLevel_1;
    public Sprite s_PlayerUpgradeLevel_2;
    public Sprite s_PlayerUpgradeLevel_3;


    public RenderTexture fogOfWarRenderTexture;

    /// <summary>
    /// Inspector list copied into heroActionIconDic in Awake; heroActionIconEmpty is returned for
    /// any action type that has no entry here.
    /// </summary>
    public HeroActionIcon[] heroActionIconArr;
    public Sprite heroActionIconEmpty;
    private Dictionary<Hero_ActionInfo.Type, Sprite> heroActionIconDic;


    public Font f_Curzon_Regular;
    public Font f_NotoSans_Regular;
    public Font f_NotoSans_Bold;
    public Font f_Black_Castle_MF;
    public Font f_Cry_Uncial_Condensed;

    public TextAsset mapAreas_Map_Alpha;
    public TextAsset mapAreas_Map_Large;
    public TextAsset mapAreas_Map_Empty;

    public MapRegionInfo[] map_Alpha_MapRegionInfoArr;
    public MapRegionInfo[] map_Large_MapRegionInfoArr;
    public MapRegionInfo[] map_Empty_MapRegionInfoArr;

    public GamepadSprite[] xboxGamepadSpriteArr;
    /// <summary>
    /// Filled from xboxGamepadSpriteArr; GetSprite reads it with the indexer, so a button action
    /// missing from the array raises KeyNotFoundException instead of falling back.
    /// </summary>
    private Dictionary<InputHandler.ButtonAction, Sprite> xboxButtonActionSpriteDic;
    public GamepadSprite[] playstationGamepadSpriteArr;
    /// <summary>
    /// Filled from playstationGamepadSpriteArr and read the same way, so its key set must also
    /// cover every action requested.
    /// </summary>
    private Dictionary<InputHandler.ButtonAction, Sprite> playstationButtonActionSpriteDic;

    #region Keyboard
    /// <summary>
    /// Fallbacks for GetSprite and its colour variants, used both for KeyCode.None and for keys
    /// without an entry in keycodeSprites.
    /// </summary>
    public Sprite keyboardEmptyKey;
    public Sprite keyboardEmptyKeyGreen;
    public Sprite keyboardEmptyKeyRed;
    public Sprite keyboardEmptyKeyBlue;
    public Sprite keyboardEmptyKeyYellow;
    public Sprite keyboardXY;
    /// <summary>
    /// This texture and the ones down to hyperKnights_Logo are the set that Awake compresses in
    /// low-memory mode.
    /// </summary>
    public Texture2D keyboardIcons;
    public Texture2D keyboardIcons_Red;
    public Texture2D keyboardIcons_Green;
    public Texture2D keyboardIcons_Yellow;
    public Texture2D keyboardIcons_Blue;

    public Texture2D miscIcons;
    public Texture2D regions_Large_Background;
    public Texture2D regions_Outer_Large;
    public Texture2D bodySpriteSheet;
    public Texture2D bodySpriteSheetEnemy;
    public Texture2D helmetSpriteSheet;
    public Texture2D weaponSpriteSheet;
    public Texture2D weaponSpriteSheetEnemy;
    public Texture2D mainMenu_Background;
    public Texture2D mainMenu_ArmyRed;
    public Texture2D mainMenu_ArmyBlue;
    public Texture2D hyperKnights_Logo;
    /// <summary>
    /// Source for the five key-code dictionaries below.
    /// </summary>
    public KeyboardSprite[] keycodeSprites;
    /// <summary>
    /// A null colour sprite in a KeyboardSprite is stored as-is, so the matching getter returns
    /// null for that key rather than the empty-key fallback.
    /// </summary>
    private Dictionary<KeyCode, Sprite> keycodeSpritesDic;
    private Dictionary<KeyCode, Sprite> keycodeSpritesGreenDic;
    private Dictionary<KeyCode, Sprite> keycodeSpritesRedDic;
    private Dictionary<KeyCode, Sprite> keycodeSpritesBlueDic;
    private Dictionary<KeyCode, Sprite> keycodeSpritesYellowDic;
    #endregion

    /// <summary>
    /// Runs before any Start, so scripts that call the getters from Start get built dictionaries; a
    /// caller in another Awake depends on script execution order.
    /// </summary>
    private void Awake() {
        Debug.Log("SpriteHolder.Init();");

        instance = this;

        // Texture2D.Compress(false) converts each listed texture to a compressed GPU format at
        // runtime with the faster, lower-quality setting, cutting memory use at some cost to image
        // quality; textures not listed here stay untouched.
        if (Options.LowMemoryMode) {
            keyboardIcons.Compress(false);
            keyboardIcons_Red.Compress(false);
            keyboardIcons_Green.Compress(false);
            keyboardIcons_Yellow.Compress(false);
            keyboardIcons_Blue.Compress(false);
            miscIcons.Compress(false);
            regions_Large_Background.Compress(false);
            regions_Outer_Large.Compress(false);
            bodySpriteSheet.Compress(false);
            bodySpriteSheetEnemy.Compress(false);
            helmetSpriteSheet.Compress(false);
            weaponSpriteSheet.Compress(false);
            weaponSpriteSheetEnemy.Compress(false);
            mainMenu_Background.Compress(false);
            mainMenu_ArmyRed.Compress(false);
            mainMenu_ArmyBlue.Compress(false);
            hyperKnights_Logo.Compress(false);
        }

        // Dictionaries are rebuilt from scratch on each Awake; indexer assignment lets duplicate
        // keys overwrite instead of throwing as Add would, so two entries for KeyCode.A leave the
        // second one's sprites.
        keycodeSpritesDic = new Dictionary<KeyCode, Sprite>();
        keycodeSpritesGreenDic = new Dictionary<KeyCode, Sprite>();
        keycodeSpritesRedDic = new Dictionary<KeyCode, Sprite>();
        keycodeSpritesBlueDic = new Dictionary<KeyCode, Sprite>();
        keycodeSpritesYellowDic = new Dictionary<KeyCode, Sprite>();
        foreach (KeyboardSprite keyboardSprite in keycodeSprites) {
            keycodeSpritesDic[keyboardSprite.keyCode] = keyboardSprite.sprite;
            keycodeSpritesGreenDic[keyboardSprite.keyCode] = keyboardSprite.spriteGreen;
            keycodeSpritesRedDic[keyboardSprite.keyCode] = keyboardSprite.spriteRed;
            keycodeSpritesBlueDic[keyboardSprite.keyCode] = keyboardSprite.spriteBlue;
            keycodeSpritesYellowDic[keyboardSprite.keyCode] = keyboardSprite.spriteYellow;
        }

        // Same pattern for action icons: the last entry per type is kept, and types absent from
        // the array are left to the heroActionIconEmpty fallback in GetSprite.
        heroActionIconDic = new Dictionary<Hero_ActionInfo.Type, Sprite>();
        foreach (HeroActionIcon heroActionIcon in heroActionIconArr) {
            heroActionIconDic[heroActionIcon.type] = heroActionIcon.sprite;
        }

        // Xbox and PlayStation tables are built separately, so each array must list its own
        // actions; an action present in only one array is missing from the other dictionary.
        xboxButtonActionSpriteDic = new Dictionary<InputHandler.ButtonAction, Sprite>();
        foreach (GamepadSprite gamepadSprite in xboxGamepadSpriteArr) {
            xboxButtonActionSpriteDic[gamepadSprite.buttonAction] = gamepadSprite.sprite;
        }

        playstationButtonActionSpriteDic = new Dictionary<InputHandler.ButtonAction, Sprite>();
        foreach (GamepadSprite gamepadSprite in playstationGamepadSpriteArr) {
            playstationButtonActionSpriteDic[gamepadSprite.buttonAction] = gamepadSprite.sprite;
        }
    }

    /// <summary>
    /// The default label shares the Xbox case, so any gamepad type other than Playstation gets Xbox
    /// sprites; the lookup itself has no fallback for unknown actions.
    /// </summary>
    public static Sprite GetSprite(InputHandler.GamepadType gamepadType, InputHandler.ButtonAction buttonAction) {
        switch (gamepadType) {
            default:
            case InputHandler.GamepadType.Xbox: return instance.xboxButtonActionSpriteDic[buttonAction];
            case InputHandler.GamepadType.Playstation: return instance.playstationButtonActionSpriteDic[buttonAction];
        }
    }

    /// <summary>
    /// Checks ContainsKey before indexing so an unmapped action type yields heroActionIconEmpty
    /// instead of an exception.
    /// </summary>
    public static Sprite GetSprite(Hero_ActionInfo.Type type) {
        if (instance.heroActionIconDic.ContainsKey(type)) {
            return instance.heroActionIconDic[type];
        } else {
            return instance.heroActionIconEmpty;
        }
    }

    /// <summary>
    /// KeyCode.None short-circuits to the empty key before the lookup; an unmapped key such as one
    /// absent from keycodeSprites also returns keyboardEmptyKey, so this getter never throws for a
    /// key code.
    /// </summary>
    public static Sprite GetSprite(KeyCode keyCode) {
        if (keyCode == KeyCode.None) return instance.keyboardEmptyKey;
        if (instance.keycodeSpritesDic.ContainsKey(keyCode)) {
            return instance.keycodeSpritesDic[keyCode];
        } else {
            return instance.keyboardEmptyKey;
        }
    }
    /// <summary>
    /// Green counterpart of GetSprite(KeyCode), with keyboardEmptyKeyGreen as the fallback for None
    /// and unmapped keys.
    /// </summary>
    public static Sprite GetSpriteGreen(KeyCode keyCode) {
        if (keyCode == KeyCode.None) return instance.keyboardEmptyKeyGreen;
        if (instance.keycodeSpritesGreenDic.ContainsKey(keyCode)) {
            return instance.keycodeSpritesGreenDic[keyCode];
        } else {
            return instance.keyboardEmptyKeyGreen;
        }
    }
    /// <summary>
    /// Blue counterpart, falling back to keyboardEmptyKeyBlue.
    /// </summary>
    public static Sprite GetSpriteBlue(KeyCode keyCode) {
        if (keyCode == KeyCode.None) return instance.keyboardEmptyKeyBlue;
        if (instance.keycodeSpritesBlueDic.ContainsKey(keyCode)) {
            return instance.keycodeSpritesBlueDic[keyCode];
        } else {
            return instance.keyboardEmptyKeyBlue;
        }
    }
    /// <summary>
    /// Red counterpart, falling back to keyboardEmptyKeyRed.
    /// </summary>
    public static Sprite GetSpriteRed(KeyCode keyCode) {
        if (keyCode == KeyCode.None) return instance.keyboardEmptyKeyRed;
        if (instance.keycodeSpritesRedDic.ContainsKey(keyCode)) {
            return instance.keycodeSpritesRedDic[keyCode];
        } else {
            return instance.keyboardEmptyKeyRed;
        }
    }
    /// <summary>
    /// Yellow counterpart, falling back to keyboardEmptyKeyYellow.
    /// </summary>
    public static Sprite GetSpriteYellow(KeyCode keyCode) {
        if (keyCode == KeyCode.None) return instance.keyboardEmptyKeyYellow;
        if (instance.keycodeSpritesYellowDic.ContainsKey(keyCode)) {
            return instance.keycodeSpritesYellowDic[keyCode];
        } else {
            return instance.keyboardEmptyKeyYellow;
        }
    }

    /// <summary>
    /// Matches the name exactly and case-sensitively; an unknown name such as "MinimapPurple" or
    /// "minimapred" logs a message and returns the red minimap material, so a typo shows up as red
    /// instead of an error.
    /// </summary>
    public static Material GetMaterial(string mat) {
        switch (mat) {
            default:
                Debug.Log("Unknown Material: " + mat);
                return instance.m_Minimap_Red;
            case "MinimapRed":      return instance.m_Minimap_Red;
            case "MinimapGreen":    return instance.m_Minimap_Green;
            case "MinimapBlue":     return instance.m_Minimap_Blue;
            case "MinimapOrange":   return instance.m_Minimap_Orange;
            case "MinimapYellow":   return instance.m_Minimap_Yellow;
            case "MinimapGrey":     return instance.m_Minimap_Grey;
        }
    }

    /// <summary>
    /// Ranks 0 to 3 map to wood, silver, gold and platinum; the default label shares case 0, so a
    /// rank of -1 or 5 shows the wood sprite.
    /// </summary>
    public static Sprite GetHeroRank(int rank) {
        switch (rank) {
            default:
            case 0: return instance.s_HeroRank_Wood;
            case 1: return instance.s_HeroRank_Silver;
            case 2: return instance.s_HeroRank_Gold;
            case 3: return instance.s_HeroRank_Platinum;
        }
    }


    /// <summary>
    /// Compares the display string exactly, so "Dash" or "dashes" falls through to the default and
    /// shows the blocks-arrows sprite, the same as "Blocks arrows".
    /// </summary>
    public static Sprite GetHeroSkillSprite(string skill) {
        switch (skill) {
            default:
            case "Blocks arrows": return instance.s_sBlocksArrows;
            case "Angle attack": return instance.s_sAngleAttack;
            case "Area attack": return instance.s_sAreaAttack;
            case "Dashes": return instance.s_sDashes;
            case "Health regen": return instance.s_sHealthRegen;
        }
    }


    /// <summary>
    /// Level 2 returns s_OvermapUpgradeLevel_2; a level of 4 or any negative value hits the default
    /// and returns the level-0 sprite.
    /// </summary>
    public static Sprite GetOvermapNodeUpgradeLevelSprite(int upgradeLevel) {
        switch (upgradeLevel) {
            default:
            case 0: return instance.s_OvermapUpgradeLevel_0;
            case 1: return instance.s_OvermapUpgradeLevel_1;
            case 2: return instance.s_OvermapUpgradeLevel_2;
            case 3: return instance.s_OvermapUpgradeLevel_3;
        }
    }


    /// <summary>
    /// Same mapping for player upgrades: levels 0 to 3 pick their own sprite, and anything else,
    /// such as 7, shows level 0.
    /// </summary>
    public static Sprite GetPlayerUpgradeLevelSprite(int upgradeLevel) {
        switch (upgradeLevel) {
            default:
            case 0: return instance.s_PlayerUpgradeLevel_0;
            case 1: return instance.s_PlayerUpgradeLevel_1;
            case 2: return instance.s_PlayerUpgradeLevel_2;
            case 3: return instance.s_PlayerUpgradeLevel_3;
        }
    }
}
