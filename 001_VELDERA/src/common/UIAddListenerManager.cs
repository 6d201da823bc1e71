/*
 * Binds click or toggle handlers to controls found by child name under a root. Every listener
 * already on the event is removed first, so rebinding a reused panel leaves exactly one handler. A
 * missing control is logged and nothing is bound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace common {
    /// <summary>
    /// 查找子物体上的按钮并绑定事件,旧事件会被替换(提示框是复用的)
    /// </summary>
    public static class UIAddListenerManager
    {
        public static void Find_AddListener(Transform root, string childName, UnityAction action)
        {
            Button button = TransformHelper.GetComponentByChildName<Button>(root, childName);
            if (button == null) { Debug.LogError("未找到按钮 " + childName); return; }
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(action);
        }

        public static void Find_AddListener<T>(Transform root, string childName, UnityAction<T> action)
        {
            Toggle toggle = TransformHelper.GetComponentByChildName<Toggle>(root, childName);
            if (toggle == null) { Debug.LogError("未找到Toggle " + childName); return; }
            toggle.onValueChanged.RemoveAllListeners();
            // The action goes through object so the cast compiles; T must be bool or the cast
            // throws.
            toggle.onValueChanged.AddListener((UnityAction<bool>)(object)action);
        }
    }
}
