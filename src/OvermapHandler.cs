/*
 * Builds and runs the overmap's visual layer from the model data held by Overmap. Awake
 * instantiates the chosen map prefab, the region outlines, a hidden region overlay and visuals for
 * convoys, rocks, battles and the player hero, then puts the camera on the player. Roamers,
 * buildings, nodes and non-player heroes get visuals later, once TestSpawnVisuals finds them
 * within range, and game events add or remove visuals as the model changes. Each visual kind sits
 * in a list that Update walks every frame, with a dictionary beside it where lookup by model
 * object is needed. Static wrappers let other code reach the single instance for camera zoom, hero
 * and node visuals and the A-button interaction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OvermapHandler : MonoBehaviour {

    /// <summary>
    /// Set in Awake and used by every static method here, so none of them can be called before
    /// Awake has run past its init check.
    /// </summary>
    public static OvermapHandler instance;

    /// <summary>
    /// Gates both the player visual's update and the camera follow in Update; when false, neither
    /// the player nor the camera is driven from here.
    /// </summary>
    public bool listenToInput;
    public Transform mapContainer;
    /// <summary>
    /// Single shared overlay that shows one region's lines on demand, separate from the per-region
    /// outlines in tintedRegionLinesList.
    /// </summary>
    Transform regionOverlay;

    static List<OvermapNode> nodeList;

    /// <summary>
    /// Lists and dictionaries come in pairs: Update walks the lists, and TestSpawnVisuals checks
    /// the dictionaries to see whether a model object already has a visual. Convoys, rocks and
    /// battles have only lists because their visuals are added by events or in Awake.
    /// </summary>
    List<OvermapHandler_Node> overmapHandlerNodeList;
    Dictionary<OvermapNode, OvermapHandler_Node> overmapNodeVisualDic;
    List<OvermapHandler_Roamer> overmapHandlerRoamerList;
    Dictionary<Overmap_Roamer, OvermapHandler_Roamer> overmapRoamerVisualDic;
    List<OvermapHandler_Building> overmapHandlerBuildingList;
    Dictionary<Overmap_Building, OvermapHandler_Building> overmapBuildingVisualDic;
    List<OvermapHandler_Convoy> overmapHandlerConvoyList;
    List<OvermapHandler_Rock> overmapHandlerRockList;
    List<OvermapHandler_Hero> overmapHandlerHeroList;
    Dictionary<Overmap_Hero, OvermapHandler_Hero> overmapHeroVisualDic;
    List<OvermapHandler_OvermapBattle> overmapHandlerOvermapBattleList;

    /// <summary>
    /// Visual for the player's hero, kept apart from overmapHandlerHeroList; Awake, HandleCamera
    /// and the interaction checks all read its position.
    /// </summary>
    OvermapHandler_Player overmapHandlerPlayer;

    /// <summary>
    /// When non-null, HandleCamera follows the position this returns instead of the player plus
    /// stick offset. Awake clears it, so it does not carry over from a previous load.
    /// </summary>
    public static MyUtils.DelVector3 GetCameraFollowPosition;

    Transform mainCameraTrans;
    SpriteRenderer regionColorsSprite;
    /// <summary>
    /// Value the camera's orthographic size eases toward in HandleCamera; SetZoom changes it and
    /// SetZoomReset puts it back to the default.
    /// </summary>
    float mainCameraOrthoTarget;
    float mainCameraDefaultOrthoTarget;

    /// <summary>
    /// Outline objects created by ShowTintedRegions, kept so the next call can destroy them before
    /// creating new ones.
    /// </summary>
    List<GameObject> tintedRegionLinesList;

    void Awake() {
        // Everything below reads Overmap's lists, so when Overmap has not been initialised the
        // handler does no setup at all and instance is not assigned.
        if (!Overmap.AlreadyRanInit()) return;

        instance = this;
        GetCameraFollowPosition = null;

        mainCameraTrans = Camera.main.transform;

        overmapNodeVisualDic = new Dictionary<OvermapNode, OvermapHandler_Node>();
        overmapHandlerNodeList = new List<OvermapHandler_Node>();
        overmapRoamerVisualDic = new Dictionary<Overmap_Roamer, OvermapHandler_Roamer>();
        overmapHandlerRoamerList = new List<OvermapHandler_Roamer>();
        overmapBuildingVisualDic = new Dictionary<Overmap_Building, OvermapHandler_Building>();
        overmapHandlerBuildingList = new List<OvermapHandler_Building>();
        overmapHandlerConvoyList = new List<OvermapHandler_Convoy>();
        // Convoys, rocks and battles get visuals right away, whatever their distance; roamers,
        // buildings, nodes and other heroes wait for the range check in TestSpawnVisuals.
        foreach (Overmap_Convoy overmapConvoy in Overmap.convoyList) {
            overmapHandlerConvoyList.Add(OvermapHandler_Convoy.Spawn(overmapConvoy));
        }
        overmapHandlerRockList = new List<OvermapHandler_Rock>();
        foreach (Overmap_Rock overmapRock in Overmap.rockList) {
            overmapHandlerRockList.Add(OvermapHandler_Rock.Spawn(overmapRock));
        }
        overmapHandlerHeroList = new List<OvermapHandler_Hero>();
        overmapHeroVisualDic = new Dictionary<Overmap_Hero, OvermapHandler_Hero>();
        // The player's hero gets an OvermapHandler_Player instead of a hero visual. At least one
        // hero must report IsPlayer, because the camera setup below reads overmapHandlerPlayer; if
        // several do, the last one wins.
        foreach (Overmap_Hero overmapHero in Overmap.heroList) {
            if (overmapHero.IsPlayer()) {
                overmapHandlerPlayer = OvermapHandler_Player.Spawn(overmapHero);
            }
        }
        overmapHandlerOvermapBattleList = new List<OvermapHandler_OvermapBattle>();
        foreach (Overmap_Battle overmapBattle in Overmap_Battle.instanceList) {
            overmapHandlerOvermapBattleList.Add(OvermapHandler_OvermapBattle.Spawn(overmapBattle));
        }

        // Replaces any map container set in the Inspector with a fresh copy of the prefab for the
        // current map.
        if (mapContainer != null) Destroy(mapContainer.gameObject);
        switch (Overmap.map) {
        // The default label shares the Alpha case, so any map value not listed falls back to the
        // Alpha prefab.
        default:
        case Overmap.Map.Alpha:    mapContainer = Instantiate(SpriteHolder.instance.t_pfOvermap_Map); break;
        case Overmap.Map.Large:    mapContainer = Instantiate(SpriteHolder.instance.t_pfOvermap_Map_Large); break;
        case Overmap.Map.Empty:    mapContainer = Instantiate(SpriteHolder.instance.t_pfOvermap_Map_Empty); break;
        }
        mapContainer.parent = transform;
        mapContainer.localPosition = Vector3.zero;

        // Node markers are spawned by TestSpawnVisuals, so whatever node children the prefab
        // contains are removed first.
        MyUtils.DestroyChildren(mapContainer.Find("Nodes"));

        GameObject regionGO = new GameObject("RegionOverlay", typeof(SpriteRenderer), typeof(SpriteAlphaAnimator));
        regionGO.transform.parent = mapContainer;
        regionGO.transform.localPosition = Vector3.zero;
        // Scale 70 matches the 70 overmap-units-to-pixels ratio used to place region sprites, so
        // the overlay lines up with the region outlines.
        regionGO.transform.localScale = new Vector3(70, 70);
        // Sorting order 5 draws the overlay above the region outlines, which use order 0.
        regionGO.GetComponent<SpriteRenderer>().sortingOrder = 5;
        regionGO.GetComponent<SpriteAlphaAnimator>().Setup(regionGO.GetComponent<SpriteRenderer>(), new Color(1, 1, 1, 1f), 2f);
        // Stays hidden until ShowRegionOverlay is called with a region.
        regionGO.SetActive(false);
        regionOverlay = regionGO.transform;

        mapContainer.Find("All").gameObject.SetActive(false);

        if (SceneManager.GetActiveScene().name == "GameScene") {
            mapContainer.Find("Background").gameObject.SetActive(false);
        }

        // Position camera
        Vector3 cameraGoalPosition = overmapHandlerPlayer.overmapHero.GetPosition();
        // Copies the player position but keeps the camera's own z, so only x and y jump to the
        // player and the camera stays at its depth.
        Vector3 cameraForce = cameraGoalPosition;
        cameraForce.z = mainCameraTrans.position.z;
        mainCameraTrans.position = cameraForce;

        // Default orthographic size; SetZoomReset returns to this value.
        mainCameraDefaultOrthoTarget = 150f;
        mainCameraOrthoTarget = mainCameraDefaultOrthoTarget;

        ShowTintedRegions();

        // From here on Event_Callback receives game events, which add, remove or spawn visuals.
        Event_Speaker.Add_Listener(Event_Callback, "OvermapHandler");

        // First spawn pass uses the wider 600 radius (400 otherwise), so more of the map is
        // already populated when the scene opens.
        TestSpawnVisuals(true);
    }

    /// <summary>
    /// Only sets the target; HandleCamera eases the camera's orthographic size toward it over the
    /// next frames.
    /// </summary>
    public static void SetZoom(float orthoTarget) {
        instance.mainCameraOrthoTarget = orthoTarget;
    }

    public static void SetZoomReset() {
        instance.mainCameraOrthoTarget = instance.mainCameraDefaultOrthoTarget;
    }

    /// <summary>
    /// Rebuilds one outline object per region each call, so a repeated call replaces the previous
    /// outlines instead of adding to them, and colours follow each region's current IsEnemy result.
    /// </summary>
    public void ShowTintedRegions() {
        if (tintedRegionLinesList == null) {
            tintedRegionLinesList = new List<GameObject>();
        }

        foreach (GameObject tintedRegionLinesGameObject in tintedRegionLinesList) {
            Destroy(tintedRegionLinesGameObject);
        }
        tintedRegionLinesList.Clear();

        foreach (Region region in Overmap.regionList) {
            GameObject regionGO = new GameObject("Region", typeof(SpriteRenderer));
            regionGO.transform.parent = mapContainer;
            regionGO.transform.localPosition = Vector3.zero;
            regionGO.transform.localScale = new Vector3(70, 70);
            regionGO.GetComponent<SpriteRenderer>().sortingOrder = 0;
            // Enemy regions get the red line sprite and all others the blue one.
            regionGO.GetComponent<SpriteRenderer>().sprite = (region.IsEnemy()) ? region.regionLinesSpriteRed : region.regionLinesSpriteBlue;

            float overmapUnitsToPixelsRatio = 70f;
            float pixelsPerUnit = 100f;
            Vector2 regionPixelsOrigin = region.regionAreaPixelsOrigin;
            // Converts the region's pixel origin to local units as pixels times 70 divided by 100;
            // for example an origin of (200, 100) becomes a local position of (140, 70).
            Vector2 regionOriginUnits = new Vector2(regionPixelsOrigin.x * overmapUnitsToPixelsRatio / pixelsPerUnit, regionPixelsOrigin.y * overmapUnitsToPixelsRatio / pixelsPerUnit);
            regionGO.transform.localPosition = regionOriginUnits;

            tintedRegionLinesList.Add(regionGO);
        }
    }

    /// <summary>
    /// A null region leaves the overlay unchanged instead of hiding it; HideRegionOverlay is the
    /// call that hides it.
    /// </summary>
    public void ShowRegionOverlay(Region region) {
        if (region == null) return;

        regionOverlay.gameObject.SetActive(true);
        // Unlike the tinted outlines, the overlay uses the region's neutral line sprite, placed
        // with the same pixel-to-unit conversion.
        regionOverlay.GetComponent<SpriteRenderer>().sprite = region.regionLinesSprite;

        float overmapUnitsToPixelsRatio = 70f;
        float pixelsPerUnit = 100f;
        Vector2 regionPixelsOrigin = region.regionAreaPixelsOrigin;
        Vector2 regionOriginUnits = new Vector2(regionPixelsOrigin.x * overmapUnitsToPixelsRatio / pixelsPerUnit, regionPixelsOrigin.y * overmapUnitsToPixelsRatio / pixelsPerUnit);
        regionOverlay.transform.localPosition = regionOriginUnits;
    }

    public void HideRegionOverlay() {
        regionOverlay.gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps game events onto visual changes. Roamer, building and hero spawn events do nothing
    /// because TestSpawnVisuals picks those up by distance; convoy and rock spawns get a visual at
    /// once.
    /// </summary>
    void Event_Callback(myNameSpace.Event_Trigger trigger, System.Object obj) {
        switch (trigger) {
        case myNameSpace.Event_Trigger.Time_Tick_10:
            break;

        case myNameSpace.Event_Trigger.Time_10FPS_Unscaled:
            // Spawning by distance is re-run on every Time_10FPS_Unscaled event rather than every
            // frame.
            TestSpawnVisuals();
            break;

        case myNameSpace.Event_Trigger.Overmap_ConvoySpawned:
            AddOvermapConvoy((Overmap_Convoy)obj);
            break;

        case myNameSpace.Event_Trigger.Overmap_ConvoyReachedDestination:
        case myNameSpace.Event_Trigger.Overmap_ConvoyDiedInOvermapBattle:
            RemOvermapConvoy((Overmap_Convoy)obj);
            break;

        case myNameSpace.Event_Trigger.Overmap_RoamerSpawned:
            break;

        case myNameSpace.Event_Trigger.Overmap_RoamerReinforcedNode:
        case myNameSpace.Event_Trigger.Overmap_RoamerDiedInOvermapBattle:
            // Both reinforcing a node and dying end with the same removal; RemOvermapRoamer keeps
            // the visual while the roamer is still in Overmap.roamerList.
            RemOvermapRoamer((Overmap_Roamer)obj);
            break;

        case myNameSpace.Event_Trigger.Overmap_BuildingSpawned:
            break;

        case myNameSpace.Event_Trigger.Overmap_BuildingDiedInOvermapBattle:
            RemOvermapBuilding((Overmap_Building)obj);
            break;

        case myNameSpace.Event_Trigger.Overmap_RockSpawned:
            AddOvermapRock((Overmap_Rock)obj);
            break;

        case myNameSpace.Event_Trigger.Overmap_RockDestroyed:
            RemOvermapRock((Overmap_Rock)obj);
            break;

        case myNameSpace.Event_Trigger.Overmap_HeroSpawned:
            break;

        case myNameSpace.Event_Trigger.Castle_TakenOver:
            break;

        case myNameSpace.Event_Trigger.Overmap_Battle_Start:
            AddOvermapBattle((Overmap_Battle)obj);
            break;

        case myNameSpace.Event_Trigger.Overmap_Battle_End:
            RemOvermapBattle((Overmap_Battle)obj);
            break;
        }
    }

    /// <summary>
    /// Only creates visuals for objects that have none and are closer than maxDistance; it never
    /// removes any. Outside GameScene the centre is the camera (400, or 600 on the first call); in
    /// GameScene it is the player's overmap position with a radius of 150.
    /// </summary>
    void TestSpawnVisuals(bool largeSpawnDistance = false) {
        // Spawn things that need to be spawned that we can see
        Vector3 cameraCenterPos = mainCameraTrans.localPosition;
        // z is cleared so that the camera's depth does not add to the measured distance.
        cameraCenterPos.z = 0;
        float maxDistance = 400;
        if (largeSpawnDistance) {
            maxDistance = 600;
        }
        if (Loader.GetActiveScene() == "GameScene") {
            cameraCenterPos = Overmap.overmapPlayer.position;
            maxDistance = 150;
        }

        foreach (Overmap_Roamer overmapRoamer in Overmap.roamerList) {
            OvermapHandler_Roamer overmapRoamerVisual;
            if (!overmapRoamerVisualDic.TryGetValue(overmapRoamer, out overmapRoamerVisual)) {
                // Doesnt have a visual
                if (Vector3.Distance(cameraCenterPos, overmapRoamer.GetPosition()) < maxDistance) {
                    // Should be visible
                    AddOvermapRoamer(overmapRoamer);
                }
            }
        }

        foreach (Overmap_Building overmapBuilding in Overmap.buildingList) {
            OvermapHandler_Building overmapBuildingVisual;
            if (!overmapBuildingVisualDic.TryGetValue(overmapBuilding, out overmapBuildingVisual)) {
                // Doesnt have a visual
                if (Vector3.Distance(cameraCenterPos, overmapBuilding.GetPosition()) < maxDistance) {
                    // Should be visible
                    AddOvermapBuilding(overmapBuilding);
                }
            }
        }

        // Nodes are spawned inline instead of through a helper, but with the same list plus
        // dictionary pairing.
        foreach (OvermapNode overmapNode in Overmap.nodeList) {
            OvermapHandler_Node overmapNodeVisual;
            if (!overmapNodeVisualDic.TryGetValue(overmapNode, out overmapNodeVisual)) {
                // Doesnt have a visual
                if (Vector3.Distance(cameraCenterPos, overmapNode.GetPosition()) < maxDistance) {
                    // Should be visible
                    overmapNodeVisual = OvermapHandler_Node.Spawn(overmapNode);
                    overmapHandlerNodeList.Add(overmapNodeVisual);
                    overmapNodeVisualDic[overmapNode] = overmapNodeVisual;
                }
            }
        }

        foreach (Overmap_Hero overmapHero in Overmap.heroList) {
            // The player hero already has its OvermapHandler_Player and must not also get a hero
            // visual.
            if (overmapHero.IsPlayer()) continue;

            OvermapHandler_Hero overmapHeroVisual;
            if (!overmapHeroVisualDic.TryGetValue(overmapHero, out overmapHeroVisual)) {
                // Doesnt have a visual
                if (Vector3.Distance(cameraCenterPos, overmapHero.GetPosition()) < maxDistance) {
                    // Should be visible
                    AddOvermapHero(overmapHero);
                }
            }
        }
    }


    // Update is called once per frame
    void Update() {
        // Every visual list is updated before the player and camera, and HandleCamera runs last so
        // it reads the hero's position after the player's update this frame.
        foreach (OvermapHandler_Node overmapHandlerNode in overmapHandlerNodeList) {
            overmapHandlerNode.MyUpdate();
        }

        foreach (OvermapHandler_Roamer overmapHandlerRoamer in overmapHandlerRoamerList) {
            overmapHandlerRoamer.MyUpdate();
        }

        foreach (OvermapHandler_Building overmapHandlerBuilding in overmapHandlerBuildingList) {
            overmapHandlerBuilding.MyUpdate();
        }

        foreach (OvermapHandler_Convoy overmapHandlerConvoy in overmapHandlerConvoyList) {
            overmapHandlerConvoy.MyUpdate();
        }

        foreach (OvermapHandler_Rock overmapHandlerRock in overmapHandlerRockList) {
            overmapHandlerRock.MyUpdate();
        }

        foreach (OvermapHandler_Hero overmapHandlerHero in overmapHandlerHeroList) {
            overmapHandlerHero.MyUpdate();
        }

        foreach (OvermapHandler_OvermapBattle overmapHandlerOvermapBattle in overmapHandlerOvermapBattleList) {
            overmapHandlerOvermapBattle.MyUpdate();
        }

        if (listenToInput) overmapHandlerPlayer.MyUpdate();

        if (listenToInput) HandleCamera();
    }

    void HandleCamera() {
        // Goal is the player hero's position, replaced by GetCameraFollowPosition when set,
        // otherwise shifted by the secondary stick: an input of (1, 0) puts the goal 150 units to
        // the right of the hero.
        Vector3 cameraGoalPosition = overmapHandlerPlayer.overmapHero.GetPosition();
        if (GetCameraFollowPosition != null) {
            cameraGoalPosition = GetCameraFollowPosition();
        } else {
        Vector3 generalForce = InputHandler.GetSecondaryMovementVector();
            cameraGoalPosition += generalForce * 150;
        }
        cameraGoalPosition.z = mainCameraTrans.position.z;

        Vector3 dirToTarget = (cameraGoalPosition - mainCameraTrans.position).normalized;
        float distanceToTarget = Vector3.Distance(cameraGoalPosition, mainCameraTrans.position);
        // Speed is proportional to the remaining distance, so the camera moves 2 times deltaTime
        // of the gap each frame. For example, at 100 units away with deltaTime 0.016 it moves 3.2
        // units, and it slows as it gets closer.
        float cameraMoveSpeed = distanceToTarget * 2f;

        float deltaTime = Time.deltaTime;
        // Capping deltaTime at 0.1 keeps one long frame from moving the camera more than 20
        // percent of the gap, or zooming more than the full remaining difference.
        if (deltaTime > 0.1f) {
            deltaTime = 0.1f;
        }

        // Skipping zero distance avoids moving along a zero-length direction.
        if (distanceToTarget > 0) {
            mainCameraTrans.position += dirToTarget * cameraMoveSpeed * deltaTime;
            float distanceToTargetAfter = Vector3.Distance(cameraGoalPosition, mainCameraTrans.position);
            if (distanceToTargetAfter > distanceToTarget) {
                // Camera went past target, snap to target
                mainCameraTrans.position = cameraGoalPosition;
            }
        }

        float zoomSpeed = 10f;
        // Zoom eases the same way: the change is the gap times 10 times deltaTime. For example,
        // size 150 toward target 100 at deltaTime 0.02 gives a change of -10, so the size becomes
        // 140.
        float orthoDelta = ((mainCameraOrthoTarget - mainCameraTrans.GetComponent<Camera>().orthographicSize)) * zoomSpeed * deltaTime;
        mainCameraTrans.GetComponent<Camera>().orthographicSize += orthoDelta;
        // These two checks clamp the size to the target when a step would go past it, in whichever
        // direction the zoom is moving.
        if (orthoDelta > 0 && mainCameraTrans.GetComponent<Camera>().orthographicSize > mainCameraOrthoTarget) {
            mainCameraTrans.GetComponent<Camera>().orthographicSize = mainCameraOrthoTarget;
        }
        if (orthoDelta < 0 && mainCameraTrans.GetComponent<Camera>().orthographicSize < mainCameraOrthoTarget) {
            mainCameraTrans.GetComponent<Camera>().orthographicSize = mainCameraOrthoTarget;
        }
    }

    /// <summary>
    /// Looks for the visual by walking the list first. If none is found and the hero is not the
    /// player and has no dictionary entry, one is spawned and returned, whatever its distance. For
    /// the player hero it returns null, because that hero is drawn by OvermapHandler_Player.
    /// </summary>
    public static OvermapHandler_Hero GetOvermapHeroVisual(Overmap_Hero overmapHero) {
        foreach (OvermapHandler_Hero overmapHeroVisual in instance.overmapHandlerHeroList) {
            if (overmapHeroVisual.overmapHero == overmapHero) {
                return overmapHeroVisual;
            }
        }
        // No visual found
        OvermapHandler_Hero visual;
        if (!overmapHero.IsPlayer() && !instance.overmapHeroVisualDic.TryGetValue(overmapHero, out visual)) {
            return AddOvermapHero(overmapHero);
        }
        return null;
    }

    /// <summary>
    /// Writes to both the list and the dictionary, so TestSpawnVisuals will not spawn a second
    /// visual for the same hero.
    /// </summary>
    public static OvermapHandler_Hero AddOvermapHero(Overmap_Hero overmapHero) {
        // No visual, create one
        OvermapHandler_Hero overmapHeroVisual = OvermapHandler_Hero.Spawn(overmapHero);
        instance.overmapHandlerHeroList.Add(overmapHeroVisual);
        instance.overmapHeroVisualDic[overmapHero] = overmapHeroVisual;
        return overmapHeroVisual;
    }

    static void AddOvermapBattle(Overmap_Battle overmapBattle) {
        instance.overmapHandlerOvermapBattleList.Add(OvermapHandler_OvermapBattle.Spawn(overmapBattle));
    }

    static void RemOvermapBattle(Overmap_Battle overmapBattle) {
        // Each of these removal loops breaks right after List.Remove, because continuing a foreach
        // over a list that was just changed throws InvalidOperationException. Only the first
        // matching visual is destroyed.
        foreach (OvermapHandler_OvermapBattle overmapHandlerOvermapBattle in instance.overmapHandlerOvermapBattleList) {
            if (overmapHandlerOvermapBattle.overmapBattle == overmapBattle) {
                overmapHandlerOvermapBattle.DestroySelf();
                instance.overmapHandlerOvermapBattleList.Remove(overmapHandlerOvermapBattle);
                break;
            }
        }
    }

    /// <summary>
    /// Registers in both the list and the dictionary, like AddOvermapHero, so the distance check
    /// treats this roamer as already shown.
    /// </summary>
    static OvermapHandler_Roamer AddOvermapRoamer(Overmap_Roamer overmapRoamer) {
        // No visual, create one
        OvermapHandler_Roamer overmapRoamerVisual = OvermapHandler_Roamer.Spawn(overmapRoamer);
        instance.overmapHandlerRoamerList.Add(overmapRoamerVisual);
        instance.overmapRoamerVisualDic[overmapRoamer] = overmapRoamerVisual;
        return overmapRoamerVisual;
    }

    static void RemOvermapRoamer(Overmap_Roamer overmapRoamer) {
        // Still part of the overmap, keep the visual
        if (Overmap.roamerList.IndexOf(overmapRoamer) != -1) return;

        foreach (OvermapHandler_Roamer overmapHandlerRoamer in instance.overmapHandlerRoamerList) {
            if (overmapHandlerRoamer.overmapRoamer == overmapRoamer) {
                overmapHandlerRoamer.DestroySelf();
                instance.overmapHandlerRoamerList.Remove(overmapHandlerRoamer);
                break;
            }
        }
    }

    /// <summary>
    /// Convoys have no dictionary, so nothing stops a second visual if this runs twice for the same
    /// convoy.
    /// </summary>
    static void AddOvermapConvoy(Overmap_Convoy overmapConvoy) {
        // No visual, create one
        instance.overmapHandlerConvoyList.Add(OvermapHandler_Convoy.Spawn(overmapConvoy));
    }

    static void RemOvermapConvoy(Overmap_Convoy overmapConvoy) {
        foreach (OvermapHandler_Convoy overmapHandlerConvoy in instance.overmapHandlerConvoyList) {
            if (overmapHandlerConvoy.overmapConvoy == overmapConvoy) {
                overmapHandlerConvoy.DestroySelf();
                instance.overmapHandlerConvoyList.Remove(overmapHandlerConvoy);
                break;
            }
        }
    }

    /// <summary>
    /// Rocks, like convoys, are tracked only in a list, and each spawn event adds one visual.
    /// </summary>
    static void AddOvermapRock(Overmap_Rock overmapRock) {
        // No visual, create one
        instance.overmapHandlerRockList.Add(OvermapHandler_Rock.Spawn(overmapRock));
    }

    static void RemOvermapRock(Overmap_Rock overmapRock) {
        foreach (OvermapHandler_Rock overmapHandlerRock in instance.overmapHandlerRockList) {
            if (overmapHandlerRock.overmapRock == overmapRock) {
                overmapHandlerRock.DestroySelf();
                instance.overmapHandlerRockList.Remove(overmapHandlerRock);
                break;
            }
        }
    }

    static OvermapHandler_Building AddOvermapBuilding(Overmap_Building overmapBuilding) {
        // No visual, create one
        OvermapHandler_Building overmapBuildingVisual = OvermapHandler_Building.Spawn(overmapBuilding);
        instance.overmapHandlerBuildingList.Add(overmapBuildingVisual);
        instance.overmapBuildingVisualDic[overmapBuilding] = overmapBuildingVisual;
        return overmapBuildingVisual;
    }

    static void RemOvermapBuilding(Overmap_Building overmapBuilding) {
        // Still part of the overmap, keep the visual
        if (Overmap.buildingList.IndexOf(overmapBuilding) != -1) return;

        foreach (OvermapHandler_Building overmapHandlerBuilding in instance.overmapHandlerBuildingList) {
            if (overmapHandlerBuilding.overmapBuilding == overmapBuilding) {
                overmapHandlerBuilding.DestroySelf();
                instance.overmapHandlerBuildingList.Remove(overmapHandlerBuilding);
                break;
            }
        }
    }

    /// <summary>
    /// Reports whether PlayerButtonPress would find anything near the player, using the same
    /// 20-unit radius and only objects that already have visuals. It counts enemy castles even when
    /// they are not vulnerable, and it skips the forced-village check.
    /// </summary>
    public static bool IsPlayerNextToInteractableNode() {
        return instance.IsPlayerNextToInteractableNode_Instance();
    }

    bool IsPlayerNextToInteractableNode_Instance() {
        float interactDistance = 20f;
        foreach (OvermapHandler_Node overmapHandlerNode in overmapHandlerNodeList) {
            // Friendly nodes count at any army size; enemy nodes count only if they are not dead
            // and the player has at least one soldier.
            if (!overmapHandlerNode.overmapNode.IsEnemy() && Vector3.Distance(overmapHandlerNode.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                return true;
            }
            if (!overmapHandlerNode.overmapNode.IsDead() && overmapHandlerNode.overmapNode.IsEnemy() && GameState.playerInfo.GetArmy().soldierAmount > 0) {
                if (Vector3.Distance(overmapHandlerNode.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                    return true;
                }
            }
        }

        // With no soldiers, only nodes can be interacted with, so every unit check below is
        // skipped.
        if (GameState.playerInfo.GetArmy().soldierAmount <= 0) {
            return false;
        }

        foreach (OvermapHandler_Roamer overmapHandlerRoamer in overmapHandlerRoamerList) {
            if (overmapHandlerRoamer.overmapRoamer.IsEnemy()) {
                if (Vector3.Distance(overmapHandlerRoamer.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                    return true;
                }
            }
        }

        // Enemy heroes count only while their own army has soldiers, so a hero with no army left
        // is ignored.
        foreach (OvermapHandler_Hero overmapHandlerHero in overmapHandlerHeroList) {
            if (overmapHandlerHero.overmapHero.IsEnemy() && overmapHandlerHero.overmapHero.GetArmy().soldierAmount > 0) {
                if (Vector3.Distance(overmapHandlerHero.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                    return true;
                }
            }
        }

        foreach (OvermapHandler_Convoy overmapHandlerConvoy in overmapHandlerConvoyList) {
            if (overmapHandlerConvoy.overmapConvoy.IsEnemy()) {
                if (Vector3.Distance(overmapHandlerConvoy.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                    return true;
                }
            }
        }

        // Buildings count whether friendly or enemy, since a friendly building opens its info
        // window.
        foreach (OvermapHandler_Building overmapHandlerBuilding in overmapHandlerBuildingList) {
            if (Vector3.Distance(overmapHandlerBuilding.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Forwards to the instance method, which acts only on the A button.
    /// </summary>
    public static void PlayerButtonPress(Player.GamepadButton gamepadButton) {
        instance.PlayerButtonPress_Instance(gamepadButton);
    }

    void PlayerButtonPress_Instance(Player.GamepadButton gamepadButton) {
        if (gamepadButton != Player.GamepadButton.A) {
            return;
        }
        List<OvermapNode> interactableNodesInList = new List<OvermapNode>();
        List<IOvermapBattleable> interactableUnitsInList = new List<IOvermapBattleable>();
        float interactDistance = 20f;
        // Records that an enemy castle in range was skipped for not being vulnerable, so a message
        // can explain why nothing happened.
        bool clickedCastleAtTime = false;
        // Find out what kind of interactions can occur, node or not, start battle or go inside etc.
        foreach (OvermapHandler_Node overmapHandlerNode in overmapHandlerNodeList) {
            if (!overmapHandlerNode.overmapNode.IsEnemy() && Vector3.Distance(overmapHandlerNode.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                interactableNodesInList.Add(overmapHandlerNode.overmapNode);
            }
            if (!overmapHandlerNode.overmapNode.IsDead() && overmapHandlerNode.overmapNode.IsEnemy() && GameState.playerInfo.GetArmy().soldierAmount > 0) {
                if (Vector3.Distance(overmapHandlerNode.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                    // While GameState forces a village attack, any enemy non-village node in range
                    // cancels the whole press, even if other targets are also in range.
                    if (GameState.ShouldForceAttackVillage()) {
                        if (overmapHandlerNode.overmapNode.type != OvermapNode.Type.Village) {
                            GameState.PlayerTriedToAttackNonVillage();
                            return;
                        }
                    }

                    // A castle that is not vulnerable is left out of the candidates instead of
                    // ending the press.
                    if (overmapHandlerNode.overmapNode.type == OvermapNode.Type.Castle && !overmapHandlerNode.overmapNode.IsCastleVulnerable()) {
                        clickedCastleAtTime = true;
                        continue;
                    }

                    interactableNodesInList.Add(overmapHandlerNode.overmapNode);
                }
            }
        }

        // Units can only be engaged with at least one soldier. The forced-village rule applies to
        // every enemy roamer, hero and convoy, because none of them is a village.
        if (GameState.playerInfo.GetArmy().soldierAmount > 0) {
            foreach (OvermapHandler_Roamer overmapHandlerRoamer in overmapHandlerRoamerList) {
                if (overmapHandlerRoamer.overmapRoamer.IsEnemy()) {
                    if (Vector3.Distance(overmapHandlerRoamer.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                        if (GameState.ShouldForceAttackVillage()) {
                            GameState.PlayerTriedToAttackNonVillage();
                            return;
                        }
                        interactableUnitsInList.Add(overmapHandlerRoamer.overmapRoamer);
                    }
                }
            }

            foreach (OvermapHandler_Hero overmapHandlerHero in overmapHandlerHeroList) {
                if (overmapHandlerHero.overmapHero.IsEnemy() && overmapHandlerHero.GetArmy().soldierAmount > 0) {
                    if (Vector3.Distance(overmapHandlerHero.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                        if (GameState.ShouldForceAttackVillage()) {
                            GameState.PlayerTriedToAttackNonVillage();
                            return;
                        }
                        interactableUnitsInList.Add(overmapHandlerHero.overmapHero);
                    }
                }
            }

            foreach (OvermapHandler_Convoy overmapHandlerConvoy in overmapHandlerConvoyList) {
                if (overmapHandlerConvoy.overmapConvoy.IsEnemy()) {
                    if (Vector3.Distance(overmapHandlerConvoy.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                        if (GameState.ShouldForceAttackVillage()) {
                            GameState.PlayerTriedToAttackNonVillage();
                            return;
                        }
                        interactableUnitsInList.Add(overmapHandlerConvoy.overmapConvoy);
                    }
                }
            }

            foreach (OvermapHandler_Building overmapHandlerBuilding in overmapHandlerBuildingList) {
                if (Vector3.Distance(overmapHandlerBuilding.GetPosition(), overmapHandlerPlayer.GetPosition()) < interactDistance) {
                    // We want to click on all buildings since we can use the range attack even from an ally building
                    interactableUnitsInList.Add(overmapHandlerBuilding.overmapBuilding);
                }
            }
        }

        // Dispatch depends on the counts: nothing found, exactly one unit, exactly one node, or
        // anything else. For example, one unit and one node together go to the multiple-actions
        // window.
        if (interactableUnitsInList.Count == 0 && interactableNodesInList.Count == 0) {
            if (clickedCastleAtTime) {
                // Showing message of why you cant go to castle
                OvermapControls.isEnabled = false;
                // Overmap controls stay off while the message is shown, and its callback turns
                // them back on.
                Window_Message.Show("We must destroy all nodes in this region before attacking the castle!", delegate {
                    OvermapControls.isEnabled = true;
                });
            }
            // Nothing to interact with
            return;
        }

        if (interactableUnitsInList.Count == 1 && interactableNodesInList.Count == 0) {
            // Single unit interaction
            IOvermapBattleable interactableUnit = interactableUnitsInList[0];

            // A friendly building opens its info window; an enemy building and any roamer, hero or
            // convoy lead to a battle.
            if (interactableUnit is Overmap_Building && !interactableUnit.IsEnemy()) {
                Window_BuildingInfo.Show(interactableUnit as Overmap_Building);
            } else {
                // Could make this code a little shorter, but wouldnt look as clear maybe
                // Friendly interactables, isEnemy = false
                // Enemy interactables, isEnemy = true
                Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithUnit(interactableUnit);
                List<Army> leftArmyList;
                List<Army> rightArmyList;
                OvermapNode global_OvermapNode;
                // Joining an existing battle puts its friendly armies and the player's army on the
                // left, its enemies on the right, and keeps the battle's location node.
                if (overmapBattle != null) {
                    // Battle already exists
                    leftArmyList = overmapBattle.GetFriendlyArmies();
                    leftArmyList.Add(GameState.playerInfo.army);
                    rightArmyList = overmapBattle.GetEnemyArmies();
                    global_OvermapNode = overmapBattle.battleLocationOvermapNode;
                } else {
                    // Create a new overmapBattle
                    leftArmyList = new List<Army>() { GameState.playerInfo.army };
                    rightArmyList = new List<Army>() { interactableUnit.GetArmy() };
                    // Convoys get a convoy node, buildings a building node. Roamers and heroes get a
                    // wilderness node.
                    if (interactableUnit is Overmap_Roamer || interactableUnit is Overmap_Hero || interactableUnit is Overmap_Building) {
                        global_OvermapNode = interactableUnit is Overmap_Building ? Overmap.GenerateOvermapBuildingNode((Overmap_Building)interactableUnit) : Overmap.GenerateWildernessNode((IOvermapUnit)interactableUnit);
                    } else {
                        global_OvermapNode = Overmap.GenerateConvoyNode((IOvermapUnit)interactableUnit);
                    }
                }

                // Get region where battle takes place
                Region global_battleRegion = null;
                // The battle region is looked up from the unit's position for each unit kind; when
                // no kind matches, it stays null.
                if (interactableUnit is Overmap_Convoy) global_battleRegion = Region.GetRegionWithPosition((interactableUnit as Overmap_Convoy).GetPosition());
                if (interactableUnit is Overmap_Roamer) global_battleRegion = Region.GetRegionWithPosition((interactableUnit as Overmap_Roamer).GetPosition());
                if (interactableUnit is Overmap_Hero) global_battleRegion = Region.GetRegionWithPosition((interactableUnit as Overmap_Hero).GetPosition());
                if (interactableUnit is Overmap_Building) global_battleRegion = Region.GetRegionWithPosition((interactableUnit as Overmap_Building).GetPosition());

                // Windows overhead
                OvermapControls.isEnabled = false;
                // Controls are turned off before the battle window opens; the false argument is
                // passed on to OvermapWindow_Battle as is.
                OvermapWindow_Battle.Show(global_OvermapNode, leftArmyList, rightArmyList, global_battleRegion, false);
            }
            // Battle/Attack on interactableUnit
        } else if (interactableUnitsInList.Count == 0 && interactableNodesInList.Count == 1) {
            // Single node interaction
            OvermapNode interactableNode = interactableNodesInList[0];

            // Friendly nodes open their info window with a sound; this path needs no soldiers.
            if (!interactableNode.IsEnemy()) {
                // Deal with friendly nodes
                Sound_Manager.PlaySound(myNameSpace.Sound.Open_Map, default(Vector3));

                OvermapControls.isEnabled = false;
                // Spawn window NodeInfo
                Window_NodeInfo.Show(interactableNode);
            } else {
                // Deal with enemy nodes
                Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithNode(interactableNode);
                List<Army> leftArmyList;
                List<Army> rightArmyList;
                OvermapNode global_OvermapNode;
                // Same join-or-create rule as for units, except that a new battle takes place at
                // the node itself and in the node's own region.
                if (overmapBattle != null) {
                    // Battle already exists
                    leftArmyList = overmapBattle.GetFriendlyArmies();
                    leftArmyList.Add(GameState.playerInfo.army);
                    rightArmyList = overmapBattle.GetEnemyArmies();
                    global_OvermapNode = overmapBattle.battleLocationOvermapNode;
                } else {
                    // Create a new overmapBattle
                    leftArmyList = new List<Army>() { GameState.playerInfo.army };
                    rightArmyList = new List<Army>() { interactableNode.GetArmy() };
                    global_OvermapNode = interactableNode;
                }

                OvermapControls.isEnabled = false;
                OvermapWindow_Battle.Show(global_OvermapNode, leftArmyList, rightArmyList, interactableNode.region, false);
            }
        } else {
            // Multiple Interactables
            Window_MultipleActions.Show(interactableNodesInList, interactableUnitsInList);
        }
    }

    /// <summary>
    /// Linear search that returns null when the node has no visual yet, for example while it is
    /// still outside the spawn range.
    /// </summary>
    public static OvermapHandler_Node GetOvermapHandlerNode(OvermapNode overmapNode) {
        foreach (OvermapHandler_Node overmapHandlerNode in instance.overmapHandlerNodeList) {
            if (overmapHandlerNode.overmapNode == overmapNode) {
                return overmapHandlerNode;
            }
        }
        return null;
    }

    /// <summary>
    /// Each building visual must have a child named Range, because Transform.Find returns null
    /// otherwise and the SetActive call then throws.
    /// </summary>
    public static void HideAllBuildingRangeVisual() {
        foreach (OvermapHandler_Building overmapHandlerBuilding in instance.overmapHandlerBuildingList) {
            overmapHandlerBuilding.transform.Find("Range").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns on ranges only for buildings of the given type and leaves the others as they are, so
    /// callers that want only this type shown should call HideAllBuildingRangeVisual first.
    /// </summary>
    public static void ShowAllBuildingRangeVisualOfType(Overmap_Building.Type buildingType) {
        foreach (OvermapHandler_Building overmapHandlerBuilding in instance.overmapHandlerBuildingList) {
            if (overmapHandlerBuilding.overmapBuilding.type == buildingType) {
                overmapHandlerBuilding.transform.Find("Range").gameObject.SetActive(true);
            }
        }
    }

}
