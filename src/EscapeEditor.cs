/*
 * A level editor scene. Each frame it projects the mouse onto the plane built from the Y unit
 * vector to get Cursor, pans the camera with WASD and changes the collapse time. Number keys 1 to
 * 7 pick a mode, and one handler runs per frame for that mode, acting on the loaded map or on
 * `current`. PageUp and PageDown switch level files and reload them, F5 saves the map and F9
 * reloads it from disk.
 */
using Bullet;
using Bullet.gfx;
using Bullet.sys;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LudumDare48
{
	public class EscapeEditor : Scene
	{
		/// <summary>
		/// Which oscillation property the left and right clicks change in the moving-geometry mode.
		/// editOscX picks which of its two axes gets the change.
		/// </summary>
		private EditOscillation editOscillation = EditOscillation.Amount;
		private bool editOscX = true;
		/// <summary>
		/// Set to 1 or -1 from Shift, to grow or shrink scale while a key is held.
		/// </summary>
		private int shift = 1;
		private enum EditOscillation
		{
			Amount,
			Speed,
			Offset
		}
		enum EditMode
		{
			PlaceGeometry,
			EditGeometry,
			PatrolEnemy,
			ChaserEnemy,
			PlayerSpawn,
			MovingGeometry,
			Objective
		}
		/// <summary>
		/// Latches after one cube is placed so that a held left button adds only one cube; it
		/// resets once the button is released.
		/// </summary>
		private bool added = false;
		private bool rightClick = false;

		private EditMode editMode = EditMode.PlaceGeometry;
		Vector Cursor = Vector.Zero;
		int levelid = 1;
		/// <summary>
		/// In PlaceGeometry this is a preview cube. In EditGeometry it is the map's own list entry,
		/// so edits change the map directly.
		/// </summary>
		CubeProperties current;

		Model SpawnSphere;
		Model SelectionCube;
		Vector CamTarget;
		/// <summary>
		/// The cursor point and scale captured when a right-drag starts. The new scale is measured
		/// relative to them.
		/// </summary>
		Vector ScaleCursor;
		Vector originalScale;
		public override void Load()
		{
			Game.BlendAdditive();
			current = new CubeProperties(Vector.Zero, Vector.One);
			Camera.AutoPosition = new Vector(0, 20, 20);
			Camera.AutoTarget = new Vector(0, 0, 0);
			SpawnSphere = Model.Sphere(10, 10, 1);
			SelectionCube = Model.Cube("", new float[] { 0.7f, 0, 0, .2f });
			current = new CubeProperties(Vector.Zero, Vector.One);
			LoadMap();
			base.Load();
		}
		
		private EscapeMap map;

		public override void Update()
		{
			// Camera moves at 10 units per second. The camera stays 100 above and 20 behind the
			// target on Z.
			Intersection3d.RayToPlane(Calc.ScreenToWorld(Input.Position), new Plane(Vector.UnitY), ref Cursor);
			Camera.AutoPosition = new Vector(0, 100, 20) + CamTarget;
			Camera.AutoTarget = new Vector(0, 0, 0) + CamTarget;
			if (Input.Get("W")) CamTarget.Z -= Time.Delta * 10;
			if (Input.Get("S")) CamTarget.Z += Time.Delta * 10;
			if (Input.Get("A")) CamTarget.X -= Time.Delta * 10;
			if (Input.Get("D")) CamTarget.X += Time.Delta * 10;
			if (Input.GetOnce(Keys.Add))
			{
				map.TimeToCollapse++;
			}
			if (Input.GetOnce(Keys.Subtract))
			{
				// Collapse time cannot go below 0.
				map.TimeToCollapse--;
				if (map.TimeToCollapse < 0) map.TimeToCollapse = 0;
			}
			MonoFont.Add(10, 10, "Level " + levelid + " Editmode: " + editMode.ToString() + " Time: " + map.TimeToCollapse);
			if (Input.GetOnce(Keys.D1))
			{
				editMode = EditMode.PlaceGeometry;
				// Starting placement mode always resets the preview to a unit-sized Normal cube.
				current = new CubeProperties(Cursor, new Vector(1), CubeProperties.CubeType.Normal);
			}
			if (Input.GetOnce(Keys.D2)) editMode = EditMode.EditGeometry;
			if (Input.GetOnce(Keys.D3)) editMode = EditMode.MovingGeometry;
			if (Input.GetOnce(Keys.D4)) editMode = EditMode.ChaserEnemy;
			if (Input.GetOnce(Keys.D5)) editMode = EditMode.PatrolEnemy;
			if (Input.GetOnce(Keys.D6)) editMode = EditMode.Objective;
			if (Input.GetOnce(Keys.D7)) editMode = EditMode.PlayerSpawn;
			switch (editMode)
			{
				case EditMode.PlaceGeometry:
					PlaceGeometry();
					break;
				case EditMode.EditGeometry:
					EditGeometry();
					break;
				case EditMode.ChaserEnemy:
					EditChaser();
					break;
				case EditMode.PatrolEnemy:
					EditPatrol();
					break;
				case EditMode.PlayerSpawn:
					EditSpawn();
					break;
				case EditMode.MovingGeometry:
					EditMovingGeometry();
					break;
				case EditMode.Objective:
					EditObjectives();
					break;
				default:
					PlaceGeometry();
					break;
			}
			if (Input.GetOnce(Keys.PageUp))
			{
				levelid++;
				LoadMap();
			}
			if (Input.GetOnce(Keys.PageDown))
			{
				levelid--;
				// Level ids start at 1. Each change discards the current map and loads "level"
				// plus the id.
				if (levelid < 1) levelid = 1;
				LoadMap();
			}
			if (Input.GetOnce("F5"))
			{
				Tools.Serialize(map, "level" + levelid);
			}
			if (Input.GetOnce("F9"))
			{
				// Reloading drops any unsaved edits.
				LoadMap();
			}
			// Keeps the preview or selected cube's sway moving in the editor.
			current.Update();
			base.Update();
		}
		private void LoadMap()
		{
			// The old map is unloaded before a fresh one is filled from the file.
			if (map != null) map.UnloadMap();
			map = new EscapeMap();
			Tools.Deserialize(ref map, "level" + levelid);
		}
		private void EditGeometry()
		{
			// The selection follows the nearest cube only while no button is held, so a drag keeps
			// its cube. Squared distance is enough for comparison. With ">=", a tie goes to the
			// later cube in the list. If the list is empty, `current` stays unchanged.
			if (!Input.Get(MouseButtons.Left) && !Input.Get(MouseButtons.Right))
			{
				float length = float.MaxValue;
				foreach (var cubeProp in map.cubes)
				{
					float dis = (cubeProp.Position - Cursor).LengthSquared;
					if (length >= dis) { length = dis; current = cubeProp; }
				}
			}
			if (Input.Get(MouseButtons.Left))
			{
				current.Position = Cursor;
			}
			if (Input.Get(MouseButtons.Right))
			{
				// On the first frame of the press, the anchor is recorded. Dragging the cursor 2
				// units toward negative X from the anchor then adds 2 to X scale.
				if (Input.GetOnce(MouseButtons.Right))
				{
					ScaleCursor = Cursor;
					originalScale = current.Scale;
				}
				current.Scale = originalScale + ScaleCursor - Cursor;
			}
			if (Input.Get(Keys.Z)) current.Type = CubeProperties.CubeType.Normal;
			if (Input.Get(Keys.X)) current.Type = CubeProperties.CubeType.Bouncy;
			if (Input.Get(Keys.C)) current.Type = CubeProperties.CubeType.Sticky;
			if (Input.Get(Keys.V)) current.Type = CubeProperties.CubeType.Deadly;
		}
		
		private void EditObjectives()
		{
			if (Input.GetOnce(MouseButtons.Left)) map.AddCoin(Cursor);
			if (Input.GetOnce(MouseButtons.Right)) map.SetGoal(Cursor);
			if (Input.GetOnce(Keys.Back)) map.RemoveCoin();
		}
		private void EditMovingGeometry()
		{
			// Each click changes the value by 1, or by 0.1 with Shift. Right clicks subtract. It
			// acts on the cube last selected in EditGeometry.
			if (Input.GetOnce(Keys.Space)) editOscX = !editOscX;
			float val = 0;
			if (Input.GetOnce(MouseButtons.Left))
			{
				if (Input.Get(Keys.ShiftKey))
					val += 0.1f;
				else val++;
			}
			if (Input.GetOnce(MouseButtons.Right))
			{
				if (Input.Get(Keys.ShiftKey))
					val -= 0.1f;
				else val--;
			}
			Vector2 mod;
			if (editOscX) mod = new Vector2(val, 0);
			else mod = new Vector2(0, val);
			switch (editOscillation)
			{
				case EditOscillation.Amount:
					current.OscillationAmount += mod;
					break;
				case EditOscillation.Speed:
					current.OscillationSpeed += mod;
					break;
				case EditOscillation.Offset:
					current.OscillationOffset += mod;
					break;
				default:
					break;
			}
			if (Input.Get("Z")) editOscillation = EditOscillation.Amount;
			if (Input.Get("X")) editOscillation = EditOscillation.Speed;
			if (Input.Get("C")) editOscillation = EditOscillation.Offset;
			MonoFont.Add(10,30, "Z: Amount = " + current.OscillationAmount.ToString());
			MonoFont.Add(10, 50, "X: Speed = " + current.OscillationSpeed.ToString());
			MonoFont.Add(10, 70, "C: Offset = " + current.OscillationOffset.ToString());
		}
		private void EditSpawn()
		{
			// Moves the marker sphere and the map spawn together.
			if (Input.GetOnce(MouseButtons.Left)) SpawnSphere.Position = map.PlayerSpawn = Cursor;
		}
		private void EditPatrol()
		{
			// These use Get, not GetOnce, so they repeat on every frame the key or button is held.
			if (Input.Get(Keys.Return)) map.AddPatrol();
			if (Input.Get(MouseButtons.Left)) map.AddPatrolPath(Cursor);
			if (Input.Get(Keys.Back)) map.RemovePatrolPath();
		}
		private void EditChaser()
		{
			if (Input.GetOnce(MouseButtons.Left))
			{
				map.AddChaser(Cursor);
			}
			if (Input.GetOnce(MouseButtons.Right))
			{
				// Right click removes the chaser nearest the cursor, first from the list and then
				// from the scene.
				ChaserEnemy closest = null;
				float length = float.MaxValue;
				foreach (var chaser in map.chaserEnemies)
				{
					float dis = (chaser.pos - Cursor).LengthSquared;
					if (length >= dis) { length = dis; closest = chaser; }
				}
				if(closest != null)
				{
					map.chaserEnemies.Remove(closest);
					closest.Destroy();
				}
			}
		}
		private void PlaceGeometry()
		{
			current.Position = Cursor;
			if (Input.Get(Keys.Z)) current.Type = CubeProperties.CubeType.Normal;
			if (Input.Get(Keys.X)) current.Type = CubeProperties.CubeType.Bouncy;
			if (Input.Get(Keys.C)) current.Type = CubeProperties.CubeType.Sticky;
			if (Input.Get(Keys.V)) current.Type = CubeProperties.CubeType.Deadly;
			if (Input.Get(Keys.ShiftKey))
				shift = -1;
			else shift = 1;
			// While held, Z or Y grows the X scale and X grows the Z scale by 3 units per second.
			// Shift reverses the direction.
			if (Input.Get("Z") || Input.Get("Y")) current.Scale.X += Time.Delta * 3 * shift;
			if (Input.Get("X")) current.Scale.Z += Time.Delta * 3 * shift;
			if (Input.Get(MouseButtons.Left) && !added)
			{
				// The placed cube gets a random height; with Calc.Rand at 0.5 it is 2.5. Physics
				// is built before copying, so the stored copy shares that body. The preview then
				// goes back to height 1.
				current.Scale.Y = Calc.Rand * 4 + 0.5f;
				current.UpdatePhysics();
				map.cubes.Add(current.Copy());
				added = true;
				current.Scale.Y = 1;
			}
			if (!Input.Get(MouseButtons.Left))
				added = false;
			if (Input.Get(MouseButtons.Right))
			{
				if (!rightClick)
				{
					ScaleCursor = current.Position;
					originalScale = current.Scale;
				}
				// `current` already sits at the cursor here, so this matches the EditGeometry
				// drag: original scale plus anchor minus cursor.
				current.Scale = originalScale + ScaleCursor - current.Position;
				rightClick = true;
			}
			else
			{
				rightClick = false;
			}
		}
		public override void Render()
		{
			if (editMode == EditMode.PlaceGeometry) current.Draw();
			if (editMode == EditMode.EditGeometry || editMode == EditMode.MovingGeometry)
			{
				// The selection box is drawn 10% larger, blended and without depth test so it
				// shows through other geometry. Blending and depth test are turned back on
				// afterwards for later draws.
				Game.Blend(true);
				Game.DepthTest(false);
				SelectionCube.Position = current.Position;
				SelectionCube.Scale = current.Scale * 1.1f;
				SelectionCube.Draw();
				Game.Blend(false);
				Game.DepthTest(true);
			}
			SpawnSphere.Draw();
			base.Render();
		}
	}
}
