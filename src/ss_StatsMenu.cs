/*
 * Screen that lists the player's saved stats in a scrollable text box inside a bordered window,
 * with the avatar drawn in a strip to the left of the text. The constructor casts the handler to
 * gs_SideScrolling and calls init, which builds the text box and the window; ppcResizeStatusMenu
 * repeats the same build when Render sees the resize flag. Stats are copied into text at build
 * time, so later changes appear only after a rebuild. Power returns to ss_PauseMenu, select and
 * right are ignored, and every other key scrolls the text.
 */
using System;

namespace Castlevania_OoS
{
	// statistics menu gamestate
	public class ss_StatsMenu : AppState, Game_Defines, SPDefines
	{
		protected internal DashScrollableText m_options;
		protected internal gs_SideScrolling m_handler;
        protected internal DashBorderedRect m_window;

		// rough-in for constructor
		public ss_StatsMenu(AppStateHandler handler)
		{
			// The field is always null during construction, so the cast always runs; the same test
			// in init keeps the first handler if init is called again.
			if (m_handler == null)
					m_handler = (gs_SideScrolling)handler;
			init(handler);
		}
		public virtual void init(AppStateHandler handler)
		{
			if (m_handler == null)
					m_handler = (gs_SideScrolling)handler;

            int btnHeight = 10;

            if (DashResourceProvider.ScreenHeight - btnHeight < 50)

                btnHeight = DashResourceProvider.ScreenHeight - 50;

            // Starts from the full screen and insets it by one corner image on each side; for
            // example, a 176x208 screen with 8-pixel corners gives x 8, y 8, dx 160 and dy 192.
            AEERect tArea = new AEERect(DashResourceProvider.getScreenArea());
            tArea.y = tArea.y + DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
            tArea.dy = tArea.dy - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height * 2);
            int nameHeight = DashResourceProvider.getImage(SPDefines_Fields.IMG_LEVEL_01).Height;
            tArea.x = tArea.x + DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
            tArea.dx = tArea.dx - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width * 2);

            // Moves the text right by twice the level-name image height plus 5, leaving a strip
            // for the avatar; with a 10-pixel name image, x becomes 33 and dx becomes 135.
            tArea.x = tArea.x + ((nameHeight * 2) + 5);
            tArea.dx = tArea.dx - ((nameHeight * 2) + 5);
            int fntid;
            if (DashResourceProvider.ScreenWidth < 177)
            {
                fntid = SPDefines_Fields.FNT_LARGE;
            }
            else
            {
                fntid = SPDefines_Fields.FNT_LARGE;
            }
            m_options = new DashScrollableText(tArea, 0xFFFFFF, 0xFF00FF, DashResourceProvider.getFont(fntid));

            // Stats are read through the side-scrolling state's own handler, as a snapshot taken
            // at this moment.
            playerStats thisStat = m_handler.m_handler.m_savedGame.ps;

            // XP thresholds are indexed by the zero-based level, which is shown as level + 1:
            // level 0 shows NEXT AT 50, level 8 shows 9999, and level 9 or above shows MAX.
            int[] xpLevelsPtr = { 50, 100, 250, 500, 1000, 2000, 3500, 6000, 9999 };


            string nextLevelString;

            if (thisStat.level < 9)
            {
                nextLevelString = System.Convert.ToString(xpLevelsPtr[thisStat.level]);
            }
            else
            {
                nextLevelString = "MAX";
            }

			// player stats
            m_options.Text = "HP " + thisStat.currHP + "/" + thisStat.maxHP + "\nMP " + thisStat.currMP + "/" +
                        thisStat.maxMP + "\n\nLEVEL " + (thisStat.level + 1) + "\nXP " + thisStat.currXP +
                        "\nNEXT AT " + nextLevelString + "\n\nATTACK POWER " + thisStat.attackPower +
                        "\nDAMAGE ABSORB " + thisStat.damageReduction + "\n\nSTAMINA " + thisStat.stamina +
                        "\nINTELLECT " + thisStat.intelligence + "\nSTRENGTH " + thisStat.strength +
                        "\nDEFENSE " + thisStat.defense + "\n";

            // Removes the avatar strip so the bordered window spans the whole inset area around
            // both avatar and text; in the example, x returns to 8 and dx to 160.
            tArea.x = tArea.x - ((nameHeight * 2) + 5);
            tArea.dx = tArea.dx + ((nameHeight * 2) + 5);
            m_window = new DashBorderedRect(tArea, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
		}

		// rough-in for rendering
		public void Render(GraphicsEngine g)
		{
			// Clears the whole screen before anything else is drawn.
			g.setColor(0);
            g.fillRect(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);

            // The flag is cleared before the rebuild, so the rebuild runs once per resize request,
            // and the new window and text are drawn in this same frame.
            if (DashEngine.ReSizeMenuFlag)
            {
                DashEngine.ReSizeMenuFlag = false;
                ppcResizeStatusMenu();
            }

            m_window.Draw(g);

            // The avatar sits 2 pixels in from the window's left edge, with the legs placed
            // directly below the torso by the torso image's height.
            DashResourceProvider.getImage(SPDefines_Fields.IMG_AVATAR_TORSO).draw(g, m_window.Area.x + 2, m_window.Area.y, 0, 20);

            DashResourceProvider.getImage(SPDefines_Fields.IMG_AVATAR_LEGS).draw(g, m_window.Area.x + 2, (m_window.Area.y + DashResourceProvider.getImage(SPDefines_Fields.IMG_AVATAR_TORSO).Height), 0, 20);

			// draw the options
            m_options.Draw(g);
		}

        /// <summary>
        /// Rebuilds the text box and window exactly as init does, using the current screen area and
        /// the current stats.
        /// </summary>
        public void ppcResizeStatusMenu()
        {
            int btnHeight = 10;

            if (DashResourceProvider.ScreenHeight - btnHeight < 50)

                btnHeight = DashResourceProvider.ScreenHeight - 50;

            AEERect tArea = new AEERect(DashResourceProvider.getScreenArea());
            tArea.y = tArea.y + DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
            tArea.dy = tArea.dy - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height * 2);
            int nameHeight = DashResourceProvider.getImage(SPDefines_Fields.IMG_LEVEL_01).Height;
            tArea.x = tArea.x + DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
            tArea.dx = tArea.dx - (DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width * 2);

            tArea.x = tArea.x + ((nameHeight * 2) + 5);
            tArea.dx = tArea.dx - ((nameHeight * 2) + 5);
            int fntid;
            if (DashResourceProvider.ScreenWidth < 177)
            {
                fntid = SPDefines_Fields.FNT_LARGE;
            }
            else
            {
                fntid = SPDefines_Fields.FNT_LARGE;
            }
            m_options = new DashScrollableText(tArea, 0xFFFFFF, 0xFF00FF, DashResourceProvider.getFont(fntid));

            playerStats thisStat = m_handler.m_handler.m_savedGame.ps;

            int[] xpLevelsPtr = { 50, 100, 250, 500, 1000, 2000, 3500, 6000, 9999 };


            string nextLevelString;

            if (thisStat.level < 9)
            {
                nextLevelString = System.Convert.ToString(xpLevelsPtr[thisStat.level]);
            }
            else
            {
                nextLevelString = "MAX";
            }

            // player stats
            m_options.Text = "HP " + thisStat.currHP + "/" + thisStat.maxHP + "\nMP " + thisStat.currMP + "/" +
                        thisStat.maxMP + "\n\nLEVEL " + (thisStat.level + 1) + "\nXP " + thisStat.currXP +
                        "\nNEXT AT " + nextLevelString + "\n\nATTACK POWER " + thisStat.attackPower +
                        "\nDAMAGE ABSORB " + thisStat.damageReduction + "\n\nSTAMINA " + thisStat.stamina +
                        "\nINTELLECT " + thisStat.intelligence + "\nSTRENGTH " + thisStat.strength +
                        "\nDEFENSE " + thisStat.defense + "\n";

            // Widens the area back to the full inset for the window, as init does.
            tArea.x = tArea.x - ((nameHeight * 2) + 5);
            tArea.dx = tArea.dx + ((nameHeight * 2) + 5);
            m_window = new DashBorderedRect(tArea, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
        }

		// rough-in for updating
		public virtual void Update()
		{
			
		}

		// rough-in for GameState-specific pausing/resuming
		public virtual void Pause()
		{
		}
		public virtual void Resume()
		{
			// Clears the engine's interrupted flag when the menu comes back.
			DashEngine.SystemInterrupted = false;
		}

		// rough-in for capturing mouse-down
		public virtual bool MouseDown(int x, int y)
		{
			return false;
		}
		// rough-in for capturing mouse-up
		public virtual bool MouseUp()
		{
			return false;
		}
		// rough-in for capturing mouse-move
		public virtual bool MouseMove(int x, int y)
		{
			return false;
		}

		// rough-in for key presses
		public virtual bool KeyPressed(int key)
		{
			// send back to the pause menu
			if(key == GameInput.GAMEKEY_POWER)
            {
                // Power is checked first and reported as handled, so it never reaches the text
                // box.
                m_handler.RequestStateChange("ss_PauseMenu");
                return true;
            }

            // Select and right are dropped, and every other key goes to the text box for
            // scrolling, yet the method still returns false.
            switch (key)
            {
                case GameInput.GAMEKEY_SELECT:
                case GameInput.GAMEKEY_RIGHT:
					break;
				default:
                    m_options.HandleAction(key);
					break;
			}
			return false;
		}

        public virtual void Destroy()
        {
        }

		// rough-in for key releases
		public virtual bool KeyReleased(int key)
		{
			return false;
		}
	}
}
