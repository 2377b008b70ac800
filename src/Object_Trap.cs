/*
 * Places a stationary trap that stuns and damages the first target found near it. The trap expires
 * after 60 seconds or when countered. Awake sets the timeout and the Idle state before Spawn's
 * Setup positions the trap. Traps that damage the player's side join counterList and show a
 * counter marker while the player is within 30 units. Each Idle frame queries opposing targets in
 * a 15-unit area, and a Countered trap is destroyed on its next update. Unlike the projectiles, it
 * keeps no instance list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Object_Trap : MonoBehaviour, ICounterable, ITargetableObject {

    private enum State {
        Idle,
        Countered,
    }

    private ITargetable from;
    /// <summary>
    /// True when the trap hurts enemies. Such traps get a green-tinted sprite and are never added
    /// to counterList.
    /// </summary>
    private bool damageTeamIsEnemy;
    private Damage_Info damageInfo;
    private float timeout;
    
    private ushort uniqueId;
    private State state;
    
    private void Awake() {
        // Lifetime in seconds, counted down by frame time in Update.
        timeout = 60f;
        state = State.Idle;
    }

    public void Setup(ITargetable from, Damage_Info damageInfo, bool damageTeamIsEnemy, Vector3 position) {
        this.from = from;
        this.damageInfo = damageInfo;
        this.damageTeamIsEnemy = damageTeamIsEnemy;
        transform.position = position;
        // Only traps that hurt the player's side are offered for countering.
        if (!damageTeamIsEnemy) {
            GameHandler.counterList.Add(this);
        } else {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().color = new Color(.7f, 1f, .7f);
        }
        transform.Find("Counterable").gameObject.SetActive(false);
    }

    void Update() {
        switch (state) {
        case State.Idle:
            //Find all targets in area
            if (!damageTeamIsEnemy) {
                float distToPlayer = Vector3.Distance(transform.position, Player.instance.GetPosition());
                if (distToPlayer < GetMaxCounterDistance()) {
                    transform.Find("Counterable").gameObject.SetActive(true);
                } else {
                    transform.Find("Counterable").gameObject.SetActive(false);
                }
            }

            float aoeSize = 15f;
            // The player must also be within 8 units, while other targets trigger anywhere in the
            // 15-unit area. The first qualifying target takes damage and a stun, and the loop
            // stops.
            List<ITargetable> units = Unit.GetUnitsInsideAoeArea(transform.position, aoeSize, damageTeamIsEnemy);
            foreach (ITargetable unitTarget in units) {
                if (unitTarget.IsPlayer() && Vector3.Distance(transform.position, unitTarget.GetPosition()) > 8f) continue;
                unitTarget.Damage(this, damageInfo);
                unitTarget.GetStunned();
                DestroySelf();
                break;
            }
            
            timeout -= Time.deltaTime;
            if (timeout <= 0f) {
                //Trap expired, destroy!
                DestroySelf();
            }
            break;
        // GetCountered only changes the state; removal happens here on the next Update.
        case State.Countered:
            //Countered!
            DestroySelf();
            break;
        }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so removing the trap from counterList
    /// afterwards still reaches this object.
    /// </summary>
    private void DestroySelf() {
        Destroy(gameObject);
        GameHandler.counterList.Remove(this);
    }

    public void SetUniqueId(ushort uniqueId) {
        this.uniqueId = uniqueId;
    }

    public ushort GetUniqueId() {
        return uniqueId;
    }

    /* BEGIN: ICounterable */
    public bool IsDead() {
        return false;
    }

    public bool CanBeCountered() {
        return state != State.Countered;
    }

    /// <summary>
    /// Leaves counterList at once, so the trap is no longer offered for countering before Update
    /// destroys it.
    /// </summary>
    public void GetCountered() {
        state = State.Countered;
        GameHandler.counterList.Remove(this);
        transform.Find("Counterable").gameObject.SetActive(false);
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public float GetMaxCounterDistance() {
        return 30f;
    }

    public int GetCounterPriority() {
        return 15;
    }

    /// <summary>
    /// The side comes from the placing target, not from damageTeamIsEnemy.
    /// </summary>
    public bool IsEnemy() {
        return from.IsEnemy();
    }

    public bool IsFromEnemy() {
        return IsEnemy();
    }

    public bool IsFromPlayer() {
        return false;
    }
    /* END: ICounterable */


    //////                     ///////
    /* BEGIN: STATIC FUNCTIONS */
    //////                     ///////

    public static Object_Trap Spawn(ITargetable from, Damage_Info damageInfo, bool damageTeamIsEnemy, Vector3 position) {
        Transform trans = ((Transform)Object.Instantiate(GameHandler.pfObject_Trap)).transform;
        trans.GetComponent<Object_Trap>().Setup(from, damageInfo, damageTeamIsEnemy, position);
        return trans.GetComponent<Object_Trap>();
    }
    /* END: STATIC FUNCTIONS */
}
