/*
 * Holds one level's cubes, coins, goal, enemies and spawn point, and runs the level's life cycle.
 * UpdatePhysics builds the bodies and starts a grow-in animation. A countdown then runs while the
 * level is idle. Collapse makes the cubes fall and shrink until EndCollapse either loads the next
 * level or shuts the game down. Escape locks the player while the map is building or collapsing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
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
	public class EscapeMap : GameObject {
		public List<CubeProperties> cubes = new List<CubeProperties>();
		List<Vector> cubeScales = new List<Vector>();
		public List<PatrolEnemy> patrolEnemies = new List<PatrolEnemy>();
		public List<Vector> Coins = new List<Vector>();
		public List<ChaserEnemy> chaserEnemies = new List<ChaserEnemy>();
		public Vector Goal = Vector.Zero;
		public Vector PlayerSpawn;
		bool collapse = false;
		int collapseIndex = 0;
		bool building = false;
		float buildIndex = -1;
		public string Name;
		public float TimeToCollapse = 0;
		bool noTime = false;

		Model Coin;
		Model GoalModel;

		public override void Load() {
			Coin = Model.Cube("", new float[] { 1, 1, 0, 1 });
			GoalModel = Collada.LoadFromFile("goal");
			GoalModel.Rotation.X = -90;
			// If TimeToCollapse is 0 when Load runs, the level has no timer and never counts down.
			if(TimeToCollapse == 0) noTime = true;
			base.Load();
		}

		public override void Update() {
			// In the game, a level with no timer can be collapsed with Escape, which ends it early.
			if(Input.GetOnce(Keys.Escape) && noTime && Escape.Running) {
				Collapse();
			}
			foreach(CubeProperties c in cubes) c.Update();
			GoalModel.Rotation.Y += Time.Delta * 100;
			// The countdown pauses while the map is building or collapsing; running out restarts
			// the level through Escape.RestartMap.
			if(!IsBuildingOrCollapsing() && Escape.Running && !noTime) {
				TimeToCollapse -= Time.Delta;
				if(TimeToCollapse < 0) {
					Escape.RestartMap();
				}
			}
			if(collapse && cubes.Count > 0) {
				// One more cube joins the collapse each frame, in list order. Each falling cube
				// drops 40 units per second and shrinks by 5 times Time.Delta of its scale per
				// frame. The collapse ends when the last cube, the last one to start, has a scale
				// length below 0.1.
				collapseIndex++;
				if(collapseIndex >= cubes.Count) {
					collapseIndex = cubes.Count;
				}
				for(int i = 0; i < collapseIndex; ++i) {
					float speed = 25f;
					cubes[i].Position.Y -= Time.Delta * 40;
					cubes[i].Rotation += new Vector(Calc.Rand * speed, Calc.Rand * speed, Calc.Rand * speed);
					cubes[i].Scale *= 1 - Time.Delta * 5;
				}
				if(cubes[cubes.Count - 1].Scale.LengthSquared < 0.01f) EndCollapse();
			}
			if(building) {
				buildIndex++;
				if(buildIndex >= cubes.Count) {
					buildIndex = cubes.Count;
				}
				// Cubes appear one per frame in list order and all grow together. The scale factor
				// rises by 0.4 per second from buildStart, so the cubes reach full size after 2.5
				// seconds and building stops.
				float speed = (Time.Total - buildStart) * 0.4f;
				if(speed >= 1) {
					speed = 1;
					building = false;
				}
				for(int i = 0; i < buildIndex; ++i) {
					cubes[i].Scale = cubeScales[i] * speed;
				}
			}
			base.Update();
		}

		private void EndCollapse() {
			// Set by Quit; otherwise NextMap raises the level number and loads that level.
			if(EndAfterCollapse) {
				Game.Shutdown();
			} else Escape.NextMap();
		}

		public override void Render() {
			foreach(CubeProperties c in cubes) c.Draw();
			foreach(Vector v in Coins) {
				Coin.Scale = new Vector(0.6f);
				Coin.Position = v + new Vector(0, Calc.Sin(Time.Total) * 0.5f, 0);
				Coin.Rotation.Y = Time.Total * 25;
				Coin.Draw();
			}
			GoalModel.Scale = new Vector(1f);
			GoalModel.Position = Goal;
			GoalModel.Draw();

			base.Render();
		}

		public void AddPatrol() {
			patrolEnemies.Add(new PatrolEnemy());
		}

		public void AddPatrolPath(Vector v) {
			// Points always go to the newest patrol enemy, and one is created if there is none.
			if(patrolEnemies.Count == 0) AddPatrol();
			patrolEnemies[patrolEnemies.Count - 1].AddPatrolPoint(v);
		}

		public void RemovePatrolPath() {
			if(patrolEnemies.Count > 0) patrolEnemies[patrolEnemies.Count - 1].RemoveLastPatrolPoint();
		}

		public void AddChaser(Vector v) {
			chaserEnemies.Add(new ChaserEnemy() { pos = v });
		}

		public void AddCoin(Vector v) {
			Coins.Add(v);
		}

		public void RemoveCoin() {
			if(Coins.Count > 0) Coins.RemoveAt(Coins.Count - 1);
		}

		internal void SetGoal(Vector v) {
			Goal = v;
		}

		public void GetCoin(Vector v) {
		}

		public bool GetGoal(Vector v) {
			// Returns true on every call made within 1.5 units of the goal. The sound and
			// CollapseStart are set only on the first of these calls.
			if(Calc.LessDistance(v, Goal, 1.5f)) {
				if(!collapse) {
					Audio.PlaySample("collapse");
					CollapseStart = Time.Total;
				}
				Collapse();
				return true;
			}
			return false;
		}
		float CollapseStart;

		float buildStart;

		bool EndAfterCollapse;

		internal void UpdatePhysics() {
			foreach(CubeProperties c in cubes) {
				c.UpdatePhysics();
				// The original scales are saved and the cubes set to zero size, so the build
				// animation in Update can grow them back by index.
				cubeScales.Add(c.Scale);
				c.Scale = Vector.Zero;
			}
			foreach(PatrolEnemy p in patrolEnemies)
				p.UpdatePhysics();
			foreach(ChaserEnemy c in chaserEnemies)
				c.UpdatePhysics();
			building = true;
			buildStart = Time.Total;
			Audio.PlaySample("build");
		}

		public void UnloadMap() {
			foreach(PatrolEnemy p in patrolEnemies)
				p.Destroy();
			foreach(ChaserEnemy c in chaserEnemies)
				c.Destroy();
			Destroy();
		}

		public void Collapse() {
			collapse = true;
		}

		public bool IsBuildingOrCollapsing() {
			return building || collapse;
		}

		public bool IsNoTime() {
			return noTime;
		}

		public void Quit() {
			EndAfterCollapse = true;
		}
	}
}
