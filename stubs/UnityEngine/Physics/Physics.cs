// Stand-in for Unity's Physics, RaycastHit and QueryTriggerInteraction (not the engine): ray, line and sphere queries over the
// enabled colliders of active objects, with layer masks and the trigger setting, and the per-frame step that turns rigidbodies
// and sends OnTriggerEnter/Stay/Exit for overlapping pairs where one collider is a trigger and one side has a Rigidbody.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        /// <summary>The Transform of the hit collider's Rigidbody, or of the collider when it has none.</summary>
        public Transform transform
        {
            get
            {
                if (collider == null)
                {
                    return null;
                }
                Rigidbody body = collider.attachedRigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            UnityHost.resetting += () =>
            {
                gravity = new Vector3(0f, -9.81f, 0f);
                touching.Clear();
            };
        }

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>The nearest collider the ray enters within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>Every collider the ray enters within maxDistance, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f)
            {
                return hits.ToArray();
            }
            Ray ray = new Ray(origin, direction);
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                float distance;
                Vector3 normal;
                if (collider.IntersectRay(ray, out distance, out normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = collider, point = ray.GetPoint(distance), normal = normal, distance = distance });
                }
            }
            // Hits are sorted nearest first, and Raycast depends on this when it takes hits[0].
            // Unity's RaycastAll gives its results in no set order, so code that reads this array
            // as sorted works here but not in the engine.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask, queryTriggerInteraction);
        }

        /// <summary>The nearest collider crossed by the line from start to end.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 direction = end - start;
            return Raycast(start, direction, out hitInfo, direction.magnitude, layerMask, queryTriggerInteraction);
        }

        /// <summary>Every collider touching or inside the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction)
                .Where(c => (c.ClosestPointTo(position) - position).sqrMagnitude <= radius * radius)
                .ToArray();
        }

        /// <summary>
        /// UseGlobal always lets triggers in here, because this stub has no
        /// Physics.queriesHitTriggers setting to turn them off as Unity has.
        /// </summary>
        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // UseGlobal hits triggers, as Unity's default setting does
            bool hitTriggers = queryTriggerInteraction != QueryTriggerInteraction.Ignore;
            foreach (Collider collider in Object.AllLive<Collider>())
            {
                if (collider.IsLive && (layerMask & (1 << collider.gameObject.layer)) != 0 && (hitTriggers || !collider.isTrigger))
                {
                    yield return collider;
                }
            }
        }

        /// <summary>The physics step of a frame (called by the host's frame loop after FixedUpdate).</summary>
        internal static void Simulate()
        {
            // One step runs each frame, using Time.deltaTime, whereas Unity runs its physics steps
            // at Time.fixedDeltaTime, zero or more times in a frame.
            foreach (Rigidbody body in Object.AllLive<Rigidbody>().ToArray())
            {
                if (!body.destroyed && body.gameObject.activeInHierarchy)
                {
                    body.Step(Time.deltaTime);
                }
            }

            // Only trigger pairs are found here. Unlike in Unity, colliders never push each other
            // apart and no OnCollisionEnter, OnCollisionStay or OnCollisionExit message is ever
            // sent.
            Collider[] live = Object.AllLive<Collider>().Where(c => c.IsLive).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in live)
            {
                Rigidbody bodyA = a.attachedRigidbody;
                if (bodyA == null)
                {
                    continue;
                }
                foreach (Collider b in live)
                {
                    if (a == b || !(a.isTrigger || b.isTrigger))
                    {
                        continue;
                    }
                    Rigidbody bodyB = b.attachedRigidbody;
                    if (bodyB == bodyA || (bodyB != null && b.GetInstanceID() < a.GetInstanceID()))
                    {
                        // Colliders of one body do not meet; a pair of two bodies is seen once.
                        continue;
                    }
                    if (Collider.Overlap(a, b))
                    {
                        now.Add(Key(a, b));
                    }
                }
            }

            foreach ((Collider, Collider) pair in now)
            {
                Notify(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach ((Collider, Collider) pair in touching)
            {
                if (!now.Contains(pair))
                {
                    Notify(pair, "OnTriggerExit");
                }
            }
            touching = now;
        }

        private static (Collider, Collider) Key(Collider a, Collider b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        private static void Notify((Collider, Collider) pair, string message)
        {
            Send(pair.Item1, pair.Item2, message);
            Send(pair.Item2, pair.Item1, message);
        }

        /// <summary>Sends the message to the collider's object and to its Rigidbody's object, if that is another one.</summary>
        private static void Send(Collider self, Collider other, string message)
        {
            if ((object)self.gameObject == null)
            {
                return;
            }
            GameObject target = self.gameObject;
            Rigidbody body = self.destroyed ? null : self.attachedRigidbody;
            if (!target.destroyed && target.activeInHierarchy)
            {
                target.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
            if (body != null && body.gameObject != target && body.gameObject.activeInHierarchy)
            {
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
