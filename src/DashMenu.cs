using System;
using System.Collections;

namespace Castlevania_OoS
{
    /// <summary>
    /// a vertical list of DashMenuItems drawn inside an area. the selected item
    /// is framed in the border colour; each item registers one stylus box
    /// (DashStylus.FillMenuArray) so item index i is stylus box i.
    /// </summary>
    public class DashMenu
    {
        public const int ITEM_MARGIN = 2; // space between the area edge and the item frame
        public const int ITEM_GAP = 2;    // space between two items

        /// <summary>
        /// Item order is both the draw order and the stylus box order.
        /// </summary>
        ArrayList m_items = ArrayList.Synchronized(new ArrayList(8));
        AEERect m_area;
        int m_borderColor;
        int m_fillColor;
        DashFont m_font;
        internal int m_selected;

        public DashMenu(AEERect area, int borderColor, int fillColor, DashFont font)
        {
            m_area = new AEERect(area);
            m_borderColor = borderColor;
            m_fillColor = fillColor;
            m_font = font;
            m_selected = 0;
        }

        public virtual void addItem(string name, int id)
        {
            // Items get the area width less ITEM_MARGIN on each side.
            m_items.Add(new DashMenuItem(name, id, m_area.dx - 2 * ITEM_MARGIN, m_font));
        }

        /// <summary>
        /// keys 0/9 up and 1/15 down move exactly one item and stop at the ends
        /// (no wrap, no skipping of id -1 items); 4/12 return the selected id;
        /// 2/11 and 3/13 go to the selected item; anything else returns -1.
        /// DashStylus.currMenu is not touched here: ss_PauseMenu.MouseDown uses it
        /// as its loop bound while stepping. draw() keeps it in sync.
        /// </summary>
        public virtual int HandleAction(int key)
        {
            // An empty menu returns -1 for every key before any item is indexed.
            if (m_items.Count == 0)
            {
                return -1;
            }
            switch (key)
            {
                case DashEngine.KEY_UP:
                case DashEngine.KEY_2:
                    if (m_selected > 0)
                    {
                        --m_selected;
                    }
                    return -1;
                case DashEngine.KEY_DOWN:
                case DashEngine.KEY_8:
                    if (m_selected < m_items.Count - 1)
                    {
                        ++m_selected;
                    }
                    return -1;
                case DashEngine.KEY_SELECT:
                case DashEngine.KEY_5:
                    // The item cycles its options if it has any and returns the resulting id, or
                    // its own id when it has none.
                    return ((DashMenuItem)m_items[m_selected]).HandleAction(DashEngine.KEY_SELECT);
                case DashEngine.KEY_LEFT:
                case DashEngine.KEY_4:
                    return ((DashMenuItem)m_items[m_selected]).HandleAction(DashEngine.KEY_LEFT);
                case DashEngine.KEY_RIGHT:
                case DashEngine.KEY_6:
                    return ((DashMenuItem)m_items[m_selected]).HandleAction(DashEngine.KEY_RIGHT);
                default:
                    return -1;
            }
        }

        public virtual void draw(GraphicsEngine g, int align)
        {
            // Colour and clip are saved here and restored after the loop, so the caller's state
            // survives.
            var prev_color = g.Color;
            var prev_clipX = g.getClipX();
            var prev_clipY = g.getClipY();
            var prev_clipWidth = g.getClipWidth();
            var prev_clipHeight = g.getClipHeight();

            // Set before the boxes are filled, so the stylus code sees the current selection.
            DashStylus.currMenu = m_selected;

            g.clipRect(m_area.x, m_area.y, m_area.dx, m_area.dy);

            // 0xFF00FF is the same "don't draw" marker, used here for the background.
            if (m_fillColor != 0xFF00FF)
            {
                g.setColor(m_fillColor);
                g.fillRect(m_area.x, m_area.y, m_area.dx, m_area.dy);
            }

            int left = m_area.x + ITEM_MARGIN;
            // right is the last inside pixel. For x=10, dx=100: left=12, right=107, width=95.
            int right = m_area.x + m_area.dx - ITEM_MARGIN - 1;
            int width = right - left;

            int xoff;
            if ((align & GraphicsEngine.HCENTER) != 0)
            {
                xoff = m_area.x + m_area.dx / 2;
            }
            else if ((align & GraphicsEngine.RIGHT) != 0)
            {
                xoff = right;
            }
            else
            {
                xoff = left;
            }

            // Items stack from ITEM_GAP below the top, each advancing height + ITEM_GAP; with 14
            // px items at y=0 they start at 2, 18 and 34.
            int yoff = m_area.y + ITEM_GAP;
            for (int i = 0; i < m_items.Count; i++)
            {
                DashMenuItem item = (DashMenuItem)m_items[i];
                int height = item.Height;

                // A failed item draw is swallowed so its box is still registered and box indexes
                // stay aligned with items.
                try
                {
                    item.draw(g, xoff, yoff, align);
                }
                catch (Exception ex)
                {}

                // frame the selected item (0xFF00FF means don't draw)
                if (i == m_selected && m_borderColor != 0xFF00FF)
                {
                    g.setColor(m_borderColor);
                    g.drawRect(left, yoff - 1, width - 1, height - 1);
                }

                // one stylus box per item, in order; the 3rd parameter is the right edge
                DashStylus.FillMenuArray(left, yoff - 1, right, height + ITEM_GAP - 1);

                yoff += height + ITEM_GAP;
            }

            g.Color = prev_color;
            g.setClip(prev_clipX, prev_clipY, prev_clipWidth, prev_clipHeight);
        }
    }
}
