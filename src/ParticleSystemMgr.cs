/*
 * Runs short-lived visual effects from a fixed pool of 128 particles, each drawn either as a small
 * colored dot or as a piece of text. The create methods claim inactive slots in the shared array
 * and fill them with a position, velocity, color, lifetime and start time. Update is meant to be
 * called repeatedly: it applies at most one step per 50 time units, frees particles whose lifetime
 * has passed and moves the rest according to their type. Render draws every active particle,
 * shifted by a camera offset. A slot only becomes free again by expiring in Update.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Castlevania_OoS
{
public class ParticleSystemMgr:SPDefines
{
    /// <summary>
    /// The pool never grows; once every slot is active, most create methods add nothing.
    /// </summary>
    protected internal const int PSM_MAX_NUM_PARTICLES =128;
    /// <summary>
    /// Type 0 marks a free slot: the create methods look for it, and Update and Render skip it.
    /// </summary>
    protected internal const int PSM_TYPE_INACTIVE =0;
    protected internal const int PSM_TYPE_LINEAR =1;
    protected internal const int PSM_TYPE_CURVE_XY =2;
    protected internal const int PSM_TYPE_LINEAR_W_GRAV =3;
    protected internal const int PSM_TYPE_CURVE_XY_ANIM =4;
    protected internal const int PSM_TYPE_JUMP_GRAV_ANIM =5;
    /// <summary>
    /// Time of the last step Update applied; it is used to throttle the step rate.
    /// </summary>
    protected internal long m_lastUpdate;
    protected internal ParticleObj[] m_particles = new ParticleObj[PSM_MAX_NUM_PARTICLES];
    public ParticleSystemMgr()
    {
			for (int i = 0; i < PSM_MAX_NUM_PARTICLES; i++)
			{
				m_particles[i] = new ParticleObj();
			}
			// Seeding with the current time makes the first step wait a full 50 units.
			m_lastUpdate = DashResourceProvider.getTime(1);
    }

    public virtual void  Update()
    {
			long time = DashResourceProvider.getTime(1);

			// Motion is added per step and is not scaled by elapsed time, so calls closer together
			// than 50 units do nothing at all.
			if (time - m_lastUpdate < 50)
			{
				return ;
			}
			m_lastUpdate = time;

			for (int i = 0; i < PSM_MAX_NUM_PARTICLES; i++)
			{
				if (m_particles[i].type == PSM_TYPE_INACTIVE)
				{
					continue;
				}
				
				// A particle lives while startTime + lifeSpan is not yet past. For example, start
				// 1000 with span 2000 is freed on the first step after 3000.
				if (m_particles[i].startTime + m_particles[i].lifeSpan < time)
				{
					m_particles[i].type = PSM_TYPE_INACTIVE;
					continue;
				}
				
				// Frames wrap back to firstFrame. The create methods set both firstFrame and
				// numFrames to 0, so the frame stays at 0.
				m_particles[i].frame ++;
				if (m_particles[i].frame >= m_particles[i].firstFrame + m_particles[i].numFrames)
				{
					m_particles[i].frame = m_particles[i].firstFrame;
				}
				
				switch (m_particles[i].type)
				{
					
					case PSM_TYPE_LINEAR: 
						m_particles[i].x += m_particles[i].velX;
						m_particles[i].y += m_particles[i].velY;
						break;
					
					case PSM_TYPE_LINEAR_W_GRAV: 
						m_particles[i].x += m_particles[i].velX;
						m_particles[i].y += m_particles[i].velY;
						// Gravity adds 1 to velY each step, so a drop launched with velY -8 rises
						// for 8 steps and then falls.
						m_particles[i].velY += 1;
						break;
					
					case PSM_TYPE_CURVE_XY: 
					case PSM_TYPE_CURVE_XY_ANIM: 
						//Determine vale of time gone by percentage:
						long timeGone = time - m_particles[i].startTime;						
						// The expiry check above keeps this between 0 and 100. For example, 500
						// units into a 2000-unit life gives 25.
						int percentTimeGone = (int) ((timeGone * 100) / m_particles[i].lifeSpan);
						// Horizontal speed fades while vertical speed grows, which bends the path.
						// With velX 4 at 25%, the step is 3; with velY 3 at 25%, it is 0 before
						// the clamp below.
						int velX = (m_particles[i].velX * (100 - percentTimeGone)) / 100;
						// The step is never allowed to reach zero. It becomes 1 or -1, taking the
						// sign of the original velocity, and a zero velocity gives -1.
						if (System.Math.Abs(velX) == 0)
						{
							velX = (m_particles[i].velX > 0)?1:- 1;
						}
						int velY = (m_particles[i].velY * percentTimeGone) / 100;
						if (System.Math.Abs(velY) == 0)
						{
							velY = (m_particles[i].velY > 0)?1:- 1;
						}
						
						m_particles[i].x += velX;
						m_particles[i].y += velY;
						break;
						
					
					case PSM_TYPE_JUMP_GRAV_ANIM: 
						//Determine vale of time gone by percentage:
						long timeGone2 = time - m_particles[i].startTime;						
						int percentTimeGone2 = (int) ((timeGone2 * 100) / m_particles[i].lifeSpan);
						
						//Frames are 2-0; this is because of the pseuo settings for the frames
						m_particles[i].frame = percentTimeGone2 / 25;
						if (m_particles[i].frame > 2)
						{
							m_particles[i].frame = 2;
						}
						
						// The particle rises by velY over the first third of its life, comes back
						// down over the second, then rests at startY. With velY 12 at 50%:
						// 50-33=17, so y = startY-12+12*17/33 = startY-6.
						if (percentTimeGone2 < 33)
						{
							m_particles[i].y = m_particles[i].startY - ((m_particles[i].velY * percentTimeGone2) / 33);
						}
						else if (percentTimeGone2 < 66)
						{
							//Move down:
							percentTimeGone2 -= 33;
							m_particles[i].y = (m_particles[i].startY - m_particles[i].velY) + ((m_particles[i].velY * percentTimeGone2) / 33);
						}
						else
						{
							m_particles[i].y = m_particles[i].startY;
						}
						
						// x moves linearly from startX to startX+velX over the whole lifespan.
						m_particles[i].x = m_particles[i].startX + ((m_particles[i].velX * (int) ((timeGone2 * 100) / m_particles[i].lifeSpan)) / 100);
						
						break;
					}
			}
    }

    public virtual void  Render(GraphicsEngine g, int offsetX, int offsetY)
    {
			// The caller's color is restored after drawing, because dots change it.
			int prevColor = g.getColor();
			
			for (int i = 0; i < PSM_MAX_NUM_PARTICLES; i++)
			{
				if (m_particles[i].type == PSM_TYPE_INACTIVE)
				{
					continue;
				}
				
				// A particle with null text is drawn as a two-pixel horizontal line in its color.
				// Otherwise its text is drawn in the large font, and the particle's color is not
				// applied.
				if (m_particles[i].text == null)
				{
					g.setColor(m_particles[i].color);
					g.drawLine(m_particles[i].x + offsetX, m_particles[i].y + offsetY, m_particles[i].x + offsetX + 1, m_particles[i].y + offsetY);
				}
				else
				{
					DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, m_particles[i].text, m_particles[i].x + offsetX, m_particles[i].y + offsetY, 3);
				}
			}
			
			g.setColor(prevColor);
    }

    /// <summary>
    /// Creates no particles.
    /// </summary>
    public virtual void  createContainerExplosion(int x, int y)
    {
    }

    public virtual void  createMagicTail(int x, int y, bool tailLeft, int color)
    {
			int idx = - 1;
			for (int i = 0; i < PSM_MAX_NUM_PARTICLES; i++)
			{
				if (m_particles[i].type == PSM_TYPE_INACTIVE)
				{
					idx = i;
					break;
				}
			}
			
			// When the pool is full, no tail is created.
			if (idx == - 1)
			{
				return ;
			}
			
			// The tail is made of two particles, filled in ascending slot order.
			for (int j = 0; j < 2; j++)
			{
				m_particles[idx].type = PSM_TYPE_CURVE_XY;
				m_particles[idx].frame = 0;
				m_particles[idx].firstFrame = 0;
				m_particles[idx].numFrames = 0;
				m_particles[idx].x = x;
				m_particles[idx].y = y;
				// Left tails take velX from the negative range, so they drift left.
				m_particles[idx].velX = (tailLeft)?DashResourceProvider.getRand(- 2, - 4):DashResourceProvider.getRand(2,4);
				m_particles[idx].velY = DashResourceProvider.getRand(2,4);
				m_particles[idx].color = color;
				m_particles[idx].lifeSpan = 2000;
				m_particles[idx].startTime = DashResourceProvider.getTime(1);
				m_particles[idx].text = null;
				
				//Pseudo "next"
				for (int i = idx + 1; i < PSM_MAX_NUM_PARTICLES; i++)
				{
					idx = - 1;
					if (m_particles[i].type == PSM_TYPE_INACTIVE)
					{
						idx = i;
						break;
					}
				}
				
				// If the search finds no free slot, the effect stops early with fewer particles.
				if (idx == - 1)
				{
					return ;
				}
			}
    }

    public virtual void  createBloodSplatter(int x, int y)
    {
			int idx = - 1;
			for (int i = 0; i < PSM_MAX_NUM_PARTICLES; i++)
			{
				if (m_particles[i].type == PSM_TYPE_INACTIVE)
				{
					idx = i;
					break;
				}
			}
			
			if (idx == - 1)
			{
				return ;
			}
			
			// The splatter is up to 30 drops, all starting from the same point with random
			// velocities.
			for (int j = 0; j < 30; j++)
			{
				m_particles[idx].type = PSM_TYPE_LINEAR_W_GRAV;
				m_particles[idx].frame = 0;
				m_particles[idx].firstFrame = 0;
				m_particles[idx].numFrames = 0;
				m_particles[idx].x = x;
				m_particles[idx].y = y;
				m_particles[idx].velX = DashResourceProvider.getRand(- 3, 3);
				m_particles[idx].velY = DashResourceProvider.getRand(- 1, - 8);
				m_particles[idx].color = Color.Red.ToArgb();
				m_particles[idx].lifeSpan = 3000;
				m_particles[idx].startTime = DashResourceProvider.getTime(1);
				m_particles[idx].text = null;
				
				//Pseudo "next"
				for (int i = idx + 1; i < PSM_MAX_NUM_PARTICLES; i++)
				{
					idx = - 1;
					if (m_particles[i].type == PSM_TYPE_INACTIVE)
					{
						idx = i;
						break;
					}
				}
				
				if (idx == - 1)
				{
					return ;
				}
			}
    }

    public virtual void  createFireEmbers(int x, int y)
    {
			int idx = - 1;
			for (int i = 0; i < PSM_MAX_NUM_PARTICLES; i++)
			{
				if (m_particles[i].type == PSM_TYPE_INACTIVE)
				{
					idx = i;
					break;
				}
			}
			
			if (idx == - 1)
			{
				return ;
			}
			
			for (int j = 0; j < 16; j++)
			{
				m_particles[idx].type = PSM_TYPE_LINEAR_W_GRAV;
				m_particles[idx].frame = 0;
				m_particles[idx].firstFrame = 0;
				m_particles[idx].numFrames = 0;
				m_particles[idx].x = x;
				m_particles[idx].y = y;
				m_particles[idx].velX = DashResourceProvider.getRand(- 2, 2);
				m_particles[idx].velY = DashResourceProvider.getRand(- 3, - 7);
				// Each ember gets one of two fixed colors, chosen at random.
				m_particles[idx].color = DashResourceProvider.getRand(0, 1) == 1?10551040:15793920;
				m_particles[idx].lifeSpan = 3000;
				m_particles[idx].startTime = DashResourceProvider.getTime(1);
				m_particles[idx].text = null;
				
				//Pseudo "next"
				for (int i = idx + 1; i < PSM_MAX_NUM_PARTICLES; i++)
				{
					idx = - 1;
					if (m_particles[i].type == PSM_TYPE_INACTIVE)
					{
						idx = i;
						break;
					}
				}
				
				if (idx == - 1)
				{
					return ;
				}
			}
    }

    public virtual void  createDamageNumbers(int x, int y, string num)
    {
			int idx = - 1;
			for (int i = 0; i < PSM_MAX_NUM_PARTICLES; i++)
			{
				if (m_particles[i].type == PSM_TYPE_INACTIVE)
				{
					idx = i;
					break;
				}
			}
			
			// Unlike the other effects, a full pool does not block damage numbers: slot 0 is
			// overwritten instead.
			if (idx == - 1)
			{
				idx = 0;
			}
			
			for (int j = 0; j < 1; j++)
			{
				m_particles[idx].type = PSM_TYPE_LINEAR;
				m_particles[idx].frame = 0;
				m_particles[idx].firstFrame = 0;
				m_particles[idx].numFrames = 0;
				m_particles[idx].x = x;
				m_particles[idx].y = y;
				m_particles[idx].velX = 0;
				// The number drifts up one pixel per step, with no gravity.
				m_particles[idx].velY = - 1;
				m_particles[idx].color = 0;
				m_particles[idx].lifeSpan = 2000;
				m_particles[idx].startTime = DashResourceProvider.getTime(1);
				m_particles[idx].text = num;
				
				//Pseudo "next"
				for (int i = idx + 1; i < PSM_MAX_NUM_PARTICLES; i++)
				{
					idx = - 1;
					if (m_particles[i].type == PSM_TYPE_INACTIVE)
					{
						idx = i;
						break;
					}
				}
				
				if (idx == - 1)
				{
					return ;
				}
			}
    }
}
}
