/*
 * Runs two background pieces through the game's real loop and objects: a started level 0 whose
 * first scene is a Dimension, and a Grid driven by hand outside the loop, with private state read
 * by reflection.
 */
using System.Collections;
using System.Reflection;
using System.Threading.Tasks;
using Bullet;
using Bullet.gfx;
using LudumDare48;
using Xunit;

namespace LudumDare48.Tests {
	public class BackdropTests {
		[Fact]
		public void DimensionKeepsSixtyBarsInsideItsSquare() {
			using(Game game = Play.Start(0)) {
				game.Step(30);
				Dimension dimension = (Dimension)Game.Current.Scenes[0];
				IList bars = (IList)typeof(Dimension).GetField("cubes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dimension);
				Assert.Equal(60, bars.Count);
				foreach(object bar in bars) {
					Vector at = (Vector)bar.GetType().GetField("Position").GetValue(bar);
					Assert.InRange(at.X, -20, 20);
					Assert.InRange(at.Z, -20, 20);
				}
			}
		}

		[Fact]
		public async Task GridGivesOnlyFreeTilesAndDrawsThem() {
			Grid grid = new Grid();
			grid.Load();
			grid.Reset(4);
			grid.CheckCube(new Vector(1, 0, 1), new Vector(2, 0, 2));
			for(int i = 0; i < 200; ++i) {
				Vector tile = grid.GetRandomPositionOnGrid();
				Assert.False(tile.X < 2 && tile.Z < 2);
			}
			grid.Reset(3);
			grid.CheckCube(new Vector(1.5f, 0, 1), new Vector(3, 0, 2));
			grid.CheckCube(new Vector(1, 0, 2.5f), new Vector(2, 0, 1));
			Task<Vector> last = Task.Run(() => grid.GetRandomPositionOnGrid());
			// WhenAny returns whichever task finishes first, so this fails if the search runs past
			// five seconds.
			Assert.Same(last, await Task.WhenAny(last, Task.Delay(5000)));
			Assert.Equal(new Vector(2, 0, 2), await last);
			// The camera sits one unit off the vertical so that its forward axis is not parallel
			// to UnitY; otherwise Calc.View's cross product would be zero and leave no right or up
			// axis.
			Camera.AutoPosition = new Vector(0, 20, 1);
			Camera.AutoTarget = Vector.Zero;
			Model.Markers.Clear();
			grid.Render();
			Assert.Single(Model.Markers);
		}
	}
}
