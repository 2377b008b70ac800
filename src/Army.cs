/// <summary>
/// Holds the soldier count of one army and its IArmyHolder owner, which answers the enemy and
/// player questions. Removal paths clamp the count at zero, plain additions have no cap, and only
/// TryAddSoldiersAtMost limits growth to a caller-given maximum.
/// </summary>
public class Army {

    public Type type;

    public IArmyHolder armyHolder;
    public int soldierAmount;

    public Army(IArmyHolder armyHolder, Type type, int soldierAmount) {
	this.armyHolder = armyHolder;
	this.type = type;
	this.soldierAmount = soldierAmount;
    }

    public void PlayerRespawned() {
	// Each respawn costs 20 soldiers, floored at zero.
	RemoveSoldierAmount(20);
    }

    public void UnitSpawned() {
	soldierAmount--;
	if (soldierAmount < 0) {
	    soldierAmount = 0;
	}
    }

    public void Deplete() {
	soldierAmount = 0;
    }

    public bool IsDepleted() {
	return soldierAmount <= 0;
    }

    public void ReplenishSoldierAmount(int amount) {
	soldierAmount += amount;
    }

    public void AddSoldierAmount(int amount) {
	soldierAmount += amount;
    }

    /// <summary>
    /// Only lowers a count that is above min, and never pushes it below min: 10 soldiers with
    /// DecaySoldierAmount(8, 5) leaves 8, while 6 soldiers stay 6.
    /// </summary>
    public void DecaySoldierAmount(int min, int amount) {
        if (soldierAmount > min) {
            soldierAmount -= amount;
            if (soldierAmount < min) {
                soldierAmount = min;
            }
        }
    }

    /// <summary>
    /// Returns how many were really added: 90 soldiers, max 100 and a request of 15 adds and
    /// returns 10; at or above max it returns 0.
    /// </summary>
    public int TryAddSoldiersAtMost(int soldierAmount, int maxSoldierAmount) {
        if (this.soldierAmount + soldierAmount <= maxSoldierAmount) {
            AddSoldierAmount(soldierAmount);
            return soldierAmount;
        } else {
            int realIncrease = maxSoldierAmount - this.soldierAmount;
            if (realIncrease > 0) {
                AddSoldierAmount(realIncrease);
                return realIncrease;
            }
            return 0;
        }
    }

    /// <summary>
    /// A request equal to or above the count empties the army, e.g. 5 soldiers and a request of 8
    /// returns 5.
    /// </summary>
    public int TryRemoveSoldiersAtMost(int soldierAmount) {
        if (this.soldierAmount > soldierAmount) {
            RemoveSoldierAmount(soldierAmount);
            return soldierAmount;
        } else {
            int realIncrease = this.soldierAmount;
            RemoveSoldierAmount(realIncrease);
            return realIncrease;
        }
    }

    public void RemoveSoldierAmount(int amount) {
	soldierAmount -= amount;
	if (soldierAmount < 0) {
	    soldierAmount = 0;
	}
    }

    public enum Type {
            Hero, Building, Reinforcements, Roamers, Convoy, Combined, Empty
    }

    public bool IsEnemy() {
	return armyHolder.IsEnemy();
    }

    public bool IsPlayer() {
        return armyHolder.IsPlayer();
    }
}
