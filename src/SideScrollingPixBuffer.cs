using System;
using System.Drawing;

namespace Castlevania_OoS
{
    //holder for a pre-rendered level background (gs_SideScrolling disposes m_buffer when the level goes away)
    //SideScrollingWorld draws the visible tiles straight from the tileset every frame and keeps m_pixBuff null,
    //so nothing is ever drawn from a bitmap that another thread has disposed
    public class SideScrollingPixBuffer
    {
        public Bitmap m_buffer;

        /// <summary>
        /// Keeps the reference given, not a copy; disposing the bitmap elsewhere affects this
        /// holder.
        /// </summary>
        public SideScrollingPixBuffer(Bitmap buffer)
        {
            m_buffer = buffer;
        }
    }
}
