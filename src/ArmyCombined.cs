/*
 * Merges several armies into one combined Army for a battle, then splits the surviving total back
 * among them. The constructor sums member counts into a new Army of type Combined, held by an
 * ArmyCombined_ArmyHolder that takes its enemy flag from the first member and reports the summed
 * member maximum. Battle losses land on the combined Army; BattleOver then redistributes its count
 * to the members and notifies heroes, roamers and convoys.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArmyCombined {

    // WARNING.

    // The ArmyCombined is NOT a true decorator.
    // It wraps multiple armies, adds the property of one, to the other.

    private List<Army> armyList;
    public Army army;
    private ArmyCombined_ArmyHolder armyHolder;

    public ArmyCombined(List<Army> armyList) {
	this.armyList = armyList;
	// Armies will merge their soldiers.
	int soldierAmount = 0;
	foreach (Army army in armyList) {
	    soldierAmount += army.soldierAmount;
	}

        // Indexing armyList[0] throws on an empty list, so at least one army is required.
        armyHolder = new ArmyCombined_ArmyHolder(this, armyList[0].IsEnemy());
	army = new Army(armyHolder, Army.Type.Combined, soldierAmount);
        // The holder needs the Army for IsDead and GetArmy and the Army needs the holder, so the
        // link is closed once both exist.
        armyHolder.SetArmy(army);
    }

    public void AddArmy(Army army) {
	armyList.Add(army);
        // Adds the new member's count to the combined total, so a later BattleOver shares it out
        // too.
        this.army.AddSoldierAmount(army.soldierAmount);
    }

    public int GetSoldierAmountMax() {
	int soldierAmountMax = 0;
	foreach (Army army in armyList) {
	    soldierAmountMax += army.armyHolder.GetSoldierAmountMax();
	}
	return soldierAmountMax;
    }

    public List<Overmap_Hero> GetHeroesInArmies() {
	List<Overmap_Hero> heroList = new List<Overmap_Hero>();
	foreach (Army army in armyList) {
	    Overmap_Hero hero = Overmap_Hero.GetHeroWithArmy(army);
	    if (hero != null) {
		heroList.Add(hero);
	    }
	}
	return heroList;
    }

    // LOGIC
    public void BattleOver() {

        float time = Time.realtimeSinceStartup;

	string debug = "" + army.IsEnemy();

	// Starting soldierCount
	int soldierAmount = 0;
	foreach (Army army in armyList) {
	    soldierAmount += army.soldierAmount;
	}

	// Distribute soldiers to armies before combining.
	int armyCombinedSoldierAmount = army.soldierAmount;

	debug += " T: " + soldierAmount + " -> " + armyCombinedSoldierAmount;

	debug += " 1:" + (Time.realtimeSinceStartup * 1000f - time * 1000f);

        int proposedSoldierAmount = 0;

	// First pass, possibly distribute less soldiers to ensure none are over max.
	foreach (Army army in armyList) {
	    int armySoldierAmount = army.soldierAmount;
	    // Each member's share is proportional to its count before the battle; if all started at
	    // zero, 0/0 gives NaN, treated as a zero share. E.g. members of 30 and 10 with 20 combined
	    // soldiers left get floor(15) and floor(5).
	    float armyPortion = armySoldierAmount * 1f/ soldierAmount;
	    if (float.IsNaN(armyPortion)) {
		armyPortion = 0;
	    }
	    int armySoldierIncrease = (int)Mathf.Floor(armyCombinedSoldierAmount * armyPortion);
            if (armySoldierIncrease > army.armyHolder.GetSoldierAmountMax()) {
                armySoldierIncrease = army.armyHolder.GetSoldierAmountMax();
            }
            proposedSoldierAmount += armySoldierIncrease;
	    army.soldierAmount = armySoldierIncrease;
	}

	debug += " 9:" + (Time.realtimeSinceStartup * 1000f - time * 1000f);

	int startIndex = 0;

        // Increase armies stats in order up to maximum value.
        List<Army> armyTransfer = new List<Army>();
        foreach (Army army in armyList) {
            if (army.soldierAmount < army.armyHolder.GetSoldierAmountMax()) {
                armyTransfer.Add(army);
            }
        }

        // Flooring and capping can leave soldiers unassigned; this hands them out one at a time,
        // round-robin, to members still below their max, dropping each member as it fills.
        while (proposedSoldierAmount < armyCombinedSoldierAmount && armyTransfer.Count > 0) {
            Army army = armyTransfer[startIndex];
            if (army.soldierAmount < army.armyHolder.GetSoldierAmountMax()) {
                proposedSoldierAmount++;
                army.soldierAmount++;
                if (army.soldierAmount >= army.armyHolder.GetSoldierAmountMax()) {
                    armyTransfer.RemoveAt(startIndex);
                    if (startIndex >= armyTransfer.Count) {
                        startIndex = 0;
                    }
                } else {
                    startIndex = (startIndex + 1)%armyTransfer.Count;
                }
            }
        }

	debug += " 2:" + (Time.realtimeSinceStartup * 1000f - time * 1000f);

	startIndex = 0;

	// If every member is full and soldiers remain, the rest are spread round-robin over all
	// members, ignoring their max.
	while (proposedSoldierAmount < armyCombinedSoldierAmount) {
	    armyList[startIndex].soldierAmount++;
	    startIndex = (startIndex + 1)%armyList.Count;
	    proposedSoldierAmount++;
	}

	debug += " 3:" + (Time.realtimeSinceStartup * 1000f - time * 1000f) + " " + proposedSoldierAmount + "->" + armyCombinedSoldierAmount;


	List<Overmap_Hero> heroes = GetHeroesInArmies();

	foreach (Overmap_Hero hero in heroes) {
	    hero.BattleOver();
	}

	debug += " 4:" + (Time.realtimeSinceStartup * 1000f - time * 1000f);

	foreach (Army army in armyList) {
	    if (army.armyHolder is Overmap_Roamer) {
		((Overmap_Roamer)army.armyHolder).BattleOver();
	    }
	    if (army.armyHolder is Overmap_Convoy) {
		((Overmap_Convoy)army.armyHolder).BattleOver();
	    }
	}

	debug += " 5:" + (Time.realtimeSinceStartup * 1000f - time * 1000f);
    }

    public bool ContainsArmy(Army army) {
	for (int i = 0; i < armyList.Count; i++) {
	    if (army == armyList[i]) {
		return true;
	    }
	}
        // The combined Army itself also counts as contained.
        return this.army == army;
    }
}
