/*
 * Edits a short string one character at a time with directional keys. The last character acts as
 * the cursor: up and down step it through the printable characters the font accepts, right appends
 * a new 'A' until MaxChars is reached, and left or clear removes the last character but never the
 * first. draw renders the text with arrow images around the cursor. It also registers each drawn
 * region with DashStylus, so the touch hit areas follow the same layout.
 */
using System.Text;

namespace Castlevania_OoS 
{
    using System;
    
    
    internal class DashEditBox
    {
        
        protected internal AEERect m_rect;
        
        protected internal DashImage m_imgArrows;
        
        protected internal DashFont m_pFont;
        
        protected internal System.Text.StringBuilder m_text;
        
        /// <summary>
        /// Length limit; the constructor raises any value below 1 to 1.
        /// </summary>
        protected internal int m_numChars;
        
        virtual public System.String Text
        {
            get
            {
                return m_text.ToString();
            }

            set
            {
                // The capacity is only an initial size for the builder, so a value longer than
                // MaxChars is kept whole.
                m_text = new StringBuilder(m_numChars);
                m_text.Append(value);
            }
        }

        virtual public int MaxChars
        {
            get
            {
                return m_numChars;
            }
        }

        virtual public int NumChars
        {
            get
            {
                return m_text.Length;
            }
        }

        public DashEditBox(AEERect area, int numChars, int fontID, int imgArrowsID)
        {
            m_rect = new AEERect(area);
            m_numChars = numChars;
            if (m_numChars < 1)
            {
                m_numChars = 1;
            }
            m_pFont = DashResourceProvider.getFont(fontID);
            m_imgArrows = DashResourceProvider.getImage(imgArrowsID);
            // The text starts as a single 'A', so HandleEvent has a last character to edit.
            m_text = new StringBuilder(numChars);
            m_text.Append("A");
        }
        
        public virtual bool HandleEvent(int wParam)
        {
            char c = m_text[m_text.Length - 1];
            if (DashEngine.getCanvasGameAction(wParam) == DashEngine.KEY_LEFT || wParam == DashEngine.KEY_CLR || wParam == DashEngine.KEY_4)
            {
                // A lone remaining character is not removed, and the key then reports false as
                // unhandled.
                if (m_text.Length > 1)
                {
                    m_text = m_text.Remove(m_text.Length - 1, 1);
                    return true;
                }
                return false;
            }
            if (DashEngine.getCanvasGameAction(wParam) == DashEngine.KEY_RIGHT || wParam == DashEngine.KEY_6)
            {
                // At the limit nothing is appended, yet the key still counts as handled.
                if (m_text.Length < m_numChars)
                {
                    m_text.Append("A");
                }
                return true;
            }
            if (DashEngine.getCanvasGameAction(wParam) == DashEngine.KEY_UP || wParam == DashEngine.KEY_2)
            {
                // Steps upward until the font accepts the character, wrapping from '~' back to
                // space. For example, if every character is valid, 'Z' becomes '[' and '~' becomes
                // ' '.
                while (true)
                {
                    c++;
                    if (c == '~' + 1)
                    {
                        c = ' ';
                    }
                    if (c < '~' + 1)
                    {
                        if (!m_pFont.isValidChar(c))
                            continue;
                        break;
                    }
                    else
                    {
                        c = ' ';
                    }
                }
                m_text[m_text.Length - 1] = c;
                return true;
            }
            if (DashEngine.getCanvasGameAction(wParam) == DashEngine.KEY_DOWN || wParam == DashEngine.KEY_8)
            {
                // Steps downward through every code, control codes included, and checks each with
                // isValidChar; reaching 0 wraps to '~'.
                while (true)
                {
                    c--;
                    if (c == 0)
                    {
                        c = '~';
                    }
                    if (m_pFont.isValidChar(c))
                        break;
                }
                m_text[m_text.Length - 1] = c;
                return true;
            }
            return false;
        }
        
        public virtual void  draw(GraphicsEngine g)
        {
            DashStylus.MENUCOUNT = 5;
            DashStylus.InitMenuArray();
            // The first hit area covers the text row; the two image-width terms cancel, so it
            // starts at m_rect.x.
            DashStylus.FillMenuArray(m_rect.x - m_imgArrows.Width + m_imgArrows.Width, m_rect.y + m_rect.dy / 2 - 8, m_rect.x + m_rect.dx, m_pFont.getHeight() * 2);
            m_pFont.drawString(g, m_text.ToString(), m_rect.x, m_rect.y + m_rect.dy / 2, 6);
            // Horizontal centre of the last character. With a per-character Width of 8 and a
            // getWidth() of 8, a three-letter text gives 2*8 + 4 = 20.
            int delta = (m_text.Length - 1) * m_pFont.Width + m_pFont.getWidth() / 2;
            m_imgArrows.draw(g, m_rect.x + delta, m_rect.y, 0, 33);
            DashStylus.FillMenuArray(m_rect.x + delta - m_imgArrows.Width / 2, m_rect.y - m_imgArrows.Height, m_rect.x + delta + m_imgArrows.Width, m_pFont.getHeight());
            m_imgArrows.draw(g, m_rect.x + delta, m_rect.y + m_rect.dy, 1, 17);
            DashStylus.FillMenuArray(m_rect.x + delta - m_imgArrows.Width / 2, m_rect.y + m_rect.dy, m_rect.x + delta - m_imgArrows.Width / 2 + m_imgArrows.Width, m_pFont.getHeight());
            // The right arrow and its hit area appear only while another character can still be
            // added.
            if (m_text.Length < m_numChars)
            {
                m_imgArrows.draw(g, m_rect.x + m_rect.dx, m_rect.y + m_rect.dy / 2 - 8, 3, 6);
                DashStylus.FillMenuArray(m_rect.x + m_rect.dx, m_rect.y + m_rect.dy / 2 - 8, m_rect.x + m_rect.dx + m_imgArrows.Width, m_pFont.getHeight());
            }
            if (m_text.Length > 1)
            {
                m_imgArrows.draw(g, m_rect.x - m_imgArrows.Width, m_rect.y + m_rect.dy / 2 - 8, 2, 6);
                if (m_text.Length >= m_numChars)
                {
                    // At the limit, a zero-size entry takes the place of the right arrow's hit
                    // area before the left arrow's area is added.
                    DashStylus.FillMenuArray(0, 0, 0, 0);
                }
                DashStylus.FillMenuArray(m_rect.x - m_imgArrows.Width, m_rect.y + m_rect.dy / 2 - 8, m_rect.x - m_imgArrows.Width + m_imgArrows.Width, m_pFont.getHeight());
            }
        }
    }
}
