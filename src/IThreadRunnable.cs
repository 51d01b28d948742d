/*
 * A single-method contract whose Run holds work for a thread to invoke.
 */
namespace Castlevania_OoS
{
	public interface IThreadRunnable
	{
		void  Run();
	}
}
