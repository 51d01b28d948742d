using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class EndingTests
    {
        static TestEngine E { get { return TestGame.Engine; } }

        // the level's own sub-state (a scene or a menu over the level)
        static AppState Sub(gs_SideScrolling level)
        {
            return (AppState)typeof(gs_SideScrolling).GetField("m_gameState",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(level);
        }

        // lets game time (timer 1) and the scenes' time (timer 0) pass at once
        static void SkipAll(Switcher hub, int ms)
        {
            DashResourceProvider.m_timers[0] -= ms;
            TestGame.Skip(hub, ms);
        }

        // the player dies in level 2; the reaper scene is run to its end; returns the level that died
        static gs_SideScrolling DieAndReap(Switcher hub)
        {
            hub.m_savedGame.warpLevel = 2;
            hub.m_savedGame.warpPortal = 1;
            TestGame.Go(hub, "level");
            TestGame.Skip(hub, 3100);
            gs_SideScrolling level = (gs_SideScrolling)hub.m_gameState;
            level.Ninja.hit(999999);
            TestGame.Step(hub, 1);
            TestGame.Skip(hub, 3100);
            Assert.IsType<gs_AnimatedScene>(hub.m_gameState);
            SkipAll(hub, 6100);
            TestGame.Step(hub, 1);
            return level;
        }

        // walks right until the level starts a scene (or gives up)
        static gs_AnimatedScene WalkIntoScene(Switcher hub, gs_SideScrolling level)
        {
            for (int i = 0; i < 40 && Sub(level) == null; i++)
            {
                E.Hold(Keys.Right, 5);
                SkipAll(hub, 50);
            }
            return Sub(level) as gs_AnimatedScene;
        }

        [Fact]
        public void DyingPlaysTheReaperThenTryAgainRestartsTheLevelWithFullHealth()
        {
            Switcher hub = TestGame.Start();
            gs_SideScrolling dead = DieAndReap(hub);
            Assert.Equal(gs_MultiState.GSMS_Death, TestGame.Screen(hub));
            Assert.Null(dead.m_world);          // the Switcher destroyed the level behind the reaper

            E.Press(Keys.Return);
            TestGame.Skip(hub, 3100);
            gs_SideScrolling level = (gs_SideScrolling)hub.m_gameState;
            Assert.Equal(1, level.Level);
            Assert.False(level.Ninja.Dead);
            Assert.Equal(hub.m_savedGame.ps.maxHP, level.Ninja.Health);
        }

        [Theory]
        [InlineData(Keys.Right, Keys.Return)]
        [InlineData(Keys.F2, Keys.F2)]
        public void NoOrBackOnTheDeathScreenGoesToTheTitle(Keys first, Keys second)
        {
            Switcher hub = TestGame.Start();
            DieAndReap(hub);
            E.Press(first);
            if (first != second)
                E.Press(second);
            Assert.Equal(gs_MultiState.GSMS_Splash, TestGame.Screen(hub));
        }

        [Theory]
        [InlineData(1, 1, 1)]
        [InlineData(18, 3, 14)]
        public void ALevelSceneStartsAtItsPlaceAndPlaysOncePerSave(int levelNumber, int sceneID, int column)
        {
            gs_SideScrolling level = TestGame.StartLevel(levelNumber, 1);
            level.Ninja.pos.x = column * 16;     // past the block in level 18
            Switcher hub = level.m_handler;
            gs_AnimatedScene scene = WalkIntoScene(hub, level);
            Assert.NotNull(scene);
            Assert.Equal(sceneID, level.CurrentSceneID);
            Assert.True(hub.m_savedGame.cinematics[sceneID]);
            Assert.Equal(12 * 16, level.Ninja.pos.y + level.Ninja.pos.dy);      // on the floor of the scene's figures

            hub.Pause();
            hub.Resume();
            Assert.IsType<ss_PauseMenu>(Sub(level));
            E.Press(Keys.Return);
            Assert.Same(scene, Sub(level));

            E.Press(Keys.F2);
            Assert.Null(Sub(level));

            TestGame.Go(hub, "level");
            TestGame.Skip(hub, 3100);
            level = (gs_SideScrolling)hub.m_gameState;
            level.Ninja.pos.x = column * 16;
            Assert.Null(WalkIntoScene(hub, level));
        }
    }
}
