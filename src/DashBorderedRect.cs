/*
 * Draws a framed panel made of tiled edge strips just outside a rectangle, a background inside it,
 * and four corner pieces drawn on top. All images are fetched by resource id when the panel is
 * constructed. Each edge is drawn under a clip limited to its own strip, so the last tile is cut
 * off at the edge. The caller's clip is saved first and restored at the end. The second Draw
 * overload draws nothing unless its flag is true; it then draws the top and bottom edges over
 * black, the background image if one was loaded, and the corners.
 */
namespace Castlevania_OoS
{
	/// <summary>
	/// Summary description for DashBorderedRect.
	/// </summary>
	public class DashBorderedRect
	{
		/// <summary>
		/// Write-only. Draw uses this color only when no background image was loaded, and it draws
		/// a value of 0 as black.
		/// </summary>
		public virtual int Color
		{
			set
			{
				m_bgColor = value;
			}
			
		}
		/// <summary>
		/// Returns the panel's own rectangle rather than a copy, so changing it moves or resizes
		/// the panel just as setPos and setSize do.
		/// </summary>
		public virtual AEERect Area
		{
			get
			{
				return m_area;
			}
			
		}
        
		private AEERect m_area;
		private DashImage m_corners;
		private DashImage m_horiz;
		private DashImage m_vert;
		private DashImage m_bg;
		private int m_bgColor;
        
		/// <summary>
		/// The area is copied, so later changes to the caller's rectangle do not affect the panel.
		/// bgValue is a resource id when imageBG is true and a color otherwise; it is stored in
		/// m_bgColor in both cases.
		/// </summary>
		public DashBorderedRect(AEERect area, int cornerResID, int horizResID, int vertResID, bool imageBG, int bgValue)
		{
			m_corners = DashResourceProvider.getImage(cornerResID);
			m_horiz = DashResourceProvider.getImage(horizResID);
			m_vert = DashResourceProvider.getImage(vertResID);
			m_area = new AEERect(area);
            
			m_bgColor = bgValue;
			if (imageBG)
			{
				m_bg = DashResourceProvider.getImage(bgValue);
			}
			else
			{
				m_bg = null;
			}
		}
        
		public virtual void  setPos(int x, int y)
		{
			m_area.x = x;
			m_area.y = y;
		}
        
		public virtual void  setSize(int w, int h)
		{
			m_area.dx = w;
			m_area.dy = h;
		}
        
		public virtual void  Draw(GraphicsEngine g)
		{
			// draw borders
			AEERect oldClip = new AEERect(g.getClipX(), g.getClipY(), g.getClipWidth(), g.getClipHeight());
            
			// top lines
			g.setClip(m_area.x, m_area.y - m_horiz.Height, m_area.dx, m_horiz.Height);
			// Tiles step by one frame width of the strip. A 100-wide area with 16-wide frames gets
			// seven tiles at offsets 0 to 96, and the clip trims the last one to 4 pixels. Frame 0
			// is used for the top edge and frame 1 for the bottom.
			for (int i = 0; i < m_area.dx; i += m_horiz.Width)
			{
				m_horiz.draw(g, m_area.x + i, m_area.y - m_horiz.Height, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
			}
            
			// bottom lines
			g.setClip(m_area.x, m_area.y + m_area.dy, m_area.dx, m_horiz.Height);
			for (int i = 0; i < m_area.dx; i += m_horiz.Width)
			{
				m_horiz.draw(g, m_area.x + i, m_area.y + m_area.dy, 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
			}
            
			// left lines
			g.setClip(m_area.x - m_vert.Width, m_area.y, m_vert.Width, m_area.dy);
			// The side strips sit just outside the area, with frame 0 on the left and frame 1 on
			// the right, stepping down by the strip height.
			for (int i = 0; i < m_area.dy; i += m_vert.Height)
			{
				m_vert.draw(g, m_area.x - m_vert.Width, m_area.y + i, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
			}
            
			// right lines
			g.setClip(m_area.x + m_area.dx, m_area.y, m_vert.Width, m_area.dy);
			for (int i = 0; i < m_area.dy; i += m_vert.Height)
			{
				m_vert.draw(g, m_area.x + m_area.dx, m_area.y + i, 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
			}
            
			// CLIP FOR BG
			g.setClip(m_area.x, m_area.y, m_area.dx, m_area.dy);
            
			// DRAW BG
			if (m_bg != null)
			{
				m_bg.draw(g, m_area.x, m_area.y, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
			}
			else
			{
				// A stored color of 0 is drawn as black; any other value is passed to setColor
				// unchanged.
				if (m_bgColor == 0)
				{
					g.setColor(System.Drawing.Color.Black);
				}
				else
				{
					g.setColor(m_bgColor);
				}
				g.fillRect(m_area.x, m_area.y, m_area.dx, m_area.dy);
			}
            
			// four corners last so they overlap main background
			m_corners.draw(g, m_area.x, m_area.y, 0, GraphicsEngine.BOTTOM | GraphicsEngine.RIGHT);
			// Each corner is anchored at a corner of the area and aligned to extend outward from
			// it. Frames 0, 2, 1 and 3 go to the top-left, bottom-left, top-right and bottom-right
			// corners.
			m_corners.draw(g, m_area.x, m_area.y + m_area.dy, 2, GraphicsEngine.TOP | GraphicsEngine.RIGHT);
			m_corners.draw(g, m_area.x + m_area.dx, m_area.y, 1, GraphicsEngine.BOTTOM | GraphicsEngine.LEFT);
			m_corners.draw(g, m_area.x + m_area.dx, m_area.y + m_area.dy, 3, GraphicsEngine.TOP | GraphicsEngine.LEFT);
            
			// restore clip
			g.setClip(oldClip.x, oldClip.y, oldClip.dx, oldClip.dy);
		}
        
		/// <summary>
		/// A false flag returns at once. A true flag skips the side strips, and when there is no
		/// background image it only sets the color, with no fill.
		/// </summary>
		public virtual void  Draw(GraphicsEngine g, bool onlyBorder)
		{
			if (!onlyBorder)
				return ;
            
			AEERect oldClip = new AEERect(g.getClipX(), g.getClipY(), g.getClipWidth(), g.getClipHeight());
            
			// top lines with black
			g.setColor(System.Drawing.Color.Black);
			// This black band spans the area's width at y 0 with a height of 5, which is not the
			// area's own top edge.
			g.fillRect(m_area.x, 0, m_area.dx, 5);
            
			g.setClip(m_area.x, m_area.y - m_horiz.Height, m_area.dx, m_horiz.Height);
			for (int i = 0; i < m_area.dx; i += m_horiz.Width)
			{
				m_horiz.draw(g, m_area.x + i, m_area.y - m_horiz.Height, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
			}
            
			// bottom lines with black
			g.setColor(System.Drawing.Color.Black);
			// Black is filled under the bottom strip first, so the tiles are drawn over black
			// rather than over earlier contents.
			g.fillRect(m_area.x, m_area.y + m_area.dy, m_area.dx, m_horiz.Height);
			g.setClip(m_area.x, m_area.y + m_area.dy, m_area.dx, m_horiz.Height);
			for (int i = 0; i < m_area.dx; i += m_horiz.Width)
			{
				m_horiz.draw(g, m_area.x + i, m_area.y + m_area.dy, 1, GraphicsEngine.LEFT | GraphicsEngine.TOP);
			}
            
			// CLIP FOR BG
			g.setClip(m_area.x, m_area.y, m_area.dx, m_area.dy);
            
			// DRAW BG
			if (m_bg != null)
			{
				m_bg.draw(g, m_area.x, m_area.y, 0, GraphicsEngine.LEFT | GraphicsEngine.TOP);
			}
			else
			{
				if (m_bgColor == 0)
				{
					g.setColor(System.Drawing.Color.Black);
				}
				else
				{
					g.setColor(m_bgColor);
				}
			}
            
			// four corners last so they overlap main background
			m_corners.draw(g, m_area.x, m_area.y, 0, GraphicsEngine.BOTTOM | GraphicsEngine.RIGHT);
			m_corners.draw(g, m_area.x, m_area.y + m_area.dy, 2, GraphicsEngine.TOP | GraphicsEngine.RIGHT);
			m_corners.draw(g, m_area.x + m_area.dx, m_area.y, 1, GraphicsEngine.BOTTOM | GraphicsEngine.LEFT);
			m_corners.draw(g, m_area.x + m_area.dx, m_area.y + m_area.dy, 3, GraphicsEngine.TOP | GraphicsEngine.LEFT);
            
			// restore clip
			g.setClip(oldClip.x, oldClip.y, oldClip.dx, oldClip.dy);
		}
	}
}
