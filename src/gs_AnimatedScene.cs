/*
 * Plays a scripted cutscene on top of a side-scrolling world. Callers add image, animation,
 * still-frame, rectangle, camera and world-object cues with start, end and hold times, plus text
 * and sound cues, all measured from m_startTime. Render calls Update whenever the render queue is
 * empty. Update turns each started cue into an sImgRender at its interpolated position and queues
 * them by z layer. Render sets the camera, draws the world and then each queued entry, and clears
 * the queue, so each frame rebuilds it. m_finalTime, the latest time any cue needs, decides when
 * the scene ends or waits for the select key.
 */
using System;
using System.Collections;
using System.Drawing;


namespace Castlevania_OoS
{
    public class gs_AnimatedScene:AppState,Game_Defines
    {
        /// <summary>
        /// Cue kinds, stored in sImgScript.type by the matching add method and copied to
        /// sImgRender.type so Update and Render pick the right branch.
        /// </summary>
        public const int EIST_ANIMATED_IMAGE = 0;
        public const int EIST_IMAGE = 1;
        public const int EIST_STILLFRAME_IMAGE = 2;
        public const int EIST_RECT = 3;
        public const int EIST_SSWORLD = 4;
        public const int EIST_SSWOBJ = 5;
        public const int EIST_AVATOR_SCENE_1 = 6;
        public const int EIST_AVATOR_SCENE_2 = 7;

        /// <summary>
        /// Set to true by the two avatar-scene add methods.
        /// </summary>
        private bool bIsSteady = false;

        /// <summary>
        /// Pairs an image resource id with a loaded image and a reference count.
        /// </summary>
        internal class sImgByID
        {
            private gs_AnimatedScene enclosingInstance;
            internal int resID;
            internal int refCount;
            internal DashImage img;

            public sImgByID(gs_AnimatedScene enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }
            private void InitBlock(gs_AnimatedScene enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public gs_AnimatedScene Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
            }
        }


        /// <summary>
        /// One sound cue: when it starts on the scene clock, which resource to play and the repeat
        /// value handed to playSound.
        /// </summary>
        internal class sSndScript
        {
            private gs_AnimatedScene enclosingInstance;
            internal long startTime;
            internal int resID;
            internal int repeat;

            public sSndScript(gs_AnimatedScene enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }
            private void InitBlock(gs_AnimatedScene enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public gs_AnimatedScene Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
            }
        }

        /// <summary>
        /// One timed visual cue: it moves from startLoc at startTime to endLoc at endTime, then
        /// stays at endLoc until endTime + holdTime, after which Update removes it.
        /// </summary>
        internal class sImgScript
        {
            private gs_AnimatedScene enclosingInstance;
            internal long startTime;
            internal long endTime;
            internal long holdTime;
            internal int zLayer;

            /// <summary>
            /// Both arrays are [x, y] pairs in the coordinates passed to the draw calls.
            /// </summary>
            internal int[] startLoc = new int[2];
            internal int[] endLoc = new int[2];

            /// <summary>
            /// Image data for the three image kinds: resource id, facing, first or fixed frame,
            /// frame count for animations and time per frame.
            /// </summary>
            internal class varImageClass
            {
                private gs_AnimatedScene.sImgScript enclosingInstance;
                internal int resID;
                internal bool facingRight;
                internal int frame;
                internal int numFrames;
                internal long frameSpeed;

                public varImageClass(gs_AnimatedScene.sImgScript enclosingInstance)
                {
                    InitBlock(enclosingInstance);
                }
                private void InitBlock(gs_AnimatedScene.sImgScript enclosingInstance)
                {
                    this.enclosingInstance = enclosingInstance;
                }
                public gs_AnimatedScene.sImgScript Enclosing_Instance
                {
                    get
                    {
                        return enclosingInstance;
                    }
                }
            }
            /// <summary>
            /// Rectangle data: start and end height and width, and start and end red, green and
            /// blue, as set by addRectangleScript.
            /// </summary>
            internal class rectClass
            {
                private gs_AnimatedScene.sImgScript enclosingInstance;
                internal int hS;
                internal int wS;
                internal int hE;
                internal int wE;
                internal int rS;
                internal int gS;
                internal int bS;
                internal int rE;
                internal int gE;
                internal int bE;

                public rectClass(gs_AnimatedScene.sImgScript enclosingInstance)
                {
                    InitBlock(enclosingInstance);
                }
                private void InitBlock(gs_AnimatedScene.sImgScript enclosingInstance)
                {
                    this.enclosingInstance = enclosingInstance;
                }
                public gs_AnimatedScene.sImgScript Enclosing_Instance
                {
                    get
                    {
                        return enclosingInstance;
                    }
                }
            }
            /// <summary>
            /// World-object data: the object to drive, the action and pressed flag sent to its
            /// handleAction, its facing, and a flag so the action is sent only once.
            /// </summary>
            internal class ssWObjClass
            {
                private gs_AnimatedScene.sImgScript enclosingInstance;
                internal SideScrollingWorldObj obj;
                internal bool started;
                internal int action;
                internal bool pressed;
                internal bool facingRight;

                public ssWObjClass(gs_AnimatedScene.sImgScript enclosingInstance)
                {
                    InitBlock(enclosingInstance);
                }
                private void InitBlock(gs_AnimatedScene.sImgScript enclosingInstance)
                {
                    this.enclosingInstance = enclosingInstance;
                }
                public gs_AnimatedScene.sImgScript Enclosing_Instance
                {
                    get
                    {
                        return enclosingInstance;
                    }
                }
            }
            internal varImageClass varImage;
            internal rectClass rect;
            internal ssWObjClass ssWObj;

            internal int type;

            private void InitBlock(gs_AnimatedScene enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public gs_AnimatedScene Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
            }

            /// <summary>
            /// All three variants are created up front, so an add method can fill whichever one its
            /// type needs.
            /// </summary>
            public sImgScript(gs_AnimatedScene enclosingInstance)
            {
                InitBlock(enclosingInstance);
                varImage = new varImageClass(this);
                rect = new rectClass(this);
                ssWObj = new ssWObjClass(this);
            }
        }

        /// <summary>
        /// One text cue: the text and the scene time after which it replaces the text box contents.
        /// </summary>
        internal class sTxtScript
        {
            private gs_AnimatedScene enclosingInstance;
            public long startTime;
            public string txt;

            private void InitBlock(gs_AnimatedScene enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public gs_AnimatedScene Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
            }

            public sTxtScript(gs_AnimatedScene enclosingInstance)
            {
                InitBlock(enclosingInstance);
                txt = null;
            }
        }

        /// <summary>
        /// One resolved draw entry for a single frame. Update builds it from an sImgScript; Render
        /// draws it and then clears the queue.
        /// </summary>
        internal class sImgRender
        {
            private gs_AnimatedScene enclosingInstance;
            internal int zLayer;
            internal int[] pos = new int[2];

            internal class rectClass
            {
                private gs_AnimatedScene.sImgRender enclosingInstance;
                internal AEERect area;
                internal int color;
                private void InitBlock(gs_AnimatedScene.sImgRender enclosingInstance)
                {
                    this.enclosingInstance = enclosingInstance;
                }
                public gs_AnimatedScene.sImgRender Enclosing_Instance
                {
                    get
                    {
                        return enclosingInstance;
                    }
                }
                /// <summary>
                /// A placeholder area; Update replaces it with the interpolated rectangle.
                /// </summary>
                public rectClass(gs_AnimatedScene.sImgRender enclosingInstance)
                {
                    InitBlock(enclosingInstance);
                    area = new AEERect();
                }
            }
            /// <summary>
            /// The loaded image, facing and frame to draw for the current frame.
            /// </summary>
            internal class varImageClass
            {
                private gs_AnimatedScene.sImgRender enclosingInstance;
                internal DashImage img;
                internal bool facingRight;
                internal int frame;

                public varImageClass(gs_AnimatedScene.sImgRender enclosingInstance)
                {
                    InitBlock(enclosingInstance);
                }
                private void InitBlock(gs_AnimatedScene.sImgRender enclosingInstance)
                {
                    this.enclosingInstance = enclosingInstance;
                }
                public gs_AnimatedScene.sImgRender Enclosing_Instance
                {
                    get
                    {
                        return enclosingInstance;
                    }
                }
            }
            /// <summary>
            /// The world object Render passes to drawEntity.
            /// </summary>
            internal class ssWObjClass
            {
                private gs_AnimatedScene.sImgRender enclosingInstance;
                internal SideScrollingWorldObj obj;

                public ssWObjClass(gs_AnimatedScene.sImgRender enclosingInstance)
                {
                    InitBlock(enclosingInstance);
                }
                private void InitBlock(gs_AnimatedScene.sImgRender enclosingInstance)
                {
                    this.enclosingInstance = enclosingInstance;
                }
                public gs_AnimatedScene.sImgRender Enclosing_Instance
                {
                    get
                    {
                        return enclosingInstance;
                    }
                }
            }
            internal rectClass rect;
            internal varImageClass varImage;
            internal ssWObjClass ssWObj;


            internal int type;

            private void InitBlock(gs_AnimatedScene enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public gs_AnimatedScene Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
            }

            public sImgRender(gs_AnimatedScene enclosingInstance)
            {
                InitBlock(enclosingInstance);
                rect = new rectClass(this);
                varImage = new varImageClass(this);
                ssWObj = new ssWObjClass(this);
            }
        }

        protected internal DashFont m_pFont;

        protected internal SideScrollingWorld m_pWorld;

        /// <summary>
        /// m_screen is the whole screen area. m_visibleArea is the world's viewable area, used to
        /// place the text box and the lower letterbox bar.
        /// </summary>
        protected internal AEERect m_screen;
        protected internal AEERect m_visibleArea;
        /// <summary>
        /// The state requested when the scene finishes or the user skips it with select.
        /// </summary>
        protected internal string m_nextState;
        /// <summary>
        /// The state requested when the clear key is pressed.
        /// </summary>
        protected internal string m_cnclState;

        /// <summary>
        /// Visual cues still pending or on screen. Update removes each one once its hold time has
        /// passed.
        /// </summary>
        protected internal System.Collections.ArrayList m_imgScript;
        /// <summary>
        /// Text cues in start-time order, taken from the front as they fire.
        /// </summary>
        protected internal System.Collections.ArrayList m_txtScript;
        /// <summary>
        /// Entries for the next Render, sorted by ascending z layer.
        /// </summary>
        protected internal System.Collections.ArrayList m_renderQue;
        /// <summary>
        /// Sound cues stay in the list. m_currSndScript tracks how far playback has got.
        /// </summary>
        protected internal System.Collections.ArrayList m_sndScript;

        /// <summary>
        /// Index of the last sound cue started, -1 before any.
        /// </summary>
        protected internal int m_currSndScript;

        /// <summary>
        /// The latest end-plus-hold time of any image cue, or start time of any text or sound cue.
        /// Past it the scene is done.
        /// </summary>
        protected internal long m_finalTime;
        /// <summary>
        /// AppTime at which the scene clock starts. Every image add resets it, so all cue times
        /// count from the last image cue added.
        /// </summary>
        protected internal long m_startTime;

        public virtual DashScrollableText DST
        {
            get
            {
                return m_text;
            }

        }

        protected internal DashScrollableText m_text;

        /// <summary>
        /// When true, the scene clock stops at m_finalTime and the scene waits for select instead
        /// of moving on by itself.
        /// </summary>
        protected internal bool m_holdForUserInput;
        /// <summary>
        /// Set by a select press before the end, so a second press skips the rest of the scene.
        /// </summary>
        protected internal bool m_userOverride;
        /// <summary>
        /// When true, addImgScript treats the given coordinates as the image's center.
        /// </summary>
        protected internal bool m_splashMode;
        protected internal gs_SideScrolling m_handler;
        private int aWidth, aHeight;



        /// <summary>
        /// The handler must be a gs_SideScrolling, or the cast throws an InvalidCastException.
        /// </summary>
        public virtual void  init(AppStateHandler handler)
        {
            m_handler = (gs_SideScrolling) handler;
            DashResourceProvider.RightSoftKey = "SKIP";
        }

        /// <summary>
        /// Sets up the scene state, an empty script for each kind of cue and a scrollable text box
        /// in the given font.
        /// </summary>
        public gs_AnimatedScene(AppStateHandler handler, SideScrollingWorld world, System.String nextState, System.String cancelState, int ltrBoxHeight, bool holdForUserInput, DashFont font, bool textTop)
        {
            init(handler);

            m_pWorld = world;
            m_nextState = nextState;
            m_cnclState = cancelState;
            m_holdForUserInput = holdForUserInput;

            m_screen = DashResourceProvider.getScreenArea();
            m_visibleArea = world.ViewableArea;

            m_finalTime = 0;

            m_startTime = DashResourceProvider.AppTime;


            //set up the text area
            AEERect box = new AEERect(DashResourceProvider.getScreenArea());
            // With textTop the box keeps the screen's top edge and is 28 high on screens under 128
            // tall, 35 otherwise. Without it, the box starts 25 above the bottom of the visible
            // area, e.g. visible y 20 and dy 200 give box.y 195, height 35.
            if (textTop)
            {
                if (m_screen.dy < 128)
                    box.dy = 28;
                else
                    box.dy = 35;
            }
            else
            {
                box.y = m_visibleArea.y + m_visibleArea.dy - 25;
                box.dy = 35;
            }
            m_text = new DashScrollableText(box, 0xFFFF, 0x0000, font);
            m_text.Align = 17;
            m_text.DrawCellOutline = false;

            m_userOverride = false;

            // -1 means no sound has played yet, so the first cue Update starts is index 0.
            m_currSndScript = - 1;


            // Synchronized wrappers around lists that start with room for ten cues each.
            m_imgScript = ArrayList.Synchronized(new ArrayList(10));
            m_txtScript = ArrayList.Synchronized(new ArrayList(10));
            m_renderQue = ArrayList.Synchronized(new ArrayList(10));
            m_sndScript = ArrayList.Synchronized(new ArrayList(10));
        }

        public gs_AnimatedScene(AppStateHandler handler, SideScrollingWorld world, int scriptResID)
        {
            init(handler);

            m_pWorld = world;
        }

        /// <summary>
        /// Drives an existing world object along a path. Update sends it the action and facing
        /// once, on the first frame the cue is active. After that it calls the object's Update
        /// every frame and moves it to the interpolated position.
        /// </summary>
        public virtual void addSSWorldObjScript(long startTime, long endTime, long holdTime, int zLayer, int startX, int startY, int endX, int endY, SideScrollingWorldObj obj, int action, bool pressed, bool facingRight)
        {
            sImgScript x = setUpCommonScript(startTime, endTime, holdTime, zLayer, startX, startY, endX, endY);
            x.type = EIST_SSWOBJ;
            x.ssWObj.obj = obj;
            x.ssWObj.action = action;
            x.ssWObj.started = false;
            x.ssWObj.pressed = pressed;
            x.ssWObj.facingRight = facingRight;


            m_imgScript.Add(x);
            // Restarts the scene clock, so times of cues added earlier are now measured from this
            // moment too.
            m_startTime = DashResourceProvider.AppTime;
        }

        /// <summary>
        /// Like addSSWorldObjScript, except Update never updates or moves the object. An
        /// AvatarSimon is instead forced to idle leg and torso animations each frame.
        /// </summary>
        public virtual void addSSWorldObjScript_SceneOne(long startTime, long endTime, long holdTime, int zLayer, int startX, int startY, int endX, int endY, SideScrollingWorldObj obj, int action, bool pressed, bool facingRight)
        {
            sImgScript x = setUpCommonScript(startTime, endTime, holdTime, zLayer, startX, startY, endX, endY);
            x.type = EIST_AVATOR_SCENE_1;
            x.ssWObj.obj = obj;
            x.ssWObj.action = action;
            x.ssWObj.started = false;
            x.ssWObj.pressed = pressed;
            x.ssWObj.facingRight = facingRight;

            m_imgScript.Add(x);
            m_startTime = DashResourceProvider.AppTime;

            this.bIsSteady = true;
        }

        /// <summary>
        /// Like addSSWorldObjScript, except an AvatarSimon has SetupAnimation called before and
        /// ReleaseAnimation after both its update and its draw.
        /// </summary>
        public virtual void addSSWorldObjScript_SceneWalk(long startTime, long endTime, long holdTime, int zLayer, int startX, int startY, int endX, int endY, SideScrollingWorldObj obj, int action, bool pressed, bool facingRight)
        {
            sImgScript x = setUpCommonScript(startTime, endTime, holdTime, zLayer, startX, startY, endX, endY);
            x.type = EIST_AVATOR_SCENE_2;
            x.ssWObj.obj = obj;
            x.ssWObj.action = action;
            x.ssWObj.started = false;
            x.ssWObj.pressed = pressed;
            x.ssWObj.facingRight = facingRight;

            m_imgScript.Add(x);
            m_startTime = DashResourceProvider.AppTime;

            this.bIsSteady = true;
        }

        /// <summary>
        /// Adds a camera cue. Render uses its interpolated position as the target of m_pWorld's
        /// camera.
        /// </summary>
        public virtual void addSSWorldScript(long startTime, long endTime, long holdTime, int zLayer, int startX, int startY, int endX, int endY, SideScrollingWorld world)
        {
            sImgScript x = setUpCommonScript(startTime, endTime, holdTime, zLayer, startX, startY, endX, endY);
            x.type = EIST_SSWORLD;

            m_imgScript.Add(x);
            m_startTime = DashResourceProvider.AppTime;
        }

        public virtual void addImgScript(long startTime, long endTime, long holdTime, int zLayer, int startX, int startY, int endX, int endY, int resID, bool facingRight)
        {
            sImgScript x = setUpCommonScript(startTime, endTime, holdTime, zLayer, startX, startY, endX, endY);
            x.type = EIST_IMAGE;
            x.varImage.resID = resID;
            x.varImage.facingRight = facingRight;
            // Subtracts half the image size from both points so they mark the image's center, e.g.
            // a 40-wide image with startX 100 starts at x 80.
            if (m_splashMode)
            {
                int w = DashResourceProvider.getImage(resID).Width;
                x.startLoc[0] -= w / 2;
                x.endLoc[0] -= w / 2;

                int h = DashResourceProvider.getImage(resID).Height;
                x.startLoc[1] -= h / 2;
                x.endLoc[1] -= h / 2;
            }

            m_imgScript.Add(x);

            m_startTime = DashResourceProvider.AppTime;
        }

        /// <summary>
        /// The drawn frame is frameStart + (elapsed / frameSpeed) mod numFrames. A zero frameSpeed
        /// or numFrames throws a divide-by-zero inside Update's try, so that cue is never queued.
        /// </summary>
        public virtual void addAnimatedImageScript(long startTime, long endTime, long holdTime, int zLayer, int startX, int startY, int endX, int endY, int resID, int numFrames, int frameStart, int frameSpeed, bool facingRight)
        {
            sImgScript x = setUpCommonScript(startTime, endTime, holdTime, zLayer, startX, startY, endX, endY);
            x.type = EIST_ANIMATED_IMAGE;
            x.varImage.resID = resID;
            x.varImage.frameSpeed = frameSpeed;
            x.varImage.facingRight = facingRight;
            x.varImage.numFrames = numFrames;
            x.varImage.frame = frameStart;
            m_imgScript.Add(x);
            m_startTime = DashResourceProvider.AppTime;
        }

        public virtual void addStillFrameImageScript(long startTime, long endTime, long holdTime, int zLayer, int startX, int startY, int endX, int endY, int resID, int frame, int frameWidth, bool facingRight)
        {
            sImgScript x = setUpCommonScript(startTime, endTime, holdTime, zLayer, startX, startY, endX, endY);
            x.type = EIST_STILLFRAME_IMAGE;
            x.varImage.resID = resID;
            x.varImage.frame = frame;
            x.varImage.facingRight = facingRight;
            m_imgScript.Add(x);
            m_startTime = DashResourceProvider.AppTime;
        }

        /// <summary>
        /// Size and each color channel move linearly from start to end values, with the same
        /// per-mille progress as the position.
        /// </summary>
        public virtual void addRectangleScript(long startTime, long endTime, long holdTime, int zLayer, int startX, int startY, int endX, int endY, int startHeight, int startWidth, int endHeight, int endWidth, int start_r, int start_g, int start_b, int end_r, int end_g, int end_b)
        {
            sImgScript x = setUpCommonScript(startTime, endTime, holdTime, zLayer, startX, startY, endX, endY);
            x.type = EIST_RECT;
            x.rect.hS = startHeight;
            x.rect.hE = endHeight;
            x.rect.wS = startWidth;
            x.rect.wE = endWidth;
            x.rect.rS = start_r;
            x.rect.rE = end_r;
            x.rect.gS = start_g;
            x.rect.gE = end_g;
            x.rect.bS = start_b;
            x.rect.bE = end_b;
            m_imgScript.Add(x);
            m_startTime = DashResourceProvider.AppTime;
        }

        /// <summary>
        /// Text cues must come in non-decreasing start order. A cue earlier than the last one added
        /// is dropped without notice, while an equal time is accepted.
        /// </summary>
        public virtual void addTxtScript(long startTime, System.String txt)
        {
            if (m_txtScript.Count > 0 && ((gs_AnimatedScene.sTxtScript) m_txtScript[m_txtScript.Count - 1]).startTime > startTime)
                return;
            sTxtScript x = new sTxtScript(this);
            x.startTime = startTime;
            x.txt = txt;
            m_txtScript.Add(x);
            if (startTime > m_finalTime)
                m_finalTime = startTime;
        }

        public virtual void addTxtScript(long startTime, int resID)
        {
            if (m_txtScript.Count > 0 && ((gs_AnimatedScene.sTxtScript) m_txtScript[m_txtScript.Count - 1]).startTime > startTime)
                return;
            sTxtScript x = new sTxtScript(this);
            x.startTime = startTime;
            // If the string lookup throws, the cue is still added with null text.
            try
            {
                x.txt = DashResourceProvider.getString(resID);
            }
            catch (System.Exception e)
            {
            }
            m_txtScript.Add(x);
            if (startTime > m_finalTime)
                m_finalTime = startTime;
        }

        /// <summary>
        /// Uses the same ordering rule as the text cues: a sound cue earlier than the last is
        /// dropped. The resource is unloaded in Destroy.
        /// </summary>
        public virtual void addSndScript(long startTime, int resID, int loop)
        {
            try
            {
                if (m_sndScript.Count > 0 && ((gs_AnimatedScene.sSndScript) m_sndScript[m_sndScript.Count - 1]).startTime > startTime)
                    return;
            }
            catch (System.Exception)
            {
            }
            sSndScript x = new sSndScript(this);
            x.startTime = startTime;
            x.repeat = loop;
            x.resID = resID;
            m_sndScript.Add(x);
            if (startTime > m_finalTime)
                m_finalTime = startTime;
        }

        public void  Render(GraphicsEngine g)
        {
        try{
            // The queue is cleared at the end of every Render, so normally each frame runs one
            // Update here.
            if (this.m_renderQue.Count == 0)
            {
                Update();
            }

            //adjust the camera for any scrolling world backgrounds
                System.Collections.IEnumerator entity = m_renderQue.GetEnumerator();
                // First pass: each camera cue sets the camera target before the world is drawn.
                // With several, the last one in the queue wins.
                sImgRender entry;
                while (entity.MoveNext())
                {
                    entry = (sImgRender)entity.Current;

                    if (entry.type == EIST_SSWORLD)
                    {
                        this.m_pWorld.SetCamTarget(entry.pos[0], entry.pos[1]);
                    }
                }



                m_pWorld.drawWorld(g);

            System.Collections.IEnumerator it = m_renderQue.GetEnumerator();
            // The queue is already sorted by ascending zLayer, so higher layers are drawn over
            // lower ones.
            while (it.MoveNext())
            {
                sImgRender img = (sImgRender) it.Current;

                if (img.type == EIST_IMAGE)
                {
                        // Plain images always draw frame 0.
                        m_pWorld.drawImage(g, img.pos[0], img.pos[1], img.varImage.img, 0, true, img.varImage.facingRight);
                }
                else if (img.type == EIST_ANIMATED_IMAGE)
                {
                        m_pWorld.drawImage(g, img.pos[0], img.pos[1], img.varImage.img, img.varImage.frame, true, img.varImage.facingRight);
                }
                else if (img.type == EIST_STILLFRAME_IMAGE)
                {
                        m_pWorld.drawImage(g, img.pos[0], img.pos[1], img.varImage.img, img.varImage.frame, true, img.varImage.facingRight);
                }
                else if (img.type == EIST_RECT)
                {
                    AEERect r = img.rect.area;
                    g.setColor(img.rect.color);
                        g.fillRect(r.x, r.y, r.dx, r.dy);
                }
                else if (img.type == EIST_SSWOBJ || img.type == EIST_AVATOR_SCENE_1 || img.type == EIST_AVATOR_SCENE_2)
                {
                    // An AvatarSimon in a walk cue is matched by its string form or exact type.
                    // SetupAnimation is called before drawEntity and ReleaseAnimation after.
                    if (img.type == EIST_AVATOR_SCENE_2)
                    {
                        // make simon not do an proper animation
                        if (img.ssWObj.obj.ToString().Equals("AvatorSimon") || img.ssWObj.obj.GetType() == typeof(AvatarSimon))
                        {
                            ((AvatarSimon)img.ssWObj.obj).SetupAnimation();
                        }

                    }

                    m_pWorld.drawEntity(g, img.ssWObj.obj, true);

                    if (img.type == EIST_AVATOR_SCENE_2)
                    {
                        // restore animation setting
                        if (img.ssWObj.obj.ToString().Equals("AvatorSimon") || img.ssWObj.obj.GetType() == typeof(AvatarSimon))
                        {
                            ((AvatarSimon)img.ssWObj.obj).ReleaseAnimation();
                        }

                    }
                }
            }
            // Emptying the queue makes the next Render call Update to build a fresh frame.
            m_renderQue.Clear();

            // While text is shown, black bars fill the top 12% of the screen (e.g. 38 rows on a
            // 320-high screen) and everything below the visible area. The text is then drawn over
            // them.
            if (m_text.TextSet)
            {
                    int height = (int)(GraphicsEngine.SCREEN_HEIGHT * 0.12);
                    AEERect top = new AEERect(0, 0, GraphicsEngine.SCREEN_WIDTH, height);
                    g.setColor(Color.Black);
                    g.fillRect(top.x, top.y, top.dx, top.dy);
                    top.y = m_visibleArea.y + m_visibleArea.dy;
                    top.dy = m_screen.dy - top.y;
                    g.fillRect(top.x, top.y, top.dx, top.dy);

                m_text.Draw(g);
            }
        }
        catch (System.Exception ew)
        {
            // Any failure drops this frame's entries, so the next Render rebuilds the queue
            // through Update.
            m_renderQue.Clear();
        }
        }

        public virtual void  Update()
        {
            if (DashEngine.ReSizeFlag)
            {
                DashEngine.ReSizeFlag = false;
            }


            // Elapsed scene time. When holding for input it stops at m_finalTime, which also
            // blocks the removal check below, so the last frame stays on screen.
            long currTime = DashResourceProvider.AppTime - m_startTime;

            //if we are holding and we reached the end, then hold on the end
            if (m_holdForUserInput && currTime > m_finalTime)
                currTime = m_finalTime;

            //go through and render all of the current images
            System.Collections.ArrayList tmpQ = ArrayList.Synchronized(new System.Collections.ArrayList(10));
            for (int i = 0; i < m_imgScript.Count; i++)
            {
                sImgScript x = null;
                try
                {
                    x = (sImgScript)m_imgScript[i];
                }
                catch (System.Exception e)
                {
                }

                try
                {
                    // A cue is dropped once its end plus hold time has passed, except at exactly
                    // m_finalTime. For kinds other than rectangle and camera, the resource id in
                    // varImage is unloaded first.
                    if (x.endTime + x.holdTime <= currTime && currTime != m_finalTime)
                    {
                        switch (x.type)
                        {
                            default:
                                if (x.type != EIST_RECT && x.type != EIST_SSWORLD)
                                {
                                    DashResourceProvider.unloadResource(x.varImage.resID);
                                }
                                try
                                {
                                    m_imgScript.RemoveAt(i);
                                }
                                catch (System.Exception e)
                                {
                                }
                                // Steps back so the cue that shifted into slot i after RemoveAt is
                                // not skipped.
                                i--;
                                continue;
                        }
                    }
                }
                catch (System.Exception e)
                {
                }

                try
                {
                    // Only cues whose start time has arrived are drawn. A cue that has not started
                    // is skipped this frame.
                    if (x.startTime <= currTime)
                    {
                        //get the overall percentage elapsed
                        long elap = currTime - x.startTime;
                        // Progress is capped at the cue's duration and expressed in thousandths,
                        // and a zero-length cue jumps straight to 1000. E.g. start 1000, end 3000,
                        // time 1500 gives elap 500 and perc 250.
                        if (elap > (x.endTime - x.startTime))
                            elap = x.endTime - x.startTime;
                        long perc = (x.endTime == x.startTime) ? 1000 : (1000 * elap) / (x.endTime - x.startTime);
                        if (elap > (x.endTime - x.startTime))
                        {
                            perc = 1000;
                            elap = x.endTime - x.startTime;
                        }


                        sImgRender r = new sImgRender(this);
                        r.zLayer = x.zLayer;
                        r.pos[0] = x.startLoc[0];
                        // With perc 250, a path from (0,0) to (100,40) gives pos (25,10). Integer
                        // math truncates toward zero.
                        r.pos[0] += (int)(perc) * (x.endLoc[0] - x.startLoc[0]) / 1000;
                        r.pos[1] = x.startLoc[1];
                        r.pos[1] += (int)(perc) * (x.endLoc[1] - x.startLoc[1]) / 1000;

                        r.type = x.type;

                        switch (x.type)
                        {
                            case EIST_IMAGE:
                                r.varImage.facingRight = x.varImage.facingRight;
                                r.varImage.img = DashResourceProvider.getImage(x.varImage.resID);
                                break;
                            case EIST_ANIMATED_IMAGE:
                                r.varImage.facingRight = x.varImage.facingRight;
                                r.varImage.img = DashResourceProvider.getImage(x.varImage.resID);
                                // E.g. frameSpeed 100, numFrames 4, frameStart 2 and elap 550 give
                                // 5 mod 4 = 1, so frame 3.
                                int f = (int)(elap / x.varImage.frameSpeed);
                                f %= x.varImage.numFrames;
                                f += x.varImage.frame;
                                r.varImage.frame = f;
                                break;
                            case EIST_STILLFRAME_IMAGE:
                                r.varImage.facingRight = x.varImage.facingRight;
                                r.varImage.img = DashResourceProvider.getImage(x.varImage.resID);
                                r.varImage.frame = x.varImage.frame;
                                break;
                            case EIST_RECT:
                                long lNum;
                                int hDif, wDif, rDif, gDif, bDif;
                                // Each channel moves by perc/1000 of its distance toward the end
                                // value, e.g. red 0 to 255 at perc 500 gives 127. Width and height
                                // below follow the same rule.
                                hDif = (x.rect.rS > x.rect.rE) ? x.rect.rS - x.rect.rE : x.rect.rE - x.rect.rS;
                                lNum = perc * hDif / 1000;
                                int rNum, gNum, bNum;
                                if (x.rect.rE > x.rect.rS)
                                    rNum = x.rect.rS + (int)(lNum);
                                else
                                    rNum = x.rect.rS - (int)(lNum);

                                hDif = (x.rect.gS > x.rect.gE) ? x.rect.gS - x.rect.gE : x.rect.gE - x.rect.gS;
                                lNum = perc * hDif / 1000;
                                if (x.rect.gE > x.rect.gS)
                                    gNum = x.rect.gS + (int)(lNum);
                                else
                                    gNum = x.rect.gS - (int)(lNum);

                                hDif = (x.rect.bS > x.rect.bE) ? x.rect.bS - x.rect.bE : x.rect.bE - x.rect.bS;
                                lNum = perc * hDif / 1000;
                                if (x.rect.bE > x.rect.bS)
                                    bNum = x.rect.bS + (int)(lNum);
                                else
                                    bNum = x.rect.bS - (int)(lNum);


                                // Packs the channels as red in bits 16 and up, green in bits 8 to
                                // 15 and blue in the low byte. Values are not clamped to 0–255.
                                r.rect.color = (rNum << 16) + (gNum << 8) + bNum;


                                wDif = (x.rect.wS > x.rect.wE) ? x.rect.wS - x.rect.wE : x.rect.wE - x.rect.wS;
                                lNum = perc * wDif / 1000;
                                int width;
                                if (x.rect.wE > x.rect.wS)
                                    width = x.rect.wS + (int)(lNum);
                                else
                                    width = x.rect.wS - (int)(lNum);

                                hDif = (x.rect.hS > x.rect.hE) ? x.rect.hS - x.rect.hE : x.rect.hE - x.rect.hS;
                                lNum = perc * hDif / 1000;
                                int height;
                                if (x.rect.hE > x.rect.hS)
                                    height = x.rect.hS + (int)(lNum);
                                else
                                    height = x.rect.hS - (int)(lNum);


                                r.rect.area = new AEERect(r.pos[0], r.pos[1], width, height);
                                break;
                            case EIST_SSWORLD:
                                //see render code
                                break;
                            case EIST_SSWOBJ:
                            case EIST_AVATOR_SCENE_1:
                            case EIST_AVATOR_SCENE_2:
                                r.ssWObj.obj = x.ssWObj.obj;
                                if (x.type == EIST_AVATOR_SCENE_2)
                                {
                                // make simon not do an proper animation
                                    if (r.ssWObj.obj.ToString().Equals("AvatorSimon") || x.ssWObj.obj.GetType() == typeof(AvatarSimon))
                                    {
                                        ((AvatarSimon)r.ssWObj.obj).SetupAnimation();
                                    }
                                }

                                // The started flag lives on the script, not the per-frame entry,
                                // so the action and facing are applied only on the first active
                                // frame.
                                if (!x.ssWObj.started)
                                {
                                    x.ssWObj.started = true;
                                    r.ssWObj.obj.handleAction(x.ssWObj.action, x.ssWObj.pressed);
                                    r.ssWObj.obj.facingRight = x.ssWObj.facingRight;

                                }
                                // Avatar scene one leaves the object where it stands. An
                                // AvatarSimon there is forced to idle leg and torso animations
                                // every frame.
                                if (x.type != EIST_AVATOR_SCENE_1)
                                {
                                    r.ssWObj.obj.Update();

                                    r.ssWObj.obj.setPos(r.pos[0], r.pos[1]);
                                }
                                else
                                {
                                    if (r.ssWObj.obj.ToString().Equals("AvatorSimon") || x.ssWObj.obj.GetType() == typeof(AvatarSimon))
                                    {
                                        ((AvatarSimon)r.ssWObj.obj).m_legAnim = AvatarSimon.EAS_LEG_IDLE;
                                        ((AvatarSimon)r.ssWObj.obj).m_torsoAnim = AvatarSimon.EAS_TORSO_IDLE;
                                        
                                  }
                                }

                                if (x.type == EIST_AVATOR_SCENE_2)
                                {
                                    // restore animation setting
                                    if (r.ssWObj.obj.ToString().Equals("AvatorSimon") || x.ssWObj.obj.GetType() == typeof(AvatarSimon))
                                    {
                                        ((AvatarSimon)r.ssWObj.obj).ReleaseAnimation();
                                    }
                                }

                                break;
                            default:
                                break;
                        }

                        tmpQ.Add(r);
                    }
                }
                catch (System.Exception e)
                {
                }
            }
            //reorder all the objects by Z layer
            try
            {
                // Repeated passes collect layer 0, then 1, and so on. Entries on the same layer
                // keep script order. zLayer values are expected to be zero or more.
                int layer = 0;
                while (tmpQ.Count > 0)
                {
                    for (int i = 0; i < tmpQ.Count; i++)
                    {
                        if (((sImgRender)tmpQ[i]).zLayer == layer)
                        {
                            m_renderQue.Add(tmpQ[i]);
                            tmpQ.RemoveAt(i);
                            i--;
                        }
                    }
                    layer++;
                }
                tmpQ.Clear();
            }
            catch (System.Exception e)
            {
            }

            try
            {
                // The scene is over when nothing is drawn and no image or text cues remain; sound
                // cues are not counted. If holding for input, the scene stays until select is
                // pressed.
                if (m_renderQue.Count < 1 && m_imgScript.Count < 1 && m_txtScript.Count < 1)
                {
                    // not hold for user input, then we are done
                    if (!m_holdForUserInput)
                    {
                        m_handler.RequestStateChange(m_nextState);
                    }



                    return;
                }
            }
            catch (System.Exception e)
            {
            }

            //get any text that needs to be placed.
            try
            {
                if (m_txtScript.Count > 0)
                {
                    // At most one text cue fires per Update: the front one, once its start time is
                    // strictly past. The old text is cleared first.
                    sTxtScript x = (sTxtScript)m_txtScript[0];
                    if (x.startTime < currTime)
                    {
                        if (m_text.TextSet)
                        {
                            m_text.clearText();
                        }
                        m_text.Text = x.txt;
                        try
                        {
                            if (m_txtScript.Count > 0)
                                m_txtScript.RemoveAt(0);
                        }
                        catch (System.Exception e)
                        {
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }


            //try and play some music
            try
            {
                if (m_sndScript.Count > 0)
                {
                    // Starts at most one new sound cue per Update, once its start time is strictly
                    // past. Any earlier cue is stopped first.
                    if (m_currSndScript + 1 < m_sndScript.Count && ((sSndScript)m_sndScript[m_currSndScript + 1]).startTime < currTime)
                    {
                        if (m_currSndScript > -1)
                        {
                            DashResourceProvider.stopSound(false);
                        }
                        m_currSndScript++;
                        DashResourceProvider.playSound(((sSndScript)m_sndScript[m_currSndScript]).resID, ((sSndScript)m_sndScript[m_currSndScript]).repeat, false);
                    }
                }
            }
            catch (Exception e)
            {
            }


        }

        public virtual void  Pause()
        {

        }

        public virtual void  Resume()
        {
            DashEngine.SystemInterrupted = false;
            DashEngine.FromResume = true;
        }

        public virtual bool MouseDown(int x, int y)
        {
            return false;
        }

        public virtual bool MouseUp()
        {
            return false;
        }

        public virtual bool MouseMove(int x, int y)
        {
            return false;
        }

        /// <summary>
        /// While holding, select moves to the next state once the scene has finished or on a second
        /// press. A first early press only sets m_userOverride. Without holding, select does
        /// nothing. Clear always moves to the cancel state.
        /// </summary>
        public virtual bool KeyPressed(int key)
        {
            if (key == DashEngine.KEY_SELECT)
            {
                long currTime = DashResourceProvider.AppTime - m_startTime;
                if (m_holdForUserInput)
                {
                    if (currTime > m_finalTime || m_userOverride)
                    {
                        m_handler.RequestStateChange(m_nextState);
                        return true;
                    }
                    m_userOverride = true;
                }
            }
            else if (key == DashEngine.KEY_CLR)
            {
                m_handler.RequestStateChange(m_cnclState);
                return true;
            }
            return false;
        }

        public virtual bool KeyReleased(int key)
        {
            return false;
        }

        /// <summary>
        /// Builds an sImgScript with the shared timing, layer and path. It raises m_finalTime to
        /// endTime + holdTime when that is later.
        /// </summary>
        private sImgScript setUpCommonScript(long startTime, long endTime, long holdTime, int zLayer, int startX, int startY, int endX, int endY)
        {
            sImgScript x = new sImgScript(this);
            x.startTime = startTime;
            x.endTime = endTime;
            x.holdTime = holdTime;
            x.zLayer = zLayer;

            x.startLoc[0] = startX;
            x.startLoc[1] = startY;
            x.endLoc[0] = endX;
            x.endLoc[1] = endY;
            if ((endTime + holdTime) > m_finalTime)
                m_finalTime = (endTime + holdTime);

            return x;
        }



        /// <summary>
        /// Unloads each sound cue's resource and drops the text box. It resets
        /// DashResourceProvider.m_currSound to -1 except when the handler's Level is 12 or 17.
        /// </summary>
        public virtual void Destroy()
        {
            for (int i = 0; i < m_sndScript.Count; i++)
            {
                DashResourceProvider.unloadResource(((sSndScript)m_sndScript[i]).resID);
            }
            if (m_text != null)
                m_text = null;
            if (m_handler.Level != 12 && m_handler.Level != 17)
                DashResourceProvider.m_currSound = -1;
        }
    }
}
