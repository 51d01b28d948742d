/*
 * Checks enemy, combat, loot and projectile behaviour in a small hand-built room instead of a real
 * level map. Arena starts level 1, empties its enemies, containers, warps and scenes, and loads
 * Room's tiles and the given object lines in their place. It then places the player and steps
 * twice before the test acts. Tests advance time through Play, which moves game timer 1 back 20 ms
 * per update, or through TestGame.Step and Skip. They then read positions, health, stats and
 * particles directly. Tests that change the save's mode or doNotDrop flags restore them in finally
 * blocks so the change does not outlast the test.
 */
using System.Text;
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class EnemyTests
    {
        /// <summary>
        /// Tile size in pixels; positions are tile counts times T, e.g. column 6 plus 4 px is 6 *
        /// 16 + 4 = 100.
        /// </summary>
        const int T = 16;

        static TestEngine E { get { return TestGame.Engine; } }
        static Switcher Hub { get { return TestGame.Engine.Hub; } }

        // a plain room 30 x 14 tiles, floor top at row 12, with a 3-tile pillar at column pillar (none if 0)
        static string Room(int pillar)
        {
            // The header gives the width and height in tiles, matching the 14 rows of 30
            // characters built below.
            StringBuilder sb = new StringBuilder("30 14\n");
            for (int y = 0; y < 14; y++)
            {
                // Rows 0, 12 and 13 are solid, the others open with a wall at columns 0 and 29, so
                // the room is closed and the floor top is at y = 12 * 16 = 192.
                char[] row = (y == 0 || y >= 12 ? new string('#', 30) : "#" + new string('.', 28) + "#").ToCharArray();
                // The pillar fills rows 9 to 11, three tiles standing on the floor; pillar 0 would
                // land on the left wall anyway, so 0 means none.
                if (pillar > 0 && y >= 9 && y < 12)
                    row[pillar] = '#';
                sb.Append(row).Append('\n');
            }
            return sb.ToString();
        }

        // a level of the test's own: a new game's level 1 whose map and objects are replaced by the room and these
        // object lines (LEVEL_FORMAT.md), the player standing at tile column px and facing right
        static gs_SideScrolling Arena(int px, int pillar, params string[] objects)
        {
            gs_SideScrolling level = TestGame.StartLevel(1, 1);
            SideScrollingWorld w = level.m_world;
            // The old level's objects are dropped before parsing so only the test's lines exist,
            // and m_enemies[0] is the first enemy line.
            w.m_enemies.Clear();
            w.m_containers.Clear();
            w.m_levelWarps.Clear();
            w.m_animScenes = null;
            w.parseTiles(Room(pillar), 0);
            w.parseObjects(string.Join("\n", objects), 0);
            level.Ninja.setPos(px * T, 8 * T);
            level.Ninja.facingRight = true;
            // Two steps let the new room and objects take effect before the test acts.
            TestGame.Step(Hub, 2);
            return level;
        }

        static Enemy First(gs_SideScrolling level)
        {
            // Throws when the object lines made no enemy.
            return (Enemy)level.m_world.m_enemies[0];
        }

        // frames of game time: 20 ms each
        static void Play(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // Each frame moves timer 1's base back by 20, so 70 frames stand for 1.4 s of game
                // time.
                DashResourceProvider.m_timers[1] -= 20;
                Hub.Update();
            }
        }

        static bool HasParticle(gs_SideScrolling level, string text)
        {
            // Particles of type 0 are skipped; a match needs exactly this text.
            foreach (ParticleObj p in level.ParticleSystem.m_particles)
                if (p.type != 0 && p.text == text)
                    return true;
            return false;
        }

        // a damage number (a text particle) between world x0 and x1, close above y
        static bool HasNumberAt(gs_SideScrolling level, int x0, int x1, int y)
        {
            foreach (ParticleObj p in level.ParticleSystem.m_particles)
                if (p.type != 0 && p.text != null && p.x >= x0 && p.x <= x1 && p.y <= y && p.y > y - T)
                    return true;
            return false;
        }

        // --- the jobs, as the program runs them -----------------------------------------------------------------

        [Fact]
        public void WalkerTurnsAtAWall()
        {
            // The pillar at column 10 is the wall; after six steps the zombie must face and move
            // left with its right edge at or left of 10 * 16 = 160.
            gs_SideScrolling level = Arena(2, 10, "enemy 0 8 8 9 1 1 -1 0");
            Enemy zombie = First(level);
            TestGame.Step(Hub, 6);
            Assert.False(zombie.facingRight);
            Assert.True(zombie.velX < 0);
            Assert.True(zombie.pos.x + zombie.pos.dx <= 10 * T);
        }

        [Fact]
        public void TouchingAnEnemyHurtsAndKnocksThePlayerBack()
        {
            gs_SideScrolling level = Arena(4, 0, "enemy 0 8 12 9 0 1 -1 0");
            Enemy zombie = First(level);
            // Column 5 is one tile right of the player at column 4, so the two touch on the next
            // step.
            zombie.pos.x = 5 * T;
            int hp = level.Ninja.Health;
            TestGame.Step(Hub, 1);
            Assert.True(level.Ninja.Health < hp);
            // The checks expect torso animation 6 and a leftward push, away from the zombie on the
            // right.
            Assert.Equal(6, level.Ninja.m_torsoAnim);
            Assert.True(level.Ninja.velX < 0);
            // half a second hurt, then a second that no hit harms
            Play(70);
            Assert.True(level.Ninja.Invulnerable);
            Play(15);
            Assert.False(level.Ninja.Invulnerable);
        }

        [Fact]
        public void WhipKillsAnEnemyForPointsXpAndItsLoot()
        {
            // a zombie with 1 HP left just in front of the player; loot table 3 = item 27 for sure
            gs_SideScrolling level = Arena(4, 0, "enemy 0 8 12 9 1 1 -1 3");
            Enemy zombie = First(level);
            // 100 px puts the zombie in the whip's reach of the player at 64 px facing right.
            zombie.pos.x = 6 * T + 4;
            zombie.Health = 1;
            playerStats ps = Hub.m_savedGame.ps;
            long points = ps.points;
            E.Press(Keys.Return);
            Play(15);
            Assert.True(zombie.DeathAnimation || zombie.isDead());
            // The kill must add exactly 150 points and leave currXP at 8.
            Assert.Equal(points + 150, ps.points);
            Assert.Equal(8, ps.currXP);
            // The loot shows up as the first power-up container, with Value1 27.
            Assert.Equal(27, ((EntityContainer)level.m_world.m_powerUps[0]).Value1);
            // the number rises from the zombie's centre where it was hit (a dying walker keeps walking)
            Assert.True(HasNumberAt(level, 6 * T + 4 + 12, zombie.pos.x + 12, zombie.pos.y + 24));
        }

        [Fact]
        public void EnoughXpRaisesTheLevel()
        {
            gs_SideScrolling level = Arena(4, 0, "enemy 0 8 12 9 1 1 -1 3");
            First(level).pos.x = 6 * T + 4;
            First(level).Health = 1;
            playerStats ps = Hub.m_savedGame.ps;
            // 45 XP plus this kill's 8 must reach level 1, and health set to 1 shows the level-up
            // refills it.
            ps.currXP = 45;
            ps.currHP = 1;
            int strength = ps.strength;
            E.Press(Keys.Return);
            Play(15);
            Assert.Equal(1, ps.level);
            Assert.True(ps.strength > strength);
            Assert.Equal(ps.maxHP, ps.currHP);
            Assert.Equal(ps.maxMP, ps.currMP);
            Assert.True(HasParticle(level, "LEVEL UP!"));
        }

        [Fact]
        public void PickedUpSubWeaponIsThrownWithNineAndHurtsEnemies()
        {
            // a throwing axe (item 26) lies at the player's feet, a zombie stands 4 tiles ahead
            gs_SideScrolling level = Arena(4, 0, "enemy 0 8 9 9 0 1 -1 0");
            // The axe is added as a power-up at column 5, row 10; one step must move it into the
            // player's m_offhand.
            EntityContainer axe = new EntityContainer(EntityContainer.KIND_POWERUP, 26, SPDefines_Fields.IMG_ENT_POWERUPS);
            axe.pos.x = 5 * T;
            axe.pos.y = 10 * T;
            level.m_world.m_powerUps.Add(axe);
            TestGame.Step(Hub, 1);
            Assert.Equal(26, level.Ninja.m_offhand);
            int mp = level.Ninja.Mana;
            Enemy zombie = First(level);
            int health = zombie.Health;
            // The newest projectile in the list is the throw; it must come from the player with
            // pattern 3 and cost mana.
            E.Press(Keys.D9);
            Projectile p = (Projectile)level.m_world.m_projectiles[level.m_world.m_projectiles.Count - 1];
            Assert.True(p.fromPlayer());
            Assert.Equal(3, p.m_pattern);
            Assert.True(level.Ninja.Mana < mp);
            // Up to 30 steps for the axe to reach the zombie; the loop stops at the first health
            // drop.
            for (int i = 0; i < 30 && zombie.Health == health; i++)
                TestGame.Step(Hub, 1);
            Assert.True(zombie.Health < health);
        }

        [Fact]
        public void DownThenForwardUsesTheOffHand()
        {
            // No objects, so the one projectile added after Down held then Right comes from the
            // off-hand item 26.
            gs_SideScrolling level = Arena(4, 0);
            level.Ninja.m_offhand = 26;
            int count = level.m_world.m_projectiles.Count;
            E.Hold(Keys.Down, 2);
            E.Press(Keys.Right);
            Assert.Equal(count + 1, level.m_world.m_projectiles.Count);
        }

        [Fact]
        public void EnemiesLandOnTheFloorAndWaitOffScreen()
        {
            // a zombie dropped from row 2 next to the player, another 20 tiles away
            gs_SideScrolling level = Arena(2, 0, "enemy 0 8 6 2 1 1 -1 0", "enemy 0 8 26 9 0 1 -1 0");
            Enemy near = First(level);
            Enemy far = (Enemy)level.m_world.m_enemies[1];
            // After 14 steps the near zombie's bottom must rest on the floor top at 192, while the
            // far one is still at 416, 144.
            TestGame.Step(Hub, 14);
            Assert.Equal(12 * T, near.pos.y + near.pos.dy);
            Assert.Equal(26 * T, far.pos.x);
            Assert.Equal(9 * T, far.pos.y);
        }

        // --- the rules the jobs rest on -------------------------------------------------------------------------

        [Fact]
        public void HangingBatWaitsUntilThePlayerIsWithinSevenTiles()
        {
            // The player at column 1 is 9 tiles from the bat at column 10; moving the player to
            // column 5 brings it within 5 tiles, so the bat leaves its spawn state and patrols
            // left toward the player.
            gs_SideScrolling level = Arena(1, 0, "enemy 19 13 10 2 0 1 -1 0");
            Enemy bat = First(level);
            TestGame.Skip(Hub, 150);
            TestGame.Skip(Hub, 150);
            Assert.Equal(Enemy.ENA_SPAWN, bat.m_AnimState);
            Assert.Equal(10 * T, bat.pos.x);
            level.Ninja.setPos(5 * T, 8 * T);
            TestGame.Skip(Hub, 150);
            Assert.Equal(Enemy.ENA_PATROL, bat.m_AnimState);
            Assert.True(bat.velX < 0);
        }

        [Theory]
        [InlineData(11)]   // the fleaman jumps at the player
        [InlineData(13)]   // the giant ghost homes in
        public void ChasersHeadForThePlayer(int type)
        {
            gs_SideScrolling level = Arena(12, 0);
            // Built directly, not from object lines, and set on the ground so its first Update may
            // jump or rise at once; facing right and velY below 0 mean it heads up toward the
            // player at column 12.
            Enemy e = new Enemy(10, 7 * T, 11 * T, false, true, level.Ninja, level, type, -1, 0);
            e.onGround = true;
            e.Update();
            Assert.True(e.facingRight);
            Assert.True(e.velX >= 0 && e.velY < 0);
        }

        [Fact]
        public void FlierKeepsItsDistance()
        {
            gs_SideScrolling level = Arena(2, 0, "enemy 15 11 5 6 0 1 3 0");
            Enemy harpy = First(level);
            harpy.m_Timer = DashResourceProvider.getTime(1);   // no stop to throw for 1.5 s
            int x = harpy.pos.x, farthest = x;
            // Over 12 single frames the harpy's largest x must exceed its start at least once.
            for (int i = 0; i < 12; i++)
            {
                Play(1);
                farthest = System.Math.Max(farthest, harpy.pos.x);
            }
            Assert.True(farthest > x);
        }

        [Theory]
        [InlineData(0, 0, 85, 94, 50, 8)]       // 10 % armour, +-5 %
        [InlineData(9, 0, 0, 0, 20, 55)]        // giant armour blocks while patrolling
        [InlineData(27, 0, 23, 26, 145, 75)]    // 75 % armour
        [InlineData(0, 1, 85, 94, 100, 12)]     // hard mode: twice the health, half as much damage again
        public void DamageWithArmourAndHardMode(int type, int mode, int min, int max, int health, int damage)
        {
            gs_SideScrolling level = Arena(2, 0);
            // The mode is set before the Enemy is built, since its health and damage are checked
            // straight after construction.
            Hub.m_savedGame.mode = (sbyte)mode;
            try
            {
                Enemy e = new Enemy(5, 20 * T, 9 * T, false, true, level.Ninja, level, type, -1, 0);
                Assert.Equal(health, e.Health);
                Assert.Equal(damage, e.Damage);
                e.hit(100);
                Assert.InRange(health - e.Health, min, max);
            }
            finally
            {
                Hub.m_savedGame.mode = 0;
            }
        }

        [Theory]
        [InlineData(3, 27)]
        [InlineData(7, 3)]
        [InlineData(8, 1)]
        public void SureLootTablesDropTheirItem(int table, int item)
        {
            gs_SideScrolling level = Arena(2, 0);
            // getDrop is called directly; these tables have one sure item, so no random draw needs
            // controlling.
            Assert.Equal(item, level.getDrop(table));
        }

        [Fact]
        public void SureDropAlreadyHeldBecomesLargeMpUp()
        {
            gs_SideScrolling level = Arena(2, 0);
            // Marking item 27 as not to drop makes table 3 give item 38 instead.
            Hub.m_savedGame.doNotDrop[27] = true;
            try
            {
                Assert.Equal(38, level.getDrop(3));
            }
            finally
            {
                Hub.m_savedGame.doNotDrop[27] = false;
            }
        }

        [Fact]
        public void NoLevelUpBeyondTheTopAndDyingThereKeepsTheGame()
        {
            gs_SideScrolling level = Arena(2, 0);
            playerStats ps = Hub.m_savedGame.ps;
            // Level 9 with 20000 XP: two steps must bring no level-up past 9.
            ps.level = 9;
            ps.currXP = 20000;
            TestGame.Step(Hub, 2);
            Assert.Equal(9, ps.level);
            level.Ninja.hit(99999);
            Assert.True(level.Ninja.Dead);
            // After the lethal hit the XP must still be at least m_toLevel[8] rather than being
            // lost.
            Assert.True(ps.currXP >= level.Ninja.m_toLevel[8]);
        }

        [Fact]
        public void WatcherKilledBeforeItsFirstUpdateDies()
        {
            gs_SideScrolling level = Arena(2, 0);
            // No Update runs before the hit, yet health 1 and a hit of 50 must still start the
            // death animation.
            Enemy watcher = new Enemy(7, 20 * T, 3 * T, false, true, level.Ninja, level, 8, -1, 0);
            watcher.Health = 1;
            watcher.hit(50);
            Assert.True(watcher.DeathAnimation);
        }

        [Fact]
        public void BoneArcsUpThenDown()
        {
            gs_SideScrolling level = Arena(2, 0, "enemy 1 8 8 9 0 1 2 0");
            Enemy zombie = First(level);
            // Called by hand, so the bone is the newest projectile.
            zombie.throwProjectile();
            Projectile bone = (Projectile)level.m_world.m_projectiles[level.m_world.m_projectiles.Count - 1];
            int y0 = bone.pos.y;
            TestGame.Step(Hub, 1);
            // Its y drops (moves up) after one step and velY turns positive, falling, within 8
            // more.
            Assert.True(bone.pos.y < y0);
            TestGame.Step(Hub, 8);
            Assert.True(bone.velY > 0);
        }

        [Fact]
        public void WhipBreaksAnArrow()
        {
            gs_SideScrolling level = Arena(4, 0, "enemy 22 14 12 9 0 1 6 0");
            Enemy archer = First(level);
            archer.throwProjectile();
            Projectile arrow = (Projectile)level.m_world.m_projectiles[level.m_world.m_projectiles.Count - 1];
            // The archer dies right after its throw so only the arrow is left; it is stopped at
            // column 7, in the whip's reach of the player at column 4.
            archer.setDead();
            // held in the whip's reach
            arrow.velX = 0;
            arrow.setPos(7 * T, 9 * T);
            Assert.True(arrow.Breakable);
            E.Press(Keys.Return);
            Play(15);
            Assert.True(arrow.Done);
        }

        [Theory]
        [InlineData(false)]   // flies out of the room until its time is up, then goes
        [InlineData(true)]    // stops at the wall
        public void ProjectilesEndByTimeAndStopAtWalls(bool world)
        {
            gs_SideScrolling level = Arena(20, 0);
            // A projectile at column 26 moving right; the world argument decides whether tiles
            // stop it.
            Projectile p = new Projectile(26 * T, 9 * T, 100, true, T / 2, 0, true, true, true, 500, false, 0,
                SPDefines_Fields.IMG_MAGIC_FIREBALL, 0, world, 5, level, 0, false);
            level.addProjectile(p);
            TestGame.Step(Hub, 20);
            if (world)
                Assert.Equal(29 * T, p.pos.x + p.pos.dx);
            else
                Assert.True(p.pos.x > 30 * T);
            // 600 ms plus one step must remove it from the world's list in both cases.
            TestGame.Skip(Hub, 600);
            TestGame.Step(Hub, 1);
            Assert.DoesNotContain(p, level.m_world.m_projectiles.ToArray());
        }
    }
}
