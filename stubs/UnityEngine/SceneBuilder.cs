// Stand-in for the Unity editor's part: builds scene objects and fills their inspector references with child objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneBuilder
    {
        // Nested [Serializable] classes are followed this deep at most.
        const int MaxDepth = 5;

        // New object `name` with component T, its engine-type fields filled (Awake runs after the fill).
        public static T Create<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go;
            T component;
            Lifecycle.building++;
            try
            {
                go = CreateObject(name, parent);
                if (typeof(T) == typeof(RectTransform))
                    component = go.UpgradeToRect() as T;
                else
                    component = typeof(Transform).IsAssignableFrom(typeof(T)) ? go.transform as T : go.AddComponent<T>();
                if (component != null)
                    Fill(component);
            }
            finally
            {
                Lifecycle.building--;
            }
            Lifecycle.SyncTree(go);
            return component;
        }

        // A child of a RectTransform gets a RectTransform too.
        public static GameObject CreateObject(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                if (parent is RectTransform)
                    go.UpgradeToRect();
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        // Every null serialized field of an engine type (GameObject, Transform, Text, Button, ...) gets a child
        // object named after the field; pre-sized arrays/lists one child per element (field0, field1, ...).
        // Fields of game component types are left for the caller.
        public static void Fill(Component c)
        {
            GameObject owner = c.gameObject;
            FillFields(c, () => owner, 0);
        }

        // Runs `build` in scene-building mode: Awake/OnEnable of the new active objects run when it returns.
        public static void Build(Action build)
        {
            Lifecycle.building++;
            try
            {
                build();
            }
            finally
            {
                Lifecycle.building--;
            }
            if (Lifecycle.building == 0)
                Lifecycle.SyncAll();
        }

        static void FillFields(object target, Func<GameObject> parent, int depth)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        continue;
                    Type ft = f.FieldType;
                    object value = f.GetValue(target);
                    if (IsEngineReference(ft))
                    {
                        if (value as Object == null)
                            f.SetValue(target, Make(ft, f.Name, parent()));
                    }
                    else if (Element(ft) is Type element && value is IList list)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (IsEngineReference(element) && list[i] as Object == null)
                                list[i] = Make(element, f.Name + i, parent());
                            else if (Cloner.IsPlainSerializable(element) && depth < MaxDepth)
                            {
                                list[i] ??= Cloner.New(element);
                                FillFields(list[i], Container(parent, f.Name + i), depth + 1);
                            }
                        }
                    }
                    else if (Cloner.IsPlainSerializable(ft) && depth < MaxDepth)
                    {
                        if (value == null)
                        {
                            value = Cloner.New(ft);
                            f.SetValue(target, value);
                        }
                        FillFields(value, Container(parent, f.Name), depth + 1);
                    }
                }
        }

        static Type Element(Type t)
        {
            if (t.IsArray)
                return t.GetElementType();
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        // GameObject or a concrete engine component (Collider2D stands for a BoxCollider2D).
        static bool IsEngineReference(Type t)
        {
            if (t == typeof(GameObject) || t == typeof(Collider2D))
                return true;
            return typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Component).Assembly && !t.IsAbstract
                && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
        }

        static object Make(Type t, string name, GameObject parent)
        {
            GameObject child = CreateObject(name, parent.transform);
            if (t == typeof(GameObject))
                return child;
            if (t == typeof(RectTransform))
                return child.UpgradeToRect();
            if (t == typeof(Transform))
                return child.transform;
            return child.AddComponent(t == typeof(Collider2D) ? typeof(BoxCollider2D) : t);
        }

        // The child holding a nested class's objects, made only when one is needed.
        static Func<GameObject> Container(Func<GameObject> parent, string name)
        {
            GameObject made = null;
            return () => made ??= CreateObject(name, parent().transform);
        }
    }
}
