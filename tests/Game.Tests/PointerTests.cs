/*
 * Tests of the main menu that drive it with text commands (click, type, press) and check both the
 * messages it logs and the text and panels it shows. The constructor collects every logged message
 * in a list, so a test can look for a submitted address or read the newest entry to see which link
 * opened. The tests cover the newsletter form's filtering, Backspace edits, its error after no
 * network reply, the carousel's pages and links, and Shift capitals on the gamepad keyboard.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issues 18 and 22: the host's pointer on the main menu's newsletter form (Backspace mends the address) and carousel,
// and capitals typed with Shift.
public class PointerTests : GameTest
{
    /// <summary>
    /// Messages in the order they were logged; the carousel test reads the last one to see the
    /// newest OpenURL.
    /// </summary>
    private readonly List<string> logged = new List<string>();

    public PointerTests()
    {
        // xUnit makes a new instance for each test, so each test starts with an empty list.
        Debug.MessageLogged += (message, type) => logged.Add(message);
    }

    private bool Active(string path) { return Find(path).activeSelf; }

    // Frames with a pause each, for a reply that comes from another thread.
    private bool WaitFor(System.Func<bool> condition)
    {
        // Each step sleeps 10 ms before it checks, so a reply from another thread has time to
        // arrive; 1500 is the limit given to RunUntil.
        return RunUntil(() => { Thread.Sleep(10); return condition(); }, 1500);
    }

    [Fact]
    public void NewsletterSendsTheFilteredAddressAndShowsTheErrorWithNoNetwork()
    {
        if (RunFresh()) return;
        BootToMainMenu();
        Command("click EndlessNewsletter/TxtEmail");
        Command("type Sir Mc!Donald@example.org");
        Command("click EndlessNewsletter/SubmitBtn");
        Assert.Contains("Newsletter_Submit: SirMcDonald@example.org", logged);
        Assert.True(Active("EndlessNewsletter/Loading"));
        // The click on Submit took the keyboard from the field.
        Command("type x");
        Assert.True(Shows("EndlessNewsletter/TxtEmail/Text: SirMcDonald@example.org"));

        // The result comes from another thread, so the test waits with WaitFor instead of a fixed
        // number of frames.
        Assert.True(WaitFor(() => Active("EndlessNewsletter/Result")));
        Assert.False(Active("EndlessNewsletter/Loading"));
        Assert.True(Shows("EndlessNewsletter/Result/Label: Error!"));
        Command("click EndlessNewsletter/Result/CloseBtn");
        Assert.False(Active("EndlessNewsletter/Result"));
    }

    [Fact]
    public void BackspaceMendsASlipInTheAddressBeforeItIsSent()
    {
        if (RunFresh()) return;
        BootToMainMenu();
        Command("click EndlessNewsletter/TxtEmail");
        Command("type sir@example.ogr");
        Command("press Backspace");
        Command("press Backspace");
        Command("type rg");
        Command("click EndlessNewsletter/SubmitBtn");
        Assert.Contains("Newsletter_Submit: sir@example.org", logged);
    }

    [Fact]
    public void CarouselPagesOpensAGamesPageAndDescribesTheGameUnderThePointer()
    {
        if (RunFresh()) return;
        BootToMainMenu();
        // The widget's list cannot be downloaded; its four built-in games make two pages.
        Assert.True(RunUntil(() => Active("CalneVelWidget/NextGames"), 30));
        Command("click CalneVelWidget/VisualGame");
        Assert.True(Active("CalneVelWidget/VisualGame_Over"));
        Assert.Equal("OpenURL: http://www.product-one.example/?r=hk", logged[logged.Count - 1]);

        Command("click CalneVelWidget/NextGames");
        Assert.False(Active("CalneVelWidget/VisualGame_Over"));
        Assert.Equal("SurvivorSquad", Find("CalneVelWidget/VisualGame").GetComponent<Image>().sprite.texture.name);
        Assert.True(Active("CalneVelWidget/VisualGame_Small_0"));
        Assert.False(Active("CalneVelWidget/VisualGame_Small_1"));
        Command("click CalneVelWidget/VisualGame_Small_0");
        Command("click CalneVelWidget/VisualGame");
        Assert.Equal("OpenURL: http://www.product-three.example/index2.html?r=hk", logged[logged.Count - 1]);
        // Clicking outside the games logs no new OpenURL, so the last entry is still the one
        // before.
        Command("click CalneVelWidget/Nothing");
        Assert.Equal("OpenURL: http://www.product-three.example/index2.html?r=hk", logged[logged.Count - 1]);
    }

    [Fact]
    public void OnScreenKeyboardTakesCapitalsTypedWithShift()
    {
        if (RunFresh()) return;
        // A picture in the Workshop folder, so that New Object offers its name.
        Texture2D picture = new Texture2D(256, 256);
        picture.SetPixel(0, 0, Color.red);
        Directory.CreateDirectory(Path.Combine(dataFolder, "Workshop"));
        // The PNG is written before boot, so it is in the Workshop folder when the menus load.
        File.WriteAllBytes(Path.Combine(dataFolder, "Workshop", "sword.png"), picture.EncodeToPNG());
        BootToMainMenu();
        foreach (string key in new[] { "Space", "Space", "UpArrow", "Space", "Space", "DownArrow", "Space" }) Press(key);
        Assert.True(Active("Window_GamepadKeyboard"));
        Command("type Sir McDonald");
        // Both capitals and the space come through as typed.
        Assert.True(Shows("Window_GamepadKeyboard/Text: Sir McDonald"));
    }
}
