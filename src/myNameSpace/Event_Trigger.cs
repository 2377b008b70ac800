/*
 * Declares a closed set of named constants, grouped by blank lines and comments. No member is
 * given an explicit value, so First_Tick is 0 and each later member is one more than the member
 * before it. Inserting or reordering a member changes the number of every member after it.
 */
namespace myNameSpace{
	public enum Event_Trigger {
		/// <summary>
		/// Holding 0, First_Tick is what default(Event_Trigger) and any unassigned field of this
		/// type equal, not GenericNone.
		/// </summary>
		First_Tick,
		First_Tick_Late,
		/// <summary>
		/// Each base member sits directly before its _Late partner, so Time_Tick is 2 and
		/// Time_Tick_Late is 3.
		/// </summary>
		Time_Tick,
		Time_Tick_Late,
		Time_Tick_2,
		Time_Tick_2_Late,
		Time_Tick_5,
		Time_Tick_5_Late,
		Time_Tick_10,
		Time_Tick_10_Late,
		Time_Tick_30FPS,
		Time_Tick_30FPS_Late,
		Time_60FPS_Unscaled,
		Time_10FPS_Unscaled,
		Time_5FPS_Unscaled,
		Time_1FPS_Unscaled,
		Time_50ms_Unscaled,

		SquadReinforcementsSpawn,
		SquadReinforcementsSpawn_Late,
		CapturePointDefendersSpawn,
		CapturePointDefendersSpawn_Late,
		CapturePointTaken,

		UnitDied,
		UnitDied_ByPlayer,
		UnitDied_ByHero,
		UnitDied_By,
		ResourcesChanged,
		Resources_Harvested,
		Resources_Building_Depleted,
		Building_Demolished,
		Building_DamagedToDeath,
		ExtraCapturePoint_Destroyed,

		// HERO
		Hero_Died,
		Hero_Duel_Started,
		Hero_Duel_Ended,

		Army_Depleted,
		Map_Time_Over,
		Map_Over,

		Combo_Complete,
		SquadSetMoveTo,

		// GAME STATE
		GameState_GoldChanged,

		// OVERMAP
		Overmap_RoamerDiedInOvermapBattle,
		Overmap_RoamerReinforcedNode,
		Overmap_RoamerSpawned,
		Overmap_RockSpawned,
		Overmap_RockDestroyed,
		Overmap_BuildingSpawned,
		Overmap_BuildingDiedInOvermapBattle,
		Overmap_BuildingBuilt,
		Overmap_BuildingUpgraded,
		Overmap_ConvoyDiedInOvermapBattle,
		Overmap_ConvoyReachedDestination,
		Overmap_ConvoySpawned,
		Overmap_HeroReinforcedNode,
		Overmap_HeroSpawned,
		Overmap_NodeUpgraded,
		Overmap_NodeDead,
		Overmap_NodeRepaired,
		Overmap_Battle_Start,
		Overmap_Battle_End,
		Castle_TakenOver,
		OvermapNodeReinforcementsIncoming,
		OvermapNodeReinforcementsDied,
		OvermapHero_ChangedTarget,

		// windows
		Window_HeroOrders_OrderingHero,

		HasIncomingReinforcements,
		Everytime,
		/// <summary>
		/// GenericNone is last, so members appended after it leave every existing value unchanged.
		/// </summary>
		GenericNone,
	}
}
