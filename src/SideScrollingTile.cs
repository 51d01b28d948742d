using System;

namespace Castlevania_OoS
{
    //one cell of a level map; SideScrollingWorld.m_tiles holds them row by row (x + y * Width)
    public class SideScrollingTile
    {
        //bit field, see SideScrollingWorld.TILE_*
        public int collisionFlag;
        //frame of the level tileset
        public int imgIndex;

        /// <summary>
        /// No range check; makeTile supplies the flag and frame pairs a map produces.
        /// </summary>
        public SideScrollingTile(int flag, int img)
        {
            collisionFlag = flag;
            imgIndex = img;
        }
    }
}
