/*
 * Wraps a System.Drawing Graphics in an anchor-based drawing API. Each positioned draw first
 * shifts its coordinates through Alignment by anchor flags, then draws with the current color or
 * font, or with a color-keyed ImageAttributes for images. Color, font and clip rectangle are
 * static, so every instance shares them, and the static constructor starts the clip at the primary
 * screen's bounds. The drawing methods use g directly, so SetGraphics must supply a Graphics
 * before they are called. Tick-count helpers give a rough elapsed-time readout for the debug
 * display.
 */
namespace Castlevania_OoS
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using Castlevania_OoS;

    public class GraphicsEngine
    {
        /// <summary>
        /// Directory of the running assembly; LOGFILE_PATH is built from it by plain string
        /// concatenation with a forward slash.
        /// </summary>
        public static string APP_PATH = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        public const int IGNORE = -1;
        public const int NONE = 0;
        /// <summary>
        /// Anchor flags combined with |; Alignment recognises only certain exact combinations,
        /// listed in its switch.
        /// </summary>
        public const int HCENTER = 1;
        public const int VCENTER = 2;
        public const int LEFT = 4;
        public const int RIGHT = 8;
        public const int TOP = 0x10;
        public const int BOTTOM = 0x20;
        public static string LOGFILE_PATH = (APP_PATH + "/LogFile.txt");
        public static string RES_PATH = "/res";
        public Graphics g;
        public static int SCREEN_HEIGHT;
        public static int SCREEN_WIDTH;
        private GraphicsEngine sGraphics;
        public static Color currentColor;
        public static Font currentFont;
        public static int clipX;
        public static int clipY;
        public static int clipW;
        public static int clipH;
        public static int TRANS_NONE;
        public static int TRANS_MIRROR;
        public static int UP;
        public static int DOWN;
        public static int FIRE;
        public static int KEY_NUM5;
        /// <summary>
        /// Tick count stored by PerfStart and read by PerfLog.
        /// </summary>
        public static long PerfCounter;
        /// <summary>
        /// One ImageAttributes reused by every color-keyed draw; its color key is reset from the
        /// image's top-left pixel right before each such draw.
        /// </summary>
        private ImageAttributes imageTransperent = new ImageAttributes();
        private DashEngine _dash;
        public static previousClipRegion preClipRegion;

        public GraphicsEngine()
        {
        }

        public GraphicsEngine(DashEngine dashEngine)
        {
            this._dash = dashEngine;
        }

        public Graphics GetGraphics()
        {
            return this.g;
        }

        public void SetGraphics(Graphics graphics)
        {
            this.g = graphics;
        }

        public bool GraphicsIsNull()
        {
            return (this.g == null);
        }

        public void setClearAll(Color c)
        {
            this.g.Clear(c);
        }

        public void drawRegion(Image src, int x_src, int y_src, int width, int height, int transform, int x_dest, int y_dest, int anchor)
        {
            // The anchor is applied to the destination point using the region's size, not the
            // whole image's size.
            this.Alignment(ref x_dest, ref y_dest, width, height, anchor);
            if (transform == TRANS_MIRROR)
            {
                // mirror through the transform: libgdiplus does not draw a source rect with a negative width
                System.Drawing.Drawing2D.GraphicsState unmirrored = this.g.Save();
                // Mirrors about the vertical centre of the destination rectangle: the transform
                // maps x to 2*x_dest + width - x, so with x_dest 10 and width 20 the span 10..30
                // maps onto 30..10, the same screen area flipped. Save and Restore keep the flip
                // from reaching later draws.
                this.g.TranslateTransform(2 * x_dest + width, 0f);
                this.g.ScaleTransform(-1f, 1f);
                // src must be a Bitmap, since the key color is read from its pixel (0, 0). When
                // that ARGB equals either of the two values below, every pixel of that exact color
                // is drawn transparent; otherwise the region is drawn as is.
                int topLeft = ((Bitmap) src).GetPixel(0, 0).ToArgb();
                if ((topLeft == -1) || (topLeft == -65281))
                {
                    this.imageTransperent.SetColorKey(System.Drawing.Color.FromArgb(topLeft), System.Drawing.Color.FromArgb(topLeft));
                    this.g.DrawImage(src, new System.Drawing.Rectangle(x_dest, y_dest, width, height), x_src, y_src, width, height, GraphicsUnit.Pixel, this.imageTransperent);
                }
                else
                {
                    this.g.DrawImage(src, new System.Drawing.Rectangle(x_dest, y_dest, width, height), new System.Drawing.Rectangle(x_src, y_src, width, height), GraphicsUnit.Pixel);
                }
                this.g.Restore(unmirrored);
            }
            else
            {
                int topLeft = ((Bitmap) src).GetPixel(0, 0).ToArgb();
                if ((topLeft == -1) || (topLeft == -65281))
                {
                    this.imageTransperent.SetColorKey(System.Drawing.Color.FromArgb(topLeft), System.Drawing.Color.FromArgb(topLeft));
                    this.g.DrawImage(src, new System.Drawing.Rectangle(x_dest, y_dest, width, height), x_src, y_src, width, height, GraphicsUnit.Pixel, this.imageTransperent);
                }
                else
                {
                    // Unkeyed, unmirrored regions use the overload taking a destination point, so
                    // the drawn size comes from the source rectangle.
                    this.g.DrawImage(src, x_dest, y_dest, new System.Drawing.Rectangle(x_src, y_src, width, height), GraphicsUnit.Pixel);
                }
            }
        }

        public void clipRect(int x, int y, int width, int height)
        {
            // Only the shared static fields change and the clip on g is left as it was, so this
            // affects just what the getClip methods and GetPreviousClipRegion report.
            clipX = x;
            clipY = y;
            clipW = width;
            clipH = height;
        }

        public void setClip(int x, int y, int width, int height)
        {
            // Same effect as clipRect: stores the rectangle in the shared statics without changing
            // g.
            clipX = x;
            clipY = y;
            clipW = width;
            clipH = height;
        }

        public void drawImage(Image img, int x, int y, int anchor)
        {
            // Null images draw nothing. Otherwise the whole image is aligned by its own size and
            // keyed as in drawRegion, with the same Bitmap requirement.
            if (img != null)
            {
                this.Alignment(ref x, ref y, img.Width, img.Height, anchor);
                int topLeft = ((Bitmap) img).GetPixel(0, 0).ToArgb();
                if ((topLeft == -1) || (topLeft == -65281))
                {
                    this.imageTransperent.SetColorKey(System.Drawing.Color.FromArgb(topLeft), System.Drawing.Color.FromArgb(topLeft));
                    this.g.DrawImage(img, new System.Drawing.Rectangle(x, y, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, this.imageTransperent);
                }
                else
                {
                    this.g.DrawImage(img, x, y);
                }
            }
        }

        public int getClipX()
        {
            return clipX;
        }

        public int getClipY()
        {
            return clipY;
        }

        public int getClipWidth()
        {
            return clipW;
        }

        public int getClipHeight()
        {
            return clipH;
        }

        public Color Color
        {
            get
            {
                return currentColor;
            }
            set
            {
                currentColor = value;
            }
        }

        public Font getFont()
        {
            return currentFont;
        }

        public void setFont(Font font)
        {
            currentFont = font;
        }

        public void setColor(Color c)
        {
            currentColor = c;
        }

        public void setColor(int rgb)
        {
            // The alpha byte of rgb is replaced with 255, so 0x00112233 becomes opaque 0xFF112233.
            currentColor = Color.FromArgb(255, Color.FromArgb(rgb));
        }

        public void setColor(int red, int green, int blue)
        {
            currentColor = Color.FromArgb(red, green, blue);
        }

        public int getColor()
        {
            return currentColor.ToArgb();
        }

        public void drawChars(char[] data, int off, int len, int x, int y, int anchor)
        {
        }

        public void drawChar(char data, int x, int y, int anchor)
        {
        }

        public void drawString(string str, int x, int y, int anchor)
        {
            // The measured float size is truncated to int before anchoring, so centring can be off
            // by a fraction of a pixel.
            SizeF size = this.g.MeasureString(str, currentFont);
            this.Alignment(ref x, ref y, (int) size.Width, (int) size.Height, anchor);
            using (SolidBrush brush = new SolidBrush(currentColor))
                this.g.DrawString(str, currentFont, brush, x, y);
        }

        public void drawString(string s, int x, int y, int anchor, bool Transparent)
        {
            SizeF size = this.g.MeasureString(s, currentFont);
            this.Alignment(ref x, ref y, (int) size.Width, (int) size.Height, anchor);
            using (SolidBrush brush = new SolidBrush(currentColor))
                this.g.DrawString(s, currentFont, brush, x, y);
        }

        public void drawSubstring(string s, int offset, int len, int x, int y, int anchor, bool Transparent)
        {
            // The substring is cut first, so offset and len must lie within s or Substring throws.
            this.drawString(s.Substring(offset, len), x, y, anchor);
        }

        public void fillRect(int x, int y, int width, int height)
        {
            // Zero or negative sizes draw nothing.
            if ((width > 0) && (height > 0))
            {
                using (SolidBrush brush = new SolidBrush(currentColor))
                    this.g.FillRectangle(brush, x, y, width, height);
            }
        }

        public void drawRect(int x, int y, int width, int height)
        {
            if ((width > 0) && (height > 0))
            {
                using (Pen pen = new Pen(currentColor))
                    this.g.DrawRectangle(pen, x, y, width + 1, height + 1);
            }
        }

        public void drawLine(int x1, int y1, int x2, int y2)
        {
            using (Pen pen = new Pen(currentColor))
                this.g.DrawLine(pen, x1, y1, x2, y2);
        }

        private System.Drawing.Rectangle GetPreviousClipRegion()
        {
            return new System.Drawing.Rectangle(this.getClipX(), this.getClipY(), this.getClipWidth(), this.getClipHeight());
        }

        private System.Drawing.Rectangle GetIntersetionClipRegion(System.Drawing.Rectangle rect1, System.Drawing.Rectangle rect2)
        {
            return System.Drawing.Rectangle.Intersect(rect1, rect2);
        }

        public void Paint(Graphics gf, Image img)
        {
        }

        public static int CurrentTimeMillis()
        {
            // Environment.TickCount gives milliseconds since system start in an int that wraps
            // after about 24.9 days.
            return Environment.TickCount;
        }

        public static void PerfStart()
        {
            PerfCounter = CurrentTimeMillis();
        }

        public static void PerfLog(bool display)
        {
            if (display)
            {
                // Shows the milliseconds elapsed since the last PerfStart; with no PerfStart
                // before it, PerfCounter is 0 and the value is the full tick count.
                DashEngine.DebugDisplay = (CurrentTimeMillis() - PerfCounter).ToString();
            }
        }

        public void Alignment(ref int x, ref int y, int objWidth, int objHeight, int align)
        {
            // Matches only exact flag combinations and moves the point from the anchor to the
            // top-left corner. LEFT, TOP, TOP|LEFT and any unlisted mix such as VCENTER|LEFT leave
            // x and y unchanged. Example: HCENTER|VCENTER at (100, 50) for a 31 by 20 object gives
            // (85, 40), since 31/2 is 15 in integer division.
            switch (align)
            {
                case NONE:
                {
                    return;
                }
                case HCENTER:
                case HCENTER | TOP:
                {
                    x = x - (objWidth / 2);
                    return;
                }
                case VCENTER:
                {
                    y = y - (objHeight / 2);
                    return;
                }
                case HCENTER | VCENTER:
                {
                    x = x - (objWidth / 2);
                    y = y - (objHeight / 2);
                    return;
                }
                case RIGHT:
                case RIGHT | TOP:
                {
                    x = x - objWidth;
                    return;
                }
                case BOTTOM:
                case BOTTOM | LEFT:
                {
                    y = y - objHeight;
                    return;
                }
                case BOTTOM | HCENTER:
                {
                    x = x - (objWidth / 2);
                    y = y - objHeight;
                    return;
                }
                case BOTTOM | RIGHT:
                {
                    x = x - objWidth;
                    y = y - objHeight;
                    return;
                }
                default:
                    return;
            }
        }

        static GraphicsEngine()
        {
            // The clip starts as the whole primary screen from (0, 0), and TRANS_MIRROR must match
            // the transform value callers pass to drawRegion.
            SCREEN_WIDTH = Screen.PrimaryScreen.Bounds.Width;
            SCREEN_HEIGHT = Screen.PrimaryScreen.Bounds.Height;
            clipW = SCREEN_WIDTH;
            clipH = SCREEN_HEIGHT;
            TRANS_NONE = 0;
            TRANS_MIRROR = 2;
            UP = 0x40;
            DOWN = 0x80;
            FIRE = 0x100;
            KEY_NUM5 = 12;
            currentColor = Color.Empty;
            // The font starts null, so setFont must be called before drawString, whose
            // MeasureString needs a font.
            currentFont = null;
        }

        public struct previousClipRegion
        {
            public int preClipX;
            public int preClipY;
            public int preClipHeight;
            public int preClipWidth;
        }
    }
}
