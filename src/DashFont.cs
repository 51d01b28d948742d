/*
 * Draws text in one of two modes, chosen by the constructor. In bitmap mode, each character of a
 * format string owns one equal-width cell of an image fetched through FS. In system mode, a
 * System.Drawing font is rendered by GraphicsEngine. Init derives the cell size and the optional
 * case override from the image and its metadata. drawString and drawString_faster map each
 * character to its cell index in the format string, while size queries measure system fonts with
 * GDI+ and cache the result in fields that hold -1 until first measured.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Castlevania_OoS
{
	public class DashFont
	{
		/// <summary>
		/// File ID of the glyph strip, looked up again through FS.getImageRaw on every draw.
		/// </summary>
		private int m_img;
		private string m_format;
		private int m_charWidth;
		private int m_charHeight;

		private bool m_isSystemFont;
		private System.Drawing.Font m_systemFont;

		private static Bitmap dummyBitmap = new Bitmap(1, 1);
		public static int FORCE_CASE_NONE = 0;
		public static int FORCE_CASE_UPPER = 1;
		public static int FORCE_CASE_LOWER = 2;

		private const int ALIGN_HCENTER = 1;
		private const int ALIGN_VCENTER = 2;
		private const int ALIGN_LEFT = 4;
		private const int ALIGN_RIGHT = 8;
		private const int ALIGN_TOP = 16;
		private const int ALIGN_BOTTOM = 32;

		private int m_forceCase = FORCE_CASE_NONE;
		private int m_sysFontColor = 0xFFFFFF;

		/// <summary>
		/// -1 means not yet measured; a failed measurement also returns -1, so the next call
		/// measures again.
		/// </summary>
		private int systemFontHeight = -1;
		private int systemFontWidth = -1;

		public DashFont(int fileID, string format)
		{
			Init(fileID, format);
		}

		public DashFont(int fileID)
		{
			// Reads the character order from metadata slot 0 of the same file.
			Init(fileID, (string)FS.getMeta(fileID, 0));
		}

		public DashFont(Font font)
		{
			m_systemFont = font;
			m_isSystemFont = true;
		}

		private void Init(int fileID, string format)
		{
			m_img = fileID;
			m_format = format;

			Image img = FS.getImageRaw(m_img);

			if (img == null)
				return;

			// Every glyph cell has the same width; for example, a 320-pixel strip with a
			// 32-character format gives 10-pixel cells. If the image is null the method returns
			// before this, and both sizes stay 0.
			m_charWidth = img.Width / m_format.Length;
			m_charHeight = img.Height;

			try
			{
				if (FS.getMeta(fileID, 1) != null)
				{
					// Metadata slot 1, when present, must hold an int matching one of the
					// FORCE_CASE values.
					m_forceCase = (int)FS.getMeta(fileID, 1); //overwrite the value.
				}
				else
				{
					m_forceCase = FORCE_CASE_NONE;
				}
			}
			catch (NullReferenceException)
			{
				m_forceCase = FORCE_CASE_NONE;
			}
		}

		public void setColor(int color)
		{
			m_sysFontColor = color;
		}

		public virtual int Color
		{
			get
			{
				return m_sysFontColor;
			}
			set
			{
				m_sysFontColor = value;
			}
		}

		public virtual int Height
		{
			get
			{
				return getHeight();
			}
		}

		public virtual int Width
		{
			get
			{
				if (m_isSystemFont)
				{
					// Creates and disposes a control on each read instead of using the width
					// cached by getWidth.
					using (Control control = new Control())
					using (System.Drawing.Graphics g = control.CreateGraphics())
						return (int)Math.Abs(g.MeasureString("W", m_systemFont).Width);
				}
				return m_charWidth;
			}
		}
		

		public virtual void forceCase(int force)
		{
			m_forceCase = force;
		}

		public virtual int getIndex(char ch)
		{
			return m_format.IndexOf(ch);
		}

		public virtual bool isValidChar(char ch)
		{
			return getIndex(ch) != -1;
		}

		public virtual void drawString(GraphicsEngine g, string str, int x, int y, int align)
		{
			if (m_isSystemFont)
			{
				g.setFont(m_systemFont);
				int oldColor = g.getColor();
				g.setColor(m_sysFontColor);
				g.drawString(str, x, y, align);
				g.setColor(oldColor);
				return;
			}

			Image img = FS.getImageRaw(m_img);

			if (img == null)
				return;

			if ((align & ALIGN_HCENTER) != 0)
			{
				// Shifts left by half the total width; for example, 5 characters in 8-pixel cells
				// move x left by 20.
				x -= (str.Length * this.m_charWidth) / 2;
			}
			else if ((align & ALIGN_RIGHT) != 0)
			{
				x -= str.Length * this.m_charWidth;
			}

			if ((align & ALIGN_VCENTER) != 0)
			{
				y -= m_charHeight / 2;
			}
			else if ((align & ALIGN_BOTTOM) != 0)
			{
				y -= m_charHeight;
			}

			//Instead of drawing in lower or upper case, transform
			//the string.
			if (m_forceCase != FORCE_CASE_NONE)
			{
				if (m_forceCase == FORCE_CASE_UPPER)
				{
					str = str.ToUpper();
				}
				if (m_forceCase == FORCE_CASE_LOWER)
				{
					str = str.ToLower();
				}
			}

			for (int i = 0; i < str.Length; i++)
			{
				// Characters absent from the format are not drawn but still take up a cell,
				// because the position uses i rather than a count of drawn glyphs.
				int frameIndex = m_format.IndexOf(str[i]);

				if (frameIndex != -1)
				{
					// Copies only the source rectangle starting at frameIndex * m_charWidth out of
					// the strip.
					DashImage.drawImage(g, img, x + i * m_charWidth, y, frameIndex * m_charWidth, 0, m_charWidth, m_charHeight, ALIGN_LEFT | ALIGN_TOP);
				}
			}
		}

		protected internal virtual void drawString_faster(GraphicsEngine g, string str, int x, int y)
		{
			if (m_isSystemFont)
			{
				g.setFont(m_systemFont);
				int oldColor = g.getColor();
				g.setColor(m_sysFontColor);
				g.drawString(str, x, y, ALIGN_LEFT | ALIGN_TOP);
				g.setColor(oldColor);
				return;
			}

			int frameIndex;
			Image img = FS.getImageRaw(m_img);
			int clipX = g.getClipX(), clipY = g.getClipY(), clipW = g.getClipWidth(), clipH = g.getClipHeight();

			for (int i = 0; i < str.Length; i++)
			{
				frameIndex = m_format.IndexOf(str[i]);

				if (frameIndex != -1)
				{
					int xx = (x + i * m_charWidth);
					// Clips to one glyph cell and draws the whole strip shifted left by frameIndex
					// cells, so only the wanted glyph shows through; the caller's clip saved above
					// is restored after the loop.
					g.setClip(xx, y, m_charWidth, m_charHeight);
					g.drawImage(img, xx - frameIndex * m_charWidth, y, ALIGN_LEFT | ALIGN_TOP);
				}
			}
			g.setClip(clipX, clipY, clipW, clipH);
		}

		public int getHeight()
		{
			if (m_isSystemFont)
			{
				if (systemFontHeight == -1)
					systemFontHeight = GetSystemFontHeight();
				return systemFontHeight;
			}
			else
				return m_charHeight;
		}

		private int GetSystemFontHeight()
		{
			try
			{
				System.Drawing.Graphics g;
				g = System.Drawing.Graphics.FromImage(dummyBitmap);

				int height = (int)Math.Abs(g.MeasureString("A", m_systemFont).Height);
				g.Dispose();

				return height;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		private int GetSystemFontWidth()
		{
			try
			{
				System.Drawing.Graphics g;
				g = System.Drawing.Graphics.FromImage(dummyBitmap);

				int width = (int)Math.Abs(g.MeasureString("W", m_systemFont).Width);
				g.Dispose();

				return width;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		public int getWidth()
		{
			if (m_isSystemFont)
			{
				if (systemFontWidth == -1)
					systemFontWidth = GetSystemFontWidth();

				return systemFontWidth;
			}
			else
				return m_charWidth;
		}

		public int charWidth(char chr)
		{
			int width = 0;

			if (m_isSystemFont)
			{
				System.Drawing.Graphics g;
				g = System.Drawing.Graphics.FromImage(dummyBitmap);
				width = (int)Math.Abs(g.MeasureString(chr.ToString(), m_systemFont).Width);
				g.Dispose();
			}
			else
				width = m_charWidth;

			return width;
		}

		public virtual int stringWidth(string str)
		{
			// Multiplies the fixed cell width by the character count, in either mode.
			return m_charWidth*str.Length;
		}

		public virtual string[] wrap(string text, int width)
		{
			// Wrapping measures with this font; the case override is applied afterwards to each
			// returned line.
			string []wordWrapped = WordWrap.WrapString(width, text, this);

			if (this.m_forceCase != FORCE_CASE_NONE)
			{
				for (int i = 0; i < wordWrapped.Length; i++)
				{
					if (m_forceCase == FORCE_CASE_UPPER)
					{
						wordWrapped[i] = wordWrapped[i].ToUpper();
					}
					if (m_forceCase == FORCE_CASE_LOWER)
					{
						wordWrapped[i] = wordWrapped[i].ToLower();
					}
				}
			}

			return wordWrapped;
		}

		public System.Drawing.Image changeFontColor(System.Drawing.Image img, int width, int height)
		{
			try
			{
				System.Drawing.Color[,] color = new System.Drawing.Color[width, height];

				int counter, counter2;

				for (counter = 0; counter < width; counter++)
				{
					for (counter2 = 0; counter2 < height; counter2++)
					{
						color[counter, counter2] = ((Bitmap)img).GetPixel(counter, counter2);
					}
				}
				Bitmap changed = new Bitmap(width, height);
				// Forces alpha to 255, since the default color 0xFFFFFF has a zero alpha byte when
				// read as ARGB.
				System.Drawing.Color color2 = System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(this.Color));
				for (int counter3 = 0; counter3 < width; counter3++)
				{
					for (int counter4 = 0; counter4 < height; counter4++)
					{
						// Pure white pixels become the font color, and every other pixel becomes
						// white.
						if (color[counter3, counter4].ToArgb() == System.Drawing.Color.White.ToArgb())
							changed.SetPixel(counter3, counter4, color2);
						else
							changed.SetPixel(counter3, counter4, System.Drawing.Color.White);
					}
				}
				return changed;
			}
			catch (Exception)
			{
				// Any failure, such as an image that is not a Bitmap or a size larger than the
				// image, yields null.
				return null;
			}
		}
	}
}
