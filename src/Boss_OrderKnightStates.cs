/*
 * Constants naming the animation event IDs (0 to 9) and animation state IDs (0 to 18) for the
 * order knight boss; ORDERKNIGHT_Header is an empty interface, and the values are static fields of
 * ORDERKNIGHT_Header_Fields.
 */
namespace Castlevania_OoS
{
	interface ORDERKNIGHT_Header
	{
	}
	internal struct ORDERKNIGHT_Header_Fields
	{
		/// <summary>
		/// Event IDs and state IDs below reuse the same numbers, so an int only has meaning once
		/// you know whether it is used as an event or as a state.
		/// </summary>
		public static readonly int ANIM_EVT_ORDERKNIGHT_END = 0;
		public static readonly int ANIM_EVT_ORDERKNIGHT_GROUNDED = 1;
		public static readonly int ANIM_EVT_ORDERKNIGHT_IDLE = 2;
		public static readonly int ANIM_EVT_ORDERKNIGHT_WALK = 3;
		public static readonly int ANIM_EVT_ORDERKNIGHT_JUMP = 4;
		public static readonly int ANIM_EVT_ORDERKNIGHT_ATTACK = 5;
		public static readonly int ANIM_EVT_ORDERKNIGHT_THROW = 6;
		public static readonly int ANIM_EVT_ORDERKNIGHT_BOSS_HIT = 7;
		public static readonly int ANIM_EVT_ORDERKNIGHT_PLAYER_DIED = 8;
		public static readonly int ANIM_EVT_ORDERKNIGHT_BOSS_DIED = 9;
		public static readonly int ANIM_ST_ORDERKNIGHT_idle = 0;
		public static readonly int ANIM_ST_ORDERKNIGHT_walk1 = 1;
		public static readonly int ANIM_ST_ORDERKNIGHT_walk2 = 2;
		public static readonly int ANIM_ST_ORDERKNIGHT_walk3 = 3;
		public static readonly int ANIM_ST_ORDERKNIGHT_walk4 = 4;
		public static readonly int ANIM_ST_ORDERKNIGHT_attack1 = 5;
		public static readonly int ANIM_ST_ORDERKNIGHT_attack2 = 6;
		public static readonly int ANIM_ST_ORDERKNIGHT_attack3 = 7;
		public static readonly int ANIM_ST_ORDERKNIGHT_attack4 = 8;
		public static readonly int ANIM_ST_ORDERKNIGHT_attack5 = 9;
		public static readonly int ANIM_ST_ORDERKNIGHT_attack6 = 10;
		public static readonly int ANIM_ST_ORDERKNIGHT_attack7 = 11;
		public static readonly int ANIM_ST_ORDERKNIGHT_crowch = 12;
		public static readonly int ANIM_ST_ORDERKNIGHT_landed = 13;
		public static readonly int ANIM_ST_ORDERKNIGHT_jump1 = 14;
		public static readonly int ANIM_ST_ORDERKNIGHT_throw1 = 15;
		public static readonly int ANIM_ST_ORDERKNIGHT_death1 = 16;
		public static readonly int ANIM_ST_ORDERKNIGHT_death2 = 17;
		public static readonly int ANIM_ST_ORDERKNIGHT_death3 = 18;

		/// <summary>
		/// Unprefixed aliases with the same values as ANIM_EVT_ORDERKNIGHT_END (0) and
		/// ANIM_EVT_ORDERKNIGHT_GROUNDED (1); changing one pair without the other makes them
		/// disagree.
		/// </summary>
		public static readonly int ANIM_EVT_END = 0;
		public static readonly int ANIM_EVT_GROUNDED = 1;
	}
}
