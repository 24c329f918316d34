// Stand-in for the Unity engine (not the engine): input, time, screen, GUI, log, camera, renderers,
// particles, audio and scenes, with only the members that the game's scripts call. What the engine
// would show or play goes to the host's log (Host.cs).
using System;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
	}

	public enum KeyCode { R = 114 }

	/// <summary>What the host holds this frame; a button is down, or a key up, on the first frame that it changes.</summary>
	public static class Input
	{
		public static Vector3 mousePosition => Host.mousePosition;
		public static float GetAxis(string axisName) => Host.axes.TryGetValue(axisName, out float value) ? value : 0f;
		public static bool GetButton(string buttonName) => Host.held.Contains(buttonName);
		public static bool GetButtonDown(string buttonName) => Host.held.Contains(buttonName) && !Host.heldBefore.Contains(buttonName);
		public static bool GetKeyUp(KeyCode key) => Host.heldBefore.Contains(key.ToString()) && !Host.held.Contains(key.ToString());
	}

	public static class Screen
	{
		public static int width => Host.screenWidth;
		public static int height => Host.screenHeight;
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image) => Host.Draws.Add((position, image));
	}

	public static class Debug
	{
		public static void Log(object message) => Host.Log.Add(message.ToString());
		public static void LogError(object message) => Host.Log.Add("error: " + message);
	}

	public class Camera : Behaviour
	{
		public static Camera main => Host.Live<Camera>().Find(camera => true);
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class MeshRenderer : Renderer { }

	/// <summary>Plays for its duration from the frame its object starts running.</summary>
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		float elapsed;

		public bool isPlaying => elapsed < duration;

		void Update() => elapsed += Time.deltaTime;
	}

	public class AudioClip : Object
	{
		public float length;

		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	/// <summary>Plays its clip for the clip's length, or until stopped when it loops.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }
		float left;

		public void Play()
		{
			isPlaying = true;
			left = clip.length;
			Host.Log.Add("play " + clip.name + (loop ? " (loop)" : "") + " on " + gameObject.name);
		}

		public void Stop()
		{
			if (isPlaying) Host.Log.Add("stop " + clip.name + " on " + gameObject.name);
			isPlaying = false;
		}

		void Update()
		{
			if (isPlaying && !loop && (left -= Time.deltaTime) <= 0f) isPlaying = false;
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public readonly float min, max;

		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	/// <summary>A load happens at the end of the frame: every object goes and the host's builder for that index builds the level again.</summary>
	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { buildIndex = Host.activeScene };
		public static void LoadSceneAsync(int sceneBuildIndex) => Host.sceneToLoad = sceneBuildIndex;
	}
}
