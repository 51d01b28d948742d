/*
 * Data-only holder of four internal ints, filled and read elsewhere.
 */
using System.Windows.Forms;

namespace Castlevania_OoS
{
	public class DashAnimDrawInfo
	{
		internal int resID;
		internal int offsetX;
		internal int offsetY;
		internal int frame;

		public DashAnimDrawInfo()
		{
		}
	}
}
