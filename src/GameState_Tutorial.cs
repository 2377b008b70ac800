using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle tutorial: while active it places the units Headquarters_Campaign spawns and limits
/// the combo buttons.
/// </summary>
public static class GameState_Tutorial {

    private enum Step {
        Controls,
        FillComboBar,
        OpenComboWindow,
        ExecuteCombo,
        Complete,
    }

    // Soldiers of each side stand this far around their headquarters
    private const float SPAWN_RADIUS = 40f;
    // Seconds from the tutorial's end to the overmap
    private const float COMPLETE_TIME = 2f;

    public static bool active;

    private static Step step;
    private static bool hintsShown;
    private static float completeTimer;

    /// <summary>
    /// A new campaign begins with the tutorial battle, fought at the hideout: the player and a
    /// few soldiers against an endless line of weak enemies, until the combo is learned.
    /// </summary>
    public static void Begin() {
        OvermapNode overmapNode = new OvermapNode();
        overmapNode.type = OvermapNode.Type.Tutorial;
        overmapNode.position = Overmap.overmapNodePlayerHideout.GetPosition();
        overmapNode.region = Overmap.overmapNodePlayerHideout.region;
        overmapNode.SetupNodeMap(OvermapNode.NodeMap.Tutorial);
        overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, true, 0);

        GameHandler.overmapNode = overmapNode;
        GameHandler.mapArmiesFighting = new MapArmiesFighting(
            new ArmyCombined(new List<Army>() { GameState.playerInfo.GetArmy() }),
            new ArmyCombined(new List<Army>() { overmapNode.GetArmy() }));
        Loader.Load("GameScene");
    }

    // Active on a tutorial node's battle only
    public static void Init() {
        active = GameHandler.overmapNode.type == OvermapNode.Type.Tutorial;
        step = Step.Controls;
        hintsShown = false;
        if (active) {
            Player.instance.OnPlayerComboComplete += OnPlayerComboComplete;
        }
    }

    /// <summary>
    /// The hints follow what the player does: the controls until the first combo bar is full,
    /// the combo bar until the combo window opens, the Spike combo until it is done.
    /// </summary>
    public static void Update() {
        if (!active) return;
        switch (step) {
            case Step.Controls:
                // The hint windows wake after the battle's Awake, so the first hints come now
                if (!hintsShown) {
                    hintsShown = true;
                    Window_Tutorial.Show(Window_Tutorial.State.Controls);
                    Window_Tutorial.Show(Window_Tutorial.State.MinionDamage);
                }
                if (Player.instance.GetSpecialsBars() > 0) {
                    Window_Tutorial.Hide(Window_Tutorial.State.Controls);
                    Window_Tutorial.Hide(Window_Tutorial.State.MinionDamage);
                    step = Step.FillComboBar;
                }
                break;
            case Step.FillComboBar:
                Window_Tutorial.Show(Window_Tutorial.State.ComboBarFull);
                Window_Tutorial.Show(Window_Tutorial.State.ComboBarFull_2);
                step = Step.OpenComboWindow;
                break;
            case Step.OpenComboWindow:
                if (Window_Combo.IsActive()) {
                    Window_Tutorial.Hide(Window_Tutorial.State.ComboBarFull);
                    Window_Tutorial.Hide(Window_Tutorial.State.ComboBarFull_2);
                    Window_Tutorial.Show(Window_Tutorial.State.ExecuteCombo);
                    step = Step.ExecuteCombo;
                }
                break;
            case Step.ExecuteCombo:
                // A combo window closed without the Spike: the bar's hint again
                if (!Window_Combo.IsActive() && Player.instance.GetSpecialsBars() > 0) {
                    Window_Tutorial.Hide(Window_Tutorial.State.ExecuteCombo);
                    step = Step.FillComboBar;
                }
                break;
            case Step.Complete:
                completeTimer -= Time.unscaledDeltaTime;
                if (completeTimer <= 0f) {
                    active = false;
                    Loader.Load("Overmap");
                }
                break;
        }
    }

    private static void OnPlayerComboComplete(object sender, Player.Combo? combo) {
        if (step != Step.ExecuteCombo || combo != Player.Combo.Spike) return;
        Window_Tutorial.Hide(Window_Tutorial.State.ExecuteCombo);
        GameState.TutorialComplete();
        step = Step.Complete;
        completeTimer = COMPLETE_TIME;
    }

    public static bool IsActive() {
        return active;
    }

    // Each side's soldiers come around its own headquarters and roam the whole field
    public static void GetSpawnInfo(bool isEnemy, out Vector3 spawnPosition, out List<Vector3> roamPositionList) {
        spawnPosition = Headquarters.GetHeadquarters(isEnemy).GetPosition() + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * Random.Range(0f, SPAWN_RADIUS);
        roamPositionList = MapAreas.specialAreasDic["RoamPositions"];
    }

    // The tutorial's enemies fall to a single right button
    public static void UnitSpawned(Unit unit) {
        if (unit.IsEnemy()) unit.SetHealth(1);
    }
}
