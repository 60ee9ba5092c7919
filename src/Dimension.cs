/*
 * Backdrop scene in which sixty thin bars drift across a 40 by 40 area, seen from a camera 60
 * units above. Each bar is replaced by a fresh random one once it leaves the area. The bars and
 * the two corner markers are drawn without depth testing, over a large quad drawn in
 * DrawBackground.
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
	public class Dimension : Scene {
		Model Cube;
		Model Quad;

		private class DimensionCube {
			public Vector Position;
			public Vector Scale;
			public Vector Direction;

			public DimensionCube(Vector pos, Vector scale, Vector dir) {
				Position = pos;
				Scale = scale;
				Direction = dir;
			}
		}

		private List<DimensionCube> cubes = new List<DimensionCube>();

		Vector TopLeft = new Vector(-20, 0, -20);
		Vector BottomRight = new Vector(20, 0, 20);

		public override void Load() {
			Camera.AutoPosition = new Vector(0, 60, 0);
			Camera.AutoTarget = new Vector(0, 0, 2);
			Cube = Model.Cube("", new float[] { 0, 0, 0, 1 });
			Quad = Model.Quad("background");

			for(int i = 0; i < 60; ++i) {
				cubes.Add(Random());
			}

			base.Load();
		}

		private DimensionCube Random() {
			// Picks the left or right edge. Side 0 starts at X = -20 moving in +X; otherwise a bar
			// starts at X = 20 moving in -X, at speed 2 + Calc.Rand * 4. Z is 20 - 40 * Calc.Rand,
			// so a Rand of 0.5 gives Z = 0.
			int side = (int)(Calc.Rand * 2);
			if(side == 0) {
				return new DimensionCube(new Vector(TopLeft.X, Calc.Rand * 15, Calc.Rand * (TopLeft.Z - BottomRight.Z) - TopLeft.Z), new Vector(Calc.Rand * 4 + 1, Calc.Rand * 0.3f + 0.1f, Calc.Rand * 0.3f + 0.1f), new Vector(2 + Calc.Rand * 4, 0, 0));
			}
			return new DimensionCube(new Vector(BottomRight.X, Calc.Rand * 15, Calc.Rand * (TopLeft.Z - BottomRight.Z) - TopLeft.Z), new Vector(Calc.Rand * 5 + 2, Calc.Rand * 0.5f + 0.2f, Calc.Rand * 0.5f + 0.2f), new Vector(-(2 + Calc.Rand * 4), 0, 0));
		}

		public override void Update() {
			for(int i = 0; i < cubes.Count; ++i) {
				DimensionCube c = cubes[i];
				c.Position += c.Direction * Time.Delta;
				if(c.Position.X < TopLeft.X
					|| c.Position.Z < TopLeft.Z
					|| c.Position.X > BottomRight.X
					|| c.Position.Z > BottomRight.Z) {
					// Replaces the bar in place, keeping the count at sixty. A bar lying exactly
					// on an edge still counts as inside.
					cubes[i] = Random();
				}
			}

			base.Update();
		}

		public override void Render() {
			Game.DepthTest(false);
			foreach(DimensionCube c in cubes) {
				Cube.Position = c.Position;
				Cube.Scale = c.Scale;
				Cube.Draw();
			}
			Cube.Scale = Vector.One;
			Cube.Position = TopLeft;
			Cube.Draw();
			Cube.Position = BottomRight;
			Cube.Draw();
			Game.DepthTest(true);
			base.Render();
		}

		public override void DrawBackground() {
			Game.DepthTest(false);
			Quad.Rotation.X = 90;
			Quad.Scale = new Vector(100);
			Quad.Draw();
			Game.DepthTest(true);
			base.DrawBackground();
		}
	}
}
