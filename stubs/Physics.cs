// Stand-in for Unity (UnityEngine): box colliders, layers and raycasts, computed on the boxes themselves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity colliders and Physics.Raycast. Only BoxCollider answers rays and overlaps,
    /// and Raycast keeps the nearest hit across active objects whose layer is in the mask.
    /// </summary>
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger;
        internal virtual bool Raycast(Vector3 origin, Vector3 direction, out float distance) { distance = 0; return false; }
        internal virtual bool Overlaps(Collider other) => false;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            // Slab test in the box's own space; t stays a world distance along the normalized direction.
            Vector3 o = transform.InverseTransformPoint(origin) - center, d = transform.InverseTransformVector(direction);
            float near = 0, far = float.MaxValue;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -half || o[i] > half) return false;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            // A box that holds the ray's origin is skipped.
            if (near <= 0) return false;
            distance = near;
            return true;
        }

        internal (Vector3 min, Vector3 max) Bounds()
        {
            var corners = new List<Vector3>();
            for (int i = 0; i < 8; i++)
                corners.Add(transform.TransformPoint(center + Vector3.Scale(size / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
            return (new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), corners.Min(c => c.z)),
                    new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), corners.Max(c => c.z)));
        }

        /// <summary>
        /// Compares world axis-aligned bounds, so rotated boxes can count as overlapping where
        /// Unity's exact test finds a gap.
        /// </summary>
        internal override bool Overlaps(Collider other)
        {
            if (!(other is BoxCollider box)) return false;
            var (a, b) = (Bounds(), box.Bounds());
            for (int i = 0; i < 3; i++)
                if (a.max[i] < b.min[i] || b.max[i] < a.min[i]) return false;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// An unknown name is added as a new layer here, unlike Unity, which returns -1.
        /// </summary>
        public static int NameToLayer(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }
        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            Vector3 dir = direction.normalized;
            foreach (GameObject go in Engine.ActiveObjects.Where(o => (layerMask & 1 << o.layer) != 0))
                foreach (Collider c in go.components.OfType<Collider>())
                    if (c.enabled && !c.isTrigger && c.Raycast(origin, dir, out float distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                    {
                        hitInfo = new RaycastHit { point = origin + dir * distance, distance = distance, collider = c };
                        found = true;
                    }
            return found;
        }
    }
}
