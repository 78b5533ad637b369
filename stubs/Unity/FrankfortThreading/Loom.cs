// Stand-in for Frankfort.Threading's Loom: work from other threads is handed to the engine's frame loop (EngineHost.Post), which is the main thread here.
using System;
using UnityEngine;

namespace Frankfort.Threading
{
    public static class Loom
    {
        /// <summary>Runs the action on the frame loop, in the next frame.</summary>
        public static void DispatchToMainThread(Action action)
        {
            EngineHost.Post(action);
        }
    }
}

namespace Frankfort.Threading.Internal
{
    /// <summary>The frame loop needs no watchdog: Init has nothing to set up.</summary>
    public static class MainThreadWatchdog
    {
        public static void Init() { }
    }

    /// <summary>EngineHost.Post is the dispatcher: Init has nothing to set up.</summary>
    public static class MainThreadDispatcher
    {
        public static void Init() { }
    }
}
