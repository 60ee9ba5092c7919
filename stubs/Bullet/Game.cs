// Stand-in for the Bullet engine: the game loop and object model, written from what src/ calls.
// The loop and objects do the real work; the window draws flat markers only (see Model.Draw).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Bullet.gfx;
using Bullet.sys;

[assembly: InternalsVisibleTo("LudumDare48.Tests")]

namespace Bullet {
	public class Game : IDisposable {
		internal static Game Current;
		internal List<Scene> Scenes = new List<Scene>();
		static Window window;
		internal static string WindowTitle = "";
		public static Vector ClearColor;
		// Renderer state, kept and not used: the markers have no depth or blending.
		internal static bool Blending, Additive, Depth = true;

		/// <summary>
		/// True once Shutdown was called; Run closes the window after that frame.
		/// </summary>
		public static bool ShutdownCalled { get; private set; }

		public Game() {
			Current = this;
			ShutdownCalled = false;
		}

		public static string Title {
			set {
				WindowTitle = value;
				if(window != null) window.Text = value;
			}
		}

		public static void Blend(bool enabled) {
			Blending = enabled;
		}

		public static void BlendAdditive() {
			Blending = Additive = true;
		}

		public static void DepthTest(bool enabled) {
			Depth = enabled;
		}

		public static void Shutdown() {
			ShutdownCalled = true;
		}

		public void Run() {
			using(window = new Window()) {
				Stopwatch clock = Stopwatch.StartNew();
				Timer timer = new Timer() { Interval = 15 };
				timer.Tick += (sender, e) => {
					float delta = (float)clock.Elapsed.TotalSeconds;
					clock.Restart();
					Frame(delta);
					if(ShutdownCalled) window.Close();
					else window.Invalidate();
				};
				timer.Start();
				Application.Run(window);
				timer.Dispose();
			}
			window = null;
		}

		/// <summary>
		/// One frame: advances Time, loads new scenes, updates and draws them, then moves Input on.
		/// </summary>
		public void Frame(float delta) {
			Time.Delta = delta;
			Time.Total += delta;
			Model.Markers.Clear();
			MonoFont.Texts.Clear();
			foreach(Scene s in Scenes.ToArray()) {
				Scene.Active = s;
				s.LoadOnce();
			}
			foreach(Scene s in Scenes.ToArray()) {
				Scene.Active = s;
				s.Update();
			}
			foreach(Scene s in Scenes.ToArray()) {
				Scene.Active = s;
				s.DrawBackground();
				s.Render();
			}
			Scene.Active = null;
			Input.NextFrame();
		}

		public void Dispose() {
			if(Current == this) Current = null;
		}
	}

	public class GameObject {
		internal List<GameObject> Children = new List<GameObject>();
		internal bool Loaded;
		GameObject parent;

		/// <summary>
		/// Joins the scene that is being loaded or updated, or else the newest scene.
		/// </summary>
		public GameObject() : this(Scene.Active ?? Scene.Newest()) {
		}

		public GameObject(GameObject parent) {
			this.parent = parent;
			if(parent != null) parent.Children.Add(this);
		}

		internal void LoadOnce() {
			if(Loaded) return;
			Loaded = true;
			Load();
		}

		// The walks go over a copy, and skip what was destroyed meanwhile.
		public virtual void Load() {
			foreach(GameObject o in Children.ToArray())
				if(o.parent == this) o.LoadOnce();
		}

		public virtual void Update() {
			foreach(GameObject o in Children.ToArray()) {
				if(o.parent != this) continue;
				o.LoadOnce();
				o.Update();
			}
		}

		public virtual void Render() {
			foreach(GameObject o in Children.ToArray())
				if(o.parent == this && o.Loaded) o.Render();
		}

		public void Destroy() {
			if(parent != null) parent.Children.Remove(this);
			parent = null;
		}
	}

	public class Scene : GameObject {
		internal static Scene Active;

		public Scene() : base(null) {
			Game.Current.Scenes.Add(this);
		}

		internal static Scene Newest() {
			if(Game.Current == null || Game.Current.Scenes.Count == 0) return null;
			return Game.Current.Scenes[Game.Current.Scenes.Count - 1];
		}

		public virtual void DrawBackground() {
		}
	}
}
