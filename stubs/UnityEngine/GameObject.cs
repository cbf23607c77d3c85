// Stand-in for Unity's GameObject: components, activation, tags and lookup so the scripts run without the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Set while a component's constructor runs, so Component() can bind to its object.
        [ThreadStatic] internal static GameObject constructing;

        internal readonly List<Component> components = new List<Component>();
        Transform transformComponent;
        bool activeFlag = true;
        string tagName = "Untagged";
        // A template (cached prefab) is outside every scene: never active, never listed.
        internal readonly bool template;
        internal bool dontDestroy;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            if (!template)
                EngineLoop.objects.Add(this);
            transformComponent = (Transform)AddRaw(typeof(Transform));
        }

        public GameObject gameObject => this;

        public Transform transform => transformComponent;

        public bool activeSelf => activeFlag;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || template || !activeFlag)
                    return false;
                Transform parent = transformComponent.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public string tag
        {
            get { return tagName; }
            // Any non-empty string is accepted as a tag here, unlike Unity, which throws a
            // UnityException when the tag is not defined in the project's tag list.
            set { tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) { return tagName == tag; }

        /// <summary>
        /// Any int is stored as the layer here, unlike Unity, which logs an error and rejects a
        /// value outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        // Runs OnEnable/OnDisable (and a first Awake) through the subtree at once.
        public void SetActive(bool value)
        {
            if (activeFlag == value)
                return;
            activeFlag = value;
            Lifecycle.SyncTree(this);
        }

        // Active objects only.
        public static GameObject Find(string name)
        {
            // Only an exact match on the object's own name is found here, unlike Unity, which also
            // accepts a hierarchy path with '/' separators.
            foreach (GameObject go in EngineLoop.objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    found.Add(t);
            return found.ToArray();
        }

        /// <summary>
        /// Components on inactive objects are returned here too, unlike Unity, whose parameterless
        /// GetComponentInParent returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transformComponent; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return default;
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transformComponent.children)
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Awake and OnEnable run before it returns on an active object (not while a scene is built).
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (destroyed)
                return null;
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform))
                    UpgradeToRect();
                return transformComponent;
            }
            // Only the first type a RequireComponent names is added here, unlike Unity, which also
            // adds the second and third types the attribute can name.
            foreach (RequireComponent required in componentType.GetCustomAttributes<RequireComponent>(true))
                if (required.m_Type0 != null && GetComponent(required.m_Type0) == null)
                    AddComponent(required.m_Type0);
            if (IsUI(componentType))
                UpgradeToRect();
            Component c = AddRaw(componentType);
            if (c != null)
                Lifecycle.Sync(c);
            return c;
        }

        // uGUI components live on a RectTransform; Unity swaps the Transform when one is added.
        static bool IsUI(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.UI")
                    return true;
            return false;
        }

        // Creates and attaches the component without any engine message.
        internal Component AddRaw(Type type)
        {
            GameObject previous = constructing;
            constructing = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            finally
            {
                constructing = previous;
            }
            c.go = this;
            components.Add(c);
            if (!template)
                EngineLoop.components.Add(c);
            return c;
        }

        internal RectTransform UpgradeToRect()
        {
            if (transformComponent is RectTransform done)
                return done;
            Transform old = transformComponent;
            var rect = (RectTransform)AddRaw(typeof(RectTransform));
            components.Remove(rect);
            components[components.IndexOf(old)] = rect;
            rect.TakeOver(old);
            old.destroyed = true;
            transformComponent = rect;
            return rect;
        }
    }
}
