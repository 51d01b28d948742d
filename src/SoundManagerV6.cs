/*
 * Plays music and sound effects through the shell sound functions in aygshell.dll. Looped music
 * (LoopSound -1) runs on a Repeatplayer thread that keeps calling the blocking SndPlaySync. Other
 * music is opened into the shared sndHandle and played asynchronously. Effects keep one opened
 * handle per slot in arrsndHandle, filled by InitSFXSounds or on first PlaySFX, and starting an
 * effect stops looped music first. Play and Stop serialize on synObject, but the effect methods do
 * not take that lock, and every path that replaces or clears rp stops the old player first.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;


namespace Castlevania_OoS
{
    public class SoundManagerV6
    {
        #region SndPlaySync
        [DllImport("aygshell.dll")]
        internal static extern uint SndPlaySync(string file, uint flags);

        #endregion

        #region Snd Play Async


        /// <summary>
        /// Passed to SndStop together with a zero handle, both by Repeatplayer.Stop and by the
        /// non-looping branch of Stop.
        /// </summary>
        private const int SND_SCOPE_PROCESS = 0x1;

        private bool soundPlaying;

        /// <summary>
        /// Handle of the current non-looped music; Play closes it before opening the next file, and
        /// Stop closes and zeroes it.
        /// </summary>
        public static IntPtr sndHandle;

        [DllImport("aygshell.dll")]
        internal static extern uint SndOpen(string file, ref IntPtr phSound);

        [DllImport("aygshell.dll")]
        internal static extern uint SndPlayAsync(IntPtr hSound, uint flags);

        [DllImport("aygshell.dll")]
        internal static extern uint SndClose(IntPtr hSound);

        [DllImport("aygshell.dll")]
        internal static extern uint SndStop(int SoundScope, IntPtr hSound);

        [DllImport("aygshell.dll")]
        internal static extern uint SndGetWaitHandle(IntPtr hSound, ref IntPtr phDoneEvent);

        [DllImport("coredll.dll", EntryPoint = "WaitForSingleObject", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NT_WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        /// <summary>
        /// Repeat Player class in charge of 
        /// Playing Soucne in loop till Sndstop is called 
        /// </summary>
        public class Repeatplayer
        {
            private const int ERROR_ALREADY_EXISTS = 183;

            public IntPtr repeatEvent = IntPtr.Zero;
            public IntPtr sndHandle = IntPtr.Zero;
            public IntPtr sndWaitHandle = IntPtr.Zero;
            public uint resultSndClose = 0x80004005;
            /// <summary>
            /// Starts as the Fail HRESULT and keeps that value until Stop stores a real SndStop
            /// return.
            /// </summary>
            public uint resultSndStop = 0x80004005;

            public ManualResetEvent mre;
            public string filename;

            /// <summary>
            /// Worker thread running RepeatPlay; it is null before Start and after Stop, and Stop
            /// checks this so that it acts only once.
            /// </summary>
            public Thread td;
            public uint result;


            [DllImport("coredll.dll")]
            static extern bool TerminateThread(int id, int dwexit);
            [DllImport("coredll.dll", SetLastError = true)]
            static extern int SetEvent(IntPtr hEvent);

            [DllImport("coredll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern int WaitForMultipleObjects(int count, IntPtr[] handle, bool waitAll, uint milliseconds);
            [DllImport("coredll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern bool CloseHandle(IntPtr handle);
            [DllImport("coredll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
            public static extern IntPtr CreateEvent(IntPtr eventAttributes, bool isManualReset, bool initialState, string eventName);
            [DllImport("coredll.dll", SetLastError = false)]
            public static extern int EventModify(IntPtr handle, uint eventAction);
            [DllImport("coredll.dll", SetLastError = false)]
            static extern bool ResetEvent(IntPtr hEvent);

            /// <summary>
            /// Returns -2 for a null or empty array without calling the native wait; otherwise it
            /// passes the array length and arguments to WaitForMultipleObjects and returns that
            /// result.
            /// </summary>
            public static int WaitAny(IntPtr[] waitHandleArray, uint milliseconds, bool waitForAll)
            {
                if (waitHandleArray == null || waitHandleArray.Length == 0)
                {
                    return -2;// specialized signal that bad parameters were passed
                }

                int count = waitHandleArray.Length;

                return WaitForMultipleObjects(count, waitHandleArray, waitForAll, milliseconds);

            }

            public Repeatplayer(string name)
            {
                this.filename = name;
                this.td = null;
            }

            public void Start()
            {
                ThreadStart work = new ThreadStart(RepeatPlay);
                this.td = new Thread(work);
                this.td.Start();
            }





            /// <summary>
            /// Loop flag shared between the worker thread and Stop; clearing it ends the loop once
            /// the current play returns.
            /// </summary>
            private bool bExecuting = false;

            /// <summary>
            /// Replays the file synchronously until bExecuting is cleared, keeping each return
            /// value in result. Any exception, including the abort raised by Stop, clears the flag
            /// and ends the thread.
            /// </summary>
            public void RepeatPlay()
            {
                try
                {
                    bExecuting = true;
                    while (bExecuting)
                    {
                        this.result = SoundManagerV6.SndPlaySync(filename, 0);
                    }
                }
                catch (System.Security.SecurityException ex)
                {
                    bExecuting = false;
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                    bExecuting = false;
                }
                catch (Exception e1)
                {
                    bExecuting = false;
                }
            }

            /// <summary>
            /// The flag is cleared before SndStop, so if the current SndPlaySync returns, the loop
            /// exits instead of starting the file again; Abort then ends the thread if it is still
            /// inside the call. Any failure is swallowed.
            /// </summary>
            public void Stop()
            {
                try
                {
                    if (td != null)
                    {
                        bExecuting = false;

                        resultSndStop = SndStop(SND_SCOPE_PROCESS, IntPtr.Zero);

                        td.Abort();
                        td = null;
                    }
                }
                catch
                {
                }
            }
        }


        #endregion

        public SoundManagerV6()
        {

        }


        /// <summary>
        /// Bit flags for the shell sound calls; Play and PlaySFX pass SND_ASYNC cast to uint.
        /// </summary>
        private enum Flags
        {
            SND_SYNC = 0x0,
            SND_ASYNC = 0x1,
            SND_NODEFAULT = 0x2,
            SND_MEMORY = 0x4,
            SND_LOOP = 0x8,
            SND_NOSTOP = 0x10,
            SND_NOWAIT = 0x00002000,
            SND_ALIAS = 0x00010000,
            SND_ALIAS_ID = 0x00110000,
            SND_FILENAME = 0x00020000,
            SND_RESOURCE = 0x00040004,
        };



        /// <summary>
        /// HRESULT values the Snd functions return; Fail equals the 0x80004005 that the result
        /// fields start with.
        /// </summary>
        public enum HResultValues : uint
        {
            /// <summary>
            /// Success.
            /// </summary>
            Ok = 0x00000000,
            /// <summary>
            /// Not implemented.
            /// </summary>
            NotImplemented = 0x80004001,
            /// <summary>
            /// Failure.
            /// </summary>
            Fail = 0x80004005,
            /// <summary>
            /// Invalid argument.
            /// </summary>
            InvalidArgument = 0x80070057,
            /// <summary>
            /// Device not connected.
            /// </summary>
            DeviceNotConnected = 0x8018048F,
        }

        static uint result = 0;

        private static Object synObject = new Object();

        static uint resultSndClose = 0x80004005;
        static uint resultSndStop = 0x80004005;

        /// <summary>
        /// Opened effect handles indexed by effect id minus SPDefines_Fields.SE_1; a zero entry
        /// means the slot is not opened.
        /// </summary>
        static IntPtr[] arrsndHandle = new IntPtr[14];

        public static Repeatplayer rp = null;

        /// <summary>
        /// Stops any looping player under synObject. LoopSound -1 starts a new Repeatplayer; any
        /// other value closes the previous handle, opens the file into sndHandle and plays it
        /// without blocking, keeping only the latest return in result. The 10 ms sleep happens
        /// while the lock is still held, and exceptions are swallowed.
        /// </summary>
        public static void Play(string file, Int32 LoopSound)
        {
            lock (synObject)
            {
                try
                {
                    if (rp != null)
                    {
                        rp.Stop();
                        rp = null;
                    }
                    if (LoopSound == -1) //Plyaer full music no sound inetrrupt
                    {
                        rp = new Repeatplayer(file);
                        rp.Start();
                    }
                    else //Play Seuqnce sounds
                    {
                        if (sndHandle != IntPtr.Zero)
                            SndClose(sndHandle);
                        result = SndOpen(file, ref sndHandle);
                        result = SndPlayAsync(sndHandle, (uint)Flags.SND_ASYNC);
                    }
                    System.Threading.Thread.Sleep(10);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Stops looped music, then maps nFileId to slot nFileId - SE_1 and ignores ids outside 0
        /// to 13 (SE_1 + 5 uses slot 5). SndOpen writes into the array element through ref, so each
        /// slot is opened once and reused afterwards.
        /// </summary>
        public static void PlaySFX(string fileName, Int32 nFileId)
        {
            try
            {
                if (rp != null)
                {
                    rp.Stop();
                    rp = null;
                }

                if ((nFileId - SPDefines_Fields.SE_1) >= 0 && (nFileId - SPDefines_Fields.SE_1) <= 13)
                {
                    if (arrsndHandle[nFileId - SPDefines_Fields.SE_1] == IntPtr.Zero)
                    {
                        SndOpen(fileName, ref arrsndHandle[nFileId - SPDefines_Fields.SE_1]);
                    }

                    if (arrsndHandle[nFileId - SPDefines_Fields.SE_1] != IntPtr.Zero)
                    {
                        SndPlayAsync(arrsndHandle[nFileId - SPDefines_Fields.SE_1], (uint)Flags.SND_ASYNC);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Blocks the caller until the file finishes and stores the return in the shared static
        /// result.
        /// </summary>
        public void PlaySync(string file)
        {
            result = SndPlaySync(file, 0);
        }


        /// <summary>
        /// Opens every empty slot, pairing slot i with a file number counted up from SE_1; when the
        /// count reaches SE_10 that slot stays empty and counting resumes at SE_11. Files are
        /// looked up as APP_PATH\res\&lt;number&gt;.
        /// </summary>
        public static void InitSFXSounds()
        {
            int fileNO = SPDefines_Fields.SE_1;
            for (int i = 0; i <= 13; ++i)
            {
                if (fileNO == SPDefines_Fields.SE_10)
                {
                    fileNO = SPDefines_Fields.SE_11;
                    arrsndHandle[i] = IntPtr.Zero;
                    continue;

                }
                if (arrsndHandle[i] == IntPtr.Zero)
                {
                    string fileName = GraphicsEngine.APP_PATH + "\\res\\" + fileNO.ToString();
                    SndOpen(fileName, ref arrsndHandle[i]);
                }
                ++fileNO;
            }
        }

        //Release SFX Resoureces
        public static void ReleaseSFXResource()
        {
            // Stops looped music before closing the 14 effect handles and zeroing their slots.
            if (rp != null)
            {
                rp.Stop();
                rp = null;
            }
            for (int i = 0; i < 14; ++i)
            {
                if (arrsndHandle[i] != IntPtr.Zero)
                {
                    SndClose(arrsndHandle[i]);
                    arrsndHandle[i] = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// When a looping player exists, only that player is stopped; otherwise the one-shot handle
        /// is closed and zeroed and SndStop is called. The result fields are reset to Fail first,
        /// so afterwards they show this call's outcome.
        /// </summary>
        public static void Stop()
        {
            lock (synObject)
            {
                try
                {
                    if (rp != null)
                    {
                        rp.Stop();
                        rp = null;
                    }
                    else
                    {
                        resultSndClose = 0x80004005;
                        resultSndStop = 0x80004005;
                        resultSndClose = SndClose(sndHandle);
                        sndHandle = IntPtr.Zero;
                        resultSndStop = SndStop(SND_SCOPE_PROCESS, IntPtr.Zero);
                    }
                }
                catch
                {
                }
            }
        }

    }

}
