// Stands in for Unity's scene and prefab files: builds objects from the JSON form of DESIGN.md ("Scene and prefab
// files"). Strict: an unknown type, field or path throws, naming the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class SceneLoader
    {
        static Dictionary<string, Type> types;
        static readonly string[] objectKeys = { "name", "active", "tag", "layer", "position", "rotation", "scale", "components", "children" };

        internal static string ScenePath(string name) { return Path.Combine(Host.AssetsPath, "Scenes", name + ".json"); }

        // Component classes by simple name: the game's first, then the stand-ins' (UnityEngine's before others).
        static Dictionary<string, Type> Types
        {
            get
            {
                if (types != null) return types;
                types = new Dictionary<string, Type>();
                var assemblies = new List<Assembly>();
                try { assemblies.Add(Assembly.Load("Game")); } catch (FileNotFoundException) { }
                assemblies.Add(typeof(GameObject).Assembly);
                foreach (var a in assemblies)
                    foreach (var t in a.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                        .OrderBy(t => t.Namespace == "UnityEngine" ? 0 : 1))
                        if (!types.ContainsKey(t.Name)) types[t.Name] = t;
                return types;
            }
        }

        internal static List<GameObject> LoadScene(string name) { return Build(ScenePath(name)); }

        internal static GameObject LoadPrefab(string file)
        {
            var roots = Build(file);
            if (roots.Count != 1) throw new InvalidDataException(file + ": a prefab has one root object, not " + roots.Count);
            return roots[0];
        }

        static List<GameObject> Build(string file)
        {
            try
            {
                var doc = JObject.Parse(File.ReadAllText(file));
                var list = doc["objects"] != null ? (JArray)doc["objects"] : new JArray(doc);
                if (doc["objects"] != null && doc.Count != 1) throw new InvalidDataException("unknown key beside \"objects\"");
                var fields = new List<KeyValuePair<Component, JObject>>();
                var roots = list.Select(o => BuildObject((JObject)o, null, fields)).ToList();
                foreach (var pair in fields)
                {
                    EmptyLists(pair.Key);
                    foreach (var p in pair.Value.Properties().Where(p => p.Name != "type"))
                        SetMember(pair.Key, p.Name == "=type" ? "type" : p.Name, p.Value, pair.Key.gameObject, roots);
                }
                return roots;
            }
            catch (Exception e) when (!e.Message.StartsWith(file))
            {
                throw new InvalidDataException(file + ": " + e.Message, e);
            }
        }

        static GameObject BuildObject(JObject o, Transform parent, List<KeyValuePair<Component, JObject>> fields)
        {
            foreach (var p in o.Properties())
                if (!objectKeys.Contains(p.Name)) throw new InvalidDataException("unknown key \"" + p.Name + "\" on object " + o["name"]);
            var go = new GameObject((string)o["name"] ?? "GameObject", false);
            if (o["tag"] != null) go.tag = (string)o["tag"];
            if (o["layer"] != null) go.layer = (int)o["layer"];
            go.transform.SetParentLocal(parent);
            if (o["position"] != null) go.transform.localPosition = (Vector3)Value(o["position"], typeof(Vector3), null, null);
            if (o["rotation"] != null) go.transform.localRotation = (Quaternion)Value(o["rotation"], typeof(Quaternion), null, null);
            if (o["scale"] != null) go.transform.localScale = (Vector3)Value(o["scale"], typeof(Vector3), null, null);
            if (o["active"] != null) go.SetActive((bool)o["active"]);
            foreach (JObject c in o["components"] ?? new JArray())
            {
                Type type;
                var name = (string)c["type"];
                if (name == null || !Types.TryGetValue(name, out type) || type == typeof(Transform))
                    throw new InvalidDataException("unknown component type \"" + name + "\" on " + go.name);
                fields.Add(new KeyValuePair<Component, JObject>(go.Attach(type), c));
            }
            foreach (JObject child in o["children"] ?? new JArray()) BuildObject(child, go.transform, fields);
            return go;
        }

        // Unity never leaves a serialized array or list null: one the file does not set is empty.
        static void EmptyLists(Component target)
        {
            // Only arrays and lists are filled. A [Serializable] class field that the file leaves
            // out keeps whatever its initializer gave it, which may be null, while Unity's
            // serializer always gives such a field an instance.
            for (var t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && f.GetValue(target) == null
                        && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                        f.SetValue(target, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        // A serialized member: a public or [SerializeField] field, or a settable property of a stand-in class.
        static void SetMember(object target, string name, JToken value, GameObject holder, List<GameObject> roots)
        {
            for (var t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = t.GetField(name, all);
                // A public or [SerializeField] readonly field passes this test and is written
                // through reflection, while Unity's serializer skips readonly fields.
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                {
                    f.SetValue(target, Value(value, f.FieldType, holder, roots));
                    return;
                }
                var p = t.Assembly == typeof(Object).Assembly ? t.GetProperty(name, all & ~BindingFlags.NonPublic) : null;
                if (p != null && p.GetSetMethod(true) != null)
                {
                    p.SetValue(target, Value(value, p.PropertyType, holder, roots));
                    return;
                }
            }
            throw new InvalidDataException("unknown field \"" + name + "\" on " + target.GetType().Name + (holder != null ? " of " + holder.name : ""));
        }

        static float[] Numbers(JToken t, int min, int max)
        {
            var a = t as JArray;
            if (a == null || a.Count < min || a.Count > max) throw new InvalidDataException("expected " + min + " to " + max + " numbers, not " + t);
            return a.Select(x => (float)x).ToArray();
        }

        static object Value(JToken t, Type type, GameObject holder, List<GameObject> roots)
        {
            if (t.Type == JTokenType.Null && !type.IsValueType) return null;
            if (type == typeof(string) || type == typeof(bool) || type.IsPrimitive) return t.ToObject(type);
            if (type.IsEnum) return t.Type == JTokenType.String ? Enum.Parse(type, (string)t) : Enum.ToObject(type, (int)t);
            if (type == typeof(Vector2)) { var n = Numbers(t, 2, 2); return new Vector2(n[0], n[1]); }
            if (type == typeof(Vector3)) { var n = Numbers(t, 2, 3); return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0); }
            if (type == typeof(Quaternion)) { var n = Numbers(t, 3, 3); return Quaternion.Euler(n[0], n[1], n[2]); }
            if (type == typeof(Color)) { var n = Numbers(t, 3, 4); return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1); }
            if (type == typeof(Rect)) { var n = Numbers(t, 4, 4); return new Rect(n[0], n[1], n[2], n[3]); }
            if (typeof(Object).IsAssignableFrom(type)) return Reference((string)t, type, holder, roots);
            // Arrays and lists nest here, because each element goes back through Value, while
            // Unity's serializer does not serialize an array or list whose elements are themselves
            // arrays or lists.
            if (type.IsArray)
            {
                var items = ((JArray)t).Select(x => Value(x, type.GetElementType(), holder, roots)).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in (JArray)t) list.Add(Value(x, type.GetGenericArguments()[0], holder, roots));
                return list;
            }
            if (t is JObject o && (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly))
            {
                var value = Activator.CreateInstance(type, true);
                foreach (var p in o.Properties()) SetMember(value, p.Name, p.Value, holder, roots);
                return value;
            }
            throw new InvalidDataException("cannot read " + t + " as " + type.Name);
        }

        // "@PATH" names a Resources asset; any other string a path of names from the file's root (a top-level
        // object first), or else from the object holding the field.
        static Object Reference(string path, Type type, GameObject holder, List<GameObject> roots)
        {
            if (path == null) throw new InvalidDataException("expected a path for a " + type.Name);
            if (path.StartsWith("@"))
            {
                var asset = type == typeof(GameObject) ? Resources.Load(path.Substring(1)) as GameObject : Resources.Load(path.Substring(1), type);
                if (asset == null) throw new InvalidDataException("no Resources asset " + path + " of type " + type.Name);
                return asset;
            }
            var parts = path.Split(new[] { '/' }, 2);
            var found = roots.Where(r => r.name == parts[0]).Select(r => parts.Length == 1 ? r.transform : r.transform.Find(parts[1]))
                .FirstOrDefault(x => x != null) ?? holder?.transform.Find(path);
            if (found == null) throw new InvalidDataException("no object at path \"" + path + "\"");
            if (type == typeof(GameObject)) return found.gameObject;
            var c = typeof(Component).IsAssignableFrom(type) ? found.GetComponent(type) : null;
            if (c == null) throw new InvalidDataException("no " + type.Name + " on \"" + path + "\"");
            return c;
        }
    }
}
