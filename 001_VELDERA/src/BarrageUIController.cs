using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 弹幕界面控制:弹幕面板、颜色面板、弹幕设置面板和弹幕按钮图标
/// </summary>
public class BarrageUIController : MonoBehaviour
{
    public static BarrageUIController Instance;

    //弹幕面板
    public GameObject BarragePanel;
    //弹幕颜色面板
    public GameObject ColorPanel;
    //弹幕设置面板
    public GameObject BarrageSettingPanel;
    //弹幕按钮上的图标
    public Image ControlPanelIcon;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 关闭弹幕界面
    /// </summary>
    public void OnDisable()
    {
        HideBarrage();
        ResetUIDisplay();
        ResetBarrageSettingPanel();
    }

    /// <summary>
    /// 隐藏弹幕面板和颜色面板
    /// </summary>
    public void HideBarrage()
    {
        if (BarragePanel != null)
        {
            BarragePanel.SetActive(false);
        }
        if (ColorPanel != null)
        {
            ColorPanel.SetActive(false);
        }
    }

    /// <summary>
    /// 弹幕按钮图标恢复为关闭状态
    /// </summary>
    public void ResetUIDisplay()
    {
        Sprite closeSprite = Resources.Load<Sprite>("icon_弹幕框_关闭");
        if (ControlPanelIcon != null && closeSprite != null)
        {
            ControlPanelIcon.sprite = closeSprite;
        }
    }

    /// <summary>
    /// 隐藏弹幕设置面板
    /// </summary>
    public void ResetBarrageSettingPanel()
    {
        if (BarrageSettingPanel != null)
        {
            BarrageSettingPanel.SetActive(false);
        }
    }
}
