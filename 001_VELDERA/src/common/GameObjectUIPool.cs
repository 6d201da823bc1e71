/*
 * Singleton pool of UI panels per key, each tracked by its CanvasGroup. CreateUIObject reuses a
 * panel from the key's list, or loads the named prefab from Resources, instantiates it under the
 * parent and makes sure it has a CanvasGroup. The panel is then activated, made visible and
 * interactive, and placed. A panel is live while its own object is active and its alpha is above
 * zero, so a panel hidden only by alpha can be reused too. Panels can be collected one by one or
 * per key, and collecting per key can destroy them and empty the list. Init must run first to
 * create the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace common {
    /// <summary>
    /// UI缓存池,按键复用界面,界面由CanvasGroup显示
    /// </summary>
    public class GameObjectUIPool : MonoSingleton<GameObjectUIPool>
    {
        private Dictionary<string, List<CanvasGroup>> pool;

        public override void Init()
        {
            base.Init();
            pool = new Dictionary<string, List<CanvasGroup>>();
        }

        static bool IsLive(CanvasGroup cg)
        {
            return cg.gameObject.activeSelf && cg.alpha > 0;
        }

        /// <summary>
        /// onlyOne为true时复用正在显示的界面;否则复用已回收或已淡出的界面,没有则加载预制体。
        /// setPosition为false时由调用者自己设置位置
        /// </summary>
        public CanvasGroup CreateUIObject(string key, string prefabName, Vector2 anchoredPos, Transform parent, bool onlyOne = false, bool setPosition = true)
        {
            if (!pool.ContainsKey(key)) pool.Add(key, new List<CanvasGroup>());
            List<CanvasGroup> list = pool[key];
            list.RemoveAll(cg => cg == null);
            // With onlyOne, a panel that is already showing is handed back instead of making a
            // second copy; if none is showing, the fallback below still reuses a hidden one.
            CanvasGroup ui = onlyOne ? list.Find(IsLive) : null;
            if (ui == null) ui = list.Find(cg => !IsLive(cg));
            if (ui == null)
            {
                GameObject prefab = ResourcesManager_velmera.Load<GameObject>(prefabName);
                // The loader has already logged the missing prefab; the caller gets null and the
                // list stays unchanged.
                if (prefab == null) return null;
                GameObject go = Instantiate(prefab, parent);
                go.name = prefabName;
                ui = TransformHelper.GetOrAddComponent<CanvasGroup>(go.transform);
                list.Add(ui);
            }
            else if (ui.transform.parent != parent)
            {
                // Passing false keeps the panel's local layout when it moves under the new parent.
                ui.transform.SetParent(parent, false);
            }
            ui.gameObject.SetActive(true);
            CanvasGroupManager.SetActive_cg(ui, true, true);
            if (setPosition && ui.transform is RectTransform rect) rect.anchoredPosition = anchoredPos;
            return ui;
        }

        /// <summary>
        /// 回收界面
        /// </summary>
        public void CollectObject(CanvasGroup cg)
        {
            if (cg != null) cg.gameObject.SetActive(false);
        }

        /// <summary>
        /// 回收该键下所有界面,isDestroy为true时销毁
        /// </summary>
        public void CollectObject_Key(string key, bool isDestroy)
        {
            if (!pool.ContainsKey(key)) return;
            foreach (CanvasGroup cg in pool[key])
            {
                if (cg == null) continue;
                if (isDestroy) Destroy(cg.gameObject); else cg.gameObject.SetActive(false);
            }
            if (isDestroy) pool[key].Clear();
        }

        /// <summary>
        /// 返回这些键下正在显示的界面
        /// </summary>
        public List<CanvasGroup> FindObjectFromKeys(List<string> keys)
        {
            List<CanvasGroup> result = new List<CanvasGroup>();
            foreach (string key in keys)
            {
                if (pool.ContainsKey(key)) result.AddRange(pool[key].FindAll(cg => cg != null && IsLive(cg)));
            }
            return result;
        }
    }
}
