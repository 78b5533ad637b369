// Stand-in for starting the game on a device: the player loads the first scene, waits for it, then taps each Type.Method given.
using System;
using System.Collections.Concurrent;
using System.Threading;
using GamePlayer;

Player.Start();
Settle();
foreach (var tap in args)
{
	if (tap == "-") return FromInput();
	if (!Tap(tap)) return 1;
	Settle();
}
return 0;

static bool Tap(string tap)
{
	try { if (tap.Contains('=')) Keyboard.Type(tap); else Player.Tap(tap); return true; }
	catch (Exception e) { Console.WriteLine("[player] " + e.Message); return false; }
}

static void Settle()
{
	var idle = Player.RunUntilIdle();
	Console.WriteLine("[player] " + (idle ? "idle" : "still busy (" + Player.Busy() + ")") + " at frame " + UnityEngine.Time.frameCount + " - " + Player.Screen());
}

// "-": further taps come from standard input, one a line, while frames keep running (one each 4 ms at
// most), so another player's moves reach this one meanwhile; an empty line prints the screen, the end of input stops.
static int FromInput()
{
	Player.WaitForBattles = false;
	var lines = new BlockingCollection<string>();
	new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Add(line.Trim()); lines.CompleteAdding(); }) { IsBackground = true }.Start();
	string screen = Player.Screen();
	while (!lines.IsCompleted)
	{
		UnityEngine.EngineHost.Frame();
		if (Player.Screen() != screen) Console.WriteLine("[player] frame " + UnityEngine.Time.frameCount + " - " + (screen = Player.Screen()));
		if (!lines.TryTake(out var tap, 4)) continue;
		if (tap.Length > 0 && !Tap(tap)) continue;
		Settle();
		screen = Player.Screen();
	}
	return 0;
}
