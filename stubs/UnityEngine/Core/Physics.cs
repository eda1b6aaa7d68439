// Stand-in for UnityEngine's colliders and physics queries (Unity engine is not available here): 2D point
// tests over the boxes of enabled BoxCollider2Ds on active objects, 3D rays against active BoxColliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual bool Contains(Vector2 p) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;
        internal override bool Contains(Vector2 p)
        {
            // A box scaled to nothing holds no point (the inverse transform would map every point to its centre).
            if (transform.lossyScale.x == 0f || transform.lossyScale.y == 0f) return false;
            Vector3 l = transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z));
            return Math.Abs(l.x - offset.x) <= size.x / 2f + 1e-5f && Math.Abs(l.y - offset.y) <= size.y / 2f + 1e-5f;
        }
    }

    public class Collider : Behaviour
    {
        internal virtual bool Hit(Vector3 origin, Vector3 dir, out float distance) { distance = 0f; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        // Slab test in the box's own space; the distance is measured back in world space.
        internal override bool Hit(Vector3 origin, Vector3 dir, out float distance)
        {
            distance = 0f;
            Vector3 o = transform.InverseTransformPoint(origin), d = transform.InverseTransformPoint(origin + dir) - o;
            float[] oo = { o.x - center.x, o.y - center.y, o.z - center.z }, dd = { d.x, d.y, d.z }, h = { size.x / 2f, size.y / 2f, size.z / 2f };
            // Starting t0 at 0 reports a ray whose origin lies inside the box as a hit at distance
            // 0, while Unity's raycasts don't detect colliders that contain the origin.
            double t0 = 0, t1 = double.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-9) { if (Math.Abs(oo[i]) > h[i]) return false; continue; }
                double a = (-h[i] - oo[i]) / dd[i], b = (h[i] - oo[i]) / dd[i];
                t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
                if (t0 > t1) return false;
            }
            distance = (float)t0 * dir.magnitude;
            return true;
        }
    }

    public static class Physics2D
    {
        static IEnumerable<Collider2D> At(Vector2 point)
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>())
                .Where(c => c.enabled && c.Contains(point)).OrderBy(c => c.transform.position.z);
        }
        public static Collider2D OverlapPoint(Vector2 point) { return At(point).FirstOrDefault(); }
        public static Collider2D[] OverlapPointAll(Vector2 point) { return At(point).ToArray(); }
    }

    public static class Physics
    {
        /// <summary>
        /// Every collider is tested whatever its layer, whereas Unity's default mask leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Cast(ray.origin, ray.direction.normalized, float.PositiveInfinity, out hitInfo); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            Vector3 d = end - start;
            return Cast(start, d.normalized, d.magnitude, out hitInfo);
        }

        static bool Cast(Vector3 origin, Vector3 dir, float max, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            Collider best = null;
            float bestD = max;
            foreach (var c in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()))
                if (c.enabled && c.Hit(origin, dir, out float dist) && dist <= bestD && (best == null || dist < bestD)) { best = c; bestD = dist; }
            if (best == null) return false;
            hitInfo.collider = best;
            hitInfo.distance = bestD;
            hitInfo.point = origin + dir * bestD;
            return true;
        }
    }
}
