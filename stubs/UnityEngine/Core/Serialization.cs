// Stand-in for Unity's serialization (not the engine): copies a component's serialized fields when Instantiate clones it
// (re-pointing references inside the clone), and reads the JSON form of .asset and .prefab files under Resources/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Type[] roots = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && !roots.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (IsEngineType(t) ? !f.IsStatic && !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f)) yield return f;
                }
            }
        }

        /// <summary>Fills null serialized fields as Unity's serializer does: "" for strings, empty arrays and lists, new serializable objects.</summary>
        internal static void InitNulls(object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (IsEngineType(f.DeclaringType) || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(target, Activator.CreateInstance(t));
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                if (TryClone(f.GetValue(from), f.FieldType, map, out object value)) f.SetValue(to, value);
            }
        }

        static bool TryClone(object value, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            // A null value stays null in the clone, unlike Unity, which gives a clone a new
            // instance for a null field of a serializable class.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value.GetType().IsValueType) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            Type vt = value.GetType();
            for (Type t = vt; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events")
                {
                    // A UnityEvent becomes a new empty instance, so the clone keeps no listeners
                    // at all, unlike Unity, which drops only the listeners added at runtime and
                    // copies the persistent ones.
                    result = Activator.CreateInstance(vt, true);
                    return true;
                }
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(vt.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryClone(array.GetValue(i), vt.GetElementType(), map, out object e)) copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    TryClone(item, vt.GetGenericArguments()[0], map, out object e);
                    list.Add(e);
                }
                result = list;
                return true;
            }
            if (vt.IsSerializable && !IsEngineType(vt) && !(value is Delegate))
            {
                // The nested copy is made without running a constructor, keeps the value's runtime
                // type and gets every instance field, private and [NonSerialized] ones too, unlike
                // Unity, which builds a new object of the field's declared type and copies only
                // its serialized fields.
                object copy = RuntimeHelpers.GetUninitializedObject(vt);
                foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (TryClone(f.GetValue(value), f.FieldType, map, out object e)) f.SetValue(copy, e);
                }
                result = copy;
                return true;
            }
            return IsEngineType(vt);
        }

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            });
            found = all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t));
            types[name] = found;
            return found;
        }

        /// <summary>Reads { "type": "...", "fields": { ... } } into a new ScriptableObject.</summary>
        internal static Object ReadAsset(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                Type type = FindType(doc.RootElement.GetProperty("type").GetString());
                if (type == null) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                if (doc.RootElement.TryGetProperty("fields", out JsonElement fields)) Fill(so, fields);
                return so;
            }
        }

        /// <summary>Reads a GameObject tree kept out of the scene until instantiated.</summary>
        internal static Object ReadPrefab(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                GameObject root;
                using (new AwakeSuspension())
                {
                    root = ReadObject(doc.RootElement);
                    foreach (GameObject g in root.SelfAndDescendants(true))
                    {
                        g.isAsset = true;
                        GameObject.all.Remove(g);
                    }
                }
                return root;
            }
        }

        static GameObject ReadObject(JsonElement e)
        {
            var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject");
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("active", out JsonElement active)) go.activeSelfField = active.GetBoolean();
            if (e.TryGetProperty("components", out JsonElement comps))
            {
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type type = FindType(c.GetProperty("type").GetString());
                    Component component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    if (c.TryGetProperty("fields", out JsonElement fields)) Fill(component, fields);
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement c in children.EnumerateArray()) ReadObject(c).transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static void Fill(object target, JsonElement fields)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = null;
                for (Type t = type; t != null && f == null; t = t.BaseType) f = t.GetField(p.Name, Declared);
                if (f != null)
                {
                    f.SetValue(target, Convert(p.Value, f.FieldType));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (prop != null && prop.CanWrite) prop.SetValue(target, Convert(p.Value, prop.PropertyType));
            }
        }

        static object Convert(JsonElement v, Type type)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (typeof(Component).IsAssignableFrom(type)) return Resources.Load<GameObject>(v.GetString())?.GetComponent(type);
                return Resources.Load(v.GetString(), type);
            }
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type);
            if (type.IsArray)
            {
                JsonElement[] items = v.EnumerateArray().ToArray();
                Array a = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i], type.GetElementType()), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            object obj = type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            Fill(obj, v);
            return obj;
        }
    }
}
