using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

// The development scenes, each started by its name, run their scripts.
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

    // In each RVO experiment four agents cross (10, 10) from four sides; each keeps clear of the others
    // (their radius is 1) and goes on past the centre.
    [Fact]
    public void TheRvoExperimentsStepTheirAgentsPastOneAnother()
    {
        if (RunFresh()) return;
        ListenForExceptions();
        foreach (string scene in new[] { "NRVOCoreSimulator", "SRVOCoreSimulator" })
        {
            Start(scene);
            Frames(1);
            List<Transform> agents = Object.FindObjectsOfType<MonoBehaviour>().Where(c => c is NRVOController || c is SRVOController).Select(c => c.transform).ToList();
            List<Vector3> starts = agents.Select(t => t.position).ToList();
            float closest = float.MaxValue;
            for (int frame = 0; frame < 300; frame++)
            {
                Frames(1);
                foreach (Transform a in agents)
                    foreach (Transform b in agents)
                        if (a != b) closest = Mathf.Min(closest, Vector2.Distance(new Vector2(a.position.x, a.position.z), new Vector2(b.position.x, b.position.z)));
            }
            Assert.True(closest > 1.8f, scene + " " + closest);
            for (int i = 0; i < agents.Count; i++)
            {
                Vector3 centre = new Vector3(10, 0, 10);
                Assert.True(Vector3.Dot(agents[i].position - centre, centre - starts[i]) > 20f, scene + " " + agents[i].position);
            }
        }

        // Set below their wanted speed of 2, the controllers' maximum speed holds each agent's velocity.
        Start("NRVOCoreSimulator");
        foreach (NRVOController controller in Object.FindObjectsOfType<NRVOController>()) controller.maxSpeed = 1;
        for (int frame = 0; frame < 100; frame++)
        {
            Frames(1);
            foreach (NRVOAgent agent in Object.FindObjectOfType<NRVOCoreSimulator>().agents) Assert.True(agent.velocity.magnitude <= 1.001f, "" + agent.velocity);
        }
        NoExceptions();
    }
}
