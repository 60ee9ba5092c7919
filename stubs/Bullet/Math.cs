// Stand-in for the Bullet engine: its math, written from what src/ calls.
using System;
using System.Drawing;
using Bullet.gfx;
using Bullet.sys;

namespace Bullet {
	public struct Vector {
		public float X, Y, Z;

		public static readonly Vector Zero = new Vector(0), One = new Vector(1), UnitY = new Vector(0, 1, 0);

		public Vector(float x, float y, float z) {
			X = x;
			Y = y;
			Z = z;
		}

		public Vector(float v) : this(v, v, v) {
		}

		public float LengthSquared => X * X + Y * Y + Z * Z;

		/// <summary>
		/// Makes this vector length 1 and returns it; a zero vector stays zero.
		/// </summary>
		public Vector Normalize() {
			float length = (float)Math.Sqrt(LengthSquared);
			if(length > 0) {
				X /= length;
				Y /= length;
				Z /= length;
			}
			return this;
		}

		public static Vector operator +(Vector a, Vector b) {
			return new Vector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector operator -(Vector a, Vector b) {
			return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector operator *(Vector v, float f) {
			return new Vector(v.X * f, v.Y * f, v.Z * f);
		}

		internal static float Dot(Vector a, Vector b) {
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		internal static Vector Cross(Vector a, Vector b) {
			return new Vector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}
	}

	public struct Vector2 {
		public float X, Y;

		public Vector2(float x, float y) {
			X = x;
			Y = y;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) {
			return new Vector2(a.X + b.X, a.Y + b.Y);
		}

		public override string ToString() {
			return "(" + X + ", " + Y + ")";
		}
	}

	/// <summary>
	/// A plane through the origin.
	/// </summary>
	public struct Plane {
		public Vector Normal;

		public Plane(Vector normal) {
			Normal = normal;
		}
	}

	public struct Ray {
		public Vector Origin, Direction;

		public Ray(Vector origin, Vector direction) {
			Origin = origin;
			Direction = direction;
		}
	}

	public static class Calc {
		static Random random = new Random();
		// tan(22.5 degrees): the camera sees 45 degrees from the top of the window to the bottom.
		const float TanHalfView = 0.41421f;

		/// <summary>
		/// A float in [0, 1).
		/// </summary>
		public static float Rand => random.Next(1 << 24) / (float)(1 << 24);

		public static float Sin(float radians) {
			return (float)Math.Sin(radians);
		}

		public static float Sqrt(float value) {
			return (float)Math.Sqrt(value);
		}

		public static float Clamp(float value, float min, float max) {
			return value < min ? min : value > max ? max : value;
		}

		public static bool LessDistance(Vector a, Vector b, float distance) {
			return (a - b).LengthSquared < distance * distance;
		}

		/// <summary>
		/// The ray from the camera through a window pixel.
		/// </summary>
		public static Ray ScreenToWorld(Point pixel) {
			Vector forward, right, up;
			View(out forward, out right, out up);
			float x = (2f * pixel.X / Settings.Width - 1) * TanHalfView * Settings.Width / Settings.Height;
			float y = (1 - 2f * pixel.Y / Settings.Height) * TanHalfView;
			return new Ray(Camera.AutoPosition, (forward + right * x + up * y).Normalize());
		}

		/// <summary>
		/// The window pixel of a point, the inverse of ScreenToWorld; false behind the camera.
		/// </summary>
		internal static bool WorldToScreen(Vector point, out PointF pixel) {
			Vector forward, right, up;
			View(out forward, out right, out up);
			Vector v = point - Camera.AutoPosition;
			float depth = Vector.Dot(v, forward);
			float x = Vector.Dot(v, right) / depth / TanHalfView * Settings.Height / Settings.Width;
			float y = Vector.Dot(v, up) / depth / TanHalfView;
			pixel = new PointF((x + 1) * Settings.Width / 2, (1 - y) * Settings.Height / 2);
			return depth > 0.1f;
		}

		static void View(out Vector forward, out Vector right, out Vector up) {
			forward = (Camera.AutoTarget - Camera.AutoPosition).Normalize();
			right = Vector.Cross(forward, Vector.UnitY).Normalize();
			up = Vector.Cross(right, forward);
		}
	}

	public static class Intersection3d {
		/// <summary>
		/// Sets hit where the ray meets the plane in front of its origin; otherwise leaves it.
		/// </summary>
		public static bool RayToPlane(Ray ray, Plane plane, ref Vector hit) {
			float along = Vector.Dot(ray.Direction, plane.Normal);
			if(along == 0) return false;
			float distance = -Vector.Dot(ray.Origin, plane.Normal) / along;
			if(distance < 0) return false;
			hit = ray.Origin + ray.Direction * distance;
			return true;
		}
	}
}
