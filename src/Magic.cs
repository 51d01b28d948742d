/*
 * Holds the settings of one magic attack as plain fields, from its image and animation to its
 * velocity, lifetime, cost and damage.
 */
namespace Castlevania_OoS
{
	public class Magic
	{
		internal int imgID;
		internal int animSpeed;
		internal bool loopingAnimation;
		internal int initXVel;
		internal int initYVel;
		internal bool constantVel;
		internal int lifetime;
		internal bool tail;
		internal int tailColor;
		internal int type;
		internal bool collideWithWorld;
		internal int cost;
		internal int damage;
		internal string name;
	}
}
