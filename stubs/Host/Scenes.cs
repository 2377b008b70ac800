// Stand-in for the game's scenes, which are not here: for each scene the files load, its root scripts in the order their Awake needs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public const string Boot = "Intro";

        private static readonly Dictionary<string, Type[]> table = new Dictionary<string, Type[]>
        {
            { "Intro", new Type[] { typeof(Dont_Destroy_Creator), typeof(SteamManager), typeof(SpriteHolder), typeof(CalneVelIntro), typeof(Loader_Callback) } },
            { "ControllerRecommended", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(ControllerRecommendedHandler), typeof(Loader_Callback) } },
            { "ChooseLanguage", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(Window_MultipleChoice), typeof(ChooseLanguageScene), typeof(Loader_Callback) } },
            { "MainMenu", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(MainMenuHandler), typeof(Window_QuestionDialog), typeof(Window_PressAnyButton), typeof(Window_MainMenu), typeof(Window_Play), typeof(Window_GameMode), typeof(Window_LoadGame), typeof(Window_Options), typeof(Window_RebindKey), typeof(Window_GamepadKeyboard), typeof(Window_ReviewMessage), typeof(Window_WorkshopShowcase), typeof(CalneVelWidget), typeof(EndlessNewsletter), typeof(Window_LoadingMessages), typeof(Loader_Callback) } },
            { "NewGameSettings", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(Window_InfoDialog), typeof(NewGameSettings), typeof(Loader_Callback) } },
            { "EditGameSettings", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(Window_InfoDialog), typeof(EditGameSettings), typeof(Loader_Callback) } },
            { "Overmap", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(UICanvas), typeof(Window_Handler), typeof(OvermapSceneHandler), typeof(OvermapHandler), typeof(Window_QuestionDialog), typeof(Window_InfoDialog), typeof(Window_Message), typeof(Window_Options), typeof(Window_LoadFailed), typeof(Window_SteamFailed), typeof(Window_OvermapFeed), typeof(Window_FlashRegionTaken), typeof(Window_Victory), typeof(Window_NodeInfo), typeof(Window_BuildingInfo), typeof(Window_MultipleActions), typeof(Window_RecruitHero), typeof(Window_HeroOrders), typeof(Window_PlayerUpgrades_2), typeof(Window_OvermapBuilding), typeof(Window_OvermapMenu), typeof(Window_GamepadKeyboard), typeof(Window_CharacterCreator), typeof(Window_EditCharacterCreator), typeof(OvermapWindow_Battle), typeof(OvermapWindow_Info), typeof(OvermapWindow_TwitchUsed), typeof(Loader_Callback) } },
            { "GameScene", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(UICanvas), typeof(Window_Handler), typeof(AstarPath), typeof(Player), typeof(Window_FadeToBlack), typeof(Window_HeroInfoList), typeof(GameHandler), typeof(Generic_Mesh_Walls), typeof(Window_QuestionDialog), typeof(Window_InfoDialog), typeof(Window_GamepadKeyboard), typeof(Window_LoadingMessages), typeof(Window_Info), typeof(Window_Message), typeof(Window_Tutorial), typeof(Window_Options), typeof(Window_RebindKey), typeof(Window_GameMenu), typeof(Window_HitCounter), typeof(Window_Combo), typeof(Window_Combo_Refresh), typeof(Window_Combo_SuperSelf), typeof(Window_ObjectiveArrow), typeof(Window_Confetti), typeof(Window_TwitchVotes), typeof(Window_TwitchScreamer), typeof(Window_Map), typeof(Window_Minimap), typeof(Window_Reinforcements), typeof(Window_HeroIntro), typeof(Window_MapResults), typeof(Window_SecondChance), typeof(Window_Upgrades), typeof(GameSceneOvermapCamera), typeof(OvermapHandler), typeof(Window_Challenge_ArcherSurround_Intro), typeof(Window_Challenge_ArcherSurround_Info), typeof(Window_Challenge_ArcherSurround_GameOver), typeof(Window_Challenge_Bleeding_Intro), typeof(Window_Challenge_Bleeding_Info), typeof(Window_Challenge_Bleeding_GameOver), typeof(Window_Challenge_ProvideSupport_Intro), typeof(Window_Challenge_ProvideSupport_Info), typeof(Window_Challenge_ProvideSupport_GameOver), typeof(Window_Challenge_SuperSelf_Intro), typeof(Window_Challenge_SuperSelf_Info), typeof(Window_Challenge_SuperSelf_GameOver), typeof(Window_Multiplayer_Defense), typeof(Window_Multiplayer_Defense_Info), typeof(Window_Multiplayer_Defense_Upgrades), typeof(Window_Multiplayer_Defense_Chat), typeof(Window_Multiplayer_Defense_ChatMenu), typeof(Window_Multiplayer_Defense_GameOver), typeof(Loader_Callback) } },
            { "Challenges", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(Window_LoadingMessages), typeof(ChallengesScene), typeof(ChallengesScene_Challenge), typeof(ChallengesScene_AutoSubWorkshop), typeof(Loader_Callback) } },
            { "Multiplayer", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(UnityEngine.Networking.NetworkManager), typeof(MultiplayerScene), typeof(MultiplayerScene_Menu_CreateGame), typeof(MultiplayerScene_Menu_JoinGame), typeof(MultiplayerScene_Menu_Lobby), typeof(Window_QuestionDialog), typeof(Window_InfoDialog), typeof(Window_MultipleChoice), typeof(Window_GamepadKeyboard), typeof(Window_LoadingMessages), typeof(Loader_Callback) } },
            { "Workshop", new Type[] { typeof(Dont_Destroy_Creator), typeof(SpriteHolder), typeof(Window_InfoDialog), typeof(Window_MultipleChoice), typeof(Window_GamepadKeyboard), typeof(WorkshopScene), typeof(WorkshopScene_WorkshopResult), typeof(Loader_Callback) } },
            // The development scenes, each named after its script.
            { "CameraSaveFrames", new Type[] { typeof(CameraSaveFrames) } },
            { "Test_Pathfinder", new Type[] { typeof(AstarPath), typeof(Test_Pathfinder) } },
            { "Test_MoveBackground", new Type[] { typeof(Test_MoveBackground) } },
            { "TestAddGrassTile", new Type[] { typeof(TestAddGrassTile) } },
            { "TestAddGrassSprites", new Type[] { typeof(TestAddGrassSprites) } },
            { "TestAddGrassIsometricTiles", new Type[] { typeof(TestAddGrassIsometricTiles) } },
            { "AzureBlobTest", new Type[] { typeof(Dont_Destroy_Creator), typeof(Window_DebugMessages) } },
            { "NRVOCoreSimulator", new Type[] { typeof(NRVOCoreSimulator) } },
            { "SRVOCoreSimulator", new Type[] { typeof(SRVOCoreSimulator) } },
        };

        // What a scene holds beyond its scripts: CameraSaveFrames' inspector time (one second of frames), AzureBlobTest,
        // a plain class that is made once Dont_Destroy_Creator.instance exists, and GameScene's medal countdowns.
        private static readonly Dictionary<string, Action> setups = new Dictionary<string, Action>
        {
            { "CameraSaveFrames", () => UnityEngine.Object.FindObjectOfType<CameraSaveFrames>().timerMax = 1f },
            { "AzureBlobTest", () => new AzureBlobTest() },
            // The RVO experiments: the simulator's inspector values, and four controllers whose paths cross.
            { "NRVOCoreSimulator", () => {
                UnityEngine.Object.FindObjectOfType<NRVOCoreSimulator>().desiredFrameRate = 20;
                foreach (NRVOController controller in Crossing<NRVOController>())
                {
                    controller.radius = 1;
                    controller.neighbourDistance = 10;
                    controller.agentTimeHorizon = 2;
                }
            } },
            { "SRVOCoreSimulator", () => {
                SRVOCoreSimulator simulator = UnityEngine.Object.FindObjectOfType<SRVOCoreSimulator>();
                simulator.desiredFrameRate = 20;
                simulator.textureWidth = 100;
                simulator.textureSize = 20;
                simulator.densityWidth = 20;
                simulator.densitySize = 20;
                simulator.densityScale = 1;
                simulator.mat = new Material(Shader.Find("Unlit/Texture"));
                foreach (SRVOController controller in Crossing<SRVOController>())
                {
                    controller.radius = 1;
                    controller.neighbourDistance = 10;
                    controller.agentTimeHorizon = 2;
                }
            } },
            // The challenges' medal countdowns: one panel per challenge, found by its object's name.
            { "GameScene", () => {
                foreach (string challenge in new string[] { "ArcherSurround", "Bleeding", "ProvideSupport" })
                    new GameObject("Window_Challenge_" + challenge + "_MedalCountdown", false, true).AddComponent<Window_Challenge_MedalCountdown>();
            } },
        };

        // Four objects around (10, 10), 8 units out, each facing across it a little off its centre. They are plain
        // objects, not scene blanks, so that GetComponent finds no RVOController on them and the agents move them.
        private static List<T> Crossing<T>() where T : MonoBehaviour
        {
            List<T> controllers = new List<T>();
            foreach (Vector3 direction in new Vector3[] { Vector3.right, Vector3.forward, -Vector3.right, -Vector3.forward })
            {
                GameObject go = new GameObject(typeof(T).Name);
                go.transform.position = new Vector3(10, 0, 10) - direction * 8 + Vector3.Cross(Vector3.up, direction) * 0.3f;
                go.transform.rotation = Quaternion.LookRotation(direction);
                controllers.Add(go.AddComponent<T>());
            }
            return controllers;
        }

        // Scripts that the code places under a parent: UICanvas finds the UI camera as its sibling.
        private static readonly Dictionary<Type, string> parents = new Dictionary<Type, string>
        {
            { typeof(UICanvas), "UI" },
        };

        // Inspector arrays that the code indexes, with the length the code reads from them.
        static Scenes()
        {
            // A key click is picked at random from the array, so it needs at least one clip.
            Placeholders.ArrayLengths["CalneVelIntro.keySounds"] = 1;
            // The results' confetti takes its colours at random from the array.
            Placeholders.ArrayLengths["Window_Confetti.colors"] = 1;
            // Overmap.BuildOvermap_Regions reads one region entry for each region it builds: 9 on Alpha (regions
            // 0 to 8), 33 on Large (0 to 32), 1 on Empty.
            Placeholders.ArrayLengths["SpriteHolder.map_Alpha_MapRegionInfoArr"] = 9;
            Placeholders.ArrayLengths["SpriteHolder.map_Large_MapRegionInfoArr"] = 33;
            Placeholders.ArrayLengths["SpriteHolder.map_Empty_MapRegionInfoArr"] = 1;
            // The grass scripts pick a random sprite from their list, so it needs at least one.
            Placeholders.ArrayLengths["TestAddGrassSprites.grassSprites"] = 1;
            Placeholders.ArrayLengths["TestAddGrassIsometricTiles.grassSprites"] = 1;
            // The overmap's maps go on SpriteHolder's map prefabs in every scene, as Overmap.Init and Load read them.
            Placeholders.SceneData = OvermapMap.Apply;
            // The battle scene's containers and prefabs, and the battle maps Resources.Load hands out.
            Placeholders.SceneData += BattleScene.Apply;
            Placeholders.ResourceData = BattleMaps.Apply;
        }

        // Each root script gets one object named after it; those objects stand for the missing scene data.
        public static bool Build(string scene)
        {
            Type[] roots;
            if (!table.TryGetValue(scene, out roots)) return false;
            EngineLoop.BuildScene(roots, parents);
            Action setup;
            if (setups.TryGetValue(scene, out setup)) setup();
            return true;
        }
    }
}
