/*
 * Draws a black cage of nine thin bars around a blended sphere at pos. Each frame Update adds a
 * random spin to every bar, so the bars tumble apart in different directions. One Cube model
 * serves for all the bars: its transform is set again before each Draw.
 */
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
	public class CubeSphere : GameObject {
		public Vector pos;

		private class CubeInfo {
			public Vector Position;
			public Vector Scale;
			public Vector Rotation;
			public CubeInfo(Vector pos, Vector scale, Vector rot) {
				Position = pos;
				Scale = scale;
				Rotation = rot;
			}
		}

		Model Cube;
		Model Sphere;
		List<CubeInfo> cubes = new List<CubeInfo>();

		public CubeSphere(GameObject parent) : base(parent) {

		}

		public override void Load() {
			Sphere = Model.Sphere(10, 10, 0.5f);
			Cube = Model.Cube("", new float[] { 0, 0, 0, 1 });
			// Three sets of three bars, one set along each axis. A 1 x 0.1 x 0.1 bar runs along X
			// and is drawn at twice that size by Render.
			cubes.Add(new CubeInfo(Vector.Zero, new Vector(1, 0.1f, 0.1f), Vector.Zero));
			cubes.Add(new CubeInfo(Vector.Zero, new Vector(0.1f, 1, 0.1f), Vector.Zero));
			cubes.Add(new CubeInfo(Vector.Zero, new Vector(0.1f, 0.1f, 1), Vector.Zero));
			cubes.Add(new CubeInfo(Vector.Zero, new Vector(1, 0.1f, 0.1f), Vector.Zero));
			cubes.Add(new CubeInfo(Vector.Zero, new Vector(0.1f, 1, 0.1f), Vector.Zero));
			cubes.Add(new CubeInfo(Vector.Zero, new Vector(0.1f, 0.1f, 1), Vector.Zero));
			cubes.Add(new CubeInfo(Vector.Zero, new Vector(1, 0.1f, 0.1f), Vector.Zero));
			cubes.Add(new CubeInfo(Vector.Zero, new Vector(0.1f, 1, 0.1f), Vector.Zero));
			cubes.Add(new CubeInfo(Vector.Zero, new Vector(0.1f, 0.1f, 1), Vector.Zero));
			

			base.Load();
		}

		public override void Update() {
			// The spin step is scaled by Time.Delta, so each axis turns by Calc.Rand times 500 per
			// second whatever the frame rate.
			float speed = 500 * Time.Delta;
			foreach(CubeInfo c in cubes) {
				c.Rotation += new Vector(Calc.Rand * speed, Calc.Rand * speed, Calc.Rand * speed);
			}
			base.Update();
		}

		public override void Render() {
			foreach(CubeInfo c in cubes) {
				Cube.Position = pos + c.Position;
				Cube.Scale = c.Scale * 2;
				Cube.Rotation = c.Rotation;
				Cube.Draw();
			}
			// Blending is turned on only for the sphere and switched off again afterwards.
			Game.Blend(true);
			Sphere.Position = pos;
			Sphere.Draw();
			Game.Blend(false);
			base.Render();
		}
	}
}
