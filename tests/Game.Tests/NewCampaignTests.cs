using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The character, the character editor and Customize: the new
// campaign's gear settings, the character creator on the way to the overmap, and both again from
// the overmap's pause menu. From the start: boot, main menu, Play, New Game, campaign.
public class NewCampaignTests : GameTest
{
    // Menu keys: Space select, Z back, C action 1, X action 2.

    private void ToNewGameSettings()
    {
        BootToMainMenu();
        Press("Space");
        Press("Space");
        Press("Space");
        Assert.True(Find("Window_GameMode").activeSelf);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "NewGameSettings", 5));
        Frames(1);
    }

    // From the intro message to the settings screen, cursor on New Game.
    private void Customize()
    {
        Assert.True(Find("NewGameSettings/IntroMessage").activeSelf);
        Press("LeftArrow");
        Press("Space");
        Assert.False(Find("NewGameSettings/IntroMessage").activeSelf);
    }

    // Customize, leave out Default Friendly Weapon 8 (the weapon container's first cell), New Game.
    private void NewGameWithoutFriendlyWeapon8()
    {
        ToNewGameSettings();
        Customize();
        // New Game -> Knights -> Helmet -> Weapon container.
        Press("UpArrow");
        Press("UpArrow");
        Press("UpArrow");
        Press("Space");
        Press("C");
        Press("Z");
        // Weapon -> Helmet -> Knights -> Back -> New Game.
        Press("DownArrow");
        Press("DownArrow");
        Press("DownArrow");
        Press("RightArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
    }

    private static List<string> Names(GameSettings.SpriteType spriteType)
    {
        List<string> names = new List<string>();
        foreach (GameSettings.SpriteStruct spriteStruct in GameSettings.GetSpriteArr(spriteType)) names.Add(spriteStruct.name);
        return names;
    }

    private static GameSettings.SpriteStruct Get(GameSettings.SpriteType spriteType, string name)
    {
        foreach (GameSettings.SpriteStruct spriteStruct in GameSettings.GetSpriteArr(spriteType)) if (spriteStruct.name == name) return spriteStruct;
        return null;
    }

    [Fact]
    public void UseDefaultsStartsTheCampaignWithEveryDefaultSprite()
    {
        if (RunFresh()) return;
        ToNewGameSettings();
        Assert.True(Shows("HereYouCanCustomize"));
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Assert.Equal(16, Names(GameSettings.SpriteType.Weapon).Count);
        Assert.Equal(10, Names(GameSettings.SpriteType.Secondary).Count);
        Assert.Equal(16, Names(GameSettings.SpriteType.Helmet_Down).Count);
        Assert.Equal(16, Names(GameSettings.SpriteType.Body_Down).Count);
    }

    [Fact]
    public void CustomizeTogglesUseTeamAndMaxUsesAndNewGameKeepsOnlyWhatIsInUse()
    {
        if (RunFresh()) return;
        ToNewGameSettings();
        Customize();
        Assert.True(Shows("NewGameSettings/Label_Weapon: WEAPON (16/16)"));

        // New Game -> Knights -> Helmet -> Weapon container; its first cell is the last weapon.
        Press("UpArrow");
        Press("UpArrow");
        Press("UpArrow");
        Press("Space");
        Assert.True(Shows("NewGameSettings/ActionMenu/Name: Default Friendly Weapon 8"));
        Press("C");
        Assert.True(Shows("NewGameSettings/ActionMenu/Use/Text: NO"));

        // The next cell down: team friendly -> enemy, then into the panel to raise max uses to 2.
        Press("DownArrow");
        Assert.True(Shows("NewGameSettings/ActionMenu/Name: Default Friendly Weapon 7"));
        Press("X");
        Assert.True(Shows("NewGameSettings/ActionMenu/Friendly/Text: NO"));
        Assert.True(Shows("NewGameSettings/ActionMenu/Enemy/Text: YES"));
        Press("Space");
        Press("UpArrow");
        Assert.True(Shows("NewGameSettings/ActionMenu/UseCountMax/Text: INFINITE"));
        Press("Space");
        Press("Space");
        Press("Space");
        Press("C");
        Assert.True(Shows("NewGameSettings/ActionMenu/UseCountMax/Text: 2"));

        // Back out of the panel and the container: Weapon -> Helmet -> Knights -> Back -> New Game.
        Press("Z");
        Press("Z");
        Assert.True(Shows("NewGameSettings/Label_Weapon: WEAPON (15/16)"));
        Press("DownArrow");
        Press("DownArrow");
        Press("DownArrow");
        Press("RightArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));

        List<string> weapons = Names(GameSettings.SpriteType.Weapon);
        Assert.Equal(15, weapons.Count);
        Assert.DoesNotContain("d_Weapon_7_F", weapons);
        GameSettings.SpriteStruct changed = Get(GameSettings.SpriteType.Weapon, "d_Weapon_6_F");
        Assert.False(changed.canUseFriendly);
        Assert.True(changed.canUseEnemy);
        Assert.Equal(2, changed.useCountMax);
    }

    [Fact]
    public void NewGameIsRefusedWhileASideLacksGearAndBackReturnsToTheMainMenu()
    {
        if (RunFresh()) return;
        ToNewGameSettings();
        Customize();

        // None (New Game -> Knights -> Helmet -> Weapon -> None), then one weapon for both sides.
        Press("UpArrow");
        Press("UpArrow");
        Press("UpArrow");
        Press("UpArrow");
        Press("Space");
        Assert.True(Shows("NewGameSettings/Label_Weapon: WEAPON (0/16)"));
        Press("DownArrow");
        Press("Space");
        Press("C");
        Press("X");
        Press("X");
        Assert.True(Shows("NewGameSettings/ActionMenu/Friendly/Text: YES"));
        Assert.True(Shows("NewGameSettings/ActionMenu/Enemy/Text: YES"));
        Press("Z");

        // Weapon -> Helmet -> Knights -> Back -> New Game.
        Press("DownArrow");
        Press("DownArrow");
        Press("DownArrow");
        Press("RightArrow");
        Press("Space");
        Frames(1);
        Assert.Equal("NewGameSettings", ActiveScene);
        Assert.True(Shows("Window_InfoDialog/Text: No Enemy Secondary selected!"));
        Assert.False(Find("NewGameSettings").activeSelf);
        Press("Space");
        Assert.True(Find("NewGameSettings").activeSelf);
        Assert.False(Shows("No Enemy Secondary selected!"));

        Press("LeftArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 5));
    }

    // The look's strings: campaign saves (Hero_Info, Overmap_Hero: the default form, read back by
    // the one-argument LoadSkeleton, as Options does for the challenges), multiplayer (one
    // character between fields, no ':' as the server splits "name:skeleton" there, and no
    // "#SKELETON#", which Options clears), full knights, saves of 1.04c and older, and a hero
    // saved without a look.
    [Fact]
    public void SkeletonStringsReadBackToTheSameLookInEveryForm()
    {
        if (RunFresh()) return;
        ToNewGameSettings();
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Random.InitState(7);

        ISkeleton skeleton = Skeleton.GetNewSkeleton(true, false);
        string save = skeleton.SaveSkeleton();
        Assert.Equal(save, Skeleton.LoadSkeleton(save).SaveSkeleton());
        Assert.Equal(save, Skeleton.LoadSkeleton(skeleton.SaveSkeleton(Skeleton.SaveType.SpriteName)).SaveSkeleton());

        string single = skeleton.SaveSkeleton(Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter);
        Assert.DoesNotContain(":", single);
        Assert.DoesNotContain("#SKELETON#", single);
        ISkeleton fromSingle = Skeleton.LoadSkeleton(single, Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter);
        Assert.Equal(save, fromSingle.SaveSkeleton());
        Assert.Equal(save, skeleton.Clone().SaveSkeleton());

        // Through Options, as the challenges and multiplayer keep the player's look.
        Options.SaveChallengesSkeleton(skeleton);
        Assert.Equal(save, Options.GetChallengesISkeleton().SaveSkeleton());
        Options.SaveMultiplayerSkeleton(skeleton);
        Assert.Equal(single, Options.GetMultiplayerSkeleton());
        Assert.Equal(save, Skeleton.LoadSkeleton(Options.GetMultiplayerSkeleton(), Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter).SaveSkeleton());

        ISkeleton knight = new SkeletonFullKnight("w_SomeKnight");
        ISkeleton knightBack = Skeleton.LoadSkeleton(knight.SaveSkeleton(Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter), Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter);
        Assert.IsType<SkeletonFullKnight>(knightBack);
        Assert.Equal("w_SomeKnight", ((SkeletonFullKnight)knightBack).fullKnightSpriteName);

        // 1.04c had only knights put together from parts, without the kind in front.
        string old = save.Substring(save.IndexOf("#SKELETON#") + "#SKELETON#".Length);
        Assert.Equal(save, Skeleton.LoadSkeleton(Skeleton.FixOldSkeletonSaves_V014c(old)).SaveSkeleton());
        Assert.Equal(save, Skeleton.FixOldSkeletonSaves_V014c(save));

        Assert.Null(Skeleton.LoadSkeleton(string.Empty));
        Assert.Equal(string.Empty, Skeleton.FixOldSkeletonSaves_V014c(string.Empty));
    }

    // A new knight's gear counts against the max uses set in the game settings: a sprite used up
    // is not picked again, and with none left the knight goes without that part.
    [Fact]
    public void NewKnightsSpendTheMaxUsesOfTheirGear()
    {
        if (RunFresh()) return;
        ToNewGameSettings();
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        GameSettings.SetAllUseCountMax(1);

        HashSet<string> weapons = new HashSet<string>();
        for (int i = 0; i < 8; i++)
        {
            Skeleton skeleton = (Skeleton)Skeleton.GetNewSkeleton(true, true);
            string weapon = skeleton.GetSpriteName(GameSettings.SpriteType.Weapon);
            Assert.EndsWith("_E", weapon);
            Assert.True(weapons.Add(weapon));
        }
        Skeleton last = (Skeleton)Skeleton.GetNewSkeleton(true, true);
        Assert.Equal("-1", last.GetSpriteName(GameSettings.SpriteType.Weapon));
        Assert.Equal("-1", last.GetSpriteName(GameSettings.SpriteType.Secondary));
        Assert.Equal(last.SaveSkeleton(), Skeleton.LoadSkeleton(last.SaveSkeleton()).SaveSkeleton());
        Assert.Equal(1024, last.GetSkeletonSpriteSheet().width);
        Assert.Equal(512, last.GetSkeletonSpriteSheetOvermap().width);

        // The friendly side still has all of its own.
        Assert.EndsWith("_F", ((Skeleton)Skeleton.GetNewSkeleton(false, true)).GetSpriteName(GameSettings.SpriteType.Weapon));
    }


    // From New Game to the overmap, where the character creator waits with the map's controls off.
    private void ToCharacterCreator()
    {
        ToNewGameSettings();
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
        Assert.True(Find("Window_CharacterCreator").activeSelf);
        Assert.False(OvermapControls.isEnabled);
    }

    // Select on the name row opens the keyboard; the old name is cleared and a new one typed.
    private void TypeName(string name)
    {
        Press("Space");
        Assert.True(Find("Window_GamepadKeyboard").activeSelf);
        Assert.False(Find("Window_CharacterCreator").activeSelf);
        for (int i = 0; i < 40; i++) Press("Backspace");
        Command("type " + name);
        Press("Return");
        Frames(1);
        Assert.False(Find("Window_GamepadKeyboard").activeSelf);
        Assert.True(Find("Window_CharacterCreator").activeSelf);
    }

    [Fact]
    public void ANewCampaignOpensTheCharacterCreatorWhichNamesAndDressesThePlayer()
    {
        if (RunFresh()) return;
        ToCharacterCreator();
        // The new player has no name yet; the creator offers one (Steam's, else a random hero name).
        Assert.Equal(string.Empty, GameState.playerInfo.playerName);
        Assert.NotEqual(string.Empty, Find("Window_CharacterCreator/Name/Value").GetComponent<Text>().text);

        TypeName("Arthur");
        Assert.True(Shows("Window_CharacterCreator/Name/Value: Arthur"));

        // Name -> Knight -> Helmet, one step on; then round to OK (the rows wrap).
        Press("DownArrow");
        Press("DownArrow");
        string helmetBefore = ((Skeleton)GameState.playerInfo.skeleton).GetSpriteName(GameSettings.SpriteType.Helmet_Down);
        Press("RightArrow");
        string helmet = ((Skeleton)GameState.playerInfo.skeleton).GetSpriteName(GameSettings.SpriteType.Helmet_Down);
        Assert.NotEqual(helmetBefore, helmet);
        Assert.EndsWith("_F", helmet);
        Assert.True(Shows("Window_CharacterCreator/Helmet/Value: " + GameSettings.GetSpriteStructFromIndex(GameSettings.GetIndexFromName(helmet, GameSettings.SpriteType.Helmet_Down), GameSettings.SpriteType.Helmet_Down).nameReadable));
        Press("UpArrow");
        Press("UpArrow");
        Press("UpArrow");
        Press("Space");

        // OK gives the name and look to the player, and the campaign's tutorial battle begins.
        Assert.Equal("Arthur", GameState.playerInfo.playerName);
        Assert.Equal(helmet, ((Skeleton)GameState.playerInfo.skeleton).GetSpriteName(GameSettings.SpriteType.Helmet_Down));
        Assert.Same(GameState.playerInfo.skeleton, GameState.playerInfo.overmapHero.skeleton);
    }

    // The gear rows step only through the friendly sprites in use, round; a blank name is refused
    // with the game's message and the creator stays until a name is given.
    [Fact]
    public void TheCreatorOffersOnlyFriendlyGearInUseAndRefusesABlankName()
    {
        if (RunFresh()) return;
        NewGameWithoutFriendlyWeapon8();
        Assert.True(Find("Window_CharacterCreator").activeSelf);

        // Name -> Knight -> Helmet -> Armor -> Weapon.
        for (int i = 0; i < 4; i++) Press("DownArrow");
        Skeleton skeleton = (Skeleton)GameState.playerInfo.skeleton;
        HashSet<string> seen = new HashSet<string>();
        for (int i = 0; i < 7; i++)
        {
            Press("RightArrow");
            string weapon = skeleton.GetSpriteName(GameSettings.SpriteType.Weapon);
            Assert.EndsWith("_F", weapon);
            Assert.NotEqual("d_Weapon_7_F", weapon);
            Assert.True(seen.Add(weapon));
            Assert.Contains("/7)", string.Join("\n", Screen()));
        }
        Press("RightArrow");
        Assert.Contains(skeleton.GetSpriteName(GameSettings.SpriteType.Weapon), seen);

        // Up to the name, cleared to nothing, then OK (up from the name).
        for (int i = 0; i < 4; i++) Press("UpArrow");
        TypeName("");
        Press("UpArrow");
        Press("Space");
        Assert.True(Shows("Window_InfoDialog/Text: NameCannotBeEmpty"));
        Assert.False(Find("Window_CharacterCreator").activeSelf);
        Press("Space");
        Frames(1);
        Assert.True(Find("Window_CharacterCreator").activeSelf);
        Assert.False(OvermapControls.isEnabled);
        Assert.Equal(string.Empty, GameState.playerInfo.playerName);
    }

    // OK in the creator (up from the name row), the tutorial battle, then the start button opens
    // the pause menu.
    private void CloseCreatorAndPause()
    {
        CloseCharacterCreator();
        Frames(1);
        Press("Escape");
        Frames(1);
        Assert.True(Find("Window_OvermapMenu").activeSelf);
    }

    [Fact]
    public void ThePauseMenusCharacterEditorChangesTheLookOnlyOnSave()
    {
        if (RunFresh()) return;
        ToCharacterCreator();
        CloseCreatorAndPause();
        string name = GameState.playerInfo.playerName;
        string look = GameState.playerInfo.skeleton.SaveSkeleton();

        // Resume, Save, Options, Character creator.
        Press("DownArrow");
        Press("DownArrow");
        Press("DownArrow");
        Press("Space");
        Assert.True(Find("Window_EditCharacterCreator").activeSelf);
        Assert.False(Find("Window_OvermapMenu").activeSelf);
        Assert.True(Shows("Window_EditCharacterCreator/Label_Name: " + name));

        // Knight -> Helmet, one step on, then back: the player keeps the old look.
        Press("DownArrow");
        Press("RightArrow");
        Press("Z");
        Assert.False(Find("Window_EditCharacterCreator").activeSelf);
        Assert.True(OvermapControls.isEnabled);
        Assert.Equal(look, GameState.playerInfo.skeleton.SaveSkeleton());

        // Again, and Save (up from Helmet: Knight, Back, Save).
        Press("Escape");
        Frames(1);
        Press("DownArrow");
        Press("DownArrow");
        Press("DownArrow");
        Press("Space");
        Press("DownArrow");
        Press("RightArrow");
        string helmet = Find("Window_EditCharacterCreator/Helmet/Value").GetComponent<Text>().text;
        Press("UpArrow");
        Press("UpArrow");
        Press("UpArrow");
        Press("Space");
        Assert.False(Find("Window_EditCharacterCreator").activeSelf);
        Assert.True(OvermapControls.isEnabled);
        Assert.NotEqual(look, GameState.playerInfo.skeleton.SaveSkeleton());
        Assert.Equal(name, GameState.playerInfo.playerName);
        Skeleton skeleton = (Skeleton)GameState.playerInfo.skeleton;
        Assert.StartsWith(skeleton.GetSpriteReadableName(GameSettings.SpriteType.Helmet_Down) + " (", helmet);
    }

    [Fact]
    public void CustomizeFromThePauseMenuAddsGearLeftOutAndTheMapComesBackWithIt()
    {
        if (RunFresh()) return;
        NewGameWithoutFriendlyWeapon8();
        CloseCreatorAndPause();
        string name = GameState.playerInfo.playerName;

        // Resume, Save, Options, Character creator, Customize.
        for (int i = 0; i < 4; i++) Press("DownArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "EditGameSettings", 5));
        Frames(1);
        // Only what the campaign left out is offered, not in use until the player picks it.
        Assert.Equal(1, Find("EditGameSettings/WeaponContainer_Mask/Container").transform.childCount);
        Assert.Equal(0, Find("EditGameSettings/HelmetContainer_Mask/Container").transform.childCount);
        Press("Space");
        Assert.True(Shows("EditGameSettings/ActionMenu/Name: Default Friendly Weapon 8"));
        Assert.True(Shows("EditGameSettings/ActionMenu/Use/Text: NO"));
        Press("C");
        Assert.True(Shows("EditGameSettings/ActionMenu/Use/Text: YES"));
        Press("Z");
        // Weapon container -> OK.
        Press("UpArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);

        Assert.Contains("d_Weapon_7_F", Names(GameSettings.SpriteType.Weapon));
        Assert.Equal(8, GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Weapon, false).Count);
        // The same campaign goes on: no new player, no character creator.
        Assert.False(Find("Window_CharacterCreator").activeSelf);
        Assert.True(OvermapControls.isEnabled);
        Assert.Equal(name, GameState.playerInfo.playerName);

        // The character editor now offers the weapon.
        Press("Escape");
        Frames(1);
        Press("DownArrow");
        Press("DownArrow");
        Press("DownArrow");
        Press("Space");
        Assert.EndsWith("/8)", Find("Window_EditCharacterCreator/Weapon/Value").GetComponent<Text>().text);
    }
}
