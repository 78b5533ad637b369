// Stand-in for starting the game on a device: the player loads the first scene, waits for it, then taps each Type.Method given.
using System;
using GamePlayer;

Player.Start();
Settle();
foreach (var tap in args)
{
	try { if (tap.Contains('=')) Keyboard.Type(tap); else Player.Tap(tap); }
	catch (Exception e) { Console.WriteLine("[player] " + e.Message); return 1; }
	Settle();
}
return 0;

static void Settle()
{
	var idle = Player.RunUntilIdle();
	Console.WriteLine("[player] " + (idle ? "idle" : "still busy (" + Player.Busy() + ")") + " at frame " + UnityEngine.Time.frameCount + " - " + Player.Screen());
}
