/*
 * Helpers that find objects below a Transform by name and get or add components on them.
 * FindChildByName tries a direct child first, then searches each child's subtree depth first, so a
 * direct child wins over a deeper match with the same name. The other methods build on this search
 * and return null when the child is absent.
 */
using UnityEngine;

namespace common {
    /// <summary>
    /// 查找子物体与组件
    /// </summary>
    public static class TransformHelper
    {
        /// <summary>
        /// 按名字递归查找子物体(含未激活),找不到返回null
        /// </summary>
        public static Transform FindChildByName(this Transform root, string name)
        {
            if (root == null) return null;
            // Transform.Find also accepts a slash path relative to root, so a name that contains
            // '/' is treated as a path.
            Transform child = root.Find(name);
            if (child != null) return child;
            for (int i = 0; i < root.childCount; i++)
            {
                child = FindChildByName(root.GetChild(i), name);
                if (child != null) return child;
            }
            return null;
        }

        /// <summary>
        /// 按子物体名字获取组件
        /// </summary>
        public static T GetComponentByChildName<T>(Transform root, string name) where T : Component
        {
            Transform child = FindChildByName(root, name);
            return child == null ? null : child.GetComponent<T>();
        }

        /// <summary>
        /// 获取组件,没有则添加
        /// </summary>
        public static T GetOrAddComponent<T>(Transform transform) where T : Component
        {
            T component = transform.GetComponent<T>();
            return component != null ? component : transform.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// 获取子物体上的组件,没有则添加
        /// </summary>
        public static T GetOrAddComponentInchild<T>(Transform root, string name) where T : Component
        {
            Transform child = FindChildByName(root, name);
            return child == null ? null : GetOrAddComponent<T>(child);
        }
    }
}
