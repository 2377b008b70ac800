// Stand-in for the battle map prefabs that are not here (Maps/pfMap_<NodeMap>): the plainest layout of markers, areas and specials that lets each battle run.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    // Every map is a field of 800 x 600 around the origin (the convoy's 1000 x 1000, as its attackers come from a ring
    // of 450), attackers in the south and defenders in the north, with roam points spread over it. Capture point maps
    // (Village, Outpost, Nodes_N_M) have their points across the middle, each linked to the attackers and to its
    // neighbours. Walls close it on its four sides. The castle is a column of walls crossed by its gates: outer city, inner city (Castle_1), courtyard,
    // throne room; the gates' bodies (BattleScene) close the walls' gaps. The multiplayer Defense maps are a field of 900 x 900 around the players' camp at (0, 400), where
    // GameHandlerLogic_Multiplayer_Defense puts the tents and rings it with the waves' spawn points; their units roam
    // a ring around the camp.
    public static class BattleMaps
    {
        private const string PREFIX = "Maps/pfMap_";

        public static void Apply(string path, Transform map)
        {
            if (!path.StartsWith(PREFIX)) return;
            string nodeMap = path.Substring(PREFIX.Length);
            if (nodeMap.StartsWith("Challenge_"))
            {
                AddChallenge(nodeMap, map);
                return;
            }
            bool isConvoy = nodeMap.StartsWith("Convoy");
            bool isCastle = nodeMap.StartsWith("Castle");
            bool isDefense = nodeMap.StartsWith("Multiplayer_Defense");
            Vector3 center = isDefense ? new Vector3(0f, 400f) : Vector3.zero;
            float halfWidth = isConvoy ? 500f : isDefense ? 450f : 400f;
            float halfHeight = isConvoy ? 500f : isDefense ? 450f : 300f;

            Transform info = Child(map, "Info", Vector3.zero);
            Child(info, "MapAreas_Min", center - new Vector3(halfWidth, halfHeight));
            Child(info, "MapAreas_Max", center + new Vector3(halfWidth, halfHeight));
            if (isDefense)
            {
                Child(info, "HQ_Attacker", center);
                Child(info, "HQ_Defender", center + new Vector3(0f, -350f));
                Child(info, "AttackerStart", center);
                Child(info, "DefenderStart", center);
            }
            else if (isConvoy)
            {
                // The convoy waits in the middle; its attackers close in from all sides.
                Child(info, "HQ_Attacker", Vector3.zero);
                Child(info, "HQ_Defender", Vector3.zero);
                Child(info, "AttackerStart", new Vector3(0f, -300f));
                Child(info, "DefenderStart", new Vector3(0f, 40f));
            }
            else
            {
                Child(info, "HQ_Attacker", new Vector3(0f, -250f));
                Child(info, "HQ_Defender", new Vector3(0f, 250f));
                Child(info, "AttackerStart", new Vector3(0f, -220f));
                Child(info, "DefenderStart", new Vector3(0f, 220f));
            }

            Transform capturePoints = Child(info, "CapturePoints", Vector3.zero);
            int pointCount = GetCapturePointCount(nodeMap);
            for (int i = 0; i < pointCount; i++)
            {
                float x = pointCount == 1 ? 0f : -250f + 500f * i / (pointCount - 1);
                Transform point = Child(capturePoints, "CapturePoint_" + i, new Vector3(x, 60f));
                CapturePoint_Info capturePointInfo = point.gameObject.AddComponent<CapturePoint_Info>();
                capturePointInfo.Name = "CapturePoint_" + i;
                capturePointInfo.links = "HA" + (i > 0 ? ",CapturePoint_" + (i - 1) : "") + (i < pointCount - 1 ? ",CapturePoint_" + (i + 1) : "");
            }

            // Walls close the field on its four sides: wall sprites with their obstacle colliders.
            Transform wallContainer = Child(map, "WallContainer", Vector3.zero);
            Wall(wallContainer, center + new Vector3(0f, halfHeight), new Vector2(2f * halfWidth, WALL_THICKNESS));
            Wall(wallContainer, center + new Vector3(0f, -halfHeight), new Vector2(2f * halfWidth, WALL_THICKNESS));
            Wall(wallContainer, center + new Vector3(-halfWidth, 0f), new Vector2(WALL_THICKNESS, 2f * halfHeight));
            Wall(wallContainer, center + new Vector3(halfWidth, 0f), new Vector2(WALL_THICKNESS, 2f * halfHeight));

            Transform mapAreas = Child(map, "MapAreas", Vector3.zero);
            List<Vector3> roamPositions = new List<Vector3>();
            // A castle's are before its outer wall, where the attackers gather.
            float roamTop = isCastle ? -150f : halfHeight;
            for (float x = -halfWidth + 100f; x < halfWidth && !isDefense; x += 150f)
            {
                for (float y = -halfHeight + 100f; y < roamTop; y += 150f)
                {
                    roamPositions.Add(new Vector3(x, y));
                }
            }
            for (int i = 0; i < 8 && isDefense; i++)
            {
                roamPositions.Add(center + Quaternion.Euler(0f, 0f, 45f * i) * new Vector3(120f, 0f));
            }
            Area(mapAreas, "RoamPositions", roamPositions.ToArray());

            Transform specials = Child(map, "Specials", Vector3.zero);
            if (isConvoy)
            {
                Child(specials, "Convoy_1", new Vector3(-25f, 0f));
                Child(specials, "Convoy_2", new Vector3(25f, 0f));
            }
            if (isCastle) AddCastle(nodeMap, mapAreas, specials, map.Find("WallContainer"));
        }

        // Nodes_3_1 has 3 points; the villages and outposts 2; the open field, convoy and castle none.
        private static int GetCapturePointCount(string nodeMap)
        {
            if (nodeMap.StartsWith("Nodes_")) return int.Parse(nodeMap.Substring(6, 1));
            if (nodeMap.StartsWith("Village") || nodeMap.StartsWith("Outpost")) return 2;
            return 0;
        }

        private static void AddCastle(string nodeMap, Transform mapAreas, Transform specials, Transform walls)
        {
            bool hasInnerCity = nodeMap == "Castle_1";
            // Gate rows from south to north, each in a wall across the map with a gap of 80 that its gates close, and the
            // ground between them.
            Child(specials, "Gate_11", new Vector3(-20f, -150f));
            Child(specials, "Gate_12", new Vector3(20f, -150f));
            CastleWall(walls, -150f);
            if (hasInnerCity)
            {
                Child(specials, "Gate_21", new Vector3(-20f, -30f));
                Child(specials, "Gate_22", new Vector3(20f, -30f));
                CastleWall(walls, -30f);
            }
            Child(specials, "Gate_31", new Vector3(0f, 90f));
            CastleWall(walls, 90f);
            Child(specials, "Throne", new Vector3(0f, 250f));
            Child(specials, "Shields", Vector3.zero);
            Child(specials, "CastleSidePassages", Vector3.zero);
            Child(specials, "PlayerWallPathBlockers", Vector3.zero);
            foreach (string passage in new string[] { "ThroneRoom-Courtyard", "Courtyard-ThroneRoom", "Courtyard-InnerCastle", "InnerCastle-Courtyard", "InnerCastle-OuterCastle", "OuterCastle-InnerCastle" })
            {
                Child(specials, "SidePasage_" + passage, Vector3.zero);
            }

            Area(mapAreas, "OuterCityAttack", new Vector3(-30f, -180f), new Vector3(30f, -180f), new Vector3(0f, -190f));
            Area(mapAreas, "OuterCity", new Vector3(-150f, -100f), new Vector3(150f, -100f), new Vector3(0f, -80f));
            Area(mapAreas, "DefenderSpawnOuterCity", new Vector3(-100f, -90f), new Vector3(100f, -90f));
            if (hasInnerCity)
            {
                Area(mapAreas, "InnerCityAttack", new Vector3(-30f, -60f), new Vector3(30f, -60f));
                Area(mapAreas, "InnerCity", new Vector3(-150f, 30f), new Vector3(150f, 30f), new Vector3(0f, 20f));
                Area(mapAreas, "DefenderSpawnInnerCity", new Vector3(-100f, 40f), new Vector3(100f, 40f));
            }
            Area(mapAreas, "CourtyardAttack", new Vector3(-30f, 60f), new Vector3(30f, 60f));
            Area(mapAreas, "Courtyard", new Vector3(-150f, 150f), new Vector3(150f, 150f), new Vector3(0f, 140f));
            Area(mapAreas, "DefenderSpawnCourtyard", new Vector3(-100f, 160f), new Vector3(100f, 160f));
            Area(mapAreas, "ThroneRoomAttack", new Vector3(-30f, 220f), new Vector3(30f, 220f));
        }

        // The challenges have no capture points or buildings; the player starts where the logic fights. ArcherSurround
        // and SuperSelf ring the player at the middle of the field. Bleeding's four camps stand in the corners of a wide
        // field (Specials Firepit_1 to 4, each with its roam points around it), and the wilderness roams over all of it,
        // so some of its points are always more than 400 from the player. ProvideSupport's convoy walks the stops its
        // logic names, from (-265, -110) to (720, 680), and its waves come from as far as (-360, 275) and (900, 969).
        private static void AddChallenge(string nodeMap, Transform map)
        {
            Vector3 min = new Vector3(-400f, -300f);
            Vector3 max = new Vector3(400f, 300f);
            Vector3 start = Vector3.zero;
            if (nodeMap == "Challenge_Bleeding")
            {
                min = new Vector3(-900f, -700f);
                max = new Vector3(900f, 700f);
            }
            if (nodeMap == "Challenge_ProvideSupport")
            {
                min = new Vector3(-450f, -350f);
                max = new Vector3(1000f, 1050f);
                start = new Vector3(-265f, -50f);
            }
            Transform info = Child(map, "Info", Vector3.zero);
            Child(info, "MapAreas_Min", min);
            Child(info, "MapAreas_Max", max);
            Child(info, "HQ_Attacker", new Vector3(0f, min.y + 50f));
            Child(info, "HQ_Defender", new Vector3(0f, max.y - 50f));
            Child(info, "AttackerStart", start);
            Child(info, "DefenderStart", start);
            // Walls close the field, as on the other maps.
            Transform wallContainer = Child(map, "WallContainer", Vector3.zero);
            Vector3 center = (min + max) / 2f;
            Vector3 size = max - min;
            Wall(wallContainer, new Vector3(center.x, max.y), new Vector2(size.x, WALL_THICKNESS));
            Wall(wallContainer, new Vector3(center.x, min.y), new Vector2(size.x, WALL_THICKNESS));
            Wall(wallContainer, new Vector3(min.x, center.y), new Vector2(WALL_THICKNESS, size.y));
            Wall(wallContainer, new Vector3(max.x, center.y), new Vector2(WALL_THICKNESS, size.y));
            Transform specials = Child(map, "Specials", Vector3.zero);

            Transform mapAreas = Child(map, "MapAreas", Vector3.zero);
            List<Vector3> roamPositions = new List<Vector3>();
            for (float x = min.x + 100f; x < max.x; x += 300f)
            {
                for (float y = min.y + 100f; y < max.y; y += 300f)
                {
                    roamPositions.Add(new Vector3(x, y));
                }
            }
            Area(mapAreas, "RoamPositions", roamPositions.ToArray());
            if (nodeMap == "Challenge_Bleeding")
            {
                Area(mapAreas, "Wilderness_RoamPositions", roamPositions.ToArray());
                Child(specials, "Wilderness", Vector3.zero);
                Vector3[] firepits = { new Vector3(-550f, 400f), new Vector3(550f, 400f), new Vector3(-550f, -400f), new Vector3(550f, -400f) };
                for (int i = 0; i < firepits.Length; i++)
                {
                    Child(specials, "Firepit_" + (i + 1), firepits[i]);
                    Area(mapAreas, "Firepit_" + (i + 1) + "_RoamPositions", firepits[i] + new Vector3(-60f, 0f), firepits[i] + new Vector3(60f, 0f), firepits[i] + new Vector3(0f, -60f), firepits[i] + new Vector3(0f, 60f));
                }
            }
        }

        // A wall sprite is 1.94 x 8.195 units at scale 1 (as Generic_Mesh_Walls measures it); it stands on the
        // obstacle layer.
        private const float WALL_THICKNESS = 8.195f;
        private static readonly Vector2 WALL_SPRITE_SIZE = new Vector2(1.94f, 8.195f);

        private static void Wall(Transform wallContainer, Vector3 position, Vector2 size)
        {
            Transform wall = Child(wallContainer, "Wall", position);
            wall.localScale = new Vector3(size.x / WALL_SPRITE_SIZE.x, size.y / WALL_SPRITE_SIZE.y, 1f);
            wall.gameObject.layer = 8;
            wall.gameObject.AddComponent<SpriteRenderer>();
            wall.gameObject.AddComponent<BoxCollider2D>().size = WALL_SPRITE_SIZE;
        }

        // Two pieces from the map's sides to the gap of 80 around x 0.
        private static void CastleWall(Transform wallContainer, float y)
        {
            Wall(wallContainer, new Vector3(-220f, y), new Vector2(360f, WALL_THICKNESS));
            Wall(wallContainer, new Vector3(220f, y), new Vector2(360f, WALL_THICKNESS));
        }

        private static void Area(Transform mapAreas, string name, params Vector3[] positions)
        {
            Transform area = Child(mapAreas, name, Vector3.zero);
            foreach (Vector3 position in positions)
            {
                Child(area, "Point", position);
            }
        }

        private static Transform Child(Transform parent, string name, Vector3 localPosition)
        {
            GameObject child = new GameObject(name, true, false);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = localPosition;
            return child.transform;
        }
    }
}
