/*
 * Cube enemy whose box body follows its patrol points in a loop at 4 units per second. Its
 * position is set directly each frame instead of through forces.
 */
using System;
using System.Collections.Generic;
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
	public class PatrolEnemy : GameObject {
		/// <summary>
		/// Static, so every patrol enemy draws with this one model, placing it just before drawing.
		/// </summary>
		private static Model model = Model.Cube("", new float[] { 0.89f, 0.54f, 0.06f, 1 });
		public List<Vector> PatrolPoints = new List<Vector>();
		int target = 1;
		RigidBody body;
		Vector pos;
		float moveSpeed = 4;
		public override void Load() {
			if(PatrolPoints.Count > 0) model.Position = PatrolPoints[0];
			model.Scale = new Vector(2f);
			base.Load();
		}

		public override void Update() {
			if(PatrolPoints.Count > 1) {
				pos += (PatrolPoints[target] - pos).Normalize() * Time.Delta * moveSpeed;
				if(Calc.LessDistance(pos, PatrolPoints[target], 0.2f))
					target = ++target % PatrolPoints.Count;
				if(body != null) body.Position = Escape.ToJVector(pos);
			}
			base.Update();
		}

		public void AddPatrolPoint(Vector vec) {
			if(PatrolPoints.Count == 0) pos = vec;
			PatrolPoints.Add(vec);
		}

		public void RemoveLastPatrolPoint() {
			if(PatrolPoints.Count < 1) return;
			PatrolPoints.RemoveAt(PatrolPoints.Count - 1);
			// Keeps the target in range: removing the last of three points while it is the target
			// resets target to 0.
			if(target >= PatrolPoints.Count) target = 0;
		}

		public override void Render() {
			model.Position = pos;
			
			model.Draw();
			base.Render();
		}

		public void UpdatePhysics() {
			if(PatrolPoints.Count > 0) {
				pos = PatrolPoints[0];
				body = new RigidBody(new BoxShape(2, 2, 2));
				body.AffectedByGravity = false;
				body.Position = Escape.ToJVector(pos);

				Escape.Physics.AddBody(body);
			} else Destroy();
		}
	}
}
