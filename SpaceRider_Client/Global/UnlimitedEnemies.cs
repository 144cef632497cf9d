/*
 * Moves a spawner body upward ahead of the player and drops enemies or power-ups at its height.
 * Each frame, _Process extends a target offset while it is within 5000 units of the player, and
 * moves the body until it reaches that offset. A repeating timer re-rolls the speed, and a second
 * timer triggers deferred spawns only while generation is active. _Ready must run first, because
 * it resolves the nodes and scenes that the other methods use.
 */
namespace SpaceRider_Client.Global
{
	using System;
	using Godot;

	public class UnlimitedEnemies : KinematicBody2D {
		[Export(PropertyHint.None, "Default 1")]
		private float SpeedChanger = 0.5f;

		[Export(PropertyHint.None, "Default 0.30")]
		private float SpawnChanger = 0.2f;

		[Export]
		private readonly int PowerUpsSpawnSpeed = 8;
		private int EnemyPerPowerUp;

		private PackedScene EnemySpawn;
		private PackedScene PowerUpsSpawn;

		private int MotionSpeed { get; set; } = -3800;
		private float SpawnOffset { get; set; } = -1000f;
		private bool IsGenerating { get; set; }

		private int IsMoving { get; set; }

		private Vector2 Motion { get; set; }

		private Timer SpeedChangerTimer;
		private Timer SpawnChangerTimer;

		private Position2D LeftEnemiesGen;
		private Position2D RightEnemiesGen;
		private KinematicBody2D Player;
		private Node2D MainScene;
		private Node Utils;
		private Node Globals;

		public override void _Ready()
		{
			// LicenseState.IsValid must already be set before this node enters the tree, or _Ready
			// throws.
			if (!LicenseState.IsValid)
			{
				throw new Exception(StringTable.Get(940));
			}
			Utils = GetNode(StringTable.Get(1102));
			Globals = GetNode(StringTable.Get(228));
			MainScene = (Node2D)GetNode(StringTable.Get(1128));
			Player = (KinematicBody2D)GetNode(StringTable.Get(1164));
			LeftEnemiesGen = (Position2D)GetNode(StringTable.Get(1214));
			RightEnemiesGen = (Position2D)GetNode(StringTable.Get(1246));
			EnemySpawn = (PackedScene)Utils.Call(StringTable.Get(1280), StringTable.Get(1312), 0);
			PowerUpsSpawn = (PackedScene)Utils.Call(StringTable.Get(1280), StringTable.Get(1336), 0);
			SpeedChangerTimer = new Timer
			{
				WaitTime = SpeedChanger,
				OneShot = false
			};
			SpeedChangerTimer.Connect(StringTable.Get(1364), this, StringTable.Get(1382));
			AddChild(SpeedChangerTimer);
			SpeedChangerTimer.Start(-1f);
			SpawnChangerTimer = new Timer
			{
				WaitTime = SpawnChanger,
				OneShot = false
			};
			SpawnChangerTimer.Connect(StringTable.Get(1364), this, StringTable.Get(1424));
			AddChild(SpawnChangerTimer);
			SpawnChangerTimer.Start(-1f);
		}

		public override void _Process(float delta) {
			// With the player at y 0 and an offset of -1000, the gap is 1000, which is under 5000,
			// so the offset moves to -2000. One step per frame stops at -5000.
			if (-SpawnOffset - Math.Abs(Player.Position.y) < 5000) {
				IsGenerating = true;
				SpawnOffset -= 1000;
				IsMoving = 1;
			}
			// Compares absolute values, so it assumes upward travel with negative y.
			if (Math.Abs(Position.y) >= -SpawnOffset) {
				IsGenerating = false;
				IsMoving = 0;
			}
			Motion = new Vector2(0, MotionSpeed * IsMoving);
			MoveAndSlide(Motion);
		}

		private void OnSpeedTimerElapsed() {
			Random Generator = new Random();
			// The upper bound is exclusive, so the speed falls in -3800..-2801.
			MotionSpeed = Generator.Next(-3800, -2800);
			// Once this global value exceeds 100, spawns speed up to every 0.12 s.
			if ((int)Globals.Get(StringTable.Get(1462)) > 100)
			{
				SpawnChanger = 0.12f;
				SpawnChangerTimer.WaitTime = SpawnChanger;
			}
		}

		private void OnEnemySpawnTimer() {
			if (IsGenerating)
			{
				// Deferred, so the spawn runs at idle time rather than inside the timer signal.
				CallDeferred(StringTable.Get(1490));
			}
		}

		private void SpawnEnemy() {
			Position2D enemy = (Position2D)EnemySpawn.Instance();
			float spawnPositionX = new Random().Next(2) == 0 ? LeftEnemiesGen.GlobalPosition.x : RightEnemiesGen.GlobalPosition.x;

			EnemyPerPowerUp++;

			// With the default of 8, every eighth call places a power-up instead and frees the
			// unused enemy.
			if (EnemyPerPowerUp == PowerUpsSpawnSpeed)
			{
				Position2D powerUp = (Position2D)PowerUpsSpawn.Instance();
				powerUp.Position = new Vector2(spawnPositionX, Position.y);
				MainScene.AddChild(powerUp);
				EnemyPerPowerUp = 0;
				enemy.QueueFree();
				return;
			}

			enemy.Position = new Vector2(spawnPositionX, Position.y);
			MainScene.AddChild(enemy);
		}
	}
}
