/*
 * Numbers the Medusa boss animation events and animation states as static readonly ints on a
 * struct, read without an instance; the empty interface adds no members. Events are chained, each
 * one the previous plus one, so they run 0 to 9 from END to BOSS_DIED. Because they are readonly
 * fields rather than constants, none of them can be a switch case label.
 */
namespace Castlevania_OoS
{
	interface MEDUSA_Header
	{
	}
	struct MEDUSA_Header_Fields
	{
		public static readonly int ANIM_EVT_MEDUSA_END = 0;
		public static readonly int ANIM_EVT_MEDUSA_GROUNDED = ANIM_EVT_MEDUSA_END + 1;
		public static readonly int ANIM_EVT_MEDUSA_IDLE = ANIM_EVT_MEDUSA_GROUNDED + 1;
		public static readonly int ANIM_EVT_MEDUSA_WALK = ANIM_EVT_MEDUSA_IDLE + 1;
		public static readonly int ANIM_EVT_MEDUSA_JUMP = ANIM_EVT_MEDUSA_WALK + 1;
		public static readonly int ANIM_EVT_MEDUSA_ATTACK = ANIM_EVT_MEDUSA_JUMP + 1;
		public static readonly int ANIM_EVT_MEDUSA_THROW = ANIM_EVT_MEDUSA_ATTACK + 1;
		public static readonly int ANIM_EVT_MEDUSA_SHOOT = ANIM_EVT_MEDUSA_THROW + 1;
		public static readonly int ANIM_EVT_MEDUSA_PLAYER_DIED = ANIM_EVT_MEDUSA_SHOOT + 1;
		public static readonly int ANIM_EVT_MEDUSA_BOSS_DIED = ANIM_EVT_MEDUSA_PLAYER_DIED + 1;

		/// <summary>
		/// States are written as literals rather than chained, running 0 to 17 with no gaps, so
		/// adding one means renumbering the later ones by hand.
		/// </summary>
		public static readonly int ANIM_ST_MEDUSA_idle = 0;
		public static readonly int ANIM_ST_MEDUSA_walk1 = 1;
		public static readonly int ANIM_ST_MEDUSA_walk2 = 2;
		public static readonly int ANIM_ST_MEDUSA_attack1 = 3;
		public static readonly int ANIM_ST_MEDUSA_attack2 = 4;
		public static readonly int ANIM_ST_MEDUSA_attack3 = 5;
		public static readonly int ANIM_ST_MEDUSA_attack4 = 6;
		public static readonly int ANIM_ST_MEDUSA_attack5 = 7;
		public static readonly int ANIM_ST_MEDUSA_crowch = 8;
		public static readonly int ANIM_ST_MEDUSA_landed = 9;
		public static readonly int ANIM_ST_MEDUSA_jump1 = 10;
		public static readonly int ANIM_ST_MEDUSA_throw1 = 11;
		public static readonly int ANIM_ST_MEDUSA_shoot1 = 12;
		public static readonly int ANIM_ST_MEDUSA_shoot2 = 13;
		public static readonly int ANIM_ST_MEDUSA_shoot3 = 14;
		public static readonly int ANIM_ST_MEDUSA_death1 = 15;
		public static readonly int ANIM_ST_MEDUSA_death2 = 16;
		public static readonly int ANIM_ST_MEDUSA_death3 = 17;

		/// <summary>
		/// Shared end and grounded ids, matching the Medusa-specific END and GROUNDED values 0 and
		/// 1.
		/// </summary>
		public static readonly int ANIM_EVT_END = 0;
		public static readonly int ANIM_EVT_GROUNDED = 1;

	};
}
