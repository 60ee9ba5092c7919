/*
 * Tracks a Size by Size map of free unit tiles. Reset marks every tile free, and CheckCube clears
 * the tiles under a box footprint. Render draws a flat quad on each free tile, and
 * GetRandomPositionOnGrid returns a free tile's corner. Reset must run first, because tiles starts
 * empty.
 */
using Bullet;
using Bullet.gfx;
using Bullet.sys;

namespace LudumDare48
{
	public class Grid : GameObject
	{
		Model quad;
		bool[,] tiles = new bool[0, 0];
		int Size;
		public override void Load()
		{
			quad = Model.Quad();
			quad.Rotation.X = 90;
			base.Load();
		}
		/// <summary>
		/// Footprint corners are bounded by 0 and Size. For example, a position X of 3 with a scale
		/// X of 2 spans 2 to 4 and clears columns 2 and 3.
		/// </summary>
		public void CheckCube(Vector position, Vector scale)
		{
			Vector v0 = new Vector(Calc.Clamp(position.X - (scale.X / 2), 0, Size), 0, Calc.Clamp(position.Z - (scale.Z / 2), 0, Size));
			Vector v1 = new Vector(Calc.Clamp(position.X + (scale.X / 2), 0, Size), 0, Calc.Clamp(position.Z + (scale.Z / 2), 0, Size));

			for (int x = (int)v0.X; x < v1.X; x++)
			{
				for (int z = (int)v0.Z; z < v1.Z; z++)
				{
					tiles[x, z] = false;
				}
			}
		}
		public override void Render()
		{
			for (int x = 0; x < Size; x++)
			{
				for (int z = 0; z < Size; z++)
				{
					if (tiles[x, z])
					{
						quad.Position = new Vector(x + .5f, 0.0f, z + .5f);
						quad.Draw();
					}
				}
			}
			base.Render();
		}
		/// <summary>
		/// Keeps drawing random cells until one is free, so at least one tile must still be free.
		/// </summary>
		public Vector GetRandomPositionOnGrid()
		{
			bool found = false;
			int x = 0, z = 0;
			while (!found)
			{
				x = (int)(Calc.Rand * Size);
				z = (int)(Calc.Rand * Size);

				found = tiles[x, z];
			}
			return new Vector(x, 0, z);
		}
		public void Reset(int size)
		{
			tiles = new bool[size, size];
			Size = size;
			for (int x = 0; x < size; x++)
			{
				for (int z = 0; z < size; z++)
				{
					tiles[x, z] = true;
				}
			}
		}
	}
}
