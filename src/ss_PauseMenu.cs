/*
 * Runs the pause screen as an app state. init builds a seven-entry DashMenu and counts
 * DashStylus.MENUCOUNT up with each item so the stylus hit areas match the list. For a dead
 * player, equip and inventory are replaced by placeholder entries, which keeps every later entry
 * at the same index. Key presses move the highlight or choose an entry, and each choice becomes a
 * RequestDestroy or RequestStateChange on the handler. Taps are turned into the same up, down and
 * select actions.
 */
namespace Castlevania_OoS 
{
    
    using System;
    
    
    public class ss_PauseMenu : AppState, SPDefines
    {
        
        public const  int EMO_RESUME = 0;
        
        public const  int EMO_STATS = 1;
        
        public const  int EMO_EQUIP = 2;
        
        public const  int EMO_INVENTORY = 3;
        
        public const  int EMO_HELP = 4;
        
        public const  int EMO_OPTIONS = 5;
        
        public const  int EMO_QUIT = 6;
        
        public const  int EMO_QQ_SADPANDA = 7;
        
        protected internal DashMenu m_options;
        
        protected internal AppStateHandler m_handler;
        
        /// <summary>
        /// When true, init swaps the equip and inventory entries for placeholders.
        /// </summary>
        protected internal bool m_isDead = false;
        
        /// <summary>
        /// m_handler is still null here, so the handler is always stored; init repeats the same
        /// guard.
        /// </summary>
        public  ss_PauseMenu(AppStateHandler handler, bool isDead)
        {
            if (m_handler == null)
            {
                m_handler = handler;
            }
            m_isDead = isDead;
            init(handler);
        }
        
        /// <summary>
        /// Releases the shared stylus data when the menu object is collected.
        /// </summary>
        ~ ss_PauseMenu()
        {
            DashStylus.DisposeStylus();
        }
        
        public virtual void  init(AppStateHandler handler)
        {
            DashStylus.InitMenuArray();
            if (m_handler == null)
            {
                m_handler = handler;
            }
            // Top margin of 10, shrunk on short screens so the menu keeps about 50 rows. Example:
            // a height of 55 gives a margin of 5.
            System.Int32 sizetop = 10;
            if (DashResourceProvider.ScreenHeight - sizetop < 50)
            {
                sizetop = DashResourceProvider.ScreenHeight - 50;
            }
            AEERect r = new AEERect(DashResourceProvider.getScreenArea());
            r.y += sizetop;
            r.dy -= sizetop;
            System.Int32 f;
            if (DashResourceProvider.ScreenWidth < 177)
            {
                f = SPDefines_Fields.FNT_LARGE;
            }
            else
            {
                f = SPDefines_Fields.FNT_LARGE;
            }
            m_options = new DashMenu(r, 65535, 16711935, DashResourceProvider.getFont(f));
            // Reset before the first item so that, after the last addItem, the count is 7 in both
            // branches.
            DashStylus.MENUCOUNT = 0;
            m_options.addItem("RESUME", EMO_RESUME);
            DashStylus.MENUCOUNT++;
            m_options.addItem("STATS", EMO_STATS);
            DashStylus.MENUCOUNT++;
            if (!m_isDead)
            {
                m_options.addItem("EQUIP", EMO_EQUIP);
                DashStylus.MENUCOUNT++;
                m_options.addItem("INVENTORY", EMO_INVENTORY);
                DashStylus.MENUCOUNT++;
            }
            else
            {
                // Id -1 matches no case in KeyPressed, so selecting a placeholder does nothing and
                // returns false.
                m_options.addItem("UNAVAILABLE", - 1);
                DashStylus.MENUCOUNT++;
                m_options.addItem("UNAVAILABLE", - 1);
                DashStylus.MENUCOUNT++;
            }
            m_options.addItem("HELP", EMO_HELP);
            DashStylus.MENUCOUNT++;
            m_options.addItem("OPTIONS", EMO_OPTIONS);
            DashStylus.MENUCOUNT++;
            m_options.addItem("QUIT", EMO_QUIT);
            DashStylus.MENUCOUNT++;
            DashResourceProvider.RightSoftKey = "BACK";
            // Rebuilt after MENUCOUNT has reached its final value.
            DashStylus.InitMenuArray();
        }
        
        public  void  Render(GraphicsEngine g)
        {
            // Fills the whole screen with color 0 before drawing the menu over it.
            g.setColor(0);
            g.fillRect(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
            m_options.draw(g, 17);
        }
        
        /// <summary>
        /// IsOnMenu gives a negative index for a miss. Tapping the highlighted entry selects it.
        /// Any other entry is reached with one up or down step per index, each with a sound: from
        /// entry 1, a tap on 4 sends three KEY_DOWN steps and then records 4 as current.
        /// </summary>
        public virtual bool MouseDown(int x, int y)
        {
            DashStylus.pressedMenu = DashStylus.IsOnMenu(x, y);
            if (DashStylus.pressedMenu < 0)
            {
                return false;
            }
            if (DashStylus.pressedMenu == DashStylus.currMenu)
            {
                KeyPressed(DashEngine.KEY_SELECT);
            }
            else
            {
                if (DashStylus.pressedMenu < DashStylus.currMenu)
                {
                    for (int i = DashStylus.pressedMenu; i < DashStylus.currMenu; i++)
                    {
                        m_options.HandleAction(DashEngine.KEY_UP);
                        DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
                    }
                }
                else if (DashStylus.pressedMenu > DashStylus.currMenu)
                {
                    for (int i = DashStylus.pressedMenu; i > DashStylus.currMenu; i--)
                    {
                        m_options.HandleAction(DashEngine.KEY_DOWN);
                        DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
                    }
                }
                DashStylus.currMenu = DashStylus.pressedMenu;
            }
            return true;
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
        /// Clear acts as back and closes the menu. Select or 5 acts on the entry id returned by
        /// HandleAction. Any other key is passed to the menu, with a sound for up, down, 2 and 8.
        /// </summary>
        public virtual bool KeyPressed(int key)
        {
            if (key == DashEngine.KEY_CLR)
            {
                m_handler.RequestDestroy();
                return true;
            }
            if (key == DashEngine.KEY_SELECT || key == DashEngine.KEY_5)
            {
                switch (m_options.HandleAction(key))
                {
                    
                    case EMO_RESUME: 
                        m_handler.RequestDestroy();
                        return true;
                    
                    case EMO_STATS: 
                        m_handler.RequestStateChange("ss_stats");
                        return true;
                    
                    case EMO_EQUIP: 
                        m_handler.RequestStateChange("ss_EquipMenu");
                        return true;
                    
                    case EMO_INVENTORY: 
                        m_handler.RequestStateChange("ss_InventoryMenu");
                        return true;
                    
                    case EMO_HELP: 
                        m_handler.RequestStateChange("gs_Help");
                        return true;
                    
                    case EMO_OPTIONS: 
                        m_handler.RequestStateChange("gs_Options");
                        return true;
                    
                    case EMO_QUIT: 
                        m_handler.RequestStateChange("gs_QuitConfirm");
                        return true;
                    }
            }
            else
            {
                if (key == DashEngine.KEY_UP || key == DashEngine.KEY_DOWN || key == DashEngine.KEY_2 || key == DashEngine.KEY_8)
                {
                    DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
                }
                m_options.HandleAction(key);
            }
            return false;
        }
        
        public virtual bool KeyReleased(int key)
        {
            return false;
        }
        
        public virtual void  Destroy()
        {
            
        }
        
        /// <summary>
        /// On a resize, the flag is cleared and the handler is asked for this same state, so the
        /// menu is rebuilt for the new screen size.
        /// </summary>
        public virtual void  Update()
        {
            if (DashEngine.ReSizeMenuFlag == true)
            {
                DashEngine.ReSizeMenuFlag = false;
                m_handler.RequestStateChange("ss_PauseMenu");
            }
        }
        
        public virtual void  Pause()
        {
            
        }
        
        /// <summary>
        /// Clears the engine's interrupted flag when the state is resumed.
        /// </summary>
        public virtual void  Resume()
        {
            DashEngine.SystemInterrupted = false;
        }
    }
}
