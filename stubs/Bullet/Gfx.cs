// Stand-in for the Bullet engine's renderer, written from what src/ calls. No meshes, textures or
// lighting: each model draws as a flat marker of its X-Z footprint, and textured models not at all.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Bullet.sys;

namespace Bullet.gfx {
	public static class Camera {
		public static Vector AutoPosition, AutoTarget;
	}

	public class Model {
		public Vector Position, Rotation, Scale = Vector.One;
		// The markers of the frame being drawn, in call order.
		internal static List<KeyValuePair<PointF[], Color>> Markers = new List<KeyValuePair<PointF[], Color>>();
		string texture;
		float[] rgba;
		float size;

		Model(string texture, float[] rgba, float size) {
			this.texture = texture;
			this.rgba = rgba;
			this.size = size;
		}

		public static Model Sphere(int slices, int stacks, float radius) {
			return new Model("", null, radius * 2);
		}

		public static Model Cube(string texture, float[] rgba) {
			return new Model(texture, rgba, 1);
		}

		public static Model Quad() {
			return new Model("", null, 1);
		}

		public static Model Quad(string texture) {
			return new Model(texture, null, 1);
		}

		public void Draw() {
			// A textured model is a blank placeholder.
			if(texture != "") return;
			float x = Scale.X * size / 2, z = Scale.Z * size / 2;
			Vector[] corners = { new Vector(-x, 0, -z), new Vector(x, 0, -z), new Vector(x, 0, z), new Vector(-x, 0, z) };
			PointF[] footprint = new PointF[4];
			for(int i = 0; i < 4; ++i)
				if(!Calc.WorldToScreen(Position + corners[i], out footprint[i])) return;
			Color color = rgba == null ? Color.White : Color.FromArgb((int)(rgba[3] * 255), (int)(rgba[0] * 255), (int)(rgba[1] * 255), (int)(rgba[2] * 255));
			Markers.Add(new KeyValuePair<PointF[], Color>(footprint, color));
		}
	}

	public static class MonoFont {
		// The texts of the frame being drawn.
		internal static List<KeyValuePair<Point, string>> Texts = new List<KeyValuePair<Point, string>>();

		public static void Add(int x, int y, string text) {
			Texts.Add(new KeyValuePair<Point, string>(new Point(x, y), text));
		}
	}

	/// <summary>
	/// The game's window: it feeds Input and draws the markers and texts of the last frame.
	/// </summary>
	class Window : Form {
		Font mono = new Font(FontFamily.GenericMonospace, 11);

		public Window() {
			Text = Game.WindowTitle;
			ClientSize = new Size(Settings.Width, Settings.Height);
			DoubleBuffered = true;
			KeyPreview = true;
			if(Settings.FullScreen) {
				FormBorderStyle = FormBorderStyle.None;
				StartPosition = FormStartPosition.Manual;
				Bounds = Screen.PrimaryScreen.Bounds;
			}
			KeyDown += (sender, e) => Input.Set(e.KeyCode, true);
			KeyUp += (sender, e) => Input.Set(e.KeyCode, false);
			MouseDown += (sender, e) => Input.Set(e.Button, true);
			MouseUp += (sender, e) => Input.Set(e.Button, false);
			MouseMove += (sender, e) => Input.Position = e.Location;
		}

		protected override void OnPaint(PaintEventArgs e) {
			Vector c = Game.ClearColor;
			e.Graphics.Clear(Color.FromArgb((int)(c.X * 255), (int)(c.Y * 255), (int)(c.Z * 255)));
			foreach(KeyValuePair<PointF[], Color> marker in Model.Markers)
				using(Brush brush = new SolidBrush(marker.Value)) e.Graphics.FillPolygon(brush, marker.Key);
			foreach(KeyValuePair<Point, string> text in MonoFont.Texts)
				e.Graphics.DrawString(text.Value, mono, Brushes.White, text.Key);
		}
	}
}

namespace Bullet.gfx.Collada {
	public static class Collada {
		/// <summary>
		/// Reads no file: the model is a plain white marker.
		/// </summary>
		public static Model LoadFromFile(string name) {
			return Model.Quad();
		}
	}
}
