/*
 * Main game scene. It sets up the Jitter world, the player and the level, then each frame steps
 * physics, follows the player with the camera and shows the collapse timer. Levels load from files
 * named "level" plus a number. Reaching the goal or failing a level starts the map's collapse, and
 * the map calls NextMap when the collapse ends, so RestartMap lowers currentMap first to reload
 * the same level.
 */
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
	public class Escape : Scene {
		public static World Physics;

		public static Playball Player;

		public static EscapeMap map;

		public static bool Running;

		Model TimeBar;

		public override void Load() {
			Game.Title = "The Collapse - A Ludum Dare Entry";
			Camera.AutoPosition = new Vector(0, 150, 20);
			Camera.AutoTarget = new Vector(0, 1, 0);

			Audio.PlayStream("valnerix - LD48.mp3");

			map = new EscapeMap();
			Player = new Playball();

			TimeBar = Model.Cube("", new float[] { 0.07f, 0.02f, 0.18f, 1f });

			CollisionSystem collision = new CollisionSystemSAP();
			Physics = new World(collision);
			Physics.AllowDeactivation = true;

			Physics.CollisionSystem.CollisionDetected += CollisionSystem_CollisionDetected;
			
			Running = true;

			base.Load();

			LoadMap(currentMap);
		}

		void CollisionSystem_CollisionDetected(RigidBody body1, RigidBody body2, JVector point1, JVector point2, JVector normal, float penetration) {
			int index = (int)(Calc.Rand * 3) + 1;
			// Only collisions between one static and one moving body are handled. StaticFriction
			// is compared as a marker: 3 stops the moving body, and 10 against the player's body
			// (StaticFriction 1 in Playball) restarts the level. The hit sound plays above a
			// squared speed of 150, about 12.2 units per second.
			if(body1.IsStatic && !body2.IsStatic) {
				if(body2.LinearVelocity.LengthSquared() > 150) Audio.PlaySample("envhit" + index);
				if(body1.StaticFriction == 3) {
					body2.LinearVelocity = ToJVector(Vector.Zero);
				} else if(body1.StaticFriction == 10 && body2.StaticFriction == 1) {
					RestartMap();
				}
			} else if(body2.IsStatic && !body1.IsStatic) {
				if(body1.LinearVelocity.LengthSquared() > 150) Audio.PlaySample("envhit" + index);
				if(body2.StaticFriction == 3) {
					body1.LinearVelocity = ToJVector(Vector.Zero);
				} else if(body2.StaticFriction == 10 && body1.StaticFriction == 1) {
					RestartMap();
				}
			}
		}

		static int currentMap = 0;

		public static void LoadMap(int i) {
			// After the world is cleared, Player.Reset adds the player's body back once the new
			// level's physics is built.
			Physics.Clear();
			map.UnloadMap();
			map = new EscapeMap();
			Tools.Deserialize<EscapeMap>(ref map, "level" + i);
			map.UpdatePhysics();
			Player.Reset();
		}

		public static void NextMap() {
			LoadMap(++currentMap);
		}

		public static void RestartMap() {
			// A restart requested during building or collapsing is ignored, so currentMap is
			// lowered only once per collapse.
			if(!map.IsBuildingOrCollapsing()) {
				map.Collapse();
				currentMap--;
				Audio.PlaySample("collapse");
			}
		}

		

		public override void Update() {
			Physics.Step(Time.Delta, true);
			Player.Locked = map.IsBuildingOrCollapsing();

			if (currentMap > 0)
			{
				Camera.AutoPosition = Player.Position + new Vector(0, 100, 20);
				Camera.AutoTarget = Player.Position;

				TimeBar.Position = Player.Position + new Vector(0, 45, 0);
				// The bar's width equals the remaining time, so 10 seconds left draws it 10 units
				// wide.
				TimeBar.Scale.X = map.TimeToCollapse;
			}

			if (Input.GetOnce("Escape")) {
				if(map.IsNoTime()) {
					map.Collapse();
					map.Quit();
					Audio.PlaySample("collapse");
				} else RestartMap();
			}
			base.Update();
		}

		public override void Render() {
			if(currentMap > 0) TimeBar.Draw();
			base.Render();
		}

		public static Vector ToVector(JVector vector) {
			return new Vector(vector.X, vector.Y, vector.Z);
		}

		public static JVector ToJVector(Vector vector) {
			return new JVector(vector.X, vector.Y, vector.Z);
		}
	}
}
