/*
 * Draws a curtain transition in which two bars of one color meet in the middle of an area for a
 * fade-out, or pull back to its edges for a fade-in. FadeIn or FadeOut stores the area, the fade
 * length, the hold time and a start stamp read from DashResourceProvider timer 1. After that, draw
 * must be called every frame. Only draw sets the state back to CF_NONE, which happens once the
 * fade and the hold have both passed, and finished reports that state.
 */
namespace Castlevania_OoS
{
	/// <summary>
	/// Summary description for CameraFade.
	/// </summary>
	public class CameraFade
	{
		protected internal const int CF_NONE = 0;
		protected internal const int CF_FADEIN= 1;
		protected internal const int CF_FADEOUT = 2;
        
		protected internal AEERect m_area;
		protected internal long m_startTime;
		protected internal long m_deltaTime;
		protected internal long m_holdTime;
		protected internal int m_color;
		protected internal int m_fadeType;
        
		public CameraFade()
		{
			m_fadeType = CF_NONE;
		}
        
		public virtual void  FadeIn(AEERect area, long dt, int color, long holdTime)
		{
			DashEngine.m_softKeysEnabled = true;
            
			m_fadeType = CF_FADEIN;
			m_deltaTime = dt;
			m_holdTime = holdTime;
			m_color = color;
			m_area = new AEERect(area);
			m_startTime = DashResourceProvider.getTime(1);
		}
        
		public virtual void  FadeOut(AEERect area, long dt, int color, long holdTime)
		{
			m_fadeType = CF_FADEOUT;
			m_deltaTime = dt;
			m_holdTime = holdTime;
			m_color = color;
			m_area = new AEERect(area);
			m_startTime = DashResourceProvider.getTime(1);
		}
        
		public virtual void  draw(GraphicsEngine g)
		{
			if (m_fadeType == CF_NONE)
			{
				return ;
			}
            
			long time = DashResourceProvider.getTime(1);
			// Elapsed milliseconds since FadeIn or FadeOut, measured on the same timer 1 that
			// stamped the start.
			time -= m_startTime;
			// 0-dt fade, dt-(dt+hold) hold, >dt+hold end
			if (time > m_deltaTime + m_holdTime)
			{
				m_fadeType = CF_NONE;
				return ;
			}
			// During the hold the time is clamped to dt, so a fade-out stays fully covered and a
			// fade-in stays fully open until the state resets.
			if (time > m_deltaTime)
			{
				time = m_deltaTime;
			}
			// Percent done; m_deltaTime must not be zero here. With dt 500 and 250 ms elapsed, val
			// is 50, so a 240-wide area gives half-width 120 and two bars 60 wide each.
			int val = (int) (time * 100 / m_deltaTime);
            
			// figure side to side closing
			AEERect halfArea = new AEERect(m_area);
			halfArea.dx = halfArea.dx / 2;
            
			if (m_fadeType == CF_FADEIN)
				val = 100 - val;
            
			// figure width to cover
			halfArea.dx = halfArea.dx * val / 100;
            
			// draw left covering rect
			g.setColor(m_color);
			// The left bar grows rightward from the area's left edge, and the right bar is then
			// placed so that it ends at the area's right edge.
			g.fillRect(halfArea.x, halfArea.y, halfArea.dx, halfArea.dy);
            
			// move area to right for drawing
			halfArea.x = m_area.x + m_area.dx - halfArea.dx;
            
			// draw right covering rect
			g.setColor(m_color);
			g.fillRect(halfArea.x, halfArea.y, halfArea.dx, halfArea.dy);
		}
        
		public virtual bool finished()
		{
			return (m_fadeType == CF_NONE);
		}
	}
}
