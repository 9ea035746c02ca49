// Stand-in for Unity's Collider, BoxCollider and SphereCollider (not the engine): collision shapes in world space
// (the transform's position, rotation and lossy scale) that the stand-in's Physics queries and trigger checks use.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;

        /// <summary>A disabled collider is left out of queries and trigger checks.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or, failing that, the nearest one on a parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>World-space box around the collider.</summary>
        public virtual Bounds bounds
        {
            // This is only used for a collider that is not a BoxCollider or SphereCollider. It
            // gives a zero-size box at the transform's position, whereas Unity gives the
            // world-space box around the collider's actual shape.
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        /// <summary>True when the collider takes part in physics: enabled, not destroyed, on an active object.</summary>
        internal bool IsLive
        {
            get { return !destroyed && m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        /// <summary>Nearest point of the collider to p (p itself when inside).</summary>
        internal virtual Vector3 ClosestPointTo(Vector3 p)
        {
            return transform.position;
        }

        /// <summary>Where the ray enters the collider from outside; a ray starting inside does not hit it, as in Unity.</summary>
        internal virtual bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        /// <summary>True when the two colliders touch or overlap.</summary>
        internal static bool Overlap(Collider a, Collider b)
        {
            if (!a.bounds.Intersects(b.bounds))
            {
                return false;
            }
            SphereCollider sphere = a as SphereCollider ?? b as SphereCollider;
            if (sphere != null)
            {
                Collider other = sphere == a ? b : a;
                Vector3 center = sphere.WorldCenter;
                return (other.ClosestPointTo(center) - center).sqrMagnitude <= sphere.WorldRadius * sphere.WorldRadius;
            }
            BoxCollider boxA = a as BoxCollider;
            BoxCollider boxB = b as BoxCollider;
            return boxA != null && boxB != null && BoxCollider.Overlap(boxA, boxB);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>World centre, unit axes and half sizes of the oriented box.</summary>
        internal void GetBox(out Vector3 worldCenter, out Vector3[] axes, out Vector3 halfSize)
        {
            Quaternion rotation = transform.rotation;
            Vector3 scale = transform.lossyScale;
            worldCenter = transform.TransformPoint(center);
            axes = new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
            halfSize = new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)) * 0.5f;
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 c;
                Vector3[] axes;
                Vector3 h;
                GetBox(out c, out axes, out h);
                Vector3 extents = Vector3.zero;
                for (int i = 0; i < 3; i++)
                {
                    extents += new Vector3(Math.Abs(axes[i].x), Math.Abs(axes[i].y), Math.Abs(axes[i].z)) * h[i];
                }
                return new Bounds(c, extents * 2f);
            }
        }

        internal override Vector3 ClosestPointTo(Vector3 p)
        {
            Vector3 c;
            Vector3[] axes;
            Vector3 h;
            GetBox(out c, out axes, out h);
            Vector3 result = c;
            Vector3 d = p - c;
            for (int i = 0; i < 3; i++)
            {
                result += axes[i] * Mathf.Clamp(Vector3.Dot(d, axes[i]), -h[i], h[i]);
            }
            return result;
        }

        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c;
            Vector3[] axes;
            Vector3 h;
            GetBox(out c, out axes, out h);
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float origin = Vector3.Dot(ray.origin - c, axes[i]);
                float dir = Vector3.Dot(ray.direction, axes[i]);
                if (Math.Abs(dir) < 1e-8f)
                {
                    if (origin < -h[i] || origin > h[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h[i] - origin) / dir;
                float t2 = (h[i] - origin) / dir;
                float near = Math.Min(t1, t2);
                float far = Math.Max(t1, t2);
                if (near > tEnter)
                {
                    tEnter = near;
                    enterAxis = i;
                    enterSign = dir > 0f ? -1f : 1f;
                }
                tExit = Math.Min(tExit, far);
            }
            if (enterAxis < 0 || tEnter > tExit || tEnter < 0f)
            {
                return false;
            }
            distance = tEnter;
            normal = axes[enterAxis] * enterSign;
            return true;
        }

        /// <summary>Separating-axis test of two oriented boxes.</summary>
        internal static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 ca;
            Vector3 cb;
            Vector3[] ua;
            Vector3[] ub;
            Vector3 ha;
            Vector3 hb;
            a.GetBox(out ca, out ua, out ha);
            b.GetBox(out cb, out ub, out hb);
            Vector3 t = cb - ca;
            for (int i = 0; i < 3; i++)
            {
                if (Separates(ua[i], t, ua, ha, ub, hb) || Separates(ub[i], t, ua, ha, ub, hb))
                {
                    return false;
                }
                for (int j = 0; j < 3; j++)
                {
                    Vector3 axis = Vector3.Cross(ua[i], ub[j]);
                    if (axis.sqrMagnitude > 1e-10f && Separates(axis, t, ua, ha, ub, hb))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool Separates(Vector3 axis, Vector3 t, Vector3[] ua, Vector3 ha, Vector3[] ub, Vector3 hb)
        {
            float ra = 0f;
            float rb = 0f;
            for (int i = 0; i < 3; i++)
            {
                ra += ha[i] * Math.Abs(Vector3.Dot(ua[i], axis));
                rb += hb[i] * Math.Abs(Vector3.Dot(ub[i], axis));
            }
            return Math.Abs(Vector3.Dot(t, axis)) > ra + rb;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(center); }
        }

        /// <summary>The radius scaled by the largest axis of the lossy scale, as Unity does.</summary>
        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(WorldCenter, Vector3.one * (WorldRadius * 2f)); }
        }

        internal override Vector3 ClosestPointTo(Vector3 p)
        {
            Vector3 c = WorldCenter;
            Vector3 d = p - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }

        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f)
            {
                return false;
            }
            float disc = b * b - cc;
            if (b > 0f || disc < 0f)
            {
                return false;
            }
            distance = -b - (float)Math.Sqrt(disc);
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
    }
}
