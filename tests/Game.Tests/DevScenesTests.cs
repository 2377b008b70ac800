using System.Collections.Generic;
using System.IO;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

// Issue 17: the development scenes, each started by its name, run their scripts.
public class DevScenesTests : GameTest
{
    [Fact]
    public void EachDevelopmentSceneRunsItsScript()
    {
        if (RunFresh()) return;
        List<string> logged = new List<string>();
        Debug.MessageLogged += (message, type) => logged.Add(message);

        // CameraSaveFrames writes a 250x250 frame each frame for its second, into a folder that must be there.
        Directory.CreateDirectory("CameraSaveFrames");
        Start("CameraSaveFrames");
        Frames(40);
        Assert.Equal(29, Directory.GetFiles("CameraSaveFrames").Length);
        Texture2D frame = new Texture2D(1, 1);
        frame.LoadImage(File.ReadAllBytes("CameraSaveFrames/CameraSaveFrames_28.png"));
        Assert.Equal(250, frame.width);

        Start("Test_Pathfinder");
        Assert.True(RunUntil(() => logged.Contains("End Of Path Reached"), 300));
        Assert.True(Vector3.Distance(new Vector3(76, 38), Find("Test_Pathfinder").transform.position) < 5f);

        Start("TestAddGrassTile");
        Assert.NotNull(Find("TestAddGrassTile").GetComponent<TestAddGrassTile>().grassTile);

        // 48 tiles a row, 308 rows; the sprites are scattered at random over the same area.
        Start("TestAddGrassIsometricTiles");
        Assert.Equal(48 * 308, Object.FindObjectsOfType<SpriteRenderer>().Length);
        Start("TestAddGrassSprites");
        Frames(1);
        SpriteRenderer[] sprites = Object.FindObjectsOfType<SpriteRenderer>();
        Assert.True(sprites.Length > 5000);
        Assert.Empty(Object.FindObjectsOfType<PositionSpriteSorter>());
        Assert.Equal((int)(5000 - sprites[0].transform.position.y) - 9000, sprites[0].sortingOrder);

        // A tenth of the time: 60 units a second move 6 in a second.
        Start("Test_MoveBackground");
        Frames(30);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.InRange(Find("Test_MoveBackground").transform.position.x, -6.01f, -5.99f);

        Start("AzureBlobTest");
        Assert.True(Shows("Window_DebugMessages/Text: AzureBlobTest"));
        Assert.True(RunUntil(() => { Thread.Sleep(10); return Shows("Could not contact Azure"); }, 1500));
    }
}
