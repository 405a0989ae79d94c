// The engine's part for the arena: the objects, prefabs and inspector values that the Unity scene
// would hold, built in code. Meshes are blank placeholders; clips and sounds have a name and length.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every helper creates its objects through Make, so they enter the scene; objects meant as prefabs
/// then go to Engine.Prefab, which takes them and their children out of the scene again, and gives
/// them a path when Resources.Load should find them.
/// </summary>
public static class ArenaLevel
{
	/// <summary>
	/// Animate makes the first name, WizardRun, the default clip; a name the scripts play that is
	/// missing here makes Animation.Play log and return false.
	/// </summary>
	static readonly string[] playerClips = {
		"WizardRun", "WizardWalk", "SwordCombatReady", "SwordDodgeBackwards",
		"SwordParryLowRighjt", "SwordParryMidRight", "SwordSwingHighRight", "SwordSwingLowRight",
		"SwordParryLowLeft", "SwordParryMidLeft", "SwordSwingHightLeft", "SwordSwingLowLeft",
		"SwordThrustHigh", "SwordThrustLow", "SwordThrustMid", "SwordShieldBlockHIghRight", "SwordparryLowFront",
		"SwordHighSwordStraightDown", "SwordShieldBlockHighFront", "SwordBlockHighLeft" };

	static readonly string[] soldierClips = {
		"Idle", "Die", "SwordShieldSwordSwingHighLeft", "SwordShieldSwordSwingHIghRight", "SwordShieldSwordSwingStraightDown",
		"SwordShieldParryHighLeft", "SwordShieldParryLowFront", "SwordShieldParryLowLeft", "SwordShieldParryLowRight",
		"SwordShieldParryMidFront", "SwordShieldParryMidLeft", "SwordShieldParryMidRight",
		"SwordShieldDodgeToLeft", "SwordShieldDodgeToRight", "SwordShieldDuckBelow", "SwordShieldBlockHighFront" };

	// Level 0. The player comes first, so its Start runs before the arena's.
	public static void Build()
	{
		GameObject player = Make("Player", new Vector3(5, 0, -25));
		player.tag = "Player";
		player.AddComponent<AudioSource>().clip = Sound("Walk");
		RomanPlayer roman = player.AddComponent<RomanPlayer>();
		roman.wooshSfxs = new[] { Sound("Woosh1"), Sound("Woosh2") };
		// hitSounds is a non-public instance field, so it is set by reflection; if the field is
		// renamed, GetField returns null and this line throws.
		typeof(RomanPlayer).GetField("hitSounds", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(roman, new[] { Sound("Hit1"), Sound("Hit2") });
		// A prefab with no path: the effect leaves the scene and is reached only through this
		// field, not through Resources.Load.
		roman.attackFX = Engine.Prefab(Effect("SwordHit", 1));
		roman.levelUpProps = Props(player, "Helmet", "Shield", "Cape");
		roman.enemies = new List<Transform>();
		// SwordDying is added after Animate, so it is not the default clip; it lasts two seconds
		// against one for the others.
		Animate(player, playerClips).AddClip(new AnimationClip { name = "SwordDying", length = 2 }, "SwordDying");

		GameObject camera = Make("Main Camera", new Vector3(0, 6, -30));
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<Camera_AI>();

		Make("playerPosition", new Vector3(0, 0, -10));
		Make("cameraPosition", new Vector3(0, 5, -18)).transform.LookAt(Vector3.zero);
		// Path puts count points at start + step * i: here (-8, 0, -14) and (-4, 0, -14), each
		// turned toward the origin.
		Path("playerEnterPath1", new Vector3(-8, 0, -14), new Vector3(4, 0, 0), 2);
		Path("cameraEnterPath1", new Vector3(-10, 6, -22), new Vector3(3, 0, 0), 2);
		// Three points: (0, 0, -10), (3, 0, -7) and (6, 0, -4).
		Path("playerCirclePath1", new Vector3(0, 0, -10), new Vector3(3, 0, 3), 3);
		Path("cameraCirclePath1", new Vector3(0, 5, -18), new Vector3(3, 0, 3), 3);

		GameObject arenaObject = Make("Arena", Vector3.zero);
		arenaObject.AddComponent<AudioSource>();
		// Game comes before Arena on this object, and Awaken wakes components in order, so Game's
		// Awake has set the control type from Input.touchSupported before Arena's Awake runs.
		arenaObject.AddComponent<Game>();
		Arena arena = arenaObject.AddComponent<Arena>();
		arena.gameText = new GUIStyle();
		arena.sandSfxs = new[] { Sound("Sand1"), Sound("Sand2") };
		arena.playerLife = Bar("PlayerLifeBar", 10);
		arena.playerPower = Bar("PlayerPowerBar", 10);
		arena.enemyLife = Bar("EnemyLifeBar", 100);

		GameObject sphere = Model("Sphere");
		sphere.AddComponent<SinusCurveModifier>();
		Engine.Prefab(sphere, "Trainers/Sphere");
		// With no clips, each dummy is a Model with isAnimated false.
		Enemy("Trainers/Dummy1", Arena.EnemyType.TRAINER, 50, 3);
		Enemy("Trainers/Dummy2", Arena.EnemyType.TRAINER, 80, 4);
		GameObject soldier = Enemy("Trainers/Soldier", Arena.EnemyType.SOLDIER, 100, 5, soldierClips);
		soldier.GetComponent<Enemy_AI>().levelUpProps = Props(soldier, "SoldierHelmet", "SoldierShield", "SoldierSpear");
		Enemy("Animals/Tiger", Arena.EnemyType.ANIMAL, 120, 6, "Idle", "Attack", "Die");

		// Two particle children, lasting 2.2 and 1.2 seconds.
		Engine.Prefab(Effect("GroundRockHit", 2.2f, 1.2f), "Explosions/GroundRockHit");
		GameObject explosion = Effect("EnemyExplosion", 2, 1.5f);
		explosion.AddComponent<CFX_InspectorHelp>().Title = "Enemy explosion: removes itself once its particles are done.";
		Engine.Prefab(explosion, "Explosions/EnemyExplosion");
	}

	static GameObject Make(string name, Vector3 position, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the position, so position is a world position whatever the
		// parent.
		go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// A one-second clip: AudioSource.isPlaying stays true for one second after Play unless the
	/// source loops.
	/// </summary>
	static AudioClip Sound(string name) { return new AudioClip { name = name, length = 1 }; }

	// Clips of about a second each; the first is the default clip.
	static Animation Animate(GameObject go, params string[] clips)
	{
		Animation animation = go.AddComponent<Animation>();
		foreach (string clip in clips) animation.AddClip(new AnimationClip { name = clip, length = 1 }, clip);
		// clips must not be empty, or clips[0] throws.
		animation.clip = animation.GetClip(clips[0]);
		return animation;
	}

	static void Path(string name, Vector3 start, Vector3 step, int count)
	{
		Transform path = Make(name, start).transform;
		// Points are named after the path, as playerEnterPath1Point0.
		for (int i = 0; i < count; i++) Make(name + "Point" + i, start + step * i, path).transform.LookAt(Vector3.zero);
	}

	static EnergyBar Bar(string name, int max)
	{
		EnergyBar bar = Make(name, Vector3.zero).AddComponent<EnergyBar>();
		// Only the maximum is set; valueCurrent stays 0 until the scripts set it.
		bar.valueMax = max;
		return bar;
	}

	// Child objects whose renderers start off.
	static GameObject[] Props(GameObject owner, params string[] names)
	{
		// Props sit at the owner's position as its children; the host counts the props whose
		// renderer has been enabled.
		return names.Select(n => { GameObject prop = Make(n, owner.transform.position, owner.transform); prop.AddComponent<Renderer>().enabled = false; return prop; }).ToArray();
	}

	// A blank mesh of a few vertices, twisted.
	static GameObject Model(string name)
	{
		GameObject go = Make(name, Vector3.zero);
		// Four vertices at heights 0 to 3, so Twist, which turns each vertex by its height, has a
		// spread of heights to work on.
		go.AddComponent<MeshFilter>().mesh = new Mesh { name = name, vertices = new[] { new Vector3(1, 0, 0), new Vector3(0, 1, 1), new Vector3(-1, 2, 0), new Vector3(0, 3, -1) } };
		go.AddComponent<Twist>();
		return go;
	}

	// Dummies are still models with a twist; the others are animated.
	static GameObject Enemy(string path, Arena.EnemyType type, int maxHealth, int damage, params string[] clips)
	{
		// The part after the first slash names the object, so Trainers/Dummy1 gives Dummy1; a path
		// with no slash would throw.
		GameObject go = clips.Length == 0 ? Model(path.Split('/')[1]) : Make(path.Split('/')[1], Vector3.zero);
		if (clips.Length > 0) Animate(go, clips);
		Enemy_AI ai = go.AddComponent<Enemy_AI>();
		ai.enemyType = type;
		ai.isAnimated = clips.Length > 0;
		ai.maxHealth = maxHealth;
		ai.damage = damage;
		ai.attackModes = new[] { Enemy_AI.EnemyAttackModes.SWORD };
		// The hit effect is named after the enemy, as Dummy1Hit, has one one-second particle
		// child, and is kept only in this field.
		ai.enemyHitFX = Engine.Prefab(Effect(go.name + "Hit", 1));
		return Engine.Prefab(go, path);
	}

	// Particle systems that remove themselves once done, under a parent that goes with the last one.
	static GameObject Effect(string name, params float[] durations)
	{
		GameObject fx = Make(name, Vector3.zero);
		for (int i = 0; i < durations.Length; i++)
		{
			GameObject part = Make(name + "Particles" + i, Vector3.zero, fx.transform);
			// Each child's particle duration comes from the arguments in order, so EnemyExplosion
			// gets 2 and 1.5 seconds.
			part.AddComponent<CFX_AutoDestructShuriken>().particleSystem.duration = durations[i];
		}
		// GetChild(0) needs at least one duration; every call here passes one or more.
		fx.transform.GetChild(0).gameObject.AddComponent<CFX2_AutoRotate>();
		fx.AddComponent<CFX_ShurikenThreadFix>();
		fx.AddComponent<CFX_AutodestructWhenNoChildren>();
		return fx;
	}
}
