/*
 * Every test starts with the RunFresh check, drives the game with key presses and frame steps, and
 * then asserts on active windows, scene names, shown text and PlayerPrefs. Selected tells which
 * entry holds the cursor, and BeginMenu brings each test to the main window. Two tests run a
 * second game process on the same data folder to show that a choice made here holds after a
 * restart.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Boot, main menu, options and the shared dialogs, from the start.
public class MainMenuTests : GameTest
{
    /// <summary>
    /// The entry under the cursor is the one whose Background child is active, so the check does
    /// not depend on text.
    /// </summary>
    private bool Selected(string path) { return Find(path + "/Background").activeSelf; }

    private void BeginMenu()
    {
        BootToMainMenu();
        // Asserting the main window here makes sure later presses land in it.
        Press("Space");
        Assert.True(Find("Window_MainMenu").activeSelf);
    }

    [Fact]
    public void BootQuitsForSteamFourTimesThenAsksForALanguageOnce()
    {
        if (RunFresh()) return;
        // Each of the first four boots asks to quit while steam_appid.txt is missing; only after
        // the fourth does the file exist.
        for (int i = 0; i < 4; i++)
        {
            Assert.False(File.Exists(Path.Combine(dataFolder, "steam_appid.txt")));
            Start(Host.Scenes.Boot);
            Assert.True(EngineLoop.QuitRequested);
        }
        Assert.True(File.Exists(Path.Combine(dataFolder, "steam_appid.txt")));

        // The fifth boot goes on through Intro and ControllerRecommended (within 900 frames) to
        // ChooseLanguage (within 120).
        Start(Host.Scenes.Boot);
        Assert.Equal("Intro", ActiveScene);
        Assert.True(RunUntil(() => ActiveScene == "ControllerRecommended", 900));
        Assert.True(RunUntil(() => ActiveScene == "ChooseLanguage", 120));
        Frames(1);
        Assert.True(Shows("Korean"));
        // One step down from where the cursor starts picks French, which the Language pref then
        // confirms.
        Press("DownArrow");
        Press("Space");
        Frames(1);
        Assert.Equal("MainMenu", ActiveScene);
        Assert.Equal("French", PlayerPrefs.GetString("Language"));

        // A later start of the game goes straight on to the menu.
        string output = GameProcess.Run(dataFolder, null, "frames 900", "scene");
        Assert.DoesNotContain("ChooseLanguage", output);
        Assert.EndsWith("MainMenu", output.Trim());
    }

    [Fact]
    public void MainWindowCursorRingsAndQuitAsksFirst()
    {
        if (RunFresh()) return;
        BeginMenu();
        Assert.True(Selected("Window_MainMenu/Play"));
        // Play is the first entry, so UpArrow wraps around to Quit.
        Press("UpArrow");
        Assert.True(Selected("Window_MainMenu/Quit"));
        Assert.False(Selected("Window_MainMenu/Play"));

        Press("Space");
        Assert.True(Shows("QuitQuestion"));
        Assert.False(Find("Window_MainMenu").activeSelf);
        // No is the default answer and brings the menu back.
        Press("Space");
        Assert.False(Shows("QuitQuestion"));
        Assert.True(Find("Window_MainMenu").activeSelf);

        // Quit again, LeftArrow to the other answer, and Space shows the Howdy dialog; its second
        // entry then requests the quit.
        Press("Space");
        Press("LeftArrow");
        Press("Space");
        Assert.True(Shows("Howdy"));
        Press("DownArrow");
        Press("Space");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void PlayWindowOffersContinueOnlyWithASave()
    {
        if (RunFresh()) return;
        BeginMenu();
        Press("Space");
        Assert.True(Find("Window_Play").activeSelf);
        // Without a save Continue is greyed out and the cursor starts on New Game.
        Assert.True(Selected("Window_Play/NewGame"));
        // Continue is greyed out by a text colour other than white.
        Assert.NotEqual(Color.white, Find("Window_Play/Continue/Text").GetComponent<Text>().color);
        Press("Z");
        Assert.True(Find("Window_MainMenu").activeSelf);

        // A Campaign.sav with a single line is enough for Continue to be offered once the MainMenu
        // scene is reloaded.
        Directory.CreateDirectory(Path.Combine(dataFolder, "Saves"));
        File.WriteAllText(Path.Combine(dataFolder, "Saves", "Campaign.sav"), "1.05\n");
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Frames(2);
        // After the reload one Space reaches the Play window, where the cursor now starts on
        // Continue.
        Press("Space");
        Assert.True(Selected("Window_Play/Continue"));
    }

    // The Play window's entries: New Game (the game modes, the challenges among them), Load Game
    // and Multiplayer; the Workshop tests come in through its Workshop entry.
    [Fact]
    public void PlayWindowOpensTheModesAndTheSavesAndLoadsChallengesAndMultiplayer()
    {
        if (RunFresh()) return;
        BeginMenu();
        Press("Space");
        Press("Space");
        Assert.True(Find("Window_GameMode").activeSelf);
        // New Game Plus stays hidden until it is unlocked, as the next test does.
        Assert.False(Find("Window_GameMode/NewGamePlus").activeSelf);
        Press("Z");
        Assert.True(Find("Window_Play").activeSelf);
        Press("DownArrow");
        Press("Space");
        Assert.True(Find("Window_LoadGame").activeSelf);
        // With no saves, the load list has no children.
        Assert.Equal(0, Find("Window_LoadGame/Mask/Container").transform.childCount);
        Press("Z");
        // Back on New Game and into the modes, one step down opens the Challenges scene.
        Press("UpArrow");
        Press("Space");
        Press("DownArrow");
        Press("Space");
        Frames(1);
        Assert.Equal("Challenges", ActiveScene);

        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Frames(2);
        Press("Space");
        // From New Game, two steps up wrap around to Multiplayer.
        Press("UpArrow");
        Press("UpArrow");
        Press("Space");
        Frames(1);
        Assert.Equal("Multiplayer", ActiveScene);
    }

    [Fact]
    public void CampaignAndNewGamePlusLoadTheGameSettings()
    {
        if (RunFresh()) return;
        BeginMenu();
        Options.UnlockNewGamePlus();
        // The reload rebuilds the menu, so the mode window shows the unlocked New Game Plus one
        // step below the campaign.
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Frames(2);
        Press("Space");
        Press("Space");
        Assert.True(Find("Window_GameMode/NewGamePlus").activeSelf);
        Press("DownArrow");
        Press("Space");
        Frames(1);
        Assert.Equal("NewGameSettings", ActiveScene);
        Assert.True(GameState.IsGameMode_NewGamePlus());
        Assert.True(OvermapSceneHandler.newGame);
    }

    [Fact]
    public void OptionsChangeSettingsAndRebindKeysThatWorkAtOnceAndAfterARestart()
    {
        if (RunFresh()) return;
        BeginMenu();
        Press("DownArrow");
        Press("Space");
        Assert.True(Find("Window_Options").activeSelf);
        Assert.True(Shows("Window_Options/MasterVolume/Value: 5"));
        Press("RightArrow");
        Assert.True(Shows("Window_Options/MasterVolume/Value: 6"));
        // The shown value is tenths of the volume: raising 5 to 6 gives 0.6.
        Assert.Equal(0.6f, AudioListener.volume, 3);

        // The Menu_Select row: select it, then press the new key.
        for (int i = 0; i < 15; i++) Press("DownArrow");
        Assert.True(Selected("Window_Options/Menu_Select"));
        Press("Space");
        Assert.True(Shows("PRESSKEYTOBIND"));
        Press("Return");
        Assert.False(Shows("PRESSKEYTOBIND"));
        Assert.True(Shows("Window_Options/Menu_Select/Value: Return"));
        // Space now does nothing in the menus; Return selects.
        Press("Z");
        Assert.True(Find("Window_MainMenu").activeSelf);
        // From Options, UpArrow returns to Play; Space no longer opens it, while Return does.
        Press("UpArrow");
        Press("Space");
        Assert.True(Find("Window_MainMenu").activeSelf);
        Press("Return");
        Assert.True(Find("Window_Play").activeSelf);

        Assert.Equal(6, PlayerPrefs.GetInt("MasterVolume"));
        Assert.Equal("Return", PlayerPrefs.GetString("K_Menu_Select"));
        // The restarted game takes Return as select, so Return and DownArrow reach Options there
        // with both saved values.
        string output = GameProcess.Run(dataFolder, null, "frames 900", "press Return", "press DownArrow", "press Return", "screen");
        Assert.Contains("Window_Options/MasterVolume/Value: 6", output);
        Assert.Contains("Window_Options/Menu_Select/Value: Return", output);
    }

    [Fact]
    public void ABindingTakenByAMenuKeyIsHandedTheReplacedKey()
    {
        if (RunFresh()) return;
        BeginMenu();
        Press("DownArrow");
        Press("Space");
        // Bind Dash (Space) to UpArrow, which moves the cursor: the cursor takes Space instead.
        for (int i = 0; i < 13; i++) Press("DownArrow");
        Assert.True(Selected("Window_Options/Dash"));
        Press("Space");
        Press("UpArrow");
        Assert.Equal(KeyCode.UpArrow, Options.K_Dash);
        Assert.Equal(KeyCode.Space, Options.K_Move_Up);
    }

    [Fact]
    public void CarouselShowsItsGamesAndTurnsEverySixSeconds()
    {
        if (RunFresh()) return;
        BeginMenu();
        Image visualGame = Find("CalneVelWidget/VisualGame").GetComponent<Image>();
        Assert.Equal("BlueprintTycoon", visualGame.sprite.texture.name);
        // After 185 frames the carousel shows the next game's texture.
        Frames(185);
        Assert.Equal("GameCorpDX", visualGame.sprite.texture.name);
    }
}
