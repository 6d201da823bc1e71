/*
 * Keeps one loading panel per LoadingPanelType, each created from a resource prefab named after
 * the type and placed under the UI parent. CreateLoadingPanel_Circle reuses the cached panel or
 * creates it, brings it to the front and types an optional message into its LoadingContent child.
 * CloseAllLoadingPanel hides the cached panels without destroying them, so the next call reuses
 * them. Init must run first because it creates the cache.
 */
using System.Collections.Generic;
using common;
using DG.Tweening;
using UIFramework;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanelManager : MonoSingleton<LoadingPanelManager>
{
    /// 缓存加载面板
    private Dictionary<LoadingPanelType, GameObject> Dic_LoadingPanel;

    /// 下载滚动视图 
    public DownLoadPanel_ScrollView downLoadPanel_ScrollView;

    /// 下载滚动视图 预制体名
    public string DownLoadPanel_ScrollView_PrefabName = "DownLoadPanel_ScrollView";

    public override void Init()
    {
        base.Init();
        // Both panel methods index this dictionary, so they throw if called before Init.
        Dic_LoadingPanel = new Dictionary<LoadingPanelType, GameObject>();
    }

    /// <summary>
    /// 创建载入圆圈面板
    /// </summary>
    public void CreateLoadingPanel_Circle(LoadingPanelType loadingPanelType = LoadingPanelType.LoadingPanel1_Circle,
        string LoadingContent = "")
    {
        //如果缓存中没有
        if (!Dic_LoadingPanel.ContainsKey(loadingPanelType) || Dic_LoadingPanel[loadingPanelType].gameObject == null)
        {
            //加载预制体 
            var prefab = ResourcesManager_velmera.Load<GameObject>(loadingPanelType.ToString());
            // The resource name is the enum member's name, e.g. LoadingPanel1_Circle.
            var loadingPanel = Object.Instantiate(prefab, UIManager.Instance.UIparent);

            //保存至缓存
            if (!Dic_LoadingPanel.ContainsKey(loadingPanelType))
                Dic_LoadingPanel.Add(loadingPanelType, loadingPanel);
            else
                Dic_LoadingPanel[loadingPanelType] = loadingPanel;
        }

        Dic_LoadingPanel[loadingPanelType].SetActive(true);
        // Moving the panel to the last sibling draws it above the other children of the same
        // parent.
        Dic_LoadingPanel[loadingPanelType].transform.SetAsLastSibling();

        // Without a LoadingContent child the panel still shows, but no text is set.
        var loadingContent = TransformHelper.FindChildByName(Dic_LoadingPanel[loadingPanelType].transform, "LoadingContent");
        if (loadingContent == null)
        {
            print("loading界面未找到 LoadingContent 物体  无法设置文本内容");
            return;
        }

        if (loadingContent.TryGetComponent(out Text LoadingText))
        {
            // A null or empty message hides the label, so only the circle is shown.
            if (string.IsNullOrEmpty(LoadingContent))
            {
                LoadingText.gameObject.SetActive(false);
            }
            else
            {
                LoadingText.gameObject.SetActive(true);
                // The text is cleared first so that DOText types the message plus "..." from empty
                // over one second, instead of morphing from the previous message.
                LoadingText.text = string.Empty;
                LoadingText.DOText(LoadingContent + "...", 1);
            }

                
        }
    }

    /// <summary>
    /// 关闭所有载入面板
    /// </summary>
    public void CloseAllLoadingPanel()
    {
        foreach (LoadingPanelType type in Dic_LoadingPanel.Keys)
        {
            // Null entries are skipped, and every entry stays in the cache for reuse.
            if (Dic_LoadingPanel[type] != null)
            {
                Dic_LoadingPanel[type].SetActive(false);
            }
        }
    }

    /// <summary>
    /// 创建下载界面 在 parent 下面
    /// </summary>
    /// <param name="parent">要创建的parent物体</param>
    private void CreateLoadingPanel_loadStatusTop(Transform parent)
    {
        // The scroll view prefab is instantiated under parent only while the
        // downLoadPanel_ScrollView field is null.
        if (downLoadPanel_ScrollView == null)
        {
            //加载预制体 
            GameObject prefab = ResourcesManager_velmera.Load<GameObject>(DownLoadPanel_ScrollView_PrefabName);
            Object.Instantiate(prefab, parent);
        }
    }
}
