/*
 * Rebuilds saved strokes on Start. It reads painterData.json from persistentDataPath, moves
 * Root_Line to the saved root position, and recreates each line through
 * Painter_pen.CreateLineRender with its saved hue, alpha, width, position and points.
 */
using UnityEngine;
using Newtonsoft.Json;
using VELDERA;

public class ReadPaint : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        ReadPaintFromLocal();
    }

    /// <summary>
    /// 从本地读取笔迹数据
    /// </summary>
    public void ReadPaintFromLocal()
    {
        var lineStr = VELDERA.FileHelper.ReadFile(Application.persistentDataPath + "/painterData.json");
        var lineData = JsonConvert.DeserializeObject<LineRendersData>(lineStr);
        PainterManager.Instance.Root_Line.transform.localPosition = Utils.Instance.ChangeToVector3(lineData.rootPos);
        for (int i = 0; i < lineData.datas.Count; i++)
        {
            // Each call also leaves Painter_pen.lineRender pointing at the most recently rebuilt
            // line.
            var lineRender = Painter_pen.Instance.CreateLineRender(lineData.datas[i].colorH, lineData.datas[i].alpha, lineData.datas[i].width, Utils.Instance.ChangeToVector3(lineData.datas[i].lineRenderPos));
            lineRender.positionCount = lineData.datas[i].list_paintPos.Count;
            lineRender.SetPositions(Utils.Instance.ChangeToVector3_list(lineData.datas[i].list_paintPos).ToArray());
        }
    }
}
