using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player of a challenge battle: fixed values from the challenge's upgrades instead of the
/// campaign's upgrade levels.
/// </summary>
public class CustomPlayerInfo : PlayerInfo {

    private float passiveCombo;
    private int startingCombo;
    private int health;
    private float viewDistance;
    private float movementSpeed;
    private float dashSpeed;
    private float dashRecharge;
    private int specialsCounterMax;
    private int specialsBarsMax;

    // dashSpeed is 1.65 in every challenge; the callers do not name it. It sits between the
    // movement speed and the dash recharge.
    public CustomPlayerInfo(float passiveCombo, int startingCombo, int health, float viewDistance, float movementSpeed, float dashSpeed, float dashRecharge, int specialsCounterMax, int specialsBarsMax) {
        this.passiveCombo = passiveCombo;
        this.startingCombo = startingCombo;
        this.health = health;
        this.viewDistance = viewDistance;
        this.movementSpeed = movementSpeed;
        this.dashSpeed = dashSpeed;
        this.dashRecharge = dashRecharge;
        this.specialsCounterMax = specialsCounterMax;
        this.specialsBarsMax = specialsBarsMax;
    }

    // The values stand whatever the upgrade level Player.Init asks with.
    public override float GetCameraOrthographicSize() {
        return viewDistance;
    }

    public override int GetSpecialsBarsMax() {
        return specialsBarsMax;
    }

    public override float GetMovementSpeed(int level) {
        return movementSpeed;
    }

    public override int GetHealth(int level) {
        return health;
    }

    public override float GetDashRecharge(int level) {
        return dashRecharge;
    }

    public override int GetSpecialsCounterMax(int level) {
        return specialsCounterMax;
    }

    public override float GetPassiveCombo(int level) {
        return passiveCombo;
    }

    public override int GetStartingCombo(int level) {
        return startingCombo;
    }
}
