/*
 * Lists named categories whose names carry no direction. Values are implicit from None at 0
 * upward, so None is the default of an unassigned field of this type.
 */
namespace myNameSpace{
	public enum UnitAnimType {
		None,

		// generic
		Idle,
		Walk,
		Victory,
		Attack,

		// anim groups
		Sword,
		ComboSpike,
		ComboShield,
		ComboFlurry,
		ComboEarthshatter,
		ComboWhirlwind,
		ComboHeal,
		ComboRefresh,
		ComboSuperSelf,
		ComboBolt,
		ComboBoostMinions,

		ComboSuperSlashStart,
		ComboSuperSlashEnd,
		ComboSuperSlashSlide,


		Counter,

		Shielder_Idle,
		Shielder_Walk,

		Minion_Attack,
		Arrow_Attack,
		Shielder_Attack,
		Trapper_Walk,
		Trapper_Idle,
		Trapper_Trap,
		Stunner_Walk,
		Stunner_Idle,
		Stunner_Attack,
		Arrow_Walk,
		Arrow_Idle,

		// victory
		Minion_Victory,
		Shielder_Victory,
		Arrow_Victory,


		// skill
		Minion_Skill_StunRock,
		Shielder_Skill_Charge,

		// HERO
		Hero_Idle,
		Hero_Walk,
		Hero_Intro,
		Hero_Shield_Bash,
		/// <summary>
		/// Hero_Sword is a different value from Sword above.
		/// </summary>
		Hero_Sword,

		Hero_Countered,
		Hero_Stunned,
		Hero_Defend,

		Hero_Sword_Fast,

		Hero_Wake_Up,

		Hero_Skill_Heal,
		Hero_Skill_Earthshatter,
		Hero_Skill_Bolt,


		// Death
		Minion_Dead,
	}
}
