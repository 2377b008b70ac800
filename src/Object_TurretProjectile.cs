/*
 * Straight-flying turret shot. Spawn instantiates the prefab, and Setup aims the shot, registers
 * it in instanceList and, for enemy shooters, adds it to GameHandler.counterList. Each Flying
 * frame moves it, then tests in order the local player (enemy shots only), remote players,
 * opposing units and opposing heroes within 5 units, then sweeps the frame's path for walls and
 * shields. A shield switches it to Countered, where it flies back, spins and shrinks for one
 * second before DestroySelf.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Object_TurretProjectile : MonoBehaviour, ICounterable, ITargetableObject {

	public static List<Object_TurretProjectile> instanceList;
	private enum State {
		Flying, Countered
	}

	/// <summary>
	/// This must run before any Setup, because Setup adds to this list.
	/// </summary>
	public static void Init_Static() {
		instanceList = new List<Object_TurretProjectile>();
	}

	private float speed = 120.0f;

	private Vector3 aimVector;
	private Building from;
	private ITargetable target;
	private float distanceTravelled;
	private float counteredTimer;
	private Vector3 counteredEuler, counteredScale;
	private ushort uniqueId;

	private State state;

	public void Setup(Building from, ITargetable target, bool leadTarget) {
		this.from = from;
		this.target = target;
		state = State.Flying;
		Vector3 aimVector;
		if (leadTarget) {
			// The lead time is distance over speed: 60 units at 120 gives 0.5 s, so the aim point
			// is the target position plus moveVector × moveSpeed × 0.5.
			float etaToTarget = Vector3.Distance(target.GetPosition(), from.GetPosition()) / speed;
			Vector3 targetPosition = target.GetPosition() + target.GetMoveVector() * target.GetMoveSpeed() * etaToTarget;
			aimVector = targetPosition - from.transform.position;
		} else {
			aimVector = target.GetPosition() - from.transform.position;
		}
		aimVector = aimVector.normalized;

		
		transform.position = from.transform.position + aimVector * 5f;
		
		this.aimVector = aimVector;

		// The factor 57.29578 converts radians to degrees, and the sprite is turned about Z to
		// face the flight direction.
		float angle = Mathf.Atan2(aimVector.y, aimVector.x) * 57.29578f;
		transform.localEulerAngles = new Vector3(0, 0, angle);
		transform.Find("Counterable").gameObject.SetActive(false);

		instanceList.Add(this);

		if (from.IsEnemy()) {
			GameHandler.counterList.Add(this);
		}
	}



	public void SetUniqueId(ushort uniqueId) {
		this.uniqueId = uniqueId;
	}

	public ushort GetUniqueId() {
		return uniqueId;
	}

	public Building GetFrom() {
		return from;
	}

	public void ChangeLayerToEffectsCamera(bool set) {
		transform.Find("Sprite").gameObject.layer = set ? 13 : 0;
	}

	private void Update() {
		switch (state) {
		case State.Flying:
			float moveAmount = speed * Time.deltaTime;
			transform.position += aimVector * moveAmount;
			distanceTravelled += moveAmount;

			// The range is 300 units, which takes 2.5 s at a speed of 120.
			if (distanceTravelled >= 300) {
				DestroySelf();
				GameHandler.counterList.Remove(this);
			} else {
				if (from.IsEnemy()) {
					if (Player.instance.CanBeTargeted()) {
						float distanceToPlayer = Vector3.Distance(transform.position, Player.instance.GetPosition());

						if (distanceToPlayer < 5f && Player.instance.CanBeDamagedBy(this)) {
							Player.instance.Damage(this, from.damageInfo);
							Player.instance.GetStunned();

							DestroySelf();
							GameHandler.counterList.Remove(this);
							return;
						}
						// The Counterable child shows only while the local player is within the 40
						// unit counter distance.
						transform.Find("Counterable").gameObject.SetActive(distanceToPlayer < GetMaxCounterDistance());
					}
				}

				//Handle checking if it hits unit
				List<RemotePlayer> remotePlayerList = RemotePlayer.instanceList;
				// Remote players get no side test in this loop; only CanBeDamagedBy can skip one.
				foreach (ITargetable remotePlayer in remotePlayerList) {
					if (!remotePlayer.CanBeDamagedBy(this)) {
						continue;
					}

					if (Vector3.Distance(transform.position, remotePlayer.GetPosition()) < 5f) {
						Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());

						remotePlayer.Damage(this, from.damageInfo);

						DestroySelf();

						GameHandler.counterList.Remove(this);

						return;
					}
				}

				// Enemy turrets hit friendly units and all others hit enemy units. The first unit
				// within 5 units takes the hit and ends the frame.
				List<Unit> unitList = from.IsEnemy() ? Unit.friendlyList : Unit.enemyList;
				foreach (ITargetable unit in unitList) {
					if (!unit.CanBeDamagedBy(this)) {
						continue;
					}

					if (Vector3.Distance(transform.position, unit.GetPosition()) < 5f) {

						unit.Damage(this, from.damageInfo);

						DestroySelf();

						GameHandler.counterList.Remove(this);

						return;
					}
				}

				foreach (Hero hero in Hero.instanceList) {
					if (!hero.CanBeTargeted()) {
						continue;
					}
					if (hero.IsEnemy() == from.IsEnemy()) {
						continue;
					}

					if (!hero.CanBeDamagedBy(this)) {
						continue;
					}

					if (Vector3.Distance(transform.position, hero.GetPosition()) < 5f) {
						// Heroes take a flat 1 damage rather than the turret's damageInfo.
						hero.Damage(this, 1);

						DestroySelf();

						GameHandler.counterList.Remove(this);

						return;
					}
				}
			}



			// Casting back from the previous position over this frame's move covers the whole
			// stretch flown, so a wall thinner than one step is still hit. Destroy is deferred, so
			// this still runs on a frame where the shot expired above.
			RaycastHit2D hit2D = Physics2D.Raycast(GetPosition() - aimVector * moveAmount, aimVector, moveAmount, GameHandler.layerMaskObstacles);
			bool hitWall = false;
			// Obstacles that carry a Building component do not stop the shot.
			if (hit2D.collider != null && hit2D.transform.GetComponent<Building>() == null) {
				Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());

				hitWall = true;

				DestroySelf();
				GameHandler.counterList.Remove(this);
			}

			if (!hitWall) {
				hit2D = Physics2D.Raycast(GetPosition() - aimVector * moveAmount, aimVector, moveAmount, GameHandler.layerMaskObjects);



				// A hit on the objects layer counters the shot only if the collider's parent holds
				// a Combo_Shield.
				if (hit2D.collider != null && hit2D.transform.parent != null) {
					Combo_Shield combo_Shield = hit2D.transform.parent.GetComponent<Combo_Shield>();
					if (combo_Shield != null) {
						GetCountered();
					}
				}
			}
			break;
		case State.Countered:
			// The shot moves backwards at 20 units/s and spins at 1080°/s. Because scale -=
			// scale·dt decays roughly like e^-t, it is about 37% of its size when destroyed after
			// one second.
			transform.position += aimVector * 20f * Time.deltaTime;
			counteredEuler.z += 1080 * Time.deltaTime;
			transform.localEulerAngles = counteredEuler;

			counteredScale -= counteredScale * Time.deltaTime;
			transform.localScale = counteredScale;

			counteredTimer += Time.deltaTime;
			if (counteredTimer >= 1f) {
				DestroySelf();
			}
			break;
		}
	}

	private void DestroySelf() {
		instanceList.Remove(this);
		Object.Destroy(gameObject);
	}



	// ITargetableObject Functions
	public bool IsDead() {
		return false;
	}

	// ICounterable Functions
	public bool CanBeCountered() {
		return state != State.Countered;
	}

	/// <summary>
	/// Reversing aimVector sends the Countered flight back the way it came, and the current
	/// rotation and scale become the starting point of the spin and shrink.
	/// </summary>
	public void GetCountered() {
		state = State.Countered;
		aimVector *= -1f;
		counteredEuler = transform.localEulerAngles;
		counteredScale = transform.localScale;
		GameHandler.counterList.Remove(this);
		transform.Find("Counterable").gameObject.SetActive(false);
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	public float GetMaxCounterDistance() {
		return 40f;
	}

	public int GetCounterPriority() {
		return 25;
	}





	public bool IsEnemy() {
		return from.IsEnemy();

	}

	public bool IsFromEnemy() {
		return from.IsEnemy();
	}

	public bool IsFromPlayer() {
		return false;
	}

	public static Object_TurretProjectile Spawn(Building from, ITargetable target, bool leadTarget) {
		Transform t = GameObject.Instantiate(GameHandler.pfObject_TurretProjectile).transform;
		t.GetComponent<Object_TurretProjectile>().Setup(from, target, leadTarget);

		return t.GetComponent<Object_TurretProjectile>();
	}
}
