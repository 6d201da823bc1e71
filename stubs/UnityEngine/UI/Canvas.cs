// Stand-in for Unity's UI-related UnityEngine types: Canvas, CanvasGroup, CanvasRenderer, TextAnchor.
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>Groups the alpha and the interaction of a UI sub-tree.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    /// <summary>The renderer of a UI element: draws nothing, keeps its alpha.</summary>
    public sealed class CanvasRenderer : Component
    {
    }

    /// <summary>
    /// The root of a UI. A root canvas that is not in world space covers the screen: its RectTransform
    /// is kept at the screen's size (divided by the CanvasScaler's factor), so UI positions are pixels.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] int m_SortingOrder;
        [SerializeField] float m_ScaleFactor = 1f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; FitToScreen(); } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) return false;
                }
                return true;
            }
        }

        internal override void OnAwake() { FitToScreen(); }
        internal override void OnEnabled() { FitToScreen(); }
        internal override void OnUpdate() { FitToScreen(); }

        /// <summary>Lays a root screen-space canvas over the whole screen.</summary>
        internal void FitToScreen()
        {
            if (m_RenderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            if (scaler != null && scaler.enabled) m_ScaleFactor = scaler.ComputeScaleFactor();
            float s = m_ScaleFactor;
            Vector2 size = new Vector2(Screen.width / s, Screen.height / s);
            if (rt.anchorMin != Vector2.zero) rt.anchorMin = Vector2.zero;
            if (rt.anchorMax != Vector2.zero) rt.anchorMax = Vector2.zero;
            if (rt.pivot != new Vector2(0.5f, 0.5f)) rt.pivot = new Vector2(0.5f, 0.5f);
            if (rt.sizeDelta != size) rt.sizeDelta = size;
            Vector3 scale = new Vector3(s, s, s);
            if (rt.localScale != scale) rt.localScale = scale;
            Vector3 pos = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            if (rt.position != pos) rt.position = pos;
            if (rt.rotation != Quaternion.identity) rt.rotation = Quaternion.identity;
        }
    }
}
