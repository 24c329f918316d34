// The level, built in code as the scene would hold it: the game's components with their public
// fields set. Art is blank: sprites have no image, textures no pixels. World units are art pixels.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Level
{
	/// <summary>
	/// Layer numbers; each mask is 1 shifted by its layer, so Structure 8 gives 256 and Physical |
	/// Player gives 512 + 1024 = 1536.
	/// </summary>
	public const int Structure = 8, Physical = 9, Player = 10;
	public const int StructureMask = 1 << Structure, PhysicalMask = 1 << Physical, PlayerMask = 1 << Player;

	/// <summary>Registers the level as scene 0 and loads it; the seed and gravity make runs repeat.</summary>
	public static void Load()
	{
		// Seeded before the scene is built, so every draw through Random, while building or while
		// running, comes from the same sequence each run.
		Random.InitState(1);
		// World units are art pixels, so this is 600 pixels per second squared downward.
		Physics2D.gravity = new Vector2(0f, -600f);
		Host.scenes[0] = Build;
		Host.LoadScene(0);
	}

	/// <summary>Reads a field that the scripts keep to themselves, as an inspector would.</summary>
	public static T Field<T>(object component, string name) =>
		(T)component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(component);

	static GameObject Obj(string name, float x, float y, int layer = 0, GameObject parent = null)
	{
		var o = new GameObject(name) { layer = layer };
		// Parented with worldPositionStays false, so the x and y set next are taken relative to
		// the parent.
		if (parent != null) o.transform.SetParent(parent.transform, false);
		o.transform.localPosition = new Vector3(x, y, 0f);
		return o;
	}

	static GameObject Box(string name, float x, float y, float width, float height, int layer, float mass = 0f, float drag = 1f)
	{
		GameObject o = Obj(name, x, y, layer);
		o.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		// A mass of zero or less adds no Rigidbody2D and leaves a fixed collider.
		if (mass > 0f)
		{
			var body = o.AddComponent<Rigidbody2D>();
			body.mass = mass;
			body.drag = drag;
		}
		return o;
	}

	static GameObject Effect(string name, float duration)
	{
		GameObject o = Host.Prefab(new GameObject(name));
		o.AddComponent<ParticleSystem>().duration = duration;
		return o;
	}

	static GameObject Sprite(string name)
	{
		GameObject o = Host.Prefab(new GameObject(name));
		o.AddComponent<SpriteRenderer>();
		return o;
	}

	static HpScript Health(GameObject o, float maxHP, float regenHP, float damageOnImpactK, bool destroyOnDeath, GameObject explosion = null)
	{
		var hp = o.AddComponent<HpScript>();
		hp.maxHP = maxHP;
		hp.regenHP = regenHP;
		hp.damageOnImpactK = damageOnImpactK;
		hp.destroyOnDeath = destroyOnDeath;
		// The explosion flag follows the prefab, so passing no prefab turns exploding off.
		hp.explodeOnDeath = explosion != null;
		hp.explosionPrefab = explosion;
		hp.structuralObjectsMask = StructureMask;
		return hp;
	}

	static GameObject Crate(string name, float x, float y, float size, float mass)
	{
		GameObject crate = Box(name, x, y, size, size, Physical, mass, 3f);
		crate.AddComponent<RigidbodyOriginalParams>();
		Health(crate, 50f, 1f, 1f, true);
		return crate;
	}

	/// <summary>Frames are (eventInt, eventInfo); a null eventInfo is a frame with no event.</summary>
	static tk2dSpriteAnimationClip Clip(string name, float fps, bool once, params (int id, string info)[] frames) => new tk2dSpriteAnimationClip
	{
		name = name,
		fps = fps,
		wrapMode = once ? tk2dSpriteAnimationClip.WrapMode.Once : tk2dSpriteAnimationClip.WrapMode.Loop,
		frames = System.Array.ConvertAll(frames, f => new tk2dSpriteAnimationFrame { triggerEvent = f.info != null, eventInt = f.id, eventInfo = f.info ?? "" }),
	};

	static void Build()
	{
		// Ground spans x -340 to 540 with its top at y 0; the walls' inner faces are at x -300 and
		// 500, and the ceiling's underside is at y 400.
		Box("Ground", 100f, -20f, 880f, 40f, Structure);
		Box("LeftWall", -320f, 200f, 40f, 440f, Structure);
		Box("RightWall", 520f, 200f, 40f, 440f, Structure);
		Box("Ceiling", 100f, 420f, 880f, 40f, Structure);
		// Alice walks under the ledge and anchors to it from the ground; the pillar hides her from the turret.
		Box("Ledge", -200f, 47f, 60f, 10f, Structure);
		// The pillar covers x 340 to 360 and y 60 to 400, between Alice's start at x 0 and the
		// turret at x 430.
		Box("Pillar", 350f, 230f, 20f, 340f, Structure);

		GameObject explosion = Host.Prefab(new GameObject("Explosion"));
		var blast = explosion.AddComponent<Explosion>();
		blast.explosionMask = PhysicalMask | PlayerMask;
		blast.explosionPower = 3000f;
		blast.explosionRange = 100f;
		blast.explosionDamage = 30f;
		explosion.AddComponent<ParticleSystem>();

		GameObject alice = Obj("Alice", 0f, 20f, Player);
		// Capsule and feet both reach down to y 0 at the start (20 - 40/2 = 0 and 20 - 14 - 6 =
		// 0), so Alice begins standing on the ground's top.
		alice.AddComponent<CapsuleCollider2D>().size = new Vector2(16f, 40f);
		var feet = alice.AddComponent<CircleCollider2D>();
		feet.radius = 6f;
		feet.offset = new Vector2(0f, -14f);
		var aliceBody = alice.AddComponent<Rigidbody2D>();
		aliceBody.mass = 10f;
		aliceBody.drag = 4f;
		alice.AddComponent<tk2dSprite>();
		alice.AddComponent<tk2dSpriteAnimator>().Library = new tk2dSpriteAnimation
		{
			clips = new[]
			{
				Clip("Idle", 4f, false, (0, "0,4"), (0, "0,5")),
				Clip("Run", 12f, false, (1, "1,4"), (0, null), (1, "1,3"), (0, null)),
				Clip("Backpedal", 8f, false, (1, "-1,4"), (0, null), (1, "-1,3"), (0, null)),
				Clip("Jump", 10f, true, (2, ""), (0, null), (0, "0,6")),
				Clip("Fly", 6f, false, (0, "0,6"), (0, null)),
				Clip("Land", 10f, true, (3, ""), (0, "0,3")),
				Clip("Hang", 4f, false, (0, "0,2")),
			},
		};
		alice.AddComponent<MultipleAudioSources>();
		var a = alice.AddComponent<Alice>();
		a.footstepsSounds = new List<AudioClip> { new AudioClip("step1", 0.2f), new AudioClip("step2", 0.2f) };
		a.jumpSounds = new List<AudioClip> { new AudioClip("jump", 0.3f) };
		a.landSounds = new List<AudioClip> { new AudioClip("land", 0.3f) };
		a.forwardMoveForce = 20000f;
		a.backwardMoveForce = 10000f;
		a.jumpForce = 200000f;
		a.jumpAccelerationForce = 10000f;
		a.airControlForce = 5000f;
		// Physical bodies such as crates count as ground, as structures do.
		a.groundLayerMask = StructureMask | PhysicalMask;
		HpScript aliceHp = Health(alice, 100f, 2f, 0.1f, true);
		aliceHp.showHPInterface = true;
		aliceHp.HpEmpty = new Texture2D(100, 40) { name = "HpEmpty" };
		aliceHp.HpFull = new Texture2D(100, 40) { name = "HpFull" };

		// Hands, gun, muzzle and pull hold nest by local offsets. With Alice unturned and unscaled
		// at (0, 20), they sit at (0, 24), (4, 24), (16, 24) and (24, 24). All of them are on the
		// Player layer, like Alice.
		GameObject hands = Obj("Hands", 0f, 4f, Player, alice);
		hands.AddComponent<AliceHandsOnGun>();
		GameObject gunObject = Obj("GravityGun", 4f, 0f, Player, hands);
		Obj("PullHold", 8f, 0f, Player, Obj("MuzzleEnding", 12f, 0f, Player, gunObject));
		gunObject.AddComponent<MultipleAudioSources>();
		var gun = gunObject.AddComponent<GravityGun>();
		gun.pushChargingEffect = Effect("PushCharging", 10f);
		gun.pushFullyChargedEffect = Effect("PushFullyCharged", 10f);
		gun.pushFireEffect = Effect("PushFire", 0.3f);
		gun.pushFireFullyChargedEffect = Effect("PushFireFullyCharged", 0.5f);
		gun.pullFireEffect = Effect("PullFire", 10f);
		gun.chronosphere = Host.Prefab(new GameObject("Chronosphere"));
		var sphere = gun.chronosphere.AddComponent<Chronosphere>();
		sphere.radius = 60f;
		sphere.layerMask = PhysicalMask;
		gun.pushChargingSound = new AudioClip("push-charging", 1f);
		gun.pushFullyChargedSound = new AudioClip("push-charged", 1f);
		gun.pushFireSound = new AudioClip("push-fire", 0.5f);
		gun.pushFireFullyChargedSound = new AudioClip("push-fire-charged", 0.5f);
		gun.pullStartSound = new AudioClip("pull-start", 0.3f);
		gun.pullFireSound = new AudioClip("pull", 1f);
		gun.chronosphereStartSound = new AudioClip("chrono-start", 0.5f);
		gun.chronosphereActiveSound = new AudioClip("chrono", 1f);
		// The Player layer, on which Alice and her gun sit, is not in this mask.
		gun.physicalObjectsLayerMask = StructureMask | PhysicalMask;
		gun.pushForceMax = 20000f;
		gun.pushChargeTime = 1f;
		gun.pullForce = 100000f;
		gun.chronoSphereLifetime = 3f;

		GameObject cameraObject = Obj("Main Camera", 0f, 20f);
		// Obj sets z to 0; the camera is moved to z -10, so it is off the z 0 plane the level is
		// built on.
		cameraObject.transform.localPosition = new Vector3(0f, 20f, -10f);
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<PixelArtCamera>().pixelSize = 2f;
		var gameCamera = cameraObject.AddComponent<GameCamera>();
		gameCamera.player = alice.transform;
		gameCamera.cursorTexture = new Texture2D(8, 8) { name = "Cursor" };
		var ripple = cameraObject.AddComponent<RippleEffectRenderer>();
		ripple.wavePrefab = Sprite("RippleWave");
		gun.rippleEffectRenderer = ripple;

		// Each crate's y equals half its size, so every crate starts on the ground's top at y 0.
		// The Block spans x -298 to -266, 2 pixels from the left wall. Crate sets maxHP to 50, and
		// the Block's is raised to 500 afterwards.
		Crate("Crate1", 60f, 8f, 16f, 1f);
		Crate("Crate2", 100f, 8f, 16f, 1f);
		Crate("Block", -282f, 16f, 32f, 300f).GetComponent<HpScript>().maxHP = 500f;
		// The barrel's impact factor is 50 against a crate's 1, with no regeneration and the
		// shared explosion prefab.
		Health(Box("Barrel", -250f, 12f, 16f, 24f, Physical, 2f, 1f), 6f, 0f, 50f, true, explosion);

		GameObject turretObject = Box("Turret", 430f, 100f, 12f, 12f, Physical, 5f, 3f);
		// With gravity off, the turret stays at y 100 unless forced. Turned 180 degrees, its up
		// axis is (0, -1).
		turretObject.GetComponent<Rigidbody2D>().gravityScale = 0f;
		turretObject.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
		var turret = turretObject.AddComponent<LittleTurret>();
		turret.rotationSpeed = 3f;
		// The waypoints lie 80 pixels apart at the turret's height, one on each side of its start
		// at x 430.
		turret.wanderingTargets = new[] { Obj("Waypoint1", 400f, 100f), Obj("Waypoint2", 480f, 100f) };
		turret.wanderingForce = 500f;
		turret.wanderingNextTargetDistance = 5f;
		turret.physicalObjectsLayerMask = PhysicalMask;
		turret.playerMask = PlayerMask;
		turret.structuralObjectsMask = StructureMask;
		turret.shotForce = 50f;
		turret.shotDamage = 2f;
		turret.shotDispersion = 0.05f;
		turret.laserSight = Obj("LaserSight", 0f, 0f, 0, turretObject);
		turret.laserSight.AddComponent<SpriteRenderer>();
		// Children turn with the turret, so GunpointL at local (-3, 6) starts at world (433, 94)
		// and GunpointR at (427, 94).
		turret.gunpoints = new[] { Obj("GunpointL", -3f, 6f, 0, turretObject), Obj("GunpointR", 3f, 6f, 0, turretObject) };
		turret.BulletPrefab = Sprite("Bullet");
		turret.BulletPrefab.AddComponent<BulletScript>();
		turret.sparksPrefab = Effect("Sparks", 0.3f);
		turret.firePrefab = Sprite("MuzzleFlash");
		// destroyOnDeath is false here; Program's state print looks the Turret up without a null
		// check.
		Health(turretObject, 30f, 0f, 0f, false, explosion);

		GameObject missileObject = Box("Missile", -150f, 250f, 6f, 6f, Physical, 1f, 1f);
		// Gravity is off. At -147 degrees its up axis is about (0.54, -0.84), along the line from
		// (-150, 250) to Alice's start at (0, 20).
		missileObject.GetComponent<Rigidbody2D>().gravityScale = 0f;
		missileObject.transform.localRotation = Quaternion.Euler(0f, 0f, -147f);
		var missile = missileObject.AddComponent<MissileScript>();
		missile.target = alice;
		missile.rotationSpeed = 4f;
		missile.flyingForce = 150f;
		missile.explosionPower = 3000f;
		missile.explosionRange = 80f;
		missile.physicalObjectsMask = PhysicalMask;
		missile.playerMask = PlayerMask;
		missile.explosionPrefab = Effect("MissileBlast", 1f);

		GameObject terminal = Obj("Terminal", -120f, 16f);
		terminal.AddComponent<LogTerminal>();
		Obj("Text", 0f, 20f, 0, terminal).AddComponent<MeshRenderer>();

		GameObject cursorLight = Obj("CursorLight", 0f, 0f);
		// At z -1 the light lies between the level's z 0 plane and the camera at z -10.
		cursorLight.transform.localPosition = new Vector3(0f, 0f, -1f);
		cursorLight.AddComponent<CursorLight>();
		Obj("GameController", 0f, 0f).AddComponent<GameController>().player = alice;
		Obj("GameConfig", 0f, 0f).AddComponent<GameConfig>();
	}
}
