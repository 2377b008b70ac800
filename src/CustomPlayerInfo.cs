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
}
