/*
 * Runs a side-scrolling enemy. Init sets per-type stats and frame counts, Update advances a
 * four-state machine (spawn, patrol, attack, death), hit applies armor and pays out rewards, and
 * draw renders the enemy with a flicker after a hit. The frames of all states sit back to back in
 * one image strip, so a frame index is the sum of the earlier states' counts plus the offset
 * inside the current state; gotoState and the wrap logic in Update both depend on this layout.
 * Nearly every method branches on m_enemyType. Projectiles that the enemy fires, or uses as extra
 * hitboxes, are handed to the game state through addProjectile. Once hit has moved the enemy into
 * the death state, Update sets m_dead after the last death frame.
 */
using System;
using System.Windows.Forms;

namespace Castlevania_OoS
{
	public class Enemy : SideScrollingWorldObj, SPDefines, Game_Defines
	{
		
		// Animation States
		public const int ENA_SPAWN = 0;
		public const int ENA_PATROL = 1;
		public const int ENA_ATTACK = 2;
		public const int ENA_DEATH = 3;
		
		/// <summary>
		/// Length of m_numAnims. The ENA_ constants above index that array and are also the values
		/// m_AnimState takes.
		/// </summary>
		public const int ENA_SIZE = 4;
		
		// References
		protected internal gs_SideScrolling m_maingameState;
		
		/// <summary>
		/// Height of the level tile image, read in Init. Speeds, ranges and offsets below are
		/// written as fractions or multiples of it.
		/// </summary>
		protected internal sbyte TILE_SIZE;

		/// <summary>
		/// m_Anim is an absolute frame index into the whole image strip, not an offset within the
		/// current state. m_AnimState is one of the ENA_ constants.
		/// </summary>
		protected internal int m_Anim, m_AnimState;
		/// <summary>
		/// m_tAnimStart is the getTime(1) value at the last frame change or state change.
		/// m_animSpeed is the minimum time between frames: 100 by default, with some types changing
		/// it in Init or Update.
		/// </summary>
		protected internal long m_tAnimStart, m_animSpeed;
		/// <summary>
		/// Frame count for each state, indexed by the ENA_ constants. A zero count means the state
		/// has no frames of its own in the strip.
		/// </summary>
		protected internal sbyte[] m_numAnims = new sbyte[ENA_SIZE];
		protected internal DashImage m_imgEnemy;
		
		/// <summary>
		/// Selects the stats set in Init and the behaviour branches in Update, hit, eventHitGround
		/// and eventHitWall.
		/// </summary>
		protected internal int m_enemyType;
		protected internal string m_name;
		protected internal int m_HP;
		protected internal int m_xpAward;
		protected internal int m_damage;
		/// <summary>
		/// Percentage cut from incoming damage in hit. For example, 75 removes three quarters of
		/// each hit before the random spread is applied.
		/// </summary>
		protected internal int m_damageReduction;
		protected internal long m_pointAward;
		
		/// <summary>
		/// Spawn point. Patrol turn-around distances and the type 3 sway band are measured from it,
		/// and type 25 moves its x to the current position whenever it starts an attack.
		/// </summary>
		protected internal AEERect startPos;
		
		/// <summary>
		/// Set when the last death frame has played, or directly by setDead. isDead reads it.
		/// </summary>
		protected internal bool m_dead;
		
		protected internal AvatarSimon m_player; // Used to track the players position
		/// <summary>
		/// Starts false in the constructor and changes only through the Spawned setter.
		/// </summary>
		protected internal bool m_hasSpawned;
		/// <summary>
		/// Exposed by collideWithWorld(). Several types clear it in Init, whatever value the
		/// constructor received.
		/// </summary>
		protected internal bool m_collideWithWorld;
		
		/// <summary>
		/// Set only by setUntouchable and read back through Ghost.
		/// </summary>
		protected internal bool m_ghost; // Untouchable
		
		// Enemy Specific Attributes
		protected internal int m_health;
		/// <summary>
		/// Time of the last hit that did damage, or -1 when the enemy is not flickering. While it
		/// is non-negative, hit applies no damage; draw puts it back to -1 after 200 time units.
		/// </summary>
		protected internal long m_blinkTimer;
		/// <summary>
		/// Flipped on every draw call while the flicker runs, so the sprite is skipped on alternate
		/// draws.
		/// </summary>
		protected internal bool m_blinkOn;
		/// <summary>
		/// Per-type scratch flags. m_Bool is the sway direction for type 3, the accelerate flag for
		/// type 5, and the "projectile already thrown this attack" flag for types 22 and 25.
		/// m_Bool2 alternates steps for types 25 and 27.
		/// </summary>
		protected internal bool m_Bool,m_Bool2;
		/// <summary>
		/// getTime(1) value when the last attack ended or fired. Types 0/1, 22, 27, 15 and 18
		/// compare it against a cooldown before attacking again.
		/// </summary>
		protected internal long m_Timer;
		
		// Projectiles
		protected internal int m_projType;
		
		// Enemy Type 8 Special Attributes
		protected internal int[] m_tailPosX, m_tailPosY, m_tailXOffset;
		/// <summary>
		/// Projectiles this enemy owns and moves itself: four tail segments for type 8, two attack
		/// hitboxes for type 25 and one for type 27. hit kills them when the enemy dies.
		/// </summary>
		protected internal Projectile[] m_watcherTail;
		
		/// <summary>
		/// Last time the "BLOCK" text was shown for type 9. It limits that text to one display per
		/// 500 time units.
		/// </summary>
		protected internal long m_blockTimer;
		
		/// <summary>
		/// Passed to m_maingameState.getDrop when the enemy dies, to choose the power-up it leaves
		/// behind.
		/// </summary>
		protected internal int m_dropType;
		
		//constructors
		public Enemy(int imgResID,int posx,int posy, bool facingR, bool worldCollision, AvatarSimon player, gs_SideScrolling gs_sidescrolling,
			int enemyType, int projectileType, int dropType)
		{
			// The image is loaded first because Init reads its width and height for the hitbox and
			// for the type 8 tail anchor.
			m_imgEnemy = DashResourceProvider.getImage(imgResID);
			
			startPos = new AEERect();
			// pos and startPos start at the same point, so patrol distances begin at zero.
			pos.x = startPos.x = posx;
			pos.y = startPos.y = posy;
			this.facingRight = facingR;
			
			this.m_player = player;
			m_hasSpawned = false;
			this.m_enemyType = enemyType;
			
			this.m_maingameState = gs_sidescrolling;
			
			this.m_projType = projectileType;
			
			this.m_collideWithWorld = worldCollision;
			
			this.m_ghost = false;
			
			// -1 means not flickering, so the first hit can do damage.
			this.m_blinkTimer = -1;
			this.m_blinkOn = false;
			
			this.m_dropType = dropType;
			
			this.m_pointAward = 0;
			
			// Init runs last because it reads m_imgEnemy, pos, m_enemyType, facingRight and
			// m_maingameState, which are all assigned above.
			this.Init();
			
		}
		
		/// <summary>
		/// Resets the animation and fills in frame counts, physics flags and stats for m_enemyType.
		/// It then picks the starting state and scales stats for the saved game's mode.
		/// </summary>
		public override void Init()
		{
			int c;
			
			m_Anim = 0;
			m_tAnimStart = DashResourceProvider.getTime(1);
			
			// Default Anim States to 0
			for (c = 0;c < ENA_SIZE;c++)
			{
				m_numAnims[c] = 0;
			}
			
			// Default frame time. Types 9 and 25 override it below, and some types change it again
			// while running.
			m_animSpeed = 100;
			
			// Tile size comes from the level image height. The hitbox size comes from the enemy
			// image's width and height.
			TILE_SIZE = (sbyte)DashResourceProvider.getImage(SPDefines_Fields.IMG_LEVEL_01).Height;
			pos.dx = m_imgEnemy.Width;
			pos.dy = m_imgEnemy.Height;
			
			// A type with no case here keeps every frame count at zero and leaves the stat fields
			// unchanged.
			switch (m_enemyType)
			{
				// Types 0 and 1 share setup. Their strip is patrol frames 0-1, attack frames 2-3
				// and death frames 4-5; in patrol, only type 1 attacks.
				case 0:
				case 1:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 2;
					m_numAnims[ENA_ATTACK] = 2;
					m_numAnims[ENA_DEATH] = 2;
					
					m_Timer = 0;
					
					m_health = 50;
					m_xpAward = 8;
					m_damage = 8;
					m_damageReduction = 10;
					m_pointAward = 150;
				break;
				
				case 22:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 2;
					m_numAnims[ENA_ATTACK] = 2;
					m_numAnims[ENA_DEATH] = 2;
					
					m_Timer = 0;
					
					m_health = 80;
					m_xpAward = 18;
					m_damage = 20;
					m_damageReduction = 15;
					m_pointAward = 400;
				break;
				
				// Type 3 floats with gravity ignored. m_Bool starts true, so the first sway step
				// in Update moves it up.
				case 3:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 3;
					m_numAnims[ENA_ATTACK] = 0;
					m_numAnims[ENA_DEATH] = 1;
					
					ignoreGravity = true;
					m_Bool = true;
					m_collideWithWorld = false;
					
					m_health = 1;
					m_xpAward = 3;
					m_damage = 5;
					m_damageReduction = 0;
					m_pointAward = 50;
				break;
				
				case 27:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 2;
					m_numAnims[ENA_ATTACK] = 2;
					m_numAnims[ENA_DEATH] = 1;
					
					m_health = 145;
					m_xpAward = 70;
					m_damage = 75;
					m_damageReduction = 75;
					m_pointAward = 500;
				break;
				
				// Type 8 floats and drags a four-segment tail. Every tail column starts at the
				// body's horizontal centre.
				case 8:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 2;
					m_numAnims[ENA_ATTACK] = 0;
					m_numAnims[ENA_DEATH] = 1;
					
					ignoreGravity = true;
					m_collideWithWorld = false;
					
					m_tailPosX = new int[4];
					m_tailPosY = new int[4];
					
					m_tailPosX[0] = pos.x + m_imgEnemy.Width / 2;
					m_tailPosX[3] = m_tailPosX[2] = m_tailPosX[1] = m_tailPosX[0];
					
					// Each tail point sits half of the adjoining segment heights below the
					// previous one, so segments touch. For example, with a body bottom at y=100
					// and every segment 8 high, the points are 104, 112, 120 and 128.
					m_tailPosY[0] = pos.y + m_imgEnemy.Height + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL0).Height / 2;
					m_tailPosY[1] = m_tailPosY[0] + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL0).Height / 2 + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL1).Height / 2; 
					m_tailPosY[2] = m_tailPosY[1] + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL1).Height / 2 + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL2).Height / 2;
					m_tailPosY[3] = m_tailPosY[2] + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL2).Height / 2 + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL3).Height / 2;
					
					// Offsets start at zero, so the tail hangs straight until Update eases the
					// offsets toward the direction of motion.
					m_tailXOffset = new int[4];
					m_tailXOffset[0] = m_tailXOffset[1] = m_tailXOffset[2] = m_tailXOffset[3] = 0;
					
					m_health = 75;
					m_xpAward = 35;
					m_damage = 25;
					m_damageReduction = 15;
					m_pointAward = 300;
				break;
				
				// Type 5 starts in the accelerating phase (m_Bool true) of the speed ramp in
				// Update.
				case 5:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 2;
					m_numAnims[ENA_ATTACK] = 0;
					m_numAnims[ENA_DEATH] = 2;
					
					m_Bool = true;
					
					m_Bool2 = true;
					
					m_health = 20;
					m_xpAward = 4;
					m_damage = 7;
					m_damageReduction = 5;
					m_pointAward = 100;
				break;
				
				// Type 9 uses a slower 200 frame time. Its strip is patrol frames 0-1, attack
				// frames 2-4 and death frame 5.
				case 9:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 2;
					m_numAnims[ENA_ATTACK] = 3;
					m_numAnims[ENA_DEATH] = 1;
					
					m_animSpeed = 200;
					
					m_health = 20;
					m_xpAward = 50;
					m_damage = 55;
					m_damageReduction = 95;
					m_pointAward = 300;
				break;

				case 11:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 1;
					m_numAnims[ENA_ATTACK] = 1;
					m_numAnims[ENA_DEATH] = 1;
					
					m_health = 1;
					m_xpAward = 6;
					m_damage = 2;
					m_damageReduction = 1;
					m_pointAward = 150;
					break;
					
				
				case 13:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 2;
					m_numAnims[ENA_ATTACK] = 0;
					m_numAnims[ENA_DEATH] = 1;

					ignoreGravity = true;
					m_collideWithWorld = false;
					m_health = 500;
					m_xpAward = 85;
					m_damage = 120;
					m_damageReduction = 25;
					m_pointAward = 600;
				break;
				
				case 15:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 2;
					m_numAnims[ENA_ATTACK] = 1;
					m_numAnims[ENA_DEATH] = 1;

					ignoreGravity = true;
					m_collideWithWorld = false;
					m_health = 90;
					m_xpAward = 24;
					m_damage = 10;
					m_damageReduction = 23;
					m_pointAward = 400;
					m_Timer = 0;
				break;
				
				case 18:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 2;
					m_numAnims[ENA_ATTACK] = 1;
					m_numAnims[ENA_DEATH] = 2;
					
					ignoreGravity = true;
					m_collideWithWorld = false;
					m_health = 65;
					m_xpAward = 17;
					m_damage = 7;
					m_damageReduction = 12;
					m_pointAward = 220;
					m_Timer = 0;
				break;
				
				// Of the types set up here, only 19 has spawn frames, so only it starts in
				// ENA_SPAWN and waits there for the player.
				case 19:
					m_numAnims[ENA_SPAWN] = 2;
					m_numAnims[ENA_PATROL] = 4;
					m_numAnims[ENA_ATTACK] = 0;
					m_numAnims[ENA_DEATH] = 1;
					
					ignoreGravity = true;
					m_collideWithWorld = false;
					m_health = 5;
					m_xpAward = 3;
					m_damage = 2;
					m_damageReduction = 0;
					m_pointAward = 80;
				break;
				
				// Type 25 has patrol frames 0-2, attack frames 3-5 and death frames 6-7. m_Bool
				// false means no projectile has been thrown yet in the current attack.
				case 25:
					m_numAnims[ENA_SPAWN] = 0;
					m_numAnims[ENA_PATROL] = 3;
					m_numAnims[ENA_ATTACK] = 3;
					m_numAnims[ENA_DEATH] = 2;

					m_Bool = false;
					m_Bool2 = true;
					m_animSpeed = 200;
					
					m_health = 120;
					m_xpAward = 28;
					m_damage = 14;
					m_damageReduction = 40;
					m_pointAward = 150;
				break;
				
			}
			
			// The name table is indexed directly by type, so it must have an entry at every type
			// number in use.
			m_name = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ENEMYNAMES)[m_enemyType];
			
			// Starting the block timer now means the first "BLOCK" text can appear only 500 time
			// units after the enemy is created.
			m_blockTimer = DashResourceProvider.getTime(1);
			
			m_dead = false;
			// Enemies with no spawn frames begin in patrol. Because the counts before patrol are
			// zero, m_Anim 0 is already the first patrol frame.
			if (m_numAnims[ENA_SPAWN] != 0)
			{
				m_AnimState = ENA_SPAWN;
			}
			else
			{
				m_AnimState = ENA_PATROL;
			}
			
			// Modify Stats Based on Difficulty
			SaveGame savedGame = m_maingameState.m_handler.m_savedGame;
			// In mode 1, health doubles and damage is multiplied by 1.5 with integer division. For
			// example, damage 8 becomes 12 and 75 becomes 112.
			if (savedGame.mode == 1)
			{
				m_health *= 2;
				m_damage = (m_damage * 3) / 2;
			}
		}
		
		public override void handleAction(int wParam, bool start)
		{
			
		}
		
		/// <summary>
		/// Runs once per tick. It advances frames when m_animSpeed has passed, then applies the
		/// type's movement and attack rules for the current state by setting velX and velY, flags
		/// and projectiles. Type 3 also moves pos.y directly.
		/// </summary>
		public override void Update()
		{
			
			// Time since the last frame change. Each state compares it with m_animSpeed before
			// stepping m_Anim.
			System.Int64 tDelta = DashResourceProvider.getTime(1) - m_tAnimStart;
			// Horizontal centres of the player and this enemy. Several types face or chase by
			// comparing them.
			int cx_player = m_player.getPos().x + m_player.getPos().dx / 2;
			int cx = pos.x + pos.dx / 2;
			
			switch (m_AnimState)
			{
				case ENA_SPAWN:
					// Spawn frames advance once m_animSpeed has elapsed since the last change.
					if (tDelta > m_animSpeed)
					{
						m_tAnimStart = DashResourceProvider.getTime(1);
						m_Anim++;
						int c;
						int x = 0;
						// x is the total frame count up to and including the current state, which
						// is one past the state's last frame index.
						for (c = 0; c <= m_AnimState; c++)
						{
							x += m_numAnims[c];
						}
						
						// Type 19 holds its first frame until the player's centre is within 7
						// tiles horizontally. It then faces the player, moves at TILE_SIZE/8 and
						// switches to patrol.
						if (m_enemyType == 19)
						{
							// Special Case to trigger fish when player is near.
							m_Anim = m_AnimState;
							// Positive dist means the player is to the right.
							int dist = (m_player.getPos().x + m_player.getPos().dx / 2) - (pos.x + pos.dx / 2);
							if (System.Math.Abs(dist) < TILE_SIZE * 7)
							{
								if (dist > 0)
								{
									facingRight = true;
									velX = TILE_SIZE / 8;
								}
								else
								{
									facingRight = false;
									velX = -TILE_SIZE / 8;
								}
								m_Anim = ENA_PATROL;
								gotoState(ENA_PATROL);
							}
						}

						// The test is strictly greater than x, unlike the other states. Other
						// types switch to patrol here; type 19 is rewound to the start of its
						// spawn frames.
						if (m_Anim > x)
						{
							if (m_enemyType != 19)
							{
								gotoState(ENA_PATROL);
							}
							else
							{
								m_Anim = x - m_numAnims[m_AnimState];
							}
							// Gives types 0/1 and 3 their walking speed, in the facing direction,
							// as they leave spawn.
							switch (m_enemyType)
							{
								case 2:
									// NO NEED TO SET ANYTHING AS NOTHING WAS DONE IN SPAWN
									break;
								case 0:
								case 1:
									if (facingRight)
									{
										velX = TILE_SIZE / 5;
									}
									else
									{
										velX = -TILE_SIZE / 5;
									}
									break;
								case 3:
									if (facingRight)
									{
										velX = TILE_SIZE / 4;
									}
									else
									{
										velX = -TILE_SIZE / 4;
									}
									break;
							}
						}
					}
					break;
				
				// Patrol frames loop. For types 0/1 (counts 0,2,...), x is 2, so m_Anim runs 0, 1
				// and wraps back to 0.
				case ENA_PATROL:
					if (tDelta > m_animSpeed)
					{
						m_tAnimStart = DashResourceProvider.getTime(1);
						m_Anim++;
						int c;
						long x = 0;
						for (c = 0; c <= m_AnimState; c++)
						{
							x += m_numAnims[c];
						}
						if (m_Anim >= x)
						{
							// Wrap to the first frame of the current state: x minus this state's
							// count.
							m_Anim = (sbyte)(x - m_numAnims[m_AnimState]);
						}
					}
					
					// Per-type patrol movement. It runs every tick, not only when the frame
					// changes.
					switch (m_enemyType)
					{
						case 0:
						case 1:
							// Walking speed is TILE_SIZE/5, which is 3 for 16-pixel tiles. It is
							// reapplied only on the ground, so a jump keeps its doubled velX in
							// the air.
							if (onGround)
							{
								if (facingRight)
								{
									velX = TILE_SIZE / 5;
								}
								else
								{
									velX = -TILE_SIZE / 5;
								}
							}
							
							// Gravity
							if (ignoreGravity)
							{
								// While ignoreGravity is set after a jump, velY is lowered one
								// step per tick until it reaches -(TILE_SIZE/4). It is then zeroed
								// and gravity resumes.
								sbyte maxFallSpeed = (sbyte)-(TILE_SIZE / 4);
								if (velY > maxFallSpeed)
								{
									velY--;
								}
								else
								{
									velY = 0;
									ignoreGravity = false;
								}
							}
							
							// Jump when Player is in range
							if (facingRight && System.Math.Abs((m_player.getPos().x) - (pos.x + pos.dx)) < (TILE_SIZE) * 5 && onGround && System.Math.Abs(m_player.getPos().y - (pos.y)) < (TILE_SIZE) * 5)
							{
								// Jump when the player is within 5 tiles of the leading edge in
								// both axes. velX is doubled for a longer jump, and eventHitGround
								// restores the walking speed on landing.
								velY = -TILE_SIZE / 4;
								velX *= 2; // Jump Further
								ignoreGravity = true;
								onGround = false;
							}
							else if (!facingRight && System.Math.Abs((pos.x) - (m_player.getPos().x)) < (TILE_SIZE) * 5 && onGround && System.Math.Abs(m_player.getPos().y - (pos.y)) < (TILE_SIZE) * 5)
							{
								velY = -TILE_SIZE / 4;
								velX *= 2; // Jump Further
								ignoreGravity = true;
								onGround = false;
							}
							
							// Turn Around when far
							if (facingRight && (pos.x - startPos.x) > (TILE_SIZE) * 4 && onGround)
							{
								// Turn around once more than 4 tiles from the spawn x, but only
								// when standing on the ground.
								facingRight = false;
								velX = -TILE_SIZE / 5;
							}
							else if (!facingRight && (startPos.x - pos.x) > (TILE_SIZE) * 4 && onGround)
							{
								facingRight = true;
								velX = TILE_SIZE / 5;
							}

							// If On Ground a Bit and Player is close, trigger the Attack animation so he fires
							if (onGround && DashResourceProvider.getRand(0, 20) == 0 && (DashResourceProvider.getTime(1) - m_Timer > 800) && m_enemyType == 1 && System.Math.Abs(m_player.getPos().y + m_player.getPos().dy / 2 - (pos.y + pos.dy / 2)) < TILE_SIZE * 7)
							{
								// Only type 1 attacks. It needs a 0 from getRand(0, 20), more than
								// 800 time units since the last shot, and centres within 7 tiles
								// vertically.
								gotoState(ENA_ATTACK);
							}
							break;
							
						case 22:
							
							// Check Players position
							velX = 0;
							// Type 22 stands still and faces the player unless it is backing off.
							if (cx_player > cx)
							{
								facingRight = true;
							}
							else
							{
								facingRight = false;
							}
							
							// Back off when the player is close
							if (facingRight && System.Math.Abs(cx_player - cx) < (TILE_SIZE) * 6 && onGround && System.Math.Abs(m_player.getPos().y - pos.y) < (TILE_SIZE) * 3)
							{
								// If the player is within 6 tiles horizontally and 3 vertically,
								// it steps away at TILE_SIZE/4 and turns its back. Otherwise it
								// may attack at random once 1500 time units have passed since the
								// last attack.
								velX = -TILE_SIZE / 4;
								facingRight = false;
							}
							else if (!facingRight && System.Math.Abs(cx - cx_player) < (TILE_SIZE) * 6 && onGround && System.Math.Abs(m_player.getPos().y - pos.y) < (TILE_SIZE) * 3)
							{
								velX = TILE_SIZE / 4;
								facingRight = true;
							}
							else if (onGround && DashResourceProvider.getRand(0, 10) == 0 && DashResourceProvider.getTime(1) - m_Timer > 1500)
							{
								gotoState(ENA_ATTACK);
							}

							// Never Go off the Edge while patrolling  
							AEERect nextpos = new AEERect(pos); nextpos.x += velX;
							if (m_maingameState.m_world.QueryStaticCollision(nextpos, 19))
							{
								velX = 0;
								if (cx_player > cx)
								{
									facingRight = true;
								}
								else
								{
									facingRight = false;
								}
								
								if (DashResourceProvider.getRand(0, 5) == 0 && (DashResourceProvider.getTime(1) - m_Timer > 1500))
								{
									gotoState(ENA_ATTACK);
								}
								
							}
							break;
						
						case 3:
							if (facingRight)
							{
								velX = TILE_SIZE / 4;
							}
							else
							{
								velX = -TILE_SIZE / 4;
							}
							
							// Sway Up and Down
							if (m_Bool)
							{
								// Type 3 sways by TILE_SIZE/4 per tick within ±1.5 tiles of its
								// spawn y. With 16-pixel tiles that is steps of 4 within ±24.
								pos.y -= TILE_SIZE / 4;
								if (pos.y < startPos.y - (TILE_SIZE * 3) / 2)
								{
									m_Bool = false;
								}
							}
							else
							{
								pos.y += TILE_SIZE / 4;
								if (pos.y > startPos.y + (TILE_SIZE * 3) / 2)
								{
									m_Bool = true;
								}
							}
							break;
						// Type 27 always faces the player. It moves at TILE_SIZE/8 on every other
						// tick, which gives a stop-and-go walk.
						case 27:
							if (cx_player > cx)
							{
								facingRight = true;
							}
							else
							{
								facingRight = false;
							}
							
							if (m_Bool2)
							{
								if (facingRight)
								{
									velX = TILE_SIZE / 8;
								}
								else
								{
									velX = -TILE_SIZE / 8;
								}
								m_Bool2 = false;
							}
							else
							{
								velX = 0;
								m_Bool2 = true;
							}
							
							// It attacks when the player is within 8 tiles horizontally and 3
							// vertically, in front of it, and 1500 time units have passed since
							// its last attack. The attack frames run at 300.
							if (System.Math.Abs(cx_player - cx) < (TILE_SIZE) * 8 && System.Math.Abs(m_player.getPos().y - (pos.y)) < (TILE_SIZE) * 3)
							{
								if ((cx_player > cx && facingRight) || (cx > cx_player && !facingRight))
								{
									if ((DashResourceProvider.getTime(1) - m_Timer > 1500))
									{
										m_animSpeed = 300;
										gotoState(ENA_ATTACK);
									}
								}
							}
							
							break;
						
						case 8:
							
							// Type 8 holds frame 0 for 2000 and then flips quickly past frame 1.
							if (m_Anim == 0)
							{
								m_animSpeed = 2000;
							}
							else if (m_Anim == 1)
							{
								m_animSpeed = 100;
							}
							
							// Move around Room
							
							// Special Viewable Area without Scrollor
							AEERect areaVis = m_maingameState.ViewableArea;
							
							// Move Randomly at start or when reaching Edge
							if ((velX == 0 && velY == 0))
							{
								// When motion has stopped, including the first tick, pick one of
								// four diagonals at speed 2.
								int dir = DashResourceProvider.getRand(0, 3);
								if (dir == 0)
								{
									velX = 2;
									velY = -2;
								}
								
								if (dir == 1)
								{
									velX = 2;
									velY = 2;
								}
								
								if (dir == 2)
								{
									velX = -2;
									velY = -2;
								}
								
								if (dir == 3)
								{
									velX = -2;
									velY = 2;
								}
							}
							
							// Random Direction
							int rand = DashResourceProvider.getRand(0, 20);
							
							// Random nudges. Values 5 and 15 shrink the speed on one axis, but
							// never below a magnitude of 1; values 9 and 11 grow it, keeping its
							// sign.
							if (rand == 5)
							{
								if (velX > 1)
								{
									velX--;
								}
								else if (velX < -1)
								{
									velX++;
								}
							}
							else if (rand == 15)
							{
								if (velY > 1)
								{
									velY--;
								}
								else if (velY < -1)
								{
									velY++;
								}
							}
							else if (rand == 9)
							{
								if (velX > 0)
								{
									velX++;
								}
								else if (velX < 0)
								{
									velX--;
								}
							}
							else if (rand == 11)
							{
								if (velY > 0)
								{
									velY++;
								}
								else if (velY < 0)
								{
									velY--;
								}
							}
							
							// Left Right
							if (pos.x + pos.dx > areaVis.x + areaVis.dx)
							{
								// Bounce back at speed 2 when the body leaves the game state's
								// ViewableArea on either axis.
								velX = -2;
							}
							else if (pos.x < areaVis.x)
							{
								velX = 2;
							}
							
							// Top Bottom (practically)
							if (pos.y < areaVis.y)
							{
								velY = 2;
							}
							else if (pos.y + pos.dy > areaVis.y + areaVis.dy)
							{
								velY = -2;
							}
							
							// Initial Tail Positions
							m_tailPosX[0] = pos.x + m_imgEnemy.Width / 2;
							m_tailPosX[3] = m_tailPosX[2] = m_tailPosX[1] = m_tailPosX[0];
							
							// The Following Tails are Chained on to Previous Tail Positions, Thus Causing Animation
							int Speed = System.Math.Abs(velX);
							if (velX < 0)
							{
								if (m_tailXOffset[0] < (4) * Speed)
								{
									m_tailXOffset[0] += 1;
								}
								else if (m_tailXOffset[0] > (4) * Speed)
								{
									m_tailXOffset[0] -= 1;
								}
								
								if (m_tailXOffset[1] < (8) * Speed)
								{
									m_tailXOffset[1] += 2;
								}
								else if (m_tailXOffset[1] > (8) * Speed)
								{
									m_tailXOffset[1] -= 2;
								}
								
								if (m_tailXOffset[2] < (12) * Speed)
								{
									m_tailXOffset[2] += 3;
								}
								else if (m_tailXOffset[2] > (12) * Speed)
								{
									m_tailXOffset[2] -= 3;
								}
	
								if (m_tailXOffset[3] < (16) * Speed)
								{
									m_tailXOffset[3] += 4;
								}
								else if (m_tailXOffset[3] > (16) * Speed)
								{
									m_tailXOffset[3] -= 4;
								}
							}
							else if (velX > 0)
							{
								if (m_tailXOffset[0] > -(4) * Speed)
								{
									m_tailXOffset[0] -= 1;
								}
								else if (m_tailXOffset[0] < -(4) * Speed)
								{
									m_tailXOffset[0] += 1;
								}
								
								if (m_tailXOffset[1] > -(8) * Speed)
								{
									m_tailXOffset[1] -= 2;
								}
								else if (m_tailXOffset[1] < -(8) * Speed)
								{
									m_tailXOffset[1] += 2;
								}
								
								if (m_tailXOffset[2] > -(12) * Speed)
								{
									m_tailXOffset[2] -= 3;
								}
								else if (m_tailXOffset[2] < -(12) * Speed)
								{
									m_tailXOffset[2] += 3;
								}

								if (m_tailXOffset[3] > -(16) * Speed)
								{
									m_tailXOffset[3] -= 4;
								}
								else if (m_tailXOffset[3] < -(16) * Speed)
								{
									m_tailXOffset[3] += 4;
								}
							}
							
							// Adjust Tail Sections based on the Animation Offsets, Causing the Snake Movement
							m_tailPosX[0] += m_tailXOffset[0];
							m_tailPosX[1] += m_tailXOffset[1];
							m_tailPosX[2] += m_tailXOffset[2];
							m_tailPosX[3] += m_tailXOffset[3];
							
							// Re-calc Y positions
							m_tailPosY[0] = pos.y + m_imgEnemy.Height + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL0).Height / 2;
							// Y positions are rebuilt from the current body position using the
							// same stacking rule as in Init.
							m_tailPosY[1] = m_tailPosY[0] + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL0).Height / 2 + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL1).Height / 2; 
							m_tailPosY[2] = m_tailPosY[1] + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL1).Height / 2 + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL2).Height / 2;
							m_tailPosY[3] = m_tailPosY[2] + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL2).Height / 2 + DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL3).Height / 2;
							
							// Image id for each tail segment, in the same order as the tail
							// arrays.
							int[] watcherTailImages = new int[]{SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL0, SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL1, SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL2, SPDefines_Fields.IMG_PROJECTILE_WATCHER_TAIL3};
							
							// Create Projectiles
							if (m_watcherTail == null)
							{
								// The four tail projectiles are created once and registered with
								// the game state. After that they are only moved, centred on their
								// tail points.
								m_watcherTail = new Projectile[4];
							}

							int cc;
							for (cc = 0; cc < 4; cc++)
							{
								// Create
								if (m_watcherTail[cc] == null)
								{
									m_watcherTail[cc] = new Projectile(m_tailPosX[cc] - DashResourceProvider.getImage(watcherTailImages[cc]).Width / 2,m_tailPosY[cc] - DashResourceProvider.getImage(watcherTailImages[cc]).Height / 2, 100,true,0,0,true,false,facingRight,-1,false,0,watcherTailImages[cc],0,false,0, m_maingameState, -1, false);
									m_maingameState.addProjectile(m_watcherTail[cc]);
								}
								// Move
								else
								{
									m_watcherTail[cc].setPos(m_tailPosX[cc] - DashResourceProvider.getImage(watcherTailImages[cc]).Width / 2, m_tailPosY[cc] - DashResourceProvider.getImage(watcherTailImages[cc]).Height / 2);
								}
							}
							
							break;
						
						case 5:
							if (facingRight)
							{
								// Type 5 ramps velX up by 1 per tick to TILE_SIZE/3, then back
								// down to 0, then repeats. With 16-pixel tiles it runs 0 to 5 and
								// back. The mirrored branch below does the same with negative
								// speeds.
								if (m_Bool && velX < (TILE_SIZE) / 3)
								{
									velX += 1;
								}
								if (!m_Bool && velX > 0)
								{
									velX -= 1;
								}
									
								if (velX >= (TILE_SIZE) / 3)
								{
									m_Bool = false;
								}
								if (velX <= 0)
								{
									m_Bool = true;
								}
									
								
							}
							else
							{
								if (m_Bool && velX > -(TILE_SIZE) / 3)
								{
									velX -= 1;
								}
								if (!m_Bool && velX < 0)
								{
									velX += 1;
								}
									
								if (velX <= -(TILE_SIZE) / 3)
								{
									m_Bool = false;
								}
								if (velX >= 0)
								{
									m_Bool = true;
								}
							}
							break;
						case 25:
							// Type 25 reassigns velX to TILE_SIZE/8 in the facing direction on
							// alternate ticks.
							if (m_Bool2)
							{
								if (facingRight)
								{
									velX = TILE_SIZE / 8;
								}
								else
								{
									velX = -TILE_SIZE / 8;
								}
								m_Bool2 = false;
							}
							else
							{
								m_Bool2 = true;
							}
								
							if (System.Math.Abs(cx_player - cx) < (TILE_SIZE) * 8 && System.Math.Abs(m_player.getPos().y - (pos.y)) < (TILE_SIZE) * 3)
							{
								if ((cx_player > cx && facingRight) || (cx_player < cx && !facingRight))
								{
									if (DashResourceProvider.getRand(0, 20) == 0)
									{
										// Starting an attack moves the patrol origin to the
										// current spot, so the 10-tile turn-around range below is
										// measured from where it last attacked.
										startPos.x = pos.x;
										gotoState(ENA_ATTACK);
									}
								}
							}
								
							if (facingRight)
							{
								if ((pos.x - startPos.x) > (TILE_SIZE) * 10)
								{
									facingRight = false;
									velX = -TILE_SIZE / 8;
								}
							}
							else
							{
								if ((startPos.x - pos.x) > (TILE_SIZE) * 10)
								{
									facingRight = true;
									velX = TILE_SIZE / 8;
								}
							}
							break;
						
						case 9:
							// Type 9 toggles between standing and TILE_SIZE/8 each tick. It
							// attacks whenever getRand(0, 40) returns 20.
							if (velX == 0)
							{
								if (facingRight)
								{
									velX = TILE_SIZE / 8;
								}
								else
								{
									velX = -TILE_SIZE / 8;
								}
							}
							else
							{
								velX = 0;
							}

							if (DashResourceProvider.getRand(0, 40) == 20)
							{
								velX = 0;
								m_animSpeed = 200;
								gotoState(ENA_ATTACK);
							}
							
							break;
						case 11:
							// Face Player
							if (m_player.getPos().x > pos.x)
							{
								// Type 11 faces the player by left edges. Every patrol tick it
								// launches one of four hops and goes straight into attack, which
								// ends on landing.
								facingRight = true;
							}
							else
							{
								facingRight = false;
							}
							
							//action
							int variations = DashResourceProvider.getRand(0, 3);
							// The four hops differ in height and reach. Case 3 jumps straight up
							// with no horizontal speed.
							switch (variations)
							{
								case 0:
									velY = -TILE_SIZE / 4;
									velX = facingRight?TILE_SIZE / 16 : -(TILE_SIZE / 16);
									onGround = false;
									gotoState(ENA_ATTACK);
									break;
								case 1:
									velY = -TILE_SIZE / 2;
									velX = facingRight?TILE_SIZE / 12 : -(TILE_SIZE / 12);
									onGround = false;
									gotoState(ENA_ATTACK);
									break;
								case 2:
									velY = -TILE_SIZE;
									velX = facingRight?TILE_SIZE / 8 : -(TILE_SIZE / 8);
									onGround = false;
									gotoState(ENA_ATTACK);
									break;
								case 3:
									velY = -TILE_SIZE / 2;
									velX = 0;
									onGround = false;
									gotoState(ENA_ATTACK);
									break;
							}
							break;
						
						case 13:
							
							// Type 13 homes on the player's centre at TILE_SIZE/8 per axis. It
							// stops on an axis once within TILE_SIZE/4, which keeps it from
							// overshooting back and forth.
							if (m_player.getPos().x + m_player.getPos().dx / 2 > pos.x + pos.dx / 2)
							{
								velX = TILE_SIZE / 8;
								facingRight = true;
							}
							else
							{
								velX = -(TILE_SIZE / 8);
								facingRight = false;
							}

							// Prevents Bat from continually going in one direction
							if (System.Math.Abs((pos.x + pos.dx / 2) - (m_player.getPos().x + m_player.getPos().dx / 2)) < TILE_SIZE / 4)
							{
								velX = 0;
							}

							if (m_player.getPos().y + m_player.getPos().dy / 2 > pos.y + pos.dy / 2)
							{
								velY = TILE_SIZE / 8;
							}
							else
							{
								velY = -TILE_SIZE / 8;
							}
							
							// Prevents Bat from continually going in one direction
							if (System.Math.Abs((pos.y + pos.dy / 2) - (m_player.getPos().y + m_player.getPos().dy / 2)) < TILE_SIZE / 4)
							{
								velY = 0;
							}
							
							break;
						case 15:
						case 18:
							
							// Types 15 and 18 compare vertical centres. Their facing, just below,
							// uses the player's centre against this enemy's left edge.
							int yPos = pos.y + pos.dy / 2;
							int PlayeryPos = m_player.getPos().y + m_player.getPos().dy / 2;
							
							if (cx_player > pos.x)
							{
								facingRight = true;
							}
							else
							{
								facingRight = false;
							}
							
							// Prevents Bat from continually going in one direction
							if (facingRight && System.Math.Abs(cx_player - cx) < (TILE_SIZE) * 4)
							{
								// Facing the player, velX drifts by TILE_SIZE/8 per tick, away
								// when closer than 4 tiles and toward when further. It is clamped
								// to ±TILE_SIZE/2, so the enemy hovers about 4 tiles off.
								velX -= TILE_SIZE / 8;
								if (velX < -(TILE_SIZE) / 2)
								{
									velX = -(TILE_SIZE) / 2;
								}
							}
							else if (facingRight && System.Math.Abs(cx_player - cx) > (TILE_SIZE) * 4)
							{
								velX += TILE_SIZE / 8;
								if (velX > (TILE_SIZE) / 2)
								{
									velX = (TILE_SIZE) / 2;
								}
							}
							else if (!facingRight && System.Math.Abs(cx - cx_player) < (TILE_SIZE) * 4)
							{
								velX += TILE_SIZE / 8;
								if (velX > (TILE_SIZE) / 2)
								{
									velX = (TILE_SIZE) / 2;
								}
							}
							else if (!facingRight && System.Math.Abs(cx - cx_player) > (TILE_SIZE) * 4)
							{
								velX -= TILE_SIZE / 8;
								if (velX < -(TILE_SIZE) / 2)
								{
									velX = -(TILE_SIZE) / 2;
								}
							}
							else
							{
								velX = 0;
							}
							
							// Vertically it settles about 2 tiles above the player's centre, with
							// the same step and clamp.
							if (PlayeryPos - yPos < (TILE_SIZE) * 2)
							{
								velY -= TILE_SIZE / 8;
								if (velY < -(TILE_SIZE) / 2)
								{
									velY = -(TILE_SIZE) / 2;
								}
							}
							else if (PlayeryPos - yPos > (TILE_SIZE) * 2)
							{
								velY += TILE_SIZE / 8;
								if (velY > (TILE_SIZE) / 2)
								{
									velY = (TILE_SIZE) / 2;
								}
							}
							else
							{
								velY = 0;
							}
							
							// Gotta Wait
							if (DashResourceProvider.getRand(0, 30) == 20 && (DashResourceProvider.getTime(1) - m_Timer > 1500))
							{
								// The projectile is thrown at the start of the attack, not at a
								// particular frame. The attack then lasts one frame interval.
								velX = velY = 0;
								throwProjectile();
								gotoState(ENA_ATTACK);
							}
							break;
						case 19:
							// Type 19 chases the player vertically at TILE_SIZE/4 only while
							// facing the player. It stops within TILE_SIZE/4 of the player's
							// centre.
							if ((cx_player > cx && facingRight) || (cx > cx_player && !facingRight))
							{
								if (m_player.getPos().y + m_player.getPos().dy / 2 > pos.y + pos.dy / 2)
								{
									velY = TILE_SIZE / 4;
								}
								else
								{
									velY = -TILE_SIZE / 4;
								}
							}
							
							if (System.Math.Abs((pos.y + pos.dy / 2) - (m_player.getPos().y + m_player.getPos().dy / 2)) < TILE_SIZE / 4)
							{
								velY = 0;
							}
							break;
					}
					break;
				
				case ENA_ATTACK:
					// Determine if enemy returns to Patrol State
					bool endAttackState = false;
					// NewFrame marks a tick on which m_Anim advanced. endAttackState marks that
					// the attack frames have run out and m_Anim has been rewound.
					bool NewFrame = false;
					
					// Cycle Frames
					if (tDelta > m_animSpeed)
					{
						// Same x-sum stepping as patrol. Each type below decides whether running
						// out of frames ends the attack.
						m_tAnimStart = DashResourceProvider.getTime(1);
						m_Anim++;
						NewFrame = true;
						int c;
						int x = 0;
						for (c = 0; c <= m_AnimState; c++)
						{
							x += m_numAnims[c];
						}
						if (m_Anim >= x)
						{
							m_Anim = (sbyte)(x - m_numAnims[m_AnimState]); endAttackState = true;
						}
					}
					
					switch (m_enemyType)
					{
						case 0:
						case 1:
							if (endAttackState)
							{
								// Types 0/1 fire once their attack frames finish and record the
								// time for the 800 cooldown.
								throwProjectile();
								m_Timer = DashResourceProvider.getTime(1);
								gotoState(ENA_PATROL);
							}
							break;
						
						case 22:
							
							// Type 22's attack frames are 2 and 3. It throws once on frame 3, and
							// m_Bool prevents a repeat on later ticks of the same frame.
							if (m_Anim == 3 && !m_Bool)
							{
								throwProjectile();
								m_Bool = true;
							}

							if (endAttackState)
							{
								gotoState(ENA_PATROL);
								m_tAnimStart = DashResourceProvider.getTime(1);
								m_Bool = false;
								m_Timer = DashResourceProvider.getTime(1);
							}
							break;
						
						case 25:
							// Stop Watcher Tail
							if (NewFrame && m_watcherTail != null)
							{
								// At each frame change, slots 0 and 1 are killed and cleared. The
								// case for the current frame below then creates a fresh hitbox, so
								// each one lives only for its own frame.
								int c;
								for (c = 0;c<2;c++)
								{
									if (m_watcherTail[c] != null)
									{
										m_watcherTail[c].kill();
										m_watcherTail[c] = null;
									}
								}
							}
							
							velX = 0;
							// Frame 5 is type 25's last attack frame, and a projectile is thrown
							// once on it.
							if (m_Anim == 5 && !m_Bool)
							{
								throwProjectile();
								m_Bool = true;
							}
							
							if (endAttackState)
							{
								gotoState(ENA_PATROL);
								m_tAnimStart = DashResourceProvider.getTime(1);
								m_Bool = false;
							}
							else
							{
								// Create Axes that collidwith projectile, collision box smaller than main enemy
								int[] offsetAxeX = new int[2];
								// Hitbox offsets are halved for tiles that are not 16 pixels. When
								// facing left, they are mirrored across the body using the hitbox
								// image width.
								int[] offsetAxeY = new int[2];
								if (TILE_SIZE == 16)
								{
									offsetAxeX[0] = -12;
									offsetAxeX[1] = 16;
									offsetAxeY[0] = -12;
									offsetAxeY[1] = -16;
								}
								else
								{
									offsetAxeX[0] = -6;
									offsetAxeX[1] = 8;
									offsetAxeY[0] = -6;
									offsetAxeY[1] = -8;
								}
								
								// Frames 3 and 4 each get their own hitbox projectile, which
								// carries m_damage, in slot 0 or 1.
								int c = m_Anim;
								switch (c)
								{
									case 3:
										if (m_watcherTail == null)
										{
											m_watcherTail = new Projectile[2];
										}
										
										if (m_watcherTail[0] != null)
										{
											m_watcherTail[0].setPos(pos.x + (facingRight ? offsetAxeX[0] : pos.dx - offsetAxeX[0] - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_AXEARMOR0).Width), pos.y + offsetAxeY[0]);
										}
										else
										{
											m_watcherTail[0] = new Projectile(pos.x + (facingRight ? offsetAxeX[0] : pos.dx - offsetAxeX[0] - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_AXEARMOR0).Width), pos.y + offsetAxeY[0],150,true,0,0,true,false,facingRight,-1,false,0,SPDefines_Fields.IMG_PROJECTILE_AXEARMOR0,0,false, m_damage, m_maingameState, 0, false);
											m_maingameState.addProjectile(m_watcherTail[0]);
										}
										break;
									case 4:
										if (m_watcherTail == null)
										{
											m_watcherTail = new Projectile[2];
										}
										
										if (m_watcherTail[1] != null)
										{
											m_watcherTail[1].setPos(pos.x + (facingRight ? offsetAxeX[1] : pos.dx - offsetAxeX[1] - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_AXEARMOR1).Width), pos.y + offsetAxeY[1]);
										}
										else
										{
											m_watcherTail[1] = new Projectile(pos.x + (facingRight ? offsetAxeX[1] : pos.dx - offsetAxeX[1] - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_AXEARMOR1).Width), pos.y + offsetAxeY[1],150,true,0,0,true,false,facingRight,-1,false,0,SPDefines_Fields.IMG_PROJECTILE_AXEARMOR1,0,false, m_damage, m_maingameState, 0, false);
											m_maingameState.addProjectile(m_watcherTail[1]);
										}
										break;
								}
							}
							
							break;
						
						case 27:
							// Set Horizontal Movement for Attack
							if (m_Anim == 2)
							{
								// Type 27's attack frames are 2 and 3. It stands on frame 2 and
								// lunges at TILE_SIZE/2 otherwise.
								velX = 0;
							}
							else
							{
								velX = facingRight?TILE_SIZE / 2 : -TILE_SIZE / 2;
							}
							
							// Stop Watcher Tail
							if (NewFrame && m_watcherTail != null)
							{
								// Slot 0 is cleared at each frame change and rebuilt below while
								// frame 3 is showing.
								if (m_watcherTail[0] != null)
								{
									m_watcherTail[0].kill();
									m_watcherTail[0] = null;
								}
							}
							
							if (endAttackState)
							{
								m_animSpeed = 100;
								m_Timer = DashResourceProvider.getTime(1);
								gotoState(ENA_PATROL);
							}
							else
							{
								// Position of the lunge hitbox relative to the body. The values
								// are halved for tiles that are not 16 pixels.
								int damageOffsetY;
								int damageOffsetX;
								if (TILE_SIZE == 16)
								{
									damageOffsetX = 80;
									damageOffsetY = 54;
								}
								else
								{
									damageOffsetX = 40;
									damageOffsetY = 27;
								}
								
								int c = m_Anim;
								switch (c)
								{
									case 3:
										if (m_watcherTail == null)
										{
											m_watcherTail = new Projectile[1];
										}
										
										if (m_watcherTail[0] != null)
										{
											m_watcherTail[0].setPos(pos.x + (facingRight ? damageOffsetX : pos.dx - damageOffsetX - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_MINOTAURAXE).Width), pos.y + damageOffsetY);
										}
										else
										{
											m_watcherTail[0] = new Projectile(pos.x + (facingRight ? damageOffsetX : pos.dx - damageOffsetX - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_MINOTAURAXE).Width), pos.y + damageOffsetY,150,true,0,0,true,false,facingRight,-1,false,0,SPDefines_Fields.IMG_PROJECTILE_MINOTAURAXE,0,false, m_damage, m_maingameState, 0, false);
											m_maingameState.addProjectile(m_watcherTail[0]);
										}
										break;
								}
								
							}
							break;
						
						case 9:
							// When the attack ends, gotoState moves m_Anim back to patrol frame 0
							// before the frame 4 check below.
							if (endAttackState)
							{
								m_animSpeed = 200;
								gotoState(ENA_PATROL);
							}
							
							int offsetX;
							int offsetY;
							
							if (TILE_SIZE == 16)
							{
								offsetX = 38;
								offsetY = 40;
							}
							else
							{
								offsetX = 19;
								offsetY = 20;
							}
							
							// Type 9's attack frames are 2 to 4. On every tick while frame 4 is
							// showing, a projectile is created at the blade offset.
							int frame = m_Anim;
							if (frame == 4)
							{
								Projectile arrow = new Projectile(pos.x + (facingRight ? offsetX : pos.dx - offsetX) - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_GIANTARMORSWORD0).Width, pos.y + offsetY,150,true,0,0,true,false,facingRight,1,false,0,SPDefines_Fields.IMG_PROJECTILE_GIANTARMORSWORD0,0,false, m_damage, m_maingameState, 0, false);
								m_maingameState.addProjectile(arrow);
							}

							break;
						
						case 11:
							// Type 11's attack lasts for the whole hop and ends on landing, with
							// horizontal speed cleared.
							if (onGround)
							{
								velX = 0;
								gotoState(ENA_PATROL);
							}
							break;
						
						case 15:
						case 18:
							// Go Back to Patrol After End
							if (tDelta > m_animSpeed)
							{
								// Types 15 and 18 return to patrol once one frame interval has
								// passed since the attack began, and restart the 1500 cooldown.
								gotoState(ENA_PATROL);
								m_Timer = DashResourceProvider.getTime(1);
							}
							break;
					}
					break;
					
				case ENA_DEATH:
					// Cycle Frames
					if (tDelta > m_animSpeed)
					{
						// Death frames play once. When they run out, m_dead is set and m_Anim
						// stays on the last death frame, x-1.
						m_tAnimStart = DashResourceProvider.getTime(1);
						m_Anim++;
						int c;
						int x = 0;
						for (c = 0; c <= m_AnimState; c++)
						{
							x += m_numAnims[c];
						}
						if (m_Anim >= x)
						{
							m_dead = true;
							m_Anim = (sbyte)(x - 1);
						}
					}
					
					switch (m_enemyType)
					{
						// Types 15 and 18 speed up their fall by 1 per tick. Types 0/1 sink at a
						// constant speed of 1.
						case 15:
						case 18:
							// Fall to the ground
							velY += 1;
							break;
						//monsters who fall downwards when killed
						case 0:
						case 1:
							velY = 1;
							break;
					}
					break;
			}
		}
		
		public override void draw(GraphicsEngine g, int offsetX, int offsetY)
		{
			// Skips alternate draw calls while m_blinkTimer is set, starting with the call right
			// after the hit, because m_blinkOn starts false.
			bool draw = true;
			
			// Flicker the character if being hit
			if (m_blinkTimer > 0)
			{
				if (!m_blinkOn)
				{
					draw = false;
				}

				m_blinkOn = !m_blinkOn;
				
				// Ending the flicker after 200 also re-enables damage in hit, so this timeout is
				// the enemy's invulnerability window.
				if (DashResourceProvider.getTime(1) - m_blinkTimer > 200)
				{
					m_blinkTimer = -1;
				}
			}
			
			// Frames are drawn flipped when facing left, so the images face right.
			if (draw)
			{
				if (facingRight)
				{
					m_imgEnemy.draw(g, offsetX + pos.x, offsetY + pos.y, m_Anim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
				}
				else
				{
					m_imgEnemy.drawFlipped(g, offsetX + pos.x, offsetY + pos.y, m_Anim, GraphicsEngine.LEFT | GraphicsEngine.TOP);
				}
			}
		}
		
		public override void eventHitGround()
		{
			// Types 0/1 reset to their normal walking speed on landing, which undoes the doubled
			// speed set when they jumped.
			onGround = true;
			switch (m_enemyType)
			{
				case 0:
				case 1:
					if (facingRight)
					{
						velX = TILE_SIZE / 5;
					}
					else
					{
						velX = -TILE_SIZE / 5;
					}
					break;
			}
		}
		
		public override void eventHitWall()
		{
			// Listed types reverse direction and speed when they hit a wall. The others keep their
			// velocity.
			switch (m_enemyType)
			{
				case 0:
				case 1:
				case 5:
				case 9:
					facingRight = !facingRight;
					velX *= -1;
					break;
				
				case 25:
				case 26:
				case 27:
				case 28:
					facingRight = !facingRight;
					velX *= -1;
					break;
			}
			
		}
		
		public override void  eventCanUseStairs(bool yesorno, AEERect stairBottom, int dir)
		{
		}
		
		public override void  eventCanContinueClimbing(bool yesorno, AEERect stairBottom, int dir)
		{
		}
		
		// Throw a Hooter
		public virtual void  throwProjectile()
		{
			// Creates the projectile chosen by m_projType at the front edge, facing right at
			// pos.x+pos.dx and facing left one image width to the left of pos.x, roughly at
			// mid-height. Any other m_projType creates nothing.
			Projectile shot = null;
			switch (m_projType)
			{
				case 0:
					// Create a FireBall
					shot = new Projectile(facingRight?pos.x + pos.dx : pos.x - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Width,pos.y + pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_FIREBALL).Height,100,true,TILE_SIZE / 3,0,true,false,facingRight,2000,true,0x00FF0000, SPDefines_Fields.IMG_MAGIC_FIREBALL,0,false, 5, m_maingameState, 0, false);
					break;
				case 1:
					// Create an Ice Bolt
					shot = new Projectile(facingRight?pos.x + pos.dx : pos.x - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_ICEBOLT).Width, pos.y + pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_MAGIC_ICEBOLT).Height, 100, true, TILE_SIZE / 3, 0, true, false, facingRight, 2000, true, 0x0000FFCD, SPDefines_Fields.IMG_MAGIC_ICEBOLT, 0, false, 8, m_maingameState, 0, false);
					break;
				case 2:
					// Create a Bone
					shot = new Projectile(facingRight?pos.x + pos.dx : pos.x - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_BONE).Width,pos.y + pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_BONE).Height,100,true,TILE_SIZE / 3 + 1,- TILE_SIZE,false,false,facingRight,1500,true,0x0000FFCD, SPDefines_Fields.IMG_PROJECTILE_BONE,0,false, 12, m_maingameState, 0, false);
					break;
				case 3:
					// Create a Feather
					shot = new Projectile(facingRight?pos.x + pos.dx : pos.x - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_FEATHER).Width,pos.y + pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_FEATHER).Height,100,true,TILE_SIZE / 4,TILE_SIZE / 4,true,false,facingRight,2000,false, 0, SPDefines_Fields.IMG_PROJECTILE_FEATHER,0,false, 8, m_maingameState, 0, false);
					break;
				case 6:
					// Create an Arrow
					shot = new Projectile(facingRight?pos.x + pos.dx : pos.x - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_ARROW).Width,pos.y + pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_ARROW).Height - TILE_SIZE / 2,100,true,TILE_SIZE / 2,0,true,false,facingRight,2000,false, 0, SPDefines_Fields.IMG_PROJECTILE_ARROW,0,false, m_damage, m_maingameState, 0, true);
					break;
				case 7:
					// Create an Axe
					shot = new Projectile(facingRight?pos.x + pos.dx : pos.x - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_AXEARMOR).Width,pos.y + pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_AXEARMOR).Height,50,true,TILE_SIZE / 2,0,true,false,facingRight,5000,false, 0, SPDefines_Fields.IMG_PROJECTILE_AXEARMOR,5,false, 20, m_maingameState, 0, true);
					break;
			}
			
			// Only a created projectile is registered, so an unmatched projectile type is a no-op.
			if (shot != null)
				m_maingameState.addProjectile(shot);
		}
		
		public virtual bool isDead()
		{
			return m_dead;
		}
		
		public virtual void  setDead()
		{
			m_dead = true;
		}
		
		/// <summary>
		/// Applies a hit to this enemy: armor cut, a random spread of about ±5%, damage numbers,
		/// and on death the drop, rewards and death animation.
		/// </summary>
		public virtual void  hit(int damage)
		{
			
			// Type 9 is immune while patrolling and only shows "BLOCK", rate-limited by
			// m_blockTimer.
			if (m_AnimState == ENA_PATROL && m_enemyType == 9)
			{
				// Show that player cannot penetrate armor
				if (DashResourceProvider.getTime(1) - m_blockTimer > 500)
				{
					m_maingameState.ParticleSystem.createDamageNumbers(pos.x + pos.dx / 2, pos.y + pos.dy / 2, "BLOCK");
					m_blockTimer = DashResourceProvider.getTime(1);
				}
				return ;
			}
			
			// Damage is applied only outside the flicker window and never during death.
			if (m_blinkTimer < 0 && m_AnimState != ENA_DEATH)
			{
				m_blinkTimer = DashResourceProvider.getTime(1);
				// Damage Victim
				int dmg = damage;
				

				// Armor Reduction
				int reduction = dmg * m_damageReduction / 100;
				// For example, 40 damage against 10% armor loses 4, leaving 36. A getRand value of
				// 103 then gives 36·103/100 = 37.
				dmg -= reduction;

				// avoid healing if player lacks stats
				if (dmg < 1)
				{
					dmg = 1;
				}
				
				// Rand 5
				int rand = DashResourceProvider.getRand(95, 105);
				// The result is floored at 1, so every accepted hit does some damage.
				dmg = System.Math.Max(1, dmg * rand / 100);
				
				m_health -= dmg;
				m_maingameState.ParticleSystem.createDamageNumbers(pos.x + pos.dx / 2, pos.y + pos.dy / 2, System.Convert.ToString(dmg));
			}
			

			// Checked even when this hit was ignored, so health already at 0 or below still
			// triggers death. The ENA_DEATH guard pays the rewards only once.
			if (m_health <= 0)
			{
				if (m_AnimState != ENA_DEATH)
				{
					// Play any Final Hit Animations
					switch (m_enemyType)
					{
						// Final hit effects depend on the type. Types 8, 25, 27 and 28 kill any
						// projectiles they own so those are not left in the world.
						case 5:
							m_maingameState.ParticleSystem.createBloodSplatter(pos.x + pos.dx / 2, pos.y);
							break;
						case 8:
							velY = - 2;
							int c;
							for (c = 0;c<4; c++)
							{
								if (m_watcherTail != null && m_watcherTail[c] != null)
								{
									m_watcherTail[c].kill();
								}
							}
							break;
						case 25:
						case 27:
						case 28:
							if (m_watcherTail != null)
							{
								int cc;
								for (cc = 0; cc < m_watcherTail.Length; cc++)
								{
									if (m_watcherTail[cc] != null)
										m_watcherTail[cc].kill();
								}
							}
							break;
					}
					
					// Horizontal motion stops and the flicker is cancelled, so the death frames
					// draw steadily.
					velX = 0;
					
					m_blinkTimer = -1;
					
					// The drop is placed at the enemy's top-left corner and added to the world's
					// power-up list.
					EntityContainer newPowerUp = new EntityContainer(EntityContainer.KIND_POWERUP, m_maingameState.getDrop(m_dropType), SPDefines_Fields.IMG_ENT_POWERUPS);
					
					newPowerUp.pos.x = pos.x;
					newPowerUp.pos.y = pos.y;
					
					m_maingameState.m_world.m_powerUps.Add(newPowerUp);
					
					playerStats stats = m_maingameState.m_handler.m_savedGame.ps;
					
					// XP and points are added directly to the saved game's player stats.
					stats.currXP += m_xpAward;
					
					// Reward Player with some Cash
					stats.points += m_pointAward;
					
					gotoState(ENA_DEATH);
					DashResourceProvider.playSound(SPDefines_Fields.SE_6, 1, true);
				}
			}
		}
		
		/// <summary>
		/// Enters a state at its first frame in the strip. For counts 0,2,2,2, ENA_ATTACK starts at
		/// frame 0+2 = 2.
		/// </summary>
		public virtual void  gotoState(int state)
		{
			int frame = 0;
			int c;
			
			for (c = 0;c <= state - 1; c++)
			{
				// Sum of the frame counts of every state before the target one.
				frame += m_numAnims[c];
			}
			
			// Restarting the frame clock gives the new state's first frame a full m_animSpeed
			// before it advances.
			m_AnimState = state;
			m_Anim = (sbyte)frame;
			m_tAnimStart = DashResourceProvider.getTime(1);
		}
		
		public virtual bool hasSpawned()
		{
			return m_hasSpawned;
		}
		
		public virtual bool collideWithWorld()
		{
			return m_collideWithWorld;
		}
		
		public virtual void setUntouchable()
		{
			m_ghost = true;
		}
		
		public virtual int Type
		{
			get
			{
                return m_enemyType;
			}
			
		}
		
		public virtual bool Ghost
		{
			get
			{
				return m_ghost;
			}
			
		}
		
		public virtual int Health
		{
			get
			{
				return m_health;
			}
			
			set
			{
				m_health = value;
			}
			
		}
		
		public virtual string Name
		{
			get
			{
				return m_name;
			}
			
		}
		
		public virtual int Damage
		{
			get
			{
				return m_damage;
			}
			
		}

		public virtual AEERect AttackArea
		{
			get
			{
				return new AEERect();
			}
			
		}
		
		public virtual bool DeathAnimation
		{
			get
			{
				return m_AnimState == ENA_DEATH;
			}
			
		}
		
		public virtual bool Spawned
		{
			set
			{
				this.m_hasSpawned = value;
			}
			
		}
	}
}
