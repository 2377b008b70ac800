/*
 * Gives every shown text and font for the active language. GetString and GetStringBitmap build a
 * text from a Key's name and any args, and GetFont hands out one cached Font per language, so a
 * text's wording never depends on activeLanguage while its font does. ChangeLanguage must set
 * activeLanguage before it calls onChangeLanguage, because subscribers read the new language back
 * through these getters. LocateTransformInTextPosition does not use the language: it lays out a UI
 * Text with TextGenerator and moves an icon onto that text's first space.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every text the game shows goes through here: GetString picks the active language's string for
/// a Key, GetFont the font that language needs. onChangeLanguage runs after ChangeLanguage so open
/// windows can refresh their texts.
/// </summary>
public static class Localization {

    // Language names are saved with ToString (Options), so a renamed member breaks old saves.
    public enum Language {
        English,
        French,
        Italian,
        German,
        Spanish,
        Polish,
        Portuguese_Brazil,
        Portuguese,
        Russian,
        Chinese_Simplified,
        Chinese_Traditional,
        Japanese,
        Korean,
    }

    /// <summary>
    /// GetString shows a key as its member name, so renaming a member here changes the text on
    /// screen wherever that key is used.
    /// </summary>
    public enum Key {
        ActivateMenu,
        AimTowardsTheMinions,
        All,
        AreaSuccessfullyDefended,
        Armor,
        ArrowsDodged,
        AttackTheEnemyKnight,
        Back,
        Begin,
        BeginGameAnyway,
        Best,
        BlueAngleRepresentsInvulnerable,
        BoltDistance,
        BoltsFired,
        Both,
        BrowseWorkshop,
        Build,
        Building,
        BuildingDamage,
        BuildingDescription_Mine,
        BuildingDescription_Safehouse,
        BuildingDescription_Trebuchet,
        BuildingUpgrade_Mine,
        BuildingUpgrade_Safehouse,
        BuildingUpgrade_Trebuchet,
        Building_Mine,
        Building_Safehouse,
        Building_Trebuchet,
        Button_Select,
        Cancel,
        CannotBuild,
        CapsLock,
        Castle,
        Challenge,
        ChallengeComplete,
        Challenge_ArcherSurround,
        Challenge_Bleeding,
        Challenge_ProvideSupport,
        Challenge_Text_1_ArcherSurround,
        Challenge_Text_1_Bleeding,
        Challenge_Text_1_ProvideSupport,
        Challenge_Text_1_SuperSelf,
        Challenge_Text_2_Bleeding,
        Challenge_Text_2_ProvideSupport,
        Challenge_Text_2_SuperSelf,
        Challenge_Text_3_Bleeding,
        Challenge_Text_3_SuperSelf,
        Challenges,
        CharacterCreator,
        ChooseYourLoadout,
        CloseMap,
        Combo,
        ComboBar,
        ComboKills,
        ComboPerPowerup,
        ComboPoints,
        ComboText_Bolt,
        ComboText_Bolt_2,
        ComboText_Earthshatter,
        ComboText_Flurry,
        ComboText_Flurry_2,
        ComboText_Healing,
        ComboText_Inspire,
        ComboText_Inspire_2,
        ComboText_Refresh,
        ComboText_Shield,
        ComboText_Spike,
        ComboText_SuperSelf,
        ComboText_SuperSlash,
        ComboText_Whirlwind,
        Combo_Bolt,
        Combo_Earthshatter,
        Combo_Flurry,
        Combo_Healing,
        Combo_Inspire,
        Combo_Refresh,
        Combo_Shield,
        Combo_Spike,
        Combo_SuperSelf,
        Combo_SuperSlash,
        Combo_Whirlwind,
        Combos,
        Congratulations,
        ControllerDisconnected,
        ControllerRecommended,
        Controls_Attack,
        Controls_Chat,
        Controls_Counter,
        Controls_Dash,
        Convoy,
        CrateHere,
        Create,
        CreatingWorkshopPack,
        CustomObjects,
        Customize,
        DashRechargeBonus,
        Deaths,
        Decrease,
        Defeat,
        Delete,
        DoYouWantAutoSubWorkshop,
        EnableCursor,
        EnemiesReinforcedWith,
        Enemy,
        EnemyUnits,
        ExecuteTheSpikeCombo,
        Exit,
        Experience,
        FailedToUploadPackToWorkshop,
        FavoriteCombo,
        Fight,
        FightForYourLife,
        FindMatchFailed,
        FollowPlayer,
        Friendlies,
        FriendliesReinforcedWith,
        Friendly,
        FriendlyKills,
        FriendlyUnits,
        GameMode,
        GameMode_Defense,
        GameName,
        GameNameCannotBeEmpty,
        GameOver,
        GameSaved,
        GiveUnits,
        GoToCenterArea,
        Gold,
        GoldPerKill,
        HealAmount,
        HealCount,
        Health,
        Helmet,
        HereWeSeeTheListOfKnights,
        HereYouCanCustomize,
        HereYouCanSeeTheKnights,
        HereYouSeeTheMap,
        Hideout,
        HighestHitCounter,
        HireMercenaries,
        Hits,
        Host,
        HostRunningDifferentVersion,
        Howdy,
        IHopeYouEnjoyedIt,
        ImTheDeveloper,
        IncomingReinforcements,
        Increase,
        Infinite,
        Info,
        InstantlyHireMercenaries,
        Instructions,
        Join,
        JoinMatchFailed,
        JoiningGame,
        Kills,
        KnightAmount,
        KnightDamage,
        KnightIntro_1,
        KnightIntro_2,
        KnightIntro_3,
        KnightIntro_4,
        KnightIntro_5,
        KnightIntro_6,
        KnightJoinedEnemies,
        KnightJoinedFriendlies,
        KnightSetTo,
        KnightSetToAttack,
        KnightSetToDefend,
        KnightSetToFollowPlayer,
        Knights,
        KnightsKilled,
        KnightsList,
        KnownCombos,
        Leaderboards,
        Leave,
        LeavingLobby,
        Level,
        LoadedObjects,
        Loading,
        LostConnectionToHost,
        MainMenu,
        MainUpgrades,
        ManyThanks,
        MaxUses,
        MaximumTargets,
        Menu,
        Menu_Continue,
        Menu_Credits,
        Menu_LoadGame,
        Menu_Multiplayer,
        Menu_NewGame,
        Menu_Newsletter,
        Menu_Options,
        Menu_Play,
        Menu_PressToBegin_1,
        Menu_PressToBegin_2,
        Menu_Quit,
        MoreCalneVelStudiosGames,
        MoveTheCursor,
        MultiSelect,
        MustSelectOneObject,
        Name,
        NameCannotBeEmpty,
        NeedHelp,
        NewChallengesMode,
        NewGameSettings,
        NewObject,
        NewPersonalBest,
        NewsletterSignUp,
        NextWaveIn,
        No,
        NoFriendlyKnights,
        NoKnightsHere,
        NoMatchesFound,
        NodeInfo,
        None,
        NotAllPlayersAreReady,
        NotEnoughGold,
        NotReady,
        NowLetsTakeOverTheRemaining,
        NowSendYourUnits,
        NowTakeOverThatCamp,
        NowWeNeedToFight,
        NowYouCanMoveTheCursor,
        ObjectName,
        ObjectType,
        Ok,
        OnlyDefaults,
        OpenSteamPage,
        OpenTheCastleInfo,
        OpenTheInfoWindow,
        OtherPlayerDeclined,
        OtherPlayerWantsToPlayAgain,
        Outpost,
        PackName,
        Password,
        PersonalBest,
        PickUpgrades,
        PlayerDisconnected,
        Players,
        Powerups,
        PressCorrectButton,
        PressKeyToBind,
        PressToCloseMap,
        PressToEnableTheCursor,
        PressToOpenTheMap,
        PressToSendSquad,
        Press_Key,
        ProceedToNextArea,
        QuickChat,
        QuitQuestion,
        QuitToMainMenu,
        Range,
        Ready,
        Recruit,
        RecruitAKnightWhenYouCan,
        RecruitKnights,
        RecruitOneWhenYouCan,
        RefreshCount,
        RefreshTimer,
        Reinforcements,
        RequiresXXBars,
        Respawn,
        Resume,
        Retreat,
        Retry,
        Roamers,
        Save,
        SecondChance,
        Secondary,
        SelectObjectsToIncludeInPack,
        SetWaypoint,
        ShieldCount,
        ShieldSize,
        ShieldsDeployed,
        SoIdLikeToGiveABigThankYou,
        SomethingWentWrong,
        SpawnAs,
        SpawnChance,
        Speed,
        Sprite,
        Stats,
        StopBuilding,
        Stun,
        SuccessfullyUploadedToWorkshop,
        SuperSelfCount,
        SuperSelfTimer,
        SwitchToRecruitKnightsTab,
        SwitchToTheKnightsTab,
        TakeUnits,
        ThankYouForPlaying,
        Thanks,
        TheEnd,
        TheEnemiesHaveInfiltrated,
        TheGameWasSignificantlyImproved,
        TheThroneIsOurs,
        ThereAreSomeKnightsToJoin,
        ThisIsAVillageNode,
        ThisIsTheComboBar,
        ThisRegionIsNowOurs,
        Thumbnail,
        Time,
        TimedOut,
        ToggleTeam,
        ToggleUse,
        TooCloseToOtherBuilding,
        Type,
        Units,
        UnitsKilled,
        UnitsOnMap,
        Unlock,
        Unlocked,
        UnlocksAtLevel,
        Upgrade,
        UpgradePoints,
        UpgradeText_ArcherUpgrades,
        UpgradeText_ArmySize,
        UpgradeText_BuildingSpeed,
        UpgradeText_DashRecharge,
        UpgradeText_Health,
        UpgradeText_MaxFriendlyKnights,
        UpgradeText_MinionUpgrades,
        UpgradeText_OvermapSpeed,
        UpgradeText_PassiveCombo,
        UpgradeText_Scavenging,
        UpgradeText_ShielderUpgrades,
        UpgradeText_SpecialsCharge,
        UpgradeText_Speed,
        UpgradeText_StartingCombo,
        Upgrade_ArcherUpgrades,
        Upgrade_ArmySize,
        Upgrade_BuildingSpeed,
        Upgrade_Castle,
        Upgrade_Castle_MoreUnitsPerRoamer,
        Upgrade_DashRecharge,
        Upgrade_Health,
        Upgrade_MaxFriendlyKnights,
        Upgrade_MinionUpgrades,
        Upgrade_Outpost,
        Upgrade_OvermapSpeed,
        Upgrade_PassiveCombo,
        Upgrade_Scavenging,
        Upgrade_ShielderUpgrades,
        Upgrade_SpecialsCharge,
        Upgrade_Speed,
        Upgrade_StartingCombo,
        Upgrade_Village,
        Upgrade_Village_HoldsMoreUnits,
        Upgrades,
        Upload,
        UploadWorkshop,
        UploadingToWorkshop,
        Use,
        UseDefaults,
        Victory,
        ViewDistance,
        Village,
        WaitingForOtherPlayers,
        WaitingForResponse,
        Wave,
        WavesSurvived,
        WeCanTellTheKnight,
        WeManagedToGetOut,
        WeMustDefendOurLands,
        WeMustDestroyAllEnemyCamps,
        WeShouldReallyBegin,
        WeTookSomeLosses,
        WeWillNeedResources,
        Weapon,
        WereGoingToNeedAllTheHelp,
        WhenFullPress,
        Wilderness,
        WorkshopPackCreated,
        Yes,
        YouCanNowConstructBuildings,
        YouTookBackAllYourLands,
    }

    /// <summary>
    /// A static enum field starts at 0, so until ChangeLanguage is called this holds English, the
    /// first member of Language, and GetFont caches under it.
    /// </summary>
    public static Language activeLanguage;

    /// <summary>
    /// Loader sets this to null before each scene switch, so subscribers from the old scene drop
    /// out; ChangeLanguage calls it only when something is subscribed.
    /// </summary>
    public static MyUtils.DelVoid onChangeLanguage;

    // One font per language, made the first time it is asked for. The fonts are art that is not
    // here, so each is a blank Font named after its language.
    private static Dictionary<Language, Font> fontDic = new Dictionary<Language, Font>();

    // The font is the new language's; every onChangeLanguage subscriber then refreshes its texts.
    public static void ChangeLanguage(Language language) {
        // Set first: a subscriber that calls GetFont during the callback then gets the new
        // language's font, not the old one.
        activeLanguage = language;
        if (onChangeLanguage != null) onChangeLanguage();
    }

    // The language's name as the language list shows it.
    public static string GetLanguageString(Language language) {
        // The plain enum name, underscores included: Portuguese_Brazil shows as
        // "Portuguese_Brazil" and Chinese_Simplified as "Chinese_Simplified".
        return language.ToString();
    }

    // There are no string tables: a text is its key's name, with args after it, e.g.
    // "PersonalBest 120".
    public static string GetString(Key key, params string[] args) {
        // The key's name starts the text whatever activeLanguage is, so every language gets the
        // same string.
        string text = key.ToString();
        // Each arg is added after a single space, in order: Key.Wave with "3" and "10" gives "Wave
        // 3 10", and no args gives the bare name "Wave".
        foreach (string arg in args) {
            text += " " + arg;
        }
        return text;
    }

    // Text for the bitmap-font labels (BitmapFontLabel), which only hold a limited character set.
    public static string GetStringBitmap(Key key) {
        // Passes no args, so the result is always the key's bare name, e.g. "Combo" for Key.Combo.
        return GetString(key);
    }

    public static Font GetFont() {
        Font font;
        // Made on the first request for a language and kept in fontDic, so later calls for that
        // language return the same Font object; at most one exists per Language member.
        if (!fontDic.TryGetValue(activeLanguage, out font)) {
            font = new Font();
            // Joining the enum with a string uses the member's name, giving for instance "Japanese
            // Font".
            font.name = activeLanguage + " Font";
            fontDic[activeLanguage] = font;
        }
        return font;
    }

    // The font key's text is shown in: the active language's.
    public static Font GetFont(Key key) {
        // The key is not used; every key gets the same font as GetFont() gives for the active
        // language.
        return GetFont();
    }

    // Moves icon to where it sits inside text's laid-out string: the first gap (space) of the
    // string, or just after its end when it has none. The layout is the text measurement of
    // TextGenerator with the text's own settings; isTextCentered: the lines are centred in the
    // text's rect (otherwise they start at its top left).
    public static void LocateTransformInTextPosition(Transform text, Transform icon, bool isTextCentered) {
        // text must carry both a Text and a RectTransform; rect is in the text's local space,
        // which is why the final point goes through text.TransformPoint.
        Text uiText = text.GetComponent<Text>();
        RectTransform textRectTransform = text.GetComponent<RectTransform>();
        Rect rect = textRectTransform.rect;
        string str = uiText.text;

        // Sized for str.Length characters and populated with the Text's own generation settings at
        // the rect's size, so the wrapping matches what the Text shows; verts then holds four
        // corners per character, in character order.
        TextGenerator textGenerator = new TextGenerator(str.Length);
        textGenerator.Populate(str, uiText.GetGenerationSettings(rect.size));
        IList<UIVertex> verts = textGenerator.verts;

        // Centre of the gap, relative to the top left of the laid-out text (y grows upward);
        // character i's corners are verts i * 4 (top left) to i * 4 + 2 (bottom right).
        Vector2 gapCenter;
        // Only the first space counts; later ones are ignored. lineCharIndex picks the character
        // whose line is measured later: the space itself, or the last character, or -1 for an
        // empty string.
        int gapIndex = str.IndexOf(' ');
        int lineCharIndex = gapIndex >= 0 ? gapIndex : str.Length - 1;
        if (gapIndex >= 0) {
            // Midpoint of the space's top-left and bottom-right corners: corners (40, 0) and (46,
            // -20) give a gap centre of (43, -10).
            gapCenter = (verts[gapIndex * 4].position + verts[gapIndex * 4 + 2].position) / 2f;
        } else if (str.Length > 0) {
            // Half a line height past the last character.
            Vector3 topRight = verts[lineCharIndex * 4 + 1].position;
            // With the last character's right edge running from (80, 0) down to (80, -20),
            // lineHeight is 20 and the centre lands at (90, -10).
            Vector3 bottomRight = verts[lineCharIndex * 4 + 2].position;
            float lineHeight = topRight.y - bottomRight.y;
            gapCenter = new Vector2(topRight.x + lineHeight / 2f, topRight.y - lineHeight / 2f);
        } else {
            // An empty string has no vertices to read, so the icon goes half a font size under the
            // top left: fontSize 30 gives (0, -15).
            gapCenter = new Vector2(0f, -uiText.fontSize / 2f);
        }

        Vector2 localPosition;
        if (isTextCentered) {
            // Each line is centred across the rect and the block of lines down it.
            float lineWidth = 0f;
            float textHeight = 0f;
            // On an empty string the loop does not run, which keeps the -1 lineCharIndex from
            // being read and leaves both lineWidth and textHeight at 0.
            for (int i = 0; i < str.Length; i++) {
                // Characters whose top-left y equals that of lineCharIndex are on its line; the
                // rightmost top-right x among them is that line's width.
                if (verts[i * 4].position.y == verts[lineCharIndex * 4].position.y) {
                    lineWidth = Mathf.Max(lineWidth, verts[i * 4 + 1].position.x);
                }
                // Bottom-right y is negative below the top, so its negation is a depth; the
                // deepest over every character is the height of the whole block.
                textHeight = Mathf.Max(textHeight, -verts[i * 4 + 2].position.y);
            }
            // Shifts the gap from the centred line's left edge and the block's top: rect centre
            // (0, 0), lineWidth 100, textHeight 40 and gap (43, -10) give (-50 + 43, 20 - 10) =
            // (-7, 10).
            localPosition = new Vector2(rect.center.x - lineWidth / 2f + gapCenter.x, rect.center.y + textHeight / 2f + gapCenter.y);
        } else {
            // Measured from the rect's top left: xMin -100, yMax 50 and gap (43, -10) give (-57,
            // 40).
            localPosition = new Vector2(rect.xMin + gapCenter.x, rect.yMax + gapCenter.y);
        }

        Vector3 worldPosition = text.TransformPoint(localPosition);
        // Only x and y follow the text; the icon keeps its own z.
        icon.position = new Vector3(worldPosition.x, worldPosition.y, icon.position.z);
    }
}
