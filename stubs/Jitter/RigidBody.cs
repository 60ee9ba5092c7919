// Small working replacement for the Jitter physics library, written from what src/ calls.
using Jitter.Collision.Shapes;
using Jitter.LinearMath;

namespace Jitter.Collision.Shapes {
	public abstract class Shape {
	}

	public class SphereShape : Shape {
		internal float Radius;

		public SphereShape(float radius) {
			Radius = radius;
		}
	}

	/// <summary>
	/// An axis-aligned box of full side lengths x, y and z, centred on its body's Position.
	/// </summary>
	public class BoxShape : Shape {
		internal JVector Size;

		public BoxShape(float x, float y, float z) {
			Size = new JVector(x, y, z);
		}
	}
}

namespace Jitter.Dynamics {
	/// <summary>
	/// A body that moves without turning: AngularVelocity is kept but not applied.
	/// </summary>
	public class RigidBody {
		public JVector Position, LinearVelocity, AngularVelocity;
		public bool IsActive = true, IsStatic, AffectedByGravity = true;
		public float Mass = 1, Restitution, StaticFriction = 0.5f;
		public Shape Shape;
		internal JVector Force;

		public RigidBody(Shape shape) {
			Shape = shape;
		}

		/// <summary>
		/// The force acts during the next step of the world.
		/// </summary>
		public void AddForce(JVector force) {
			Force += force;
		}
	}
}
