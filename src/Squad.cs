using System.Collections.Generic;
using UnityEngine;

/*
 * A group of units ordered by one gamepad button, drawn in its color
 * The hero squad follows its knight (SetFollowable)
**/
public class Squad {

    public static void Init_Static() {
        throw new System.NotImplementedException();
    }

    public static Squad GetSquadWithButton(Player.GamepadButton gamepadButton) {
        throw new System.NotImplementedException();
    }

    public static List<Squad> GetFriendlySquadList() {
        throw new System.NotImplementedException();
    }


    private Player.GamepadButton gamepadButton;
    private Color color;

    public Squad(Player.GamepadButton gamepadButton, Color color) {
        this.gamepadButton = gamepadButton;
        this.color = color;
    }

    public Player.GamepadButton GetGamepadButton() {
        return gamepadButton;
    }

    public void SetHeadquarters(IHeadquarters headquarters) {
        throw new System.NotImplementedException();
    }

    public void SetBehaviourType(Unit.BehaviourType behaviourType) {
        throw new System.NotImplementedException();
    }

    public void SetMoveTo(Vector3 moveTo) {
        throw new System.NotImplementedException();
    }

    public Vector3 GetMoveTo() {
        throw new System.NotImplementedException();
    }

    public Vector3 GetPosition() {
        throw new System.NotImplementedException();
    }

    public void AddHeroToSquad(Hero hero) {
        throw new System.NotImplementedException();
    }

    public void SetFollowable(Hero hero) {
        throw new System.NotImplementedException();
    }

    public bool IsHeroSquad() {
        throw new System.NotImplementedException();
    }

    public Hero GetHero() {
        throw new System.NotImplementedException();
    }

    public void SetSquadMaxAmount(int squadMaxAmount) {
        throw new System.NotImplementedException();
    }

    public int GetSquadMaxAmount() {
        throw new System.NotImplementedException();
    }

    public bool NeedsUnits() {
        throw new System.NotImplementedException();
    }

    public void ReceiveReassignedUnit(Unit unit) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Spawns up to amount units toward the squad maximum and adds them to spawnedAmount.
    /// </summary>
    public void TriggerSpawnSquadReinforcements(int amount, ref int spawnedAmount) {
        throw new System.NotImplementedException();
    }
}
