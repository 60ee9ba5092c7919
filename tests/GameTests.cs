/*
 * Drives the game through the Play helpers and checks level 0 and level 1. The checks cover
 * building, pointer steering, cube types, enemies, the goal, the timer, the Escape key and
 * oscillating cubes. Each test starts a Game with Play.Start and advances it with Step, Frame or
 * Press. It then reads the static state in Escape (map, Player, Physics) and Camera, capturing
 * printed audio lines with Play.Printed to see which sounds played. Since that state is static and
 * shared, every test disposes its game before the next one starts.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bullet;
using Bullet.gfx;
using Bullet.sys;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using LudumDare48;
using Xunit;

namespace LudumDare48.Tests {
	public class GameTests {
		[Fact]
		public void Level0BuildsThenTheBallFollowsThePointer() {
			// The level as stored on disk, used as the reference for what the game builds.
			EscapeMap stored = new EscapeMap();
			Tools.Deserialize(ref stored, "level0");
			using(Game game = Play.Start(0)) {
				Vector target = Play.Point(new Vector(-20, 0, -5));
				// After 2.4 s the player is still at its spawn. The remaining 0.6 s finishes the
				// build and lets steering move the ball.
				game.Step(2.4f);
				Assert.Equal(stored.PlayerSpawn, Escape.Player.Position);
				game.Step(0.6f);
				Assert.Equal(stored.Name, Escape.map.Name);
				Assert.Equal(stored.cubes.Select(c => c.Scale), Escape.map.cubes.Select(c => c.Scale));
				// The ball must have closed its distance to the target by more than one unit.
				Assert.True(Play.Distance(Escape.Player.Position, target) < Play.Distance(stored.PlayerSpawn, target) - 1);
			}
		}

		[Fact]
		public void Level1BuildsWithTheBallLockedThenSteersAtCappedSpeed() {
			Game game = null;
			// Start runs inside Printed so the build sound from its first frame is captured. For
			// that reason game is assigned in the lambda.
			string printed = Play.Printed(() => game = Play.Start(1));
			using(game) {
				Assert.Contains("audio: build", printed);
				Vector spawn = Escape.map.PlayerSpawn;
				// Pointer at the left edge, halfway down the 1280x800 screen, so steering pulls
				// the ball towards -X.
				Input.Position = new System.Drawing.Point(0, 400);
				game.Step(1);
				// One second in, the first cube is below half its final scale of 64. The ball and
				// camera stay pinned to the spawn while building.
				Assert.True(Escape.map.cubes[0].Scale.X < 64 / 2f);
				Assert.Equal(spawn, Escape.Player.Position);
				Assert.Equal(spawn, Camera.AutoTarget);
				game.Step(4);
				Assert.Equal(64, Escape.map.cubes[0].Scale.X);
				Assert.True(Escape.Player.Position.X < spawn.X - 20);
				// The speed must sit just under 20, the cap.
				Assert.InRange(Calc.Sqrt(Play.Ball.LinearVelocity.LengthSquared()), 19.9f, 20.01f);
				Assert.True(Play.Distance(Camera.AutoTarget, Escape.Player.Position) < 1);
			}
		}

		/// <summary>
		/// Sends the ball from a point towards a cube of the given type, steering it that way, until
		/// its velocity along the way no longer points there.
		/// </summary>
		static Vector HitCube(Game game, CubeProperties.CubeType type, Vector from, Vector direction, float speed) {
			CubeProperties cube = Escape.map.cubes.First(c => c.Type == type);
			RigidBody ball = Play.Ball;
			// The ball starts offset from the cube centre, moving along direction.
			ball.Position = Escape.ToJVector(cube.Position + from);
			ball.LinearVelocity = Escape.ToJVector(direction * speed);
			for(int frame = 0; frame < 60; ++frame) {
				// Re-aiming 10 units ahead every frame keeps steering pushing along direction.
				Play.Point(Escape.ToVector(ball.Position) + direction * 10);
				game.Frame(Play.Delta);
				// Stops once the velocity along direction is zero or reversed. The 60-frame limit
				// caps the run at one second.
				if(Vector.Dot(Escape.ToVector(ball.LinearVelocity), direction) <= 0) break;
			}
			return Escape.ToVector(ball.LinearVelocity);
		}

		/// <summary>
		/// Steps through a collapse and sees the same level loaded anew.
		/// </summary>
		static void SameLevelComesBack(Game game, EscapeMap map) {
			// Three seconds span the collapse and the reload. NotSame proves a fresh map object,
			// and the equal Name proves it is the same level.
			game.Step(3);
			Assert.NotSame(map, Escape.map);
			Assert.Equal(map.Name, Escape.map.Name);
		}

		[Fact]
		public void CubeTypesBounceStickAndKill() {
			using(Game game = Play.Start(1)) {
				game.Step(3);
				// Pointer at the screen centre.
				Input.Position = new System.Drawing.Point(640, 400);
				Vector bounced = Vector.Zero;
				string printed = Play.Printed(() => bounced = HitCube(game, CubeProperties.CubeType.Bouncy, new Vector(0, 0, 5), new Vector(0, 0, -1), 13));
				// Fired at -Z with speed 13, the ball returns along +Z faster than it arrived.
				Assert.True(bounced.Z > 13);
				Assert.Contains("audio: envhit", printed);
				Assert.Equal(Vector.Zero, HitCube(game, CubeProperties.CubeType.Sticky, new Vector(-5, 0, 0), new Vector(1, 0, 0), 8));
				EscapeMap map = Escape.map;
				printed = Play.Printed(() => HitCube(game, CubeProperties.CubeType.Deadly, new Vector(0, 0, 5), new Vector(0, 0, -1), 8));
				Assert.Contains("audio: collapse", printed);
				SameLevelComesBack(game, map);
			}
		}

		[Fact]
		public void PatrolLoopsAndPushesTheBallAndTheChaserHunts() {
			using(Game game = Play.Start(1)) {
				Input.Position = new System.Drawing.Point(640, 400);
				// The ball is the body with StaticFriction 1, so the chaser is the other moving
				// sphere.
				RigidBody patrol = Escape.Physics.Bodies.Single(b => !b.IsStatic && b.Shape is BoxShape);
				RigidBody chaser = Escape.Physics.Bodies.Single(b => !b.IsStatic && b.Shape is SphereShape && b.StaticFriction != 1);
				Vector[] points = Escape.map.patrolEnemies[0].PatrolPoints.ToArray();
				// Within 6 s it passes the third point; in the next 3 s it is back at the first.
				float third = float.MaxValue, first = float.MaxValue;
				// 540 frames is 9 s at 60 fps, and the first 360 frames are 6 s.
				for(int frame = 0; frame < 540; ++frame) {
					game.Frame(Play.Delta);
					Vector at = Escape.ToVector(patrol.Position);
					if(frame < 360) third = System.Math.Min(third, Play.Distance(points[2], at));
					else first = System.Math.Min(first, Play.Distance(points[0], at));
				}
				Assert.True(third < 0.3f && first < 0.3f);
				// Speed below 1 means the chaser has not started hunting yet.
				Assert.True(chaser.LinearVelocity.LengthSquared() < 1);
				// Long after the start, the patrol still shoves a ball in its way.
				game.Step(7);
				// The ball is placed 1.2 units along +Z from the patrol centre. Within 0.1 s it
				// must be pushed over 0.5 units away.
				Vector placed = Escape.ToVector(patrol.Position) + new Vector(0, 0, 1.2f);
				Play.Ball.Position = Escape.ToJVector(placed);
				game.Step(0.1f);
				Assert.True(Play.Distance(placed, Escape.Player.Position) > 0.5f);
				// A ball within 30 units draws the chaser, which stays on the ground.
				Vector chaserAt = Escape.ToVector(chaser.Position);
				// Sixteen units is inside the 30-unit reach.
				Play.Ball.Position = Escape.ToJVector(chaserAt + new Vector(0, 0, 16));
				game.Step(1);
				Assert.True(chaser.Position.Z > chaserAt.Z + 2);
				Assert.Equal(0, chaser.Position.Y);
			}
		}

		[Fact]
		public void ReachingTheGoalCollapsesLevel0IntoLevel1() {
			using(Game game = Play.Start(0)) {
				game.Step(3);
				EscapeMap level0 = Escape.map;
				Play.Ball.Position = Escape.ToJVector(level0.Goal);
				string printed = Play.Printed(() => game.Step(0.3f));
				Assert.Contains("audio: collapse", printed);
				// The old map's cubes sink below ground, shrink and rotate as they collapse.
				Assert.True(level0.cubes[0].Position.Y < 0);
				Assert.True(level0.cubes[0].Scale.LengthSquared < 30 * 30);
				Assert.NotEqual(Vector.Zero, level0.cubes[0].Rotation);
				game.Step(2);
				// Level 1 arrives with its full 30-second timer.
				Assert.Equal(30, Escape.map.TimeToCollapse);
			}
		}

		[Fact]
		public void TheTimerRunsAfterTheBuildAndRestartsTheLevel() {
			using(Game game = Play.Start(1)) {
				Input.Position = new System.Drawing.Point(640, 400);
				game.Step(2);
				Assert.Equal(30, Escape.map.TimeToCollapse);
				game.Step(2);
				// Four seconds in, only 0.5 to 2 s have elapsed, so the count began after the
				// build.
				Assert.InRange(Escape.map.TimeToCollapse, 28, 29.5f);
				Escape escape = (Escape)Game.Current.Scenes[1];
				// TimeBar is private and read by reflection. Its X scale tracks the remaining
				// time.
				Model timeBar = (Model)typeof(Escape).GetField("TimeBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(escape);
				Assert.InRange(timeBar.Scale.X - Escape.map.TimeToCollapse, 0, 0.02f);
				EscapeMap map = Escape.map;
				// A timer of 0.05 expires within the next 0.2 s step.
				map.TimeToCollapse = 0.05f;
				string printed = Play.Printed(() => game.Step(0.2f));
				Assert.Contains("audio: collapse", printed);
				SameLevelComesBack(game, map);
				Assert.Equal(30, Escape.map.TimeToCollapse);
			}
		}

		[Fact]
		public void EscapeRestartsATimedLevelAndQuitsFromAnUntimedOne() {
			using(Game game = Play.Start(1)) {
				game.Step(3);
				EscapeMap map = Escape.map;
				game.Press(Keys.Escape);
				SameLevelComesBack(game, map);
			}
			using(Game game = Play.Start(0)) {
				game.Step(3);
				// On level 0 the key does not shut the game down at once, but shutdown follows
				// within 3 s.
				game.Press(Keys.Escape);
				Assert.False(Game.ShutdownCalled);
				game.Step(3);
				Assert.True(Game.ShutdownCalled);
			}
		}

		[Fact]
		public void OscillatingCubesMoveWithTheirBodies() {
			using(Game game = Play.Start(1)) {
				CubeProperties cube = Escape.map.cubes.First(c => c.OscillationAmount.Y != 0);
				// Assumes static bodies are created in the same order as the map's cubes.
				RigidBody body = Escape.Physics.Bodies.Where(b => b.IsStatic).ElementAt(Escape.map.cubes.IndexOf(cube));
				float furthest = 0;
				for(int frame = 0; frame < 120; ++frame) {
					game.Frame(Play.Delta);
					// Recomputes the expected offset from the same sine of total time. The Y
					// oscillation values are compared with the body's Z.
					float offset = Calc.Sin((Time.Total + cube.OscillationOffset.Y) * cube.OscillationSpeed.Y) * cube.OscillationAmount.Y;
					Assert.Equal(cube.Position.Z + offset, body.Position.Z, 3);
					Assert.Equal(cube.Position.X, body.Position.X);
					furthest = System.Math.Max(furthest, System.Math.Abs(offset));
				}
				// Confirms the cube actually swung more than one unit within two seconds.
				Assert.True(furthest > 1);
			}
		}
	}
}
