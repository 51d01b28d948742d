/*
 * Drives whole levels through the test engine: each test enters a level, feeds key presses, frame
 * steps and skips, then checks the player, the world's lists and the saved game. Enter and Portal
 * are the shared setup: Enter gives a level with its enemies and cut-scene removed, and Portal
 * finds a warp by its first value. Level numbers passed to StartLevel and kept in warps and saves
 * run one higher than the Level a running state reports, so a warp's Value2 of 3 shows up as Level
 * 2.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class LevelTests
    {
        const int T = 16;
        static TestEngine E { get { return TestGame.Engine; } }

        /// <summary>
        /// linear search of the level's warps by Value1, the portal id; it returns null when the
        /// level has no such portal, which the every-level test uses to choose an entry portal
        /// </summary>
        static EntityContainer Portal(gs_SideScrolling level, int id)
        {
            foreach (EntityContainer warp in level.m_world.m_levelWarps)
                if (warp.Value1 == id)
                    return warp;
            return null;
        }

        // a level without its enemies and cut-scene: these jobs are the player's own
        static gs_SideScrolling Enter(int level, int portal)
        {
            gs_SideScrolling entered = TestGame.StartLevel(level, portal);
            entered.m_world.m_enemies.Clear();
            entered.m_world.m_animScenes = null;
            return entered;
        }

        /// <summary>
        /// the hub's running state cast to a level, so reading it while the hub shows a menu or
        /// another state throws an InvalidCastException
        /// </summary>
        static gs_SideScrolling Current
        {
            get { return (gs_SideScrolling)E.Hub.m_gameState; }
        }

        [Fact]
        public void NewGameEntersLevelOneAtPortalOneWithTheHud()
        {
            Switcher hub = TestGame.Start("gs_InputName");
            E.Press(Keys.Return);
            // Return on the name screen starts the new game; the skip and the five steps must end
            // inside play, or Current throws
            TestGame.Skip(hub, 3100);
            TestGame.Step(hub, 5);
            gs_SideScrolling level = Current;
            // Level 0 is the first level, the same one StartLevel(1, ...) gives
            Assert.Equal(0, level.Level);
            Assert.Equal(Portal(level, 1).pos.x, level.Ninja.pos.x);
            Assert.True(level.Ninja.onGround);
            // a pixel near the top left that the HUD is expected to draw over, so it is not opaque
            // black
            Assert.NotEqual(Color.FromArgb(255, 0, 0, 0), TestGame.Render(hub).GetPixel(40, 4));
        }

        [Fact]
        public void PlayerWalksFacingItsWayJumpsKneelsAndWhipsWhileTheCameraFollows()
        {
            gs_SideScrolling level = Enter(1, 1);
            AvatarSimon p = level.Ninja;
            int x = p.pos.x, y = p.pos.y;
            E.Hold(Keys.Right, 12);
            // twelve frames of Right carry the player more than four tiles (64 pixels), and the
            // camera offset going below zero shows the world scrolled left to follow
            Assert.True(p.pos.x > x + 4 * T);
            Assert.True(p.facingRight);
            Assert.True(level.m_world.m_offsetX < 0);
            E.Hold(Keys.Left, 2);
            Assert.False(p.facingRight);
            // four steps after Up the player is more than two tiles above the start; thirty more
            // bring it back to the same height and on the ground
            E.Press(Keys.Up);
            TestGame.Step(E.Hub, 4);
            Assert.True(p.pos.y < y - 2 * T);
            TestGame.Step(E.Hub, 30);
            Assert.Equal(y, p.pos.y);
            Assert.True(p.onGround);
            E.Hold(Keys.Down, 3);
            // Return while kneeling still starts an attack
            E.Press(Keys.Return);
            Assert.True(p.Attacking);
        }

        [Fact]
        public void StairsAreClimbedUpToTheLandingAndDownAgain()
        {
            gs_SideScrolling level = Enter(1, 1);
            AvatarSimon p = level.Ninja;
            E.Hold(Keys.Right, 12);
            int floorY = p.pos.y;
            // climbing ends with the feet (y + dy) at 7 tiles, 112 pixels, the landing height, and
            // no longer on the stairs
            E.HoldTimed(Keys.Up, 12);
            Assert.Equal(7 * T, p.pos.y + p.pos.dy);
            Assert.False(p.m_onStairs);
            E.Hold(Keys.Left, 1);
            // going down, plus ten more steps, brings the player back to the floor height read
            // before the climb
            E.HoldTimed(Keys.Down, 14);
            TestGame.Step(E.Hub, 10);
            Assert.Equal(floorY, p.pos.y);
            Assert.False(p.m_onStairs);
        }

        [Fact]
        public void AWhippedCandleDropsAPowerUpThatIsPickedUp()
        {
            gs_SideScrolling level = Enter(1, 1);
            SideScrollingWorld world = level.m_world;
            // every container counts here, so the whip at the entry point is expected to break
            // exactly one candle, give points and drop one power-up
            int candles = world.m_containers.Count;
            long points = E.Hub.m_savedGame.ps.points;
            E.Press(Keys.Return);
            TestGame.Play(E.Hub, 20);
            Assert.Equal(candles - 1, world.m_containers.Count);
            Assert.True(E.Hub.m_savedGame.ps.points > points);
            Assert.Single(world.m_powerUps);
            EntityContainer drop = (EntityContainer)world.m_powerUps[0];
            // thirty steps let the drop fall and land; walking right then picks it up and empties
            // the list
            TestGame.Step(E.Hub, 30);
            Assert.True(drop.onGround);
            E.Hold(Keys.Right, 8);
            Assert.Empty(world.m_powerUps);
        }

        [Fact]
        public void ADoorNeedsUpAndLeadsToTheNextLevelAtItsPortal()
        {
            gs_SideScrolling level = Enter(1, 1);
            EntityContainer door = Portal(level, 2);
            Assert.True(door.Door);
            level.Ninja.setPos(door.pos.x, door.pos.y);
            // ten steps on the door leave the same state running: without Up the door does nothing
            TestGame.Step(E.Hub, 10);
            Assert.Same(level, Current);
            E.Press(Keys.Up);
            // two skips and two steps carry the change of level; the new level reports door.Value2
            // - 1 and the player stands at the x of the portal named by Value3
            TestGame.Skip(E.Hub, 1600);
            TestGame.Skip(E.Hub, 1600);
            TestGame.Step(E.Hub, 2);
            Assert.Equal(door.Value2 - 1, Current.Level);
            Assert.Equal(Portal(Current, door.Value3).pos.x, Current.Ninja.pos.x);
        }

        [Fact]
        public void EveryLevelLoadsAndEveryWarpLeadsToAPortalThatExists()
        {
            for (int k = 1; k <= 31; k++)
            {
                // StartLevel here is only a probe for whether portal 1 exists; when it does not,
                // the level is entered at portal 2
                gs_SideScrolling level = Enter(k, Portal(TestGame.StartLevel(k, 1), 1) != null ? 1 : 2);
                foreach (EntityContainer warp in level.m_world.m_levelWarps)
                {
                    // warps with Value2 of zero or below lead nowhere and are skipped; 9999 is
                    // read as the next level, so on level 5 it names level 6
                    if (warp.Value2 <= 0)
                        continue;
                    int dest = warp.Value2 == 9999 ? k + 1 : warp.Value2;
                    // each destination is started in turn, so the test runs one StartLevel per
                    // warp
                    Assert.NotNull(Portal(TestGame.StartLevel(dest, warp.Value3), warp.Value3));
                }
            }
        }

        [Fact]
        public void BreakingTheSpecialCandleRemovesTheWall()
        {
            gs_SideScrolling level = Enter(3, 1);
            SideScrollingWorld world = level.m_world;
            // the last container with Value1 2 is the one taken; level 3 must have one, or key
            // stays null and the setPos below throws
            EntityContainer key = null;
            foreach (EntityContainer c in world.m_containers)
                if (c.Value1 == 2)
                    key = c;
            // one tile wide at column 33, rows 8 to 11: x 528, y 128, 16 by 64 pixels
            AEERect wall = new AEERect(33 * T, 8 * T, T, 4 * T);
            Assert.True(world.QueryStaticCollision(wall, SideScrollingWorld.TILE_SOLID));
            // three tiles left of the candle and facing it; ten frames settle the player before
            // the whip
            level.Ninja.setPos(key.pos.x - 3 * T, 8 * T);
            level.Ninja.facingRight = true;
            TestGame.Play(E.Hub, 10);
            E.Press(Keys.Return);
            TestGame.Play(E.Hub, 20);
            Assert.False(world.QueryStaticCollision(wall, SideScrollingWorld.TILE_SOLID));
        }

        [Fact]
        public void FallingBelowTheLevelKills()
        {
            gs_SideScrolling level = Enter(2, 1);
            AvatarSimon p = level.Ninja;
            // one tile below the bottom edge: with a Height of 9 that is y 160
            p.setPos(p.pos.x, level.m_world.Height * T + T);
            TestGame.Step(E.Hub, 3);
            Assert.True(p.Dead);
        }

        [Fact]
        public void EnteringALevelSavesAndLoadResumesThere()
        {
            gs_SideScrolling level = Enter(4, 1);
            level.Ninja.m_inventory[3] = 5;
            level.Ninja.setPos(10 * T, level.Ninja.pos.y);
            TestGame.Step(E.Hub, 3);
            EntityContainer exit = Portal(level, 2);
            level.Ninja.setPos(exit.pos.x, exit.pos.y);
            // no Up is pressed here, unlike the door test: this exit is expected to warp on
            // contact
            TestGame.Step(E.Hub, 3);
            TestGame.Skip(E.Hub, 1600);
            TestGame.Skip(E.Hub, 1600);
            TestGame.Step(E.Hub, 2);
            int saved = Current.Level;
            // the running Level is one less than the warp's Value2, while the save on disk keeps
            // Value2 itself
            Assert.Equal(exit.Value2 - 1, saved);
            SaveGame onDisk = new SaveGame();
            onDisk.unserialize();
            Assert.Equal(exit.Value2, onDisk.warpLevel);
            Assert.Equal(exit.Value3, onDisk.warpPortal);

            // a fresh hub on the main menu, where Return is expected to load that save, bringing
            // back both the level and the inventory count of 5
            Switcher hub = TestGame.Restart("gs_Menu");
            E.Press(Keys.Return);
            Assert.Equal(saved, Current.Level);
            Assert.Equal(5, Current.Ninja.m_inventory[3]);
        }
    }
}
