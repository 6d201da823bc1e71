/*
 * Runs the AR photo and video capture screen. Start registers every button and toggle listener and
 * hooks takePhotoComplete into GameManagerRebuild, which is how the saved image path arrives and
 * the share panel opens. Update counts recording time, stops recording at the limit, and each
 * frame fits the PhotoFrameGO quad to fill the camera view just past the near clip plane. Frame
 * choice is held in a temporary index until submit, where 0 means no frame and n uses photoFrame[n
 * - 1]. Sharing uploads the current path through HttpManager, and on success draws a ZXing QR code
 * of the returned url.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using VELDERA;
using common;
using ZXing;
using ZXing.QrCode;

public class RALRENEX_PhotoFrame : MonoSingleton<RALRENEX_PhotoFrame>
{
    [Header("普通用户拍照相关")]
        //提示
        public GameObject tips;
        //上传服务器提示
        GameObject tips_uploadServer;
        //返回按钮
        public Button BackBtn;
        //返回按钮对应界面并缓存
        public GameObject backPanel;
        //返回提交和取消按钮
        public Button backSubmit;
        public Button backCancel;
        //拍照界面，用于计时
        public GameObject photoPanel;
    [Header("----------------拍照-----------------")]
        //拍照界面
        public GameObject takePhotoPannel;
        //拍摄按钮
        public Button photograph;
        //开启、关闭录像
        public Toggle RecordToggle;
        //录像按钮组
        public Transform OptionPanel;
        //拍照和录像按钮
        public Button Option_photo;
        public Button Option_Record;
        //录像计时
        public GameObject timerGo;
        public Text record_timer;
        //开始录像是否亮灯
        public GameObject led;
        public Image timerSlider;
        //计时器时间
        float recordTimer = 0.0f;
        //最大录制时间
        public bool countdown = true;
        /// <summary>
        /// Recording stops by itself after this many seconds. While countdown is true, the timer
        /// shows the time left instead of the time elapsed.
        /// </summary>
        float recordTimerMaxValue = 30f;
        bool recording = false;
        //相框选择界面
        public Transform photoFramePanel;
        public Toggle[] photoFrameSelectToggles;
    [Header("----------------相框选择-----------------")]
        public GameObject PhotoFrameSelectPanel;
        public Button PhotoframeButton;
        public Button photoFrame_Cancel;
        public Button photoFrame_submit;
        /// <summary>
        /// True in photo mode and false in record mode. The mode buttons act only when they would
        /// change it.
        /// </summary>
        bool _photoSelected = true;
        //PhotoFrame物体
        public GameObject PhotoFrameGO;
        //PhotoFrame 图片素材
        public Texture2D[] photoFrame;
        //相框预览框
        public RawImage photoFramePreview;
        //相框索引
        public int _photoFrameSelectedIndex = 0;
        /// <summary>
        /// Holds the toggle currently picked in the frame panel. Submit copies it into
        /// _photoFrameSelectedIndex, and cancel discards it.
        /// </summary>
        public int _photoFrameSelectTemp = 0;
    [Header("----------------分享-----------------")]
        //分享面板
        public GameObject SharePanel;
        //分享图片预览框
        public RawImage shareImagePreview_rawimage;
        //保存到本地按钮
        public Button saveToLocal;
        //分享按钮
        public Button shareBtn;
        public Button shareCancelBtn;
    [Header("----------------二维码-----------------")]
        public GameObject RQCodePnael;
        public RawImage QRCodeRawImage;
        public Button RQcodeCancel;
    //当前图片地址
    string _currentPhotoUrl = "D:/123.png";
    public Camera maincamera;

    /// <summary>
    /// Handle to the running slide coroutine, so that a new slide can stop the one in progress.
    /// </summary>
    Coroutine optionMove;
    //按钮移动速度
    float optionMoveSpeed = 5f;
    bool photoSaveLocal_saving = false;

    void Start()
    {
        //获取所有相框toggle
        photoFrameSelectToggles = photoFramePanel.GetComponentsInChildren<Toggle>();

        AddListener();
        Addlistener_photo();
        Addlistener_share();
        Addlistener_photoframe();
        // Assigning, not adding, replaces any callback stored there before.
        GameManagerRebuild.Instance.delegate_TakePhotoComplete = takePhotoComplete;
    }

    void Update()
    {
        if (recording)
        {
            recordTimer += Time.deltaTime;
            // Only the seconds field changes, because the first two arguments are fixed strings.
            // With countdown on and 12.4 s elapsed, (int)(30 - 12.4) = 17 gives "00:00:17", and 5
            // is padded to "05".
            record_timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", "00", "00", (int)(countdown ? (recordTimerMaxValue - recordTimer) : recordTimer));
            // With countdown on and 12.4 s elapsed, the fill is (30 - 12.4) / 30 ≈ 0.59, draining
            // toward 0. Without countdown it fills toward 1.
            timerSlider.fillAmount = countdown ? (recordTimerMaxValue - recordTimer) / recordTimerMaxValue : recordTimer / recordTimerMaxValue;

            if (recordTimer >= recordTimerMaxValue)
            {
                recording = false;
                OptionPanel.gameObject.SetActive(true);
                BackBtn.gameObject.SetActive(true);
                // Turning the toggle off from on also raises its onValueChanged listener, which
                // runs the stop branch registered in Addlistener_photo.
                RecordToggle.isOn = false;
                UIInput.Instance.veldeRaInterface.stopRecord();
            }
        }

        //这是一个计算相框位置大小的代码块
        float farDistance = maincamera.farClipPlane;
        // The extra 0.005 keeps the quad just beyond the near plane, so it is rendered instead of
        // clipped.
        float nearDistance = maincamera.nearClipPlane + 0.005f;
        PhotoFrameGO.transform.position = maincamera.transform.position + maincamera.transform.forward * nearDistance;
        // The visible height at distance d is 2·tan(fov/2)·d. With fov 60 and d 0.305, tan 30° ≈
        // 0.577 gives a height of about 0.352, and the width is that times the aspect ratio.
        float frameHeight = Mathf.Tan(maincamera.fieldOfView * Mathf.Deg2Rad * 0.5f) * nearDistance * 2;
        PhotoFrameGO.transform.localScale = new Vector3(frameHeight * maincamera.aspect, frameHeight, 1);
    }

    void AddListener()
    {
        BackBtn.onClick.AddListener(() =>
        {
            backPanel.SetActive(true);
        });

        backSubmit.onClick.AddListener(() =>
        {
            // Leaving the screen puts everything back to defaults: no frame, toggle 0, recognition
            // off, recording stopped and the timer text zeroed.
            UIInput.Instance.selectInterface.SetActive(true);
            backPanel.SetActive(false);
            PhotoFrameGO.gameObject.SetActive(false);
            //恢复至初始拍照设置
            photoFramePanel.gameObject.SetActive(false);
            UIInit_PhotoSelect(0);
            UIInit_ToggleGroupReset(photoFrameSelectToggles, 0);
            _photoFrameSelectedIndex = 0;
            UIInput.Instance.veldeRaInterface.stopRecognition();
            UIInput.Instance.recognition = false;
            TORTAVIAInterface.wz = false;

            //恢复默认拍照录像模式
            recording = false;
            OptionPanel.gameObject.SetActive(true);
            record_timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", "00", "00", "00");
            record_timer.color = Color.white;
            RecordToggle.isOn = false;
            UIInput.Instance.veldeRaInterface.stopRecord();
            UIInput.Instance.monoBehaviour.ExitLayout();
        });

        backCancel.onClick.AddListener(() =>
        {
            backPanel.SetActive(false);
        });
    }

    void Addlistener_photo()
    {
        photograph.onClick.AddListener(() =>
        {
            UIInput.Instance.veldeRaInterface.saveImage();
            // The preview comes from re-rendering the camera here. _currentPhotoUrl changes only
            // through takePhotoComplete. The previous shot's preview is done with and destroyed.
            Destroy(shareImagePreview_rawimage.texture);
            // The preview is a new render of the camera at tap time. The image saved by saveImage
            // arrives separately through takePhotoComplete.
            shareImagePreview_rawimage.texture = CaptureCamera(maincamera);
        });

        RecordToggle.onValueChanged.AddListener((bool ison) =>
        {
            if (ison)
            {
                // The timer restarts from zero. The option panel and back button are hidden so the
                // mode and screen can't change mid-recording.
                recording = true;
                recordTimer = 0f;
                OptionPanel.gameObject.SetActive(false);
                UIInput.Instance.veldeRaInterface.startRecord();
                BackBtn.gameObject.SetActive(false);
                timerSlider.gameObject.SetActive(true);
                led.SetActive(true);
            }
            else
            {
                UIInput.Instance.veldeRaInterface.stopRecord();
                Debug.Log("录像接口停止");
                recording = false;
                OptionPanel.gameObject.SetActive(true);
                record_timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", "00", "00", "00");
                BackBtn.gameObject.SetActive(true);
                led.SetActive(false);
                timerSlider.gameObject.SetActive(false);
                Debug.Log("停止录像方法结束");
            }
        });

        Option_photo.onClick.AddListener(() =>
        {
            if (!_photoSelected)
            {
                timerGo.SetActive(false);
                RecordToggle.gameObject.SetActive(false);
                photograph.gameObject.SetActive(true);
                record_timer.gameObject.SetActive(false);

                if (optionMove != null)
                    StopCoroutine(optionMove);
                // Slides the option panel to x 0 for photo mode, while record mode uses 150.
                optionMove = StartCoroutine(Movement(0f));

                 _photoSelected = true;
                Option_photo.GetComponent<Text>().color = Color.yellow;
                Option_Record.GetComponent<Text>().color = Color.white;
            }
        });

        Option_Record.onClick.AddListener(() =>
        {
            if (_photoSelected)
            {
                timerGo.SetActive(true);
                RecordToggle.gameObject.SetActive(true);
                photograph.gameObject.SetActive(false);
                record_timer.gameObject.SetActive(true);

                if (optionMove != null)
                    StopCoroutine(optionMove);
                optionMove = StartCoroutine(Movement(150f));

                _photoSelected = false;
                Option_photo.GetComponent<Text>().color = Color.white;
                Option_Record.GetComponent<Text>().color = Color.yellow;
            }
        });
    }

    void Addlistener_share()
    {
        shareBtn.onClick.AddListener(() =>
        {
            HttpManager.Instance.BASE_URL = "https://"
            + UIInput.Instance.ipInput.GetComponent<InputField>().text + ":" +
            UIInput.Instance.portInput.GetComponent<InputField>().text;
            Debug.LogError(HttpManager.Instance.BASE_URL);
            Debug.LogError(_currentPhotoUrl);
            // Uploads the path last reported by takePhotoComplete. The "generating" tip stays up
            // until uploadPhotoCallback or share cancel hides it.
            HttpManager.Instance.uploadPhoto(_currentPhotoUrl, uploadPhotoCallback);
            // The tip object is created on the first share and reused after that.
            if(tips_uploadServer == null)
            {
                 tips_uploadServer = GenerateTip2("二维码生成中...");
            }
            else{
                tips_uploadServer.SetActive(true);
            }

        });

        saveToLocal.onClick.AddListener(() =>
        {
            // Shows "saving" for 1 s, then "saved" for 0.5 s. The button stays non-interactable
            // until share cancel re-enables it.
            StartCoroutine(GenerateTip(1f, "相片保存中...", .5f, "已保存"));
            saveToLocal.GetComponent<CanvasGroup>().interactable = false;
        });

        shareCancelBtn.onClick.AddListener(() =>
        {
            SharePanel.SetActive(false);
            takePhotoPannel.SetActive(true);
            saveToLocal.GetComponent<CanvasGroup>().interactable = true;
            if (_photoFrameSelectedIndex != 0)
            {
                // The frame overlay comes back only if a real frame, with an index other than 0,
                // is committed.
                PhotoFrameGO.SetActive(true);
            }
            if(tips_uploadServer){
                tips_uploadServer.SetActive(false);
            }
        });

        RQcodeCancel.onClick.AddListener(() =>
        {
            RQCodePnael.SetActive(false);
        });
    }

    void Addlistener_photoframe()
    {
        PhotoframeButton.onClick.AddListener(() =>
        {
            photoFramePanel.gameObject.SetActive(true);
            takePhotoPannel.SetActive(false);
            PhotoFrameGO.SetActive(false);
        });

        for (int i = 0; i < photoFrameSelectToggles.Length; i++)
        {
            // Each iteration copies the index, so every listener keeps its own toggle's value.
            int index = i;
            photoFrameSelectToggles[index].onValueChanged.AddListener((bool ison) =>
            {
                // Toggles switched off inside the group also fire, so only the toggle that turns
                // on updates the selection.
                if (!ison) return;
                _photoFrameSelectTemp = index;
                UIInit_PhotoSelect(index);
            });
        }

        photoFrame_Cancel.onClick.AddListener(() =>
        {
            photoFramePanel.gameObject.SetActive(false);
            takePhotoPannel.SetActive(true);
            // Cancel restores both the preview and the toggles to the committed index.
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
            photoFramePanel.gameObject.SetActive(false);
            takePhotoPannel.SetActive(true);
            if (_photoFrameSelectedIndex != 0)
            {
                PhotoFrameGO.gameObject.SetActive(true);
                // The index is shifted by one because 0 means no frame, so choice 2 uses
                // photoFrame[1].
                PhotoFrameGO.GetComponent<MeshRenderer>().material.mainTexture = photoFrame[_photoFrameSelectedIndex - 1];
            }
            else
            {
                PhotoFrameGO.gameObject.SetActive(false);
            }
        });
    }

    public void takePhotoComplete(string imagePath)
    {
        _currentPhotoUrl = imagePath;
        Debug.LogError("图片回调(RALRENEX):地址" + _currentPhotoUrl);
        takePhotoPannel.SetActive(false);
        SharePanel.SetActive(true);
        // The overlay is hidden while the share panel is shown, and share cancel restores it.
        PhotoFrameGO.SetActive(false);
    }

    public void uploadPhotoCallback(string code,string msg, RspUploadImage result)
    {
        // "0000" is the success code. Only then is result.url encoded into the QR panel.
        if(code=="0000") 
        {
            if(tips_uploadServer!=null){
                tips_uploadServer.SetActive(false);
            }
            RQCodePnael.SetActive(true);
            creatQR(result.url);
        } 
        else{
            if(tips_uploadServer!=null){
                tips_uploadServer.SetActive(false);
            }
            StartCoroutine(GenerateTip(1f, "生成失败,请检查网络", 0f, ""));
        }
        Debug.LogError(code);
        Debug.LogError(msg);
        Debug.LogError(result.url);
    }
    #region 照片模块
    /// <summary>
    /// Index 0 hides the preview. Any other index shows photoFrame[index - 1], and if that entry is
    /// null the previous texture stays.
    /// </summary>
    void UIInit_PhotoSelect(int toggleIndex)
    {
        if (toggleIndex == 0)
        {
            photoFramePreview.gameObject.SetActive(false);
        }
        else
        {
            photoFramePreview.gameObject.SetActive(true);
            if (photoFrame[toggleIndex - 1] != null)
            {
                photoFramePreview.texture = photoFrame[toggleIndex - 1];
            }
        }
    }

    /// <summary>
    /// Turns on only the toggle at index and turns every other one off. An index outside the array
    /// leaves them all off.
    /// </summary>
    void UIInit_ToggleGroupReset(Toggle[] toggle, int index)
    {
        for (int i = 0; i < toggle.Length; i++)
        {
            toggle[i].isOn = (index == i);
        }
    }
    
    /// <summary>
    /// Each frame moves the panel optionMoveSpeed·deltaTime of the remaining gap, for example 5 ×
    /// 0.016 = 8%. It snaps to the target once within 0.1, and y is always set to 0.
    /// </summary>
    IEnumerator Movement(float targetX)
    {
        RectTransform rect = OptionPanel.GetComponent<RectTransform>();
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
    [DllImport("__Internal", EntryPoint = "saveImageNative")]
    static extern void saveImageNative(string path);
    //生成二维码
    public void creatQR(string url)
    {
        //1、生成二维码图片
        Texture2D myQR = new Texture2D(256, 256);
        string result = string.Format(url);
            // ZXing fills a 256 × 256 pixel array that matches the texture's size.
            Color32[] color32 = Encode(result, myQR.width, myQR.height);
            myQR.SetPixels32(color32);
        myQR.Apply();
        //2、将二维码图片赋值给rawimage 销毁上一张二维码
        Destroy(QRCodeRawImage.texture);
        QRCodeRawImage.texture = myQR;
    }

    /// <summary>
    /// The width and height options make the returned Color32 array width × height long.
    /// </summary>
    private  Color32[] Encode(string textForEncoding, int width, int height)
    {
        var writer = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions
            {
                Height = height,
                Width = width
            }
        };
        return writer.Write(textForEncoding);
    }

    //上传图片回调
    public void uploadPhotoEvent(string code,string message){
        // This handler treats "0" as success, while uploadPhotoCallback tests "0000".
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
    #endregion

    //截取相机指定范围的画面。
	Texture2D CaptureCamera(Camera camera)
	{
		// 创建一个RenderTexture对象  
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height,-1);
		// 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机  
		camera.targetTexture = rt;
		// Renders the camera once into a screen-sized RenderTexture. ReadPixels then copies from
		// that active target into a CPU-side RGB24 texture.
		camera.Render();
		// 激活RenderTexture为当前ActiveRenderTexture  
		RenderTexture.active = rt;
		// 创建一个新的Texture2D对象  
		Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // 将rt里面的像素拷贝出来到新的Texture2D中.  
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // Apply uploads the read pixels so the texture can be shown in the RawImage.
        screenShot.Apply();
        // 重置相关参数，以使用camera继续在屏幕上显示  
        camera.targetTexture = null;
        // Clearing the active target and the camera's targetTexture lets the camera draw to the
        // screen again.
        RenderTexture.active = null;
        // Only the RenderTexture is destroyed here. The returned Texture2D belongs to the caller,
        // which destroys it on the next shot.
        Destroy(rt);
		// 最后将这些纹理数据成一个png图片文件  
		byte[] bytes = screenShot.EncodeToPNG();
        Debug.Log(string.Format("截屏了一张照片: ｛0｝",_currentPhotoUrl));
        return screenShot;
	}

    IEnumerator GenerateTip(float delay, string content, float delay_finish = 0f, string finish_content = "")
    {
        // Each call makes a new copy of the tips template under photoPanel and destroys it when
        // done.
        var tip = Instantiate(tips, photoPanel.transform);
        tip.SetActive(true);
        Text textTemp = tip.GetComponentInChildren<Text>();
        textTemp.text = content;
        yield return new WaitForSeconds(delay);
        // A finish delay of 0.1 s or less skips the second message, so the tip closes right after
        // the first delay.
        if (delay_finish <= .1f)
        {
            Destroy(tip);
            yield break;
        }
        textTemp.text = finish_content;
        yield return new WaitForSeconds(delay_finish);
        Destroy(tip);
    }

    GameObject GenerateTip2(string content)
    {
        // Unlike GenerateTip, this tip has no timer. The caller keeps it and hides it when the
        // upload ends.
        var tip = Instantiate(tips, photoPanel.transform);
        tip.SetActive(true);
        Text textTemp = tip.GetComponentInChildren<Text>();
        textTemp.text = content;
        return tip;
    }
}
