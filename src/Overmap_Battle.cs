/*
 * Runs automatic overmap battles between two sides of IOvermapBattleable units at a node.
 * BeginBattle refuses units that are already fighting and adds a temporary defending node to the
 * map if needed. It then builds the battle, which joins the static instanceList and broadcasts a
 * start event, and tells both units. Update_Static trades damage once per second of accumulated
 * time until one side is empty, then reports the outcome to the node, broadcasts an end event and
 * drops the battle. Init_Static must run before any battle exists, and LoadedOvermap settles
 * restored battles without dealing damage.
 */
using System.Collections.Generic;
using myNameSpace;
using UnityEngine;

public class Overmap_Battle
{
    /// <summary>
    /// Every live battle. The constructor fills it and Update_Static and LoadedOvermap empty it; it
    /// stays null until Init_Static runs.
    /// </summary>
    public static List<Overmap_Battle> instanceList;
    /// <summary>
    /// The node position, or for wilderness battles the midpoint between the two starting units.
    /// </summary>
    public Vector3 worldBattleLocationPosition;
    public OvermapNode battleLocationOvermapNode;

    // Unit lists
    public List<IOvermapBattleable> friendlyList;
    /// <summary>
    /// A unit's side comes from its own IsEnemy, not from whether it attacked; non-enemy units go
    /// to friendlyList.
    /// </summary>
    public List<IOvermapBattleable> enemyList;

    /// <summary>
    /// Seconds left until the next damage exchange; starting at 1 puts the first exchange one
    /// second after creation.
    /// </summary>
    public float tickTimer = 1f;
    /// <summary>
    /// Meaningful only once a side is empty; set when the battle resolves and read through
    /// DidDefendersWin when it is retired.
    /// </summary>
    private bool defendersWon;

    public Overmap_Battle(IOvermapBattleable unitA, IOvermapBattleable unitB, OvermapNode overmapNode)
    {
        this.battleLocationOvermapNode = overmapNode;

        // Registration happens before the units are sorted, so Init_Static must already have
        // created instanceList.
        instanceList.Add(this);

        friendlyList = new List<IOvermapBattleable>();
        enemyList = new List<IOvermapBattleable>();

        AddUnit(unitA);
        AddUnit(unitB);

        worldBattleLocationPosition = overmapNode.GetPosition();
        if (overmapNode.type == OvermapNode.Type.Wilderness)
        {
            // For example, unitA at (0,0) and unitB at (10,4) give a battle position of (5,2).
            worldBattleLocationPosition = unitA.GetPosition() + (unitB.GetPosition() - unitA.GetPosition())*0.5f;
        }
        
        Event_Speaker.Broadcast(Event_Trigger.Overmap_Battle_Start, this);
    }

    public static void Init_Static()
    {
        instanceList = new List<Overmap_Battle>();
    }
    
    private bool DidDefendersWin()
    {
        return defendersWon;
    }

    public void AddUnit(IOvermapBattleable unit)
    {
        if (unit.IsEnemy())
        {
            enemyList.Add(unit);
        }
        else
        {
            friendlyList.Add(unit);
        }
    }

    /// <summary>
    /// The soldiers go to the first unit of the chosen side, so that side must not be empty or the
    /// [0] index throws.
    /// </summary>
    public void ReceiveReinforcements(bool isEnemy, int soldierAmount)
    {
        if (isEnemy)
        {
            this.enemyList[0].GetArmy().AddSoldierAmount(soldierAmount);
        }
        else
        {
            this.friendlyList[0].GetArmy().AddSoldierAmount(soldierAmount);
        }
    }

    public List<Army> GetFriendlyArmies()
    {
        List<Army> list = new List<Army>();
        foreach (IOvermapBattleable unit in friendlyList)
        {
            list.Add(unit.GetArmy());
        }
        return list;
    }
    
    public List<Army> GetEnemyArmies()
    {
        List<Army> list = new List<Army>();
        foreach (IOvermapBattleable unit in enemyList)
        {
            list.Add(unit.GetArmy());
        }
        return list;
    }

    private void Update(float deltaTime)
    {
        // The battle freezes while Overmap.IsCurrentlyEngagedInBattle reports any participant's
        // army, so neither the timer nor any soldier counts change.
        if (IsAnyoneEngagedInPlayerBattle())
        {
            return;
        }
        tickTimer -= deltaTime;
        if (tickTimer <= 0f)
        {
            // Adding 1 instead of resetting keeps the overshoot: a timer at 0.2 with deltaTime 0.5
            // goes to -0.3, then to 0.7. At most one exchange runs per call, even when deltaTime
            // is longer than a second.
            tickTimer += 1f;
            int friendlyDamage = 0;
            int enemyDamage = 0;

            foreach (IOvermapBattleable unit in friendlyList)
            {
                friendlyDamage += unit.GetOvermapBattleDamage();
            }

            foreach (IOvermapBattleable unit in enemyList)
            {
                enemyDamage += unit.GetOvermapBattleDamage();
            }
            
            // Integer division splits each side's total across the opposing units before rounding.
            // For example, friendly damage 3+4=7 against 2 enemies gives 3 per enemy; an empty
            // side counts as 1.
            enemyDamage = Mathf.RoundToInt(enemyDamage / Mathf.Max(1, friendlyList.Count));
            friendlyDamage = Mathf.RoundToInt(friendlyDamage / Mathf.Max(1, enemyList.Count));

            // The floor of 1 makes a side whose units deal 0, such as buildings, still inflict 1
            // per tick.
            if (enemyDamage < 1)
            {
                enemyDamage = 1;
            }
                
            if (friendlyDamage < 1)
            {
                friendlyDamage = 1;
            }

            // With the boost active, enemy damage 5 becomes (5+3)*2 = 16 and friendly damage 4
            // becomes 2, still floored at 1.
            if (GameState.IsEnemyMidGameMassiveBoostActive())
            {
                enemyDamage += 3;
                enemyDamage *= 2;
                
                friendlyDamage = Mathf.RoundToInt((friendlyDamage / 2f));
                if (friendlyDamage < 1)
                {
                    friendlyDamage = 1;
                }
            }

            // Both damage values are fixed above, so the two sides strike at the same time; a unit
            // removed here still dealt its damage this tick. The i-- keeps the index on the
            // element that slid into the freed slot.
            for (int i = 0; i < friendlyList.Count; i++)
            {
                IOvermapBattleable unit = friendlyList[i];
                unit.GetArmy().RemoveSoldierAmount(enemyDamage);

                if (unit.GetArmy().IsDepleted())
                {
                    unit.EndOvermapBattle();
                    
                    OvermapFeed.AddEvent_UnitDied(unit, enemyList);

                    friendlyList.Remove(unit);
                    i--;
                }
            }
            
            for (int i = 0; i < enemyList.Count; i++)
            {
                IOvermapBattleable unit = enemyList[i];
                unit.GetArmy().RemoveSoldierAmount(friendlyDamage);
                
                if (unit.GetArmy().IsDepleted())
                {
                    unit.EndOvermapBattle();
                    
                    OvermapFeed.AddEvent_UnitDied(unit, friendlyList);
                    
                    enemyList.Remove(unit);
                    i--;
                }
            }

            // When a side is wiped out, the survivors are released and their list is cleared, so
            // both lists end empty and IsBattleOver is true. If both sides fall in the same tick,
            // this first branch decides the winner. The defenders won if the node is an enemy node
            // and the friendlies fell.
            if (friendlyList.Count == 0)
            {
                defendersWon = battleLocationOvermapNode.IsEnemy();
                foreach (IOvermapBattleable unit in enemyList)
                {
                    unit.EndOvermapBattle();
                }
                enemyList.Clear();
            }
            else if (enemyList.Count == 0)
            {
                defendersWon = !battleLocationOvermapNode.IsEnemy();
                foreach (IOvermapBattleable unit in friendlyList)
                {
                    unit.EndOvermapBattle();
                }
                friendlyList.Clear();
            }
            else
            {
                
            }
        }
    }

    /// <summary>
    /// Scans every battle's two lists and compares each unit's army with ==, returning true at the
    /// first match.
    /// </summary>
    public static bool IsArmyEngagedInBattle(Army army)
    {
        for (int i = 0; i < instanceList.Count; i++)
        {
            Overmap_Battle overmapBattle = instanceList[i];
            for (int j = 0; j < overmapBattle.friendlyList.Count; j++)
            {
                if (overmapBattle.friendlyList[j].GetArmy() == army)
                {
                    return true;
                }
            }
            for (int j = 0; j < overmapBattle.enemyList.Count; j++)
            {
                if (overmapBattle.enemyList[j].GetArmy() == army)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool IsAnyoneEngagedInPlayerBattle()
    {
        foreach (IOvermapBattleable unit in friendlyList)
        {
            if (Overmap.IsCurrentlyEngagedInBattle(unit.GetArmy()))
            {
                return true;
            }
        }
        foreach (IOvermapBattleable unit in enemyList)
        {
            if (Overmap.IsCurrentlyEngagedInBattle(unit.GetArmy()))
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Uses the same removal and outcome rules as the tick in Update, but deals no damage and
    /// writes no feed entries. It settles soldier counts that were already depleted when loaded.
    /// </summary>
    private void TestBattleSoldierAmount()
    {
        for (int i = 0; i < friendlyList.Count; i++)
        {
            IOvermapBattleable unit = friendlyList[i];
            if (unit.GetArmy().IsDepleted())
            {
                unit.EndOvermapBattle();
                
                friendlyList.Remove(unit);
                i--;
            }
        }
            
        for (int i = 0; i < enemyList.Count; i++)
        {
            IOvermapBattleable unit = enemyList[i];
            if (unit.GetArmy().IsDepleted())
            {
                unit.EndOvermapBattle();
                
                enemyList.Remove(unit);
                i--;
            }
        }
        
        if (friendlyList.Count == 0)
        {
            defendersWon = battleLocationOvermapNode.IsEnemy();
            foreach (IOvermapBattleable unit in enemyList)
            {
                unit.EndOvermapBattle();
            }
            enemyList.Clear();
        }
        else if (enemyList.Count == 0)
        {
            defendersWon = !battleLocationOvermapNode.IsEnemy();
            foreach (IOvermapBattleable unit in friendlyList)
            {
                unit.EndOvermapBattle();
            }
            friendlyList.Clear();
        }
        else
        {
                
        }
    }

    public bool IsBattleOver()
    {
        return friendlyList.Count == 0 || enemyList.Count == 0;
    }
    
    
    /// <summary>
    /// Returns null and creates nothing if either unit is already in a battle. The defending node
    /// comes from the defender; temporary nodes are added to Overmap before the battle refers to
    /// them.
    /// </summary>
    public static Overmap_Battle BeginBattle(IOvermapBattleable attacker, IOvermapBattleable defender)
    {
        Overmap_Battle atkBattle = GetBattleWithUnit(attacker);
        Overmap_Battle defBattle = GetBattleWithUnit(defender);
        
        if (atkBattle != null)
        {
            Debug.Log("###### Attacker already in battle! Bug!");
            return null;
        }
        
        if (defBattle != null)
        {
            Debug.Log("###### Attacker already in battle! Bug!");
            return null;
        }
        
        OvermapNode defendingOvermapNode = defender.GetDefendingOvermapNode();
        
        if (defendingOvermapNode.IsTemporaryNode())
        {
            Overmap.AddTemporaryNode(defendingOvermapNode);
        }
        
        // The battle is constructed, and so already in instanceList, before either unit's
        // BeginOvermapBattle sees it.
        Overmap_Battle overmapBattle = new Overmap_Battle(attacker, defender, defendingOvermapNode);
        attacker.BeginOvermapBattle(overmapBattle);
        defender.BeginOvermapBattle(overmapBattle);
        
        return overmapBattle;
    }

    public static Overmap_Battle GetBattleWithNode(OvermapNode overmapNode)
    {
        foreach (Overmap_Battle overmapBattle in instanceList)
        {
            if (overmapBattle.battleLocationOvermapNode == overmapNode)
            {
                return overmapBattle;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// IndexOf uses the units' equality, and the friendly list is checked before the enemy list.
    /// </summary>
    public static Overmap_Battle GetBattleWithUnit(IOvermapBattleable unit)
    {
        foreach (Overmap_Battle overmapBattle in instanceList)
        {
            if (overmapBattle.friendlyList.IndexOf(unit) != -1)
            {
                return overmapBattle;
            }
            if (overmapBattle.enemyList.IndexOf(unit) != -1)
            {
                return overmapBattle;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Works in two passes, so removal never happens inside the foreach. Retiring a battle removes
    /// a temporary node from Overmap, reports DidDefendersWin to the node, broadcasts the end event
    /// and drops the battle; the i-- keeps the next battle from being skipped.
    /// </summary>
    public static void Update_Static(float deltaTime)
    {
        foreach (Overmap_Battle overmapBattle in instanceList)
        {
            overmapBattle.Update(deltaTime);
        }
        for (int i = 0; i < instanceList.Count; i++)
        {
            if (instanceList[i].IsBattleOver())
            {
                if (instanceList[i].battleLocationOvermapNode.IsTemporaryNode())
                {
                    Overmap.RemoveTemporaryNode(instanceList[i].battleLocationOvermapNode);        
                }

                instanceList[i].battleLocationOvermapNode.OvermapBattleOver(instanceList[i].DidDefendersWin());
                
                Event_Speaker.Broadcast(Event_Trigger.Overmap_Battle_End, instanceList[i]);
                
                instanceList.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Retires finished battles the same way Update_Static does, but broadcasts no end event.
    /// </summary>
    public static void LoadedOvermap()
    {
        for (int i = 0; i < instanceList.Count; i++)
        {
            instanceList[i].TestBattleSoldierAmount();
            if (instanceList[i].IsBattleOver())
            {
                if (instanceList[i].battleLocationOvermapNode.IsTemporaryNode())
                {
                    Overmap.RemoveTemporaryNode(instanceList[i].battleLocationOvermapNode);        
                }

                instanceList[i].battleLocationOvermapNode.OvermapBattleOver(instanceList[i].DidDefendersWin());
                
                instanceList.RemoveAt(i);
                i--;
            }
        }
    }
}
