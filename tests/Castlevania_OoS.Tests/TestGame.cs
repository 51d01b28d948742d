using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Castlevania_OoS.Tests
{
    // the program as DashEngine joins it: keys go through its key handlers, states through its Switcher
    public class TestEngine : DashEngine
    {
        public Switcher Hub
        {
            // A null m_gameState casts to null, which Restart checks for; any other state type
            // throws here.
            get { return (Switcher)m_gameState; }
        }

        public void Press(Keys key)
        {
            // Down and up both land before the single Update, so the key is never held across a
            // frame.
            OnKeyDown(new KeyEventArgs(key));
            OnKeyUp(new KeyEventArgs(key));
            Hub.Update();
        }

        public void EndLoop()
        {
            finished = true;
        }

        // holds a key down for some frames, then lets it go
        public void Hold(Keys key, int frames)
        {
            OnKeyDown(new KeyEventArgs(key));
            TestGame.Step(Hub, frames);
            OnKeyUp(new KeyEventArgs(key));
            // This last Update is the frame that sees the release.
            Hub.Update();
        }

        // holds a key down for some frames of game time (100 ms each: the player steps stairs by time)
        public void HoldTimed(Keys key, int frames)
        {
            OnKeyDown(new KeyEventArgs(key));
            for (int i = 0; i < frames; i++)
                TestGame.Skip(Hub, 100);
            OnKeyUp(new KeyEventArgs(key));
            Hub.Update();
        }

        public void Tap(int x, int y)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            Hub.Update();
        }
    }

    public static class TestGame
    {
        /// <summary>
        /// One engine serves every test, and its state is static and shared, so this assembly turns
        /// test parallelization off.
        /// </summary>
        public static readonly TestEngine Engine = MakeEngine();
        public static readonly string SavePath = GraphicsEngine.APP_PATH + "/savedata.txt";
        public static readonly string PrefsPath = GraphicsEngine.APP_PATH + "/saveprefs.txt";

        // the tests step the game themselves: the engine's own loop is ended before the window handle
        // (which gs_SideScrolling's Invoke needs) is made
        static TestEngine MakeEngine()
        {
            TestEngine engine = new TestEngine();
            engine.EndLoop();
            Thread.Sleep(300);
            // Reading Handle makes WinForms create the window handle; the value itself is never
            // used.
            IntPtr handle = engine.Handle;
            return engine;
        }

        // the program's start with no save files; returns the hub at the state asked for
        public static Switcher Start(string state = null)
        {
            // File.Delete does not throw when the file is already absent.
            File.Delete(SavePath);
            File.Delete(PrefsPath);
            return Restart(state);
        }

        // the program's start with the save files left as they are
        public static Switcher Restart(string state = null)
        {
            if (Engine.Hub != null)
                Engine.Hub.Destroy();
            Engine.RequestStateChange("Switcher");
            Switcher hub = Engine.Hub;
            if (state != null)
                Go(hub, state);
            return hub;
        }

        public static void Go(Switcher hub, string state)
        {
            hub.RequestStateChange(state);
            hub.Update();
        }

        // runs the job in this sound mode (DashResourceProvider.SOUND_*), then puts the mode back
        public static void WithSound(int mode, Action job)
        {
            int sound = DashResourceProvider.getSoundOn();
            DashResourceProvider.setSound(mode);
            try
            {
                job();
            }
            finally
            {
                DashResourceProvider.setSound(sound);
            }
        }

        // a fresh game entered at this level (counted from 1) and portal, its fade-in and the player's landing over
        public static gs_SideScrolling StartLevel(int level, int portal)
        {
            Switcher hub = Start();
            hub.m_savedGame.warpLevel = level;
            hub.m_savedGame.warpPortal = portal;
            Go(hub, "level");
            // 3100 ms, then 5 undrawn frames, then 1000 ms: 4100 ms of timer 1 in all.
            Skip(hub, 3100);
            Step(hub, 5);
            Skip(hub, 1000);
            return (gs_SideScrolling)hub.m_gameState;
        }

        // lets this many milliseconds of game time (timer 1) pass at once, then draws and steps a frame
        // (the camera fade moves on when it is drawn)
        public static void Skip(Switcher hub, int ms)
        {
            DashResourceProvider.m_timers[1] -= ms;
            Render(hub);
            hub.Update();
        }

        // frames at the game's pace (about 30 a second of game time)
        public static void Play(Switcher hub, int frames)
        {
            // 30 frames of 33 ms make 990 ms.
            for (int i = 0; i < frames; i++)
                Skip(hub, 33);
        }

        /// <summary>
        /// Timer 1 is not moved and nothing is drawn, so the camera fade does not advance.
        /// </summary>
        public static void Step(Switcher hub, int frames)
        {
            for (int i = 0; i < frames; i++)
                hub.Update();
        }

        // the level's own state over play (a cut-scene, or the pause menu and its screens); null in play
        public static AppState Sub(gs_SideScrolling level)
        {
            // If the field is renamed, GetField returns null and GetValue throws a
            // NullReferenceException.
            return (AppState)typeof(gs_SideScrolling).GetField("m_gameState",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(level);
        }

        public static int Screen(Switcher hub)
        {
            gs_MultiState s = hub.m_gameState as gs_MultiState;
            // -1 when there is no state or it is not a gs_MultiState.
            return s == null ? -1 : s.m_whichState;
        }

        public static Bitmap Render(Switcher hub)
        {
            Bitmap bmp = new Bitmap(GraphicsEngine.SCREEN_WIDTH, GraphicsEngine.SCREEN_HEIGHT);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                GraphicsEngine ge = new GraphicsEngine();
                ge.SetGraphics(g);
                // The new bitmap starts transparent; filling it black first keeps undrawn areas
                // comparable between renders.
                ge.setColor(Color.Black);
                ge.fillRect(0, 0, bmp.Width, bmp.Height);
                hub.Render(ge);
            }
            return bmp;
        }

        /// <summary>
        /// b must be at least as large as a, or GetPixel throws.
        /// </summary>
        public static bool SameImage(Bitmap a, Bitmap b)
        {
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return false;
            return true;
        }

        // the centre of the stylus box with this index, as the last Render registered it
        public static Point StylusBox(int index)
        {
            // Scans every second pixel in row order; the point returned lies 2 px right of and
            // below the first hit.
            for (int y = 0; y < GraphicsEngine.SCREEN_HEIGHT; y += 2)
                for (int x = 0; x < GraphicsEngine.SCREEN_WIDTH; x += 2)
                    if (DashStylus.IsOnMenu(x, y) == index)
                        return new Point(x + 2, y + 2);
            throw new InvalidOperationException("no stylus box " + index);
        }
    }
}
