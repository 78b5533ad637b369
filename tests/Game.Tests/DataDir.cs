using System;
using System.IO;
using System.Runtime.CompilerServices;

// Every test run keeps the game's files (device id, storage, saved progress) in a fresh temp folder,
// set before any class reads its paths.
static class DataDir
{
	[ModuleInitializer]
	internal static void Init()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(dir, true); } catch (IOException) { } };
	}
}
