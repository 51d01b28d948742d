/*
 * Calls a state can make back into its owner: switch to a named state, ask for teardown, or fetch
 * an asset by name.
 */
namespace Castlevania_OoS
{
	public interface AppStateHandler
	{
		void  RequestStateChange(string state_name);
		void  RequestDestroy();
		object getAsset(string asset_name);
	}
}
