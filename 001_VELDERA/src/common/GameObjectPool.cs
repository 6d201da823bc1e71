/*
 * Singleton pool that reuses GameObjects per string key. CreateObject hands out an inactive object
 * from the key's list, or instantiates the prefab and records it. CollectObject only deactivates
 * an object, so a later CreateObject can hand it out again. FindActiveObject tells whether any
 * object under a key is in use. Init must run before any other call, since it creates the
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace common {
    /// <summary>
    /// 物体缓存池,按键复用未激活的物体
    /// </summary>
    public class GameObjectPool : MonoSingleton<GameObjectPool>
    {
        private Dictionary<string, List<GameObject>> pool;

        public override void Init()
        {
            base.Init();
            pool = new Dictionary<string, List<GameObject>>();
        }

        /// <summary>
        /// 复用该键下未激活的物体,没有则实例化一个,设置父物体与世界位置旋转并激活
        /// </summary>
        public GameObject CreateObject(string key, GameObject prefab, Transform parent, Vector3 pos, Quaternion rot)
        {
            if (!pool.ContainsKey(key)) pool.Add(key, new List<GameObject>());
            // Drops entries whose objects were destroyed elsewhere, so the search below never
            // returns a dead reference.
            pool[key].RemoveAll(g => g == null);
            GameObject go = pool[key].Find(g => !g.activeSelf);
            if (go == null)
            {
                go = Instantiate(prefab, pos, rot, parent);
                pool[key].Add(go);
            }
            else
            {
                go.transform.SetParent(parent);
                go.transform.position = pos;
                go.transform.rotation = rot;
            }
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// 回收物体
        /// </summary>
        public void CollectObject(GameObject go)
        {
            if (go != null) go.SetActive(false);
        }

        /// <summary>
        /// 该键下是否有激活的物体
        /// </summary>
        public bool FindActiveObject(string key)
        {
            return pool.ContainsKey(key) && pool[key].Exists(g => g != null && g.activeSelf);
        }
    }
}
