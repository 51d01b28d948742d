/*
 * A mutable rectangle whose x and y give the top-left corner and dx and dy the width and height,
 * as CameraFade and DashBorderedRect use them. Fields are changed in place, either directly or
 * through SETAEERECT.
 */
namespace Castlevania_OoS
{
    public class AEERect
	{
        public int x;
        public int y;
        public int dx;
        public int dy;

        //*
		//   CONSTRUCTORS ==============================================================
		//*
		public AEERect()
        { }
        public AEERect(int x, int y, int dx, int dy)
        {
            this.x = x;
            this.y = y;
            this.dx = dx;
            this.dy = dy;
        }
        /// <summary>
        /// Copies each field, so the new rectangle can be changed without touching the source;
        /// CameraFade and DashBorderedRect keep their own area this way.
        /// </summary>
        public AEERect(AEERect copy_rect)
        {
            x = copy_rect.x; y = copy_rect.y; dx = copy_rect.dx; dy = copy_rect.dy;
        }
		//*
		//   STATIC Methods ==================================================================
		//*
		public static void SETAEERECT (AEERect rect, int x, int y, int dx, int dy)
		{
			rect.x = x;
			rect.y = y;
			rect.dx = dx;
			rect.dy = dy;
		}
	}
}
