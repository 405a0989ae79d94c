using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in holds one scene a process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the arena that the start registers and steps game time.
public class ArenaTests
{
	/// <summary>
	/// Everything the game writes to the console lands here, so tests can wait on or assert its log
	/// lines.
	/// </summary>
	StringWriter log = new StringWriter();

	public ArenaTests()
	{
		Console.SetOut(log);
		// Static fields outlive a test in this process, so the tutorial counter, player level and
		// touch flag are reset by hand; the counter is private and reached through reflection, so
		// renaming it breaks every test at construction.
		typeof(Arena).GetField("showedTut", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		RomanPlayer.level = 1;
		Input.touchSupported = false;
		Engine.Level(0, ArenaLevel.Build);
		Engine.LoadLevel(0);
		// One step lets the loaded scene run its first frame before a test reads it.
		Engine.Step();
	}

	static Arena arena { get { return GameObject.Find("Arena").GetComponent<Arena>(); } }
	static RomanPlayer player { get { return GameObject.FindWithTag("Player").GetComponent<RomanPlayer>(); } }
	static Vector3 At(string name) { return GameObject.Find(name).transform.position; }

	static void Run(float seconds)
	{
		// Steps until Time.time reaches the end, so the last frame can overshoot the requested
		// seconds by part of a frame.
		for (float end = Time.time + seconds; Time.time < end;) Engine.Step();
	}

	static void RunUntil(Func<bool> done)
	{
		// The condition is checked before each step, so one that already holds takes no step;
		// after 30 seconds of game time the assertion fails instead of looping forever.
		for (float end = Time.time + 30; !done(); Engine.Step()) Assert.True(Time.time < end, "timed out");
	}

	// Waits for the first trainer to stand ready, and stops its attacks where asked.
	static Enemy_AI Opponent(bool attacks = true)
	{
		// The enemy life bar starts hidden, as the first test asserts, so its activation marks the
		// trainer as ready.
		RunUntil(() => arena.enemyLife.gameObject.activeSelf);
		Enemy_AI enemy = GameObject.Find("Dummy1(Clone)").GetComponent<Enemy_AI>();
		if (!attacks)
		{
			// Tests that pass attacks: false get a trainer with no attack modes, so player life
			// changes only through their own calls.
			enemy.attackModes = new Enemy_AI.EnemyAttackModes[0];
			Run(2.5f);
		}
		return enemy;
	}

	[Fact]
	public void ArenaStartsWithFullLifeAndShowsTheTutorialOnce()
	{
		Assert.Equal(10, arena.playerLife.valueCurrent);
		Assert.False(arena.playerPower.gameObject.activeSelf);
		Assert.False(arena.enemyLife.gameObject.activeSelf);
		Run(1);
		// Opacity is sampled after one second and compared after two, showing that the tutorial
		// label fades in.
		float alpha = GUI.labels[0].color.a;
		Run(1);
		Assert.Equal("SWIPE  = attack & avoid", GUI.labels[0].text);
		Assert.True(GUI.labels[0].color.a > alpha);
		Run(5.1f);
		Assert.Empty(GUI.labels);
		// Reloading without resetting the static counter shows no tutorial, so it appears once per
		// process.
		Engine.LoadLevel(0);
		Run(2);
		Assert.Empty(GUI.labels);
	}

	[Fact]
	public void IntroLeadsPlayerAndCameraAlongTheirPaths()
	{
		Run(0.5f);
		Assert.Equal(RomanPlayer.PlayerStates.WALKING, player.GetState());
		Assert.InRange(player.transform.position.x, -7.9f, -4.1f);
		RunUntil(() => log.ToString().Contains("End of the player animation"));
		Assert.Equal(RomanPlayer.PlayerStates.RUNNING, player.GetState());
		RunUntil(() => player.transform.position == At("playerPosition"));
		Assert.Equal(At("cameraPosition"), Camera.main.transform.position);
		RunUntil(() => log.ToString().Contains("Set game ready"));
		Assert.Equal(At("playerCirclePath1Point2"), player.transform.position);
		Assert.Equal(RomanPlayer.PlayerStates.WAITING, player.GetState());
	}

	[Fact]
	public void SwipesSetTheGestureAndTheGuardedPlayerSwings()
	{
		// Left, right, up and down swipes are each copied into playerGesture as a Vector3 with z
		// of 0.
		foreach (Vector2 direction in new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1) })
		{
			player.playerGesture = Vector3.zero;
			Gestures.Swipe(direction, false);
			Assert.Equal((Vector3)direction, player.playerGesture);
		}
		// Forcing AVOIDING and stepping one frame turns the pending up gesture into an attack and
		// clears it.
		player.OnChangeState(RomanPlayer.PlayerStates.AVOIDING);
		Engine.Step();
		Assert.Equal(RomanPlayer.PlayerStates.ATTACKING, player.GetState());
		Assert.Contains(new[] { "SwordHighSwordStraightDown", "SwordShieldBlockHighFront", "SwordBlockHighLeft" }, player.animation.IsPlaying);
		Assert.Equal(Vector3.zero, player.playerGesture);
		Gestures.Swipe(Vector2.zero, false);
		Assert.Equal(Vector3.zero, player.playerGesture);

		// The level is reloaded after touch is turned on; with touch, a zero swipe gives an upward
		// gesture (0,1,0) instead of none.
		Input.touchSupported = true;
		Engine.LoadLevel(0);
		Engine.Step();
		Gestures.Swipe(new Vector2(1, 0), true);
		Assert.Equal(new Vector3(1, 0, 0), player.playerGesture);
		Gestures.Swipe(Vector2.zero, true);
		Assert.Equal(new Vector3(0, 1, 0), player.playerGesture);
	}

	[Fact]
	public void OpponentRisesFromTheSphereAndTheListCountsDown()
	{
		RunUntil(() => GameObject.Find("Sphere(Clone)") != null);
		RunUntil(() => GameObject.Find("Dummy1(Clone)") != null);
		// The trainer appears more than 5 units below ground and must rise over 11 units before it
		// counts as ready.
		float depth = At("Dummy1(Clone)").y;
		Assert.True(depth < -5);
		Enemy_AI enemy = Opponent();
		Assert.True(enemy.transform.position.y > depth + 11);
		Assert.Equal(50, arena.enemyLife.valueCurrent);
		Assert.Equal(RomanPlayer.PlayerStates.AVOIDING, player.GetState());
		Assert.Equal(1, arena.enemies[0].count);

		// With the list cleared, asking for the next trainer makes the arena build a new list of 2
		// to 6 entries, each with a prefab.
		arena.enemies.Clear();
		arena.GenerateNextDummy(0);
		RunUntil(() => arena.enemies.Count > 0);
		Assert.InRange(arena.enemies.Count, 2, 6);
		Assert.All(arena.enemies, e => Assert.NotNull(e.prefab));
	}

	[Fact]
	public void SwingsKillTheOpponentAndTheFirstKillLevelsUp()
	{
		Enemy_AI enemy = Opponent(attacks: false);
		Gestures.Swipe(new Vector2(0, 1), false);
		Run(1);
		// One upward swipe takes exactly one sword hit off the trainer's 50 life.
		Assert.Equal(50 - player.swordDamage, arena.enemyLife.valueCurrent);
		Run(1.5f);
		Gestures.Swipe(new Vector2(0, 1), false);
		Run(1);
		// The second swipe, 2.5 seconds after the first, brings the trainer to 0 life.
		Assert.Equal(0, arena.enemyLife.valueCurrent);
		RunUntil(() => enemy == null);
		Assert.Equal(2, RomanPlayer.level);
		Assert.Equal("LEVEL UP!: 2", GUI.labels[0].text);
		// Reaching level 2 shows the first two of three level-up props, raises player life from 10
		// to a full 20 and sets power to 10.
		Assert.Equal(new[] { true, true, false }, Array.ConvertAll(player.levelUpProps, p => p.renderer.enabled));
		Assert.Equal(20, arena.playerLife.valueMax);
		Assert.Equal(20, arena.playerLife.valueCurrent);
		Assert.Equal(10, arena.playerPower.valueCurrent);
		RunUntil(() => player.GetState() == RomanPlayer.PlayerStates.RUNNING);
		Vector3 from = player.transform.position;
		Run(0.5f);
		Assert.NotEqual(from, player.transform.position);
		// The distance from the origin stays the same to three decimals, so the run circles the
		// origin.
		Assert.Equal(from.magnitude, player.transform.position.magnitude, 3);
		// The kill ended the swing early; the first swing at the next trainer still lands.
		Opponent(attacks: false);
		RunUntil(() => player.GetState() == RomanPlayer.PlayerStates.AVOIDING);
		Gestures.Swipe(new Vector2(0, 1), false);
		Run(1);
		Assert.Equal(50 - player.swordDamage, arena.enemyLife.valueCurrent);
	}

	[Fact]
	public void EnemyAttackLowersLifeAndThePlayerDodgesBack()
	{
		Enemy_AI enemy = Opponent();
		// Life is reset to 10 so the drop can be checked against a known start: 10 minus
		// enemy.damage.
		arena.playerLife.SetValueCurrent(10);
		RunUntil(() => arena.playerLife.valueCurrent < 10);
		Assert.Equal(10 - enemy.damage, arena.playerLife.valueCurrent);
		Assert.Equal(RomanPlayer.PlayerStates.HIT, player.GetState());
		Assert.True(player.animation.IsPlaying("SwordDodgeBackwards"));
		Run(1.1f);
		Assert.Equal(RomanPlayer.PlayerStates.AVOIDING, player.GetState());
		// A second hit taken while AVOIDING leaves life unchanged.
		player.OnHit(enemy.damage);
		Assert.Equal(10 - enemy.damage, arena.playerLife.valueCurrent);
	}

	[Fact]
	public void HitsAreIgnoredWhileGuarding()
	{
		Enemy_AI enemy = Opponent(attacks: false);
		arena.playerLife.SetValueCurrent(10);
		Run(2.1f);
		// Swipes down and left pick a block or parry among their swings.
		foreach ((string guard, Vector3 swipe) in new[] { ("SwordBlockHighLeft", new Vector3(0, -1, 0)), ("SwordParryMidLeft", new Vector3(-1, 0, 0)) })
		{
			// A guard swipe picks one of several swings, so the player is reset to WAITING and
			// attacks again until the wanted guard animation plays.
			while (!player.animation.IsPlaying(guard))
			{
				player.OnChangeState(RomanPlayer.PlayerStates.WAITING);
				player.playerGesture = swipe;
				player.OnChangeState(RomanPlayer.PlayerStates.ATTACKING);
			}
			player.OnHit(3);
			Assert.Equal(10, arena.playerLife.valueCurrent);
		}
		// A trainer in its ATTACKING state takes no damage: OnGetDamage returns false and life
		// stays at 50.
		enemy.OnChangeEnemyState(Enemy_AI.EnemyStates.ATTACKING);
		Assert.False(enemy.OnGetDamage(29));
		Assert.Equal(50, arena.enemyLife.valueCurrent);
	}

	[Fact]
	public void PowerBarLeftFullGrowsAfterALevelUp()
	{
		// At level 2 with full power, asking for the next trainer with argument 5 gives a power
		// bar of max 14 and current 5, and the level stays at 2.
		RomanPlayer.level = 2;
		arena.playerPower.SetValueCurrent(10);
		arena.GenerateNextDummy(5);
		Assert.Equal(14, arena.playerPower.valueMax);
		Assert.Equal(5, arena.playerPower.valueCurrent);
		Assert.Equal(2, RomanPlayer.level);
	}

	[Fact]
	public void DeathFetchesAdsAndReloadsKeepingTheLevel()
	{
		RomanPlayer.level = 2;
		Game game = arena.GetComponent<Game>();
		game.adShowed = true;
		Run(2.1f);
		arena.playerLife.SetValueCurrent(1);
		player.OnHit(1);
		Assert.Equal(RomanPlayer.PlayerStates.DEAD, player.GetState());
		Assert.Equal(0, arena.playerLife.valueCurrent);
		Assert.True(player.animation.IsPlaying("SwordDying"));
		Assert.Equal(WrapMode.Once, player.animation.GetClip("SwordDying").wrapMode);
		// The Game component goes away with the old scene; the ad fetch lines in the log come from
		// the death path.
		RunUntil(() => game == null);
		Assert.Contains("HZVideoAd.fetch: default", log.ToString());
		Assert.Contains("HZInterstitialAd.fetch: default", log.ToString());
		// The destroyed Game compares equal to null, but its fields can still be read, showing
		// adShowed was cleared before it went.
		Assert.False(game.adShowed);
		Engine.Step();
		// One step into the reloaded scene keeps level 2 and its life of 20.
		Assert.Equal(2, RomanPlayer.level);
		Assert.Equal(20, arena.playerLife.valueCurrent);
	}

	[Fact]
	public void EffectsPlayAfterAFrameAndRemoveThemselves()
	{
		GameObject fx = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Explosions/GroundRockHit"));
		Transform longer = fx.transform.GetChild(0), shorter = fx.transform.GetChild(1);
		// The shorter child's emission is off until two frames have passed.
		Assert.False(shorter.particleSystem.enableEmission);
		Engine.Step();
		Engine.Step();
		Assert.True(shorter.particleSystem.enableEmission);
		Assert.True(fx.GetComponent<CFX_ShurikenThreadFix>() && shorter.particleSystem.IsAlive(true));
		Quaternion before = longer.rotation;
		for (int frame = 0; frame < 60; frame++) Engine.Step();
		// After 60 more frames, the x of the longer child's forward, measured in its starting
		// frame, equals sin 40° ≈ 0.643, that is, a 40 degree turn.
		Assert.Equal(Mathf.Sin(40 * Mathf.Deg2Rad), (Quaternion.Inverse(before) * longer.forward).x, 3);
		Run(0.7f);
		// The shorter child is destroyed first, and the root about a second later.
		Assert.True(shorter == null && longer != null && fx != null);
		Run(1);
		Assert.True(fx == null);

		fx = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Explosions/GroundRockHit"));
		// With this flag set, after 3 seconds the root still exists and its first child is
		// inactive instead of gone.
		fx.transform.GetChild(1).GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
		Run(3);
		Assert.True(fx != null && !fx.transform.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void MeshModifiersMoveVerticesFromTheirBase()
	{
		// Sinus keeps the first vertex's x at 1 and moves its y; twist 0.4 leaves (1,0,0) alone
		// and moves (0,1,1) while keeping its y at 1; Twist with default settings leaves it in
		// place.
		Vector3[] moved = Modify<SinusCurveModifier>(m => m.speed = 1);
		Assert.Equal(1, moved[0].x);
		Assert.NotEqual(0, moved[0].y);
		moved = Modify<Twist>(t => t.twist = 0.4f);
		Assert.Equal(new Vector3(1, 0, 0), moved[0]);
		Assert.Equal(1, moved[1].y);
		Assert.NotEqual(new Vector3(0, 1, 1), moved[1]);
		Assert.Equal(new Vector3(0, 1, 1), Modify<Twist>(t => { })[1]);
	}

	/// <summary>
	/// Builds a two-vertex mesh at (1,0,0) and (0,1,1), adds the modifier, lets set adjust it right
	/// after it is added, and reads the vertices after half a second.
	/// </summary>
	static Vector3[] Modify<T>(Action<T> set) where T : MonoBehaviour, new()
	{
		GameObject go = new GameObject("Model");
		go.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(1, 0, 0), new Vector3(0, 1, 1) } };
		set(go.AddComponent<T>());
		Run(0.5f);
		return go.GetComponent<MeshFilter>().mesh.vertices;
	}
}
