/*
 * Sits between the engine and the game states: it holds the save slot, the prefs and the avatar,
 * and passes each engine call (update, render, pause, input, destroy) on to whichever state is
 * current. A state change is only a request until the next Update, which takes it, destroys the
 * outgoing state and builds the new one before updating. Each forwarder copies m_gameState into a
 * local first, so its null check and its call use the same reference. init must run before Update,
 * since it creates the saves and the first state.
 */
using System;
using System.Threading;

namespace Castlevania_OoS
{
	// the state hub: owns the save slot and the prefs, and drives the current game state
	public class Switcher : AppState, AppStateHandler
	{
		/// <summary>
		/// Receives the forwarded calls; it is null inside changeState between destroying the old
		/// state and building the new one, which is why every forwarder checks it.
		/// </summary>
		public AppState m_gameState;
		public SaveGame m_savedGame;
		public SavePrefs m_savedPrefs;
		public int prevBGM = -1;
		public bool m_justWarped;
		public sbyte tmpMode;
		/// <summary>
		/// Set to true when the options screen is entered through changeState, and handed out by
		/// getAsset.
		/// </summary>
		public bool m_fromMM;
		public AvatarSimon gameAvatar;

		protected internal DashEngine m_handler;
		// requests come from the game thread and the UI thread: the swap happens at the start of Update
		private string m_nextState;
		// the level, also while a scene it started (the reaper) stands in its place
		private gs_SideScrolling m_level;

		public Switcher()
		{
		}

		public virtual void init(AppStateHandler handler)
		{
			m_handler = (DashEngine)handler;
			m_savedGame = new SaveGame();
			m_savedPrefs = new SavePrefs();
			m_gameState = new gs_FTI(this);
		}

		public virtual void RequestStateChange(string state_name)
		{
			// Only the latest request survives: two requests before the next Update leave just the
			// second one.
			m_nextState = state_name;
		}

		// builds the requested state, after the current one is destroyed
		protected internal virtual void changeState(string state_name)
		{
			// -1 stands for the level; each other name picks a gs_MultiState screen, and an
			// unknown name returns here with the current state left running.
			int which = -1;
			switch (state_name)
			{
				case "gs_Menu": which = gs_MultiState.GSMS_Menu; break;
				case "gs_Help": which = gs_MultiState.GSMS_Help; break;
				case "gs_About": which = gs_MultiState.GSMS_About; break;
				case "gs_Options": which = gs_MultiState.GSMS_Options; m_fromMM = true; break;
				case "gs_Death": which = gs_MultiState.GSMS_Death; break;
				case "gs_NewGame": which = gs_MultiState.GSMS_NewGame; break;
				case "gs_Intro": which = gs_MultiState.GSMS_Intro; break;
				case "gs_Prologue": which = gs_MultiState.GSMS_Prologue; break;
				case "gs_Epilogue": which = gs_MultiState.GSMS_Epilogue; break;
				case "gs_Splash": which = gs_MultiState.GSMS_Splash; break;
				case "gs_Unlockitems": which = gs_MultiState.GSMS_Unlockitems; break;
				case "gs_Newfeature": which = gs_MultiState.GSMS_Newfeature; break;
				case "gs_Highscores": which = gs_MultiState.GSMS_Highscores; break;
				case "gs_InputName": which = gs_MultiState.GSMS_InputName; break;
				case "gs_Credits": which = gs_MultiState.GSMS_Credits; break;
				case "gs_QuitConfirm": which = gs_MultiState.GSMS_QuitConfirm; break;
				case "level": break;
				default: return;
			}
			AppState old = m_gameState;
			m_gameState = null;
			if (old != null)
				old.Destroy();
			// While a scene stands in for the level, old is that scene, so the level must be
			// destroyed as well; the inequality keeps it from being destroyed twice.
			if (m_level != null && m_level != old)
				m_level.Destroy();
			m_level = null;
			if (which == -1)
				m_gameState = m_level = new gs_SideScrolling(this, m_savedGame.warpLevel, m_savedGame.warpPortal);
			else
				m_gameState = new gs_MultiState(this, which, 0);
		}

		public virtual void RequestDestroy()
		{
			m_handler.RequestDestroy();
		}

		public virtual object getAsset(string asset_name)
		{
			if (asset_name.Equals("SaveGame"))
				return m_savedGame;
			if (asset_name.Equals("SavePrefs"))
				return m_savedPrefs;
			// Hands out m_fromMM, boxed as a bool, under this key.
			if (asset_name.Equals("dushEngineSuxx0rz"))
				return m_fromMM;
			if (asset_name.Equals("AVATAR"))
				return gameAvatar;
			return null;
		}

		public virtual void Update()
		{
			// Reads and clears the request in one atomic step, so a request made by another thread
			// after this point stays for the next frame instead of being lost.
			string next = Interlocked.Exchange(ref m_nextState, null);
			if (next != null)
				changeState(next);
			AppState state = m_gameState;
			if (state != null)
				state.Update();
		}

		public virtual void Render(GraphicsEngine g)
		{
			AppState state = m_gameState;
			if (state != null)
				state.Render(g);
		}

		public virtual void Pause()
		{
			AppState state = m_gameState;
			if (state != null)
				state.Pause();
		}

		public virtual void Resume()
		{
			AppState state = m_gameState;
			if (state != null)
				state.Resume();
		}

		public virtual bool KeyPressed(int key)
		{
			AppState state = m_gameState;
			return state != null && state.KeyPressed(key);
		}

		public virtual bool KeyReleased(int key)
		{
			AppState state = m_gameState;
			return state != null && state.KeyReleased(key);
		}

		public virtual bool MouseDown(int x, int y)
		{
			AppState state = m_gameState;
			return state != null && state.MouseDown(x, y);
		}

		public virtual bool MouseUp()
		{
			AppState state = m_gameState;
			return state != null && state.MouseUp();
		}

		public virtual bool MouseMove(int x, int y)
		{
			AppState state = m_gameState;
			return state != null && state.MouseMove(x, y);
		}

		public virtual void Destroy()
		{
			AppState state = m_gameState;
			if (state != null)
				state.Destroy();
			if (m_level != null && m_level != state)
				m_level.Destroy();
		}
	}
}
