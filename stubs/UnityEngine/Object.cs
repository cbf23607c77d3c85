// Stand-in for Unity's Object base (identity, destroyed-equals-null, Instantiate/Destroy/Find) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = Interlocked.Increment(ref lastId);
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original); }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }

        // Deferred to the end of the frame.
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                EngineLoop.QueueDestroy(obj);
        }

        // Marks the root of the object's hierarchy to survive scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for GameObjects and components.");
                return;
            }
            // Unity applies DontDestroyOnLoad only to root objects and warns for a child. This
            // stub instead marks the root of the target's hierarchy, so calling it on a child
            // keeps its whole tree alive.
            go.transform.Root.gameObject.dontDestroy = true;
        }

        // Active objects only; the first in creation order.
        public static Object FindObjectOfType(Type type)
        {
            // Unity makes no promise about which match comes first, so code that relies on
            // creation order here may get a different object in Unity.
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in EngineLoop.objects)
                    if (go.activeInHierarchy)
                        return go;
                return null;
            }
            foreach (Component c in EngineLoop.components)
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
                    return c;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            if (typeof(T) == typeof(GameObject))
            {
                foreach (GameObject go in EngineLoop.objects)
                    if (go.activeInHierarchy)
                        found.Add(go as T);
            }
            else
            {
                foreach (Component c in EngineLoop.components)
                    if (!c.destroyed && c is T t && c.gameObject.activeInHierarchy)
                        found.Add(t);
            }
            return found.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return Create(type, true); }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Create(typeof(T), true); }

        // Awake and OnEnable run at creation (an asset loader runs them itself after filling the fields).
        internal static ScriptableObject Create(Type type, bool messages)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created: not a concrete ScriptableObject type.");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            if (messages)
                so.SendCreated();
            return so;
        }

        internal void SendCreated()
        {
            Messages.Call(this, "Awake");
            Messages.Call(this, "OnEnable");
        }
    }

    // Instantiate: deep copy of a GameObject tree, references inside the tree pointing at the copies.
    static class Cloner
    {
        static readonly object Keep = new object();

        internal static Object Instantiate(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return CloneTree(go, null);
            if (original is Component c)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CloneTree(c.gameObject, map);
                return (Object)map[c];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, typeof(Object), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            map ??= new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Lifecycle.building++;
            try
            {
                root = CloneStructure(source, null, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, pair.Value, StopType(c), map);
                root.name = source.name + "(Clone)";
                root.transform.localPosition = source.transform.position;
                root.transform.localRotation = source.transform.rotation;
            }
            finally
            {
                Lifecycle.building--;
            }
            Lifecycle.SyncTree(root);
            return root;
        }

        static GameObject CloneStructure(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false);
            map[source] = go;
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActive(source.activeSelf);
            if (source.transform is RectTransform)
                go.UpgradeToRect();
            go.transform.CopyPose(source.transform);
            map[source.transform] = go.transform;
            if (parent != null)
                go.transform.SetParent(parent, false);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = go.AddRaw(c.GetType());
                if (copy == null)
                    continue;
                map[c] = copy;
                if (c is Behaviour b)
                    ((Behaviour)copy).enabledFlag = b.enabledFlag;
            }
            foreach (Transform child in source.transform.children)
                CloneStructure(child.gameObject, go.transform, map);
            return go;
        }

        // Fields below these engine bases are engine bookkeeping, not component data.
        static Type StopType(Component c)
        {
            if (c is MonoBehaviour) return typeof(MonoBehaviour);
            if (c is Behaviour) return typeof(Behaviour);
            return typeof(Component);
        }

        static void CopyFields(object source, object target, Type stop, Dictionary<object, object> map)
        {
            // Every instance field not marked NonSerialized is copied, including private fields
            // without SerializeField, whereas a Unity clone carries over only public fields and
            // SerializeField fields.
            for (Type t = source.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    object value = Copy(f.GetValue(source), map);
                    if (value != Keep)
                        f.SetValue(target, value);
                }
        }

        // Unity copies serialized data only: a dictionary, delegate or other unserializable class
        // keeps the value the clone's own constructor gave it (Keep).
        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out object clone) ? clone : o;
            Type t = value.GetType();
            if (t.IsValueType || value is string)
                return value;
            if (map.TryGetValue(value, out object done))
                return done;
            if (value is Array array && array.Rank == 1 && Copyable(t.GetElementType()))
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    object item = Copy(array.GetValue(i), map);
                    copy.SetValue(item == Keep ? null : item, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Copyable(t.GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    object c = Copy(item, map);
                    copy.Add(c == Keep ? null : c);
                }
                return copy;
            }
            // Here the map makes a serializable class object reached from two fields get copied
            // once and shared, and a null field stays null. Unity's serializer gives each field
            // its own copy and fills a null field of such a class with a new instance.
            if (IsPlainSerializable(t))
            {
                object copy = New(t);
                map[value] = copy;
                CopyFields(value, copy, typeof(object), map);
                return copy;
            }
            return Keep;
        }

        static bool Copyable(Type element)
        {
            return element.IsValueType || element == typeof(string) || element.IsInterface || element == typeof(object)
                || typeof(Object).IsAssignableFrom(element) || IsPlainSerializable(element);
        }

        internal static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static object New(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
