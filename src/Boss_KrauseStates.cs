/*
 * Holds the Krause boss's integer codes: event codes 0 to 8 and animation state indices 0 to 20,
 * grouped by action.
 */
namespace Castlevania_OoS
{
    /// <summary>
    /// each entity has types (i.e. Ghost1, Ghost2)
    /// each type has states (i.e. idle, walk1, walk2, attack1, etc...)
    /// each state has animations (i.e. idle)
    /// each animation has some number of frames
    /// </summary>
    interface KRAUSE_Header
    {
    }
    /// <summary>
    /// These fields are static readonly, not const, so they cannot be switch case labels; compare
    /// them with equality tests instead.
    /// </summary>
    internal struct KRAUSE_Header_Fields
    {
        /// <summary>
        /// Event codes are numbered separately from the state indices below, so an event and a
        /// state can share a value such as 0.
        /// </summary>
        public static readonly int ANIM_EVT_KRAUSE_END = 0;
        public static readonly int ANIM_EVT_KRAUSE_GROUNDED = 1;
        public static readonly int ANIM_EVT_KRAUSE_IDLE = 2;
        public static readonly int ANIM_EVT_KRAUSE_WALK = 3;
        public static readonly int ANIM_EVT_KRAUSE_CAST = 4;
        public static readonly int ANIM_EVT_KRAUSE_SILENCE = 5;
        public static readonly int ANIM_EVT_KRAUSE_CLOAK = 6;
        public static readonly int ANIM_EVT_KRAUSE_ATTACK = 7;
        public static readonly int ANIM_EVT_KRAUSE_BOSS_DIED = 8;

        // needs to follow order of states in art xml
        public static readonly int ANIM_ST_KRAUSE_idle = 0;
        public static readonly int ANIM_ST_KRAUSE_walk1 = 1;
        public static readonly int ANIM_ST_KRAUSE_walk2 = 2;
        public static readonly int ANIM_ST_KRAUSE_walk3 = 3;
        public static readonly int ANIM_ST_KRAUSE_walk4 = 4;

        /// <summary>
        /// Each action takes a consecutive run of indices, so inserting a state shifts every later
        /// index by one; attack1 would move from 7 to 8.
        /// </summary>
        public static readonly int ANIM_ST_KRAUSE_casting1 = 5;
        public static readonly int ANIM_ST_KRAUSE_casting2 = 6;

        public static readonly int ANIM_ST_KRAUSE_attack1 = 7;
        public static readonly int ANIM_ST_KRAUSE_attack2 = 8;

        public static readonly int ANIM_ST_KRAUSE_cloak1 = 9;
        public static readonly int ANIM_ST_KRAUSE_cloak2 = 10;
        public static readonly int ANIM_ST_KRAUSE_cloak3 = 11;
        public static readonly int ANIM_ST_KRAUSE_cloak4 = 12;
        public static readonly int ANIM_ST_KRAUSE_cloak5 = 13;
        public static readonly int ANIM_ST_KRAUSE_cloak6 = 14;
        public static readonly int ANIM_ST_KRAUSE_cloak7 = 15;

        public static readonly int ANIM_ST_KRAUSE_silence1 = 16;
        public static readonly int ANIM_ST_KRAUSE_silence2 = 17;
        public static readonly int ANIM_ST_KRAUSE_silence3 = 18;

        public static readonly int ANIM_ST_KRAUSE_death1 = 19;

        // final boss
        public static readonly int ANIM_ST_KRAUSE_death2 = 20;
        /// <summary>
        /// These generic codes have the same values, 0 and 1, as ANIM_EVT_KRAUSE_END and
        /// ANIM_EVT_KRAUSE_GROUNDED.
        /// </summary>
        public static readonly int ANIM_EVT_END = 0;
        public static readonly int ANIM_EVT_GROUNDED = 1;
    }
}
