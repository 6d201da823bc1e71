// Stand-in for Unity's Instantiate: deep-clones a hierarchy, copies the serialized fields (public and
// [SerializeField]) and remaps references inside the clone, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(sourceGo, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component src) CopySerializedFields(src, (Component)pair.Value, map);
            }
            root.name = sourceGo.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldSpace);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;

            foreach (GameObject go in root.transform.HierarchyGameObjects()) { go.isAsset = false; Scene.Add(go); }
            if (parent == null || !parent.gameObject.isAsset)
            {
                foreach (GameObject go in root.transform.HierarchyGameObjects().ToList())
                {
                    if (go.activeInHierarchy) go.ActivationChanged(true);
                }
            }
            else
            {
                foreach (GameObject go in root.transform.HierarchyGameObjects()) { Scene.Remove(go); go.isAsset = true; }
            }
            return map[original is GameObject ? (Object)sourceGo : original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, true);
            go.tag = src.tag;
            go.layer = src.layer;
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c == null) continue;
                Component copy = c is Transform ? go.AddComponent(c.GetType()) : go.AttachNew(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        public static void CopySerializedFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, const or [NonSerialized].</summary>
        public static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!IsSerializable(f.FieldType)) continue;
                        list.Add(f);
                    }
                }
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            }
            if (t.IsValueType) return true;
            return t.IsSerializable;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is UnityEventBase ev) return ev.CloneWith(x => x != null && map.TryGetValue(x, out Object y) ? y : x);
            if (depth > 10) return null;
            if (v is Array arr)
            {
                Type et = arr.GetType().GetElementType();
                Array copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            // A struct is returned as it is, so any Object references inside it still point into
            // the original hierarchy; Unity's Instantiate remaps references inside serialized
            // structs to the clone too.
            if (v.GetType().IsValueType) return v;
            object clone = Activator.CreateInstance(v.GetType(), true);
            foreach (FieldInfo f in SerializedFields(v.GetType()))
            {
                f.SetValue(clone, CopyValue(f.GetValue(v), map, depth + 1));
            }
            return clone;
        }
    }
}
