// Part of the engine stand-in: Instantiate's deep copy of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// Deep-copies a GameObject hierarchy as the engine's serializer would: components are made
    /// anew, their serialized fields copied, and references inside the hierarchy pointed at the copies.
    static class Cloner
    {
        internal static GameObject Clone(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyObjects(source, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map, 0);
            }
            return root;
        }

        static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true);
            go.layer = source.layer;
            go.tag = source.tag;
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyLocal(source.transform);
            if (parent != null) go.transform.SetParentSilently(parent);
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CopyObjects(child.gameObject, go.transform, map);
            return go;
        }

        static readonly Assembly stubAssembly = typeof(Object).Assembly;

        static bool IsSerialized(FieldInfo f, Type declaring)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (declaring.Assembly == stubAssembly) return true;
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, t)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 8) return value;
            if (type.IsValueType && !type.IsSerializable) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (type.IsSerializable && (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null) && !(value is Delegate))
            {
                object copy = Activator.CreateInstance(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            // A value of any other type, such as a Dictionary or a class without [Serializable],
            // is shared with the copy in this stub, while Unity's Instantiate does not copy such a
            // field and the clone keeps what its own constructor gave it.
            return value;
        }
    }
}
