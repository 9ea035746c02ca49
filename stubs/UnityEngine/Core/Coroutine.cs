// Stand-in for Unity's coroutines (not the engine): yield null, WaitForSeconds, WaitForEndOfFrame, a nested IEnumerator or
// Coroutine, AsyncOperation and CustomYieldInstruction, resumed by the host's frame loop.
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

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool Done;
        public bool isDone { get { return Done; } }
        public float progress { get { return Done ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            Done = true;
            completed?.Invoke(this);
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
            else if (waitingOn is IEnumerator nested && !(waitingOn is CustomYieldInstruction)) waitingOn = Start(owner, nested);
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
                case CustomYieldInstruction y: return !y.keepWaiting;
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
