/*
 * Keeps a static registry of headquarters objects, found by their enemy flag, and routes hero
 * spawn positions and squad-size refreshes to them. Init_Static must run first, since it creates
 * the list every other call uses; Update_Static forwards an update to each registered instance.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Headquarters {
	public class Info {
		public Vector3 position;

		public Info (Vector3 position) {
			this.position = position;
		}
	}



	private static List<IHeadquarters> instanceList;

	public static void Init_Static () {
		instanceList = new List<IHeadquarters> ();
	}

	public static void AddInstance (IHeadquarters headquarters) {
		instanceList.Add (headquarters);
	}

	public static void Update_Static () {
		foreach (IHeadquarters headquarters in instanceList) {
			headquarters.Update ();
		}
	}

	/// <summary>
	/// Returns the first instance whose side matches, or null when none does.
	/// </summary>
	public static IHeadquarters GetHeadquarters (bool isEnemy) {
		foreach (IHeadquarters headquarters in instanceList) {
			if (headquarters.IsEnemy () == isEnemy) {
				return headquarters;
			}
		}
		return null;
	}

	public static Vector3 GetHeroSpawnPosition (Overmap_Hero overmapHero) {
		OvermapNode.Type overmapType = GameHandler.overmapNode.type;
		switch (overmapType) {
			// Convoy nodes bypass headquarters: heroes on the node's own side get the defend
			// start, others the attack start.
			case OvermapNode.Type.Convoy:
				if (overmapHero.IsEnemy () == GameHandler.overmapNode.IsEnemy ()) {
					return GameHandler.overmapNode.playerStartPosition_Defend;
				} else {
					return GameHandler.overmapNode.playerStartPosition_Attack;
				}
		}

		IHeadquarters headquarters = GetHeadquarters (overmapHero.IsEnemy ());
		return headquarters.GetHeroSpawnPosition ();
	}

	public static Vector3 GetHeroSpawnPosition (Hero_Info heroInfo) {
		IHeadquarters headquarters = GetHeadquarters (heroInfo.IsEnemy ());
		return headquarters.GetHeroSpawnPosition ();
	}

	public static void RefreshSquadUnits () {
		OvermapNode overmapNode = GameHandler.overmapNode;
		if (overmapNode.CanUsePlayerSquads ()) {
			bool[] teams = new bool[] { false, true };
			foreach (bool isEnemy in teams) {
				// Cap comes from the side's soldiers plus alive units; defenders keep 60%,
				// attackers at nodes other than villages and outposts keep 70%, e.g. 50 becomes 30
				// or 35.
				int squadUnitReach = GameHandler.overmapNode.GetUnitsMaxAtOnce (GameHandler.mapArmiesFighting.GetSoldierAmount (isEnemy) + GameHandler.GetAliveUnitCount (isEnemy));
				if (overmapNode.type == OvermapNode.Type.Village || overmapNode.type == OvermapNode.Type.Outpost) {
					if (!overmapNode.IsAttacking (isEnemy)) {
						squadUnitReach = Mathf.RoundToInt (squadUnitReach * 0.6f);
					}
				} else {
					if (overmapNode.IsAttacking (isEnemy)) {
						squadUnitReach = Mathf.RoundToInt (squadUnitReach * 0.7f);
					} else {
						squadUnitReach = Mathf.RoundToInt (squadUnitReach * 0.6f);
					}
				}

				IHeadquarters headquarters = Headquarters.GetHeadquarters (isEnemy);
				headquarters.RefreshSquadUnits (squadUnitReach);
			}
		}
	}
}
