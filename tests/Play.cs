using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bullet;
using Bullet.sys;
using Jitter.Dynamics;
using LudumDare48;
using Xunit;

// The game keeps its state in static fields, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LudumDare48.Tests {
	/// <summary>
	/// Makes the game as Program.Main does and drives it as the window would.
	/// </summary>
	static class Play {
		public const float Delta = 1 / 60f;

		/// <summary>
		/// A Game with Dimension and Escape (or EscapeEditor) that starts on the given level, with
		/// Escape's static state as a new process has it.
		/// </summary>
		public static Game Start(int level, bool editor = false) {
			typeof(Escape).GetField("currentMap", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, level);
			Escape.Running = false;
			Game game = new Game();
			Settings.Width = 1280;
			Settings.Height = 800;
			new Dimension();
			if(editor) new EscapeEditor();
			else new Escape();
			game.Frame(Delta);
			return game;
		}

		public static void Step(this Game game, float seconds) {
			for(float t = 0; t < seconds; t += Delta) game.Frame(Delta);
		}

		/// <summary>
		/// Holds a key or button for one frame, then lets it go for one.
		/// </summary>
		public static void Press(this Game game, Keys key) {
			Input.Set(key, true);
			game.Frame(Delta);
			Input.Set(key, false);
			game.Frame(Delta);
		}

		public static void Click(this Game game, MouseButtons button) {
			Input.Set(button, true);
			game.Frame(Delta);
			Input.Set(button, false);
			game.Frame(Delta);
		}

		/// <summary>
		/// Puts the pointer over a ground point and returns the ground point under that pixel.
		/// </summary>
		public static Vector Point(Vector ground) {
			PointF pixel;
			Calc.WorldToScreen(ground, out pixel);
			Input.Position = System.Drawing.Point.Round(pixel);
			Vector hit = Vector.Zero;
			Intersection3d.RayToPlane(Calc.ScreenToWorld(Input.Position), new Plane(Vector.UnitY), ref hit);
			return hit;
		}

		public static RigidBody Ball => Escape.Physics.Bodies.Single(b => b.StaticFriction == 1);

		public static float Distance(Vector a, Vector b) {
			return Calc.Sqrt((a - b).LengthSquared);
		}

		/// <summary>
		/// What the game printed, audio lines among it, while it ran.
		/// </summary>
		public static string Printed(Action run) {
			TextWriter console = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			try {
				run();
			} finally {
				Console.SetOut(console);
			}
			return printed.ToString();
		}
	}
}
