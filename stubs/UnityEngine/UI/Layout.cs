// Stand-in for Unity's UI layout and canvas helpers (CanvasScaler, GraphicRaycaster).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] float m_MatchWidthOrHeight;

        /// <summary>The canvas scale for the current screen, by Unity's formulas.</summary>
        internal float ComputeScaleFactor()
        {
            // ConstantPhysicalSize also takes the fixed factor here, while Unity derives that
            // mode's scale from the screen's dpi.
            if (m_UiScaleMode != ScaleMode.ScaleWithScreenSize) return m_ScaleFactor;
            float w = Screen.width, h = Screen.height;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand:
                    return Mathf.Min(w / m_ReferenceResolution.x, h / m_ReferenceResolution.y);
                case ScreenMatchMode.Shrink:
                    return Mathf.Max(w / m_ReferenceResolution.x, h / m_ReferenceResolution.y);
                default:
                    float logWidth = Mathf.Log(w / m_ReferenceResolution.x, 2f);
                    float logHeight = Mathf.Log(h / m_ReferenceResolution.y, 2f);
                    return Mathf.Pow(2f, Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight));
            }
        }
    }

    /// <summary>Lets the pointer reach the graphics of its canvas.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
