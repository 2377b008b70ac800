// Stand-in for the overmap's scene data that is not here (the Large and Empty maps' nodes, region areas, roam points and colour areas on SpriteHolder's map prefabs): the plainest layout that lets the overmap run.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    // Laid on every SpriteHolder the host builds, before its Awake (Overmap.Init and Load read it in the Overmap,
    // Multiplayer and Challenges scenes). Large: 33 square regions, each with a castle (40 soldiers, three knights to
    // hire) and two roam points; region 0 (x 600-900, y 0-200) holds the hideout and the player's start where
    // Overmap.Init puts them, and the village the campaign's tutorial has the player attack first. Empty: its one
    // region, where the player stands, with a castle (Region reads one in every region). Outside the squares the
    // colour areas are black, so the pathfinding grid closes it.
    public static class OvermapMap
    {
        // A new campaign starts with every castle and node the enemy's; these regions' start as the player's.
        public static readonly HashSet<int> PlayerRegions = new HashSet<int>();
        // The garrison of each enemy castle (its soldier maximum, which it starts with).
        public static int EnemyCastleSoldiers = 40;

        private const int REGION_COUNT = 33;
        private const float UNITS_PER_PIXEL = .7f;

        public static void Apply(MonoBehaviour mb)
        {
            SpriteHolder spriteHolder = mb as SpriteHolder;
            if (spriteHolder == null) return;
            if (Region.regionColors == null) Region.Init_RegionColors();
            Transform nodes = spriteHolder.t_pfOvermap_Map_Large.Find("Nodes");
            for (int i = 0; i < REGION_COUNT; i++)
            {
                bool isEnemy = !PlayerRegions.Contains(i);
                AddRegion(spriteHolder.map_Large_MapRegionInfoArr, i, spriteHolder.tex_RegionsColorAreas_Large, spriteHolder.t_pfOvermap_Map_Large_MapAreas, GetRegionRect(i), GetRoamPositions(i));
                // Region 0's castle keeps four roamers, which GameState.TutorialComplete moves.
                AddNode(nodes, "Castle_" + i, GetCastlePosition(i), NodeInfo(OvermapNode.Type.Castle, isEnemy, isEnemy ? EnemyCastleSoldiers : 40, i == 0 ? 4 : 1));
                if (i == 0) AddNode(nodes, "Village_0", new Vector2(744.5f, 110f), NodeInfo(OvermapNode.Type.Village, isEnemy, 20, 0));
            }
            // The Empty map's castle has no soldiers or roamers: the challenges fight elsewhere.
            AddRegion(spriteHolder.map_Empty_MapRegionInfoArr, 0, spriteHolder.tex_RegionsColorAreas_Empty, spriteHolder.t_pfOvermap_Map_Empty_MapAreas, new Rect(0f, 0f, 140f, 140f), new List<Vector2>());
            AddNode(spriteHolder.t_pfOvermap_Map_Empty.Find("Nodes"), "Castle_0", new Vector2(70f, 70f), NodeInfo(OvermapNode.Type.Castle, true, 0, 0));
        }

        private static Rect GetRegionRect(int i)
        {
            if (i == 0) return new Rect(600f, 0f, 300f, 200f);
            return new Rect(150f * ((i - 1) % 8), 200f + 150f * ((i - 1) / 8), 150f, 150f);
        }

        private static Vector2 GetCastlePosition(int i)
        {
            if (i == 0) return new Vector2(850f, 150f);
            return GetRegionRect(i).center;
        }

        private static List<Vector2> GetRoamPositions(int i)
        {
            // Regions 1 and 2 roam along their shared border, so their roamers meet.
            if (i == 0) return new List<Vector2>() { new Vector2(850f, 170f), new Vector2(870f, 120f) };
            if (i == 1) return new List<Vector2>() { new Vector2(135f, 260f), new Vector2(140f, 290f) };
            if (i == 2) return new List<Vector2>() { new Vector2(165f, 270f), new Vector2(160f, 290f) };
            Vector2 center = GetRegionRect(i).center;
            return new List<Vector2>() { center + new Vector2(-30f, 20f), center + new Vector2(30f, -20f) };
        }

        // The region's area (red where it is, as Region reads it), its colour on the map's colour areas and its roam
        // points.
        private static void AddRegion(SpriteHolder.MapRegionInfo[] regionInfoArr, int i, Texture2D colorAreas, Transform mapAreas, Rect rect, List<Vector2> roamPositions)
        {
            int pixelX = Mathf.RoundToInt(rect.x / UNITS_PER_PIXEL);
            int pixelY = Mathf.RoundToInt(rect.y / UNITS_PER_PIXEL);
            int pixelWidth = Mathf.RoundToInt(rect.width / UNITS_PER_PIXEL);
            int pixelHeight = Mathf.RoundToInt(rect.height / UNITS_PER_PIXEL);
            Color[] area = new Color[pixelWidth * pixelHeight];
            Color[] color = new Color[area.Length];
            for (int p = 0; p < area.Length; p++)
            {
                area[p] = new Color(1f, 0f, 0f, 1f);
                color[p] = Region.regionColors[i];
            }
            regionInfoArr[i].regionArea = new Texture2D(pixelWidth, pixelHeight);
            regionInfoArr[i].regionArea.SetPixels(area);
            regionInfoArr[i].regionAreaPixelsOrigin = new Vector2(pixelX, pixelY);
            colorAreas.SetPixels(pixelX, pixelY, pixelWidth, pixelHeight, color);

            Transform points = new GameObject("Region_" + i + "_RoamPositions").transform;
            points.SetParent(mapAreas, false);
            foreach (Vector2 position in roamPositions)
            {
                Transform point = new GameObject("Point").transform;
                point.SetParent(points, false);
                point.position = position;
            }
        }

        private static void AddNode(Transform nodes, string name, Vector2 position, OvermapNode_Info info)
        {
            GameObject node = new GameObject(name);
            node.transform.SetParent(nodes, false);
            node.transform.position = position;
            node.AddComponent<OvermapNode_InfoHolder>().overmapNodeInfo = info;
        }

        private static OvermapNode_Info NodeInfo(OvermapNode.Type type, bool isEnemy, int soldiers, int roamers)
        {
            OvermapNode_Info info = new OvermapNode_Info();
            info.type = type;
            info.nodeMap = type == OvermapNode.Type.Castle ? OvermapNode.NodeMap.Castle_1 : OvermapNode.NodeMap.Village_1;
            info.environment = OvermapNode.Environment.Grass;
            info.goldAmount = 50;
            info.goldAmountMin = 0;
            info.armySoldierAmountMin = soldiers / 4;
            info.isEnemy = isEnemy;
            info.maxRoamerAmount = roamers;
            info.goldAmountMax = new OvermapNode_Info.UpgradeInfoInt { _0 = 100, _1 = 150, _2 = 200, _3 = 250 };
            info.armySoldierAmountMax = new OvermapNode_Info.UpgradeInfoInt { _0 = soldiers, _1 = soldiers + 10, _2 = soldiers + 20, _3 = soldiers + 30 };
            info.difficulty = new OvermapNode_Info.UpgradeInfoInt { _0 = 0, _1 = 1, _2 = 2, _3 = 3 };
            info.goldGenerateTimerMax = new OvermapNode_Info.UpgradeInfoFloat { _0 = 2f, _1 = 1.75f, _2 = 1.5f, _3 = 1.25f };
            info.soldierSpawnTimerMax = new OvermapNode_Info.UpgradeInfoFloat { _0 = .5f, _1 = .4f, _2 = .3f, _3 = .2f };
            info.presetUpgradeLevel = 0;
            // A village is held by its captain, a knight of the enemy's when the village is.
            info.nodeHeroes = new OvermapNode_Info.UpgradeInfoHeroes { _All = new List<Hero_Info.Preset_Hero>() };
            if (type == OvermapNode.Type.Village) info.nodeHeroes._All.Add(Hero_Info.Preset_Hero.VillageCaptain);
            info.upgradeLevelCost = new OvermapNode_Info.UpgradeLevelCost { _0_1 = 100, _1_2 = 200, _2_3 = 300 };
            if (type == OvermapNode.Type.Castle)
            {
                // Level 1 knights, no stat bonus, 20 soldiers, at half cost (40 gold each).
                info.heroRecruitInfoData = new OvermapNode_Info.HeroRecruitInfoData
                {
                    amountMin = 3, amountMax = 4,
                    levelMin = 1, levelMax = 2,
                    costModifierMin = .5f, costModifierMax = .5f,
                    soldierAmountMin = 20, soldierAmountMax = 21,
                };
            }
            return info;
        }
    }
}
