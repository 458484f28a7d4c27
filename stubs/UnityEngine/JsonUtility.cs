// Stand-in for the Unity engine (UnityEngine): JsonUtility on System.Text.Json, with Unity's rules (public and [SerializeField] fields only).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = MakeOptions();

        static JsonSerializerOptions MakeOptions()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(UnityFields);
            return new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                Converters = { new IntFromAnyNumber() },
            };
        }

        // Unity serializes fields of serializable types only: never properties, indexers or UnityEngine.Object references.
        static void UnityFields(JsonTypeInfo info)
        {
            // Here System.Text.Json handles arrays, lists and other non-object roots in its own
            // way, so ToJson of a list gives a JSON array and FromJson into an array type fills
            // it. Unity's JsonUtility accepts only an object at the top level: ToJson of an array
            // gives {} and FromJson into an array throws.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            var seen = new HashSet<string>();
            for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !seen.Add(f.Name)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serializable(f.FieldType)) continue;
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    // A null field whose type is a [Serializable] class is written as null here.
                    // Unity's serializer keeps no nulls for such classes and writes an object with
                    // default field values instead.
                    p.Get = o => f.GetValue(o) ?? Empty(f.FieldType);
                    p.Set = f.SetValue;
                    info.Properties.Add(p);
                }
            if (info.CreateObject == null && !info.Type.IsValueType && info.Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null)
                info.CreateObject = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(info.Type);
        }

        // Unity writes a null string as "" and a null list or array as [].
        static object Empty(Type t) => t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t) : null;

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return Element(t);
        }
        static bool Element(Type t) =>
            !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract &&
            (t.IsPrimitive || t.IsEnum || t == typeof(string) ||
             (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")));

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => string.IsNullOrWhiteSpace(json) ? default : JsonSerializer.Deserialize<T>(json, options);

        // Unity reads a number such as 3.0 into an int field.
        class IntFromAnyNumber : JsonConverter<int>
        {
            public override int Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) =>
                r.TokenType == JsonTokenType.String ? (int)double.Parse(r.GetString(), System.Globalization.CultureInfo.InvariantCulture)
                : r.TryGetInt32(out var i) ? i : (int)r.GetDouble();
            public override void Write(Utf8JsonWriter w, int v, JsonSerializerOptions o) => w.WriteNumberValue(v);
        }
    }
}
