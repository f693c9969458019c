// Engine stand-in (not Unity's code): the physics world. It holds the live bodies and colliders and, in
// each fixed step, moves the wheels and bodies, then finds the overlapping colliders and sends
// OnTrigger*/OnCollision* Enter, Stay and Exit to both sides. No contact solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        sealed class Contact
        {
            public Collider a, b;
            public bool trigger;
            public Vector3 point, normal;
            public float separation, gap;
            /// <summary>b's velocity at the point minus a's, before any push-out.</summary>
            public Vector3 relative;
        }

        static readonly List<Collider> s_colliders = new List<Collider>();
        static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        static readonly HashSet<(int, int)> s_ignored = new HashSet<(int, int)>();
        static Dictionary<(int, int), Contact> s_contacts = new Dictionary<(int, int), Contact>();

        static PhysicsWorld() { EngineHost.onFixedStep += Step; }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        internal static void Add(Collider c) { if (!s_colliders.Contains(c)) s_colliders.Add(c); }

        /// <summary>A collider that leaves drops its contacts without an Exit.</summary>
        internal static void Remove(Collider c)
        {
            s_colliders.Remove(c);
            foreach (var key in s_contacts.Where(p => p.Value.a == (object)c || p.Value.b == (object)c).Select(p => p.Key).ToArray())
                s_contacts.Remove(key);
        }

        internal static void Add(Rigidbody body) { if (!s_bodies.Contains(body)) s_bodies.Add(body); }

        internal static void Remove(Rigidbody body) { s_bodies.Remove(body); }

        internal static void Ignore(Collider a, Collider b, bool ignore)
        {
            if (ignore) s_ignored.Add(Key(a, b));
            else s_ignored.Remove(Key(a, b));
        }

        internal static IEnumerable<Collider> CollidersOf(Rigidbody body)
        {
            return s_colliders.Where(c => c.IsLive && c.attachedRigidbody == body);
        }

        internal static void Clear()
        {
            s_colliders.Clear();
            s_bodies.Clear();
            s_ignored.Clear();
            s_contacts.Clear();
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            Physics.queriesHitTriggers = true;
        }

        #region QUERIES
        static bool Passes(Collider c, int layerMask, QueryTriggerInteraction query)
        {
            if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (!c.isTrigger) return true;
            return query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers);
        }

        /// <summary>Hits of a ray (radius 0) or a swept sphere, found by marching along the distance
        /// to each shape; shapes that hold the start are not hit.</summary>
        internal static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, float radius, int layerMask,
            QueryTriggerInteraction query, Func<Collider, bool> skip)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (Collider c in s_colliders.ToArray())
            {
                if (!Passes(c, layerMask, query) || (skip != null && skip(c))) continue;
                float d = c.Distance(origin) - radius;
                if (d <= 0f) continue;
                float t = 0f;
                // The march gives up after 200 steps, so a ray or sphere passing close along a
                // shape can report no hit where Unity's exact cast would.
                for (int i = 0; i < 200 && t <= maxDistance; i++)
                {
                    d = c.Distance(origin + dir * t) - radius;
                    if (d < 1e-4f) break;
                    t += d;
                }
                if (d >= 1e-4f || t > maxDistance) continue;
                Vector3 back = origin + dir * (t - 0.01f);
                Vector3 normal = (back - c.CoreClosest(back)).normalized;
                if (normal == Vector3.zero) normal = -dir;
                Vector3 centre = origin + dir * t;
                hits.Add(new RaycastHit { collider = c, distance = t, normal = normal, point = centre - normal * radius });
            }
            return hits;
        }

        internal static bool CastFirst(Vector3 origin, Vector3 direction, float maxDistance, float radius, int layerMask,
            QueryTriggerInteraction query, Func<Collider, bool> skip, out RaycastHit hit)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, radius, layerMask, query, skip);
            hit = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Count > 0;
        }

        internal static IEnumerable<Collider> Overlap(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
        {
            return s_colliders.Where(c => Passes(c, layerMask, query) && c.Distance(position) <= radius).ToArray();
        }
        #endregion

        #region STEP
        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (WheelCollider wheel in s_colliders.OfType<WheelCollider>().ToArray()) wheel.Step(dt);
            foreach (Rigidbody body in s_bodies.ToArray()) body.Integrate(dt);

            Dictionary<(int, int), Contact> now = new Dictionary<(int, int), Contact>();
            Collider[] live = s_colliders.Where(c => c.IsLive).ToArray();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    Contact contact = Touch(live[i], live[j]);
                    if (contact != null) now[Key(live[i], live[j])] = contact;
                }
            foreach (Contact c in now.Values)
                if (!c.trigger && c.separation < 0f && c.gap > 1e-5f)
                {
                    Rigidbody ra = c.a.attachedRigidbody, rb = c.b.attachedRigidbody;
                    float share = ra != null && !ra.isKinematic && rb != null && !rb.isKinematic ? 0.5f : 1f;
                    PushOut(ra, c.normal, -c.separation * share);
                    PushOut(rb, -c.normal, -c.separation * share);
                }
            Dictionary<(int, int), Contact> before = s_contacts;
            s_contacts = now;
            foreach (var pair in now) Send(pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && pair.Value.a.IsLive && pair.Value.b.IsLive) Send(pair.Value, "Exit");
        }

        /// <summary>The plain push-out: a moving body leaves the other shape along the normal and
        /// loses its velocity into it (two moving bodies share the way).</summary>
        static void PushOut(Rigidbody body, Vector3 normal, float depth)
        {
            if (body == null || body.isKinematic) return;
            body.transform.position += normal * depth;
            body.velocity -= normal * Mathf.Min(0f, Vector3.Dot(body.velocity, normal));
        }

        /// <summary>A contact when the shapes overlap and the pair can meet: a body on a side (for a
        /// collision a moving one), not the same body, not ignored.</summary>
        static Contact Touch(Collider a, Collider b)
        {
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            if (ra == null && rb == null || ra == rb || s_ignored.Contains(Key(a, b))) return null;
            bool trigger = a.isTrigger || b.isTrigger;
            if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) return null;
            if (!a.bounds.Intersects(b.bounds)) return null;
            // Alternating projections between the two convex cores converge to their nearest points.
            Vector3 q = b.CoreClosest(a.bounds.center), p = a.CoreClosest(q);
            for (int i = 0; i < 24; i++)
            {
                q = b.CoreClosest(p);
                p = a.CoreClosest(q);
            }
            float gap = (p - q).magnitude, separation = gap - a.CoreRadius - b.CoreRadius;
            if (separation > 1e-4f) return null;
            Vector3 normal = gap > 1e-5f ? (p - q) / gap : (a.bounds.center - b.bounds.center).normalized;
            if (normal == Vector3.zero) normal = Vector3.up;
            Vector3 point = q + normal * b.CoreRadius;
            Vector3 relative = (rb != null ? rb.GetPointVelocity(point) : Vector3.zero) - (ra != null ? ra.GetPointVelocity(point) : Vector3.zero);
            return new Contact { a = a, b = b, trigger = trigger, normal = normal, point = point, separation = separation, gap = gap, relative = relative };
        }

        static void Send(Contact c, string phase)
        {
            if (c.trigger)
            {
                SendTo(c.a, "OnTrigger" + phase, c.b);
                SendTo(c.b, "OnTrigger" + phase, c.a);
                return;
            }
            SendTo(c.a, "OnCollision" + phase, MakeCollision(c, c.a, c.b, c.normal));
            SendTo(c.b, "OnCollision" + phase, MakeCollision(c, c.b, c.a, -c.normal));
        }

        static Collision MakeCollision(Contact c, Collider self, Collider other, Vector3 normal)
        {
            ContactPoint point = new ContactPoint { point = c.point, normal = normal, thisCollider = self, otherCollider = other, separation = c.separation };
            // Each pair gets a single contact point, where Unity may report several.
            return new Collision { collider = other, relativeVelocity = self == c.a ? c.relative : -c.relative, contacts = new[] { point } };
        }

        /// <summary>To the scripts of the collider's object and of its body's object.</summary>
        static void SendTo(Collider self, string message, object argument)
        {
            if (self.m_destroyed) return;
            GameObject own = self.gameObject;
            own.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != own) body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }
        #endregion
    }
}
