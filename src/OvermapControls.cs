using System.Collections.Generic;
using UnityEngine;

// Player input on the overmap: moves the player's hero, interacts, opens the overmap menus and
// switches the simulation speed. Windows turn it off while they are open.
//
// Time on the map passes with the player: it runs while the hero walks (Normal), runs fast while
// the sim key (RunOvermapSim) is held (Fast), and stands still otherwise (Paused), also while a
// window is open. A building being built (OvermapSceneHandler.activeBuilding) keeps it running
// at building speed (Building) while its window is open.
public static class OvermapControls {

    public static bool isEnabled;
    public static OvermapSceneHandler.OvermapSimState overmapSimState;

    // Called every frame by OvermapSceneHandler.
    public static void Update() {
        if (OvermapSceneHandler.activeBuilding != null) {
            overmapSimState = OvermapSceneHandler.OvermapSimState.Building;
        } else {
            overmapSimState = OvermapSceneHandler.OvermapSimState.Paused;
        }

        if (!isEnabled) return;

        bool isMoving = MovePlayer();

        if (InputHandler.GetButton(InputHandler.ButtonAction.RunOvermapSim)) {
            overmapSimState = OvermapSceneHandler.OvermapSimState.Fast;
        } else if (isMoving && overmapSimState == OvermapSceneHandler.OvermapSimState.Paused) {
            overmapSimState = OvermapSceneHandler.OvermapSimState.Normal;
        }

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            // Whatever is within reach: a friendly node's window, a building, a battle
            OvermapHandler.PlayerButtonPress(Player.GamepadButton.A);
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton)) {
            // Pause menu; it turns the controls off itself
            Window_OvermapMenu.Show();
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton)) {
            // Upgrades shop, with the knights' orders one tab on
            isEnabled = false;
            Window_PlayerUpgrades_2.Show();
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Prev)) {
            // Buildings, once the player's level allows them
            if (GameState.CanBuildOvermapBuildings()) {
                isEnabled = false;
                Window_OvermapBuilding.Show();
            }
        }
    }

    // Walks the hero by the movement input at the overmap speed upgrade's pace. The hero keeps to
    // the pathfinding grid's open cells: a step into a closed cell is tried along each axis alone
    // (sliding along the wall) and dropped if both are closed. A hero that stands off the open
    // cells can always step. True when the hero moved.
    private static bool MovePlayer() {
        Vector3 movementVector = InputHandler.GetMovementVector();
        if (movementVector == Vector3.zero) return false;
        if (movementVector.magnitude > 1f) {
            movementVector.Normalize();
        }

        Overmap_Hero player = Overmap.overmapPlayer;
        Vector3 position = player.GetPosition();
        Vector3 step = movementVector * GameState.overmapUpgrades.GetSpeed() * Time.deltaTime;

        Vector3 newPosition = position + step;
        if (!CanStep(position, newPosition)) {
            newPosition = position + new Vector3(step.x, 0f);
            if (!CanStep(position, newPosition)) {
                newPosition = position + new Vector3(0f, step.y);
                if (!CanStep(position, newPosition)) {
                    return false;
                }
            }
        }
        player.position = newPosition;
        return true;
    }

    private static bool CanStep(Vector3 position, Vector3 newPosition) {
        if (newPosition == position) return false;
        return MyPathfinding.instance.IsWalkable(newPosition) || !MyPathfinding.instance.IsWalkable(position);
    }
}
