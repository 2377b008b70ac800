/*
 * Overmap structures of three kinds, owned by either side. Each one needs 30 seconds of
 * AddProgress time to be built, after which Update runs a timer whose action depends on the type.
 * A trebuchet throws a rock at a random living opposing unit in range every 4 seconds, a safehouse
 * sends a soldier convoy to its side's closest castle every 20 seconds, and a mine sends a gold
 * convoy on the same period; the upgrade level scales each payload. A building holds a garrison
 * army so it can defend in an Overmap_Battle, and static helpers price, place, list and save
 * buildings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using myNameSpace;
using UnityEngine;

public class Overmap_Building : IArmyHolder, IOvermapBattleable
{
    public enum Type
    {
        Trebuchet,
        Safehouse,
        Mine,
    }
    
    public Type type;
    public bool isEnemy;
    public Vector2 position;
    /// <summary>
    /// Build fraction from 0 to 1; it is clamped at 1, where IsBuilt becomes true.
    /// </summary>
    private float progress;
    private Army army;

    /// <summary>
    /// Ranges from 0 to 3; CanUpgrade blocks further purchases at 3.
    /// </summary>
    public int upgradeLevel;
    /// <summary>
    /// Seconds accumulated toward the next type-specific action; it is saved, so the countdown
    /// survives a reload.
    /// </summary>
    private float timer;

    public Overmap_Building(Vector3 position, bool isEnemy, Type type)
    {
        this.position = position;
        this.isEnemy = isEnemy;
        this.type = type;
        progress = 0;
        this.upgradeLevel = 0;
        // Starts with a full garrison, as reported by GetSoldierAmountMax.
        army = new Army(this, Army.Type.Convoy, GetSoldierAmountMax());
    }

    /// <summary>
    /// Reads the fields in the order Save writes them, and restores the garrison at its saved
    /// soldier count rather than at full strength.
    /// </summary>
    public Overmap_Building(string save)
    {
        string[] data = MyUtils.SplitString(save, "#OVERMAPBUILDING#");
        type = MyUtils.GetEnumFromString<Type>(data[0]);
        isEnemy = data[1] == "1";
        position = MyUtils.Load_Vector2(data[2]);
        progress = MyUtils.Load_Float(data[3]);
        upgradeLevel = int.Parse(data[4]);
        timer = MyUtils.Load_Float(data[5]);
        
        this.army = new Army(this, Army.Type.Convoy, int.Parse(data[6]));
    }

    public void Update()
    {
        // Unbuilt buildings do nothing here; only AddProgress advances them.
        if (IsBuilt())
        {
            switch (type)
            {
                case Type.Trebuchet:
                // The default case shares the trebuchet branch, so any type not listed fires
                // rocks.
                default:
                    timer += Overmap.deltaTime;
                    if (timer >= 4f)
                    {
                        // Subtracting 4 keeps the overshoot; for example, a timer of 4.3 leaves
                        // 0.3 toward the next shot.
                        timer -= 4f;
                        var inRange =
                            Overmap.GetOvermapBattleableListWithinRange(position, GetBuildingRange(), !isEnemy);
                        for (int i = 0; i < inRange.Count; i++)
                        {
                            // Dead units are dropped, with i-- so the next one is not skipped; if
                            // none remain, no rock is thrown this period.
                            if (inRange[i].IsDead())
                            {
                                inRange.RemoveAt(i);
                                i--;
                            }
                        }

                        if (inRange.Count > 0)
                        {
                            // Random.Range with int arguments excludes the upper bound, so any
                            // index from 0 to Count-1 can be picked.
                            var foe = inRange[UnityEngine.Random.Range(0, inRange.Count)];

                            int damage = 15;
                            // Rock damage by level is 15, 24, 32 and 40; any other level uses 15.
                            switch (upgradeLevel)
                            {
                                case 0:
                                default:
                                    damage = 15;
                                    break;
                                case 1:
                                    damage = 24;
                                    break;
                                case 2:
                                    damage = 32;
                                    break;
                                case 3:
                                    damage = 40;
                                    break;
                            }

                            Overmap.SpawnRock(position, foe, damage);
                        }
                    }

                    break;
                case Type.Safehouse:
                    timer += Overmap.deltaTime;
                    if (timer >= 20f)
                    {
                        timer -= 20f;
                        var castle = Overmap.GetClosestCastle(position, isEnemy);

                        // With no castle of this side, the period passes without a convoy.
                        if (castle != null)
                        {
                            if (castle.CanReceiveSafehouseReinforcements())
                            {
                                // Soldiers per convoy by level are 40, 50, 70 and 80.
                                int amount = 40;
                                switch (upgradeLevel)
                                {
                                    case 0:
                                    default:
                                        amount = 40;
                                        break;
                                    case 1:
                                        amount = 50;
                                        break;
                                    case 2:
                                        amount = 70;
                                        break;
                                    case 3:
                                        amount = 80;
                                        break;
                                }

                                Overmap.SpawnConvoy(position, isEnemy, castle, amount, 0);
                            }
                            else
                            {
                                // The period is not wasted: setting the timer to 17 retries after
                                // 3 more seconds instead of 20.
                                timer = 17f;
                            }
                        }
                    }

                    break;
                case Type.Mine:
                    timer += Overmap.deltaTime;
                    if (timer >= 20f)
                    {
                        timer -= 20f;
                        var castle = Overmap.GetClosestCastle(position, isEnemy);

                        if (castle != null)
                        {
                            int amount = 30;
                            switch (upgradeLevel)
                            {
                                case 0:
                                default:
                                    amount = 30;
                                    break;
                                case 1:
                                    amount = 40;
                                    break;
                                case 2:
                                    amount = 50;
                                    break;
                                case 3:
                                    amount = 60;
                                    break;
                            }

                            // A mine convoy carries 1 soldier and the gold amount, which is 30,
                            // 40, 50 or 60 by level.
                            Overmap.SpawnConvoy(position, isEnemy, castle, 1, amount);
                        }
                    }

                    break;
            }
        }
        else
        {
        }
    }

    public void AddProgress(float deltaTime)
    {
        if (IsBuilt())
        {
            return;
        }
        // For example, a deltaTime of 0.5 adds 1/60 of the build.
        progress += deltaTime / 30f;
        if (progress >= 1f)
        {
            GameState_Stats.AddStats(GameState_Stats.Type.BuiltOvermapBuilding);
            switch (this.type)
            {
                case Type.Trebuchet:
                    GameState_Stats.AddStats(GameState_Stats.Type.BuiltOvermapBuilding_Trebuchet);
                    break;
                case Type.Safehouse:
                    GameState_Stats.AddStats(GameState_Stats.Type.BuiltOvermapBuilding_Safehouse);
                    break;
                case Type.Mine:
                    GameState_Stats.AddStats(GameState_Stats.Type.BuiltOvermapBuilding_Mine);
                    break;
            }
            // Clamping to 1, together with the early return above, makes the stats and the built
            // event fire once.
            progress = 1f;
            Event_Speaker.Broadcast(Event_Trigger.Overmap_BuildingBuilt, this);
        }
    }

    public bool IsBuilt()
    {
        return progress >= 1f;
    }

    public float GetProgress()
    {
        return progress;
    }

    /// <summary>
    /// For trebuchets the value drops by level: 11, 9, 7, 5. Every other type returns 0.
    /// </summary>
    public float GetTrebuchetBattleTimerMax()
    {
        if (type == Type.Trebuchet)
        {
            switch (upgradeLevel)
            {
                case 0:
                default:
                    return 11f;
                case 1:
                    return 9f;
                case 2:
                    return 7f;
                case 3:
                    return 5f;
            }
        }

        return 0f;
    }

    public bool CanUpgrade()
    {
        return upgradeLevel < 3;
    }

    public int GetUpgradeCost()
    {
        return GetUpgradeCost(upgradeLevel);
    }
    
    /// <summary>
    /// Price to go from level to level+1: trebuchet 100, 200, 300; safehouse and mine 300, 500,
    /// 1000. Any other level, including 3, falls back to the level-0 price, but TryUpgrade only
    /// asks while the level is below 3.
    /// </summary>
    public int GetUpgradeCost(int level)
    {
        switch (type)
        {
            case Type.Trebuchet:
            default:
                switch (level)
                {
                    case 0:
                    default:
                        return 100;
                    case 1:
                        return 200;
                    case 2:
                        return 300;
                }
            case Type.Safehouse:
                switch (level)
                {
                    case 0:
                    default:
                        return 300;
                    case 1:
                        return 500;
                    case 2:
                        return 1000;
                }
            case Type.Mine:
                switch (level)
                {
                    case 0:
                    default:
                        return 300;
                    case 1:
                        return 500;
                    case 2:
                        return 1000;
                }
        }
    }

    /// <summary>
    /// Returns false at level 3 or when gold is short. Gold is removed only on success, before the
    /// level rises and the upgrade event is broadcast.
    /// </summary>
    public bool TryUpgrade()
    {
        if (CanUpgrade())
        {
            int upgradeCost = GetUpgradeCost();
            if (GameState.CanAfford(upgradeCost))
            {
                GameState.RemoveGold(upgradeCost);
                this.upgradeLevel++;
                Event_Speaker.Broadcast(Event_Trigger.Overmap_BuildingUpgraded, this);
                return true;
            }

            return false;
        }

        return false;
    }

    public void NodeRaided()
    {
    }
    
    public int GetOvermapBattleDamage()
    {
        // Buildings deal no damage in automatic battles, though Overmap_Battle still raises each
        // side's damage to at least 1.
        return 0;
    }

    // IArmyHolder functions

    public void OvermapDamage(int damage)
    {
        // Unlike a convoy, a building does not react to death here; its removal waits for
        // EndOvermapBattle.
        GetArmy().RemoveSoldierAmount(damage);
    }

    public void BeginOvermapBattle(Overmap_Battle overmapBattle)
    {
    }

    public void BattleOver()
    {
        EndOvermapBattle();
    }

    public void EndOvermapBattle()
    {
        // Only a depleted garrison ends the building, through Overmap.BuildingDiedInOvermapBattle;
        // a surviving building has no battle state to reset.
        if (IsDead())
        {
            Overmap.BuildingDiedInOvermapBattle(this);
        }
        else
        {
        }
    }
    
    // IOvermapBattler Interface
    public OvermapNode GetDefendingOvermapNode()
    {
        // Overmap_Battle.BeginBattle adds this node to the map when it is temporary.
        return Overmap.GenerateOvermapBuildingNode(this);
    }

    public Vector3 GetPosition()
    {
        return position;
    }

    public bool IsEnemy()
    {
        return isEnemy;
    }

    public bool IsPlayer()
    {
        return false;
    }
    
    public bool IsDead()
    {
        return army.IsDepleted();
    }

    public Army GetArmy()
    {
        return army;
    }
    
    public bool CanBeAttacked()
    {
        return true;
    }
    
    public int GetSoldierAmountMax()
    {
        // This constant sets the constructor's fresh garrison to 10 soldiers.
        return 10;
    }

    public string GetName()
    {
        return GetName(type);
    }
    
    public static string GetName(Type type)
    {
        switch (type)
        {
            case Type.Mine:
            default:
                return Localization.GetString(Localization.Key.Building_Mine);
            case Type.Trebuchet:
                return Localization.GetString(Localization.Key.Building_Trebuchet);
            case Type.Safehouse:
                return Localization.GetString(Localization.Key.Building_Safehouse);
        }
    }

    public string GetUpgradeDescription()
    {
        return GetUpgradeDescription(type);
    }

    public static string GetUpgradeDescription(Type type)
    {
        switch (type)
        {
            case Type.Mine:
            default:
                return Localization.GetString(Localization.Key.BuildingUpgrade_Mine);
            case Type.Trebuchet:
                return Localization.GetString(Localization.Key.BuildingUpgrade_Trebuchet);
            case Type.Safehouse:
                return Localization.GetString( Localization.Key.BuildingUpgrade_Safehouse);
        }
    }
    
    public string GetDescription()
    {
        return GetDescription(type);
    }

    public static string GetDescription(Type type)
    {
        switch (type)
        {
            case Type.Mine:
            default:
                return Localization.GetString(Localization.Key.BuildingDescription_Mine);
            case Type.Trebuchet:
                return Localization.GetString(Localization.Key.BuildingDescription_Trebuchet);
            case Type.Safehouse:
                return Localization.GetString(Localization.Key.BuildingDescription_Safehouse);
        }
    }

    public static int GetBuildCost(Type type)
    {
        switch (type)
        {
            case Type.Trebuchet:
            default:
                return 100;
            case Type.Safehouse:
                return 300;
            case Type.Mine:
                return 300;
        }
    }
    
    /// <summary>
    /// Sets errorCode to 0 when a same-type building is in range, 1 when gold is short, and -1 on
    /// success. The range check runs first, so a blocked placement costs nothing.
    /// </summary>
    public static bool TryBuild(Type type, Vector2 position, bool isEnemy, out int errorCode)
    {
        if (IsPositionInsideOtherBuildingRange(position, type))
        {
            errorCode = 0;
            return false;
        }
        
        // Test costs
        int cost = GetBuildCost(type);
        if (GameState.CanAfford(cost))
        {
            GameState.RemoveGold(cost);
            
            Overmap.SpawnBuilding(position, isEnemy, type);

            errorCode = -1;
            return true;
        }
        else
        {
            errorCode = 1;
            return false;
        }
    }

    public float GetBuildingRange()
    {
        return GetBuildingRange(type);
    }
    
    /// <summary>
    /// Every type returns 200. The value serves as the trebuchet's firing range and as the minimum
    /// spacing between buildings of one type.
    /// </summary>
    public static float GetBuildingRange(Type type)
    {
        switch (type)
        {
            case Type.Trebuchet:
            default:
                return 200f;
            case Type.Safehouse:
                return 200f;
            case Type.Mine:
                return 200f;
        }
    }

    public static List<Overmap_Building> GetBuildingList()
    {
        // Returns a copy, so callers can change it without touching Overmap.buildingList.
        return new List<Overmap_Building>(Overmap.buildingList);
    }

    public static List<Overmap_Building> GetBuildingListOfType(Type type)
    {
        var list = new List<Overmap_Building>();

        foreach (var building in Overmap.buildingList)
        {
            if (building.type == type)
            {
                list.Add(building);
            }
        }

        return list;
    }

    /// <summary>
    /// Only buildings of the same type count, on either side, and a distance of exactly 200 already
    /// blocks. The Vector2 argument becomes a Vector3 with z 0 for the distance check.
    /// </summary>
    public static bool IsPositionInsideOtherBuildingRange(Vector2 position, Type type)
    {
        var list = GetBuildingListOfType(type);

        foreach (var building in list)
        {
            if (Vector3.Distance(position, building.GetPosition()) <= GetBuildingRange(type))
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Returns the first same-type building within range in list order, or null if there is none.
    /// </summary>
    public static Overmap_Building GetBuildingWithRange(Vector2 position, Type type)
    {
        var list = GetBuildingListOfType(type);

        foreach (var building in list)
        {
            if (Vector3.Distance(position, building.GetPosition()) <= GetBuildingRange(type))
            {
                return building;
            }
        }

        return null;
    }

    /// <summary>
    /// True when at least one type is both placeable here and affordable; false if every type is
    /// blocked or too costly.
    /// </summary>
    public static bool CanAffordAndBuildAnythingHere(Vector2 position)
    {
        Type[] toCheck =
        {
            Type.Mine,
            Type.Safehouse,
            Type.Trebuchet,
        };

        foreach (var type in toCheck)
        {
            if (IsPositionInsideOtherBuildingRange(position, type) == false)
            {
                int cost = GetBuildCost(type);
                if (GameState.CanAfford(cost))
                {
                    return true;
                }
            }
        }

        return false;
    }
    
    public static string Save_Static(Overmap_Building single)
    {
        return single.Save();
    }

    public string Save()
    {
        // The order must match the string constructor. The type is written by name for
        // GetEnumFromString, and the garrison's current soldier count is stored.
        string[] data =
        {
            "" + type,
            isEnemy ? "1" : "0",
            MyUtils.Save_Vector2(position),
            "" + MyUtils.Save_Float(progress),
            "" + upgradeLevel,
            "" + MyUtils.Save_Float(timer),
            "" + army.soldierAmount,
        };

        return string.Join("#OVERMAPBUILDING#", data);
    }
    
    public static Overmap_Building Load(string save)
    {
        return new Overmap_Building(save);
    }
}
