/*
 * Describes one level block: its type, resting position, size and an optional sine sway along X
 * and Z. UpdatePhysics builds a static physics box from Position and Scale. Update then moves both
 * the drawn position and that box along the sway each frame. Draw reuses one shared model per
 * type.
 */
using Bullet;
using Bullet.gfx;
using Bullet.sys;
using System;
using Jitter.Dynamics;
using Jitter.Collision.Shapes;
using Jitter.LinearMath;

namespace LudumDare48
{
	public class CubeProperties
	{
		public enum CubeType
		{
			Normal,
			Bouncy,
			Sticky,
			Deadly,
		}
		/// <summary>
		/// Shared by every instance. Draw overwrites position, rotation and scale on the model
		/// right before drawing it, so nothing carries over from one cube to the next.
		/// </summary>
		static Model cube, stickyCube, bouncyCube, deadlyCube;
		public Vector Position, Rotation;
		/// <summary>
		/// Position plus the current sway offset. Update recomputes it and Draw uses it, while
		/// Position stays the resting point.
		/// </summary>
		private Vector dynamicPosition;
		public Vector Scale;
		public Vector2 OscillationSpeed, OscillationAmount, OscillationOffset;
		public CubeType Type = CubeType.Normal;
		RigidBody body;
		public CubeProperties()
		{
			Position = Vector.Zero;
			Scale = Vector.One;
		}
		public CubeProperties(Vector position, Vector scale, CubeType cubeType)
		{
			Type = cubeType;
			Position = position;
			Scale = scale;
			OscillationAmount = new Vector2(0, 0);
			OscillationSpeed = new Vector2(0, 0);
		}
		public CubeProperties(Vector position, Vector scale) : this(position, scale, CubeType.Normal)
		{
		}
		/// <summary>
		/// Negative scale components can come from the editor's drag-to-resize, and they are
		/// flipped positive before the box shape is built. Restitution is 0.5 by default and 3 for
		/// Bouncy. Deadly sets static friction to 10 and Sticky sets it to 3. The body is kept even
		/// when Escape.Physics is null, so Update can still move it.
		/// </summary>
		public void UpdatePhysics()
		{
			Scale.X = Scale.X < 0 ? -Scale.X : Scale.X;
			Scale.Y = Scale.Y < 0 ? -Scale.Y : Scale.Y;
			Scale.Z = Scale.Z < 0 ? -Scale.Z : Scale.Z;
			body = new RigidBody(new BoxShape(Scale.X, Scale.Y, Scale.Z));
			body.Position = new JVector(Position.X, Position.Y, Position.Z);
			body.Restitution = 0.5f;
			if (Type == CubeType.Bouncy)
				body.Restitution = 3;
			if (Type == CubeType.Deadly)
				body.StaticFriction = 10;
			if (Type == CubeType.Sticky)
				body.StaticFriction = 3;
			body.IsStatic = true;
			if (Escape.Physics != null) Escape.Physics.AddBody(body);
		}
		/// <summary>
		/// The Vector2 Y components drive world Z. With zero speed or zero amount, as the full
		/// constructor sets, the sine term is zero and the cube rests at Position.
		/// </summary>
		public void Update()
		{
			dynamicPosition = Position + new Vector(Calc.Sin((Time.Total + OscillationOffset.X) * OscillationSpeed.X) * OscillationAmount.X, 0, Calc.Sin((Time.Total + OscillationOffset.Y) * OscillationSpeed.Y) * OscillationAmount.Y);
			if(body != null)
				body.Position = Escape.ToJVector(dynamicPosition);
		}
		public void Draw()
		{
			switch (Type)
			{
				case CubeType.Normal:
					cube.Position = dynamicPosition;
					cube.Rotation = Rotation;
					cube.Scale = Scale;
					cube.Draw();
					break;
				case CubeType.Bouncy:
					bouncyCube.Position = dynamicPosition;
					bouncyCube.Rotation = Rotation;
					bouncyCube.Scale = Scale;
					bouncyCube.Draw();
					break;
				case CubeType.Sticky:
					stickyCube.Position = dynamicPosition;
					stickyCube.Rotation = Rotation;
					stickyCube.Scale = Scale;
					stickyCube.Draw();
					break;
				case CubeType.Deadly:
					deadlyCube.Position = dynamicPosition;
					deadlyCube.Rotation = Rotation;
					deadlyCube.Scale = Scale;
					deadlyCube.Draw();
					break;
				default:
					cube.Position = dynamicPosition;
					cube.Rotation = Rotation;
					cube.Scale = Scale;
					cube.Draw();
					break;
			}
		}
		/// <summary>
		/// This is a shallow copy, so the copy refers to the same physics body as this instance.
		/// </summary>
		public CubeProperties Copy()
		{
			return (CubeProperties)MemberwiseClone();
		}

		/// <summary>
		/// Builds the four shared models, which differ only in their four-float colour argument.
		/// </summary>
		static CubeProperties()
		{
			cube = Model.Cube("", new float[] { 0, 0, 0, 1f });
			stickyCube = Model.Cube("", new float[] { 0.73f, 0.72f, 0.02f, 1f });
			bouncyCube = Model.Cube("", new float[] { 0.05f, 0.72f, 0.11f, 1f });
			deadlyCube = Model.Cube("", new float[] { 0.881f, 0.08f, 0.06f, 1f });
		}
	}
}
