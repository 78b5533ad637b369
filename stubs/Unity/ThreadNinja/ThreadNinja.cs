// Stand-in for Thread Ninja: StartCoroutineAsync runs a coroutine on a worker thread until it yields Ninja.JumpToUnity, then on the frame loop until it yields Ninja.JumpBack.
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        static readonly object jumpToUnity = new object();
        static readonly object jumpBack = new object();

        public static object JumpToUnity { get { return jumpToUnity; } }
        public static object JumpBack { get { return jumpBack; } }
    }

    public static class TaskExtension
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            return behaviour.StartCoroutine(Run(routine));
        }

        static IEnumerator Run(IEnumerator routine)
        {
            while (true)
            {
                // On a worker thread until the routine jumps to Unity or ends; the frame loop waits.
                bool done = false, ended = false;
                Exception error = null;
                EngineHost.BeginWork();
                Task.Run(() =>
                {
                    try { ended = !RunUntilJumpToUnity(routine); }
                    catch (Exception e) { error = e; }
                    EngineHost.PostAndEndWork(() => done = true);
                });
                while (!done) yield return null;
                if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
                if (ended) yield break;

                // On the frame loop until the routine jumps back or ends; other yields go to the runner.
                while (true)
                {
                    if (!routine.MoveNext()) yield break;
                    var current = routine.Current;
                    if (current == Ninja.JumpBack) break;
                    if (current != Ninja.JumpToUnity) yield return current;
                }
            }
        }

        /// <summary>True when the routine jumped to Unity, false when it ended.</summary>
        static bool RunUntilJumpToUnity(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current == Ninja.JumpToUnity) return true;
            }
            return false;
        }
    }
}
