using UnityEngine;

namespace HotFix_Project
{
    /// <summary>
    /// Finds children of a model.
    /// </summary>
    public static class TransformHelper
    {
        /// <summary>
        /// Searches the whole sub-tree by name; null when absent.
        /// </summary>
        public static Transform FindChildByName(Transform root, string name)
        {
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
        /// The GameObjects of the direct children, in sibling order.
        /// </summary>
        public static GameObject[] FindChilds(Transform root)
        {
            GameObject[] children = new GameObject[root.childCount];
            for (int i = 0; i < root.childCount; i++) children[i] = root.GetChild(i).gameObject;
            return children;
        }
    }
}
