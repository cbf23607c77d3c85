// Stand-in for Unity's JsonUtility: Newtonsoft.Json restricted to the fields and rules of Unity's serializer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        });

        public static string ToJson(object obj) { return ToJson(obj, false); }

        /// <summary>
        /// A top-level array, list or primitive is written as Newtonsoft writes it here, unlike
        /// Unity, which does not serialize these and only handles plain objects at the top level.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                serializer.Serialize(writer, obj);
            return text.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        /// <summary>
        /// A type derived from UnityEngine.Object is not refused here and gets a new instance,
        /// unlike Unity, which throws an ArgumentException for such types and expects
        /// FromJsonOverwrite instead.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            object result;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                    result = serializer.Deserialize(reader, type) ?? UnityContractResolver.New(type);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            UnityContractResolver.FillNulls(result, 0);
            return result;
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            // Unity's serializer stops at this nesting depth.
            const int MaxDepth = 10;

            // Public instance fields and [SerializeField] private ones, base class first, in declaration order.
            internal static IEnumerable<FieldInfo> Fields(Type type)
            {
                var chain = new Stack<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    chain.Push(t);
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Supported(f.FieldType))
                            continue;
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            yield return f;
                    }
            }

            static bool Supported(Type t)
            {
                if (t.IsArray)
                    return t.GetArrayRank() == 1 && Element(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    return Element(t.GetGenericArguments()[0]);
                return Leaf(t);
            }

            static bool Element(Type t) { return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Leaf(t); }

            static bool Leaf(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                    return t != typeof(IntPtr) && t != typeof(UIntPtr);
                if (t.IsValueType && t.Namespace == "UnityEngine")
                    return true; // Vector2, Vector3, Color, ...
                return IsSerializableClass(t) || (t.IsValueType && Marked(t));
            }

            static bool Marked(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

            static bool IsSerializableClass(Type t)
            {
                return t.IsClass && !t.IsAbstract && Marked(t) && !typeof(Object).IsAssignableFrom(t)
                    && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
            }

            // Runs the parameterless constructor if there is one, else leaves every field at its default.
            internal static object New(Type type)
            {
                if (type.IsValueType)
                    return Activator.CreateInstance(type);
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
            }

            // Unity never leaves a nested [Serializable] class or a list/array field null after reading.
            internal static void FillNulls(object obj, int depth)
            {
                if (obj == null || depth >= MaxDepth)
                    return;
                if (obj is IList list)
                {
                    foreach (object item in list)
                        if (item != null && !item.GetType().IsValueType && !(item is string))
                            FillNulls(item, depth + 1);
                    return;
                }
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    Type t = f.FieldType;
                    if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                        continue;
                    object value = f.GetValue(obj) ?? Empty(t);
                    if (value == null)
                        continue;
                    FillNulls(value, depth + 1);
                    f.SetValue(obj, value); // also writes back a boxed struct
                }
            }

            static object Empty(Type t)
            {
                if (t.IsArray)
                    return Array.CreateInstance(t.GetElementType(), 0);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    return Activator.CreateInstance(t);
                return IsSerializableClass(t) ? New(t) : null;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => New(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                foreach (FieldInfo f in Fields(type))
                {
                    JsonProperty p = CreateProperty(f, memberSerialization);
                    p.PropertyName = f.Name;
                    p.Readable = true;
                    p.Writable = true;
                    p.Ignored = false;
                    p.ValueProvider = new UnityValueProvider(f, p.ValueProvider);
                    properties.Add(p);
                }
                return properties;
            }

            // Writes what Unity writes for nulls: "" for a string, [] for a list, a default object for a nested class.
            sealed class UnityValueProvider : IValueProvider
            {
                readonly FieldInfo field;
                readonly IValueProvider inner;

                public UnityValueProvider(FieldInfo field, IValueProvider inner)
                {
                    this.field = field;
                    this.inner = inner;
                }

                public object GetValue(object target)
                {
                    object value = inner.GetValue(target);
                    if (value != null)
                        return value;
                    if (field.FieldType == typeof(string))
                        return "";
                    return field.FieldType == field.DeclaringType ? null : Empty(field.FieldType);
                }

                public void SetValue(object target, object value) { inner.SetValue(target, value); }
            }
        }
    }
}
