// The start: does the engine's part for the arena. It loads level 0, steps frames and feeds the
// mouse or, with --touch, touches, from one command a line on standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

HashSet<GameObject> built = new HashSet<GameObject>();
Dictionary<string, Vector2> directions = new Dictionary<string, Vector2> {
	["left"] = new Vector2(-1, 0), ["right"] = new Vector2(1, 0), ["up"] = new Vector2(0, 1), ["down"] = new Vector2(0, -1) };
bool touch = args.Contains("--touch");

Input.touchSupported = touch;
Engine.Level(0, () => { ArenaLevel.Build(); built = Engine.objects.ToHashSet(); });
Engine.LoadLevel(0);

string line;
while ((line = Console.ReadLine()) != null)
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out float seconds))
		for (float end = Time.time + seconds; Time.time < end;) Engine.Step();
	else if (words.Length == 2 && words[0] == "swipe" && directions.ContainsKey(words[1]))
		Gestures.Swipe(directions[words[1]], touch);
	else if (words.Length == 1 && words[0] == "tap")
		Gestures.Swipe(Vector2.zero, touch);
	else
	{
		Console.WriteLine("commands: wait SECONDS | swipe left|right|up|down | tap");
		continue;
	}
	Report();
}

void Report()
{
	Console.WriteLine($"time {Time.time:F2}");
	foreach (var label in GUI.labels) Console.WriteLine($"label \"{label.text}\" alpha {label.color.a:F2}");
	Arena arena = GameObject.Find("Arena").GetComponent<Arena>();
	Console.WriteLine($"bars: life {Bar(arena.playerLife)}, power {Bar(arena.playerPower)}, enemy {Bar(arena.enemyLife)}");
	RomanPlayer player = GameObject.FindWithTag("Player").GetComponent<RomanPlayer>();
	int props = player.levelUpProps.Count(p => p.renderer.enabled);
	Console.WriteLine($"player: {player.GetState()}, level {RomanPlayer.level}, props {props}, gesture {(Vector2)player.playerGesture}, clip {player.animation.playing}, at {player.transform.position}");
	// The topmost objects made since the level loaded.
	IEnumerable<GameObject> made = Engine.objects.Where(o => !built.Contains(o) && (o.transform.parent == null || built.Contains(o.transform.parent.gameObject)));
	Console.WriteLine("made: " + string.Join(", ", made.Select(o => o.name + " " + o.transform.position)));
}

string Bar(EnergyBar bar) { return bar.gameObject.activeSelf ? bar.valueCurrent + "/" + bar.valueMax : "hidden"; }

public static class Gestures
{
	// A drag of 160 pixels over five frames, with the mouse or a finger: pressed, moved three times,
	// released. A zero direction is a tap.
	public static void Swipe(Vector2 direction, bool touch)
	{
		for (int frame = 0; frame <= 4; frame++)
		{
			Vector2 at = new Vector2(480 + direction.x * 40 * frame, 300 + direction.y * 40 * frame);
			if (touch)
				Input.touches.Add(new Touch { position = at, phase = frame == 0 ? TouchPhase.Began : frame == 4 ? TouchPhase.Ended : TouchPhase.Moved });
			else
			{
				Input.mousePosition = at;
				Input.mouseDown = frame == 0;
				Input.mouseUp = frame == 4;
			}
			Engine.Step();
		}
	}
}
