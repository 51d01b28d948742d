/*
 * Draws and runs the inventory screen: health and mana bars at the top, a grid of item icons with
 * counts, and a scrollable name-and-description box below. The constructor and ppcResizeInventory
 * lay out both bordered boxes from the screen size and the border image sizes, then select the
 * first occupied slot. Render rebuilds that layout when DashEngine.ReSizeMenuFlag is set, and
 * registers one stylus area per slot so MouseDown can map taps to slot indices. KeyPressed moves
 * the selection between occupied slots, scrolls the text, uses an item through the player, or
 * returns to the pause state.
 */
using System;

namespace Castlevania_OoS
{
    public class TwoInt
    {
        public TwoInt() { }
        internal int item1 = 0;
        internal int item2 = 0;
    }

    //***************************************************************************************
    public class ss_InventoryMenu : AppState, Game_Defines, SPDefines
    {
        /// <summary>
        /// Slot count of m_player.m_inventory; every inventory loop here walks indices 0 through
        /// 20.
        /// </summary>
        private const int MAX_INVENTORY = 21;
        /// <summary>
        /// A successful use of any slot above this index closes the menu through RequestDestroy;
        /// slots 0 through 11 keep the menu open.
        /// </summary>
        private const int ITEM_LIFE_MAX = 11;

        private const int KEY_UP = 0;
        private const int KEY_DOWN = 1;
        private const int KEY_LEFT = 2;
        private const int KEY_RIGHT = 3;
        private const int KEY_FIRE = 4;
        private const int KEY_BACK = 7;
        /// <summary>
        /// The KEY_ALT_* codes share their case blocks with the matching primary keys, so both act
        /// the same.
        /// </summary>
        private const int KEY_ALT_UP = 9;
        private const int KEY_ALT_LEFT = 11;
        private const int KEY_ALT_FIRE = 12;
        private const int KEY_ALT_RIGHT = 13;
        private const int KEY_ALT_DOWN = 15;

        private const int ANCHOR_TOP_LEFT = 20;
        private const int ANCHOR_CENTER = 3;

        private const string IDS_PLAYER = "AVATAR";
        /// <summary>
        /// State name requested when the back key leaves this screen.
        /// </summary>
        private const string DASH_PAUSE_STATE = "ss_PauseMenu";

        protected internal DashBorderedRect m_txtBox = null;
        protected internal DashBorderedRect m_items = null;
        protected internal DashScrollableText m_txt = null;
        protected internal int m_ipl = 0; // items per line
        /// <summary>
        /// Slot index whose name and description are shown; -1 means nothing is selected, which the
        /// constructor and KeyPressed set when no slot holds a positive count.
        /// </summary>
        protected internal int m_itemSelected = 0;
        protected internal AvatarSimon m_player = null;
        protected internal AppStateHandler m_handler = null;

        /// <summary>
        /// Index of the last slot visited by Render's grid loop, which is 20 after a full pass.
        /// MouseDown accepts slot hits only up to it and queries entries inventoryIndex + 1 and + 2
        /// for scrolling. It keeps its old value when the grid is skipped.
        /// </summary>
        private int inventoryIndex = 0;

        /// <summary>
        /// Takes the player from the handler's assets and builds the layout. ppcResizeInventory
        /// repeats these same steps, so any layout change must be made in both places.
        /// </summary>
        public ss_InventoryMenu(AppStateHandler handler)
        {
            m_handler = handler;
            m_player = (AvatarSimon)handler.getAsset(IDS_PLAYER);

            AEERect rect = new AEERect();
            int Spacer = 8;

            // The item box starts one corner image in from the left. It sits below a corner
            // height, two large-font rows for the HP and MP bars, the 2-pixel gap Render leaves
            // between them, and an 8-pixel spacer.
            rect.x = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
            rect.y = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height +
                      (DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height * 2) + 2 + Spacer;
            rect.dx = DashResourceProvider.ScreenWidth - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width * 2);
            //Upper 3/4ths
            rect.dy = (DashResourceProvider.ScreenHeight * 3 / 4) - rect.y - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height * 2);

            m_items = new DashBorderedRect(rect, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);

            rect.x = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
            // The text box begins two corner heights below the item box's bottom edge, leaving
            // room for the borders of both boxes.
            rect.y = m_items.Area.y + m_items.Area.dy + (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height * 2);
            rect.dx = DashResourceProvider.ScreenWidth - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width * 2);
            // Takes the bottom quarter of the screen, less one corner height.
            rect.dy = (DashResourceProvider.ScreenHeight / 4) - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height);

            m_txtBox = new DashBorderedRect(rect, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);

            // The text area is widened by 3 pixels on each side beyond the box's rect.
            rect.x -= 3;
            rect.dx += 6;
            m_txt = new DashScrollableText(rect, 0xffffff, 0xff00ff, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
            m_txt.Text = " ";

            // Icons per grid row come from the widened text rect's width. For example, a 240-wide
            // screen with 8-pixel corners gives 224 + 6 = 230, and 24-pixel icons give 9 per row,
            // which is 216 pixels.
            m_ipl = rect.dx / DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width;
            // Stays -1 unless some slot has a positive count; otherwise the lowest such slot is
            // selected.
            m_itemSelected = -1;
            for (int i = 0; i < MAX_INVENTORY; i++)
            {
                if (m_player.m_inventory[i] > 0)
                {
                    m_itemSelected = i;
                    // The shown text is the item name, a blank line, then the description with
                    // each '^' turned into a line break. Both string arrays are indexed by slot
                    // number.
                    m_txt.Text = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[m_itemSelected] + "\n\n" + DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS)[m_itemSelected].Replace('^', '\n');
                    break;
                }
            }
        }

        /// <summary>
        /// Draws in a fixed order: black background, HP and MP bars, then (after any pending
        /// re-layout) both boxes, the grid or an empty notice, and finally the text over its box.
        /// </summary>
        public void Render(GraphicsEngine g)
        {
            g.setColor(0);
            g.fillRect(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);


            int padding = 5;
            DashFont font = DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE);

            // Reserves width for "HP ", the current and maximum health digits, "/", padding on
            // both sides and 2 pixels. The MP row reuses this width, so both bars have the same
            // length.
            int textWidth = font.stringWidth("HP ") + font.stringWidth(Convert.ToString(m_player.Health)) + font.stringWidth("/") + font.stringWidth(Convert.ToString(m_player.MaxHealth)) + padding * 2 + 2;

            int y = 0;

            int x = padding;

            font.drawString(g, "HP ", x, y, ANCHOR_TOP_LEFT);

            //Health
            int healthPercent = (m_player.Health * 100) / m_player.MaxHealth;
            if (healthPercent < 0)
                healthPercent = 0;

            // Bar length is whatever the text leaves. For example, 240 - 60 = 180, so 30% fills 30
            // * 180 / 100 = 54 pixels.
            int movingWidth = DashResourceProvider.ScreenWidth - textWidth;
            x += font.stringWidth("HP ");
            g.setColor(0x7A7A7A);
            g.fillRect(x, y, movingWidth, font.Height);

            //Fill 'er up
            g.setColor(0xE00000);
            g.fillRect(x, y, healthPercent * movingWidth / 100, font.Height);
            //Highlight the top
            g.setColor(0xF878E0);
            // A quarter-height band just above the middle of the filled part, drawn over the red
            // fill.
            g.fillRect(x, y + (font.Height / 2) - 1, healthPercent * movingWidth / 100, font.Height / 4);
            //Shadow the bottom
            g.setColor(0xA0A0A0);
            // Starts where the fill ends and covers the rest of the bar, so fill and shadow
            // together span movingWidth.
            g.fillRect(x + (healthPercent * movingWidth / 100), 
                        y + (font.Height / 2) - 1, 
                            movingWidth - (healthPercent * movingWidth / 100), font.Height / 4);

            // The number text starts 2 pixels after the end of the bar.
            x += movingWidth + 2;
            font.drawString(g, Convert.ToString(m_player.Health), x, y, ANCHOR_TOP_LEFT);
            x += font.stringWidth(Convert.ToString(m_player.Health));
            font.drawString(g, "/", x, y, ANCHOR_TOP_LEFT);
            x += font.stringWidth("/");
            font.drawString(g, Convert.ToString(m_player.MaxHealth), x, y, ANCHOR_TOP_LEFT);
            x = padding;
            y += font.Height + 2;

            //MP
            font.drawString(g, "MP ", x, y, ANCHOR_TOP_LEFT);
            x += font.stringWidth("MP ");
            g.setColor(0x7A7A7A);
            g.fillRect(x, y, movingWidth, font.Height);

            // Computed the same way as the health percentage, scaled to the same bar length.
            int manaPercent = (m_player.Mana * 100) / m_player.MaxMana;


            //Fill 'er up
            g.setColor(0x00D008);
            g.fillRect(x, y, manaPercent * movingWidth / 100, font.Height);
            //Highlight the top
            g.setColor(0xD0F858);
            g.fillRect(x, y + (font.Height / 2) - 1, manaPercent * movingWidth / 100, font.Height / 4);
            //Shadow the bottom
            g.setColor(0xA0A0A0);
            g.fillRect(x + (manaPercent * movingWidth / 100),
                        y + (font.Height / 2) - 1,
                            movingWidth - (manaPercent * movingWidth / 100), font.Height / 4);

            x += movingWidth + 2;
            font.drawString(g, Convert.ToString(m_player.Mana), x, y, ANCHOR_TOP_LEFT);
            x += font.stringWidth(Convert.ToString(m_player.Mana));
            font.drawString(g, "/", x, y, ANCHOR_TOP_LEFT);
            x += font.stringWidth("/");
            font.drawString(g, Convert.ToString(m_player.MaxMana), x, y, ANCHOR_TOP_LEFT);
            

            // The flag is cleared before the rebuild so the layout is redone once. The rebuild
            // also resets the selection to the first occupied slot.
            if (DashEngine.ReSizeMenuFlag)
            {
                DashEngine.ReSizeMenuFlag = false;
                ppcResizeInventory();
            }
            m_items.Draw(g);
            m_txtBox.Draw(g);
            if (m_itemSelected != -1)
            {
                // The hit-area list is rebuilt every frame with 23 entries: the 21 slots plus the
                // two entries, indices 21 and 22, that MouseDown queries for scrolling.
                DashStylus.MENUCOUNT = 23;
                DashStylus.InitMenuArray();

                inventoryIndex = 0;
                // Rounds up to whole rows: with 9 per row, 21 / 9 = 2 remainder 3, giving 3 rows.
                int nlines = MAX_INVENTORY / m_ipl;
                if (MAX_INVENTORY % m_ipl != 0)
                {
                    nlines++;
                }
                for (int j = 0; j < nlines; j++)
                {
                    for (int i = 0; i < m_ipl; i++)
                    {
                        // Stops the last, partial row at slot 20.
                        if (((j * m_ipl) + i) >= MAX_INVENTORY)
                        {
                            break;
                        }
                        // Empty slots still register a zero-sized area, so hit-area numbers stay
                        // equal to slot indices.
                        if (m_player.m_inventory[(j * m_ipl) + i] <= 0)
                        {
                            DashStylus.FillMenuArray(0, 0, 0, 0);
                            inventoryIndex = (j * m_ipl) + i;
                            continue;
                        }
                        // The image frame index equals the slot index, so the power-up strip's
                        // frame order must follow slot order.
                        DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).draw(g, m_items.Area.x + i * DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width,
                            m_items.Area.y + j * DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height,
                            (j * m_ipl) + i, ANCHOR_TOP_LEFT);

                        int cellX = m_items.Area.x + i * DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width;
                        int cellY = m_items.Area.y + j * DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
                        // The area is registered with the cell's left x, top y, right-edge x and
                        // height.
                        int w = cellX + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width;
                        int h = DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
                        DashStylus.FillMenuArray(cellX, cellY, w, h);
                        inventoryIndex = (j * m_ipl) + i;

                        // Outlines the selected slot in red, then resets the colour to black.
                        if (((j * m_ipl) + i) == m_itemSelected)
                        {
                            g.setColor(0xFF2D1D);
                            g.drawRect(m_items.Area.x + i * DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width,
                                      m_items.Area.y + j * DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height,
                                      DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width,
                                      DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height);
                            g.setColor(0);
                        }
                        String s;
                        int tmp = m_player.m_inventory[(j * m_ipl) + i];
                        // A count of 999 is drawn as the '}' glyph instead of digits, and
                        // KeyPressed never decrements it.
                        if (tmp == 999)
                        {
                            s = "}";
                        }
                        else
                        {
                            s = Convert.ToString(tmp);
                        }
                        // Draws the count in the cell's bottom-right corner: x offset = icon width
                        // - text width, y offset = icon height - font height.
                        DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, s,
                            m_items.Area.x + i * DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width + (DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width
                                - DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).stringWidth(s)),
                            m_items.Area.y + j * DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height + (DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height -
                                DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height), ANCHOR_TOP_LEFT);
                    }
                }
            }
            else
            {
                // Centred in the item box with the centre anchor.
                font.drawString(g, "INVENTORY EMPTY!", m_items.Area.x + (m_items.Area.dx / 2), m_items.Area.y + (m_items.Area.dy / 2), ANCHOR_CENTER);
            }

            m_txt.Draw(g);
        }

        /// <summary>
        /// A tap on a slot area up to inventoryIndex uses that item if it is already selected, the
        /// same as KEY_FIRE; otherwise it selects the slot and shows its text. Failing that,
        /// entries inventoryIndex + 1 and + 2 are checked for scroll-up (result 2) and scroll-down
        /// (result 3). Returns true only when the tap was acted on.
        /// </summary>
        public virtual bool MouseDown(int x, int y)
        {
            // -1 means the point lies on no registered area.
            DashStylus.pressedMenu = DashStylus.IsOnMenu(x, y);
            if (DashStylus.pressedMenu != -1 && DashStylus.pressedMenu <= inventoryIndex)
            {
                if (DashStylus.pressedMenu == m_itemSelected)
                {
                    KeyPressed(KEY_FIRE);
                }
                else
                {
                    m_itemSelected = DashStylus.pressedMenu;
                    m_txt.Text = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[m_itemSelected] + "\n\n" + DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS)[m_itemSelected].Replace('^', '\n');
                    m_txt.resetScrollbar();
                }
                return true;
            }
            // Whether or not entry inventoryIndex + 2 first reports 1, both branches run the same
            // result-2 and result-3 checks.
            if (DashStylus.IsOnMenu(inventoryIndex + 1, x, y, true) == 1)
            {
                if (DashStylus.IsOnMenu(inventoryIndex + 2, x, y, true) == 1)
                {
                    if (DashStylus.IsOnMenu(inventoryIndex + 2, x, y, false) == 2)
                    {
                        KeyPressed(KEY_UP);
                        return true;
                    }
                    if (DashStylus.IsOnMenu(inventoryIndex + 2, x, y, false) == 3)
                    {
                        KeyPressed(KEY_DOWN);
                        return true;
                    }
                }
                else
                {
                    if (DashStylus.IsOnMenu(inventoryIndex + 2, x, y, false) == 2)
                    {
                        KeyPressed(KEY_UP);
                        return true;
                    }
                    if (DashStylus.IsOnMenu(inventoryIndex + 2, x, y, false) == 3)
                    {
                        KeyPressed(KEY_DOWN);
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual bool MouseUp()
        {
            return false;
        }

        public virtual bool MouseMove(int x, int y)
        {
            return false;
        }

        /// <summary>
        /// Returns true for every key it recognises, even when nothing changes, and false for any
        /// other key.
        /// </summary>
        public virtual bool KeyPressed(int key)
        {
            switch (key)
            {
                case KEY_BACK:
                    {
                        // Back leaves the inventory for the pause menu state.
                        m_handler.RequestStateChange(DASH_PAUSE_STATE);
                        return true;
                    }
                case KEY_LEFT:
                case KEY_RIGHT:
                case KEY_ALT_LEFT:
                case KEY_ALT_RIGHT:
                    {
                        if (m_itemSelected != -1)
                        {
                            if (key == KEY_LEFT || key == KEY_ALT_LEFT)
                            {
                                // Steps down through the slots, wrapping from 0 to 20 and skipping
                                // counts of 0 or less. For example, with only slots 2 and 15
                                // filled and 2 selected, it visits 1, 0, 20, …, 15. It runs only
                                // while a selection exists.
                                m_itemSelected--;
                                if (m_itemSelected < 0)
                                {
                                    m_itemSelected = MAX_INVENTORY - 1;
                                }
                                while (m_player.m_inventory[m_itemSelected] <= 0)
                                {
                                    m_itemSelected--;
                                    if (m_itemSelected < 0)
                                    {
                                        m_itemSelected = MAX_INVENTORY - 1;
                                    }
                                }
                                DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
                            }
                            else if (key == KEY_RIGHT || key == KEY_ALT_RIGHT)
                            {
                                // The same walk upward, wrapping from 20 to 0.
                                m_itemSelected++;
                                if (m_itemSelected >= MAX_INVENTORY)
                                    m_itemSelected = 0;

                                while (m_player.m_inventory[m_itemSelected] <= 0)
                                {
                                    m_itemSelected++;
                                    if (m_itemSelected >= MAX_INVENTORY)
                                        m_itemSelected = 0;
                                }
                                DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
                            }
                            // The scrollbar is reset so each new description starts at its top.
                            m_txt.Text = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[m_itemSelected] + "\n\n" + DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS)[m_itemSelected].Replace('^', '\n');
                            m_txt.resetScrollbar();
                        }
                        return true;
                    }
                case KEY_UP:
                case KEY_DOWN:
                case KEY_ALT_UP:
                case KEY_ALT_DOWN:
                    {
                        // Up and down scroll the description text rather than moving the
                        // selection.
                        m_txt.HandleAction(key);
                        return true;
                    }
                case KEY_FIRE:
                case KEY_ALT_FIRE:
                    {
                        if (m_itemSelected == -1)
                        {
                            return true;
                        }
                        // When the player refuses the use, the count is left unchanged.
                        if (m_player.doItemUsed(m_itemSelected) == false)
                        {
                            return true;
                        }
                        // Decrements the count unless it is 999.
                        if (m_player.m_inventory[m_itemSelected] != 999)
                            m_player.m_inventory[m_itemSelected]--;
                        // For slots above ITEM_LIFE_MAX, the menu closes right after a use, before
                        // the empty-slot check below.
                        if (m_itemSelected > ITEM_LIFE_MAX)
                        {
                            m_handler.RequestDestroy();
                            return true;
                        }
                        if (m_player.m_inventory[m_itemSelected] <= 0)
                        {
                            // Moves to the lowest occupied slot, not a neighbour. If none exists,
                            // the selection stays on the emptied slot, so the check below sees a
                            // count of 0 or less and clears it.
                            for (int nEmpty = 0; nEmpty < MAX_INVENTORY; nEmpty++)
                            {
                                if (m_player.m_inventory[nEmpty] > 0)
                                {
                                    m_itemSelected = nEmpty;
                                    break;
                                }
                            }
                            if (m_player.m_inventory[m_itemSelected] <= 0)
                            {
                                // With nothing left, the selection is cleared and the text
                                // blanked, so Render shows the empty notice.
                                m_itemSelected = -1;
                                m_txt.Text = "";
                                m_txt.resetScrollbar();
                            }
                            else
                            {
                                m_txt.Text = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[m_itemSelected] + "\n\n" + DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS)[m_itemSelected].Replace('^', '\n');
                                m_txt.resetScrollbar();
                            }
                        }
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Called from Render when the resize flag is set. It recreates both boxes and the text
        /// control from the current screen size, which drops the text's scroll position, and
        /// reselects the lowest occupied slot exactly as the constructor does.
        /// </summary>
        public void ppcResizeInventory()
        {
            AEERect rect = new AEERect();
            int Spacer = 8;

            rect.x = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
            rect.y = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height +
                      (DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height * 2) + 2 + Spacer;
            rect.dx = DashResourceProvider.ScreenWidth - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width * 2);
            //Upper 3/4ths
            rect.dy = (DashResourceProvider.ScreenHeight * 3 / 4) - rect.y - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height * 2);

            m_items = new DashBorderedRect(rect, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);

            rect.x = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
            rect.y = m_items.Area.y + m_items.Area.dy + (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height * 2);
            rect.dx = DashResourceProvider.ScreenWidth - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width * 2);
            rect.dy = (DashResourceProvider.ScreenHeight / 4) - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height);

            m_txtBox = new DashBorderedRect(rect, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);

            rect.x -= 3;
            rect.dx += 6;
            m_txt = new DashScrollableText(rect, 0xffffff, 0xff00ff, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
            m_txt.Text = " ";

            m_ipl = rect.dx / DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width;
            m_itemSelected = -1;
            for (int i = 0; i < MAX_INVENTORY; i++)
            {
                if (m_player.m_inventory[i] > 0)
                {
                    m_itemSelected = i;
                    m_txt.Text = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[m_itemSelected] + "\n\n" + DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS)[m_itemSelected].Replace('^', '\n');
                    break;
                }
            }
        }

        /// <summary>
        /// Releases, mouse-up and mouse-move return false, leaving those events unhandled by this
        /// screen.
        /// </summary>
        public virtual bool KeyReleased(int key)
        {
            return false;
        }

        public virtual void Pause()
        {
        }

        public virtual void Resume()
        {
            // Resuming clears the engine's interrupted flag; pause, update, init and destroy need
            // no work here.
            DashEngine.SystemInterrupted = false;
        }
        public virtual void Update()
        {

        }
        public virtual void init(AppStateHandler handler)
        {
        }

        public virtual void Destroy()
        {
        }
    }
}
