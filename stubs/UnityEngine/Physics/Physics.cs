// Stand-in for UnityEngine.Physics (Unity engine, not available here): AABB world, gravity, push-out resolution, contact/trigger messages, raycasts.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const float Skin = 0.01f, Eps = 1e-4f;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        sealed class Shape
        {
            public Collider c;
            public Rigidbody rb;
            public GameObject go, bodyGo;
            public Vector3 vel;
            public bool trigger, dynamic;
            public float[] min = new float[3], max = new float[3];
        }

        sealed class Pair
        {
            public Shape a, b;
            public bool trigger;
            public Collision toA, toB;
        }

        static Dictionary<(int, int, bool), Pair> pairs = new Dictionary<(int, int, bool), Pair>();

        /// <summary>
        /// Unity's Physics class has no ResetState.
        /// </summary>
        public static void ResetState()
        {
            pairs.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
        }

        /// <summary>
        /// Unlike Unity's solver, bodies here move by velocity times step along one axis at a time,
        /// and overlaps are pushed out along box faces. Mass, drag, friction, bounciness and
        /// angular velocity play no part, so a collision only zeroes the velocity component that
        /// points into the other box.
        /// </summary>
        public static void Simulate(float step)
        {
            var moves = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                Vector3 v = rb.velocity + rb.pendingVelocityChange + rb.pendingAcceleration * step;
                rb.pendingVelocityChange = rb.pendingAcceleration = Vector3.zero;
                if (rb.isKinematic)
                {
                    continue;
                }
                if (rb.useGravity)
                {
                    v += gravity * step;
                }
                rb.velocity = v = new Vector3(rb.Frozen(0) ? 0f : v.x, rb.Frozen(1) ? 0f : v.y, rb.Frozen(2) ? 0f : v.z);
                moves[rb] = v * step;
            }
            // One axis at a time, the horizontal ones first, so that a body pressed against a wall slides along it.
            List<Shape> shapes = null;
            foreach (int axis in new[] { 0, 2, 1 })
            {
                foreach (KeyValuePair<Rigidbody, Vector3> m in moves)
                {
                    if (Get(m.Value, axis) != 0f)
                    {
                        m.Key.transform.position += Axis(axis, Get(m.Value, axis));
                    }
                }
                shapes = Gather();
                Resolve(shapes, axis, moves);
            }
            Report(shapes);
        }

        static List<Shape> Gather()
        {
            var shapes = new List<Shape>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled)
                {
                    continue;
                }
                var s = new Shape { c = c, rb = c.attachedRigidbody, go = c.gameObject, trigger = c.isTrigger };
                if (s.rb != null)
                {
                    s.vel = s.rb.velocity;
                    s.dynamic = !s.rb.isKinematic;
                    s.bodyGo = s.rb.gameObject != s.go ? s.rb.gameObject : null;
                }
                // Each enabled collider counts as its world-space axis-aligned box, so spheres,
                // capsules and rotated boxes collide as boxes, unlike Unity's exact shapes.
                c.WorldBox(out Vector3 mn, out Vector3 mx);
                for (int i = 0; i < 3; i++)
                {
                    s.min[i] = Get(mn, i);
                    s.max[i] = Get(mx, i);
                }
                shapes.Add(s);
            }
            return shapes;
        }

        /// <summary>
        /// No layer collision matrix is checked, so colliders on layers that Unity would set to
        /// ignore each other are still pushed apart here.
        /// </summary>
        static void Resolve(List<Shape> shapes, int axis, Dictionary<Rigidbody, Vector3> moves)
        {
            var bodies = new Dictionary<Rigidbody, List<Shape>>();
            foreach (Shape s in shapes)
            {
                if (s.dynamic && !s.trigger && (s.rb.constraints & RigidbodyConstraints.FreezePosition) != RigidbodyConstraints.FreezePosition)
                {
                    if (!bodies.TryGetValue(s.rb, out List<Shape> own))
                    {
                        bodies[s.rb] = own = new List<Shape>();
                    }
                    own.Add(s);
                }
            }
            foreach (KeyValuePair<Rigidbody, List<Shape>> body in bodies)
            {
                Rigidbody rb = body.Key;
                float travel = moves.TryGetValue(rb, out Vector3 move) ? Mathf.Abs(Get(move, axis)) : 0f;
                float[] total = new float[3], v = { rb.velocity.x, rb.velocity.y, rb.velocity.z }, d = new float[3];
                for (int iter = 0; iter < 4; iter++)
                {
                    bool moved = false;
                    foreach (Shape s in body.Value)
                    {
                        foreach (Shape o in shapes)
                        {
                            if (o.trigger || o.rb == rb)
                            {
                                continue;
                            }
                            int k = -1;
                            for (int i = 0; i < 3; i++)
                            {
                                d[i] = Mathf.Min(s.max[i] - o.min[i], o.max[i] - s.min[i]);
                                if (d[i] <= Eps)
                                {
                                    k = -2;
                                    break;
                                }
                                if (!rb.Frozen(i) && (k < 0 || d[i] < d[k]))
                                {
                                    k = i;
                                }
                            }
                            if (k < 0)
                            {
                                continue;
                            }
                            // an overlap that the move along this axis made is pushed back along it
                            k = !rb.Frozen(axis) && d[axis] <= travel + Eps ? axis : k;
                            float sign = s.min[k] + s.max[k] < o.min[k] + o.max[k] ? -1f : 1f;
                            foreach (Shape t in body.Value)
                            {
                                t.min[k] += sign * d[k];
                                t.max[k] += sign * d[k];
                            }
                            total[k] += sign * d[k];
                            if (v[k] * sign < 0f)
                            {
                                v[k] = 0f;
                            }
                            moved = true;
                        }
                    }
                    if (!moved)
                    {
                        break;
                    }
                }
                rb.velocity = new Vector3(v[0], v[1], v[2]);
                if (total[0] != 0f || total[1] != 0f || total[2] != 0f)
                {
                    rb.transform.position += new Vector3(total[0], total[1], total[2]);
                }
            }
        }

        static void Report(List<Shape> shapes)
        {
            var movers = shapes.FindAll(s => s.rb != null);
            var current = new Dictionary<(int, int, bool), Pair>();
            var events = new List<(Pair, string)>();
            for (int i = 0; i < movers.Count; i++)
            {
                foreach (Shape o in shapes)
                {
                    if (o.rb == null || movers.IndexOf(o) > i)
                    {
                        Test(movers[i], o, current, events);
                    }
                }
            }
            var exits = new List<(Pair, string)>();
            foreach (KeyValuePair<(int, int, bool), Pair> old in pairs)
            {
                if (!current.ContainsKey(old.Key))
                {
                    exits.Add((old.Value, "Exit"));
                }
            }
            pairs = current;
            exits.AddRange(events);
            foreach ((Pair p, string phase) in exits)
            {
                string name = (p.trigger ? "OnTrigger" : "OnCollision") + phase;
                Send(p.a, name, p.trigger ? p.b.c : phase == "Exit" ? Exited(p.toA) : p.toA);
                Send(p.b, name, p.trigger ? p.a.c : phase == "Exit" ? Exited(p.toB) : p.toB);
            }
        }

        static void Test(Shape a, Shape b, Dictionary<(int, int, bool), Pair> current, List<(Pair, string)> events)
        {
            if (a.rb == b.rb)
            {
                return;
            }
            bool trigger = a.trigger || b.trigger;
            if (!trigger && !a.dynamic && !b.dynamic)
            {
                return;
            }
            int k = 0, loose = 0;
            float[] g = new float[3];
            for (int i = 0; i < 3; i++)
            {
                g[i] = Mathf.Max(a.min[i] - b.max[i], b.min[i] - a.max[i]);
                if (g[i] > (trigger ? -Eps : Skin))
                {
                    return;
                }
                loose += g[i] > -Eps ? 1 : 0;
                k = g[i] > g[k] ? i : k;
            }
            if (loose > 1)
            {
                return;
            }
            if (a.c.GetInstanceID() > b.c.GetInstanceID())
            {
                (a, b) = (b, a);
            }
            var key = (a.c.GetInstanceID(), b.c.GetInstanceID(), trigger);
            bool enter = !pairs.TryGetValue(key, out Pair p);
            p = p ?? new Pair { trigger = trigger };
            p.a = a;
            p.b = b;
            if (!trigger)
            {
                // One contact is reported, at the centre of the boxes' overlap, with its normal
                // along the axis of least penetration; Unity can report several contact points
                // taken from the real shapes.
                float[] pt = new float[3];
                for (int i = 0; i < 3; i++)
                {
                    pt[i] = (Mathf.Max(a.min[i], b.min[i]) + Mathf.Min(a.max[i], b.max[i])) * 0.5f;
                }
                Vector3 point = new Vector3(pt[0], pt[1], pt[2]);
                float sign = a.min[k] + a.max[k] < b.min[k] + b.max[k] ? -1f : 1f;
                p.toA = Describe(b, a, point, Axis(k, sign));
                p.toB = Describe(a, b, point, Axis(k, -sign));
            }
            current[key] = p;
            events.Add((p, enter ? "Enter" : "Stay"));
        }

        static Collision Describe(Shape other, Shape self, Vector3 point, Vector3 normal)
        {
            Transform t = other.rb != null ? other.rb.transform : other.c.transform;
            return new Collision
            {
                collider = other.c,
                rigidbody = other.rb,
                transform = t,
                gameObject = t.gameObject,
                relativeVelocity = other.vel - self.vel,
                contacts = new[] { new ContactPoint { point = point, normal = normal } }
            };
        }

        static Collision Exited(Collision c)
        {
            return new Collision { collider = c.collider, rigidbody = c.rigidbody, transform = c.transform, gameObject = c.gameObject, relativeVelocity = c.relativeVelocity, contacts = new ContactPoint[0] };
        }

        static void Send(Shape s, string name, object arg)
        {
            if (s.go != null)
            {
                s.go.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            }
            if (s.bodyGo != null)
            {
                s.bodyGo.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Unlike Unity's Raycast, no overload here takes a layerMask, so the fixed layer 2
        /// exclusion is the only layer filter.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            if (dir.sqrMagnitude == 0f)
            {
                return false;
            }
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                // Unity's default raycast mask leaves out layer 2, "Ignore Raycast".
                if (!c.enabled || (c.isTrigger && !triggers) || c.gameObject.layer == 2)
                {
                    continue;
                }
                c.WorldBox(out Vector3 mn, out Vector3 mx);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float o = Get(origin, i), di = Get(dir, i);
                    if (di == 0f)
                    {
                        far = o < Get(mn, i) || o > Get(mx, i) ? float.NegativeInfinity : far;
                        continue;
                    }
                    float t1 = (Get(mn, i) - o) / di, t2 = (Get(mx, i) - o) / di;
                    if (Mathf.Min(t1, t2) > near)
                    {
                        near = Mathf.Min(t1, t2);
                        axis = i;
                    }
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (axis < 0 || near > far || near < 0f || near > maxDistance)
                {
                    continue;
                }
                maxDistance = near;
                found = true;
                hitInfo = new RaycastHit { point = origin + dir * near, normal = Axis(axis, Get(dir, axis) > 0f ? -1f : 1f), distance = near, collider = c };
            }
            return found;
        }

        static float Get(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        static Vector3 Axis(int i, float value)
        {
            return new Vector3(i == 0 ? value : 0f, i == 1 ? value : 0f, i == 2 ? value : 0f);
        }
    }
}
