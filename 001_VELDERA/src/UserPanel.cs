/*
 * Handles the user panel. About shows a Description overlay that closes when clicked, Return pops
 * this panel, and Exit asks for confirmation and then pops two panels, this one and the one
 * beneath it.
 */
using common;
using DG.Tweening;
using UIFramework;
using UnityEngine;
using UnityEngine.UI;

public class UserPanel : BasePanel
{
    public Button Description;

    public override void OnEnter()
    {
        base.OnEnter();
        AddListener();
    }

    /// <summary>
    /// 添加监听事件
    /// </summary>
    void AddListener()
    {
        Transform description = TransformHelper.FindChildByName(transform, "Description");
        // TryGetComponent writes into the Description field itself, so when the child is found the
        // field is replaced by that child's Button.
        if (description != null && description.TryGetComponent(out Description))
        {
            UIAddListenerManager.Find_AddListener(transform, "Btn_About", () =>
            {
                description.gameObject.SetActive(true);
            });
        }

        // Registered even when the lookup above failed, so Description must then already hold a
        // Button or this line throws.
        Description.onClick.AddListener(() =>
        {
            Description.gameObject.SetActive(false);
        });

        // 返回
        UIAddListenerManager.Find_AddListener(transform, "Btn_Return", () => PanelManager.Instance.Pop());

        // 退出
        UIAddListenerManager.Find_AddListener(transform, "Btn_Exit", () =>
        {   
            TipsPanel_Btn.Instance.CreateTips_TwoBtn("是否退出到登录界面?", () =>
            {
                // The two pops remove this panel and then the panel that pushed it.
                PanelManager.Instance.Pop();
                PanelManager.Instance.Pop();

            }, TipsPanelType_TwoBtn.TipPanel_TwoBtn2);
        });
    }
}
