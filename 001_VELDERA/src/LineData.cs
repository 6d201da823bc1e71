using System.Collections.Generic;
using VELDERA;
using UnityEngine;

/// <summary>
/// 每一根线条的信息
/// </summary>
public class LineData
{
    /// <summary>
    /// 线条父节点的localposition
    /// </summary>
	public MVector3 lineRenderPos = new MVector3();
    /// <summary>
    /// 色相
    /// </summary>
    public float colorH;
    /// <summary>
    /// 透明度
    /// </summary>
    public float alpha;
    /// <summary>
    /// 线条宽度
    /// </summary>
    public float width;

    /// <summary>
    /// 线条位置点
    /// </summary>
    public List<MVector3> list_paintPos = new List<MVector3>();
}
