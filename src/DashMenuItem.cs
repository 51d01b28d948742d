/*
 * Holds one menu row made of a label plus optional choices, kept in two parallel lists where index
 * 0 is the label and indices 1 and up are choices. currOption indexes both lists. It stays 0 until
 * the first choice is added, and after that it cycles among 1..Count-1 on key presses. draw shows
 * the label and, if choices exist, the current choice beneath it.
 */
using System;
using System.Collections;

namespace Castlevania_OoS
{
    /// <summary>
    /// the below class has been modified to provide a multi word option menu
    /// instead of a single option menu .
    /// </summary>
    public class DashMenuItem
    {
        /// <summary>
        /// Entry i of m_option and entry i of m_ID always describe the same label or choice.
        /// </summary>
        ArrayList m_option = ArrayList.Synchronized(new ArrayList(2));
        internal int currOption;
        ArrayList m_ID = ArrayList.Synchronized(new ArrayList(2));
        DashFont m_font;
        int m_width;
        int m_height;

        /// <summary>
        /// Takes a zero-based choice index. With two choices (Count 3), value 1 becomes 2 and is
        /// accepted, while value 2 becomes 3 and is ignored.
        /// </summary>
        public virtual int Selected
        {
            set
            {
                value++; // real index is offset by 1 due to text field
                if (value < 1 || value >= m_ID.Count) return;
                currOption = value;
            }
        }

        /// <summary>
        /// Before any choice exists, currOption is 0, so this returns the label's id.
        /// </summary>
        public virtual int CurrOption
        {
            get
            {
                return (int)m_ID[currOption];
            }
        }

        public virtual int Height
        {
            get
            {
                return m_height;
            }
        }

        public DashMenuItem(string name, int id, int width, DashFont font)
        {
            m_width = width;
            m_font = font;
            DashScrollableText myOption = new DashScrollableText(name, m_width, m_font);
            m_height = myOption.Height + 2;
            m_option.Add(myOption);
            addID(id);
        }

        public virtual void addID(int id)
        {
            m_ID.Add(id);
        }

        public virtual void addOption(string opt, int id)
        {
            DashScrollableText myOption = new DashScrollableText(opt, m_width, m_font);
            // The height is the label height plus the tallest choice height plus 2 of spacing.
            m_height = Math.Max(m_height, myOption.Height + 2 + ((DashScrollableText)m_option[0]).Height);
            
            // The first choice added moves the selection off the label to index 1.
            if (!hasOptions())
            {
                currOption = 1;
            }
            m_option.Add(myOption);
            addID(id);
        }

        /// <summary>
        /// Returns the id of the entry selected after the move, or -1 for any other key; KEY_SELECT
        /// moves exactly like KEY_RIGHT. With Count 3 and currOption 2, a right press reaches 3 and
        /// wraps to 1.
        /// </summary>
        public virtual int HandleAction(int key)
        {
            switch (key)
            {
                case DashEngine.KEY_LEFT:
                    if (hasOptions())
                    {
                        --currOption;
                        // A left press from the first choice wraps to the last one; with Count 3
                        // it goes from 1 to 2.
                        if (currOption < 1) currOption = m_ID.Count - 1;
                    }
                    return (int)m_ID[currOption];
                case DashEngine.KEY_RIGHT:
                    if (hasOptions())
                    {
	                    ++currOption;
                      if (currOption == m_ID.Count) currOption = 1;
                    }
                    return (int)m_ID[currOption];
                case DashEngine.KEY_SELECT:
                    if (hasOptions())
                    {
                        ++currOption;
		                if (currOption == m_ID.Count) currOption = 1;
                    }
                    return (int)m_ID[currOption];
                default:
                    return -1;
            }
        }

        public virtual bool hasOptions()
        {
            return m_ID.Count > 1;
        }

        public virtual void draw(GraphicsEngine g, int xoff, int yoff, int align)
        {
            DashScrollableText myOption = (DashScrollableText)m_option[0];
            myOption.draw(g, xoff, yoff, align);
            if (hasOptions())
            {
                // The choice is drawn 2 pixels below the label, matching the spacing counted in
                // m_height.
                yoff += myOption.Height + 2;
                ((DashScrollableText)m_option[currOption]).draw(g, xoff, yoff, align);
            }
        }
    }
}
