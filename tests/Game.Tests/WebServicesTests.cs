/*
 * Runs the game's leaderboard, player profile, newsletter and main-menu widget code against a
 * Python server from stubs/WebServer, started per test with its own data folder, which tests seed
 * beforehand or read afterwards. StartWebStandIn launches the process and reads its first output
 * line to set GAME_WEB. Boot then hooks the Unity log into the shared log list and reaches the
 * main menu. WaitFor pumps frames until the server's replies have been handled. Dispose clears
 * GAME_WEB and kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game's web services, against the web stand-in (stubs/WebServer) that each test starts on a free port.
public class WebServicesTests : GameTest
{
    /// <summary>
    /// The Python server process; it stays null unless StartWebStandIn ran, and Dispose relies on
    /// that to skip cleanup.
    /// </summary>
    private Process server;
    /// <summary>
    /// The server's data folder; WebFile resolves paths inside it so a test can write leaderboards
    /// or files before Boot and read what the server stored.
    /// </summary>
    private string webData;
    /// <summary>
    /// Every Unity log message seen after Boot; tests search it for lines the game logs once a
    /// request is done.
    /// </summary>
    private readonly List<string> log = new List<string>();

    // Starts the web stand-in with its own data folder and points the game's web addresses at it (GAME_WEB).
    private void StartWebStandIn()
    {
        // Placed under this test's dataFolder, so each test's server starts from its own empty
        // data.
        webData = Path.Combine(dataFolder, "WebData");
        // Walks up from the build output folder until one holds stubs/WebServer/server.py; that
        // folder becomes the working directory, so the relative script path in the arguments
        // resolves.
        DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "stubs/WebServer/server.py"))) root = root.Parent;
        // The arguments are 0 for the port and the data folder, quoted so a path with spaces stays
        // one argument.
        ProcessStartInfo info = new ProcessStartInfo("python3", "stubs/WebServer/server.py 0 \"" + webData + "\"");
        info.WorkingDirectory = root.FullName;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        info.UseShellExecute = false;
        server = Process.Start(info);
        // Standard error is drained and discarded asynchronously, so a server writing much to it
        // cannot block on a full pipe.
        server.ErrorDataReceived += (sender, e) => { };
        server.BeginErrorReadLine();
        // "Web stand-in on port N, data in ..."
        Environment.SetEnvironmentVariable("GAME_WEB", server.StandardOutput.ReadLine().Split(' ', ',')[4]);
    }

    private string WebFile(string path) { return Path.Combine(webData, path); }

    /// <summary>
    /// A texture of the given size with pixel (1,1) set to red, encoded as PNG; tests check the
    /// size and that pixel after the image goes through the game.
    /// </summary>
    private static byte[] Png(int width, int height)
    {
        Texture2D texture = new Texture2D(width, height);
        texture.SetPixel(1, 1, Color.red);
        return texture.EncodeToPNG();
    }

    // Runs frames in real time until the condition holds: the stand-in answers from another process.
    private bool WaitFor(Func<bool> condition)
    {
        // At most 500 rounds of one frame plus a 10 ms sleep, so at least five seconds of sleeping
        // before giving up; the condition is checked once more on return, so success on the last
        // round still counts.
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Frames(1);
            Thread.Sleep(10);
        }
        return condition();
    }

    private void Boot()
    {
        // Subscribed before booting so messages logged during start-up are captured too.
        UnityEngine.Debug.MessageLogged += (message, type) => log.Add(message);
        BootToMainMenu();
    }

    private void SubmitNewsletter() { Find("EndlessNewsletter/SubmitBtn").GetComponent<EndlessNewsletter_Button_UI>().OnPointerClick(null); }

    // With the stand-in up, the address typed in the newsletter's field and sent.
    private void SignUp(string address)
    {
        // The server must be up before Boot, so that GAME_WEB is already set when the game starts.
        StartWebStandIn();
        Boot();
        // Clicking the field focuses it, so the typed text lands there.
        Find("EndlessNewsletter/TxtEmail").GetComponent<InputField>().OnPointerClick(null);
        Command("type " + address);
        SubmitNewsletter();
    }

    public override void Dispose()
    {
        base.Dispose();
        if (server == null) return;
        // Cleared so a later test in this process does not pick up the address of a killed server.
        Environment.SetEnvironmentVariable("GAME_WEB", null);
        server.Kill();
        server.Dispose();
    }

    [Fact]
    public void ChallengeScoresAreRankedOnTheLeaderboard()
    {
        // The body runs only when RunFresh returns false.
        if (RunFresh()) return;
        StartWebStandIn();
        Directory.CreateDirectory(WebFile("leaderboards"));
        // One line per entry, in the form "id|score"; this seeds a single other entry with 40.
        File.WriteAllText(WebFile("leaderboards/archersurround"), "76561190000000002|40\n");
        Boot();
        ChallengesMode.Challenge challenge = ChallengesMode.Challenge.ArcherSurround;
        List<ChallengesMode.Challenge> loaded = new List<ChallengesMode.Challenge>();
        // The callback is called once per board loaded; the test waits for four of them.
        ChallengeLeaderboard.Init(board => loaded.Add(board.challenge));
        Assert.True(WaitFor(() => loaded.Count == 4));
        // -1 while the player has no score on this board.
        Assert.Equal(-1, ChallengeLeaderboard.GetMyRank(challenge));

        // 25 is below the seeded 40, so the rank is 2; 60 then beats it, giving rank 1. The top
        // list still has two entries, so the second upload replaces the player's score rather than
        // adding one.
        ChallengeLeaderboard.UploadNewScore(challenge, 25);
        Assert.True(WaitFor(() => ChallengeLeaderboard.GetMyRank(challenge) == 2));
        ChallengeLeaderboard.UploadNewScore(challenge, 60);
        Assert.True(WaitFor(() => ChallengeLeaderboard.GetMyRank(challenge) == 1));
        Assert.Equal(new[] { 60, 40 }, ChallengeLeaderboard.GetLeaderboard(challenge).GetTopEntryList().ConvertAll(e => e.score));
    }

    [Fact]
    public void AZeroScoreIsRefusedAndTheBestScoreKept()
    {
        if (RunFresh()) return;
        StartWebStandIn();
        Boot();
        ChallengeLeaderboard.Init(board => { });
        ChallengeLeaderboard.UploadNewScore(ChallengesMode.Challenge.Bleeding, 30);
        Assert.True(WaitFor(() => ChallengeLeaderboard.GetMyRank(ChallengesMode.Challenge.Bleeding) == 1));
        // The game sends 0 when it suspects a faked score.
        ChallengeLeaderboard.UploadNewScore(ChallengesMode.Challenge.Bleeding, 0);
        // After the refusal is logged, the stored file still holds only the earlier score of 30
        // under id 0.
        Assert.True(WaitFor(() => log.Contains("Leaderboard.UploadScore: Score Zero!")));
        Assert.Equal("0|30", File.ReadAllText(WebFile("leaderboards/bleeding")).Trim());
    }

    // Two starts of the game on one stand-in: the profile set in the first comes back from storage in the second.
    [Fact]
    public void PlayerProfileGoesUpAndComesBack()
    {
        // Started in this test's own process, so both runs below use one server and one data
        // folder.
        StartWebStandIn();
        RunFresh(nameof(SetProfile));
        // The profile stored by the first run must be on the server before the second run starts.
        Assert.True(File.Exists(WebFile("files/unity/0")));
        RunFresh(nameof(GetProfile));
    }

#pragma warning disable xUnit1013 // the two starts, run by the test above
    public void SetProfile()
    {
        Boot();
        // Loaded from an 8x4 PNG with a red pixel at (1,1); GetProfile checks for that width and
        // pixel.
        Texture2D avatar = new Texture2D(8, 4);
        avatar.LoadImage(Png(8, 4));
        ChallengeLeaderboardPlayer.GetPlayer().SetInfo("Sir_Lance-lot!", avatar);
        // A log line starting with "Put Blob:" marks that the upload has been handled.
        Assert.True(WaitFor(() => log.Exists(line => line.StartsWith("Put Blob:"))));
    }

    public void GetProfile()
    {
        Boot();
        // Player "0" is this run's own player, as IsMe confirms.
        ChallengeLeaderboardPlayer player = ChallengeLeaderboardPlayer.GetPlayer("0");
        Assert.True(player.IsMe());
        string name = null;
        Texture2D avatar = null;
        player.GetName(shown => name = shown);
        player.GetAvatar(shown => avatar = shown);
        // Only the avatar is waited for; the name is expected to have arrived by then.
        Assert.True(WaitFor(() => avatar != null));
        // The name set as "Sir_Lance-lot!" must come back with the underscore and hyphen as spaces
        // and the "!" gone.
        Assert.Equal("Sir Lance lot", name);
        Assert.Equal(8, avatar.width);
        Assert.Equal(Color.red, avatar.GetPixel(1, 1));
    }
#pragma warning restore xUnit1013

    [Fact]
    public void NewsletterSignsUpAnAddressOnce()
    {
        if (RunFresh()) return;
        SignUp("knight@mail.example");
        // Checked right after submitting, before any reply has been handled: the loading indicator
        // is up.
        Assert.True(Find("EndlessNewsletter/Loading").activeSelf);
        Assert.True(WaitFor(() => Shows("EndlessNewsletter/Result/Label: Thank you! knight@mail.example is now on the mailing list.")));
        Assert.False(Find("EndlessNewsletter/Loading").activeSelf);
        // Sending the same address again must be answered as a duplicate, and the newsletter file
        // keeps it only once.
        SubmitNewsletter();
        Assert.True(WaitFor(() => Shows("Label: That email address has already been added to the mailing list.")));
        Assert.Equal(new[] { "knight@mail.example" }, File.ReadAllLines(WebFile("newsletter")));
    }

    [Fact]
    public void NewsletterShowsTheServersAnswerToAnInvalidAddress()
    {
        if (RunFresh()) return;
        // "knight" has no "@" or domain; the server refuses it, its message is shown, and nothing
        // is written to the newsletter file.
        SignUp("knight");
        Assert.True(WaitFor(() => Shows("EndlessNewsletter/Result/Label: Email is not valid!")));
        Find("EndlessNewsletter/Result/CloseBtn").GetComponent<EndlessNewsletter_Button_UI>().OnPointerClick(null);
        Assert.False(Find("EndlessNewsletter/Result").activeSelf);
        Assert.False(File.Exists(WebFile("newsletter")));
    }

    [Fact]
    public void MainMenuShowsTheListedGamesAndTheWorkshopThumbnails()
    {
        if (RunFresh()) return;
        StartWebStandIn();
        Directory.CreateDirectory(WebFile("files/Widget"));
        Directory.CreateDirectory(WebFile("files/workshop"));
        // A listed game as four "#"-separated fields, the last being the discount shown as "-25%";
        // with only one game listed, the second small slot stays hidden.
        File.WriteAllText(WebFile("files/widget"), "Castle Siege#http://castle.example/#Castle#25\n");
        File.WriteAllBytes(WebFile("files/Widget/Castle.png"), Png(6, 3));
        File.WriteAllBytes(WebFile("files/Widget/Castle_Small.png"), Png(3, 2));
        File.WriteAllBytes(WebFile("files/workshop/a.png"), Png(5, 5));
        File.WriteAllBytes(WebFile("files/workshop/b.png"), Png(7, 4));
        Boot();
        // Space leaves the first screen for the menu that holds the widget and the workshop
        // showcase.
        Press("Space");
        Transform thumbnails = Find("Window_WorkshopShowcase/Container_Mask/Container").transform;
        // The widget image must be the 6-wide Castle.png and the showcase must hold one child per
        // image in files/workshop, in the order a.png then b.png, as the widths 5 and 7 show.
        Assert.True(WaitFor(() => Find("CalneVelWidget/VisualGame").GetComponent<Image>().sprite.texture.width == 6 && thumbnails.childCount == 2));
        Assert.Equal(3, Find("CalneVelWidget/VisualGame_Small_0").GetComponent<Image>().sprite.texture.width);
        Assert.False(Find("CalneVelWidget/VisualGame_Small_1").activeSelf);
        Assert.True(Shows("CalneVelWidget/VisualGame/Sale/Discount: -25%"));
        Assert.Equal(5, thumbnails.GetChild(0).Find("Image").GetComponent<RawImage>().texture.width);
        Assert.Equal(7, thumbnails.GetChild(1).Find("Image").GetComponent<RawImage>().texture.width);
    }
}
