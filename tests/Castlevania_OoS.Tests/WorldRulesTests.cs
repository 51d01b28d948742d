/*
 * Tests SideScrollingWorld's collision rules on a small room built by the test rather than a real
 * level. Room parses Map and an object list into a new world, and Run calls ResolveStaticCollision
 * once per frame on a Probe, whose counters show when the world raised its hit-ground and hit-wall
 * events. In Map '#' is solid, '=' a platform, '/' a stair and '^' a landing, as the parser test
 * checks; tiles are T = 16 pixels, so the floor row 8 starts at y 128.
 */
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class WorldRulesTests
    {
        const int T = 16;

        // records the world's events, as the actors receive them
        class Probe : SideScrollingWorldObj
        {
            public int hitGround, hitWall;
            /// <summary>
            /// stays true until the first ground hit, then holds whatever onGround was as that
            /// event fired
            /// </summary>
            public bool groundedAtFirstHit = true;

            /// <summary>
            /// two tiles wide and four tall by default, 32 by 64 pixels
            /// </summary>
            public Probe(int x, int y, int w = 2 * T, int h = 4 * T)
            {
                AEERect.SETAEERECT(pos, x, y, w, h);
            }

            public override void eventHitGround()
            {
                // only the first hit sets groundedAtFirstHit; later hits just add to the count
                if (hitGround++ == 0)
                    groundedAtFirstHit = onGround;
            }

            public override void eventHitWall()
            {
                hitWall++;
            }
        }

        // a room of the test's own: a wall at the right, a platform, a staircase rising right to a landing
        const string Map = "12 9\n" +
            "############\n" +
            "#..........#\n" +
            "#..........#\n" +
            "#...===....#\n" +
            "#.........^#\n" +
            "#......../.#\n" +
            "#......./..#\n" +
            "#....../...#\n" +
            "############\n";

        static SideScrollingWorld Room(string objects)
        {
            // a level is started so the new world has a gs_SideScrolling to belong to; the tiles
            // then come from Map instead
            gs_SideScrolling level = TestGame.StartLevel(1, 1);
            SideScrollingWorld world = new SideScrollingWorld(DashResourceProvider.getScreenArea(), T, level);
            world.parseTiles(Map, 0);
            world.parseObjects(objects, 0);
            return world;
        }

        static void Run(SideScrollingWorld world, Probe p, int frames)
        {
            for (int i = 0; i < frames; i++)
                world.ResolveStaticCollision(p, false);
        }

        [Fact]
        public void TheParserReadsTilesAndObjects()
        {
            // a tile's index is x + y * Width: 4 + 3 * 12 is the first '=' on row 3, 9 + 5 * 12
            // the '/' on row 5, 10 + 4 * 12 the '^' on row 4
            SideScrollingWorld world = Room("# a comment\nwarp 7 1 4 2 4 3 2 1\ncandle 2 3 39 2 5\nboss 1 3 1 2 6\nscene 3 4 2 2 5\n");
            Assert.Equal(12, world.Width);
            Assert.Equal(9, world.Height);
            Assert.Equal(SideScrollingWorld.TILE_SOLID, world.m_tiles[0].collisionFlag);
            Assert.Equal(SideScrollingWorld.TILE_PLATFORM, world.m_tiles[4 + 3 * 12].collisionFlag);
            Assert.Equal(SideScrollingWorld.TILE_STAIR, world.m_tiles[9 + 5 * 12].collisionFlag);
            Assert.Equal(SideScrollingWorld.TILE_LANDING, world.m_tiles[10 + 4 * 12].collisionFlag);
            EntityContainer warp = (EntityContainer)world.m_levelWarps[0];
            // the warp line must give 7, 3 and 2 as its values, a y of 4 tiles and a door, while
            // the line starting with '#' is skipped
            Assert.Equal(new[] { 7, 3, 2 }, new[] { warp.Value1, warp.Value2, warp.Value3 });
            Assert.True(warp.Door);
            Assert.Equal(4 * T, warp.pos.y);
            EntityContainer candle = (EntityContainer)world.m_containers[0];
            Assert.Equal(new[] { 2, 5, 2 * T }, new[] { candle.Value1, candle.Value2, candle.pos.x });
            Assert.Equal(1, world.m_bossBattle.Value1);
            Assert.Equal(3, world.m_animScenes.id);
            Assert.Equal(6 * T, world.m_bossBattle.pos.dy);
        }

        [Fact]
        public void GravityLandsAnObjectOnTheFloorAndWalkingOffALedgeDropsIt()
        {
            SideScrollingWorld world = Room("");
            Probe p = new Probe(3 * T, T);
            // from y 16 a probe 64 tall falls until its bottom meets the floor at 128; the first
            // hit-ground event fires before onGround is set
            Run(world, p, 40);
            Assert.Equal(8 * T, p.pos.y + p.pos.dy);
            Assert.Equal(0, p.velY);
            Assert.True(p.onGround);
            Assert.True(p.hitGround > 0);
            Assert.False(p.groundedAtFirstHit);

            Probe onPlatform = new Probe(4 * T, T, T, T);
            Run(world, onPlatform, 20);
            // the one-tile probe lands on the platform top at y 48; six frames at 8 take it from x
            // 64 to 112, past the platform's last column 6, and it drops
            Assert.Equal(3 * T, onPlatform.pos.y + onPlatform.pos.dy);
            onPlatform.velX = T / 2;
            Run(world, onPlatform, 6);
            Assert.False(onPlatform.onGround);
        }

        [Fact]
        public void AWallStopsAnObjectAndLeavesItsSpeed()
        {
            SideScrollingWorld world = Room("");
            Probe p = new Probe(3 * T, 4 * T);
            p.velX = -T / 2;
            // ten frames at -8 would reach x -64, but the left wall ends at 16; the wall stops the
            // probe there and leaves velX at -8
            Run(world, p, 10);
            Assert.Equal(T, p.pos.x);
            Assert.True(p.hitWall > 0);
            Assert.Equal(-T / 2, p.velX);
        }

        [Fact]
        public void PlatformsHoldOnlyFromAboveAndCeilingsStopARise()
        {
            SideScrollingWorld world = Room("");
            Probe p = new Probe(4 * T, 7 * T, T, T);
            p.ignoreGravity = true;
            p.velY = -T / 2;
            // rising 8 a frame from y 112 passes up through the platform to y 32, since a platform
            // holds only from above; gravity then lands it on top
            Run(world, p, 10);
            Assert.Equal(2 * T, p.pos.y);
            p.ignoreGravity = false;
            p.velY = 0;
            Run(world, p, 20);
            Assert.Equal(3 * T, p.pos.y + p.pos.dy);
            Assert.True(p.onGround);

            Probe riser = new Probe(9 * T, 3 * T, T, T);
            riser.ignoreGravity = true;
            riser.velY = -T / 2;
            // from y 48 the riser would reach -32, but the ceiling row ends at 16; it stops there
            // and velY is zeroed, unlike velX at a wall
            Run(world, riser, 10);
            Assert.Equal(T, riser.pos.y);
            Assert.Equal(0, riser.velY);
        }

        [Fact]
        public void IgnoringTheWorldOnlyMoves()
        {
            SideScrollingWorld world = Room("");
            Probe p = new Probe(3 * T, 4 * T);
            p.ignoreGravity = true;
            p.velX = -T;
            // with true the tiles are skipped: three frames at -16 from x 48 reach 0, inside the
            // wall column
            world.ResolveStaticCollision(p, true);
            world.ResolveStaticCollision(p, true);
            world.ResolveStaticCollision(p, true);
            Assert.Equal(0, p.pos.x);
        }

        [Fact]
        public void TheFootOfAStaircaseOffersThePlayerToClimbItUpRight()
        {
            SideScrollingWorld world = Room("");
            // the hub's own avatar is run in this room; from (96, 64) it falls to the floor beside
            // the '/' on row 7, column 7, so the climb up and right is offered with the stair foot
            // at x 112
            AvatarSimon p = TestGame.Engine.Hub.gameAvatar;
            p.setPos(6 * T, 4 * T);
            p.facingRight = true;
            for (int i = 0; i < 20; i++)
                world.ResolveStaticCollision(p, false);
            Assert.True(p.m_canUseStairs);
            Assert.Equal(SideScrollingWorld.STAIRS_UP_RIGHT, p.m_stairEventDir);
            Assert.Equal(7 * T, p.m_stairBottom.x);
        }
    }
}
