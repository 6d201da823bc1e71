/// <summary>
/// 主界面类型,成员名即Resources下的预制体名
/// </summary>
public enum MainPanelType
{
    LoginPanel,
    SelectPanel,
    UserPanel,
    PhotoPanel,
    ArrangePanel,
    CreateMapScenePanel,
    PainterPanel,
}

/// <summary>
/// 界面场景类型
/// </summary>
public enum PanelSceneType
{
    Normal,
    ArRecognition,
}

/// <summary>
/// 加载面板类型,成员名即预制体名
/// </summary>
public enum LoadingPanelType
{
    LoadingPanel1_Circle,
}

/// <summary>
/// 单按钮提示框,成员名即预制体名与缓存池键
/// </summary>
public enum TipsPanelType_OneBtn
{
    TipPanel_OneBtn1,
}

/// <summary>
/// 双按钮提示框
/// </summary>
public enum TipsPanelType_TwoBtn
{
    TipPanel_TwoBtn1,
    TipPanel_TwoBtn2,
}

/// <summary>
/// 带输入框的双按钮提示框
/// </summary>
public enum TipsPanelType_TwoBtn_Input
{
    TipPanel_TwoBtn_Input1,
}

/// <summary>
/// 模型按钮的加载状态
/// </summary>
public enum LoadType
{
    Downloading,
    ABLoading,
    _default,
}

/// <summary>
/// 下载条目状态,值即LoadindGO下显示的子物体序号
/// </summary>
public enum LoadStatus
{
    Downloading,
    Loading,
    Completed,
}
