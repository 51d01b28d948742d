/*
 * Decodes a bitmap from imageLength signed bytes starting at imageOffset, copying them into an
 * unsigned buffer read through a memory stream.
 */
using System.Drawing;
using System.IO;

namespace Castlevania_OoS
{
	public class NImage
	{
		public NImage()
		{
		
		}
		public static Image createImage(sbyte[] imageData, int imageOffset, int imageLength)
		{
			byte[] imageBytes = new byte[imageLength];
			for (int i = 0; i < imageLength; i++)
			{
				imageBytes[i] = (byte)imageData[imageOffset + i];
			}
			MemoryStream ms = new MemoryStream(imageBytes, 0, imageLength);
			return new Bitmap(ms);
		}
	}
}
