using System;
#if !PocketPC
using System.Drawing;
#endif

namespace Castlevania_OoS
{
	public class DashScrollableText
	{
		public virtual string Text
		{
			set
			{
				if (m_text != null)
				{
					clearText();
				}
				
				m_text = m_font.wrap(value, dx);
				dy = m_text.Length * (m_font.Height + 2);
				
				if (scrollPosition + m_viewableLines >= m_text.Length)
				{
					m_allLinesRead = true;
				}
				else
				{
					m_allLinesRead = false;
				}
			}
		}

		internal virtual int Height
		{
			get
			{
				return dy;
			}
		}

		public virtual AEERect TextArea
		{
			get
			{
				return new AEERect(0, 0, dx, dy);
			}
		}

		public virtual DashFont Font
		{
			get
			{
				return m_font;
			}
		}

		public virtual int NumViewableLines
		{
			get
			{
				return m_viewableLines;
			}
		}

		public virtual bool TextSet
		{
			get
			{
				return !(m_text == null);
			}
		}

		public virtual bool DrawCellOutline
		{
			set
			{
				m_drawCellOutline = value;
			}
		}

		public virtual int Align
		{
			set
			{
				m_vAlignCenter = false;
				
				if ((value & GraphicsEngine.LEFT) != 0)
				{
					m_alignOff = 0;
				}
				else if ((value & GraphicsEngine.RIGHT) != 0)
				{
					m_alignOff = m_subWindow.dx;
				}
				else if ((value & GraphicsEngine.HCENTER) != 0)
				{
					m_vAlignCenter = true;
					m_alignOff = ((m_subWindow.dx) / 2) - 3 - 2;
				}
				
				m_align = value;
			}
		}

		public const int SCROLLBAR_WIDTH = 6;
		public int scroll_jump;
		internal System.String[] m_text;
		internal DashFont m_font;
		
		internal int dx;
		internal int dy;
		
		// NOTE: making this varible public for the sake of optimization,
		// so every game state doesnt have to draw a rect around the scroll
		// area using a clip then fillRect
		public AEERect m_subWindow;
		
		private int m_fillColor;
		private int m_borderColor;

		private int scrollPosition;
		private int m_viewableLines;
		private bool m_allLinesRead;
		
		private bool m_drawCellOutline;
		
		//Alignment
		private int m_align;
		private int m_alignOff;
		private bool m_vAlignCenter;
		
		private int m_scrollCursor;
		
		private void init(System.String text, int width, DashFont font)
		{
			m_vAlignCenter = false;
			Align = GraphicsEngine.LEFT | GraphicsEngine.TOP;
			
			m_font = font;
			scroll_jump = (m_font.Height + 2);
			
			dx = width;
			
			if (text == null)
			{
				m_text = null;
				dy = 0;
			}
			else
			{
				Text = text;
			}
		}
		
		/// <summary> A default vertical alignment was set; the scrolltext object may need 
		/// to be initialized & then call the setter at the end of the init method
		/// </summary>
		public DashScrollableText(System.String text, int width, DashFont font)
		{
			init(text, width, font);
		}
		
		//Constructor - Scrolling text that has a special draw boundary; a subwindow 
		public DashScrollableText(AEERect area, int borderColor, int fillColor, DashFont font)
		{
			m_subWindow = new AEERect(area);

			// text area is slightly smaller so we can see borders around the text
			init(null, area.dx - SCROLLBAR_WIDTH-4, font);
			
			m_viewableLines = m_subWindow.dy / (m_font.Height + 2);
			m_fillColor = fillColor;
			m_borderColor = borderColor;

			// if we are less than one line; all of the lines must be read
			m_allLinesRead = true;

			m_drawCellOutline = true;
		}
		
		/// <summary> Adds scrollable text to the end of the buffer </summary>
		public virtual void  addText(System.String text)
		{
			string[] wrap = m_font.wrap(text, dx);

			if (m_text == null)
			{
				m_text = wrap;
			}
			else
			{
				string[] d_text = new String[m_text.Length + wrap.Length];

				int j;
				for (j = 0; j < m_text.Length; j++)
					d_text[j] = m_text[j];

				for (int i = 0; i < wrap.Length; i++)
					d_text[j++] = wrap[i];

				m_text = d_text;
			}
			dy = m_text.Length * (m_font.Height + 2);
		}
		
		//Core draw function
		public virtual void draw(GraphicsEngine g, int xoff, int yoff, int align)
		{
			if (m_text == null)
				return ;
			
			int clipX = g.getClipX();
			int clipY = g.getClipY();
			int clipW = g.getClipWidth();
			int clipH = g.getClipHeight();
			
			int tx = xoff, ty = yoff;

			// Compute x
			if ((align & GraphicsEngine.HCENTER) != 0)
			{
				tx -= dx/2;
			}
			else if ((align & GraphicsEngine.RIGHT) != 0)
			{
				tx -= dx;
			}
			
			// Compute y
			if ((align & GraphicsEngine.VCENTER) != 0)
			{
				ty -= dy/2;
			}
			else if ((align & GraphicsEngine.BOTTOM) != 0)
			{
				ty -= dy;
			}
			
			// Draw the individual lines
			
			int lineHeight = m_font.Height + 2;
			
			int minLine = (clipY - yoff) / lineHeight;
			int maxLine = minLine + (clipH) / lineHeight + 1; // +1 to paint half a char at the end
			
			// adjusts the text draw position to help in subpixel rendering nulling (madness!)
			yoff -= m_scrollCursor;
			
			// Dont go out of range of the array..
			if (minLine < 0)
				minLine = 0;
			
			if (maxLine > m_text.Length)
				maxLine = m_text.Length;
			
			while (minLine < maxLine)
			{
				//Draw the lines one by one at specified positions
				m_font.drawString(g, m_text[minLine], xoff, yoff + (lineHeight * minLine), align);
				minLine++;
			}
		}
		
		
		//Faster version of draw - can only be used if the image buffer (if any) for the game was not changed!
		//	(This function will not write ALL the lines to do the graphic buffer! only some at the end and beginning!)
		private void  draw_faster(GraphicsEngine g, int xoff, int yoff)
		{
			// draw text character by character
			int clipX = g.getClipX();
			int clipY = g.getClipY();
			int clipW = g.getClipWidth();
			int clipH = g.getClipHeight();
			
			int lineHeight = m_font.Height + 2;
			int minLine = (clipY - yoff) / lineHeight;
			int maxLine = minLine + (clipH) / lineHeight;
			
			// adjusts the text draw position to help in subpixel rendering nulling (madness!)
			yoff -= m_scrollCursor;
			
			// Dont go out of range of the array..
			if (minLine < 0)
			{
				minLine = 0;
			}
			if (maxLine > m_text.Length)
			{
				maxLine = m_text.Length;
			}

			for (int i = minLine; i < maxLine; i++)
			{
				if ((i == minLine) || (i == maxLine - 1))
				{
					g.setClip(clipX, clipY, clipW, clipH);
					m_font.drawString(g, m_text[i], xoff, yoff + (lineHeight * i), GraphicsEngine.LEFT | GraphicsEngine.TOP);
				}

				m_font.drawString_faster(g, m_text[i], xoff, yoff + (lineHeight * i));
			}
			
			g.setClip(clipX, clipY, clipW, clipH);
		}
		
		
		//Overloaded draw() - draws scroll text for same-level sprites + additional decorations
		public virtual void Draw(GraphicsEngine g)
		{
			if (m_subWindow == null)
			{
				return;
			}
			var prev_color = g.getColor();
			var prev_clipX = g.getClipX();
			var prev_clipY = g.getClipY();
			var prev_clipWidth = g.getClipWidth();
			var prev_clipHeight = g.getClipHeight();
			try
			{
				g.clipRect(m_subWindow.x, m_subWindow.y, m_subWindow.dx, m_subWindow.dy);
				
				// Fill window with rectangle
				if (m_fillColor != 0xFF00FF)
				{
					g.setColor(m_fillColor);
					g.fillRect(m_subWindow.x, m_subWindow.y, m_subWindow.dx, m_subWindow.dy);
				}

				int voffset = 0;
				if (m_vAlignCenter && m_text != null)
					voffset = ((m_viewableLines - m_text.Length)/2) * (m_font.Height + 2);

				// Offset text by 2 pixels to fit in nicely with the other side panels
				try 
				{
					draw(g, m_subWindow.x + 2 + m_alignOff, m_subWindow.y - scrollPosition + voffset, m_align);
				}
				catch(Exception ex)
				{}
				
				// Only draw a boder if it was requested (i.e. if it does not have the transparent colour)
				if (m_borderColor != 0xFF00FF)
				{
					if (m_subWindow.dy < dy)
					{
						// Draw a rectangle on the right side
						g.setColor(m_borderColor);
						g.drawRect(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1, m_subWindow.y, SCROLLBAR_WIDTH, m_subWindow.dy - 1);

						DashStylus.FillMenuArray(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1,
													m_subWindow.y,
													m_subWindow.x + m_subWindow.dx + 6,
													m_subWindow.dy - 2);
						
						// Draw a scrollbar on the right side
						int scrollHeight = m_subWindow.dy * m_subWindow.dy / dy;
						int scrollPos = scrollPosition * m_subWindow.dy / dy + m_subWindow.y;
						g.fillRect(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1, scrollPos, SCROLLBAR_WIDTH, scrollHeight);
						
						DashStylus.FillMenuArray(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1,
													scrollPos,
													m_subWindow.x + m_subWindow.dx + 6,
													scrollHeight);
					}
				}

				g.setColor(prev_color);
				g.setClip(prev_clipX, prev_clipY, prev_clipWidth, prev_clipHeight);
			}
			catch(Exception ex)
			{
				// uh-oh?...
			}
		}
		
		public virtual void DrawOffsetText(GraphicsEngine g, int textOffset)
		{
			if (m_subWindow == null)
			{
				return;
			}
			var prev_color = g.getColor();
			var prev_clipX = g.getClipX();
			var prev_clipY = g.getClipY();
			var prev_clipWidth = g.getClipWidth();
			var prev_clipHeight = g.getClipHeight();
			try
			{
				g.clipRect(m_subWindow.x, m_subWindow.y, m_subWindow.dx, m_subWindow.dy);
				
				// Fill window with rectangle
				if (m_fillColor != 0xFF00FF)
				{
					g.setColor(m_fillColor);
					g.fillRect(m_subWindow.x, m_subWindow.y, m_subWindow.dx, m_subWindow.dy);
				}

				int voffset = 0;
				if (m_vAlignCenter && m_text != null)
					voffset = ((m_viewableLines - m_text.Length)/2) * (m_font.Height + 2);

				// Offset text by 2 pixels to fit in nicely with the other side panels
				try 
				{
					draw(g, m_subWindow.x + 2 + m_alignOff + textOffset, m_subWindow.y - scrollPosition + voffset, m_align);
				}
				catch(Exception ex)
				{}
				
				// Only draw a boder if it was requested (i.e. if it does not have the transparent colour)
				if (m_borderColor != 0xFF00FF)
				{
					if (m_subWindow.dy < dy)
					{
						// Draw a rectangle on the right side
						g.setColor(m_borderColor);
						g.drawRect(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1, m_subWindow.y, SCROLLBAR_WIDTH, m_subWindow.dy - 1);

						DashStylus.FillMenuArray(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1,
													m_subWindow.y,
													m_subWindow.x + m_subWindow.dx + 6,
													m_subWindow.dy - 2);
						
						// Draw a scrollbar on the right side
						int scrollHeight = m_subWindow.dy * m_subWindow.dy / dy;
						int scrollPos = scrollPosition * m_subWindow.dy / dy + m_subWindow.y;
						g.fillRect(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1, scrollPos, SCROLLBAR_WIDTH, scrollHeight);
						
						DashStylus.FillMenuArray(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1,
													scrollPos,
													m_subWindow.x + m_subWindow.dx + 6,
													scrollHeight);
					}
				}

				g.setColor(prev_color);
				g.setClip(prev_clipX, prev_clipY, prev_clipWidth, prev_clipHeight);
			}
			catch(Exception ex)
			{
				// uh-oh?...
			}
		}



		public virtual void Draw(GraphicsEngine g, Image txtBuffer)
		{
			if (m_subWindow == null)
			{
				return;
			}
			var prev_color = g.getColor();
			var prev_clipX = g.getClipX();
			var prev_clipY = g.getClipY();
			var prev_clipWidth = g.getClipWidth();
			var prev_clipHeight = g.getClipHeight();
			try
			{
				g.clipRect(m_subWindow.x, m_subWindow.y, m_subWindow.dx, m_subWindow.dy);
				
				// Fill window with rectangle
				if (m_fillColor != 0xFF00FF)
				{
					g.setColor(m_fillColor);
					g.fillRect(m_subWindow.x, m_subWindow.y, m_subWindow.dx, m_subWindow.dy);
				}

				int voffset = 0;
				if (m_vAlignCenter && m_text != null)
					voffset = ((m_viewableLines - m_text.Length)/2) * (m_font.Height + 2);

				// Offset text by 2 pixels to fit in nicely with the other side panels
				try
				{
					// drawImage is used so that we aren't drawing text twice
					DashImage.drawImage(g, txtBuffer, m_subWindow.x + 2 + m_alignOff, m_subWindow.y - scrollPosition + voffset, 0, 0, m_subWindow.dx, txtBuffer.Height + m_font.Height * 8, GraphicsEngine.LEFT);
				}
				catch (Exception ex)
				{}
				
				// Only draw a boder if it was requested (i.e. if it does not have the transparent colour)
				if (m_borderColor != 0xFF00FF)
				{
					// Need to draw borders for the scrollbar
					DashStylus.MENUCOUNT = 2;
					DashStylus.InitMenuArray();

					if (m_subWindow.dy < dy)
					{
						// Draw a rectangle on the right side
						g.setColor(m_borderColor);
						g.drawRect(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1, m_subWindow.y, SCROLLBAR_WIDTH, m_subWindow.dy - 2);

						DashStylus.FillMenuArray(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1,
													m_subWindow.y,
													m_subWindow.x + m_subWindow.dx + 6,
													m_subWindow.dy - 2);
						
						// Draw a scrollbar on the right side
						int scrollHeight = m_subWindow.dy * m_subWindow.dy / dy - 2;
						int scrollPos = scrollPosition * m_subWindow.dy / dy + m_subWindow.y;
						g.fillRect(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1, scrollPos, SCROLLBAR_WIDTH, scrollHeight);

						DashStylus.FillMenuArray(m_subWindow.x + m_subWindow.dx - SCROLLBAR_WIDTH - 1,
													scrollPos,
													m_subWindow.x + m_subWindow.dx + 6,
													scrollHeight);
					}
				}

				g.setColor(prev_color);
				g.setClip(prev_clipX, prev_clipY, prev_clipWidth, prev_clipHeight);
			}
			catch(Exception ex)
			{
				// uh-oh?...
			}
		}


		
		public virtual void HandleAction(int key)
		{
			if (m_subWindow == null)
			{
				return;
			}

			// scroll up
			if (key == DashEngine.KEY_UP || key == DashEngine.KEY_2)
			{
				scrollPosition -= scroll_jump;
				if (scrollPosition < 0)
				{
					scrollPosition = 0;
				}
			}
			
			// scroll down
			if (key == DashEngine.KEY_DOWN || key == DashEngine.KEY_8)
			{
				scrollPosition += scroll_jump;
				if (scrollPosition >= (dy - m_subWindow.dy + 4))
				{
					scrollPosition = dy - m_subWindow.dy + 4;
				}
				if (scrollPosition < 0)
				{
					scrollPosition = 0;
				}
			}
		}
		
		public virtual void clearText()
		{
			m_allLinesRead = false;
			scrollPosition = 0;

			if (m_text != null)
			{
				m_text = null;
			}
		}
		
		public virtual void setPos(int x, int y)
		{
			m_subWindow.x = x;
			m_subWindow.y = y;
		}
		
		public virtual void resetScrollbar()
		{
			scrollPosition = 0;
		}
	}
}
