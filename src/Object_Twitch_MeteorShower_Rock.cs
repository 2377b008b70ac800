/*
 * Meteor rock thrown from fromPos to targetPos. Each frame it moves at 500 units/s, spins and
 * shrinks from scale 3 toward 0.7. Once within 10 units of the target, it stuns, knocks back and
 * damages units in a 35 unit radius, damages buildings there, spawns debris, shakes the camera and
 * removes itself. Init_Static must run before Spawn, because Setup adds to instanceList.
 */
using System.Collections.Generic;
using UnityEngine;

public class Object_Twitch_MeteorShower_Rock : MonoBehaviour, ITargetableObject {
	public static List<Object_Twitch_MeteorShower_Rock> instanceList;
	public static float GetSpeed() { return 500f; }
	public static void Init_Static() {
		instanceList = new List<Object_Twitch_MeteorShower_Rock>();
	}
	private float speed = GetSpeed();
	private Vector3 aimVector;
	private Vector3 flyingEuler;
	private Vector3 targetPos;
	private bool damageIsEnemy;

	private const float startSize = 3f;
	private const float endSize = 0.7f;

	private Vector3 localScale;
	private float sizeChanger;
	private ushort uniqueId;

	private Damage_Info damageInfo;

	public void Setup(Vector3 fromPos, Vector3 targetPos, bool damageIsEnemy) {
		this.damageIsEnemy = damageIsEnemy;
		this.targetPos = targetPos;
		damageInfo = new Damage_Info(0, Damage_Value.Normal, 3, 3, 3, 20);



		Vector3 aimVector = targetPos - fromPos;
		aimVector = aimVector.normalized;
		transform.position = fromPos;
		
		this.aimVector = aimVector;

		float angle = Mathf.Atan2(aimVector.y, aimVector.x) * 57.29578f;
		flyingEuler = new Vector3(0, 0, angle);

		transform.localEulerAngles = flyingEuler;

		localScale = new Vector3(startSize, startSize);
		transform.localScale = localScale;

		// This is the shrink rate per second that would reach scale 0.7 on arrival. For example,
		// 250 units take 0.5 s, giving -2.3 / 0.5 = -4.6.
		sizeChanger = (endSize - startSize) / (Vector3.Distance(fromPos, targetPos) / speed);

		instanceList.Add(this);
	}

	public void SetUniqueId(ushort uniqueId) {
		this.uniqueId = uniqueId;
	}

	public ushort GetUniqueId() {
		return uniqueId;
	}

	private void Update() {
		// Clamping the step to the remaining distance keeps the final step from passing the
		// target.
		float moveAmount = Mathf.Min(speed * Time.deltaTime, Vector3.Distance(GetPosition(), targetPos));
		flyingEuler.z += 360 * 4 * Time.deltaTime;
		transform.localEulerAngles = flyingEuler;
		transform.position += aimVector * moveAmount;

		localScale.x += sizeChanger * Time.deltaTime;
		localScale.y += sizeChanger * Time.deltaTime;
		transform.localScale = localScale;

		// Impact triggers at 10 units, so the scale stops a little above 0.7. Over 250 units the
		// rock is 240 units in after 0.48 s, at a scale of about 0.79.
		if (Vector3.Distance(GetPosition(), targetPos) < 10f) {
			float aoeRadius = 35f;
			// damageIsEnemy selects the side the blast hits, while IsEnemy and IsFromEnemy report
			// its negation.
			List<ITargetable> unitTargetList = Unit.GetUnitsInsideAoeArea(GetPosition(), aoeRadius, damageIsEnemy);
			foreach (ITargetable target in unitTargetList) {
				if (!target.CanBeDamagedBy(this)) {
					continue;
				}
				// Heroes are knocked back and damaged but not stunned, and the buildings below are
				// only damaged.
				if (!(target is Hero)) {
					target.GetStunned();
				}
				target.Knockback(GetPosition(), 20);
				target.Damage(this, damageInfo);
			}

			List<ITargetable> buildingTargetList = Building.GetTargetsInsideAoeArea_Alive(GetPosition(), aoeRadius, damageIsEnemy);
			foreach (ITargetable target in buildingTargetList) {
				if (!target.CanBeDamagedBy(this)) {
					continue;
				}
				target.Damage(this, damageInfo);
			}

			Emiter_DebrisFlying.Spawn(GetPosition(), aimVector);
			GameHandler.ShakeCamera(2f, 0.1f);

			DestroySelf();
		}
	}

	private void DestroySelf() {
		instanceList.Remove(this);
		Object.Destroy(gameObject);
	}

	// ITargetableObject Functions
	public Vector3 GetPosition() {
		return transform.position;
	}

	public bool IsEnemy() {
		return !damageIsEnemy;
	}

	public bool IsFromEnemy() {
		return !damageIsEnemy;
	}

	public bool IsFromPlayer() {
		return false;
	}

	/// <summary>
	/// This is empty, so calling it has no effect on the rock.
	/// </summary>
	public void GetCountered() {
	}
	public static void Spawn(Vector3 fromPos, Vector3 targetPos, bool damageIsEnemy) {
		Transform t = GameObject.Instantiate(SpriteHolder.instance.t_pfObject_Twitch_MeteorShower_Rock);
		t.GetComponent<Object_Twitch_MeteorShower_Rock>().Setup(fromPos, targetPos, damageIsEnemy);
	}
}
