/*
 * Carries soldiers and gold across the overmap toward a castle node of its own side, starting from
 * a node or a free position. Each Update advances Overmap_Movement, and on arrival hands the
 * convoy to Overmap.ConvoyReachedDestination. If the destination has changed sides, the convoy
 * stops and retargets its side's closest castle. In an Overmap_Battle, BeginOvermapBattle parks
 * it, and EndOvermapBattle either reports its death to Overmap or resumes travel.
 */
using System;
using myNameSpace;
using UnityEngine;

public class Overmap_Convoy : IArmyHolder, IOvermapUnit, IOvermapBattleable
{
    /// <summary>
    /// Null when the convoy was spawned from a bare position.
    /// </summary>
    public OvermapNode from;
    public OvermapNode to;
    
    public bool isEnemy;

    public Army army;
    public Vector2 position;

    public int goldAmount;

    /// <summary>
    /// Set while fighting; OvermapDamage uses it to tell battle damage apart from damage taken
    /// elsewhere.
    /// </summary>
    private Overmap_Battle overmapBattle;

    private enum State
    {
        GoingToCastle,
        EngagedInOvermapBattle,
    }

    private State state;

    private int soldierAmountMax;
    private Overmap_Movement overmapMovement;
    /// <summary>
    /// Base speed, and also the arrival distance checked in Update.
    /// </summary>
    private float speed = 6f;

    public Overmap_Convoy(OvermapNode from, OvermapNode to, int soldierAmount, int goldAmount)
    {
        this.from = from;
        this.to = to;

        this.goldAmount = goldAmount;
        
        position = from.GetPosition();
        isEnemy = from.IsEnemy();
        state = State.GoingToCastle;

        this.army = new Army(this, Army.Type.Convoy, soldierAmount);
        // The maximum is twice the starting soldiers; for example, 40 soldiers give 80.
        this.soldierAmountMax = soldierAmount * 2;

        // Overmap_Movement reads and writes the position field through these delegates, so the
        // convoy's location lives in one place.
        overmapMovement = new Overmap_Movement(GetPosition, @set => { position = @set; }, speed);
        TestEnemyMinionBoost();
    }
    public Overmap_Convoy(Vector2 fromPosition, bool isEnemy, OvermapNode to, int soldierAmount, int goldAmount)
    {
        this.from = null;
        this.to = to;
        
        this.goldAmount = goldAmount;
        
        position = fromPosition;
        this.isEnemy = isEnemy;
        state = State.GoingToCastle;

        this.army = new Army(this, Army.Type.Convoy, soldierAmount);
        this.soldierAmountMax = soldierAmount * 2;
        
        overmapMovement = new Overmap_Movement(GetPosition, @set => { position = @set; }, speed);
        TestEnemyMinionBoost();
    }

    /// <summary>
    /// Field order must match Save: from index, to index, enemy flag, position, gold, soldiers,
    /// soldier maximum (older saves lack it: twice the soldiers). Nodes are linked only after all
    /// nodes load, so from and to are null until SaveLoad.LinkReferences runs.
    /// </summary>
    public Overmap_Convoy(string save)
    {
        string[] data = MyUtils.SplitString(save, "#OVERMAPCONVOY#");
        
        state = State.GoingToCastle;
        
        isEnemy = data[2] == "1";
        position = MyUtils.Load_Vector2(data[3]);
        goldAmount = int.Parse(data[4]);

        this.army = new Army(this, Army.Type.Convoy, int.Parse(data[5]));
        MyUtils.StringArrPushIfIndex(6, ref data, "" + army.soldierAmount * 2);
        this.soldierAmountMax = int.Parse(data[6]);
        
        this.overmapMovement = new Overmap_Movement(GetPosition, @set => { position = @set; }, speed);
        TestEnemyMinionBoost();
        
        SaveLoad.LinkReferences += () =>
        {
            if (data[0] != "-1")
            {
                // from stays null when "-1" is read, as for convoys with no origin node.
                from = MyUtils.Load_Index(Overmap.nodeList, data[0]);
            }

            to = MyUtils.Load_Index(Overmap.nodeList, data[1]);
        };
    }

    /// <summary>
    /// Enemy convoys move at 12 while the enemy boost is active and at 6 otherwise; player convoys
    /// keep their speed.
    /// </summary>
    public void TestEnemyMinionBoost()
    {
        if (IsEnemy())
        {
            if (GameState.IsEnemyMidGameMassiveBoostActive())
            {
                overmapMovement.SetSpeed(speed * 2);
            }
            else
            {
                overmapMovement.SetSpeed(speed);
            }
        }
    }
    
    public void Update()
    {
        // The convoy waits while Overmap reports its own army or its destination engaged in a
        // battle.
        if (Overmap.IsCurrentlyEngagedInBattle(GetArmy()))
        {
            return;
        }
        if (Overmap.IsCurrentlyEngagedInBattle(to))
        {
            return;
        }
        
        overmapMovement.Update();
        
        switch (state)
        {
            case State.GoingToCastle:
                // While the destination is still on its side, the convoy keeps heading there and
                // arrives once it is closer than speed (6 units).
                if (to.IsEnemy() == IsEnemy())
                {
                    MoveTo(to.GetPosition());
                    if (Vector2.Distance(position, to.GetPosition()) < speed)
                    {
                        StopMoving();
                        Overmap.ConvoyReachedDestination(this);
                    }
                }
                else
                {
                    // The destination has changed sides; if no castle of its side exists, the
                    // convoy stays stopped and retries on each update.
                    StopMoving();

                    OvermapNode closestCastle = Overmap.GetClosestCastle(GetPosition(), IsEnemy());
                    if (closestCastle != null)
                    {
                        to = closestCastle;
                    }
                }
                break;
            case State.EngagedInOvermapBattle:
                break;
        }
    }

    private void MoveTo(Vector3 pos)
    {
        overmapMovement.MoveTo1s(pos);
    }
    private void StopMoving()
    {
        overmapMovement.StopMoving();
    }

    // IOvermapBattler Interface
    
    public int GetOvermapBattleDamage()
    {
        // Deals one per 20 soldiers, rounded, plus 1; for example, 100 soldiers give 6, and an
        // empty army still gives 1.
        return Mathf.RoundToInt(GetArmy().soldierAmount / 20f) + 1;
    }

    // IArmyHolder functions

    public void OvermapDamage(int damage)
    {
        GetArmy().RemoveSoldierAmount(damage);
        // Outside a battle, a killing blow is reported to Overmap at once; inside one,
        // Overmap_Battle ends the convoy through EndOvermapBattle.
        if (overmapBattle == null && IsDead())
        {
            Overmap.ConvoyDiedInOvermapBattle(this);
        }
    }
    
    public void NodeRaided()
    {
    }

    public void BeginOvermapBattle(Overmap_Battle overmapBattle)
    {
        StopMoving();
        // In this state Update makes no movement decisions until EndOvermapBattle restores
        // GoingToCastle.
        state = State.EngagedInOvermapBattle;
        this.overmapBattle = overmapBattle;
    }

    public void BattleOver()
    {
        EndOvermapBattle();
    }
    public void EndOvermapBattle()
    {
        if (IsDead())
        {
            Overmap.ConvoyDiedInOvermapBattle(this);
        }
        else
        {
            // A survivor resumes travel toward to, which Update retargets if that node has changed
            // sides.
            this.state = State.GoingToCastle;
            this.overmapBattle = null;
        }
    }

    public OvermapNode GetDefendingOvermapNode()
    {
        return Overmap.GenerateConvoyNode(this);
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
        return soldierAmountMax;
    }

    public static string Save_Static(Overmap_Convoy single)
    {
        return single.Save();
    }

    public string Save()
    {
        // The order must match the string constructor, and from and to are stored as indexes into
        // Overmap.nodeList.
        string[] data = 
        {
            "" + MyUtils.Save_Index(Overmap.nodeList, from),
            "" + MyUtils.Save_Index(Overmap.nodeList, to),
            isEnemy ? "1" : "0",
            MyUtils.Save_Vector2(position),
            "" + goldAmount,
            "" + army.soldierAmount,
            "" + soldierAmountMax,
        };

        return string.Join("#OVERMAPCONVOY#", data);
    }
    
    public static Overmap_Convoy Load(string save)
    {
        return new Overmap_Convoy(save);
    }
}
