/*
 * Hosts the game in a Windows Forms window and drives it from a background loop. The constructor
 * loads the resource provider, sound effects and drawing wrapper, then Go starts Run on a worker
 * thread and installs the Switcher state. Each frame Run updates the state and then, on the UI
 * thread, invalidates and updates the form, so DashEngine_Paint renders that state into a fresh
 * bitmap. Keypad, letter-key and touch input is translated to the KEY_ indices and forwarded to
 * the state. Activation changes pause or resume the game through the static systemPause flag,
 * which both threads read.
 */
using Castlevania_OoS;
using System;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Castlevania_OoS
{
    /// <summary>
    /// Acts as the form, the state host and the loop runner; most of its fields are static, shared
    /// by the UI thread and the Run thread.
    /// </summary>
    public class DashEngine : System.Windows.Forms.Form, AppStateHandler, IThreadRunnable
    {
        /// <summary>
        /// Cleared when a paint starts and set when it completes; Run checks it before each Update,
        /// so the game waits for the previous frame to reach the screen.
        /// </summary>
        public static bool paintActionDone = false;

        public static bool IsGameActionOn = false;

        public static GraphicsEngine ge = new GraphicsEngine();

        // Variables Declaration
        static internal int nGarbageCollectioncounter = 0;
        /// <summary>
        /// Counts rounds of memory release in Run; once it passes 10 a full GC.Collect runs and it
        /// drops back to 0.
        /// </summary>
        public static int nGCCollectCall = 0;
        /// <summary>
        /// Set by DashEngine_Deactivate when it pauses the game; nothing in this class clears it.
        /// </summary>
        public static bool SystemInterrupted = false;
        public static bool FromResume = false;

        public static int ACTimeout = 0;
        public static int BatteryTimeout = 0;

        /// <summary>
        /// True only when the OS version is 5.2; it picks SoundManagerV6 over SoundManager for
        /// every sound call in this class.
        /// </summary>
        public static bool DeviceisV6 = false;
        
        /// <summary>
        /// Raised together by DashEngine_Resize after the screen size is reread; nothing in this
        /// class clears them.
        /// </summary>
        public static bool ReSizeFlag = false;
        public static bool ReSizeMenuFlag = false;

        /// <summary>
        /// When true, keyPressed passes KEY_SOFTRIGHT through unchanged instead of remapping it.
        /// </summary>
        public static bool m_disableRightSoftKey = false;


        /// <summary>
        /// Per-key slots indexed by the KEY_ values, created on the first resetKeys call; a pressed
        /// count above 0 marks a key as down.
        /// </summary>
        protected static int[] keyPressedBuffer = null;
        protected static bool[] keyReleasedBuffer = null;
        

        //***********************KEYS**************************
        public const int KEY_INVALID = -69;
        /// <summary>
        /// Abstract key indices 0 to 19; each value is also that key's position in keyMap and its
        /// slot in the key buffers.
        /// </summary>
        public const int KEY_UP = 0;
        public const int KEY_DOWN = 1;
        public const int KEY_LEFT = 2;
        public const int KEY_RIGHT = 3;
        public const int KEY_SELECT = 4;
        public const int KEY_SOFTLEFT = 5;
        public const int KEY_SOFTRIGHT = 6;
        public const int KEY_CLR = 7;
        public const int KEY_1 = 8;
        public const int KEY_2 = 9;
        public const int KEY_3 = 10;
        public const int KEY_4 = 11;
        public const int KEY_5 = 12;
        public const int KEY_6 = 13;
        public const int KEY_7 = 14;
        public const int KEY_8 = 15;
        public const int KEY_9 = 16;
        public const int KEY_0 = 17;
        public const int KEY_STAR = 18;
        public const int KEY_POUND = 19;
        /// <summary>
        /// Aliases let the same indices be named by role: directions, OK, soft keys and the
        /// number-pad directions.
        /// </summary>
        public const int SK_UP = KEY_UP, SK_DOWN = KEY_DOWN, SK_LEFT = KEY_LEFT, SK_RIGHT = KEY_RIGHT, SK_OK = KEY_SELECT;
        public const int SK_SOFT1 = KEY_SOFTLEFT, SK_SOFT2 = KEY_SOFTRIGHT, SK_CLEAR = KEY_CLR;
        public const int OK_2 = KEY_2, OK_4 = KEY_4, OK_ENTER = KEY_5, OK_6 = KEY_6, OK_8 = KEY_8;
        //*****************************************************

        //***********************VARIABLES*********************

        public const int KEYBUFFERMAX = 20;

        /// <summary>
        /// Raw key code for each abstract key, indexed by the KEY_ values; entries 0 to 7 start as
        /// negative placeholders, and initKeyLookup overwrites the four directions, and FIRE when
        /// it isn't the 5 key, with getKeyCode results.
        /// </summary>
        protected static int[] keyMap = 
        {
            -1, -2, -3, -4, -5, -6, -7, -8,
            (int)Keys.D1,(int)Keys.D2,(int)Keys.D3,
            (int)Keys.D4,(int)Keys.D5,(int)Keys.D6,
            (int)Keys.D7,(int)Keys.D8,(int)Keys.D9,
            (int)Keys.D0,(int)'*',(int)'#',
        };

        /// <summary>
        /// Size and bias of keyLookup, both recomputed by initKeyLookup; with the lowest code -8
        /// and the highest Keys.D9 (57) the length is 57 - (-8) + 1 = 66 and the offset is 8, the
        /// starting values.
        /// </summary>
        static int LOOKUPLENGTH = 66,
                   LOOKUPOFFSET = 8;
        
        /// <summary>
        /// Reverse table from raw key code plus LOOKUPOFFSET to the KEY_ index; null until the
        /// first lookupKey call.
        /// </summary>
        static int[] keyLookup = null;
        //*****************************************************

        // Anchor flags used when drawing the soft key labels
        private const int ANCHOR_HCENTER = 1;
        /// <summary>
        /// One horizontal and one vertical flag are combined with a bitwise or when passed to
        /// drawString.
        /// </summary>
        private const int ANCHOR_LEFT = 4;
        private const int ANCHOR_RIGHT = 8;
        private const int ANCHOR_BOTTOM = 32;

        //***********************FLAGS*************************
        public static bool systemPause = false;
        /// <summary>
        /// Makes hideNotify return early; Run clears it every frame, so it only covers
        /// interruptions before the end of the current frame.
        /// </summary>
        public static bool ignoreInterrupt = false;
        //****************************************************

        //***********************OBJECTS**********************

        public static DashEngine me = null;
        public static string GAMEVERSION = "1.5.14";
        public static string GAMENAME = "CASTLEVANIA ORDER OF SHADOWS";

        /// <summary>
        /// Shared provider created by the constructor; it stays null if loading it throws
        /// IOException.
        /// </summary>
        protected internal static DashResourceProvider m_pProvider = null;

        /// <summary>
        /// When false the soft key bar shows LOADING... instead of the labels, and keyPressed
        /// leaves KEY_SOFTRIGHT unchanged.
        /// </summary>
        public static bool m_softKeysEnabled = true;

        //***************************************************
        public static bool closeApplication = false;
        public static string DEEPLINK_URL = "";
        /// <summary>
        /// Drawing wrapper bound to the form; DashEngine_Paint points it at each frame's back
        /// buffer before drawing.
        /// </summary>
        public  static GraphicsEngine gGraphics = null;
        public static Image img = null;
        public static string DebugDisplay = string.Empty;
        //************************ALPHA_KEYS*****************
        public static bool alphaKey8 = false;
        public static bool alphaKey2 = false;
        public static bool alphaKeyLeft = false;
        public static bool alphaKeyRight = false;
        public static bool alphaKeyEnter = false;
        public static bool alphaKey7 = false;
        public static bool alphaKey9 = false;
        public static bool alphaKey1 = false;
        public static bool alphaKey3 = false;
        //***********************************************
        public static bool isConnecting = false;


        internal Image bufferedImage;


        internal Graphics graphics;
        public  static int arfsetY1;
        public static int arfsetY2;
        public static int arfsetY3;

        private bool started;
        protected bool finished;
        private Thread myThread;
        /// <summary>
        /// Current game state; update, render, key, mouse and pause calls all go to it, and most of
        /// them skip it while it is null.
        /// </summary>
        protected AppState m_gameState;
        /// <summary>
        /// Font for the soft key bar, chosen in Go; while it is null the bar isn't drawn and
        /// UsableHeight is the full screen.
        /// </summary>
        protected DashFont softkeyFont;
        public static DashEngine staticThis;


        /// <summary>
        /// P/Invoke declarations into coredll, the Windows CE core library.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);
        [DllImport("coredll.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);
        [DllImport("coredll.dll", EntryPoint = "WaitForSingleObject", CharSet = CharSet.Unicode, SetLastError = true)]
        extern static uint NT_WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

public static Graphics GraphicScreen = null;
/// <summary>
/// Holds the back buffer's Graphics only while DashEngine_Paint is drawing; outside a paint it is
/// null.
/// </summary>
public static Graphics graphicScreen;

/// <summary>
/// Returns the static provider, so every instance sees the same one.
/// </summary>
public virtual DashResourceProvider Provider
{
    get { return m_pProvider; }
}
    /// <summary>
    /// Soft key labels, copied from DashResourceProvider at the start of every overlaySoftKeys
    /// call.
    /// </summary>
    string softLeft=null, softRight=null;


//****************allow KeyEvent***********
public static bool allowKeyEvent;
public DashEngine dashEngine;


        public DashEngine()
        {
            if (System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor == 2)
            {
                DeviceisV6 = true;
            }
            else
            {
                DeviceisV6 = false;
            }
            // The delegates must exist before Go starts Run, which marshals them to the UI thread
            // with Invoke on every frame.
            ud = new updateDelegate(Update);
            id = new invalidateDelegate(Invalidate);
            m_pProvider = null;

            // me is set early because initKeyLookup reads key codes through it.
            me = this;

            if (m_pProvider == null)
            {
                try
                {
                    // An IOException here leaves the provider null and construction carries on.
                    m_pProvider = new DashResourceProvider(this, "/metainfo.bin");
                }
                catch (System.IO.IOException) { }
            }


            staticThis = this;
            
            // InitializeComponent sets the 176 by 220 client size and the event handlers, so the
            // back buffer below takes the client size it leaves.
            InitializeComponent();
            if (DeviceisV6)
                SoundManagerV6.InitSFXSounds();             
            else
                SoundManager.InitSFXSounds();

            allowKeyEvent = true;

            backBuffer = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);

            // gGraphics must be ready before Go, because the first paint after the loop starts
            // draws through it.
            gGraphics = new GraphicsEngine(this);
            // Go starts the game thread and installs the first state; Run waits 100 ms before its
            // first frame.
            Go();
        }
        public int getWidth()
        {
            return GraphicsEngine.SCREEN_WIDTH;
        }


        /// <summary>
        /// Maps the number-pad keys to directions: KEY_2 to KEY_UP, KEY_4 to KEY_LEFT, KEY_6 to
        /// KEY_RIGHT and KEY_8 to KEY_DOWN; any other index comes back unchanged, so KEY_5 (12)
        /// stays 12.
        /// </summary>
        public static int getCanvasGameAction(int key)
        {
            try
            {
                if (key == KEY_2)
                {
                    return KEY_UP;
                }
                else if (key == KEY_4)
                {
                    return KEY_LEFT;
                }
                else if (key == KEY_6)
                {
                    return KEY_RIGHT;
                }
                else if (key == KEY_8)
                {
                    return KEY_DOWN;
                }
                return key;
            }
            catch (Exception) { }

            return 0;

        }

        /// <summary>
        /// Screen height left above the soft key bar.
        /// </summary>
        public int UsableHeight
        {
            get
            {
                if (softkeyFont == null)
                {
                    return GraphicsEngine.SCREEN_HEIGHT;
                }
                // The bar takes the font height plus 2 pixels: a 12 pixel font on a 220 pixel
                // screen leaves 206.
                return GraphicsEngine.SCREEN_HEIGHT - softkeyFont.getHeight() - 2;
            }

        }
        static void Main()
        {

            try
            {
                // Run blocks until the form closes; the game thread ends it with Application.Exit
                // once its loop stops.
                Application.Run(new DashEngine());


                Thread.Sleep(3000);

            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }

        /// <summary>
        /// Fixes a 176 by 220 client area, maximizes the window and wires the form events handled
        /// below.
        /// </summary>
        private void InitializeComponent()
        {
            ClientSize = new System.Drawing.Size(176, 220);
            Text = "DashEngine";
            this.WindowState = FormWindowState.Maximized;
            Deactivate += new System.EventHandler(DashEngine_Deactivate);
            Paint += new System.Windows.Forms.PaintEventHandler(DashEngine_Paint);
            Closed += new System.EventHandler(DashEngine_Closed);
            Resize += new System.EventHandler(DashEngine_Resize);
            Activated += new System.EventHandler(DashEngine_Activated);
            Validated += new System.EventHandler(DashEngine_Validated);
            KeyPress += new System.Windows.Forms.KeyPressEventHandler(DashEngine_KeyPress);
            KeyDown += new System.Windows.Forms.KeyEventHandler(DashEngine_KeyDown);
            Load += new System.EventHandler(DashEngine_Load);

        }

        void DashEngine_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {

        }



        /// <summary>
        /// Letter keys first set an alpha flag standing for a number key: Q, W, E give 1, 2, 3; R,
        /// T, Y give 4, 5, 6; U, I, O give 7, 8, 9. The flags are or-ed into the digit checks below
        /// and cleared in OnKeyUp.
        /// </summary>
        void DashEngine_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Q:
                    alphaKey1 = true;
                    break;
                case Keys.W:
                    alphaKey2 = true;
                    break;
                case Keys.R:
                    alphaKeyLeft = true;
                    break;
                case Keys.Y:
                    alphaKeyRight = true;
                    break;
                case Keys.I:
                    alphaKey8 = true;
                    break;
                case Keys.T:
                    alphaKeyEnter = true;
                    break;
                case Keys.U:
                    alphaKey7 = true;
                    break;
                case Keys.O:
                    alphaKey9 = true;
                    break;
                case Keys.E:
                    alphaKey3 = true;
                    break;




                case Keys.P:
                    break;
                case Keys.S:
                    break;
                case Keys.V:
                    break;
                case Keys.X:

                    break;
                default:
                    break;
            }if (allowKeyEvent)
                {
                    // Only the first KeyDown before the next release is dispatched, so a held key
                    // doesn't auto-repeat into the game; OnKeyUp and keyReleased set the flag
                    // again.
                    allowKeyEvent = false;
            if (e.KeyCode == Keys.F1)
            {
                keyPressed(KEY_SOFTLEFT);
            }
            if (e.KeyCode == Keys.F2)
            {
                keyPressed(KEY_SOFTRIGHT);
            }
            if (e.KeyCode == Keys.Up)
            {
                keyPressed(KEY_UP);
            }
            if (e.KeyCode == Keys.Down)
            {
                keyPressed(KEY_DOWN);
            }
            if (e.KeyCode == Keys.Left)
            {
                keyPressed(KEY_LEFT);
            }
            if (e.KeyCode == Keys.Right)
            {
                keyPressed(KEY_RIGHT);
            }
            // F23, Return and Select all produce KEY_SELECT.
            if (e.KeyCode == Keys.F23)
            {
                keyPressed(KEY_SELECT);
            }
            else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Select)
            {
                keyPressed(KEY_SELECT);
            }
            // A letter key that set its alpha flag takes this path too, so T dispatches KEY_5 just
            // as the 5 key does.
            if (e.KeyCode == Keys.D1 || alphaKey1)
            {
                keyPressed(KEY_1);
            }
            if (e.KeyCode == Keys.D2 || alphaKey2)
            {
                keyPressed(KEY_2);
            }
            if (e.KeyCode == Keys.D3 || alphaKey3)
            {
                keyPressed(KEY_3);
            }
            if (e.KeyCode == Keys.D4 || alphaKeyLeft)
            {
                keyPressed(KEY_4);
            }
            if (e.KeyCode == Keys.D5 || alphaKeyEnter)
            {
                keyPressed(KEY_5);
            }
            if (e.KeyCode == Keys.D6 || alphaKeyRight)
            {
                keyPressed(KEY_6);
            }
            if (e.KeyCode == Keys.D7 || alphaKey7)
            {
                keyPressed(KEY_7);
            }
            if (e.KeyCode == Keys.D8 || alphaKey8)
            {
                keyPressed(KEY_8);
            }
            if (e.KeyCode == Keys.D9 || alphaKey9)
            {
                keyPressed(KEY_9);
            }
            // F8 and F9 stand in for the star and pound keys.
            if (e.KeyCode == Keys.F8)
            {
                keyPressed(KEY_STAR);
            }
            if (e.KeyCode == Keys.D0)
            {
                keyPressed(KEY_0);
            }
            if (e.KeyCode == Keys.F9)
            {
                keyPressed(KEY_POUND);
            }
        }
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //dont do anything to stop gdi flickering
        }

        /// <summary>
        /// Dispatches releases with the same key table as DashEngine_KeyDown and re-arms
        /// allowKeyEvent for the next press.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            allowKeyEvent = true;
            if (e.KeyCode == Keys.F1)
            {
                keyReleased(KEY_SOFTLEFT);
            }
            if (e.KeyCode == Keys.F2)
            {
                keyReleased(KEY_SOFTRIGHT);
            }
            if (e.KeyCode == Keys.Up)
            {
                keyReleased(KEY_UP);
            }
            if (e.KeyCode == Keys.Down)
            {
                keyReleased(KEY_DOWN);
            }
            if (e.KeyCode == Keys.Left)
            {
                keyReleased(KEY_LEFT);
            }
            if (e.KeyCode == Keys.Right)
            {
                keyReleased(KEY_RIGHT);
            }
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Select)
            {
                keyReleased(KEY_SELECT);
            }
            if (e.KeyCode == Keys.D1 || alphaKey1)
            {
                keyReleased(KEY_1);
            }
            if (e.KeyCode == Keys.D2 || alphaKey2)
            {
                keyReleased(KEY_2);
            }
            if (e.KeyCode == Keys.D3 || alphaKey3)
            {
                keyReleased(KEY_3);
            }
            if (e.KeyCode == Keys.D4 || alphaKeyLeft)
            {
                keyReleased(KEY_4);
            }
            if (e.KeyCode == Keys.D5 || alphaKeyEnter)
            {
                keyReleased(KEY_5);
            }
            if (e.KeyCode == Keys.D6 || alphaKeyRight)
            {
                keyReleased(KEY_6);
            }
            if (e.KeyCode == Keys.D7 || alphaKey7)
            {
                keyReleased(KEY_7);
            }
            if (e.KeyCode == Keys.D8 || alphaKey8)
            {
                keyReleased(KEY_8);
            }
            if (e.KeyCode == Keys.D9 || alphaKey9)
            {
                keyReleased(KEY_9);
            }
            if (e.KeyCode == Keys.F8)
            {
                keyReleased(KEY_STAR);
            }
            if (e.KeyCode == Keys.D0)
            {
                keyReleased(KEY_0);
            }
            if (e.KeyCode == Keys.F9)
            {
                keyReleased(KEY_POUND);
            }

            // The alpha flags are cleared only after the checks above, so a released letter key
            // still reports its digit's release.
            alphaKey8 = false;
            alphaKey2 = false;
            alphaKeyLeft = false;
            alphaKeyRight = false;
            alphaKeyEnter = false;
            alphaKey7 = false;
            alphaKey9 = false;
            alphaKey1 = false;
            alphaKey3 = false;

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private Bitmap backBuffer;
        Graphics clientDC;
        bool isBackbuffer;

        /// <summary>
        /// Draws each frame off screen: a new bitmap the size of the game screen is cleared to
        /// black, the state renders into it, the soft key bar goes on top, and the result reaches
        /// the form in one DrawImage.
        /// </summary>
        private void DashEngine_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // Clearing the flag first holds Run's next Update until this frame is on screen.
                paintActionDone = false;
                backBuffer = new Bitmap(GraphicsEngine.SCREEN_WIDTH, GraphicsEngine.SCREEN_HEIGHT);
                using (graphicScreen = Graphics.FromImage(backBuffer))
                {
                    if (gGraphics != null)
                    {
                        // The wrapper is pointed at this frame's bitmap before any drawing call.
                        gGraphics.SetGraphics(graphicScreen);
                        gGraphics.setColor(Color.Black);
                        gGraphics.fillRect(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
                        if (m_gameState != null)
                            m_gameState.Render(gGraphics);
                        // Soft keys are drawn last so they stay on top of the game image.
                        overlaySoftKeys(gGraphics);
                    }
                }
                e.Graphics.DrawImage(backBuffer, 0, 0);
                // The bitmap is rebuilt on every paint, so it is released here rather than kept.
                backBuffer.Dispose();
                backBuffer = null;
                graphicScreen = null;
                paintActionDone = true;
            }
            catch (Exception) { }
        }

        public delegate void invalidateDelegate();
        public delegate void updateDelegate();
        public invalidateDelegate id;
        public updateDelegate ud;

        public int getHeight()
        {
            return GraphicsEngine.SCREEN_HEIGHT;
        }

        /// <summary>
        /// Starts Run, picks the soft key font from the screen width (176 or less takes the small
        /// font, 177 and up the large one) and installs the Switcher state; Run skips updates until
        /// a state is set.
        /// </summary>
        public void Go()
        {
            ThreadStart ts1 = new ThreadStart(Run);

            Thread number1Thread = new Thread(ts1);
            number1Thread.Start();
            
            if (DashResourceProvider.ScreenWidth < 177)
            {
                softkeyFont = DashResourceProvider.getFont(SPDefines_Fields.FNT_SMALL);
            }
            else
            {
                softkeyFont = DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE);
            }
            RequestStateChange("Switcher");

        }


        /// <summary>
        /// Asks the provider to recompute its screen area.
        /// </summary>
        protected internal virtual void sizeChanged(int w, int h)
        {
            DashResourceProvider.setScreenArea();
            
        }

        public static void forceRepaint()
        {
        }

        public void setSoftkeys()
        {
            softLeft = DashResourceProvider.LeftSoftKey;
            softRight = DashResourceProvider.RightSoftKey;
        }

        /// <summary>
        /// Paints a black bar of font height plus 2 along the bottom, then the left label at x 2
        /// and the right label at width minus 2, both anchored to the bottom edge at SCREEN_HEIGHT
        /// - 1. A null label is skipped; with soft keys disabled a centred LOADING... is drawn
        /// instead.
        /// </summary>
        protected internal virtual void overlaySoftKeys(GraphicsEngine g)
        {
            setSoftkeys();

            if (softkeyFont == null)
            {
                return;
            }

            g.setColor(Color.Black);
            g.fillRect(0, getHeight() - softkeyFont.Height - 2, getWidth(), softkeyFont.Height + 2);
            if (m_softKeysEnabled)
            {
                if (softLeft != null)
                {
                    softkeyFont.drawString(g, softLeft, 2, GraphicsEngine.SCREEN_HEIGHT - 1, ANCHOR_BOTTOM | ANCHOR_LEFT);
                }
                if (softRight != null)
                {
                    softkeyFont.drawString(g, softRight, getWidth() - 2, GraphicsEngine.SCREEN_HEIGHT - 1, ANCHOR_BOTTOM | ANCHOR_RIGHT);
                }
            }
            else
            {
                softkeyFont.drawString(g, "LOADING...", getWidth() / 2, GraphicsEngine.SCREEN_HEIGHT - 1, ANCHOR_BOTTOM | ANCHOR_HCENTER);
            }
        }
        /// <summary>
        /// Reads the backlight timeouts from the registry.
        /// </summary>
        public virtual void SettingChange()
        {
            string key = @"ControlPanel\BackLight";
            string valueName = "ACTimeout";
            string valueName2 = "BatteryTimeout";
            try
            {

                // A value missing from the key leaves its previous timeout in place, and any error
                // is swallowed, so both can stay 0.
                IntPtr HKey = Registry.GetRootKey(Registry.HKey.CURRENT_USER);
                Object val = Registry.GetValue(HKey, key, valueName);

                if (val != null)
                {
                    ACTimeout = Convert.ToInt32(val);
                }
                val = Registry.GetValue(HKey, key, valueName2);
                if (val != null)
                {
                    BatteryTimeout = Convert.ToInt32(val);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Game loop on the worker thread. The inner loop runs one frame about every 33 ms while
        /// the game isn't paused; while paused the outer loop only sleeps 33 ms and checks again.
        /// Setting finished or closeApplication ends both loops, after which sound stops, the
        /// effects are released and Application.Exit closes the form.
        /// </summary>
        public virtual void Run()
        {
            try
            {
                Thread.Sleep(100);
                while (!finished)
                {
                    while (!systemPause && !finished)
                    {
                        int frameStart = GraphicsEngine.CurrentTimeMillis();

                        // The state is updated only after the previous paint has finished, so a
                        // slow paint lowers the frame rate instead of piling up updates.
                        if (paintActionDone && m_gameState != null)
                        {
                            try
                            {
                                if (!systemPause)
                                {
                                    m_gameState.Update();
                                    // Invoke runs Invalidate and then Update on the UI thread and
                                    // blocks until each returns; Update forces the pending paint
                                    // at once, so the frame is drawn before the loop goes on.
                                    this.Invoke(id);
                                    this.Invoke(ud);
                                }
                            }
                            catch (Exception) { }
                        }

                        if (!systemPause)
                        {
                            try
                            {
                                // Lets the form process its pending messages once per frame.
                                System.Windows.Forms.Application.DoEvents();

                                nGarbageCollectioncounter++;

                                // Every 2000 frames the loop calls FS.freeMem up to 11 times,
                                // stopping early when it returns 0 or less, and counts the round.
                                if (nGarbageCollectioncounter >= 2000)
                                {
                                    int k = 0;
                                    while ((k) <= 10)
                                    {
                                        if ((FS.freeMem()) <= 0)
                                            break;
                                        k++;
                                    }
                                    nGarbageCollectioncounter = 0;
                                    nGCCollectCall += 1;
                                }
                                // After 11 rounds, that is 22000 frames or at least about 12
                                // minutes at 33 ms a frame, a full GC.Collect runs.
                                if (nGCCollectCall > 10)
                                {
                                    System.GC.Collect();
                                    nGCCollectCall = 0;
                                }
                            }
                            catch (Exception) { }
                        }
                        // Clearing ignoreInterrupt here is what limits its effect to the current
                        // frame.
                        if (ignoreInterrupt)
                        {
                            ignoreInterrupt = false;
                        }
                        if (closeApplication)
                            break;
                        // fixed pace: about 30 game frames a second
                        int frameLeft = 33 - (GraphicsEngine.CurrentTimeMillis() - frameStart);
                        // Sleeps out the rest of the 33 ms frame: a frame that took 20 ms sleeps
                        // 13 ms, and one that took 40 ms doesn't sleep.
                        if (frameLeft > 0)
                            Thread.Sleep(frameLeft);
                    }
                    if (closeApplication)
                        break;
                    Thread.Sleep(33);
                }
                // Shutdown order: sound is stopped and the effects released before
                // Application.Exit ends Main's message loop.
                DashResourceProvider.stopSound(true);
                if (DeviceisV6)
                    SoundManagerV6.ReleaseSFXResource();
                else
                    SoundManager.ReleaseSFXResource();
                
                    Application.Exit();
                Thread.Sleep(3000);

            }
            catch (Exception)
            {
                // An exception anywhere in the loop takes the same shutdown path, with errors from
                // the shutdown itself ignored.
                try
                {
                    DashResourceProvider.stopSound(true);
                    if (DeviceisV6)
                        SoundManagerV6.ReleaseSFXResource();
                    else
                        SoundManager.ReleaseSFXResource();
                    Application.Exit();
                }
                catch (Exception) { }
                Thread.Sleep(1000);

                Thread.Sleep(2000);
            }

        }

        /// Externally tells the Game to destroy itself
        public void RequestDestroy()
        {
            // Stops the active sound manager, then sets finished and closeApplication so Run
            // leaves both loops and performs the shutdown.
            try
            {
                if (DeviceisV6)
                    SoundManagerV6.Stop();
                else
                    SoundManager.StopandClose();
            }
            catch (Exception) { }
            finished = true;
            closeApplication = true;


        }
        public object getAsset(string asset_name)
        {
            return "";
   }

        /// <summary>
        /// Pauses once: a call while systemPause is already set does nothing. Keys are reset so no
        /// press stays held through the pause.
        /// </summary>
        protected internal virtual void hideNotify()
        {
            if (ignoreInterrupt)
                return;
            if (!systemPause)
            {
                    resetKeys();
                    DashResourceProvider.pauseAllTimers();
                    if (m_gameState != null)
                        m_gameState.Pause();

                systemPause = true;
            }
        }
        /// <summary>
        /// Resumes only if paused, but always clears systemPause.
        /// </summary>
        protected internal virtual void showNotify()
        {
            if (systemPause)
            {
                    resetKeys();
                    DashResourceProvider.resumeAllTimers();
                    if (m_gameState != null)
                        m_gameState.Resume();


            }
            systemPause = false;
        }
        //***********************KEY LOOKUP********************
        // Builds the lookup from raw key codes to the abstract key indices of keyMap.

      
        static void initKeyLookup()
        {
            // Built once; later calls keep the existing table. It needs me to be set, since key
            // codes are read through it.
            if (keyLookup != null)
                return;
            // getKeyCode returns its argument, so these entries become the GraphicsEngine values
            // themselves.
            keyMap[0] = me.getKeyCode(GraphicsEngine.UP);
            keyMap[1] = me.getKeyCode(GraphicsEngine.DOWN);
            keyMap[2] = me.getKeyCode(4);
            keyMap[3] = me.getKeyCode(8);
            if (me.getKeyCode(GraphicsEngine.FIRE) != GraphicsEngine.KEY_NUM5)
                keyMap[4] = me.getKeyCode(GraphicsEngine.FIRE);

            // The table spans the lowest to the highest code in keyMap, so any code maps by plain
            // indexing: with codes from -8 to 57 the length is 66 and the offset 8, and Keys.D1
            // (49) lands at slot 57, which reads back KEY_1 (8).
            int lowestKeyCode, highestKeyCode;
            lowestKeyCode = highestKeyCode = keyMap[0];

            for (int i = 1; i < keyMap.Length; i++)
            {
                lowestKeyCode = Math.Min(lowestKeyCode, keyMap[i]);
                highestKeyCode = Math.Max(highestKeyCode, keyMap[i]);
            }
            LOOKUPLENGTH = highestKeyCode - lowestKeyCode + 1;
            LOOKUPOFFSET = -lowestKeyCode;

            keyLookup = new int[LOOKUPLENGTH];

            for (int i = 0; i < keyLookup.Length; i++)
                keyLookup[i] = KEY_INVALID;
            // Every slot starts as KEY_INVALID; if two keys share a code, the later index in
            // keyMap wins.
            for (int i = 0; i < keyMap.Length; i++)
                keyLookup[keyMap[i] + LOOKUPOFFSET] = i;
        }
        /// <summary>
        /// Returns KEY_INVALID for codes outside the table or absent from keyMap, and builds the
        /// table on first use.
        /// </summary>
        static int lookupKey(int keycode)
        {
            if (keyLookup == null)
                initKeyLookup();
            if (((keycode + LOOKUPOFFSET) >= keyLookup.Length) || ((keycode + LOOKUPOFFSET) < 0))
                return DashEngine.KEY_INVALID;
            return keyLookup[keycode + LOOKUPOFFSET];

        }

        //***********************MOUSE********************
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A tap in the lower right area acts as the right soft key, and the touch is still
            // passed on to the state.
            if (PressRightSoftKey(e.X, e.Y))
            {
                keyPressed(KEY_SOFTRIGHT);

            }
            m_gameState.MouseDown(e.X, e.Y); // Just pass it forward

        }
        protected override void OnMouseUp(MouseEventArgs e)
        {

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            if (m_gameState != null)
                m_gameState.MouseMove(e.X, e.Y); // Just pass it forward

        }
        /// <summary>
        /// Covers the right half of the client area from ScreenHeight - 2 down: on a 176 by 220
        /// client with ScreenHeight 220 that is x 88 to 176 and y 218 to 220.
        /// </summary>
        public bool PressRightSoftKey(int x, int y)
        {
            return IsLiesIn(x, y, this.ClientSize.Width / 2, DashResourceProvider.ScreenHeight - 2, this.ClientSize.Width, this.ClientSize.Height);
        }

        // Standard lies-in-area function
        public bool IsLiesIn(int xCurr, int yCurr, int xStart, int yStart, int width, int height)
        {
            // width and height act as right and bottom coordinates, not sizes, and every bound is
            // inclusive.
            if (xCurr >= xStart &&
                xCurr <= width &&
                yCurr >= yStart &&
                yCurr <= height)
                return true;
            return false;
        }

        //***********************KEYS*********************
        /// <summary>
        /// Key Pressed and released events to be overridden by the Canvas
        /// </summary>
        /// <param name="keyCode"></param>
        protected internal virtual void keyPressed(int keyCode)
        {
            try
            {
                int tempKeyCode = keyCode;
                if ((m_gameState != null))
                {
                    // With soft keys enabled, the right soft key is sent as KEY_SOFTRIGHT + 1,
                    // which is 7, the same value as KEY_CLR.
                    if (m_softKeysEnabled && !m_disableRightSoftKey && tempKeyCode == KEY_SOFTRIGHT)
                    {
                        tempKeyCode = KEY_SOFTRIGHT + 1;
                    }
                    m_gameState.KeyPressed(tempKeyCode);
                }
             
            }
            catch (Exception) { }
        }
        protected internal virtual void keyReleased(int keyCode)
        {
            try
            {
                // Re-arms DashEngine_KeyDown dispatch whichever path called this.
                if (!allowKeyEvent)
                    allowKeyEvent = true;
                if (m_gameState != null)
                {
                    m_gameState.KeyReleased(keyCode);
                }
            }
            catch(Exception){}
        }
        //***********KEYS*************

        void resetReleasedKeys()
        {
            // Clears the pressed count and the flag of every slot marked released, while held
            // slots keep their count; both buffers must already exist from resetKeys.
            for (int i = 0; i < KEYBUFFERMAX; i++)
            {
                if (keyReleasedBuffer[i])
                {
                    keyPressedBuffer[i] = 0;
                    keyReleasedBuffer[i] = false;
                }
            }
        }

        protected internal virtual void resetKeys()
        {
            // Allocates both buffers on first use, then zeroes every slot.
            if (keyPressedBuffer == null)
                keyPressedBuffer = new int[KEYBUFFERMAX];
            if (keyReleasedBuffer == null)
                keyReleasedBuffer = new bool[KEYBUFFERMAX];

            for (int i = 0; i < KEYBUFFERMAX; i++)
            {
                keyPressedBuffer[i] = 0;
                keyReleasedBuffer[i] = false;
            }
        }

        /// <summary>
        /// Reads keyPressedBuffer, so resetKeys must have run and key must lie in 0 to 19.
        /// </summary>
        public virtual bool isKeyPressed(int key)
        {
            // If during this update, the Canvas has met with a key, then return true
            if (keyPressedBuffer[key] > 0)
            {
                return true;
            }
            return false;
        }

        //***********************MAIN*********************
        protected internal virtual void terminate()
        {
            // finished guards against repeated calls and also makes Run leave its loops and shut
            // down.
            if (!finished)
            {
                finished = true;
                DashResourceProvider.stopSound(true);

            }
        }

        /*************************STATE HANDLER*************/
        public virtual void RequestStateChange(string state_name)
        {
            // Only Switcher is known; any other name keeps the current state, and a null name
            // throws and is swallowed.
            try
            {
                if (state_name.Equals("Switcher"))
                {
                    m_gameState = new Switcher();
                    m_gameState.init(this);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Identity mapping: the game action values serve as key codes directly.
        /// </summary>
        public int getKeyCode(int val)
        {
            return val;
        }

        private void DashEngine_Validated(object sender, System.EventArgs e)
        {
        }

        private void DashEngine_Activated(object sender, System.EventArgs e)
        {
            // Rereads the backlight timeouts every time the window comes to the front, then
            // resumes a paused game the same way showNotify does.
            SettingChange();
            Cursor.Current = Cursors.Default;
            if (systemPause)
            {
                resetKeys();
                DashResourceProvider.resumeAllTimers();
                if (m_gameState != null)
                    m_gameState.Resume();
                systemPause = false;
            }
        }

        private void DashEngine_Deactivate(object sender, System.EventArgs e)
        {
            try
            {
                // Sound is stopped under the provider's sound lock both before and after the
                // pause.
                lock (DashResourceProvider.lockSound)
                {
                    DashResourceProvider.stopSound(true);
                }
            }
            catch (Exception) { }
            // Pauses only if not already paused, as hideNotify does, and also raises
            // SystemInterrupted.
            if (!systemPause)
            {
                SystemInterrupted = true;
                resetKeys();
                DashResourceProvider.pauseAllTimers();
                if (m_gameState != null)
                    m_gameState.Pause();
                systemPause = true;
            }

            try
            {
                lock (DashResourceProvider.lockSound)
                {
                    DashResourceProvider.stopSound(true);
                }
                // Memory is then released as in Run, a full GC runs, the round counter resets, and
                // the UI thread sleeps 2 seconds before the handler returns.
                int a = 0;
                while (a <= 10)
                {
                    if ((FS.freeMem()) <= 0)
                        break;
                    a++;
                }
                System.GC.Collect();
                nGCCollectCall = 0;
                System.Threading.Thread.Sleep(2000);
            }
            catch (Exception) { }
        }

        private void DashEngine_Closed(object sender, System.EventArgs e)
        {
            // Frees the bitmap and stops the loop through terminate, which also stops sound.
            if (backBuffer != null)
            {
                backBuffer.Dispose();
                backBuffer = null;
            }
            terminate();
        }

        private void DashEngine_Load(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.Default;
        }

        private void DashEngine_Resize(object sender, System.EventArgs e)
        {
            // Screen sizes come from the whole primary screen, not the client area, and both
            // resize flags are raised afterwards.
            Rectangle r = Screen.PrimaryScreen.Bounds;

            
            
            GraphicsEngine.SCREEN_WIDTH = r.Width;
            GraphicsEngine.SCREEN_HEIGHT = Screen.PrimaryScreen.Bounds.Height;
            ReSizeFlag = true;
            ReSizeMenuFlag = true;
        }


    }
}
