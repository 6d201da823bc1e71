/*
****************************************
* 文件名称：Painter_pen
* 功能说明：画笔--多笔绘制
****************************************
*/
using System.Collections.Generic;
using UnityEngine;
using VELDERA;
using Newtonsoft.Json;
using UnityEngine.EventSystems;

/// <summary>
/// 画笔--多笔绘制
/// </summary>
public class Painter_pen : common.MonoSingleton<Painter_pen>
{
    /// <summary>
    /// 画笔的材质
    /// </summary>
	public Material mat;

    /// <summary>
    /// 画笔离摄像机距离
    /// </summary>
    public float deep = 15f;

    /// <summary>
    /// 每个线条最近两个点之间得距离，绘制的点离得太近会很卡顿
    /// </summary>
    public float offsetDis = 0.1f;

    /// <summary>
    /// 当前画笔
    /// </summary>
    public LineRenderer lineRender;
    /// <summary>
    /// 当前画笔的点
    /// </summary>
    private List<Vector3> paintPos;

    /// <summary>
    /// World position of the press or of the last added point; a new point is added only once the
    /// pointer is farther than offsetDis from it.
    /// </summary>
    private Vector3 lastPos;

    /// <summary>
    /// 标记减少点的绘制
    /// </summary>
    private bool isPress= false;

    /// <summary>
    /// 当前线条开始时的颜色、透明度、宽度
    /// </summary>
    private float pressColorH, pressAlpha, pressWidth;

    /// <summary>
    /// 全部数据
    /// </summary>
    private LineRendersData dataAll;
    /// <summary>
    /// Every stroke shares this single material, and each stroke's colour comes from the vertex
    /// colours set in CreateLineRender. dataAll collects each finished stroke until SaveLineRender
    /// writes it out.
    /// </summary>
    private void Awake()
    {
        mat = new Material(Shader.Find("Legacy Shaders/Particles/Alpha Blended Premultiply"));

        dataAll = new LineRendersData();
        dataAll.datas = new List<LineData>();
    }
    void Start()
    {

    }

    /// <summary>
    /// 清空所有内容
    /// </summary>
    public void Clear()
    {

    }

    /// <summary>
    /// A press outside UI starts a new LineRenderer and point list. The press position becomes
    /// lastPos but is never added, so the first point appears only after the pointer moves. While
    /// the button is held, points are appended, and on release the stroke is recorded in dataAll.
    /// </summary>
    void Update()
    {

        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            paintPos = new List<Vector3>();
            // Colour, alpha and width are captured when the stroke starts, for the renderer and
            // the saved record alike; changing them mid-stroke affects only the next stroke.
            pressColorH = PainterManager.Instance.currentColorH;
            pressAlpha = PainterManager.Instance.currentAlpha;
            pressWidth = PainterManager.Instance.currentWidth;
            CreateLineRender(pressColorH, pressAlpha, pressWidth, Vector3.zero);
            lastPos = GetMousePosition();
            isPress = true;
        }

        // While the pointer is over UI the stroke only pauses; the release below still records it.
        if (isPress && !EventSystem.current.IsPointerOverGameObject())
        {
            if (lineRender)
            {
                // Compares squared distances so no square root is needed. With offsetDis 0.1 the
                // threshold is 0.01: a move of 0.08 (0.0064) adds nothing, while a move of 0.12
                // (0.0144) adds a point.
                if (Vector3.SqrMagnitude(lastPos - GetMousePosition()) > offsetDis * offsetDis)
                {
                    paintPos.Add(GetMousePosition());
                    lastPos = GetMousePosition();
                }

                // The whole point list is sent again on every frame the stroke is active.
                lineRender.positionCount = paintPos.Count;
                lineRender.SetPositions(paintPos.ToArray());
            }
        }

        if (Input.GetMouseButtonUp(0) && isPress)
        {
            isPress = false;
            LineData tmpLineData = new LineData();
            // For drawn strokes this is always zero, because Update creates each stroke at a local
            // position of zero.
            tmpLineData.lineRenderPos = Utils.Instance.ChangeToMVector3(lineRender.transform.localPosition);
            tmpLineData.colorH = pressColorH;
            tmpLineData.width = pressWidth;
            tmpLineData.alpha = pressAlpha;
            tmpLineData.list_paintPos = Utils.Instance.ChangeToMVector3_list(paintPos);
            dataAll.datas.Add(tmpLineData);
        }
    }

    /// <summary>
    /// 获取鼠标在世界坐标的位置
    /// </summary>
    /// <returns></returns>
    private Vector3 GetMousePosition()
    {
        //离屏幕常摄像机远的位置点
        return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, deep));

    }

    /// <summary>
    /// 保存线条数据
    /// </summary>
    public void SaveLineRender()
    {
        //保存线条
        string tmpStr = JsonConvert.SerializeObject(dataAll);
        print(tmpStr);
        // The path must match the one ReadPaint reads; each save overwrites the file with every
        // stroke since Awake.
        VELDERA.FileHelper.WriteFile(Application.persistentDataPath + "/painterData.json", tmpStr);
    }

    /// <summary>
    /// 创建线
    /// </summary>
    /// <returns></returns>
    public LineRenderer CreateLineRender(float colorH, float alpha, float width, Vector3 localPos)
    {
        // Each call makes a new stroke object under Root_Line at localPos, stores it as the
        // current lineRender and returns it; both the pen and ReadPaint build strokes through
        // here.
        GameObject go = new GameObject();
        go.transform.SetParent(PainterManager.Instance.Root_Line);
        go.transform.localPosition = localPos;
        lineRender = go.AddComponent<LineRenderer>();
        lineRender.material = mat;
        lineRender.alignment = LineAlignment.Local;
        // Points are read relative to the stroke object. Drawn points are world positions, so they
        // appear where they were drawn only while Root and Root_Line keep identity transforms.
        lineRender.useWorldSpace = false;
        Color tmpColor = PainterManager.Instance.ConvertColor(colorH);
        Color c = new Color(tmpColor.r, tmpColor.g, tmpColor.b, alpha);
        // The start and end colours are the same: the hue at full saturation and value, with the
        // given alpha.
        lineRender.SetColors(c, c);
        lineRender.SetWidth(width, width);
        return lineRender;
    }
}
