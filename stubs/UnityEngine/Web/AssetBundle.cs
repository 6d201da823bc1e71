// Stand-in for Unity's AssetBundle: a ZIP holding a JSON view (*.prefab), TextAssets (*.bytes) and images used by the view.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// Entry names are kept lower-cased, in archive order. An entry whose name contains ".prefab" is a
    /// JSON view (see ViewLoader) built as a prefab asset; png/jpg entries are textures; any other
    /// entry is a TextAsset. Each asset is built once per bundle.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> loadedBundles = new List<AssetBundle>();
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

        readonly List<string> entryNames = new List<string>();
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        readonly HashSet<string> building = new HashSet<string>();
        string contentKey;

        AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Open(File.ReadAllBytes(path), Path.GetFileName(path), path);
        }

        /// <summary>
        /// This stub's LoadFromMemory is internal and takes a name for the bundle, while Unity's
        /// public AssetBundle.LoadFromMemory takes the bytes and an optional CRC.
        /// </summary>
        internal static AssetBundle LoadFromMemory(byte[] binary, string name)
        {
            if (binary == null) throw new ArgumentNullException(nameof(binary));
            return Open(binary, name, "Memory");
        }

        /// <summary>The bundle is read at once; the request is done on the next frame.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            EngineLoop.Post(request.Complete);
            return request;
        }

        static AssetBundle Open(byte[] bytes, string name, string source)
        {
            string key = Convert.ToHexString(SHA256.HashData(bytes));
            if (loadedBundles.Any(b => b.contentKey == key))
            {
                Debug.LogError("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            AssetBundle bundle = new AssetBundle { name = name, contentKey = key };
            try
            {
                using ZipArchive zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read);
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string entryName = entry.FullName.Replace('\\', '/').ToLowerInvariant();
                    if (entryName.EndsWith("/") || bundle.entries.ContainsKey(entryName)) continue;
                    using Stream s = entry.Open();
                    MemoryStream ms = new MemoryStream();
                    s.CopyTo(ms);
                    bundle.entryNames.Add(entryName);
                    bundle.entries[entryName] = ms.ToArray();
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + source + "'.");
                return null;
            }
            loadedBundles.Add(bundle);
            return bundle;
        }

        public string[] GetAllAssetNames() { return entryNames.ToArray(); }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (name.Length == 0) throw new ArgumentException("The input asset name cannot be empty.");
            if (type == null) throw new NullReferenceException("The input type cannot be null.");
            string entry = FindEntry(name);
            return entry == null ? null : LoadEntry(entry, type);
        }

        /// <summary>The asset is loaded at once; the request is done on the next frame.</summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            AssetBundleRequest request = new AssetBundleRequest { asset = asset };
            EngineLoop.Post(request.Complete);
            return request;
        }

        /// <summary>Frees the bundle (the same one may then be loaded again); true also destroys the assets loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loadedBundles.Remove(this);
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in assets.Values) if (asset != null) DestroyImmediate(asset, true);
            }
            assets.Clear();
            entries.Clear();
            entryNames.Clear();
            DestroyNow();
        }

        /// <summary>By full entry name, file name, or file name without extension; case does not matter.</summary>
        string FindEntry(string name)
        {
            string n = name.Replace('\\', '/').ToLowerInvariant();
            return entryNames.FirstOrDefault(e => e == n)
                ?? entryNames.FirstOrDefault(e => Path.GetFileName(e) == n)
                ?? entryNames.FirstOrDefault(e => Path.GetFileNameWithoutExtension(e) == n);
        }

        Object LoadEntry(string entry, Type type)
        {
            Object asset = MainAsset(entry);
            if (type == typeof(Sprite) && asset is Texture2D tex)
            {
                string key = entry + "#sprite";
                if (!assets.TryGetValue(key, out Object sprite) || sprite == null)
                {
                    sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    sprite.name = tex.name;
                    assets[key] = sprite;
                }
                return sprite;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        Object MainAsset(string entry)
        {
            if (assets.TryGetValue(entry, out Object cached) && cached != null) return cached;
            byte[] bytes = entries[entry];
            string shortName = Path.GetFileNameWithoutExtension(entry);
            Object asset;
            if (entry.Contains(".prefab"))
            {
                string json = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
                JObject view = JObject.Parse(json);
                building.Add(entry);
                try { asset = ViewLoader.Build(view, ResolveAsset); }
                finally { building.Remove(entry); }
                if (view["name"] == null) asset.name = shortName;
            }
            else if (ImageExtensions.Contains(Path.GetExtension(entry)))
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                tex.name = shortName;
                asset = tex;
            }
            else
            {
                asset = new TextAsset(bytes) { name = shortName };
            }
            assets[entry] = asset;
            return asset;
        }

        /// <summary>Art named by a view: an entry of this bundle first, then Resources.</summary>
        Object ResolveAsset(string name, Type type)
        {
            string n = name.ToLowerInvariant();
            foreach (string entry in entryNames.Where(e => Path.GetFileNameWithoutExtension(e) == n && !building.Contains(e)).ToList())
            {
                Object asset = LoadEntry(entry, type);
                if (asset != null) return asset;
            }
            return ViewLoader.ResolveFromResources(name, type);
        }
    }
}
