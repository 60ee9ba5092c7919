// Small working replacement for the Jitter physics library, written from what src/ calls.
using System;
using System.Collections.Generic;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace Jitter.Collision {
	/// <summary>
	/// point1 and point2 lie on body1 and body2; normal points from body1 to body2.
	/// </summary>
	public delegate void CollisionDetectedHandler(RigidBody body1, RigidBody body2, JVector point1, JVector point2, JVector normal, float penetration);

	public class CollisionSystem {
		public event CollisionDetectedHandler CollisionDetected;

		/// <summary>
		/// Checks every pair with a body that is not static. For each overlap it raises
		/// CollisionDetected first, then pushes the bodies apart and bounces them.
		/// </summary>
		internal void Detect(List<RigidBody> bodies) {
			for(int i = 0; i < bodies.Count; ++i) {
				for(int j = i + 1; j < bodies.Count; ++j) {
					RigidBody a = bodies[i], b = bodies[j];
					JVector normal;
					float penetration;
					if(a.IsStatic && b.IsStatic || !Overlap(a, b, out normal, out penetration)) continue;
					if(CollisionDetected != null)
						CollisionDetected(a, b, Surface(a, normal), Surface(b, normal * -1), normal, penetration);
					Separate(a, b, normal, penetration);
				}
			}
		}

		static bool Overlap(RigidBody a, RigidBody b, out JVector normal, out float penetration) {
			SphereShape sphereA = a.Shape as SphereShape, sphereB = b.Shape as SphereShape;
			if(sphereA != null && sphereB != null) {
				normal = b.Position - a.Position;
				float distance = (float)Math.Sqrt(normal.LengthSquared());
				normal = distance > 0 ? normal * (1 / distance) : new JVector(0, 1, 0);
				penetration = sphereA.Radius + sphereB.Radius - distance;
			} else if(sphereA != null) {
				penetration = SphereToBox(a.Position, sphereA.Radius, b, out normal);
				normal = normal * -1;
			} else if(sphereB != null) {
				penetration = SphereToBox(b.Position, sphereB.Radius, a, out normal);
			} else {
				JVector d = b.Position - a.Position;
				JVector reach = (((BoxShape)a.Shape).Size + ((BoxShape)b.Shape).Size) * 0.5f;
				penetration = Nearest(d, new JVector(reach.X - Math.Abs(d.X), reach.Y - Math.Abs(d.Y), reach.Z - Math.Abs(d.Z)), out normal);
			}
			return penetration > 0;
		}

		/// <summary>
		/// How deep a sphere reaches into a box; normal points from the box to the sphere.
		/// </summary>
		static float SphereToBox(JVector centre, float radius, RigidBody box, out JVector normal) {
			JVector half = ((BoxShape)box.Shape).Size * 0.5f;
			JVector d = centre - box.Position;
			JVector outside = d - new JVector(Math.Max(-half.X, Math.Min(half.X, d.X)), Math.Max(-half.Y, Math.Min(half.Y, d.Y)), Math.Max(-half.Z, Math.Min(half.Z, d.Z)));
			float distance = (float)Math.Sqrt(outside.LengthSquared());
			if(distance > 0) {
				normal = outside * (1 / distance);
				return radius - distance;
			}
			// The centre is inside: the sphere leaves through the nearest face.
			return radius + Nearest(d, new JVector(half.X - Math.Abs(d.X), half.Y - Math.Abs(d.Y), half.Z - Math.Abs(d.Z)), out normal);
		}

		/// <summary>
		/// The smallest of the three gaps, with the axis it lies on, signed as d.
		/// </summary>
		static float Nearest(JVector d, JVector gap, out JVector normal) {
			if(gap.X <= gap.Y && gap.X <= gap.Z) {
				normal = new JVector(d.X < 0 ? -1 : 1, 0, 0);
				return gap.X;
			}
			if(gap.Y <= gap.Z) {
				normal = new JVector(0, d.Y < 0 ? -1 : 1, 0);
				return gap.Y;
			}
			normal = new JVector(0, 0, d.Z < 0 ? -1 : 1);
			return gap.Z;
		}

		/// <summary>
		/// The point of a body's shape that lies furthest along a direction.
		/// </summary>
		static JVector Surface(RigidBody body, JVector direction) {
			SphereShape sphere = body.Shape as SphereShape;
			if(sphere != null) return body.Position + direction * sphere.Radius;
			JVector half = ((BoxShape)body.Shape).Size * 0.5f;
			return body.Position + new JVector(Math.Sign(direction.X) * half.X, Math.Sign(direction.Y) * half.Y, Math.Sign(direction.Z) * half.Z);
		}

		/// <summary>
		/// Pushes the bodies apart along the normal, by the inverse of their masses, and takes away
		/// their approaching speed, bouncing back by the larger restitution of the two.
		/// </summary>
		static void Separate(RigidBody a, RigidBody b, JVector normal, float penetration) {
			float inverseA = a.IsStatic ? 0 : 1 / a.Mass, inverseB = b.IsStatic ? 0 : 1 / b.Mass;
			JVector push = normal * (penetration / (inverseA + inverseB));
			a.Position -= push * inverseA;
			b.Position += push * inverseB;
			float approach = JVector.Dot(b.LinearVelocity - a.LinearVelocity, normal);
			if(approach < 0) {
				float impulse = -(1 + Math.Max(a.Restitution, b.Restitution)) * approach / (inverseA + inverseB);
				a.LinearVelocity -= normal * (impulse * inverseA);
				b.LinearVelocity += normal * (impulse * inverseB);
			}
			if(!a.IsStatic) a.IsActive = true;
			if(!b.IsStatic) b.IsActive = true;
		}
	}

	/// <summary>
	/// The collision system the game makes; like its base it checks every pair.
	/// </summary>
	public class CollisionSystemSAP : CollisionSystem {
	}
}
