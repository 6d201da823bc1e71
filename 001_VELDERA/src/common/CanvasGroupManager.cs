/*
 * Shows or hides a panel through its CanvasGroup's alpha, optionally switching interaction and
 * raycast blocking with it. A panel counts as showing only while its object is active in the
 * hierarchy and its alpha is above zero.
 */
using UnityEngine;

namespace common {
    /// <summary>
    /// 通过CanvasGroup显示或隐藏界面
    /// </summary>
    public static class CanvasGroupManager
    {
        /// <summary>
        /// 显示或隐藏,raycast为true时同时开关交互与射线检测
        /// </summary>
        public static void SetActive_cg(CanvasGroup canvasGroup, bool active, bool raycast = true)
        {
            if (canvasGroup == null) return;
            canvasGroup.alpha = active ? 1 : 0;
            if (raycast)
            {
                canvasGroup.interactable = active;
                canvasGroup.blocksRaycasts = active;
            }
        }

        /// <summary>
        /// 是否显示中
        /// </summary>
        public static bool GetActive_cg(this CanvasGroup canvasGroup)
        {
            return canvasGroup != null && canvasGroup.gameObject.activeInHierarchy && canvasGroup.alpha > 0;
        }
    }
}
