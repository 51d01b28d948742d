/*
 * Numbers the bat boss animation events and animation states as static readonly ints on a struct,
 * read without an instance; the empty interface adds no members. Each entry is the previous one
 * plus one, so events run 0 to 6 and states run 0 to 10, and inserting an entry shifts every later
 * id. Because they are readonly fields rather than constants, none of them can serve as a switch
 * case label.
 */
namespace Castlevania_OoS
{
	interface BATBOSS_Header
	{
	}
	struct BATBOSS_Header_Fields
	{
		public static readonly int ANIM_EVT_BATBOSS_END = 0;
		public static readonly int ANIM_EVT_BATBOSS_GROUNDED = ANIM_EVT_BATBOSS_END + 1;
		public static readonly int ANIM_EVT_BATBOSS_SLEEP = ANIM_EVT_BATBOSS_GROUNDED+1;
		public static readonly int ANIM_EVT_BATBOSS_FLY = ANIM_EVT_BATBOSS_SLEEP + 1;
		public static readonly int ANIM_EVT_BATBOSS_SWOOP = ANIM_EVT_BATBOSS_FLY +1;
		public static readonly int ANIM_EVT_BATBOSS_SPIT = ANIM_EVT_BATBOSS_SWOOP + 1;
		public static readonly int ANIM_EVT_BATBOSS_BOSS_DIED = ANIM_EVT_BATBOSS_SPIT+1;

		public static readonly int ANIM_ST_BATBOSS_fly1 = 0;
		public static readonly int ANIM_ST_BATBOSS_fly2 = ANIM_ST_BATBOSS_fly1 + 1;
		public static readonly int ANIM_ST_BATBOSS_fly3 = ANIM_ST_BATBOSS_fly2 + 1;
		public static readonly int ANIM_ST_BATBOSS_fly4 = ANIM_ST_BATBOSS_fly3 + 1;
		public static readonly int ANIM_ST_BATBOSS_sleeping1 = ANIM_ST_BATBOSS_fly4 + 1;
		public static readonly int ANIM_ST_BATBOSS_sleeping2 = ANIM_ST_BATBOSS_sleeping1 + 1;
		public static readonly int ANIM_ST_BATBOSS_swoop1 = ANIM_ST_BATBOSS_sleeping2 + 1;
		public static readonly int ANIM_ST_BATBOSS_swoop2 = ANIM_ST_BATBOSS_swoop1 + 1;
		public static readonly int ANIM_ST_BATBOSS_spit1 = ANIM_ST_BATBOSS_swoop2 + 1;
		public static readonly int ANIM_ST_BATBOSS_spit2 = ANIM_ST_BATBOSS_spit1 +1;
		public static readonly int ANIM_ST_BATBOSS_death1 = ANIM_ST_BATBOSS_spit2 +1;

		/// <summary>
		/// Shared end and grounded ids, equal to the bat-specific END and GROUNDED values 0 and 1.
		/// </summary>
		public static readonly int ANIM_EVT_END = 0;
		public static readonly int ANIM_EVT_GROUNDED = 1;
	};
}
