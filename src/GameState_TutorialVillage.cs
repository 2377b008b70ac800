using UnityEngine;

/// <summary>
/// The village tutorial, begun from GameState; while active it decides when the map may close.
/// </summary>
public static class GameState_TutorialVillage {

    private enum Step {
        VillageNode,
        OpenMap,
        EnableCursor,
        SendSquad,
        CloseMap,
        TakeOver,
    }

    // Seconds the village's first hint stays before the map's
    private const float VILLAGE_NODE_TIME = 6f;

    public static bool active;

    private static Step step;
    private static float timer;
    private static bool hintShown;

    /// <summary>
    /// The first village battle teaches the map: open it, send the squad with its cursor, close
    /// it and take the camp.
    /// </summary>
    public static void Begin() {
        active = true;
        step = Step.VillageNode;
        timer = VILLAGE_NODE_TIME;
        hintShown = false;
        Event_Speaker.Add_Listener(Event_Callback, "GameState_TutorialVillage");
    }

    // Begin turns it on, after this
    public static void Init() {
        active = false;
    }

    // The squad sent, whichever hint was up: next, close the map
    private static void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        if (trigger == myNameSpace.Event_Trigger.SquadSetMoveTo && step < Step.CloseMap) {
            HideMapHints();
            Window_Tutorial.Show(Window_Tutorial.State.VillageNode_CloseMap);
            step = Step.CloseMap;
        }
    }

    private static void HideMapHints() {
        Window_Tutorial.Hide(Window_Tutorial.State.VillageNode);
        Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_OpenMap);
        Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_Map);
        Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_MapSendSquad);
    }

    public static void Update() {
        if (!active) return;
        switch (step) {
            case Step.VillageNode:
                if (!hintShown) {
                    hintShown = true;
                    Window_Tutorial.Show(Window_Tutorial.State.VillageNode);
                }
                timer -= Time.deltaTime;
                // The map opened before its hint: straight on to it
                if (timer <= 0f || Window_Map.IsVisible_Static()) {
                    Window_Tutorial.Hide(Window_Tutorial.State.VillageNode);
                    Window_Tutorial.Show(Window_Tutorial.State.VillageNode_OpenMap);
                    step = Step.OpenMap;
                }
                break;
            case Step.OpenMap:
                if (Window_Map.IsVisible_Static()) {
                    Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_OpenMap);
                    Window_Tutorial.Show(Window_Tutorial.State.VillageNode_Map);
                    step = Step.EnableCursor;
                }
                break;
            case Step.EnableCursor:
                if (Window_Map.IsCursorEnabled()) {
                    Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_Map);
                    Window_Tutorial.Show(Window_Tutorial.State.VillageNode_MapSendSquad);
                    step = Step.SendSquad;
                }
                break;
            case Step.CloseMap:
                if (!Window_Map.IsVisible_Static()) {
                    Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_CloseMap);
                    Window_Tutorial.Show(Window_Tutorial.State.VillageNode_TakeOver);
                    step = Step.TakeOver;
                }
                break;
        }
    }

    public static bool IsActive() {
        return active;
    }

    // Once the map is open for the lesson, it stays open until the squad has been sent
    public static bool CanPlayerCloseMap() {
        return step != Step.EnableCursor && step != Step.SendSquad;
    }
}
