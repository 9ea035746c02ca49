// Stand-in for Unity's script lifecycle (not the engine): Awake/OnEnable/Start/OnDisable/OnDestroy in Unity's order,
// messages found by name whatever their access, exceptions logged and the frame going on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>While one is open, new components wait to wake until the outermost one closes (a scene or a clone is built whole first).</summary>
    internal sealed class AwakeSuspension : IDisposable
    {
        internal static int depth;
        internal static readonly List<Component> pending = new List<Component>();

        public AwakeSuspension() { depth++; }

        public void Dispose()
        {
            if (--depth > 0) return;
            Component[] wake = pending.ToArray();
            pending.Clear();
            foreach (Component c in wake)
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy) Lifecycle.Wake(c);
            }
        }
    }

    internal static class Lifecycle
    {
        internal static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();

        internal static void Created(Component c)
        {
            if (AwakeSuspension.depth > 0) AwakeSuspension.pending.Add(c);
            else if (c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                c.EngineAwake();
                if (c is MonoBehaviour) Messages.Send((MonoBehaviour)c, "Awake", null);
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.enableCalled) return;
            b.enableCalled = true;
            if (b is MonoBehaviour mb)
            {
                Messages.Send(mb, "OnEnable", null);
                if (!mb.started && !toStart.Contains(mb)) toStart.Add(mb);
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            if (b is MonoBehaviour mb) Messages.Send(mb, "OnDisable", null);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!c.destroyed && go.activeInHierarchy) Wake(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b) Disable(b);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
        }

        internal static void DestroyComponent(Component c, bool disable = true)
        {
            if (c.destroyed) return;
            if (disable && c is Behaviour b) Disable(b);
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.awoken) Messages.Send(mb, "OnDestroy", null);
            }
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in Coroutine.running.Where(co => co.owner == mb).ToArray()) co.Stop();
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }

        /// <summary>Calls the named method if the script has one; an IEnumerator result starts as a coroutine.</summary>
        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
                object result = m.Invoke(mb, args);
                // Any message method that returns an IEnumerator is started here as a coroutine,
                // Update and LateUpdate included, while the object is active in the hierarchy;
                // Unity instead logs a script error for an Update, LateUpdate or FixedUpdate
                // declared as a coroutine.
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) Coroutine.Start(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                UnityHost.ReportException(e.InnerException ?? e);
            }
            return true;
        }
    }
}
