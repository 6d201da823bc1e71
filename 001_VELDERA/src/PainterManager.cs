/*
 * Holds the current brush hue, alpha and width, which PainterPanel writes and Painter_pen reads at
 * the start of each stroke. It also lazily creates the scene parents that strokes hang under: Root
 * at the world origin, and Root_Line as Root's child. Reading Root_Line therefore creates Root as
 * well.
 */
using UnityEngine;

public class PainterManager : common.MonoSingleton<PainterManager>
{
    public Color ConvertColor(float colorH)
    {
        // Saturation and value are fixed at full, so only hue in the range 0 to 1 picks the
        // colour; 0 and 1 both give red.
        return Color.HSVToRGB(colorH, 1, 1);

    }

    /// <summary>
    /// 当前画笔宽度
    /// </summary>
	public float currentWidth;

    private Transform root;
    public Transform Root
    {
        get
        {
            if (root == null)
            {
                GameObject obj = new GameObject("Root");
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                root = obj.transform;
            }
            return root;
        }
    }
    private Transform root_line;
    public Transform Root_Line
    {
        get
        {
            if (root_line == null)
            {
                GameObject obj = new GameObject("Root_Line");
                // Placed under Root with identity local values, so it takes Root's transform.
                obj.transform.SetParent(Root);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                root_line = obj.transform;
            }
            return root_line;
        }
    }

    /// <summary>
    /// 当前画笔颜色-H值
    /// </summary>
    public float currentColorH = 1;

    /// <summary>
    /// 当前画笔的透明度
    /// </summary>
    public float currentAlpha = 1;
}
