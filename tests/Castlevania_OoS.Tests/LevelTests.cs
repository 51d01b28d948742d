using System.Drawing;
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class LevelTests
    {
        static TestEngine E { get { return TestGame.Engine; } }

        static EntityContainer Portal(gs_SideScrolling level, int id)
        {
            foreach (EntityContainer warp in level.m_world.m_levelWarps)
                if (warp.Value1 == id)
                    return warp;
            return null;
        }

        [Fact]
        public void NewGameEntersLevelOneAtPortalOneWithTheHud()
        {
            Switcher hub = TestGame.Start("gs_InputName");
            E.Press(Keys.Return);
            TestGame.Skip(hub, 3100);
            TestGame.Step(hub, 5);
            gs_SideScrolling level = (gs_SideScrolling)hub.m_gameState;
            Assert.Equal(0, level.Level);
            EntityContainer portal = Portal(level, 1);
            Assert.Equal(portal.pos.x, level.Ninja.pos.x);
            Assert.True(level.Ninja.onGround);
            Bitmap screen = TestGame.Render(hub);
            Assert.NotEqual(Color.FromArgb(255, 0, 0, 0), screen.GetPixel(40, 4));
        }
    }
}
