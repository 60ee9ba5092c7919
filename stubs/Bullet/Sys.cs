// Stand-in for the Bullet engine: time, settings, input, sound and files, written from what src/
// calls. Sound is only named on the console.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Bullet.sys {
	public static class Time {
		public static float Delta { get; internal set; }
		public static float Total { get; internal set; }
	}

	public static class Settings {
		public static int Width = 1280, Height = 800;
		public static bool FullScreen;
	}

	/// <summary>
	/// Keys and mouse buttons held now and in the frame before. The window sets them through Set.
	/// </summary>
	public static class Input {
		static HashSet<object> held = new HashSet<object>(), before = new HashSet<object>();

		/// <summary>
		/// The pointer in window pixels.
		/// </summary>
		public static Point Position;

		public static void Set(Keys key, bool down) {
			Hold(key, down);
		}

		public static void Set(MouseButtons button, bool down) {
			Hold(button, down);
		}

		static void Hold(object input, bool down) {
			if(down) held.Add(input);
			else held.Remove(input);
		}

		public static bool Get(Keys key) {
			return held.Contains(key);
		}

		public static bool Get(MouseButtons button) {
			return held.Contains(button);
		}

		public static bool Get(string key) {
			return Get(Parse(key));
		}

		/// <summary>
		/// Held now but not in the frame before.
		/// </summary>
		public static bool GetOnce(Keys key) {
			return held.Contains(key) && !before.Contains(key);
		}

		public static bool GetOnce(MouseButtons button) {
			return held.Contains(button) && !before.Contains(button);
		}

		public static bool GetOnce(string key) {
			return GetOnce(Parse(key));
		}

		static Keys Parse(string key) {
			return (Keys)Enum.Parse(typeof(Keys), key);
		}

		internal static void NextFrame() {
			before = new HashSet<object>(held);
		}
	}

	public static class Audio {
		public static void PlayStream(string file) {
			Console.WriteLine("audio: " + file);
		}

		public static void PlaySample(string name) {
			Console.WriteLine("audio: " + name);
		}
	}

	/// <summary>
	/// Reads and writes objects as XML in Content/ beside the program.
	/// </summary>
	public static class Tools {
		static string PathOf(string name) {
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", name + ".xml");
		}

		public static void Serialize(object obj, string name) {
			Directory.CreateDirectory(Path.GetDirectoryName(PathOf(name)));
			using(StreamWriter writer = new StreamWriter(PathOf(name)))
				new XmlSerializer(obj.GetType()).Serialize(writer, obj);
		}

		/// <summary>
		/// Replaces obj with the one in the file, destroying the old one; without a file obj stays.
		/// </summary>
		public static void Deserialize<T>(ref T obj, string name) {
			if(!File.Exists(PathOf(name))) return;
			T read;
			using(StreamReader reader = new StreamReader(PathOf(name)))
				read = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
			(obj as GameObject)?.Destroy();
			obj = read;
		}
	}
}
