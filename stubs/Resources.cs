// Stands in for UnityEngine.Resources: prefabs (PATH.prefab, JSON) and text assets (.txt, .xml, .json) from
// Host.AssetsPath/Resources; art gives a blank placeholder named after the path; anything else missing is null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void Clear() { cache.Clear(); }

        static Object Find(string path)
        {
            Object found;
            if (cache.TryGetValue(path, out found)) return found;
            var file = Path.Combine(Host.AssetsPath, "Resources", path);
            if (File.Exists(file + ".prefab")) found = SceneLoader.LoadPrefab(file + ".prefab");
            else
                foreach (var ext in new[] { ".txt", ".xml", ".json" })
                    if (File.Exists(file + ext))
                    {
                        found = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ext) };
                        break;
                    }
            if (found != null) cache[path] = found;
            return found;
        }

        public static Object Load(string path) { return Find(path); }

        public static Object Load(string path, Type type)
        {
            var found = Find(path);
            if (typeof(Component).IsAssignableFrom(type)) return (found as GameObject)?.GetComponent(type);
            if (found != null) return type.IsInstanceOfType(found) ? found : null;
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(AudioClip) || type == typeof(Material) || type == typeof(RuntimeAnimatorController))
            {
                Object art;
                if (!cache.TryGetValue(path + "|" + type.Name, out art))
                {
                    art = (Object)Activator.CreateInstance(type, true);
                    art.name = path;
                    cache[path + "|" + type.Name] = art;
                }
                return art;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// Does nothing and returns void, while Unity's UnloadUnusedAssets frees assets nothing
        /// refers to and returns an AsyncOperation; the cache here is emptied only by Clear.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}
