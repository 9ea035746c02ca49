// Stand-in for Unity's Resources, TextAsset and ScriptableObject (not the engine): assets are files under Resources/ beside the
// program (.json/.txt -> TextAsset, .asset -> ScriptableObject from JSON, .prefab -> GameObject tree from JSON) or assets the host
// adds in memory; art that has no file (Sprite, AudioClip, Texture, VideoClip...) loads as a blank placeholder named after its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string textField;
        public TextAsset() : this("") { }
        public TextAsset(string text) { textField = text; }
        public string text { get { return textField; } }
        /// <summary>
        /// bytes re-encodes the text as UTF-8 in this stub, and LoadFile reads a .bytes file as
        /// text, so binary content may not come back unchanged, unlike Unity, which gives the
        /// file's raw bytes.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(textField); } }
        public override string ToString() { return textField; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Serialization.InitNulls(so);
            Messages.Find(type, "Awake")?.Invoke(so, null);
            Messages.Find(type, "OnEnable")?.Invoke(so, null);
            return so;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] artTypes = { "Sprite", "AudioClip", "Texture", "Texture2D", "VideoClip", "Material", "Mesh", "Font", "RenderTexture" };

        /// <summary>The folder that holds the Resources files (beside the program).</summary>
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void AddAsset(string path, Object asset)
        {
            if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileName(path);
            if (asset is GameObject go) MarkAsset(go);
            assets[path] = asset;
        }

        static void MarkAsset(GameObject go)
        {
            foreach (GameObject g in go.SelfAndDescendants(true))
            {
                g.isAsset = true;
                GameObject.all.Remove(g);
            }
        }

        /// <summary>A new run: the assets loaded so far count as gone (destroyed), so caches holding them load afresh.</summary>
        internal static void Reset()
        {
            foreach (Object o in assets.Values.Concat(cache.Values)) o.destroyed = true;
            assets.Clear();
            cache.Clear();
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (assets.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            string key = path + "|" + systemTypeInstance.FullName;
            if (cache.TryGetValue(key, out Object cached)) return cached;
            Object loaded = LoadFile(path, systemTypeInstance);
            if (loaded == null && artTypes.Contains(systemTypeInstance.Name))
            {
                loaded = (Object)Activator.CreateInstance(systemTypeInstance, true);
                loaded.name = Path.GetFileName(path);
            }
            if (loaded != null) cache[key] = loaded;
            return loaded;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string prefix = path.Length == 0 ? "" : path.TrimEnd('/') + "/";
            var paths = new SortedSet<string>(StringComparer.Ordinal);
            foreach (string p in assets.Keys) if (p.StartsWith(prefix) || p == path) paths.Add(p);
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    paths.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                }
            }
            return paths.Select(p => Load(p, systemTypeInstance)).Where(o => o != null).ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in cache.Where(p => p.Value == assetToUnload).ToArray()) cache.Remove(pair.Key);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded and the returned operation is already complete in this stub,
            // unlike Unity, which frees assets that are no longer referenced and finishes the
            // operation later.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static Object LoadFile(string path, Type type)
        {
            if (!Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))) return null;
            foreach (string ext in new[] { ".json", ".txt", ".bytes", ".asset", ".prefab" })
            {
                string file = Path.Combine(Root, path + ext);
                if (!File.Exists(file)) continue;
                Object o;
                if (ext == ".asset") o = Serialization.ReadAsset(File.ReadAllText(file));
                else if (ext == ".prefab") o = Serialization.ReadPrefab(File.ReadAllText(file));
                else o = new TextAsset(File.ReadAllText(file));
                if (o == null) continue;
                o.name = Path.GetFileName(path);
                if (type.IsInstanceOfType(o)) return o;
            }
            return null;
        }
    }
}
