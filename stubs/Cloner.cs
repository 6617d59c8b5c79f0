// Stands in for Unity's object copying behind Instantiate: a deep copy of a GameObject tree whose references
// into the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var copy = CopyObject(source, map, pairs);
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), typeof(Component), map);
            return copy;
        }

        static GameObject CopyObject(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            foreach (var c in source.components)
            {
                if (c.destroyed) continue;
                var t = c as Transform;
                var d = t != null ? copy.transform : copy.Attach(c.GetType());
                map[c] = d;
                if (t == null) pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            var ct = copy.transform;
            ct.localPosition = source.transform.localPosition;
            ct.localRotation = source.transform.localRotation;
            ct.localScale = source.transform.localScale;
            foreach (var child in source.transform.children)
                CopyObject(child.gameObject, map, pairs).transform.SetParentLocal(ct);
            return copy;
        }

        /// <summary>
        /// Copies every instance field, private ones without SerializeField and NonSerialized ones
        /// included, unlike Unity, which copies only serialized fields.
        /// </summary>
        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value;
                    if (TryCopy(f.GetValue(from), map, out value)) f.SetValue(to, value);
                }
        }

        static bool Copyable(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
                || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"));
        }

        // A serialized value as Unity copies it; false for what Unity does not copy (the copy keeps its own).
        static bool TryCopy(object value, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType) return true;
            object known;
            // Several references to one plain object share one copy here; Unity's serializer gives
            // each reference its own copy.
            if (map.TryGetValue(value, out known)) { copy = known; return true; }
            if (value is Object) return true;
            var type = value.GetType();
            if (!Copyable(type)) return false;
            if (value is Array array)
            {
                var a = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = a;
                for (int i = 0; i < a.Length; i++)
                {
                    object item;
                    a.SetValue(TryCopy(array.GetValue(i), map, out item) ? item : array.GetValue(i), i);
                }
                copy = a;
                return true;
            }
            if (value is IList list)
            {
                var l = (IList)Activator.CreateInstance(type);
                map[value] = l;
                foreach (var x in list)
                {
                    object item;
                    l.Add(TryCopy(x, map, out item) ? item : x);
                }
                copy = l;
                return true;
            }
            copy = RuntimeHelpers.GetUninitializedObject(type);
            map[value] = copy;
            CopyFields(value, copy, type, null, map);
            return true;
        }
    }
}
