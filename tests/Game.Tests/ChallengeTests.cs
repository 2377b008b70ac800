using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Challenges scene from the main menu, the DLC gate before a challenge, the four
// challenge battles behind it (a test marks the DLC bought), their scores, medals and tokens, and
// the upgrades, all kept in challenges.chb.
public class ChallengeTests : BattleTest
{
    private readonly List<string> log = new List<string>();

    private string SaveFile { get { return Path.Combine(dataFolder, "challenges.chb"); } }

    // Play, New Game, Challenges; on the first visit the curated Workshop question, answered No
    // unless Yes is asked for.
    private void ToChallenges(bool ownsDlc, bool answerYes = false)
    {
        Debug.MessageLogged += (message, type) => { if (type == LogType.Exception) exceptions.Add(message); else log.Add(message); };
        if (ownsDlc) Steamworks.SteamApps.SetDlcInstalledForTest(new Steamworks.AppId_t(694200));
        BootToMainMenu();
        Press("Space");
        Press("Space");
        Press("Space");
        Press("DownArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Challenges", 5));
        Frames(2);
        Assert.True(Shows("DoYouWantAutoSubWorkshop"));
        if (!answerYes) Press("DownArrow");
        Press("Space");
        Frames(1);
    }

    // The list holds SuperSelf, ProvideSupport, Bleeding, ArcherSurround and Back; the detail panel
    // opens on Begin.
    private void Begin(int index)
    {
        for (int i = 0; i < index; i++) Press("DownArrow");
        Press("Space");
        Press("Space");
    }

    // The intro waits for the dash key held half a second; then the battle runs.
    private void PastIntro()
    {
        Assert.True(RunUntil(() => ActiveScene == "GameScene", 5));
        Frames(5);
        Assert.False(GameHandler.activeControls);
        Command("hold Space 20");
        Assert.True(GameHandler.activeControls);
    }

    private static bool GameOverShown(int index)
    {
        switch (index)
        {
            case 0: return Window_Challenge_SuperSelf_GameOver.instance.gameObject.activeSelf;
            case 1: return Window_Challenge_ProvideSupport_GameOver.instance.gameObject.activeSelf;
            case 2: return Window_Challenge_Bleeding_GameOver.instance.gameObject.activeSelf;
            default: return Window_Challenge_ArcherSurround_GameOver.instance.gameObject.activeSelf;
        }
    }

    // The game-over window's buttons wake after 0.8 s: Upgrades, Retry (selected), Exit.
    private void GameOverButton(string arrow)
    {
        Frames(30);
        if (arrow != null) Press(arrow);
        Press("Space");
    }

    private static Color MedalColor(string challenge, string medal)
    {
        return GameObject.Find("ChallengesScene").transform.Find("Container_Main/Btn" + challenge + "/Medal" + medal).GetComponent<Image>().color;
    }

    [Fact]
    public void ChallengesFromTheMenuListsTheFourWithTheirBestsMedalsAndTokensAndBackLeaves()
    {
        if (RunFresh()) return;
        ToChallenges(false);

        Assert.True(Shows("Container_Main/BtnSuperSelf/Label: COMBO_SUPERSELF"));
        Assert.True(Shows("Container_Main/BtnProvideSupport/Label: CHALLENGE_PROVIDESUPPORT"));
        Assert.True(Shows("Container_Main/BtnBleeding/Label: CHALLENGE_BLEEDING"));
        Assert.True(Shows("Container_Main/BtnArcherSurround/Label: CHALLENGE_ARCHERSURROUND"));
        Assert.True(Shows("Container_Main/UpgradeText: 0"));
        // Nothing played: no best, every medal dark.
        Assert.False(Shows("Best:"));
        Assert.Equal(new Color(0, 0, 0), MedalColor("Bleeding", "Bronze"));
        // The question was asked once, and is kept.
        Assert.Equal(1, PlayerPrefs.GetInt("AlreadySawAutoSubWorkshopQuestionDialog", 0));

        for (int i = 0; i < 4; i++) Press("DownArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 5));
        NoExceptions();
    }

    [Fact]
    public void TheWorkshopQuestionAnsweredYesTriesTheCuratedListThenShowsTheList()
    {
        if (RunFresh()) return;
        ToChallenges(false, true);

        // Steam is not running: the subscription fails at once and the scene loads again, without
        // the question.
        Assert.Contains("Analytics.CustomEvent: workshopAutoSub_Yes", log);
        Assert.Contains(log, line => line.StartsWith("WebAPI: not logged on to Steam"));
        Assert.True(RunUntil(() => Shows("Container_Main/BtnBleeding/Label"), 5));
        Assert.False(Shows("DoYouWantAutoSubWorkshop"));
        Assert.Equal(1, PlayerPrefs.GetInt("AlreadySawAutoSubWorkshopQuestionDialog", 0));
        NoExceptions();
    }

    [Fact]
    public void BeginWithoutTheDlcShowsTheNoticeAndTheStoreAndStartsNoBattle()
    {
        if (RunFresh()) return;
        ToChallenges(false);

        for (int index = 0; index < 4; index++)
        {
            Begin(index);
            Frames(10);
            Assert.Equal("Challenges", ActiveScene);
            Assert.True(Shows("DLCNotOwned/Text"));
            // Back to the list, which hides the notice.
            Press("Z");
            Frames(1);
            Assert.False(Shows("DLCNotOwned/Text"));
            for (int i = 0; i < index; i++) Press("UpArrow");
        }
        Assert.Equal(4, log.FindAll(line => line == "Analytics.CustomEvent: triedToPlayUnownedDLC_694200").Count);
        Assert.False(log.Exists(line => line.Contains("_Begin")));
        Assert.False(File.Exists(SaveFile));
        NoExceptions();
    }

    [Fact]
    public void EachChallengeRunsOnItsMapToItsGameOverAndKeepsScoreMedalAndTokens()
    {
        if (RunFresh()) return;
        ToChallenges(true);

        OvermapNode.NodeMap[] maps = { OvermapNode.NodeMap.Challenge_SuperSelf, OvermapNode.NodeMap.Challenge_ProvideSupport, OvermapNode.NodeMap.Challenge_Bleeding, OvermapNode.NodeMap.Challenge_ArcherSurround };
        int tokens = 0;
        for (int index = 0; index < 4; index++)
        {
            int tokensBefore = ChallengesMode.GetUpgradeTokens();
            Begin(index);
            PastIntro();
            Assert.Equal(maps[index], GameHandler.overmapNode.nodeMap);
            Frames(150);
            // Each sends its soldiers: the convoy is the player's, the others come for the player.
            Assert.True(index == 1 ? Unit.friendlyList.Count == 15 : Unit.enemyList.Count > 0);
            Assert.True(FightUntil(() => GameOverShown(index), 5000));
            // A token for every 4 seconds of play, the first at once.
            tokens = ChallengesMode.GetUpgradeTokens();
            Assert.True(tokens > tokensBefore);
            Assert.True(Shows("UpgradeTokenText: +" + (tokens - tokensBefore)));
            GameOverButton("RightArrow");
            Assert.True(RunUntil(() => ActiveScene == "Challenges", 5));
            Frames(1);
        }
        // SuperSelf's bronze is 40 seconds: reached for the first time, it ended that run.
        Assert.True(GameMode_Challenge_SuperSelf.Score.instance.time >= GameHandlerLogic_Challenge_SuperSelf.BRONZE_TIME);

        // A new start reads them back from challenges.chb.
        EngineLoop.ResetAll();
        Start(Host.Scenes.Boot);
        Press("Escape");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 900));
        Frames(2);
        // The menu's press-to-begin prompt shows once a run.
        Press("Space");
        Press("Space");
        Press("DownArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Challenges", 5));
        Frames(1);
        Assert.True(Shows("Container_Main/UpgradeText: " + tokens));
        Assert.True(Shows("BtnSuperSelf/Best: Best: 00:40."));
        Assert.True(Shows("BtnProvideSupport/Best: Best: "));
        Assert.True(Shows("BtnBleeding/Best: Best: "));
        Assert.Equal(new Color(1, 1, 1), MedalColor("SuperSelf", "Bronze"));
        Assert.Equal(new Color(0, 0, 0), MedalColor("SuperSelf", "Silver"));
        byte[] save = File.ReadAllBytes(SaveFile);
        Assert.Equal(1000, save.Length);
        Assert.Equal(tokens, MyUtils.Load_ByteInt(save, 1));
        Assert.Equal((byte)ChallengesMode.ChallengeState.Bronze, save[200]);
        NoExceptions();
    }

    [Fact]
    public void TokensBuyUpgradesUntilTooFewAndTheGameOverButtonsRetryAndOpenUpgrades()
    {
        if (RunFresh()) return;
        ToChallenges(true);

        // Bleeding: the player bleeds to death standing still.
        Begin(2);
        PastIntro();
        Assert.True(RunUntil(() => GameOverShown(2), 3000));
        // Retry starts the same challenge again, intro first.
        GameOverButton(null);
        Assert.True(RunUntil(() => Window_Challenge_Bleeding_Intro.IsVisible_Static(), 5));
        Assert.False(GameOverShown(2));
        PastIntro();
        Assert.True(RunUntil(() => GameOverShown(2), 3000));
        int tokens = ChallengesMode.GetUpgradeTokens();
        Assert.True(tokens >= 5);

        // Upgrades opens the Challenges scene on Bleeding's upgrades: View Distance costs 5, 10, 15.
        GameOverButton("LeftArrow");
        Assert.True(RunUntil(() => ActiveScene == "Challenges", 5));
        Frames(1);
        Assert.True(Shows("BtnChallenge/Label: CHALLENGE_BLEEDING"));
        int level = 0;
        int[] cost = { 5, 10, 15 };
        while (tokens >= cost[level])
        {
            Press("Space");
            tokens -= cost[level];
            level++;
            Assert.Equal(tokens, ChallengesMode.GetUpgradeTokens());
            Assert.True(Shows("BtnUpgrades/UpgradeText: " + tokens));
        }
        // Too few tokens: nothing is spent and the level stays.
        Press("Space");
        Assert.Equal(tokens, ChallengesMode.GetUpgradeTokens());
        Assert.Equal(level, GameMode_Challenge_Bleeding.Upgrades.instance.GetLevel(GameMode_Challenge_Bleeding.Upgrades.Type.ViewDistance));
        Assert.True(Shows("Level: " + level + " / 3"));

        byte[] save = File.ReadAllBytes(SaveFile);
        Assert.Equal(tokens, MyUtils.Load_ByteInt(save, 1));
        Assert.Equal(level, save[700]);

        // Back leaves the upgrades, then the panel.
        Press("Z");
        Press("Z");
        Frames(1);
        Assert.True(Shows("Container_Main/UpgradeText: " + tokens));
        NoExceptions();
    }
}
