// Stand-in for the Unity engine (UnityEngine): JsonUtility over serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// Public and [SerializeField] fields of the type chain; enums as numbers; arrays, List<> and [Serializable] data nested; Unity objects skipped.
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObj(w, obj);
            }
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Any type with or without a parameterless constructor is created here, including
        /// components and other Unity objects, unlike Unity, whose FromJson rejects types derived
        /// from UnityEngine.Object and needs FromJsonOverwrite for them.
        /// </summary>
        public static object FromJson(string json, Type t)
        {
            object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object obj)
        {
            using (JsonDocument d = JsonDocument.Parse(json))
            {
                Read(d.RootElement, obj);
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && !Cloner.bases.Contains(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType));
        }
        private static bool Serializable(Type t)
        {
            if (IsList(t)) return Serializable(Item(t));
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System"));
        }

        private static bool IsList(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        private static Type Item(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        private static void WriteObj(Utf8JsonWriter w, object o)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(o), f.FieldType);
            }
            w.WriteEndObject();
        }
        private static void WriteValue(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
            else if (IsList(t))
            {
                w.WriteStartArray();
                foreach (object x in (IEnumerable)v ?? new object[0]) WriteValue(w, x, Item(t));
                w.WriteEndArray();
            }
            else WriteObj(w, v ?? RuntimeHelpers.GetUninitializedObject(t));
        }

        private static void Read(JsonElement e, object obj)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(obj, Value(v, f.FieldType, f.GetValue(obj)));
            }
        }
        private static object Value(JsonElement e, Type t, object old)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return e.ValueKind == JsonValueKind.Number ? Convert.ChangeType(e.GetDouble(), t) : old;
            if (IsList(t))
            {
                Type et = Item(t);
                List<object> items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Value(x, et, Default(et))).ToList() : new List<object>();
                IList r = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray) r[i] = items[i];
                    else r.Add(items[i]);
                }
                return r;
            }
            object o = old ?? Default(t);
            Read(e, o);
            return o;
        }
        private static object Default(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsPrimitive || t.IsEnum) return Activator.CreateInstance(t);
            return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
        }
    }
}
