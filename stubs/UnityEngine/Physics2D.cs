// Stands in for Unity's 2D physics: LayerMask, Collider2D (circle, box), RaycastHit2D, Physics2D casts and Rigidbody2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        /// <summary>
        /// Layer names come from this fixed table, while Unity reads them from the project's tag
        /// and layer settings.
        /// </summary>
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water";
            names[5] = "UI"; names[8] = "Bubbles"; names[9] = "Bounds";
        }

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
                if (names[i] != null && names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null) return 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal Vector2 WorldCenter
        {
            get { Vector3 p = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)); return new Vector2(p.x, p.y); }
        }

        // Separation of a circle (c, r) from this shape, with the outward normal at the closest point of the
        // surface (towards c) and that point. fallback is used as the normal when it is undefined.
        internal abstract float Separation(Vector2 c, float r, Vector2 fallback, out Vector2 normal, out Vector2 point);

        // First contact of a circle (c, r) moving along the unit direction d from a separated start.
        internal abstract bool Sweep(Vector2 c, float r, Vector2 d, out float t, out Vector2 normal, out Vector2 point);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y)); }
        }

        internal override float Separation(Vector2 c, float r, Vector2 fallback, out Vector2 normal, out Vector2 point)
        {
            Vector2 cc = WorldCenter; float R = WorldRadius;
            float dx = c.x - cc.x, dy = c.y - cc.y, dist = (float)System.Math.Sqrt(dx * dx + dy * dy);
            normal = dist > 1e-6f ? new Vector2(dx / dist, dy / dist) : fallback;
            point = new Vector2(cc.x + normal.x * R, cc.y + normal.y * R);
            return dist - R - r;
        }

        internal override bool Sweep(Vector2 c, float r, Vector2 d, out float t, out Vector2 normal, out Vector2 point)
        {
            Vector2 cc = WorldCenter; float R = WorldRadius;
            normal = default(Vector2); point = default(Vector2);
            if (!Physics2D.RayCircle(c, d, cc, R + r, out t)) return false;
            float px = c.x + d.x * t - cc.x, py = c.y + d.y * t - cc.y, len = (float)System.Math.Sqrt(px * px + py * py);
            normal = len > 1e-6f ? new Vector2(px / len, py / len) : new Vector2(-d.x, -d.y);
            point = new Vector2(cc.x + normal.x * R, cc.y + normal.y * R);
            return true;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal Vector2 HalfExtents
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(size.x * 0.5f * System.Math.Abs(s.x), size.y * 0.5f * System.Math.Abs(s.y)); }
        }

        internal override float Separation(Vector2 c, float r, Vector2 fallback, out Vector2 normal, out Vector2 point)
        {
            Vector2 b = WorldCenter, h = HalfExtents;
            float qx = System.Math.Clamp(c.x, b.x - h.x, b.x + h.x), qy = System.Math.Clamp(c.y, b.y - h.y, b.y + h.y);
            float dx = c.x - qx, dy = c.y - qy, dist = (float)System.Math.Sqrt(dx * dx + dy * dy);
            if (dist > 1e-6f)
            {
                normal = new Vector2(dx / dist, dy / dist);
                point = new Vector2(qx, qy);
                return dist - r;
            }
            // centre inside the box (or on its edge): leave through the nearest face
            float rx = c.x - b.x, ry = c.y - b.y;
            float penX = h.x - System.Math.Abs(rx), penY = h.y - System.Math.Abs(ry);
            if (penX <= penY)
            {
                float s = rx > 0 ? 1f : rx < 0 ? -1f : (fallback.x < 0 ? -1f : 1f);
                normal = new Vector2(s, 0f); point = new Vector2(b.x + s * h.x, c.y);
                return -penX - r;
            }
            else
            {
                float s = ry > 0 ? 1f : ry < 0 ? -1f : (fallback.y < 0 ? -1f : 1f);
                normal = new Vector2(0f, s); point = new Vector2(c.x, b.y + s * h.y);
                return -penY - r;
            }
        }

        internal override bool Sweep(Vector2 c, float r, Vector2 d, out float t, out Vector2 normal, out Vector2 point)
        {
            Vector2 b = WorldCenter, h = HalfExtents;
            t = float.PositiveInfinity; normal = default(Vector2); point = default(Vector2);
            bool found = false;
            // sides of the box grown by r
            for (int axis = 0; axis < 2; axis++)
            {
                float dA = axis == 0 ? d.x : d.y, cA = axis == 0 ? c.x : c.y, bA = axis == 0 ? b.x : b.y, hA = axis == 0 ? h.x : h.y;
                float dB = axis == 0 ? d.y : d.x, cB = axis == 0 ? c.y : c.x, bB = axis == 0 ? b.y : b.x, hB = axis == 0 ? h.y : h.x;
                if (dA == 0f) continue;
                float s = dA < 0 ? 1f : -1f; // the face the ray can enter
                float ti = (bA + s * (hA + r) - cA) / dA;
                if (ti < 0f || ti >= t) continue;
                float along = cB + dB * ti;
                if (along < bB - hB || along > bB + hB) continue;
                t = ti; found = true;
                normal = axis == 0 ? new Vector2(s, 0f) : new Vector2(0f, s);
            }
            // rounded corners
            for (int k = 0; k < 4; k++)
            {
                Vector2 corner = new Vector2(b.x + ((k & 1) == 0 ? -h.x : h.x), b.y + ((k & 2) == 0 ? -h.y : h.y));
                float ti;
                if (!Physics2D.RayCircle(c, d, corner, r, out ti) || ti >= t) continue;
                float px = c.x + d.x * ti - corner.x, py = c.y + d.y * ti - corner.y, len = (float)System.Math.Sqrt(px * px + py * py);
                if (len <= 1e-6f) continue;
                t = ti; found = true;
                normal = new Vector2(px / len, py / len);
            }
            if (found)
                point = new Vector2(c.x + d.x * t - normal.x * r, c.y + d.y * t - normal.y * r);
            return found;
        }
    }

    /// <summary>
    /// Only point, normal, distance and collider exist here; Unity's hit also reports fraction,
    /// centroid, rigidbody and transform.
    /// </summary>
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; set; }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        internal Vector2 pendingForce;

        /// The force acts over the next simulation step.
        public void AddForce(Vector2 force)
        {
            pendingForce = new Vector2(pendingForce.x + force.x, pendingForce.y + force.y);
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        const float ContactEpsilon = 1e-5f;

        // Entry time of a ray (o, unit d) into a circle (cc, R); false when it misses or the circle lies behind.
        internal static bool RayCircle(Vector2 o, Vector2 d, Vector2 cc, float R, out float t)
        {
            t = 0f;
            float mx = o.x - cc.x, my = o.y - cc.y;
            float b = mx * d.x + my * d.y, c = mx * mx + my * my - R * R;
            if (c > 0f && b > 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            float sq = (float)System.Math.Sqrt(disc);
            if (-b + sq < 0f) return false;
            t = System.Math.Max(0f, -b - sq);
            return true;
        }

        static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            foreach (var col in Object.FindObjectsOfType<Collider2D>())
            {
                if (col == null || !col.enabled || !col.gameObject.activeInHierarchy) continue;
                int layer = col.gameObject.layer;
                if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0) continue;
                yield return col;
            }
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = CircleCastAll(origin, radius, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var result = new List<RaycastHit2D>();
            float len = (float)System.Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            if (len <= 1e-9f || float.IsNaN(len)) return result.ToArray();
            Vector2 d = new Vector2(direction.x / len, direction.y / len);
            if (distance < 0f) distance = 0f;
            foreach (var col in Candidates(layerMask))
            {
                Vector2 n, p; float t;
                float sep = col.Separation(origin, radius, new Vector2(-d.x, -d.y), out n, out p);
                if (sep <= ContactEpsilon)
                {
                    if (d.x * n.x + d.y * n.y >= 0f) continue; // moving away from what it touches
                    t = 0f;
                }
                else if (!col.Sweep(origin, radius, d, out t, out n, out p) || t > distance) continue;
                result.Add(new RaycastHit2D
                {
                    collider = col,
                    point = p,
                    normal = n,
                    distance = t,
                });
            }
            return result.OrderBy(h => h.distance).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var result = new List<Collider2D>();
            foreach (var col in Candidates(layerMask))
            {
                Vector2 n, p;
                if (col.Separation(point, radius, new Vector2(0f, 1f), out n, out p) <= ContactEpsilon) result.Add(col);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Unlike Unity, this step only applies pending force and gravity to velocity and then
        /// moves each body by it, with no collision detection or contact response, and it always
        /// reports true.
        /// </summary>
        public static bool Simulate(float step)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body == null || !body.gameObject.activeInHierarchy) continue;
                float m = body.mass > 0f ? body.mass : 1f;
                Vector2 v = body.velocity;
                v = new Vector2(v.x + body.pendingForce.x / m * step + gravity.x * body.gravityScale * step,
                                v.y + body.pendingForce.y / m * step + gravity.y * body.gravityScale * step);
                body.pendingForce = new Vector2(0f, 0f);
                body.velocity = v;
                Vector3 pos = body.transform.position;
                body.transform.position = new Vector3(pos.x + v.x * step, pos.y + v.y * step, pos.z);
            }
            return true;
        }
    }
}
