/*
 * Contract for one app state: per-frame update and render, pause and resume, input callbacks, and
 * init, which receives the handler used to call back.
 */
namespace Castlevania_OoS
{
	public interface AppState
	{
		void  Update();
		void  Render(GraphicsEngine g);
		void  Pause();
		void  Resume();
		bool KeyPressed(int key);
		bool KeyReleased(int key);
		bool MouseDown(int x, int y);
		bool MouseUp();
		bool MouseMove(int x, int y);
		void  init(AppStateHandler handler);
		void Destroy();
	}
}
