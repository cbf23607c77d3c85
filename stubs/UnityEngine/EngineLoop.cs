// Stand-in for Unity's player loop: the host steps simulated frames (Start, FixedUpdate+physics, Update, coroutines, destroys).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static double fixedAccumulator;

        internal static double exactTime;

        // Simulated seconds since Reset.
        public static float time => (float)exactTime;

        public static int frameCount { get; private set; }

        // Every live object, active or not (cached prefabs excluded).
        public static IEnumerable<GameObject> AllGameObjects => objects.FindAll(o => !o.destroyed);

        // Thread-safe: runs on the loop thread at the start of the next Step.
        public static void Post(Action action) { posted.Enqueue(action); }

        public static void Step(float dt)
        {
            if (dt <= 0f)
                dt = 1e-4f;
            while (posted.TryDequeue(out Action action))
                Guard(action);
            frameCount++;
            exactTime += dt;
            Time.deltaTime = dt;
            Input.BeginFrame();
            Lifecycle.RunStarts();

            fixedAccumulator += dt;
            // The fixed-step catch-up loop has no limit here, so a single long Step runs as many
            // FixedUpdate and physics steps as dt holds, unlike Unity, which caps the catch-up for
            // one frame through Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.deltaTime = dt;
            }

            Send("Update");
            foreach (Component c in components.ToArray())
                if (!c.destroyed && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabledFlag))
                    Guard(c.EngineUpdate);
            Coroutines.RunFrame();
            Coroutines.RunEndOfFrame();
            ProcessDestroys();
            SceneManager.ProcessPending();
        }

        public static void RunFor(float seconds, float dt = 0.02f)
        {
            int steps = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < steps; i++)
                Step(dt);
        }

        // Steps until cond() holds (checked before the first step too) or maxSeconds have passed.
        public static bool RunUntil(Func<bool> cond, float maxSeconds, float dt = 0.02f)
        {
            for (double elapsed = 0; !cond(); elapsed += dt)
            {
                if (elapsed >= maxSeconds - 1e-6)
                    return false;
                Step(dt);
            }
            return true;
        }

        // Destroys every object (DontDestroyOnLoad ones too) and forgets all pending work; scene builders stay.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null)
                    Guard(() => Lifecycle.DestroyNow(go));
            foreach (GameObject go in objects)
                go.destroyed = true;
            foreach (Component c in components)
                c.destroyed = true;
            objects.Clear();
            components.Clear();
            pendingDestroy.Clear();
            Lifecycle.pendingStart.Clear();
            Coroutines.Clear();
            while (posted.TryDequeue(out _)) { }
            SceneManager.Clear();
            Physics2D.Clear();
            Input.Clear();
            Resources.Clear();
            exactTime = 0;
            fixedAccumulator = 0;
            frameCount = 0;
            Time.deltaTime = 0.02f;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj))
                pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                    Lifecycle.DestroyNow(obj);
            }
            Compact();
        }

        internal static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        // Update/FixedUpdate on every active, enabled behaviour whose Start has run.
        static void Send(string message)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && mb.live && mb.started && !mb.destroyed)
                    Messages.Call(mb, message);
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
