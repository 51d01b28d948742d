/*
 * Checks the front-end screens by driving the hub with key presses and taps. It then reads which
 * gs_MultiState screen is active, what the saved preferences hold, or how the rendered frame
 * changes. Most tests start the hub at a named screen through TestGame.Start or TestGame.Go and
 * press keys in the order a player would. Menu entries are reached by counting Left and Right
 * presses from the entry the menu opens on, so the counts depend on which entries progression
 * unlocks. Render tests compare whole bitmaps with TestGame.SameImage, so they show only whether a
 * key changed the picture, not what it drew.
 */
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class FrontEndTests
    {
        static TestEngine E { get { return TestGame.Engine; } }

        [Fact]
        public void StartGoesFromTheLogoThroughPrologueAndTitleToTheMenu()
        {
            Switcher hub = TestGame.Start();
            Assert.IsType<gs_FTI>(hub.m_gameState);
            // Start must leave a save file and a prefs file on disk before any screen is shown.
            Assert.True(File.Exists(TestGame.SavePath));
            Assert.True(File.Exists(TestGame.PrefsPath));
            TestGame.Step(hub, 2);
            Assert.Equal(gs_MultiState.GSMS_Intro, TestGame.Screen(hub));
            // A real 3.1 s sleep, not a timer skip, lets the intro's time pass; two steps then
            // show the prologue.
            Thread.Sleep(3100);
            TestGame.Step(hub, 2);
            Assert.Equal(gs_MultiState.GSMS_Prologue, TestGame.Screen(hub));
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Splash, TestGame.Screen(hub));
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Menu, TestGame.Screen(hub));
        }

        // a new window size is taken at once, not after a long wait
        [Fact]
        public void ASizeChangeReturnsAtOnce()
        {
            // The size change runs on a background thread, so a hang fails the 5 s join instead of
            // blocking the run, and a stuck thread does not keep the process alive.
            Thread t = new Thread(() => E.sizeChanged(176, 220));
            t.IsBackground = true;
            t.Start();
            Assert.True(t.Join(5000));
        }

        [Fact]
        public void MenuCyclesItsOptionsAndSkipsLoadAndHardModeWhenLocked()
        {
            Switcher hub = TestGame.Start("gs_Menu");
            // With load and hard mode locked, one Right from the opening entry is options and two
            // Lefts wrap round to high scores.
            E.Press(Keys.Right);
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Options, TestGame.Screen(hub));

            TestGame.Go(hub, "gs_Menu");
            E.Press(Keys.Left);
            E.Press(Keys.Left);
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Highscores, TestGame.Screen(hub));
        }

        [Fact]
        public void MenuOffersLoadAndHardModeOnceProgressionAllows()
        {
            Switcher hub = TestGame.Start();
            // At progression 2 Return on the opening entry goes straight into a level, and two
            // Rights reach the hard-mode new game, shown by tmpMode 1.
            hub.m_savedPrefs.progression = 2;
            TestGame.Go(hub, "gs_Menu");
            E.Press(Keys.Return);
            Assert.Equal("gs_SideScrolling", hub.m_gameState.GetType().Name);

            TestGame.Go(hub, "gs_Menu");
            E.Press(Keys.Right);
            E.Press(Keys.Right);
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_NewGame, TestGame.Screen(hub));
            Assert.Equal(1, hub.tmpMode);
        }

        [Fact]
        public void ExitAsksFirstAndYesEndsTheProgram()
        {
            Switcher hub = TestGame.Start("gs_Menu");
            E.Press(Keys.F2);
            Assert.Equal(gs_MultiState.GSMS_QuitConfirm, TestGame.Screen(hub));
            // Left then Return answers no, leaving the menu shown and closeApplication false.
            E.Press(Keys.Left);
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Menu, TestGame.Screen(hub));
            Assert.False(DashEngine.closeApplication);

            TestGame.Go(hub, "gs_Intro");
            // From the intro, F2 must set closeApplication with no confirmation screen in between.
            E.Press(Keys.F2);
            Assert.True(DashEngine.closeApplication);
        }

        [Fact]
        public void OptionsCycleTheSoundAndKeepItAfterARestart()
        {
            Switcher hub = TestGame.Start("gs_Options");
            Assert.True((bool)hub.getAsset("dushEngineSuxx0rz"));
            // The sound mode cycles modulo 3: from m, Right gives m + 1; Right, Right, Left then
            // give (m + 2) % 3, e.g. from 0 the values run 1, 2, 0, 2.
            int mode = DashResourceProvider.getSoundOn();
            E.Press(Keys.Right);
            Assert.Equal((mode + 1) % 3, hub.m_savedPrefs.prefSoundOn);
            E.Press(Keys.Right);
            E.Press(Keys.Right);
            E.Press(Keys.Left);
            Assert.Equal((mode + 2) % 3, hub.m_savedPrefs.prefSoundOn);
            E.Press(Keys.F2);
            Assert.Equal(gs_MultiState.GSMS_Menu, TestGame.Screen(hub));

            // The live sound mode is put back to the old value before restarting, so the last
            // asserts show the restart loads the saved value and applies it.
            DashResourceProvider.setSound(mode);
            hub = TestGame.Restart();
            Assert.Equal((mode + 2) % 3, hub.m_savedPrefs.prefSoundOn);
            Assert.Equal((mode + 2) % 3, DashResourceProvider.getSoundOn());
        }

        [Theory]
        [InlineData("gs_Help")]
        [InlineData("gs_About")]
        [InlineData("gs_Credits")]
        public void TextScreensScrollAndGoBack(string screen)
        {
            Switcher hub = TestGame.Start(screen);
            // Two Downs must change the frame and two Ups bring back the exact first frame; F2
            // then returns to the menu.
            Bitmap top = TestGame.Render(hub);
            E.Press(Keys.Down);
            E.Press(Keys.Down);
            Assert.False(TestGame.SameImage(top, TestGame.Render(hub)));
            E.Press(Keys.Up);
            E.Press(Keys.Up);
            Assert.True(TestGame.SameImage(top, TestGame.Render(hub)));
            E.Press(Keys.F2);
            Assert.Equal(gs_MultiState.GSMS_Menu, TestGame.Screen(hub));
        }

        // what the screens draw with: an image at anchor NONE stays at its point, a font made from a system font
        // draws and measures, a recoloured glyph takes the font's colour, the faster string draw gives the clip back
        [Fact]
        public void ImagesAndFontsDrawWhereAndAsAsked()
        {
            TestGame.Start();
            Bitmap screen = new Bitmap(GraphicsEngine.SCREEN_WIDTH, GraphicsEngine.SCREEN_HEIGHT);
            Bitmap red = new Bitmap(4, 4);
            using (Graphics g = Graphics.FromImage(red))
                g.Clear(Color.Red);
            using (Graphics g = Graphics.FromImage(screen))
            {
                GraphicsEngine ge = new GraphicsEngine();
                ge.SetGraphics(g);
                // A 4 x 4 red bitmap drawn at (50, 60) with anchor NONE covers 50 to 53 and 60 to
                // 63, so pixel (51, 61) must be red.
                ge.drawRegion(red, 0, 0, 4, 4, GraphicsEngine.TRANS_NONE, 50, 60, GraphicsEngine.NONE);
                Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(51, 61).ToArgb());

                DashFont system = new DashFont(new Font(FontFamily.GenericSansSerif, 10));
                Assert.True(system.getHeight() > 0);
                system.drawString(ge, "WWW", 10, 100, GraphicsEngine.LEFT | GraphicsEngine.TOP);
                bool drawn = false;
                // Any pixel with red above 128 in the 50 x 20 box right of and below (10, 100)
                // counts as drawn text.
                for (int x = 10; x < 60; x++)
                    for (int y = 100; y < 120; y++)
                        drawn |= screen.GetPixel(x, y).R > 128;
                Assert.True(drawn);

                DashFont large = DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE);
                // The clip width is read before drawString_faster and must be the same after.
                int clipW = ge.getClipWidth();
                large.drawString_faster(ge, "AB", 0, 0);
                Assert.Equal(clipW, ge.getClipWidth());

                Image glyphs = FS.getImageRaw(SPDefines_Fields.FNT_LARGE);
                // 0xFF0000 is red as RGB; pixel (3, 0) of the recoloured glyph image must come out
                // red.
                large.setColor(0xFF0000);
                Bitmap red_glyphs = (Bitmap)large.changeFontColor(glyphs, glyphs.Width, glyphs.Height);
                Assert.Equal(Color.Red.ToArgb(), red_glyphs.GetPixel(3, 0).ToArgb());
            }
        }

        [Fact]
        public void HighScoresSwitchBetweenEasyAndHard()
        {
            Switcher hub = TestGame.Start();
            hub.m_savedPrefs.highScores[5].score = 777;
            TestGame.Go(hub, "gs_Highscores");
            Bitmap easy = TestGame.Render(hub);
            // Right must change the frame and Left must bring back the exact easy frame.
            E.Press(Keys.Right);
            Bitmap hard = TestGame.Render(hub);
            Assert.False(TestGame.SameImage(easy, hard));
            E.Press(Keys.Left);
            Assert.True(TestGame.SameImage(easy, TestGame.Render(hub)));
        }

        [Fact]
        public void NewGameTakesInitialsThenAsksForTheLevel()
        {
            Switcher hub = TestGame.Start("gs_Menu");
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_InputName, TestGame.Screen(hub));
            // Up, Right, Right, Left, then Return must leave the initials "BA" and start a level.
            E.Press(Keys.Up);
            E.Press(Keys.Right);
            E.Press(Keys.Right);
            E.Press(Keys.Left);
            E.Press(Keys.Return);
            Assert.Equal("BA", hub.m_savedGame.initials);
            Assert.Equal("gs_SideScrolling", hub.m_gameState.GetType().Name);
        }

        [Fact]
        public void BackOnAShortInitialsBoxReturnsToTheMenu()
        {
            Switcher hub = TestGame.Start("gs_InputName");
            // Opened directly on the initials screen with nothing typed, F2 goes back to the menu.
            E.Press(Keys.F2);
            Assert.Equal(gs_MultiState.GSMS_Menu, TestGame.Screen(hub));
        }

        [Fact]
        public void NewGameOverASaveAsksToOverwrite()
        {
            Switcher hub = TestGame.Start();
            // At progression 1 the new-game entry is one Right from the start. Right then Return
            // on the overwrite question answers no and returns to the menu, while Return twice
            // confirms and opens the initials screen.
            hub.m_savedPrefs.progression = 1;
            TestGame.Go(hub, "gs_Menu");
            E.Press(Keys.Right);
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_NewGame, TestGame.Screen(hub));
            E.Press(Keys.Right);
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Menu, TestGame.Screen(hub));
            E.Press(Keys.Right);
            E.Press(Keys.Return);
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_InputName, TestGame.Screen(hub));
        }

        [Fact]
        public void TapsOnTheMenuArrowsAndEntryActLikeKeys()
        {
            Switcher hub = TestGame.Start("gs_Menu");
            // Rendering first lets the stylus boxes be read; tapping boxes 1 and 2 must end where
            // Right then Return would, in options.
            TestGame.Render(hub);
            Point right = TestGame.StylusBox(1);
            Point entry = TestGame.StylusBox(2);
            E.Tap(right.X, right.Y);
            E.Tap(entry.X, entry.Y);
            Assert.Equal(gs_MultiState.GSMS_Options, TestGame.Screen(hub));
        }
    }
}
