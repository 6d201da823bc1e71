/*
 * Handles a click on a model button. While that model is downloading it offers to cancel, and
 * while it is loading it refuses. If an active pooled copy already exists it asks before adding
 * another. It then loads the model through LoadABFromLocal and, if that fails, downloads it with
 * LoadABFromServer and loads it locally again. Each model's phase is kept in loadTypeCache and
 * shown on the button's Toggle, Slider and ABLoading child. The object is created only if
 * PanelManager's _returnCount has not changed since the click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VELDERA;
using common;

public class ABLoad_BtnClick : MonoSingleton<ABLoad_BtnClick>
{


    /// <summary>
    /// Phase per modelId. Finished loads reset their entry to _default rather than removing it, so
    /// an existing key alone does not mean the model is busy.
    /// </summary>
    public Dictionary<string, LoadType> loadTypeCache;
    /// <summary>
    /// Creates the cache. LoadAB reads loadTypeCache at once, so this must have run first.
    /// </summary>
    public override void Init()
    {
        base.Init();
        loadTypeCache = new Dictionary<string, LoadType>();
    }

    public void LoadAB(ModelConfig config, CanvasGroup btn)
    {
        if (loadTypeCache.ContainsKey(config.modelId))
        {
            switch (loadTypeCache[config.modelId])
            {
                case LoadType.Downloading:
                    // The dialog is offered only while downloadCache still holds the request.
                    // Otherwise the click is dropped, and the callback checks again in case the
                    // download ended while the dialog was open.
                    if (ArrangeObjectManager.Instance.downloadCache.ContainsKey(config.modelId))
                    {
                        TipsPanel_Btn.Instance.CreateTips_TwoBtn("文件下载中,是否取消下载", () =>
                        {
                            if (ArrangeObjectManager.Instance.downloadCache.ContainsKey(config.modelId))
                            {
                                ArrangeObjectManager.Instance.downloadCache[config.modelId].Abort();
                                TipPanel_Text.Instance.TipCreate_Text_auto("下载已取消", TipType_text.Tip_Text_Auto1);
                            }
                        }, TipsPanelType_TwoBtn.TipPanel_TwoBtn1, true);
                    }
                    return;
                case LoadType.ABLoading:
                    TipPanel_Text.Instance.TipCreate_Text_auto("模型加载中请稍后....", TipType_text.Tip_Text_Auto1);
                    return;
            }
        }

        // Any other phase, or no entry, falls through to here.
        if (GameObjectPool.Instance.FindActiveObject(config.modelId))
        {
            TipsPanel_Btn.Instance.CreateTips_TwoBtn("检测到已有此模型,是否重复添加?", () =>
            {
                LoadABObject(config, btn);
            }, TipsPanelType_TwoBtn.TipPanel_TwoBtn1, true);
        }
        else
        {
            LoadABObject(config, btn);
        }

    }

    private void LoadABObject(ModelConfig config, CanvasGroup btn)
    {
        int current_returnCount = UIFramework.PanelManager.Instance._returnCount;//记录进入时状态,防止还未等到返回执行下一步
        // The true argument includes inactive children, since the toggle or slider may be hidden.
        // Any of the three lookups can be null, and each later use checks for that.
        Toggle toggle = btn.GetComponentInChildren<Toggle>(true);
        Slider slider = btn.GetComponentInChildren<Slider>(true);
        Transform ABloading = btn.transform.FindChildByName("ABLoading");

        // The first callback runs when loading starts and the second with the result. A failed
        // local load falls back to the server.
        ArrangeObjectManager.Instance.LoadABFromLocal(config,() =>
        {
            print("开始加载ab");
            if (toggle != null) toggle.gameObject.SetActive(false);
            if (ABloading != null)
            {
                ABloading.gameObject.SetActive(true);
            }
            loadTypeCache.Set_Value(config.modelId, LoadType.ABLoading);
        }, (bool loadSuccess) =>
        {
            if (toggle != null)
            {
                toggle.gameObject.SetActive(true);
            }
            if (ABloading != null)
            {
                ABloading.gameObject.SetActive(false);
            }
            // The entry is reset before branching, so a later click is not blocked if this load
            // failed.
            loadTypeCache.Set_Value(config.modelId, LoadType._default);
            if (loadSuccess)
            {
                // For example, with 3 captured at the click and still 3 now, the object is
                // created. If a panel was returned from in between, it stays in memory only.
                if (current_returnCount == UIFramework.PanelManager.Instance._returnCount)
                    ArrangeObjectManager.Instance.CreateObject(config);
                else
                    Debug.Log("本地加载成功,已存放在内存,因为退出无法实例化");

                if (toggle != null)
                {
                    toggle.isOn = true;
                }
            }
            else
            {

                LoadFromServer(config, toggle, slider, current_returnCount);
            }
        });
    }

    private void LoadFromServer(ModelConfig config, Toggle toggle, Slider slider, int current_returnCount)
    {
        // Every progress tick marks the model Downloading, which is what lets LoadAB offer
        // cancellation. Progress is divided by 100 for the slider, so 45 shows as 0.45.
        ArrangeObjectManager.Instance.LoadABFromServer(config, (float progress) =>
        {
            if (slider != null)
            {
                slider.value = progress / 100;
                if (slider.gameObject.activeSelf == false) slider.gameObject.SetActive(true);
                if (toggle != null) toggle.gameObject.SetActive(false);
            }
            loadTypeCache.Set_Value(config.modelId, LoadType.Downloading);

        }, (bool downloadSuccess) =>
        {
            if (slider != null) slider.gameObject.SetActive(false);
            loadTypeCache.Set_Value(config.modelId, LoadType._default);
            if (downloadSuccess)
            {
                // No start callback is passed, so the toggle and ABLoading child are not switched
                // for this second load. Creation is again gated on _returnCount.
                ArrangeObjectManager.Instance.LoadABFromLocal(config, null, (bool loadSuccess) =>
                {
                    if (loadSuccess)
                    {
                        if (current_returnCount == UIFramework.PanelManager.Instance._returnCount)
                            ArrangeObjectManager.Instance.CreateObject(config);
                        else
                            Debug.Log("本地加载成功,已存放在内存,因为退出无法实例化");
                    }
                    else
                        TipPanel_Text.Instance.TipCreate_Text_auto("服务器下载的资源无法加载,检查上传的资源是否准确", TipType_text.Tip_Text_Auto1);

                });

                print("下载完成");
                // This runs right after starting the local load, not inside its callback, so the
                // toggle is turned on whatever loadSuccess turns out to be.
                if (toggle != null)
                {
                    toggle.gameObject.SetActive(true);
                    toggle.isOn = true; //下载后出现toggle 直接设为on  在下载过程中toggle是false
                }
            }
            else
            {
                // A failed download restores the toggle and leaves the entry at _default, so the
                // user can click again to retry.
                if (toggle != null) toggle.gameObject.SetActive(true);
                print("下载失败");
            }
        });
    }
}
