using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's level as its input script does.</summary>
static class Game
{
	public static GameObject Hero => GameObject.Find("Alice");
	public static Rigidbody2D Body(string name) => GameObject.Find(name).GetComponent<Rigidbody2D>();
	public static HpScript Health(string name) => GameObject.Find(name).GetComponent<HpScript>();
	public static float Hp(string name) => Level.Field<float>(Health(name), "currentHP");
	public static string Clip => Hero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name;
	public static Vector2 HandsOffset => Hero.transform.Find("Hands").localPosition;
	public static Transform Muzzle => Hero.transform.Find("Hands").Find("GravityGun").Find("MuzzleEnding");
	public static int Logged(string entry) => Host.Log.Count(line => line.StartsWith(entry));

	/// <summary>The level, without its missile unless asked for, after one frame.</summary>
	public static void Load(bool missile = false)
	{
		Host.held.Clear();
		Host.mousePosition = new Vector3(320f, 180f, 0f);
		Level.Load();
		if (!missile) Object.Destroy(GameObject.Find("Missile"));
		Play(1);
		Host.Log.Clear();
	}

	/// <summary>Runs the frames holding the buttons; aim is the world point, from Alice, that the cursor is set on
	/// once the camera has followed it (the camera leads Alice by a quarter of the cursor's offset).</summary>
	public static void Play(int frames, Vector2? aim = null, float axis = 0f, params string[] buttons)
	{
		if (aim is Vector2 offset) Host.mousePosition = new Vector3(320f + offset.x * 1.6f, 180f + offset.y * 1.6f, 0f);
		Host.axes["Horizontal"] = axis;
		Host.held.Clear();
		Host.held.UnionWith(buttons);
		for (int frame = 0; frame < frames; ++frame) Host.Frame(0.02f);
	}

	/// <summary>The offset from Alice to an object's centre, to aim at it.</summary>
	public static Vector2 At(string name) => (Vector2)GameObject.Find(name).transform.position - (Vector2)Hero.transform.position;
}
