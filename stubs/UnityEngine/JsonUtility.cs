// Stand-in for Unity's JsonUtility, with Unity's rules: public and [SerializeField] fields (not
// properties) of [Serializable] classes and structs; arrays and List<T>; enums as numbers; no
// dictionaries; nested serializable objects are never null; missing keys keep their defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            return prettyPrint ? JToken.Parse(sb.ToString()).ToString(Newtonsoft.Json.Formatting.Indented) : sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object target = Create(type);
            target = Overwrite(ParseObject(json), target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            Overwrite(ParseObject(json), objectToOverwrite);
        }

        /// <summary>Like Unity, a class without a parameterless constructor is made without running one.</summary>
        static object Create(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        static JObject ParseObject(string json)
        {
            JToken t = JToken.Parse(json, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
            if (t is JObject o) return o;
            throw new ArgumentException("JSON must represent an object type.");
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Supported(f.FieldType))
                        yield return f;
        }

        static bool Supported(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && ElementSupported(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return ElementSupported(t.GetGenericArguments()[0]);
            // Fields that refer to engine objects are left out in this stub; Unity's JsonUtility
            // writes such a reference as an instance ID.
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute)) || t.Namespace == "UnityEngine" && t.IsValueType;
        }

        static bool ElementSupported(Type t) => !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && !t.IsArray && Supported(t);

        static object Overwrite(JObject json, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JToken token = json[f.Name];
                if (token == null)
                {
                    if (f.GetValue(target) == null && !f.FieldType.IsValueType) f.SetValue(target, Empty(f.FieldType));
                    continue;
                }
                f.SetValue(target, Read(token, f.FieldType, f.GetValue(target)));
            }
            return target;
        }

        static object Empty(Type t)
        {
            if (t == typeof(string)) return null;
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType) return Activator.CreateInstance(t);
            return Overwrite(new JObject(), Create(t));
        }

        static object Read(JToken token, Type t, object existing)
        {
            try
            {
                if (t == typeof(string)) return token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
                if (t.IsEnum) return Enum.ToObject(t, token.Type == JTokenType.Integer || token.Type == JTokenType.Float ? (long)(double)token : 0);
                if (t == typeof(bool)) return token.Type == JTokenType.Boolean ? (bool)token : token.Type == JTokenType.Integer && (long)token != 0;
                if (t.IsPrimitive)
                {
                    if (token.Type != JTokenType.Integer && token.Type != JTokenType.Float) return existing ?? Activator.CreateInstance(t);
                    return Convert.ChangeType((double)token, t, CultureInfo.InvariantCulture);
                }
                if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                    if (token is JArray arr) foreach (JToken e in arr) items.Add(Read(e, et, null));
                    if (!t.IsArray) return items;
                    Array a = Array.CreateInstance(et, items.Count);
                    items.CopyTo(a, 0);
                    return a;
                }
                object target = Create(t);
                return token is JObject o ? Overwrite(o, target) : Overwrite(new JObject(), target);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return existing;
            }
        }

        static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append('"').Append(f.Name).Append("\":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, depth + 1);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, int depth)
        {
            if (t == typeof(string)) { sb.Append(v == null ? "\"\"" : Newtonsoft.Json.JsonConvert.ToString((string)v)); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (object e in (IEnumerable)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteValue(sb, e, et, depth + 1);
                    }
                sb.Append(']');
                return;
            }
            if (depth > 10) { sb.Append("{}"); return; }
            WriteObject(sb, v ?? Create(t), depth);
        }
    }
}
