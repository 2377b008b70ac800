/*
 * Drives the Workshop scene with Steam not running, using key presses and direct calls to
 * Workshop.LoadAll, on PNG and .ini files that each test writes under its dataFolder's Workshop
 * folder. WritePng and WriteObject lay out those files. OpenWorkshopFromMenu and the Open helpers
 * move the menu focus to a screen, and LoadedTiles, TextOf and DialogText read back what is shown.
 * Tests then check the files the game wrote, its loaded lists in Workshop, Workshop_Knight,
 * Workshop_IndividualSprite and the GameSettings sprite arrays, and the scene. The key sequences
 * depend on the scene's button layout, so the order of presses is what selects each field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Workshop scene, with Steam not running, on PNG files each test makes in its own Workshop
// folder.
public class WorkshopTests : GameTest
{
    /// <summary>
    /// Ends with "/", so helpers can append relative paths such as "Knights/hero.png" directly.
    /// </summary>
    private readonly string workshop;

    public WorkshopTests()
    {
        // Application.dataPath + "/Workshop/", as Workshop.WORKSHOP_LOC is in each fresh run.
        workshop = Path.Combine(dataFolder, "Workshop") + "/";
        // Created for every test, including those that write no files, so the game always finds
        // the folder.
        Directory.CreateDirectory(workshop);
    }

    // ---- the files a player puts in the Workshop folder ----

    private void WritePng(string path, int width, int height, Color32 colour)
    {
        // With fromRow equal to height no row reaches it, so the whole image has one colour.
        WritePng(path, width, height, colour, colour, height);
    }

    // Rows from fromRow up (Unity counts from the bottom) in the second colour.
    private void WritePng(string path, int width, int height, Color32 colour, Color32 upperColour, int fromRow)
    {
        Texture2D texture = new Texture2D(width, height);
        Color32[] pixels = new Color32[width * height];
        // Pixel i lies in row i / width, counted from the bottom. For 256x768 with fromRow 512,
        // index 131072 is the first pixel of row 512 and the first in the upper colour.
        for (int i = 0; i < pixels.Length; i++) pixels[i] = i / width >= fromRow ? upperColour : colour;
        texture.SetPixels32(pixels);
        // Creates the object's folder, such as "Knights", or nothing new for a file at the
        // Workshop root.
        Directory.CreateDirectory(Path.GetDirectoryName(workshop + path));
        File.WriteAllBytes(workshop + path, texture.EncodeToPNG());
    }

    // An object as New Object writes it: <folder>/<stem>.png and <stem>.ini.
    private void WriteObject(string folder, string stem, string ini, int width, int height, DateTime written)
    {
        WritePng(folder + "/" + stem + ".png", width, height, new Color32(200, 30, 30, 255));
        File.WriteAllText(workshop + folder + "/" + stem + ".ini", ini);
        // Both files get the same time; the list test relies on it, expecting the 2021 object
        // before the 2020 one.
        File.SetLastWriteTime(workshop + folder + "/" + stem + ".png", written);
        File.SetLastWriteTime(workshop + folder + "/" + stem + ".ini", written);
    }

    // ---- driving the game ----

    private void Press(KeyCode key, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            // Each press is followed by two frames so the UI handles it before the next key.
            Input.Press(key);
            Frames(2);
        }
    }

    private void Type(string text)
    {
        Input.Type(text);
        Frames(2);
    }

    // Any button, Play, then Workshop (up from the first Play entry).
    private void OpenWorkshopFromMenu()
    {
        // The first Space passes the title and the second opens Play; Up then moves to Workshop.
        Press(KeyCode.Space);
        Press(KeyCode.Space);
        Press(KeyCode.UpArrow);
        Press(KeyCode.Space);
        // Fails the test if the Workshop scene is not active within the limit; two more frames let
        // the scene build its UI.
        Assert.True(RunUntil(() => ActiveScene == "Workshop", 10));
        Frames(2);
    }

    private Transform Scene()
    {
        return Find("WorkshopScene").transform;
    }

    private static List<Transform> Children(Transform parent)
    {
        List<Transform> list = new List<Transform>();
        // Kept in sibling order, which is the order the tiles are shown in.
        for (int i = 0; i < parent.childCount; i++) list.Add(parent.GetChild(i));
        return list;
    }

    private List<Transform> LoadedTiles()
    {
        return Children(Scene().Find("Container_LoadedObjects").Find("LoadedObjects_Mask").Find("Container"));
    }

    private static string TextOf(Transform tile, string child)
    {
        return tile.Find(child).GetComponent<Text>().text;
    }

    private string DialogText()
    {
        // Only an active dialog is found, so a hidden one fails this check with the message given.
        Window_InfoDialog dialog = UnityEngine.Object.FindObjectOfType<Window_InfoDialog>();
        Assert.True(dialog != null, "no dialog is shown");
        return dialog.transform.Find("Text").GetComponent<Text>().text;
    }

    // Main buttons: New Object, Instructions, Upload Workshop, Browse Workshop (a row), Back below.
    private void OpenNewObject()
    {
        // Focus starts on New Object, so one Space opens it.
        Press(KeyCode.Space);
    }

    private void OpenUploadWorkshop()
    {
        // From New Object, two Rights pass Instructions and land on Upload Workshop.
        Press(KeyCode.RightArrow, 2);
        Press(KeyCode.Space);
    }

    // ---- 1. the list ----

    [Fact]
    public void LoadedObjectsAreListedNewestFirstWithTheirNameTypeAndTexture()
    {
        if (RunFresh()) return;
        // A 1024x1024 knight written in 2020 and a 256x768 helmet written in 2021.
        WriteObject("Knights", "hero", "Type=Knight\nName=Sir Test\nSpawnAs=FE\nUseCount=1", 1024, 1024, new DateTime(2020, 1, 1));
        WriteObject("Helmets", "cap", "Type=Helmet\nName=Cap\nSpawnAs=E\nUseCount=0", 256, 768, new DateTime(2021, 1, 1));
        BootToMainMenu();
        // What SteamManager.Start does once Steam is up.
        Workshop.LoadAll(false);
        OpenWorkshopFromMenu();

        List<Transform> tiles = LoadedTiles();
        Assert.Equal(2, tiles.Count);
        // Newest first: the 2021 helmet comes before the 2020 knight.
        Assert.Equal("Cap", TextOf(tiles[0], "Name"));
        Assert.Equal("Helmet", TextOf(tiles[0], "Type"));
        Texture thumbnail = tiles[0].Find("Sprite").GetComponent<RawImage>().texture;
        // The tile shows one 256x256 frame of the 256x768 helmet strip, not the whole image.
        Assert.Equal(256, thumbnail.width);
        Assert.Equal(256, thumbnail.height);
        Assert.Equal("Sir Test", TextOf(tiles[1], "Name"));
        Assert.Equal("Knight", TextOf(tiles[1], "Type"));
        // The knight tile shows the very texture the knight loader holds.
        Assert.Same(Workshop_Knight.GetAllList()[0].texture, tiles[1].Find("Sprite").GetComponent<RawImage>().texture);
    }

    // ---- 2. New Object ----

    [Fact]
    public void NewObjectIsWrittenLoadedAndListed()
    {
        if (RunFresh()) return;
        // The image lies at the Workshop root; creating the object moves it into its own folder,
        // "sword/sword.png", with the .ini beside it.
        WritePng("sword.png", 256, 256, new Color32(10, 200, 10, 255));
        BootToMainMenu();
        OpenWorkshopFromMenu();
        OpenNewObject();
        // Down from the row of images: Name, Type, Spawn As, Max Uses, Create.
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        Type("Excalibur");
        Press(KeyCode.Return);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space, 3);
        Press(KeyCode.C);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        // A few frames let the create step finish writing and loading before the checks.
        Frames(5);

        Assert.True(File.Exists(workshop + "sword/sword.png"));
        // Keys are written in the order Type, Name, SpawnAs, UseCount, joined by "\n" alone.
        Assert.Equal("Type=Secondary\nName=Excalibur\nSpawnAs=F\nUseCount=2", File.ReadAllText(workshop + "sword/sword.ini"));
        Workshop_IndividualSprite loaded = Assert.Single(Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Secondary));
        Assert.Equal("Excalibur", loaded.spriteName);
        Assert.True(loaded.CanUseFriendly());
        Assert.False(loaded.CanUseEnemy());
        Assert.Equal(2, loaded.useCountMax);
        // The object is also added to the game's Secondary sprites under "w_" followed by folder
        // and stem, with the typed name as its readable name.
        Assert.Contains(GameSettings.Global_GetSpriteArr(GameSettings.SpriteType.Secondary), s => s.GetSpriteName() == "w_sword/sword" && s.nameReadable == "Excalibur");
        // Creating keeps the player in the Workshop scene and adds the tile to the list.
        Assert.Equal("Workshop", ActiveScene);
        Assert.Equal("Excalibur", TextOf(Assert.Single(LoadedTiles()), "Name"));
    }

    [Fact]
    public void AnEmptyNameIsRefused()
    {
        if (RunFresh()) return;
        WritePng("sword.png", 256, 256, new Color32(10, 200, 10, 255));
        BootToMainMenu();
        OpenWorkshopFromMenu();
        OpenNewObject();
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        // A name of only spaces must count as empty.
        Type("   ");
        Press(KeyCode.Return);
        // One Down to Name plus these four make the same five Downs from the image row that reach
        // Create in the placeholder tests.
        Press(KeyCode.DownArrow, 4);
        Press(KeyCode.Space);

        Assert.Contains("NameCannotBeEmpty", DialogText());
        // Refused before anything is written: no folder is made and nothing is loaded.
        Assert.False(Directory.Exists(workshop + "sword"));
        Assert.Empty(Workshop.GetAllList());
    }

    [Fact]
    public void ImageSizeDecidesTheTypeAndAKnightDefaultsToOneUse()
    {
        if (RunFresh()) return;
        WritePng("big.png", 1024, 1024, new Color32(10, 10, 200, 255));
        BootToMainMenu();
        OpenWorkshopFromMenu();
        OpenNewObject();
        // The name keeps its placeholder, which Create accepts.
        Press(KeyCode.DownArrow, 5);
        Press(KeyCode.Space);
        Frames(5);

        // A 1024x1024 image is taken as a Knight, with both sides allowed and one use, under the
        // placeholder name.
        Assert.Equal("Type=Knight\nName=Object Name\nSpawnAs=FE\nUseCount=1", File.ReadAllText(workshop + "big/big.ini"));
        Workshop_Knight knight = Assert.Single(Workshop_Knight.GetAllList());
        Assert.True(knight.CanUseFriendly() && knight.CanUseEnemy());
        Assert.Equal(1024, knight.texture.width);
    }

    [Fact]
    public void AHelmetSizedImageBecomesAHelmetShownByItsFacingDownFrame()
    {
        if (RunFresh()) return;
        // Facing up at y=0, right at y=256, down at y=512.
        WritePng("cap.png", 256, 768, new Color32(200, 0, 0, 255), new Color32(0, 0, 200, 255), 512);
        BootToMainMenu();
        OpenWorkshopFromMenu();
        OpenNewObject();
        Press(KeyCode.DownArrow, 5);
        Press(KeyCode.Space);
        Frames(5);

        Assert.Equal("Type=Helmet\nName=Object Name\nSpawnAs=FE\nUseCount=0", File.ReadAllText(workshop + "cap/cap.ini"));
        Transform tile = Assert.Single(LoadedTiles());
        Assert.Equal("Helmet", TextOf(tile, "Type"));
        Texture2D thumbnail = (Texture2D)tile.Find("Sprite").GetComponent<RawImage>().texture;
        // Pixel (128,128) of the 256x256 thumbnail is blue, which only the frame from row 512 up
        // contains.
        Assert.Equal(new Color32(0, 0, 200, 255), (Color32)thumbnail.GetPixel(128, 128));
    }

    // ---- 3. Upload ----

    [Fact]
    public void UploadWritesThePackThenFailsWithoutSteam()
    {
        if (RunFresh()) return;
        WriteObject("Axes", "axe", "Type=Weapon\nName=Axe\nSpawnAs=FE\nUseCount=0", 256, 256, new DateTime(2021, 1, 1));
        BootToMainMenu();
        Workshop.LoadAll(false);
        OpenWorkshopFromMenu();
        // The key presses below start from the focus this leaves, so they depend on it.
        OpenUploadWorkshop();
        // Pack name, then down to the object, include it, down to the thumbnail and to Upload.
        Press(KeyCode.Space);
        Type("My Pack");
        Press(KeyCode.Return);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        Press(KeyCode.DownArrow, 2);
        Press(KeyCode.Space);

        // The pack folder is named after "My Pack" without its space, and holds copies of the
        // included object's files.
        Assert.True(File.Exists(workshop + "MyPack/axe.png"));
        Assert.Equal("Type=Weapon\nName=Axe\nSpawnAs=FE\nUseCount=0", File.ReadAllText(workshop + "MyPack/axe.ini"));
        Texture2D preview = new Texture2D(2, 2);
        // A preview image is written next to them; LoadImage must decode it, and it is 256 wide
        // like the object's image.
        Assert.True(preview.LoadImage(File.ReadAllBytes(workshop + "MyPack/preview.jpg")));
        Assert.Equal(256, preview.width);
        string message = DialogText();
        Assert.Contains("FailedToUploadPackToWorkshop", message);
        Assert.Contains("Steam is not running", message);
        // The failure is reported in a dialog only: no result window appears, and no folder
        // starting with "_" is left behind.
        Assert.Null(UnityEngine.Object.FindObjectOfType<WorkshopScene_WorkshopResult>());
        Assert.Empty(Directory.GetDirectories(workshop, "_*"));

        // Ok gives the screen back.
        Press(KeyCode.Space);
        // Dismissing the dialog leaves the Workshop scene root active again.
        Assert.True(Scene().gameObject.activeSelf);
    }

    [Fact]
    public void UploadWithNoObjectSelectedIsRefused()
    {
        if (RunFresh()) return;
        WriteObject("Axes", "axe", "Type=Weapon\nName=Axe\nSpawnAs=FE\nUseCount=0", 256, 256, new DateTime(2021, 1, 1));
        BootToMainMenu();
        Workshop.LoadAll(false);
        OpenWorkshopFromMenu();
        OpenUploadWorkshop();
        // Three Downs from the pack name reach Upload without the stop that includes the object.
        Press(KeyCode.DownArrow, 3);
        Press(KeyCode.Space);

        Assert.Contains("MustSelectOneObject", DialogText());
        // Only the original Axes folder remains, so no pack folder was written.
        Assert.Equal(new[] { "Axes" }, Directory.GetDirectories(workshop).Select(Path.GetFileName).ToArray());
    }

    // ---- 4. the Steam overlay ----

    [Fact]
    public void InstructionsAndBrowseDoNothingWithoutSteam()
    {
        if (RunFresh()) return;
        BootToMainMenu();
        OpenWorkshopFromMenu();
        // A snapshot of the screen before the presses; the first Right and Space press
        // Instructions, and two more Rights reach Browse Workshop.
        List<string> before = Screen();
        Press(KeyCode.RightArrow);
        Press(KeyCode.Space);
        Press(KeyCode.RightArrow, 2);
        Press(KeyCode.Space);

        Assert.Equal("Workshop", ActiveScene);
        // FindObjectOfType finds only active objects: no dialog is shown.
        Assert.Null(UnityEngine.Object.FindObjectOfType<Window_InfoDialog>());
        Assert.True(Scene().Find("Container_LoadedObjects").gameObject.activeSelf);
        // The screen shows as many lines as before, so neither button opened anything.
        Assert.Equal(before.Count, Screen().Count);
    }

    // ---- 5. a later run ----

    [Fact]
    public void ObjectsMadeInOneRunShowInTheNextOnlyOnceTheWorkshopIsLoaded()
    {
        if (RunFresh()) return;
        WritePng("sword.png", 256, 256, new Color32(10, 200, 10, 255));
        BootToMainMenu();
        OpenWorkshopFromMenu();
        OpenNewObject();
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        Type("Blade");
        Press(KeyCode.Return);
        Press(KeyCode.DownArrow, 4);
        Press(KeyCode.Space);
        // The object from this run is listed at once, without a LoadAll.
        Assert.Equal("Blade", TextOf(Assert.Single(LoadedTiles()), "Name"));

        // The next start of the game, to the Workshop: Steam is not running, so SteamManager.Start
        // returns before Workshop.LoadAll and the list is empty; creating an object loads them all.
        string output = GameProcess.Run(dataFolder, null,
            "press Escape", "frames 900", "press Space", "press Space", "press UpArrow", "press Space", "frames 5", "scene", "screen",
            "press Space", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press Space", "frames 5", "scene", "screen");
        // Each "scene" command prints "Workshop" on its own line, so the output splits into three
        // parts. shown[1] is the screen after opening the Workshop, and shown[2] is the screen
        // after creating an object.
        string[] shown = output.Split(new[] { "\nWorkshop\n" }, StringSplitOptions.None);
        Assert.Equal(3, shown.Length);
        // The list heading is shown but no tile is, so the objects from the earlier run are not
        // loaded yet.
        Assert.Contains("WorkshopScene/Container_LoadedObjects/Label_Loaded", shown[1]);
        Assert.DoesNotContain("LoadedObjects_Mask/Container/pfWorkshop_Single(Clone)/Name", shown[1]);
        // After creating, the object from the earlier run and the new one with the placeholder
        // name are both listed.
        Assert.Contains("LoadedObjects_Mask/Container/pfWorkshop_Single(Clone)/Name: Blade", shown[2]);
        Assert.Contains("LoadedObjects_Mask/Container/pfWorkshop_Single(Clone)/Name: Object Name", shown[2]);
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public void ObjectsThatFailToLoadAreLeftOut()
    {
        if (RunFresh()) return;
        // A weapon image of a helmet's size, an .ini without its image, an unknown UseCount.
        WriteObject("Wrong", "big", "Type=Weapon\nName=Big", 256, 768, new DateTime(2021, 1, 1));
        Directory.CreateDirectory(workshop + "NoImage");
        File.WriteAllText(workshop + "NoImage/ghost.ini", "Type=Armor\nName=Ghost");
        WriteObject("BadCount", "club", "Type=Weapon\nName=Club\nUseCount=many", 256, 256, new DateTime(2021, 1, 1));
        WriteObject("Good", "mace", "Type=Weapon\nName=Mace", 256, 256, new DateTime(2021, 1, 1));
        BootToMainMenu();
        Workshop.LoadAll(false);

        Workshop_Base mace = Assert.Single(Workshop.GetAllList());
        // Without SpawnAs and UseCount: both sides, no limit.
        Assert.True(mace.CanUseFriendly() && mace.CanUseEnemy());
        // 0 is what an .ini without UseCount gives.
        Assert.Equal(0, mace.useCountMax);
    }

    [Fact]
    public void TheSameObjectInTwoFoldersIsListedOnceAndLoadingTwiceAddsNothing()
    {
        if (RunFresh()) return;
        // The same stem with the same contents in two folders must be listed once; the copy in
        // Other differs in its name, so it is listed as a second object.
        WriteObject("Axes", "axe", "Type=Weapon\nName=Axe\nSpawnAs=FE\nUseCount=0", 256, 256, new DateTime(2021, 1, 1));
        WriteObject("MyPack", "axe", "Type=Weapon\nName=Axe\nSpawnAs=FE\nUseCount=0", 256, 256, new DateTime(2021, 1, 1));
        WriteObject("Other", "axe", "Type=Weapon\nName=Other Axe\nSpawnAs=FE\nUseCount=0", 256, 256, new DateTime(2021, 1, 1));
        BootToMainMenu();
        Workshop.LoadAll(false);
        // A second LoadAll must add no duplicates to either list.
        Workshop.LoadAll(false);

        Assert.Equal(new[] { "Axe", "Other Axe" }, Workshop.workshopIndividualSprites.Select(s => s.spriteName).OrderBy(n => n).ToArray());
        // Exactly two workshop weapons reach the GameSettings array, matching the two listed
        // objects.
        Assert.Equal(2, GameSettings.Global_GetSpriteArr(GameSettings.SpriteType.Weapon).Count(s => s.IsWorkshop()));
    }

    [Fact]
    public void ASubscribedItemIsKnownAsOnlineByItsFolder()
    {
        if (RunFresh()) return;
        // A folder named "_" followed by digits marks a subscribed item; the dagger in an ordinary
        // folder is a local object.
        WriteObject("_924674634", "spear", "Type=Weapon\nName=Spear\nSpawnAs=E\nUseCount=0", 256, 256, new DateTime(2021, 1, 1));
        WriteObject("Local", "dagger", "Type=Weapon\nName=Dagger\nSpawnAs=F\nUseCount=0", 256, 256, new DateTime(2021, 1, 1));
        BootToMainMenu();
        Workshop.LoadAll(false);

        GameSettings.SpriteStruct[] weapons = GameSettings.Global_GetSpriteArr(GameSettings.SpriteType.Weapon);
        Assert.True(weapons.Single(s => s.nameReadable == "Spear").IsWorkshopOnline());
        Assert.False(weapons.Single(s => s.nameReadable == "Dagger").IsWorkshopOnline());
        // Of the two names, only "w__924674634/spear" is a workshop-online sprite. Its id is the
        // digits between "w__" and "/", while "d_Weapon_0_E" is left out.
        Assert.Equal(new List<string> { "924674634" }, GameSettings.GetWorkshopFileIdList(new List<string> { "d_Weapon_0_E", "w__924674634/spear" }));
        // The subscribed copy is on disk, so Multiplayer's sync finds it without asking Steam.
        Assert.True(Workshop.Is_Downloaded("924674634"));
    }
}
