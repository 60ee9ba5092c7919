/*
 * Sphere enemy that, once UpdatePhysics has given it a body, pushes itself toward the player while
 * the player is within aggroRange and stays on the Y = 0 plane. Until then it is only drawn at
 * pos.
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
	public class ChaserEnemy : GameObject {
		/// <summary>
		/// Static, so every chaser draws with this one model; its 0.8 radius matches the
		/// SphereShape made in UpdatePhysics.
		/// </summary>
		private static Model Sphere = Model.Sphere(10, 10, 0.8f);

		float aggroRange = 30;

		RigidBody body;

		public Vector pos;

		public override void Load() {
			base.Load();
		}

		public override void Update() {
			if(body != null) {
				if(Calc.LessDistance(Escape.Player.Position, Escape.ToVector(body.Position), aggroRange)) {
					Vector direction = (Escape.Player.Position - Escape.ToVector(body.Position)).Normalize();
					// Escape's world allows deactivation, so the body is woken before the force is
					// applied.
					body.IsActive = true;
					body.AddForce(Escape.ToJVector(direction) * 8.0f);
				}
				
				body.Position = body.Position - new JVector(0, body.Position.Y, 0);
			}
			base.Update();
		}

		public override void Render() {
			if(body == null) Sphere.Position = pos;
			else Sphere.Position = Escape.ToVector(body.Position);
			Sphere.Draw();
			base.Render();
		}

		public void UpdatePhysics() {
			body = new RigidBody(new SphereShape(0.8f));
			body.AffectedByGravity = false;
			body.Position = Escape.ToJVector(pos);

			Escape.Physics.AddBody(body);
		}
	}
}
