/*
 * Lists named animation constants, mostly as runs of directional members. Values are implicit,
 * running from None at 0 upward in declaration order. The groups differ in size and in the order
 * of their directions, so a member of one group cannot be reached from another group by a fixed
 * offset.
 */
namespace myNameSpace{
	public enum UnitAnim{

		// custom animations
		None,

		// hero
		IdleDown,IdleUp,IdleLeft,IdleRight,
		/// <summary>
		/// Diagonals here are named in RightUp style after the four straight directions, while the
		/// minion walk group names them in DownLeft style and orders them differently.
		/// </summary>
		WalkDown,WalkUp,WalkLeft,WalkRight,WalkRightUp,WalkRightDown,WalkLeftUp,WalkLeftDown,
		/// <summary>
		/// Each sword direction is followed by its 2 variant, so there are two members per
		/// direction. The left and right pairs come on the next line, after the diagonals.
		/// </summary>
		SwordDown,SwordDown2,SwordDownRight,SwordDownRight2,SwordDownLeft,SwordDownLeft2,SwordUp,SwordUp2,SwordUpLeft,SwordUpLeft2,SwordUpRight,SwordUpRight2,
		SwordLeft, SwordLeft2, SwordRight, SwordRight2,

		CounterDown, CounterUp, CounterLeft, CounterRight, CounterDownLeft, CounterDownRight, CounterUpLeft, CounterUpRight,

		// hero combo
		ComboSpikeDown,ComboSpikeUp,ComboSpikeLeft,ComboSpikeRight,

		ComboShieldDown,ComboShieldUp,ComboShieldLeft,ComboShieldRight,

		ComboEarthshatter,

		/// <summary>
		/// Flurry and Bolt list Up before Down, while Spike and Shield above list Down first.
		/// </summary>
		ComboFlurryUp,ComboFlurryDown,ComboFlurryLeft,ComboFlurryRight,

		ComboBoltUp,ComboBoltDown,ComboBoltLeft,ComboBoltRight,

		ComboWhirlwind,

		ComboHeal,

		ComboRefresh,

		ComboSuperSelf,

		ComboBoostMinions,

		ComboSuperSlashStart,ComboSuperSlashEnd,
		ComboSuperSlashSlideUp,ComboSuperSlashSlideDown,ComboSuperSlashSlideLeft,ComboSuperSlashSlideRight,


		// Melee

		// walk
		MinionIdleDown,MinionIdleUp,MinionIdleLeft,MinionIdleRight,
		MinionWalkDown,MinionWalkUp,MinionWalkLeft,MinionWalkRight,MinionWalkDownLeft,MinionWalkDownRight,MinionWalkUpLeft,MinionWalkUpRight,

		// attack
		MinionAttackDown,MinionAttackUp,MinionAttackLeft,MinionAttackRight,MinionAttackDownLeft,MinionAttackDownRight,MinionAttackUpLeft,MinionAttackUpRight,

		// skill
		Minion_Skill_StunRock_Up, Minion_Skill_StunRock_Down, Minion_Skill_StunRock_Left, Minion_Skill_StunRock_Right,


		// Shielder
		Shielder_Skill_Charge_Up, Shielder_Skill_Charge_Down, Shielder_Skill_Charge_Left, Shielder_Skill_Charge_Right,

		// Arrow
		ArrowAttackDown,ArrowAttackUp,ArrowAttackLeft,ArrowAttackRight,ArrowAttackDownLeft,ArrowAttackDownRight,ArrowAttackUpLeft,ArrowAttackUpRight,

		// player units

		// shielder
		ShielderIdleDown,ShielderIdleUp,ShielderIdleLeft,ShielderIdleRight,
		ShielderWalkDown,ShielderWalkUp,ShielderWalkLeft,ShielderWalkRight,ShielderWalkDownLeft,ShielderWalkDownRight,ShielderWalkUpLeft,ShielderWalkUpRight,

		// attack
		ShielderAttackDown,ShielderAttackUp,ShielderAttackLeft,ShielderAttackRight,ShielderAttackDownLeft,ShielderAttackDownRight,ShielderAttackUpLeft,ShielderAttackUpRight,

		// trapper
		TrapperIdleUp,TrapperIdleDown,TrapperIdleLeft,TrapperIdleRight,
		TrapperWalkUp,TrapperWalkDown,TrapperWalkLeft,TrapperWalkRight,TrapperWalkUpLeft,TrapperWalkUpRight,TrapperWalkDownLeft,TrapperWalkDownRight,

		TrapperTrapUp,TrapperTrapDown,TrapperTrapLeft,TrapperTrapRight,

		// stunner
		StunnerIdleUp, StunnerIdleDown, StunnerIdleLeft, StunnerIdleRight,
		StunnerWalkUp, StunnerWalkDown, StunnerWalkLeft, StunnerWalkRight, StunnerWalkUpLeft, StunnerWalkUpRight, StunnerWalkDownLeft, StunnerWalkDownRight,
		StunnerAttackUp, StunnerAttackDown, StunnerAttackLeft, StunnerAttackRight, StunnerAttackUpLeft, StunnerAttackUpRight, StunnerAttackDownLeft, StunnerAttackDownRight,

		// arrow
		ArrowIdleUp, ArrowIdleDown, ArrowIdleLeft, ArrowIdleRight,
		ArrowWalkUp, ArrowWalkDown, ArrowWalkLeft, ArrowWalkRight, ArrowWalkUpLeft, ArrowWalkUpRight, ArrowWalkDownLeft, ArrowWalkDownRight,

		// victory
		MinionVictory,ShielderVictory,ArrowVictory,

		// dead
		MinionDead,

		/// <summary>
		/// These Hero members are separate from the Idle, Walk and Sword members at the top and
		/// have their own values.
		/// </summary>
		HeroIdleUp,HeroIdleDown,HeroIdleLeft,HeroIdleRight,

		HeroIntro,
		WebsiteWalkRight,


		HeroWalkUp,HeroWalkDown,HeroWalkLeft,HeroWalkRight,HeroWalkUpLeft,HeroWalkUpRight,HeroWalkDownLeft,HeroWalkDownRight,

		HeroSwordUp,HeroSwordDown,HeroSwordLeft,HeroSwordRight,

		HeroShieldBashDown,



		HeroCounteredDown,
		HeroStunnedDown,
		HeroDefendDown,

		HeroSwordFastDown,
		HeroWakeUpDown,

		HeroSkillHeal,
		HeroSkillEarthshatter,
		/// <summary>
		/// These are the last members, so appending below them keeps every existing value.
		/// </summary>
		HeroSkillBoltDown,HeroSkillBoltUp, HeroSkillBoltLeft, HeroSkillBoltRight,





	}
}
