using System;
using System.Diagnostics.CodeAnalysis;
#if !PocketPC
using System.Drawing;
#endif
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Castlevania_OoS
{
	public class FS
	{
		private static System.Type m_class = null;
		private static System.Reflection.Assembly m_asm = null;

		private static System.Reflection.Assembly get_class() {
			if(m_asm==null) {
			 try {
				m_asm = System.Reflection.Assembly.GetExecutingAssembly();
			 }
			 catch(Exception e)
			 {
			 }
			}
			return m_asm;
		}
		
		/// <summary>Represents an individual file in the .fs file archive </summary>
		protected internal class FSNode		{
			internal int id = - 1;
			internal int offset;
			internal int length;
			internal int unused;
			internal int type;
			internal bool recyclable = true;
			internal long accessTick;

			private static System.Reflection.Assembly get_class() {
				if(m_asm==null) {
				 try {
					m_asm = System.Reflection.Assembly.GetExecutingAssembly();
				 }
				 catch(Exception e)
				 {
				 }
				}
				return m_asm;
			}
			
			private static System.Type m_class = null;
			private static System.Reflection.Assembly m_asm = null;
			// stuff that gets loaded in when an FS is fetched
			internal sbyte[] data;
			internal System.Object rawObject;
			internal System.Object dashObject;
			internal System.Object[] meta;
			public FSNode()
			{
				InitBlock();
			}
			private void  InitBlock()
			{
				type = FSNT_VOID;
			}
		}
		
		// metadata type constants
		protected internal const int METATYPE_INT = 0;
		protected internal const int METATYPE_STRING = 1;
		
		
		// file types
		protected internal const int FSNT_VOID = 0;
		
		protected internal const int FSNT_DATA = 1;
		
		protected internal const int FSNT_IMAGE = 2;
		
		protected internal const int FSNT_SOUND = 3;
		
		protected internal const int FSNT_FONT = 4;
		
		protected internal const int FSNT_STRING = 5;
		
		protected internal const int FSNT_STRARRAY = 6;
		
		
		protected internal static FSNode[] fileTable = null;
		protected internal static long m_accessTick = 0L;
		
		protected internal static bool usesConsecutiveIDs = true;
		
		
		protected internal static bool imageHeapIsSeparate;
		protected internal static bool dontJitImages;
		
		// lets return a file given a fileID
		protected internal static FSNode findFile(int fileID)
		{
			if (fileTable == null)
				return null;
			if (usesConsecutiveIDs)
			{
				if (fileID < 0 || fileID >= fileTable.Length)
					return null;
				return fileTable[fileID];
			}
			
			// binary search the table for a matching id value
			int min = 0, max = fileTable.Length;
			
			while ((max - min) > 1)
			{
				int half = (min + max) / 2;
				
				int diff = fileTable[half].id - fileID;
				
				if (diff == 0)
				{
					min = max = half;
				}
				else if (diff > 0)
				{
					max = half;
				}
				else
				{
					min = half + 1;
				}
			}
			
			if (min >= fileTable.Length || fileTable[min].id != fileID)
				return null;
			
			return fileTable[min];
		}
		
		protected internal static void  createTable(int count)
		{
			fileTable = new FSNode[count];
			for (int i = 0; i < count; i++)
				fileTable[i] = new FSNode();
		}
		
		protected internal static Image getImageRaw(int fileID)
		{
			FSNode file = findFile(fileID);
			
			if (file == null)
				return null;
			
			file.accessTick = m_accessTick++;
			
			if (file.rawObject != null)
				return (Image) file.rawObject;
			
			if (file.data == null)
			{
				try 
				{
					if (fileID == 228 || fileID == 89 || (0 <= fileID && fileID <= 29) || (35 <= fileID && fileID <= 92) || (231 <= fileID && fileID <= 234))
					{
						file.rawObject = new System.Drawing.Bitmap(GraphicsEngine.APP_PATH + GraphicsEngine.RES_PATH + "/" + fileID);
						return (Image) file.rawObject;
					}
        	
					file.data = getFile("/" + fileID);
				}
				catch(System.Exception e) 
				{}
			}
			
			try
			{
				file.rawObject = createImage(file.data, 0, file.data.Length);
			}
			catch (System.ArgumentException e)
			{
				return null;
			}
			catch (System.OutOfMemoryException e)
			{
				// probably out of memory - free some space and try again
				if (dumpOldest() > 0)
					return getImageRaw(fileID);
				else
					return null;
			}
			catch (System.Exception e)
			{
				return null;
			}
			
			file.data = null;
			return (Image) file.rawObject;
		}
		
		// Remove old resources and the like to free memory
		public static int dumpOldest()
		{
			int oldestIndex = - 1;
			long lastAccessTick = m_accessTick;
			
			for (int i = 0; i < fileTable.Length; i++)
			{
				if (fileTable[i].recyclable)
				{
					if (fileTable[i].rawObject != null || fileTable[i].data != null)
					{
						if (lastAccessTick > fileTable[i].accessTick)
						{
							lastAccessTick = fileTable[i].accessTick;
							oldestIndex = i;
						}
					}
				}
			}
			
			if (oldestIndex > - 1)
			{
				if (fileTable[oldestIndex].rawObject != null)
				{
					if (fileTable[oldestIndex].rawObject.GetType().Equals(typeof(Bitmap)))
					{
						((Bitmap) fileTable[oldestIndex].rawObject).Dispose();
					}
					fileTable[oldestIndex].rawObject = null;
				}
				fileTable[oldestIndex].data = null;
				return 1;
			}
			return 0;
		}
		
		protected internal static System.Object getMeta(int fileID, int metaIndex)
		{
			FSNode file = findFile(fileID);
			
			if (file == null)
				return null;
			
			if (file.meta == null)
				return null;
			
			if (metaIndex >= file.meta.Length)
				return null;
			
			return file.meta[metaIndex];
		}
		
		// Loads the .fs 'header' file ie. fs00001
		protected internal static void  loadFS(System.String headerFile)
		{
			string fileName = GraphicsEngine.APP_PATH + GraphicsEngine.RES_PATH + headerFile;
			
			if (System.IO.File.Exists(fileName))
			{
				System.IO.BinaryReader reader = new System.IO.BinaryReader(System.IO.File.Open(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read));

				// read header
				DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
				int count = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
				DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
				int metaLen = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
				createTable(count);
				
				for (int i = 0; i < count; i++)
				{
					fileTable[i].id = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
					fileTable[i].offset = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
					fileTable[i].length = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
					fileTable[i].unused = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());

					fileTable[i].data = null;
					fileTable[i].rawObject = null;
					fileTable[i].dashObject = null;
					fileTable[i].meta = null;
					
					if (fileTable[i].id != i)
						usesConsecutiveIDs = false;
				}	
				
				while (metaLen > 0)
				{
					int fileID = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
					metaLen -= 4;
					int n = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
					metaLen -= 4;
					
					FSNode node = findFile(fileID);
					node.meta = new object[n];
					
					for (int i = 0; i < n; i++)
					{
						int type = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
						metaLen -= 4;
						
						switch (type)
						{
							case METATYPE_INT: 
								try
								{
									node.meta[i] = DashResourceProvider.INT_little_endian_TO_big_endian(reader.ReadInt32());
									metaLen -= 4;
								}
								catch (System.Exception e)
								{
								}
								break;
							
							case METATYPE_STRING: 
								try
								{
									node.meta[i] = readString(reader);
									metaLen -= ((System.String) node.meta[i]).Length + 1;
								}
								catch (System.Exception e)
								{
								}
								break;
							}
					}
				}
				
				reader.Close();
			}
		}
		
		protected internal static System.String readString(System.IO.BinaryReader reader)
		{
			System.String s = "";
			
			int c;
			try
			{
				while ((c = reader.Read()) > 0)
				{
					s = s + (char) c;
				}
			}
			catch (System.Exception e)
			{
			}
			
			return s;
		}

		public static bool unloadResource(int fileID)
		{
			FSNode obj = findFile(fileID);
			if (obj==null) {
				return false;
			}
			
			var found = (obj.data != null || obj.rawObject != null || obj.dashObject != null);
			obj.data = null;
			if (obj.rawObject != null) {
				if (obj.rawObject.GetType().Equals(typeof(Bitmap)))
				{
					((Bitmap)obj.rawObject).Dispose();
				}
			}
			obj.rawObject = null;
			obj.dashObject = null;
			obj.type = FSNT_VOID;
			
			return found;
		}
		
		public static void setRecyclable(int fileID, bool recyclable)
		{
			FSNode obj = findFile(fileID);
			if(obj==null)
			{
				return;
			}
			
			obj.recyclable = recyclable;
		}
		
		
		protected internal static int writeRMS(int id, sbyte[] data)
		{
			try {
				setRecord(id, data, 0, data.Length);
				return data.Length;
			}
			catch (System.Exception e)
			{
				return - 1;
			}
		}

		protected internal static sbyte[] readRMS(int id)
		{
			try {
				return getRecord(id);
			}
			catch (System.Exception e)
			{
				return null;
			}
		}
		
		
		private const string RMS_BASE_FILE = "rms";
		
		// number of pages to store per file
		// rms file sizes are limited and often too small (or nonexistent?) to load in all
		// assets on startup, which sometime is the only time to write to them.
		private const int PAGES_PER_FILE = 15;

		protected internal static bool checkRecord(int page)
		{
			int fileNum = page / PAGES_PER_FILE;
			int pageNum = page % PAGES_PER_FILE;
			pageNum++; // adjust for 1-based record store
			
			NRecordStore rsFile = openRS(fileNum);
			int size = - 1;
			try {
				size = rsFile.getRecordSize(pageNum);
				rsFile.closeRecordStore();
			}
			catch (System.Exception e)
			{
				try {
					rsFile.closeRecordStore();
				}
				catch (System.Exception e2)
				{
				}
			}
			
			return (size > - 1);
		}
		
		// returns the amount RAM freed
		protected internal static int freeMem()
		{
			return dumpOldest();
		}
		
		//Stores a page of data in the rms file
		private static void  setRecord(int page, sbyte[] data, int offset, int length)
		{
			int fileNum = page / PAGES_PER_FILE;
			int pageNum = page % PAGES_PER_FILE;
			int id = (pageNum + 1);
			pageNum++; // adjust for 1-based record store
			
			NRecordStore rsFile = openRS(fileNum);
			try {
				if (id >= rsFile.getNextRecordID()) {
					writeEmpty(id, rsFile);
				}
				
				rsFile.setRecord(id, data, offset, length);
				
				rsFile.closeRecordStore();
				return ;
			}
			catch (System.Exception e)
			{
				try {
					rsFile.closeRecordStore();
				}
				catch (System.Exception e2)
				{
				}
				throw e;
			}
		}
		
		// write empty records upto key
		// make room for the record that we are eventually going to add
		private static void  writeEmpty(int key, NRecordStore rs)
		{
			sbyte[] data = null;
			
			int key2 = rs.getNextRecordID();
			
			while (key >= key2++)
			{
				if (data == null)
				{
					data = new sbyte[1];
				}
				rs.addRecord(data, 0, data.Length);
			}
		}
		
		private static NRecordStore openRS(int fileNum)
		{
			NRecordStore rsFile = null;
			
			// open or create the record store
			
			// create the filename for this RMS page
			String fileName = RMS_BASE_FILE + fileNum;
			try {
				rsFile = NRecordStore.openRecordStore(fileName, true);
			}
			catch (System.Exception e)
			{
			}
			
			return rsFile;
		}
		
		//Retrieves a page of data from an rms store
		private static sbyte[] getRecord(int page)
		{
			int fileNum = page / PAGES_PER_FILE;
			int pageNum = page % PAGES_PER_FILE;
			int id = pageNum + 1;

			NRecordStore rsFile = openRS(fileNum);
			sbyte[] rdata = null;
			
			try {
				rdata = rsFile.getRecord(id);
				rsFile.closeRecordStore();
			}
			catch (System.Exception e)
			{
				try{
				rsFile.closeRecordStore();
				} catch(Exception e2) {}
				throw e;
			}

			return rdata;
		}
		
		public static char[] ToCharArray(sbyte[] sByteArray)
		{
			return System.Text.Encoding.UTF8.GetChars(ToByteArray(sByteArray));
		}
		
		public static char[] ToCharArray(byte[] byteArray)
		{
			return System.Text.Encoding.UTF8.GetChars(byteArray);
		}
		
		//Performs a cast from sbyte to byte
		public static byte[] ToByteArray(sbyte[] sbyteArray)
		{
			byte[] byteArray = null;
			if (sbyteArray != null)
			{
				byteArray = new byte[sbyteArray.Length];
				for (int index = 0; index < sbyteArray.Length; index++)
					byteArray[index] = (byte) sbyteArray[index];
			}
			return byteArray;
		}
		
		//Performs a cast from byte to sbyte
		public static sbyte[] ToByteArray(byte[] sbyteArray)
		{
			sbyte[] byteArray = null;
			if (sbyteArray != null)
			{
				byteArray = new sbyte[sbyteArray.Length];
				for (int index = 0; index < sbyteArray.Length; index++)
					byteArray[index] = (sbyte) sbyteArray[index];
			}
			return byteArray;
		}
		
		//Converts a string to a byte array
		public static byte[] ToByteArray(System.String sourceString)
		{
			return System.Text.Encoding.UTF8.GetBytes(sourceString);
		}
		
		//Converts an array of object-type instances to a byte array
		public static byte[] ToByteArray(System.Object[] tempObjectArray)
		{
			byte[] byteArray = null;
			if (tempObjectArray != null)
			{
				byteArray = new byte[tempObjectArray.Length];
				for (int index = 0; index < tempObjectArray.Length; index++)
					byteArray[index] = (byte) tempObjectArray[index];
			}
			return byteArray;
		}
		
		public static sbyte[] ToSByteArray(byte[] byteArray)
		{
			sbyte[] sbyteArray = null;
			if (byteArray != null)
			{
				sbyteArray = new sbyte[byteArray.Length];
				for (int index = 0; index < byteArray.Length; index++)
					sbyteArray[index] = (sbyte) byteArray[index];
			}
			return sbyteArray;
		}
		
		//Reads a number of bytes from the current source Stream and writes the data to the target source
		public static int ReadInput(System.IO.Stream sourceStream, sbyte[] target, int start, int count)
		{
			// Returns 0 bytes if not enough space in target for minimum
			// setting of 1 byte .
			if (target.Length == 0)
				return 0;
			
			byte[] receiver = new byte[target.Length];
			int bytesRead = sourceStream.Read(receiver, start, count);
			
			// Returns -1 to indicate that the end of the stream has been reached.
			if (bytesRead == 0)
				return - 1;

			// Copy byte-per-byte into target
			for (int i = start; i < start + bytesRead; i++)
				target[i] = (sbyte) receiver[i];
			
			return bytesRead;
		}
		
		//Reads a number of characters from the current source TextReader and writes the data to the target byte array
		public static int ReadInput(System.IO.TextReader sourceTextReader, byte[] target, int start, int count)
		{
			//Returns 0 bytes if not enough space in target for minimum setting of 1 char .
			if (target.Length == 0)
				return 0;
			
			char[] charArray = new char[target.Length];
			int bytesRead = sourceTextReader.Read(charArray, start, count);
			
			// Returns -1 to indicate that the end of the stream has been reached.
			if (bytesRead == 0)
				return - 1;

			// Copy byte-per-byte into target
			for (int index = start; index < start + bytesRead; index++)
				target[index] = (byte) charArray[index];
			
			return bytesRead;
		}
		
		
		protected internal static sbyte[] getFile(String filename)
		{
			MemoryStream imageStream = null;
			
			imageStream = new System.IO.MemoryStream();
			
			String path = String.Intern(GraphicsEngine.APP_PATH + GraphicsEngine.RES_PATH + filename);
			Monitor.Enter(path);
			try
			{
				if (System.IO.File.Exists(path))
				{
					try 
					{
						using (System.IO.FileStream fileStream = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
						{
							BinaryReader reader = new BinaryReader(fileStream);
							if (reader == null)
								return null;

							sbyte[] imageData = new sbyte[256];
								
							try 
							{
								int byteCount = ReadInput(reader.BaseStream, imageData, 0, imageData.Length);
								
								while (byteCount > 0)
								{
									imageStream.Write(ToByteArray(imageData), 0, byteCount);

									byteCount = ReadInput(reader.BaseStream, imageData, 0, imageData.Length);
								}
							}
							catch (System.Exception exception)
							{
								try
								{
									reader.Close();
									return null;
								}
								catch (System.Exception e)
								{
									return null;
								}
							}
							
							reader = null;
							return ToByteArray(imageStream.ToArray());
						}

					}
					catch (System.Exception exception)
					{
					}
				}
			}
			finally
			{
				Monitor.Exit(path);
			}
			return null;
		}
		
		public static System.Drawing.Bitmap createImage(sbyte[] imageData, int imageOffset, int imageLength)
		{
			byte[] pixels = new byte[imageData.Length];
			System.Buffer.BlockCopy(imageData, 0, pixels, 0, imageData.Length);

			var inputMem = new MemoryStream(pixels, imageOffset, imageLength);

			Bitmap newImage = new System.Drawing.Bitmap(inputMem);
			
			return newImage;
		}
	}
}
