/*
 * Drives the whole game through TestGame and its engine to check the boss fights: each boss room
 * from the trigger to the saved reward and next room, the animation files the bosses load, how
 * animation states time out and follow events, the short invulnerability after a hit, Dracula's
 * idle choices and the hit points hard mode doubles. Game time passes only through TestGame.Skip,
 * so each test sets up the save slot, enters a state and then plays fixed slices of time.
 */
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class BossTests
    {
        static TestEngine E { get { return TestGame.Engine; } }

        // walks the player right (or left), the camera following, until the boss fight starts
        static void WalkIntoTrigger(Switcher hub, gs_SideScrolling level, Keys way)
        {
            // The cap of 200 one-frame steps makes a missed trigger fail the assertion below
            // instead of looping forever.
            for (int i = 0; i < 200 && !level.m_boss.Started; i++)
            {
                E.Hold(way, 1);
                TestGame.Render(hub);
            }
            Assert.True(level.m_boss.Started);
        }

        // the cut-scene the level is playing, if any
        static bool InScene(gs_SideScrolling level)
        {
            return TestGame.Sub(level) is gs_AnimatedScene;
        }

        // plays on for up to this long, skipping cut-scenes with F2 (SKIP), until the level is left
        static void SkipScenes(Switcher hub, gs_SideScrolling level, int ms)
        {
            // Each step plays 500 ms, so ms = 2000 gives at most four steps; the loop ends early
            // once the hub has moved on from this level, and F2 is pressed only while the level's
            // sub-state is a gs_AnimatedScene.
            for (int t = 0; t < ms && hub.m_gameState == level; t += 500)
            {
                if (InScene(level))
                    E.Press(Keys.F2);
                Play(hub, 500);
            }
        }

        // plays game time in steps of 100 ms
        static void Play(Switcher hub, int ms)
        {
            // Play(hub, 3100) makes 31 skips of 100 ms, for t = 0 to 3000.
            for (int t = 0; t < ms; t += 100)
                TestGame.Skip(hub, 100);
        }

        // the reward each boss gives, as saved
        static bool Rewarded(SaveGame save, int boss)
        {
            switch (boss)
            {
                case BossBattle.ORDER_KNIGHT: return save.movesUnlocked[0];
                case BossBattle.TWIN_BATS: return save.movesUnlocked[1];
                case BossBattle.MEDUSA: return save.movesUnlocked[2];
                case BossBattle.KRAUSE: return save.weaponsUnlocked[2];
                // Dracula has no saved reward checked here, so any other boss id passes.
                default: return true;
            }
        }

        /// <summary>
        /// Each row gives the boss id, the room the save warps to (portal 1), and the room the save
        /// must point to after the fight.
        /// </summary>
        [Theory]
        [InlineData(BossBattle.ORDER_KNIGHT, 9, 28)]
        [InlineData(BossBattle.TWIN_BATS, 13, 29)]
        [InlineData(BossBattle.MEDUSA, 17, 30)]
        [InlineData(BossBattle.KRAUSE, 24, 25)]
        [InlineData(BossBattle.DRACULA, 27, 26)]
        public void BossFightFromTriggerToRewardAndNextLevel(int boss, int room, int next)
        {
            Switcher hub = TestGame.Start("gs_Menu");       // (the menu gives F2 back after an epilogue)
            Assert.NotEqual(System.IntPtr.Zero, E.Handle);   // the level change after the fight invokes on the window
            hub.m_savedGame.warpLevel = room;
            hub.m_savedGame.warpPortal = 1;
            hub.m_savedGame.ps.stamina = 100;              // lives through the fight
            hub.m_savedGame.ps.currHP = 900;
            TestGame.Go(hub, "level");
            TestGame.Skip(hub, 3100);
            gs_SideScrolling level = (gs_SideScrolling)hub.m_gameState;
            Assert.Equal(boss, level.m_boss.WhichBoss);
            // Only Dracula's trigger is reached by walking left from the portal; every other boss
            // is reached by walking right.
            WalkIntoTrigger(hub, level, boss == BossBattle.DRACULA ? Keys.Left : Keys.Right);
            SkipScenes(hub, level, 2000);                  // the scene before Krause and Dracula
            int hits = 0;
            // Up to 100 hits of 400 damage, with 3.1 s of play after each, longer than the 2100 ms
            // the invulnerability test winds the timer back, so each hit can land.
            while (!level.m_boss.Dead && hits < 100)
            {
                level.m_boss.handleHit(400, true);
                hits++;
                Play(hub, 3100);
            }
            Assert.True(level.m_boss.Dead);
            SkipScenes(hub, level, 30000);                 // death, the scenes after the fight, the fade
            Assert.True(hub.m_savedGame.bossFights[boss]);
            Assert.True(Rewarded(hub.m_savedGame, boss));
            // The save must now point to the room that follows the boss, as given in the row.
            Assert.Equal(next, hub.m_savedGame.warpLevel);
        }

        /// <summary>
        /// Each row pairs an animation resource id with the number of states its file must yield.
        /// </summary>
        [Theory]
        [InlineData(30, 19)]
        [InlineData(31, 20)]
        [InlineData(32, 11)]
        [InlineData(33, 21)]
        [InlineData(34, 18)]
        // DAC_ORDERKNIGHT 30, DAC_DRACULA 31, DAC_BATBOSS 32, DAC_KRAUSE 33, DAC_MEDUSA 34
        public void EachDacFileParsesToTheStatesItsBossUses(int resId, int states)
        {
            TestGame.Start("gs_Menu");
            DashAnimationController dac = new DashAnimationController();
            Assert.True(dac.Load(resId));
            Assert.Equal(states, dac.m_animStateTable.Length);
            for (int s = 0; s < states; s++)
                Assert.Equal(0, dac.m_transitionTables[dac.m_animStateTable[s].transitionTable].transitions[0].item1);
        }

        [Fact]
        public void DacStatesTimeOutAndFollowEvents()
        {
            TestGame.Start("gs_Menu");
            DashAnimationController dac = new DashAnimationController();
            dac.Load(SPDefines_Fields.DAC_ORDERKNIGHT);
            DAC_WorldObj knight = new DAC_WorldObj(dac);
            Assert.True(knight.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_WALK, 0));
            // After the walk event, an update passing 100 finds the knight in walk1, and one
            // passing 1000 moves it on to walk2.
            dac.UpdateState(knight.CurrentState, 0, 100, knight);
            Assert.Equal(ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_walk1, knight.CurrentState);
            dac.UpdateState(knight.CurrentState, 0, 1000, knight);
            Assert.Equal(ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_walk2, knight.CurrentState);
            knight.m_state = ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_jump1;
            // Even with 100000 passed, jump1 stays put: only the grounded event takes it to
            // landed, and landed refuses a second grounded event.
            dac.UpdateState(knight.CurrentState, 0, 100000, knight);
            Assert.Equal(ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_jump1, knight.CurrentState);
            Assert.True(knight.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_GROUNDED, 0));
            Assert.Equal(ORDERKNIGHT_Header_Fields.ANIM_ST_ORDERKNIGHT_landed, knight.CurrentState);
            Assert.False(knight.HandleEvent(ORDERKNIGHT_Header_Fields.ANIM_EVT_ORDERKNIGHT_GROUNDED, 0));
            dac.UpdateState(knight.CurrentState, 0, 1000, knight);
            // From landed, an update passing 1000 moves on to state 0.
            Assert.Equal(0, knight.CurrentState);
        }

        [Fact]
        public void BossIsInvulnerableForAWhileAfterAHit()
        {
            gs_SideScrolling level = TestGame.StartLevel(9, 1);
            BossBattle boss = level.m_boss;
            boss.handleHit(10, true);
            int hp = boss.m_hitpoints;
            boss.handleHit(10, true);
            Assert.Equal(hp, boss.m_hitpoints);
            // Winding timer 1 back by 2100 ms makes the first hit look that much older, so the
            // third hit gets through.
            DashResourceProvider.m_timers[1] -= 2100;
            boss.handleHit(10, true);
            Assert.True(boss.m_hitpoints < hp);
        }

        [Fact]
        public void DraculaLeavesIdleOnEveryRollAndSometimesCharges()
        {
            BossBattle boss = TestGame.StartLevel(27, 1).m_boss;
            bool charged = false;
            // Forty rolls, each from idle with the state begun 500 ms ago: every Update must leave
            // idle, and at least one roll must choose the charge-up.
            for (int i = 0; i < 40; i++)
            {
                boss.m_bossState = BossBattle.BBS_IDLE;
                boss.m_stateStart = DashResourceProvider.getTime(1) - 500;
                boss.Update();
                Assert.NotEqual(BossBattle.BBS_IDLE, boss.m_bossState);
                charged |= boss.m_bossState == BossBattle.BBS_CHARGEUP;
            }
            Assert.True(charged);
        }

        /// <summary>
        /// Room 9 is the Order Knight's room: mode 0 gives 200 hit points, mode 1 gives 400.
        /// </summary>
        [Theory]
        [InlineData(0, 200)]
        [InlineData(1, 400)]
        public void HardModeDoublesBossHitPoints(int mode, int hp)
        {
            Switcher hub = TestGame.Start("gs_Menu");
            hub.m_savedGame.mode = (sbyte)mode;
            hub.m_savedGame.warpLevel = 9;
            hub.m_savedGame.warpPortal = 1;
            TestGame.Go(hub, "level");
            Assert.Equal(hp, ((gs_SideScrolling)hub.m_gameState).m_boss.m_hitpoints);
        }
    }
}
