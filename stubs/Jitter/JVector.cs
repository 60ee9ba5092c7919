// Small working replacement for the Jitter physics library, written from what src/ calls.
using System;

namespace Jitter.LinearMath {
	public struct JVector {
		public float X, Y, Z;

		public JVector(float x, float y, float z) {
			X = x;
			Y = y;
			Z = z;
		}

		public float LengthSquared() {
			return X * X + Y * Y + Z * Z;
		}

		/// <summary>
		/// Makes this vector length 1 in place; a zero vector stays zero.
		/// </summary>
		public void Normalize() {
			float length = (float)Math.Sqrt(LengthSquared());
			if(length > 0) this = this * (1 / length);
		}

		public static JVector operator +(JVector a, JVector b) {
			return new JVector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static JVector operator -(JVector a, JVector b) {
			return new JVector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static JVector operator *(JVector v, float f) {
			return new JVector(v.X * f, v.Y * f, v.Z * f);
		}

		internal static float Dot(JVector a, JVector b) {
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}
	}
}
