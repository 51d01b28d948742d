/*
 * Startup state that makes sure the save and preference files exist, loads them into the Switcher
 * when they hold data, and then hands off to gs_Intro. The constructor loads storage once. Because
 * m_text stays null, the first Update clears both resize flags and requests gs_Intro. Until that
 * happens, the select and right keys also go to gs_Intro, and power destroys the application.
 */
using System;
using System.IO;
using System.Drawing;

namespace Castlevania_OoS
{
	// first time intro gamestate
	class gs_FTI : AppState, Game_Defines, SPDefines
	{
		protected internal DashScrollableText m_text;
		protected internal Switcher m_handler;

		// rough-in for making sure persistent data exists
		protected internal virtual bool initStoreData()
		{
			// Loads into the handler's current objects. A zero-length file is skipped, and any
			// exception while reading is swallowed, so startup continues with whatever values the
			// objects already hold.
			SaveGame curSave = m_handler.m_savedGame;
			SavePrefs curPrefs = m_handler.m_savedPrefs;

			if (File.Exists(GraphicsEngine.APP_PATH + "/savedata.txt"))
			{
				FileInfo newInfo = new FileInfo(GraphicsEngine.APP_PATH + "/savedata.txt");

				try
				{
                    if (newInfo.Length > 0)
                    {
                        curSave.unserialize();
                        m_handler.m_savedGame = curSave;
                    }
				}
                catch (Exception e) { }
			}
			else
			{
				try
				{
					// A missing file is created empty and closed at once, so the next run finds it
					// and skips loading because its length is zero.
					File.Create(GraphicsEngine.APP_PATH + "/savedata.txt").Close();
				}
				catch (Exception e) { }
			}

			if (File.Exists(GraphicsEngine.APP_PATH + "/saveprefs.txt"))
			{
				FileInfo newPrefsInfo = new FileInfo(GraphicsEngine.APP_PATH + "/saveprefs.txt");
				
				try 
				{
					if(newPrefsInfo.Length > 0)
					{
						curPrefs.unserialize();
						// Sound is applied from the handler's prefs right after they are read, so
						// the saved sound setting is in force from startup.
						DashResourceProvider.setSound(m_handler.m_savedPrefs.prefSoundOn);
						m_handler.m_savedPrefs = curPrefs;
					}
				}catch (Exception e) { }
			}
			else
			{
				try
				{
					File.Create(GraphicsEngine.APP_PATH + "/saveprefs.txt").Close();
				}
				catch (Exception e) { }
			}

			// Reports success in every path, even when reading or file creation failed.
			return true;
		}

		// rough-in for constructor
		public gs_FTI(AppStateHandler handler)
		{
			m_handler = (Switcher)handler;
			m_text = null;
			DashResourceProvider.getScreenArea();

			initStoreData();
		}

		// rough-in for rendering
		public void Render(GraphicsEngine g)
		{
			// draw white background
			g.setColor(Color.White);
			g.fillRect(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);

			// draw the text
			if (m_text != null)
				m_text.Draw(g);
		}

		// rough-in for updating
		public virtual void Update()
		{
			
			// With no text, this state lasts one update: both resize flags are cleared so the next
			// screen does not act on a stale request, and gs_Intro is requested.
			if (m_text == null)
			{
                DashEngine.ReSizeFlag = false;
                DashEngine.ReSizeMenuFlag = false;
                m_handler.RequestStateChange("gs_Intro");
				return;
			}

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
            // for the user reading window
            if (m_text != null) { if (key == GameInput.GAMEKEY_LEFT || key == GameInput.GAMEKEY_UP || key == GameInput.GAMEKEY_LSOFT || key == GameInput.GAMEKEY_RSOFT) m_text.HandleAction(key); }

            // send to Game Intro screen
            if (key == GameInput.GAMEKEY_SELECT || key == GameInput.GAMEKEY_RIGHT) { m_handler.RequestStateChange("gs_Intro"); return true; }

            // EXIT
            if (key == GameInput.GAMEKEY_POWER) { m_handler.RequestDestroy(); return true; }

			// Scroll keys that were forwarded to m_text still report unhandled here.
			return false;
		}

		// rough-in for key releases
		public virtual bool KeyReleased(int key)
		{
			return false;
		}

		// rough-in for GameState-specific pausing/resuming
		public virtual void Pause()
		{
		}
		public virtual void Resume()
		{
			// Clears the engine's interrupted flag when the state comes back.
			DashEngine.SystemInterrupted = false;
		}
		public virtual void Destroy()
		{
		}

		public virtual void init(AppStateHandler handler)
		{
		}
	}		// end of class
}
