// Stand-in for the Unity engine: a plain physics of axis-aligned boxes, gravity and triggers.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public bool detectCollisions = true;

        public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;
    }

    /// <summary>
    /// A box of size × localScale centred on its transform; rotation is ignored.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = Vector3.one;

        internal Vector3 Centre => transform.position;
        internal Vector3 HalfSize => new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y, size.z * transform.localScale.z) * 0.5f;
        internal bool DetectsCollisions => GetComponent<Rigidbody>() is Rigidbody r && r.detectCollisions;

        internal bool Overlaps(Vector3 centre, Vector3 half)
        {
            Vector3 c = Centre, h = HalfSize;
            return Math.Abs(c.x - centre.x) < h.x + half.x && Math.Abs(c.y - centre.y) < h.y + half.y && Math.Abs(c.z - centre.z) < h.z + half.z;
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public static class Physics
    {
        const float Gravity = 9.81f;

        /// <summary>
        /// True when the ray enters a box within maxDistance; a box that holds the origin is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            foreach (Collider c in Engine.Colliders())
            {
                if (c.Overlaps(origin, Vector3.zero)) continue;
                float enter = 0, exit = maxDistance;
                Vector3 lo = c.Centre - c.HalfSize, hi = c.Centre + c.HalfSize;
                for (int axis = 0; axis < 3 && enter <= exit; axis++)
                {
                    float o = origin[axis], d = direction[axis];
                    if (d == 0) { if (o < lo[axis] || o > hi[axis]) enter = float.MaxValue; continue; }
                    float t1 = (lo[axis] - o) / d, t2 = (hi[axis] - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit) return true;
            }
            return false;
        }

        /// <summary>
        /// True when a box on a layer in layerMask overlaps the given box; rotation is ignored.
        /// </summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            foreach (Collider c in Engine.Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(center, halfExtents)) return true;
            }
            return false;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in Engine.components.OfType<Rigidbody>().Where(Engine.Live).ToList())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += Vector3.down * (Gravity * deltaTime);
                body.transform.position += body.velocity * deltaTime;
            }
            Engine.Triggers();
        }
    }
}
