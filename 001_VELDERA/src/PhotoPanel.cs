/*
 * Drives the capture screen of an AR view, in both photo and video modes. OnEnter looks up the UI
 * children and loads frame textures from Resources. It then builds the frame-preview toggles and
 * only after that wires the listeners, because the frame listener setup loops over those toggles.
 * Shots go through NativeInterface, and the saved image path returns through takePhotoComplete,
 * which swaps the capture panel for the share panel; sharing uploads that path via HttpManager and
 * turns the returned URL into a QR code. A chosen frame is a mesh under the AR camera that Update
 * refits every frame, and one integer index (0 for no frame) links the picker toggles, the preview
 * and that mesh.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UIFramework;
using ZEvent;
using System.Runtime.InteropServices;
using VELDERA;

public class PhotoPanel : BasePanel
{
    /// <summary>
    /// Filled by ResourcesLoadTexture; an odd frame index k uses element (k-1)/2 of this list, so
    /// index 3 uses element 1.
    /// </summary>
    public List<Texture2D> photoFrameTexture_H;
    /// <summary>
    /// An even nonzero frame index k uses element (k-2)/2 of this list, so index 4 uses element 1.
    /// </summary>
    public List<Texture2D> photoFrameTexture_V;
    public List<Toggle> photoFrameToggles_H;
    public List<Toggle> photoFrameToggles_V;
    public Button Btn_Return;

    [Header("----------------拍照-----------------")]
    public GameObject takePhotoPannel;
    public Button Btn_takephoto; //拍摄按钮
    public Toggle Toggle_Record; //录像开关
    public Transform OptionPanel; //功能选择Panel
    public Button Btn_PhotoSelect; //拍照按钮
    public Button Btn_RecordSelect; //录像按钮
    public GameObject timerGo;
    public Text record_timer;
    /// <summary>
    /// When true, the timer text and fill bar count down from recordTimerMaxValue instead of
    /// counting up from zero.
    /// </summary>
    private bool countdown = true;
    public GameObject TimerIcon;
    public Image RecordTimerSlider;
    public Image RecordAnim;
    /// <summary>
    /// Seconds elapsed in the current clip; reset when the record toggle turns on and advanced in
    /// Update only while recording is true.
    /// </summary>
    private float recordTimer;
    /// <summary>
    /// Update stops recording once recordTimer reaches this value minus one second, so with 30 a
    /// clip ends at about 29 seconds.
    /// </summary>
    private float recordTimerMaxValue = 30; //录像最大时长
    /// <summary>
    /// Set by the record toggle and cleared by the toggle, by Update at the time limit and by the
    /// return confirmation; gates the timer in Update.
    /// </summary>
    private bool recording = false;

    public Transform PhotoFrameSelectPanel; //相框选择Panel
    [Header("----------------相框选择-----------------")]
    public Transform PhotoFramePreviewContent;
    public Toggle[] photoFrameSelectToggles; //相框toggle父节点
    public Button PhotoframeButton; //相框按钮
    public Button photoFrame_Cancel; //相框选择界面的取消按钮
    public Button photoFrame_submit; //相框选择界面的确定按钮
    public GameObject PhotoFrameGO;
    public RawImage photoFramePreview; //相框选择界面，相框预览图


    [Header("----------------分享-----------------")]
    public GameObject SharePanel; //拍照后的分享界面

    public RawImage shareImagePreview_rawimage; //拍照后分享界面的图片预览
    public Button saveToLocal; //拍照后分享界面的按钮:保存到本地
    public Button shareBtn; //拍照后分享界面的按钮:分享
    public Button shareCancelBtn; //拍照后分享界面的按钮:取消

    [Header("----------------二维码-----------------")]

    public GameObject RQCodePnael;
    public RawImage QRCodeRawImage;
    public Button RQcodeCancel;

    [DllImport("__Internal")]
    private static extern void saveImageNative(string path);

    /// <summary>
    /// True in photo mode; the mode buttons act only when the mode actually changes, so clicking
    /// the current mode again does nothing.
    /// </summary>
    private bool _photoSelected = true;
    /// <summary>
    /// Committed frame index, 0 meaning no frame; the frame mesh is shown again after the picker or
    /// share panel closes only when this is nonzero.
    /// </summary>
    public int _photoFrameSelectedIndex = 0;
    /// <summary>
    /// Index currently previewed in the picker; only the submit button copies it into
    /// _photoFrameSelectedIndex, and cancel resets it through the toggles.
    /// </summary>
    public int _photoFrameSelectTemp = 0;
    /// <summary>
    /// Replaced by the path passed to takePhotoComplete; the share button uploads whatever path
    /// this holds.
    /// </summary>
    private string _currentPhotoUrl = "D:/123.png";

    /// <summary>
    /// Kept so a new mode switch can stop the running slide first; two slides at once would pull
    /// OptionPanel toward different targets.
    /// </summary>
    private Coroutine optionMove;
    /// <summary>
    /// Fraction per second of the remaining distance; Movement multiplies it by Time.deltaTime each
    /// frame.
    /// </summary>
    private float optionMoveSpeed = 5;

    public override void OnEnter()
    {
        base.OnEnter();
        FindTransform();
        Init();
        // Collected after Init has instantiated the preview toggles, inactive ones included (the frame
        // picker starts hidden), so the array includes them; the index of each toggle here is the
        // frame index used everywhere else.
        photoFrameSelectToggles =
            PhotoFramePreviewContent.GetComponentsInChildren<Toggle>(true); //预览界面的相框toggle仅可以使用此方法获取，放在awake里，否则拿到的toggle数量为0

        AddListener();
        AddListener_optionSelect();
        Addlistener_photo();
        Addlistener_share();
        Addlistener_photoframe();
        GameManagerRebuild.Instance.delegate_TakePhotoComplete = takePhotoComplete;
    }

    public override void OnInit()
    {
        base.OnInit();
    }

    public override void OnExit(bool isActive = false)
    {
        base.OnExit(isActive);
    }

    //寻找组件
    private void FindTransform()
    {
        Btn_Return = TransformHelper.FindChildByName(transform, "Btn_Return").GetComponent<Button>();
        takePhotoPannel = TransformHelper.FindChildByName(transform, "TakePhotoPanel").gameObject;

        Btn_takephoto = TransformHelper.FindChildByName(transform, "Btn_TakePhoto").GetComponent<Button>();
        Toggle_Record = TransformHelper.FindChildByName(transform, "Toggle_Record").GetComponent<Toggle>();
        OptionPanel = TransformHelper.FindChildByName(transform, "OptionPanel");
        Btn_PhotoSelect = TransformHelper.FindChildByName(transform, "Btn_PhotoSelect").GetComponent<Button>();
        Btn_RecordSelect = TransformHelper.FindChildByName(transform, "Btn_RecordSelect").GetComponent<Button>();
        timerGo = TransformHelper.FindChildByName(transform, "TimerBG").gameObject;
        record_timer = TransformHelper.FindChildByName(transform, "record_timer").GetComponent<Text>();
        RecordAnim = TransformHelper.FindChildByName(transform, "RecordAnim").GetComponent<Image>();
        TimerIcon = TransformHelper.FindChildByName(transform, "TimerIcon").gameObject;
        RecordTimerSlider = TransformHelper.FindChildByName(transform, "RecordTimerSlider").GetComponent<Image>();

        PhotoFrameSelectPanel = TransformHelper.FindChildByName(transform, "PhotoFrameSelectPanel");

        PhotoframeButton = TransformHelper.FindChildByName(transform, "PhotoframeButton").GetComponent<Button>();
        photoFrame_Cancel = TransformHelper.FindChildByName(transform, "photoFrame_Cancel").GetComponent<Button>();
        photoFrame_submit = TransformHelper.FindChildByName(transform, "photoFrame_submit").GetComponent<Button>();
        photoFramePreview = TransformHelper.FindChildByName(transform, "PhotoFramePreviewPanel").GetComponent<RawImage>();

        SharePanel = TransformHelper.FindChildByName(transform, "PhotoSharePanel").gameObject;

        shareImagePreview_rawimage = TransformHelper.FindChildByName(transform, "RawImage_shareImagePreview")
            .GetComponent<RawImage>();
        saveToLocal = TransformHelper.FindChildByName(transform, "Button_Save").GetComponent<Button>();
        shareBtn = TransformHelper.FindChildByName(transform, "Button_Share").GetComponent<Button>();
        shareCancelBtn = TransformHelper.FindChildByName(transform, "Button_ShareCancel").GetComponent<Button>();


        RQCodePnael = TransformHelper.FindChildByName(transform, "RQCodePnael").gameObject;
        QRCodeRawImage = TransformHelper.FindChildByName(transform, "RQCodeRawImage").GetComponent<RawImage>();
        RQcodeCancel = TransformHelper.FindChildByName(transform, "RQcodeCancel").GetComponent<Button>();
        PhotoFramePreviewContent = TransformHelper.FindChildByName(transform, "PhotoFramePreviewContent");
        
        // The frame mesh is created once, under the AR camera and hidden; the null check keeps
        // later OnEnter calls from making another copy.
        if (PhotoFrameGO == null)
        {
            //初始化相框
            GameObject PhotoFramePrefab = ResourcesManager_velmera.Load<GameObject>("PhotoFrameGO");
            PhotoFrameGO = Instantiate(PhotoFramePrefab, GameManagerRebuild.Instance.ARCamera.transform);
            PhotoFrameGO.gameObject.SetActive(false);
        }
    }

    //初始化功能
    private void Init()
    {
        // Textures must be loaded first, since the number of preview toggles and their icons come
        // from these lists.
        ResourcesLoadTexture();
        Init_PhotoFramePreviewToggle();
    }

    //添加监听1
    private void AddListener()
    {
        Btn_Return.onClick.AddListener(() =>
        {
            // The reset below runs only if the user confirms, and finishes with PanelManager.Pop
            // closing this panel.
            TipsPanel_Btn.Instance.CreateTips_TwoBtn("是否返回活动选择界面?", () =>
            {
                //重置数据
                PhotoFrameGO.gameObject.SetActive(false);
                PhotoFrameSelectPanel.gameObject.SetActive(false);
                UIInit_PhotoSelect(0);
                // Turning toggle 0 on also fires its listener, which sets _photoFrameSelectTemp to
                // 0 and hides the preview.
                UIInit_ToggleGroupReset(photoFrameSelectToggles, 0);
                _photoFrameSelectedIndex = 0;

                recording = false;
                OptionPanel.gameObject.SetActive(true);
                // All three arguments are strings, which ignore the D2 format, so this always
                // shows 00:00:00.
                record_timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", "00", "00", "00");
                record_timer.color = Color.white;
                Toggle_Record.isOn = false;
                PanelManager.Instance.Pop();
            }, TipsPanelType_TwoBtn.TipPanel_TwoBtn1);
        });
    }

    //添加拍照的监听
    private void Addlistener_photo()
    {
        Btn_takephoto.onClick.AddListener(() =>
        {
            // Only the preview is prepared here; takePhotoComplete, registered in OnEnter as the
            // manager's take-photo delegate, is what opens the share panel.
            NativeInterface.saveImageToLocal();
            // Flips rows of the camera image vertically so the preview shows upright; the result
            // is a new texture on every shot, and the previous shot's preview is destroyed.
            Texture2D tex = VerticalFlipTexture(RecognitionManager.Instance.CameraImageAccess.texture2D);
            Destroy(shareImagePreview_rawimage.texture);
            shareImagePreview_rawimage.texture = tex;
            tex = null;
        });
        // Runs for code changes too: Update and the return confirmation set isOn to false, which
        // takes the off branch below.
        Toggle_Record.onValueChanged.AddListener((bool ison) =>
        {
            if (ison)
            {
                recording = true;
                recordTimer = 0f;
                NativeInterface.startRecord();

                // The mode selector and return button stay hidden while recording and reappear in
                // the off branch.
                OptionPanel.gameObject.SetActive(false);
                Btn_Return.gameObject.SetActive(false);
                RecordTimerSlider.gameObject.SetActive(true);
                TimerIcon.SetActive(true);
                // DOTween moves the material float _property to 59 over half a second; the off
                // branch tweens it back to 0.
                if (RecordAnim != null) RecordAnim.material.DOFloat(59, "_property", 0.5f);
            }
            else
            {
                recording = false;
                NativeInterface.stopRecord();
                OptionPanel.gameObject.SetActive(true);
                record_timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", "00", "00", "00");
                Btn_Return.gameObject.SetActive(true);
                TimerIcon.SetActive(false);
                RecordTimerSlider.gameObject.SetActive(false);
                if (RecordAnim != null) RecordAnim.material.DOFloat(0, "_property", 0.5f);
            }
        });
    }

    //监听事件 选拍摄模式---拍照/录像
    private void AddListener_optionSelect()
    {
        Btn_PhotoSelect.onClick.AddListener(() =>
        {
            if (!_photoSelected)
            {
                // Photo mode shows the shutter, hides the record toggle and timers, and slides the
                // selector back to x = 0.
                timerGo.SetActive(false);
                Toggle_Record.gameObject.SetActive(false);
                Btn_takephoto.gameObject.SetActive(true);
                record_timer.gameObject.SetActive(false);
                if (optionMove != null) StopCoroutine(optionMove);
                optionMove = StartCoroutine(Movement(0));
                _photoSelected = true;
                Btn_PhotoSelect.GetComponent<Text>().color = Color.yellow;
                Btn_RecordSelect.GetComponent<Text>().color = Color.white;
            }
        });

        Btn_RecordSelect.onClick.AddListener(() =>
        {
            if (_photoSelected)
            {
                // Record mode shows the record toggle and timer, hides the shutter, and slides the
                // selector to x = 150.
                timerGo.SetActive(true);
                Toggle_Record.gameObject.SetActive(true);
                Btn_takephoto.gameObject.SetActive(false);
                record_timer.gameObject.SetActive(true);
                if (optionMove != null) StopCoroutine(optionMove);
                optionMove = StartCoroutine(Movement(150));
                _photoSelected = false;
                Btn_PhotoSelect.GetComponent<Text>().color = Color.white;
                Btn_RecordSelect.GetComponent<Text>().color = Color.yellow;
            }
        });
    }

    //添加拍照分享按钮监听
    private void Addlistener_share()
    {
        shareBtn.onClick.AddListener(() =>
        {
                Debug.LogError(HttpManager.Instance.BASE_URL);
                Debug.LogError(_currentPhotoUrl);

                // This spinner is closed by uploadPhotoCallback on both success and failure.
                LoadingPanelManager.Instance.CreateLoadingPanel_Circle(LoadingPanelType.LoadingPanel1_Circle);
                HttpManager.Instance.uploadPhoto(_currentPhotoUrl, uploadPhotoCallback);
        });

        saveToLocal.onClick.AddListener(() =>
        {
                // Stays non-interactable until the share panel's cancel button enables it again,
                // so it can be pressed once per visit to the share panel.
                saveToLocal.GetComponent<CanvasGroup>().interactable = false;
                
                TipPanel_Text.Instance.TipCreate_Text_auto("保存成功..", TipType_text.Tip_Text_Auto1);
        });

        shareCancelBtn.onClick.AddListener(() =>
        {
            SharePanel.SetActive(false);
            takePhotoPannel.SetActive(true);
            saveToLocal.GetComponent<CanvasGroup>().interactable = true;
            // takePhotoComplete hid the frame mesh; it returns only if a frame is committed.
            if (_photoFrameSelectedIndex != 0)
            {
                PhotoFrameGO.SetActive(true);
            }
        });

        RQcodeCancel.onClick.AddListener(() => { RQCodePnael.SetActive(false); });
    }

    private void Addlistener_photoframe()
    {
        PhotoframeButton.onClick.AddListener(() =>
        {
            // Opening the picker hides the capture panel and the live frame mesh; the preview
            // RawImage shows the candidate instead.
            PhotoFrameSelectPanel.gameObject.SetActive(true);
            takePhotoPannel.SetActive(false);
            PhotoFrameGO.SetActive(false);
        });
        for (int i = 0; i < photoFrameSelectToggles.Length; i++)
        {
            // Copying the loop variable gives each lambda its own index rather than the loop's
            // final value.
            int index = i;
            photoFrameSelectToggles[index].onValueChanged.AddListener((bool ison) =>
            {
                // A toggle group fires off for the old toggle and on for the new one; only the on
                // event changes the selection.
                if (!ison) return;
                _photoFrameSelectTemp = index;
                print(index);
                UIInit_PhotoSelect(index);
            });
        }

        photoFrame_Cancel.onClick.AddListener(() =>
        {
            PhotoFrameSelectPanel.gameObject.SetActive(false);
            takePhotoPannel.SetActive(true);
            // Resetting the toggles to the committed index fires that toggle's listener, which
            // puts _photoFrameSelectTemp back to the committed value.
            UIInit_PhotoSelect(_photoFrameSelectedIndex);
            UIInit_ToggleGroupReset(photoFrameSelectToggles, _photoFrameSelectedIndex);
            if (_photoFrameSelectedIndex != 0)
            {
                PhotoFrameGO.SetActive(true);
            }
        });

        photoFrame_submit.onClick.AddListener(() =>
        {
            _photoFrameSelectedIndex = _photoFrameSelectTemp;
            PhotoFrameSelectPanel.gameObject.SetActive(false);
            takePhotoPannel.SetActive(true);
            if (_photoFrameSelectedIndex != 0)
            {
                PhotoFrameGO.gameObject.SetActive(true);
                // Odd indices map to horizontal and even to vertical: 1 gives H[0], 2 gives V[0],
                // 5 gives H[2]. Reading .material gives this renderer its own material instance.
                Texture sharedTexture = _photoFrameSelectedIndex % 2 == 1
                    ? photoFrameTexture_H[(_photoFrameSelectedIndex - 1) / 2]
                    : photoFrameTexture_V[(_photoFrameSelectedIndex - 2) / 2];
                PhotoFrameGO.GetComponent<MeshRenderer>().material.mainTexture = sharedTexture;
            }
            else
            {
                PhotoFrameGO.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Hides the capture panel and the frame mesh, since the share panel now covers the view.
    /// </summary>
    public void takePhotoComplete(string imagePath)
    {
        _currentPhotoUrl = imagePath;
        Debug.LogError("图片回调(RALRENEX):地址" + _currentPhotoUrl);
        takePhotoPannel.SetActive(false);
        SharePanel.SetActive(true);
        PhotoFrameGO.SetActive(false);
    }

    public void uploadPhotoCallback(string code, string msg, RspUploadImage result)
    {
        LoadingPanelManager.Instance.CloseAllLoadingPanel();
        // "0000" is the success code; the url in the result is encoded into the QR image, and any
        // other code is shown in a tip.
        if (code == "0000")
        {
            RQCodePnael.SetActive(true);
            creatQR(result.url);
        }
        else
        {
            TipPanel_Text.Instance.TipCreate_Text_auto("二维码生成失败!!" + code, TipType_text.Tip_Text_Auto1);
        }

        Debug.LogError(code);
        Debug.LogError(msg);
        Debug.LogError(result.url);
    }

    /// <summary>
    /// 为toggle添加相框预览图
    /// </summary>
    /// <param name="toggleIndex"></param>
    private void UIInit_PhotoSelect(int toggleIndex)
    {
        // Uses the same index-to-texture mapping as the submit button; index 0 just hides the
        // preview.
        if (toggleIndex == 0)
        {
            photoFramePreview.gameObject.SetActive(false);
        }
        else
        {
            photoFramePreview.gameObject.SetActive(true);
            Texture sharedTexture = toggleIndex % 2 == 1
                ? photoFrameTexture_H[(toggleIndex - 1) / 2]
                : photoFrameTexture_V[(toggleIndex - 2) / 2];
            photoFramePreview.texture = sharedTexture;
        }
    }

    /// <summary>
    /// 初始化相框选择界面的tiggle选中状态,同时选中代表index的tiggle
    /// </summary>
    /// <param name="toggle"></param>
    /// <param name="index"></param>
    private void UIInit_ToggleGroupReset(Toggle[] toggle, int index)
    {
        // Sets every toggle explicitly, and each change of isOn fires that toggle's listeners; an
        // index outside the array turns them all off.
        for (int i = 0; i < toggle.Length; i++)
        {
            if (index == i)
            {
                toggle[i].isOn = true;
            }
            else
            {
                toggle[i].isOn = false;
            }
        }
    }

    private IEnumerator Movement(float targetX)
    {
        RectTransform rect = OptionPanel.GetComponent<RectTransform>();
        // Each frame covers optionMoveSpeed*deltaTime of the remaining gap: at 60 fps that is
        // 5/60, about 0.083, so a move from 0 to 150 first reaches about 12.5. Lerp only
        // approaches the target, so the snap within 0.1 below is what ends the loop; y is forced
        // to 0.
        while (Mathf.Abs(targetX - rect.anchoredPosition.x) > 0.1f)
        {
            float tempX = Mathf.Lerp(rect.anchoredPosition.x, targetX, optionMoveSpeed * Time.deltaTime);
            rect.anchoredPosition = new Vector2(tempX, 0);
            yield return null;
            if (Mathf.Abs(targetX - rect.anchoredPosition.x) <= 0.1f)
            {
                rect.anchoredPosition = new Vector2(targetX, 0);
            }
        }
    }

    public void creatQR(string url)
    {
        // Encode returns one Color32 per pixel, 256*256 here, which is the count SetPixels32
        // expects for this texture; Apply uploads the pixels.
        Texture2D cqrImageDataTex = new Texture2D(256, 256);
        string textForEncoding = string.Format(url);
        Color32[] colors = Encode(textForEncoding, cqrImageDataTex.width, cqrImageDataTex.height);
        cqrImageDataTex.SetPixels32(colors);
        cqrImageDataTex.Apply();
        // The previous QR texture is destroyed so each new code replaces it.
        Destroy(QRCodeRawImage.texture);
        QRCodeRawImage.texture = cqrImageDataTex;
    }

    private Color32[] Encode(string textForEncoding, int width, int height)
    {
        // ZXing renders the text as a QR code at the given pixel size and returns the pixels as a
        // Color32 array.
        var writer = new ZXing.BarcodeWriter
        {
            Format = ZXing.BarcodeFormat.QR_CODE,
            Options = new ZXing.QrCode.QrCodeEncodingOptions
            {
                Height = height,
                Width = width
            }
        };

        return writer.Write(textForEncoding);
    }

    //拍照后弹窗按钮-分享按钮点击监听函数
    public void uploadPhotoEvent(string code, string message)
    {
        // Uses "0" as its success code and only shows the QR panel, so it displays whatever QR
        // texture was set last.
        if ("0".Equals(code))
        {
            Debug.Log("uploadPhotoEvent success");
            Debug.LogError("上传成功");
            RQCodePnael.SetActive(true);
        }
        else
        {
            Debug.LogError("上传失败");
        }
    }

    private void Update()
    {
        if (recording)
        {
            // Example: at recordTimer 12.4 the text shows 00:00:17, since 30 - 12.4 = 17.6 is
            // truncated, and the bar fill is 17.6 / 30, about 0.587.
            recordTimer += Time.deltaTime;
            record_timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", "00", "00",
                countdown ? (int)(recordTimerMaxValue - recordTimer) : (int)recordTimer);
            RecordTimerSlider.fillAmount =
                countdown
                    ? (recordTimerMaxValue - recordTimer) / recordTimerMaxValue
                    : recordTimer / recordTimerMaxValue;
            // Turning the toggle off also runs its off branch, which resets the timer text, icon,
            // slider and shader float.
            if (recordTimer >= recordTimerMaxValue - 1) //录像到最大时长
            {
                recording = false;
                OptionPanel.gameObject.SetActive(true);
                Btn_Return.gameObject.SetActive(true);
                Toggle_Record.isOn = false;
                NativeInterface.stopRecord();
            }
        }

        var farClipPlane = GameManagerRebuild.Instance.ARCamera.farClipPlane;
        // Placing the frame 0.005 past the near clip plane keeps it just inside the visible range,
        // in front of scene content.
        var nearDistance = GameManagerRebuild.Instance.ARCamera.nearClipPlane +0.005f;

        PhotoFrameGO.transform.position = GameManagerRebuild.Instance.ARCamera.transform.position +
                                          GameManagerRebuild.Instance.ARCamera.transform.forward * nearDistance;
        // At distance d the view is 2*tan(fov/2)*d high, and Unity's fieldOfView is vertical.
        // Example: fov 60 and near 0.3 give d = 0.305 and height about 0.352; with a 16:9 aspect
        // the width is about 0.626.
        var frameHeight = Mathf.Tan((GameManagerRebuild.Instance.ARCamera.fieldOfView * Mathf.Deg2Rad) * 0.5f) * nearDistance * 2;
        PhotoFrameGO.transform.localScale = new Vector3(frameHeight * GameManagerRebuild.Instance.ARCamera.aspect, frameHeight,1);
        
    }

    /// <summary>
    /// Output row i takes source row height-i-1, so for height 4 row 0 gets row 3. GetPixels needs
    /// a readable source, and the caller owns the new texture.
    /// </summary>
    private Texture2D VerticalFlipTexture(Texture2D texture)
    {
        int width = texture.width;
        int height = texture.height;

        Texture2D flippedTexture = new Texture2D(width, height);
        for (int i = 0; i < height; i++)
        {
            flippedTexture.SetPixels(0, i, width, 1, texture.GetPixels(0, height - i - 1, width, 1));
        }

        flippedTexture.Apply();

        return flippedTexture;
    }

    //初始化相框按钮
    private void Init_PhotoFramePreviewToggle()
    {
        // A shared ToggleGroup lets only one preview toggle be on at a time.
        ToggleGroup group = TransformHelper.GetOrAddComponent<ToggleGroup>(PhotoFramePreviewContent);
        GameObject Pho_H_Prefab = ResourcesManager_velmera.Load<GameObject>("PhotoFramePreview_H");
        GameObject Pho_V_Prefab = ResourcesManager_velmera.Load<GameObject>("PhotoFramePreview_V");
        // Each pass adds a horizontal toggle and then its vertical partner, giving the order H0,
        // V0, H1, V1 that the odd/even index mapping relies on. A vertical texture whose position
        // has no horizontal texture gets no toggle.
        for (int i = 0; i < photoFrameTexture_H.Count; i++)
        {
            Toggle PfpItem_H = Instantiate(Pho_H_Prefab, PhotoFramePreviewContent).GetComponent<Toggle>();
            PfpItem_H.group = group;
            Image Pfp_iImage_H = TransformHelper.FindChildByName(PfpItem_H.transform, "Icon")
                .GetComponent<Image>();
            // The sprite covers the whole texture with its pivot at the bottom-left corner;
            // overrideSprite shows it in place of the Icon image's own sprite.
            Pfp_iImage_H.overrideSprite = Sprite.Create(photoFrameTexture_H[i],
                new Rect(0.0f, 0.0f, photoFrameTexture_H[i].width, photoFrameTexture_H[i].height), Vector2.zero);
            photoFrameToggles_H.Add(PfpItem_H);

            for (int j = 0; j < photoFrameTexture_V.Count; j++)
            {
                if (i == j)
                {
                    Toggle PfpItem_V = Instantiate(Pho_V_Prefab, PhotoFramePreviewContent).GetComponent<Toggle>();
                    PfpItem_V.group = group;
                    Image Pfp_iImage_V = TransformHelper.FindChildByName(PfpItem_V.transform, "Icon")
                        .GetComponent<Image>();
                    Pfp_iImage_V.overrideSprite = Sprite.Create(photoFrameTexture_V[i],
                        new Rect(0.0f, 0.0f, photoFrameTexture_V[i].width, photoFrameTexture_V[i].height), Vector2.zero);
                    photoFrameToggles_V.Add(PfpItem_V);
                }
            }
        }
    }

    //加载资源
    private void ResourcesLoadTexture()
    {
        // LoadAll returns every Texture2D under each folder, and the loops below append them after
        // any entries the lists already hold.
        Object[] photoframeTexture_H = Resources.LoadAll("PhotoFrame/PhotoFrameTexture/Horizontal", typeof(Texture2D));
        Object[] photoframeTexture_V = Resources.LoadAll("PhotoFrame/PhotoFrameTexture/Vertical", typeof(Texture2D));
        foreach (Object obj in photoframeTexture_H)
        {
            Texture2D tex = obj as Texture2D;
            photoFrameTexture_H.Add(tex);
        }

        foreach (Object obj in photoframeTexture_V)
        {
            Texture2D tex = obj as Texture2D;
            photoFrameTexture_V.Add(tex);
        }
    }

    private bool photoSaveLocal_saving = false; //图片保存中
}
