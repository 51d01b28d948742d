/*
 * Static hub for the screen size, cached resources, timers, random numbers and sound. Resources
 * live on FS nodes, which it tags with a type and an access tick, and decoded objects are cached
 * on the node so that repeated requests return the same object. When creating an image fails, it
 * evicts old nodes through FS.dumpOldest. Each timer is stored as a start time plus a pause stamp,
 * and timer 0 is created by the constructor. Sound requests are filtered by the current mode and
 * routed to one of two sound managers depending on the device flag.
 */
using System;

namespace Castlevania_OoS
{
	/// <summary>
	/// Summary description for DashResourceProvider.
	/// </summary>
	public class DashResourceProvider : FS
	{
		/// <summary> Sound message variables </summary>
		public static int SOUND_OFF = 0;
		/// <summary>
		/// Modes held in m_soundOn. In music mode only ids up to OLD_SND_9 play. In effects mode,
		/// ids from SND_1 to OLD_SND_9 are skipped.
		/// </summary>
		public static int SOUND_MUSIC = 1;
		public static int SOUND_SE = 2;
		/// <summary>
		/// Set by playSound once a request passes the mode filters, even when playback is then
		/// skipped because of a system interruption.
		/// </summary>
		public static int m_currSound = - 1;
		public static bool m_soundEffect = false;
		private static int m_loopCount = - 1;
		/// <summary>
		/// playSound holds this lock around the actual player calls.
		/// </summary>
		public static object lockSound = new object();
		
		/// <summary> Declarations  </summary>
		public static int ScreenWidth
		{
			get
			{
				if (m_canvas == null)
					return 0;
				return m_canvas.getWidth();
			}
			
		}
		/// <summary>
		/// Uses the canvas's usable height; the value is 0 until the constructor has set the
		/// canvas.
		/// </summary>
		public static int ScreenHeight
		{
			get
			{
				if (m_canvas == null)
					return 0;
				return m_canvas.UsableHeight;
			}
			
		}
		private static AEERect m_rect;
		private long m_maxBytes;
		/// <summary>
		/// Parallel arrays of start times and pause stamps in milliseconds, with room for 10
		/// timers; a pause stamp of 0 means the timer is running.
		/// </summary>
		public static int[] m_timers;
		public static int[] m_timerPauses;
		private static string m_LeftSoftKey = "";
		public static string m_RightSoftKey = "";
        
		public static string LeftSoftKey
		{
			get
			{
				return m_LeftSoftKey;
			}
			
			set
			{
				m_LeftSoftKey = value;
			}
			
		}
		public static string RightSoftKey
		{
			get
			{
				return m_RightSoftKey;
			}
			
			set
			{
				m_RightSoftKey = value;
			}
			
		}
		private static int m_soundOn = SOUND_MUSIC;
		internal virtual long MaxBytesAllowed
		{
			set
			{
				m_maxBytes = value;
			}
			
		}
        
		private static DashEngine m_canvas = null;
		public static bool loopSound = false;
		public static int m_soundStep = - 1;
        
        
		/// <summary>
		/// When the current mode is effects, the effects player is stopped before the mode changes,
		/// even if the new mode is effects again. Switching to off also stops playback through
		/// stopSound.
		/// </summary>
		public static void  setSound(int on)
		{
			if (m_soundOn == SOUND_SE)
			{
				SoundManager.Stop(true);
			}
			m_soundOn = on;
			if (m_soundOn == SOUND_OFF)
			{
				stopSound(false);
			}
		}
		public static int getSoundOn()
		{
			return m_soundOn;
		}
        
        
		private static Random m_Random = new Random();
		public static int LoopCount
		{
			get
			{
				return m_loopCount;
			}
			
		}
		public static int AppTime
		{
			get
			{
				return getTime(0);
			}
			
		}
		public static int m_nNumTimers = 0;
        
		/// <summary> Constructor </summary>
		public DashResourceProvider(DashEngine handler, string headerFile)
		{
			m_canvas = handler;
			
			// The canvas must already be set at this point, because ScreenWidth and ScreenHeight
			// read it.
			m_rect = new AEERect(0, 0, ScreenWidth, ScreenHeight);
            
			// Init FileSystem
			FS.loadFS(headerFile);
            
			// Init Timers
			int currentTime = GraphicsEngine.CurrentTimeMillis();
			// Timer 0 is the app clock behind AppTime. addTimer hands out the remaining ids, 1 to
			// 9, in order.
			m_timers = new int[10];
			m_timerPauses = new int[10];
			m_timers[0] = currentTime;
			m_timerPauses[0] = 0;
			m_nNumTimers = 1;
		}
		
        
		/// <summary> functions </summary>
		public static void  setScreenArea()
		{
			try
			{
				// Waits 100 ms before reading the canvas size again; an interrupted sleep is
				// ignored.
				System.Threading.Thread.Sleep(100);
			}
			catch (System.Exception e)
            { } //ignore
            
			m_rect = new AEERect(0, 0, ScreenWidth, ScreenHeight);
		}
		/// <summary>
		/// Builds a new rectangle on each call, so callers may change it freely.
		/// </summary>
		public static AEERect getScreenArea()
		{
			return new AEERect(0, 0, ScreenWidth, ScreenHeight);
		}
        
		public static int getRand(int min, int max)
		{
			if (min > max)
			{
				int temp = min;
				min = max;
				max = temp;
			}
            
			// The range is inclusive. getRand(7, 3) is swapped to min 3 and max 7, the modulus is
			// 5, and the result is 0 to 4 plus 3, which gives 3 to 7.
			int ret = Math.Abs(((m_Random.Next()) & 0x7fffffff) % (Math.Abs(max - min + 1)));
			ret = ret + min;
            
			return ret;
		}
		public static DashImage getImage(int fileID)
		{
            
			// An unknown id throws here instead of returning null. Every lookup takes the next
			// shared access tick, which FS.dumpOldest uses to find the oldest nodes.
			FS.FSNode node = FS.findFile(fileID);
            
			if (node == null)
			{
				throw new System.SystemException("getimage could not find file " + fileID + "\n");
			}
            
			// record a timestamp for last access
			node.accessTick = FS.m_accessTick++;
            
			if (node.dashObject != null)
			{
				return (DashImage) node.dashObject;
			}
            
			// Retries until a DashImage is created. After a failure, if dumpOldest reports 0 or
			// less the exception is rethrown; otherwise two more nodes are dumped before the next
			// try.
			while (node.dashObject == null)
			{
				try
				{
					node.dashObject = new DashImage(fileID);
				}
				catch (System.Exception e)
				{
					// unable to create permanent image
					// out of memory? delete old files till we can allocate, and give up once none is left
					if (FS.dumpOldest() <= 0)
						throw;
					FS.dumpOldest();
					FS.dumpOldest();
				}
			}
            
			return (DashImage) node.dashObject;
		}
		public static DashFont getFont(int fileID)
		{
			FS.FSNode node = FS.findFile(fileID);
            
			if (node == null)
			{
				return null;
			}
            
			node.accessTick = FS.m_accessTick++;
			// Type 0 marks a node not yet claimed, and the first call turns it into a font node of
			// type 4 with a cached DashFont. A node already claimed as another type returns null.
			if (node.type == 0)
			{
				// morph node into a font
				node.type = 4;
				node.dashObject = new DashFont(fileID);
				return (DashFont) node.dashObject;
			}
			else if (node.type == 4)
			{
				return (DashFont) node.dashObject;
			}
            
			return null;
		}
		public static sbyte[] getBinary(int fileID)
		{
			FS.FSNode node = FS.findFile(fileID);
            
			if (node == null)
			{
				return null;
			}
            
			node.accessTick = FS.m_accessTick++;
			// Claims the node as type 1 and loads the raw bytes only once, using a path made of a
			// slash and the decimal id. Later calls return the same array.
			if (node.type == 0)
			{
				node.type = 1;
			}
            
			if (node.data == null)
			{
				node.data = FS.getFile("/" + fileID);
			}
            
			return node.data;
		}
		public static System.String[] getStringArray(int fileID)
		{
			FS.FSNode node = FS.findFile(fileID);
            
			if (node == null)
			{
				return null;
			}
            
			node.accessTick = FS.m_accessTick++;
            
			// Claims the node as type 6. After the first split, the array is cached in rawObject
			// and the raw bytes are dropped, so the file is decoded only once.
			if (node.type == 0)
			{
				node.type = 6;
			}
            
            
			if (node.rawObject == null)
			{
				if (node.data == null)
				{
					node.data = FS.getFile("/" + fileID);
				}
                
				// convert data to string array, and cache object
				string s = new string(FS.ToCharArray(FS.ToByteArray(node.data)));
				node.rawObject = StringSplit(s);
				node.data = null;
			}
            
			return (System.String[]) node.rawObject;
		}

		/// <summary>
		/// Splits on newlines, or on carriage returns when the text contains no newline, and trims
		/// each piece. Counting separators plus one, "a\nb\n" yields three entries, the last one
		/// empty. With CRLF text, Trim removes the leftover \r.
		/// </summary>
		private static System.String[] StringSplit(System.String input)
		{
			int count = 0;
			char c = '\n';

		    if (input.IndexOf(c) == -1)
		    {
		        input = input.Replace('\r', c);
		    }
            
			int index = 0;
			do
			{
				index = input.IndexOf(c, index) + 1;
				count++;
			}
			while (index != 0);
            
			System.String[] outArray = new System.String[count];
            
			index = 0;
			for (int i = 0; i < count; i++)
			{
				int end = input.IndexOf(c, index);
				if (end == -1)
				{
					outArray[i] = input.Substring(index).Trim();
				}
				else
				{
					outArray[i] = input.Substring(index, (end) - (index)).Trim();
				}
				index = end + 1;
			}
            
			return outArray;
		}

		public static System.String getString(int fileID)
		{
			FS.FSNode node = FS.findFile(fileID);
            
			if (node == null)
			{
				return null;
			}
            
			node.accessTick = FS.m_accessTick++;
            
			// Claims the node as type 5, then caches the decoded string in rawObject and drops the
			// raw bytes.
			if (node.type == 0)
			{
				node.type = 5;
			}
            
            
			if (node.rawObject == null)
			{
				if (node.data == null)
				{
					node.data = FS.getFile("/" + fileID);
				}
                
				// convert data to string, and cache object
				node.rawObject = new string(FS.ToCharArray(FS.ToByteArray(node.data)));
				node.data = null;
			}
            
			return (System.String) node.rawObject;
		}
		public static bool preloadImage(int fileID)
		{
			// getImage throws for unknown ids and never returns null, so the result depends on
			// whether FS can supply the raw image.
			return ((getImage(fileID) != null) && (FS.getImageRaw(fileID) != null));
		}
		public static bool preloadFont(int fileID)
		{
			return ((getFont(fileID) != null) && (FS.getImageRaw(fileID) != null));
		}
        
		public static int addTimer()
		{
			// Returns -1 once all 10 slots are taken; otherwise it returns the next id in order.
			if (m_nNumTimers == m_timers.Length)
			{
				return - 1;
			}
			else
			{
				int currentTime = AppTime;
				int tmp = m_nNumTimers;
				m_timers[m_nNumTimers] = currentTime;
				m_timerPauses[m_nNumTimers++] = 0;
				return tmp;
			}
		}
        
		public static void  resetTimer(int timerID)
		{
			if (timerID < 0 || timerID >= m_nNumTimers)
			{
				return ;
			}
			m_timers[timerID] = AppTime;
			m_timerPauses[timerID] = 0;
		}
		/// <summary>
		/// Out-of-range ids give -1. While a timer is paused, the expression reduces to the pause
		/// stamp minus the start, so the value freezes: started at 1000 and paused at 4000, it
		/// reads 3000 until resumed.
		/// </summary>
		public static int getTime(int timerID)
		{
			if (timerID < 0 || timerID >= m_nNumTimers)
			{
				return - 1;
			}
			else
			{
				if (m_timerPauses[timerID] != 0)
				{
					return GraphicsEngine.CurrentTimeMillis() - (m_timers[timerID] + (GraphicsEngine.CurrentTimeMillis() - m_timerPauses[timerID]));
				}
				else
				{
					return GraphicsEngine.CurrentTimeMillis() - m_timers[timerID];
				}
			}
		}
		public static void  pauseTimer(int timerID)
		{
			if (timerID < 0 || timerID >= m_nNumTimers)
			{
				return ;
			}
			else
			{
				m_timerPauses[timerID] = GraphicsEngine.CurrentTimeMillis();
			}
		}
		/// <summary>
		/// Moves the start forward by the length of the pause. Started at 1000, paused at 4000 and
		/// resumed at 6000, the start becomes 3000, and the timer reads 3000 right after resuming.
		/// </summary>
		public static void  resumeTimer(int timerID)
		{
			if (timerID < 0 || timerID >= m_nNumTimers)
			{
				return ;
			}
            
			if (m_timerPauses[timerID] == 0)
			{
				return ;
			}
			else
			{
				int currentTime = m_timers[timerID];
				int timerPause = (GraphicsEngine.CurrentTimeMillis() - m_timerPauses[timerID]);
				m_timers[timerID] = currentTime + timerPause;
				m_timerPauses[timerID] = 0;
			}
            
		}
		/// <summary>
		/// Every timer gets the same stamp, and timers that were already paused have their earlier
		/// stamp replaced.
		/// </summary>
		public static void  pauseAllTimers()
		{
			int currentTime = GraphicsEngine.CurrentTimeMillis();
			for (int i = 0; i < m_nNumTimers; i++)
			{
				m_timerPauses[i] = currentTime;
			}
		}
		public static void  resumeAllTimers()
		{
			int currentTime = GraphicsEngine.CurrentTimeMillis();
            
			for (int i = 0; i < m_nNumTimers; i++)
			{
				if (m_timerPauses[i] == 0)
					continue;
				int ctime = m_timers[i];
				int timerPause = (currentTime - m_timerPauses[i]);
				m_timers[i] = ctime + timerPause;
				m_timerPauses[i] = 0;
			}
		}
		/// <summary>
		/// Frees only the highest id, which addTimer then hands out again.
		/// </summary>
		public static void  removeLastTimer()
		{
			m_nNumTimers--;
			m_timers[m_nNumTimers] = 0;
			m_timerPauses[m_nNumTimers] = 0;
		}
        
		public static int INT_little_endian_TO_big_endian(int i)
		{
			// Reverses the byte order, so 0x11223344 becomes 0x44332211.
			return (((i & 0x000000ff) << 24) + ((i & 0x0000ff00) << 8) + ((i & 0x00ff0000) >> 8) + (((i >> 24) & 0x000000ff)));
		}
        
		public static void  cleanupMemory()
		{
			// Calls FS.freeMem up to 51 times and stops early once it reports nothing freed. It
			// then forces a collection, resets DashEngine's collect counter and sleeps 100 ms.
			for (int i = 0; i <= 50; i++)
			{
				if (FS.freeMem() <= 0)
					break;
			}
            
			GC.Collect();
			DashEngine.nGCCollectCall = 0;
            
			// Suspend the Thread for 100ms
			try
			{
				System.Threading.Thread.Sleep(100);
			}
			catch (System.Exception exc) 
			{
				//nothing
			}
		}
		public static bool unloadResource(int resID)
		{
			return FS.unloadResource(resID);
		}
        
		public static void playSound(int fileID, int loop, bool se)
		{
			try
			{
                // Requests for SE_10 are played as SE_11.
                if(fileID == SPDefines_Fields.SE_10)
                { fileID = SPDefines_Fields.SE_11; }

				if (m_soundOn == SOUND_OFF)
				{
                    return ;
				}
                
                if (m_soundOn == SOUND_MUSIC && fileID > SPDefines_Fields.OLD_SND_9)
                {
                    return;
                }

                if (m_soundOn == SOUND_SE && (fileID <= SPDefines_Fields.OLD_SND_9 && fileID >= SPDefines_Fields.SND_1))
                {
                    return;
                }

                // The file name is the id plus ".mp3" in the res folder under APP_PATH, so id 12
                // becomes res/12.mp3.
                string sFile = fileID.ToString();
				sFile += ".mp3";
                
                string sFilePath = GraphicsEngine.APP_PATH + "/res/" + sFile;


				m_currSound = fileID;
				m_soundEffect = se;
				m_loopCount = loop;
                
                // In effects mode, V6 devices call PlaySFX; other devices release SoundManager's
                // resources and then play. In music mode, Play is called on the matching manager.
                // Nothing plays during a system interruption, and exceptions are swallowed.
                lock(lockSound){
				if (m_soundOn == SOUND_SE)
				{
					if (!DashEngine.SystemInterrupted){
                        if (DashEngine.DeviceisV6)
                        {
                            SoundManagerV6.PlaySFX(sFilePath, fileID);
                        }
                        else
                        {
                            SoundManager.ReleaseResources();
                            SoundManager.Play(sFilePath, loop, fileID);
                        }
                    }
                }
                else
                {
                    if (!DashEngine.SystemInterrupted){
                        if (DashEngine.DeviceisV6)
                        {
                            SoundManagerV6.Play(sFilePath, loop);
                        }
                        else
                        {
                            SoundManager.Play(sFilePath, loop);
                        }
                    }
                }
            }

			}
			catch (System.Exception e)
			{}
		}
		public static void  stopSound(bool unload)
		{
			try
			{
                // V6 devices stop SoundManagerV6. Other devices stop SoundManager, passing true in
                // effects mode. Exceptions are ignored.
                if(DashEngine.DeviceisV6)
                {
                    SoundManagerV6.Stop();
                }
                else if (m_soundOn == SOUND_SE)
                {
                    SoundManager.Stop(true);
                }
                else
                {
                    SoundManager.Stop();
                }
			}
			catch (System.Exception e)
			{}
		}
	}
}
