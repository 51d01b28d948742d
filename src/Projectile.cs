/*
 * Moves and animates one timed projectile in the side-scrolling world and spawns others through
 * the owning gs_SideScrolling state. The constructor sets the start position, a velocity mirrored
 * by facing, and the sprite size. Update first ends the projectile once its active time has
 * passed, then advances animation frames on their own interval, then applies the movement rule
 * selected by m_pattern to velocity or position. Pattern 6 keeps a separate circular offset that
 * getPos and draw add to pos. Pattern 8 spawns a mirrored pattern 9 partner, and pattern 7 bursts
 * into many short-lived projectiles when eventHitGround fires.
 */
namespace Castlevania_OoS 
{
    using System;

    public class Projectile : SideScrollingWorldObj, SPDefines, Game_Defines
    {
        /// <summary>
        /// True once the lifetime has run out in Update or kill has been called.
        /// </summary>
        public virtual bool Done
        {
            get
            {
                return !m_active;
            }

        }
        public virtual int X
        {
            get
            {
                return pos.x;
            }

        }
        public virtual int Y
        {
            get
            {
                return pos.y;
            }

        }
        public virtual int W
        {
            get
            {
                return pos.dx;
            }

        }
        public virtual int TailColor
        {
            get
            {
                return m_tailColor;
            }

        }
        public virtual int Damage
        {
            get
            {
                return m_damage;
            }

        }
        /// <summary>
        /// With a positive m_ghostTime this is true only inside that window from m_startTime; -1
        /// makes it always true, and 0 always false. Example: start 1000, ghost 500, now 1300 gives
        /// 300 &lt; 500, so true.
        /// </summary>
        public virtual bool GhostTime
        {
            get
            {
                return (m_ghostTime > 0 && DashResourceProvider.getTime(1) - m_startTime < m_ghostTime) || m_ghostTime == -1;
            }

        }
        public virtual bool Breakable
        {
            get
            {
                return m_breakable;
            }

        }
        
        /// <summary>
        /// Added to or subtracted from the spin index in m_spinPos.dx on every Update for pattern
        /// 6.
        /// </summary>
        public const  int SPINNING_SPEED = 40;
        
        public bool m_fromPlayer;
        
        /// <summary>
        /// Owner used to add spawned projectiles and to count the world's current projectiles.
        /// </summary>
        protected internal gs_SideScrolling m_maingameState;
        
        protected internal long m_animSpeed;
        
        protected internal long m_lastAnimTime;
        
        protected internal int m_animFrame;
        
        protected internal int m_numFrames;
        
        protected internal bool m_loopingAnim;
        
        protected internal int m_activeTime;
        
        protected internal long m_startTime;
        
        protected internal int m_ghostTime;
        
        protected internal bool m_active;
        
        /// <summary>
        /// Height of the level tile image; the pattern steps, the spin radius and the start offsets
        /// are all scaled from it.
        /// </summary>
        protected internal int TILE_SIZE;
        
        protected internal int SPINNING_RADIUS;
        
        protected internal bool m_hasTail;
        
        protected internal int m_tailColor;
        
        public int m_pattern;
        
        /// <summary>
        /// Bob direction for pattern 1; patterns 8 and 9 reuse it as their sideways direction.
        /// </summary>
        protected internal bool m_sinWaveUp;
        
        protected internal int m_sinStartY;
        
        protected internal bool m_collideWithWorld;
        
        protected internal int m_damage;
        
        protected internal DashImage m_imgSprite;
        
        /// <summary>
        /// Pattern 6 only: dx holds the spin index, while x and y hold the offset from pos read
        /// from sinTable (x at the index plus 64, y at the index itself), scaled by SPINNING_RADIUS
        /// / 256.
        /// </summary>
        protected internal AEERect m_spinPos;
        
        /// <summary>
        /// Net sideways shift built up by patterns 8 and 9, compared against two thirds of a tile.
        /// </summary>
        protected internal int modX;
        
        protected internal bool m_breakable;
        
        ~ Projectile()
        {
            if (m_imgSprite != null)
            {
                m_imgSprite = null;
            }
            m_maingameState = null;
        }
        
        /// <summary>
        /// xVel is a magnitude that is negated when facing left. constantVel sets ignoreGravity,
        /// and activeTime or ghostTime of -1 means no limit. Size and frame count come from the
        /// sprite image for resID.
        /// </summary>
        public  Projectile(int xpos, int ypos, int animSpeed, bool loopingAnim, int xVel, int yVel, bool constantVel, bool fromPlayer, bool facingR, int activeTime, bool tail, int tailColor, int resID
        , int pattern, bool worldCollision, int damage, gs_SideScrolling gs_sidescrolling, int ghostTime, bool breakable)
        {
            
            pos.x = xpos;
            pos.y = m_sinStartY = ypos;
            m_animSpeed = animSpeed;
            m_loopingAnim = loopingAnim;
            if (facingR)
            {
                velX = xVel;
            }
            else
            {
                velX = - xVel;
            }
            velY = yVel;
            ignoreGravity = constantVel;
            m_fromPlayer = fromPlayer;
            facingRight = facingR;
            m_startTime = DashResourceProvider.getTime(1);
            m_lastAnimTime = m_startTime;
            m_active = true;
            m_activeTime = activeTime;
            m_ghostTime = ghostTime;
            m_hasTail = tail;
            m_tailColor = tailColor;
            m_maingameState = gs_sidescrolling;
            m_pattern = pattern;
            m_sinWaveUp = true;
            m_collideWithWorld = worldCollision;
            m_damage = damage;
            m_imgSprite = DashResourceProvider.getImage(resID);
            pos.dx = m_imgSprite.Width;
            pos.dy = m_imgSprite.Height;
            m_numFrames = m_imgSprite.NumFrames;
            // This tile height also becomes the spin radius.
            TILE_SIZE = DashResourceProvider.getImage(SPDefines_Fields.IMG_LEVEL_01).Height;
            SPINNING_RADIUS = TILE_SIZE;
            modX = 0;
            m_breakable = breakable;
            // Pattern 6 starts at index 64 and computes its offset at once, so the first draw is
            // already off-centre; pos is raised by one tile.
            if (m_pattern == 6)
            {
                m_spinPos = new AEERect();
                m_spinPos.dx = 64;
                m_spinPos.dy = 0;
                m_spinPos.x = Game_Defines_Fields.sinTable[(m_spinPos.dx + 64) % 256] * SPINNING_RADIUS / 256;
                m_spinPos.y = Game_Defines_Fields.sinTable[m_spinPos.dx % 256] * SPINNING_RADIUS / 256;
                pos.y -= TILE_SIZE;
            }
            if (m_pattern == 10)
            {
                pos.y -= TILE_SIZE;
            }
            // The partner is built with pattern 9, yVel + 2, ghost time 0 and not breakable. Since
            // only pattern 8 spawns a partner, construction does not recurse.
            if (m_pattern == 8)
            {
                m_maingameState.addProjectile(new Projectile(xpos, ypos, animSpeed, loopingAnim, xVel, yVel + 2, constantVel, fromPlayer, facingR, activeTime, tail, tailColor, resID, 9,
                worldCollision, damage, gs_sidescrolling, 0, false));
            }
        }
        
        public override void  Update()
        {
            long timeNow = DashResourceProvider.getTime(1);
            // Expiry check. Example: start 1000, activeTime 500, now 1600 deactivates the
            // projectile and skips all movement for this call; -1 never expires.
            if (timeNow - m_startTime > m_activeTime && m_activeTime != -1)
            {
                m_active = false;
                return;
            }
            // At most one frame step happens per call once more than m_animSpeed has passed. A
            // non-looping animation then holds on its last frame.
            if (timeNow - m_lastAnimTime > m_animSpeed)
            {
                m_animFrame++;
                if (m_animFrame >= m_numFrames)
                {
                    if (m_loopingAnim)
                    {
                        m_animFrame = 0;
                    }
                    else
                    {
                        m_animFrame = m_numFrames - 1;
                    }
                }
                m_lastAnimTime = timeNow;
                // Pattern 5 changes speed only on animation steps: after a quarter of the active
                // time, each step pushes velX against the facing by TILE_SIZE/8 (2 for a 16-pixel
                // tile), so the projectile slows and then reverses.
                if (m_pattern == 5)
                {
                    if (timeNow - m_startTime > m_activeTime / 4)
                    {
                        velX += facingRight ? - (TILE_SIZE / 8) : TILE_SIZE / 8;
                    }
                }
            }
            // Pattern 1 moves 6 per call and flips past 10 either side of the start. From 100 it
            // goes 94, 88, flips, then 94, 100, 106, 112 and flips again.
            if (m_pattern == 1)
            {
                if (m_sinWaveUp)
                {
                    pos.y -= 6;
                    if (pos.y < m_sinStartY - 10)
                    {
                        m_sinWaveUp = false;
                    }
                }
                else
                {
                    pos.y += 6;
                    if (pos.y > m_sinStartY + 10)
                    {
                        m_sinWaveUp = true;
                    }
                }
            }
            // Pattern 3 lowers velY by TILE_SIZE/8 on every call during the first quarter of its
            // active time.
            if (m_pattern == 3)
            {
                if (timeNow - m_startTime < m_activeTime / 4)
                {
                    velY -= TILE_SIZE / 8;
                }
            }
            // The offset is read before the index moves. Facing right, the index goes 0, 40 … 240,
            // then 280 is reset to 0; facing left it goes 0, then -40 is reset to 255, then 215
            // and so on.
            if (m_pattern == 6)
            {
                m_spinPos.x = Game_Defines_Fields.sinTable[(m_spinPos.dx + 64) % 256] * SPINNING_RADIUS / 256;
                m_spinPos.y = Game_Defines_Fields.sinTable[m_spinPos.dx % 256] * SPINNING_RADIUS / 256;
                if (facingRight)
                {
                    m_spinPos.dx += SPINNING_SPEED;
                    if (m_spinPos.dx >= 255)
                    {
                        m_spinPos.dx = 0;
                    }
                }
                else
                {
                    m_spinPos.dx -= SPINNING_SPEED;
                    if (m_spinPos.dx < 0)
                    {
                        m_spinPos.dx = 255;
                    }
                }
            }
            // Pattern 8 adds 1 to velY during the first eighth and subtracts 2 up to the quarter,
            // then sways by half a tile per call. With TILE_SIZE 16 the step is 8 and the limit is
            // 10: modX goes 8, 16 and flips left, then 8, 0, -8, -16 and flips right.
            if (m_pattern == 8)
            {
                if (timeNow - m_startTime < m_activeTime / 8)
                {
                    velY += 1;
                }
                else if (timeNow - m_startTime < m_activeTime / 4)
                {
                    velY -= 2;
                }
                else if (m_sinWaveUp)
                {
                    pos.x += TILE_SIZE / 2;
                    modX += TILE_SIZE / 2;
                    if (modX > TILE_SIZE * 2 / 3)
                    {
                        m_sinWaveUp = false;
                        facingRight = false;
                    }
                }
                else
                {
                    pos.x -= TILE_SIZE / 2;
                    modX -= TILE_SIZE / 2;
                    if (modX < - (TILE_SIZE * 2 / 3))
                    {
                        m_sinWaveUp = true;
                        facingRight = true;
                    }
                }
            }
            // Same timing as pattern 8, but the sway starts leftward, so the pair spread in
            // opposite directions.
            if (m_pattern == 9)
            {
                if (timeNow - m_startTime < m_activeTime / 8)
                {
                    velY += 1;
                }
                else if (timeNow - m_startTime < m_activeTime / 4)
                {
                    velY -= 2;
                }
                else if (m_sinWaveUp)
                {
                    pos.x -= TILE_SIZE / 2;
                    modX -= TILE_SIZE / 2;
                    if (modX < - (TILE_SIZE * 2 / 3))
                    {
                        m_sinWaveUp = false;
                        facingRight = true;
                    }
                }
                else
                {
                    pos.x += TILE_SIZE / 2;
                    modX += TILE_SIZE / 2;
                    if (modX > TILE_SIZE * 2 / 3)
                    {
                        m_sinWaveUp = true;
                        facingRight = false;
                    }
                }
            }
            // After a quarter of the active time, velX is pushed against the facing and velY grows
            // by TILE_SIZE/8. Once velX points opposite to the facing, that vertical push is
            // cancelled, and after half the time velY is reduced by a further TILE_SIZE/8 per
            // call.
            if (m_pattern == 10)
            {
                if (timeNow - m_startTime > m_activeTime / 4)
                {
                    velX += facingRight ? - (TILE_SIZE / 8) : TILE_SIZE / 8;
                    velY += TILE_SIZE / 8;
                }
                if ((facingRight && velX < 0) || (!facingRight && velX > 0))
                {
                    velY -= TILE_SIZE / 8;
                }
                if (timeNow - m_startTime > m_activeTime * 2 / 4)
                {
                    velY -= TILE_SIZE / 8;
                }
            }
        }
        
        /// <summary>
        /// Draws at getPos, so pattern 6 includes its spin offset; the sprite is mirrored when the
        /// projectile faces left.
        /// </summary>
        public override void  draw(GraphicsEngine g, int offsetX, int offsetY)
        {
            if (m_active)
            {
                if (facingRight)
                {
                    m_imgSprite.draw(g, offsetX + getPos().x, offsetY + getPos().y, m_animFrame, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                }
                else
                {
                    m_imgSprite.drawFlipped(g, offsetX + getPos().x, offsetY + getPos().y, m_animFrame, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                }
            }
        }
        
        /// <summary>
        /// Pattern 7 stops moving sideways and restarts its clock with 1000 as the new lifetime. If
        /// the world holds fewer than 90 projectiles, it adds 60 pattern 0 fire projectiles from
        /// its bottom centre with random speeds and lifetimes. The count is checked once, so the
        /// total can pass 90.
        /// </summary>
        public override void  eventHitGround()
        {
            if (m_pattern == 7)
            {
                velX = 0;
                m_startTime = DashResourceProvider.getTime(1);
                m_activeTime = 1000;
                if (m_maingameState.m_world.m_projectiles.Count < 90)
                {
                    Projectile p = null;
                    for (int i = 0; i < 30; i++)
                    {
                        p = new Projectile(pos.x + pos.dx / 2, pos.y + pos.dy - DashResourceProvider.getImage(SPDefines_Fields.IMG_BOSS_SPOTFIRE).Height, 80, true, DashResourceProvider.getRand(- TILE_SIZE * 2, TILE_SIZE * 2), DashResourceProvider.getRand(- TILE_SIZE * 2, 0), false, true
                        , facingRight, 2000 + DashResourceProvider.getRand(1000, 3000), false, 0, SPDefines_Fields.IMG_BOSS_SPOTFIRE, 0, true, m_damage, m_maingameState, 0, false);
                        m_maingameState.addProjectile(p);
                        p = new Projectile(pos.x + pos.dx / 2, pos.y + pos.dy - DashResourceProvider.getImage(SPDefines_Fields.IMG_BOSS_SPOTFIRE).Height, 80, true, DashResourceProvider.getRand(- TILE_SIZE / 4, TILE_SIZE / 4), DashResourceProvider.getRand(- TILE_SIZE * 3, 0), false, true
                        , facingRight, 3000 + DashResourceProvider.getRand(1000, 3000), false, 0, SPDefines_Fields.IMG_BOSS_SPOTFIRE, 0, true, m_damage, m_maingameState, 0, false);
                        m_maingameState.addProjectile(p);
                    }
                }
            }
        }
        
        public override void  eventHitWall()
        {
        }
        
        public override void  eventCanUseStairs(bool yesorno, AEERect stairBottom, int dir)
        {
        }
        
        public override void  eventCanContinueClimbing(bool yesorno, AEERect stairBottom, int dir)
        {
        }
        
        public virtual void  addtoX(int x)
        {
            pos.x += x;
        }
        
        public virtual void  addtoY(int y)
        {
            pos.y += y;
        }
        
        public virtual bool facingR()
        {
            return facingRight;
        }
        
        public virtual bool hasTail()
        {
            return m_hasTail;
        }
        
        /// <summary>
        /// For pattern 6 a new rect is built with the spin offset added, leaving pos unchanged;
        /// other patterns return pos itself.
        /// </summary>
        public virtual AEERect getPos()
        {
            if (m_pattern == 6)
            {
                AEERect r = new AEERect(pos);
                r.x += m_spinPos.x;
                r.y += m_spinPos.y;
                return r;
            }
            return pos;
        }
        
        public virtual bool fromPlayer()
        {
            return m_fromPlayer;
        }
        
        public virtual bool collideWithWorld()
        {
            return m_collideWithWorld;
        }

        /// <summary>
        /// Restarts the lifetime and ghost window from now; m_active is not changed.
        /// </summary>
        public virtual void  renew()
        {
            m_startTime = DashResourceProvider.getTime(1);
        }
        
        /// <summary>
        /// Only clears m_active, which makes Done true and stops draw from rendering.
        /// </summary>
        public virtual void  kill()
        {
            m_active = false;
        }
    }
}
