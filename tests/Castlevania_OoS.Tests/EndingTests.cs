/*
 * Drives the game through its death, scene and ending flows with key presses and time skips. It
 * then checks which screen is shown and what the saved game and preferences hold. Helpers build
 * the long setups. DieAndReap kills the ninja in level 2 and runs the reaper scene to the death
 * screen. WalkIntoScene walks right until the level opens a sub-state. RunEpilogue updates the hub
 * until the epilogue screen is left. Several tests set progression fields directly before going to
 * a screen, so the values read there come from the test, not from play.
 */
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class EndingTests
    {
        static TestEngine E { get { return TestGame.Engine; } }

        /// <summary>
        /// Reads the non-public m_stext field of the current multi-state screen by reflection and
        /// joins its lines with single spaces, so a text of several lines compares as one string;
        /// the cast throws if the hub's state holds no such field value.
        /// </summary>
        static string ScreenText(Switcher hub)
        {
            object text = typeof(gs_MultiState).GetField("m_stext",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(hub.m_gameState);
            return string.Join(" ", ((DashScrollableText)text).m_text);
        }

        // lets game time (timer 1) and the scenes' time (timer 0) pass at once
        static void SkipAll(Switcher hub, int ms)
        {
            // Moving timer 0's stored base back by ms is what makes the scenes see ms more elapsed
            // time; TestGame.Skip handles the game side.
            DashResourceProvider.m_timers[0] -= ms;
            TestGame.Skip(hub, ms);
        }

        // the player dies in level 2; the reaper scene is run to its end; returns the level that died
        static gs_SideScrolling DieAndReap(Switcher hub)
        {
            // The warp fields choose where the "level" state opens; the hub's state is cast to
            // gs_SideScrolling only after the 3100 ms skip, so that skip must cover whatever runs
            // before the level takes over.
            hub.m_savedGame.warpLevel = 2;
            hub.m_savedGame.warpPortal = 1;
            TestGame.Go(hub, "level");
            TestGame.Skip(hub, 3100);
            gs_SideScrolling level = (gs_SideScrolling)hub.m_gameState;
            level.Ninja.pos.x = 10 * 16;
            // A hit far above any starting health, so one call kills the ninja.
            level.Ninja.hit(999999);
            TestGame.Step(hub, 1);
            // One step lets the level see the death, then another 3100 ms must bring the hub to
            // the reaper scene, which is asserted before the scene time is skipped.
            TestGame.Skip(hub, 3100);
            Assert.IsType<gs_AnimatedScene>(hub.m_gameState);
            // 6100 ms on both timers runs the reaper out; the final step lets the hub switch to
            // the death screen.
            SkipAll(hub, 6100);
            TestGame.Step(hub, 1);
            // The dead level object is returned so a caller can check that its world was torn
            // down.
            return level;
        }

        // walks right until the level starts a scene (or gives up)
        static gs_AnimatedScene WalkIntoScene(Switcher hub, gs_SideScrolling level)
        {
            // At most 40 rounds of 5 held Right and 50 ms; any sub-state ends the loop, and the
            // as-cast turns a non-scene sub-state into null.
            for (int i = 0; i < 40 && TestGame.Sub(level) == null; i++)
            {
                E.Hold(Keys.Right, 5);
                SkipAll(hub, 50);
            }
            return TestGame.Sub(level) as gs_AnimatedScene;
        }

        [Fact]
        public void DyingPlaysTheReaperThenTryAgainRestartsTheLevelWithFullHealth()
        {
            Switcher hub = TestGame.Start();
            gs_SideScrolling dead = DieAndReap(hub);
            Assert.Equal(gs_MultiState.GSMS_Death, TestGame.Screen(hub));
            Assert.Null(dead.m_world);          // the Switcher destroyed the level behind the reaper

            // Return takes the death screen's default choice, try again.
            E.Press(Keys.Return);
            TestGame.Skip(hub, 3100);
            gs_SideScrolling level = (gs_SideScrolling)hub.m_gameState;
            Assert.Equal(1, level.Level);
            Assert.Equal(16, level.Ninja.pos.x);   // at the entry portal (column 1)
            Assert.False(level.Ninja.Dead);
            // Health equal to the save's maxHP shows the restart refills it rather than keeping
            // the value at death.
            Assert.Equal(hub.m_savedGame.ps.maxHP, level.Ninja.Health);
        }

        [Theory]
        [InlineData(new[] { Keys.Right, Keys.Return })]
        [InlineData(new[] { Keys.F2 })]
        public void NoOrBackOnTheDeathScreenGoesToTheTitle(Keys[] keys)
        {
            Switcher hub = TestGame.Start();
            DieAndReap(hub);
            foreach (Keys key in keys)
                E.Press(key);
            Assert.Equal(gs_MultiState.GSMS_Splash, TestGame.Screen(hub));
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(18, 3)]
        public void ALevelSceneStartsAtItsPlaceAndPlaysOncePerSave(int levelNumber, int sceneID)
        {
            gs_SideScrolling level = TestGame.StartLevel(levelNumber, 1);
            Switcher hub = level.m_handler;
            gs_AnimatedScene scene = WalkIntoScene(hub, level);
            Assert.NotNull(scene);
            Assert.Equal(sceneID, level.CurrentSceneID);
            // The save's cinematics flag for this scene is set as soon as the scene starts.
            Assert.True(hub.m_savedGame.cinematics[sceneID]);
            Assert.Equal(12 * 16, level.Ninja.pos.y + level.Ninja.pos.dy);      // on the floor of the scene's figures

            // Pause then Resume puts a pause menu in front of the scene; Return closes it and the
            // same scene object must be back, not a new one.
            hub.Pause();
            hub.Resume();
            Assert.IsType<ss_PauseMenu>(TestGame.Sub(level));
            E.Press(Keys.Return);
            Assert.Same(scene, TestGame.Sub(level));

            // F2 ends the scene, leaving the level with no sub-state.
            E.Press(Keys.F2);
            Assert.Null(TestGame.Sub(level));

            // Re-entering the level with the same save, the walk right must no longer find a
            // scene.
            TestGame.Go(hub, "level");
            TestGame.Skip(hub, 3100);
            level = (gs_SideScrolling)hub.m_gameState;
            Assert.Null(WalkIntoScene(hub, level));
        }

        // the epilogue run to its end: the text, the picture, the credits
        static void RunEpilogue(Switcher hub)
        {
            TestGame.Go(hub, "gs_Epilogue");
            // Bare updates with no time skips, capped at 20000 so an epilogue that never ends
            // leaves the caller's screen assert to fail instead of looping forever.
            for (int i = 0; i < 20000 && TestGame.Screen(hub) == gs_MultiState.GSMS_Epilogue; i++)
                hub.Update();
        }

        [Fact]
        public void BeatingDraculaRunsTheEndingThenTheTitleAndUnlocksHardModeAndClassicMusic()
        {
            Switcher hub = TestGame.Start();
            hub.m_savedPrefs.progression = 2;       // where gs_SideScrolling leaves it when Dracula first falls
            RunEpilogue(hub);
            Assert.Equal(gs_MultiState.GSMS_Newfeature, TestGame.Screen(hub));
            Assert.Equal("HARD MODE UNLOCKED!", ScreenText(hub));
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Splash, TestGame.Screen(hub));

            // In options, Down then Right must set useOldSounds to 1 once hard mode has been
            // unlocked here.
            TestGame.Go(hub, "gs_Options");
            E.Press(Keys.Down);
            E.Press(Keys.Right);
            Assert.Equal(1, hub.m_savedPrefs.useOldSounds);
        }

        [Theory]
        [InlineData(1, gs_MultiState.GSMS_Splash)]
        [InlineData(3, gs_MultiState.GSMS_Newfeature)]
        public void TheEpilogueShowsAnUnlockOnlyForHardModeAndUnlimitedItems(int progression, int next)
        {
            Switcher hub = TestGame.Start();
            hub.m_savedPrefs.progression = progression;
            RunEpilogue(hub);
            Assert.Equal(next, TestGame.Screen(hub));
        }

        [Fact]
        public void ClassicMusicIsNotOfferedBeforeHardModeIsUnlocked()
        {
            Switcher hub = TestGame.Start();
            // Same keys as the options check above, but at progression 1 useOldSounds must stay 0.
            hub.m_savedPrefs.progression = 1;
            TestGame.Go(hub, "gs_Options");
            E.Press(Keys.Down);
            E.Press(Keys.Right);
            Assert.Equal(0, hub.m_savedPrefs.useOldSounds);
        }

        [Fact]
        public void AfterHardModeANewGameOffersUnlimitedItems()
        {
            Switcher hub = TestGame.Start();
            hub.m_savedPrefs.progression = 3;       // hard mode beaten
            // Writing the save first makes the new-game path meet an existing save and ask to
            // overwrite it.
            hub.m_savedGame.serialize();
            TestGame.Go(hub, "gs_Menu");
            E.Press(Keys.Right);
            E.Press(Keys.Return);
            E.Press(Keys.Return);                    // overwrite the save
            Assert.Equal(gs_MultiState.GSMS_Unlockitems, TestGame.Screen(hub));
            E.Press(Keys.Return);                    // YES
            E.Press(Keys.Return);                    // initials
            TestGame.Skip(hub, 3100);
            gs_SideScrolling level = (gs_SideScrolling)hub.m_gameState;
            // All 9 weapons, all 10 subweapons and 999 in inventory slot 0 show that the YES
            // answer took effect.
            for (int i = 0; i < 9; i++)
                Assert.True(hub.m_savedGame.weaponsUnlocked[i]);
            for (int i = 0; i < 10; i++)
                Assert.True(hub.m_savedGame.subweaponsUnlocked[i]);
            Assert.Equal(999, level.Ninja.m_inventory[0]);
        }
    }
}
