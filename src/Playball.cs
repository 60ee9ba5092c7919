/*
 * Player ball steered by the mouse. Each frame the cursor is projected onto the Y = 0 plane and
 * the body is pushed toward that point, with its speed capped and its height pinned to zero unless
 * it is locked. Its body carries StaticFriction 1, which Escape's collision handler checks for.
 */
using System;
using Bullet;
using Bullet.sys;
using Bullet.gfx;
using Bullet.gfx.Collada;
using Jitter;
using Jitter.LinearMath;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;

namespace LudumDare48 {
	public class Playball : GameObject {
		Model Sphere;
		RigidBody body;

		public Vector Position => Sphere.Position;

		bool usingPower = false;
		bool shrunken = false;
		bool dashed = false;
		float ShrinkCost = 2;

		CubeSphere model;

		bool locked = false;
		public bool Locked {
			set {
				// Assigns and tests in one step; locking also stops any spin.
				if(locked = value)
					body.AngularVelocity = Escape.ToJVector(Vector.Zero);
			}
		}
		public override void Load() {
			Sphere = Model.Sphere(10, 10, 0.5f);
			model = new CubeSphere(this);
			body = new RigidBody(new SphereShape(1.0f));
			body.Position = new JVector(0, 0, 0);
			body.AffectedByGravity = false;
			body.StaticFriction = 1f;
			body.Mass = 0.2f;

			base.Load();
		}

		public override void Update() {
			Vector d = Vector.Zero;

			Intersection3d.RayToPlane(Calc.ScreenToWorld(Input.Position), new Plane(Vector.UnitY), ref d);
			
			d -= Escape.ToVector(body.Position);
			d.Normalize();
			if(!locked) {
				if(d.LengthSquared >= 0) {
					body.IsActive = true;
					// With Mass 0.2, a force of 4 gives an acceleration of 20.
					body.AddForce(new JVector(d.X, d.Y, d.Z) * 4.0f);
				}
				// The limit is 20 units per second, kept squared so that the length check needs no
				// square root.
				float maxlength = 20.0f * 20.0f;
				if(body.LinearVelocity.LengthSquared() > maxlength) {
					JVector vel = body.LinearVelocity;
					vel.Normalize();
					body.LinearVelocity = vel * Calc.Sqrt(maxlength);
				}
				body.Position = body.Position - new JVector(0, body.Position.Y, 0);
			}
			// Reaching the goal starts the map's collapse.
			if(Escape.map.GetGoal(Escape.ToVector(body.Position))) {

			}
			base.Update();
		}
		
		private void Shrink() {
			Sphere.Scale = new Vector(0.5f);
			body.Shape = new SphereShape(0.5f);
			shrunken = true;
		}

		private void Grow() {
			Sphere.Scale = new Vector(1f);
			body.Shape = new SphereShape(1f);
			shrunken = false;
		}

		public void AddPower(int amount) {

		}

		public void Reset() {
			body.Position = Escape.ToJVector(Escape.map.PlayerSpawn);
			body.LinearVelocity = new JVector(0, 0, 0);
			Escape.Physics.AddBody(body);
		}

		public override void Render() {
			// Sphere is not drawn here. It holds the position that Position returns, and that
			// position is refreshed once per Render.
			model.pos = Sphere.Position = Escape.ToVector(body.Position);
			base.Render();
		}
	}
}
