/*
 * Runs the player avatar of a side-scrolling level as a state machine with three parts: a torso
 * frame, a leg frame and a special jump state. handleAction turns key presses and releases into
 * frames, velocities and timestamps. Update turns real elapsed time from
 * DashResourceProvider.getTime(1) into frame steps, stair steps, dash and slide motion,
 * status-effect expiry, mana regeneration and level-ups, and draw renders the same frame numbers.
 * Combat reads the single m_weapon object, whose fields switchWeapon overwrites, and the m_magix
 * spell table filled by setupMagic during Init. The world calls back through eventHitGround and
 * the two stair events, and some spells add projectiles while holding
 * gs_SideScrolling.LockProjectile.
 */
using System;
using System.Linq;
using System.Threading;

namespace Castlevania_OoS
{
    /// <summary>
    /// Uses pos, velX, velY, facingRight, onGround and ignoreGravity inherited from
    /// SideScrollingWorldObj. It sets velX and velY but never adds them to pos itself; the only
    /// direct pos moves are the stair steps, the attack step, and the hitbox reshaping for jumps,
    /// slides and death.
    /// </summary>
    public class AvatarSimon : SideScrollingWorldObj, SPDefines, Game_Defines
    {

        public const int AVATARSIMON_ANIMATION_SPEED = 1;

        /// <summary>
        /// Milliseconds a kneel is held after the down key is released, or after down is pressed
        /// during a forward attack. Inside this window a second input turns the kneel into a slide,
        /// a backdash or an item use; once it passes, Update stands the avatar up.
        /// </summary>
        public const int KNEEL_TIME = 750;

        public const int BACKDASH_TIME = 750;

        /// <summary>
        /// When true, frame timing uses 100 ms steps instead of 1 ms. Every place that resets
        /// m_animSpeed picks between the two values by this flag, so changing the flag directly
        /// only takes effect at the next such reset.
        /// </summary>
        public bool bUnderAnimation = false;

        public GraphicsEngine _graphic = new GraphicsEngine();

        /// <summary>
        /// The one Weapon object switchWeapon overwrites field by field. Its type picks the attack
        /// frame range (forward slash or overhead), its wtype is the weapon id, and its frame
        /// tables feed AttackArea and drawAttacking.
        /// </summary>
        public Weapon m_weapon;

        /// <summary>
        /// Spell table of 14 entries filled by setupMagic and indexed by m_projectile. Entries
        /// whose type is 4 are handled one by one inside castMagix; all other entries become a
        /// projectile through throwProjectile.
        /// </summary>
        public Magic[] m_magix = new Magic[14];

        /// <summary>
        /// Index into m_magix of the spell castMagix performs. doItemUsed and useSubWeapon
        /// overwrite it, and nothing here restores the previous value afterwards.
        /// </summary>
        public int m_projectile;

        /// <summary>
        /// Item counts indexed by item id 0-20, sized in the constructor. useOffhand leaves a count
        /// of 999 unchanged when an item is used.
        /// </summary>
        public int[] m_inventory;

        /// <summary>
        /// Subweapon slot 0-9, used as the index into the subToWeapon and subToMana tables in
        /// useSubWeapon; useOffhand sets it from m_offhand.
        /// </summary>
        public int m_subweapon;

        /// <summary>
        /// Equipped offhand: -1 for none, 0-20 for an inventory item passed to doItemUsed, and
        /// 22-31 for a subweapon mapped through subToMag in useOffhand.
        /// </summary>
        public int m_offhand;

        /// <summary>
        /// Whip id (0-2) to return to after a subweapon swing has borrowed m_weapon. Update
        /// switches back to it when a lent weapon's attack ends, and the attack key does so before
        /// a new swing.
        /// </summary>
        public int m_currWhip;

        /// <summary>
        /// Stats object taken from the handler's saved game in the constructor. All HP, MP, XP,
        /// level and attribute arithmetic in this class reads and writes it.
        /// </summary>
        protected internal playerStats m_pStats;

        /// <summary>
        /// Height in pixels of the first level tile image, read in Init. Walking, jumping, dashing,
        /// sliding and stair steps are fractions or multiples of it: with 16, walk speed is 8, a
        /// backdash starts at 16 and each half of a stair step moves 16.
        /// </summary>
        protected internal sbyte TILE_SIZE;

        /// <summary>
        /// Game state that gives access to world collision queries, the projectile list, the boss
        /// reference and the particle system.
        /// </summary>
        protected internal gs_SideScrolling m_maingameState;

        protected internal Switcher m_handler;

        protected internal int m_weaponType;

        /// <summary>
        /// Current torso frame, which is also the main action state. In most cases draw passes this
        /// value straight to the torso image as the frame index, so the numeric order of the
        /// EAS_TORSO constants matters.
        /// </summary>
        protected internal int m_torsoAnim;

        /// <summary>
        /// Current leg frame. EAS_LEG_KNEEL serves both as the kneeling state and as the middle
        /// frame of every stair step.
        /// </summary>
        protected internal int m_legAnim;

        /// <summary>
        /// Zero normally, EAS_SPECIAL_JUMP while airborne after a jump. eventHitGround clears it,
        /// and while it is set draw uses its own jump branch.
        /// </summary>
        protected internal int m_specialAnim;

        /// <summary>
        /// Time of the last frame change. Update compares now minus this value with m_animSpeed or
        /// with a fixed duration to decide when to step.
        /// </summary>
        protected internal long m_tAnimStart;

        /// <summary>
        /// Milliseconds per frame step: 1 normally, 100 under bUnderAnimation. Attack frames scale
        /// it by weapon speed.
        /// </summary>
        protected internal long m_animSpeed;

        protected internal sbyte m_walkSpeed;

        /// <summary>
        /// Cumulative XP needed to leave each level 0-8, filled by Init. Example: at level 2 the
        /// avatar levels up once currXP reaches m_toLevel[2] = 250.
        /// </summary>
        protected internal int[] m_toLevel = new int[9];

        /// <summary>
        /// Set by eventCanUseStairs while a stair entry is in reach; lets the up key mount the
        /// stairs.
        /// </summary>
        protected internal bool m_canUseStairs;

        /// <summary>
        /// Copy of the stair rectangle last reported by either stair event. The up and down keys
        /// place the avatar relative to it when mounting.
        /// </summary>
        protected internal AEERect m_stairBottom;

        /// <summary>
        /// Stair direction code 1-4 from the world. The stepping code pairs 1 with climbing while
        /// facing right, 2 with descending while facing left, 3 with climbing while facing left and
        /// 4 with descending while facing right.
        /// </summary>
        protected internal int m_stairEventDir;

        /// <summary>
        /// True while Update is stepping along stairs. It is false while the avatar stands still on
        /// stairs, which m_onStairs still reports.
        /// </summary>
        protected internal bool m_walkingOnStairs;

        /// <summary>
        /// Set by eventCanContinueClimbing. At the first half of a stair step, true means the step
        /// is split into two halves and the avatar stays on the stairs; false means the step
        /// finishes at once and the avatar steps off.
        /// </summary>
        protected internal bool m_canContinueClimbing;

        protected internal bool m_onStairs;

        /// <summary>
        /// Time the avatar last stepped off stairs. An up press within 500 ms of this mounts
        /// without snapping to m_stairBottom.
        /// </summary>
        protected internal long m_exitStairsTimer;

        /// <summary>
        /// Request to stop after the current step, set when the direction key is released or on a
        /// hit. Update honours it only after the second half of a step, so the avatar is never left
        /// halfway between tiles.
        /// </summary>
        protected internal bool m_stopOnStairs;

        /// <summary>
        /// Backdash speed. It starts at one tile and drops by 1 on each Update, and zero means no
        /// backdash. With a 16-pixel tile it lasts 16 updates at speeds 16 down to 1.
        /// </summary>
        protected internal int m_backdashVel;

        /// <summary>
        /// Slide speed; any positive value marks the slide as active, as Sliding reports.
        /// </summary>
        protected internal int m_slideVel;

        /// <summary>
        /// Slide start time; Update ends the slide after 650 ms even if speed remains.
        /// </summary>
        protected internal long m_slideTimer;

        /// <summary>
        /// True once the second jump has been used; eventHitGround resets it.
        /// </summary>
        protected internal bool m_doubleJump;

        protected internal DashImage m_imgLegs;

        protected internal DashImage m_imgTorso;

        protected internal DashImage m_imgWeapon;

        /// <summary>
        /// Remaining invulnerability in milliseconds, counted down in Update by the real time
        /// between calls. Zero or below means none. It is set to 1000 when the hit reaction ends.
        /// </summary>
        protected internal long m_invulnerableTime;

        /// <summary>
        /// Time of the previous Update, used only to measure how much invulnerability to subtract.
        /// </summary>
        protected internal long m_tLastUpdate;

        /// <summary>
        /// Flicker toggle for draw: while invulnerable, every other draw call returns without
        /// drawing.
        /// </summary>
        protected internal bool m_invulnerableDraw;

        /// <summary>
        /// Time of the last mana tick; Update adds MP every 7000 ms after it.
        /// </summary>
        protected internal long m_manaRegenTimer;

        /// <summary>
        /// Start times of the timed effects. A value of -1 means inactive, and Update clears each
        /// one to -1 once its duration passes.
        /// </summary>
        protected internal long m_bubbleTimer;

        protected internal long m_silenceTimer;

        protected internal long m_stoneTimer;

        protected internal long m_reflectTimer;

        /// <summary>
        /// Animation counters of the effect overlays, advanced once per drawn frame by draw; -1
        /// means no overlay.
        /// </summary>
        protected internal int m_reflectFrame;

        protected internal int m_healFrame;

        protected internal int m_gamblerFrame;

        /// <summary>
        /// Outcome of the last gambler roll: true raises AttackPower by half, false cuts incoming
        /// damage to two thirds in hit.
        /// </summary>
        protected internal bool m_gamblerAttackBuff;

        protected internal long m_gamblerTimer;

        /// <summary>
        /// Counts airborne updates of a jump. -1 means the legs have been re-extended and -2 means
        /// the space check blocked that; both values stop the count. draw shows the extended leg
        /// frame only for -1.
        /// </summary>
        protected internal int m_jumpFrameCounter;

        /// <summary>
        /// Timestamp that opens the kneel window (see KNEEL_TIME); -1 when closed.
        /// </summary>
        protected internal long m_kneelTimer;

        /// <summary>
        /// Set when a forward press after a kneel uses an item. When that item's attack or cast
        /// animation ends, walking resumes; releasing the horizontal key clears it.
        /// </summary>
        protected internal bool m_walkAfterSubweapon;

        /// <summary>
        /// Time down was pressed in the air. A forward press within 750 ms of it uses the offhand
        /// item.
        /// </summary>
        protected internal long m_subWeaponMidAirTimer;

        /// <summary>
        /// Set on landing during a forward attack. It stops the leg step of the rest of the swing
        /// and is cleared when the attack ends.
        /// </summary>
        public bool landedDuringAttack;

        /// <summary>
        /// Camera nudge set when a slide ends normally: minus one tile when facing right, plus one
        /// tile when facing left. Init zeroes it.
        /// </summary>
        protected internal int m_camSlideExit;

        /// <summary>
        /// Running sum of the horizontal shifts the attack leg step adds to pos.x. It is zeroed
        /// when an attack ends, a backdash starts or a hit lands.
        /// </summary>
        public int camOffset;

        /// <summary>
        /// Move unlocks copied from the saved game in Init. Each gates its key input in
        /// handleAction.
        /// </summary>
        public bool backdashUnlocked;

        public bool doubleJumpUnlocked;

        public bool slideUnlocked;

        /// <summary>
        /// Torso frames 0-5 cycle while walking. Update advances torso and leg frames together, so
        /// these must stay aligned with the leg walk frames 0-5.
        /// </summary>
        protected internal const int EAS_TORSO_WALK1 = 0;

        protected internal const int EAS_TORSO_WALK2 = 1;

        protected internal const int EAS_TORSO_WALK3 = 2;

        protected internal const int EAS_TORSO_WALK4 = 3;

        protected internal const int EAS_TORSO_WALK5 = 4;

        protected internal const int EAS_TORSO_WALK6 = 5;

        /// <summary>
        /// Hit reaction frame; Update holds it for 500 ms.
        /// </summary>
        protected internal const int EAS_TORSO_HIT = 6;

        /// <summary>
        /// Forward-slash attack frames run 7-12 and overhead frames 13-20. The 'b' frames are never
        /// held as a state: Update steps past them, and drawAttacking draws each one beside its
        /// main frame.
        /// </summary>
        protected internal const int EAS_TORSO_ATTACK1 = 7;

        protected internal const int EAS_TORSO_ATTACK2 = 8;

        protected internal const int EAS_TORSO_ATTACK3 = 9;

        protected internal const int EAS_TORSO_ATTACK3b = 10;

        protected internal const int EAS_TORSO_ATTACK4 = 11;

        protected internal const int EAS_TORSO_ATTACK5 = 12;

        protected internal const int EAS_TORSO_OH_ATTACK1 = 13;

        protected internal const int EAS_TORSO_OH_ATTACK2 = 14;

        protected internal const int EAS_TORSO_OH_ATTACK3 = 15;

        protected internal const int EAS_TORSO_OH_ATTACK3b = 16;

        protected internal const int EAS_TORSO_OH_ATTACK4 = 17;

        protected internal const int EAS_TORSO_OH_ATTACK4b = 18;

        protected internal const int EAS_TORSO_OH_ATTACK5 = 19;

        protected internal const int EAS_TORSO_OH_ATTACK5b = 20;

        /// <summary>
        /// Casting frames. MAGIC2b is drawn beside MAGIC2 and is skipped by Update.
        /// </summary>
        protected internal const int EAS_TORSO_MAGIC1 = 21;

        protected internal const int EAS_TORSO_MAGIC2 = 22;

        protected internal const int EAS_TORSO_MAGIC2b = 23;

        /// <summary>
        /// Death frames; draw places DEAD and DEAD2 side by side to cover the widened box set by
        /// hit.
        /// </summary>
        protected internal const int EAS_TORSO_DEAD = 24;

        protected internal const int EAS_TORSO_DEAD2 = 25;

        protected internal const int EAS_TORSO_BACKDASH = 26;

        protected internal const int EAS_TORSO_SHOOT = 27;

        protected internal const int EAS_TORSO_IDLE = 28;

        protected internal const int EAS_TORSO_LANDED = 29;

        protected internal const int EAS_TORSO_SLIDE = 30;

        /// <summary>
        /// Values of m_weapon.type that choose between the 7-12 and 13-20 attack ranges. They share
        /// the numbers 0 and 1 with EWT_LEATHER and EWT_CHAIN, but those are compared with
        /// m_weapon.wtype instead.
        /// </summary>
        public const int EWT_FOWARDSLASH = 0;

        public const int EWT_OVERHEAD = 1;

        /// <summary>
        /// Value of m_specialAnim during a jump; it lies outside the torso frame range.
        /// </summary>
        protected internal const int EAS_SPECIAL_JUMP = 55;

        protected internal const int EAS_LEG_WALK1 = 0;

        protected internal const int EAS_LEG_WALK2 = 1;

        protected internal const int EAS_LEG_WALK3 = 2;

        protected internal const int EAS_LEG_WALK4 = 3;

        protected internal const int EAS_LEG_WALK5 = 4;

        protected internal const int EAS_LEG_WALK6 = 5;

        /// <summary>
        /// Stair leg frames. A step alternates between one of these and EAS_LEG_KNEEL.
        /// </summary>
        protected internal const int EAS_LEG_STAIR_UP1 = 6;

        protected internal const int EAS_LEG_STAIR_DOWN1 = 7;

        protected internal const int EAS_LEG_KNEEL = 8;

        protected internal const int EAS_LEG_BACKDASH = 9;

        protected internal const int EAS_LEG_SLIDE1 = 10;

        protected internal const int EAS_LEG_SLIDE2 = 11;

        /// <summary>
        /// Idle legs as a state; draw renders it with leg frame 0.
        /// </summary>
        protected internal const int EAS_LEG_IDLE = 12;

        protected internal const int EAS_LEG_STAIR_UP2 = 13;

        protected internal const int EAS_LEG_STAIR_DOWN2 = 14;

        /// <summary>
        /// Weapon ids 0-2 are whips (wtype at most EWT_EXTENDED). Higher ids are loaded by
        /// useSubWeapon for a single attack and replaced by m_currWhip when it ends.
        /// </summary>
        protected internal const int EWT_LEATHER = 0;

        protected internal const int EWT_CHAIN = 1;

        protected internal const int EWT_EXTENDED = 2;

        /// <summary>
        /// Slows frame stepping to 100 ms, and the flag makes later resets keep that speed until
        /// ReleaseAnimation.
        /// </summary>
        public void SetupAnimation()
        {
            this.bUnderAnimation = true;
            this.m_animSpeed = 100L;
        }

        /// <summary>
        /// Returns frame stepping to 1 ms and lets later resets keep that speed.
        /// </summary>
        public void ReleaseAnimation()
        {
            this.bUnderAnimation = false;
            this.m_animSpeed = 1L;
        }

        /// <summary>
        /// Builds the weapon hitbox in world coordinates for the current attack frame, or returns
        /// an empty AEERect outside attacks. The torso frame maps to one of five weapon frames:
        /// subtract the range start, then one for each 'b' frame already passed. Forward slash 7,
        /// 8, 9, 10, 11, 12 give 0, 1, 2, 2, 3, 4, and overhead 13 to 20 give 0, 1, 2, 2, 3, 3, 4,
        /// 4.
        /// </summary>
        public virtual AEERect AttackArea
        {
            get
            {
                AEERect result = new AEERect();
                AEERect result2;
                if (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_OH_ATTACK5b)
                {
                    result2 = result;
                }
                else
                {
                    int firstFrame;
                    if (this.m_weapon.type == EWT_FOWARDSLASH)
                    {
                        firstFrame = EAS_TORSO_ATTACK1;
                    }
                    else
                    {
                        if (this.m_weapon.type == EWT_OVERHEAD)
                        {
                            firstFrame = EAS_TORSO_OH_ATTACK1;
                        }
                        else
                        {
                            firstFrame = 0;
                        }
                    }
                    // Raw offset into the attack range before the 'b' frames are taken out below.
                    int frame = this.m_torsoAnim - firstFrame;
                    if (this.m_weapon.type == EWT_FOWARDSLASH)
                    {
                        if (this.m_torsoAnim > EAS_TORSO_ATTACK3)
                        {
                            frame--;
                        }
                    }
                    else
                    {
                        if (this.m_weapon.type == EWT_OVERHEAD)
                        {
                            if (this.m_torsoAnim > EAS_TORSO_OH_ATTACK3)
                            {
                                frame--;
                            }
                            if (this.m_torsoAnim > EAS_TORSO_OH_ATTACK4)
                            {
                                frame--;
                            }
                            if (this.m_torsoAnim > EAS_TORSO_OH_ATTACK5)
                            {
                                frame--;
                            }
                        }
                    }
                    if (this.facingRight)
                    {
                        result.x = this.pos.x + this.m_weapon.frameOffsetsX[frame];
                        result.dx = this.m_weapon.frameCollisionX[frame];
                        // On the third whip frame the box grows by one tile toward the back of the
                        // avatar; facing right that means moving x left and widening.
                        if ((this.m_weapon.wtype == EWT_LEATHER || this.m_weapon.wtype == EWT_CHAIN || this.m_weapon.wtype == EWT_EXTENDED) && this.m_torsoAnim == EAS_TORSO_ATTACK3)
                        {
                            result.x -= this.TILE_SIZE;
                            result.dx += this.TILE_SIZE;
                        }
                    }
                    else
                    {
                        // Mirrors the right-facing box about the avatar's body; the expression
                        // reduces to pos.x + pos.dx - offset - width. Example: pos.x 100, dx 16,
                        // offset 26, width 48 gives 42..90, the reflection about centre 108 of the
                        // right-facing 126..174.
                        result.x = this.pos.x + this.pos.dx - this.m_weapon.frameOffsetsX[frame] - this.m_weapon.frameWidth + (this.m_weapon.frameWidth - this.m_weapon.frameCollisionX[frame]);
                        result.dx = this.m_weapon.frameCollisionX[frame];
                        // Facing left, the back is on the right, so only the width grows.
                        if (this.m_weapon.wtype == EWT_LEATHER || this.m_weapon.wtype == EWT_CHAIN || this.m_weapon.wtype == EWT_EXTENDED)
                        {
                            if (this.m_torsoAnim == EAS_TORSO_ATTACK3)
                            {
                                result.dx += this.TILE_SIZE;
                            }
                        }
                    }
                    int attackY = this.pos.y + this.m_weapon.frameOffsetsY[frame];
                    // A kneeling attack is lower by half a torso height, the same shift draw
                    // applies to the kneeling sprite.
                    if (this.m_legAnim == EAS_LEG_KNEEL)
                    {
                        attackY += this.m_imgTorso.Height / 2;
                    }
                    result.y = attackY;
                    result.dy = this.m_weapon.frameCollisionY[frame];
                    result2 = result;
                }
                return result2;
            }
        }

        public virtual bool Invulnerable
        {
            get
            {
                return this.m_invulnerableTime > 0L;
            }
        }

        public virtual int Health
        {
            get
            {
                return this.m_pStats.currHP;
            }
        }

        /// <summary>
        /// HP below 1 counts as dead; hit clamps HP to 0 on death.
        /// </summary>
        public virtual bool Dead
        {
            get
            {
                return this.m_pStats.currHP < 1;
            }
        }

        public virtual int MaxHealth
        {
            get
            {
                return this.m_pStats.maxHP;
            }
        }

        public virtual int Mana
        {
            get
            {
                return this.m_pStats.currMP;
            }
        }

        public virtual int MaxMana
        {
            get
            {
                return this.m_pStats.maxMP;
            }
        }

        public virtual string WeaponName
        {
            get
            {
                return this.m_weapon.name;
            }
        }

        public virtual int WeaponImgID
        {
            get
            {
                return this.m_weapon.imgID;
            }
        }

        public virtual int WeaponWType
        {
            get
            {
                return this.m_weapon.wtype;
            }
        }

        public virtual string MagicName
        {
            get
            {
                return this.m_magix[this.m_projectile].name;
            }
        }

        /// <summary>
        /// The gambler attack buff adds half the base power, rounded down: 31 becomes 31 + 15 = 46.
        /// </summary>
        public virtual int AttackPower
        {
            get
            {
                int i = this.m_pStats.attackPower;
                if (this.m_gamblerTimer > 0L && this.GamblorAttackBuff)
                {
                    i += this.m_pStats.attackPower / 2;
                }
                return i;
            }
        }

        public virtual bool Petrified
        {
            get
            {
                return this.m_stoneTimer > 0L;
            }
        }

        public virtual bool Silenced
        {
            get
            {
                return this.m_silenceTimer > 0L;
            }
        }

        public virtual bool Reflecting
        {
            get
            {
                return this.m_reflectTimer > 0L;
            }
        }

        public virtual bool Gamblor
        {
            get
            {
                return this.m_gamblerTimer > 0L;
            }
        }

        public virtual bool Sliding
        {
            get
            {
                return this.m_slideVel > 0;
            }
        }

        public virtual bool Attacking
        {
            get
            {
                return this.m_torsoAnim >= EAS_TORSO_ATTACK1 && this.m_torsoAnim <= EAS_TORSO_OH_ATTACK5b;
            }
        }

        /// <summary>
        /// True only for a forward-slash whip attack while standing, not kneeling, jumping or on
        /// stairs. Update uses the same tests, plus landedDuringAttack, to step the legs during a
        /// swing.
        /// </summary>
        public virtual bool Whipping
        {
            get
            {
                return this.m_legAnim != EAS_LEG_KNEEL && this.m_torsoAnim >= EAS_TORSO_ATTACK1 && this.m_torsoAnim <= EAS_TORSO_ATTACK5 && this.WeaponWType <= EWT_EXTENDED && this.m_specialAnim == 0 && !this.m_onStairs;
            }
        }

        public virtual bool GamblorAttackBuff
        {
            get
            {
                return this.m_gamblerAttackBuff;
            }
        }

        public virtual bool Kneeling
        {
            get
            {
                return this.m_legAnim == EAS_LEG_KNEEL;
            }
        }

        /// <summary>
        /// The order matters: the handler and both images must be set before Init, which reads the
        /// torso size, the saved game stats and the unlock flags. The 21 inventory slots match item
        /// ids 0-20 in doItemUsed, and an offhand of -1 means nothing is equipped.
        /// </summary>
        public AvatarSimon(int imgTorsoResID, int imgLegsResID, gs_SideScrolling gs_sidescrolling)
        {
            this.m_maingameState = gs_sidescrolling;
            this.m_handler = gs_sidescrolling.m_handler;
            this.m_imgTorso = DashResourceProvider.getImage(imgTorsoResID);
            this.m_imgLegs = DashResourceProvider.getImage(imgLegsResID);
            this.m_pStats = this.m_handler.m_savedGame.ps;
            this.m_inventory = new int[21];
            this.m_offhand = -1;
            this.Init();

        }

        /// <summary>
        /// Resets the avatar to standing idle with no effects or motion, derives tile-based sizes,
        /// reloads the spell table and recomputes stats. An existing m_weapon is kept, and
        /// m_inventory and m_offhand are left untouched.
        /// </summary>
        public override void Init()
        {
            this.m_torsoAnim = EAS_TORSO_IDLE;
            this.m_legAnim = EAS_LEG_IDLE;
            this.m_specialAnim = 0;
            // All movement distances scale with the height of the first level tile image.
            this.TILE_SIZE = (sbyte)DashResourceProvider.getImage(SPDefines_Fields.IMG_LEVEL_01).Height;
            if (!this.bUnderAnimation)
            {
                this.m_animSpeed = 1L;
            }
            else
            {
                this.m_animSpeed = 100L;
            }
            this.m_walkSpeed = (sbyte)(this.TILE_SIZE / 2);
            this.m_canUseStairs = false;
            this.m_walkingOnStairs = false;
            this.m_canContinueClimbing = false;
            this.m_onStairs = false;
            this.m_stopOnStairs = false;
            this.m_stairEventDir = 0;
            this.m_backdashVel = 0;
            this.m_slideVel = 0;
            this.m_slideTimer = 0L;
            this.m_doubleJump = false;
            // The hitbox is one torso wide and two torso heights tall, which takes the legs image
            // to be as tall as the torso. Jumps, kneels, slides and death reshape the box relative
            // to these values.
            this.pos.dx = this.m_imgTorso.Width;
            this.pos.dy = this.m_imgTorso.Height * 2;
            this.m_weaponType = 0;
            this.m_projectile = 0;
            this.m_invulnerableTime = -1L;
            this.m_invulnerableDraw = false;
            // The mana clock starts now, so the first regeneration comes 7 s after Init.
            this.m_manaRegenTimer = DashResourceProvider.getTime(1);
            this.m_bubbleTimer = -1L;
            this.m_reflectTimer = -1L;
            this.m_reflectFrame = -1;
            this.m_silenceTimer = -1L;
            this.m_stoneTimer = -1L;
            this.m_healFrame = -1;
            this.m_gamblerFrame = -1;
            this.m_gamblerTimer = -1L;
            this.velX = 0;
            this.velY = 0;
            this.m_toLevel[0] = 50;
            this.m_toLevel[1] = 100;
            this.m_toLevel[2] = 250;
            this.m_toLevel[3] = 500;
            this.m_toLevel[4] = 1000;
            this.m_toLevel[5] = 2000;
            this.m_toLevel[6] = 3500;
            this.m_toLevel[7] = 6000;
            this.m_toLevel[8] = 9999;
            if (this.m_weapon == null)
            {
                this.m_weapon = new Weapon();
            }
            this.m_subweapon = 0;
            // m_currWhip is taken from the weapon only when that weapon is a whip.
            if (this.m_weapon.wtype <= EWT_EXTENDED)
            {
                this.m_currWhip = this.m_weapon.wtype;
            }
            this.m_jumpFrameCounter = 0;
            // setupMagic needs TILE_SIZE for its velocities, and calculateStats needs m_weapon for
            // attack power, so both run after those are set.
            this.setupMagic();
            this.calculateStats();
            this.m_kneelTimer = -1L;
            this.m_walkAfterSubweapon = false;
            this.m_subWeaponMidAirTimer = -1L;
            this.m_camSlideExit = 0;
            this.camOffset = 0;
            this.landedDuringAttack = false;
            SaveGame savedGame = this.m_handler.m_savedGame;
            // The saved game stores the unlocks as 0 backdash, 1 slide and 2 double jump.
            this.backdashUnlocked = savedGame.movesUnlocked[0];
            this.doubleJumpUnlocked = savedGame.movesUnlocked[2];
            this.slideUnlocked = savedGame.movesUnlocked[1];
            this.m_exitStairsTimer = 0L;
        }

        /// <summary>
        /// Turns a key press (start true) or release into state changes. Most actions have two
        /// bindings, an arrow key and a keypad digit. Nothing advances frames here; Update and draw
        /// consume what is set. busy is true for any torso frame other than walking, idle or
        /// landed, or during a jump.
        /// </summary>
        public override void handleAction(int wParam, bool start)
        {
            bool busy = (this.m_torsoAnim > EAS_TORSO_WALK6 && this.m_torsoAnim != EAS_TORSO_IDLE && this.m_torsoAnim != EAS_TORSO_LANDED) || this.m_specialAnim != 0;
            switch (wParam)
            {
                // Up mounts stairs when a stair is in reach and the avatar is grounded and free.
                // Otherwise it jumps, double-jumps, or cancels a kneel.
                case DashEngine.KEY_UP:
                case DashEngine.KEY_2:
                    if ((this.m_canUseStairs || this.m_onStairs) && start && this.m_backdashVel == 0 && this.m_slideVel == 0 && this.m_torsoAnim != EAS_TORSO_HIT && this.onGround)
                    {
                        if (this.m_legAnim != EAS_LEG_KNEEL)
                        {
                            // Unless the avatar stepped off stairs less than 500 ms ago, it snaps
                            // so its feet line up with the bottom of m_stairBottom: y = stair y +
                            // stair height - avatar height. For direction 1, x also moves left by
                            // the stair width.
                            if (!this.m_onStairs && DashResourceProvider.getTime(1) - this.m_exitStairsTimer > 500L)
                            {
                                if (this.m_stairEventDir == 1)
                                {
                                    this.pos.x = this.m_stairBottom.x;
                                    this.pos.y = this.m_stairBottom.y;
                                    this.pos.x -= this.m_stairBottom.dx;
                                    this.pos.y -= this.pos.dy - this.m_stairBottom.dy;
                                }
                                else
                                {
                                    this.pos.x = this.m_stairBottom.x;
                                    this.pos.y = this.m_stairBottom.y;
                                    this.pos.y -= this.pos.dy - this.m_stairBottom.dy;
                                }
                            }
                            // Climbing faces right for directions 1 and 2 and left for 3 and 4.
                            if (!this.facingRight)
                            {
                                if (this.m_stairEventDir == 1 || this.m_stairEventDir == 2)
                                {
                                    this.facingRight = true;
                                }
                            }
                            if (this.facingRight)
                            {
                                if (this.m_stairEventDir == 3 || this.m_stairEventDir == 4)
                                {
                                    this.facingRight = false;
                                }
                            }
                            // Mounting stops all motion and turns gravity off. The first step
                            // happens in Update once m_animSpeed has passed.
                            this.velX = this.velY = 0;
                            this.m_torsoAnim = EAS_TORSO_IDLE;
                            this.m_legAnim = EAS_LEG_STAIR_UP1;
                            this.m_walkingOnStairs = true;
                            this.ignoreGravity = true;
                            this.m_onStairs = true;
                        }
                    }
                    else
                    {
                        if (start && !this.m_onStairs && this.m_slideVel == 0 && this.m_torsoAnim != EAS_TORSO_HIT && this.m_legAnim != EAS_LEG_KNEEL)
                        {
                            if (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_OH_ATTACK5b)
                            {
                                if (!busy && this.onGround)
                                {
                                    // A ground jump sets horizontal speed to the walk speed in the
                                    // facing direction and lowers velY by a tile and an eighth (18
                                    // for a 16-pixel tile). The hitbox loses half the leg height
                                    // for the tucked pose; Update or eventHitGround gives it back.
                                    this.m_specialAnim = EAS_SPECIAL_JUMP;
                                    this.m_torsoAnim = EAS_TORSO_IDLE;
                                    this.m_tAnimStart = DashResourceProvider.getTime(1);
                                    this.velX = this.m_walkSpeed * ((!this.facingRight) ? -1 : 1);
                                    this.velY -= this.TILE_SIZE + this.TILE_SIZE / 8;
                                    this.pos.dy -= this.m_imgLegs.Height / 2;
                                    this.onGround = false;
                                    this.m_jumpFrameCounter = 0;
                                    DashResourceProvider.playSound(SPDefines_Fields.SE_2, 1, true);
                                }
                                else
                                {
                                    // A second press in the air gives a weaker upward speed of
                                    // -(tile/2 + tile/8), which is -10 for a 16-pixel tile. The
                                    // box is tucked again only when the legs were already
                                    // re-extended (counter -1) or the avatar was falling without a
                                    // jump, so it never shrinks twice.
                                    if (!this.m_doubleJump && this.doubleJumpUnlocked)
                                    {
                                        this.m_doubleJump = true;
                                        this.m_tAnimStart = DashResourceProvider.getTime(1);
                                        this.velX = this.m_walkSpeed * ((!this.facingRight) ? -1 : 1);
                                        this.velY = -1 * (this.TILE_SIZE / 2 + this.TILE_SIZE / 8);
                                        this.onGround = false;
                                        if (this.m_jumpFrameCounter == -1 || (this.m_specialAnim != EAS_SPECIAL_JUMP && !this.onGround))
                                        {
                                            this.pos.dy -= this.m_imgLegs.Height / 2;
                                        }
                                        this.m_jumpFrameCounter = 0;
                                        this.m_specialAnim = EAS_SPECIAL_JUMP;
                                    }
                                }
                            }
                        }
                        // Up during the kneel window stands the avatar up, unless a forward attack
                        // is running.
                        if (start && this.m_kneelTimer > 0L && this.m_legAnim == EAS_LEG_KNEEL && (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_ATTACK5))
                        {
                            this.m_legAnim = EAS_LEG_IDLE;
                            this.m_tAnimStart = DashResourceProvider.getTime(1);
                            this.m_kneelTimer = -1L;
                        }
                        // Releasing up during a jump zeroes horizontal speed. On stairs it asks
                        // Update to stop after the current step.
                        if (!start)
                        {
                            if (this.m_specialAnim == EAS_SPECIAL_JUMP)
                            {
                                this.velX = 0;
                            }
                            if (this.m_walkingOnStairs)
                            {
                                this.m_stopOnStairs = true;
                            }
                        }
                    }
                    break;
                case DashEngine.KEY_DOWN:
                case DashEngine.KEY_8:
                    {
                        // On stairs, down turns a climb into a descent, facing the descending way
                        // for the stair's code. A release only requests a stop.
                        if (this.m_onStairs)
                        {
                            if (!start && this.m_walkingOnStairs)
                            {
                                this.m_stopOnStairs = true;
                            }
                            if (this.m_torsoAnim != EAS_TORSO_HIT)
                            {
                                if ((this.m_legAnim == EAS_LEG_STAIR_UP1 || this.m_legAnim == EAS_LEG_STAIR_DOWN1) && start)
                                {
                                    this.m_legAnim = EAS_LEG_STAIR_DOWN1;
                                    if (this.facingRight && (this.m_stairEventDir == 1 || this.m_stairEventDir == 2))
                                    {
                                        this.facingRight = false;
                                    }
                                    if (!this.facingRight && (this.m_stairEventDir == 3 || this.m_stairEventDir == 4))
                                    {
                                        this.facingRight = true;
                                    }
                                    this.m_walkingOnStairs = true;
                                    this.ignoreGravity = true;
                                    this.m_onStairs = true;
                                }
                            }
                        }
                        else
                        {
                            // A stair top is in reach while not on stairs. Down mounts it for
                            // descent only when facing left on direction 2 or right on direction
                            // 4.
                            if (this.m_canContinueClimbing)
                            {
                                if (start && this.m_slideVel == 0)
                                {
                                    if (this.m_torsoAnim == EAS_TORSO_HIT)
                                    {
                                        return;
                                    }
                                    if (!this.facingRight && this.m_stairEventDir == 2)
                                    {
                                        // Puts the avatar one tile into the stair from
                                        // m_stairBottom, with its feet one tile below the
                                        // rectangle's top edge.
                                        this.pos.x = this.m_stairBottom.x - this.TILE_SIZE;
                                        this.pos.y = this.m_stairBottom.y - this.pos.dy + this.TILE_SIZE;
                                    }
                                    else
                                    {
                                        if (this.facingRight && this.m_stairEventDir == 4)
                                        {
                                            this.pos.x = this.m_stairBottom.x;
                                            this.pos.y = this.m_stairBottom.y - this.pos.dy + this.TILE_SIZE;
                                        }
                                        else
                                        {
                                            // Facing the wrong way: the flag is cleared first, so
                                            // replaying the press as a plain down press reaches
                                            // the ground handling below and does not recurse
                                            // again.
                                            this.m_canContinueClimbing = false;
                                            this.handleAction(DashEngine.KEY_DOWN, true);
                                            return;
                                        }
                                    }
                                    this.velX = this.velY = 0;
                                    this.m_torsoAnim = EAS_TORSO_IDLE;
                                    this.m_tAnimStart = DashResourceProvider.getTime(1);
                                    this.m_walkingOnStairs = true;
                                    this.ignoreGravity = true;
                                    this.m_onStairs = true;
                                    this.m_legAnim = EAS_LEG_STAIR_DOWN1;
                                    return;
                                }
                            }
                            if (this.onGround)
                            {
                                if (start)
                                {
                                    // A second down press inside the kneel window starts a slide,
                                    // when unlocked, not backdashing and not in a forward attack.
                                    if (this.m_kneelTimer > 0L && this.slideUnlocked && this.m_backdashVel == 0)
                                    {
                                        if (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_ATTACK5)
                                        {
                                            this.doSlide();
                                            this.m_kneelTimer = -1L;
                                            break;
                                        }
                                    }
                                    // From idle, down kneels. During a forward attack it only
                                    // opens the kneel window, so a back, forward or down input
                                    // during the swing can still trigger a combo.
                                    if (this.m_torsoAnim == EAS_TORSO_IDLE)
                                    {
                                        this.m_legAnim = EAS_LEG_KNEEL;
                                        this.m_tAnimStart = DashResourceProvider.getTime(1);
                                        break;
                                    }
                                    if (this.m_torsoAnim >= EAS_TORSO_ATTACK1 && this.m_torsoAnim <= EAS_TORSO_ATTACK5)
                                    {
                                        this.m_kneelTimer = DashResourceProvider.getTime(1);
                                    }
                                    break;
                                }
                                else
                                {
                                    // Releasing down while kneeling opens the KNEEL_TIME window;
                                    // Update stands the avatar up when it expires.
                                    if (this.m_legAnim == EAS_LEG_KNEEL)
                                    {
                                        this.m_kneelTimer = DashResourceProvider.getTime(1);
                                    }
                                }
                            }
                            else
                            {
                                // In the air, down opens the 750 ms window for a mid-air item use.
                                this.m_subWeaponMidAirTimer = DashResourceProvider.getTime(1);
                            }
                        }
                        break;
                    }
                case DashEngine.KEY_LEFT:
                case DashEngine.KEY_RIGHT:
                case DashEngine.KEY_4:
                case DashEngine.KEY_6:
                    {
                        // Horizontal keys are ignored on stairs; stair movement comes only from up
                        // and down.
                        if (!this.m_onStairs)
                        {
                            // True when the pressed key points away from the current facing.
                            bool turningBack = (this.facingRight && (wParam == DashEngine.KEY_LEFT || wParam == DashEngine.KEY_4)) || (!this.facingRight && (wParam == DashEngine.KEY_RIGHT || wParam == DashEngine.KEY_6));
                            if (start)
                            {
                                // Within the mid-air window, forward uses the offhand item and
                                // back does nothing.
                                if (this.m_subWeaponMidAirTimer > 0L)
                                {
                                    if (!turningBack)
                                    {
                                        this.useItem();
                                    }
                                }
                                else
                                {
                                    // Inside the kneel window, back starts a backdash with the
                                    // same checks as KEY_1 and closes the window. Forward stands
                                    // up, uses the offhand item and resumes walking when the
                                    // item's animation ends.
                                    if (this.m_kneelTimer > 0L)
                                    {
                                        if (turningBack)
                                        {
                                            if (start && !this.m_onStairs && this.m_backdashVel == 0 && this.onGround && this.m_slideVel == 0 && this.m_torsoAnim != EAS_TORSO_HIT && this.backdashUnlocked)
                                            {
                                                if (this.m_specialAnim == 0 && this.m_torsoAnim <= EAS_TORSO_WALK6)
                                                {
                                                    this.m_torsoAnim = EAS_TORSO_IDLE;
                                                    this.m_legAnim = EAS_LEG_IDLE;
                                                    this.m_tAnimStart = DashResourceProvider.getTime(1);
                                                    this.velX = 0;
                                                }
                                                this.m_backdashVel = this.TILE_SIZE;
                                                this.m_torsoAnim = EAS_TORSO_BACKDASH;
                                                this.m_legAnim = EAS_LEG_BACKDASH;
                                                this.m_kneelTimer = -1L;
                                                this.camOffset = 0;
                                            }
                                        }
                                        else
                                        {
                                            if (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_ATTACK5)
                                            {
                                                if (this.m_legAnim == EAS_LEG_KNEEL)
                                                {
                                                    this.m_legAnim = EAS_LEG_IDLE;
                                                    this.m_tAnimStart = DashResourceProvider.getTime(1);
                                                    this.m_kneelTimer = -1L;
                                                }
                                                this.useItem();
                                                this.m_walkAfterSubweapon = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Facing may change when the avatar is free, or during a
                                        // jump while not attacking.
                                        if (!busy || (this.m_specialAnim != 0 && (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_OH_ATTACK5b)))
                                        {
                                            this.facingRight = (wParam == DashEngine.KEY_RIGHT || wParam == DashEngine.KEY_6);
                                        }
                                    }
                                    // Walking starts on the second frame of the cycle with
                                    // velocity set to the walk speed; Update cycles the frames
                                    // from there.
                                    if (this.m_torsoAnim == EAS_TORSO_IDLE && this.m_legAnim != EAS_LEG_KNEEL && this.m_specialAnim == 0)
                                    {
                                        this.m_torsoAnim = EAS_TORSO_WALK2;
                                        this.m_legAnim = EAS_LEG_WALK2;
                                        this.m_tAnimStart = DashResourceProvider.getTime(1);
                                        this.velX = this.m_walkSpeed * ((!this.facingRight) ? -1 : 1);
                                    }
                                }
                            }
                            else
                            {
                                // Releasing a direction stops walking only from walk or idle
                                // frames outside a jump; other actions keep their own motion.
                                this.m_walkAfterSubweapon = false;
                                if (!(this.m_specialAnim != 0 || this.m_torsoAnim > EAS_TORSO_WALK6))
                                {
                                    this.m_torsoAnim = EAS_TORSO_IDLE;
                                    this.m_legAnim = EAS_LEG_IDLE;
                                    this.m_tAnimStart = DashResourceProvider.getTime(1);
                                    this.velX = 0;
                                }
                            }
                        }
                        break;
                    }
                case DashEngine.KEY_SELECT:
                case DashEngine.KEY_5:
                    {
                        // The attack key starts a swing unless the avatar is attacking, in hit
                        // reaction or busy outside a jump. If a lent weapon is still equipped, the
                        // whip is reloaded first so the swing uses the whip's frame tables.
                        if (start && (!busy || this.m_specialAnim != 0) && (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_OH_ATTACK5b) && this.m_torsoAnim != EAS_TORSO_HIT)
                        {
                            if (this.m_weapon.wtype != this.m_currWhip)
                            {
                                this.switchWeapon(this.m_currWhip);
                            }
                            if (this.m_weapon.type == EWT_FOWARDSLASH)
                            {
                                this.m_torsoAnim = EAS_TORSO_ATTACK1;
                            }
                            else
                            {
                                if (this.m_weapon.type == EWT_OVERHEAD)
                                {
                                    this.m_torsoAnim = EAS_TORSO_OH_ATTACK1;
                                }
                            }
                            this.m_tAnimStart = DashResourceProvider.getTime(1);
                            if (!this.bUnderAnimation)
                            {
                                this.m_animSpeed = 1L;
                            }
                            else
                            {
                                this.m_animSpeed = 100L;
                            }
                            // Attacking in mid-jump keeps horizontal speed; on the ground the
                            // avatar stops.
                            if (this.m_specialAnim == 0)
                            {
                                this.velX = 0;
                            }
                        }
                        break;
                    }
                case DashEngine.KEY_SOFTLEFT:
                case DashEngine.KEY_SOFTRIGHT:
                case DashEngine.KEY_CLR:
                case DashEngine.KEY_3:
                    break;
                case DashEngine.KEY_1:
                    {
                        // Direct backdash key, gated like the kneel-then-back combo.
                        if (start && !this.m_onStairs && this.m_backdashVel == 0 && this.onGround && this.m_slideVel == 0 && this.m_torsoAnim != EAS_TORSO_HIT && this.backdashUnlocked)
                        {
                            // A walking avatar is set back to idle first; other states go straight
                            // to the backdash frames.
                            if (this.m_specialAnim == 0 && this.m_torsoAnim <= EAS_TORSO_WALK6)
                            {
                                this.m_torsoAnim = EAS_TORSO_IDLE;
                                this.m_legAnim = EAS_LEG_IDLE;
                                this.m_tAnimStart = DashResourceProvider.getTime(1);
                                this.velX = 0;
                            }
                            this.m_backdashVel = this.TILE_SIZE;
                            this.m_torsoAnim = EAS_TORSO_BACKDASH;
                            this.m_legAnim = EAS_LEG_BACKDASH;
                            this.camOffset = 0;
                        }
                        break;
                    }
                case DashEngine.KEY_7:
                    {
                        // Direct slide key, refused during the first five forward attack frames.
                        if (start && !this.m_onStairs && this.m_backdashVel == 0 && this.onGround && this.m_slideVel == 0 && this.m_torsoAnim != EAS_TORSO_HIT && this.slideUnlocked)
                        {
                            if (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_ATTACK5)
                            {
                                this.doSlide();
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Advances the avatar one tick. In order: timed effects expire, mana regenerates, levels
        /// rise, the kneel and mid-air windows close, then stair stepping or backdash, the jump
        /// pose and finally the torso-frame state machine. Durations use real time, but backdash
        /// speed, slide decay and jump counting step once per call.
        /// </summary>
        public override void Update()
        {
            // Elapsed time is measured once, before any frame change in this call resets
            // m_tAnimStart.
            long animTimeDiff = DashResourceProvider.getTime(1) - this.m_tAnimStart;
            // Invulnerability counts down by the real time since the previous call.
            if (this.m_invulnerableTime > 0L)
            {
                this.m_invulnerableTime -= DashResourceProvider.getTime(1) - this.m_tLastUpdate;
            }
            this.m_tLastUpdate = DashResourceProvider.getTime(1);
            // Each effect timer holds a start time and is cleared once its duration passes: stone
            // and silence 3 s, bubble 5 s, reflect 3.5 s, gambler 25 s.
            if (this.m_stoneTimer > 0L && DashResourceProvider.getTime(1) - this.m_stoneTimer > 3000L)
            {
                this.m_stoneTimer = -1L;
            }
            if (this.m_silenceTimer > 0L && DashResourceProvider.getTime(1) - this.m_silenceTimer > 3000L)
            {
                this.m_silenceTimer = -1L;
            }
            if (this.m_bubbleTimer > 0L && DashResourceProvider.getTime(1) - this.m_bubbleTimer > 5000L)
            {
                this.m_bubbleTimer = -1L;
            }
            if (this.m_reflectTimer > 0L && DashResourceProvider.getTime(1) - this.m_reflectTimer > 3500L)
            {
                this.m_reflectTimer = -1L;
            }
            if (this.m_gamblerTimer > 0L && DashResourceProvider.getTime(1) - this.m_gamblerTimer > 25000L)
            {
                this.m_gamblerTimer = -1L;
            }
            // Every 7 s, MP rises by 1% of the maximum, at least 1, and is capped at the maximum.
            // Example: max 90 gives 90/100 = 0, raised to 1; max 250 gives 2. The clock restarts
            // even when MP is already full.
            if (DashResourceProvider.getTime(1) - this.m_manaRegenTimer > 7000L)
            {
                playerStats pStats = this.m_pStats;
                if (pStats.currMP < pStats.maxMP)
                {
                    int hundredth = pStats.maxMP / 100;
                    if (hundredth < 1)
                    {
                        hundredth = 1;
                    }
                    pStats.currMP += hundredth;
                }
                if (pStats.currMP > pStats.maxMP)
                {
                    pStats.currMP = pStats.maxMP;
                }
                this.m_manaRegenTimer = DashResourceProvider.getTime(1);
            }
            // At most one level per call, so a large XP gain levels up over several calls. Level 9
            // is the cap because m_toLevel has nine thresholds. Each of the four attributes gains
            // getRand(3, 5) for new levels 1-2, getRand(5, 8) for 3-6, and getRand(9, 12) from 7
            // on.
            if (this.m_pStats.level < 9 && this.m_pStats.currXP >= this.m_toLevel[this.m_pStats.level])
            {
                this.m_pStats.level++;
                if (this.m_pStats.level < 3)
                {
                    this.m_pStats.strength = (sbyte)(this.m_pStats.strength + DashResourceProvider.getRand(3, 5));
                    this.m_pStats.stamina = (sbyte)(this.m_pStats.stamina + DashResourceProvider.getRand(3, 5));
                    this.m_pStats.defense = (sbyte)(this.m_pStats.defense + DashResourceProvider.getRand(3, 5));
                    this.m_pStats.intelligence = (sbyte)(this.m_pStats.intelligence + DashResourceProvider.getRand(3, 5));
                }
                else
                {
                    if (this.m_pStats.level >= 3 && this.m_pStats.level < 7)
                    {
                        this.m_pStats.strength = (sbyte)(this.m_pStats.strength + DashResourceProvider.getRand(5, 8));
                        this.m_pStats.stamina = (sbyte)(this.m_pStats.stamina + DashResourceProvider.getRand(5, 8));
                        this.m_pStats.defense = (sbyte)(this.m_pStats.defense + DashResourceProvider.getRand(5, 8));
                        this.m_pStats.intelligence = (sbyte)(this.m_pStats.intelligence + DashResourceProvider.getRand(5, 8));
                    }
                    else
                    {
                        if (this.m_pStats.level >= 7)
                        {
                            this.m_pStats.strength = (sbyte)(this.m_pStats.strength + DashResourceProvider.getRand(9, 12));
                            this.m_pStats.stamina = (sbyte)(this.m_pStats.stamina + DashResourceProvider.getRand(9, 12));
                            this.m_pStats.defense = (sbyte)(this.m_pStats.defense + DashResourceProvider.getRand(9, 12));
                            this.m_pStats.intelligence = (sbyte)(this.m_pStats.intelligence + DashResourceProvider.getRand(9, 12));
                        }
                    }
                }
                // Maxima are recomputed from the new attributes before HP and MP are refilled to
                // them.
                this.calculateStats();
                this.m_pStats.currHP = this.m_pStats.maxHP;
                this.m_pStats.currMP = this.m_pStats.maxMP;
                this.m_maingameState.ParticleSystem.createDamageNumbers(this.pos.x + this.pos.dx / 2, this.pos.y + this.pos.dy / 2, "LEVEL UP!");
                DashResourceProvider.playSound(SPDefines_Fields.SE_7, 1, true);
            }
            // When the kneel window expires, the avatar stands, unless a forward attack is still
            // running; in that case the check repeats on later calls.
            if (this.m_kneelTimer != -1L && DashResourceProvider.getTime(1) - this.m_kneelTimer > KNEEL_TIME && this.m_legAnim == EAS_LEG_KNEEL)
            {
                if (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_ATTACK5)
                {
                    this.m_legAnim = EAS_LEG_IDLE;
                    this.m_tAnimStart = DashResourceProvider.getTime(1);
                    this.m_kneelTimer = -1L;
                }
            }
            if (this.m_subWeaponMidAirTimer != -1L && DashResourceProvider.getTime(1) - this.m_subWeaponMidAirTimer > 750L)
            {
                this.m_subWeaponMidAirTimer = -1L;
            }
            // Each stair step takes two ticks of m_animSpeed. The stair frame moves along one axis
            // and switches to the kneel frame; then the kneel frame moves along the other axis and
            // switches back. Climbing moves up first and then sideways, and descending moves
            // sideways first and then down.
            if (this.m_walkingOnStairs)
            {
                if (animTimeDiff > this.m_animSpeed)
                {
                    this.m_tAnimStart = DashResourceProvider.getTime(1);
                    if (this.m_legAnim == EAS_LEG_STAIR_UP1 || this.m_legAnim == EAS_LEG_STAIR_DOWN1)
                    {
                        // Mid-stair: the first half of the step.
                        if (this.m_canContinueClimbing)
                        {
                            if (this.m_legAnim == EAS_LEG_STAIR_UP1 && this.facingRight && this.m_stairEventDir == 1)
                            {
                                this.pos.y -= this.TILE_SIZE;
                            }
                            else
                            {
                                if (this.m_legAnim == EAS_LEG_STAIR_DOWN1 && !this.facingRight && this.m_stairEventDir == 2)
                                {
                                    this.pos.x -= this.TILE_SIZE;
                                }
                                else
                                {
                                    if (this.m_legAnim == EAS_LEG_STAIR_UP1 && !this.facingRight && this.m_stairEventDir == 3)
                                    {
                                        this.pos.y -= this.TILE_SIZE;
                                    }
                                    else
                                    {
                                        if (this.m_legAnim == EAS_LEG_STAIR_DOWN1 && this.facingRight && this.m_stairEventDir == 4)
                                        {
                                            this.pos.x += this.TILE_SIZE;
                                        }
                                    }
                                }
                            }
                            this.m_legAnim = EAS_LEG_KNEEL;
                            if (!this.bUnderAnimation)
                            {
                                this.m_animSpeed = 1L;
                            }
                            else
                            {
                                this.m_animSpeed = 100L;
                            }
                        }
                        else
                        {
                            // No further stair is reported: the step finishes at once and the
                            // avatar steps off under gravity. m_exitStairsTimer is recorded so the
                            // next up press does not snap back to m_stairBottom.
                            if (this.m_legAnim == EAS_LEG_STAIR_UP1 && this.facingRight && this.m_stairEventDir == 1)
                            {
                                this.pos.x += this.TILE_SIZE;
                                this.pos.y -= this.TILE_SIZE;
                            }
                            else
                            {
                                if (this.m_legAnim == EAS_LEG_STAIR_DOWN1 && !this.facingRight && this.m_stairEventDir == 2)
                                {
                                    this.pos.x -= this.TILE_SIZE;
                                }
                                else
                                {
                                    if (this.m_legAnim == EAS_LEG_STAIR_UP1 && !this.facingRight && this.m_stairEventDir == 3)
                                    {
                                        this.pos.x -= this.TILE_SIZE;
                                        this.pos.y -= this.TILE_SIZE;
                                    }
                                    else
                                    {
                                        if (this.m_legAnim == EAS_LEG_STAIR_DOWN1 && this.facingRight && this.m_stairEventDir == 4)
                                        {
                                            this.pos.x += this.TILE_SIZE;
                                        }
                                    }
                                }
                            }
                            this.ignoreGravity = false;
                            this.m_walkingOnStairs = false;
                            this.m_stopOnStairs = false;
                            this.m_onStairs = false;
                            this.m_exitStairsTimer = DashResourceProvider.getTime(1);
                            this.m_torsoAnim = EAS_TORSO_IDLE;
                            this.m_legAnim = EAS_LEG_IDLE;
                        }
                    }
                    else
                    {
                        // Second half of the step, back to the stair frame.
                        if (this.m_legAnim == EAS_LEG_KNEEL)
                        {
                            if (this.facingRight && this.m_stairEventDir == 1)
                            {
                                this.m_legAnim = EAS_LEG_STAIR_UP1;
                                this.pos.x += this.TILE_SIZE;
                            }
                            else
                            {
                                if (!this.facingRight && this.m_stairEventDir == 2)
                                {
                                    this.m_legAnim = EAS_LEG_STAIR_DOWN1;
                                    this.pos.y += this.TILE_SIZE;
                                }
                                else
                                {
                                    if (!this.facingRight && this.m_stairEventDir == 3)
                                    {
                                        this.m_legAnim = EAS_LEG_STAIR_UP1;
                                        this.pos.x -= this.TILE_SIZE;
                                    }
                                    else
                                    {
                                        if (this.facingRight && this.m_stairEventDir == 4)
                                        {
                                            this.m_legAnim = EAS_LEG_STAIR_DOWN1;
                                            this.pos.y += this.TILE_SIZE;
                                        }
                                    }
                                }
                            }
                            if (!this.bUnderAnimation)
                            {
                                this.m_animSpeed = 1L;
                            }
                            else
                            {
                                this.m_animSpeed = 100L;
                            }
                            // A pending stop takes effect only here, between full steps.
                            if (this.m_stopOnStairs)
                            {
                                this.m_stopOnStairs = false;
                                this.m_walkingOnStairs = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // Backdash pushes away from the facing side, losing one unit of speed per call; it
                // ends in idle at zero.
                if (this.m_backdashVel > 0)
                {
                    if (this.facingRight)
                    {
                        this.velX = -1 * this.m_backdashVel;
                    }
                    else
                    {
                        this.velX = this.m_backdashVel;
                    }
                    this.m_backdashVel--;
                    if (this.m_backdashVel == 0)
                    {
                        this.m_torsoAnim = EAS_TORSO_IDLE;
                        this.m_legAnim = EAS_LEG_IDLE;
                        this.velX = 0;
                        if (!this.bUnderAnimation)
                        {
                            this.m_animSpeed = 1L;
                        }
                        else
                        {
                            this.m_animSpeed = 100L;
                        }
                    }
                }
            }
            // Jump pose: the counter runs only while it is not negative.
            if (this.m_specialAnim == EAS_SPECIAL_JUMP && !this.onGround)
            {
                if (this.m_jumpFrameCounter >= 0)
                {
                    this.m_jumpFrameCounter = (sbyte)(this.m_jumpFrameCounter + 1);
                }
                // After 12 airborne updates, the legs are re-extended if a copy of the box with a
                // full leg height added below is free of static collision (query flag 27).
                // Otherwise the counter becomes -2 and the avatar stays tucked until it lands.
                if (this.m_jumpFrameCounter > 12)
                {
                    this.m_jumpFrameCounter = -1;
                    AEERect pos = new AEERect(this.pos);
                    pos.dy += this.m_imgLegs.Height / 2 + this.m_imgLegs.Height / 2;
                    if (this.m_maingameState.m_world.QueryStaticCollision(pos, 27))
                    {
                        this.m_jumpFrameCounter = -2;
                    }
                    else
                    {
                        this.pos.dy += this.m_imgLegs.Height / 2;
                    }
                }
            }
            switch (this.m_torsoAnim)
            {
                case EAS_TORSO_WALK1:
                case EAS_TORSO_WALK2:
                case EAS_TORSO_WALK3:
                case EAS_TORSO_WALK4:
                case EAS_TORSO_WALK5:
                case EAS_TORSO_WALK6:
                    {
                        // Walk frames step every m_animSpeed + 20 ms (21 ms normally, 120 ms under
                        // animation), torso and legs together, wrapping from frame 5 back to 0.
                        if (animTimeDiff > this.m_animSpeed + 20L)
                        {
                            this.m_tAnimStart = DashResourceProvider.getTime(1);
                            this.m_torsoAnim++;
                            this.m_legAnim++;
                            if (this.m_torsoAnim > EAS_TORSO_WALK6)
                            {
                                this.m_torsoAnim = EAS_TORSO_WALK1;
                                this.m_legAnim = EAS_LEG_WALK1;
                            }
                        }
                        break;
                    }
                case EAS_TORSO_LANDED:
                    {
                        // The landing pose lasts one m_animSpeed step; then the avatar stands and
                        // any kneel window is dropped.
                        if (animTimeDiff > this.m_animSpeed)
                        {
                            this.m_tAnimStart = DashResourceProvider.getTime(1);
                            this.m_kneelTimer = -1L;
                            this.m_torsoAnim = EAS_TORSO_IDLE;
                            this.m_legAnim = EAS_LEG_IDLE;
                        }
                        break;
                    }
                case EAS_TORSO_HIT:
                    {
                        // Hit reaction lasts 500 ms, followed by 1000 ms of invulnerability. On
                        // stairs the leg frame is kept so stair stepping can continue.
                        if (animTimeDiff > 500L)
                        {
                            this.m_torsoAnim = EAS_TORSO_IDLE;
                            if (!this.m_onStairs)
                            {
                                this.m_legAnim = EAS_LEG_IDLE;
                            }
                            this.velX = 0;
                            this.m_tAnimStart = DashResourceProvider.getTime(1);
                            this.m_invulnerableTime = 1000L;
                        }
                        break;
                    }
                case EAS_TORSO_ATTACK1:
                case EAS_TORSO_ATTACK2:
                case EAS_TORSO_ATTACK3:
                case EAS_TORSO_ATTACK4:
                case EAS_TORSO_ATTACK5:
                case EAS_TORSO_OH_ATTACK1:
                case EAS_TORSO_OH_ATTACK2:
                case EAS_TORSO_OH_ATTACK3:
                case EAS_TORSO_OH_ATTACK4:
                case EAS_TORSO_OH_ATTACK5:
                    {
                        // Attack frames step when elapsed time exceeds m_animSpeed * weapon.speed
                        // / 100 in integer math. Under animation with speed 90 that is 90 ms;
                        // normally it is 1 * 90 / 100 = 0, so a frame steps on any call where time
                        // has passed.
                        if (animTimeDiff > this.m_animSpeed * this.m_weapon.speed / 100L)
                        {
                            this.m_tAnimStart = DashResourceProvider.getTime(1);
                            // m_animSpeed is set back to its base value both when leaving and when
                            // entering the third whip frame.
                            if (this.m_torsoAnim == EAS_TORSO_ATTACK3 && this.WeaponWType <= EWT_EXTENDED)
                            {
                                if (!this.bUnderAnimation)
                                {
                                    this.m_animSpeed = 1L;
                                }
                                else
                                {
                                    this.m_animSpeed = 100L;
                                }
                            }
                            this.m_torsoAnim++;
                            // Entering the third whip frame plays the crack: one sound for the
                            // leather whip, another for the other two whips.
                            if (this.m_torsoAnim == EAS_TORSO_ATTACK3 && this.WeaponWType <= EWT_EXTENDED)
                            {
                                if (this.WeaponWType == EWT_LEATHER)
                                {
                                    DashResourceProvider.playSound(SPDefines_Fields.SE_1, 1, true);
                                }
                                else
                                {
                                    DashResourceProvider.playSound(SPDefines_Fields.SE_9, 1, true);
                                }
                            }
                            // The 'b' frames are never held; they are drawn beside the preceding
                            // frame instead.
                            if (this.m_torsoAnim == EAS_TORSO_ATTACK3b || this.m_torsoAnim == EAS_TORSO_OH_ATTACK3b || this.m_torsoAnim == EAS_TORSO_OH_ATTACK4b || this.m_torsoAnim == EAS_TORSO_OH_ATTACK5b)
                            {
                                this.m_torsoAnim++;
                            }
                            if (this.m_torsoAnim == EAS_TORSO_ATTACK3 && this.WeaponWType <= EWT_EXTENDED)
                            {
                                if (!this.bUnderAnimation)
                                {
                                    this.m_animSpeed = 1L;
                                }
                                else
                                {
                                    this.m_animSpeed = 100L;
                                }
                            }
                            // In a standing whip swing the legs step with the attack, and the new
                            // torso frame minus 8 indexes both tables. ATTACK2 to ATTACK5 give leg
                            // frames 1, 3, 1, 0 and shifts toward the facing side of +1/4, +1/2,
                            // -1/2 and -1/4 tile. For a 16-pixel tile these are 4 + 8 - 8 - 4 = 0,
                            // so the swing ends where it began; camOffset mirrors the shifts.
                            if (!this.landedDuringAttack && this.m_legAnim != EAS_LEG_KNEEL && this.WeaponWType <= EWT_EXTENDED && this.m_specialAnim == 0 && !this.m_onStairs && this.m_torsoAnim <= EAS_TORSO_ATTACK5)
                            {
                                int[] animToLegAnim = new int[]
                                {
                                    1,
                                    3,
                                    -1,
                                    1,
                                    0
                                };
                                int[] animToLegAnimPos = new int[]
                                {
                                    this.TILE_SIZE / 4,
                                    this.TILE_SIZE / 2,
                                    0,
                                    -this.TILE_SIZE / 2,
                                    -this.TILE_SIZE / 4
                                };
                                this.m_legAnim = animToLegAnim[this.m_torsoAnim - 7 - 1];
                                int forward = this.facingRight ? animToLegAnimPos[this.m_torsoAnim - 7 - 1] : (-animToLegAnimPos[this.m_torsoAnim - 7 - 1]);
                                this.pos.x += forward;
                                this.camOffset += forward;
                            }
                            // Weapon 8 on its last overhead frame spawns an arc projectile centred
                            // on the leading edge of the current hitbox.
                            if (this.WeaponWType == 8 && this.m_torsoAnim == EAS_TORSO_OH_ATTACK5)
                            {
                                AEERect aoe = this.AttackArea;
                                int projx = this.facingRight ? (aoe.x + aoe.dx - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_ARC).Width / 2) : (aoe.x - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_ARC).Width / 2);
                                int projy = aoe.y + aoe.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_ARC).Height / 2;
                                Projectile proj = null;
                                proj = new Projectile(projx, projy, 100, true, 2, 0, true, true, this.facingRight, 500, false, 0, SPDefines_Fields.IMG_PROJECTILE_ARC, 0, false, 50, this.m_maingameState, 0, false);
                                this.m_maingameState.addProjectile(proj);
                            }
                            // Forward attacks end after frame 12. Overhead attacks end when
                            // stepping past 20 reaches 21, which is above 19.
                            int attackEndPoint = -1;
                            if (this.m_weapon.type == EWT_FOWARDSLASH)
                            {
                                attackEndPoint = 12;
                            }
                            else
                            {
                                if (this.m_weapon.type == EWT_OVERHEAD)
                                {
                                    attackEndPoint = 19;
                                }
                            }
                            if (this.m_torsoAnim > attackEndPoint)
                            {
                                this.camOffset = 0;
                                this.landedDuringAttack = false;
                                // A lent weapon is swapped back to the remembered whip as the
                                // attack ends.
                                if (this.WeaponWType > EWT_EXTENDED)
                                {
                                    this.switchWeapon(this.m_currWhip);
                                }
                                this.m_torsoAnim = EAS_TORSO_IDLE;
                                // Legs return to idle only on the ground and off stairs, so a jump
                                // or a stair pose keeps its leg frame.
                                if (this.m_specialAnim == 0 && !this.m_onStairs)
                                {
                                    this.m_legAnim = EAS_LEG_IDLE;
                                    this.m_kneelTimer = -1L;
                                    if (this.m_walkAfterSubweapon)
                                    {
                                        this.m_torsoAnim = EAS_TORSO_WALK2;
                                        this.m_legAnim = EAS_LEG_WALK2;
                                        this.m_tAnimStart = DashResourceProvider.getTime(1);
                                        this.velX = this.m_walkSpeed * ((!this.facingRight) ? -1 : 1);
                                    }
                                }
                            }
                        }
                        break;
                    }
                case EAS_TORSO_MAGIC1:
                case EAS_TORSO_MAGIC2:
                    {
                        // MAGIC1 and MAGIC2 each last one m_animSpeed step. MAGIC2b is skipped,
                        // which ends the cast.
                        if (animTimeDiff > this.m_animSpeed)
                        {
                            this.m_tAnimStart = DashResourceProvider.getTime(1);
                            this.m_torsoAnim++;
                            if (this.m_torsoAnim == EAS_TORSO_MAGIC2b)
                            {
                                this.m_torsoAnim++;
                            }
                            if (this.m_torsoAnim > EAS_TORSO_MAGIC2b)
                            {
                                this.m_torsoAnim = EAS_TORSO_IDLE;
                                if (this.m_specialAnim == 0 && !this.m_onStairs)
                                {
                                    this.m_legAnim = EAS_LEG_IDLE;
                                    if (this.m_walkAfterSubweapon)
                                    {
                                        this.m_torsoAnim = EAS_TORSO_WALK2;
                                        this.m_legAnim = EAS_LEG_WALK2;
                                        this.m_tAnimStart = DashResourceProvider.getTime(1);
                                        this.velX = this.m_walkSpeed * ((!this.facingRight) ? -1 : 1);
                                    }
                                }
                            }
                        }
                        break;
                    }
                case EAS_TORSO_SHOOT:
                    {
                        // The shooting pose lasts 500 ms.
                        if (animTimeDiff > 500L)
                        {
                            this.m_torsoAnim = EAS_TORSO_IDLE;
                            if (!this.m_onStairs)
                            {
                                this.m_legAnim = EAS_LEG_IDLE;
                            }
                            this.velX = 0;
                            this.m_tAnimStart = DashResourceProvider.getTime(1);
                        }
                        break;
                    }
                case EAS_TORSO_SLIDE:
                    {
                        // Slide speed falls by an eighth of a tile per call. If it runs out before
                        // 650 ms it is held at an eighth of a tile, so the slide ends at 650 ms.
                        // With a 16-pixel tile: speeds 20, 18, ..., 2, then 2 until 650 ms.
                        if (this.facingRight)
                        {
                            this.velX = this.m_slideVel;
                        }
                        else
                        {
                            this.velX = -1 * this.m_slideVel;
                        }
                        this.m_slideVel -= this.TILE_SIZE / 8;
                        if (this.m_slideVel <= 0 && DashResourceProvider.getTime(1) - this.m_slideTimer < 650L)
                        {
                            this.m_slideVel = this.TILE_SIZE / 8;
                        }
                        if (this.m_slideVel <= 0 || DashResourceProvider.getTime(1) - this.m_slideTimer > 650L)
                        {
                            this.m_slideVel = 0;
                            this.velX = 0;
                            this.m_torsoAnim = EAS_TORSO_IDLE;
                            this.m_legAnim = EAS_LEG_IDLE;
                            // Undoes the box change made by doSlide: two tiles taller and two
                            // narrower. Facing right, the box moves right by two tiles, so the
                            // standing box sits at the front end of the slide box.
                            this.pos.y -= this.TILE_SIZE * 2;
                            this.pos.dy += this.TILE_SIZE * 2;
                            this.pos.dx -= this.TILE_SIZE * 2;
                            if (this.facingRight)
                            {
                                this.pos.x += this.TILE_SIZE * 2;
                            }
                            if (this.facingRight)
                            {
                                this.m_camSlideExit = -this.TILE_SIZE;
                            }
                            else
                            {
                                this.m_camSlideExit = this.TILE_SIZE;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Draws the avatar at its world position plus the camera offset. While invulnerable every
        /// other call returns at once, which makes the sprite flicker. Petrification replaces
        /// everything with the stone image. Otherwise torso and legs are drawn from the current
        /// frames, legs one torso height below and mirrored when facing left, followed by the
        /// effect overlays. Overlay counters advance only on calls that draw.
        /// </summary>
        public override void draw(GraphicsEngine g, int offsetX, int offsetY)
        {
            if (this.m_invulnerableTime > 0L)
            {
                if (!this.m_invulnerableDraw)
                {
                    this.m_invulnerableDraw = true;
                    return;
                }
                else
                {
                    this.m_invulnerableDraw = false;
                }
            }
            if (this.m_stoneTimer > 0L)
            {
                if (this.facingRight)
                {
                    DashResourceProvider.getImage(SPDefines_Fields.IMG_AVATAR_STONE).draw(g, offsetX + this.pos.x, offsetY + this.pos.y, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                }
                else
                {
                    DashResourceProvider.getImage(SPDefines_Fields.IMG_AVATAR_STONE).drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                }
                return;
            }
            else
            {
                // A kneeling sprite is lowered by half a torso height; walk and idle poses sit one
                // pixel lower.
                if (this.m_legAnim == EAS_LEG_KNEEL)
                {
                    offsetY += this.m_imgTorso.Height / 2;
                }
                else
                {
                    if (this.m_legAnim <= EAS_LEG_WALK6 || this.m_legAnim == EAS_LEG_IDLE)
                    {
                        offsetY++;
                    }
                }
                if (this.m_specialAnim == EAS_SPECIAL_JUMP)
                {
                    // A double jump from the idle torso shows torso frame 2 instead of 0.
                    int extra = this.m_doubleJump ? 2 : 0;
                    if (this.facingRight)
                    {
                        if (!this.drawAttacking(g, offsetX, offsetY))
                        {
                            this.m_imgTorso.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, (this.m_torsoAnim == EAS_TORSO_IDLE) ? extra : this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                        }
                        // Legs use frame 8, the kneel frame, while tucked and frame 7 once
                        // re-extended.
                        this.m_imgLegs.draw(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_jumpFrameCounter == -1) ? 7 : 8, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                        // MAGIC2b is drawn one torso width ahead of the caster.
                        if (this.m_torsoAnim == EAS_TORSO_MAGIC2)
                        {
                            this.m_imgTorso.draw(g, offsetX + this.pos.x + this.m_imgTorso.Width, offsetY + this.pos.y, this.m_torsoAnim + 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                        }
                    }
                    else
                    {
                        if (!this.drawAttacking(g, offsetX, offsetY))
                        {
                            this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, (this.m_torsoAnim == EAS_TORSO_IDLE) ? extra : this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                        }
                        this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_jumpFrameCounter == -1) ? 7 : 8, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                        if (this.m_torsoAnim == EAS_TORSO_MAGIC2)
                        {
                            this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x - this.m_imgTorso.Width, offsetY + this.pos.y, this.m_torsoAnim + 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                        }
                    }
                }
                else
                {
                    switch (this.m_torsoAnim)
                    {
                        case EAS_TORSO_WALK1:
                        case EAS_TORSO_WALK2:
                        case EAS_TORSO_WALK3:
                        case EAS_TORSO_WALK4:
                        case EAS_TORSO_WALK5:
                        case EAS_TORSO_WALK6:
                        case EAS_TORSO_HIT:
                            {
                                if (this.facingRight)
                                {
                                    this.m_imgTorso.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    // EAS_LEG_IDLE is 12 as a state but is drawn with leg frame 0.
                                    this.m_imgLegs.draw(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                else
                                {
                                    this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                break;
                            }
                        case EAS_TORSO_IDLE:
                            {
                                if (this.facingRight)
                                {
                                    this.m_imgTorso.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.draw(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                else
                                {
                                    this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                break;
                            }
                        case EAS_TORSO_LANDED:
                            {
                                if (this.facingRight)
                                {
                                    this.m_imgTorso.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    // The landing pose reuses the kneel leg frame.
                                    this.m_imgLegs.draw(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, 8, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                else
                                {
                                    this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, 8, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                break;
                            }
                        case EAS_TORSO_ATTACK1:
                        case EAS_TORSO_ATTACK2:
                        case EAS_TORSO_ATTACK3:
                        case EAS_TORSO_ATTACK4:
                        case EAS_TORSO_ATTACK5:
                        case EAS_TORSO_OH_ATTACK1:
                        case EAS_TORSO_OH_ATTACK2:
                        case EAS_TORSO_OH_ATTACK3:
                        case EAS_TORSO_OH_ATTACK4:
                        case EAS_TORSO_OH_ATTACK5:
                            {
                                if (this.facingRight)
                                {
                                    this.drawAttacking(g, offsetX, offsetY);
                                    this.m_imgLegs.draw(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                else
                                {
                                    this.drawAttacking(g, offsetX, offsetY);
                                    this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                break;
                            }
                        case EAS_TORSO_MAGIC1:
                        case EAS_TORSO_MAGIC2:
                            {
                                if (this.facingRight)
                                {
                                    this.m_imgTorso.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.draw(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    if (this.m_torsoAnim == EAS_TORSO_MAGIC2)
                                    {
                                        this.m_imgTorso.draw(g, offsetX + this.pos.x + this.m_imgTorso.Width, offsetY + this.pos.y, this.m_torsoAnim + 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    }
                                }
                                else
                                {
                                    this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    if (this.m_torsoAnim == EAS_TORSO_MAGIC2)
                                    {
                                        this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x - this.m_imgTorso.Width, offsetY + this.pos.y, this.m_torsoAnim + 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    }
                                }
                                break;
                            }
                        case EAS_TORSO_DEAD:
                            {
                                // The two death frames sit side by side across the widened box
                                // that hit sets on death.
                                int xmod = -1 * this.m_imgTorso.Width;
                                if (this.facingRight)
                                {
                                    this.m_imgTorso.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgTorso.draw(g, offsetX + this.pos.x - xmod, offsetY + this.pos.y, this.m_torsoAnim + 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                else
                                {
                                    this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x + xmod, offsetY + this.pos.y, this.m_torsoAnim + 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                break;
                            }
                        case EAS_TORSO_BACKDASH:
                            {
                                if (this.facingRight)
                                {
                                    this.m_imgTorso.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, 26, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.draw(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, 9, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                else
                                {
                                    this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, 26, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, 9, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                break;
                            }
                        case EAS_TORSO_SHOOT:
                            {
                                if (this.facingRight)
                                {
                                    this.m_imgTorso.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.draw(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                else
                                {
                                    this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y + this.m_imgTorso.Height, (this.m_legAnim == EAS_LEG_IDLE) ? 0 : this.m_legAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                break;
                            }
                        case EAS_TORSO_SLIDE:
                            {
                                if (this.facingRight)
                                {
                                    // The slide pose is two leg frames side by side across the
                                    // widened slide box, in the opposite order when facing left.
                                    this.m_imgLegs.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, 10, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.draw(g, offsetX + this.pos.x + this.TILE_SIZE * 2, offsetY + this.pos.y, 11, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                else
                                {
                                    this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x + this.TILE_SIZE * 2, offsetY + this.pos.y, 10, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                    this.m_imgLegs.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, 11, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                                }
                                break;
                            }
                    }
                }
            }
            // The bubble is centred on the body.
            if (this.m_bubbleTimer > 0L)
            {
                DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_BUBBLE).draw(g, this.pos.x + this.m_imgTorso.Width / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_BUBBLE).Width / 2 + offsetX, this.pos.y + (this.m_imgTorso.Height + this.m_imgLegs.Height) / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_BUBBLE).Height / 2 + offsetY, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
            }
            // The reflect shield sits on the facing side and alternates between two frames on each
            // draw.
            if (this.m_reflectTimer > 0L)
            {
                if (this.facingRight)
                {
                    DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_REFLECT).draw(g, this.pos.x + this.pos.dx + offsetX, this.pos.y + offsetY, this.m_reflectFrame % 2, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                }
                else
                {
                    DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_REFLECT).drawFlipped(g, this.pos.x - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_REFLECT).Width + offsetX, this.pos.y + offsetY, this.m_reflectFrame % 2, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                }
                this.m_reflectFrame++;
            }
            // The heal overlay shows four draws of two alternating frames, then turns off.
            if (this.m_healFrame > -1)
            {
                DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_HEAL).draw(g, this.pos.x + this.pos.dx / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_HEAL).Width / 2 + offsetX, this.pos.y + (this.m_imgTorso.Height + this.m_imgLegs.Height) / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_HEAL).Height / 2 + offsetY, this.m_healFrame % 2, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                this.m_healFrame++;
                if (this.m_healFrame > 3)
                {
                    this.m_healFrame = -1;
                }
            }
            // Gambler overlay: for 16 draws it cycles through three frames. Then the 25 s timer
            // starts if idle, and the frame jumps to the next value whose remainder mod 3 is 2
            // with the buff or 0 without it, so the display settles on the outcome. With the buff:
            // 16 becomes 17, the next draw's 18 becomes 20, and so on by threes until the frame
            // passes 60.
            if (this.m_gamblerFrame > -1)
            {
                DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_GAMBLER).draw(g, this.pos.x + this.pos.dx / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_GAMBLER).Width / 2 + offsetX, this.pos.y + (this.m_imgTorso.Height + this.m_imgLegs.Height) / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_GAMBLER).Height / 2 + offsetY, this.m_gamblerFrame % 3, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                this.m_gamblerFrame++;
                if (this.m_gamblerFrame > 15)
                {
                    if (this.m_gamblerTimer < 0L)
                    {
                        this.m_gamblerTimer = DashResourceProvider.getTime(1);
                    }
                    if (this.m_gamblerAttackBuff)
                    {
                        while (true)
                        {
                            this.m_gamblerFrame++;
                            if (this.m_gamblerFrame % 3 == 2)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        while (true)
                        {
                            this.m_gamblerFrame++;
                            if (this.m_gamblerFrame % 3 == 0)
                            {
                                break;
                            }
                        }
                    }
                }
                if (this.m_gamblerFrame > 60)
                {
                    this.m_gamblerFrame = -1;
                }
            }
        }

        /// <summary>
        /// Walls need no reaction from the avatar.
        /// </summary>
        public override void eventHitWall()
        {
        }

        /// <summary>
        /// Acts only on the change from airborne to grounded, and not when dead. It ends a jump,
        /// undoes a slide's box change and shows the landing pose, unless the torso is on ATTACK1
        /// to ATTACK3, which keep playing.
        /// </summary>
        public override void eventHitGround()
        {
            if (!this.onGround && !this.Dead)
            {
                if (this.m_torsoAnim >= EAS_TORSO_ATTACK1 && this.m_torsoAnim <= EAS_TORSO_ATTACK5)
                {
                    this.landedDuringAttack = true;
                }
                if (this.m_torsoAnim == EAS_TORSO_SLIDE)
                {
                    this.pos.y -= this.TILE_SIZE * 2;
                    this.pos.dy += this.TILE_SIZE * 2;
                    this.pos.dx -= this.TILE_SIZE * 2;
                    if (this.facingRight)
                    {
                        this.pos.x += this.TILE_SIZE * 2;
                    }
                    this.m_slideVel = 0;
                }
                // A still-tucked jump box regains half a leg height; y moves up by the same
                // amount, so the bottom edge stays on the ground.
                if (this.m_specialAnim == EAS_SPECIAL_JUMP && this.pos.dy < this.m_imgTorso.Height + this.m_imgLegs.Height)
                {
                    this.pos.y -= this.m_imgLegs.Height / 2;
                    this.pos.dy += this.m_imgLegs.Height / 2;
                }
                this.m_specialAnim = 0;
                this.onGround = true;
                this.m_doubleJump = false;
                this.m_jumpFrameCounter = 0;
                if (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_ATTACK3)
                {
                    this.m_torsoAnim = EAS_TORSO_LANDED;
                    this.m_legAnim = EAS_LEG_KNEEL;
                    this.m_tAnimStart = DashResourceProvider.getTime(1);
                }
                this.velX = 0;
                DashResourceProvider.playSound(SPDefines_Fields.SE_4, 1, true);
            }
        }

        /// <summary>
        /// On false only the flag clears; the last rectangle and direction are kept.
        /// </summary>
        public override void eventCanUseStairs(bool yesorno, AEERect stairBottom, int dir)
        {
            if (!yesorno)
            {
                this.m_canUseStairs = yesorno;
            }
            else
            {
                this.m_canUseStairs = yesorno;
                this.m_stairBottom = new AEERect(stairBottom);
                this.m_stairEventDir = dir;
            }
        }

        /// <summary>
        /// Same rule as eventCanUseStairs, for the flag that controls continued climbing and
        /// descending from a stair top.
        /// </summary>
        public override void eventCanContinueClimbing(bool yesorno, AEERect stairBottom, int dir)
        {
            if (!yesorno)
            {
                this.m_canContinueClimbing = yesorno;
            }
            else
            {
                this.m_canContinueClimbing = yesorno;
                this.m_stairBottom = new AEERect(stairBottom);
                this.m_stairEventDir = dir;
            }
        }

        /// <summary>
        /// Pays the selected spell's MP cost and performs it; with too little MP it returns null
        /// and does nothing. Spells whose type is not 4 become a projectile from throwProjectile,
        /// returned for the caller to add. Type-4 spells act here by index and return null.
        /// </summary>
        public virtual Projectile castMagix()
        {
            playerStats pStats = this.m_pStats;
            Projectile result;
            if (pStats.currMP < this.m_magix[this.m_projectile].cost)
            {
                result = null;
            }
            else
            {
                pStats.currMP -= this.m_magix[this.m_projectile].cost;
                if (pStats.currMP < 0)
                {
                    pStats.currMP = 0;
                }
                DashResourceProvider.playSound(SPDefines_Fields.SE_10, 1, true);
                if (this.m_magix[this.m_projectile].type != 4)
                {
                    if (this.m_kneelTimer > 0L)
                    {
                        this.m_kneelTimer = -1L;
                    }
                    result = this.throwProjectile();
                }
                else
                {
                    // Bubble and reflect cancel each other.
                    if (this.m_projectile == 3)
                    {
                        this.m_bubbleTimer = DashResourceProvider.getTime(1);
                        this.m_reflectTimer = -1L;
                    }
                    else
                    {
                        if (this.m_projectile == 4)
                        {
                            this.m_reflectTimer = DashResourceProvider.getTime(1);
                            this.m_reflectFrame = 0;
                            this.m_bubbleTimer = -1L;
                        }
                        else
                        {
                            // Fire storm: ten columns one flame-image width apart, centred on the
                            // avatar (the base is five widths left of centre), each with three
                            // flames jittered by up to half a width, starting one and a half
                            // avatar heights above its top. The 90-projectile cap is checked once
                            // before all 30 are added. Any exception in the block is caught and
                            // dropped after finally releases the lock.
                            if (this.m_projectile == 6)
                            {
                                int fireBaseX = this.pos.x + this.pos.dx / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_BOSS_SPOTFIRE).Width * 5;
                                Projectile proj = null;
                                try
                                {
                                    Monitor.Enter(gs_SideScrolling.LockProjectile);
                                    try
                                    {
                                        int width = DashResourceProvider.getImage(SPDefines_Fields.IMG_BOSS_SPOTFIRE).Width;
                                        if (this.m_maingameState.m_world.m_projectiles.Count < 90)
                                        {
                                            for (int i = 0; i < 10; i++)
                                            {
                                                int x = DashResourceProvider.getRand(0, -3);
                                                proj = new Projectile(fireBaseX + i * width + DashResourceProvider.getRand(-(width / 2), width / 2), this.pos.y - this.pos.dy * 3 / 2, 100, true, 0, x, false, true, this.facingRight, 5500, false, 0, SPDefines_Fields.IMG_BOSS_SPOTFIRE, 0, true, this.m_magix[this.m_projectile].damage, this.m_maingameState, 0, false);
                                                this.m_maingameState.addProjectile(proj);
                                                x--;
                                                proj = new Projectile(fireBaseX + i * width + DashResourceProvider.getRand(-(width / 2), width / 2), this.pos.y - this.pos.dy * 3 / 2, 100, true, 0, x, false, true, this.facingRight, 5500, false, 0, SPDefines_Fields.IMG_BOSS_SPOTFIRE, 0, true, this.m_magix[this.m_projectile].damage, this.m_maingameState, 0, false);
                                                this.m_maingameState.addProjectile(proj);
                                                x--;
                                                proj = new Projectile(fireBaseX + i * width + DashResourceProvider.getRand(-(width / 2), width / 2), this.pos.y - this.pos.dy * 3 / 2, 100, true, 0, x, false, true, this.facingRight, 5500, false, 0, SPDefines_Fields.IMG_BOSS_SPOTFIRE, 0, true, this.m_magix[this.m_projectile].damage, this.m_maingameState, 0, false);
                                                this.m_maingameState.addProjectile(proj);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        Monitor.Exit(gs_SideScrolling.LockProjectile);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else
                            {
                                if (this.m_projectile == 8)
                                {
                                    // Heal adds the spell's damage value (80) to HP, capped at the
                                    // maximum, and starts the heal overlay.
                                    pStats.currHP += (short)this.m_magix[this.m_projectile].damage;
                                    if (pStats.currHP > pStats.maxHP)
                                    {
                                        pStats.currHP = pStats.maxHP;
                                    }
                                    this.m_healFrame = 0;
                                }
                                else
                                {
                                    // Meteor starts just outside the visible area, above it and on
                                    // the side behind the avatar, moving with the facing
                                    // direction. The lock is held only around the add.
                                    if (this.m_projectile == 9)
                                    {
                                        Projectile proj2 = null;
                                        AEERect worldCoord = this.m_maingameState.m_world.VisibleWorldCoords;
                                        int attack;
                                        if (this.facingRight)
                                        {
                                            attack = worldCoord.x - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_METEOR).Width;
                                        }
                                        else
                                        {
                                            attack = worldCoord.x + worldCoord.dx + DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_METEOR).Width;
                                        }
                                        int yRand = worldCoord.y - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_METEOR).Height;
                                        proj2 = new Projectile(attack, yRand, this.m_magix[this.m_projectile].animSpeed, false, this.TILE_SIZE / 5, this.TILE_SIZE / 3, true, true, this.facingRight, this.m_magix[this.m_projectile].lifetime, false, 0, SPDefines_Fields.IMG_MAGIC_METEOR, 7, true, this.m_magix[this.m_projectile].damage, this.m_maingameState, 0, false);
                                        Monitor.Enter(gs_SideScrolling.LockProjectile);
                                        try
                                        {
                                            this.m_maingameState.addProjectile(proj2);
                                        }
                                        finally
                                        {
                                            Monitor.Exit(gs_SideScrolling.LockProjectile);
                                        }
                                    }
                                    else
                                    {
                                        if (this.m_projectile == 12)
                                        {
                                            // Gambler rolls the outcome now; recasting during an
                                            // active effect cancels its timer, and draw starts a
                                            // new one when the animation settles.
                                            this.m_gamblerFrame = 0;
                                            this.m_gamblerAttackBuff = DashResourceProvider.getRand(0, 1) == 1;
                                            if (this.m_gamblerTimer > 0L)
                                            {
                                                this.m_gamblerTimer = -1L;
                                            }
                                        }
                                        else
                                        {
                                            if (this.m_projectile == 13)
                                            {
                                                // Hellfire: three fireballs leave the leading edge
                                                // at the avatar's top, middle and bottom, only while
                                                // fewer than 90 projectiles exist.
                                                Monitor.Enter(gs_SideScrolling.LockProjectile);
                                                try
                                                {
                                                    if (this.m_maingameState.m_world.m_projectiles.Count < 90)
                                                    {
                                                        Projectile proj3 = null;
                                                        proj3 = new Projectile(this.pos.x + (this.facingRight ? this.pos.dx : (-DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Width)), this.pos.y, 100, true, this.TILE_SIZE / 4, 0, true, true, this.facingRight, 6000, false, 0, SPDefines_Fields.IMG_MAGIC_FIREBALL, 0, false, 45, this.m_maingameState, 0, false);
                                                        this.m_maingameState.addProjectile(proj3);
                                                        proj3 = new Projectile(this.pos.x + (this.facingRight ? this.pos.dx : (-DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Width)), this.pos.y + this.pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Height / 2, 100, true, this.TILE_SIZE / 4, 0, true, true, this.facingRight, 6000, false, 0, SPDefines_Fields.IMG_MAGIC_FIREBALL, 0, false, 45, this.m_maingameState, 0, false);
                                                        this.m_maingameState.addProjectile(proj3);
                                                        proj3 = new Projectile(this.pos.x + (this.facingRight ? this.pos.dx : (-DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Width)), this.pos.y + this.pos.dy - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Height, 100, true, this.TILE_SIZE / 4, 0, true, true, this.facingRight, 6000, false, 0, SPDefines_Fields.IMG_MAGIC_FIREBALL, 0, false, 45, this.m_maingameState, 0, false);
                                                        this.m_maingameState.addProjectile(proj3);
                                                    }
                                                }
                                                finally
                                                {
                                                    Monitor.Exit(gs_SideScrolling.LockProjectile);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the equipped offhand. Items (ids below 21) go through doItemUsed and use up one
        /// unit unless the count is 999. Ids 22-31 map through subToMag to a subweapon slot and
        /// return whatever useSubWeapon produces. Example: offhand 22 gives slot 1, which
        /// useSubWeapon turns into weapon 4 at 12 MP.
        /// </summary>
        public virtual Projectile useOffhand()
        {
            Projectile result;
            if (this.m_offhand == -1)
            {
                result = null;
            }
            else
            {
                if (this.m_offhand < 21)
                {
                    // A refused item keeps its count.
                    if (!this.doItemUsed(this.m_offhand))
                    {
                        return null;
                    }
                    if (this.m_inventory[this.m_offhand] != 999)
                    {
                        this.m_inventory[this.m_offhand]--;
                    }
                    DashResourceProvider.playSound(SPDefines_Fields.SE_10, 1, true);
                }
                else
                {
                    if (this.m_offhand < 32)
                    {
                        int[] subToMag = new int[]
                        {
                            1,
                            7,
                            8,
                            9,
                            6,
                            2,
                            4,
                            3,
                            5,
                            0
                        };
                        this.m_subweapon = subToMag[this.m_offhand - 22];
                        result = this.useSubWeapon();
                        return result;
                    }
                }
                result = null;
            }
            return result;
        }

        public virtual Projectile useSubWeapon()
        {
            // Slots 0-5 lend a melee weapon for one attack: the whip id is remembered,
            // switchWeapon loads subToWeapon[slot], subToMana[slot] MP is paid and the swing
            // starts; Update swaps back at the end. Slots 6-9 select spell subToWeapon[slot] and
            // hand over to castMagix, which charges that spell's own cost. Example: slot 8 selects
            // spell 10, DOVES, at 12 MP.
            int[] subToWeapon = new int[]
            {
                3,
                4,
                5,
                6,
                7,
                8,
                0,
                7,
                10,
                11
            };
            int[] subToMana = new int[]
            {
                6,
                12,
                20,
                10,
                13,
                15,
                0,
                0,
                0,
                0
            };
            playerStats pStats = this.m_pStats;
            int cost = subToMana[this.m_subweapon];
            Projectile result;
            if (this.m_subweapon < 6)
            {
                bool busy = this.m_torsoAnim > EAS_TORSO_WALK6 && this.m_torsoAnim != EAS_TORSO_IDLE && this.m_torsoAnim != EAS_TORSO_LANDED || this.m_specialAnim != 0;
                // A melee slot is refused while busy outside a jump, and in any state while
                // already attacking.
                if (busy && this.m_specialAnim == 0)
                {
                    result = null;
                    return result;
                }
                if (this.m_torsoAnim >= EAS_TORSO_ATTACK1 && this.m_torsoAnim <= EAS_TORSO_OH_ATTACK5b)
                {
                    result = null;
                }
                else
                {
                    if (pStats.currMP < cost)
                    {
                        result = null;
                    }
                    else
                    {
                        if (this.m_kneelTimer > 0L)
                        {
                            this.m_kneelTimer = -1L;
                        }
                        // The whip is remembered only when a whip is equipped, so m_currWhip never
                        // holds a lent weapon's id.
                        if (this.m_weapon.wtype <= EWT_EXTENDED)
                        {
                            this.m_currWhip = this.m_weapon.wtype;
                        }
                        this.switchWeapon(subToWeapon[this.m_subweapon]);
                        pStats.currMP -= (short)cost;
                        if (pStats.currMP < 0)
                        {
                            pStats.currMP = 0;
                        }
                        if (this.m_weapon.type == EWT_FOWARDSLASH)
                        {
                            this.m_torsoAnim = EAS_TORSO_ATTACK1;
                        }
                        else
                        {
                            if (this.m_weapon.type == EWT_OVERHEAD)
                            {
                                this.m_torsoAnim = EAS_TORSO_OH_ATTACK1;
                            }
                        }
                        this.m_tAnimStart = DashResourceProvider.getTime(1);
                        if (this.m_specialAnim == 0)
                        {
                            this.velX = 0;
                        }
                        DashResourceProvider.playSound(SPDefines_Fields.SE_11, 1, true);
                        result = null;
                    }
                }
            }
            else
            {
                // Spell slots replace m_projectile, which stays on that spell afterwards.
                this.m_projectile = subToWeapon[this.m_subweapon];
                result = this.castMagix();
            }
            return result;
        }

        /// <summary>
        /// Creates the projectile for the selected spell at the avatar's leading edge, vertically
        /// centred, using the spell's table fields, and starts the casting frames. It returns null
        /// and changes nothing while busy outside a jump, casting or shooting. Kneeling lowers the
        /// spawn point by a tile; spell 5 spawns a tile further forward and one image height
        /// higher.
        /// </summary>
        public virtual Projectile throwProjectile()
        {
            Projectile proj = null;
            bool busy = this.m_torsoAnim > EAS_TORSO_WALK6 && this.m_torsoAnim != EAS_TORSO_IDLE && this.m_torsoAnim != EAS_TORSO_LANDED || this.m_specialAnim != 0;
            bool canAct = !busy || this.m_specialAnim != 0;
            bool notCasting = this.m_torsoAnim < EAS_TORSO_MAGIC1 || this.m_torsoAnim > EAS_TORSO_MAGIC2b;
            bool notShooting = this.m_torsoAnim != EAS_TORSO_SHOOT;
            if (canAct && notCasting && notShooting)
            {
                int yOffset = 0;
                int xOffset = 0;
                if (this.m_legAnim == EAS_LEG_KNEEL)
                {
                    yOffset += this.TILE_SIZE;
                }
                if (this.m_projectile == 5)
                {
                    xOffset += (this.facingRight ? (this.TILE_SIZE) : (-this.TILE_SIZE));
                    yOffset -= DashResourceProvider.getImage(this.m_magix[this.m_projectile].imgID).Height;
                }
                proj = new Projectile((this.facingRight ? (this.pos.x + this.pos.dx) : (this.pos.x - DashResourceProvider.getImage(this.m_magix[this.m_projectile].imgID).Width)) + xOffset, this.pos.y + this.pos.dy / 2 - DashResourceProvider.getImage(this.m_magix[this.m_projectile].imgID).Height / 2 + yOffset, this.m_magix[this.m_projectile].animSpeed, this.m_magix[this.m_projectile].loopingAnimation, this.m_magix[this.m_projectile].initXVel, this.m_magix[this.m_projectile].initYVel, this.m_magix[this.m_projectile].constantVel, true, this.facingRight, this.m_magix[this.m_projectile].lifetime, this.m_magix[this.m_projectile].tail, this.m_magix[this.m_projectile].tailColor, this.m_magix[this.m_projectile].imgID, this.m_magix[this.m_projectile].type, this.m_magix[this.m_projectile].collideWithWorld, this.m_magix[this.m_projectile].damage, this.m_maingameState, 0, false);
                this.m_torsoAnim = EAS_TORSO_MAGIC1;
                this.m_tAnimStart = DashResourceProvider.getTime(1);
                if (this.m_specialAnim == 0)
                {
                    this.velX = 0;
                }
            }
            return proj;
        }

        /// <summary>
        /// Returns a copy of the hitbox. A grounded kneel, except when dead, lowers its top by half
        /// a leg height.
        /// </summary>
        public virtual AEERect getPos()
        {
            AEERect result = new AEERect(this.pos);
            if (this.m_legAnim == EAS_LEG_KNEEL && this.m_torsoAnim != EAS_TORSO_DEAD && this.onGround)
            {
                result.y += this.m_imgLegs.Height / 2;
                result.dy -= this.m_imgLegs.Height / 2;
            }
            return result;
        }

        /// <summary>
        /// Max HP is 9 times stamina and max MP is 3 times intelligence: stamina 10 gives 90 HP.
        /// Current HP and MP are not clamped here; callers refill or cap them.
        /// </summary>
        public virtual void calculateStats()
        {
            playerStats pStats = this.m_pStats;
            pStats.maxHP = (short)(9 * pStats.stamina);
            pStats.maxMP = (short)(3 * pStats.intelligence);
            this.calculateEquipStats();
        }

        /// <summary>
        /// Attack power is strength plus weapon damage, at least 1. Damage reduction is half of
        /// defense and is used by hit as a percentage: defense 25 gives 12.
        /// </summary>
        public virtual void calculateEquipStats()
        {
            playerStats pStats = this.m_pStats;
            pStats.attackPower = (short)(pStats.strength + this.m_weapon.damage);
            if (pStats.attackPower < 1)
            {
                pStats.attackPower = 1;
            }
            pStats.damageReduction = (short)(pStats.defense / 2);
        }

        /// <summary>
        /// Applies damage unless the avatar is in hit reaction, invulnerable or inside a bubble. A
        /// gambler without the buff cuts damage to two thirds; then damageReduction percent is
        /// taken off, with a floor of 1. Example: 40 with reduction 12 gives 40 - 4 = 36; with that
        /// gambler first, 26 - 3 = 23.
        /// </summary>
        public virtual void hit(int damage)
        {
            if (this.m_torsoAnim != EAS_TORSO_HIT && !this.Invulnerable && this.m_bubbleTimer < 0L)
            {
                int damageU = damage;
                if (this.m_gamblerTimer > 0L && !this.GamblorAttackBuff)
                {
                    damageU = damageU * 2 / 3;
                }
                playerStats pStats = this.m_pStats;
                int reducedDamage = damageU * pStats.damageReduction / 100;
                damageU -= reducedDamage;
                if (damageU < 1)
                {
                    damageU = 1;
                }
                pStats.currHP -= damageU;
                // A hit ends a slide and a backdash; the slide's box change is undone first.
                if (this.m_torsoAnim == EAS_TORSO_SLIDE)
                {
                    this.pos.y -= this.TILE_SIZE * 2;
                    this.pos.dy += this.TILE_SIZE * 2;
                    this.pos.dx -= this.TILE_SIZE * 2;
                    if (this.facingRight)
                    {
                        this.pos.x += this.TILE_SIZE * 2;
                    }
                    this.m_slideVel = 0;
                }
                if (this.m_backdashVel != 0)
                {
                    this.m_backdashVel = 0;
                }
                // Death costs a share of the current level's XP span: 20% below level 4, 15% for
                // 4-7 and 10% from 8 on. XP never drops below the level's starting threshold.
                // Example at level 2: span 250 - 100 = 150, loss 30.
                if (pStats.currHP <= 0)
                {
                    pStats.currHP = 0;
                    this.m_stoneTimer = -1L;
                    int expLoss = 0;
                    int levelXPNeed = this.m_toLevel[System.Math.Min(this.m_pStats.level, 8)] - ((this.m_pStats.level == 0) ? 0 : this.m_toLevel[this.m_pStats.level - 1]);
                    int percentage;
                    if (this.m_pStats.level < 4)
                    {
                        percentage = 20;
                    }
                    else
                    {
                        if (this.m_pStats.level >= 4 && this.m_pStats.level < 8)
                        {
                            percentage = 15;
                        }
                        else
                        {
                            percentage = 10;
                        }
                    }
                    expLoss = levelXPNeed * percentage / 100;
                    playerStats pStats2 = this.m_pStats;
                    pStats2.currXP -= (short)expLoss;
                    if (pStats2.currXP <= ((this.m_pStats.level == 0) ? 0 : this.m_toLevel[this.m_pStats.level - 1]))
                    {
                        pStats2.currXP = (short)((this.m_pStats.level == 0) ? 0 : this.m_toLevel[this.m_pStats.level - 1]);
                    }
                    this.m_torsoAnim = EAS_TORSO_DEAD;
                    this.m_legAnim = EAS_LEG_IDLE;
                    this.m_kneelTimer = -1L;
                    this.m_specialAnim = 0;
                    this.velX = 0;
                    // The box becomes two torso widths, centred, and one torso height resting on
                    // the old bottom, to fit the lying frames. Example: dx 16 with a 16-wide torso
                    // widens by 16 and moves x left by 8.
                    if (this.pos.dx < this.m_imgTorso.Width * 2)
                    {
                        int offset = this.m_imgTorso.Width * 2 - this.pos.dx;
                        this.pos.dx += offset;
                        this.pos.x -= offset / 2;
                    }
                    if (this.pos.dy > this.m_imgTorso.Height)
                    {
                        int offset2 = this.pos.dy - this.m_imgTorso.Height;
                        this.pos.y += offset2;
                        this.pos.dy -= offset2;
                    }
                }
                else
                {
                    // A hit during an attack returns m_animSpeed to its base value before the hit
                    // frame replaces the attack.
                    if (this.m_torsoAnim >= EAS_TORSO_ATTACK1 && this.m_torsoAnim <= EAS_TORSO_OH_ATTACK5b)
                    {
                        if (!this.bUnderAnimation)
                        {
                            this.m_animSpeed = 1L;
                        }
                        else
                        {
                            this.m_animSpeed = 100L;
                        }
                    }
                    this.m_torsoAnim = EAS_TORSO_HIT;
                    // On stairs a hit stops after the current step and gives no knockback.
                    if (this.m_walkingOnStairs)
                    {
                        this.m_stopOnStairs = true;
                    }
                    this.m_tAnimStart = DashResourceProvider.getTime(1);
                    this.m_kneelTimer = -1L;
                    if (this.m_maingameState.m_boss != null)
                    {
                        DashResourceProvider.playSound(SPDefines_Fields.SE_13, 1, true);
                    }
                    else
                    {
                        DashResourceProvider.playSound(SPDefines_Fields.SE_8, 1, true);
                    }
                    if (!this.m_onStairs)
                    {
                        this.m_legAnim = EAS_LEG_IDLE;
                        // Off stairs a hit knocks the avatar back an eighth of a tile per update,
                        // away from its facing, and clears the camera offset.
                        if (this.facingRight)
                        {
                            this.velX = -(this.TILE_SIZE / 8);
                        }
                        else
                        {
                            this.velX = this.TILE_SIZE / 8;
                        }
                        this.camOffset = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Stamina +5 raises max HP by 45, and HP is refilled to it.
        /// </summary>
        public virtual void stamPlus()
        {
            playerStats pStats = this.m_pStats;
            pStats.stamina = (sbyte)(pStats.stamina + 5);
            this.calculateStats();
            this.m_pStats.currHP = this.m_pStats.maxHP;
        }

        /// <summary>
        /// Intelligence +5 raises max MP by 15, and MP is refilled to it.
        /// </summary>
        public virtual void intPlus()
        {
            playerStats pStats = this.m_pStats;
            pStats.intelligence = (sbyte)(pStats.intelligence + 5);
            this.calculateStats();
            this.m_pStats.currMP = this.m_pStats.maxMP;
        }

        /// <summary>
        /// Loads weapon id 0-8 into m_weapon; ids 9 and above are ignored. Each table row is read
        /// in order: frame width and height, five x offsets, five y offsets, five collision widths,
        /// five collision heights, then image id, speed, type and damage, 26 values in all. Column
        /// 22 is filled from the image ids below before the row is read.
        /// </summary>
        public virtual void switchWeapon(int weaponID)
        {
            if (weaponID < 9)
            {
                int[][] weapons = new int[][]
                {
                    new int[] { 50, 23, -20, -20, 48, 31, 26, 15, 11, 17, 15, 10, 21, 35, 50, 45, 11, 23, 14, 4, 15, 20, 0, 90, 0, 26 },
                    new int[] { 59, 30, -21, -21, 48, 31, 25, 15, 6, 14, 8, 9, 22, 39, 53, 59, 38, 30, 30, 10, 17, 20, 0, 90, 0, 58 },
                    new int[] { 61, 32, -25, -25, 48, 31, 24, 15, 9, 17, 11, 5, 26, 42, 60, 61, 33, 32, 23, 5, 17, 23, 0, 80, 0, 83 },
                    new int[] { 72, 22, -18, -14, 37, 31, 24, 12, 15, 15, 10, 7, 19, 29, 44, 72, 22, 19, 14, 18, 22, 22, 0, 30, 0, 24 },
                    new int[] { 49, 51, -36, 24, 40, 45, 42, -34, -51, -29, 12, 29, 37, 14, 37, 48, 49, 37, 51, 37, 14, 22, 0, 110, 1, 63 },
                    new int[] { 42, 30, -29, 15, 37, 43, 41, -26, -30, -22, 8, 26, 32, 25, 31, 42, 39, 30, 30, 30, 20, 25, 0, 120, 1, 77 },
                    new int[] { 33, 30, -12, 3, 46, 31, 24, 31, 29, 19, 12, 5, 15, 15, 26, 33, 13, 24, 24, 30, 15, 24, 0, 70, 0, 31 },
                    new int[] { 49, 21, -17, -12, 47, 31, 24, 11, 12, 11, 12, 8, 19, 27, 47, 49, 32, 19, 17, 16, 17, 21, 0, 80, 0, 43 },
                    new int[] { 34, 30, -23, 17, 38, 43, 42, -18, -30, -19, 1, 19, 25, 16, 24, 34, 33, 23, 30, 29, 24, 27, 0, 30, 1, 47 }
                };
                string[] weaponNames = new string[]
                {
                    "LEATHER WHIP",
                    "FLAME WHIP",
                    "VAMPIRE KILLER",
                    "PLATINUM BLADE",
                    "DEMON SWORD",
                    "LIGHTNING HAMMER",
                    "MURAMASA",
                    "VJAYA",
                    "CRISSAEGRIM"
                };
                weapons[0][22] = SPDefines_Fields.IMG_WEAPON_LEATHERWHIP;
                weapons[1][22] = SPDefines_Fields.IMG_WEAPON_FLAMEWHIP;
                weapons[2][22] = SPDefines_Fields.IMG_WEAPON_HOLYWHIP;
                weapons[3][22] = SPDefines_Fields.IMG_WEAPON_PLATINUMBLADE;
                weapons[4][22] = SPDefines_Fields.IMG_WEAPON_DEMONSWORD;
                weapons[5][22] = SPDefines_Fields.IMG_WEAPON_LIGHTNINGHAMMER;
                weapons[6][22] = SPDefines_Fields.IMG_WEAPON_MURAMASA;
                weapons[7][22] = SPDefines_Fields.IMG_WEAPON_VJAYA;
                weapons[8][22] = SPDefines_Fields.IMG_WEAPON_CRISSAEGRIM;
                int[] wep = weapons[weaponID];
                int cIdx = 0;
                this.m_weapon.frameWidth = wep[cIdx++];
                this.m_weapon.frameHeight = wep[cIdx++];
                for (int i = 0; i < 5; i++)
                {
                    this.m_weapon.frameOffsetsX[i] = wep[cIdx++];
                }
                for (int i = 0; i < 5; i++)
                {
                    this.m_weapon.frameOffsetsY[i] = wep[cIdx++];
                }
                for (int i = 0; i < 5; i++)
                {
                    this.m_weapon.frameCollisionX[i] = wep[cIdx++];
                }
                for (int i = 0; i < 5; i++)
                {
                    this.m_weapon.frameCollisionY[i] = wep[cIdx++];
                }
                this.m_weapon.imgID = wep[cIdx++];
                this.m_weapon.speed = wep[cIdx++];
                this.m_weapon.type = wep[cIdx++];
                this.m_weapon.damage = wep[cIdx++];
                this.m_weapon.name = weaponNames[weaponID];
                // With 8-pixel tiles all weapon geometry is halved with integer division.
                if (this.TILE_SIZE == 8)
                {
                    this.m_weapon.frameWidth /= 2;
                    this.m_weapon.frameHeight /= 2;
                    for (int i = 0; i < 5; i++)
                    {
                        this.m_weapon.frameOffsetsX[i] /= 2;
                        this.m_weapon.frameOffsetsY[i] /= 2;
                        this.m_weapon.frameCollisionX[i] /= 2;
                        this.m_weapon.frameCollisionY[i] /= 2;
                    }
                }
                // wtype becomes the id itself, and attack power is recomputed because it includes
                // weapon damage.
                this.m_weapon.wtype = weaponID;
                this.calculateEquipStats();
            }
        }

        /// <summary>
        /// Applies item id 0-20 and reports whether it was used; the count is lowered by
        /// useOffhand, not here. It fails on an out-of-range id, an empty slot, or a spell item
        /// (12-20) while silenced. Ids 0-11 restore HP or MP by fractions of the maximum or fixed
        /// amounts, capped afterwards; ids 12-20 select a spell and cast it if MP allows. Example:
        /// max HP 90, id 1 adds 90/4 = 22.
        /// </summary>
        public virtual bool doItemUsed(int itemID)
        {
            bool result;
            if (itemID < 0 || itemID >= this.m_inventory.Length)
            {
                result = false;
            }
            else
            {
                if (this.m_inventory[itemID] <= 0)
                {
                    result = false;
                }
                else
                {
                    if (this.Silenced && itemID >= 12 && itemID <= 20)
                    {
                        result = false;
                    }
                    else
                    {
                        switch (itemID)
                        {
                            case 0:
                                this.m_pStats.currHP += (short)(this.MaxHealth / 5);
                                break;
                            case 1:
                                this.m_pStats.currHP += (short)(this.MaxHealth / 4);
                                break;
                            case 2:
                                this.m_pStats.currHP += (short)(this.MaxHealth / 8);
                                break;
                            case 3:
                                this.m_pStats.currHP += (short)(this.MaxHealth / 20);
                                break;
                            case 4:
                                this.m_pStats.currHP += (short)(this.MaxHealth / 10);
                                break;
                            case 5:
                                this.m_pStats.currHP += (short)(this.MaxHealth / 2);
                                break;
                            case 6:
                                this.m_pStats.currHP += (short)(this.MaxHealth / 3);
                                break;
                            case 7:
                                this.m_pStats.currHP += 50;
                                break;
                            case 8:
                                this.m_pStats.currMP += 25;
                                break;
                            case 9:
                                this.m_pStats.currHP += (short)this.MaxHealth;
                                break;
                            case 10:
                                this.m_pStats.currMP += (short)this.MaxMana;
                                break;
                            case 11:
                                this.m_pStats.currHP += (short)this.MaxHealth;
                                this.m_pStats.currMP += (short)this.MaxMana;
                                break;
                            case 12:
                                this.m_projectile = 1;
                                break;
                            case 13:
                                this.m_projectile = 3;
                                break;
                            case 14:
                                this.m_projectile = 4;
                                break;
                            case 15:
                                this.m_projectile = 5;
                                break;
                            case 16:
                                this.m_projectile = 6;
                                break;
                            case 17:
                                this.m_projectile = 8;
                                break;
                            case 18:
                                this.m_projectile = 9;
                                break;
                            case 19:
                                this.m_projectile = 12;
                                break;
                            case 20:
                                this.m_projectile = 13;
                                break;

                        }
                        if (this.Health > this.MaxHealth)
                        {
                            this.m_pStats.currHP = (short)this.MaxHealth;
                        }
                        if (this.Mana > this.MaxMana)
                        {
                            this.m_pStats.currMP = (short)this.MaxMana;
                        }
                        // Spell items leave m_projectile on their spell even when MP is short and
                        // false is returned; a cast's result is added to the game state directly.
                        if (itemID > 11)
                        {
                            if (this.m_pStats.currMP < this.m_magix[this.m_projectile].cost)
                            {
                                result = false;
                                return result;
                            }
                            this.m_maingameState.addProjectile(this.castMagix());
                        }
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only offhand values above 11 are handled here: the spell items and the subweapons.
        /// </summary>
        public virtual void useItem()
        {
            if (this.m_offhand > 11)
            {
                this.m_maingameState.addProjectile(this.useOffhand());
            }
        }

        /// <summary>
        /// Petrification stops horizontal motion. Update ends it after 3 s, and draw shows the
        /// stone image meanwhile.
        /// </summary>
        public virtual void startPetrified()
        {
            this.m_stoneTimer = DashResourceProvider.getTime(1);
            this.velX = 0;
        }

        /// <summary>
        /// Silence blocks spell items in doItemUsed for 3 s.
        /// </summary>
        public virtual void startSilence()
        {
            this.m_silenceTimer = DashResourceProvider.getTime(1);
        }

        /// <summary>
        /// Draws the attack torso frame and the weapon frame, returning false outside attacks so
        /// callers fall back to the plain torso. arrowAnim is the same 0-4 weapon frame AttackArea
        /// computes. Facing left, the weapon is anchored by its right edge at pos.x + dx - offset,
        /// mirroring the right-facing placement. On ATTACK3 and OH_ATTACK3 to 5, the following 'b'
        /// torso frame is drawn one torso width ahead.
        /// </summary>
        protected internal virtual bool drawAttacking(GraphicsEngine g, int offsetX, int offsetY)
        {
            bool result;
            if (this.m_torsoAnim < EAS_TORSO_ATTACK1 || this.m_torsoAnim > EAS_TORSO_OH_ATTACK5b)
            {
                result = false;
            }
            else
            {
                int attackEndPoint = 0;
                if (this.m_weapon.type == EWT_FOWARDSLASH)
                {
                    attackEndPoint = 7;
                }
                else
                {
                    if (this.m_weapon.type == EWT_OVERHEAD)
                    {
                        attackEndPoint = 13;
                    }
                }
                int arrowAnim = this.m_torsoAnim - attackEndPoint;
                if (this.m_weapon.type == EWT_FOWARDSLASH)
                {
                    if (this.m_torsoAnim > EAS_TORSO_ATTACK3)
                    {
                        arrowAnim--;
                    }
                }
                else
                {
                    if (this.m_weapon.type == EWT_OVERHEAD)
                    {
                        if (this.m_torsoAnim > EAS_TORSO_OH_ATTACK3)
                        {
                            arrowAnim--;
                        }
                        if (this.m_torsoAnim > EAS_TORSO_OH_ATTACK4)
                        {
                            arrowAnim--;
                        }
                        if (this.m_torsoAnim > EAS_TORSO_OH_ATTACK5)
                        {
                            arrowAnim--;
                        }
                    }
                }
                if (this.facingRight)
                {
                    this.m_imgTorso.draw(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                    DashResourceProvider.getImage(this.m_weapon.imgID).draw(g, offsetX + this.pos.x + this.m_weapon.frameOffsetsX[arrowAnim], offsetY + this.pos.y + this.m_weapon.frameOffsetsY[arrowAnim], arrowAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                    if (this.m_torsoAnim == EAS_TORSO_ATTACK3 || this.m_torsoAnim == EAS_TORSO_OH_ATTACK3 || this.m_torsoAnim == EAS_TORSO_OH_ATTACK4 || this.m_torsoAnim == EAS_TORSO_OH_ATTACK5)
                    {
                        this.m_imgTorso.draw(g, offsetX + this.pos.x + this.m_imgTorso.Width, offsetY + this.pos.y, this.m_torsoAnim + 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                    }
                }
                else
                {
                    this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x, offsetY + this.pos.y, this.m_torsoAnim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                    DashResourceProvider.getImage(this.m_weapon.imgID).drawFlipped(g, offsetX + this.pos.x + this.pos.dx - this.m_weapon.frameOffsetsX[arrowAnim], offsetY + this.pos.y + this.m_weapon.frameOffsetsY[arrowAnim], arrowAnim, GraphicsEngine.TOP | GraphicsEngine.RIGHT);
                    if (this.m_torsoAnim == EAS_TORSO_ATTACK3 || this.m_torsoAnim == EAS_TORSO_OH_ATTACK3 || this.m_torsoAnim == EAS_TORSO_OH_ATTACK4 || this.m_torsoAnim == EAS_TORSO_OH_ATTACK5)
                    {
                        this.m_imgTorso.drawFlipped(g, offsetX + this.pos.x - this.m_imgTorso.Width, offsetY + this.pos.y, this.m_torsoAnim + 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Creates fresh Magic objects for all 14 slots and fills them. Velocities are tile
        /// fractions, so this must run after TILE_SIZE is set. The type field picks the handling in
        /// castMagix: type-4 slots 3, 4, 6, 8, 9, 12 and 13 act there by index, and the rest go
        /// through throwProjectile.
        /// </summary>
        protected internal virtual void setupMagic()
        {
            for (int i = 0; i < this.m_magix.Length; i++)
            {
                this.m_magix[i] = new Magic();
            }
            this.m_magix[0].imgID = SPDefines_Fields.IMG_WEAPON_AXEOFPWNAGE;
            this.m_magix[0].animSpeed = 100;
            this.m_magix[0].loopingAnimation = true;
            this.m_magix[0].initXVel = this.TILE_SIZE * 2 / 4;
            this.m_magix[0].initYVel = -this.TILE_SIZE / 2;
            this.m_magix[0].constantVel = false;
            this.m_magix[0].lifetime = 2000;
            this.m_magix[0].tail = false;
            this.m_magix[0].tailColor = 0;
            this.m_magix[0].type = 3;
            this.m_magix[0].collideWithWorld = false;
            this.m_magix[0].cost = 5;
            this.m_magix[0].damage = 11;
            this.m_magix[0].name = "THROWING AXE";
            this.m_magix[1].imgID = SPDefines_Fields.IMG_MAGIC_ICEBOLT;
            this.m_magix[1].animSpeed = 100;
            this.m_magix[1].loopingAnimation = true;
            this.m_magix[1].initXVel = this.TILE_SIZE * 3 / 4;
            this.m_magix[1].initYVel = 0;
            this.m_magix[1].constantVel = true;
            this.m_magix[1].lifetime = 2000;
            this.m_magix[1].tail = true;
            this.m_magix[1].tailColor = 65485;
            this.m_magix[1].type = 0;
            this.m_magix[1].collideWithWorld = false;
            this.m_magix[1].cost = 0;
            this.m_magix[1].damage = 28;
            this.m_magix[1].name = "ICEBOLT";
            this.m_magix[2].imgID = SPDefines_Fields.IMG_MAGIC_FIREBALL;
            this.m_magix[2].animSpeed = 100;
            this.m_magix[2].loopingAnimation = true;
            this.m_magix[2].initXVel = this.TILE_SIZE * 3 / 4;
            this.m_magix[2].initYVel = 0;
            this.m_magix[2].constantVel = true;
            this.m_magix[2].lifetime = 2000;
            this.m_magix[2].tail = true;
            this.m_magix[2].tailColor = 16711680;
            this.m_magix[2].type = 1;
            this.m_magix[2].collideWithWorld = false;
            this.m_magix[2].cost = 5;
            this.m_magix[2].damage = 8;
            this.m_magix[2].name = "FIREBALL";
            this.m_magix[3].imgID = SPDefines_Fields.IMG_MAGIC_BUBBLE;
            this.m_magix[3].animSpeed = 100;
            this.m_magix[3].loopingAnimation = true;
            this.m_magix[3].initXVel = 0;
            this.m_magix[3].initYVel = 0;
            this.m_magix[3].constantVel = true;
            this.m_magix[3].lifetime = 5000;
            this.m_magix[3].tail = false;
            this.m_magix[3].tailColor = 0;
            this.m_magix[3].type = 4;
            this.m_magix[3].collideWithWorld = false;
            this.m_magix[3].cost = 0;
            this.m_magix[3].damage = 0;
            this.m_magix[3].name = "BUBBLE";
            this.m_magix[4].imgID = SPDefines_Fields.IMG_MAGIC_REFLECT;
            this.m_magix[4].animSpeed = 100;
            this.m_magix[4].loopingAnimation = true;
            this.m_magix[4].initXVel = 0;
            this.m_magix[4].initYVel = 0;
            this.m_magix[4].constantVel = true;
            this.m_magix[4].lifetime = 3500;
            this.m_magix[4].tail = false;
            this.m_magix[4].tailColor = 0;
            this.m_magix[4].type = 4;
            this.m_magix[4].collideWithWorld = false;
            this.m_magix[4].cost = 0;
            this.m_magix[4].damage = 0;
            this.m_magix[4].name = "REFLECT";
            // throwProjectile places this slot a tile further forward and an image height higher
            // than other thrown spells.
            this.m_magix[5].imgID = SPDefines_Fields.IMG_MAGIC_LIGHTNING;
            this.m_magix[5].animSpeed = 150;
            this.m_magix[5].loopingAnimation = false;
            this.m_magix[5].initXVel = 0;
            this.m_magix[5].initYVel = 0;
            this.m_magix[5].constantVel = true;
            this.m_magix[5].lifetime = 300;
            this.m_magix[5].tail = true;
            this.m_magix[5].tailColor = 9894655;
            this.m_magix[5].type = 0;
            this.m_magix[5].collideWithWorld = false;
            this.m_magix[5].cost = 0;
            this.m_magix[5].damage = 35;
            this.m_magix[5].name = "LIGHTNING";
            // castMagix builds fire storm itself; of this entry it reads the cost and the damage
            // for each flame.
            this.m_magix[6].imgID = SPDefines_Fields.IMG_BOSS_SPOTFIRE;
            this.m_magix[6].animSpeed = 50;
            this.m_magix[6].loopingAnimation = true;
            this.m_magix[6].initXVel = 0;
            this.m_magix[6].initYVel = 0;
            this.m_magix[6].constantVel = false;
            this.m_magix[6].lifetime = 300;
            this.m_magix[6].tail = false;
            this.m_magix[6].tailColor = 0;
            this.m_magix[6].type = 4;
            this.m_magix[6].collideWithWorld = false;
            this.m_magix[6].cost = 0;
            this.m_magix[6].damage = 30;
            this.m_magix[6].name = "FIRE STORM";
            this.m_magix[7].imgID = SPDefines_Fields.IMG_MAGIC_CROSS;
            this.m_magix[7].animSpeed = 100;
            this.m_magix[7].loopingAnimation = true;
            this.m_magix[7].initXVel = this.TILE_SIZE * 2 / 4;
            this.m_magix[7].initYVel = 0;
            this.m_magix[7].constantVel = true;
            this.m_magix[7].lifetime = 4000;
            this.m_magix[7].tail = false;
            this.m_magix[7].tailColor = 0;
            this.m_magix[7].type = 5;
            this.m_magix[7].collideWithWorld = false;
            this.m_magix[7].cost = 5;
            this.m_magix[7].damage = 10;
            this.m_magix[7].name = "CROSS";
            // For heal, damage is the HP restored.
            this.m_magix[8].imgID = SPDefines_Fields.IMG_MAGIC_HEAL;
            this.m_magix[8].animSpeed = 100;
            this.m_magix[8].loopingAnimation = false;
            this.m_magix[8].initXVel = 0;
            this.m_magix[8].initYVel = 0;
            this.m_magix[8].constantVel = true;
            this.m_magix[8].lifetime = 2000;
            this.m_magix[8].tail = false;
            this.m_magix[8].tailColor = 0;
            this.m_magix[8].type = 4;
            this.m_magix[8].collideWithWorld = false;
            this.m_magix[8].cost = 0;
            this.m_magix[8].damage = 80;
            this.m_magix[8].name = "HEAL";
            this.m_magix[9].imgID = SPDefines_Fields.IMG_MAGIC_METEOR;
            this.m_magix[9].animSpeed = 100;
            this.m_magix[9].loopingAnimation = false;
            this.m_magix[9].initXVel = 0;
            this.m_magix[9].initYVel = 0;
            this.m_magix[9].constantVel = true;
            this.m_magix[9].lifetime = 20000;
            this.m_magix[9].tail = false;
            this.m_magix[9].tailColor = 0;
            this.m_magix[9].type = 4;
            this.m_magix[9].collideWithWorld = true;
            this.m_magix[9].cost = 0;
            this.m_magix[9].damage = 80;
            this.m_magix[9].name = "METEOR";
            this.m_magix[10].imgID = SPDefines_Fields.IMG_MAGIC_DOVES;
            this.m_magix[10].animSpeed = 50;
            this.m_magix[10].loopingAnimation = true;
            this.m_magix[10].initXVel = this.TILE_SIZE * 2 / 4;
            this.m_magix[10].initYVel = 0;
            this.m_magix[10].constantVel = true;
            this.m_magix[10].lifetime = 4000;
            this.m_magix[10].tail = false;
            this.m_magix[10].tailColor = 0;
            this.m_magix[10].type = 8;
            this.m_magix[10].collideWithWorld = false;
            this.m_magix[10].cost = 12;
            this.m_magix[10].damage = 22;
            this.m_magix[10].name = "DOVES";
            this.m_magix[11].imgID = SPDefines_Fields.IMG_MAGIC_SACREDCROSS;
            this.m_magix[11].animSpeed = 100;
            this.m_magix[11].loopingAnimation = true;
            this.m_magix[11].initXVel = this.TILE_SIZE * 2 / 4;
            this.m_magix[11].initYVel = -this.TILE_SIZE / 8;
            this.m_magix[11].constantVel = true;
            this.m_magix[11].lifetime = 4000;
            this.m_magix[11].tail = false;
            this.m_magix[11].tailColor = 0;
            this.m_magix[11].type = 10;
            this.m_magix[11].collideWithWorld = false;
            this.m_magix[11].cost = 7;
            this.m_magix[11].damage = 20;
            this.m_magix[11].name = "SACRED CROSS";
            this.m_magix[12].imgID = SPDefines_Fields.IMG_MAGIC_GAMBLER;
            this.m_magix[12].animSpeed = 75;
            this.m_magix[12].loopingAnimation = true;
            this.m_magix[12].initXVel = 0;
            this.m_magix[12].initYVel = 0;
            this.m_magix[12].constantVel = true;
            this.m_magix[12].lifetime = 2000;
            this.m_magix[12].tail = false;
            this.m_magix[12].tailColor = 0;
            this.m_magix[12].type = 4;
            this.m_magix[12].collideWithWorld = false;
            this.m_magix[12].cost = 0;
            this.m_magix[12].damage = 1;
            this.m_magix[12].name = "GAMBLER";
            // castMagix builds the hellfire projectiles from its own constants and reads only the
            // cost and type of this entry.
            this.m_magix[13].imgID = SPDefines_Fields.IMG_MAGIC_FIREBALL;
            this.m_magix[13].animSpeed = 100;
            this.m_magix[13].loopingAnimation = false;
            this.m_magix[13].initXVel = this.TILE_SIZE / 8;
            this.m_magix[13].initYVel = 0;
            this.m_magix[13].constantVel = true;
            this.m_magix[13].lifetime = 5000;
            this.m_magix[13].tail = false;
            this.m_magix[13].tailColor = 0;
            this.m_magix[13].type = 4;
            this.m_magix[13].collideWithWorld = false;
            this.m_magix[13].cost = 0;
            this.m_magix[13].damage = 45;
            this.m_magix[13].name = "HELLFIRE";
        }

        /// <summary>
        /// Starts a slide if a probe box is free of static collision (query flag 19). The probe is
        /// the avatar box moved down two tiles and widened two tiles forward, one pixel smaller at
        /// the bottom and right edges than the slide box it will install. On success the hitbox
        /// becomes that lower, wider box, which Update, eventHitGround and hit later undo.
        /// </summary>
        protected internal virtual void doSlide()
        {
            // A walking avatar is set back to idle first, even if the probe then refuses the
            // slide.
            if (this.m_specialAnim == 0 && this.m_torsoAnim <= EAS_TORSO_WALK6)
            {
                this.m_torsoAnim = EAS_TORSO_IDLE;
                this.m_legAnim = EAS_LEG_IDLE;
                this.m_tAnimStart = DashResourceProvider.getTime(1);
                this.velX = 0;
            }
            AEERect slideCheck = new AEERect(this.pos);
            slideCheck.y += this.TILE_SIZE * 2;
            slideCheck.dy -= this.TILE_SIZE * 2 + 1;
            slideCheck.dx += this.TILE_SIZE * 2 - 1;
            if (!this.facingRight)
            {
                slideCheck.x -= this.TILE_SIZE * 2;
            }
            if (!this.m_maingameState.m_world.QueryStaticCollision(slideCheck, 19))
            {
                this.m_slideVel = this.TILE_SIZE + this.TILE_SIZE / 4;
                this.m_slideTimer = DashResourceProvider.getTime(1);
                this.m_torsoAnim = EAS_TORSO_SLIDE;
                this.m_legAnim = EAS_LEG_SLIDE1;
                this.pos.y += this.TILE_SIZE * 2;
                this.pos.dy -= this.TILE_SIZE * 2;
                this.pos.dx += this.TILE_SIZE * 2;
                this.m_kneelTimer = -1L;
                if (!this.facingRight)
                {
                    this.pos.x -= this.TILE_SIZE * 2;
                }
            }
        }
    }
}
