// Stand-in for Unity's 2D physics (Rigidbody2D, Collider2D/BoxCollider2D, PhysicsMaterial2D, Physics2D, Collision2D,
// ContactPoint2D, RaycastHit2D, LayerMask, SortingLayer): plain axis-aligned box physics, not a physics engine —
// gravity and velocity integration, separation of dynamic bodies from solid colliders along the shallow axis,
// collision/trigger enter/stay/exit messages with contact points, and raycasts against boxes on a layer mask.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Carries no friction or bounciness, and nothing in this stub reads sharedMaterial. Unity's
    /// PhysicsMaterial2D has friction and bounciness values that shape contacts.
    /// </summary>
    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
    }

    /// <summary>
    /// Has no mass, drag or body type. Two dynamic bodies that meet are pushed apart by equal
    /// halves, unlike Unity, where their masses decide how far each one moves.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public float gravityScale = 1f;
        public bool isKinematic;

        // Motion is runtime state: a copy made by Instantiate starts at rest, like Unity's.
        [NonSerialized] public float angularVelocity;
        [NonSerialized] Vector2 velocityField;
        // The body keeps its own position, synced with the transform the way Unity does with auto-sync on: a moved
        // transform wins; a position set on the body reaches the transform at the next simulation step.
        [NonSerialized] Vector2 bodyPosition;
        [NonSerialized] Vector3 syncedTransformPosition;
        [NonSerialized] bool synced;
        [NonSerialized] bool hasMoveTarget;
        [NonSerialized] Vector2 moveTarget;

        public Vector2 velocity { get { return velocityField; } set { velocityField = value; } }

        public Vector2 position
        {
            get { SyncFromTransform(); return bodyPosition; }
            set { SyncFromTransform(); bodyPosition = value; }
        }

        public void MovePosition(Vector2 target)
        {
            hasMoveTarget = true;
            moveTarget = target;
        }

        internal bool IsDynamic { get { return !isKinematic; } }

        internal void SyncFromTransform()
        {
            var t = transform;
            if (t == null) return;
            var p = t.position;
            if (!synced || p != syncedTransformPosition)
            {
                bodyPosition = new Vector2(p.x, p.y);
                syncedTransformPosition = p;
                synced = true;
            }
        }

        internal void WriteToTransform()
        {
            var t = transform;
            var p = t.position;
            if (p.x != bodyPosition.x || p.y != bodyPosition.y)
                t.position = new Vector3(bodyPosition.x, bodyPosition.y, p.z);
            syncedTransformPosition = t.position;
            synced = true;
        }

        // Moves the body by dt (position is left in bodyPosition; WriteToTransform publishes it).
        internal Vector2 Integrate(float dt, Vector2 gravity, bool applyMoveTarget)
        {
            var before = bodyPosition;
            if (applyMoveTarget && hasMoveTarget)
            {
                hasMoveTarget = false;
                bodyPosition = moveTarget;
                return bodyPosition - before;
            }
            if (!isKinematic)
                velocityField += gravity * (gravityScale * dt);
            bodyPosition += velocityField * dt;
            return bodyPosition - before;
        }

        /// <summary>
        /// Spin here only turns the transform, and no contact ever changes angularVelocity. Unity's
        /// solver adds and removes angular velocity at contacts.
        /// </summary>
        internal void Rotate(float dt)
        {
            if (angularVelocity != 0f)
                transform.Rotate(new Vector3(0f, 0f, angularVelocity * dt));
        }

        internal void Shift(Vector2 delta)
        {
            bodyPosition += delta;
            WriteToTransform();
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        // Box size in local units before scale; a plain Collider2D has no extent.
        internal virtual Vector2 LocalSize { get { return Vector2.zero; } }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World AABB of the (possibly rotated and scaled) box.
        public Bounds bounds
        {
            get
            {
                var t = transform;
                var half = LocalSize * 0.5f;
                var pos = t.position;
                var rot = t.rotation;
                var scale = t.lossyScale;
                float minX = float.PositiveInfinity, minY = float.PositiveInfinity;
                float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;
                for (int i = 0; i < 4; i++)
                {
                    var local = new Vector3(offset.x + ((i & 1) == 0 ? -half.x : half.x), offset.y + ((i & 2) == 0 ? -half.y : half.y), 0f);
                    var w = pos + rot * Vector3.Scale(scale, local);
                    if (w.x < minX) minX = w.x;
                    if (w.x > maxX) maxX = w.x;
                    if (w.y < minY) minY = w.y;
                    if (w.y > maxY) maxY = w.y;
                }
                var b = new Bounds();
                b.SetMinMax(new Vector3(minX, minY, pos.z), new Vector3(maxX, maxY, pos.z));
                return b;
            }
        }

        internal bool IsLive
        {
            get { return !destroyed && enabledField && go != null && go.activeInHierarchy; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 LocalSize { get { return size; } }
    }

    /// <summary>
    /// Holds only a point, and each collision gets a single one at the centre of the overlap.
    /// Unity's contact points also carry a normal, separation, impulses and both colliders.
    /// </summary>
    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    /// <summary>
    /// Lacks relativeVelocity, otherCollider and contactCount, which Unity's Collision2D has.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public ContactPoint2D[] contacts = new ContactPoint2D[0];

        // Like Unity: the object of the other side's rigidbody when it has one, else of its collider.
        public GameObject gameObject
        {
            get
            {
                if (rigidbody != null) return rigidbody.gameObject;
                return collider != null ? collider.gameObject : null;
            }
        }
    }

    /// <summary>
    /// Carries no normal, distance or fraction, which Unity's RaycastHit2D has.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;

        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct LayerMask
    {
        int mask;

        public static implicit operator int(LayerMask m) { return m.mask; }

        public static implicit operator LayerMask(int intVal) { var m = new LayerMask(); m.mask = intVal; return m; }

        // Names first met get their own layer from 8 up (Unity's user layers), in order of first use.
        static Dictionary<string, int> userLayers = new Dictionary<string, int>();
        static int nextUserLayer = 8;

        static int BuiltInLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }

        /// <summary>
        /// Any name that is not one of the listed built-in layers gets a new layer from 8 upward on
        /// first use. Unity instead returns -1 for a name not set up in the project's layers.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int builtIn = BuiltInLayer(layerName);
            if (builtIn >= 0) return builtIn;
            int layer;
            if (userLayers.TryGetValue(layerName, out layer)) return layer;
            if (nextUserLayer > 31) return -1;
            layer = nextUserLayer++;
            userLayers[layerName] = layer;
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            if (layerNames == null) return m;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) m |= 1 << layer;
            }
            return m;
        }
    }

    public struct SortingLayer
    {
        // A stable id per name: "Default" is 0, any other name a hash of its characters (same in every run).
        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name) || name == "Default") return 0;
            uint h = 2166136261;
            foreach (char c in name)
            {
                h ^= c;
                h *= 16777619;
            }
            int id = (int)(h & 0x7fffffff);
            return id == 0 ? 1 : id;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static Vector2 gravityValue = new Vector2(0f, -9.81f);

        public static Vector2 gravity { get { return gravityValue; } set { gravityValue = value; } }

        // Two boxes this close on one axis (with real overlap on the other) are touching.
        const float ContactEpsilon = 0.01f;
        // Overlaps smaller than this are not pushed apart.
        const float PenetrationSlop = 1e-5f;
        // A ray must run at least this far inside a box to hit it (grazing an edge is no hit).
        const float RayInsideEpsilon = 1e-4f;
        // Largest move of a body in one sub-step, so fast bodies don't pass through thin boxes.
        const float MaxSubStepMove = 0.25f;
        const int MaxSubSteps = 32;

        static Dictionary<PairKey, PairInfo> touching = new Dictionary<PairKey, PairInfo>();
        // A body's velocity before a contact stopped it this step: what OnCollisionEnter2D sees, as Unity's contacts
        // begin while the bodies still close in.
        static Dictionary<Rigidbody2D, Vector2> impacts = new Dictionary<Rigidbody2D, Vector2>();

        struct PairKey : IEquatable<PairKey>
        {
            public Collider2D a, b;

            public PairKey(Collider2D a, Collider2D b) { this.a = a; this.b = b; }

            public bool Equals(PairKey o)
            {
                return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
            }

            public override bool Equals(object obj) { return obj is PairKey k && Equals(k); }

            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }

        class PairInfo
        {
            public Collider2D a, b;
            public Rigidbody2D rbA, rbB;
            public bool trigger;
            public Vector2 point, normalForA;
            public int order;
        }

        class BodyState
        {
            public Rigidbody2D body;
            public Vector2 stepMove;
            public List<Collider2D> colliders = new List<Collider2D>();
        }

        // Called by the engine every fixed step after FixedUpdate.
        public static void Simulate(float dt)
        {
            if (dt <= 0f) return;
            impacts.Clear();

            var colliders = new List<Collider2D>();
            foreach (var c in Engine.AllObjects<Collider2D>())
                if (c.IsLive) colliders.Add(c);

            var attached = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (var c in colliders) attached[c] = c.attachedRigidbody;

            var bodies = new List<BodyState>();
            var stateOf = new Dictionary<Rigidbody2D, BodyState>();
            foreach (var rb in Engine.AllObjects<Rigidbody2D>())
            {
                if (rb.destroyed || rb.gameObject == null || !rb.gameObject.activeInHierarchy) continue;
                rb.SyncFromTransform();
                var s = new BodyState { body = rb };
                bodies.Add(s);
                stateOf[rb] = s;
            }
            foreach (var c in colliders)
            {
                var rb = attached[c];
                BodyState s;
                if (rb != null && !c.isTrigger && stateOf.TryGetValue(rb, out s)) s.colliders.Add(c);
            }

            // Sub-steps so that no body moves more than MaxSubStepMove at a time.
            float maxMove = 0f;
            var g = gravityValue;
            foreach (var s in bodies)
            {
                var v = s.body.velocity;
                if (!s.body.isKinematic) v += g * (s.body.gravityScale * dt);
                maxMove = Mathf.Max(maxMove, v.magnitude * dt);
            }
            int subSteps = Mathf.Clamp(Mathf.CeilToInt(maxMove / MaxSubStepMove), 1, MaxSubSteps);
            float h = dt / subSteps;

            for (int step = 0; step < subSteps; step++)
            {
                foreach (var s in bodies)
                {
                    s.stepMove = s.body.Integrate(h, g, step == 0);
                    s.body.WriteToTransform();
                }
                foreach (var s in bodies)
                    if (s.body.IsDynamic && s.colliders.Count > 0)
                        Separate(s, colliders, attached, stateOf);
            }
            foreach (var s in bodies) s.body.Rotate(dt);

            SendContactMessages(colliders, attached);
        }

        static bool IsSolidFor(Collider2D other, Rigidbody2D body, Dictionary<Collider2D, Rigidbody2D> attached)
        {
            return !other.isTrigger && !ReferenceEquals(attached[other], body) && other.IsLive;
        }

        static void Overlap(Bounds a, Bounds b, out float ox, out float oy)
        {
            ox = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
            oy = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
        }

        /// <summary>
        /// Boxes are pushed apart by their world AABBs, so a rotated box collides as its
        /// axis-aligned bounding rectangle. Unity collides the oriented box itself.
        /// </summary>
        static void Separate(BodyState s, List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> attached, Dictionary<Rigidbody2D, BodyState> stateOf)
        {
            for (int iteration = 0; iteration < 4; iteration++)
            {
                // Deepest (largest overlap area) first, so a box resting across two flush boxes is lifted by the one
                // it mostly stands on instead of snagging on the seam.
                var overlaps = new List<KeyValuePair<float, KeyValuePair<Collider2D, Collider2D>>>();
                foreach (var mine in s.colliders)
                {
                    if (!mine.IsLive) continue;
                    var a = mine.bounds;
                    foreach (var other in colliders)
                    {
                        if (!IsSolidFor(other, s.body, attached)) continue;
                        float ox, oy;
                        Overlap(a, other.bounds, out ox, out oy);
                        if (ox > PenetrationSlop && oy > PenetrationSlop)
                            overlaps.Add(new KeyValuePair<float, KeyValuePair<Collider2D, Collider2D>>(ox * oy, new KeyValuePair<Collider2D, Collider2D>(mine, other)));
                    }
                }
                if (overlaps.Count == 0) return;
                overlaps.Sort((p, q) => q.Key.CompareTo(p.Key));
                foreach (var o in overlaps)
                    Resolve(s, o.Value.Key, o.Value.Value, attached, stateOf);
            }
        }

        static void Resolve(BodyState s, Collider2D mine, Collider2D other, Dictionary<Collider2D, Rigidbody2D> attached, Dictionary<Rigidbody2D, BodyState> stateOf)
        {
            var a = mine.bounds;
            var b = other.bounds;
            float ox, oy;
            Overlap(a, b, out ox, out oy);
            if (ox <= PenetrationSlop || oy <= PenetrationSlop) return;

            Rigidbody2D otherBody = attached[other];
            BodyState otherState = null;
            if (otherBody != null) stateOf.TryGetValue(otherBody, out otherState);
            Vector2 otherMove = otherState != null ? otherState.stepMove : Vector2.zero;

            // Where this box was, relative to the other, before this sub-step's move decides the axis when it can.
            var rel = s.stepMove - otherMove;
            float pMinX = a.min.x - rel.x, pMaxX = a.max.x - rel.x, pMinY = a.min.y - rel.y, pMaxY = a.max.y - rel.y;
            const float tol = 1e-4f;
            bool wasLeft = pMaxX <= b.min.x + tol, wasRight = pMinX >= b.max.x - tol;
            bool wasBelow = pMaxY <= b.min.y + tol, wasAbove = pMinY >= b.max.y - tol;
            bool xSep = wasLeft || wasRight, ySep = wasBelow || wasAbove;

            bool alongY;
            if (ySep && !xSep) alongY = true;
            else if (xSep && !ySep) alongY = false;
            else alongY = oy <= ox;

            Vector2 normal;
            float depth;
            if (alongY)
            {
                bool up = ySep ? wasAbove : a.center.y >= b.center.y;
                normal = new Vector2(0f, up ? 1f : -1f);
                depth = oy;
            }
            else
            {
                bool right = xSep ? wasRight : a.center.x >= b.center.x;
                normal = new Vector2(right ? 1f : -1f, 0f);
                depth = ox;
            }

            bool otherDynamic = otherBody != null && otherBody.IsDynamic && otherState != null;
            if (otherDynamic)
            {
                s.body.Shift(normal * (depth * 0.5f));
                otherBody.Shift(normal * (-depth * 0.5f));
                StopInto(s.body, normal, 0f);
                StopInto(otherBody, -normal, 0f);
            }
            else
            {
                s.body.Shift(normal * depth);
                float otherSpeed = otherBody != null && otherState != null ? Vector2.Dot(otherBody.velocity, normal) : 0f;
                StopInto(s.body, normal, otherSpeed);
            }
        }

        // Removes the part of the body's velocity that runs into the contact (normal points away from the other side).
        static void StopInto(Rigidbody2D body, Vector2 normal, float otherSpeed)
        {
            var v = body.velocity;
            float vn = Vector2.Dot(v, normal);
            if (vn < otherSpeed)
            {
                if (!impacts.ContainsKey(body)) impacts[body] = v;
                body.velocity = v + normal * (otherSpeed - vn);
            }
        }

        static bool CanCollide(Rigidbody2D ra, Rigidbody2D rb, bool trigger)
        {
            if (ra != null && ReferenceEquals(ra, rb)) return false;
            if (trigger) return ra != null || rb != null;
            return ra != null && ra.IsDynamic || rb != null && rb.IsDynamic;
        }

        static void SendContactMessages(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> attached)
        {
            int n = colliders.Count;
            var boxes = new Bounds[n];
            var index = new int[n];
            for (int i = 0; i < n; i++)
            {
                boxes[i] = colliders[i].bounds;
                index[i] = i;
            }
            // Sweep along x to find the pairs near each other.
            Array.Sort(index, (p, q) => boxes[p].min.x.CompareTo(boxes[q].min.x));

            var current = new List<PairInfo>();
            for (int ii = 0; ii < n; ii++)
            {
                int i = index[ii];
                float reach = boxes[i].max.x + ContactEpsilon;
                for (int jj = ii + 1; jj < n; jj++)
                {
                    int j = index[jj];
                    if (boxes[j].min.x > reach) break;
                    int first = Math.Min(i, j), second = Math.Max(i, j);
                    var ca = colliders[first];
                    var cb = colliders[second];
                    bool trigger = ca.isTrigger || cb.isTrigger;
                    var ra = attached[ca];
                    var rb = attached[cb];
                    if (!CanCollide(ra, rb, trigger)) continue;

                    var a = boxes[first];
                    var b = boxes[second];
                    float ox, oy;
                    Overlap(a, b, out ox, out oy);
                    bool inContact = trigger
                        ? ox > 0f && oy > 0f
                        : (ox >= -ContactEpsilon && oy > ContactEpsilon) || (oy >= -ContactEpsilon && ox > ContactEpsilon);
                    if (!inContact) continue;

                    var info = new PairInfo { a = ca, b = cb, rbA = ra, rbB = rb, trigger = trigger, order = first * n + second };
                    float cx = (Mathf.Max(a.min.x, b.min.x) + Mathf.Min(a.max.x, b.max.x)) * 0.5f;
                    float cy = (Mathf.Max(a.min.y, b.min.y) + Mathf.Min(a.max.y, b.max.y)) * 0.5f;
                    info.point = new Vector2(cx, cy);
                    if (oy <= ox)
                        info.normalForA = new Vector2(0f, a.center.y >= b.center.y ? 1f : -1f);
                    else
                        info.normalForA = new Vector2(a.center.x >= b.center.x ? 1f : -1f, 0f);
                    current.Add(info);
                }
            }
            current.Sort((p, q) => p.order.CompareTo(q.order));

            var previous = touching;
            var next = new Dictionary<PairKey, PairInfo>();
            var currentKeys = new HashSet<PairKey>();
            foreach (var info in current) currentKeys.Add(new PairKey(info.a, info.b));
            touching = next;

            // Pairs that stopped touching (or whose collider went away) end first.
            var ended = new List<PairInfo>();
            foreach (var pair in previous)
                if (!currentKeys.Contains(pair.Key)) ended.Add(pair.Value);
            ended.Sort((p, q) => p.order.CompareTo(q.order));
            foreach (var info in ended) SendExit(info);

            foreach (var info in current)
            {
                var key = new PairKey(info.a, info.b);
                PairInfo before;
                bool was = previous.TryGetValue(key, out before);
                // A message earlier in this step may have turned one side off.
                if (!info.a.IsLive || !info.b.IsLive)
                {
                    if (was) SendExit(before);
                    continue;
                }
                next[key] = info;
                if (info.trigger)
                {
                    if (!was || !before.trigger)
                    {
                        SendToSides(info, "OnTriggerEnter2D", info.b, info.a);
                    }
                }
                else if (was)
                {
                    SendCollision(info, "OnCollisionStay2D", true);
                }
                else
                {
                    var restoredA = RestoreImpact(info.rbA, info.normalForA);
                    var restoredB = RestoreImpact(info.rbB, -info.normalForA);
                    SendCollision(info, "OnCollisionEnter2D", true);
                    StopAgain(info.rbA, restoredA, info.normalForA);
                    StopAgain(info.rbB, restoredB, -info.normalForA);
                }
            }
        }

        static Vector2? RestoreImpact(Rigidbody2D body, Vector2 normal)
        {
            Vector2 before;
            if (ReferenceEquals(body, null) || !impacts.TryGetValue(body, out before)) return null;
            float into = Vector2.Dot(before, normal);
            if (into >= 0f) return null;
            var v = body.velocity;
            body.velocity = v + normal * (into - Vector2.Dot(v, normal));
            return body.velocity;
        }

        // Unless a script set the velocity meanwhile, the contact stops it again.
        static void StopAgain(Rigidbody2D body, Vector2? restored, Vector2 normal)
        {
            if (restored == null || body.velocity != restored.Value) return;
            body.velocity = restored.Value - normal * Vector2.Dot(restored.Value, normal);
        }

        static void SendExit(PairInfo info)
        {
            if (info.trigger)
                SendToSides(info, "OnTriggerExit2D", info.b, info.a);
            else
                SendCollision(info, "OnCollisionExit2D", false);
        }

        static void SendToSides(PairInfo info, string method, object argForA, object argForB)
        {
            foreach (var target in Targets(info.a, info.rbA)) Send(target, method, argForA);
            foreach (var target in Targets(info.b, info.rbB)) Send(target, method, argForB);
        }

        static void SendCollision(PairInfo info, string method, bool withContacts)
        {
            var forA = new Collision2D { collider = info.b, rigidbody = info.rbB };
            var forB = new Collision2D { collider = info.a, rigidbody = info.rbA };
            if (withContacts)
            {
                forA.contacts = new[] { new ContactPoint2D { point = info.point } };
                forB.contacts = new[] { new ContactPoint2D { point = info.point } };
            }
            SendToSides(info, method, forA, forB);
        }

        static List<GameObject> Targets(Collider2D c, Rigidbody2D rb)
        {
            var list = new List<GameObject>();
            if (!ReferenceEquals(c, null) && !c.destroyed && c.gameObject != null) list.Add(c.gameObject);
            if (!ReferenceEquals(rb, null) && !rb.destroyed && rb.gameObject != null && !list.Contains(rb.gameObject)) list.Add(rb.gameObject);
            return list;
        }

        static void Send(GameObject target, string method, object arg)
        {
            if (target == null || !target.activeInHierarchy) return;
            Engine.SendMessage(target, method, arg);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var best = new RaycastHit2D();
            float len = direction.magnitude;
            if (len < 1e-9f || distance < 0f) return best;
            var d = direction / len;
            float bestDistance = float.PositiveInfinity;

            foreach (var c in Engine.AllObjects<Collider2D>())
            {
                if (!c.IsLive) continue;
                int layer = c.gameObject.layer;
                if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0) continue;
                var b = c.bounds;
                float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
                bool miss = false;
                for (int axis = 0; axis < 2 && !miss; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y;
                    float dir = axis == 0 ? d.x : d.y;
                    float lo = axis == 0 ? b.min.x : b.min.y;
                    float hi = axis == 0 ? b.max.x : b.max.y;
                    if (Mathf.Abs(dir) < 1e-9f)
                    {
                        if (o <= lo + RayInsideEpsilon || o >= hi - RayInsideEpsilon) miss = true;
                        continue;
                    }
                    float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                    float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                    if (near > tEnter)
                    {
                        tEnter = near;
                    }
                    if (far < tExit) tExit = far;
                }
                if (miss || tExit - Mathf.Max(tEnter, 0f) <= RayInsideEpsilon) continue;
                float hitDistance = Mathf.Max(tEnter, 0f);
                if (hitDistance > distance) continue;
                if (hitDistance < bestDistance)
                {
                    bestDistance = hitDistance;
                    best.collider = c;
                    best.point = origin + d * hitDistance;
                }
            }
            return best;
        }
    }
}
