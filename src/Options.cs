/*
 * Holds the game's settings, key bindings, multiplayer and challenge identities, and defense
 * personal bests as static fields that are persisted in Unity PlayerPrefs. init loads everything
 * once from PlayerPrefs, seeding resolution and fullscreen on first launch, and applies the values
 * to Unity quality settings, audio, background running and the Rewired keyboard map. Setters
 * change the fields, and many of them call Save, which writes every persisted field back and
 * flushes PlayerPrefs. For cloud sync, GetSaveString joins a fixed, ordered subset of the fields
 * with "|:|" and Cloud_Save uploads it under "options". Cloud_Load parses that string back through
 * LoadSaveString and then saves it locally. The field order in GetSaveString must stay in step
 * with the indices in LoadSaveString.
 */
using Rewired;
using UnityEngine;

public static class Options {

    /// <summary>
    /// Set by the first init call; later calls return at once, so PlayerPrefs is read only once per
    /// session unless this is reset.
    /// </summary>
    public static bool isInit;
    /// <summary>
    /// Persisted by Save under "Language" as the enum member name, and reapplied through
    /// Localization.ChangeLanguage whenever it is loaded.
    /// </summary>
    public static Localization.Language language;
    public static string Twitch_ChannelName;

    /// <summary>
    /// Stored as its int value, both under "UseSteamFriendsNames" and at index 33 of the save
    /// string, so reordering the members changes what saved values mean.
    /// </summary>
    public enum UseSteamFriendsName {
        RecentlyPlayed,
        All,
        No,
    }
    // Multiplayer
    private static string MultiplayerSkeleton;
    /// <summary>
    /// An empty value means no name has been stored; GetMultiplayerName then derives one lazily.
    /// </summary>
    private static string MultiplayerName;

    /// <summary>
    /// Best defense results per player count. Only counts 1, 2 and 4 have slots, matching the
    /// switches in GetPersonalBest_Defense and SetPersonalBest_Defense.
    /// </summary>
    private static int Multiplayer_Defense_P1_PersonalBest_Score = 0, Multiplayer_Defense_P2_PersonalBest_Score = 0, Multiplayer_Defense_P4_PersonalBest_Score = 0;
    private static int Multiplayer_Defense_P1_PersonalBest_Wave = 0, Multiplayer_Defense_P2_PersonalBest_Wave = 0, Multiplayer_Defense_P4_PersonalBest_Wave = 0;
    // Challenges
    private static string ChallengesSkeleton;
    /// <summary>
    /// Works like MultiplayerName but is cached and stored separately.
    /// </summary>
    private static string ChallengesName;

    public static UseSteamFriendsName useSteamFriendsNames;

    public static bool LowMemoryMode;

    public static int ResolutionWidth;
    public static int ResolutionHeight;
    public static bool Fullscreen;
    public static bool PathfindingUseMultithreading;
    /// <summary>
    /// These initializers only hold until init runs, because init overwrites them from PlayerPrefs
    /// using its own defaults.
    /// </summary>
    public static int AA = 8;
    public static int VSyncCount;

    /// <summary>
    /// Volume levels on an integer scale that GetAudio divides by 10, so 5 gives 0.5 and 10 gives
    /// 1.0; the setters do not clamp them.
    /// </summary>
    public static int MasterVol = 5;
    public static int MusicVol = 5;
    public static int SoundVol = 5;

    public static string SteamId = "-1";
    public static bool RunInBackground = true;

    /// <summary>
    /// Each binding is persisted under a PlayerPrefs key equal to its field name, with the KeyCode
    /// member name as the value, and is pushed into Rewired by SetRewiredKeybinds.
    /// </summary>
    public static KeyCode
        K_Attack_X, K_Attack_Y, K_Counter, K_Dash, K_ComboWindow, K_Menu_Select, K_Menu_Back, K_Menu_Next, K_Menu_Prev, K_StartButton, K_SelectButton, K_RunOvermapSim, K_Menu_Action_1, K_Menu_Action_2, K_Move_Up, K_Move_Down, K_Move_Left, K_Move_Right,
        K_MoveSecondary_Up, K_MoveSecondary_Down, K_MoveSecondary_Left, K_MoveSecondary_Right;


    public static bool b_NewGamePlusUnlocked;

    public static bool b_AlreadySawAutoSubWorkshopQuestionDialog;

    /// <summary>
    /// Loads every setting from PlayerPrefs and applies the ones that affect the engine. Enum.Parse
    /// throws on a stored string that is not a member name, which would stop init part way with
    /// isInit already true.
    /// </summary>
    public static void init() {
        if (isInit) return;
        isInit = true;

        // FirstTime stays 0 until this block runs once. It stores the current screen size and
        // fullscreen on, so the reads below pick these up instead of the 1024x768 fallback.
        if (PlayerPrefs.GetInt("FirstTime", 0) == 0) {
            PlayerPrefs.SetInt("ResolutionWidth", Screen.width);
            PlayerPrefs.SetInt("ResolutionHeight", Screen.height);
            Options.SetBool("Fullscreen", true);
            PlayerPrefs.SetInt("FirstTime", 1);
        }

        Debug.Log("Load Options");

        //resolution
        ResolutionWidth = PlayerPrefs.GetInt("ResolutionWidth", 1024);
        ResolutionHeight = PlayerPrefs.GetInt("ResolutionHeight", 768);
        Fullscreen = GetBool("Fullscreen", false);

        // Always forced on; the value Save writes under "PathfindingUseMultithreading" is never
        // read back here.
        PathfindingUseMultithreading = true;

        AA = PlayerPrefs.GetInt("AA", 8);
        // Anti-aliasing is applied immediately, while VSync, background running and volume are
        // applied at the end of init.
        QualitySettings.antiAliasing = AA;

        VSyncCount = PlayerPrefs.GetInt("VSyncCount", 0);

        MasterVol = PlayerPrefs.GetInt("MasterVolume", 5);
        MusicVol = PlayerPrefs.GetInt("MusicVolume", 5);
        // Sound falls back to 7 when no value is stored, while the other volumes fall back to 5.
        SoundVol = PlayerPrefs.GetInt("SoundVolume", 7);
        RunInBackground = GetBool("RunInBackground", false);

        K_Attack_X = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Attack_X", "C"));
        K_Attack_Y = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Attack_Y", "X"));
        K_Counter = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Counter", "Z"));
        K_Dash = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Dash", "Space"));
        K_ComboWindow = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_ComboWindow", "F"));
        K_Menu_Select = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Select", "Space"));
        K_Menu_Back = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Back", "Z"));
        K_Menu_Next = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Next", "PageDown"));
        K_Menu_Prev = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Prev", "Delete"));
        K_Menu_Action_1 = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Action_1", "C"));
        K_Menu_Action_2 = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Action_2", "X"));
        K_StartButton = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_StartButton", "Escape"));
        K_SelectButton = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_SelectButton", "Backspace"));
        K_RunOvermapSim = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_RunOvermapSim", "F"));
        K_Move_Up = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Up", "UpArrow"));
        K_Move_Down = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Down", "DownArrow"));
        K_Move_Left = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Left", "LeftArrow"));
        K_Move_Right = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Right", "RightArrow"));

        K_MoveSecondary_Up = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Up", "W"));
        K_MoveSecondary_Down = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Down", "S"));
        K_MoveSecondary_Left = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Left", "A"));
        K_MoveSecondary_Right = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Right", "D"));

        // Language
        language = (Localization.Language)System.Enum.Parse(typeof(Localization.Language), PlayerPrefs.GetString("Language", Localization.Language.English.ToString()));
        Localization.ChangeLanguage(language);

        // Uses the single-argument GetBool, so a missing key reads as 0 and therefore as false.
        b_NewGamePlusUnlocked = GetBool("NewGamePlusUnlocked");

        // The int cast does not check the range, so a stored value outside 0 to 2 gives an unnamed
        // enum value.
        useSteamFriendsNames = (UseSteamFriendsName)PlayerPrefs.GetInt("UseSteamFriendsNames", (int)UseSteamFriendsName.RecentlyPlayed);

        // Twitch
        Twitch_ChannelName = PlayerPrefs.GetString("Twitch_ChannelName", string.Empty);

        MultiplayerSkeleton = PlayerPrefs.GetString("MultiplayerSkeleton", string.Empty);
        // A stored skeleton that contains the "#SKELETON#" marker is discarded, so
        // GetMultiplayerSkeleton generates and stores a fresh one on first use.
        if (MultiplayerSkeleton != string.Empty && MultiplayerSkeleton.Contains("#SKELETON#")) {
            MultiplayerSkeleton = string.Empty;
        }
        MultiplayerName = PlayerPrefs.GetString("MultiplayerName", string.Empty);

        Multiplayer_Defense_P1_PersonalBest_Score = PlayerPrefs.GetInt("Multiplayer_Defense_P1_PersonalBest_Score", 0);
        Multiplayer_Defense_P2_PersonalBest_Score = PlayerPrefs.GetInt("Multiplayer_Defense_P2_PersonalBest_Score", 0);
        Multiplayer_Defense_P4_PersonalBest_Score = PlayerPrefs.GetInt("Multiplayer_Defense_P4_PersonalBest_Score", 0);
        Multiplayer_Defense_P1_PersonalBest_Wave = PlayerPrefs.GetInt("Multiplayer_Defense_P1_PersonalBest_Wave", 0);
        Multiplayer_Defense_P2_PersonalBest_Wave = PlayerPrefs.GetInt("Multiplayer_Defense_P2_PersonalBest_Wave", 0);
        Multiplayer_Defense_P4_PersonalBest_Wave = PlayerPrefs.GetInt("Multiplayer_Defense_P4_PersonalBest_Wave", 0);

        LowMemoryMode = GetBool("LowMemoryMode", false);
        if (LowMemoryMode) {
            Debug.Log("Low Memory Mode: " + LowMemoryMode);
        }

        ChallengesSkeleton = PlayerPrefs.GetString("ChallengesSkeleton", string.Empty);
        ChallengesName = PlayerPrefs.GetString("ChallengesName", string.Empty);

        b_AlreadySawAutoSubWorkshopQuestionDialog = GetBool("AlreadySawAutoSubWorkshopQuestionDialog", false);

        // Passes VSyncCount through a bool so it ends as 0 or 1. For example, a stored 2 makes
        // GetVSync false, and 0 is then written to QualitySettings.
        Options.SetVSync(GetVSync());
        Options.SetRunInBackground(RunInBackground);
        // Only the master level reaches the engine listener; the music and sound levels are only
        // kept in their fields.
        AudioListener.volume = GetAudio(AudioType.Master);
        // Runs last so the Rewired map receives the key bindings parsed above.
        SetRewiredKeybinds();
    }

    /// <summary>
    /// Persists through a full Save, which also uploads to the cloud by default.
    /// </summary>
    public static void SetAlreadySawAutoSubWorkshopQuestionDialog() {
        b_AlreadySawAutoSubWorkshopQuestionDialog = true;
        Save();
    }

    /// <summary>
    /// The flag is saved immediately through Save, which also pushes the options to the cloud.
    /// </summary>
    public static void UnlockNewGamePlus() {
        Debug.Log("Unlocking NewGame+");
        b_NewGamePlusUnlocked = true;
        Save();
    }
    public static bool IsNewGamePlusUnlocked() {
        return b_NewGamePlusUnlocked;
    }

    /// <summary>
    /// Returns true until SetLanguage runs for the first time and sets FirstTimeLanguage to 1.
    /// </summary>
    public static bool ShowChooseLanguage() {
        if (PlayerPrefs.GetInt("FirstTimeLanguage", 0) == 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the first call saves. Later calls change the language in memory and in Localization,
    /// and it is persisted at the next Save.
    /// </summary>
    public static void SetLanguage(Localization.Language language) {
        Options.language = language;
        Localization.ChangeLanguage(Options.language);
        if (PlayerPrefs.GetInt("FirstTimeLanguage", 0) == 0) {
            PlayerPrefs.SetInt("FirstTimeLanguage", 1);
            Options.Save();
        }
    }

    #region Twitch
    /// <summary>
    /// Written to PlayerPrefs but not flushed; a later Save or PlayerPrefs.Save commits it. The
    /// channel name is not part of the cloud save string.
    /// </summary>
    public static void SetTwitch_ChannelName(string name) {
        Twitch_ChannelName = name;
        PlayerPrefs.SetString("Twitch_ChannelName", Twitch_ChannelName);
    }
    /// <summary>
    /// Stored as a PlayerPrefs flag outside both Save and the cloud string, so it stays local.
    /// </summary>
    public static void UsedTwitch() {
        SetBool("UsedTwitch", true);
    }
    public static bool HasPlayerUsedTwitchBefore() {
        return GetBool("UsedTwitch");
    }
    #endregion Twitch

    #region Multiplayer
    /// <summary>
    /// Creates a default skeleton on first use, serialized by sprite name with single-character
    /// separators. It is stored so later calls and later sessions return the same string.
    /// </summary>
    public static string GetMultiplayerSkeleton() {
        if (MultiplayerSkeleton == string.Empty) {
            MultiplayerSkeleton = new Skeleton().SaveSkeleton(Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter);
            PlayerPrefs.SetString("MultiplayerSkeleton", MultiplayerSkeleton);
        }
        return MultiplayerSkeleton;
    }
    /// <summary>
    /// Uses the same SaveType and SeparatorType as GetMultiplayerSkeleton, so every stored
    /// multiplayer skeleton has one format.
    /// </summary>
    public static void SaveMultiplayerSkeleton(ISkeleton skeleton) {
        MultiplayerSkeleton = skeleton.SaveSkeleton(Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter);
        PlayerPrefs.SetString("MultiplayerSkeleton", MultiplayerSkeleton);
    }

    /// <summary>
    /// Resolves an empty name lazily from the Steam persona name, or from a random hero name if
    /// that is blank or whitespace. The result is cached only in memory, so a fallback name is
    /// picked again next session unless SaveMultiplayerName stores one.
    /// </summary>
    public static string GetMultiplayerName() {
        if (MultiplayerName == string.Empty) {
            MultiplayerName = SteamManager.GetPersonaName();
            if (MultiplayerName.Trim() == string.Empty) {
                MultiplayerName = Hero_Info.GetRandomHeroName();
            }
        }
        return MultiplayerName;
    }
    public static void SaveMultiplayerName(string newName) {
        MultiplayerName = newName;
        PlayerPrefs.SetString("MultiplayerName", newName);
    }
    /// <summary>
    /// Any count other than _2 or _4 falls to the one-player slot.
    /// </summary>
    public static void GetPersonalBest_Defense(Multiplayer.PlayerCount playerCount, out int score, out int waves) {
        switch (playerCount) {
            default:
            case Multiplayer.PlayerCount._1:
                score = Multiplayer_Defense_P1_PersonalBest_Score;
                waves = Multiplayer_Defense_P1_PersonalBest_Wave;
                break;
            case Multiplayer.PlayerCount._2:
                score = Multiplayer_Defense_P2_PersonalBest_Score;
                waves = Multiplayer_Defense_P2_PersonalBest_Wave;
                break;
            case Multiplayer.PlayerCount._4:
                score = Multiplayer_Defense_P4_PersonalBest_Score;
                waves = Multiplayer_Defense_P4_PersonalBest_Wave;
                break;
        }
    }
    /// <summary>
    /// Overwrites the slot without comparing it against the stored best, so the caller decides
    /// whether the result is a record. A count with no slot changes nothing, but Save still runs.
    /// </summary>
    public static void SetPersonalBest_Defense(Multiplayer.PlayerCount playerCount, int score, int waves) {
        switch (playerCount) {
            case Multiplayer.PlayerCount._1:
                Multiplayer_Defense_P1_PersonalBest_Score = score;
                Multiplayer_Defense_P1_PersonalBest_Wave = waves;
                break;
            case Multiplayer.PlayerCount._2:
                Multiplayer_Defense_P2_PersonalBest_Score = score;
                Multiplayer_Defense_P2_PersonalBest_Wave = waves;
                break;
            case Multiplayer.PlayerCount._4:
                Multiplayer_Defense_P4_PersonalBest_Score = score;
                Multiplayer_Defense_P4_PersonalBest_Wave = waves;
                break;
        }
        Save();
    }
    #endregion

    #region Challenges
    /// <summary>
    /// Parses the stored or freshly created challenge skeleton string back into an ISkeleton.
    /// </summary>
    public static ISkeleton GetChallengesISkeleton() {
        return Skeleton.LoadSkeleton(GetChallengesSkeleton());
    }
    /// <summary>
    /// Same lazy creation as GetMultiplayerSkeleton, but SaveSkeleton is called without the
    /// separator argument that the multiplayer version passes.
    /// </summary>
    public static string GetChallengesSkeleton() {
        if (ChallengesSkeleton == string.Empty) {
            ChallengesSkeleton = new Skeleton().SaveSkeleton(Skeleton.SaveType.SpriteName);
            PlayerPrefs.SetString("ChallengesSkeleton", ChallengesSkeleton);
        }
        return ChallengesSkeleton;
    }
    public static void SaveChallengesSkeleton(ISkeleton skeleton) {
        ChallengesSkeleton = skeleton.SaveSkeleton(Skeleton.SaveType.SpriteName);
        PlayerPrefs.SetString("ChallengesSkeleton", ChallengesSkeleton);
    }

    /// <summary>
    /// Same fallback chain as GetMultiplayerName but cached separately, so the two names can
    /// differ.
    /// </summary>
    public static string GetChallengesName() {
        if (ChallengesName == string.Empty) {
            ChallengesName = SteamManager.GetPersonaName();
            if (ChallengesName.Trim() == string.Empty) {
                ChallengesName = Hero_Info.GetRandomHeroName();
            }
        }
        return ChallengesName;
    }
    public static void SaveChallengesName(string newName) {
        ChallengesName = newName;
        PlayerPrefs.SetString("ChallengesName", newName);
    }
    #endregion Challenges

    /// <summary>
    /// Gives the display text for a key. Digit-row keys become their digit (Alpha1 gives "1"), and
    /// any other key uses its enum name, such as "Space".
    /// </summary>
    public static string GetKeyString(KeyCode keyCode) {
        switch (keyCode) {
            default: return keyCode.ToString();
            case KeyCode.Alpha1: return "1";
            case KeyCode.Alpha2: return "2";
            case KeyCode.Alpha3: return "3";
            case KeyCode.Alpha4: return "4";
            case KeyCode.Alpha5: return "5";
            case KeyCode.Alpha6: return "6";
            case KeyCode.Alpha7: return "7";
            case KeyCode.Alpha8: return "8";
            case KeyCode.Alpha9: return "9";
            case KeyCode.Alpha0: return "0";
        }
    }

    public enum AudioType {
        Master, Music, Sound,
    }
    /// <summary>
    /// Only the master level is pushed to AudioListener at once. None of the levels are persisted
    /// until Save runs.
    /// </summary>
    public static void SetAudio(AudioType audioType, int vol) {
        switch (audioType) {
            case AudioType.Master:
                MasterVol = vol;
                AudioListener.volume = GetAudio(AudioType.Master);
                break;
            case AudioType.Music:
                MusicVol = vol;
                break;
            case AudioType.Sound:
                SoundVol = vol;
                break;
        }
    }

    /// <summary>
    /// Returns the raw integer level; an unknown type falls back to master.
    /// </summary>
    public static int GetAudioInt(AudioType audioType) {
        switch (audioType) {
            default:
            case AudioType.Master: return MasterVol;
            case AudioType.Music: return MusicVol;
            case AudioType.Sound: return SoundVol;
        }
    }

    /// <summary>
    /// Converts a level to the listener's fractional scale by dividing by 10, so a MasterVol of 7
    /// gives 0.7.
    /// </summary>
    public static float GetAudio(AudioType audioType) {
        switch (audioType) {
            default:
            case AudioType.Master: return MasterVol / 10.0f;
            case AudioType.Music: return MusicVol / 10.0f;
            case AudioType.Sound: return SoundVol / 10.0f;
        }
    }

    /// <summary>
    /// Updates the field and Application.runInBackground together; the value is persisted at the
    /// next Save.
    /// </summary>
    public static void SetRunInBackground(bool value) {
        RunInBackground = value;
        Application.runInBackground = RunInBackground;
    }

    /// <summary>
    /// Maps the toggle to a sync count of 1 or 0; no other count is produced here.
    /// </summary>
    public static void SetVSync(bool VSync) {
        if (VSync) {
            VSyncCount = 1;
        } else {
            VSyncCount = 0;
        }
        QualitySettings.vSyncCount = VSyncCount;
    }

    /// <summary>
    /// True only for exactly 1, so any other count reads as off.
    /// </summary>
    public static bool GetVSync() {
        return (VSyncCount == 1);
    }

    /// <summary>
    /// Sets each of the five listed bindings that currently equals keyCheck to keyReplace. For
    /// example, if K_Move_Up and K_Menu_Select are both UpArrow, calling it with UpArrow and W sets
    /// both to W. Other bindings are not checked, and nothing is saved or sent to Rewired here.
    /// </summary>
    public static void CheckKeyUsed(KeyCode keyCheck, KeyCode keyReplace) {
        if (keyCheck == K_Move_Up) K_Move_Up = keyReplace;
        if (keyCheck == K_Move_Down) K_Move_Down = keyReplace;
        if (keyCheck == K_Move_Left) K_Move_Left = keyReplace;
        if (keyCheck == K_Move_Right) K_Move_Right = keyReplace;
        if (keyCheck == K_Menu_Select) K_Menu_Select = keyReplace;
    }

    /// <summary>
    /// Replaces keys in the Rewired keyboard map fetched with (0, 0) by position, so button map i
    /// gets keyCodes[i]. The array order must match the order of the button maps in that Rewired
    /// map; the four move keys appear twice, so two button maps each receive them.
    /// </summary>
    public static void SetRewiredKeybinds() {
        Debug.Log("Setting Rewired Keybinds");
        var map = InputHandler.player.controllers.maps.GetMap<KeyboardMap>(0, 0);

        KeyCode[] keyCodes = new KeyCode[] {
            K_Menu_Select, K_Move_Up, K_Move_Down, K_Move_Left, K_Move_Right, K_Menu_Back, K_Menu_Prev, K_Menu_Next, K_Menu_Action_2, K_Menu_Action_1, K_ComboWindow, K_RunOvermapSim,
            K_Attack_X, K_Attack_Y, K_Dash, K_Counter,
            K_Move_Up, K_Move_Down, K_Move_Left, K_Move_Right, K_StartButton, K_SelectButton,
            K_MoveSecondary_Up, K_MoveSecondary_Down, K_MoveSecondary_Left, K_MoveSecondary_Right,
        };

        ActionElementMap actionElementMap;
        for (int i=0; i < keyCodes.Length; i++) {
            actionElementMap = map.GetButtonMap(i);
            // Keeps the existing element id, action, axis contribution and modifier flags, and
            // changes only the key.
            map.ReplaceElementMap(actionElementMap.id, actionElementMap.actionId, actionElementMap.axisContribution, keyCodes[i], actionElementMap.modifierKeyFlags);
        }
    }

    /// <summary>
    /// Writes every persisted field, reapplies the master volume, flushes PlayerPrefs and, unless
    /// saveCloud is false, uploads the cloud string. The Twitch name, skeletons and player names
    /// are written by their own setters instead.
    /// </summary>
    public static void Save(bool saveCloud = true) {
        PlayerPrefs.SetInt("AA", AA);
        PlayerPrefs.SetInt("ResolutionWidth", ResolutionWidth);
        PlayerPrefs.SetInt("ResolutionHeight", ResolutionHeight);
        Options.SetBool("Fullscreen", Fullscreen);
        Options.SetBool("PathfindingUseMultithreading", PathfindingUseMultithreading);
        PlayerPrefs.SetInt("MasterVolume", MasterVol);
        PlayerPrefs.SetInt("MusicVolume", MusicVol);
        PlayerPrefs.SetInt("SoundVolume", SoundVol);
        PlayerPrefs.SetInt("VSyncCount", VSyncCount);
        Options.SetBool("RunInBackground", RunInBackground);
        PlayerPrefs.SetString("K_Attack_X", K_Attack_X.ToString());
        PlayerPrefs.SetString("K_Attack_Y", K_Attack_Y.ToString());
        PlayerPrefs.SetString("K_Counter", K_Counter.ToString());
        PlayerPrefs.SetString("K_Dash", K_Dash.ToString());
        PlayerPrefs.SetString("K_ComboWindow", K_ComboWindow.ToString());

        PlayerPrefs.SetString("K_MoveSecondary_Up", K_MoveSecondary_Up.ToString());
        PlayerPrefs.SetString("K_MoveSecondary_Down", K_MoveSecondary_Down.ToString());
        PlayerPrefs.SetString("K_MoveSecondary_Left", K_MoveSecondary_Left.ToString());
        PlayerPrefs.SetString("K_MoveSecondary_Right", K_MoveSecondary_Right.ToString());

        PlayerPrefs.SetString("K_Menu_Select", K_Menu_Select.ToString());
        PlayerPrefs.SetString("K_Menu_Back", K_Menu_Back.ToString());
        PlayerPrefs.SetString("K_Menu_Next", K_Menu_Next.ToString());
        PlayerPrefs.SetString("K_Menu_Prev", K_Menu_Prev.ToString());
        PlayerPrefs.SetString("K_StartButton", K_StartButton.ToString());
        PlayerPrefs.SetString("K_SelectButton", K_SelectButton.ToString());
        PlayerPrefs.SetString("K_RunOvermapSim", K_RunOvermapSim.ToString());
        PlayerPrefs.SetString("K_Menu_Action_1", K_Menu_Action_1.ToString());
        PlayerPrefs.SetString("K_Menu_Action_2", K_Menu_Action_2.ToString());
        PlayerPrefs.SetString("K_Move_Up", K_Move_Up.ToString());
        PlayerPrefs.SetString("K_Move_Down", K_Move_Down.ToString());
        PlayerPrefs.SetString("K_Move_Left", K_Move_Left.ToString());
        PlayerPrefs.SetString("K_Move_Right", K_Move_Right.ToString());
        PlayerPrefs.SetString("Language", language.ToString());

        Options.SetBool("NewGamePlusUnlocked", b_NewGamePlusUnlocked);

        PlayerPrefs.SetInt("UseSteamFriendsNames", (int)useSteamFriendsNames);

        PlayerPrefs.SetInt("Multiplayer_Defense_P1_PersonalBest_Score", Multiplayer_Defense_P1_PersonalBest_Score);
        PlayerPrefs.SetInt("Multiplayer_Defense_P2_PersonalBest_Score", Multiplayer_Defense_P2_PersonalBest_Score);
        PlayerPrefs.SetInt("Multiplayer_Defense_P4_PersonalBest_Score", Multiplayer_Defense_P4_PersonalBest_Score);
        PlayerPrefs.SetInt("Multiplayer_Defense_P1_PersonalBest_Wave", Multiplayer_Defense_P1_PersonalBest_Wave);
        PlayerPrefs.SetInt("Multiplayer_Defense_P2_PersonalBest_Wave", Multiplayer_Defense_P2_PersonalBest_Wave);
        PlayerPrefs.SetInt("Multiplayer_Defense_P4_PersonalBest_Wave", Multiplayer_Defense_P4_PersonalBest_Wave);

        SetBool("LowMemoryMode", LowMemoryMode);
        SetBool("AlreadySawAutoSubWorkshopQuestionDialog", b_AlreadySawAutoSubWorkshopQuestionDialog);

        AudioListener.volume = GetAudio(AudioType.Master);
        PlayerPrefs.Save();

        if (saveCloud) {
            Cloud_Save();
        }
    }
    /// <summary>
    /// Booleans are stored as the int 1 or 0.
    /// </summary>
    public static void SetBool(string name, bool booleanValue) { PlayerPrefs.SetInt(name, booleanValue ? 1 : 0); }
    /// <summary>
    /// Reads true only for exactly 1; a missing key reads 0 and so gives false.
    /// </summary>
    public static bool GetBool(string name) { return PlayerPrefs.GetInt(name) == 1 ? true : false; }
    /// <summary>
    /// Uses the default only when the key is absent, so a stored 0 stays false even when
    /// defaultValue is true.
    /// </summary>
    public static bool GetBool(string name, bool defaultValue) { if (PlayerPrefs.HasKey(name)) { return GetBool(name); } else { return defaultValue; } }

    /// <summary>
    /// Joins 41 fields, at indices 0 to 40, with "|:|". Bools become "True" or "False", KeyCodes
    /// and the language become member names, and useSteamFriendsNames becomes its int. New fields
    /// must go at the end and get a matching index in LoadSaveString. The Twitch name, skeletons,
    /// player names and workshop dialog flag are not included.
    /// </summary>
    public static string GetSaveString() {
        string saveString =
            AA + "|:|"
            + ResolutionWidth + "|:|"
            + ResolutionHeight + "|:|"
            + Fullscreen + "|:|"
            + VSyncCount + "|:|"
            + MasterVol + "|:|"
            + MusicVol + "|:|"
            + SoundVol + "|:|"
            + K_Attack_X + "|:|"
            + K_Attack_Y + "|:|"
            + K_Counter + "|:|"
            + K_Dash + "|:|"
            + K_ComboWindow + "|:|"
            + K_Menu_Select + "|:|"
            + K_Menu_Back + "|:|"
            + K_Menu_Next + "|:|"
            + K_Menu_Prev + "|:|"
            + K_StartButton + "|:|"
            + K_SelectButton + "|:|"
            + K_RunOvermapSim + "|:|"
            + K_Menu_Action_1 + "|:|"
            + K_Menu_Action_2 + "|:|"
            + K_Move_Up + "|:|"
            + K_Move_Down + "|:|"
            + K_Move_Left + "|:|"
            + K_Move_Right + "|:|"
            + K_MoveSecondary_Up + "|:|"
            + K_MoveSecondary_Down + "|:|"
            + K_MoveSecondary_Left + "|:|"
            + K_MoveSecondary_Right + "|:|"
            + RunInBackground + "|:|"

            + language + "|:|"
            + b_NewGamePlusUnlocked + "|:|"
            + (int)useSteamFriendsNames + "|:|"

            + Multiplayer_Defense_P1_PersonalBest_Score + "|:|"
            + Multiplayer_Defense_P2_PersonalBest_Score + "|:|"
            + Multiplayer_Defense_P4_PersonalBest_Score + "|:|"
            + Multiplayer_Defense_P1_PersonalBest_Wave + "|:|"
            + Multiplayer_Defense_P2_PersonalBest_Wave + "|:|"
            + Multiplayer_Defense_P4_PersonalBest_Wave + "|:|"

            + LowMemoryMode
        ;
        return saveString;
    }

    /// <summary>
    /// Parses a GetSaveString string by fixed index, then applies language, VSync and the Rewired
    /// bindings. Indices 0 to 30 have no guard, so a string with fewer parts throws
    /// IndexOutOfRangeException, and a malformed value makes Parse throw after the earlier fields
    /// are already assigned. Volume and background running are not applied to the engine here.
    /// </summary>
    public static void LoadSaveString(string save) {
        // order corresponds to GetSaveString indexes

        string[] parts = save.Split(new string[] { "|:|" }, System.StringSplitOptions.None);

        AA = int.Parse(parts[0]);
        ResolutionWidth = int.Parse(parts[1]);
        ResolutionHeight = int.Parse(parts[2]);
        Fullscreen = bool.Parse(parts[3]);
        VSyncCount = int.Parse(parts[4]);
        MasterVol = int.Parse(parts[5]);
        MusicVol = int.Parse(parts[6]);
        SoundVol = int.Parse(parts[7]);
        K_Attack_X = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[8]);
        K_Attack_Y = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[9]);
        K_Counter = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[10]);
        K_Dash = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[11]);
        K_ComboWindow = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[12]);
        K_Menu_Select = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[13]);
        K_Menu_Back = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[14]);
        K_Menu_Next = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[15]);
        K_Menu_Prev = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[16]);
        K_StartButton = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[17]);
        K_SelectButton = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[18]);
        K_RunOvermapSim = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[19]);
        K_Menu_Action_1 = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[20]);
        K_Menu_Action_2 = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[21]);
        K_Move_Up = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[22]);
        K_Move_Down = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[23]);
        K_Move_Left = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[24]);
        K_Move_Right = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[25]);
        K_MoveSecondary_Up = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[26]);
        K_MoveSecondary_Down = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[27]);
        K_MoveSecondary_Left = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[28]);
        K_MoveSecondary_Right = (KeyCode)System.Enum.Parse(typeof(KeyCode), parts[29]);
        RunInBackground = bool.Parse(parts[30]);

        // Each read from index 31 on is preceded by a StringArrPushIfIndex call that supplies a
        // default value for that index; indices 0 to 30 have no such call.
        MyUtils.StringArrPushIfIndex(31, ref parts, Localization.Language.English.ToString());
        language = (Localization.Language)System.Enum.Parse(typeof(Localization.Language), parts[31]);
        MyUtils.StringArrPushIfIndex(32, ref parts, false.ToString());
        b_NewGamePlusUnlocked = bool.Parse(parts[32]);

        // The "0" default maps to RecentlyPlayed, the first UseSteamFriendsName member.
        MyUtils.StringArrPushIfIndex(33, ref parts, "0");
        useSteamFriendsNames = (UseSteamFriendsName)int.Parse(parts[33]);

        // All six personal-best indices get their defaults before any of them is parsed.
        MyUtils.StringArrPushIfIndex(34, ref parts, "0");
        MyUtils.StringArrPushIfIndex(35, ref parts, "0");
        MyUtils.StringArrPushIfIndex(36, ref parts, "0");
        MyUtils.StringArrPushIfIndex(37, ref parts, "0");
        MyUtils.StringArrPushIfIndex(38, ref parts, "0");
        MyUtils.StringArrPushIfIndex(39, ref parts, "0");

        Multiplayer_Defense_P1_PersonalBest_Score = int.Parse(parts[34]);
        Multiplayer_Defense_P2_PersonalBest_Score = int.Parse(parts[35]);
        Multiplayer_Defense_P4_PersonalBest_Score = int.Parse(parts[36]);
        Multiplayer_Defense_P1_PersonalBest_Wave = int.Parse(parts[37]);
        Multiplayer_Defense_P2_PersonalBest_Wave = int.Parse(parts[38]);
        Multiplayer_Defense_P4_PersonalBest_Wave = int.Parse(parts[39]);

        MyUtils.StringArrPushIfIndex(40, ref parts, false.ToString());
        LowMemoryMode = bool.Parse(parts[40]);

        // Applied after every field is parsed. Master volume is applied to the engine by the Save
        // that Cloud_Load runs next.
        Localization.ChangeLanguage(language);
        SetVSync(GetVSync());
        SetRewiredKeybinds();
    }

    /// <summary>
    /// Uploads the save string under the "options" key and logs the success flag returned; a
    /// failure is only logged.
    /// </summary>
    public static void Cloud_Save() {
        string options_SaveString = GetSaveString();
        Debug.Log("Cloud Save: " + (Steamworks_Cloud.Save("options", options_SaveString) ? "Success" : "Failed"));
    }
    public static void Cloud_Load() {
        string json = Steamworks_Cloud.Load("options");
        // A Load result of "-1" is treated as no usable cloud data, and the local options are left
        // untouched.
        if (json != "-1") {
            LoadSaveString(json);
            // Saves locally with saveCloud false so the values just loaded are not uploaded
            // straight back; this Save also applies the master volume.
            Options.Save(false);
            Debug.Log("Cloud Load: Success");
            // The options UI and input listeners are refreshed after saving so they read the
            // loaded values.
            Window_Options.RefreshAll_Static();
            InputHandler.TriggerOnChangeInput();
        }
        else {
            Debug.Log("Cloud Load: Failed");
        }
    }
}
