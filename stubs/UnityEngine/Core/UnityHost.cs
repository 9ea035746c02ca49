// Stand-in for the Unity player loop (not the engine): the one host class. It runs frames, registers the scenes (each a piece
// of code that builds the scene's objects) and the build list, adds assets, and is what the Unity player does - only that.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static event Action resetting;

        /// <summary>Exceptions thrown by scripts; Unity logs them and goes on, and so does the host.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.ToString());
        }

        /// <summary>How many UnityWebRequests that were sent still wait for their answer.</summary>
        public static int WebRequestsInFlight { get { return Networking.UnityWebRequest.inFlight; } }

        /// <summary>Registers a scene: the code that builds its objects stands in for the scene file.</summary>
        public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; }

        /// <summary>Sets the build-settings list of scene paths, such as "Assets/Scenes/MainMenu.unity".</summary>
        public static void SetBuildScenes(params string[] paths)
        {
            SceneManager.buildPaths.Clear();
            SceneManager.buildPaths.AddRange(paths);
        }

        /// <summary>Adds an asset in memory under a Resources path (content that would come with scenes).</summary>
        public static void AddAsset(string path, Object asset) { Resources.AddAsset(path, asset); }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            SceneManager.RunPending();
            RunStarts();
            Send("FixedUpdate");
            Physics.Simulate();
            RunStarts();
            Send("Update");
            Coroutine.ResumeAll(false);
            foreach (Behaviour b in Object.AllLive<Behaviour>().ToArray())
            {
                if (!b.destroyed && b.enableCalled && b.gameObject.activeInHierarchy) b.EngineUpdate();
            }
            Send("LateUpdate");
            Send("OnGUI");
            Coroutine.ResumeAll(true);
            foreach ((Object obj, float time) in destroyQueue.ToArray())
            {
                if (time > Time.time + 1e-5f) continue;
                destroyQueue.Remove((obj, time));
                Object.DestroyImmediate(obj);
            }
            Input.EndFrame();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10 && Lifecycle.toStart.Count > 0; pass++)
            {
                MonoBehaviour[] batch = Lifecycle.toStart.ToArray();
                Lifecycle.toStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || mb.started || !mb.enableCalled || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = true;
                    Messages.Send(mb, "Start", null);
                }
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in Object.AllLive<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.enableCalled || !mb.gameObject.activeInHierarchy) continue;
                if (Messages.Has(mb, message)) Messages.Send(mb, message, null);
            }
        }

        /// <summary>Starts afresh: no objects, scenes, assets, coroutines or time (for tests that each build their own world).</summary>
        public static void Reset()
        {
            foreach (GameObject g in GameObject.all.ToArray())
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            GameObject.all.Clear();
            Coroutine.running.Clear();
            Lifecycle.toStart.Clear();
            AwakeSuspension.pending.Clear();
            AwakeSuspension.depth = 0;
            destroyQueue.Clear();
            Exceptions.Clear();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            resetting?.Invoke();
        }
    }
}
