/*
 * Drives the AR arrangement screen: a list of model preview buttons, plus tools to move, rotate,
 * scale, save and delete placed objects, take screenshots and record video. OnEnter marks the
 * panel as an ArRecognition scene, loads the placeholder sprite, finds the preview container and
 * the recording toggle, and wires the buttons. OnInit then enables the shared TransformGizmo and
 * requests the model list, and the list's callback builds the preview buttons. The selected object
 * is shared through the static TransformGizmo.hitObj, and placement calls go to
 * ArrangeObjectManager. GetDistinguishConfigEvent chains into DownLoadFile_Event to fetch a saved
 * layout file and load it through ABLoad_Recognition.
 */
using common;

using RuntimeGizmos;


using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UnityImageLoader;

using VELDERA;
using TORTAVIANetWork;

using Model.UI;
public class ArrangePanel : BasePanel
{
    Transform previewParent;
    /// <summary>
    /// Placeholder sprite shown on a preview button while its thumbnail is fetched; it is loaded in
    /// OnEnter, so Init_previewBtn relies on OnEnter having run first.
    /// </summary>
    Sprite sprite_btnpreview;
    /// <summary>
    /// Recording toggle: its listener from AddListener starts native recording when it turns on and
    /// stops it when it turns off.
    /// </summary>
    Toggle Transcribe;
    List<VirtualObject> list;

    public override void OnEnter()
    {
        base.OnEnter();

        // Set after base.OnEnter and before OnInit, because the base OnInit passes panelSceneType
        // to RecognitionManager and records it as the current panel; without it the panel would
        // register as Normal.
        panelSceneType = PanelSceneType.ArRecognition;
        sprite_btnpreview = Resources.Load<Sprite>("Texture/BtnPreview/Sprite_btnPreview");
        FindTransform();
        AddListener();

    }

    public override void OnInit()
    {
        base.OnInit();


        // The gizmo is enabled only while this panel is active; OnExit switches it off again.
        MonoSingleton<TransformGizmo>.Instance.enabled = true;
        // Starts the async model-list request; the preview buttons are built in
        // GetResourceModelListEvent when the answer arrives.
        GetResourceModelList(MonoSingleton<CacheManager>.Instance.businessId);

    }

    public override void OnExit(bool isActive = false)
    {
        // Passes false whatever isActive was, so the base hides the panel through
        // CanvasGroupManager instead of only blocking raycasts.
        base.OnExit(false);
        MonoSingleton<TransformGizmo>.Instance.enabled = false;
        // Hands the Button_Preview objects created by Init_previewBtn back to the pool by their
        // key.
        MonoSingleton<GameObjectUIPool>.Instance.CollectObject_Key("Button_Preview", false);


    }

    void FindTransform()
    {

        previewParent = TransformHelper.FindChildByName(transform, "PreviewContent");
        Transcribe = TransformHelper.FindChildByName(transform, "Transcribe").GetComponent<Toggle>();
    }

    void AddListener()
    {
        UIAddListenerManager.Find_AddListener(transform, "Btn_Return", () =>
        {
            string tip = "是否返回活动选择?";
            // While recording is on, the prompt warns that returning will end it.
            if (Transcribe.isOn) tip = "录制中,是否结束录制并返回?";
            MonoSingleton<TipsPanel_Btn>.Instance.CreateTips_TwoBtn(tip, () =>
            {
                MonoSingleton<UIFramework.PanelManager>.Instance.Pop();
                // Setting isOn to false after popping fires the toggle listener only if it was on,
                // which stops native recording and shows the finished tip; if it was already off,
                // nothing happens.
                Transcribe.isOn = false;
            }, TipsPanelType_TwoBtn.TipPanel_TwoBtn1, true);
        });

        UIAddListenerManager.Find_AddListener(transform, "Move", () =>
         {
             // Move, Rotate and Scale only switch the gizmo's handle mode.
             MonoSingleton<TransformGizmo>.Instance.transformType = TransformType.Move;
         });
        UIAddListenerManager.Find_AddListener(transform, "Rotate", () =>
        {
            MonoSingleton<TransformGizmo>.Instance.transformType = TransformType.Rotate;
        });
        UIAddListenerManager.Find_AddListener(transform, "Scale", () =>
        {
            MonoSingleton<TransformGizmo>.Instance.transformType = TransformType.Scale;
        });
        //保存虚拟物体
        UIAddListenerManager.Find_AddListener(transform, "Save", () =>
        {
            MonoSingleton<ArrangeObjectManager>.Instance.SaveVirtualObject();
        });
        //删除选中物体
        UIAddListenerManager.Find_AddListener(transform, "Delete", () =>
        {
            print(TransformGizmo.hitObj);
            // TransformGizmo.hitObj is the static selected object; deletion is offered only when
            // one exists, otherwise a "nothing selected" tip appears.
            if (TransformGizmo.hitObj != null)
            {
                MonoSingleton<TipsPanel_Btn>.Instance.CreateTips_TwoBtn("是否删除选中物体", () =>
                {
                    MonoSingleton<ArrangeObjectManager>.Instance.DeleteVirtualObject(TransformGizmo.hitObj);
                    // Clearing hitObj and the gizmo targets after deletion stops the gizmo from
                    // pointing at the removed object, and makes the next Delete press report that
                    // nothing is selected.
                    TransformGizmo.hitObj = null;
                    MonoSingleton<TransformGizmo>.Instance.ClearTargets(true);

                }, TipsPanelType_TwoBtn.TipPanel_TwoBtn1, true);
            }
            else
            {
                MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("未选中物体", TipType_text.Tip_Text_Auto1);
            }
        });
        //保存图片
        UIAddListenerManager.Find_AddListener(transform, "ScreenCapture", () =>
        {
            // The screenshot is saved by native code, and the tip is shown as soon as the call
            // returns.
            VELDERA.NativeInterface.saveImageToLocal();
            MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("图片已保存", TipType_text.Tip_Text_Auto1);
        });
        //录制视频
        Transcribe.onValueChanged.AddListener((bool ison) =>
        {
            // ison is the toggle's new state, so each change either starts or stops native
            // recording.
            if (ison)
            {
                VELDERA.NativeInterface.startRecord();

                MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("开始录制..", TipType_text.Tip_Text_Auto1);
            }

            else
            {
                VELDERA.NativeInterface.stopRecord();
                MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("录制完成..", TipType_text.Tip_Text_Auto1);


            }
        });

        // Revocation and Reform only show a "feature not available" tip.
        UIAddListenerManager.Find_AddListener(transform, "Revocation", () =>
        {
            MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("功能未开放", TipType_text.Tip_Text_Auto1);
        });

        UIAddListenerManager.Find_AddListener(transform, "Reform", () =>
        {
            MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("功能未开放", TipType_text.Tip_Text_Auto1);
        });

    }




    #region getwork
    void GetDistinguishConfigEvent(string code, RspServerMapConfig rspServerMapConfig)
    {
        // Code "0" marks success; any other code logs an error and clears the HTTP cookies.
        if (("0").Equals(code))
        {
            MonoSingleton<CacheManager>.Instance.serverMapConfig = rspServerMapConfig;
            Debug.Log("获取算法地址成功");
            // A null storage path means the map has no saved arrangement, so nothing is
            // downloaded; otherwise the download result arrives in DownLoadFile_Event.
            if (rspServerMapConfig.studioFileStoragePath != null)
            {
                MonoSingleton<HttpManager>.Instance.DownloadFile_json(rspServerMapConfig.studioFileStoragePath
                   , MonoSingleton<CacheManager>.Instance.studioFileStoragePath, DownLoadFile_Event);
            }
            else
            {
                Debug.Log("无编排文件可下载,此地图无 历史编排 ");
            }

        }
        else
        {
            Debug.LogError("获取算法地址失败 定位:GetDistinguishConfigEvent");
            HttpHelper.Instance.clearCookies();
        }
    }

    void DownLoadFile_Event(string code)
    {
        // 200 and 304 are both treated as success, and in either case the file at
        // studioFileStoragePath is read back.
        if ("200".Equals(code) || "304".Equals(code))
        {
            print("下载编排数据文件成功,下一步加载编排模型");
            var data = FileHelper.ReadFile(MonoSingleton<CacheManager>.Instance.studioFileStoragePath);
            // An empty or missing file skips loading; otherwise the JSON is deserialized into a
            // SceneLayoutConfig and handed to ABLoad_Recognition.
            if (!string.IsNullOrEmpty(data))
            {
                print(data);
                SceneLayoutConfig sceneLayoutConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<SceneLayoutConfig>(data);
                MonoSingleton<ABLoad_Recognition>.Instance.LoadAB(sceneLayoutConfig);
            }
        }
        else
        {
            Debug.LogError("无法下载编排模型文件 定位:downLoadFile_Event , 报错信息:" + code);
            Debug.LogError(code);
            HttpHelper.Instance.clearCookies();
        }
    }

    public void GetResourceModelList(string businessId)
    {
        MonoSingleton<HttpManager>.Instance.GetResourceModelList(businessId, GetResourceModelListEvent);
    }

    public void GetResourceModelListEvent(string code, ResourceModelList resourceModelList)
    {
        if (("0").Equals(code))
        {


            Debug.Log("获取模型列表成功 ,正在刷新右侧预览界面 ");

            // Init_previewBtn never yields before its final yield break, so StartCoroutine runs
            // the whole loop before returning, and the next log prints only after all buttons
            // exist.
            StartCoroutine(Init_previewBtn(resourceModelList));

            Debug.Log("获取模型列表成功 ,刷新右侧预览界面完成");

            // The list is cached only on success, and only after the buttons are built.
            MonoSingleton<CacheManager>.Instance.resourceModelList = resourceModelList;
        }
        else
        {
            Debug.LogError("获取模型列表失败 定位:GetResourceModelListEvent , 报错信息:" + code);
            Debug.LogError(code);
            HttpHelper.Instance.clearCookies();
        }

    }

    /// <summary>
    /// Creates one pooled preview button per model and moves each one to first sibling, so the
    /// order is reversed: models A, B, C end up ordered C, B, A under previewParent.
    /// </summary>
    IEnumerator Init_previewBtn(ResourceModelList resourceModelList)
    {
        for (int i = 0; i < resourceModelList.resourceModelList.Count; i++)
        {
            // A copy of i, so each click closure captures its own model index rather than the
            // loop's final value.
            int index = i;
            CanvasGroup cg = MonoSingleton<GameObjectUIPool>.Instance.CreateUIObject("Button_Preview", "Button_Preview", Vector2.zero, previewParent);
                cg.transform.SetAsFirstSibling();
            Toggle toggle = cg.GetComponentInChildren<Toggle>(true);
            Button btn = cg.GetComponent<Button>();
            // Pooled buttons can come back with listeners from an earlier use; clearing them stops
            // one click from loading several models.
            btn.onClick.RemoveAllListeners();

            // A null or empty thumbnailUrl leaves the button image unchanged; otherwise the
            // placeholder is set first and ImageLoader displays the thumbnail from the URL.
            bool isHasPreview = resourceModelList.resourceModelList[index].thumbnailUrl != null && resourceModelList.resourceModelList[index].thumbnailUrl != "";
            if (isHasPreview)
            {
                var image = cg.transform.GetChild(0).GetComponent<Image>();
                image.sprite = sprite_btnpreview;
                ImageLoader.GetInstance().Display(image, resourceModelList.resourceModelList[index].thumbnailUrl);
            }

            // The child toggle is always shown, and it is checked when
            // ArrangeObjectManager.CheckModelPATH returns true for this model.
            bool exist = MonoSingleton<ArrangeObjectManager>.Instance.CheckModelPATH(resourceModelList.resourceModelList[index]);
            toggle.gameObject.SetActive(true);
            toggle.isOn = exist;

            btn.onClick.AddListener(() =>
            {
                // Loading is refused until recognition has succeeded, and a one-button tip is
                // shown instead.
                if(!MonoSingleton<RecognitionManager>.Instance.RecognitionSuccess)
                {
                    MonoSingleton<TipsPanel_Btn>.Instance.CreateTip_OneBtn("请先识别!!!", TipsPanelType_OneBtn.TipPanel_OneBtn1, true);
                    return;
                }    
                // The button's CanvasGroup is passed along with the model entry.
                MonoSingleton<ABLoad_BtnClick>.Instance.LoadAB(resourceModelList.resourceModelList[index], cg);
            });

        }
        yield break;
    }
    #endregion

    /// <summary>
    /// Groups an arranged object's ID, its scene GameObject and its ModelConfig.
    /// </summary>
    public class VirtualObject
    {
        public string ID;
        public GameObject gameObject;
        public ModelConfig config;
    }
}
