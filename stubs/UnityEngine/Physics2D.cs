// Stand-in for Unity's 2D physics: axis-aligned box colliders, bodies moved by velocity without gravity, trigger enter events, a layer collision matrix.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal virtual Vector2 LocalSize => Vector2.zero;

        internal bool Live => !destroyed && enabledFlag && go.activeInHierarchy;

        // World box: centre at the transformed offset, size scaled by the lossy scale (rotation ignored).
        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector2 centre = transform.TransformPoint(offset);
            Vector3 scale = transform.lossyScale;
            Vector2 size = LocalSize;
            var half = new Vector2(Math.Abs(size.x * scale.x) / 2f, Math.Abs(size.y * scale.y) / 2f);
            min = centre - half;
            max = centre + half;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 LocalSize => size;
    }

    public sealed class Rigidbody2D : Component
    {
        [NonSerialized] Vector2 force;
        [NonSerialized] Vector2 impulse;

        public Vector2 velocity { get; set; }

        public float mass { get; set; } = 1f;

        // Applied at the next fixed step: Force as force * fixedDeltaTime / mass, Impulse as force / mass.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Force)
                this.force += force;
            else
                impulse += force;
        }

        internal void Simulate(float dt)
        {
            float m = Math.Max(mass, 1e-4f);
            velocity += (force * dt + impulse) / m;
            force = impulse = Vector2.zero;
            Vector2 v = velocity;
            if (v.x != 0f || v.y != 0f)
                transform.position += (Vector3)(v * dt);
        }
    }

    public static class Physics2D
    {
        static HashSet<long> contacts = new HashSet<long>();
        // The layer collision matrix: pairs of layers whose colliders never touch.
        static readonly HashSet<long> ignoredLayers = new HashSet<long>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) ignoredLayers.Add(LayerPair(layer1, layer2)); else ignoredLayers.Remove(LayerPair(layer1, layer2));
        }

        static long LayerPair(int a, int b) { return Math.Min(a, b) * 32L + Math.Max(a, b); }

        // Every enabled collider (triggers included) whose box contains the point.
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            var hits = new List<Collider2D>();
            foreach (Component c in EngineLoop.components)
                if (c is Collider2D col && col.Live)
                {
                    col.Bounds(out Vector2 min, out Vector2 max);
                    if (point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y)
                        hits.Add(col);
                }
            return hits.ToArray();
        }

        // One fixed step: move the bodies, then OnTriggerEnter2D for pairs that started to overlap. A pair counts
        // when one side is a trigger, the two belong to different bodies and at least one has a body.
        internal static void Simulate(float dt)
        {
            Component[] all = EngineLoop.components.ToArray();
            var colliders = new List<Collider2D>();
            foreach (Component c in all)
            {
                if (c is Rigidbody2D body && !body.destroyed && body.go.activeInHierarchy)
                    body.Simulate(dt);
                else if (c is Collider2D col)
                    colliders.Add(col);
            }
            colliders.RemoveAll(col => !col.Live);
            int n = colliders.Count;
            var bodies = new Rigidbody2D[n];
            var mins = new Vector2[n];
            var maxs = new Vector2[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                colliders[i].Bounds(out mins[i], out maxs[i]);
            }
            var now = new HashSet<long>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger || ReferenceEquals(bodies[i], bodies[j])
                        || ignoredLayers.Contains(LayerPair(a.gameObject.layer, b.gameObject.layer)))
                        continue;
                    if (mins[i].x >= maxs[j].x || mins[j].x >= maxs[i].x || mins[i].y >= maxs[j].y || mins[j].y >= maxs[i].y)
                        continue;
                    long key = Key(a, b);
                    now.Add(key);
                    if (!contacts.Contains(key))
                        entered.Add((a, b));
                }
            contacts = now;
            foreach ((Collider2D a, Collider2D b) in entered)
            {
                if (a.Live && b.Live)
                    Trigger(a, b);
                if (a.Live && b.Live)
                    Trigger(b, a);
            }
        }

        static long Key(Collider2D a, Collider2D b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        // Sent to every MonoBehaviour of the collider's object, disabled ones too, as Unity does.
        static void Trigger(Collider2D self, Collider2D other)
        {
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
                Messages.Call(mb, "OnTriggerEnter2D", other);
        }

        internal static void Clear() { contacts.Clear(); }
    }
}
