// Stand-in for the battle scene's data that is not here: GameHandler's containers (walls, map areas, specials, map camera), its soldier and building prefabs with their scripts (the gates with their bodies), its MapAreas reference (the MapAreas/Camera child), the wall mesh maker's wall container, and the shield combo's body.
using System;
using UnityEngine;

namespace Host
{
    public static class BattleScene
    {
        // Prefab fields whose script is not named after the field: the soldiers of each side.
        private static readonly string[,] soldierPrefabs = new string[,]
        {
            { "m_pfEnemy_Minion", "Enemy", "Minion" },
            { "m_pfEnemy_Shielder", "Enemy", "Shielder" },
            { "m_pfEnemy_Arrow", "Enemy_Arrow", "Arrow" },
            { "m_pfFriendly_Minion", "Friendly", "FMinion" },
            { "m_pfFriendly_Shielder", "Friendly", "FShielder" },
            { "m_pfFriendly_Arrow", "Friendly_Arrow", "FArrow" },
        };

        public static void Apply(MonoBehaviour mb)
        {
            // The wall mesh maker takes the walls BuildMap moved into GameHandler's container.
            Generic_Mesh_Walls meshWalls = mb as Generic_Mesh_Walls;
            if (meshWalls != null) meshWalls.wallContainer = UnityEngine.Object.FindObjectOfType<GameHandler>().transform.Find("WallContainer");
            SpriteHolder spriteHolder = mb as SpriteHolder;
            if (spriteHolder != null)
            {
                // The shield combo's body, which stops the enemies' arrows and rocks (layer 14), its size the shield's scale.
                GameObject body = new GameObject("Body", true, false);
                body.transform.SetParent(spriteHolder.t_pfCombo_Shield, false);
                body.layer = 14;
                body.AddComponent<CircleCollider2D>().radius = 1f;
            }
            GameHandler gameHandler = mb as GameHandler;
            if (gameHandler == null) return;
            for (int i = 0; i < soldierPrefabs.GetLength(0); i++)
            {
                Unit unit = (Unit)Prefab(gameHandler, soldierPrefabs[i, 0], Type.GetType(soldierPrefabs[i, 1]));
                unit.type = (Unit.Type)Enum.Parse(typeof(Unit.Type), soldierPrefabs[i, 2]);
            }
            // The buildings' prefabs carry the script of their name; the gates share one.
            foreach (string building in new string[] { "Spawner", "OutpostTent", "Mine", "Turret", "Resources", "MiniTurret", "ExtraCapturePointTurret", "Convoy" })
            {
                Prefab(gameHandler, "m_pfBuilding_" + building, Type.GetType("Building_" + building));
            }
            // A gate's body closes its gap in the castle's wall (BattleMaps): an obstacle as wide as the gap.
            string[] gates = new string[] { "Gate_L", "Gate_R", "Gate_Double" };
            for (int i = 0; i < gates.Length; i++)
            {
                Building_Gate gate = (Building_Gate)Prefab(gameHandler, "m_pfBuilding_" + gates[i], typeof(Building_Gate));
                gate.gateType = (Building_Gate.GateType)i;
                gate.gameObject.layer = 8;
                gate.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(i == 2 ? 80f : 40f, 10f);
            }
            // The scene's containers that BuildMap fills from the map, and its map camera.
            Container(gameHandler.transform, "WallContainer");
            Container(gameHandler.transform, "Specials");
            Container(gameHandler.transform, "CameraMapRender").gameObject.AddComponent<Camera>();
            gameHandler.mapAreas = Container(Container(gameHandler.transform, "MapAreas"), "Camera").gameObject.AddComponent<MapAreas>();
        }

        private static Transform Container(Transform parent, string name)
        {
            GameObject container = new GameObject(name);
            container.transform.SetParent(parent, false);
            return container.transform;
        }

        // A prefab asset holding the script, set on the GameHandler field of that name.
        private static Component Prefab(GameHandler gameHandler, string field, Type script)
        {
            GameObject asset = new GameObject(field.Substring(2), true, true);
            Component component = asset.AddComponent(script);
            typeof(GameHandler).GetField(field).SetValue(gameHandler, asset.transform);
            return component;
        }
    }
}
