using System.Collections.Generic;
using VELDERA;
using UnityEngine;


/// <summary>
/// 全部线条信息集合
/// </summary>
public class LineRendersData
{
    /// <summary>
    /// 线条根节点
    /// </summary>
    public MVector3 rootPos = new MVector3();

    /// <summary>
    /// 每一根线条的数据
    /// </summary>
    public List<LineData> datas = new List<LineData>();
}
