/*
 * Drives the level editor the way the window does, by setting keys and buttons in Input and
 * running frames, then checks the status texts, the markers and the editor's map. Map and Text are
 * looked up afresh on each use, so they follow a map that was replaced by a reload and always read
 * what the last frame drew.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bullet;
using Bullet.gfx;
using Bullet.sys;
using LudumDare48;
using Xunit;

namespace LudumDare48.Tests {
	public class EditorTests {
		/// <summary>
		/// Single fails the test if the second scene holds no EscapeMap or more than one, including
		/// after a reload has replaced the map.
		/// </summary>
		static EscapeMap Map => Game.Current.Scenes[1].Children.OfType<EscapeMap>().Single();

		/// <summary>
		/// MonoFont.Texts is cleared at the start of every Frame, so this reads the line drawn at
		/// (10, y) in the last frame; Single fails on a missing or doubled line.
		/// </summary>
		static string Text(int y) {
			return MonoFont.Texts.Single(t => t.Key == new System.Drawing.Point(10, y)).Value;
		}

		/// <summary>
		/// The key is released with no frame after it, so the next frame still finds it in Input's
		/// previous-frame set.
		/// </summary>
		static void Hold(Game game, Keys key, float seconds) {
			Input.Set(key, true);
			game.Step(seconds);
			Input.Set(key, false);
		}

		[Fact]
		public void StatusLineShowsTheTimeThatNumpadKeysChange() {
			using(Game game = Play.Start(1, true)) {
				// Line y = 10 is the status line: the level, the edit mode and the collapse time.
				Assert.Equal("Level 1 Editmode: PlaceGeometry Time: 30", Text(10));
				game.Press(Keys.Add);
				Assert.EndsWith(" Time: 31", Text(10));
				Map.TimeToCollapse = 0.5f;
				game.Press(Keys.Subtract);
				// Subtract from 0.5 is expected to give exactly 0, never a negative time.
				Assert.Equal(0, Map.TimeToCollapse);
			}
		}

		[Fact]
		public void NumberKeysPickModesAndWasdMovesTheCamera() {
			using(Game game = Play.Start(1, true)) {
				string[] modes = { "PlaceGeometry", "EditGeometry", "MovingGeometry", "ChaserEnemy", "PatrolEnemy", "Objective", "PlayerSpawn" };
				for(int i = 0; i < modes.Length; ++i) {
					// Keys.D1 to Keys.D7 are consecutive enum values, so D1 + i picks the key for
					// the i-th mode in the array.
					game.Press(Keys.D1 + i);
					Assert.Contains(" Editmode: " + modes[i] + " ", Text(10));
				}
				Keys[] keys = { Keys.W, Keys.A, Keys.S, Keys.D };
				// W, A, S and D are expected to move the camera target by 5 along -Z, -X, +Z and
				// +X, within 0.3.
				Vector[] moves = { new Vector(0, 0, -5), new Vector(-5, 0, 0), new Vector(0, 0, 5), new Vector(5, 0, 0) };
				for(int i = 0; i < keys.Length; ++i) {
					Vector before = Camera.AutoTarget;
					Hold(game, keys[i], 0.5f);
					game.Frame(Play.Delta);
					Assert.True(Play.Distance(before + moves[i], Camera.AutoTarget) < 0.3f);
				}
			}
		}

		[Fact]
		public void PlacingSizesTypesAndDropsOneCubePerClick() {
			using(Game game = Play.Start(1, true)) {
				int count = Map.cubes.Count;
				Vector start = Play.Point(new Vector(0, 0, -25));
				Hold(game, Keys.X, 0.5f);
				Input.Set(Keys.ShiftKey, true);
				Hold(game, Keys.Z, 0.2f);
				Input.Set(Keys.ShiftKey, false);
				Input.Set(MouseButtons.Right, true);
				game.Frame(Play.Delta);
				Vector end = Play.Point(new Vector(-2, 0, -25));
				game.Click(MouseButtons.Right);
				game.Press(Keys.V);
				Hold(game, MouseButtons.Left, 0.05f);
				Assert.Equal(count + 1, Map.cubes.Count);
				CubeProperties placed = Map.cubes[count];
				Assert.Equal(CubeProperties.CubeType.Deadly, placed.Type);
				Assert.Equal(end, placed.Position);
				// The width is checked against the drag distance from start to end, and depth and
				// height only against ranges.
				Assert.InRange(placed.Scale.X - (start.X - end.X), 0.3f, 0.45f);
				Assert.InRange(placed.Scale.Y, 0.5f, 4.5f);
				Assert.InRange(placed.Scale.Z, 2.45f, 2.6f);
			}
		}

		/// <summary>
		/// Unlike the key version, this runs one more frame after release, in which Input sees the
		/// button no longer held while the previous-frame set still holds it.
		/// </summary>
		static void Hold(Game game, MouseButtons button, float seconds) {
			Input.Set(button, true);
			game.Step(seconds);
			Input.Set(button, false);
			game.Frame(Play.Delta);
		}

		[Fact]
		public void EditingSelectsTheNearestCubeToDragResizeAndRetype() {
			using(Game game = Play.Start(1, true)) {
				game.Press(Keys.D2);
				CubeProperties cube = Map.cubes.First(c => c.Type == CubeProperties.CubeType.Bouncy);
				Vector size = cube.Scale;
				Play.Point(cube.Position + new Vector(1, 0, 1));
				game.Frame(Play.Delta);
				// Model.Draw turns rgba[3] into alpha as (int)(a * 255), so 51 marks a model drawn
				// with alpha of about 0.2, taken here as the highlight of the cube under the
				// pointer.
				Assert.Contains(Model.Markers, m => m.Value.A == 51);
				Input.Set(MouseButtons.Left, true);
				game.Frame(Play.Delta);
				Vector moved = Play.Point(new Vector(-20, 0, -5));
				Hold(game, MouseButtons.Left, 0.05f);
				Assert.Equal(moved, cube.Position);
				Vector grip = Play.Point(moved + new Vector(1, 0, 1));
				Input.Set(MouseButtons.Right, true);
				game.Frame(Play.Delta);
				Assert.Equal(size, cube.Scale);
				Vector dragged = Play.Point(new Vector(-21, 0, -6));
				Hold(game, MouseButtons.Right, 0.05f);
				// The resize adds the pointer's travel to the old size: with moved near (-20, 0,
				// -5), grip is near (-19, 0, -4), and dragging to (-21, 0, -6) grows X and Z by
				// about 2.
				Assert.Equal(size + grip - dragged, cube.Scale);
				game.Press(Keys.C);
				Assert.Equal(CubeProperties.CubeType.Sticky, cube.Type);
			}
		}

		[Fact]
		public void MovingGeometryClicksChangeTheSelectedOscillation() {
			using(Game game = Play.Start(1, true)) {
				CubeProperties cube = Map.cubes.First(c => c.Type == CubeProperties.CubeType.Deadly);
				Play.Point(cube.Position);
				game.Press(Keys.D2);
				game.Press(Keys.D3);
				game.Click(MouseButtons.Left);
				Input.Set(Keys.ShiftKey, true);
				game.Click(MouseButtons.Right);
				Input.Set(Keys.ShiftKey, false);
				game.Press(Keys.X);
				game.Press(Keys.Space);
				game.Click(MouseButtons.Left);
				Assert.Equal(0.9f, cube.OscillationAmount.X, 4);
				Assert.Equal(new Vector2(0, 1), cube.OscillationSpeed);
				// Lines at y = 30, 50 and 70 list amount, speed and offset; Vector2.ToString
				// prints (0, 1) for a speed of X 0 and Y 1.
				Assert.Equal("Z: Amount = " + cube.OscillationAmount, Text(30));
				Assert.Equal("X: Speed = (0, 1)", Text(50));
				Assert.Equal("C: Offset = (0, 0)", Text(70));
			}
		}

		[Fact]
		public void ChasersAreAddedAndTheNearestRemoved() {
			using(Game game = Play.Start(1, true)) {
				game.Press(Keys.D4);
				ChaserEnemy first = Map.chaserEnemies.Single();
				Vector at = Play.Point(new Vector(0, 0, -25));
				game.Click(MouseButtons.Left);
				ChaserEnemy added = Map.chaserEnemies.Last();
				Assert.Equal(at, added.pos);
				Play.Point(new Vector(1, 0, -24));
				// The pointer is about 1.4 units from the added chaser, which is expected to be
				// the nearest and so the one removed.
				game.Click(MouseButtons.Right);
				Assert.Same(first, Map.chaserEnemies.Single());
				// Destroy takes the removed chaser out of its parent's Children, so it must be
				// gone from the scene too.
				Assert.DoesNotContain(added, Game.Current.Scenes[1].Children);
			}
		}

		[Fact]
		public void PatrolsStartOnReturnAndTakePointsWhileTheButtonIsHeld() {
			using(Game game = Play.Start(1, true)) {
				game.Press(Keys.D5);
				int count = Map.patrolEnemies.Count;
				game.Press(Keys.Return);
				Vector at = Play.Point(new Vector(5, 0, -20));
				Input.Set(MouseButtons.Left, true);
				for(int frame = 0; frame < 3; ++frame) game.Frame(Play.Delta);
				Input.Set(MouseButtons.Left, false);
				game.Press(Keys.Back);
				Assert.Equal(count + 1, Map.patrolEnemies.Count);
				// Three frames with the button held give two points, both where the pointer rests.
				Assert.Equal(new[] { at, at }, Map.patrolEnemies.Last().PatrolPoints);
				game.Press(Keys.PageUp);
				game.Press(Keys.Back);
				// PageUp moves to the next level, whose map ends up with no patrols.
				Assert.Empty(Map.patrolEnemies);
			}
		}

		[Fact]
		public void ObjectiveModeSetsCoinsAndGoalAndSpawnModeTheSpawn() {
			using(Game game = Play.Start(1, true)) {
				game.Press(Keys.D6);
				Vector[] coins = Map.Coins.ToArray();
				Vector at = Play.Point(new Vector(5, 0, -20));
				game.Click(MouseButtons.Left);
				Assert.Equal(coins.Concat(new[] { at }), Map.Coins);
				game.Click(MouseButtons.Right);
				Assert.Equal(at, Map.Goal);
				game.Press(Keys.Back);
				Assert.Equal(coins, Map.Coins);
				game.Press(Keys.D7);
				at = Play.Point(new Vector(-5, 0, 10));
				game.Click(MouseButtons.Left);
				Assert.Equal(at, Map.PlayerSpawn);
			}
		}

		[Fact]
		public void LevelsChangeSaveReloadAndPlayInTheGame() {
			// Matches the path Tools builds for a name: Content beside the program, with .xml
			// added.
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "level9.xml");
			EscapeMap made;
			try {
				using(Game game = Play.Start(1, true)) {
					Assert.Equal(30, Map.TimeToCollapse);
					// PageDown at level 1 stays there, and eight PageUps then reach level 9, which
					// has no saved file and so starts empty.
					game.Press(Keys.PageDown);
					Assert.StartsWith("Level 1 ", Text(10));
					for(int i = 0; i < 8; ++i) game.Press(Keys.PageUp);
					Assert.StartsWith("Level 9 ", Text(10));
					Assert.Empty(Map.cubes);
					Vector cube = Play.Point(new Vector(10, 0, 0));
					game.Press(Keys.C);
					game.Click(MouseButtons.Left);
					game.Press(Keys.Escape);
					game.Step(3);
					game.Press(Keys.D2);
					game.Press(Keys.D3);
					game.Click(MouseButtons.Left);
					game.Press(Keys.D4);
					Play.Point(new Vector(0, 0, 15));
					game.Click(MouseButtons.Left);
					game.Press(Keys.D5);
					Play.Point(new Vector(-10, 0, 10));
					game.Click(MouseButtons.Left);
					Play.Point(new Vector(10, 0, 10));
					game.Click(MouseButtons.Left);
					game.Press(Keys.D6);
					Play.Point(new Vector(0, 0, -10));
					game.Click(MouseButtons.Left);
					Play.Point(new Vector(20, 0, 0));
					game.Click(MouseButtons.Right);
					game.Press(Keys.D7);
					Play.Point(new Vector(-20, 0, 0));
					game.Click(MouseButtons.Left);
					game.Press(Keys.Add);
					game.Press(Keys.F5);
					Assert.True(File.Exists(file));
					made = Map;
					game.Press(Keys.F9);
					// F9 reads the level back through Tools.Deserialize, which destroys the old
					// map and puts a new instance in its place.
					Assert.NotSame(made, Map);
					Assert.Equal(cube, Map.cubes.Single().Position);
				}
				using(Game game = Play.Start(9)) {
					game.Step(3);
					EscapeMap map = Escape.map;
					CubeProperties cube = map.cubes.Single();
					Assert.Equal(CubeProperties.CubeType.Sticky, cube.Type);
					Assert.Equal(new Vector2(1, 0), cube.OscillationAmount);
					Assert.Equal(made.patrolEnemies.Single().PatrolPoints, map.patrolEnemies.Single().PatrolPoints);
					Assert.Equal(made.chaserEnemies.Single().pos, map.chaserEnemies.Single().pos);
					Assert.Equal(made.Coins, map.Coins);
					Assert.Equal(made.Goal, map.Goal);
					Assert.Equal(made.PlayerSpawn, map.PlayerSpawn);
					Assert.InRange(map.TimeToCollapse, 0, 1);
					Assert.Equal(4, Escape.Physics.Bodies.Count);
				}
			} finally {
				// File.Delete does not throw when the file is missing, so this also holds if the
				// test fails before F5 wrote it.
				File.Delete(file);
			}
		}
	}
}
