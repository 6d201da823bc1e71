/*
 * Lets the user pick a market, then an activity within that market, then a map within that
 * activity, and then loads that map's layout. OnInit requests the business list for the stored
 * coordinates, and the response fills three cascading dropdowns whose selections are tracked in
 * marketIndex, activityIndex and mapIndex. The login button copies the chosen ids into
 * CacheManager and requests the algorithm config. When that succeeds, the layout file is
 * downloaded, read back from disk and parsed, and the next panel is pushed while asset bundle
 * loading starts. Every failure closes the loading circle, after which users see a tip and
 * administrators go to the arrange panel.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UIFramework;
using UnityEngine;
using UnityEngine.UI;
using VELDERA;
using TORTAVIANetWork;
using DG.Tweening;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using common;

public class SelectPanel : BasePanel
{
    /// 登录按钮文本
    public Text Text_Login;

    /// 定位文本
    public Text Text_Location;

    /// 商场下拉框
    public Dropdown Dropdown_Market;

    /// 活动下拉框
    public Dropdown Dropdown_Activity;

    /// 地图下拉框
    public Dropdown Dropdown_Map;

    /// 提示
    public CanvasGroup TipPanel;

    /// 经度
    public float longitude = 118.794f;

    /// 纬度
    public float latitude = 31.981f;

    /// 商户列表返回数据
    private ReqGetBusinessList _reqGetBusiness = new ReqGetBusinessList();

    /// 商场序列
    private int marketIndex = 0;

    /// 活动序列
    private int activityIndex = 0;

    /// 地图序列
    private int mapIndex = 0;

    /// <summary>
    /// 进入时执行
    /// </summary>
    public override void OnEnter()
    {
        // FindTransform has to run before AddListener, because the dropdown listeners are attached
        // to the components it looks up.
        base.OnEnter();

        // 绑定组件
        FindTransform();

        // 添加监听
        AddListener();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public override void OnInit()
    {
        // Text_Login is read here, so it must already be bound, either by FindTransform or by an
        // assignment made beforehand.
        base.OnInit();

        // 进入编排按钮文本 || 角色类型 0管理员  1用户
        Text_Login.text =
            MonoSingleton<GameManagerRebuild>.Instance.roleType == RoleType.Administrators
                ? "进入编排"
                : "进入活动";

        // 获取商户列表
        HttpManager.Instance.GetBizAndActList(longitude, latitude, GetBizAndActListEvent);
    }

    /// <summary>
    /// 组件绑定
    /// </summary>
    private void FindTransform()
    {
        // 进入编排/进入活动
        Text_Login = TransformHelper.GetComponentByChildName<Text>(transform, "Text_Login");
        // 地址
        Text_Location = TransformHelper.GetComponentByChildName<Text>(transform, "Text_Location");
        // 商场下拉框
        Dropdown_Market = TransformHelper.GetComponentByChildName<Dropdown>(transform, "Dropdown_Market");
        // 活动下拉框
        Dropdown_Activity = TransformHelper.GetComponentByChildName<Dropdown>(transform, "Dropdown_Activity");
        // 地图下拉框
        Dropdown_Map = TransformHelper.GetComponentByChildName<Dropdown>(transform, "Dropdown_Map");
    }

    /// <summary>
    /// 添加监听事件
    /// </summary>
    private void AddListener()
    {
        // 进入(编排/活动)按钮
        UIAddListenerManager.Find_AddListener(transform, "Btn_Login", () =>
        {
            //判空
            try
            {
                // Any null list or out-of-range index in this chain throws, and the catch turns
                // that into a "cannot be empty" tip; ids assigned before the throw stay in
                // CacheManager. E.g. a market with a null activityList has its businessId stored,
                // then fails on the activity line.
                MonoSingleton<CacheManager>.Instance.businessId =
                    _reqGetBusiness.businessList[marketIndex].id;
                MonoSingleton<CacheManager>.Instance.activityId =
                    _reqGetBusiness.businessList[marketIndex].activityList[activityIndex].id;
                MonoSingleton<CacheManager>.Instance.mapId
                    = _reqGetBusiness.businessList[marketIndex].activityList[activityIndex].mapList[mapIndex].mapId;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                TipsPanel_Btn.Instance.CreateTip_OneBtn("商场、活动或地图不能为空",
                    TipsPanelType_OneBtn.TipPanel_OneBtn1);
                return;
            }

            // The config request uses the ids cached just above, and the circle shown next is
            // closed by DownLoadFileSuccess or DownLoadFileFailed at the end of the chain.
            HttpManager.Instance.GetDistinguishConfig(
                MonoSingleton<CacheManager>.Instance.activityId, MonoSingleton<CacheManager>.Instance.mapId,
                GetDistinguishConfigEvent);

            LoadingPanelManager.Instance.CreateLoadingPanel_Circle();
        });

        // 返回按钮监听
        UIAddListenerManager.Find_AddListener(transform, "Btn_Return", () =>
        {
            // The panel is popped only when the user confirms the two-button tip.
            TipsPanel_Btn.Instance.CreateTips_TwoBtn("是否返回登录?", () => { PanelManager.Instance.Pop(); },
                TipsPanelType_TwoBtn.TipPanel_TwoBtn1);
        });

        // 用户按钮监听
        UIAddListenerManager.Find_AddListener(transform, "Btn_User", () =>
        {
            // UserPanel is pushed on top, leaving this panel on the stack beneath it.
            PanelManager.Instance.Push(MainPanelType.UserPanel);
        });
        
        // 市场变化监听
        Dropdown_Market.onValueChanged.AddListener(MarketSwitch);

        // 活动切换
        Dropdown_Activity.onValueChanged.AddListener(SwitchingActivity);

        // 地图选择
        Dropdown_Map.onValueChanged.AddListener(MapSelect);
    }

    /// <summary>
    /// 获取商户列表事件
    /// </summary>
    /// <param name="code"></param>
    /// <param name="rspGetBusinessList"></param>
    private void GetBizAndActListEvent(string code, ReqGetBusinessList rspGetBusinessList)
    {
        // Only the string "0" counts as success; any other code clears cookies and calls a failure
        // handler that does nothing, so the dropdowns keep their previous contents.
        if ("0".Equals(code))
        {
            GetBizAndActListSuccess(rspGetBusinessList);
        }
        else
        {
            HttpHelper.Instance.clearCookies();
            Debug.LogError("获取商户列表失败");
            GetBizAndActListFailed();
        }
    }

    /// <summary>
    /// 请求成功
    /// </summary>
    /// <param name="rspGetBusinessList"></param>
    private void GetBizAndActListSuccess(ReqGetBusinessList rspGetBusinessList)
    {
        // 初始化下拉框
        Init_AllDropdown(rspGetBusinessList);
    }

    /// <summary>
    /// 请求失败
    /// </summary>
    private void GetBizAndActListFailed()
    {
    }

    /// <summary>
    /// 算法地址接口
    /// </summary>
    /// <param name="code"></param>
    /// <param name="rspServerMapConfig"></param>
    private void GetDistinguishConfigEvent(string code, RspServerMapConfig rspServerMapConfig)
    {
        // The config is cached before the download starts, and a null storage path is reported as
        // failure 1.
        if ("0".Equals(code))
        {
            MonoSingleton<CacheManager>.Instance.serverMapConfig = rspServerMapConfig;
            Debug.Log("获取算法地址成功");
            if (rspServerMapConfig.studioFileStoragePath != null)
            {
                // The JSON is saved to the local path held in CacheManager, and DownLoadFile_Event
                // reads it back from that same path.
                HttpManager.Instance.DownloadFile_json(rspServerMapConfig.studioFileStoragePath,
                    MonoSingleton<CacheManager>.Instance.studioFileStoragePath,
                    DownLoadFile_Event);
            }
            else
            {
                DownLoadFileFailed(1);
            }
        }
        else
        {
            // Failure 0 means the config request itself did not return "0".
            DownLoadFileFailed(0);
            Debug.LogError("获取算法地址失败 定位:GetDistinguishConfigEvent");
            HttpHelper.Instance.clearCookies();
        }
    }

    /// <summary>
    /// 编排文件请求
    /// </summary>
    /// <param name="code"></param>
    private void DownLoadFile_Event(string code)
    {
        // Both 200 and 304 are treated as usable, and in either case the file is read from the
        // local path.
        if ("200".Equals(code) || "304".Equals(code))
        {
            // 请求下载
            string layoutJson = FileHelper.ReadFile(MonoSingleton<CacheManager>.Instance.studioFileStoragePath);
            if (!string.IsNullOrEmpty(layoutJson))
            {
                print(layoutJson);
                // A non-empty file is parsed into the layout config; an empty or missing read is
                // failure 3, and any other response code is failure 2, which also clears cookies.
                SceneLayoutConfig sceneLayoutConfig = JsonConvert.DeserializeObject<SceneLayoutConfig>(layoutJson);
                DownLoadFileSuccess(sceneLayoutConfig);
            }
            else
            {
                DownLoadFileFailed(3);
            }
        }
        else
        {
            DownLoadFileFailed(2);
            Debug.LogError(code);
            HttpHelper.Instance.clearCookies();
        }
    }

    /// <summary>
    /// 编排文件请求成功
    /// </summary>
    /// <param name="sceneLayoutConfig"></param>
    private void DownLoadFileSuccess(SceneLayoutConfig sceneLayoutConfig)
    {
        // The loading circle is hidden before the role's next panel is pushed.
        LoadingPanelManager.Instance.CloseAllLoadingPanel();
        // Users go to the panel stored in userMainPanel. Every other role
        // goes to CreateMapScenePanel. The panel is pushed before LoadAB starts.
        PanelManager.Instance.Push(MonoSingleton<GameManagerRebuild>.Instance.roleType ==
                                   RoleType.User
            ? MonoSingleton<GameManagerRebuild>.Instance.userMainPanel
            : MainPanelType.CreateMapScenePanel);
        // 下载AB包
        MonoSingleton<ABLoad_Recognition>.Instance.LoadAB(sceneLayoutConfig);
    }

    /// <summary>
    /// 编排文件请求失败
    /// </summary>
    /// <param name="failedCode"></param>
    private void DownLoadFileFailed(int failedCode)
    {
        // Failure codes: 0 config request failed, 1 no download path, 2 download failed, 3 empty
        // file. Users get a tip matching the code, administrators go to ArrangePanel whatever the
        // code, and other roles see only the circle close.
        LoadingPanelManager.Instance.CloseAllLoadingPanel();
        if (MonoSingleton<GameManagerRebuild>.Instance.roleType == RoleType.User)
        {
            switch (failedCode)
            {
                //请求失败
                case 0:
                    TipsPanel_Btn.Instance.CreateTip_OneBtn(
                        "获取算法地址失败!检查网络环境",
                        TipsPanelType_OneBtn.TipPanel_OneBtn1);
                    break;
                //获取失败
                case 1:
                    TipsPanel_Btn.Instance.CreateTip_OneBtn(
                        "编排文件下载地址为空,检查是否开启或保存!",
                        TipsPanelType_OneBtn.TipPanel_OneBtn1);
                    break;
                //下载编排文件失败
                case 2:
                    TipsPanel_Btn.Instance.CreateTip_OneBtn(
                        "下载编排文件失败!!",
                        TipsPanelType_OneBtn.TipPanel_OneBtn1);
                    break;
                //编排代码为空
                case 3:
                    TipsPanel_Btn.Instance.CreateTip_OneBtn(
                        "编排文件为空,无法加载模型!!",
                        TipsPanelType_OneBtn.TipPanel_OneBtn1);
                    break;
            }
        }
        else if (MonoSingleton<GameManagerRebuild>.Instance.roleType == RoleType.Administrators)
        {
            // Administrators reach the arrange panel even when no layout could be loaded.
            PanelManager.Instance.Push(MainPanelType.ArrangePanel);
        }
    }

    /// <summary>
    /// 初始化下拉框
    /// </summary>
    /// <param name="rspGetBusinessList"></param>
    private void Init_AllDropdown(ReqGetBusinessList rspGetBusinessList)
    {
        // Clearing all three dropdowns first keeps a repeated response from appending to the old
        // items.
        Dropdown_Activity.options.Clear();
        Dropdown_Map.options.Clear();
        Dropdown_Market.options.Clear();
        // 市场列表
        _reqGetBusiness = rspGetBusinessList;
        // 商场下拉框 默认值
        Dropdown_Market.captionText.text = rspGetBusinessList.businessList[0].businessName;
        // 遍历商场列表
        for (var i = 0; i < rspGetBusinessList.businessList.Count; i++)
        {
            // 创建 第一项 选项数据
            var option = new Dropdown.OptionData();
            // One option per business, in list order, so an option index equals its businessList
            // index, which MarketSwitch and the login handler rely on; an empty businessList
            // already throws at the caption line above.
            option.text = rspGetBusinessList.businessList[i].businessName;
            // 添加 item
            Dropdown_Market.options.Add(option);
        }

        // 定位 text
        Text_Location.text = Dropdown_Market.options[0].text;
        // 加载至活动下拉框
        if (rspGetBusinessList.businessList[0].activityList != null)
        {
            // Only the first market's activities and its first activity's maps are loaded at
            // start; a non-null but empty activityList throws on [0].
            Dropdown_Activity.captionText.text = rspGetBusinessList.businessList[0].activityList[0].activityName;
            for (var i = 0; i < rspGetBusinessList.businessList[0].activityList.Count; i++)
            {
                var option = new Dropdown.OptionData();
                option.text = rspGetBusinessList.businessList[0].activityList[i].activityName;
                Dropdown_Activity.options.Add(option);
            }

            List<MapList> mapLists = rspGetBusinessList.businessList[0].activityList[0].mapList;
            RefreshMapDropDown(mapLists);
        }
        else
        {
            // With no activities, the activity caption is blanked and the map dropdown stays empty
            // from the clear above.
            Dropdown_Activity.captionText.text = "";
        }

        // 确保数据默认为 0
        Dropdown_Market.value = 0;
        // These assignments return the dropdowns to their first items, matching the captions
        // written above.
        Dropdown_Activity.value = 0;
        Dropdown_Map.value = 0;
    }

    /// <summary>
    /// 商场切换事件
    /// </summary>
    public void MarketSwitch(int index)
    {
        // Changing market clears both lower dropdowns and resets activityIndex and mapIndex to 0,
        // so they point at the first activity and map of the new market.
        Dropdown_Activity.ClearOptions();
        Dropdown_Activity.value = 0;
        Text_Location.text = Dropdown_Market.options[index].text;
        activityIndex = 0;//回归0
        Dropdown_Map.ClearOptions();
        Dropdown_Map.value = 0;
        mapIndex = 0;//回归0

        // marketIndex is set in both branches; with a null activity list the activity caption is
        // blank and no maps load, so the login button then ends in the catch tip.
        if (_reqGetBusiness.businessList[index].activityList != null)
        {
            marketIndex = index;
            Dropdown_Activity.captionText.text = _reqGetBusiness.businessList[index].activityList[0].activityName;
            for (var i = 0; i < _reqGetBusiness.businessList[index].activityList.Count; i++)
            {
                var option = new Dropdown.OptionData();
                option.text = _reqGetBusiness.businessList[index].activityList[i].activityName;
                Dropdown_Activity.options.Add(option);
            }

            // These are the maps of activity 0, which matches the activityIndex that was just
            // reset.
            List<MapList> mapLists = _reqGetBusiness.businessList[index].activityList[0].mapList;
            RefreshMapDropDown(mapLists);
        }
        else
        {
            marketIndex = index;
            Dropdown_Activity.captionText.text = "";
        }
    }

    /// <summary>
    /// 活动下拉框变化
    /// </summary>
    /// <param name="index"></param>
    public void SwitchingActivity(int index)
    {
        // Only the map dropdown is rebuilt, from the current market's chosen activity; mapIndex
        // returns to 0 for the fresh list.
        Dropdown_Map.ClearOptions();
        Dropdown_Map.value = 0;
        mapIndex = 0; //回归0
        List<MapList> mapLists = _reqGetBusiness.businessList[marketIndex].activityList[index].mapList;
        RefreshMapDropDown(mapLists);
        activityIndex = index;
    }

    public void MapSelect(int index)
    {
        // Map options are added in mapList order, so the dropdown index is used directly as the
        // list index.
        mapIndex = index;
    }

    public void RefreshMapDropDown(List<MapList> mapList)
    {
        // A null list blanks the caption and leaves the dropdown empty, and a non-null empty list
        // throws on [0].
        if (mapList != null)
        {
            Dropdown_Map.captionText.text = mapList[0].mapName;
            for (var i = 0; i < mapList.Count; i++)
            {
                var option = new Dropdown.OptionData();
                option.text = mapList[i].mapName;
                Dropdown_Map.options.Add(option);
            }
        }
        else
        {
            Dropdown_Map.captionText.text = "";
        }
    }
}
