/*
 * Base lifecycle for UI panels: OnEnter ensures a CanvasGroup exists, OnInit tells
 * RecognitionManager that the panel's scene type was entered and records it as
 * GameManagerRebuild's current panel, OnExit reports the exit and hides the panel, and OnResume
 * shows it again and re-records it. OnExit and OnResume use canvasgroup, so OnEnter must have run
 * before them.
 */
using Model.UI;
using UnityEngine;

public class BasePanel : MonoBehaviour
{
    public MainPanelType mainPanelType;

    public CanvasGroup canvasgroup;

    /// <summary>
    /// 场景类型
    /// </summary>
    public PanelSceneType panelSceneType = PanelSceneType.Normal;

    public virtual void OnEnter()
    {
        canvasgroup =common.TransformHelper.GetOrAddComponent<CanvasGroup>(this.transform);
    }


    /// <summary>
    /// 界面打开后初始化
    /// </summary>
    public virtual void OnInit()
    {

        //如果是识别场景
        common.MonoSingleton<RecognitionManager>.Instance.panelEnterExitCheck(panelSceneType, true);

        //记录现在
        common.MonoSingleton<GameManagerRebuild>.Instance.currentPanel = panelSceneType;
    }

    /// <summary>
    /// 界面被隐藏
    /// </summary>
    /// <param name="isActive">是否加遮挡</param>
    public virtual void OnExit(bool isActive = false)
    {
        //如果是识别场景
        common.MonoSingleton<RecognitionManager>.Instance.panelEnterExitCheck(panelSceneType, false);

        // With isActive true the panel stays visible but stops receiving clicks; otherwise
        // CanvasGroupManager deactivates it.
        if (isActive)
            canvasgroup.blocksRaycasts = false;
        else
            common.CanvasGroupManager.SetActive_cg(canvasgroup, false, true);

        
    }

    /// <summary>
    /// 重新加载当前界面
    /// </summary>
    public virtual void OnResume()
    {
        common.CanvasGroupManager.SetActive_cg(canvasgroup, true, true);
        common.MonoSingleton<GameManagerRebuild>.Instance.currentPanel = panelSceneType;


    }
}
