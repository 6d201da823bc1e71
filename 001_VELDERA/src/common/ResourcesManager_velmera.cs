/*
 * Loads an asset of the given type from a Resources path and logs an error when nothing is found;
 * it still returns null in that case.
 */
using UnityEngine;

namespace common {
    /// <summary>
    /// 按名字加载Resources下的资源
    /// </summary>
    public static class ResourcesManager_velmera
    {
        public static T Load<T>(string name) where T : Object
        {
            T asset = Resources.Load<T>(name);
            if (asset == null) Debug.LogError("Resources下未找到 " + name);
            return asset;
        }
    }
}
