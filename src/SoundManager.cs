/*
 * Plays music and sound effects through the FSOUND functions imported from fmodce.dll. Each Play
 * overload makes sure the library is initialized and, when it needs a new stream, turns its input
 * into a pointer: either a pinned ANSI file name or a pinned copy of a stream's bytes. It then
 * opens a stream on that pointer and plays it on channel 0. The current stream lives in the static
 * soundHandle and soundStream, while effects keep one cached handle per slot in arrSoundHandle.
 * The Stop methods stop the current stream, unpin buffers through ReleaseResources, close the
 * library and set SoundSystemClosed so that the next effect call initializes it again.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace Castlevania_OoS
{
    public class SoundManager
    {
        private static IntPtr soundStream = IntPtr.Zero;
        private static Object lockSound = new Object();
        private int i;
        [DllImport("fmodce.dll", EntryPoint = "FSOUND_Init", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool Init(Int32 mixrate, Int32 maxsoftwarechannels, Int32 flags);
        [DllImport("fmodce.dll", EntryPoint = "FSOUND_Stream_GetLength", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern Int32 GetLength(IntPtr fstream);
        [DllImport("fmodce.dll", EntryPoint = "FSOUND_Stream_GetPosition", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern UInt32 GetPosition(IntPtr fstream);
        [DllImport("fmodce.dll", EntryPoint = "FSOUND_Stream_Open", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr Open(IntPtr data, Int32 mode, Int32 offset, Int32 length);
        [DllImport("fmodce.dll", EntryPoint = "FSOUND_Stream_Play", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Int32 Play(int channel, IntPtr fstream);
        [DllImport("fmodce.dll", EntryPoint = "FSOUND_Stream_SetPosition", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Boolean SetPosition(IntPtr fstream, UInt32 position);
        [DllImport("fmodce.dll", EntryPoint = "FSOUND_Stream_Stop", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Boolean Stop(IntPtr fstream);
        [DllImport("fmodce.dll", EntryPoint = "FSOUND_Close", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern void Close();
        [DllImport("fmodce.dll", EntryPoint = "FSOUND_Stream_Close", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Boolean CloseStream(IntPtr fstream);

        /// <summary>
        /// Cached stream handle per effect slot, indexed by effect id minus SPDefines_Fields.SE_1,
        /// so valid slots are 0 to 13; a zero entry means the slot is not opened yet.
        /// </summary>
        static IntPtr[] arrSoundHandle = new IntPtr[14];
		


        /// <summary>
        /// Pins the bytes of the latest file name; GetStream(string) frees the previous pin first,
        /// so only one name is pinned at a time.
        /// </summary>
        private static GCHandle hfile;
        private static GCHandle hstream;


        /// <summary>
        /// Encodes the name in the system default code page with a trailing zero byte, pins it and
        /// returns its address, which stays valid until the next call or ReleaseResources.
        /// </summary>
        public static IntPtr GetStream(string filename)
        {
            byte[] bytes = Encoding.Default.GetBytes(filename + "\0");
            if (hfile.IsAllocated)
                hfile.Free();
            hfile = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            IntPtr ptr = hfile.AddrOfPinnedObject();
            return ptr;
        }

        public static IntPtr GetStream(Stream stream)
        {
            // Copies the whole stream from its current position into one buffer sized to Length,
            // using a single Read call; the buffer stays pinned until ReleaseResources.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, (int)stream.Length);
            hstream = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            if (Environment.Version.Major == 1)
            {
                return new IntPtr(hstream.AddrOfPinnedObject().ToInt32() + 4);
            }
            return hstream.AddrOfPinnedObject();
        }

        /// <summary>
        /// The stream is read only while soundStream is zero, so later calls replay the first
        /// stream's bytes until ReleaseResources clears it; for example, two calls with different
        /// streams both play the first one.
        /// </summary>
        public static void Play(Stream stream)
        {
            Init(44100, 16, 0);
            if (soundStream == IntPtr.Zero)
            {
                soundStream = GetStream(stream);
            }
            soundHandle = Open(soundStream, 256, 0, 0);
            Play(0, soundHandle);
        }

        private static IntPtr soundHandle;

        /// <summary>
        /// True until effect code has called Init, and set true again whenever a Stop method closes
        /// the library; effect playback checks it so that Init runs once per open.
        /// </summary>
        private static bool SoundSystemClosed = true;

        /// <summary>
        /// Opens the pinned name with one of two mode values, chosen by whether loop is -1, and
        /// plays only when Open returns a nonzero handle; exceptions are swallowed, so a failure is
        /// silent.
        /// </summary>
        public static void Play(string fileName, Int32 loop)
        {
            try
            {
                Init(44100, 16, 0);
                soundStream = GetStream(fileName);
                if (loop == -1)
                {
                    soundHandle = Open(soundStream, 139314, 0, 0);
                }
                else
                {
                    soundHandle = Open(soundStream, 139568, 0, 0);
                }
                if (soundHandle != IntPtr.Zero)
                {
                    Play(0, soundHandle);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Maps nFileId to slot nFileId - SE_1 and ignores ids outside 0 to 13; for example, SE_1 +
        /// 3 uses slot 3. A slot's stream is opened on first use and its handle is replayed after
        /// that.
        /// </summary>
        public static void Play(string fileName, Int32 loop, int nFileId)
        {
            try
            {
                if (SoundSystemClosed == true)
                {
                    Init(44100, 16, 0);
                    SoundSystemClosed = false;
                }
                if ((nFileId - SPDefines_Fields.SE_1) >= 0 && (nFileId - SPDefines_Fields.SE_1) <= 13)
                {
                    if (arrSoundHandle[nFileId - SPDefines_Fields.SE_1] == IntPtr.Zero)
                    {
                        Init(44100, 16, 0);
                        soundStream = GetStream(fileName);
                        arrSoundHandle[nFileId - SPDefines_Fields.SE_1] = Open(soundStream, 256, 0, 0);
                    }

                    if (arrSoundHandle[nFileId - SPDefines_Fields.SE_1] != IntPtr.Zero)
                    {
                        Play(0, arrSoundHandle[nFileId - SPDefines_Fields.SE_1]);
                    }

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Opens every still-empty slot, pairing slot i with the file numbered by a counter that
        /// starts at SE_1 and rises by one per slot; files are looked up as
        /// APP_PATH/res/&lt;number&gt;.
        /// </summary>
        public static void InitSFXSounds()
        {
            int fileNO = SPDefines_Fields.SE_1;
            for (int i = 0; i <= 13; ++i)
            {
                // When the counter reaches SE_10, this slot stays empty and the counter jumps to
                // SE_11 without loading, so the following slots hold SE_11 onward.
                if (fileNO == SPDefines_Fields.SE_10)
                {
                    fileNO = SPDefines_Fields.SE_11;
                    arrSoundHandle[i] = IntPtr.Zero;
                    continue;

                }
                if (arrSoundHandle[i] == IntPtr.Zero)
                {
                    if (SoundSystemClosed == true)
                    {
                        Init(44100, 16, 0);
                        SoundSystemClosed = false;
                    }
                    string fileName = GraphicsEngine.APP_PATH + "/res/" + fileNO.ToString();
                    soundStream = GetStream(fileName);
                    arrSoundHandle[i] = Open(soundStream, 256, 0, 0);
                }
                ++fileNO;
            }
        }

        /// <summary>
        /// Cached effect handles are not touched here; ReleaseSFXResource clears them separately.
        /// </summary>
        public static void Stop()
        {
            try
            {
                Stop(soundHandle);
                ReleaseResources();
                Close();
                SoundSystemClosed = true;
            }
            catch (Exception ex)
            {
            }
        }

        public static void StopandClose()
        {
            try
            {
                Stop(soundHandle);
                // The current stream must be closed before ReleaseResources zeroes soundHandle,
                // after which the handle would be lost.
                if (soundHandle != IntPtr.Zero) CloseStream(soundHandle);
                ReleaseResources();
                Close();
                SoundSystemClosed = true;
            }
            catch (Exception ex)
            {
            }
        }

        //Release SFX Resoureces
        public static void ReleaseSFXResource()
        {
            // Closes each opened effect stream and zeroes its slot, so the next InitSFXSounds or
            // effect play opens it again.
            for (int i = 0; i < 14; ++i)
            {
                if (arrSoundHandle[i] != IntPtr.Zero)
                {
                    CloseStream(arrSoundHandle[i]);
                    arrSoundHandle[i] = IntPtr.Zero;
                }
            }
        }

        public static void Stop(Boolean bIsSFX)
        {
            try
            {
                Stop(soundHandle);
                ReleaseResources();
                Close();
                SoundSystemClosed = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Zeroing soundStream makes the next Play(Stream) read its stream again; the IsAllocated
        /// checks let this run when nothing is pinned or twice in a row.
        /// </summary>
        public static void ReleaseResources()
        {
            soundHandle = IntPtr.Zero;
            soundStream = IntPtr.Zero;
            if (hfile.IsAllocated)
            {
                hfile.Free();
            }
            if (hstream.IsAllocated)
            {
                hstream.Free();
            }
        }

        /// <summary>
        /// Reports on whichever stream soundHandle holds, which is the last one opened by a
        /// non-effect Play.
        /// </summary>
        public Int32 GetLengthofSound(string fileName)
        {
            return GetLength(soundHandle);
        }

        public UInt32 GetCurrentPosition(string fileName)
        {
            return GetPosition(soundHandle);
        }

    }
}
