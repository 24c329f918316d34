// The start: loads the level, plays an input script through the engine stand-in and prints what
// happens. A script line is a number of frames (50 a second) and what is held during them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Maps script words to the button names put into Host.held.
	/// </summary>
	static readonly Dictionary<string, string> buttons = new Dictionary<string, string>
	{
		["jump"] = "Jump", ["push"] = "GravityPush", ["pull"] = "GravityPull", ["chrono"] = "Chronosphere", ["r"] = "R",
	};

	public static int Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- SCRIPT");
			return 2;
		}
		Level.Load();
		int logged = 0;
		string[] lines = File.ReadAllLines(args[0]);
		for (int number = 1; number <= lines.Length; ++number)
		{
			// Text after '#' is a comment. Numbering counts every file line, blank ones included,
			// so messages match the file.
			string line = lines[number - 1].Split('#')[0].Trim();
			if (line == "") continue;
			// A bad line runs no frames and keeps the previous line's input, because Apply changes
			// Host only after every word parses.
			string error = Apply(line, out int frames);
			if (error != null)
			{
				Console.WriteLine($"line {number}: {error}; line skipped");
				continue;
			}
			// Each frame is 0.02 s, so a line of 50 frames advances 1 second.
			for (int frame = 0; frame < frames; ++frame) Host.Frame(0.02f);
			Console.WriteLine($"== line {number}: {line}   (t = {Time.time:F2} s)");
			// Prints only the entries logged since the last line. Repeats merge into one entry
			// with a count, in order of first appearance.
			foreach (var same in Host.Log.Skip(logged).GroupBy(entry => entry))
				Console.WriteLine("  " + same.Key + (same.Count() > 1 ? " x" + same.Count() : ""));
			logged = Host.Log.Count;
			PrintState();
		}
		return 0;
	}

	/// <summary>Sets what the line holds: mouse=X,Y (screen pixels, kept until changed), h=AXIS, and button words.</summary>
	static string Apply(string line, out int frames)
	{
		// Null separators split on whitespace. The line is not empty here, so words[0] exists.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (!int.TryParse(words[0], out frames) || frames < 1) return $"'{words[0]}' is not a number of frames";
		// The mouse carries over from the previous line, but the axis and the buttons do not, so
		// each line must repeat what it holds.
		Vector3 mouse = Host.mousePosition;
		float axis = 0f;
		var held = new List<string>();
		foreach (string word in words.Skip(1))
		{
			string[] xy = word.StartsWith("mouse=") ? word.Substring(6).Split(',') : null;
			// Invariant culture, so a decimal point parses the same in every locale.
			if (xy != null && xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
				&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
				mouse = new Vector3(x, y, 0f);
			else if (word.StartsWith("h=") && float.TryParse(word.Substring(2), NumberStyles.Float, CultureInfo.InvariantCulture, out float h))
				axis = h;
			else if (buttons.TryGetValue(word, out string button))
				held.Add(button);
			else
				return $"unknown word '{word}'";
		}
		Host.mousePosition = mouse;
		Host.axes["Horizontal"] = axis;
		Host.held.Clear();
		Host.held.UnionWith(held);
		return null;
	}

	static string V(Vector2 v) => $"({v.x:F1}, {v.y:F1})";

	static string Hp(GameObject o) => o.GetComponent<HpScript>() is HpScript hp ? $"HP {Level.Field<float>(hp, "currentHP"):F1}" : "";

	static void PrintState()
	{
		GameObject alice = GameObject.Find("Alice");
		// GameObject.Find skips destroyed objects, so this is false once Alice has been destroyed.
		if (alice)
		{
			var body = alice.GetComponent<Rigidbody2D>();
			var animator = alice.GetComponent<tk2dSpriteAnimator>();
			var hands = alice.GetComponentInChildren<AliceHandsOnGun>();
			var held = alice.GetComponent<SpringJoint2D>();
			bool grounded = Level.Field<bool>(alice.GetComponent<Alice>(), "isGrounded");
			bool anchored = alice.GetComponent<TargetJoint2D>() || alice.GetComponent<DistanceJoint2D>();
			Console.WriteLine($"  Alice at {V(body.position)} v {V(body.velocity)}, faces {(alice.transform.localScale.x > 0 ? "right" : "left")}, "
				+ $"{(grounded ? "grounded" : "in the air")}, clip {animator.CurrentClip?.name} at {animator.ClipFps:F1} fps, {Hp(alice)}");
			Console.WriteLine($"  hands at {hands.GetHandsAngle():F1} deg, offset {V(hands.transform.localPosition)}; "
				+ $"holds {(held ? held.connectedBody.name : "nothing")}{(anchored ? "; anchored" : "")}");
		}
		else Console.WriteLine("  Alice gone");

		foreach (string name in new[] { "Crate1", "Crate2", "Block", "Barrel", "Missile" })
		{
			GameObject o = GameObject.Find(name);
			Rigidbody2D body = o ? o.GetComponent<Rigidbody2D>() : null;
			Console.WriteLine(o ? $"  {name} at {V(body.position)} v {V(body.velocity)} mass {body.mass:F0} {Hp(o)}" : $"  {name} gone");
		}

		// No null check; Level builds the Turret with destroyOnDeath false.
		GameObject turretObject = GameObject.Find("Turret");
		var turret = turretObject.GetComponent<LittleTurret>();
		Console.WriteLine($"  Turret {(turret.active ? "active" : "off")} at {V(turretObject.transform.position)} aims {V(turretObject.transform.up)}, "
			+ $"laser alpha {turret.laserSight.GetComponent<SpriteRenderer>().color.a:F2}, bullets {Level.Field<int>(turret, "bulletsAmount")}, {Hp(turretObject)}");

		// Instantiate names each copy after its original plus "(Clone)".
		GameObject sphere = GameObject.Find("Chronosphere(Clone)");
		bool text = GameObject.Find("Terminal").transform.Find("Text").GetComponent<MeshRenderer>().enabled;
		Console.WriteLine($"  chronosphere {(sphere ? "at " + V(sphere.transform.position) : "none")}; terminal text {(text ? "shown" : "hidden")}; "
			+ $"camera at {V(Camera.main.transform.position)}; cursor light at {V(GameObject.Find("CursorLight").transform.position)}; system cursor {(Cursor.visible ? "shown" : "hidden")}");
		Console.WriteLine("  drawn: " + string.Join(", ", Host.Draws.Select(d => $"{d.texture.name} ({d.rect.x:F0}, {d.rect.y:F0}, {d.rect.width:F0}x{d.rect.height:F0})")));
	}
}
