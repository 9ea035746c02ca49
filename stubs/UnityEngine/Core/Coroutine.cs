// Stand-in for Unity's coroutines (not the engine): yield null, WaitForSeconds, WaitForEndOfFrame, a nested IEnumerator or
// Coroutine and AsyncOperation, resumed by the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// This stub keeps only isDone; Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool Done;
        public bool isDone { get { return Done; } }

        internal void Complete()
        {
            Done = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        object waitingOn;
        float waitUntil;
        int lastStepFrame;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            running.Add(co);
            co.Step();
            return co;
        }

        internal void Stop()
        {
            done = true;
            running.Remove(this);
        }

        void Step()
        {
            lastStepFrame = Time.frameCount;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                UnityHost.ReportException(e);
                more = false;
            }
            if (!more || done)
            {
                Stop();
                return;
            }
            waitingOn = routine.Current;
            if (waitingOn is WaitForSeconds w) waitUntil = Time.time + w.seconds;
            else if (waitingOn is IEnumerator nested) waitingOn = Start(owner, nested);
        }

        bool Ready(bool endOfFrame)
        {
            if (waitingOn is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= waitUntil - 1e-5f;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return lastStepFrame != Time.frameCount;
            }
        }

        /// <summary>Resumes every coroutine whose wait is over (once per frame each).</summary>
        internal static void ResumeAll(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.Stop();
                    continue;
                }
                if (co.lastStepFrame == Time.frameCount && !(endOfFrame && co.waitingOn is WaitForEndOfFrame)) continue;
                if (co.Ready(endOfFrame)) co.Step();
            }
        }
    }
}
