/*
 * Wraps a horizontal sprite strip stored in FS. It works out the frame width and frame count from
 * the image width, and it draws one frame by cutting that region out of the strip. The image is
 * fetched from FS by id on every draw, so only the id and the derived sizes are kept here. The
 * frame layout comes from the caller or from the file's metadata.
 */
using System;

namespace Castlevania_OoS
{
	/// <summary>
	/// Summary description for DashImage.
	/// </summary>
	public class DashImage
	{
		/// <summary>
		/// This is the width of one frame, not of the whole strip. DashBorderedRect steps its tiles
		/// by this value.
		/// </summary>
		public virtual int Width
		{
			get
			{
				return m_frameSize;
			}
			
		}
		public virtual int Height
		{
			get
			{
				return height;
			}
			
		}
        
		/// <summary> // this method sets up class member data for drawImage </summary>
		private void  init(int id, int frameSize, int numFrames)
		{
			m_resId = id;
			m_frameSize = frameSize;
			m_numFrames = numFrames;
            
            // If the image cannot be loaded, the caller's sizes stay as given and width and height
            // stay 0.
            System.Drawing.Image img = FS.getImageRaw(id);
            if (img == null)
            { 
                return;
            }

            width = img.Width;
            height = img.Height;
            
            // numFrames takes priority when both are given. A 96-wide strip with numFrames 4 gets
            // 24-wide frames, and frameSize 32 with numFrames 0 gives 3 frames.
            if (numFrames > 0)
            {
                // frameSize must be calculated
                m_frameSize = width / numFrames;
            }
            else if (frameSize > 0)
            {
                // numFrames must be calculated
                m_numFrames = width / frameSize;
            }
            else
            {
                // assume one frame of the size of the image
                m_numFrames = 1;
                m_frameSize = width;
            }
        }
		
		public DashImage(int fileID)
		{
			// Missing or zero metadata leaves the value at 0, which init treats as unknown and
			// works out from the image width.
			int newFrameSize = 0, newNumFrames = 0, tempVal;
			if (FS.getMeta(fileID, METADATA_IMAGE_FRAMESIZE) != null)
			{
				tempVal = (int) FS.getMeta(fileID, METADATA_IMAGE_FRAMESIZE);
				if (tempVal != 0)
				{
					newFrameSize = tempVal;
				}
			}
			else
				newFrameSize = 0;
            
			if (FS.getMeta(fileID, METADATA_IMAGE_NUMFRAMES) != null)
			{
				tempVal = (int) FS.getMeta(fileID, METADATA_IMAGE_NUMFRAMES);
				if (tempVal != 0)
				{
					newNumFrames = tempVal;
				}
			}
			else
				newNumFrames = 0;
            
			init(fileID, newFrameSize, newNumFrames);
		}
		
		public DashImage(int fileID, int frameSize, int numFrames)
		{
			init(fileID, frameSize, numFrames);
		}
        
		public static void  drawImage(GraphicsEngine g, System.Drawing.Image img, int sx, int sy, int iox, int ioy, int w, int h, int align)
		{
			g.drawRegion(img, iox, ioy, w, h, GraphicsEngine.TRANS_NONE, sx, sy, align);
		}
        
		public static void  drawImageFlipped(GraphicsEngine g, System.Drawing.Image img, int sx, int sy, int iox, int ioy, int w, int h, int align, int transform)
		{
			g.drawRegion(img, iox, ioy, w, h, transform, sx, sy, align);
		}
        
		public virtual void  draw(GraphicsEngine g, int x, int y, int frame, int align)
		{
			//  IMAGE INTERFACE draw(self, fileID, sx, sy, iox, ioy, w, h, trans)
			System.Drawing.Image img = FS.getImageRaw(m_resId);
			if (img == null)
			{
				return ;
			}
			try
			{
				// Frame n starts n frame widths into the strip, so frame 2 of 24-wide frames is
				// read from x 48. The frame number is not range-checked here, and exceptions from
				// drawing are swallowed.
				drawImage(g, img, x, y, frame * m_frameSize, 0, m_frameSize, height, align);
			}
			catch(System.Exception e)
			{
			}
		}
        
		public virtual void  drawFlipped(GraphicsEngine g, int x, int y, int frame, int align)
		{
			// Frames below 0 or above m_numFrames are skipped. The frame is drawn mirrored through
			// TRANS_MIRROR.
			if (frame < 0 || frame > m_numFrames)
			{
				return ;
			}
			System.Drawing.Image img = FS.getImageRaw(m_resId);
			//Draw sprite flip mirror
			if (img == null)
			{
				return ;
			}
			
				drawImageFlipped(g, img, x, y, (frame * m_frameSize), 0, m_frameSize, height, align, GraphicsEngine.TRANS_MIRROR);
			img = null;
		}
        
		public virtual int NumFrames
		{
			get
			{
				return m_numFrames;
			}
			
		}
		public virtual int ResID
		{
			get
			{
				return m_resId;
			}
			
		}
        
		/// <summary>
		/// Metadata keys passed to FS.getMeta for the frame width and the frame count.
		/// </summary>
		private const int METADATA_IMAGE_FRAMESIZE = 1;
		private const int METADATA_IMAGE_NUMFRAMES = 2;
		
		private int m_resId = - 1;
		private int m_frameSize;
		private int m_numFrames;
        
		// added to support file-system image retrieval
		protected internal int width;
		protected internal int height;
        private System.Drawing.Imaging.ImageAttributes imageTransperent = new System.Drawing.Imaging.ImageAttributes();
	}
}
