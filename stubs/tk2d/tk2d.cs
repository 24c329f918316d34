// Small working replacement for the 2D Toolkit sprite classes that the game's scripts call (not
// 2D Toolkit): a clip library, clips of frames with events, and an animator that plays them.
using UnityEngine;

public class tk2dSprite : MonoBehaviour { }

public class tk2dSpriteAnimationFrame
{
	public bool triggerEvent;
	public int eventInt;
	public string eventInfo = "";
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }

	public string name;
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;
	public tk2dSpriteAnimationFrame[] frames;
}

/// <summary>The clip library.</summary>
public class tk2dSpriteAnimation
{
	public tk2dSpriteAnimationClip[] clips;
}

/// <summary>Advances its clip in its own Update by Time.deltaTime × ClipFps; each frame entered that
/// has triggerEvent raises AnimationEventTriggered with that frame's index.</summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public float ClipFps;
	public event System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	public tk2dSpriteAnimationClip CurrentClip { get; private set; }
	public int CurrentFrame { get; private set; }
	bool playing;
	float clipTime;
	int framesEntered;

	public tk2dSpriteAnimationClip GetClipByName(string name) => System.Array.Find(Library.clips, clip => clip.name == name);

	/// <summary>The clip already playing goes on; another starts at its first frame, at its own fps.</summary>
	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (IsPlaying(clip)) return;
		CurrentClip = clip;
		ClipFps = clip.fps;
		playing = true;
		clipTime = 0f;
		framesEntered = 0;
	}

	/// <summary>False once a clip that plays once has shown its last frame.</summary>
	public bool IsPlaying(tk2dSpriteAnimationClip clip) => playing && CurrentClip == clip;

	void Update()
	{
		if (!playing) return;
		clipTime += Time.deltaTime * ClipFps;
		while (framesEntered <= (int)clipTime)
		{
			int count = CurrentClip.frames.Length;
			if (framesEntered >= count && CurrentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once)
			{
				playing = false;
				return;
			}
			CurrentFrame = framesEntered++ % count;
			if (CurrentClip.frames[CurrentFrame].triggerEvent)
				AnimationEventTriggered?.Invoke(this, CurrentClip, CurrentFrame);
		}
	}
}
