// Stand-in for Unity's Component/Behaviour/MonoBehaviour and the engine messages (Awake, OnEnable, Start, ...) sent by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public Component() { go = GameObject.constructing; }

        public GameObject gameObject => go;

        public Transform transform => go?.transform;

        // A component's name is its object's name.
        public override string name
        {
            get { return go != null ? go.name : base.name; }
            set
            {
                if (go != null) go.name = value;
                else base.name = value;
            }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public bool CompareTag(string tag) { return go != null && go.CompareTag(tag); }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public Component GetComponent(Type type) { return go.GetComponent(type); }

        public T[] GetComponents<T>() { return go.GetComponents<T>(); }

        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }

        // Calls the method on every MonoBehaviour of the object (RequireReceiver: logs when none has it).
        public void SendMessage(string methodName)
        {
            bool received = false;
            if (go.activeInHierarchy)
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                    received |= Messages.Call(mb, methodName);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Per-frame tick of built-in components (Animator, ParticleSystem, ...), after Update.
        internal virtual void EngineUpdate() { }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                Lifecycle.Sync(this);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started, startQueued;

        public MonoBehaviour() { }
    }

    // Awake/OnEnable/OnDisable bookkeeping; suppressed while a scene is being built.
    static class Lifecycle
    {
        internal static int building;
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();

        internal static void Sync(Component c)
        {
            // Unity resets a deactivated Animator: shown again, it starts with no state and calls no exit for the old one.
            if (c is Animator animator && building == 0 && c.go != null && !c.go.activeInHierarchy)
                animator.Rewind();
            if (building > 0 || !(c is MonoBehaviour mb) || mb.destroyed || mb.go == null)
                return;
            if (!mb.go.activeInHierarchy)
            {
                // Deactivating the object ends its coroutines (disabling the behaviour alone does not).
                Coroutines.StopAll(mb);
                if (mb.live)
                {
                    mb.live = false;
                    Messages.Call(mb, "OnDisable");
                }
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake");
                if (mb.destroyed || !mb.go.activeInHierarchy)
                    return;
            }
            if (mb.enabledFlag && !mb.live)
            {
                mb.live = true;
                if (!mb.started && !mb.startQueued)
                {
                    mb.startQueued = true;
                    pendingStart.Add(mb);
                }
                Messages.Call(mb, "OnEnable");
            }
            else if (!mb.enabledFlag && mb.live)
            {
                mb.live = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (building > 0 || go.destroyed)
                return;
            foreach (Component c in go.components.ToArray())
                Sync(c);
            foreach (Transform child in go.transform.children.ToArray())
                SyncTree(child.gameObject);
        }

        // After a scene build: every root in creation order, parents first.
        internal static void SyncAll()
        {
            foreach (GameObject go in EngineLoop.objects.ToArray())
                if (!go.destroyed && go.transform.parent == null)
                    SyncTree(go);
        }

        internal static void RunStarts()
        {
            // At most 100 passes run, and starts queued during the last pass stay in pendingStart
            // for the next call, while Unity puts no such limit on Start calls.
            for (int round = 0; round < 100 && pendingStart.Count > 0; round++)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.live)
                        continue;
                    mb.started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        // Immediate destruction: OnDisable, coroutines ended, OnDestroy, then the object counts as null.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        Disable(c);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken)
                            Messages.Call(mb, "OnDestroy");
                go.transform.SetParentRaw(null);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                        c.destroyed = true;
                }
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                Disable(c);
                if (c is MonoBehaviour mb && mb.awoken)
                    Messages.Call(mb, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, tree);
        }

        static void Disable(Component c)
        {
            if (!(c is MonoBehaviour mb))
                return;
            Coroutines.StopAll(mb);
            if (mb.live)
            {
                mb.live = false;
                Messages.Call(mb, "OnDisable");
            }
        }
    }

    // Engine messages by name via reflection, private ones and those of base classes included.
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (cache.TryGetValue((type, name, argCount), out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
            cache[(type, name, argCount)] = found;
            return found;
        }

        // Returns whether the target has the method. Exceptions are logged, never passed on.
        // A message declared without its parameter (OnTriggerEnter2D()) is called without it, as Unity does.
        internal static bool Call(Object target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null && args.Length > 0)
            {
                m = Find(target.GetType(), name, 0);
                args = Array.Empty<object>();
            }
            if (m == null)
                return false;
            try
            {
                object result = m.Invoke(target, args);
                // Start may be a coroutine.
                if (result is IEnumerator routine && target is MonoBehaviour mb && name == "Start")
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }
}
