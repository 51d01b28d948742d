/*
 * Pairs an integer id with an area rectangle created at construction.
 */
namespace Castlevania_OoS
{
	public class cAnimationTrap
	{
		public AEERect area;
		public int id;
		
		public cAnimationTrap()
		{
			area = new AEERect();
		}
	}
}
