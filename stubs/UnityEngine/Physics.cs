// Stand-in for the Unity engine: physics-lite (Collider, BoxCollider, Rigidbody, Physics.Raycast, trigger messages, RaycastHit).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        // World bounds: transform.position + center, size * lossyScale (rotation ignored).
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.position + center, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// The move takes effect at once here, while Unity applies MovePosition during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static bool queriesHitTriggers = true;

        /// <summary>
        /// Only BoxColliders are gathered, so raycasts and trigger messages never involve any other
        /// collider type, unlike in Unity.
        /// </summary>
        static IEnumerable<Collider> Live() =>
            Object.FindObjectsOfType<BoxCollider>().Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool found = false;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
                Bounds b = c.bounds;
                // As in Unity, a ray that starts inside a collider does not hit it.
                if (b.Contains(origin) || !b.IntersectRay(origin, dir, out float d) || d > maxDistance) continue;
                if (!found || d < hitInfo.distance) { hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d }; found = true; }
            }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        // Trigger pairs that overlapped at the last Simulate (unordered).
        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) => (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }
        static HashSet<Pair> overlapping = new HashSet<Pair>();
        static Physics() { EngineHost.Resetting += () => overlapping = new HashSet<Pair>(); }

        // Called by the engine's frame after FixedUpdate: sends OnTriggerEnter(Collider other) / OnTriggerExit once per overlap start / end
        // between two colliders of which one is a trigger (colliders on the same object or the same Rigidbody do not meet).
        public static void Simulate()
        {
            var cs = Live().ToList();
            var rbs = cs.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<Pair>();
            var entered = new List<Pair>();
            for (int i = 0; i < cs.Count; i++)
                for (int j = i + 1; j < cs.Count; j++)
                {
                    Collider a = cs[i], b = cs[j];
                    // No Rigidbody is required here, while Unity sends trigger messages only when
                    // at least one of the two colliders has a Rigidbody; OnTriggerStay is never
                    // sent.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject || (rbs[i] != null && rbs[i] == rbs[j])) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    var p = new Pair(a, b);
                    now.Add(p);
                    if (!overlapping.Contains(p)) entered.Add(p);
                }
            var exited = overlapping.Where(p => !now.Contains(p)).ToList();
            overlapping = now;
            foreach (var p in entered) { Deliver(p.a, "OnTriggerEnter", p.b); Deliver(p.b, "OnTriggerEnter", p.a); }
            foreach (var p in exited)
            {
                if (p.a == null || p.b == null) continue;
                Deliver(p.a, "OnTriggerExit", p.b); Deliver(p.b, "OnTriggerExit", p.a);
            }
        }

        // To the collider's object and, when different, to its Rigidbody's object.
        static void Deliver(Collider to, string method, Collider other)
        {
            if (to == null || other == null) return;
            to.gameObject.SendMessage(method, other, SendMessageOptions.DontRequireReceiver);
            var rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.SendMessage(method, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
