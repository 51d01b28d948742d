/*
 * Static helpers that save and load ints, strings and raw bytes in FS record storage keyed by an
 * int ID. They report success by comparing the written length with the expected length.
 */
namespace Castlevania_OoS
{
	public class DashStorage
	{
		/// <summary>
		/// stores an int into an rms file, returns true if the storage was successful
		/// </summary>
		public static bool storeInt(int id, int i)
		{
			// toBytes yields little-endian bytes, so success means exactly 4 bytes were written.
			return FS.writeRMS(id, toBytes(i)) == 4;
		}

		public static bool storeString(int id, string str)
		{
			return FS.writeRMS(id, FS.ToSByteArray(FS.ToByteArray(str))) == str.Length;
		}

		public static bool storeData(int id, sbyte[] data)
		{
			return FS.writeRMS(id, data) == data.Length;
		}

		public static int loadInt(int id)
		{
			sbyte[] data = FS.readRMS(id);

			int i = 0;

			// A missing or short record returns -1, which is also what a stored -1 reads back as.
			if (data == null || data.Length < 4)
				return -1;

			i |= (data[3] & 0xFF) << 24;
			i |= (data[2] & 0xFF) << 16;
			i |= (data[1] & 0xFF) << 8;
			i |= data[0] & 0xFF;

			return i;
		}


		public static string loadString(int id)
		{
			sbyte[] data = FS.readRMS(id);

			if (data == null)
				return "";

			return new string(FS.ToCharArray(FS.ToByteArray(data)));
		}

		public static sbyte[] loadData(int id)
		{
			return FS.readRMS(id);
		}

		public static bool init(int sizeInBytes)
		{
			return true;
		}

		public static bool checkFile(int id)
		{
			return FS.checkRecord(id);
		}

		protected internal static sbyte[] toBytes(int i)
		{
			sbyte[] data = new sbyte[4];

			// Lowest byte first; for example, 0x01020304 becomes {4, 3, 2, 1}, and loadInt
			// reverses this order.
			data[0] = (sbyte)((i & 0xFF)); //  >> 0
			data[1] = (sbyte)((i >> 8 & 0xFF));
			data[2] = (sbyte)((i >> 16 & 0xFF));
			data[3] = (sbyte)((i >> 24 & 0xFF));

			return data;
		}

		private DashStorage()
		{
		}
	}
}
