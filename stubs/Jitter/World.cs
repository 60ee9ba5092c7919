// Small working replacement for the Jitter physics library, written from what src/ calls.
using System.Collections.Generic;
using Jitter.Collision;
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace Jitter {
	public class World {
		static readonly JVector Gravity = new JVector(0, -9.81f, 0);
		internal List<RigidBody> Bodies = new List<RigidBody>();

		public CollisionSystem CollisionSystem { get; private set; }

		/// <summary>
		/// Lets a body at rest go inactive, so that it is not moved until IsActive is set again.
		/// </summary>
		public bool AllowDeactivation;

		public World(CollisionSystem collision) {
			CollisionSystem = collision;
		}

		public void AddBody(RigidBody body) {
			Bodies.Add(body);
		}

		public void Clear() {
			Bodies.Clear();
		}

		/// <summary>
		/// Moves each active body by its force and gravity, then settles the bodies that overlap.
		/// </summary>
		public void Step(float timestep, bool multithread) {
			foreach(RigidBody body in Bodies) {
				if(!body.IsStatic && body.IsActive) {
					JVector acceleration = body.Force * (1 / body.Mass);
					if(body.AffectedByGravity) acceleration += Gravity;
					body.LinearVelocity += acceleration * timestep;
					body.Position += body.LinearVelocity * timestep;
					if(AllowDeactivation && body.LinearVelocity.LengthSquared() < 1e-4f) body.IsActive = false;
				}
				body.Force = new JVector();
			}
			CollisionSystem.Detect(Bodies);
		}
	}
}
