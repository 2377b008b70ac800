/*
 * Groups units under one gamepad button and color, keeps every squad of the battle in one static
 * list, and spawns reinforcements for a squad from its headquarters. Init_Static must run before
 * any squad is built, because the constructor adds to the list it creates. The headquarters must
 * be set before spawning, and the friendly lookups skip squads that have none. Units join through
 * ReceiveReassignedUnit, which also gives them the squad's behaviour, and leave through
 * RemoveUnit. The squad's position is its followed hero while it follows a living one, otherwise
 * its move point.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * A group of units ordered by one gamepad button, drawn in its color
 * The hero squad follows its knight (SetFollowable)
**/
public class Squad {

    // Every squad of the battle, both sides
    private static List<Squad> squadList;

    public static void Init_Static() {
        // Replaces the list, so squads of an earlier battle drop out of every lookup.
        squadList = new List<Squad>();
    }

    /// <summary>
    /// The player's squad ordered by that button, or null.
    /// </summary>
    public static Squad GetSquadWithButton(Player.GamepadButton gamepadButton) {
        // Returns the first match in creation order, so a later squad with the same button is
        // never found.
        foreach (Squad squad in GetFriendlySquadList()) {
            if (squad.gamepadButton == gamepadButton) return squad;
        }
        return null;
    }

    public static List<Squad> GetFriendlySquadList() {
        List<Squad> friendlySquadList = new List<Squad>();
        foreach (Squad squad in squadList) {
            // A squad with no headquarters set is counted on neither side.
            if (squad.headquarters != null && !squad.headquarters.IsEnemy()) friendlySquadList.Add(squad);
        }
        return friendlySquadList;
    }


    private Player.GamepadButton gamepadButton;
    private Color color;
    private IHeadquarters headquarters;
    private Unit.BehaviourType behaviourType;
    /// <summary>
    /// Where the squad was sent, kept at z 0; units of the Squad behaviour stand around it at their
    /// own offsets.
    /// </summary>
    private Vector3 moveTo;
    private List<Unit> unitList;
    private List<Hero> heroList;
    /// <summary>
    /// Reported as the squad's position in FollowFollowable, and preferred by GetHero over the
    /// heroes added to the list.
    /// </summary>
    private Hero followable;
    /// <summary>
    /// Zero until set, and NeedsUnits is false at zero, so such a squad spawns no reinforcements.
    /// </summary>
    private int squadMaxAmount;

    public Squad(Player.GamepadButton gamepadButton, Color color) {
        this.gamepadButton = gamepadButton;
        this.color = color;
        // A new squad's units hold at its move point until another behaviour is set.
        behaviourType = Unit.BehaviourType.Squad;
        unitList = new List<Unit>();
        heroList = new List<Hero>();
        // squadList is null until Init_Static has run.
        squadList.Add(this);
    }

    public Player.GamepadButton GetGamepadButton() {
        return gamepadButton;
    }

    public void SetHeadquarters(IHeadquarters headquarters) {
        this.headquarters = headquarters;
    }

    public void SetBehaviourType(Unit.BehaviourType behaviourType) {
        this.behaviourType = behaviourType;
        // Only units already in the squad change here; units added later get the behaviour in
        // ReceiveReassignedUnit.
        foreach (Unit unit in unitList) {
            unit.SetBehaviourType(behaviourType);
        }
    }

    public void SetMoveTo(Vector3 moveTo) {
        // Flattened to the z 0 plane, which is where MoveTowards also puts its destinations.
        moveTo.z = 0f;
        this.moveTo = moveTo;
    }

    public Vector3 GetMoveTo() {
        return moveTo;
    }

    // Where the squad is: its knight when it follows one, else where it was sent
    public Vector3 GetPosition() {
        // A dead or unset hero falls back to the move point.
        if (behaviourType == Unit.BehaviourType.FollowFollowable && followable != null && !followable.IsDead()) {
            return followable.GetPosition();
        }
        return moveTo;
    }

    public void AddHeroToSquad(Hero hero) {
        heroList.Add(hero);
    }

    public void SetFollowable(Hero hero) {
        followable = hero;
    }

    public bool IsHeroSquad() {
        return GetHero() != null;
    }

    public Hero GetHero() {
        // A set followable wins; otherwise the first hero added, or null when there is none.
        if (followable != null) return followable;
        return heroList.Count > 0 ? heroList[0] : null;
    }

    public void SetSquadMaxAmount(int squadMaxAmount) {
        this.squadMaxAmount = squadMaxAmount;
    }

    public int GetSquadMaxAmount() {
        return squadMaxAmount;
    }

    public bool NeedsUnits() {
        // With a maximum of 5 and 3 units the squad needs units. Dead units leave the list through
        // RemoveUnit, so their places open again.
        return unitList.Count < squadMaxAmount;
    }

    public void ReceiveReassignedUnit(Unit unit) {
        // Order matters: SetSquad switches the unit to Squad behaviour, then the squad's own
        // behaviour replaces that.
        unitList.Add(unit);
        unit.SetSquad(this);
        unit.SetBehaviourType(behaviourType);
    }

    public void RemoveUnit(Unit unit) {
        unitList.Remove(unit);
    }

    /// <summary>
    /// Spawns up to amount units toward the squad maximum and adds them to spawnedAmount.
    /// </summary>
    public void TriggerSpawnSquadReinforcements(int amount, ref int spawnedAmount) {
        // Needs SetHeadquarters first. The side picks the enemy kinds or the friendly F kinds.
        bool isEnemy = headquarters.IsEnemy();
        List<Unit.Type> typeList = isEnemy ?
            new List<Unit.Type>() { Unit.Type.Minion, Unit.Type.Arrow, Unit.Type.Shielder } :
            new List<Unit.Type>() { Unit.Type.FMinion, Unit.Type.FArrow, Unit.Type.FShielder };
        Dictionary<Unit.Type, float> dicUnitRatio = new Dictionary<Unit.Type, float>();
        foreach (Unit.Type type in typeList) {
            // Equal shares: with three kinds each gets 1/3. These ratios go to
            // GameHandler.GetNextSpawnType together with the units already in the squad.
            dicUnitRatio[type] = 1f / typeList.Count;
        }

        // Stops at the first of three limits: the squad is full, amount units have been counted,
        // or the side's soldier pool is empty. spawnedAmount is passed by reference, so several
        // squads can draw on one amount, such as 10, in turn.
        while (NeedsUnits() && spawnedAmount < amount && GameHandler.mapArmiesFighting.GetSoldierAmount(isEnemy) > 0) {
            Unit.Type type = GameHandler.GetNextSpawnType(unitList, dicUnitRatio);
            int level = GameHandler.GetNextSpawnLevel(type);
            // Spawned as a Roamer; ReceiveReassignedUnit below replaces that with the squad's
            // behaviour.
            Unit unit = GameHandler.SpawnUnit(type, headquarters.GetSquadSpawnPosition(), Unit.BehaviourType.Roamer, level);
            ReceiveReassignedUnit(unit);
            spawnedAmount++;
            GameHandler.mapArmiesFighting.UnitSpawned(isEnemy);
            // Broadcast when this spawn took the last soldier; the loop condition then ends the
            // loop.
            if (GameHandler.mapArmiesFighting.GetSoldierAmount(isEnemy) <= 0) {
                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Army_Depleted);
            }
        }
    }
}
