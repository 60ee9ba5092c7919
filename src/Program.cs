/*
 * Entry point. It sets up a 1280 by 800 full-screen window and creates the Dimension backdrop,
 * then either the editor (when the first argument is "editor") or the game. Any exception's stack
 * trace and message are shown in a message box.
 */
using Bullet;
using Bullet.sys;
using Bullet.gfx;
using System.Windows.Forms;

namespace LudumDare48 {
	class Program {
		static void Main(string[] args) {
			try {
				using(Game game = new Game()) {
					Settings.Width = 1280;
					Settings.Height = 800;
					Settings.FullScreen = true;
					new Dimension();
					if(args.Length > 0 && args[0] == "editor") new EscapeEditor();
					else new Escape();

					Game.ClearColor = new Vector(0.13f, 0.02f, 0.08f);
					Game.Blend(true);
					game.Run();
				}
			}
			catch(System.Exception e) {
				MessageBox.Show(e.StackTrace + "\n" + e.Message);
			}
		}
	}
}
