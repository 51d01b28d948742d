using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

namespace Castlevania_OoS
{
    //handles the high level state of the current level and passes events to ss_pausemenu
    //delegates to ss_pausemenu if there is a pause event
    public class gs_SideScrolling : AppStateHandler, AppState, SPDefines, Game_Defines
    {
        /// <summary>
        /// lootTables must keep exactly this many rows. Each row holds SLOTS_PER_TABLE (item,
        /// chance) pairs as 20 sbytes, padded with -1. Chances are percents and fit in sbyte. A
        /// row's chances are meant to sum to 100, as in row 24: 57 + 30 + 13.
        /// </summary>
        public const int NUM_TABLES = 28;
        /// <summary>
        /// 10 pairs per row, so getDrop reads indices 0..19 of each row.
        /// </summary>
        public const int SLOTS_PER_TABLE = 10;
        /// <summary>
        /// Set by handleAnimatedSceneStart and used to rebuild the scene after a resize.
        /// </summary>
        public int CurrentSceneID = 0;
        //world stuff
        //each loot table holds (item, chance) pairs
        internal sbyte[][] lootTables = new sbyte[][] {
            new sbyte[] { 37, 75, 38, 10, 1, 10, 26, 5,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 50, 38, 15, 3, 10, 23, 25,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 40, 38, 10, 26, 25, 23, 15, 3, 10,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 27, 100,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 38, 50, 38, 24, 0, 15, 7, 5, 10, 5, 35, 1,  -1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 38, 20, 37, 50, 4, 10, 5, 10, 11, 5, 8, 5,  -1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 38, 20, 37, 64, 6, 10, 10, 5, 36, 1,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 3, 100,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 1, 100,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 65, 38, 10, 31, 10, 7, 5, 24, 10,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 60, 38, 25, 31, 10, 8, 5,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 45, 38, 10, 31, 15, 23, 15, 24, 15,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 22, 100,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 30, 100,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 65, 38, 10, 12, 10, 16, 5, 25, 10,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 60, 38, 25, 12, 10, 15, 5,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 40, 38, 10, 28, 15, 12, 15, 12, 15, 16, 5,  -1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 14, 100,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 50, 38, 10, 1, 10, 17, 5, 13, 10, 29, 15,  -1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 30, 38, 10, 25, 10, 12, 20, 19, 20, 20, 10,  -1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 50, 38, 30, 22, 10, 18, 10,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 18, 100,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 29, 100,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 40, 38, 30, 14, 30,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 57, 38, 30, 8, 13,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 37, 70, 38, 30,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 22, 50, 37, 30, 38, 20,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 },
            new sbyte[] { 33, 100,  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 }
        };
        public AEERect CurrentSceneRect = new AEERect(0,0,0,0);
        public virtual AEERect ViewableArea
        {
            get
            {
                return m_world.VisibleWorldCoords;
            }

        }
        public virtual ParticleSystemMgr ParticleSystem
        {
            get
            {
                return m_psm;
            }

        }
        public virtual int OffsetX
        {
            get
            {
                return m_world.m_offsetX;
            }

        }
        public virtual int OffsetY
        {
            get
            {
                return m_world.m_offsetY;
            }

        }
        public virtual AvatarSimon Ninja
        {
            get
            {
                return testNinja;
            }

        }
        public virtual int Level
        {
            get
            {
                return m_lvl;
            }

        }
        public SideScrollingWorld m_world;
        /// <summary>
        /// True while handleAnimatedSceneStart builds a scene.
        /// </summary>
        protected internal bool ssIsLoading = false;
        protected internal bool isLoading = true;
        protected internal bool m_lowMem = false;
        protected internal CameraFade m_cameraFade = null;
        protected internal bool m_levelTransition = false;
        protected internal ParticleSystemMgr m_psm = null;
        protected internal AvatarSimon testNinja = null;
        protected internal int m_lvl = 0;
        protected internal int m_entranceID = -1;
        internal int[] m_camPos = new int[2];
        internal int[] m_camTarget = new int[2];
        /// <summary>
        /// Timers hold the start time on timer 1, or -1 when hidden.
        /// </summary>
        protected internal long m_infoBoxTimer = -1;
        protected internal string m_infoBoxText;
        protected internal int m_infoBoxColor;

        protected internal long m_infoBoxTimer2 = -1;
        protected internal string m_infoBoxText2;
        protected internal int m_infoBoxColor2;

        protected internal long m_infoBoxTimer3 = -1;
        protected internal string m_infoBoxText3;
        protected internal int m_infoBoxColor3;


        /// <summary>
        /// Set by handleLevelTransition and used when the outgoing fade finishes.
        /// </summary>
        protected internal int m_transitionPortal = -1;
        protected internal int m_transitionLevel = -1;
        /// <summary>
        /// -1 until the boss area is entered, then 1. While 1 it blocks warps and the bottom-right
        /// box.
        /// </summary>
        protected internal int m_bossBattle = -1;
        protected internal bool m_blockInput = false;
        protected internal bool m_checkingForDoor = false;
        /// <summary>
        /// 0 means no death time is recorded.
        /// </summary>
        protected internal long m_timeOfDeath = 0;

        protected internal SaveGame m_pSG = null;
        public Switcher m_handler;
        private AppState m_gameState;
        public BossBattle m_boss;
        /// <summary>
        /// The running cutscene, kept while a menu is open over it.
        /// </summary>
        private gs_AnimatedScene scene;

        
        public gs_SideScrolling(Switcher handler, int level, int entranceID)
        {
            isLoading = true;
            if (m_handler == null)
            {
                m_handler = handler;
            }
            // No soft key is shown until the level has loaded.
            DashResourceProvider.RightSoftKey = null;

            initLevel(level, entranceID);
            isLoading = false;
            DashResourceProvider.RightSoftKey = "PAUSE";


        }

        public virtual void init(AppStateHandler handler)
        {
            m_handler = (Switcher)handler;
            DashResourceProvider.RightSoftKey = "PAUSE";
        }

        public virtual void initLevel(int level, int entranceID)
        {

            level--;

            // Order matters. Levels 1..11 pin the candle and powerup images, and levels 12 and up
            // run both blocks and end up recyclable. Level 0 changes neither. Failures are
            // ignored.
            if (level >= 1)
            {
                //candles aren't recyclable
                try
                {
                    FS.setRecyclable(SPDefines_Fields.IMG_ENT_CANDLE, false);
                    FS.setRecyclable(SPDefines_Fields.IMG_ENT_POWERUPS, false);
                    FS.setRecyclable(SPDefines_Fields.IMG_ENT_STANDING_CANDLE, false);
                }
                catch (System.Exception e)
                {
                }
            }

            if (level >= 12)
            {
                //level 12 and beyond don't have these objects, so let em recycle
                try
                {
                    FS.setRecyclable(SPDefines_Fields.IMG_ENT_CANDLE,true);
                    FS.setRecyclable(SPDefines_Fields.IMG_ENT_POWERUPS,true);
                    FS.setRecyclable(SPDefines_Fields.IMG_ENT_STANDING_CANDLE,true);
                }
                catch (System.Exception e)
                {
                }
            }


            m_transitionPortal = -1;
            m_transitionLevel = -1;
            m_bossBattle = -1;
            m_timeOfDeath = 0;
            m_boss = null;
            m_levelTransition = false;

                 
            // A reading of 0 adds a timer, and a later reading of -1 adds one. Any other reading
            // resumes and resets timer 1, so infobox and death delays count from level start.
            if (DashResourceProvider.getTime(1) == 0)
                DashResourceProvider.addTimer(); // create timer

            // Level resource ids come in steps of three. 0-based level 2 uses IMG_LEVEL_01 + 6,
            // and likewise for its BIN and DAT ids.
            int level_multiplier = level * 3;
            //score timer
            if (DashResourceProvider.getTime(1) == -1)
                DashResourceProvider.addTimer(); // create timer
            else
            {
                DashResourceProvider.resumeTimer(1);
                DashResourceProvider.resetTimer(1);
            }


            testNinja = new AvatarSimon(SPDefines_Fields.IMG_AVATAR_TORSO, SPDefines_Fields.IMG_AVATAR_LEGS,this);
            m_handler.gameAvatar = testNinja;


            // Tile size is taken from the height of the level's tile image.
            int tilesize = DashResourceProvider.getImage(SPDefines_Fields.IMG_LEVEL_01 + level_multiplier).Height;
            // The old world's pixel buffer is disposed before the world is replaced.
            if (m_world != null && m_world.m_pixBuff != null && m_world.m_pixBuff.m_buffer != null)
            {
                m_world.m_pixBuff.m_buffer.Dispose();
            }


            m_world = new SideScrollingWorld(DashResourceProvider.getScreenArea(), tilesize,this);
            m_world.LoadLevel(SPDefines_Fields.IMG_LEVEL_01 + level_multiplier, SPDefines_Fields.BIN_LEVEL_01 + level_multiplier, SPDefines_Fields.DAT_LEVEL_01 + level_multiplier);



            // A saved warp portal places the avatar on that portal. The camera position and target
            // both jump to the avatar's centre, so there is no pan from the old view.
            if (m_handler.m_savedGame.warpPortal != -1)
            {
                IEnumerator e1 = m_world.m_levelWarps.GetEnumerator();
                while (e1.MoveNext())
                {
                    EntityContainer ec = (EntityContainer)e1.Current;
                    if (ec.Value1 == m_handler.m_savedGame.warpPortal)
                    {
                        testNinja.setPos(ec.pos.x, ec.pos.y);
                        // Centre of the avatar's box. x 100 with dx 16 gives 108.
                        m_camPos[0] = testNinja.pos.x + testNinja.pos.dx / 2;
                        m_camPos[1] = testNinja.pos.y + testNinja.pos.dy / 2;
                        m_camTarget[0] = m_camPos[0];
                        m_camTarget[1] = m_camPos[1];
                        m_world.SetCamTarget(m_camPos[0], m_camPos[1]);
                        break;
                    }
                }
            }

            m_lvl = level;
            m_entranceID = entranceID;

            m_blockInput = false;
            m_checkingForDoor = false;

            //remove infoboxes
            m_infoBoxTimer = -1;
            m_infoBoxText = "";
            m_infoBoxColor = 0;

            m_infoBoxTimer2 = -1;
            m_infoBoxText2 = "";
            m_infoBoxColor2 = 0;

            m_infoBoxTimer3 = -1;
            m_infoBoxText3 = "";
            m_infoBoxColor3 = 0;

            m_pSG = m_handler.m_savedGame;

            // A failed save is ignored and the level still starts.
            try
            {
                m_pSG.serialize();
            }
            catch (System.Exception e1)
            {
            }

            SavePrefs sPrefs = m_handler.m_savedPrefs;
            if (sPrefs.progression == 0)
            {
                sPrefs.progression = 1;
            }
            try
            {
                sPrefs.serialize();
            }
            catch (System.Exception e1)
            {
            }

            if (m_world.m_bossBattle != null)
            {
                m_boss = new BossBattle(m_world.m_bossBattle.Value1, testNinja, m_world, this, m_world.m_bossBattle.pos);
                // A boss already beaten is dropped, so m_boss stays null and no battle or name box
                // appears.
                int whichBoss = m_boss.WhichBoss;
                //no longer fight a boss you've slain
                if (m_pSG.bossFights[whichBoss])
                {
                    m_world.m_bossBattle = null;
                    m_boss = null;
                }
                else
                {
                    // so the appropriate "BOSS NAME" appears in the bottom corner
                    String s = "";
                    // The boss name goes into the top-right slot. A boss id not listed shows an
                    // empty box.
                    switch (m_boss.WhichBoss)
                    {
                        case BossBattle.TWIN_BATS:
                            
                            s = "TWIN BATS";
                            
                            break;
                        case BossBattle.DRACULA:
                            
                            s = "DRACULA";
                            
                            break;
                        case BossBattle.KRAUSE:
                            
                            s = "KRAUSE";
                            
                            break;
                        case BossBattle.MEDUSA:
                            
                            s = "MEDUSA";
                            
                            break;
                        case BossBattle.ORDER_KNIGHT:
                            
                            s = "ORDER KNIGHT";
                            
                            break;

                    }

                    startInfoBox(s, 0xC80000, 0);

                }
            }

            // Unlimited mode unlocks 10 subweapons and 9 weapons and sets all 21 inventory counts
            // to 999, the count handlePowerUpObtained never raises past.
            if (m_pSG.unlimitedItems)
            {
                for (int i = 0; i < 10; i++)
                {
                    m_pSG.subweaponsUnlocked[i] = true;
                }
                //invLen = 21
                for (int i = 0; i < 21; i++)
                {
                    m_pSG.sInventory[i] = 999;
                }
                for (int i = 0; i < 9; i++)
                {
                    m_pSG.weaponsUnlocked[i] = true;
                }
            }

            // The avatar works on its own copy of the 21 counts. Destroy writes them back to the
            // save.
            for (int i = 0; i < 21; i++)
            {
                testNinja.m_inventory[i] = m_pSG.sInventory[i];
            }

            testNinja.switchWeapon(m_pSG.selectedWeapon);
            testNinja.m_currWhip = m_pSG.selectedWeapon;
            testNinja.m_projectile = m_pSG.selectedMagic;
            testNinja.m_subweapon = m_pSG.selectedSubweapon;
            testNinja.m_offhand = m_pSG.selectedOffhand;
            testNinja.facingRight = m_pSG.facingR;

            //make sure it is fresh
            m_psm = new ParticleSystemMgr();

            int currBGM = m_handler.prevBGM;
            
            //Don't forget to change PrefsMenu.cs and gs_Prologue if adding a new sound table
            // also the strings in gs_Prologue a pain
            SavePrefs p = m_handler.m_savedPrefs;
            if (p.useOldSounds == 0)
            {
                // The table is indexed by 0-based level, 32 entries for levels 0..31. -1 means no
                // track. Both tables must keep the same length and order.
                int[] soundForLevel = new int[]{-1, 
                        SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_1, SPDefines_Fields.SND_BOSS_1, SPDefines_Fields.SND_14,
                        SPDefines_Fields.SND_14, SPDefines_Fields.SND_14, SPDefines_Fields.SND_BOSS_1, SPDefines_Fields.SND_5, SPDefines_Fields.SND_5, SPDefines_Fields.SND_5, SPDefines_Fields.SND_BOSS_1, SPDefines_Fields.SND_11,
                        SPDefines_Fields.SND_11, SPDefines_Fields.SND_11, SPDefines_Fields.SND_11, SPDefines_Fields.SND_11, SPDefines_Fields.SND_11, SPDefines_Fields.SND_13, SPDefines_Fields.SND_3, SPDefines_Fields.SND_3, -1,
                        SPDefines_Fields.SND_4, SPDefines_Fields.SND_4, SPDefines_Fields.SND_4, SPDefines_Fields.SND_4,};

                // This table always sets m_currSound, even to -1. The old-sound table keeps the
                // previous value on -1.
                DashResourceProvider.m_currSound = soundForLevel[level];
                // If the level's track is already playing, the music continues unbroken across the
                // warp.
                if ((soundForLevel[level] != currBGM) && soundForLevel[level] != -1)
                {

                    // The track is not started while the system is interrupted.
                    if (DashEngine.SystemInterrupted == false) // don't play music if we're paused
                    {
                        if (DashEngine.DeviceisV6)
                            SoundManagerV6.Stop();
                        else
                            SoundManager.StopandClose();

                        DashResourceProvider.playSound(soundForLevel[level], -1, false);
                    }

                }
                else if (level == 0)
                {
                    // Level 0 has no track, so the music is stopped there.
                    if (DashEngine.DeviceisV6)
                        SoundManagerV6.Stop();
                    else
                        SoundManager.StopandClose();
                }


                // prevBGM is stored even as -1, so the next level with any track restarts the
                // music.
                m_handler.prevBGM = soundForLevel[level];
            }
            else
            {
                int[] soundForLevel = new int[]{-1,
                        SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_4, SPDefines_Fields.OLD_SND_1, SPDefines_Fields.OLD_SND_5,
                        SPDefines_Fields.OLD_SND_5, SPDefines_Fields.OLD_SND_5, SPDefines_Fields.OLD_SND_1, SPDefines_Fields.OLD_SND_7, SPDefines_Fields.OLD_SND_7, SPDefines_Fields.OLD_SND_7, SPDefines_Fields.OLD_SND_1, SPDefines_Fields.OLD_SND_8,
                        SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_8, SPDefines_Fields.OLD_SND_1, SPDefines_Fields.OLD_SND_9, SPDefines_Fields.OLD_SND_9, -1,
                        SPDefines_Fields.OLD_SND_6, SPDefines_Fields.OLD_SND_6, SPDefines_Fields.OLD_SND_6, SPDefines_Fields.OLD_SND_6,};

                if (soundForLevel[level] != -1)
                    DashResourceProvider.m_currSound = soundForLevel[level];
                if ((soundForLevel[level] != currBGM) && soundForLevel[level] != -1)
                {

                    if (DashEngine.SystemInterrupted == false) // don't play music if we're paused
                    {
                        if (DashEngine.DeviceisV6)
                            SoundManagerV6.Stop();
                        else
                            SoundManager.StopandClose();

                        DashResourceProvider.playSound(soundForLevel[level], -1, false);
                    }

                }
                else if (level == 0)
                {
                    if (DashEngine.DeviceisV6)
                        SoundManagerV6.Stop();
                    else
                        SoundManager.StopandClose();
                }


                m_handler.prevBGM = soundForLevel[level];

            }
			
            m_lowMem = false;

            // Set so the warp the avatar arrives on cannot fire until the avatar has stepped off
            // it. See the clearing in Update.
            m_handler.m_justWarped = true;

            //make fall on stair thing work
            AEERect stairRect = new AEERect(testNinja.pos);
            // Probes 8 px below the avatar for collision type 24, so an avatar arriving on stairs
            // counts as grounded instead of falling.
            stairRect.y += 8;
            if (m_world.QueryStaticCollision(stairRect, 24))
            {
                testNinja.onGround = true;
            }
            //face away from the level edge
            if (testNinja.pos.x < m_world.GetTileSize() * 3)
            {
                // Within 3 tiles of the left edge the avatar faces right. Within 3 tiles of the
                // right edge it faces left.
                testNinja.facingRight = true;
            }
            if (testNinja.pos.x > m_world.GetTileSize() * (m_world.Width - 3))
            {
                testNinja.facingRight = false;
            }

            //if you killed dracula
            if (m_pSG.warpLevel == 26 && m_pSG.bossFights[0])
            {
                // Tiles are stored row-major, with index x + y * Width. This seals column 1 of
                // rows 25 and 26 and retiles column 0 beside it. It needs at least 2 warps and 27
                // rows.
                m_world.m_levelWarps.RemoveAt(1);
                m_world.m_tiles[1 + 25 * m_world.Width].collisionFlag = SideScrollingWorld.TILE_SOLID;
                m_world.m_tiles[1 + 25 * m_world.Width].imgIndex = 20;
                m_world.m_tiles[25 * m_world.Width].imgIndex = 19;
                m_world.m_tiles[1 + 26 * m_world.Width].collisionFlag = SideScrollingWorld.TILE_SOLID;
                m_world.m_tiles[1 + 26 * m_world.Width].imgIndex = 20;
                m_world.m_tiles[26 * m_world.Width].imgIndex = 19;

            }

            // Each level opens with a 3000 ms fade from black.
            m_cameraFade = new CameraFade();
            m_cameraFade.FadeIn(m_world.ViewableArea, 3000, Color.Black.ToArgb(), 0);
        }

        /// <summary>
        /// While a sub-state is up it draws instead of the level. Otherwise the draw order is
        /// world, containers, powerups, enemies, boss, projectiles, avatar and particles, with the
        /// HUD after the clip is restored.
        /// </summary>
        public void Render(GraphicsEngine g)
        {
            
            if (m_gameState != null)
            {
                m_gameState.Render(g);
            }
            else
            {
                m_world.drawWorld(g); // a single background image for now

                //special background containers like candlesticks
                IEnumerator e = m_world.m_containers.GetEnumerator();
                while (e.MoveNext())
                {
                    EntityContainer c = (EntityContainer)e.Current;
                    if (m_world.testRectOverlap(c.pos, m_world.VisibleWorldCoords))
                    {
                        m_world.drawEntity(g, c, true);
                    }
                }

                IEnumerator e2 = m_world.m_powerUps.GetEnumerator();
                while (e2.MoveNext())
                {
                    EntityContainer pc = (EntityContainer)e2.Current;
                    if (m_world.testRectOverlap(pc.pos, m_world.VisibleWorldCoords))
                    {
                        m_world.drawEntity(g, pc, true);
                    }
                }

                //draw the enemies
                IEnumerator e1 = m_world.m_enemies.GetEnumerator();
                while (e1.MoveNext())
                {
                    Enemy en = (Enemy)e1.Current;

                    if (m_world.testRectOverlap(en.pos, m_world.VisibleWorldCoords))
                    {
                        m_world.drawEntity(g, en, true);
                    }
                }

                if (m_boss != null)
                {
                    m_boss.Draw(g);
                }



                //at the moment, redrawing the character over the top of projectiles so that it doesn't appear to get hit when only
                // a little contact has been made (doesn't all fit) (white area of whip in all cases) note whip is part of projectiles
                IEnumerator e5;
                // Enumeration holds the same lock Update takes when removing finished projectiles.
                lock (LockProjectile)
                {
                    e5 = m_world.m_projectiles.GetEnumerator();
                    while (e5.MoveNext())
                    {
                        Projectile p = null;
                        p = (Projectile)e5.Current;

                        if ((p != null) && m_world.testRectOverlap(p.pos, m_world.VisibleWorldCoords))
                        {
                            m_world.drawEntity(g, p, true);
                        }
                    }
                }
                m_world.drawEntity(g, testNinja, true);
                m_psm.Render(g, m_world.m_offsetX, m_world.m_offsetY);

                m_world.restoreClip(g);

                int x = 0;
                int y = 0;

                //health.gif
                DashResourceProvider.getImage(SPDefines_Fields.IMG_UI_HUD1).draw(g, x, y, 0, 20);

                //%ages
                int hpPercent = (testNinja.Health * 100) / testNinja.MaxHealth;
                // Health can go below zero, for example after the fall kill's 999999 hit, so the
                // bar is clamped.
                if (hpPercent < 0)
                    hpPercent = 0;
                int mpPercent = (testNinja.Mana * 100) / testNinja.MaxMana;

                //current hp value
                string hpstring = Convert.ToString(testNinja.Health);
                if (!m_lowMem)
                {
                    DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, hpstring
                        , (x + 12), (y + 16)
                        , 3);
                }
                else
                {
                    DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, hpstring
                        , (x + 30), 2
                        , 24);
                }

                //ok, so aeegl doesn't have a function to draw a gradient. dang
                g.setColor(224, 0, 0);
                int barX = x + 30;
                // Bars are 63 px long. 50% gives 31 px of colour and 32 px of grey.
                int barW = (hpPercent * 63) / 100;
                int barW2 = (mpPercent * 63) / 100;
                int barY = 7;
                // The low-memory layout moves both bars up, from rows 7 and 12 to rows 2 and 5.
                if (m_lowMem)
                    barY = 2;
                // Each bar is a 3 px colour band with a 1 px highlight across its middle. Only the
                // middle row of the empty part is greyed.
                g.fillRect(barX, (y + barY - 1), barW, 3);
                g.setColor(248, 120, 224);
                g.fillRect(barX, (y + barY), barW, 1);
                g.setColor(160, 160, 160);
                g.fillRect(barX + barW, (y + barY), 63 - barW, 1);
                barY = 12;
                if (m_lowMem)
                    barY = 5;
                g.setColor(0, 208, 8);
                g.fillRect(barX, (y + barY - 1), barW2, 3);
                g.setColor(208, 248, 88);
                g.fillRect(barX, (y + barY), barW2, 1);
                g.setColor(160, 160, 160);
                g.fillRect(barX + barW2, (y + barY), 63 - barW2, 1);

                g.setColor(0, 0, 0);

                if (testNinja.Gamblor == true)
                {
                    String gambString;
                    if (testNinja.GamblorAttackBuff)

                        gambString = "ATK UP";

                    else

                        gambString = "DEF UP";

                    DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, gambString, x, y + DashResourceProvider.getImage(SPDefines_Fields.IMG_UI_HUD1).Height + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height
                        , 20);
                }

                if (testNinja.Silenced == true)
                {
                    DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, "SILENCED", x, y + DashResourceProvider.getImage(SPDefines_Fields.IMG_UI_HUD1).Height
                        , 20);
                }

                // The bottom-right box stays hidden once a boss battle has started.
                if (m_infoBoxTimer > 0 && m_bossBattle == -1)
                {
                    drawInfoBox(g, m_infoBoxText, m_infoBoxColor, 1);
                }

                if (m_infoBoxTimer2 > 0)
                {
                    drawInfoBox(g, m_infoBoxText2, m_infoBoxColor2, 0);
                }

                if (m_infoBoxTimer3 > 0)
                {
                    drawInfoBox(g, m_infoBoxText3, m_infoBoxColor3, 2);
                }

                //font width is double what it was in j2me, so i have to use a small font when i render otherwise it wont fit
                int scoreFont = 0;
                // Screens wider than 176 px use the large font. Above 128 px the score is
                // right-aligned in two lines, and at 128 or less it goes inline under the HUD.
                if (DashResourceProvider.ScreenWidth > 176)
                    scoreFont = SPDefines_Fields.FNT_LARGE;
                else
                    scoreFont = SPDefines_Fields.FNT_SMALL;
                if (DashResourceProvider.ScreenWidth > 128)
                {
                    DashResourceProvider.getFont(scoreFont).drawString(g, "SCORE", DashResourceProvider.ScreenWidth, 0
                            , 24);
                    DashResourceProvider.getFont(scoreFont).drawString(g, Convert.ToString(m_pSG.ps.points), DashResourceProvider.ScreenWidth, DashResourceProvider.getFont(scoreFont).Height
                        , 24);
                }
                else
                {
                    if (!m_lowMem)
                        DashResourceProvider.getFont(scoreFont).drawString(g, "SCORE " + m_pSG.ps.points, (x + 24), (y + 19)
                                , 20);
                    else if (!testNinja.Silenced) //overlapping hp bar problem fix
                        DashResourceProvider.getFont(scoreFont).drawString(g, "SCORE " + m_pSG.ps.points, (x + 24), (y + 12)
                                , 20);
                }

                m_cameraFade.draw(g);
                // After the outgoing fade finishes, the view is blacked out until the next level
                // loads.
                if (m_levelTransition == true && m_cameraFade.finished() == true)
                {
                    g.setColor(Color.Black.ToArgb());
                    g.fillRect(m_world.ViewableArea.x, m_world.ViewableArea.y, m_world.ViewableArea.dx, m_world.ViewableArea.dy);
                }
            }
        }
        public virtual void Update()
        {
            // After a resize, world entities are remapped and the camera target is reapplied. A
            // running animated scene is rebuilt from CurrentSceneID and CurrentSceneRect, because
            // handleAnimatedSceneStart first destroys the current m_gameState.
            if (DashEngine.ReSizeFlag)
            {
                m_world.RemapWorldentities();
                if(m_world.m_animScenes == null)
                    m_world.SetCamTarget(m_camTarget[0], m_camTarget[1]);
                if(m_gameState != null)
                {
                    if (m_gameState.GetType() == typeof(gs_AnimatedScene))
                    {
                        //Hopefully this only activates during cinematics and will keep Zoe facing the right way when the full screen size changes while in a cinematic
                        if (CurrentSceneID == 1)
                            testNinja.facingRight = true;

                        //Duplicating some game logic from below to get cinematics back on track
                        testNinja.Update();
                        m_camTarget[0] = testNinja.pos.x + testNinja.pos.dx / 2;
                        m_camTarget[1] = testNinja.pos.y + testNinja.pos.dy / 2;

                        //various cases, if hitting stairs, camera moves slowly
                        if ((testNinja.m_onStairs == true) || (DashResourceProvider.getTime(1) - testNinja.m_exitStairsTimer < 500))
                        {

                            if (m_camTarget[0] != m_camPos[0])
                            {
                                // The camera eases a quarter of the remaining gap per update.
                                // Going from 100 to 200 it reads 125, 143, 157 and so on. Integer
                                // division stops it once the gap is under 4 pixels.
                                m_camPos[0] += (m_camTarget[0] - m_camPos[0]) / 4;
                            }
                            if (m_camTarget[1] != m_camPos[1])
                            {
                                m_camPos[1] += (m_camTarget[1] - m_camPos[1]) / 4;
                            }
                        }
                        else if (testNinja.Sliding == true)
                        {
                            m_camPos[0] = m_camTarget[0];
                            m_camPos[1] = m_camTarget[1] - testNinja.pos.dy / 2;

                        }
                        else if (testNinja.Whipping == true)
                        {
                            m_camPos[0] = m_camTarget[0] - testNinja.camOffset;
                            m_camPos[1] = m_camTarget[1];
                            testNinja.m_camSlideExit = 0;
                        }
                        else if (testNinja.m_camSlideExit != 0) //come off the offset gradually if we were whipping
                        {
                            m_camPos[0] = m_camTarget[0] + testNinja.m_camSlideExit;
                            m_camPos[1] = m_camTarget[1];
                            if (testNinja.m_camSlideExit > 0)
                                testNinja.m_camSlideExit -= m_world.GetTileSize() / 8;
                            else if (testNinja.m_camSlideExit < 0)
                                testNinja.m_camSlideExit += m_world.GetTileSize() / 8;
                        }
                        else
                        {
                            m_camPos[0] = m_camTarget[0];
                            m_camPos[1] = m_camTarget[1];
                        }


                        m_world.SetCamTarget(m_camPos[0], m_camPos[1]);
                        handleAnimatedSceneStart(CurrentSceneID, CurrentSceneRect);
                    }
                    else
                    {

                        // If player is in cutscene mode, while resize screen
                        m_world.SetCamTarget(m_camTarget[0], m_camTarget[1]);

                    }
                }
                else
                    m_world.SetCamTarget(m_camTarget[0], m_camTarget[1]);
                // Cleared only after the resize work, so it is handled once per resize.
                DashEngine.ReSizeFlag = false;
            }

            // A sub-state (menu or scene) gets the update instead of the level, which then stays
            // frozen. The level is also frozen while a camera fade runs.
            if (m_gameState != null)
            {
                m_gameState.Update();
            }
            else if (m_cameraFade.finished() == true)
            {
                //if the camera has finished fading, we must be going to the next level
                if (m_levelTransition == true)
                {
                    DashEngine.m_softKeysEnabled = false;
                    if (DashEngine.me != null)
                    {
                        DashEngine.me.Invoke(DashEngine.me.id);
                        DashEngine.me.Invoke(DashEngine.me.ud);
                        // Pending window messages are processed before the state change that loads
                        // the next level.
                        Application.DoEvents();
                    }
                    // The target is written to the save game, which the new "level" state reads.
                    // return skips the rest of this frame.
                    m_handler.m_savedGame.warpLevel = m_transitionLevel;
                    m_handler.m_savedGame.warpPortal = m_transitionPortal;
                    m_handler.m_justWarped = true;
                    m_handler.RequestStateChange("level");
                    return;
                }
                else if (m_timeOfDeath > 0 && DashResourceProvider.getTime(1) - m_timeOfDeath > 3000)
                {
                    // The death scene starts 3000 ms of timer 1 after death, letting the death
                    // play out first.
                    handlePlayerDeath();
                    return;
                }

                //remove old infoboxes
                if (DashResourceProvider.getTime(1) - m_infoBoxTimer > 3000)
                {
                    // Expiry times are 3000 ms for the bottom-right slot, 5000 ms for the
                    // top-right slot and 3000 ms for the bottom-left slot. -1 marks a hidden slot.
                    m_infoBoxTimer = -1;
                }
                if (DashResourceProvider.getTime(1) - m_infoBoxTimer2 > 5000)
                {
                    m_infoBoxTimer2 = -1;
                }
                if (DashResourceProvider.getTime(1) - m_infoBoxTimer3 > 3000)
                {
                    m_infoBoxTimer3 = -1;
                }


                //resolve collisions
                bool fightingBoss = false;
                if (m_boss != null)
                {
                    fightingBoss = true;
                }
                // Collision is told whether a boss is present.
                m_world.ResolveStaticCollision(testNinja, false, fightingBoss);


                //is this a cutscene and have we triggered the start of it?
                if ((m_world.m_animScenes != null) && (m_world.m_animScenes.id < 12))
                {

                    // The trigger reaches 4 tiles above the scene area and keeps its bottom edge.
                    // With 16 px tiles, y 320 and dy 32 become y 256 and dy 96. Only scene ids
                    // below 12 trigger here.
                    AEERect scaled_rect = new AEERect(m_world.m_animScenes.area);
                    scaled_rect.y -= 4 * m_world.GetTileSize();
                    scaled_rect.dy += 4 * m_world.GetTileSize();
                    if ((m_pSG.cinematics[m_world.m_animScenes.id] == false) && (m_world.testRectOverlap(testNinja.pos, scaled_rect)))
                    {

                        handleAnimatedSceneStart(m_world.m_animScenes.id, m_world.m_animScenes.area);
                    }
                }

                //see if the boss died
                if ((m_boss != null) && m_boss.Started == true)
                {
                    m_boss.Update();
                    if (m_boss.Dead)
                    {
                        //in case we have time to stop the earthquake before transitioning
                        if (!m_world.Shaking)
                        {
                            // Waits until the world stops shaking before recording the kill and
                            // moving on.
                            if (m_pSG.bossFights[m_boss.WhichBoss] == false)
                            {
                                m_pSG.bossFights[m_boss.WhichBoss] = true;
                                try
                                {
                                    m_pSG.serialize();
                                }
                                catch (System.Exception e34)
                                {
                                }
                            }

                            // Each boss plays its unseen cinematics in order, then leaves the
                            // level. The return at the end skips the rest of this frame.
                            switch (m_boss.WhichBoss)
                            {
                                case BossBattle.MEDUSA:
                                    if ((m_pSG.cinematics[11]) == false)
                                    {
                                        AEERect ca1 = new AEERect();
                                        // Post-boss scenes centre on the view's horizontal middle,
                                        // a fixed number of tiles above the world's bottom row.
                                        // Recalcualterect repeats these numbers.
                                        ca1.x = m_world.VisibleWorldCoords.x + m_world.VisibleWorldCoords.dx / 2;
                                        ca1.y = (m_world.Height - 5) * m_world.GetTileSize();
                                        handleAnimatedSceneStart(11, ca1);
                                        m_boss.stopDrawing();
                                    }
                                    else
                                        //level 30 cave and disable statistics area
                                        handleLevelTransition(30, 2);
                                    break;
                                case BossBattle.ORDER_KNIGHT:
                                    if ((m_pSG.cinematics[8]) == false)
                                    {
                                        AEERect ca1 = new AEERect();
                                        ca1.x = m_world.VisibleWorldCoords.x + m_world.VisibleWorldCoords.dx / 2;
                                        ca1.y = (m_world.Height - 7) * m_world.GetTileSize();
                                        handleAnimatedSceneStart(8, ca1);
                                        m_boss.stopDrawing();
                                    }
                                    else
                                        //level 28's portal 1
                                        handleLevelTransition(28, 1);

                                    break;
                                case BossBattle.TWIN_BATS:
                                    if ((m_pSG.cinematics[9]) == false)
                                    {
                                        AEERect ca1 = new AEERect();
                                        ca1.x = m_world.VisibleWorldCoords.x + m_world.VisibleWorldCoords.dx / 2;
                                        ca1.y = (m_world.Height - 6) * m_world.GetTileSize();
                                        handleAnimatedSceneStart(9, ca1);
                                        m_boss.stopDrawing();
                                    }
                                    //utility_blueroom cutscene is next, unless thats been watched
                                    else if ((m_pSG.cinematics[2]) == false)
                                    {
                                        AEERect bb = new AEERect();
                                        bb.x = ((m_world.Width / 2) * m_world.GetTileSize());
                                        bb.y = (m_world.Height - 6) * m_world.GetTileSize();
                                        handleAnimatedSceneStart(2, bb);

                                    }
                                    else
                                    {//level 29 cave + disable the statistics part
                                        handleLevelTransition(29, 2);
                                    }
                                    break;
                                case BossBattle.KRAUSE:
                                    if ((m_pSG.cinematics[10]) == false)
                                    {
                                        AEERect ca1 = new AEERect();
                                        ca1.x = m_world.VisibleWorldCoords.x + m_world.VisibleWorldCoords.dx / 2;
                                        ca1.y = (m_world.Height - 8) * m_world.GetTileSize();
                                        handleAnimatedSceneStart(10, ca1);
                                        m_boss.stopDrawing();
                                    }
                                    else if ((m_pSG.cinematics[5]) == false)
                                    {
                                        AEERect ca1 = new AEERect((m_world.m_bossBattle.pos));
                                        ca1.y += m_world.GetTileSize() * 4;
                                        handleAnimatedSceneStart(5, ca1);
                                    }
                                    else
                                    {
                                        // m_boss is cleared before the transition so nothing
                                        // further runs against the dead boss.
                                        m_boss = null;
                                        handleLevelTransition(9999, 1);
                                    }
                                    break;
                                case BossBattle.DRACULA:
                                    if ((m_pSG.cinematics[7]) == false)
                                    {

                                        SavePrefs p = m_handler.m_savedPrefs;
                                        //epilogue
                                        if ((p.progression != 2) || (m_pSG.mode == 1))
                                            p.progression++;
                                        try
                                        {
                                            p.serialize();
                                        }
                                        catch (System.Exception e34)
                                        {
                                        }

                                        SaveGame sg = m_handler.m_savedGame;
                                        // warpLevel is stepped back and saved before scene 7.
                                        --sg.warpLevel;
                                        try
                                        {
                                            sg.serialize();
                                        }
                                        catch (System.Exception e34)
                                        {
                                        }
                                        AEERect c = new AEERect((m_world.m_bossBattle.pos));
                                        handleAnimatedSceneStart(7, c);
                                        m_boss.stopDrawing();
                                    }
                                    else
                                    {
                                        m_handler.RequestStateChange("gs_Epilogue");
                                    }
                                    break;

                            }
                            return;
                        }
                    }
                    else if (!testNinja.Dead)
                    {
                        // Boss contact is checked only while the avatar lives. A death here
                        // records the time and ends this frame.
                        m_boss.checkBossCollision(testNinja);
                        if (testNinja.Dead == true)
                        {
                            m_timeOfDeath = DashResourceProvider.getTime(1); 
                            return;
                        }

                    }
                }
                else if ((m_boss != null) && !testNinja.Dead)
                {
                    // A boss battle starts when the avatar enters the boss area. The Dracula and
                    // Krause intro scenes take over at once. Other bosses go straight on to
                    // Update.
                    if (m_world.testRectOverlap(testNinja.getPos(), m_world.m_bossBattle.pos))
                    {

                        m_bossBattle = 1;
                        m_boss.startBattle();
                        switch (m_world.m_bossBattle.Value1)
                        {
                            case BossBattle.DRACULA:
                                handleAnimatedSceneStart(6, m_world.m_bossBattle.pos);
                                return;
                            case BossBattle.KRAUSE:
                                AEERect ml = new AEERect(m_world.m_bossBattle.pos);
                                ml.y += m_world.GetTileSize() * 4;
                                handleAnimatedSceneStart(4, ml);
                                return;


                        }
                    }
                    // An unstarted boss is still updated every frame while the avatar lives.
                    m_boss.Update();
                }

                // Falling below the world's bottom edge kills the avatar outright.
                if (!testNinja.Dead && testNinja.pos.y > m_world.Height * m_world.GetTileSize())
                {
                    testNinja.hit(999999);
                    m_timeOfDeath = DashResourceProvider.getTime(1);
                }
                else if (testNinja.Dead && m_timeOfDeath == 0)
                {
                    // Records the time of a death that happened elsewhere, such as inside the
                    // avatar's own update. A value of 0 means no time is recorded yet.
                    m_timeOfDeath = DashResourceProvider.getTime(1);
                }

                // An attack area with zero width means no attack is active this frame.
                AEERect attackRect = new AEERect(testNinja.AttackArea);
                if ((attackRect.dx > 0) && !testNinja.Dead)
                {
                    //hits boss?                    
                    if ((m_boss != null) && m_boss.Started == true)
                    {
                        // A boss has two hit boxes, and either one takes the hit.
                        if (m_world.testRectOverlap(attackRect, m_boss.BossPos) || m_world.testRectOverlap(attackRect, m_boss.BossPos2))
                        {
                            m_boss.handleHit(testNinja.AttackPower, true);
                        }
                    }


                    for (int i = 0; i < m_world.m_containers.Count; i++)
                    {
                        EntityContainer c = (EntityContainer)m_world.m_containers[i];

                        // A struck container is removed and leaves a powerup from its loot table
                        // Value2 at its position. Value1 == 2 also clears the broken wall.
                        if (m_world.testRectOverlap(attackRect, c.pos))
                        {
                            //if its in the special castle entrance area and you hit it , cool wall shit
                            if (c.Value1 == 2)
                            {
                                m_world.clearBrokenWall();
                            }


                            EntityContainer powerup = new EntityContainer(EntityContainer.KIND_POWERUP, getDrop(c.Value2), SPDefines_Fields.IMG_ENT_POWERUPS);
                            powerup.pos.x = c.pos.x;
                            powerup.pos.y = c.pos.y;
                            m_world.m_powerUps.Add(powerup);

                            playerStats pst = m_handler.m_savedGame.ps;
                            pst.points += 1;

                            // RemoveAt shifts the next container into slot i, so --i makes the
                            // loop look at that slot again.
                            m_world.m_containers.RemoveAt(i);
                            if (m_world.m_containers.Count == 0)
                                break;
                            --i;
                        }
                    }

                    //hits an enemy?
                    IEnumerator e1 = m_world.m_enemies.GetEnumerator();
                    while (e1.MoveNext())
                    {
                        Enemy e = (Enemy)e1.Current;
                        if (m_world.testRectOverlap(attackRect, e.pos) && !e.Ghost)
                        {
                            e.hit(testNinja.AttackPower);

                            //directional stake re enabled. holy order themed :D
                            if (testNinja.WeaponWType == 5)
                            {
                                // Centres the lightning image on the enemy. For an enemy at x 100
                                // with dx 20 and a 16 px image, x is 102.
                                int x = e.pos.x + e.pos.dx / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_LIGHTNINGCHARGE).Width / 2, y = e.pos.y + e.pos.dy / 2 - DashResourceProvider.getImage(SPDefines_Fields.IMG_PROJECTILE_LIGHTNINGCHARGE).Height / 2;
                                Projectile p = null;
                                p = new Projectile(x, y, 20, true, 0, 0, true, true, testNinja.facingRight, 1000, false, 0, SPDefines_Fields.IMG_PROJECTILE_LIGHTNINGCHARGE, 0, false, 30, this, 0, false);
                                addProjectile(p);
                            }
                            startInfoBox(e.Name, 0x8FAAA8/*143,170,168*/, 1);
                        }
                    }
                    //dynamic breakable, bats masks
                    IEnumerator e3 = m_world.m_projectiles.GetEnumerator();
                    while (e3.MoveNext())
                    {
                        Projectile p1 = (Projectile)e3.Current;

                        // Only enemy projectiles marked Breakable can be smashed by the attack.
                        // Pattern 7 takes its ground-hit path instead of being killed.
                        if (!p1.m_fromPlayer && p1.Breakable && m_world.testRectOverlap(attackRect, p1.pos))
                        {
                            //don't bounce anymore, smashed to bits
                            if (p1.m_pattern == 7)
                            {
                                p1.eventHitGround();
                            }
                            else
                            {
                                p1.kill();
                            }

                        }
                    }

                }


                //check if player's projectile hits an enemy
                try
                {
                    // The lock matches Render and the removal below. An exception here ends this
                    // frame's projectile checks, and the rest of Update still runs.
                    lock (LockProjectile)
                    {
                        IEnumerator e2 = m_world.m_projectiles.GetEnumerator();
                        while (e2.MoveNext())
                        {
                            Projectile p = (Projectile)e2.Current;

                            AEERect projectileRect = new AEERect(p.getPos());
                            if ((projectileRect.dx > 0) && p.fromPlayer())//have some widh
                            {
                                //hits boss?                    
                                if ((m_boss != null) && m_boss.Started == true)
                                {
                                    if (m_world.testRectOverlap(projectileRect, m_boss.BossPos) || m_world.testRectOverlap(projectileRect, m_boss.BossPos2))
                                    {
                                        int damage = p.Damage;
                                        // A Medusa beam the player has reflected deals 13 times
                                        // its damage to Medusa.
                                        if (m_boss.WhichBoss == BossBattle.MEDUSA && p.m_imgSprite.ResID == SPDefines_Fields.IMG_BOSS_MEDUSA_BEAM)
                                            damage *= 13;
                                        // After the damage, a projectile moving sideways stops at
                                        // the boss, while one with no horizontal speed carries on.
                                        m_boss.handleHit(damage, false);

                                        //don't go thru boss, stops at boss
                                        //if its horizontal
                                        if (p.velX != 0)
                                        {
                                            //don't bounce off of a boss
                                            if (p.m_pattern == 7)
                                            {
                                                p.eventHitGround();
                                            }
                                            else
                                            {
                                                p.kill();
                                            }
                                        }
                                    }
                                }



                                //touching a container
                                for (int i = 0; i < m_world.m_containers.Count; i++)
                                {
                                    EntityContainer c = (EntityContainer)m_world.m_containers[i];
                                    if (m_world.testRectOverlap(projectileRect, c.pos))
                                    {
                                        //if its in the special castle entrance area and you hit it , cool wall shit
                                        if (c.Value1 == 2)
                                        {
                                            m_world.clearBrokenWall();
                                        }
                                        EntityContainer powerup = new EntityContainer(EntityContainer.KIND_POWERUP, getDrop(c.Value2), SPDefines_Fields.IMG_ENT_POWERUPS);
                                        powerup.pos.x = c.pos.x;
                                        powerup.pos.y = c.pos.y;
                                        m_world.m_powerUps.Add(powerup);

                                        playerStats pst = m_handler.m_savedGame.ps;
                                        pst.points += 1;

                                        m_world.m_containers.RemoveAt(i);
                                        if (m_world.m_containers.Count == 0)
                                            break;
                                        --i;
                                    }
                                }



                                //stakes smash vase enemies are bats as well
                                IEnumerator e1 = m_world.m_enemies.GetEnumerator();
                                while (e1.MoveNext())
                                {
                                    Enemy e = (Enemy)e1.Current;
                                    // Projectiles in GhostTime and ghost enemies do not interact.
                                    if (m_world.testRectOverlap(projectileRect, e.pos) && !e.Ghost && p.GhostTime == false)
                                    {
                                        e.hit(p.Damage);
                                        startInfoBox(e.Name, 0x8FAAA8, 1);
                                    }
                                }
                            }
                            else if ((projectileRect.dx > 0) && !p.fromPlayer() && (p.GhostTime == false) && m_world.testRectOverlap(testNinja.getPos(), p.getPos()))//have some widh
                            {
                                //reflect enemy attack                               
                                if ((p.velX > 0 && !testNinja.facingRight && testNinja.Reflecting)
                                    || (p.velX < 0 && testNinja.facingRight && testNinja.Reflecting))
                                {
                                    // A shot is reflected only when it moves toward the avatar's
                                    // front while Reflecting. It then becomes the player's and
                                    // flies back with its facing flipped.
                                    p.m_fromPlayer = true;
                                    p.velX *=-1;
                                    p.facingRight = !p.facingRight;
                                    p.renew();
                                }                                
                                else if (!testNinja.Dead)
                                {
                                    testNinja.hit(p.Damage);
                                    if (testNinja.Dead == true)
                                    {
                                        m_timeOfDeath = DashResourceProvider.getTime(1);
                                        // Returning inside lock releases it. The rest of this
                                        // frame is skipped once the avatar dies.
                                        return;
                                    }

                                    //petrifory medusa
                                    if (p.m_imgSprite.ResID == SPDefines_Fields.IMG_BOSS_MEDUSA_BEAM && !testNinja.Petrified)
                                    {
                                        // A Medusa beam that lands also petrifies, unless the
                                        // avatar is already petrified.
                                        testNinja.startPetrified();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                }

                //did we collide with an enemy?
                AEERect pos = new AEERect(testNinja.getPos());


                // Contact damage comes from every live, non-dying, non-ghost enemy touching the
                // avatar, and stops at the first hit that kills.
                if (!testNinja.Dead)
                {
                    IEnumerator enemiesThisFrame = m_world.m_enemies.GetEnumerator();
                    while (enemiesThisFrame.MoveNext())
                    {
                        Enemy e1 = (Enemy)enemiesThisFrame.Current;
                        if (!e1.isDead() && !e1.DeathAnimation && !e1.Ghost && m_world.testRectOverlap(pos, e1.pos))
                        {
                            testNinja.hit(e1.Damage);
                            if (testNinja.Dead == true)
                            {
                                m_timeOfDeath = DashResourceProvider.getTime(1);
                                return;
                            }
                        }
                    }
                }



                //have level transitions
                //only go thru a new level object once each (hopefully)
                bool goingThroughDoor = false;

                if (!testNinja.Dead)
                {
                    IEnumerator e = m_world.m_levelWarps.GetEnumerator();
                    while (e.MoveNext())
                    {
                        EntityContainer ec1 = (EntityContainer)e.Current;
                        if (m_world.testRectOverlap(ec1.pos, testNinja.pos))
                        {
                            // A door counts only in the Update that follows an up-key press, since
                            // m_checkingForDoor is cleared at the end of every Update. A non-door
                            // warp counts on plain overlap.
                            if ((ec1.Door == false) || ((ec1.Door == true) && (m_checkingForDoor == true)))
                            {
                                goingThroughDoor = true;
                                // No warp fires while m_justWarped is set, while a boss battle is
                                // on, or for a target level of 0 or less. The avatar can stand on
                                // its arrival portal without being sent back.
                                if ((m_handler.m_justWarped == false) && (ec1.Value2 > 0) && m_bossBattle == -1)
                                {

                                    handleLevelTransition(ec1.Value2, ec1.Value3);
                                    return;

                                }
                            }
                        }
                    }
                }

                // m_justWarped is cleared once the avatar touches no usable warp and is not
                // attacking. From then on, the warps it enters take effect.
                if ((!goingThroughDoor) && (m_handler.m_justWarped == true) && (!testNinja.Attacking))
                {
                    m_handler.m_justWarped = false;
                }

                //any powerups?
                for (int i = 0; i < m_world.m_powerUps.Count; i++)
                {
                    // A dead avatar picks nothing up.
                    if (testNinja.Dead == true)
                        break;
                    EntityContainer ec1 = (EntityContainer)m_world.m_powerUps[i];
                    //do we obtain the powerup? must be touching the thing
                    if (m_world.testRectOverlap(testNinja.pos, ec1.pos))
                    {
                        // The item is applied before removal. Removal uses the same --i rescan as
                        // the container loop.
                        handlePowerUpObtained(ec1.Value1);
                        m_world.m_powerUps.RemoveAt(i);
                        if (m_world.m_powerUps.Count == 0)
                            break;
                        --i;
                    }
                    else if (!ec1.onGround)
                    {
                        // Powerups not yet on the ground get gravity and world collision.
                        m_world.ResolveStaticCollision(ec1, false);
                    }

                }


                //the rest of the containers need to update too
                IEnumerator containersThisFrame = m_world.m_containers.GetEnumerator();
                while (containersThisFrame.MoveNext())
                {
                    EntityContainer ec1 = (EntityContainer)containersThisFrame.Current;
                    ec1.Update();
                }


                //projectile deletion and physics
                for (int i = 0; i < m_world.m_projectiles.Count; i++)
                {
                    Projectile p = (Projectile)m_world.m_projectiles[i];

                    // Removal takes the lock so Render never enumerates a list that is shrinking.
                    if (p.Done == true)
                    {
                        lock (LockProjectile)
                        {
                            m_world.m_projectiles.RemoveAt(i);
                        }
                        if (m_world.m_projectiles.Count == 0)
                            break;
                        --i;
                    }
                    else
                    {
                        //move on ground no gravity
                        if (p.onGround == false)
                        {
                            // Projectiles that do not collide with the world move through it.
                            m_world.ResolveStaticCollision(p, !p.collideWithWorld());
                        }
                        p.Update();

                        //we need to draw tails, so make em here
                        if (p.hasTail())
                        {
                            // The tail starts at the projectile's rear edge: x when it faces
                            // right, x + W when it faces left.
                            m_psm.createMagicTail(p.X + (p.facingR() ? 0 : p.W), p.Y, p.facingR(), p.TailColor);
                        }
                    }
                }


                for (int i = 0; i < m_world.m_enemies.Count; i++)
                {
                    Enemy en = (Enemy)m_world.m_enemies[i];
                    if (en.isDead())
                    {
                        m_world.m_enemies.RemoveAt(i);
                        if (m_world.m_enemies.Count == 0)
                            break;
                        --i;
                    }
                    else
                    {
                        // Only on-screen enemies move, except during the Medusa fight, when every
                        // enemy updates.
                        if ((m_boss != null && m_boss.WhichBoss == BossBattle.MEDUSA) || m_world.testRectOverlap(en.pos, m_world.VisibleWorldCoords))
                        {
                            m_world.ResolveStaticCollision(en, !en.collideWithWorld());
                            en.Update();
                        }
                    }
                }

                // The avatar updates after all hit checks, and the camera then follows its new
                // position.
                testNinja.Update();
                m_camTarget[0] = testNinja.pos.x + testNinja.pos.dx / 2;
                m_camTarget[1] = testNinja.pos.y + testNinja.pos.dy / 2;

                //various cases, if hitting stairs, camera moves slowly
                if ((testNinja.m_onStairs == true) || (DashResourceProvider.getTime(1) - testNinja.m_exitStairsTimer < 500))
                {

                    if (m_camTarget[0] != m_camPos[0])
                    {
                        m_camPos[0] += (m_camTarget[0] - m_camPos[0]) / 4;
                    }
                    if (m_camTarget[1] != m_camPos[1])
                    {
                        m_camPos[1] += (m_camTarget[1] - m_camPos[1]) / 4;
                    }
                }
                else if (testNinja.Sliding == true)
                {
                    // While sliding, the camera centres on the avatar's top edge, not its middle.
                    m_camPos[0] = m_camTarget[0];
                    m_camPos[1] = m_camTarget[1] - testNinja.pos.dy / 2;

                }
                else if (testNinja.Whipping == true)
                {
                    // While whipping, the camera leads by camOffset. Clearing m_camSlideExit makes
                    // a fresh whip restart the exit slide.
                    m_camPos[0] = m_camTarget[0] - testNinja.camOffset;
                    m_camPos[1] = m_camTarget[1];
                    testNinja.m_camSlideExit = 0;
                }
                else if (testNinja.m_camSlideExit != 0)//come off the offset gradually if we were whipping
                {
                    // After a whip, the offset shrinks toward zero by a tenth... by an eighth of a
                    // tile per update. With 16 px tiles that is 2 px per step.
                    m_camPos[0] = m_camTarget[0] + testNinja.m_camSlideExit;
                    m_camPos[1] = m_camTarget[1];
                    if (testNinja.m_camSlideExit > 0)
                        testNinja.m_camSlideExit -= m_world.GetTileSize() / 8;
                    else if (testNinja.m_camSlideExit < 0)
                        testNinja.m_camSlideExit += m_world.GetTileSize() / 8;
                }
                else
                {
                    m_camPos[0] = m_camTarget[0];
                    m_camPos[1] = m_camTarget[1];
                }


                m_world.SetCamTarget(m_camPos[0], m_camPos[1]);
                m_world.Update();
                m_psm.Update();
                // Ends the door window opened by the last up-key press.
                m_checkingForDoor = false;
            }
        }

        /// <summary>
        /// A menu is paused directly. With no menu, or a scene running, left and right are released
        /// so the avatar stops running, and timer 1 is paused.
        /// </summary>
        public virtual void Pause()
        {
            if (m_gameState != null && scene == null)
            {
                m_gameState.Pause();
            }
            //stop the running animation
            else
            {
                testNinja.handleAction(DashEngine.KEY_LEFT, false);
                testNinja.handleAction(DashEngine.KEY_RIGHT, false);
                DashResourceProvider.pauseTimer(1);
            }
        }

        public virtual void Resume()
        {
            // Any resume outside a menu opens the pause menu, with timer 1 kept paused.
            DashResourceProvider.resumeAllTimers();
            if (m_gameState == null || m_gameState == scene)
            {
                DashResourceProvider.pauseTimer(1);
                DashEngine.systemPause = true;
                DashEngine.SystemInterrupted = false;
                m_gameState = new ss_PauseMenu(this, testNinja.Dead);
            }
            if (m_gameState != null)
            {
                m_gameState.Resume();
            }
        }

        /// <summary>
        /// Returns true only when a sub-state took the click.
        /// </summary>
        public virtual bool MouseDown(int x, int y)
        {

            if (m_gameState != null)
            {
                m_gameState.MouseDown(x, y);
                return true;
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
        public virtual bool KeyPressed(int key)
        {
            #region Battery / AC Timeout

            // The battery or mains timeout opens the pause menu when the gap between key presses
            // exceeds the timeout in seconds. The battery setting wins when both are set.
            if (nPrevTickCount == 0)
                nPrevTickCount = GraphicsEngine.CurrentTimeMillis();

            nDiff = GraphicsEngine.CurrentTimeMillis() - nPrevTickCount;
            nPrevTickCount = GraphicsEngine.CurrentTimeMillis();
            if (DashEngine.BatteryTimeout > 0)
            {
                if (nDiff > DashEngine.BatteryTimeout * 1000)
                {
                    if (m_gameState == null)
                    {
                        DashResourceProvider.stopSound(true);
                        DashResourceProvider.pauseTimer(1);
                        m_gameState = new ss_PauseMenu(this, testNinja.Dead);
                    }
                    // FromResume makes RequestDestroy restart the music when the menu closes.
                    DashEngine.FromResume = true;
                }
            }
            else if (DashEngine.ACTimeout > 0)
            {
                if (nDiff > DashEngine.ACTimeout * 1000)
                {
                    if (m_gameState == null)
                    {
                        DashResourceProvider.stopSound(true);
                        DashResourceProvider.pauseTimer(1);
                        m_gameState = new ss_PauseMenu(this, testNinja.Dead);
                    }
                    DashEngine.FromResume = true;
                }
            }

            #endregion

            if (m_gameState != null && ssIsLoading == false)
            {
                return m_gameState.KeyPressed(key);
            }
            // Avatar input needs unblocked input, a live avatar and a finished fade.
            if (m_blockInput == false && (testNinja.Dead == false) && fadeFinished())
            {
                if (key == DashEngine.KEY_9 && testNinja.Petrified == false)
                {
                    Projectile p = testNinja.useOffhand();
                    if (p != null)
                    {
                        m_world.m_projectiles.Add(p);
                    }
                }
                else if (key == DashEngine.KEY_UP)
                {
                    // Up opens the door window for the next Update. Standing on a door consumes
                    // the key, so the avatar does not act on it.
                    m_checkingForDoor = true;
                    IEnumerator e = m_world.m_levelWarps.GetEnumerator();
                    while (e.MoveNext())
                    {
                        EntityContainer ec1 = (EntityContainer)e.Current;
                        if ((ec1.Door == true) && testNinja.onGround && m_world.testRectOverlap(ec1.pos, testNinja.pos))
                        {
                            return true;
                        }
                    }
                }

                if (testNinja.Petrified == false)
                {
                    //handle bug here
                    if ((testNinja.velX > 0) && (testNinja.onGround) && ((key == DashEngine.KEY_LEFT) || (key == DashEngine.KEY_4)))
                        testNinja.handleAction(DashEngine.KEY_RIGHT, false);

                    // While moving right on the ground, a left press first releases right so the
                    // two do not combine.
                    testNinja.handleAction(key, true);
                }
            }

            // Key 7 opens the pause menu even when input is blocked or the avatar is dead.
            if (key == 7)
            {
                if (m_gameState == null)
                {
                    DashResourceProvider.pauseTimer(1);
                    m_gameState = new ss_PauseMenu(this, testNinja.Dead);
                }
                return true;
            }
            return false;
        }

        public virtual bool KeyReleased(int key)
        {
            if (m_gameState != null)
            {
                return m_gameState.KeyReleased(key);
            }
            testNinja.handleAction(key, false);
            return false;
        }

        /// <summary>
        /// Returns the last list index, which is the new projectile's index when p is not null.
        /// </summary>
        public virtual int addProjectile(Projectile p)
        {
            if (p != null)
            {
                m_world.m_projectiles.Add(p);
            }
            return m_world.m_projectiles.Count - 1;
        }

        /// <summary>
        /// Each toggle also re-inits the avatar's state.
        /// </summary>
        public virtual void blockInput(bool yesorno)
        {
            m_blockInput = yesorno;
            testNinja.Init();
        }

        /// <summary>
        /// Three slots. pos 1 is bottom right (m_infoBoxTimer), pos 0 is top right under the score
        /// (m_infoBoxTimer2) and pos 2 is bottom left (m_infoBoxTimer3). Any other pos value shows
        /// nothing.
        /// </summary>
        public virtual void startInfoBox(string txt, int color, int pos)
        {
            // pos determines where infobox goes. 0 is top right corner below health mp hud
            // anything else is below hud bottom left corner

            if (pos == 1)
            {
                m_infoBoxTimer = DashResourceProvider.getTime(1);
                m_infoBoxText = txt;
                m_infoBoxColor = color;
                //seperate so that they dont intersect
                if (m_infoBoxTimer3 > 0 && (DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).stringWidth(m_infoBoxText) + 20
                    + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).stringWidth(m_infoBoxText3) + 20 > DashResourceProvider.ScreenWidth))
                {
                    // Slots 1 and 2 share the bottom row. If both texts plus 20 px each are wider
                    // than the screen, the older box is hidden. Texts of 60 and 50 px on a 128 px
                    // screen need 150, so the other box goes.
                    m_infoBoxTimer3 = -1;
                }
            }
            else if (pos == 0)
            {
                m_infoBoxTimer2 = DashResourceProvider.getTime(1);
                m_infoBoxText2 = txt;
                m_infoBoxColor2 = color;
            }
            else if (pos == 2)
            {
                m_infoBoxTimer3 = DashResourceProvider.getTime(1);
                m_infoBoxText3 = txt;
                m_infoBoxColor3 = color;
                if (m_infoBoxTimer > 0 && (DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).stringWidth(m_infoBoxText) + 20
                    + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).stringWidth(m_infoBoxText3) + 20 > DashResourceProvider.ScreenWidth))
                {
                    m_infoBoxTimer = -1;
                }
            }
        }

        /// <summary>
        /// The box is two HUD2 caps around a middle stretched by any text width beyond 28 px. A 40
        /// px text adds 12 px, giving a 46 px fill strip.
        /// </summary>
        public virtual void drawInfoBox(GraphicsEngine g, string txt, int color, int pos)
        {
            int width = DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).stringWidth(txt);
            int textWidthPlus = 0;
            if (width > 28)
            {
                textWidthPlus = width - 28;
            }

            int x = 0;
            int y = 0;
            int boxWidth = DashResourceProvider.getImage(SPDefines_Fields.IMG_UI_HUD2).Width;
            int boxHeight = DashResourceProvider.getImage(SPDefines_Fields.IMG_UI_HUD2).Height;

            if (pos == 1)
            {
                // Right-aligned. Wider text pushes the box left by the same extra width.
                x = DashResourceProvider.ScreenWidth - (boxWidth * 2 + textWidthPlus);
                y = DashResourceProvider.ScreenHeight - boxHeight;
            }
            else if (pos == 0)
            {
                x = DashResourceProvider.ScreenWidth - (boxWidth * 2 + textWidthPlus);

                // The top-right slot sits three large-font lines plus 4 px down, below the two
                // score lines.
                y = DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height * 3 + 4;
            }
            else if (pos == 2)
            {
                x = 0;
                y = DashResourceProvider.ScreenHeight - boxHeight;
            }

            g.setColor(color);

            g.fillRect(x + 7, y + 6, 34 + textWidthPlus, 13);


            g.setColor(0, 0, 0);
            // The right cap is the left image flipped and pushed past the stretch. The left cap is
            // drawn after the fill and so covers its left end.
            DashResourceProvider.getImage(SPDefines_Fields.IMG_UI_HUD2).drawFlipped(g, x + boxWidth + textWidthPlus, y, 0, 20);
            DashResourceProvider.getImage(SPDefines_Fields.IMG_UI_HUD2).draw(g, x, y, 0, 20);

            g.setColor(0, 0, 0);
            // Three-pixel borders along the top and bottom of the stretched middle, spanning the
            // text width beyond 28 px. The pattern is dark, light, dark. The caps supply the rest
            // of the border.
            g.drawLine(x + boxWidth, y + 4, x + boxWidth + textWidthPlus, y + 4);
            g.setColor(175, 155, 130);
            g.drawLine(x + boxWidth, y + 5, x + boxWidth + textWidthPlus, y + 5);
            g.setColor(0, 0, 0);
            g.drawLine(x + boxWidth, y + 6, x + boxWidth + textWidthPlus, y + 6);

            g.setColor(0, 0, 0);
            g.drawLine(x + boxWidth, y + 17, x + boxWidth + textWidthPlus, y + 17);
            g.setColor(175, 155, 130);
            g.drawLine(x + boxWidth, y + 18, x + boxWidth + textWidthPlus, y + 18);
            g.setColor(0, 0, 0);
            g.drawLine(x + boxWidth, y + 19, x + boxWidth + textWidthPlus, y + 19);

            DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, txt, x + boxWidth + textWidthPlus / 2, y + 12
                , 3);
        }




        /// <summary>
        /// The avatar is lifted to stand on the world's bottom edge, so a fall death is shown on
        /// screen. The death scene is handed to the switcher, not to m_gameState.
        /// </summary>
        public virtual void handlePlayerDeath()
        {
            if (testNinja.pos.y + testNinja.pos.dy >= m_world.Height * m_world.GetTileSize())
            {
                testNinja.pos.y = m_world.Height * m_world.GetTileSize() - testNinja.pos.dy;
            }

            //reap zoe from the world
            gs_AnimatedScene gas = new gs_AnimatedScene(this, m_world, "gs_Death", "gs_Death",
                DashResourceProvider.ScreenHeight, false, 
                (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)),false);
            m_handler.m_gameState = gas;
            gas.addSSWorldObjScript(0, 6000
                    , 0, 2 /*smooth*/, testNinja.getPos().x, testNinja.getPos().y, testNinja.getPos().x, testNinja.getPos().y
                    , testNinja, 4 /* march*/, false, testNinja.facingRight);

            //the reaper comes down
            gas.addImgScript(0, 4000, 2000, 1, testNinja.getPos().x, testNinja.getPos().y - 120, testNinja.getPos().x, testNinja.getPos().y - 40, SPDefines_Fields.IMG_GRIM_REAPER, false);

            //if died in dracula's room, go back a room
            if (m_boss != null && m_boss.WhichBoss == BossBattle.DRACULA)
            {
                // Dying to Dracula steps warpLevel back one and refills HP and MP in the save.
                SaveGame sg = (SaveGame)m_handler.getAsset("SaveGame");
                --sg.warpLevel;

                sg.ps.currHP = sg.ps.maxHP;
                sg.ps.currMP = sg.ps.maxMP;
                try
                {
                    sg.serialize();
                }
                catch (System.Exception e34)
                {
                }

            }



            DashResourceProvider.playSound(SPDefines_Fields.OLD_SND_3, 1, false);
        }

        /// <summary>
        /// The type indexes TXT_ITEMNAMES, and -1 means nothing dropped.
        /// </summary>
        public virtual void handlePowerUpObtained(int powerupType)
        {
            int sType = 0;
            if (powerupType == -1)
            {
                return;
            }

            //saves this string and prints it by the hud
            startInfoBox((DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES))[powerupType], 49935, 2);
            // Types 22..34 use one pickup sound and every other type uses another.
            if (powerupType > 21 && powerupType < 35)
                DashResourceProvider.playSound(SPDefines_Fields.SE_3, 1, true);
            else
                DashResourceProvider.playSound(SPDefines_Fields.SE_5, 1, true);


            // Items 37 and 38 give no points. Every other item gives 10.
            if ((powerupType != 37) && (powerupType != 38))
            {
                playerStats ps1 = m_handler.m_savedGame.ps;
                ps1.points += 10;
            }

            if (powerupType <= 20)
            {
                sType = powerupType;
            }
            else if (powerupType <= 31)
            {// the base subweapon has level index nine
                // Maps pickup types from 22 upward to subweapon slots, so 22 is slot 1 and 31 is
                // slot 0.
                int[] sid = new int[]{1,7,8,9,6,2,4,3,5,0};
                m_handler.m_savedGame.subweaponsUnlocked[sid[powerupType-22]] = true;
                // doNotDrop makes getDrop never hand this item out again.
                m_handler.m_savedGame.doNotDrop[powerupType] = true;
                //only equip for first time acquire
                if (testNinja.m_offhand == -1)
                    testNinja.m_offhand = powerupType;
                return;
            }
            else if (powerupType <= 34)
            {
                // Types 32..34 unlock weapons 0..2.
                m_handler.m_savedGame.weaponsUnlocked[powerupType - 32] = true;
                m_handler.m_savedGame.doNotDrop[powerupType] = true;
                return;   
            }
            else
            {
                switch (powerupType)
                {
                    case 35:
                        testNinja.stamPlus();
                        return;
                    case 36:
                        testNinja.intPlus();
                        return;
                    case 37:
                        // Restores 3% of max MP, at least 1, capped at max. maxMP 20 gives 1 and
                        // maxMP 200 gives 6.
                        testNinja.m_pStats.currMP += ((testNinja.m_pStats.maxMP * 3 / 100) != 0 ?
                            (testNinja.m_pStats.maxMP * 3 / 100) : 1);//dont ignore trivial mana recoveries
                        if (testNinja.Mana > testNinja.MaxMana)
                            testNinja.m_pStats.currMP = testNinja.MaxMana;
                        return;
                    case 38:
                        // Restores 15% of max MP, capped at max. maxMP 200 gives 30.
                        testNinja.m_pStats.currMP += (testNinja.m_pStats.maxMP * 15 / 100);
                        if (testNinja.Mana > testNinja.MaxMana)
                            testNinja.m_pStats.currMP = testNinja.MaxMana;
                        return;
                    default:
                        break;
                }
            }
            //for hearts, numbers
            if (testNinja.Health > testNinja.MaxHealth)
                testNinja.m_pStats.currHP = testNinja.MaxHealth;
            // A count of -1 means none held. Counts stop at 999.
            if (testNinja.m_inventory[sType] == -1)
                testNinja.m_inventory[sType] = 1;
            else
            {
                if (testNinja.m_inventory[sType] != 999)
                    ++testNinja.m_inventory[sType];
            }
        }

        public virtual void handleLevelTransition(int level, int portal)
        {
            m_infoBoxTimer = -1;
            m_infoBoxTimer2 = -1;
            m_infoBoxTimer3 = -1;
            // Update does nothing but wait while this fade runs. Once it finishes with
            // m_levelTransition set, the warp to m_transitionLevel and m_transitionPortal is made.
            m_cameraFade.FadeOut(m_world.ViewableArea, 1500, Color.Black.ToArgb(), 1500);
            m_levelTransition = true;
            m_transitionPortal = portal;
            // Two level sentinels. 9999 becomes m_lvl + 2 and 9998 becomes m_lvl. m_lvl holds the
            // already decremented index from initLevel, so for m_lvl 10 the value 9999 yields 12.
            if (level == 9999)
                level = m_lvl + 2;
            //credits
            if (level == 9998)
                level = m_lvl;
            m_transitionLevel = level;
        }

        /// <summary>
        /// Picks an item id from lootTables[itemset], or -1 when the roll passes every chance in
        /// the row. itemset must be in 0..NUM_TABLES-1. No bounds check is made here.
        /// </summary>
        public virtual int getDrop(int itemset)
        {

            System.Collections.ArrayList poss = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(SLOTS_PER_TABLE));//10 items in a loot table
            TwoInt p;

            SaveGame sg = m_handler.m_savedGame;

            // Each row is read as (item, chance) pairs in steps of 2. A -1 item marks an empty
            // slot and is skipped, so pairs after padding are never read.
            for (int i = 0; i < 20; i += 2)
            {
                if (lootTables[itemset][i] != -1)
                {
                    p = new TwoInt();
                    p.item1 = lootTables[itemset][i];
                    p.item2 = lootTables[itemset][i + 1];
                    poss.Add(p);
                }
            }
            //roll the dice
            int result = DashResourceProvider.getRand(0, 100);
            int percSum = 0;
            IEnumerator e = poss.GetEnumerator();
            while (e.MoveNext())
            {
                TwoInt ti = (TwoInt)e.Current;
                // An item listed twice in a row adds both of its chances. In row 4, item 38 holds
                // 50 + 24 of the 100.
                percSum += ti.item2;
                //got the loot
                if (result <= percSum)
                {
                    //system will force player to explore
                    if (sg.doNotDrop[ti.item1] ||
                        ((ti.item1 < 21) && (testNinja.m_inventory[ti.item1] >= 9)))
                    {
                        // An item already in doNotDrop, or an inventory item (id below 21) held 9
                        // or more times, is not handed out. A sole 100% entry falls back to item
                        // 38. Any other blocked pick rolls the whole row again.
                        if (ti.item2 == 100)
                            return 38;

                        else//reroll to give them what they need
                            return getDrop(itemset);
                    }
                    return ti.item1;
                }
            }

            return -1;
        }

        //only for use by the AnimatedScene class
        public virtual object getAsset(string asset_name)
        {

            return m_handler.getAsset(asset_name);
        }

        /// <summary>
        /// Closes the current sub-state. The avatar's kneel and stair motion are restarted and left
        /// and right are released, so play resumes cleanly.
        /// </summary>
        public virtual void RequestDestroy()
        {
            DashResourceProvider.resumeTimer(1);
            
            if(m_gameState != null)
            {
                if (testNinja.Kneeling && !testNinja.m_onStairs)
                {
                    testNinja.m_kneelTimer = DashResourceProvider.getTime(1);
                    testNinja.m_tAnimStart = DashResourceProvider.getTime(1);
                }
                if (testNinja.m_walkingOnStairs)
                {
                    testNinja.m_stopOnStairs = true;
                }
                testNinja.handleAction(DashEngine.KEY_LEFT, false);
                testNinja.handleAction(DashEngine.KEY_RIGHT, false);

                // Closing the scene itself, or a menu with no scene behind it, returns to the
                // level.
                if (scene == null || (scene != null && m_gameState == scene))
                {
                    //From Scene
                    m_gameState.Destroy();

                    m_gameState = scene = null;
                    DashResourceProvider.RightSoftKey = "PAUSE";
                    if (DashEngine.systemPause)
                        DashEngine.systemPause = false;
                    if (DashEngine.FromResume)
                    {
                        DashEngine.SystemInterrupted = false;
                        // After an interruption the current track is restarted only when music is
                        // on and a track is set.
                        if (DashResourceProvider.getSoundOn() == DashResourceProvider.SOUND_MUSIC && DashResourceProvider.m_currSound != -1)
                            DashResourceProvider.playSound(DashResourceProvider.m_currSound, DashResourceProvider.LoopCount, DashResourceProvider.m_soundEffect);
                        DashEngine.FromResume = false;
                    }
                }
                else
                {
                    if (DashEngine.systemPause)
                        DashEngine.systemPause = false;
                    if (DashEngine.FromResume)
                    {
                        DashEngine.SystemInterrupted = false;
                        if (DashResourceProvider.getSoundOn() == DashResourceProvider.SOUND_MUSIC && DashResourceProvider.m_currSound != -1)
                            DashResourceProvider.playSound(DashResourceProvider.m_currSound, DashResourceProvider.LoopCount, DashResourceProvider.m_soundEffect);
                        DashEngine.FromResume = false;
                    }
                    //Menu Transition
                    m_gameState.Destroy();
                    m_gameState = null;
                    // A menu opened over a running scene goes back to that scene, with the soft
                    // key showing SKIP.
                    m_gameState = scene;
                    DashResourceProvider.RightSoftKey = "SKIP";
                }

                
            }

        }

        public virtual void RequestStateChange(string state_name)
        {
            //stop the music, the game is ending
            if (state_name.Equals(""))
            {
                // An empty name means leave the current sub-state. Levels 17, 23 and 26 keep their
                // music, and level 26 with the boss alive restarts SND_12.
                if ((m_lvl != 17) && (m_lvl != 23) && (m_lvl != 26))
                {
                    DashResourceProvider.stopSound(false);
                }

                RequestDestroy();
                if ((m_lvl == 26) && !m_boss.Dead)
                {
                    DashResourceProvider.playSound(SPDefines_Fields.SND_12, -1, false);
                }
                return;
            }
            string prevState1 = "";
            if (m_gameState != null)
            {
                if (state_name.Equals("gs_Menu") || state_name.Equals("gs_Splash"))
                {
                    // Leaving help or options (any multi-state except 15) for the menu or splash
                    // goes back to the pause menu instead.
                    if (m_gameState.GetType().IsInstanceOfType(new gs_MultiState(this, -1, 0)) &&
                        ((gs_MultiState)m_gameState).m_whichState != 15)
                    {
                        prevState1 = "gs_MultiState";
                    }
                }
            }
            if (m_gameState != null)
            {
                m_gameState.Destroy();
                m_gameState = null;
            }

            if (prevState1.Equals("gs_MultiState") && (state_name.Equals("gs_Menu") || state_name.Equals("gs_Splash")))
            {
                m_gameState = new ss_PauseMenu(this, testNinja.Dead);
            }
            else if (state_name.Equals("ss_stats"))
                m_gameState = new ss_StatsMenu(this);
            else if (state_name.Equals("gs_Help"))
            {
                m_gameState = new gs_MultiState(this, 1, 0);
            }
            else if (state_name.Equals("gs_Options"))
            {
                m_handler.m_fromMM = false;
                m_gameState = new gs_MultiState(this, 3, 0);
            }
            else if (state_name.Equals("gs_QuitConfirm"))
            {
                m_gameState = new gs_MultiState(this, 15, 1);
            }
            else if (state_name.Equals("ss_EquipMenu"))
                m_gameState = new ss_EquipMenu(this);
            else if (state_name.Equals("ss_InventoryMenu"))
                m_gameState = new ss_InventoryMenu(this);
            else if (state_name.Equals("ss_PauseMenu"))
                m_gameState = new ss_PauseMenu(this, testNinja.Dead);
            // Names not handled here go to the switcher.
            if (m_gameState == null)
            {
                m_handler.RequestStateChange(state_name);

            }

        }

        /// <summary>
        /// Splits text into screens of NumViewableLines wrapped lines. It queues one text script
        /// per screen and returns the total milliseconds used, so callers can chain scripts by
        /// adding the result.
        /// </summary>
        public virtual int addScriptText(gs_AnimatedScene scene, long startTime, String text, int x, int y)
        {
             


            int lines;
            String[] words = WordWrap.WrapString(scene.DST.TextArea.dx, text, scene.DST.Font);

            lines = words.Length;

            int curr_str = 0;
            int lines_viewable = scene.DST.NumViewableLines;
            // This rounds up. 10 lines at 3 per screen give 4 screens, the last one holding 1
            // line. NumViewableLines must not be 0.
            int numScreens = lines / lines_viewable;//decimals truncated
            //make sure we have enough screens, (cieling if decimal)
            if (lines_viewable * numScreens < lines)
                numScreens++;
            int length_of_text = 0;
            for (int i = 0; i < numScreens; ++i)
            {
                String lin = "";

                //make each screen
                for (int j = 0; j < lines_viewable && curr_str < lines; ++j)
                {
                    if (j != 0)
                        lin += " ";
                    lin += words[curr_str++];
                }

                int d = 0;//duration for each screen
                // Each screen shows 75 ms per character, at least 1500 ms. 30 characters last 2250
                // ms, and 12 characters last 1500 ms, not 900.
                d = lin.Length * 75;
                if (d < 1500)
                {
                    d = 1500;
                }
                scene.addTxtScript(startTime + length_of_text, lin);
                length_of_text += d;
            }
            
            // The caption frame covers the whole text span. It sits with its bottom edge at y, so
            // y is the speaker's position, not the frame's top.
            scene.addImgScript(startTime, startTime + length_of_text,
                0, 2, x,
                y - DashResourceProvider.getImage(SPDefines_Fields.CIN_CAPTION).Height,
                x,
                y - DashResourceProvider.getImage(SPDefines_Fields.CIN_CAPTION).Height,
                SPDefines_Fields.CIN_CAPTION, false);

            return length_of_text;
            
        }
        public virtual bool fadeFinished()
        {
            return m_cameraFade.finished();
        }
        /// <summary>
        /// Stores the scene id and trigger rect so a screen resize can rebuild the same scene. It
        /// marks the scene as seen, replaces any sub-state and queues the scripts. Script times are
        /// in milliseconds from scene start.
        /// </summary>
        public virtual void handleAnimatedSceneStart(int sceneID, AEERect triggerArea)
        {
            CurrentSceneID = sceneID; 
            CurrentSceneRect.x = triggerArea.x;
            CurrentSceneRect.y = triggerArea.y;
            CurrentSceneRect.dx = triggerArea.dx;
            CurrentSceneRect.dy = triggerArea.dy;

            try
            {
                // The scene is flagged seen before it is built, so the trigger in Update will not
                // fire it again. An id outside the cinematics array is ignored.
                m_pSG.cinematics[sceneID] = true;
            }
            catch (System.Exception e88)
            {
            }
            if (m_gameState != null)
            {
                m_gameState.Destroy();
                m_gameState = null;
            }


            bool isCinematic1 = true;
            testNinja.Init();

            String[] lines = null;
            int startWhere = 0;
            int ts = m_world.GetTileSize();
            int py = testNinja.getPos().y;
            int px = testNinja.getPos().x;
            // While true, KeyPressed does not pass keys to m_gameState, so the half-built scene
            // gets no input.
            ssIsLoading = true;
            switch (sceneID)
            {
                // prologue scene
                case 1:
                    {
                        isCinematic1 = true;
                        m_gameState = scene = new gs_AnimatedScene(this, m_world, "", "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y + ts * 2;
                        py = testNinja.getPos().y;
                        // Speakers stand 3 tiles left and 2 tiles right of the avatar.
                        int inaLeft = px - ts * 3;
                        int inaRight = px + ts * 2;

                        startWhere = 6000;

                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_SCENE1);
                        startWhere += addScriptText(scene, startWhere, lines[0], px, py);
                        scene.addSSWorldObjScript_SceneOne(0, startWhere, 0, 2,
                            px, py, px, py, testNinja, 18 /*turn*/, true, testNinja.facingRight);

                        int start = startWhere;
                        startWhere += addScriptText(scene, startWhere, lines[1], inaLeft, py);
                        scene.addSSWorldObjScript_SceneOne(start, startWhere, 0, 2,
                            px, py, px, py, testNinja, 18 /*turn*/, true, false);

                        start = startWhere;
                        startWhere += addScriptText(scene, startWhere, lines[2], inaRight, py);
                        startWhere += addScriptText(scene, startWhere, lines[3], px, py);
                        scene.addSSWorldObjScript(start, startWhere + 3000, 0, 2,
                           px, py, px, py, testNinja, 18 /*turn*/, false, true);

                        scene.addAnimatedImageScript(0, 6000, 0, 3, inaRight - ts * 26,
                            py, inaRight, py, SPDefines_Fields.CIN_DELORES, 4, 0, 400, false);

                        scene.addAnimatedImageScript(6000, startWhere, 0, 3,
                            inaRight, py, inaRight, py, SPDefines_Fields.CIN_DELORES, 1, 0, 400, true);


                        scene.addAnimatedImageScript(startWhere, startWhere + 3000, 0, 3,
                            inaRight, py,
                            inaRight + ts * 8, py, SPDefines_Fields.CIN_DELORES, 4, 0, 400, false);


                        scene.addAnimatedImageScript(2000, 8000, 0, 4, inaLeft - ts * 21,
                            py, inaLeft, py, SPDefines_Fields.CIN_ZOE, 4, 0, 400, false);


                        scene.addAnimatedImageScript(8000, startWhere, 0, 4,
                            inaLeft, py, inaLeft, py, SPDefines_Fields.CIN_ZOE, 1, 0, 400, false);


                        scene.addAnimatedImageScript(startWhere, startWhere + 3000, 0, 4,
                            inaLeft, py,
                            inaLeft + ts * 13, py, SPDefines_Fields.CIN_ZOE, 4, 0, 400, false);


                        DashResourceProvider.playSound(SPDefines_Fields.SND_8, -1, false);

                        break;
                    }
                case 2:
                    {

                        isCinematic1 = true;
                        m_gameState = scene = new gs_AnimatedScene(this, m_world,
                            "", "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y;
                        py = testNinja.getPos().y;

                        //make her walk to the position
                        int zoePos = testNinja.pos.x - triggerArea.x;
                        // Walk time is 333 ms per whole tile between the avatar and the trigger x.
                        // For 6 tiles that is 1998 ms, and a partial tile adds nothing.
                        int bussed = (Math.Abs(zoePos) / (ts)) * 333;
                        scene.addSSWorldObjScript_SceneWalk(0, bussed, 0, 2,
                            testNinja.pos.x, py, triggerArea.x, py, testNinja, (zoePos < 0 ? 3 : 2), true, zoePos < 0);
                        scene.addSSWorldScript(0, bussed, 0, 2,
                            testNinja.pos.x, py, triggerArea.x, py, m_world);
                        // The avatar is placed at its scripted end point at once, so later scripts
                        // and the game after the scene start from there.
                        testNinja.pos.x = triggerArea.x;
                        px = triggerArea.x;
                        scene.addSSWorldObjScript(bussed, bussed + 200, 0, 2,
                            px, py, px, py, testNinja, (zoePos > 0 ? 3 : 2), false, false);
                        scene.addSSWorldObjScript(bussed + 200, bussed + 4400, 0, 2,//4400
                            px, py, px, py, testNinja, -69 /*March till off screen*/, true, false);

                        int iapos = px - ts * 3;
                        scene.addAnimatedImageScript(bussed + 400, bussed + 4400, 0, 4, iapos - ts * 21,
                            py, iapos, py, SPDefines_Fields.CIN_ZOE, 4, 0, 400, false);

                        //string that tells zoe to go away
                        int currTime = bussed + 4400;
                        int dest = currTime;
                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_SCENE2);
                        currTime += addScriptText(scene, currTime, lines[0], iapos, py);
                        currTime += addScriptText(scene, currTime, lines[1], px, py);

                        currTime += addScriptText(scene, currTime, lines[2], iapos, py);
                        currTime += addScriptText(scene, currTime, lines[3], px, py);

                        currTime += addScriptText(scene, currTime, lines[4], iapos, py);
                        currTime += addScriptText(scene, currTime, lines[5], px, py);

                        currTime += addScriptText(scene, currTime, lines[6], iapos, py);
                        currTime += addScriptText(scene, currTime, lines[7], px, py);

                        currTime += addScriptText(scene, currTime, lines[8], iapos, py);
                        currTime += addScriptText(scene, currTime, lines[9], px, py);

                        scene.addSSWorldObjScript_SceneOne(dest, currTime, 0, 2,
                            px, py, px, py, testNinja, -69 /*dont change*/, true, false);

                        scene.addAnimatedImageScript(dest, currTime, 0, 4, iapos, py,
                                    iapos, py,
                                    SPDefines_Fields.CIN_ZOE, 1, 0, 400, false);

                        DashResourceProvider.playSound(SPDefines_Fields.SND_15, -1, false);
                        break;
                    }
                case 3:
                    {
                        isCinematic1 = true;
                        m_gameState = scene = new gs_AnimatedScene(this, m_world, "", "",
                            DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y - ts;
                        py = testNinja.getPos().y;

                        int zoePos = testNinja.getPos().x + ts * 2;
                        int iQpos = testNinja.getPos().x + ts * 6;

                        startWhere = 6000;
                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_SCENE3);
                        startWhere += addScriptText(scene, startWhere, lines[0], zoePos, py);

                        startWhere += addScriptText(scene, startWhere, lines[1], testNinja.getPos().x, py);
                        int iqd = startWhere;
                        startWhere += addScriptText(scene, startWhere, lines[2], iQpos, py);
                        int d = startWhere;
                        startWhere += addScriptText(scene, startWhere, lines[3], testNinja.getPos().x, py);
                        startWhere += addScriptText(scene, startWhere, lines[4], zoePos, py);
                        startWhere += addScriptText(scene, startWhere, lines[5], zoePos, py);

                        //make screen not be so wide, containers are too far to be seen
                        if (DashResourceProvider.ScreenHeight < 146)
                        {
                            // On screens shorter than 146 px the view pans 2 tiles up over 1000
                            // ms, so the far containers stay in view.
                            int bol = -m_world.GetTileSize() * 2;
                            int panTime = 1000;
                            scene.addSSWorldScript(0, panTime, 0, 2,
                                testNinja.pos.x, triggerArea.y, testNinja.pos.x, py + bol, m_world);
                        }

                        scene.addSSWorldObjScript_SceneOne(0, startWhere + 3000, 0, 2,
                            testNinja.getPos().x, py, testNinja.getPos().x, py, testNinja, -69 /* idle*/, true, true);

                        //have delores walk in
                        scene.addAnimatedImageScript(2000, 8000, 0, 3, iQpos + ts * 20,
                            py, iQpos, py, SPDefines_Fields.CIN_DELORES, 4, 0, 400, true);


                        scene.addAnimatedImageScript(8000, startWhere, 0, 3,
                            iQpos, py, iQpos, py, SPDefines_Fields.CIN_DELORES, 1, 0, 400, true);


                        scene.addAnimatedImageScript(startWhere, startWhere + 3000, 0, 3,
                            iQpos, py,
                            iQpos - ts * 10, py, SPDefines_Fields.CIN_DELORES, 4, 0, 400, true);

                        scene.addAnimatedImageScript(0, 6000, 0, 4, zoePos + ts * 27,
                            py, zoePos, py, SPDefines_Fields.CIN_ZOE, 4, 0, 400, true);

                        scene.addAnimatedImageScript(6000, iqd, 0, 4,
                            zoePos, py, zoePos, py, SPDefines_Fields.CIN_ZOE, 1, 0, 400, true);

                        scene.addAnimatedImageScript(iqd, d, 0, 4,
                            zoePos, py, zoePos, py, SPDefines_Fields.CIN_ZOE, 1, 0, 400, false);

                        scene.addAnimatedImageScript(d, startWhere, 0, 4,
                            zoePos, py, zoePos, py, SPDefines_Fields.CIN_ZOE, 1, 0, 400, true);

                        scene.addAnimatedImageScript(startWhere, startWhere + 3000, 0, 4,
                            zoePos, py,
                            zoePos - ts * 14, py, SPDefines_Fields.CIN_ZOE, 4, 0, 400, true);

                        break;
                    }
                case 4:
                    {
                        testNinja.Init();
                        isCinematic1 = true;
                        m_gameState = scene = new gs_AnimatedScene(this, m_world,
                            "", "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y;
                        py = testNinja.getPos().y;
                        int kbody = triggerArea.y - ts / 2;
                        int klegs = kbody + DashResourceProvider.getImage(SPDefines_Fields.IMG_BOSS_KRAUSE_BODY).Height;
                        int kx = m_boss.BossPos.x;
                        int klx = kx + ts / 4;
                        bool klRight = (kx > testNinja.getPos().x);

                        startWhere = 2000;
                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_SCENE4);
                        startWhere += addScriptText(scene, startWhere, lines[0], kx + ts, kbody);

                        startWhere += addScriptText(scene, startWhere, lines[1], px, py);

                        startWhere += addScriptText(scene, startWhere, lines[2], kx + ts, kbody);


                        scene.addSSWorldScript(0, 2000, 0, 0,
                            px, py, px + (kx - px) / 2, py, m_world);


                        scene.addSSWorldObjScript_SceneOne(0, startWhere + 3000, 0, 2,
                            px, py, px, py, testNinja, -69 /* idle*/, true, klRight);

                        //make krause fade in
                        scene.addAnimatedImageScript(0, startWhere + 3000, 0, 1, kx, kbody, kx, kbody,
                        SPDefines_Fields.IMG_BOSS_KRAUSE_BODY, 1, 0, 400, true);

                        scene.addAnimatedImageScript(0, startWhere + 3000, 0, 1, klx, klegs,
                        klx, klegs,
                        SPDefines_Fields.IMG_BOSS_KRAUSE_LEGS, 1, 0, 400, true);



                        break;
                    }
                case 5:
                    {
                        testNinja.Init();
                        isCinematic1 = true;
                        m_gameState = scene = new gs_AnimatedScene(this, m_world,
                            "", "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y;
                        py = testNinja.getPos().y;
                        px = testNinja.getPos().x;
                        int zoePosF = testNinja.getPos().x - triggerArea.x;
                        // This scene walks at 500 ms per tile rather than 333.
                        int bussed = (Math.Abs(zoePosF) / (ts)) * 500;

                        //bus to trigger
                        scene.addSSWorldScript(0, bussed, 0, 2, testNinja.pos.x,
                            py, triggerArea.x, py, m_world);
                        scene.addSSWorldObjScript_SceneWalk(0, bussed, 0, 2,
                            testNinja.pos.x, py, triggerArea.x, py,
                            testNinja, (zoePosF < 0 ? 3 : 2), true,
                            zoePosF < 0);

                        scene.addSSWorldObjScript(bussed, bussed + 200, 0, 2,
                            triggerArea.x, py, triggerArea.x, py, testNinja, (zoePosF > 0 ? 3 : 2), false,
                            zoePosF < 0);

                        testNinja.pos.x = triggerArea.x;
                        px = testNinja.pos.x;

                        int aanim = bussed + 200;
                        //dummy until boss is summoned
                        scene.addSSWorldObjScript(aanim, aanim + 2400, 0, 2,
                            px, py, px, py,
                            testNinja, 18 /*turn around*/, true, true);
                        int start = aanim + 2400;//track current time

                        int kbody = triggerArea.y - ts / 2;
                        int klegs = kbody + DashResourceProvider.getImage(SPDefines_Fields.IMG_BOSS_KRAUSE_BODY).Height;
                        int rbody = triggerArea.x + ts * 5;
                        int rlegs = rbody + ts / 4;
                        bool rfacingL = rbody > testNinja.getPos().x;

                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_SCENE5);
                        int end = start;
                        end += addScriptText(scene, end, lines[0], rlegs, klegs);

                        end += addScriptText(scene, end, lines[1], px, py);

                        end += addScriptText(scene, end, lines[2], rlegs, klegs);

                        scene.addSSWorldObjScript_SceneOne(start, end + 3000, 0, 2,
                            px, py, px, py, testNinja, -69 /* idle*/, true, rfacingL);


                        scene.addAnimatedImageScript(0, end + 3000, 0, 1, rlegs, klegs,
                        rlegs, klegs, SPDefines_Fields.IMG_BOSS_KRAUSE_LEGS, 1, 12, 400, true);
                        DashResourceProvider.playSound(SPDefines_Fields.SND_6, -1, false);
                        break;

                    }
                case 6:
                    {
                        testNinja.Init();
                        isCinematic1 = true;
                        m_gameState = scene = new gs_AnimatedScene(this, m_world,
                            "", "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y + 2 * ts;
                        py = testNinja.getPos().y;
                        int dbody = triggerArea.x - ts * 5;

                        int dlegs = dbody + ts;
                        int dy = triggerArea.y;
                        //dracula fades in his room
                        scene.addSSWorldScript(0, 1000, 0, 0,
                            px, py, dbody + (px - dbody) / 2, py, m_world);
                        scene.addSSWorldScript(1000, 2000, 0, 0,
                            dbody + (px - dbody) / 2, py, dbody + (px - dbody) / 2, py, m_world);

                        scene.addAnimatedImageScript(0, 300, 0, 1, dbody, dy, dbody, dy,

                            SPDefines_Fields.IMG_BOSS_DRACULA_BAT, 1, 0, 300, false);
                        scene.addAnimatedImageScript(300, 600, 0, 1, dbody - 2 * ts, dy,
                        dbody - 2 * ts, dy, SPDefines_Fields.IMG_BOSS_DRACULA_BAT, 1, 1, 300, false);
                        scene.addAnimatedImageScript(300, 600, 0, 1, dbody + 2 * ts, dy,
                        dbody + 2 * ts, dy, SPDefines_Fields.IMG_BOSS_DRACULA_BAT, 1, 2, 300, false);

                        scene.addAnimatedImageScript(600, 900, 0, 1,
                        dbody - 2 * ts, dy, dbody - 2 * ts, dy,
                        SPDefines_Fields.IMG_BOSS_DRACULA_BAT, 1, 3, 300, false);
                        scene.addAnimatedImageScript(600, 900, 0, 1, dbody + 2 * ts, dy,
                        dbody + 2 * ts, dy, SPDefines_Fields.IMG_BOSS_DRACULA_BAT, 1, 4, 300, false);

                        scene.addAnimatedImageScript(900, 1200, 0, 1, dbody, dy,
                        dbody, dy, SPDefines_Fields.IMG_BOSS_DRACULA_BAT, 1, 5, 300, false);


                        scene.addAnimatedImageScript(1200, 3000, 0, 1, dbody, dy,
                      dbody, dy, SPDefines_Fields.IMG_BOSS_DRACULA_BODY, 1, 0, 300, false);


                        int start = 3000;
                        startWhere = start;
                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_SCENE6);
                        startWhere += addScriptText(scene, startWhere, lines[0], dlegs, dy);

                        startWhere += addScriptText(scene, startWhere, lines[1], px, py);

                        startWhere += addScriptText(scene, startWhere, lines[2], dlegs, dy);

                        startWhere += addScriptText(scene, startWhere, lines[3], px, py);

                        startWhere += addScriptText(scene, startWhere, lines[4], dlegs, dy);

                        startWhere += addScriptText(scene, startWhere, lines[5], px, py);

                        scene.addSSWorldObjScript_SceneOne(0, startWhere + 3000, 0, 2,
                            px, py, px, py, testNinja, -69, true, false);

                        //dracula fade in
                        scene.addAnimatedImageScript(start, startWhere + 3000, 0, 1, dbody, dy,
                        dbody, dy, SPDefines_Fields.IMG_BOSS_DRACULA_BODY, 1, 0, 400, false);

                        DashResourceProvider.playSound(SPDefines_Fields.SND_16, -1, false);
                        break;
                    }
                case 7:
                    {
                        testNinja.Init();
                        isCinematic1 = true;
                        m_gameState = scene = new gs_AnimatedScene(this, m_world,
                            "", "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y + m_world.GetTileSize() * 2;
                        py = testNinja.getPos().y;
                        int zoade = triggerArea.x;
                        int deloxx = zoade + ts * 4;

                        int inaxx = zoade + ts * 2;

                        int dracfade = zoade - ts * 5;
                        int dracflyfade = dracfade + ts;

                        int dracy = triggerArea.y + ts * 2;


                        int zoePosF = testNinja.pos.x - triggerArea.x;
                        int bussed = (Math.Abs(zoePosF) / (ts)) * 333;
                        scene.addSSWorldObjScript_SceneWalk(0, bussed, 0, 2, testNinja.pos.x,
                            py, triggerArea.x, py, testNinja, (zoePosF < 0 ? 3 : 2), true,
                            zoePosF < 0);
                        scene.addSSWorldScript(0, bussed, 0, 2, testNinja.pos.x,
                            py, triggerArea.x, py, m_world);
                        testNinja.pos.x = triggerArea.x;
                        zoade = triggerArea.x;
                        scene.addSSWorldObjScript(bussed, bussed + 200, 0, 2,
                            zoade, py, zoade, py, testNinja, (zoePosF > 0 ? 3 : 2), false,
                            zoePosF < 0);

                        //draculafadeiin
                        scene.addAnimatedImageScript(0, bussed + 200, 0, 1, dracfade,
                                dracy, dracfade,
                                dracy, SPDefines_Fields.IMG_BOSS_DRACULA_BAT, 1, 6, 400, false);

                        int start = bussed + 200;
                        //march off screen
                        scene.addSSWorldObjScript(start, start + 3000, 0, 2,
                            zoade, py, zoade, py, testNinja, -69 /*march till off screen*/, true, false);

                        scene.addAnimatedImageScript(start, start + 3000, 0, 1, dracfade,
                                dracy, dracfade,
                                dracy, SPDefines_Fields.IMG_BOSS_DRACULA_BAT, 1, 6, 400, false);

                        scene.addAnimatedImageScript(start, start + 3000, 0, 4, deloxx + ts * 27,
                                py, deloxx, py, SPDefines_Fields.CIN_ZOE, 4, 0, 400, true);

                        scene.addAnimatedImageScript(start, start + 3000, 0, 3, inaxx + ts * 20,
                           py, inaxx, py, SPDefines_Fields.CIN_DELORES, 4, 0, 400, true);


                        start += 3000;
                        int dest = start;
                        //scene goes till time == start

                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_SCENE7);

                        start += addScriptText(scene, start, lines[0], deloxx, py);

                        start += addScriptText(scene, start, lines[1], inaxx, py);

                        start += addScriptText(scene, start, lines[2], zoade, py);

                        start += addScriptText(scene, start, lines[3], dracflyfade, dracy);

                        start += addScriptText(scene, start, lines[4], zoade, py);

                        int infl = start;
                        // A 4000 ms pause with no text, in which the avatar's march and turn
                        // scripts from infl play out.
                        start += 4000;
                        start += addScriptText(scene, start, lines[5], inaxx, py);
                        start += addScriptText(scene, start, lines[6], deloxx, py);

                        start += addScriptText(scene, start, lines[7], zoade, py);

                        scene.addSSWorldObjScript(dest, infl, 0, 2,
                            zoade, py, zoade, py, testNinja, 18 /*turn*/, true, false);

                        scene.addSSWorldObjScript(infl, infl + 500, 0, 2,
                            zoade, py, zoade, py, testNinja, 4 /*March*/, true, false);

                        scene.addSSWorldObjScript(infl + 500, infl + 1500, 0, 2,
                            zoade, py, zoade, py, testNinja, 4 /*March*/, true, false);

                        scene.addSSWorldObjScript(infl + 1500, start + 3000, 0, 2,
                            zoade, py, zoade, py, testNinja, 18 /*heading left*/, true, true);

                        scene.addAnimatedImageScript(dest, infl + 1000, 0, 1, dracfade,
                                dracy, dracfade,
                                dracy, SPDefines_Fields.IMG_BOSS_DRACULA_BAT, 1, 6, 400, false);

                        scene.addAnimatedImageScript(dest, start + 3000, 0, 4, deloxx,
                                py, deloxx, py, SPDefines_Fields.CIN_ZOE, 1, 0, 400, true);

                        scene.addAnimatedImageScript(dest, start + 3000, 0, 3, inaxx,
                                py, inaxx, py, SPDefines_Fields.CIN_DELORES, 1, 0, 400, true);
                        DashResourceProvider.playSound(SPDefines_Fields.SND_9, -1, false);
                        break;
                    }
                case 8:
                    {
                        m_gameState = scene = new gs_AnimatedScene(this, m_world,
                            "", "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y;
                        testNinja.onGround = true;
                        py = testNinja.getPos().y;
                        int zoePosF = testNinja.pos.x - triggerArea.x;
                        int bussed = (Math.Abs(zoePosF) / (ts)) * 333;
                        scene.addSSWorldObjScript_SceneWalk(0, bussed, 0, 2, testNinja.pos.x,
                           py, triggerArea.x, py, testNinja, (zoePosF < 0 ? 3 : 2), true,
                            zoePosF < 0);
                        testNinja.pos.x = triggerArea.x;
                        px = testNinja.pos.x;

                        scene.addSSWorldObjScript(bussed, bussed + 200, 0, 2,
                            px, py, px, py, testNinja, (zoePosF > 0 ? 3 : 2), false,
                            zoePosF < 0);

                        int start = bussed + 200;//ptr to current time
                        scene.addSSWorldObjScript(start, start + 2400, 0, 2,
                            px, py, px, py, testNinja, 18 /*turn*/, true, true);

                        start += 2400;
                        int dest = start;
                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_BACKDASHUNLOCKED);
                        // Coordinates of -100 place the caption frame above and left of the screen
                        // origin, with the text script still shown.
                        start += addScriptText(scene, start, lines[0], -100, -100);
                        start += addScriptText(scene, start, lines[1], -100, -100);
                        scene.addSSWorldObjScript(dest, dest + 1250, 0, 2,
                           px, py, px - ts * 4, py, testNinja, 8 /*back dash, right*/, true, true);
                        scene.addSSWorldObjScript(dest + 1250, start, 0, 2,
                            px - ts * 4, py, px - ts * 4, py, testNinja, -69 /* idle*/, true, true);
                        break;
                    }
                case 9:
                    {
                        m_gameState = scene = new gs_AnimatedScene(this, m_world, "",
                            "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y;
                        testNinja.onGround = true;
                        py = testNinja.getPos().y;
                        int zoePosF = testNinja.pos.x - triggerArea.x;
                        int bussed = (Math.Abs(zoePosF) / (ts)) * 333;
                        scene.addSSWorldObjScript_SceneWalk(0, bussed, 0, 2, testNinja.pos.x,
                           py, triggerArea.x, py, testNinja, (zoePosF < 0 ? 3 : 2), true,
                            zoePosF < 0);
                        testNinja.pos.x = triggerArea.x;
                        px = testNinja.pos.x;

                        scene.addSSWorldObjScript(bussed, bussed + 200, 0, 2,
                            px, py, px, py, testNinja, (zoePosF > 0 ? 3 : 2), false,
                            zoePosF < 0);

                        int start = bussed + 200;//ptr to current time
                        scene.addSSWorldObjScript(start, start + 4400, 0, 2,
                           px, py, px, py, testNinja, 18 /*turn*/, true, true);

                        start += 4400;
                        int dest = start;
                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_SLIDEUNLOCKED);
                        start += addScriptText(scene, start, lines[0], -100, -100);
                        start += addScriptText(scene, start, lines[1], -100, -100);
                        scene.addSSWorldObjScript(dest, dest + 650, 0, 2,
                            px, py + ts * 2, px + ts * 4, py + ts * 2, testNinja, 14 /*slide*/, true, true);
                        scene.addSSWorldObjScript(dest + 650, start, 0, 2,
                           px + ts * 4, py, px + ts * 4, py, testNinja, -69 /* idle*/, true, true);
                        // The slide ends 4 tiles to the right, so the avatar's position is set
                        // there for when play resumes.
                        testNinja.pos.x = px + ts * 4;
                        break;
                    }
                case 10:
                    {//holy whip unlocked
                        SaveGame sg = m_handler.m_savedGame;
                        // The holy whip is unlocked, equipped and saved before the scene is built.
                        // A failed save still leaves it unlocked in memory.
                        m_handler.m_savedGame.weaponsUnlocked[2] = true;
                        testNinja.switchWeapon(2);
                        testNinja.m_currWhip = testNinja.m_weapon.wtype;

                        try
                        {
                            sg.serialize();
                        }
                        catch (System.Exception e87)
                        {
                        }

                        m_gameState = scene = new gs_AnimatedScene(this, m_world,
                            "", "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y;
                        py = testNinja.getPos().y;

                        int zoePosF = testNinja.pos.x - triggerArea.x;
                        int bussed = (Math.Abs(zoePosF) / (ts)) * 333;
                        scene.addSSWorldObjScript_SceneWalk(0, bussed, 0, 2, testNinja.pos.x,
                            py, triggerArea.x, py, testNinja, (zoePosF < 0 ? 3 : 2), true,
                            zoePosF < 0);
                        testNinja.pos.x = triggerArea.x;
                        px = testNinja.pos.x;
                        scene.addSSWorldObjScript(bussed, bussed + 200, 0, 2,
                            px, py, px, py, testNinja, (zoePosF > 0 ? 3 : 2), false,
                            zoePosF < 0);
                        int start = bussed + 200;//ptr to current time

                        scene.addSSWorldObjScript(start, start + 4400, 0, 2,
                            px, py, px, py, testNinja, 18 /*turn*/, true, true);

                        start += 4400;
                        int dest = start;
                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_HOLYWHIPUNLOCKED);
                        start += addScriptText(scene, start, lines[0], -100, -100);
                        scene.addSSWorldObjScript(dest, dest + 1250, 0, 2,
                           px, py, px, py, testNinja, 12 /*equip*/, true, true);
                        scene.addSSWorldObjScript(dest + 1250, start, 0, 2,
                            px, py, px, py, testNinja, -69 /* idle*/, true, true);
                        break;
                    }
                case 11:
                    {//double jump unlocked
                        m_gameState = scene = new gs_AnimatedScene(this, m_world,
                            "", "", DashResourceProvider.ScreenHeight - 20, false,
                            (m_world.GetTileSize() == 16 ? DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE) : DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL)), isCinematic1);

                        testNinja.pos.y = triggerArea.y;
                        testNinja.onGround = true;
                        py = testNinja.getPos().y;
                        int zoePosF = testNinja.pos.x - triggerArea.x;
                        int bussed = (Math.Abs(zoePosF) / (ts)) * 333;
                        scene.addSSWorldObjScript_SceneWalk(0, bussed, 0, 2, testNinja.pos.x,
                           py, triggerArea.x, py, testNinja, (zoePosF < 0 ? 3 : 2), true,
                            zoePosF < 0);
                        testNinja.pos.x = triggerArea.x;
                        px = testNinja.pos.x;
                        scene.addSSWorldObjScript(bussed, bussed + 200, 0, 2,
                            px, py, px, py, testNinja, (zoePosF > 0 ? 3 : 2), false,
                            zoePosF < 0);

                        int start = bussed + 200;//ptr to current time
                        scene.addSSWorldObjScript(start, start + 4400, 0, 2,
                            px, py, px, py, testNinja, 18 /*turn*/, true, true);


                        start += 4400;
                        int dest = start;
                        lines = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_DOUBLEJUMPUNLOCKED);
                        start += addScriptText(scene, start, lines[0], -100, -100);
                        start += addScriptText(scene, start, lines[1], -100, -100);

                        scene.addSSWorldObjScript(dest, dest + 1000, 0, 2,
                           px, py, px, py - ts * 4, testNinja, 0 /*jump up*/, true, true);
                        scene.addSSWorldObjScript(dest + 1000, dest + 1150, 0, 2,
                            px, py - ts * 4, px, py - ts * 5, testNinja, -69 /*idle up*/, true, true);
                        scene.addSSWorldObjScript(dest + 1150, dest + 1900, 0, 2,
                            px, py - ts * 5, px, py, testNinja, -69 /* idle*/, true, true);
                        testNinja.Init();
                        scene.addSSWorldObjScript(dest + 1900, start, 0, 2,
                            px, py, px, py, testNinja, -69 /* idle*/, true, true);
                        break;
                    }

            }

            ssIsLoading = false;
        }

        /// <summary>
        /// Recomputes CurrentSceneRect for a scene id from the current world size, using the same
        /// formulas Update and handleAnimatedSceneStart use when they start each scene. Unlisted
        /// ids leave an all-zero rect.
        /// </summary>
        public void Recalcualterect(int SceneID)
        {
            AEERect temp = new AEERect();

            switch (SceneID)
            {

                case 1:
                case 3:
                    {
                        temp.x = m_world.m_animScenes.area.x;
                        temp.dx = m_world.m_animScenes.area.dx;
                        temp.y = m_world.m_animScenes.area.y;
                        temp.dy = m_world.m_animScenes.area.dy;
                        break;
                    }
                case 2:
                    {
                        temp.x = ((m_world.Width / 2) * m_world.GetTileSize());
                        temp.y = (m_world.Height - 6) * m_world.GetTileSize();
                        break;
                    }
                case 4:
                case 5:
                case 6:
                case 7:
                    {
                        temp.x = (m_world.m_bossBattle.pos).x;
                        temp.y = (m_world.m_bossBattle.pos).y;
                        temp.dx = (m_world.m_bossBattle.pos).dx;
                        temp.dy = (m_world.m_bossBattle.pos).dy;

                        // Scenes 4 and 5 are triggered 4 tiles below the boss area, matching the
                        // Krause triggers in Update.
                        if (SceneID == 4 || SceneID == 5)
                        {
                            temp.y += m_world.GetTileSize() * 4;
                        }
                        break;
                    }
                case 8:
                    {
                        temp.x = m_world.VisibleWorldCoords.x + m_world.VisibleWorldCoords.dx / 2;
                        temp.y = (m_world.Height - 7) * m_world.GetTileSize();
                        break;
                    }
                case 9:
                    {
                        temp.x = m_world.VisibleWorldCoords.x + m_world.VisibleWorldCoords.dx / 2;
                        temp.y = (m_world.Height - 6) * m_world.GetTileSize();
                        break;
                    }
                case 10:
                    {
                        temp.x = m_world.VisibleWorldCoords.x + m_world.VisibleWorldCoords.dx / 2;
                        temp.y = (m_world.Height - 8) * m_world.GetTileSize();
                        break;
                    }
                case 11:
                    {
                        temp.x = m_world.VisibleWorldCoords.x + m_world.VisibleWorldCoords.dx / 2;
                        temp.y = (m_world.Height - 5) * m_world.GetTileSize();
                        break;
                    }
                default:
                    break;
            }
            CurrentSceneRect.x = temp.x;
            CurrentSceneRect.y = temp.y;
            CurrentSceneRect.dx = temp.dx;
            CurrentSceneRect.dy = temp.dy;
        }

        /// <summary>
        /// Writes the inventory, selections and facing back to the save, then drops the world.
        /// Nothing here can be used after this call.
        /// </summary>
        public virtual void Destroy()
        {
            SaveGame sg = m_handler.m_savedGame;
            for (int i = 0; i < 21; i++)
            {
                sg.sInventory[i] = testNinja.m_inventory[i];
            }

            // For weapon types above 2 the remembered whip is saved as the selected weapon.
            if (testNinja.WeaponWType > 2)
            {
                sg.selectedWeapon = testNinja.m_currWhip;
            }
            else
            {
                sg.selectedWeapon = testNinja.WeaponWType;
            }

            sg.selectedMagic = testNinja.m_projectile;
            sg.selectedSubweapon = testNinja.m_subweapon;
            sg.selectedOffhand = testNinja.m_offhand;
            sg.facingR = testNinja.facingRight;

            m_gameState = null;
            m_world.m_enemies.Clear();
            m_boss = null;
            if (m_world != null && m_world.m_pixBuff != null && m_world.m_pixBuff.m_buffer != null)
            {
                m_world.m_pixBuff.m_buffer.Dispose();
            }
            m_world = null;
            testNinja = null;
            DashResourceProvider.removeLastTimer();
        }

        /// <summary>
        /// Shared by every instance. It guards enumeration and removal of the projectile list.
        /// </summary>
        public static object LockProjectile = new Object();

        //variables used for Batter timeout and ACTimeout
        public static int nPrevTickCount = 0;
        public static int nDiff = 0;
    }
}
