/*
 * Builds a download list panel that can be collapsed and drives the entries in it. Init finds or
 * creates the panel under the UI parent and looks up its toggle, horizontal scroll view and
 * content container by child name. It wires the toggle to slide the scroll view and loads the
 * entry prefab. CreateLoadingGo then takes entries from the object pool into that container, and
 * SetStatus marks an entry's state by activating one of its children. Init has to run before the
 * other two methods, because they rely on Content and loadingGoPrefab.
 */
using common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DownLoadPanel_ScrollView : MonoSingleton<DownLoadPanel_ScrollView>
{
    public GameObject downLoadPanel_ScrollView;
    // LoadindGO的预设体名
    private string loadingGoName = "LoadindGO";

    private Toggle Switch;

    // ScrollView
    private RectTransform ScrollView_Hor;

    // “Content” 下载滚动视图 容器
    private Transform Content;

    // 下载滚动视图 ScrollView 高度
    private float ScrollViewHeight;

    // 单个下载滚动视图 预设体 路径包含名
    public GameObject loadingGoPrefab;

    // 初始化
    public override void Init()
    {
        base.Init();
        // The prefab is loaded and instantiated only when no panel was assigned beforehand; the
        // next line replaces the prefab reference with the instance in the scene.
        if (downLoadPanel_ScrollView == null)
        {
            // 加载预制体
            downLoadPanel_ScrollView = ResourcesManager_velmera.Load<GameObject>("DownLoadPanel_ScrollView");
            downLoadPanel_ScrollView = Object.Instantiate(downLoadPanel_ScrollView, UIFramework.UIManager.Instance.UIparent);
        }

        // Stops before the child lookups below, which dereference the panel's transform.
        if (downLoadPanel_ScrollView == null)
        {
            return;
        }
        //绑定 Toggle
        Switch = TransformHelper.FindChildByName(downLoadPanel_ScrollView.transform, "Toggle_switch")
            .GetComponent<Toggle>();

        // 获取 ScrollView 组件
        ScrollView_Hor = TransformHelper.FindChildByName(downLoadPanel_ScrollView.transform, "ScrollView_H")
            .GetComponent<RectTransform>();

        // 获取 Content 组件
        Content = TransformHelper.FindChildByName(downLoadPanel_ScrollView.transform, "Content");

        // 获取 ScrollView 高度
        ScrollViewHeight = ScrollView_Hor.rect.height;

        // Switch 开关 
        Switch.onValueChanged.AddListener(isOn =>
        {
            // On maps to anchored y 0 and off maps to the height measured once in Init, over 0.5
            // seconds; e.g. a 200-high view moves to y 200 when switched off.
            if (ScrollView_Hor != null)
            {
                //收起 隐藏 或者显示 ScrollView
                ScrollView_Hor.DOAnchorPosY(isOn ? 0 : ScrollViewHeight, 0.5f);
            }
        });
        //默认 ScrollView 隐藏起来
        Switch.isOn = false;
        // Loaded once here and reused by CreateLoadingGo for every pooled entry.
        loadingGoPrefab = ResourcesManager_velmera.Load<GameObject>(loadingGoName);
    }

    /// <summary>
    /// 创建下载界面 
    /// </summary>
    /// <returns></returns>
    public GameObject CreateLoadingGo()
    {
        // The prefab name serves as the pool key; each entry is parented under Content at zero
        // position with no rotation.
        return GameObjectPool.Instance.CreateObject(loadingGoName, loadingGoPrefab,
            Content,Vector3.zero,Quaternion.identity);
    }

    /// <summary>
    /// 设置不同状态对应的颜色
    /// </summary>
    /// <param name="loadingGo">LoadindGO</param>
    /// <param name="loadStatus">当前状态</param>
    public void SetStatus(GameObject loadingGo, LoadStatus loadStatus)
    {
        // Each child is one status visual, and only the child whose index equals the enum's
        // integer value (its hash code) stays active; e.g. status 2 shows child 2, and a value at
        // or past childCount hides them all.
        for (int i = 0; i < loadingGo.transform.childCount; i++)
        {
            //设置状态颜色
            loadingGo.transform.GetChild(i).gameObject.SetActive(i == loadStatus.GetHashCode());
        }
    }
}
