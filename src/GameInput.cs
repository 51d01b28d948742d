/*
 * Maps the game's key names onto DashEngine key codes as compile-time constants, so a game key and
 * its engine key compare equal.
 */
namespace Castlevania_OoS
{
	// game key codes, as DashEngine delivers them
	public struct GameInput
	{
		public const int GAMEKEY_UP = DashEngine.KEY_UP;
		public const int GAMEKEY_LEFT = DashEngine.KEY_LEFT;
		public const int GAMEKEY_RIGHT = DashEngine.KEY_RIGHT;
		public const int GAMEKEY_SELECT = DashEngine.KEY_SELECT;
		public const int GAMEKEY_LSOFT = DashEngine.KEY_SOFTLEFT;
		public const int GAMEKEY_RSOFT = DashEngine.KEY_SOFTRIGHT;
		public const int GAMEKEY_POWER = DashEngine.KEY_CLR;
	}
}
