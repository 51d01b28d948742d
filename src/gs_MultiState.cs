/*
 * Drives the game's front-end screens in one AppState: intro logo, prologue scroll, title splash,
 * main menu, options, help/about/credits text, high scores, new-game, unlock, death and quit
 * prompts, initials entry, unlock notices and the epilogue. The constructor records which screen
 * to show (a GSMS_ value) plus one extra parameter, then init builds that screen's border, text
 * and any prerendered offscreen bitmaps. Update advances timers and scroll offsets, and Render
 * draws the frame; Render also refills the DashStylus hit rectangles that MouseDown reads and
 * turns into KeyPressed calls. Moving between screens always goes through
 * m_handler.RequestStateChange with a state name, and the saved game and preferences are read and
 * written through the handler's assets.
 */
using System;
namespace Castlevania_OoS
{
	/// <summary>
	/// All sixteen GSMS_ screens live in this one class, and every main method switches on
	/// m_whichState, so adding a screen means adding a case to init, Render, Update, KeyPressed and
	/// GetMenuName.
	/// </summary>
	class gs_MultiState:AppState,Game_Defines,SPDefines
    {

        /// <summary>
        /// Length in milliseconds of one fade step on the intro logo; Render's GSMS_Intro case
        /// compares elapsed time against 1, 2, 3 and 6 times this value, that is 300, 600, 900 and
        /// 1800 ms.
        /// </summary>
        public const int GARVETRA_FADEINSPEED = 300;
        //inherits elements of game state, such as Update(), Render(), and KeyPressed() functions...
        public static int EGSMENU_NUM_ITEMS = 9;
        /// <summary>
        /// Main-menu entry indices held in m_currOpt and used to index the TXT_MENUOPTIONS string
        /// array in Render; LOAD has to stay 0 because KeyPressed treats anything below it as the
        /// wrap point.
        /// </summary>
        public const int EGSMENU_LOAD = 0;
        public const int EGSMENU_NEW = 1;
        public const int EGSMENU_TIMEATTACK = 2;
        public const int EGSMENU_OPTIONS = 3;
        public const int EGSMENU_HELP = 4;
        public const int EGSMENU_ABOUT = 5;
        public const int EGSMENU_CREDITS = 6;
        public const int EGSMENU_HIGHSCORES = 7;
        public const int EGSMENU_EXIT = 8;

        /// <summary>
        /// Screen identifiers stored in m_whichState; init, Render, Update, KeyPressed and
        /// GetMenuName each switch on them.
        /// </summary>
        public const int GSMS_Menu = 0;
        public const int GSMS_Help = 1;
        public const int GSMS_About = 2;
        public const int GSMS_Options = 3;
        public const int GSMS_Death = 4;
        public const int GSMS_NewGame = 5;
        public const int GSMS_Intro = 6;
        public const int GSMS_Prologue = 7;
        public const int GSMS_Epilogue = 8;
        public const int GSMS_Splash = 9;
        public const int GSMS_Unlockitems = 10;
        public const int GSMS_Newfeature = 11;
        public const int GSMS_Highscores = 12;
        public const int GSMS_InputName = 13;
        public const int GSMS_Credits = 14;
        public const int GSMS_QuitConfirm = 15;

        /// <summary>
        /// Which Stylus_ layout MouseDown uses to read taps; init sets it per screen. It is static,
        /// so the last value written wins, whichever instance wrote it.
        /// </summary>
        public static int Stylus_CurrState = -1;

        public const int Stylus_Prologue = 116;
        public const int Stylus_Splash = 117;

        /// <summary>
        /// Tap-routing identifiers for Stylus_CurrState. init gives all three text screens
        /// Stylus_HelpMenu, while MouseDown treats Stylus_AboutMenu and Stylus_CreditsMenu the same
        /// way as the help case.
        /// </summary>
        public const int Stylus_MainMenu = 100;
        public const int Stylus_PauseMenu = 101;
        public const int Stylus_StatusMenu = 102;
        public const int Stylus_EquipMenu = 103;
        public const int Stylus_InventoryMenu = 104;
        public const int Stylus_OptionsMenu = 105;
        public const int Stylus_HighscoresMenu = 106;
        public const int Stylus_InputNameMenu = 107;
        public const int Stylus_QuitConfirmMenu = 108;
        public const int Stylus_HelpMenu = 109;
        public const int Stylus_AboutMenu = 110;
        public const int Stylus_CreditsMenu = 111;
        public const int Stylus_DeathMenu = 112;
        public const int Stylus_NewGame = 113;
        public const int Stylus_UnlockitemsMenu = 114;
        public const int Stylus_Newfeature = 115;

		/// <summary>
		/// Which GSMS_ screen this instance shows; the constructor sets it before init reads it.
		/// </summary>
		public int m_whichState;
		
		//common menu member variables/elements
		DashBorderedRect m_border;
		/// <summary>
		/// Extra constructor argument; only GSMS_QuitConfirm reads it. There 0 means the prompt
		/// came from the main menu and any other value means from the pause menu, which picks the
		/// question text and where YES, NO and CLEAR lead.
		/// </summary>
		int m_param1;
		
		/// <summary>
		/// One more than the highest GSMS_ value, 15.
		/// </summary>
		public const int GSMS_COUNT = 16;
		
		DashImage m_logo;
		DashImage m_splash;
		DashImage m_epilogue;
		DashFont m_pFont;
		
		/// <summary>
		/// Labels indexed by DashResourceProvider.getSoundOn(); the options screen steps the sound
		/// setting modulo this array's length, keeping it in 0..2.
		/// </summary>
		string[] soundOptions = {"OFF","MUSIC","SFX"};
		/// <summary>
		/// Labels indexed by m_confirm on the quit prompt: 0 shows NO, 1 shows YES.
		/// </summary>
		string[] quitConfirm = {"NO","YES"};
		/// <summary>
		/// Highlighted choice on the yes/no screens. Death, NewGame and Unlockitems flip it between
		/// 0 and 1, QuitConfirm steps it through quitConfirm's indices, and each of these screens
		/// starts it at 1.
		/// </summary>
		sbyte m_confirm;
		/// <summary>
		/// AppTime snapshot that timed screens measure elapsed milliseconds against; the prologue
		/// and epilogue move it forward each Update so the leftover part of a frame carries over.
		/// </summary>
		int m_timer;
		
		/// <summary>
		/// Scrolling body text for the help, about and credits screens.
		/// </summary>
		DashScrollableText m_text;
		
		/// <summary>
		/// On the main menu this is the selected EGSMENU_ entry; on the options screen 0 means the
		/// sound row is active and 1 the classic-music row. InputName also sets it to 0.
		/// </summary>
		int m_currOpt;
		/// <summary>
		/// Whether the LOAD entry can be chosen: progression above 0 and DashStorage reports save
		/// file 0. When false, menu navigation skips LOAD and the cursor starts on NEW.
		/// </summary>
		bool m_loadGame;
		/// <summary>
		/// Whether TIMEATTACK can be chosen, true once progression is above 1; menu navigation
		/// skips that entry when false.
		/// </summary>
		bool m_timeAttack;
		System.Drawing.Image imgLogo;

        /// <summary>
        /// Set on the new-game prompt when the handler's current save has mode 1; it picks the HARD
        /// MODE heading and which half of the high-score table receives the old save's points.
        /// </summary>
        bool m_timeAttackMode;

		
		//Prologue sequence stuff
		DashScrollableText m_stext;
		DashScrollableText m_stext2;
		/// <summary>
		/// Vertical draw positions for the scrolling layers: arfsetY1 for the prologue or epilogue
		/// story, arfsetY2 for the epilogue credits, arfsetY3 for the epilogue picture. init starts
		/// them at ScreenHeight, just below the screen, and Update lowers them. Being static, all
		/// instances share them.
		/// </summary>
		public static int arfsetY1 = 0;
		public static int arfsetY2 = 0;
		public static int arfsetY3 = 0;
        /// <summary>
        /// One-shot flag whose meaning depends on the screen: on the high-score screen it selects
        /// the hard table, on the splash it records that SND_7 has been started, in the epilogue
        /// that SND_17 has been started.
        /// </summary>
        private bool boolgolgi = false;
        /// <summary>
        /// Logo y position computed by the splash animation in Render; the main-menu case also
        /// draws the logo at this field's value.
        /// </summary>
        private int offset = 0;
        /// <summary>
        /// Height in pixels of the tall prerendered text bitmap (t_buffer or t2_buffer) for the
        /// current screen; Render passes it when blitting so the whole strip is drawn.
        /// </summary>
        public int tempBuffHeight = 0;
        /// <summary>
        /// Offscreen bitmaps drawn once in init and blitted in Render: t_buffer holds the
        /// help/about/credits text, the prologue text or the splash picture; t1_buffer the epilogue
        /// story, t2_buffer the epilogue credits, t3_buffer the epilogue picture. The finalizer
        /// disposes any still held.
        /// </summary>
        private System.Drawing.Image t_buffer = null;
        private System.Drawing.Image t1_buffer = null;
        private System.Drawing.Image t2_buffer = null;
        private System.Drawing.Image t3_buffer = null;
        /// <summary>
        /// Drawing surfaces bound in init to the matching buffer above (bg to t_buffer, bg1 to
        /// t1_buffer, bg2 to t2_buffer, bg3 to t3_buffer); they are used only while prerendering.
        /// </summary>
        private GraphicsEngine bg = null;
        private GraphicsEngine bg1 = null;
        private GraphicsEngine bg2 = null;
        private GraphicsEngine bg3 = null;
        /// <summary>
        /// Epilogue phase set by Update and read by Render: 0 the story rising alone, 1 the picture
        /// rising along with it, 2 the credits rising over the picture at rest, 3 the picture
        /// finishing its climb; any larger value draws the picture at rest.
        /// </summary>
        private int epilogueFlag = 0;
        /// <summary>
        /// Copies of the epilogue phase and offsets, taken at the end of each epilogue Render.
        /// </summary>
        private int LastRenderedepilogueFlag = 0;
        public static int LastRenderedarfsetY1 = 0;
        public static int LastRenderedarfsetY2 = 0;
        public static int LastRenderedarfsetY3 = 0;

        /// <summary>
        /// Owning state handler, used for asset lookup and every state change. Several paths cast
        /// it to Switcher or test for gs_SideScrolling, so its concrete type matters.
        /// </summary>
        protected internal AppStateHandler m_handler;

        public bool flagRenderUpdate = true;


        /// <summary>
        /// m_handler is still null on a new object, so handler is always stored; m_whichState and
        /// m_param1 must be set before init because init switches on them.
        /// </summary>
        public gs_MultiState(AppStateHandler handler,int whichState,int param1)
		{
			if(m_handler == null)
				m_handler = handler;
			m_whichState = whichState;
			m_param1 = param1;
			init(handler);
		}

        /// <summary>
        /// Finalizer releasing whichever offscreen bitmaps remain; Update may already have disposed
        /// and nulled t1_buffer, hence the null checks.
        /// </summary>
        ~gs_MultiState()
        {
            if (this.t_buffer != null)
            {
                this.t_buffer.Dispose();
                this.t_buffer = null;
            }
            if (this.t1_buffer != null)
            {
                this.t1_buffer.Dispose();
                this.t1_buffer = null;
            }
            if (this.t2_buffer != null)
            {
                this.t2_buffer.Dispose();
                this.t2_buffer = null;
            }
            if (this.t3_buffer != null)
            {
                this.t3_buffer.Dispose();
                this.t3_buffer = null;
            }
        }

        /// <summary>
        /// Three-character initials editor, created only for GSMS_InputName.
        /// </summary>
        DashEditBox m_inputBox;

        /// <summary>
        /// Builds the five-line text of one high-score table and stores it in output. Slots 0-4 of
        /// savePrefs.highScores form the easy table and slots 5-9 the hard table; they are placed
        /// in a local array through new highScoreEntry, and the current run's score is merged only
        /// into that local array for display.
        /// </summary>
        void setupHighscores(bool hardmode, DashScrollableText output)
        {
            SaveGame save = (SaveGame)m_handler.getAsset("SaveGame");
            SavePrefs savePrefs = (SavePrefs)m_handler.getAsset("SavePrefs");

            highScoreEntry[] scores = new highScoreEntry[5];

            int scoreOffset = 0;

            if (hardmode)
            {
                scoreOffset = 5;
            }

            int i;
            for (i = scoreOffset; i < scoreOffset + 5; i++)
            {
                scores[i - scoreOffset] = new highScoreEntry(savePrefs.highScores[i]);
            }

            // Only a run whose mode matches this table is merged: mode 1 goes into the hard list,
            // mode 0 into the easy list, and a run with no points is left out.
            if ((save.mode == 1 && hardmode == true)
            || (save.mode == 0 && hardmode == false))
            {
                if (save.ps.points > 0)
                {
                    string newName = save.initials;
                    long newScore = save.ps.points;
                    for (i = 0; i < 5; i++)
                    {
                        // Stops at the first entry the new score meets or beats, so a tie places
                        // the new score above. Example: [100,80,60,40,20] with 70 stops at i=2; 60
                        // is kept aside, slot 2 becomes 70, the loop moves 40 into slot 4, and 60
                        // lands in slot 3, giving [100,80,70,60,40] with 20 dropped.
                        if (newScore >= scores[i].score)
                        {
                            //re-arrange scores

                            highScoreEntry oldScore = new highScoreEntry(scores[i]);

                            scores[i].initials = newName;
                            scores[i].score = newScore;

                            // Shifts entries down from the bottom and stops above i+1, because
                            // slot i+1 is filled from oldScore right after.
                            for (int y = 4; y > i + 1; y--)
                            {
                                scores[y] = new highScoreEntry(scores[y - 1]);
                            }

                            // When i is 4 the displaced entry has no slot left and is dropped.
                            if (i + 1 < 5)
                            {
                                scores[i + 1] = new highScoreEntry(oldScore);
                            }

                            break;
                        }
                    }
                }
            }

            string text = "";

            // Each line is the rank, the initials padded to three characters, then the score
            // right-aligned in six characters.
            for (int y = 0; y < 5; y++)
            {
                text += (y + 1) + ". ";
                text += scores[y].initials;

                for (i = 0; i < 3 - scores[y].initials.Length; i++)
                {
                    text += " ";
                }

                string scoreString = System.Convert.ToString(scores[y].score);

                // Scores above 9999 are shown in thousands using integer division. Example: 12345
                // becomes 12, printed as 12K and padded to six characters with three leading
                // spaces.
                if (scores[y].score > 9999)
                {
                    scores[y].score = scores[y].score / 1000; 
                    scoreString = scores[y].score + "K";
                }

                while (scoreString.Length < 6)
                {
                    scoreString = " " + scoreString;
                }

                text += scoreString;

                text += "\n"; 

                // Screens taller than 146 pixels get a blank line between entries to spread the
                // list out.
                if (DashResourceProvider.ScreenHeight > 146) 
                {
                    text += "\n";
                }
            }

            output.Text = text;
        }


		/// <summary>
		/// Prepares the screen chosen by m_whichState: resets shared fields, sets
		/// DashStylus.MENUCOUNT and Stylus_CurrState for tap handling, builds the border rectangle
		/// and text, and prerenders tall or static content into offscreen bitmaps so Render only
		/// has to blit them. Soft-key labels are set last, by screen group.
		/// </summary>
		public virtual void init(AppStateHandler handler)
		{
			if(DashResourceProvider.ScreenWidth < 177)
			{ m_pFont = DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE); }
			else
			{ m_pFont = DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE); }
			
			FS.setRecyclable(SPDefines_Fields.FNT_LARGE, false);
	
			// The logo and splash picture are loaded for every screen; the menu and splash render
			// paths draw them without further checks.
			m_logo = DashResourceProvider.getImage(SPDefines_Fields.IMG_TITLE_LARGE);
			m_splash = DashResourceProvider.getImage(SPDefines_Fields.IMG_SPLASH);
			m_border = null;
			m_text = null;
			// Cleared so screens without a border or scroll text start without stale ones, and so
			// the timer counts from zero until a case stamps AppTime.
			m_timer = 0;
            boolgolgi = false;
            tempBuffHeight = 0;
			switch(m_whichState)
			{
				// The high-score screen reads the save back from storage rather than using the
				// handler's SaveGame asset; a read failure is ignored and the freshly constructed
				// SaveGame is used instead.
				case GSMS_Highscores:
                    DashStylus.MENUCOUNT = 2;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_HighscoresMenu;
                    
					SaveGame save = (SaveGame)m_handler.getAsset("SaveGame");
                    SaveGame loadgame = new SaveGame();

                    try
                    {
                        loadgame.unserialize();
                    }
                    catch (Exception)
                    {
                    }

                    save = loadgame;

                    // Opens on the hard table when the stored run has mode 1.
                    this.boolgolgi = (save.mode == 1) ? true : false;

                    // Screen area inset by the corner image size on every side. Example: a 176x208
                    // area starting at 0,0 with 8x8 corners gives x=8, y=8, dx=176-16=160,
                    // dy=208-16=192.
                    AEERect screenArea = new AEERect(DashResourceProvider.getScreenArea());
                    screenArea.x += DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
                    screenArea.y += DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
                    screenArea.dx -= screenArea.x * 2;
                    screenArea.dy -= screenArea.y * 2;
                    m_border = new DashBorderedRect(screenArea, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
                    // Both tables are laid out 24 characters wide in the large font; the hard
                    // table goes into m_stext and the easy one into m_stext2.
                    m_stext = new DashScrollableText((string)null, 24 * DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
                    m_stext2 = new DashScrollableText((string)null, 24 * DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));

                    setupHighscores(true, m_stext);
                    setupHighscores(false, m_stext2);

                    break;            
                // Main-menu box: 12 characters wide and one line plus 6 pixels tall, centred
                // horizontally and centred vertically on the three-quarter line, but pushed down
                // to at least 25 pixels below the logo's height. Example: height 208 and a
                // 10-pixel font give dy=16 and y=156-8=148; a 130-pixel logo raises that to 155.
                case GSMS_Menu:
                    DashStylus.MENUCOUNT = 3;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_MainMenu;
                    
                    AEERect rect = new AEERect();
                    rect.dx = m_pFont.Width * 12;
                    rect.dy = m_pFont.Height + 6;
					rect.y = (DashResourceProvider.ScreenHeight * 3 / 4) - rect.dy / 2;
					if(rect.y < m_logo.Height + 25)
						rect.y = m_logo.Height + 25;
					rect.x = DashResourceProvider.ScreenWidth / 2 - rect.dx / 2;
					
					m_border = new DashBorderedRect(rect, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
					
					// Reads progression from the Switcher's cached preferences, so the handler has
					// to be a Switcher on this screen.
					SavePrefs savePrefs = ((Switcher)m_handler).m_savedPrefs;
					m_loadGame = (savePrefs.progression > 0 && DashStorage.checkFile(0));
					m_timeAttack = (savePrefs.progression > 1);
					
					// The cursor starts on LOAD when a save can be loaded, otherwise on NEW; the
					// handler's remembered background track is then reset to -1.
					m_currOpt = 0;
					if(!m_loadGame)
						m_currOpt = 1;
                    ((Switcher)m_handler).prevBGM = -1;
                    break;
                // The three text screens share a full-screen border and one DashScrollableText;
                // the text is drawn once into t_buffer, and Render hands that bitmap to
                // m_text.Draw each frame.
                case GSMS_Help:
                case GSMS_About:
                case GSMS_Credits:
                    DashStylus.MENUCOUNT = 2;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_HelpMenu;

					AEERect screenArea2 = new AEERect(DashResourceProvider.getScreenArea());
                    screenArea2.x += DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
                    screenArea2.y += DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
                    screenArea2.dx -= screenArea2.x * 2;
                    screenArea2.dy -= screenArea2.y * 2;
                    m_border = new DashBorderedRect(screenArea2, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
                    m_text = new DashScrollableText(screenArea2, 0xffffff,0, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
                    m_text.DrawCellOutline = false;
                    string str;
                    // Help and credits come straight from string resources; About puts the game
                    // name and version ahead of TXT_ABOUT.
                    if (m_whichState == GSMS_Help)
                    {
                        m_text.Text = DashResourceProvider.getString(SPDefines_Fields.TXT_HELP);
                    }
                    else if (m_whichState == GSMS_Credits)
                    {
                        m_text.Text = DashResourceProvider.getString(SPDefines_Fields.TXT_CREDITS);
                    }
                    else
                        m_text.Text = str = DashEngine.GAMENAME + "\n" + "VERSION " + DashEngine.GAMEVERSION + "\n\n" + DashResourceProvider.getString(SPDefines_Fields.TXT_ABOUT);
                    // Drops any earlier buffer and surface before building new ones for the
                    // current text.
                    if (this.t_buffer != null)
                    {
                        this.t_buffer = null;
                    }
                    if (this.bg != null)
                    {
                        this.bg = null;
                    }
                    // Buffer height allows 10 pixels per text line plus the widget's own height.
                    // Example: 40 lines and a 150-pixel widget give a 550-pixel-tall bitmap.
                    this.tempBuffHeight = (m_text.m_text.Length * 10) + m_text.Height;
                    this.t_buffer = new System.Drawing.Bitmap(DashResourceProvider.ScreenWidth, this.tempBuffHeight);
                    System.Drawing.Graphics t_buffer_graph = System.Drawing.Graphics.FromImage(this.t_buffer);
                    this.bg = new GraphicsEngine();
                    this.bg.SetGraphics(t_buffer_graph);
                    // Filled black first, matching the black that Render clears the screen to.
                    this.bg.setColor(System.Drawing.Color.Black);
                    this.bg.fillRect(0, 0, DashResourceProvider.ScreenWidth, this.tempBuffHeight);
                    // A temporary engine's clip height is stretched to the buffer height while the
                    // text is drawn, then set back from ch.
                    GraphicsEngine ge = new GraphicsEngine();
                    int ch = ge.getClipHeight();
                    ge.setClip(ge.getClipX(), ge.getClipY(), ge.getClipWidth(), this.tempBuffHeight);
                    m_text.draw(this.bg, 0, 5, 20);
                    ge.setClip(ge.getClipX(), ge.getClipY(), ge.getClipWidth(), ch);
					
					break;
				// Options box: 11 characters wide, three lines plus 9 pixels tall, centred on
				// screen.
				case GSMS_Options:
                    DashStylus.MENUCOUNT = 3;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_OptionsMenu;
                    AEERect rect2 = new AEERect();
					rect2.dx = m_pFont.Width * 11;
					rect2.dy = m_pFont.Height * 3 + 9;
					rect2.x = DashResourceProvider.ScreenWidth / 2 - rect2.dx / 2;
					rect2.y = DashResourceProvider.ScreenHeight / 2 - rect2.dy / 2;
					
					m_border = new DashBorderedRect(rect2, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
					break;
				// Death prompt: an 11 by 7 character box centred on screen; YES is preselected,
				// the handler's remembered track is reset to -1 and OLD_SND_0 is started.
				case GSMS_Death:
                    DashStylus.MENUCOUNT = 3;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_DeathMenu;
                    AEERect rect3 = new AEERect();
					rect3.dx = m_pFont.Width * 11;
					rect3.dy = m_pFont.Height * 7;
					rect3.y = DashResourceProvider.ScreenHeight / 2 - rect3.dy / 2;
					rect3.x = DashResourceProvider.ScreenWidth / 2 - rect3.dx / 2;
					
					m_border = new DashBorderedRect(rect3, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
					
					m_timer = DashResourceProvider.AppTime;
					m_confirm = 1;
					((Switcher)m_handler).prevBGM = -1;
					DashResourceProvider.playSound(SPDefines_Fields.OLD_SND_0, 1, false);
					break;
				// Overwrite prompt; m_timeAttackMode comes from the save the handler already
				// holds, not from the mode about to be started.
				case GSMS_NewGame:
                    DashStylus.MENUCOUNT = 3;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_NewGame;
                    SaveGame saveGame = ((Switcher)m_handler).m_savedGame;
                    m_timeAttackMode = (saveGame.mode == 1);
                    AEERect rect4 = new AEERect();
                    rect4.dx = m_pFont.Width * 11;
					rect4.dy = m_pFont.Height * 7;
					rect4.y = DashResourceProvider.ScreenHeight / 2 - rect4.dy / 2;
					rect4.x = DashResourceProvider.ScreenWidth / 2 - rect4.dx / 2;
					
					m_border = new DashBorderedRect(rect4, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
					
					m_confirm = 1;
					break;
				// Unlimited-items prompt defaults to YES and switches the handler's saved game on
				// right away, so confirming without toggling keeps the feature enabled.
				case GSMS_Unlockitems:
                    DashStylus.MENUCOUNT = 3;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_UnlockitemsMenu;
                     SaveGame saveGame2 = ((Switcher)m_handler).m_savedGame;
                     AEERect rect5 = new AEERect();
                     rect5.dx = m_pFont.Width * 11;
                     rect5.dy = m_pFont.Height * 7;
                     rect5.y = DashResourceProvider.ScreenHeight / 2 - rect5.dy / 2;
                     rect5.x = DashResourceProvider.ScreenWidth / 2 - rect5.dx / 2;

                     m_border = new DashBorderedRect(rect5, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);

                     m_confirm = 1;
                     saveGame2.unlimitedItems = true;
                    break;
				// Initials screen: the border is 15 by 11 characters; the edit field, 4 characters
				// wide and 12 pixels tall, sits six font lines below the border's top, centred
				// horizontally, and takes 3 characters.
				case GSMS_InputName:
                    DashStylus.MENUCOUNT = 4;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_InputNameMenu;
                    AEERect rect6 = new AEERect();
					rect6.dx = m_pFont.Width * 15;
					rect6.dy = m_pFont.Height * 11;
					rect6.y = DashResourceProvider.ScreenHeight / 2 - rect6.dy / 2;
					rect6.x = DashResourceProvider.ScreenWidth / 2 - rect6.dx / 2;
					
					AEERect enterText = new AEERect(rect6);
                    enterText.dy = 12;
					enterText.y += m_pFont.Height * 6;
					enterText.dx = m_pFont.Width * 4;
					enterText.x = rect6.x + rect6.dx / 2 - enterText.dx / 2;
					
					m_border = new DashBorderedRect(rect6,SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
					m_inputBox = new DashEditBox(enterText,3, SPDefines_Fields.FNT_LARGE , SPDefines_Fields.IMG_ARROWS);
					m_currOpt = 0;
					
					break;
				// The intro only needs a start time; Render and Update both measure from it.
				case GSMS_Intro:
					m_timer = DashResourceProvider.AppTime;
                    break;
				// The splash picture is drawn once into a full-screen buffer; any playing sound is
				// stopped and m_currSound is set to -1 before Update starts SND_7.
				case GSMS_Splash:
                    {
                        DashStylus.MENUCOUNT = 1;
                        DashStylus.InitMenuArray();
                        Stylus_CurrState = Stylus_Splash;
                        this.t_buffer = new System.Drawing.Bitmap(DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
                        System.Drawing.Graphics t_buffer_graph2 = System.Drawing.Graphics.FromImage(this.t_buffer);
                        this.bg = new GraphicsEngine();
                        this.bg.SetGraphics(t_buffer_graph2);
                        
                        m_splash.draw(this.bg, DashResourceProvider.ScreenWidth / 2, 0, 0, 17);
                        m_timer = DashResourceProvider.AppTime;
                        DashResourceProvider.stopSound(false);
                        DashResourceProvider.m_currSound = -1;
                        break;
                    }
				// Prologue text is wrapped to screen width and drawn into a bitmap allowing 12
				// pixels per line; arfsetY1 starts at ScreenHeight so the strip begins just below
				// the screen, and SND_9 starts along with the timer.
				case GSMS_Prologue:
                    DashStylus.MENUCOUNT = 1;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_Prologue;
					m_stext = new DashScrollableText(DashResourceProvider.getString(SPDefines_Fields.TXT_PROLOGUE),
					          DashResourceProvider.ScreenWidth, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
                    tempBuffHeight = m_stext.m_text.Length * 12;
                    this.t_buffer = new System.Drawing.Bitmap(DashResourceProvider.ScreenWidth, this.tempBuffHeight);
                    System.Drawing.Graphics t_buffer_graph3 = System.Drawing.Graphics.FromImage(t_buffer);
                    this.bg = new GraphicsEngine();
                    this.bg.SetGraphics(t_buffer_graph3);
					
					GraphicsEngine tempg2 = new GraphicsEngine();
					int tmph2 = tempg2.getClipHeight();
					tempg2.setClip(tempg2.getClipX(), tempg2.getClipY(), tempg2.getClipWidth(), tempBuffHeight);
					m_stext.draw(this.bg, DashResourceProvider.ScreenWidth / 2, 5, 0x11);
					tempg2.setClip(tempg2.getClipX(), tempg2.getClipY(), tempg2.getClipWidth(), tmph2);

					arfsetY1 = DashResourceProvider.ScreenHeight;
					DashResourceProvider.playSound(SPDefines_Fields.SND_9, -1, false);
					m_timer = DashResourceProvider.AppTime;
					break;

                // Quit prompt: a 15 by 7 character box centred on screen. m_confirm starts at 1
                // whatever m_param1 is, and m_param1 picks the question text.
                case GSMS_QuitConfirm:
                    DashStylus.MENUCOUNT = 3;
                    DashStylus.InitMenuArray();
                    Stylus_CurrState = Stylus_QuitConfirmMenu;
                    AEERect rect7 = new AEERect();
					rect7.dx = m_pFont.Width * 15;
					rect7.dy = m_pFont.Height * 7;
					rect7.y = DashResourceProvider.ScreenHeight / 2 - rect7.dy / 2;
					rect7.x = DashResourceProvider.ScreenWidth / 2 - rect7.dx / 2;
					
					m_border = new DashBorderedRect(rect7,SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
					
					if(m_param1 == 0)
						m_confirm = 1;
					else
						m_confirm = 1;
					
					m_stext = new DashScrollableText(m_param1 == 0 ? "EXIT GAME?" : "QUIT TO MENU?",
					          DashResourceProvider.ScreenWidth, m_pFont);
					
					break;

                // The epilogue prerenders three layers: the story in t1_buffer, the epilogue
                // picture in t3_buffer, and the credits in t2_buffer, whose height allows 10
                // pixels per line plus the widget height and which is prefilled magenta. All three
                // offsets start at ScreenHeight and the phase at 0.
                case GSMS_Epilogue:
                        this.t1_buffer = new System.Drawing.Bitmap(DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
                        System.Drawing.Graphics t1_buffer_graph1 = System.Drawing.Graphics.FromImage(t1_buffer);
                        this.bg1 = new GraphicsEngine();
                        this.bg1.SetGraphics(t1_buffer_graph1);
						m_stext = new DashScrollableText(DashResourceProvider.getString(SPDefines_Fields.TXT_EPILOGUE),DashResourceProvider.ScreenWidth, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
						m_stext.draw(this.bg1,DashResourceProvider.ScreenWidth/2, 5, 0x11);
						
                        this.t3_buffer = new System.Drawing.Bitmap(DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
                        System.Drawing.Graphics t3_buffer_graph1 = System.Drawing.Graphics.FromImage(t3_buffer);
                        this.bg3 = new GraphicsEngine();
                        this.bg3.SetGraphics(t3_buffer_graph1);
						m_epilogue = DashResourceProvider.getImage(SPDefines_Fields.IMG_EPILOGUE);
						m_epilogue.draw(this.bg3,0,0, 0,-1);
						
						m_stext2 = new DashScrollableText(DashResourceProvider.getString(SPDefines_Fields.TXT_CREDITS),DashResourceProvider.ScreenWidth, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
                        tempBuffHeight = m_stext2.m_text.Length * 10 + m_stext2.Height;
                        this.t2_buffer = new System.Drawing.Bitmap(DashResourceProvider.ScreenWidth, this.tempBuffHeight);
                        System.Drawing.Graphics t2_buffer_graph1 = System.Drawing.Graphics.FromImage(this.t2_buffer);
                        this.bg2 = new GraphicsEngine();
                        this.bg2.SetGraphics(t2_buffer_graph1);

						this.bg2.setColor(System.Drawing.Color.Magenta);
                        this.bg2.fillRect(0, 0, DashResourceProvider.ScreenWidth, this.tempBuffHeight);
						GraphicsEngine tempg1 = new GraphicsEngine();
						int tmph1 = tempg1.getClipHeight();
						tempg1.setClip(tempg1.getClipX(), tempg1.getClipY(), tempg1.getClipWidth(), tempBuffHeight);
						m_stext2.draw(this.bg2,DashResourceProvider.ScreenWidth/2, 5, 0x11);
						tempg1.setClip(tempg1.getClipX(), tempg1.getClipY(), tempg1.getClipWidth(), tmph1);
						
						arfsetY1 = DashResourceProvider.ScreenHeight;
						arfsetY2 = DashResourceProvider.ScreenHeight;
						arfsetY3 = DashResourceProvider.ScreenHeight;
						
						epilogueFlag = 0;

						DashResourceProvider.playSound(SPDefines_Fields.SND_3, 1, false);
						m_timer = DashResourceProvider.AppTime;
						break;
				// Unlock notice: progression 2 selects the hard-mode text, 3 the unlimited-items
				// text, and any other value leaves the text empty. Sound is stopped, and Update
				// returns to the splash after 12 seconds.
				case GSMS_Newfeature:
						DashResourceProvider.getScreenArea();
						m_stext = new DashScrollableText((string)null, DashResourceProvider.ScreenWidth, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
						
						m_timer = DashResourceProvider.AppTime;
						
						SavePrefs savePrefs3 = ((Switcher)m_handler).m_savedPrefs;
						
						if(savePrefs3.progression == 2)
						{
							//hard mode unlocked!
                            string tempStr = DashResourceProvider.getString(SPDefines_Fields.TXT_HARDMODEUNLOCKED);
                            // Below 128 pixels of height the first newline is removed so the
                            // message takes fewer lines; the next two statements then replace the
                            // text with only the part before the first newline.
                            if (DashResourceProvider.ScreenHeight < 128)
                            {
                                tempStr = tempStr.Substring(0, tempStr.IndexOf('\n')) + tempStr.Substring(tempStr.IndexOf('\n') + 1, tempStr.Length - (tempStr.IndexOf('\n') + 1));
                            }
                            m_stext.Text = tempStr;
                            string temp = DashResourceProvider.getString(SPDefines_Fields.TXT_HARDMODEUNLOCKED);
                            m_stext.Text = temp.Substring(0, temp.IndexOf('\n'));
						}
						else if(savePrefs3.progression == 3)
						{
							//unlimited items unlocked!
          					m_stext.Text = DashResourceProvider.getString(SPDefines_Fields.TXT_UNLIMITEDITEMSUNLOCKED);
						}
						
						DashResourceProvider.stopSound(false);
						
						break;
			}
			// Soft keys: the intro, prologue, splash and main menu offer EXIT on the right; the
			// epilogue and unlock notice offer CONTINUE on the left with the right key disabled;
			// every other screen gets BACK.
			if(m_whichState == GSMS_Menu || m_whichState == GSMS_Intro ||
               m_whichState == GSMS_Prologue || m_whichState == GSMS_Splash)
			{
                DashResourceProvider.RightSoftKey = "EXIT";
				DashResourceProvider.LeftSoftKey = null;
                DashEngine.m_disableRightSoftKey = false;
			}
			else if(m_whichState == GSMS_Epilogue || m_whichState == GSMS_Newfeature)
			{
                DashResourceProvider.RightSoftKey = null;
				DashResourceProvider.LeftSoftKey = "CONTINUE";
				DashEngine.m_disableRightSoftKey = true;
			}
			else
			{
				DashResourceProvider.RightSoftKey = "BACK";
				DashResourceProvider.LeftSoftKey = null;
			}
		}
		
		/// <summary>
		/// Clears to black, then draws the current screen. Menu-like cases also reset DashStylus
		/// and register hit rectangles in the order MouseDown expects, so tap mapping follows the
		/// last frame drawn. Any exception while drawing is swallowed, leaving that frame black or
		/// partly drawn.
		/// </summary>
		public virtual void Render(GraphicsEngine g)
		{
			g.setColor(System.Drawing.Color.Black);
			g.fillRect(0,0,DashResourceProvider.ScreenWidth,DashResourceProvider.ScreenHeight);
			
			try
			{
            switch (m_whichState)
            {
                case GSMS_Highscores:
                    // Recomputes the same inset area as init so the heading and tables line up
                    // inside the border.
                    int textHeight = DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height;
                    AEERect screenArea2 = new AEERect(DashResourceProvider.getScreenArea());
                    screenArea2.x += DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
                    screenArea2.y += DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
                    screenArea2.dx -= screenArea2.x * 2;
                    screenArea2.dy -= screenArea2.y * 2;

                    m_border.Draw(g);

					// The highlight box is six characters wide: right of centre for HARD, left of
					// centre for EASY, under the EASY  HARD label centred on the screen.
					AEERect hardRect = new AEERect();
					hardRect.y = screenArea2.y;
					hardRect.dy = textHeight + 4;
                    hardRect.dx = DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width * 6;
					if(boolgolgi)
						hardRect.x = DashResourceProvider.ScreenWidth / 2;
					else
						hardRect.x = DashResourceProvider.ScreenWidth / 2 - hardRect.dx;
						
					g.setColor(0xc8c800);
					g.fillRect(hardRect.x,hardRect.y,hardRect.dx,hardRect.dy);
                    // Hit area 0 is the right (HARD) half and area 1 the left (EASY) half;
                    // MouseDown turns them into left and right keys, and either key toggles the
                    // table.
                    DashStylus.MENUCOUNT = 2;
                    DashStylus.InitMenuArray();
                    int middle = DashResourceProvider.ScreenWidth / 2;
                    int middleminus = middle - hardRect.dx;
                    DashStylus.FillMenuArray(middle, hardRect.y, middle + hardRect.dx, hardRect.y + hardRect.dy);
                    DashStylus.FillMenuArray(middleminus, hardRect.y, middleminus + hardRect.dx, hardRect.y + hardRect.dy);
					
                    DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, "EASY  HARD", DashResourceProvider.ScreenWidth / 2, hardRect.y + 2, 0x11);
					
					// The selected table is drawn two text lines below the top of the inset area.
					if(boolgolgi)
					{
                        m_stext.draw(g, DashResourceProvider.ScreenWidth / 2, screenArea2.y + textHeight * 2, 0x11);
					}
					else
                        m_stext2.draw(g, DashResourceProvider.ScreenWidth / 2, screenArea2.y + textHeight * 2, 0x11);
                    break;
					
					// The logo is drawn at this.offset. The box shows only the current option with
					// arrows on both edges; hit areas are registered as 0 the left arrow, 1 the
					// right arrow and 2 the label between them, which MouseDown turns into
					// SK_LEFT, SK_RIGHT and SK_OK.
					case GSMS_Menu :
                        m_splash.draw(g,DashResourceProvider.ScreenWidth/2, 0, 0, 0x11);
						m_logo.draw(g, DashResourceProvider.ScreenWidth / 2, 0, this.offset, 0x11);
						
						m_border.Draw(g);
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x,m_border.Area.y + m_border.Area.dy / 2,2,3);
                        int arrowHeight = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Height;
                        int arrowWidth = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Width;
                        DashStylus.FillMenuArray(m_border.Area.x - arrowWidth / 2, m_border.Area.y, m_border.Area.x - arrowWidth / 2 + arrowWidth, m_pFont.getHeight());
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g, m_border.Area.x + m_border.Area.dx, m_border.Area.y + m_border.Area.dy / 2, 3, 3);
                        DashStylus.FillMenuArray(m_border.Area.x + m_border.Area.dx - arrowWidth / 2, m_border.Area.y, m_border.Area.x + m_border.Area.dx - arrowWidth / 2 + arrowWidth, m_pFont.getHeight());
						string[] menuOption = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_MENUOPTIONS);
						m_pFont.drawString(g, menuOption[m_currOpt], m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2, 0x3);
                        // The third area runs from the inner edge of the left arrow to the inner
                        // edge of the right arrow: its width is (border right minus half an arrow)
                        // minus (border left plus half an arrow).
                        DashStylus.FillMenuArray(m_border.Area.x - arrowWidth / 2 + arrowWidth, m_border.Area.y, m_border.Area.x - arrowWidth / 2 + arrowWidth + (m_border.Area.x + m_border.Area.dx - arrowWidth / 2) - (m_border.Area.x - arrowWidth / 2 + arrowWidth), m_pFont.getHeight());
						break;
					
					// The prerendered t_buffer is handed to the scroll widget, and the border is
					// drawn a second time with the flag set after the text.
					case GSMS_Help :
					case GSMS_About:
					case GSMS_Credits:
						m_border.Draw(g);
                        m_text.Draw(g, t_buffer);
                        m_border.Draw(g, true);
						break;
						
					// The SOUND heading sits one line above the border, and arrows plus hit areas
					// go on whichever row m_currOpt selects. Areas 0 and 1 are the arrows and 2
					// and 3 the strips above and below, which MouseDown turns into left, right, up
					// and down.
					case GSMS_Options:
						m_border.Draw(g);
						
                        int tempHeight2 = m_pFont.Height;
                        m_pFont.drawString(g, "SOUND", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + 3 - tempHeight2, 0x11);
						
						if(m_currOpt == 0)
						{
							DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x,m_border.Area.y + 3,2,3);
                            DashStylus.MENUCOUNT = 4;
                            DashStylus.InitMenuArray();
                            Int32 height = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Height;
                            Int32 width = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Width;
                            DashStylus.FillMenuArray(m_border.Area.x - width / 2, m_border.Area.y, m_border.Area.x - width / 2 + width, m_pFont.getHeight());
							DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g, m_border.Area.x + m_border.Area.dx, m_border.Area.y + 3
							                                               ,3,3);
                            DashStylus.FillMenuArray(m_border.Area.x + m_border.Area.dx - width / 2, m_border.Area.y, m_border.Area.x + m_border.Area.dx - width / 2 + width, m_pFont.getHeight());
						}
						
						m_pFont.drawString(g, soundOptions[DashResourceProvider.getSoundOn()], m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + 3 + 3, 0x11);
						SavePrefs temporerprefs = (SavePrefs)m_handler.getAsset("SavePrefs");
						// The classic-music row appears only once progression is above 1, the same
						// rule KeyPressed uses before letting up/down switch rows.
						if (temporerprefs.progression > 1)
						{
						    if (m_currOpt == 0)
						    {
						        DashStylus.FillMenuArray(m_border.Area.x, m_border.Area.y - tempHeight2, m_border.Area.x + m_border.Area.dx / 2 + m_border.Area.dx, m_pFont.getHeight());
						        DashStylus.FillMenuArray(m_border.Area.x, m_border.Area.y + tempHeight2 * 2, m_border.Area.x + m_border.Area.dx / 2 + m_border.Area.dx, m_pFont.getHeight() + tempHeight2);
						    }

						    m_pFont.drawString(g, "CLASSIC MUSIC", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + 6 + tempHeight2 * 2, 0x11);
						    m_pFont.drawString(g, (temporerprefs.useOldSounds == 0 ? "OFF" : "ON"), m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + 6 + tempHeight2 * 3 + 3, 0x11);

						    if (m_currOpt != 0)
						    {
						        DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g, m_border.Area.x, m_border.Area.y + 6 + tempHeight2 * 3 + tempHeight2 / 2, 2, 3);
						        DashStylus.MENUCOUNT = 4;
						        DashStylus.InitMenuArray();
						        Int32 height = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Height;
						        Int32 width = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Width;
						        DashStylus.FillMenuArray(m_border.Area.x - width / 2, m_border.Area.y + tempHeight2 * 3 + tempHeight2 / 2, m_border.Area.x - width / 2 + width, m_pFont.getHeight());

						        DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g, m_border.Area.x + m_border.Area.dx, m_border.Area.y + 6 + tempHeight2 * 3 + tempHeight2 / 2
																					   , 3, 3);
						        DashStylus.FillMenuArray(m_border.Area.x + m_border.Area.dx - width / 2, m_border.Area.y + tempHeight2 * 3 + tempHeight2 / 2, m_border.Area.x + m_border.Area.dx - width / 2 + width, m_pFont.getHeight());

                                DashStylus.FillMenuArray(m_border.Area.x, m_border.Area.y - tempHeight2, m_border.Area.x + m_border.Area.dx / 2 + m_border.Area.dx, m_pFont.getHeight());
                                DashStylus.FillMenuArray(m_border.Area.x, m_border.Area.y + tempHeight2 * 2, m_border.Area.x + m_border.Area.dx / 2 + m_border.Area.dx, m_pFont.getHeight() + tempHeight2);
						    }
						}
						break;
						
					// Heading lines sit above the box centre and the YES/NO choice three lines
					// below it, with arrows either side; hit areas are the left arrow, the right
					// arrow, then the space between them.
					case GSMS_Death:
						m_border.Draw(g);
						m_pFont.drawString(g, "YOU DIED", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * 3 - 2), 0x3);
						m_pFont.drawString(g, "TRY", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - 5, 0x3);
						m_pFont.drawString(g, "AGAIN?", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - 5 + m_pFont.Height + 2, 0x3);
						
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x,m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2),2,3);
                        DashStylus.MENUCOUNT = 3;
                        DashStylus.InitMenuArray();
                        Int32 height2 = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Height;
                        Int32 width2 = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Width;
                        // Top of every hit area: the choice row's y minus the arrow height; each
                        // area is two font lines tall.
                        Int32 thesum = (m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2)) - height2;
                        DashStylus.FillMenuArray(m_border.Area.x - width2 / 2, thesum, m_border.Area.x - width2 / 2 + width2, (m_pFont.getHeight() * 2));
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x + m_border.Area.dx,m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2),3,3);
                        DashStylus.FillMenuArray(m_border.Area.x + m_border.Area.dx - width2 / 2, thesum, m_border.Area.x + m_border.Area.dx - width2 / 2 + width2, (m_pFont.getHeight() * 2));
						
						m_pFont.drawString(g,m_confirm == 1 ? "YES" : "NO", m_border.Area.x + m_border.Area.dx / 2, 
						              m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2),0x3);
                        DashStylus.FillMenuArray(m_border.Area.x - width2 / 2 + width2, thesum, m_border.Area.x + m_border.Area.dx - width2 / 2 - 1, (m_pFont.getHeight() * 2));
						break;
						
					// Three heading lines sit above the centre; the choice row is two lines below
					// it, since subtracting (Height * -2 - 2) adds 2 * Height + 2. The hit areas
					// use the same y as the death screen, three lines below the centre.
					case GSMS_Unlockitems:
						m_border.Draw(g);
						m_pFont.drawString(g, "ENABLE", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * 3 - 2) , 0x3);
						m_pFont.drawString(g, "UNLIMITED", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * 2 - 2), 0x3);
						m_pFont.drawString(g, "ITEMS?", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * 1 - 2), 0x3);
						
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x,m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * -2 - 2),2,3);
                        DashStylus.MENUCOUNT = 3;
                        DashStylus.InitMenuArray();
                        Int32 height3 = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Height;
                        Int32 width3 = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Width;
                        Int32 yee = (m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2)) - height3;
                        DashStylus.FillMenuArray(m_border.Area.x - width3 / 2, yee, m_border.Area.x - width3 / 2 + width3, (m_pFont.getHeight() * 2));
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x + m_border.Area.dx,m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * -2 - 2),3,3);
                        DashStylus.FillMenuArray(m_border.Area.x + m_border.Area.dx - width3 / 2, yee, m_border.Area.x + m_border.Area.dx - width3 / 2 + width3, (m_pFont.getHeight() * 2));
						
						m_pFont.drawString(g,m_confirm == 1 ? "YES" : "NO", m_border.Area.x + m_border.Area.dx / 2, 
						              m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * -2 - 2),0x3);
                        DashStylus.FillMenuArray(m_border.Area.x - width3 / 2 + width3, yee, m_border.Area.x + m_border.Area.dx - width3 / 2 - 1, (m_pFont.getHeight() * 2));
                        break;

					// The heading reads HARD MODE when the existing save is mode 1; the choice
					// reads CONTINUE or CANCEL, with the same arrow and hit-area layout as the
					// death screen.
					case GSMS_NewGame:
						m_border.Draw(g);
						if(!m_timeAttackMode)
							m_pFont.drawString(g, "NEW GAME", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * 3 - 2), 0x3);
						else
							m_pFont.drawString(g, "HARD MODE", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * 3 - 2), 0x3);
						m_pFont.drawString(g, "OVERWRITE", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - 5, 0x3);
						m_pFont.drawString(g, "SAVE?", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - 5 + m_pFont.Height + 2, 0x3);
						
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x,m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2),2,3);
                        DashStylus.MENUCOUNT = 3;
                        DashStylus.InitMenuArray();
                        Int32 height5 = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Height;
                        Int32 width5 = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Width;
                        Int32 yee3 = (m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2)) - height5;
                        DashStylus.FillMenuArray(m_border.Area.x - width5 / 2, yee3, m_border.Area.x - width5 / 2 + width5, (m_pFont.getHeight() * 2));
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x + m_border.Area.dx,m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2),3,3);
                        DashStylus.FillMenuArray(m_border.Area.x + m_border.Area.dx - width5 / 2, yee3, m_border.Area.x + m_border.Area.dx - width5 / 2 + width5, (m_pFont.getHeight() * 2));
						
						m_pFont.drawString(g,m_confirm == 1 ? "CONTINUE" : "CANCEL", m_border.Area.x + m_border.Area.dx / 2, 
						              m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2),0x3);
                        DashStylus.FillMenuArray(m_border.Area.x - width5 / 2 + width5, yee3, m_border.Area.x + m_border.Area.dx - width5 / 2 - 1, (m_pFont.getHeight() * 2));
						break;

					// White background for the first 3000 ms. Fade frames by elapsed time: under
					// 600 ms FADE_0, 600-899 FADE_1, 900-1799 FADE_2, 1800-2999 FADE_3; after that
					// only black is drawn while Update moves on to the prologue.
					case GSMS_Intro : // This is the garvetra logo screen
						long timer = DashResourceProvider.AppTime - m_timer;
						if (timer < 3000)
						{
							g.setColor(System.Drawing.Color.White);
							g.fillRect(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
						}
						if (timer < GARVETRA_FADEINSPEED)
						{
							DashResourceProvider.getImage(SPDefines_Fields.IMG_GARVETRA_FADE_0).draw(g, DashResourceProvider.ScreenWidth / 2, DashResourceProvider.ScreenHeight / 2, 0, 0x3);
						}
						else if (timer < GARVETRA_FADEINSPEED * 2)
						{
							DashResourceProvider.getImage(SPDefines_Fields.IMG_GARVETRA_FADE_0).draw(g, DashResourceProvider.ScreenWidth / 2, DashResourceProvider.ScreenHeight / 2, 0, 0x3);
						}
						else if (timer < GARVETRA_FADEINSPEED * 3)
						{
							DashResourceProvider.getImage(SPDefines_Fields.IMG_GARVETRA_FADE_1).draw(g, DashResourceProvider.ScreenWidth / 2, DashResourceProvider.ScreenHeight / 2, 0, 0x3);
						}
						else if (timer < GARVETRA_FADEINSPEED * 6)
						{
							DashResourceProvider.getImage(SPDefines_Fields.IMG_GARVETRA_FADE_2).draw(g, DashResourceProvider.ScreenWidth / 2, DashResourceProvider.ScreenHeight / 2, 0, 0x3);
						}
						else if (timer < 3000)
						{
							DashResourceProvider.getImage(SPDefines_Fields.IMG_GARVETRA_FADE_3).draw(g, DashResourceProvider.ScreenWidth / 2, DashResourceProvider.ScreenHeight / 2, 0, 0x3);
						}
						break;


					// The whole screen is one hit area, so any tap continues. The buffered splash
					// is drawn at the top; the logo rests at calc for 3000 ms, then slides up to 0
					// over the next 3000 ms.
					case GSMS_Splash://this is supposed to be the logo screen that appears after prologue
                    DashStylus.MENUCOUNT = 1;
                    DashStylus.InitMenuArray();
                    DashStylus.FillMenuArray(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
                    DashImage.drawImage(g, t_buffer, DashResourceProvider.ScreenWidth / 2, 0, 0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight, 0x11);
						
						int length2 = 6000;
						int speedLength2 = DashResourceProvider.AppTime - m_timer;
						// Logo top placed so its bottom sits at ScreenHeight/2 plus half the
						// splash height, clamped so the logo stays on screen.
						int calc = DashResourceProvider.ScreenHeight/2 + m_splash.Height / 2 - m_logo.Height;
						
						if(calc > DashResourceProvider.ScreenHeight - m_logo.Height)
							calc = DashResourceProvider.ScreenHeight - m_logo.Height;
						
						if(speedLength2 < length2 / 2)
						{
							m_logo.draw(g, DashResourceProvider.ScreenWidth/2, calc, 0, 0x11);
						}
						else
						{
							// Second half: offset falls linearly from calc to 0. Example: calc=100
							// and 4500 ms elapsed give speedLength2=1500 and
							// offset=(3000-1500)*100/3000=50; beyond 6000 ms it clamps to 0.
							length2 /= 2;
							speedLength2 -= length2;
							this.offset = (length2-speedLength2)*(calc)/length2;
							if(this.offset < 0)
								this.offset = 0;
							m_logo.draw(g, DashResourceProvider.ScreenWidth/2, this.offset, 0, 0x11);
						}
						break;
					
					// Blits the whole text strip at arfsetY1 and makes the full screen one tap
					// area.
					case GSMS_Prologue:
                    DashImage.drawImage(g, t_buffer, DashResourceProvider.ScreenWidth / 2, arfsetY1, 0, 0, DashResourceProvider.ScreenWidth, tempBuffHeight, 0x11);
                    DashStylus.MENUCOUNT = 1;
                    DashStylus.InitMenuArray();
                    DashStylus.FillMenuArray(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
						break;

                    // The question is centred 5 pixels above the middle and the wrapped YES/NO
                    // text below it; hit areas follow the usual left arrow, right arrow, middle
                    // order.
                    case GSMS_QuitConfirm:
						m_border.Draw(g);
						m_stext.draw(g, DashResourceProvider.ScreenWidth / 2,m_border.Area.y + m_border.Area.dy/2 - 5, 0x11);
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x,m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2) ,2,3);
                        DashStylus.MENUCOUNT = 3;
                        DashStylus.InitMenuArray();
                        Int32 height4 = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Height;
                        Int32 width4 = DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Width;
                        Int32 yee2 = (m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2)) - height4;
                        DashStylus.FillMenuArray(m_border.Area.x - width4 / 2, yee2, m_border.Area.x - width4 / 2 + width4, (m_pFont.getHeight() * 2));
						DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).draw(g,m_border.Area.x + m_border.Area.dx,m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * 3 - 2),3,3);
                        DashStylus.FillMenuArray(m_border.Area.x + m_border.Area.dx - width4 / 2, yee2, m_border.Area.x + m_border.Area.dx - width4 / 2 + width4, (m_pFont.getHeight() * 2));
						
						// Each wrapped line is placed around three lines below the centre; with a
						// single line, i=0 and tempStr2.Length/2=0, so it lands at Height*3-2
						// below the centre.
						string[] tempStr2 = m_pFont.wrap(quitConfirm[m_confirm], m_border.Area.dx - 2*DashResourceProvider.getImage(SPDefines_Fields.IMG_ARROWS).Width);
						for(int i = 0; i < tempStr2.Length; i++)
						{
                            m_pFont.drawString(g, tempStr2[i], m_border.Area.x + m_border.Area.dx / 2,
                                          m_border.Area.y + m_border.Area.dy / 2 + (m_pFont.Height * (3 - (tempStr2.Length / 2 - i)) - 2) + i, 0x3);
						}
                        DashStylus.FillMenuArray(m_border.Area.x - width4 / 2 + width4, yee2, m_border.Area.x + m_border.Area.dx - width4 / 2 - 1, (m_pFont.getHeight() * 2));
						break;
					
					// The edit box is drawn first, then the three prompt lines stacked above it.
					case GSMS_InputName:
						m_border.Draw(g);
			            m_inputBox.draw(g);
						m_pFont.drawString(g, "INPUT", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * 5 - 2), 0x3);
						m_pFont.drawString(g, "YOUR", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * 4 - 4), 0x3);
						m_pFont.drawString(g, "INITIALS", m_border.Area.x + m_border.Area.dx / 2, m_border.Area.y + m_border.Area.dy / 2 - (m_pFont.Height * 3 - 6), 0x3);
						break;
					
					// Centres the message vertically using the text's dy.
					case GSMS_Newfeature:
                        m_stext.draw(g, DashResourceProvider.ScreenWidth / 2, (DashResourceProvider.ScreenHeight- m_stext.dy) / 2, 0x11);
                        break;
					
					// Layers per phase: 0 the story alone; 1 the story plus the rising picture; 2
					// the picture at rest with the credits strip over it at arfsetY2; 3 the
					// picture alone at arfsetY3.
					case GSMS_Epilogue:
						if(epilogueFlag == 0)
						{
                            DashImage.drawImage(g, t1_buffer, DashResourceProvider.ScreenWidth / 2, arfsetY1, 0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight, 0x11);
						}
						else if(epilogueFlag == 1)
						{
                            DashImage.drawImage(g, t1_buffer, DashResourceProvider.ScreenWidth / 2, arfsetY1, 0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight, 0x11);
                            DashImage.drawImage(g, t3_buffer, DashResourceProvider.ScreenWidth / 2, arfsetY3, 0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight, 0x11);
						}
						else if(epilogueFlag == 2)
						{
                            DashImage.drawImage(g, t3_buffer, DashResourceProvider.ScreenWidth / 2, 0, 0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight, 0x11);
                            DashImage.drawImage(g, t2_buffer, DashResourceProvider.ScreenWidth / 2, arfsetY2, 0, 0, DashResourceProvider.ScreenWidth, tempBuffHeight, 0x11);
						}
						else if(epilogueFlag == 3)
						{
                            DashImage.drawImage(g, t3_buffer, DashResourceProvider.ScreenWidth / 2, arfsetY3, 0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight, 0x11);
						}
						else
                        {
                            DashImage.drawImage(g, t3_buffer, DashResourceProvider.ScreenWidth / 2, 0, 0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight, 0x11);
						}
                        // Snapshots the offsets and phase once the frame is drawn.
                        LastRenderedarfsetY1 = arfsetY1;
                        LastRenderedarfsetY2 = arfsetY2;
                        LastRenderedarfsetY3 = arfsetY3;
                        LastRenderedepilogueFlag = epilogueFlag;
						break;
            }
			}
			catch(Exception)
			{
				//do nothing
			}

		}
		/// <summary>
		/// Maps m_whichState, not the StateID argument, to the handler's state name, so Update can
		/// request the current screen again; unknown values give splash.
		/// </summary>
		public string GetMenuName(int StateID)
		{
			switch (m_whichState)
			{
				case GSMS_Menu:
					return "gs_Menu";
				case GSMS_Help:
					return "gs_Help";
				case GSMS_About:
					return "gs_About";
				case GSMS_Credits:
					return "gs_Credits";
				case GSMS_Options:
					return "gs_Options";
				case GSMS_NewGame:
					return "gs_NewGame";
				case GSMS_Unlockitems:
					return "gs_Unlockitems";
				case GSMS_InputName:
					return "gs_InputName";
				case GSMS_Intro:
					return "gs_Intro";
				case GSMS_Splash:
					return "gs_Splash";
				case GSMS_Prologue:
					return "gs_Prologue";
				case GSMS_Newfeature:
					return "gs_Newfeature";
				case GSMS_Epilogue:
					return "gs_Epilogue";
				case GSMS_Highscores:
					return "gs_Highscores";
				case GSMS_QuitConfirm:
					return "gs_QuitConfirm";
				case GSMS_Death:
					return "gs_Death";
				default:
					return "splash";
			   }
          }
		
		/// <summary>
		/// Advances timed and scrolling screens by one step; screens without a case do nothing
		/// here.
		/// </summary>
		public virtual void Update()
		{
            // After a resize the current screen is requested again by name so init can lay it out
            // for the new size, and nothing else runs on this call.
            if (DashEngine.ReSizeMenuFlag == true)
            {
                DashEngine.ReSizeMenuFlag = false;
                m_handler.RequestStateChange(GetMenuName(m_whichState));
                return;
            }

			switch(m_whichState)
			{
				// Restamps m_timer every 500 ms; nothing else on the menu depends on time here.
				case GSMS_Menu:
					if(DashResourceProvider.AppTime - m_timer > 500)
						m_timer = DashResourceProvider.AppTime;
					break;
				// Moves to the prologue after 3 seconds.
				case GSMS_Intro:
					long timer = DashResourceProvider.AppTime - m_timer;
					if(timer > 3000)
						m_handler.RequestStateChange("gs_Prologue");
			    	break;
				// SND_7 is started once after 500 ms, with boolgolgi keeping it from restarting;
				// after 6 seconds the main menu is requested.
				case GSMS_Splash:
					long timer2 = DashResourceProvider.AppTime - m_timer;
					if(timer2 > 500 && !this.boolgolgi)
                    {
                        DashResourceProvider.playSound(SPDefines_Fields.SND_7, 1, false);
                        this.boolgolgi = true;
                    }
                    if (timer2 > 6000)
						m_handler.RequestStateChange("gs_Menu");
					break;
				// Scrolls at most one pixel per call, and only once 60 ms have built up. m_timer
				// is set back by roughly the remainder under 60 ms, kept in hundredths: for 130 ms
				// elapsed, 130*100/60=216 minus (130/60)*100=200 gives 16, and 16*60/100=9, so the
				// next call starts 9 ms in credit while the text moves 1 pixel.
				case GSMS_Prologue:
					int divTimeMillisProlEpi = DashResourceProvider.AppTime - m_timer;
					int divFramesProlEpi = 60;
					
					m_timer = DashResourceProvider.AppTime - (((divTimeMillisProlEpi*100/divFramesProlEpi)-(divTimeMillisProlEpi/divFramesProlEpi)*100)*divFramesProlEpi)/100;

					arfsetY1 -= System.Math.Min(1, divTimeMillisProlEpi / divFramesProlEpi);

					
					// Once the strip's height plus 5 pixels has passed above the top, the buffer
					// is released and the splash follows.
					if(arfsetY1 + m_stext.Height + 5 < 0)
					{
                        if (t_buffer != null)
                            t_buffer.Dispose();
                        bg = null;

                        m_handler.RequestStateChange("gs_Splash");
					}
					break;

				// The unlock notice returns to the splash after 12 seconds if nothing dismisses it
				// first.
				case GSMS_Newfeature:
					if(DashResourceProvider.AppTime - m_timer > 12000)
						m_handler.RequestStateChange("gs_Splash");
					break;
					
				// Same carry of the leftover milliseconds as the prologue, but with 80 ms frames.
				// speedLength divided by divFramesEpi is 30 or 50 in the branches below, so each
				// Math.Min step is exactly 1 pixel.
				case GSMS_Epilogue:
					
					int divTimeMillisEpi = DashResourceProvider.AppTime - m_timer;
					int divFramesEpi = 80;
					m_timer = DashResourceProvider.AppTime - (((divTimeMillisEpi*100/divFramesEpi)-(divTimeMillisEpi/divFramesEpi)*100)*divFramesEpi)/100;

					int speedLength = 3000;

					// Finishes once the credits strip is fully above the screen: progression 2 or
					// 3 leads to the unlock notice, otherwise to the splash.
					if(arfsetY2 + tempBuffHeight < 0)
					{
						SavePrefs epiloguePrefs = (SavePrefs)m_handler.getAsset("SavePrefs");
						if(epiloguePrefs.progression == 2 || epiloguePrefs.progression == 3)
							m_handler.RequestStateChange("gs_Newfeature");
						else
							m_handler.RequestStateChange("gs_Splash");
						break;
					}
					
					// Phases 0 and 1: while the story is still on screen it rises one pixel per
					// call; once it has risen an eighth of the screen height, the picture starts
					// rising too. Example: a 208-pixel screen switches when arfsetY1 <= -26.
					if(arfsetY1 + DashResourceProvider.ScreenHeight > 0)
					{
                        divFramesEpi = 100;
						epilogueFlag = 0;
						arfsetY1 -= System.Math.Min(1,speedLength/divFramesEpi);
						if(arfsetY1 <= -DashResourceProvider.ScreenHeight/8)
						{
							epilogueFlag = 1;
							arfsetY3 -= System.Math.Min(1,speedLength/divFramesEpi);
						}
					}
					else if(arfsetY2 + tempBuffHeight > 0 && arfsetY3 <= 0)
					{
                        // Phase 2: the story is gone and the picture has reached the top, so the
                        // story buffer is released, the credits rise over the picture, and SND_17
                        // replaces the current sound once.
                        divFramesEpi = 60;
                        if (t1_buffer != null)
                        {
                            this.t1_buffer.Dispose();
                            this.t1_buffer = null;
                        }
                        epilogueFlag = 2;
						arfsetY2 -= System.Math.Min(1,speedLength/divFramesEpi);
                        if (!this.boolgolgi)
                        {
                            DashResourceProvider.stopSound(false);
                            DashResourceProvider.playSound(SPDefines_Fields.SND_17, 1, false);
                            this.boolgolgi = true;
                        }
					}
					else
					{
						// Phase 3: the story is gone but the picture is still below its rest
						// position, so it keeps rising; otherwise the credits move up one pixel.
						if(arfsetY3 > 0 && arfsetY1 < 0)
						{
							epilogueFlag = 3;
							arfsetY3 -= System.Math.Min(1, speedLength/divFramesEpi);
						}
						else
							arfsetY2--;
					}
					break;
					
                 }
        }
		
		/// <summary>
		/// Only raises the engine's interrupted flag.
		/// </summary>
		public virtual void Pause()
		{
			DashEngine.SystemInterrupted = true;
		}

		/// <summary>
		/// Clears the flag; the epilogue is restarted from its start by requesting its own state
		/// again.
		/// </summary>
		public virtual void Resume()
		{
			DashEngine.SystemInterrupted = false;
			if(m_whichState == GSMS_Epilogue)
				m_handler.RequestStateChange("gs_Epilogue");
		}

        /// <summary>
        /// Turns a tap into a KeyPressed call using the hit rectangles the last Render registered
        /// for the layout named by Stylus_CurrState; area numbers follow registration order.
        /// Returns true when a key was sent, and false on a miss or on any exception from the hit
        /// test or key handling.
        /// </summary>
        public virtual bool MouseDown(int x, int y)
        {
            try
            {
                switch (Stylus_CurrState)
                {
				// Main menu: areas 0 and 1 are the arrows, area 2 the option label.
				case Stylus_MainMenu:
					DashStylus.pressedMenu = DashStylus.IsOnMenu(x,y);
					switch(DashStylus.pressedMenu)
					{
						case 0:
							KeyPressed(DashEngine.SK_LEFT);
							return true;
						case 1:
							KeyPressed(DashEngine.SK_RIGHT);
							return true;
						case 2:
							KeyPressed(DashEngine.SK_OK);
							return true;
						default:
							return false;
					}
                // Options: the arrows change the value, and the strips above and below the row
                // switch rows.
                case Stylus_OptionsMenu:
					DashStylus.pressedMenu = DashStylus.IsOnMenu(x,y);
					switch(DashStylus.pressedMenu)
					{
						case 0:
							KeyPressed(DashEngine.SK_LEFT);
							return true;
						case 1:
							KeyPressed(DashEngine.SK_RIGHT);
							return true;
						case 2:
							KeyPressed(DashEngine.SK_UP);
							return true;
						case 3:
							KeyPressed(DashEngine.SK_DOWN);
							return true;
						default:
							return false;
					}
                // Text screens use the indexed IsOnMenu overload; results 2 and 3 from area 1
                // scroll up and down, once area 0 reports a hit.
                case Stylus_HelpMenu:
                case Stylus_AboutMenu:
                case Stylus_CreditsMenu:
                        if (DashStylus.IsOnMenu(0, x, y, true) == 1)
                        {
                            if (DashStylus.IsOnMenu(1, x, y, true) == 1)
                            {
                                if (DashStylus.IsOnMenu(1, x, y, false) == 2)
                                {
                                    KeyPressed(DashEngine.SK_UP);
                                    return true;
                                }
                                else if (DashStylus.IsOnMenu(1, x, y, false) == 3)
                                {
                                    KeyPressed(DashEngine.SK_DOWN);
                                    return true;
                                }
                            }
                            else
                            {
                                if (DashStylus.IsOnMenu(1, x, y, false) == 2)
                                {
                                    KeyPressed(DashEngine.SK_UP);
                                    return true;
                                }
                                else if (DashStylus.IsOnMenu(1, x, y, false) == 3)
                                {
                                    KeyPressed(DashEngine.SK_DOWN);
                                    return true;
                                }
                            }
                        }

                        return false;
					// High scores: either half sends a horizontal key, and both keys flip the
					// table.
					case Stylus_HighscoresMenu:
					DashStylus.pressedMenu = DashStylus.IsOnMenu(x,y);
					switch(DashStylus.pressedMenu)
					{
						case 0:
							KeyPressed(DashEngine.SK_LEFT);
							return true;
						case 1:
							KeyPressed(DashEngine.SK_RIGHT);
							return true;
						default:
							return false;
					}
				case Stylus_NewGame:
					DashStylus.pressedMenu = DashStylus.IsOnMenu(x,y);
					switch(DashStylus.pressedMenu)
					{
						case 0:
							KeyPressed(DashEngine.SK_LEFT);
							return true;
						case 1:
							KeyPressed(DashEngine.SK_RIGHT);
							return true;
						case 2:
							KeyPressed(DashEngine.SK_OK);
							return true;
						default:
							return false;
					}
				case Stylus_UnlockitemsMenu:
					DashStylus.pressedMenu = DashStylus.IsOnMenu(x,y);
					switch(DashStylus.pressedMenu)
					{
						case 0:
							KeyPressed(DashEngine.SK_LEFT);
							return true;
						case 1:
							KeyPressed(DashEngine.SK_RIGHT);
							return true;
						case 2:
							KeyPressed(DashEngine.SK_OK);
							return true;
						default:
							return false;
					}
                // -1 means the tap missed every area; 0 to 4 send OK, up, down, right and left to
                // the initials editor.
                case Stylus_InputNameMenu:
                    DashStylus.pressedMenu = DashStylus.IsOnMenu(x, y);
                    if (DashStylus.pressedMenu == -1)
                        return false;
                    switch (DashStylus.pressedMenu)
                    {
						case 0:
							KeyPressed(DashEngine.SK_OK);
							return true;
                        case 1:
                            KeyPressed(DashEngine.SK_UP);
                            return true;
                        case 2:
							KeyPressed(DashEngine.SK_DOWN);
							return true;
                        case 3:
                            KeyPressed(DashEngine.SK_RIGHT);
                            return true;
                        case 4:
                            KeyPressed(DashEngine.SK_LEFT);
                            return true;
						default:
							return false;
					}
				case Stylus_QuitConfirmMenu:
					DashStylus.pressedMenu = DashStylus.IsOnMenu(x,y);
					switch(DashStylus.pressedMenu)
					{
						case 0:
							KeyPressed(DashEngine.SK_LEFT);
							return true;
						case 1:
							KeyPressed(DashEngine.SK_RIGHT);
							return true;
						case 2:
							KeyPressed(DashEngine.SK_OK);
							return true;
						default:
							return false;
					}
				case Stylus_DeathMenu:
					DashStylus.pressedMenu = DashStylus.IsOnMenu(x,y);
					switch(DashStylus.pressedMenu)
					{
						case 0:
							KeyPressed(DashEngine.SK_LEFT);
							return true;
						case 1:
							KeyPressed(DashEngine.SK_RIGHT);
							return true;
						case 2:
							KeyPressed(DashEngine.SK_OK);
							return true;
						default:
							return false;
					}

				// Prologue and splash register the whole screen as area 0, so any tap skips ahead
				// like OK.
				case Stylus_Prologue:
				case Stylus_Splash:
					DashStylus.pressedMenu = DashStylus.IsOnMenu(x,y);
					if(DashStylus.pressedMenu == 0)
					{
						KeyPressed(DashEngine.SK_OK);
						return true;
					}
					return false;
				default:
					return false;
                    }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Releases and drags are not handled on these screens.
        /// </summary>
        public virtual bool MouseUp()
		{
			return false;
		}
		
		public virtual bool MouseMove(int x, int y)
		{
			return false;
		}
		/// <summary>
		/// Routes a key to the current screen. CLEAR is handled first for every screen except
		/// initials entry, which handles CLEAR itself. Cases return true for moves they handle and
		/// false where they say so; keys that reach the end of the switch return true.
		/// </summary>
		public virtual bool KeyPressed(int key)
		{
			// Default destination when leaving the epilogue, the unlock notice or the death
			// screen.
			String str = "gs_Splash";
		
			// Preferences fetched once for the progression checks several cases make.
			SavePrefs saveprefarinos = (SavePrefs)m_handler.getAsset("SavePrefs");
			if(key == DashEngine.SK_CLEAR && m_whichState != GSMS_InputName)
			//if cleared
			{
				// Intro, prologue and splash close the application; the main menu asks to quit;
				// the epilogue continues as if finished; quit-from-pause returns to the pause
				// menu; death returns to the splash; everything else goes to the main menu. The
				// epilogue's inner if/else is complete, so the next else-if still belongs to the
				// outer chain.
				if(m_whichState == GSMS_Intro || m_whichState == GSMS_Prologue || m_whichState == GSMS_Splash)
					m_handler.RequestDestroy();
				else if(m_whichState == GSMS_Menu)
					m_handler.RequestStateChange("gs_QuitConfirm");
				else if(m_whichState == GSMS_Epilogue)
					if(saveprefarinos.progression == 2 || saveprefarinos.progression == 3)
						m_handler.RequestStateChange("gs_Newfeature");
					else
						m_handler.RequestStateChange(str);
				else if(m_whichState == GSMS_QuitConfirm && m_param1 != 0)
					m_handler.RequestStateChange("ss_PauseMenu");
				else if(m_whichState == GSMS_Death)
					m_handler.RequestStateChange(str);
				else
					m_handler.RequestStateChange("gs_Menu");
				return true;
			}
			switch(m_whichState)
			{
                // Any horizontal key just flips between the hard and easy table.
                case GSMS_Highscores:
                    if (key == DashEngine.SK_LEFT || key == DashEngine.SK_RIGHT
                        || key == DashEngine.OK_6 || key == DashEngine.OK_4)
                    {
                        boolgolgi = !(boolgolgi); //SCREEN FLIP!
                    }
                    break;
				case GSMS_Menu:
					// OK acts on the highlighted entry. NEW and TIMEATTACK store tmpMode 0 or 1 on
					// the Switcher, which the new-game screen copies into the save.
					if(key == DashEngine.SK_OK || key == DashEngine.OK_ENTER)
					{
						switch(m_currOpt)
						{
                            case EGSMENU_NEW:
                                ((Switcher)m_handler).m_justWarped = true;
								((Switcher)m_handler).tmpMode = 0;
								
								// Without a loadable save there is nothing to overwrite, so the
								// save is reset and initials entry follows; otherwise the
								// overwrite prompt comes first.
								if(!m_loadGame)
								{
									SaveGame save = ((Switcher)m_handler).m_savedGame;
							        save.Init();
									m_handler.RequestStateChange("gs_InputName");
									return true;
								}
								else
									m_handler.RequestStateChange("gs_NewGame");
							    return true;
						    // Reloads the handler's SaveGame from storage, ignoring read errors,
						    // stops sound and enters the level.
						    case EGSMENU_LOAD:
                                ((Switcher)m_handler).m_justWarped = true;
                                SaveGame loadgame = ((Switcher)m_handler).m_savedGame;
                                try
                                {
                                    loadgame.unserialize();
                                }
                                catch (Exception)
                                {
                                }
						        DashResourceProvider.stopSound(true);
						        m_handler.RequestStateChange("level");
							    return true;
						    // Time attack always goes through the overwrite prompt, with tmpMode
						    // set to 1.
						    case EGSMENU_TIMEATTACK:
                                ((Switcher)m_handler).m_justWarped = true;
								((Switcher)m_handler).tmpMode = 1;
								m_handler.RequestStateChange("gs_NewGame");
								return true;
						    case EGSMENU_OPTIONS:
							    m_handler.RequestStateChange("gs_Options");
							    return true;
						    case EGSMENU_HELP:
							    m_handler.RequestStateChange("gs_Help");
							    return true;
						    case EGSMENU_ABOUT:
							    m_handler.RequestStateChange("gs_About");
							    return true;
						    case EGSMENU_CREDITS:
							    m_handler.RequestStateChange("gs_Credits");
							    return true;
						    case EGSMENU_HIGHSCORES:
							    m_handler.RequestStateChange("gs_Highscores");
							    return true;
						    case EGSMENU_EXIT:
							    m_handler.RequestStateChange("gs_QuitConfirm");
							    return true;
                        }
					}
					
					// Left and right move the cursor, skip locked entries and wrap. Example with
					// no save and time attack locked: from NEW (1), left gives 0, skipped to -1,
					// wrapped to EXIT (8); from EXIT, right gives 9, wrapped to 0, then skipped to
					// NEW.
					if(key == DashEngine.SK_LEFT || key == DashEngine.OK_4)
					{
						m_currOpt--;
						if(!m_timeAttack && m_currOpt == EGSMENU_TIMEATTACK)
							m_currOpt--;
						if(!m_loadGame && m_currOpt == EGSMENU_LOAD)
							m_currOpt--;
						if(m_currOpt < EGSMENU_LOAD)
							m_currOpt = EGSMENU_NUM_ITEMS - 1; //wraparound effect
						DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
					}
					else if(key == DashEngine.SK_RIGHT || key == DashEngine.OK_6)
					{
						m_currOpt++;
						if(!m_timeAttack && m_currOpt == EGSMENU_TIMEATTACK)
							m_currOpt++;
						if(m_currOpt == EGSMENU_NUM_ITEMS)
							m_currOpt = EGSMENU_LOAD; //wraparound effect
						if(!m_loadGame && m_currOpt == EGSMENU_LOAD)
							m_currOpt++;
						DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
					}
					return false;
					
				// Text screens pass keys to the scroll widget and report false.
				case GSMS_Help :
					m_text.HandleAction(key);
				    return false;
				
				case GSMS_About:
					m_text.HandleAction(key);
					return false;
					
				case GSMS_Credits:
					m_text.HandleAction(key);
					return false;
					
				// Row 0 cycles the sound mode through 0..2, with left from 0 wrapping to 2. After
				// a change the mode is saved to preferences, ignoring write errors, and the music
				// is brought in line with it.
				case GSMS_Options:
					if(m_currOpt == 0)
					{
						if(key == DashEngine.SK_LEFT || key == DashEngine.OK_4)
						{
							DashResourceProvider.setSound(DashResourceProvider.getSoundOn()==0 ? soundOptions.Length-1 : DashResourceProvider.getSoundOn()-1);
						}
						else if(key == DashEngine.SK_RIGHT || key == DashEngine.OK_6)
						{
							DashResourceProvider.setSound((DashResourceProvider.getSoundOn()+1) % soundOptions.Length);
						}
						if(key == DashEngine.SK_LEFT || key == DashEngine.SK_RIGHT || key == DashEngine.OK_4 || key == DashEngine.OK_6)
						{
						// testb is the handler's dushEngineSuxx0rz asset. When true, switching to
						// music just starts SND_7; when false, the track for the current level is
						// looked up instead.
						bool testb = (bool)m_handler.getAsset("dushEngineSuxx0rz");
						SavePrefs tempprefs = (SavePrefs)m_handler.getAsset("SavePrefs");
						tempprefs.prefSoundOn = DashResourceProvider.getSoundOn();
                        try
                        {
                            tempprefs.serialize();
                        }
                        catch (Exception)
                        {
                        }
						
						if(testb)
						{
							if(DashResourceProvider.getSoundOn() != DashResourceProvider.SOUND_MUSIC)
							{
								DashResourceProvider.stopSound(false);
							}
							if(DashResourceProvider.getSoundOn() == DashResourceProvider.SOUND_MUSIC)
							{
								DashResourceProvider.playSound(SPDefines_Fields.SND_7, 1, false);
							}
						}
						else
						{
							if(DashResourceProvider.getSoundOn() != DashResourceProvider.SOUND_MUSIC)
							{
								DashResourceProvider.stopSound(false);
							}
							else if(DashResourceProvider.getSoundOn() == DashResourceProvider.SOUND_MUSIC)
							{
								// The level comes from the handler when it is a gs_SideScrolling,
								// otherwise from the saved game's warpLevel.
								int levelsitos = -1;
								if(m_handler.GetType() == typeof(gs_SideScrolling))
								{
									levelsitos = ((gs_SideScrolling)m_handler).Level;
								}
								else
								{
									SaveGame saveGameLevelStos = (SaveGame)m_handler.getAsset("SaveGame");
									levelsitos = saveGameLevelStos.warpLevel;
								}
	
								//This is called when you change the sound settings!
                                SavePrefs localPrefs = (SavePrefs)m_handler.getAsset("SavePrefs");

                                // Each table maps a level number from 0 to 30 to a background
                                // track; -1 entries start nothing but are still written to
                                // prevBGM.
                                if (localPrefs.useOldSounds == 0)
                                {
                                    int[] arrayMusicChanges = { -1,
                                            SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1,
                                            SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1,
                                            SPDefines_Fields.SND_BOSS_1,
                                            SPDefines_Fields.SND_14, SPDefines_Fields.SND_14, SPDefines_Fields.SND_14,
                                            SPDefines_Fields.SND_BOSS_1,
                                            SPDefines_Fields.SND_5, SPDefines_Fields.SND_5, SPDefines_Fields.SND_5,
                                            SPDefines_Fields.SND_BOSS_1,
                                            SPDefines_Fields.SND_11, SPDefines_Fields.SND_11, SPDefines_Fields.SND_11,
                                            SPDefines_Fields.SND_11, SPDefines_Fields.SND_11, SPDefines_Fields.SND_11,
                                            SPDefines_Fields.SND_13,
                                            SPDefines_Fields.SND_3, SPDefines_Fields.SND_3,
                                            -1,
                                            SPDefines_Fields.SND_4, SPDefines_Fields.SND_4, SPDefines_Fields.SND_4, SPDefines_Fields.SND_4
					                    };
						    
                                    if (arrayMusicChanges[levelsitos] != -1)
                                    {
                                        DashResourceProvider.playSound(arrayMusicChanges[levelsitos], -1, false);
                                    }

                                    // The chosen track is recorded on whichever object holds
                                    // prevBGM: the side-scroller's own handler or the Switcher.
                                    if (m_handler.GetType() == typeof(gs_SideScrolling))
                                        ((gs_SideScrolling)m_handler).m_handler.prevBGM = arrayMusicChanges[levelsitos];
                                    else
                                        ((Switcher)m_handler).prevBGM = arrayMusicChanges[levelsitos];
                                }
                                else
                                {
                                    // Classic-sound table with the same indexing, used when
                                    // useOldSounds is nonzero.
                                    int[] arrayMusicChanges = { -1,
                                             SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4,
                                             SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4,
                                             SPDefines_Fields.OLD_SND_1,
                                             SPDefines_Fields.OLD_SND_5, SPDefines_Fields.OLD_SND_5, SPDefines_Fields.OLD_SND_5,
                                             SPDefines_Fields.OLD_SND_1,
                                             SPDefines_Fields.OLD_SND_7, SPDefines_Fields.OLD_SND_7, SPDefines_Fields.OLD_SND_7,
                                             SPDefines_Fields.OLD_SND_1,
                                             SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8,
                                             SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8,
                                             SPDefines_Fields.OLD_SND_1,
                                             SPDefines_Fields.OLD_SND_9, SPDefines_Fields.OLD_SND_9,
                                             SPDefines_Fields.OLD_SND_6, SPDefines_Fields.OLD_SND_6, SPDefines_Fields.OLD_SND_6,
                                             SPDefines_Fields.OLD_SND_6, SPDefines_Fields.OLD_SND_6
                                    };

                                    if(arrayMusicChanges[levelsitos]!=-1)
									    DashResourceProvider.playSound(arrayMusicChanges[levelsitos],-1,false);
					       
								    if(m_handler.GetType() == typeof(gs_SideScrolling))
									    ((gs_SideScrolling)m_handler).m_handler.prevBGM = arrayMusicChanges[levelsitos];
					               else
						               ((Switcher)m_handler).prevBGM = arrayMusicChanges[levelsitos];
                                }
							}
						}
						return true;
					}
					}
					else if(key == DashEngine.SK_LEFT || key == DashEngine.SK_RIGHT
                        || key == DashEngine.OK_4 || key == DashEngine.OK_6)
					{
						// Row 1: any horizontal key toggles useOldSounds between 0 and 1 and saves
						// it; if music is on and testb is false, the current level's track is
						// restarted from the table for the new setting.
						bool testb = (bool)m_handler.getAsset("dushEngineSuxx0rz");
							SavePrefs tempprefs = (SavePrefs)m_handler.getAsset("SavePrefs");
							if(tempprefs.useOldSounds == 0)
							{
								tempprefs.useOldSounds = 1;
							}
							else
							{
								tempprefs.useOldSounds = 0;
							}
                            try
                            {
                                tempprefs.serialize();
                            }
                            catch (Exception)
                            {
                            }
							
							if(DashResourceProvider.getSoundOn() == DashResourceProvider.SOUND_MUSIC && !testb)
							{
								int levelsitos = -1;
								if(m_handler.GetType() == typeof(gs_SideScrolling))
								{
									levelsitos = ((gs_SideScrolling)m_handler).Level;
								}
								else
								{
									SaveGame saveGameLevelStos = (SaveGame)m_handler.getAsset("SaveGame");
									levelsitos = saveGameLevelStos.warpLevel;
								}
                                if (tempprefs.useOldSounds == 0)
                                {
                                    int[] arrayMusicChanges = { -1,
                                            SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1,
                                            SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1,
                                            SPDefines_Fields.SND_BOSS_1,
                                            SPDefines_Fields.SND_14, SPDefines_Fields.SND_14, SPDefines_Fields.SND_14,
                                            SPDefines_Fields.SND_BOSS_1,
                                            SPDefines_Fields.SND_5, SPDefines_Fields.SND_5, SPDefines_Fields.SND_5,
                                            SPDefines_Fields.SND_BOSS_1,
                                            SPDefines_Fields.SND_11, SPDefines_Fields.SND_11, SPDefines_Fields.SND_11,
                                            SPDefines_Fields.SND_11, SPDefines_Fields.SND_11, SPDefines_Fields.SND_11,
                                            SPDefines_Fields.SND_13,
                                            SPDefines_Fields.SND_3, SPDefines_Fields.SND_3,
                                            SPDefines_Fields.SND_12,
                                            SPDefines_Fields.SND_4, SPDefines_Fields.SND_4, SPDefines_Fields.SND_4, SPDefines_Fields.SND_4
					                    };
                                    if (arrayMusicChanges[levelsitos] != -1)
                                    {
                                        DashResourceProvider.playSound(arrayMusicChanges[levelsitos], -1, false);
                                    }

                                    if (m_handler.GetType() == typeof(gs_SideScrolling))
                                        ((gs_SideScrolling)m_handler).m_handler.prevBGM = arrayMusicChanges[levelsitos];
                                    else
                                        ((Switcher)m_handler).prevBGM = arrayMusicChanges[levelsitos];
                                }
                                else
                                {
                                    int[] arrayMusicChanges = { -1,
                                             SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4,
                                             SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4,
                                             SPDefines_Fields.OLD_SND_1,
                                             SPDefines_Fields.OLD_SND_5, SPDefines_Fields.OLD_SND_5, SPDefines_Fields.OLD_SND_5,
                                             SPDefines_Fields.OLD_SND_1,
                                             SPDefines_Fields.OLD_SND_7, SPDefines_Fields.OLD_SND_7, SPDefines_Fields.OLD_SND_7,
                                             SPDefines_Fields.OLD_SND_1,
                                             SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8,
                                             SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8,
                                             SPDefines_Fields.OLD_SND_1,
                                             SPDefines_Fields.OLD_SND_9, SPDefines_Fields.OLD_SND_9,
                                             SPDefines_Fields.OLD_SND_6, SPDefines_Fields.OLD_SND_6, SPDefines_Fields.OLD_SND_6,
                                             SPDefines_Fields.OLD_SND_6, SPDefines_Fields.OLD_SND_6
                                    };
                                    if (arrayMusicChanges[levelsitos] != -1)
                                        DashResourceProvider.playSound(arrayMusicChanges[levelsitos], -1, false);

                                    if (m_handler.GetType() == typeof(gs_SideScrolling))
                                        ((gs_SideScrolling)m_handler).m_handler.prevBGM = arrayMusicChanges[levelsitos];
                                    else
                                        ((Switcher)m_handler).prevBGM = arrayMusicChanges[levelsitos];
                                }
						}
					}
					
					// Up and down switch rows only once the classic-music row exists, that is with
					// progression above 1.
					if(key == DashEngine.SK_UP || key == DashEngine.SK_DOWN
					   || key == DashEngine.OK_2 || key == DashEngine.OK_8)
					{
						if(saveprefarinos.progression > 1)
						{
							if(m_currOpt == 0)
								m_currOpt = 1;
							else
								m_currOpt = 0;
						}
					}
					return false;
				// Horizontal keys flip YES/NO. NO goes to the splash; YES refills HP and MP on the
				// handler's saved game and re-enters the level.
				case GSMS_Death:
					if(key == DashEngine.SK_LEFT || key == DashEngine.SK_RIGHT ||
					   key == DashEngine.OK_4 || key == DashEngine.OK_6)
					{
						m_confirm = m_confirm == 1 ? (sbyte)0 : (sbyte)1;
						return true;
					}
					else if(key == DashEngine.SK_OK || key == DashEngine.OK_ENTER)
					{	
						if(m_confirm == 0)
						{
							m_handler.RequestStateChange("gs_Splash");
							return true;
						}
						SaveGame saveGame = ((Switcher)m_handler).m_savedGame;
						//load last saved point post death, ect.
						saveGame.ps.currHP = saveGame.ps.maxHP;
						saveGame.ps.currMP = saveGame.ps.maxMP;
						m_handler.RequestStateChange("level");
					}
					return false;
				// Each toggle writes the choice straight into the SaveGame asset, so OK only has
				// to move on to initials entry.
				case GSMS_Unlockitems:
					if(key == DashEngine.SK_LEFT || key == DashEngine.SK_RIGHT ||
					   key == DashEngine.OK_4 || key == DashEngine.OK_6)
					{
						m_confirm = m_confirm == 1 ? (sbyte)0 : (sbyte)1;
						SaveGame saveGame = (SaveGame)m_handler.getAsset("SaveGame");
						saveGame.unlimitedItems = m_confirm == 1 ? true : false;
						DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
						
						return true;
					}
					else if(key == DashEngine.SK_OK || key == DashEngine.OK_ENTER)
					{	
                        m_handler.RequestStateChange("gs_InputName");
					}
					break;
					
				// OK stores the edited text as the save's initials and starts the level. CLEAR
				// with fewer than two characters returns to the main menu; any other key edits the
				// box, and the right soft key reads BACK while exactly one character is left,
				// CLEAR otherwise.
				case GSMS_InputName:
					if(key == DashEngine.SK_OK || key == DashEngine.OK_ENTER)
					{
						String strname = m_inputBox.Text;
						
						SaveGame save = (SaveGame)m_handler.getAsset("SaveGame");
						save.initials = strname;
						DashResourceProvider.stopSound(false);
						m_handler.RequestStateChange("level");
					}
					else if(key == DashEngine.SK_CLEAR && m_inputBox.Text.Length < 2)
					{
						m_handler.RequestStateChange("gs_Menu");
					}
					else
					{
						bool change = m_inputBox.HandleEvent(key);

                        if (m_inputBox.Text.Length == 1)
                        {
                            DashResourceProvider.RightSoftKey = "BACK";
                        }
                        else
                        {
                            DashResourceProvider.RightSoftKey = "CLEAR";
                        }
						return change;
					}
					break;
					
				// Left and right step m_confirm through quitConfirm's two entries with wraparound.
				// Example: 0 minus 1 is -1, which wraps to 1.
				case GSMS_QuitConfirm:
					
					if(key == DashEngine.SK_LEFT || key == DashEngine.OK_4)
					{
						m_confirm--;
						if(m_confirm < 0)
							m_confirm = (sbyte)(quitConfirm.Length - 1);
						DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
						return true;
					}
					else if(key == DashEngine.SK_RIGHT || key == DashEngine.OK_6)
					{
						m_confirm = (sbyte)((m_confirm+1) % quitConfirm.Length);
						DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
						return true;
					}
					else if(key == DashEngine.SK_OK || key == DashEngine.OK_ENTER)
					{	
						// NO returns to where the prompt came from; YES closes the application
						// from the main menu, or drops back to the splash from the pause menu.
						if(m_confirm == 0)
						{
							if(m_param1 == 0)
								m_handler.RequestStateChange("gs_Menu");
							else
								m_handler.RequestStateChange("ss_PauseMenu");
							return true;
						}
						else if(m_confirm == 1)
						{
							if(m_param1 == 0)
								m_handler.RequestDestroy();
							else
								m_handler.RequestStateChange("gs_Splash");
							return true;
						}
						else if(m_confirm == 2)
						{
                            try
                            {
                                m_handler.RequestDestroy();
                            }
                            catch (Exception)
                            {
                                m_handler.RequestDestroy();
                            }
						}
					}
					return false;
					
				// OK on CONTINUE first files the old save's points into the high-score slice for
				// its mode (slots 0-4 or 5-9), then resets the save for the new run.
				case GSMS_NewGame:
					if(key == DashEngine.SK_LEFT || key == DashEngine.SK_RIGHT ||
					   key == DashEngine.OK_4 || key == DashEngine.OK_6)
					{
						m_confirm = m_confirm == 1 ? (sbyte)0 : (sbyte)1;
						DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
						return true;
					}
					else if(key == DashEngine.SK_OK || key == DashEngine.OK_ENTER)
					{	
						if(m_confirm == 0)
						{
							m_handler.RequestStateChange("gs_Menu");
							return true;
						}
                        SaveGame saveGame = ((Switcher)m_handler).m_savedGame;
						SavePrefs savePrefs = (SavePrefs)m_handler.getAsset("SavePrefs");
						int start = 0;

						if(m_timeAttackMode)
							start = 5;
						else
							start = 0;

						// Inserts ahead of the first entry the score strictly beats, moving lower
						// entries down and dropping the last. Example: slice [900,700,500,300,100]
						// with 600 points stops at i=2; 300 moves to slot 4, 500 to slot 3, and
						// slot 2 becomes 600.
						for(int i = start; i < start+5; i++)
						{
							if(saveGame.ps.points > savePrefs.highScores[i].score)
							{
								for(int stop = start+5-1; stop > i; stop--)
								{
									savePrefs.highScores[stop].score = savePrefs.highScores[stop-1].score;
									savePrefs.highScores[stop].initials = savePrefs.highScores[stop-1].initials;
								}
								savePrefs.highScores[i].score = saveGame.ps.points;
								savePrefs.highScores[i].initials = saveGame.initials;
								break;
							}
						}
						
						// Init wipes the run, so the high-score merge above has to come first; the
						// mode comes from the tmpMode picked on the menu, and the save is written
						// at once with write errors ignored.
						saveGame.Init();
						saveGame.mode = ((Switcher)m_handler).tmpMode;
					    saveGame.initials = "A  "; // makes it so that if you player time attack first, it starts with A   instead of A 
                        try
                        {
                            saveGame.serialize();
                        }
                        catch (Exception)
                        {
                        }
						
						// With progression above 2 the unlimited-items prompt comes before
						// initials entry.
						if(savePrefs.progression > 2)
							m_handler.RequestStateChange("gs_Unlockitems");
						else
							m_handler.RequestStateChange("gs_InputName");
						return true;
					}
					return false;
					
				// OK skips the rest of the prologue.
				case GSMS_Prologue:
					if(key == DashEngine.SK_OK || key == DashEngine.OK_ENTER)
					{
						m_handler.RequestStateChange("gs_Splash");
					}
					break;
					
				// OK or either soft key leaves early, following the same progression rule as the
				// end of the scroll.
				case GSMS_Epilogue:

                    if (key == DashEngine.SK_OK || key == DashEngine.OK_ENTER ||
                        key == DashEngine.SK_SOFT2 || key == DashEngine.SK_SOFT1)
			    {
					if(saveprefarinos.progression == 2 || saveprefarinos.progression == 3)
						m_handler.RequestStateChange("gs_Newfeature");
					else
						m_handler.RequestStateChange(str);
			    }
					break;
				// Any confirm or soft key returns to the splash.
				case GSMS_Newfeature:
					
                    if (key == DashEngine.SK_OK || key == DashEngine.OK_ENTER ||
                        key == DashEngine.SK_SOFT2 || key == DashEngine.SK_SOFT1)
					{
						m_handler.RequestStateChange(str);
                    }
                    break;

                // OK goes straight to the main menu.
                case GSMS_Splash:
                    if (key == DashEngine.SK_OK || key == DashEngine.OK_ENTER)
                    {
                        m_handler.RequestStateChange("gs_Menu");
                    }
					break;

			}
		// Keys not consumed above are reported as handled.
		return true;
		}

		/// <summary>
		/// Key releases are ignored on these screens.
		/// </summary>
		public virtual bool KeyReleased(int key)
		{
			return false;
		}
		
		/// <summary>
		/// Only the epilogue stops sound on the way out; other screens leave whatever is playing.
		/// </summary>
		public virtual void Destroy()
		{
			if(m_whichState == GSMS_Epilogue)
			{
				DashResourceProvider.stopSound(true);
			}
		}
	}
}
