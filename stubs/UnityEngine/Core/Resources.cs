// Stand-in for Unity's Resources: a view name maps to a JSON view (a prefab), art to a placeholder image,
// and a name that isn't there gives null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The folders searched, in order: by default the Resources folder beside the app.</summary>
        public static readonly List<string> Roots = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };

        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

        static string FindFile(string name, params string[] extensions)
        {
            foreach (string root in Roots)
            {
                foreach (string ext in extensions)
                {
                    string path = Path.Combine(root, name + ext);
                    if (File.Exists(path)) return path;
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object result = LoadFile(path, type);
            if (result != null) cache[key] = result;
            return result;
        }

        static Object LoadFile(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                string file = FindFile(path, ".json");
                if (file != null)
                {
                    GameObject view = ViewLoader.Build(JObject.Parse(File.ReadAllText(file)), ViewLoader.ResolveFromResources);
                    if (typeof(Component).IsAssignableFrom(type)) return view.GetComponent(type);
                    return view;
                }
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path, ".txt", ".bytes", ".json");
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                if (type == typeof(TextAsset)) return null;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite) || type == typeof(Object))
            {
                string file = FindFile(path, ImageExtensions);
                if (file == null) return null;
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                tex.name = Path.GetFileName(path);
                if (type != typeof(Sprite)) return tex;
                // Any image becomes a sprite here, covering the whole texture with a centred
                // pivot, while Unity returns a sprite only for a texture imported as one.
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                sprite.name = tex.name;
                return sprite;
            }
            // Materials, audio and video clips are placeholders: any file of that name stands for one.
            string any = Roots.Select(r => Path.Combine(r, Path.GetDirectoryName(path) ?? "")).Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, Path.GetFileName(path) + ".*")).FirstOrDefault();
            if (any == null) return null;
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }
        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> list = new List<Object>();
            foreach (string root in Roots)
            {
                string dir = Path.Combine(root, path);
                if (!Directory.Exists(dir)) continue;
                foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string name = Path.Combine(path, Path.GetFileNameWithoutExtension(file)).Replace('\\', '/');
                    Object o = Load(name, type);
                    if (o != null && !list.Contains(o)) list.Add(o);
                }
            }
            return list.ToArray();
        }
    }

    /// <summary>
    /// Builds a prefab asset from a JSON view. A node has "name", optional "active", "tag", "layer",
    /// "position", "rotation" (Euler angles) and "scale", a list of "components" and a list of "children".
    /// A component has its "type" and its field values: plain values, {"ref": "path", "component": "Type"}
    /// for another node or component of the view, {"asset": "name"} for art, lists, and objects for
    /// serializable classes. A UnityEvent takes a list of {"target": "path", "component": "Type", "method": "Name", "argument": value}.
    /// </summary>
    public static class ViewLoader
    {
        public delegate Object AssetResolver(string name, Type type);

        public static Object ResolveFromResources(string name, Type type) { return Resources.Load(name, type); }

        class Pending
        {
            public object target;
            public JObject fields;
        }

        public static GameObject Build(JObject root, AssetResolver assets)
        {
            List<Pending> pending = new List<Pending>();
            GameObject go = BuildNode(root, null, pending);
            foreach (Pending p in pending) SetFields(p.target, p.fields, go, assets);
            return go;
        }

        static GameObject BuildNode(JObject node, Transform parent, List<Pending> pending)
        {
            GameObject go = new GameObject((string)node["name"] ?? "GameObject", true);
            if (parent != null) go.transform.SetParent(parent, false);
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = (int)node["layer"];
            foreach (JObject c in (node["components"] as JArray ?? new JArray()).Cast<JObject>())
            {
                Type type = FindType((string)c["type"]);
                if (type == null) throw new Exception("Unknown component type " + c["type"] + " in view node " + go.name);
                Component comp = typeof(Transform).IsAssignableFrom(type) ? go.AddComponent(type) : go.AttachNew(type);
                pending.Add(new Pending { target = comp, fields = c });
            }
            if (node["position"] != null) go.transform.localPosition = (Vector3)Convert(node["position"], typeof(Vector3), null, null);
            if (node["rotation"] != null) go.transform.localRotation = (Quaternion)Convert(node["rotation"], typeof(Quaternion), null, null);
            if (node["scale"] != null) go.transform.localScale = (Vector3)Convert(node["scale"], typeof(Vector3), null, null);
            foreach (JObject child in (node["children"] as JArray ?? new JArray()).Cast<JObject>()) BuildNode(child, go.transform, pending);
            if (node["active"] != null && !(bool)node["active"]) go.SetActive(false);
            return go;
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        public static Type FindType(string name)
        {
            if (name == null) return null;
            lock (typeCache)
            {
                if (typeCache.TryGetValue(name, out Type t)) return t;
                t = Search(name);
                if (t == null)
                {
                    // The app's scripts may not be loaded yet: load the assemblies beside the app.
                    foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    {
                        try { Assembly.LoadFrom(dll); } catch (Exception) { }
                    }
                    t = Search(name);
                }
                if (t != null) typeCache[name] = t;
                return t;
            }
        }

        static Type Search(string name)
        {
            Type[] all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
            }).ToArray();
            return all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x))
                ?? all.FirstOrDefault(x => x.Name == name);
        }

        static void SetFields(object target, JObject fields, GameObject root, AssetResolver assets)
        {
            foreach (JProperty prop in fields.Properties())
            {
                if (prop.Name == "type") continue;
                SetMember(target, prop.Name, prop.Value, root, assets);
            }
        }

        static void SetMember(object target, string name, JToken value, GameObject root, AssetResolver assets)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(name, flags);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root, assets)); return; }
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root, assets)); return; }
            }
            throw new Exception("No field " + name + " on " + target.GetType().Name);
        }

        static GameObject FindNode(GameObject root, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".") return root;
            Transform t = root.transform.Find(path);
            if (t == null) throw new Exception("No node " + path + " under " + root.name);
            return t.gameObject;
        }

        static float[] Floats(JToken tok) { return tok.Select(x => (float)x).ToArray(); }

        public static object Convert(JToken tok, Type type, GameObject root, AssetResolver assets)
        {
            if (tok == null || tok.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (tok is JObject o && o["ref"] != null)
            {
                GameObject node = FindNode(root, (string)o["ref"]);
                if (o["component"] != null) return node.GetComponent(FindType((string)o["component"]));
                if (type == typeof(GameObject) || type == typeof(Object)) return node;
                if (type == typeof(Transform)) return node.transform;
                return node.GetComponent(type);
            }
            if (tok is JObject a && a["asset"] != null) return assets((string)a["asset"], type);
            if (type == typeof(Vector2)) { float[] v = Floats(tok); return new Vector2(v[0], v[1]); }
            if (type == typeof(Vector3)) { float[] v = Floats(tok); return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f); }
            if (type == typeof(Vector4)) { float[] v = Floats(tok); return new Vector4(v[0], v[1], v[2], v[3]); }
            if (type == typeof(Quaternion))
            {
                float[] v = Floats(tok);
                return v.Length == 4 ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.Euler(v[0], v[1], v[2]);
            }
            if (type == typeof(Rect)) { float[] v = Floats(tok); return new Rect(v[0], v[1], v[2], v[3]); }
            if (type == typeof(Color) || type == typeof(Color32))
            {
                float[] v = Floats(tok);
                Color c = new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
                return type == typeof(Color) ? (object)c : (Color32)c;
            }
            if (type.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(type, (string)tok) : Enum.ToObject(type, (int)tok);
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                UnityEventBase ev = (UnityEventBase)Activator.CreateInstance(type);
                foreach (JObject call in tok.Cast<JObject>())
                {
                    GameObject node = FindNode(root, (string)call["target"]);
                    Object target = call["component"] != null ? node.GetComponent(FindType((string)call["component"])) : node;
                    ev.AddPersistentCall(new PersistentCall { target = target, method = (string)call["method"], argument = call["argument"]?.ToObject<object>() });
                }
                return ev;
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                Array arr = Array.CreateInstance(et, tok.Count());
                int i = 0;
                foreach (JToken item in tok) arr.SetValue(Convert(item, et, root, assets), i++);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JToken item in tok) list.Add(Convert(item, et, root, assets));
                return list;
            }
            if (tok is JObject obj && !type.IsPrimitive && type != typeof(string))
            {
                object instance = Activator.CreateInstance(type, true);
                SetFields(instance, obj, root, assets);
                return instance;
            }
            return tok.ToObject(type);
        }
    }
}
