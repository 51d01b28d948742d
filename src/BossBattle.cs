/*
 * Runs one boss encounter from placement to defeat. The constructor loads the chosen boss's
 * animation set, places one avatar (two for the bats) relative to a trigger area, and sets hit
 * points and a percentage damage reduction. Each frame, Update advances a per-boss state machine
 * held in m_bossState and timed from m_stateStart, spawning projectiles and enemies through
 * castMagic and the game state. checkBossCollision deals contact damage to the player, and
 * handleHit applies the player's hits through doDamage behind a post-hit invulnerability window.
 * Draw renders Dracula's beam effect and the avatars, blinking them after a hit. Until startBattle
 * runs, the boss sits in BBS_PREBATTLE, where Update makes no decisions and only updates the
 * avatars.
 */
namespace Castlevania_OoS
{
    using System;
    using System.Drawing;

    /// <summary>
    /// One instance serves one boss for its whole encounter; m_whichBoss, fixed in the constructor,
    /// selects the branch taken in every method.
    /// </summary>
    public class BossBattle : Game_Defines, SPDefines, BATBOSS_Header, DRACULA_Header, ORDERKNIGHT_Header, KRAUSE_Header, MEDUSA_Header
    {
        /// <summary>
        /// Boss identifiers passed to the constructor and matched in every switch on m_whichBoss;
        /// TWIN_BATS is the only one that uses the second avatar.
        /// </summary>
        public const int DRACULA = 0;
        public const int ORDER_KNIGHT = 1;
        public const int TWIN_BATS = 2;
        public const int KRAUSE = 3;
        public const int MEDUSA = 4;
        /// <summary>
        /// States for m_bossState. Each boss uses its own subset and reads them its own way:
        /// BBS_PATROL is a walk for Medusa and the knight, the hidden and teleport phase for
        /// Dracula, and the wait after cloaking for Krause.
        /// </summary>
        protected internal const int BBS_PREBATTLE = 0;
        protected internal const int BBS_ENTERBATTLE = 1;
        protected internal const int BBS_IDLE = 2;
        protected internal const int BBS_PATROL = 3;
        protected internal const int BBS_PATROL_LEFT = 4;
        protected internal const int BBS_PATROL_RIGHT = 5;
        protected internal const int BBS_CHARGEUP = 6;
        protected internal const int BBS_ATTACK = 7;
        protected internal const int BBS_DEATH = 8;
        /// <summary>
        /// Krause-only states entered from the charge-up pick. Update handles both in its default
        /// branch, which waits for the idle animation state, and handleHit checks BBS_KRAUSE_CLOAK
        /// to turn ranged hits back on the player.
        /// </summary>
        protected internal const int BBS_KRAUSE_CLOAK = 9;
        protected internal const int BBS_KRAUSE_SILENCE = 10;
        /// <summary>
        /// Set by startBattle and exposed as Started; nothing in this class clears it.
        /// </summary>
        protected internal bool m_battleStarted;
        /// <summary>
        /// Anchor of the beam effect: x is the beam's center, y its bottom edge, dx its full width
        /// and dy its height. Draw grows and shrinks a bar within these bounds.
        /// </summary>
        protected internal AEERect m_beamPos;
        /// <summary>
        /// Animation controller loaded with one boss's set in the constructor; for the twin bats
        /// both avatars are built on this same controller.
        /// </summary>
        public DashAnimationController m_dac;
        /// <summary>
        /// Primary boss body; its position drives BossPos, collision tests, distance checks and
        /// where damage numbers appear.
        /// </summary>
        public DAC_WorldObj m_avatar1;
        /// <summary>
        /// Second bat; only the TWIN_BATS branches use it, and for every other boss it stays null.
        /// </summary>
        public DAC_WorldObj m_avatar2;
        /// <summary>
        /// Percentage of each hit that doDamage removes, set per boss in the constructor (10 to
        /// 50).
        /// </summary>
        protected internal int m_damageReduction;
        /// <summary>
        /// Remaining health; doDamage lowers it, Dracula's draining dash raises it, and any value
        /// below 1 counts as Dead.
        /// </summary>
        protected internal int m_hitpoints;
        /// <summary>
        /// Set once by the Dracula branch of Update, on the first update after the boss leaves
        /// BBS_PREBATTLE.
        /// </summary>
        protected internal bool m_battleEntered;
        /// <summary>
        /// Time of the last boss attack from getTime(1). Krause gates cloaking and charge-ups on
        /// it, and Dracula paces its dark projectiles with it.
        /// </summary>
        protected internal long m_lastAttack;
        /// <summary>
        /// Time of the last damage taken. handleHit ignores new hits for a window after it, and
        /// Draw blinks the boss over a similar span.
        /// </summary>
        protected internal long m_lastHit;
        /// <summary>
        /// Previous random pick in the Krause and Dracula choosers. The reroll loops never repeat
        /// it, and the initial -1 matches no choice, so the first pick is accepted as rolled.
        /// </summary>
        protected internal int m_lastChoice;
        /// <summary>
        /// One-shot guard: the animation stays in a firing state over several frames, and this flag
        /// makes each charge-up or attack spawn its projectile only once.
        /// </summary>
        protected internal bool m_attacked;
        /// <summary>
        /// Step counter for the twin-bat charge sequence, so the spit, the swoop start and the
        /// return start each trigger only once.
        /// </summary>
        protected internal int m_counter;
        /// <summary>
        /// Reference point of the encounter, built from the trigger area. Krause's teleport side,
        /// the bats' patrol bounds and Dracula's death position are all measured from it.
        /// </summary>
        protected internal AEERect m_origin;
        protected AvatarSimon m_pPlayer;
        protected SideScrollingWorld m_pWorld;
        /// <summary>
        /// Current AI state, one of the BBS_ constants; only Update, handleHit and startBattle
        /// change it.
        /// </summary>
        protected internal int m_bossState = BBS_PREBATTLE;
        protected gs_SideScrolling m_pState;

        /// <summary>
        /// Time the current state began. Most transitions compare getTime(1) minus this against a
        /// threshold, and some transitions set it into the past so the next state's wait is already
        /// partly or fully spent.
        /// </summary>
        protected internal long m_stateStart;

        /// <summary>
        /// Twin bats only: the moving point the two bats circle during patrol and return toward
        /// after a swoop.
        /// </summary>
        protected internal AEERect m_centerOfMass;

        /// <summary>
        /// Twin bats only: the player's position captured when a swoop starts. The swooping bat
        /// heads there, and its return starts from there.
        /// </summary>
        protected internal AEERect m_target;
        protected internal int m_tileSize;
        /// <summary>
        /// Boss identifier fixed by the constructor and read by every method's switch.
        /// </summary>
        protected int m_whichBoss;
        /// <summary>
        /// World width, compared with positions only after being multiplied by m_tileSize, in the
        /// midpoint tests that steer jumps and patrols.
        /// </summary>
        protected internal int m_worldW;
        /// <summary>
        /// Once set, Draw returns before drawing anything, while Update still runs.
        /// </summary>
        protected internal bool m_stopDrawing;

        /// <summary>
        /// Start time of the current beam effect; Draw shows the beam only while less than 1500 has
        /// passed since this.
        /// </summary>
        protected internal long m_startBeam = 0L;

        /// <summary>
        /// Position of the primary avatar; for the twin bats this is the first bat only.
        /// </summary>
        public virtual AEERect BossPos => m_avatar1.pos;

        /// <summary>
        /// Second bat's position for TWIN_BATS. Other bosses get a new default rectangle, so
        /// m_avatar2, which is null for them, is never read.
        /// </summary>
        public virtual AEERect BossPos2 => (m_whichBoss == TWIN_BATS) ? m_avatar2.pos : new AEERect();

        public virtual bool Started => m_battleStarted;

        /// <summary>
        /// True once hit points drop below 1, the same test the death transitions in handleHit use.
        /// </summary>
        public virtual bool Dead => m_hitpoints < 1;

        public virtual int WhichBoss => m_whichBoss;

        /// <summary>
        /// Starts the beam effect now, centered on x with its bottom at y, four tiles wide and as
        /// tall as the world's viewable area. For example, with 16-wide tiles the beam is 64 wide.
        /// Only the Dracula logic calls it, on ascend and on descend.
        /// </summary>
        protected internal virtual void setBeam(int x, int y)
        {
            m_startBeam = DashResourceProvider.getTime(1);
            m_beamPos = new AEERect(x, y, 4 * m_tileSize, m_pWorld.ViewableArea.dy);
        }

        /// <summary>
        /// Applies one hit after the percentage reduction and stamps m_lastHit, which opens the
        /// invulnerability and blink windows. It then shows the number at the center of each body.
        /// Example: 40 damage against a 30 percent reduction removes 40*30/100 = 12, so 28 is
        /// taken.
        /// </summary>
        protected internal virtual void doDamage(int damage)
        {
            m_lastHit = DashResourceProvider.getTime(1);
            int reducedDamage = damage;
            int reduction = reducedDamage * m_damageReduction / 100;
            reducedDamage -= reduction;
            // With a reduction under 100 percent, integer division can never remove a whole
            // positive hit, so this floor of 1 only takes effect for zero or negative damage.
            if (reducedDamage < 1)
            {
                reducedDamage = 1;
            }
            m_hitpoints -= reducedDamage;
            m_pWorld.GameState.ParticleSystem.createDamageNumbers(BossPos.x + (BossPos.dx / 2), BossPos.y + (BossPos.dy / 2), Convert.ToString(reducedDamage));

            // Both bats share one health pool, so the same number appears over each.
            if (m_whichBoss == TWIN_BATS)
            {
                m_pWorld.GameState.ParticleSystem.createDamageNumbers(BossPos2.x + (BossPos2.dx / 2), BossPos2.y + (BossPos2.dy / 2), Convert.ToString(reducedDamage));
            }
        }

        /// <summary>
        /// Builds the encounter in BBS_PREBATTLE. It loads the chosen boss's animations, places its
        /// avatar relative to triggerArea, and sets hit points and damage reduction. An id that
        /// matches no case leaves m_avatar1 null.
        /// </summary>
        public BossBattle(int whichBoss, AvatarSimon player, SideScrollingWorld world, gs_SideScrolling state, AEERect triggerArea)
        {
            m_target = new AEERect();
            m_centerOfMass = new AEERect();
            m_whichBoss = whichBoss;
            m_pPlayer = player;
            m_pWorld = world;
            m_pState = state;

            m_origin = new AEERect(triggerArea);
            m_stopDrawing = false;
            m_battleStarted = false;
            m_avatar1 = null;
            m_avatar2 = null;
            m_bossState = BBS_PREBATTLE;
            // The state clock starts at construction, and startBattle resets it when the fight
            // begins.
            m_stateStart = DashResourceProvider.getTime(1);
            m_lastHit = 0L;
            m_lastChoice = -1;
            // Tile size and world width are read once here and reused by every distance, speed and
            // position calculation.
            m_tileSize = m_pWorld.GetTileSize();
            m_worldW = m_pWorld.Width;
            m_dac = new DashAnimationController();
            m_battleEntered = false;
            switch (m_whichBoss)
            {
                case MEDUSA:
                    m_dac.Load(SPDefines_Fields.DAC_MEDUSA);
                    m_avatar1 = new DAC_WorldObj(m_dac);
                    // Medusa starts five tiles right of the trigger area and one tile above it,
                    // facing left.
                    m_avatar1.setPos(triggerArea.x + (m_tileSize * 5), triggerArea.y - m_tileSize);
                    m_avatar1.facingRight = false;
                    m_hitpoints = 500;
                    m_damageReduction = 20;
                    break;

                case DRACULA:
                    m_dac.Load(SPDefines_Fields.DAC_DRACULA);
                    m_avatar1 = new DAC_WorldObj(m_dac);
                    // Dracula starts five tiles left of the trigger area in its hidden animation,
                    // until startBattle sends the idle event.
                    m_avatar1.setPos(triggerArea.x - (m_tileSize * 5), triggerArea.y);
                    m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_HIDE, DashResourceProvider.getTime(1));
                    m_hitpoints = 1000;
                    m_damageReduction = 50;
                    break;

                case ORDER_KNIGHT:
                    m_dac.Load(SPDefines_Fields.DAC_ORDERKNIGHT);
                    m_avatar1 = new DAC_WorldObj(m_dac);
                    // The knight starts eight tiles right of the trigger area and 20 units above
                    // its top, facing left.
                    m_avatar1.setPos(triggerArea.x + (m_tileSize * 8), triggerArea.y - 20);
                    m_avatar1.facingRight = false;
                    m_hitpoints = 200;
                    m_damageReduction = 30;
                    break;

                case TWIN_BATS:
                    // The bats orbit a center two tiles square, placed three tiles above the
                    // trigger area. With 16-wide tiles the center is 48 up, and the bats start 64
                    // to either side of its x.
                    m_centerOfMass = new AEERect(m_origin);
                    m_centerOfMass.y -= m_tileSize * 3;
                    m_centerOfMass.dx = m_tileSize * 2;
                    m_centerOfMass.dy = m_tileSize * 2;
                    m_dac.Load(SPDefines_Fields.DAC_BATBOSS);
                    m_avatar1 = new DAC_WorldObj(m_dac);
                    m_avatar2 = new DAC_WorldObj(m_dac);
                    m_avatar1.setPos(m_centerOfMass.x - (m_tileSize * 4), m_centerOfMass.y);
                    m_avatar2.setPos(m_centerOfMass.x + (m_tileSize * 4), m_centerOfMass.y);
                    m_avatar1.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_SLEEP, DashResourceProvider.getTime(1));
                    // The second bat's sleep event is time-stamped 900 later, so the two
                    // animations run out of step.
                    m_avatar2.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_SLEEP, DashResourceProvider.getTime(1) + 900L);
                    m_hitpoints = 250;
                    m_damageReduction = 10;
                    break;

                case KRAUSE:
                    m_dac.Load(SPDefines_Fields.DAC_KRAUSE);
                    m_avatar1 = new DAC_WorldObj(m_dac);
                    // Krause starts five tiles right of the trigger area and three and a half
                    // tiles below its top (with 16-wide tiles, 64 - 8 = 56 down), facing left.
                    m_avatar1.setPos(triggerArea.x + (m_tileSize * 5), triggerArea.y + ((m_tileSize * 4) - (m_tileSize / 2)));
                    m_avatar1.facingRight = false;
                    m_hitpoints = 750;
                    m_damageReduction = 30;
                    break;
            }

            SaveGame saveGame = m_pState.m_handler.m_savedGame;
            // Save mode 1 doubles the boss's starting hit points after the per-boss value is set,
            // so Medusa's 500 becomes 1000.
            if (saveGame.mode == 1)
            {
                m_hitpoints *= 2;
            }
        }

        /// <summary>
        /// Hides the boss for good; Update keeps running, since it never reads m_stopDrawing.
        /// </summary>
        public virtual void stopDrawing()
        {
            m_stopDrawing = true;
        }

        /// <summary>
        /// Applies one frame of contact damage from the boss to the player. Dracula and Krause have
        /// no case here, so for them this does nothing.
        /// </summary>
        public virtual void checkBossCollision(AvatarSimon player)
        {
            switch (m_whichBoss)
            {
                case TWIN_BATS:
                    // Touching either bat costs the player 10.
                    if (m_pWorld.testRectOverlap(m_avatar1.pos, player.pos) || m_pWorld.testRectOverlap(m_avatar2.pos, player.pos))
                    {
                        player.hit(10);
                    }

                    break;

                case ORDER_KNIGHT:
                    // Body contact costs 5. The larger attack area, worth 25, is checked only when
                    // the body is not touched, so one call never applies both.
                    if (m_pWorld.testRectOverlap(m_avatar1.pos, player.pos))
                    {
                        player.hit(5);
                    }
                    else if (m_pWorld.testRectOverlap(m_avatar1.AttackArea, player.pos))
                    {
                        player.hit(25);
                    }

                    break;

                case MEDUSA:
                    if (m_pWorld.testRectOverlap(m_avatar1.pos, player.pos))
                    {
                        player.hit(5);
                    }
                    else if (m_pWorld.testRectOverlap(m_avatar1.AttackArea, player.pos))
                    {
                        player.hit(25);
                    }

                    break;
            }
        }

        /// <summary>
        /// Advances the boss's AI by one frame. The per-boss state machine may change m_bossState,
        /// velocities, animation events and spawns, and then the avatars are updated. stateDuration
        /// is read once at the top, so a transition made earlier in this call does not change the
        /// later checks of the same call.
        /// </summary>
        public virtual void Update()
        {
            var stateDuration = DashResourceProvider.getTime(1) - m_stateStart;
            switch (m_whichBoss)
            {
                case KRAUSE:
                    {
                        // Krause tries to keep seven to nine tiles from the player, cloaks and
                        // teleports, and now and then charges up to pick one of six actions, never
                        // the same one twice in a row.
                        switch (m_bossState)
                        {
                            case BBS_PATROL:
                                // After the cloak event, waits 1000 and then teleports: from left
                                // of the origin it jumps 20 tiles right, otherwise 8 tiles left,
                                // and it ends idle and facing the player.
                                if ((DashResourceProvider.getTime(1) - m_stateStart) > 1000)
                                {
                                    m_bossState = BBS_IDLE;
                                    m_stateStart = DashResourceProvider.getTime(1);
                                    if (m_avatar1.pos.x < m_origin.x)
                                    {
                                        m_avatar1.pos.x += m_tileSize * 20;
                                    }
                                    else
                                    {
                                        m_avatar1.pos.x -= m_tileSize * 8;
                                    }

                                    m_avatar1.velX = 0;
                                    m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_IDLE, m_stateStart);
                                    // Faces right when the boss's center is left of the player's
                                    // center.
                                    m_avatar1.facingRight = (m_avatar1.pos.x + (m_avatar1.pos.dx / 2)) < (m_pPlayer.pos.x + (m_pPlayer.pos.dx / 2));
                                    break;
                                }
                                break;

                            case BBS_PATROL_LEFT:
                            case BBS_PATROL_RIGHT:
                                {
                                    // Compares center x values, so differing body widths do not
                                    // bias the side test.
                                    var playerOnRight = (m_avatar1.pos.x + (m_avatar1.pos.dx / 2)) <
                                                (m_pPlayer.pos.x + (m_pPlayer.pos.dx / 2));
                                    m_avatar1.facingRight = playerOnRight;
                                    // In BBS_PATROL_LEFT the velocity is flipped to point away
                                    // from the player, and in BBS_PATROL_RIGHT to point toward the
                                    // player. The speed set on entry is kept; only its sign
                                    // changes.
                                    if (m_bossState == BBS_PATROL_LEFT)
                                    {
                                        if (playerOnRight && (m_avatar1.velX > 0))
                                        {
                                            m_avatar1.velX *= -1;
                                        }
                                        else if (!playerOnRight && (m_avatar1.velX < 0))
                                        {
                                            m_avatar1.velX *= -1;
                                        }
                                    }
                                    else if (playerOnRight && (m_avatar1.velX < 0))
                                    {
                                        m_avatar1.velX *= -1;
                                    }
                                    else if (!playerOnRight && (m_avatar1.velX > 0))
                                    {
                                        m_avatar1.velX *= -1;
                                    }

                                    // After more than 2000 in this state, and more than 2000 since
                                    // the last attack, Krause cloaks: a magic tail is spawned, and
                                    // BBS_PATROL then handles the teleport.
                                    if ((stateDuration > 2000L) &&
                                        ((DashResourceProvider.getTime(1) - m_lastAttack) > 2000L))
                                    {
                                        m_pWorld.GameState.ParticleSystem.createMagicTail(m_avatar1.pos.x, m_avatar1.pos.y, true, Color.White.ToArgb());
                                        m_bossState = BBS_PATROL;
                                        m_stateStart = DashResourceProvider.getTime(1);
                                        m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_CLOAK, m_stateStart);
                                        break;
                                    }
                                    // Distance bands on the center gap: 9 tiles or more switches
                                    // to moving toward the player at a velX of half a tile, while
                                    // 7 up to 9 tiles stops in idle.
                                    if (Math.Abs(distanceToPlayer(m_avatar1)) >= (m_tileSize * 7))
                                    {
                                        if (Math.Abs(distanceToPlayer(m_avatar1)) >= (m_tileSize * 9))
                                        {
                                            m_bossState = BBS_PATROL_RIGHT;
                                            m_stateStart = DashResourceProvider.getTime(1);
                                            m_avatar1.velX = (m_tileSize / 2) * (playerOnRight ? 1 : -1);
                                            break;
                                        }
                                        m_bossState = BBS_IDLE;
                                        m_stateStart = DashResourceProvider.getTime(1);
                                        m_avatar1.velX = 0;
                                        m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_IDLE, m_stateStart);
                                        break;
                                    }
                                    // While moving toward the player, closing to 4 tiles or less
                                    // switches to moving away at a third of a tile. With 16-wide
                                    // tiles, a gap of 64 or less gives velX 5 away (16/3 = 5).
                                    if ((m_bossState == BBS_PATROL_RIGHT) &&
                                        (Math.Abs(distanceToPlayer(m_avatar1)) <= (m_tileSize * 4)))
                                    {
                                        m_bossState = BBS_PATROL_LEFT;
                                        m_stateStart = DashResourceProvider.getTime(1);
                                        m_avatar1.velX = (m_tileSize / 3) * (playerOnRight ? -1 : 1);
                                        break;
                                    }
                                    // A walk lasting over 8000 without reaching a band falls back
                                    // to idle.
                                    if (stateDuration > 8000L)
                                    {
                                        m_bossState = BBS_IDLE;
                                        m_stateStart = DashResourceProvider.getTime(1);
                                        m_avatar1.velX = 0;
                                        m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_IDLE, m_stateStart);
                                    }
                                    break;
                                }

                            case BBS_IDLE:
                                {
                                    var playerOnRight = (m_avatar1.pos.x + (m_avatar1.pos.dx / 2)) <
                                                (m_pPlayer.pos.x + (m_pPlayer.pos.dx / 2));
                                    // Idle holds for at least 500 before deciding.
                                    if (stateDuration <= 500L)
                                    {
                                        break;
                                    }

                                    // Outside the 7-to-9-tile band, a roll below 3 starts the walk
                                    // away from the player. The patrol branch above then switches
                                    // to approaching if the player is 9 or more tiles off.
                                    if (DashResourceProvider.getRand(0, 3) < 3)
                                    {
                                        if ((Math.Abs(distanceToPlayer(m_avatar1)) < (m_tileSize * 7)) || (Math.Abs(distanceToPlayer(m_avatar1)) > (m_tileSize * 9)))
                                        {
                                            m_bossState = BBS_PATROL_LEFT;
                                            m_stateStart = DashResourceProvider.getTime(1);
                                            m_avatar1.velX = (m_tileSize / 3) * (playerOnRight ? -1 : 1);
                                            m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_WALK, m_stateStart);
                                            break;
                                        }
                                    }

                                    castMagic(-1, m_avatar1.pos.x, m_avatar1.pos.y, playerOnRight);
                                    // Once more than 3000 has passed since the last attack, starts
                                    // the cast animation and the charge-up.
                                    if ((DashResourceProvider.getTime(1) - m_lastAttack) > 3000L)
                                    {
                                        m_bossState = BBS_CHARGEUP;
                                        m_stateStart = DashResourceProvider.getTime(1);
                                        m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_CAST, m_stateStart);
                                    }
                                    break;
                                }

                            case BBS_CHARGEUP:
                                {
                                    var dirRight = m_avatar1.facingRight;
                                    // The charge-up lasts 1200 before an action is chosen.
                                    if ((DashResourceProvider.getTime(1) - m_stateStart) <= 1200L)
                                    {
                                        break;
                                    }

                                    int nextInt;
                                    // Rerolls until the pick differs from the previous one, so no
                                    // action repeats twice in a row.
                                    do
                                    {
                                        nextInt = DashResourceProvider.getRand(0, 5);
                                    } while (nextInt == m_lastChoice);

                                    m_lastChoice = nextInt;
                                    // Pick 0 silences the player and 1 cloaks; both states end in
                                    // the default branch once the animation returns to idle. Picks
                                    // 2 to 5 attack with castMagic spells 13, 5, 6 and 1 (three
                                    // fireballs, lightning, a field of fires, an ice bolt), fired
                                    // in the direction Krause faced when the charge-up branch
                                    // began.
                                    switch (nextInt)
                                    {
                                        case 0:
                                            m_bossState = BBS_KRAUSE_SILENCE;
                                            m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_SILENCE, m_stateStart);
                                            m_pPlayer.startSilence();
                                            break;

                                        case 1:
                                            m_bossState = BBS_KRAUSE_CLOAK;
                                            m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_CLOAK, m_stateStart);
                                            break;

                                        default:
                                            m_bossState = BBS_ATTACK;
                                            m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_ATTACK, m_stateStart);
                                            switch (nextInt)
                                            {
                                                case 2:
                                                    castMagic(13, m_avatar1.pos.x, m_avatar1.pos.y, dirRight);
                                                    break;

                                                case 3:
                                                    castMagic(5, m_avatar1.pos.x, m_avatar1.pos.y, dirRight);
                                                    break;

                                                case 4:
                                                    castMagic(6, m_avatar1.pos.x, m_avatar1.pos.y, dirRight);
                                                    break;

                                                case 5:
                                                    castMagic(1, m_avatar1.pos.x, m_avatar1.pos.y, dirRight);
                                                    break;
                                            }
                                            break;
                                    }
                                    // Both stamps are taken after the pick, so the attack's 2000
                                    // and idle's 3000 gate both count from now.
                                    m_stateStart = DashResourceProvider.getTime(1);
                                    m_lastAttack = m_stateStart;
                                    break;
                                }

                            case BBS_ATTACK:
                                // The attack state lasts 2000 from the cast, then returns to idle
                                // with Krause standing still.
                                if ((DashResourceProvider.getTime(1) - m_lastAttack) <= 2000L)
                                {
                                    break;
                                }

                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_IDLE, m_stateStart);
                                break;

                            case BBS_DEATH:
                                // Death only stops horizontal movement; handleHit already started
                                // the death animation.
                                m_avatar1.velX = 0;
                                break;

                            case BBS_PREBATTLE:
                                break;

                            // Catches BBS_KRAUSE_CLOAK, BBS_KRAUSE_SILENCE and any other state
                            // without its own case. It waits for the animation to reach its idle
                            // state, then re-enters idle.
                            default:
                                if (m_avatar1.CurrentState == KRAUSE_Header_Fields.ANIM_ST_KRAUSE_idle)
                                {
                                    m_bossState = BBS_IDLE;
                                    m_avatar1.velX = 0;
                                    m_stateStart = DashResourceProvider.getTime(1);
                                    m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_IDLE, m_stateStart);
                                }
                                break;
                        }
                        // Runs for every state, including pre-battle and death, so the avatar
                        // still goes through the world's collision step and its own update.
                        m_pWorld.ResolveStaticCollision(m_avatar1, false);
                        m_avatar1.Update();
                        break;
                    }

                // Medusa walks, jumps toward the middle of the world, throws heads that fly in
                // from off screen, shoots a beam and attacks in melee, choosing by distance.
                case MEDUSA:
                    switch (m_bossState)
                    {
                        case BBS_PATROL:
                            // A walk ends after 4000, or after 1000 if the player is within 4
                            // tiles. That early stop sets m_stateStart 700 back, which already
                            // exceeds idle's 500 wait, so Medusa decides again on the next update.
                            if (stateDuration > 4000L)
                            {
                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_IDLE, m_stateStart);
                            }
                            else
                            {
                                if ((stateDuration > 1000L) && (Math.Abs(distanceToPlayer(m_avatar1)) < (m_tileSize * 4)))
                                {
                                    m_bossState = BBS_IDLE;
                                    m_avatar1.velX = 0;
                                    m_stateStart = DashResourceProvider.getTime(1) - 700L;
                                    m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_IDLE, m_stateStart);
                                }
                            }
                            break;

                        case BBS_IDLE:
                            // Decisions wait 500 and are skipped while the jump1 animation state
                            // runs, so a jump finishes before the next choice.
                            if ((stateDuration > 500L) && (m_avatar1.CurrentState != MEDUSA_Header_Fields.ANIM_ST_MEDUSA_jump1))
                            {
                                var playerOnRight = m_avatar1.pos.x < m_pPlayer.pos.x;
                                m_avatar1.facingRight = playerOnRight;
                                // Within 4 tiles, pick 0 throws, 1 shoots, and any other value
                                // attacks in melee; each choice stops her.
                                if (Math.Abs(distanceToPlayer(m_avatar1)) < (m_tileSize * 4))
                                {
                                    var nearChoice = DashResourceProvider.getRand(0, 2);
                                    m_stateStart = DashResourceProvider.getTime(1);
                                    if (nearChoice < 2)
                                    {
                                        m_bossState = BBS_CHARGEUP;
                                        m_avatar1.velX = 0;
                                        if (nearChoice == 0)
                                        {
                                            m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_THROW, m_stateStart);
                                        }
                                        else
                                        {
                                            m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_SHOOT, m_stateStart);
                                        }

                                        m_attacked = false;
                                        break;
                                    }

                                    m_bossState = BBS_ATTACK;
                                    m_avatar1.velX = 0;
                                    m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_ATTACK, m_stateStart);
                                    break;
                                }
                                // Farther out, 0 throws, 1 shoots, and 2 walks toward the player
                                // at a third of a tile. Any other value jumps, which leaves the
                                // state at idle but restarts its clock.
                                var farChoice = DashResourceProvider.getRand(0, 3);
                                m_stateStart = DashResourceProvider.getTime(1);
                                if (farChoice < 2)
                                {
                                    m_bossState = BBS_CHARGEUP;
                                    m_avatar1.velX = 0;
                                    if (farChoice == 0)
                                    {
                                        m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_THROW, m_stateStart);
                                    }
                                    else
                                    {
                                        m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_SHOOT, m_stateStart);
                                    }

                                    m_attacked = false;
                                }
                                else if (farChoice == 2)
                                {
                                    m_bossState = BBS_PATROL;
                                    m_avatar1.velX = (m_tileSize / 3) * (playerOnRight ? 1 : -1);
                                    m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_WALK, m_stateStart);
                                }
                                else
                                {
                                    m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_JUMP, m_stateStart);
                                    // The jump rises at 1.5 tiles and moves 3/4 tile toward the
                                    // world's middle: positive in the left half, negated in the
                                    // right half. With 16-wide tiles that gives velY -24 and velX
                                    // 12.
                                    m_avatar1.velY = (-3 * m_tileSize) / 2;
                                    m_avatar1.velX = (3 * m_tileSize) / 4;
                                    if (m_avatar1.pos.x > ((m_worldW * m_tileSize) / 2))
                                    {
                                        m_avatar1.velX *= -1;
                                    }
                                }
                            }
                            break;

                        case BBS_CHARGEUP:
                            // At throw1, spawns one head through castMagic spell 0. The head
                            // starts two tiles past the screen edge behind Medusa and flies the
                            // way she faces; m_attacked limits it to one per charge-up.
                            if ((m_avatar1.CurrentState == MEDUSA_Header_Fields.ANIM_ST_MEDUSA_throw1) && !m_attacked)
                            {
                                m_attacked = true;
                                var dirRight = m_avatar1.facingRight;
                                castMagic(0,
                                    dirRight
                                        ? m_pState.ViewableArea.x - (m_tileSize * 2)
                                        : (m_pState.ViewableArea.x + m_pState.ViewableArea.dx) + (m_tileSize * 2),
                                    m_avatar1.pos.y, dirRight);
                            }
                            else if ((m_avatar1.CurrentState == MEDUSA_Header_Fields.ANIM_ST_MEDUSA_shoot3) && !m_attacked)
                            {
                                m_attacked = true;
                                var dirRight = m_avatar1.facingRight;
                                var projectilePos = new AEERect(m_avatar1.pos);
                                var projectile = new Projectile(dirRight
                                    ? projectilePos.x + (m_tileSize * 3)
                                    : projectilePos.x, projectilePos.y + projectilePos.dy / 2, 100, false,
                                    m_tileSize, 0, true, false, dirRight, 5000, true, 0xFF0000,
                                    SPDefines_Fields.IMG_BOSS_MEDUSA_BEAM, 0, false, 5, m_pWorld.GameState, 0, false);
                                m_pWorld.GameState.addProjectile(projectile);
                            }

                            // The charge-up ends when the animation itself returns to idle,
                            // however many frames that takes.
                            if (m_avatar1.CurrentState == MEDUSA_Header_Fields.ANIM_ST_MEDUSA_idle)
                            {
                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_IDLE, m_stateStart);
                            }
                            break;

                        case BBS_DEATH:
                            m_avatar1.velX = 0;
                            break;

                        case BBS_PREBATTLE:
                            break;

                        // Covers BBS_ATTACK and other states without a case: it waits for the idle
                        // animation state, then re-enters idle.
                        default:
                            if (m_avatar1.CurrentState == MEDUSA_Header_Fields.ANIM_ST_MEDUSA_idle)
                            {
                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_IDLE, m_stateStart);
                            }
                            break;
                    }
                    // Runs for every state, so Medusa keeps updating and colliding even before the
                    // battle and after death.
                    m_pWorld.ResolveStaticCollision(m_avatar1, false);
                    m_avatar1.Update();
                    break;

                // The knight walks, throws its sword, and leaps at close range.
                case ORDER_KNIGHT:
                    switch (m_bossState)
                    {
                        case BBS_PATROL:
                            // A walk ends after 4000, or after 500 once the player is within 6
                            // tiles. The 700 offset already meets idle's 700 wait, so the knight
                            // acts on the next update.
                            if (stateDuration > 4000L)
                            {
                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_IDLE, m_stateStart);
                            }
                            else
                            {
                                if ((stateDuration > 500L) && (Math.Abs(distanceToPlayer(m_avatar1)) < (m_tileSize * 6)))
                                {
                                    m_bossState = BBS_IDLE;
                                    m_avatar1.velX = 0;
                                    m_stateStart = DashResourceProvider.getTime(1) - 700L;
                                    m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_IDLE, m_stateStart);
                                }
                            }
                            break;

                        case BBS_IDLE:
                            // After 700 idle, the knight faces the player. Within 4 tiles it
                            // attacks; otherwise choice 0 throws and any other value walks toward
                            // the player at a third of a tile.
                            if (stateDuration > 700L)
                            {
                                var playerOnRight = m_avatar1.pos.x < m_pPlayer.pos.x;
                                m_avatar1.facingRight = playerOnRight;
                                if (Math.Abs(distanceToPlayer(m_avatar1)) < (m_tileSize * 4))
                                {
                                    m_bossState = BBS_ATTACK;
                                    m_avatar1.velX = 0;
                                    m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_ATTACK, m_stateStart);
                                    break;
                                }

                                var choice = DashResourceProvider.getRand(0, 2);
                                m_stateStart = DashResourceProvider.getTime(1);
                                if (choice == 0)
                                {
                                    m_bossState = BBS_CHARGEUP;
                                    m_avatar1.velX = 0;
                                    m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_THROW, m_stateStart);
                                    m_attacked = false;
                                }
                                else
                                {
                                    m_bossState = BBS_PATROL;
                                    m_avatar1.velX = (m_tileSize / 3) * (playerOnRight ? 1 : -1);
                                    m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_WALK, m_stateStart);
                                }
                            }
                            break;

                        case BBS_CHARGEUP:
                            // At throw1, spawns one sword projectile at half-tile speed from the
                            // knight's front edge, at half its height; m_attacked limits it to one
                            // per throw.
                            if ((m_avatar1.CurrentState == ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_throw1) && !m_attacked)
                            {
                                m_attacked = true;
                                var dirRight = m_avatar1.facingRight;
                                var projectile2 = new Projectile(dirRight
                                    ? m_avatar1.pos.x + (3 * m_tileSize)
                                    : m_avatar1.pos.x, m_avatar1.pos.y + m_avatar1.pos.dy / 2,
                                    100,
                                    false, m_tileSize / 2, 0, true, false, dirRight, 5000, true,
                                    0xFF0000, SPDefines_Fields.IMG_PROJECTILE_ORDERKNIGHT_SWORD, 0, false, 5, m_pWorld.GameState, 0, false);
                                m_pWorld.GameState.addProjectile(projectile2);
                            }

                            if (m_avatar1.CurrentState == ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_idle)
                            {
                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_IDLE, m_stateStart);
                            }
                            break;

                        case BBS_DEATH:
                            m_avatar1.velX = 0;
                            break;

                        case BBS_ATTACK:
                            // At the crouch animation state with zero vertical speed, the knight
                            // leaps with a velY of -1.5 tiles and a velX of 3/4 tile toward the
                            // world's middle. The velY test stops a new launch while the last one
                            // still has vertical speed.
                            if ((m_avatar1.CurrentState == ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_crowch) && (m_avatar1.velY == 0))
                            {
                                m_avatar1.velY = (-3 * m_tileSize) / 2;
                                m_avatar1.velX = (3 * m_tileSize) / 4;
                                if (m_avatar1.pos.x > ((m_worldW * m_tileSize) / 2))
                                {
                                    m_avatar1.velX *= -1;
                                }
                            }
                            else if (m_avatar1.CurrentState == ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_idle)
                            {
                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_IDLE, m_stateStart);
                            }
                            break;

                        case BBS_PREBATTLE:
                            break;

                        default:
                            if (m_avatar1.CurrentState == ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_idle)
                            {
                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_IDLE, m_stateStart);
                            }
                            break;
                    }

                    m_pWorld.ResolveStaticCollision(m_avatar1, false);
                    m_avatar1.Update();
                    break;

                // The bats enter, circle a center that sweeps back and forth, then spit a
                // fireball, swoop at the player, return, and repeat.
                case TWIN_BATS:
                    switch (m_bossState)
                    {
                        case BBS_ENTERBATTLE:
                            // After 500, the bats start patrolling with m_stateStart set 750 back,
                            // so the orbit begins three quarters into its first quarter. With
                            // 16-wide tiles, offset = 64*750/1000 = 48.
                            if (stateDuration > 500L)
                            {
                                m_bossState = BBS_PATROL_LEFT;
                                m_stateStart = DashResourceProvider.getTime(1) - 750L;
                            }
                            break;

                        case BBS_IDLE:
                            // Rests 2000, then patrols toward the middle: leftward from the right
                            // half, rightward from the left half. The wing animations restart 500
                            // apart.
                            if (stateDuration > 2000L)
                            {
                                if (m_avatar1.pos.x > ((m_worldW * m_tileSize) / 2))
                                {
                                    m_bossState = BBS_PATROL_LEFT;
                                }
                                else
                                {
                                    m_bossState = BBS_PATROL_RIGHT;
                                }
                                m_avatar1.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_FLY, DashResourceProvider.getTime(1));
                                m_avatar2.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_FLY, DashResourceProvider.getTime(1) + 500L);
                                m_stateStart = DashResourceProvider.getTime(1);
                            }
                            break;

                        case BBS_PATROL_LEFT:
                        case BBS_PATROL_RIGHT:
                            {
                                var period = 4000;
                                // After four full orbit periods (16000) the patrol gives way to
                                // the charge sequence.
                                if (stateDuration >= (period * 4L))
                                {
                                    m_bossState = BBS_CHARGEUP;
                                    m_stateStart = DashResourceProvider.getTime(1);
                                    break;
                                }
                                // The center turns back once it passes 14 tiles from the origin in
                                // its direction of travel; the update that turns it does not move
                                // it.
                                var patrolRange = m_tileSize * 14;
                                if ((m_bossState == BBS_PATROL_LEFT) && (m_centerOfMass.x < (m_origin.x - patrolRange)))
                                {
                                    m_bossState = BBS_PATROL_RIGHT;
                                    break;
                                }
                                if ((m_bossState == BBS_PATROL_RIGHT) && (m_centerOfMass.x > (m_origin.x + patrolRange)))
                                {
                                    m_bossState = BBS_PATROL_LEFT;
                                    break;
                                }
                                var dir = 1;
                                var backDir = -1;
                                if (m_bossState == BBS_PATROL_LEFT)
                                {
                                    dir = -1;
                                    backDir = 1;
                                }
                                // The center moves a quarter tile per update in the direction of
                                // travel.
                                m_centerOfMass.x += dir * (m_tileSize / 4);
                                var radius = m_tileSize * 4;
                                var quarter = period / 4;
                                // The 4000 period splits into four quarters of 1000. phase picks
                                // the quarter, and offset grows linearly from 0 to radius within
                                // it. With 16-wide tiles and stateDuration 2500: phase = 2,
                                // phaseTime = 500, offset = 32 and remaining = 32.
                                var phase = (int)((stateDuration % period) / quarter);
                                var phaseTime = (int)(stateDuration % quarter);
                                var offset = ((radius * phaseTime) / quarter);
                                var remaining = radius - offset;
                                // Each phase moves both bats in straight lines between corners
                                // four tiles from the center, always on opposite sides of it, so
                                // together they trace a diamond. Phase 0 starts with bat 1 below
                                // and bat 2 above the center, and ends with bat 1 trailing and bat
                                // 2 leading.
                                switch (phase)
                                {
                                    case 0:
                                        m_avatar1.pos.x = m_centerOfMass.x + (backDir * offset);
                                        m_avatar2.pos.x = m_centerOfMass.x + (dir * offset);
                                        m_avatar1.pos.y = m_centerOfMass.y + remaining;
                                        m_avatar2.pos.y = m_centerOfMass.y - remaining;
                                        break;

                                    case 1:
                                        m_avatar1.pos.x = m_centerOfMass.x + (backDir * remaining);
                                        m_avatar2.pos.x = m_centerOfMass.x + (dir * remaining);
                                        m_avatar1.pos.y = m_centerOfMass.y - offset;
                                        m_avatar2.pos.y = m_centerOfMass.y + offset;
                                        break;

                                    case 2:
                                        m_avatar1.pos.x = m_centerOfMass.x + (dir * offset);
                                        m_avatar2.pos.x = m_centerOfMass.x + (backDir * offset);
                                        m_avatar1.pos.y = m_centerOfMass.y - remaining;
                                        m_avatar2.pos.y = m_centerOfMass.y + remaining;
                                        break;

                                    case 3:
                                        m_avatar1.pos.x = m_centerOfMass.x + (dir * remaining);
                                        m_avatar2.pos.x = m_centerOfMass.x + (backDir * remaining);
                                        m_avatar1.pos.y = m_centerOfMass.y + offset;
                                        m_avatar2.pos.y = m_centerOfMass.y - offset;
                                        break;
                                }
                                break;
                            }

                        case BBS_CHARGEUP:
                            {
                                // Charge timeline by stateDuration: the first 1000 resets
                                // m_counter, 1000 to 4000 spits once, 4000 to 7000 swoops, 7000 to
                                // 9000 returns, and after that idle.
                                if (stateDuration < 1000L)
                                {
                                    m_counter = 0;
                                }
                                else if (stateDuration < 4000L)
                                {
                                    if (m_counter == 0)
                                    {
                                        m_counter = 1;
                                        // Bat 1 spits a fireball toward the player's side, and
                                        // both bats then turn to face the player.
                                        m_avatar1.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_SPIT, DashResourceProvider.getTime(1));
                                        var playerOnRight = m_avatar1.pos.x < m_pPlayer.pos.x;
                                        var projectile3 = new Projectile(playerOnRight ? m_avatar1.pos.x + m_avatar1.pos.dx : m_avatar1.pos.x, m_avatar1.pos.y + m_avatar1.pos.dy / 2, 100, true, 10, 0, true, false, playerOnRight, 5000, true, 0xFF0000, SPDefines_Fields.IMG_MAGIC_FIREBALL, 0, false, 25, m_pWorld.GameState, 0, false);
                                        m_pWorld.GameState.addProjectile(projectile3);
                                        m_avatar2.facingRight = m_avatar2.pos.x < m_pPlayer.pos.x;
                                        m_avatar1.facingRight = m_avatar1.pos.x < m_pPlayer.pos.x;
                                    }
                                }
                                else if (stateDuration < 7000L)
                                {
                                    if (m_counter == 1)
                                    {
                                        m_counter = 2;
                                        m_avatar1.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_FLY, DashResourceProvider.getTime(1));
                                        // The player's position is captured here as the swoop
                                        // target, so later player movement does not steer the
                                        // swoop.
                                        m_target = new AEERect(m_pPlayer.pos);
                                        m_avatar2.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_SWOOP, DashResourceProvider.getTime(1));
                                        m_avatar2.facingRight = m_avatar2.pos.x < m_pPlayer.pos.x;
                                        m_avatar1.facingRight = m_avatar1.pos.x < m_pPlayer.pos.x;
                                    }
                                    var swoopTime = stateDuration - 4000L;
                                    var swoopDuration = 3000;
                                    // Each update adds swoopTime/3000 of the remaining gap to the
                                    // second bat's position, so the fraction covered grows as the
                                    // swoop goes on. At swoopTime 1500, the bat covers half of
                                    // what is left in that update.
                                    m_avatar2.pos.x = (int)(m_avatar2.pos.x + (((m_target.x - m_avatar2.pos.x) * swoopTime) / swoopDuration));
                                    m_avatar2.pos.y = (int)(m_avatar2.pos.y + (((m_target.y - m_avatar2.pos.y) * swoopTime) / swoopDuration));
                                }
                                else if (stateDuration < 9000L)
                                {
                                    if (m_counter == 2)
                                    {
                                        m_counter = 3;
                                        m_avatar2.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_FLY, DashResourceProvider.getTime(1));
                                    }
                                    var returnTime = stateDuration - 7000L;
                                    var returnDuration = 2000;
                                    var hoverHeight = m_tileSize * 4;
                                    var homeX = m_centerOfMass.x;
                                    var homeY = m_centerOfMass.y - hoverHeight;
                                    // The return moves linearly from the swoop target to four
                                    // tiles above the center, reaching it as returnTime nears
                                    // 2000. At 1000 the bat is halfway.
                                    m_avatar2.pos.x = (int)(m_target.x + (((homeX - m_target.x) * returnTime) / returnDuration));
                                    m_avatar2.pos.y = (int)(m_target.y + (((homeY - m_target.y) * returnTime) / returnDuration));
                                }
                                else
                                {
                                    m_bossState = BBS_IDLE;
                                    // Idle is entered with its 2000 rest already spent, so patrol
                                    // resumes on the next update.
                                    m_stateStart = DashResourceProvider.getTime(1) - 2000L;
                                }
                                break;
                            }

                        case BBS_DEATH:
                            // Dead bats drift apart by a quarter tile and fall half a tile per
                            // update, each trailing embers.
                            m_avatar1.pos.x -= m_tileSize / 4;
                            m_avatar2.pos.x += m_tileSize / 4;
                            m_avatar1.pos.y += m_tileSize / 2;
                            m_avatar2.pos.y += m_tileSize / 2;

                            var particleSystem = m_pWorld.GameState.ParticleSystem;
                            particleSystem.createFireEmbers(m_avatar1.pos.x, m_avatar1.pos.y);
                            particleSystem.createFireEmbers(m_avatar2.pos.x, m_avatar2.pos.y);
                            break;
                        case BBS_PREBATTLE:
                            break;
                    }

                    // The bats skip the world's static collision step; the branches above set
                    // their positions directly.
                    m_avatar1.Update();
                    m_avatar2.Update();
                    break;

                case DRACULA:
                    // Dracula alternates idle with a non-repeating pick among teleporting, two
                    // attacks and a draining dash.
                    if (!m_battleEntered && (m_bossState != BBS_PREBATTLE))
                    {
                        m_battleEntered = true;
                    }
                    switch (m_bossState)
                    {
                        case BBS_IDLE:
                            // After 400 idle, Dracula faces the player and clears both attack
                            // guards, so the next attack is not held back. It then picks 0 to 4,
                            // never repeating the last pick.
                            if (stateDuration > 400L)
                            {
                                var playerOnRight = (m_avatar1.pos.x + (m_avatar1.pos.dx / 2)) <
                                               (m_pPlayer.pos.x + (m_pPlayer.pos.dx / 2));
                                m_avatar1.facingRight = playerOnRight;
                                m_attacked = false;
                                m_lastAttack = 0L;
                                int nextInt2;
                                do
                                {
                                    nextInt2 = DashResourceProvider.getRand(0, 4);
                                } while (nextInt2 == m_lastChoice);

                                m_lastChoice = nextInt2;
                                m_stateStart = DashResourceProvider.getTime(1);
                                switch (nextInt2)
                                {
                                    case 0:
                                    case 1:
                                        m_bossState = BBS_PATROL;
                                        // Pick 0 or 1 ascends into hiding, with a beam whose x is
                                        // the body's center and whose bottom is its feet.
                                        setBeam((m_avatar1.pos.x + (m_avatar1.pos.dx / 2)), m_avatar1.pos.y + m_avatar1.pos.dy);
                                        m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_ASCEND, DashResourceProvider.getTime(1));
                                        break;

                                    case 2:
                                        m_bossState = BBS_ATTACK;
                                        m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_ATTACKA, DashResourceProvider.getTime(1));
                                        break;

                                    case 3:
                                        m_bossState = BBS_ATTACK;
                                        m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_ATTACKB, DashResourceProvider.getTime(1));
                                        break;

                                    case 4:
                                        m_bossState = BBS_CHARGEUP;
                                        // Pick 4 dashes toward the player at 3/5 tile; with
                                        // 16-wide tiles the integer math gives 48/5 = 9.
                                        m_avatar1.velX = (m_tileSize * 3) / 5 * (playerOnRight ? 1 : -1);
                                        m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_VAMP, DashResourceProvider.getTime(1));
                                        break;
                                }
                            }
                            break;

                        case BBS_PATROL:
                            // After 4000, once hidden, Dracula reappears at a random tile column
                            // from 2 to world width minus 6 and descends with a beam. When the
                            // descent reaches idle1, he returns to idle.
                            if ((stateDuration > 4000L) && (m_avatar1.CurrentState == DRACULA_Header_Fields.ANIM_ST_DRACULA_hidden))
                            {
                                m_avatar1.pos.x = DashResourceProvider.getRand(2, m_pWorld.Width - 6) * m_tileSize;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_DESCEND, m_stateStart);
                                setBeam((m_avatar1.pos.x + (m_avatar1.pos.dx / 2)), m_avatar1.pos.y + m_avatar1.pos.dy);
                            }
                            else
                            {
                                if (m_avatar1.CurrentState == DRACULA_Header_Fields.ANIM_ST_DRACULA_idle1)
                                {
                                    m_bossState = BBS_IDLE;
                                    m_avatar1.velX = 0;
                                    m_stateStart = DashResourceProvider.getTime(1);
                                    m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_IDLE, m_stateStart);
                                }
                            }
                            break;

                        case BBS_CHARGEUP:
                        {
                            // The dash ends on touching the player, after 3000, or on passing
                            // within 2 tiles of the left edge or beyond world width minus 6 tiles.
                            // Every ending ascends into hiding with a beam.
                            var isOverlapping = m_pWorld.testRectOverlap(m_avatar1.pos, m_pPlayer.pos);
                            if (isOverlapping || (stateDuration > 3000L) ||
                                (m_avatar1.pos.x < (m_tileSize * 2)) ||
                                (m_avatar1.pos.x > (m_tileSize * (m_pWorld.Width - 6))))
                            {
                                // A touch deals 25 to the player and heals Dracula by 25, capped
                                // at 1000.
                                if (isOverlapping)
                                {
                                    m_pPlayer.hit(25);
                                    m_hitpoints += 25;
                                    if (m_hitpoints > 1000)
                                    {
                                        m_hitpoints = 1000;
                                    }
                                }
                                setBeam((m_avatar1.pos.x + (m_avatar1.pos.dx / 2)), m_avatar1.pos.y + m_avatar1.pos.dy);
                                m_bossState = BBS_PATROL;
                                m_avatar1.velX = 0;
                                m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_ASCEND, DashResourceProvider.getTime(1));
                                m_stateStart = DashResourceProvider.getTime(1);
                            }

                            break;
                        }
                        
                        case BBS_DEATH:
                            m_avatar1.velX = 0;
                            break;

                        case BBS_ATTACK:
                            // attackA2 fires a dark projectile every 1500, at one of several rows
                            // starting two tiles below Dracula's top, from his front side. Idle
                            // zeroed m_lastAttack, so the first shot is not held back by an
                            // earlier one. The attack ends after 7000.
                            if (m_avatar1.CurrentState == DRACULA_Header_Fields.ANIM_ST_DRACULA_attackA2)
                            {
                                if (stateDuration > 7000L)
                                {
                                    m_bossState = BBS_IDLE;
                                    m_stateStart = DashResourceProvider.getTime(1);
                                    m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_IDLE, m_stateStart);
                                }

                                if ((DashResourceProvider.getTime(1) - m_lastAttack) > 1500L)
                                {
                                    m_lastAttack = DashResourceProvider.getTime(1);
                                    var bossPos = new AEERect(m_avatar1.pos);
                                    var row = DashResourceProvider.getRand(0, 3);
                                    var projectile4 = new Projectile(bossPos.x + (m_avatar1.facingRight ? m_tileSize : 3 * m_tileSize), bossPos.y + (m_tileSize * (2 + row)) - m_tileSize / 2, 150, true, m_tileSize / 2, 0, true, false, m_avatar1.facingRight, 3000, false, 0, SPDefines_Fields.IMG_PROJECTILE_DARKATTACK, 0, false, 30, m_pWorld.GameState, 0, false);
                                    m_pWorld.GameState.addProjectile(projectile4);
                                }
                            }
                            else if (m_avatar1.CurrentState == DRACULA_Header_Fields.ANIM_ST_DRACULA_attackB2)
                            {
                                if (stateDuration > 5000L)
                                {
                                    m_bossState = BBS_IDLE;
                                    m_stateStart = DashResourceProvider.getTime(1);
                                    m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_IDLE, m_stateStart);
                                }
                                if (!m_attacked)
                                {
                                    m_attacked = true;
                                    // attackB2 fires once per attack: a lightning strike eight
                                    // tiles above and one tile right of the player, plus a static
                                    // projectile one tile above the player's feet at the same x.
                                    // The attack ends after 5000.
                                    var strikePos = new AEERect {x = m_pPlayer.pos.x + m_tileSize, y = m_pPlayer.pos.y - (m_tileSize * 8)};
                                    var groundY = m_pPlayer.pos.y + m_pPlayer.pos.dy - m_tileSize;
                                    var projectile5 = new Projectile(strikePos.x, strikePos.y, 150, true, 0, 0, false, false, true, 3000, false, 0, SPDefines_Fields.IMG_PROJECTILE_LIGHTNINGATTACK, 0, true, 30, m_pWorld.GameState, 0, false);
                                    m_pWorld.GameState.addProjectile(projectile5);
                                    var projectile6 = new Projectile(strikePos.x, groundY, 150, true, 0, 0, false, false, true, 3000, false, 0, SPDefines_Fields.IMG_PROJECTILE_STATIC, 0, true, 30, m_pWorld.GameState, 3000, false);
                                    m_pWorld.GameState.addProjectile(projectile6);
                                }
                            }

                            // Either attack also ends as soon as the animation returns to idle1.
                            if (m_avatar1.CurrentState == DRACULA_Header_Fields.ANIM_ST_DRACULA_idle1)
                            {
                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_IDLE, m_stateStart);
                            }
                            break;

                        case BBS_PREBATTLE:
                            break;

                        // States without their own case wait for the idle1 animation state and
                        // then re-enter idle.
                        default:
                            if (m_avatar1.CurrentState == DRACULA_Header_Fields.ANIM_ST_DRACULA_idle1)
                            {
                                m_bossState = BBS_IDLE;
                                m_avatar1.velX = 0;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_IDLE, m_stateStart);
                            }
                            break;
                    }

                    m_pWorld.ResolveStaticCollision(m_avatar1, false);
                    m_avatar1.Update();
                    break;
            }
        }

        /// <summary>
        /// Draws the beam if it is active, then the boss, skipping the boss during alternating
        /// half-cycles after a hit.
        /// </summary>
        public virtual void Draw(GraphicsEngine g)
        {
            if (m_stopDrawing)
            {
                return;
            }
            var time = DashResourceProvider.getTime(1);
            var beamDuration = 1500L;
            if (time - m_startBeam < beamDuration)
            {
                var beamTime = time - m_startBeam;
                var triangle = new AEERect();
                // The beam widens from 0 to full width over its first 750 and narrows back over
                // its last 750. For a width of 64, beamTime 375 gives 32, and beamTime 1125 gives
                // 64 - 64*375/750 = 32.
                if (beamTime < (beamDuration / 2L))
                {
                    triangle.dx = (int)((m_beamPos.dx * beamTime) / (beamDuration / 2L));
                }
                else
                {
                    triangle.dx = (int)(m_beamPos.dx - ((m_beamPos.dx * (beamTime - (beamDuration / 2L))) / (beamDuration / 2L)));
                }
                triangle.dy = m_beamPos.dy;
                // The outer bar is centered on m_beamPos.x and extends dy upward from m_beamPos.y.
                // A white core half as wide is drawn over it.
                triangle.x = m_beamPos.x - triangle.dx / 2;
                triangle.y = m_beamPos.y - triangle.dy;
                m_pWorld.drawRect(g, triangle, 0xFFFF80, true);
                var beamCore = new AEERect(triangle);
                beamCore.dx = triangle.dx / 2;
                beamCore.x = m_beamPos.x - beamCore.dx / 2;
                m_pWorld.drawRect(g, beamCore, 0xFFFFFF, true);
            }
            // For 2000 after a hit, the boss is hidden during the first 175 of every 350, which
            // makes it blink; the beam above is drawn regardless.
            if ((time - m_lastHit) < 2000L)
            {
                if ((time - m_lastHit) % 350L < 175L)
                {
                    return;
                }
            }
            switch (m_whichBoss)
            {
                // Single-avatar bosses draw only m_avatar1.
                default:                               
                    m_pWorld.drawEntity(g, m_avatar1, true);
                    break;
                case TWIN_BATS:
                    m_pWorld.drawEntity(g, m_avatar1, true);
                    m_pWorld.drawEntity(g, m_avatar2, true);
                    break;
            }
        }

        /// <summary>
        /// Applies one player hit. Each boss ignores hits while dead and for 2000 after the last
        /// damage (3000 for Dracula), because doDamage stamps m_lastHit. The killing hit sets
        /// BBS_DEATH, shakes the world, plays the death animation and sound, and adds points to the
        /// save, plus XP for all but Dracula. Medusa, the knight and the bats also unlock a move on
        /// both the player and the save.
        /// </summary>
        public virtual void handleHit(int damage, bool melee)
        {
            switch (m_whichBoss)
            {
                case MEDUSA:
                    if (m_hitpoints > 0)
                    {
                        if ((DashResourceProvider.getTime(1) - m_lastHit) >= 2000L)
                        {
                            doDamage(damage);
                            if (m_hitpoints < 1)
                            {
                                m_pWorld.shakeWorld(0, 0, 4000);
                                m_bossState = BBS_DEATH;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(MEDUSA_Header_Fields.ANIM_EVT_MEDUSA_BOSS_DIED, DashResourceProvider.getTime(1));
                                DashResourceProvider.playSound(SPDefines_Fields.OLD_SND_2, 1, false);
                                m_pPlayer.doubleJumpUnlocked = true;
                                SaveGame saveGame = m_pState.m_handler.m_savedGame;
                                saveGame.movesUnlocked[2] = true;
                                var ps = m_pState.m_handler.m_savedGame.ps;
                                ps.points += 10000L;
                                ps.currXP += 500;
                            }
                            else
                            {
                                DashResourceProvider.playSound(SPDefines_Fields.SE_13, 1, true);
                            }
                        }
                    }
                    break;

                case KRAUSE:
                    if (m_hitpoints > 0)
                    {
                        if ((DashResourceProvider.getTime(1) - m_lastHit) >= 2000L)
                        {
                            // While Krause is cloaked, a non-melee hit is turned back on the
                            // player at full damage and Krause takes none. Since doDamage is not
                            // called, m_lastHit is not stamped and no window opens.
                            if ((m_bossState == BBS_KRAUSE_CLOAK) && !melee)
                            {
                                m_pPlayer.hit(damage);
                            }
                            else
                            {
                                doDamage(damage);
                            }

                            if (m_hitpoints < 1)
                            {
                                m_pWorld.shakeWorld(0, 0, 4000);
                                m_bossState = BBS_DEATH;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(KRAUSE_Header_Fields.ANIM_EVT_KRAUSE_BOSS_DIED, DashResourceProvider.getTime(1));
                                DashResourceProvider.playSound(SPDefines_Fields.OLD_SND_2, 1, false);
                                var ps = m_pState.m_handler.m_savedGame.ps;
                                ps.points += 12000L;
                                ps.currXP += 750;
                            }
                            else
                            {
                                DashResourceProvider.playSound(SPDefines_Fields.SE_13, 1, true);
                            }
                        }
                    }
                    break;

                case ORDER_KNIGHT:
                    if (m_hitpoints > 0)
                    {
                        if ((DashResourceProvider.getTime(1) - m_lastHit) >= 2000L)
                        {
                            doDamage(damage);
                            // A surviving knight plays its hit-reaction animation along with the
                            // hit sound.
                            if (m_hitpoints > 0)
                            {
                                m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_BOSS_HIT, DashResourceProvider.getTime(1));
                                DashResourceProvider.playSound(SPDefines_Fields.SE_13, 1, true);
                            }
                            else
                            {
                                m_pWorld.shakeWorld(0, 0, 6000);
                                m_bossState = BBS_DEATH;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_BOSS_DIED, DashResourceProvider.getTime(1));
                                m_pPlayer.backdashUnlocked = true;
                                var saveGame = (SaveGame)m_pState.m_handler.getAsset("SaveGame");
                                saveGame.movesUnlocked[0] = true;

                                DashResourceProvider.playSound(SPDefines_Fields.OLD_SND_2, 1, false);
                                var ps = m_pState.m_handler.m_savedGame.ps;
                                ps.points += 3000L;
                                ps.currXP += 100;
                            }
                        }
                    }
                    break;

                case TWIN_BATS:
                    if (m_hitpoints > 0)
                    {
                        if ((DashResourceProvider.getTime(1) - m_lastHit) >= 2000L)
                        {
                            doDamage(damage);
                            if (m_hitpoints > 0)
                            {
                                DashResourceProvider.playSound(SPDefines_Fields.SE_13, 1, true);
                            }
                            else
                            {
                                m_pWorld.shakeWorld(0, 0, 4000);
                                m_bossState = BBS_DEATH;
                                m_stateStart = DashResourceProvider.getTime(1);
                                // Dying bats swoop with opposite facings, and Update's death
                                // branch then pulls them apart.
                                m_avatar1.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_SWOOP, DashResourceProvider.getTime(1));
                                m_avatar1.facingRight = false;
                                m_avatar2.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_SWOOP, DashResourceProvider.getTime(1));
                                m_avatar2.facingRight = true;
                                m_pPlayer.slideUnlocked = true;
                                var saveGame = (SaveGame)m_pState.m_handler.getAsset("SaveGame");
                                saveGame.movesUnlocked[1] = true;
                                DashResourceProvider.playSound(SPDefines_Fields.OLD_SND_2, 1, false);
                                var ps = m_pState.m_handler.m_savedGame.ps;
                                ps.points += 4000L;
                                ps.currXP += 250;
                            }
                        }
                    }
                    break;

                case DRACULA:
                    if ((m_hitpoints > 0) && ((DashResourceProvider.getTime(1) - m_lastHit) >= 3000L))
                    {
                        // Hits do nothing while Dracula is in the hidden animation state, and
                        // m_lastHit is not stamped for them.
                        if (m_avatar1.CurrentState != DRACULA_Header_Fields.ANIM_ST_DRACULA_hidden)
                        {
                            doDamage(damage);
                            if (m_hitpoints > 0)
                            {
                                DashResourceProvider.playSound(SPDefines_Fields.SE_13, 1, true);
                            }
                            else
                            {
                                m_pWorld.shakeWorld(0, 0, 6000);
                                m_bossState = BBS_DEATH;
                                m_stateStart = DashResourceProvider.getTime(1);
                                m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_BOSS_DIED, DashResourceProvider.getTime(1));
                                // The death animation plays at a fixed spot, five tiles left of
                                // and two tiles above the origin.
                                m_avatar1.setPos(m_origin.x - (m_tileSize * 5), m_origin.y - (m_tileSize * 2));
                                DashResourceProvider.playSound(SPDefines_Fields.OLD_SND_2, 1, false);
                                var ps = m_pState.m_handler.m_savedGame.ps;
                                ps.points += 20000L;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves the boss out of pre-battle and restarts the state clock. All bosses except the
        /// bats go straight to idle, and Dracula also leaves his hidden animation. The bats go
        /// through BBS_ENTERBATTLE, with their wing animations started 500 apart.
        /// </summary>
        public virtual void startBattle()
        {
            m_battleStarted = true;
            switch (m_whichBoss)
            {
                case DRACULA:
                    m_bossState = BBS_IDLE;
                    m_stateStart = DashResourceProvider.getTime(1);
                    m_avatar1.HandleEvent(DRACULA_Header_Fields.ANIM_EVT_DRACULA_IDLE, DashResourceProvider.getTime(1));
                    break;

                case MEDUSA:
                    m_bossState = BBS_IDLE;
                    m_stateStart = DashResourceProvider.getTime(1);
                    break;

                case ORDER_KNIGHT:
                    m_bossState = BBS_IDLE;
                    m_stateStart = DashResourceProvider.getTime(1);
                    break;

                case TWIN_BATS:
                    m_bossState = BBS_ENTERBATTLE;
                    m_avatar1.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_FLY, DashResourceProvider.getTime(1));
                    m_avatar2.HandleEvent(BATBOSS_Header_Fields.ANIM_EVT_BATBOSS_FLY, DashResourceProvider.getTime(1) + 500L);
                    m_stateStart = DashResourceProvider.getTime(1);
                    break;

                case KRAUSE:
                    m_bossState = BBS_IDLE;
                    m_stateStart = DashResourceProvider.getTime(1);
                    break;
            }
        }

        /// <summary>
        /// Signed gap between the boss's center and the player's center, positive when the boss is
        /// right of the player. A boss at x 100 with width 32 and a player at x 40 with width 16
        /// give 116 - 48 = 68. Callers use Math.Abs for range checks.
        /// </summary>
        private int distanceToPlayer(DAC_WorldObj bossAvatar)
        {
            return (bossAvatar.pos.x + (bossAvatar.pos.dx / 2)) - (m_pPlayer.pos.x + (m_pPlayer.pos.dx / 2));
        }

        /// <summary>
        /// Spawns one spell from startX, startY toward dirRight: 0 a medusa-head enemy, 1 an ice
        /// bolt, 13 three fireballs, 5 lightning, 6 a field of fires. The return value is always 1.
        /// </summary>
        private int castMagic(int spell, int startX, int startY, bool dirRight)
        {
            switch (spell)
            {
                case 0:
                    int dmg = 25;
                    // The head goes into the world's enemy list rather than the projectile list,
                    // and carries 25 damage.
                    var enemy = new Enemy(SPDefines_Fields.IMG_ENEMY_MEDUSAHEAD, startX, startY, dirRight, false, m_pPlayer, m_pState, 3, -1, dmg);
                    m_pWorld.m_enemies.Add(enemy);
                    break;

                case 1:
                    // The ice bolt starts just outside the caster, past its right edge when facing
                    // right or one image width left of startX otherwise, and is centered
                    // vertically on the body.
                    var projectile2 = new Projectile(dirRight ? startX + m_avatar1.pos.dx : startX - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_ICEBOLT).Width, startY + m_avatar1.pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_ICEBOLT).Height / 2, 100, true, m_tileSize * 3 / 4, 0, true, false, dirRight, 2000, true, 0x00FFCD, SPDefines_Fields.IMG_MAGIC_ICEBOLT, 0, false, 50, m_pState, 0, false);
                    m_pState.addProjectile(projectile2);
                    break;

                case 13:
                    int fireballX = (startX + (dirRight ? 0 : -DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Width));
                    // The count check and the adds share the projectile lock, so the cap of 90 is
                    // tested against the same list the adds grow.
                    lock (gs_SideScrolling.LockProjectile)
                    {
                        if (m_pWorld.m_projectiles.Count < 90)
                        {
                            Projectile projectile3 = null;
                            // The three fireballs start at startY, two tiles down less half the
                            // image height, and four tiles down less the full image height. The
                            // outer two move at a third of a tile and the middle one at 2/5.
                            projectile3 = new Projectile(fireballX, startY, 100, true, m_tileSize / 3, 0, true, false, dirRight, 6000, false, 0, SPDefines_Fields.IMG_MAGIC_FIREBALL, 0, false, 55, m_pState, 0, false);
                            m_pState.addProjectile(projectile3);
                            projectile3 = new Projectile(fireballX, startY + m_tileSize * 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Height / 2, 100, true, (m_tileSize * 2) / 5, 0, true, false, dirRight, 6000, false, 0, SPDefines_Fields.IMG_MAGIC_FIREBALL, 0, false, 55, m_pState, 0, false);
                            m_pState.addProjectile(projectile3);
                            projectile3 = new Projectile(fireballX, startY + m_tileSize * 4 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Height, 100, true, m_tileSize / 3, 0, true, false, dirRight, 6000, false, 0, SPDefines_Fields.IMG_MAGIC_FIREBALL, 0, false, 55, m_pState, 0, false);
                            m_pState.addProjectile(projectile3);
                        }
                    }
                    break;

                case 5:
                    // Lightning starts just outside the caster, like the ice bolt, and carries 100
                    // damage.
                    var projectile = new Projectile(dirRight ? startX + m_avatar1.pos.dx : startX - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_LIGHTNING).Width, startY + m_avatar1.pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_LIGHTNING).Height / 2, 150, false, 0, 0, true, false, dirRight, 300, true, 0x96FAFF, SPDefines_Fields.IMG_MAGIC_LIGHTNING, 0, false, 100, m_pState, 0, false);
                    m_pState.addProjectile(projectile);
                    break;

                case 6:
                    // Ten columns of fires start five image widths left of startX plus one tile.
                    // Each column is one image wide and each fire is shifted randomly by up to
                    // half an image.
                    var firesX = startX + m_tileSize - DashResourceProvider.getImage(SPDefines_Fields.IMG_BOSS_SPOTFIRE).Width * 5;
                    Projectile projectile4 = null;
                    lock (gs_SideScrolling.LockProjectile)
                    {
                        if (m_pWorld.m_projectiles.Count < 90)
                        {
                            for (var i = 0; i < 10; i++)
                            {
                                // Each column gets a random starting vertical speed, and each of
                                // its three fires is 1/8 tile more negative than the last, so they
                                // spread vertically. That makes 30 projectiles per cast, added
                                // only while the list holds fewer than 90.
                                var fireVelY = DashResourceProvider.getRand(0, -(m_tileSize / 8) * 3);
                                for (var j = 1; j <= 3; j++)
                                {
                                    var spotFireWidth = DashResourceProvider.getImage(SPDefines_Fields.IMG_BOSS_SPOTFIRE).Width;
                                    // The fires start one and a half body heights above startY.
                                    projectile4 = new Projectile(firesX + i * spotFireWidth + DashResourceProvider.getRand(-(spotFireWidth / 2), spotFireWidth / 2), startY - m_avatar1.pos.dy * 3 / 2, 100, true, 0, fireVelY, false, false, dirRight, 5500, false, 0, SPDefines_Fields.IMG_BOSS_SPOTFIRE, 0, true, 40, m_pState, 0, false);
                                    m_pState.addProjectile(projectile4);
                                    fireVelY -= m_tileSize / 8;
                                }
                            }
                        }
                    }
                    break;
            }
            return 1;
        }
    }
}
