/*
 * Drives the app's screens: login, the business/activity/map selection screen, the arrange screen
 * with its editing tools, and the About and exit dialogs. StartInit wires the button listeners,
 * refills the login fields from PlayerPrefs and starts a location lookup. A successful login
 * through the LayoutInterface object fetches a business list for the current coordinates, which
 * fills three chained dropdowns. Confirming a choice calls SelectBusinessAndActivity, and its
 * result puts the arrange screen into administrator editing or user viewing mode, depending on the
 * role returned at login. Edits go through CommandManager so they can be undone, and logout or
 * exit tear the screens down and return to login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RuntimeGizmos;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VELDERA;
using RenveRel;

public class UIInput : MonoBehaviour
{

    #region monoBehaviour
    public LayoutInterface monoBehaviour; //编排接口类对象
    public GameObject barrageSetting;
    public Camera mainCamera;



    public GameObject About;
    public GameObject Description;
    public GameObject InfoPanel;
    public GameObject AboutBtn;
    public GameObject Exit;
    public GameObject ExitNotice;
    public Text UserInfo;
    #endregion
    #region  AR editor

    public bool isAdmin;
    public Button ControlPanelBtn;
    public Button BarrageControBtn;
    public GameObject BarragePanel;
    public GameObject ColorPanel;
    public GameObject BarrageSettingPanel;

    [Header("提示信息-------------")]
    public GameObject holdInformationTip;
    public GameObject IdentifyTheReset;
    public GameObject mistakeTip;

    public GameObject recognitionText;

    public GameObject tipInterface;
    public Text tip;
    public Button tipButton;


    #endregion AR editor




    public Button longinButton;
    public GameObject userName;
    public GameObject passWorld;
    public Text passWordText;

    public GameObject loginInterface;

    public Button setButton;
    public Button confrimButton;
    public Button cancelButton;

    public GameObject setImage;
    public GameObject ipInput;
    public GameObject portInput;

    public Toggle toggleButton;
    public Button show;
    public GameObject transition;

    /// <summary>
    /// Coordinates passed to GetBizAndActList; they stay 0 until StartGPS writes either real
    /// readings or its fixed fallback pair.
    /// </summary>
    float longitude;
    float latitude;
    public GameObject selectInterface;
    public Button selectReturn;
    /// <summary>
    /// When true, the login button reads host and port from the input fields; when false, StartInit
    /// logs in automatically through Login after a one-second delay, using fixed values.
    /// </summary>
    public bool switchIP = true;
    /// <summary>
    /// Login gate: both login paths run only while this is true. enterButton clears it once a
    /// business list arrives, and a successful logout sets it back, so a second login can't start
    /// while a session is open.
    /// </summary>
    private bool successfully = true;
    /// <summary>
    /// Role reported by the login callback; SetUserType and enterButton use it to choose between
    /// the administrator and user flows.
    /// </summary>
    private VELDERA.RoleType enterRoleType = RoleType.Administrators;
    /// <summary>
    /// True while the password shows as a mask; the show button flips it on each press.
    /// </summary>
    private bool passWorldShow = true;
    private bool setImageBool = false;
    private bool posGPS = false;
    /// <summary>
    /// One-shot flag that lets Update start StartGPS the first frame the location permission is
    /// found granted, and never again.
    /// </summary>
    private bool gps = true;
    /// <summary>
    /// Tracks whether recognition should be running, so OnApplicationFocus stops and restarts it
    /// when the app loses and regains focus.
    /// </summary>
    public bool recognition = true;
    /// <summary>
    /// Last business list received after login; the dropdown handlers and SelectInfo index into it
    /// with marketIndex, activityIndex and mapIndex.
    /// </summary>
    ReqGetBusinessList _reqGetBusiness = new ReqGetBusinessList();
    /// <summary>
    /// The three indices below hold the current dropdown choices. The switch handlers reset the
    /// lower levels to 0 whenever a higher level changes.
    /// </summary>
    int marketIndex = 0;
    int activityIndex = 0;
    int mapIndex = 0;
    private bool buttonBG = true;
    /// <summary>
    /// Recording state for the transcribe button; transcribeBool2 tracks the separate
    /// ScreenRecording button. Both buttons drive the same start and stop calls.
    /// </summary>
    private bool transcribeBool = false;
    private bool transcribeBool2 = false;
    public string buildType = string.Empty;

    [Header("----------------------------")]
    public Button loginChoreography;
    public Dropdown marketDropdown;
    public Dropdown activityDropdown;
    public Dropdown mapDropdown;

    public GameObject loginReturn;
    public Button loginReturnComfirm;
    public Button loginReturnCancel;
    public Text loginButtonText;

    [Header("-----------------------------")]
    public Button scrollBtn;
    public GameObject arrange;
    public GameObject dropdownArrange;
    public GameObject buttonParent;
    public Text loginText;

    public Button choreographyReturn;
    public Button move;
    public Button rotate;
    public Button scale;
    public Button save;
    public Button delete;
    public GameObject deleteInterface;
    public Button deleatInputComfirm;
    public Button deleatInputCancel;
    public Button screenCapture;
    public Button transcribe;
    public Image transcribeImage;
    public Sprite open;
    public Sprite close;
    public Button revocation;
    public Button reform;
    public GameObject panel;

    public GameObject saveInput;
    public GameObject saveInputText;
    public Button saveComfirm;
    public Button saveCancel;

    public GameObject arrangeLoginReturn;
    public Button arrangeLoginReturnComfirm;
    public Button arrangeLoginReturnCancel;

    public GameObject commercialTenant;
    public GameObject administrator;
    public Button screenShot;
    public Button ScreenRecording;
    public Image screenShotImag;

    /// <summary>
    /// IDs taken from the selected dropdown entries just before SelectBusinessAndActivity is
    /// called.
    /// </summary>
    private string businessId;
    private string activityId;
    private string mapId;


    /// <summary>
    ///  编排界面 截屏 控件
    /// </summary>

    [Header("------------------")]
    public GameObject mobilePhoneSaved;
    public Button uploading;
    public Button mobilePhoneSavedcancel;
    public GameObject mobilePhoneSavedInput;



    [SerializeField]
    private TransformGizmo transformGizmo;
    [SerializeField]
    public VELDERAInterface veldeRaInterface;
    /// <summary>
    /// True while the Description view is open inside About, so HideAbout first closes only that
    /// view.
    /// </summary>
    private bool status = false;
    private bool isPlay = false;
    /// <summary>
    /// Whether the barrage panel is open, toggled by ControlBtnOnClick and reset to false when
    /// leaving the arrange screen.
    /// </summary>
    private bool isOpen = false;
    /// <summary>
    /// Remembers which screen opened About (true for selection, false for arrange) so HideAbout
    /// returns to it.
    /// </summary>
    private bool isActivityorArrange;
    protected static UIInput m_Instance;
    /// <summary>
    /// Touch start and latest touch positions. The swipe direction is measured between these two,
    /// not frame to frame, because lastPos is only set when the touch begins.
    /// </summary>
    private Vector2 lastPos;
    private Vector2 currentPos;
    private float timer;
    /// <summary>
    /// Lazy accessor: falls back to a scene search only if StartInit has not yet stored this
    /// instance.
    /// </summary>
    public static UIInput Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<UIInput>();
            }
            return m_Instance;
        }
    }
    /// <summary>
    /// StartInit calls LodinInterfaceEvent, which switches to auto-rotation, so the landscape-left
    /// lock set afterwards here is the one that stays in effect.
    /// </summary>
    void Start()
    {
        StartInit();
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
    }
    /// <summary>
    /// Wires every listener on this component, so it must run once; running it again would add
    /// duplicate handlers to each button and event.
    /// </summary>
    public void StartInit()
    {
        m_Instance = this;
        tipButton.onClick.AddListener(() => { tipInterface.SetActive(false); });
        gpsIOS();
        // CommandManager reports whether an undo or a redo is currently possible, and these
        // handlers mirror that on the revocation and reform buttons.
        CommandManager.Instance.UndoStateChanged += (Operable) =>
        {
            if (Operable)
            {
                revocation.interactable = true;
            }
            else
            {
                revocation.interactable = false;
            }
        };

        CommandManager.Instance.ReverseUndoStateChanged += (Operable) =>
        {
            if (Operable)
            {
                reform.interactable = true;
            }
            else
            {
                reform.interactable = false;
            }
        };
        //获取出错原因赋值方法
        monoBehaviour.NoticeErrorCode += (string code) =>
        {
            // Error codes reported by the layout object are shown in the dismissible tip dialog.
            TipButton(code);
        };
        // Saved fields are restored before NetWorkManager.Init and before any automatic login.
        NameIp();
        NetWorkManager.Instance.Init(this);
        // With switchIP off, the login runs on its own after one second through Login.
        if (!switchIP)
        {
            StartCoroutine(DelayedLogin());
        }
        LodinInterfaceEvent();
        ChoiceActivity();
        ChoreographyInterfaceEvent();


    }
    public VELDERAInterface GetVELDERAInterface()
    {
        return veldeRaInterface;
    }
    /// <summary>
    /// IOSGPS权限获取
    /// </summary>
    public void gpsIOS()
    {

        // Undo and redo start disabled until CommandManager reports something to undo or redo.
        revocation.interactable = false;
        reform.interactable = false;
        //android权限获取 
        Permission.RequestUserPermission("android.permission.ACCESS_FINE_LOCATION");
        // The permission request returns before the user answers, so this check usually passes
        // only on a later run; Update's gps flag covers a grant that arrives later.
        if (Permission.HasUserAuthorizedPermission("android.permission.ACCESS_FINE_LOCATION"))
        {
            StartCoroutine(StartGPS());
        }
    }


    /// <summary>
    /// Swipe detection runs only while isEnable is set, which happens in user mode and after About
    /// is closed.
    /// </summary>
    void Update()
    {
        if (isEnable)
        {
            OnFingerSliding();
        }
        // Invoke is scheduled again on every frame the text is active, so the text hides about two
        // seconds after it first appears.
        if (recognitionText.activeInHierarchy)
        {
            Invoke("TipFalse", 2.0f);
        }
        if (Permission.HasUserAuthorizedPermission("android.permission.ACCESS_FINE_LOCATION") && gps)
        {
            StartCoroutine(StartGPS());
            gps = false;
        }

        ListenOperation();
    }

    /// <summary>
    /// Back key: from the arrange screen or the selection screen it opens that screen's return
    /// confirmation; on the login screen it quits the app.
    /// </summary>
    public void ListenOperation()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (arrange.activeInHierarchy)
            {
                arrangeLoginReturn.SetActive(true);
            }
            if (selectInterface.activeInHierarchy)
            {
                loginReturn.SetActive(true);
            }
            if (loginInterface.activeInHierarchy)
            {
                Application.Quit();
            }
        }

    }

    /// <summary>
    /// Auto-login path used when switchIP is false. It follows the same flow as the login button
    /// but uses fixed server and account values instead of the input fields.
    /// </summary>
    public void Login()
    {
        string userNameText = "test";
        string passWorldText = "YOUR_PASSWORD";
        string ipText = "https://ar-server.example";
        int port = 443;
        NetWorkManager.switchIP = false;
        Debug.Log("Login");
        // On failure this path also hides the transition overlay and shows the login screen again;
        // the button path does nothing on failure.
        if (successfully)
        {
            monoBehaviour.Login(ipText, port, userNameText, passWorldText, (bool b, RoleType roleType) =>
            {
                if (b)
                {
                    enterRoleType = roleType;
                    Debug.Log(enterRoleType);
                    // With "remember" on, all PlayerPrefs are wiped before the name, host and port
                    // are stored, so no other saved keys survive a login.
                    if (toggleButton.isOn)
                    {
                        PlayerPrefs.DeleteAll();
                        PlayerPrefs.SetString("name", userNameText);
                        PlayerPrefs.SetString("ip", ipText);
                        PlayerPrefs.SetString("point", port.ToString());
                        PlayerPrefs.Save();
                    }
                    enterButton();
                }
                else
                {
                    transition.SetActive(false);
                    loginInterface.SetActive(true);
                }
            });
        }

    }
    /// <summary>
    /// 随机DOOR
    /// </summary>
    public void OnClickRandomDoor()
    {
        // Only acts in user mode. A touch or click that lands on a UI element is ignored, so taps
        // on buttons don't also hit scene objects.
        if (!isAdmin)
        {
            bool ispas = true;
            if (Input.touchCount > 0)
            {
                // Without a touch, ispas stays true and the mouse branch below never runs, so on a
                // touch device only a touch that misses the UI gets through.
                ispas = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            }
            if (Input.GetMouseButtonDown(0) && !ispas)
            {
                RaycastHit hitInfo;
                // The object under the pointer is found by a physics raycast from the main camera
                // and passed to the layout object.
                if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hitInfo))
                {
                    Transform objectHit = hitInfo.transform;
                    monoBehaviour.OnClickRandomDoor(objectHit.gameObject);
                }
            }
        }
    }
    /// <summary>
    /// 监听屏幕滑动区域
    /// </summary>
    private float offetTime = 0.01f;
    /// <summary>
    /// Only single-finger touches that start off the UI are read. The swipe is evaluated on each
    /// Moved frame once the touch has lasted more than offetTime seconds.
    /// </summary>
    public void OnFingerSliding()
    {
        if (Input.touchCount == 1)
        {
            if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {

                // Began resets both positions and the timer, so each swipe is measured from where
                // the finger first landed.
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    lastPos = Input.touches[0].position;
                    currentPos = Input.touches[0].position;
                    timer = 0f;
                }
                if (Input.touches[0].phase == TouchPhase.Moved)
                {
                    currentPos = Input.touches[0].position;
                    timer += Time.deltaTime;

                    // After the threshold, the area check runs on every further Moved frame, so
                    // the same panel may be switched repeatedly during one swipe.
                    if (timer > offetTime)
                    {
                        CaculateSlidingArea();
                    }

                }

            }
        }
    }
    /// <summary>
    /// 计算滑动区域
    /// </summary>
    public void CaculateSlidingArea()
    {
        // Classifies the swipe by its angle to the horizontal. Within 45 degrees of left it opens
        // the barrage setting panel, within 45 degrees of right it closes it, and anything steeper
        // is passed to CaculateVerticalDir. Example: from (100,100) to (60,120), dir is (-40,20),
        // about 27 degrees from left, so the panel opens. A purely vertical swipe with equal x
        // takes neither branch and changes nothing.
        float angle = 0.0f;
        Vector3 dir = Vector3.zero;
        if (currentPos.x < lastPos.x)
        {
            dir = currentPos - lastPos;
            angle = Vector3.Angle(dir, Vector3.left);
            if (angle <= 45)
            {
                BarrageSettingPanel.SetActive(true);
            }
            else
            {
                CaculateVerticalDir();
            }

        }
        if (currentPos.x > lastPos.x)
        {
            dir = currentPos - lastPos;
            angle = Vector3.Angle(dir, Vector3.right);
            if (angle <= 45)
            {
                BarrageSettingPanel.SetActive(false);
            }
            else
            {
                CaculateVerticalDir();
            }
        }

    }
    /// <summary>
    /// 计算垂直方向
    /// </summary>
    public void CaculateVerticalDir()
    {
        // Down closes the barrage and color panels and shows the closed icon; up opens the barrage
        // panel and shows the open icon. The isOpen flag that ControlBtnOnClick uses is not
        // updated here.
        if (currentPos.y < lastPos.y)
        {
            BarragePanel.SetActive(false);
            ColorPanel.SetActive(false);
            ControlPanelBtn.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_弹幕框_关闭");
        }
        if (currentPos.y > lastPos.y)
        {
            BarragePanel.SetActive(true);
            ControlPanelBtn.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_弹幕框_开启");
        }
    }

    /// <summary>  
    /// 界面 事件监听
    /// </summary>
    bool isEnable = false;

    /// <summary>
    /// Registers the login-screen handlers: settings popup, host and port confirm, password
    /// visibility and the login button.
    /// </summary>
    public void LodinInterfaceEvent()
    {
        // Allows every orientation while the login screen is set up; Start then locks
        // landscape-left.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;

        // The settings popup visibility follows setImageBool, so the toggle and the confirm and
        // cancel buttons stay in step.
        setButton.onClick.AddListener(() =>
        {
            setImageBool = !setImageBool;
            setImage.SetActive(setImageBool);
        });
        // The host and port are saved before they are checked, so empty values are stored too; the
        // tips only warn the user.
        confrimButton.onClick.AddListener(() =>
        {
            PlayerPrefs.DeleteKey("ip");
            PlayerPrefs.DeleteKey("point");
            PlayerPrefs.SetString("ip", ipInput.GetComponent<InputField>().text);
            PlayerPrefs.SetString("point", portInput.GetComponent<InputField>().text);
            PlayerPrefs.Save();


            // Only the first missing field is reported, and the popup closes either way.
            if (ipInput.GetComponent<InputField>().text == "")
            {
                TipButton("IP地址未输入");
            }
            else if (portInput.GetComponent<InputField>().text == "")
            {
                TipButton("端口号未输入");
            }
            setImageBool = false;
            setImage.SetActive(setImageBool);

        });

        cancelButton.onClick.AddListener(() =>
        {
            setImageBool = false;
            setImage.SetActive(setImageBool);

        });
        // Toggles between showing the password as plain text and as a mask of '*' characters, one
        // per typed character, in passWordText.
        show.onClick.AddListener(() =>
        {
            if (passWorldShow)
            {
                passWorld.GetComponent<InputField>().contentType = InputField.ContentType.Standard;
                passWordText.text = passWorld.GetComponent<InputField>().text;
                passWorldShow = false;
            }
            else
            {
                passWorld.GetComponent<InputField>().contentType = InputField.ContentType.Password;
                // For an empty field the loop doesn't run and the mask stays null, so the display
                // text becomes null.
                int count = passWorld.GetComponent<InputField>().text.Length;
                string maskedPassword = null;
                for (int i = 0; i < count; i++)
                {
                    maskedPassword += "*";
                }
                Debug.Log(maskedPassword);
                passWordText.text = maskedPassword;
                passWorldShow = true;
            }

        });
        // TipLogin shows a tip when a field is empty, and the same test below then stops the
        // login.
        longinButton.onClick.AddListener(() =>
        {
            TipLogin();
            string userNameText = userName.GetComponent<InputField>().text;
            string passWorldText = passWorld.GetComponent<InputField>().text;
            // An empty name or password ends the handler here, after TipLogin has already reported
            // it.
            if (userNameText == "" || passWorldText == "")
            {
                return;
            }
            string ipText;
            int port;
            // Port text that is not an integer, such as "44a", shows a tip and stops the login
            // before any request.
            if (switchIP)
            {
                ipText = ipInput.GetComponent<InputField>().text;
                if (!int.TryParse(portInput.GetComponent<InputField>().text, out port))
                {
                    TipButton("端口号输入有误");
                    return;
                }
                NetWorkManager.switchIP = true;
            }
            else
            {
                ipText = "https://ar-server.example";
                port = 443;
                NetWorkManager.switchIP = false;
            }

            // A failed login leaves the screen as it is; only success goes on to enterButton.
            if (successfully)
            {
                monoBehaviour.Login(ipText, port, userNameText, passWorldText, (bool b, RoleType roleType) =>
                {
                    if (b)
                    {
                        enterRoleType = roleType;
                        Debug.Log(enterRoleType);
                        if (toggleButton.isOn)
                        {
                            PlayerPrefs.DeleteAll();
                            PlayerPrefs.SetString("name", userNameText);
                            PlayerPrefs.SetString("ip", ipText);
                            PlayerPrefs.SetString("point", port.ToString());
                            PlayerPrefs.Save();
                        }
                        enterButton();
                    }
                });
            }
        });
    }

    /// <summary>
    /// Sends the host, the port as text and a fixed version label to ReleaseVersuon. Only a failure
    /// shows its message in the tip dialog; success is just logged.
    /// </summary>
    public void Versuon(string ip, int point)
    {
        monoBehaviour.ReleaseVersuon(ip, point.ToString(), "V4.00.02P1", (bool b, string message) =>
        {
            Debug.Log("uiinput:");
            if (b)
            {
                Debug.Log("uiinput:" + message);
            }
            else
            {
                Debug.Log("uiinput2:" + message);
                TipButton(message);
            }

        });
    }
    /// <summary>
    /// 判断账号密码是否有空
    /// </summary>   
    public void TipLogin()
    {
        // Reports the first empty field, name before password; it only shows a tip and does not
        // stop the login.
        if (userName.GetComponent<InputField>().text == "")
        {
            TipButton("账号未输入");
        }
        else if (passWorld.GetComponent<InputField>().text == "")
        {
            TipButton("密码未输入");
        }
    }

    /// <summary>
    /// Refills the name, and the host and port together only if both keys exist, so a half-saved
    /// pair is ignored.
    /// </summary>
    public void NameIp()
    {
        if (PlayerPrefs.HasKey("name"))
        {
            userName.GetComponent<InputField>().text = PlayerPrefs.GetString("name");
        }
        if (PlayerPrefs.HasKey("ip") && PlayerPrefs.HasKey("point"))
        {
            ipInput.GetComponent<InputField>().text = PlayerPrefs.GetString("ip");
            portInput.GetComponent<InputField>().text = PlayerPrefs.GetString("point");
        }

    }

    /// <summary>
    /// Requests the business list for the current coordinates. A null list clears the captions and
    /// leaves the login screen showing. Otherwise the login screen closes, the role picks the next
    /// screen, and the first business, its activities and its first activity's maps fill the
    /// dropdowns.
    /// </summary>
    public void enterButton()
    {
        monoBehaviour.GetBizAndActList(longitude, latitude, (ReqGetBusinessList callBack) =>
        {
            // businessList[0] is read below, so a non-null list must hold at least one entry, and
            // a non-null activity list at least one activity.
            if (callBack.businessList == null)
            {
                marketDropdown.captionText.text = null;
                loginText.text = null;
            }
            else
            {
                loginInterface.SetActive(false);
                successfully = false;
                // Administrators see the transition overlay for two seconds (Delayed) before the
                // selection screen; users go to it at once.
                if (this.enterRoleType == RoleType.Administrators)
                {
                    Debug.LogError("非error 进入编排");
                    loginButtonText.text = "进入编排";
                    transition.SetActive(true);
                    StartCoroutine(Delayed());
                }
                else
                {
                    Debug.LogError("非error 进入识别");
                    loginButtonText.text = "进入识别";
                    transition.SetActive(false);
                    selectInterface.SetActive(true);
                }
                _reqGetBusiness = callBack;
                marketDropdown.captionText.text = callBack.businessList[0].businessName;
                // Options are appended without clearing first; loginReturnComfirm2 clears them on
                // logout, so a new login starts from empty lists.
                for (int i = 0; i < callBack.businessList.Count; i++)
                {
                    Dropdown.OptionData optionData = new Dropdown.OptionData();
                    optionData.text = callBack.businessList[i].businessName;
                    marketDropdown.options.Add(optionData);
                }
                loginText.text = marketDropdown.options[0].text;

                if (callBack.businessList[0].activityList != null)
                {
                    activityDropdown.captionText.text = callBack.businessList[0].activityList[0].activityName;
                    for (int i = 0; i < callBack.businessList[0].activityList.Count; i++)
                    {
                        Dropdown.OptionData optionData = new Dropdown.OptionData();
                        optionData.text = callBack.businessList[0].activityList[i].activityName;
                        activityDropdown.options.Add(optionData);
                    }
                    List<MapList> mapList = callBack.businessList[0].activityList[0].mapList;
                    RefreshMapDropDown(mapList);
                }
                else
                {
                    activityDropdown.captionText.text = "";
                }
                // All three selections start at the first entry, matching marketIndex,
                // activityIndex and mapIndex at 0.
                marketDropdown.value = 0;
                activityDropdown.value = 0;
                mapDropdown.value = 0;

            };
        });

    }

    /// <summary>
    /// 活动选择界面 按钮事件
    /// </summary>
    public void ChoiceActivity()
    {

        // Registers the selection-screen handlers: logout confirmation, entering the chosen
        // layout, and the three dropdown change handlers.
        selectReturn.onClick.AddListener(() =>
        {
            loginReturn.SetActive(true);
        });

        // Logout runs only after confirmation; its result is passed to loginReturnComfirm2, which
        // resets the UI only on success.
        loginReturnComfirm.onClick.AddListener(() =>
        {
            monoBehaviour.Logout((bool b) =>
            {
                loginReturnComfirm2(b);
            }); ;
        });

        loginReturnCancel.onClick.AddListener(() =>
        {
            loginReturn.SetActive(false);
        });

        // The enter button resolves the chosen IDs and asks for their resources through
        // SelectInfo.
        loginChoreography.onClick.AddListener(() =>
        {
            loginReturn.SetActive(false);
            SelectInfo();
        });

        // 下拉框切换
        marketDropdown.onValueChanged.AddListener(MallSwitch);

        activityDropdown.onValueChanged.AddListener(SwitchingActivity);

        mapDropdown.onValueChanged.AddListener(MapSelect);
    }

    /// <summary>
    /// A new business clears the activity and map lists and resets their indices, then fills
    /// activities from that business and maps from its first activity. Example: choosing index 2
    /// shows business 2's activities, with activity 0's maps.
    /// </summary>
    public void MallSwitch(int index)
    {
        activityDropdown.ClearOptions();
        activityDropdown.value = 0;
        loginText.text = (marketDropdown.options[index].text);
        activityIndex = 0;
        mapDropdown.ClearOptions();
        mapDropdown.value = 0;
        mapIndex = 0;
        // A business without activities keeps its index but leaves the activity and map lists
        // empty. SelectInfo then fails on the lookup and shows its tip.
        if (_reqGetBusiness.businessList[index].activityList != null)
        {
            marketIndex = index;
            activityDropdown.captionText.text = _reqGetBusiness.businessList[index].activityList[0].activityName;
            for (int i = 0; i < _reqGetBusiness.businessList[index].activityList.Count; i++)
            {
                Dropdown.OptionData optionData = new Dropdown.OptionData();
                optionData.text = _reqGetBusiness.businessList[index].activityList[i].activityName;
                activityDropdown.options.Add(optionData);
            }
            List<MapList> mapList = _reqGetBusiness.businessList[index].activityList[0].mapList;
            RefreshMapDropDown(mapList);
        }
        else
        {
            marketIndex = index;
            activityDropdown.captionText.text = "";
        }

    }

    public void SwitchingActivity(int index)
    {
        mapDropdown.ClearOptions();
        mapDropdown.value = 0;
        mapIndex = 0;
        // Reads through the stored marketIndex, so it depends on MallSwitch having run for the
        // business now shown.
        List<MapList> list = _reqGetBusiness.businessList[marketIndex].activityList[index].mapList;
        RefreshMapDropDown(list);

        activityIndex = index;
    }

    /// <summary>
    /// Only records the index; SelectInfo reads it when the user enters.
    /// </summary>
    public void MapSelect(int index)
    {
        mapIndex = index;
    }

    /// <summary>
    /// Resolves the three IDs from the current indices and requests the resources. Any failure
    /// while resolving them, such as a null or too-short list, lands in the catch and shows a tip
    /// that business, activity or map must not be empty.
    /// </summary>
    private void SelectInfo()
    {
        try
        {
            // All three IDs are read before the request, so a missing map stops the call before
            // anything is sent.
            businessId = _reqGetBusiness.businessList[marketIndex].id;
            activityId = _reqGetBusiness.businessList[marketIndex].activityList[activityIndex].id;
            mapId = _reqGetBusiness.businessList[marketIndex].activityList[activityIndex].mapList[mapIndex].mapId;
            monoBehaviour.SelectBusinessAndActivity(businessId, activityId, mapId, (ResourceModelList callBack) =>
            {
                TORTAVIAInterface.wz = true;
                SetUserType(callBack);

            });
        }
        catch (Exception exception)
        {
            Debug.LogError(exception);
            TipButton("商场、活动或地图不能为空");
        }
        finally
        {
            Update();
        }
    }

    /// <summary>
    /// Switches the arrange screen by role. Administrators get the editing gizmo, the tool buttons
    /// and a button per resource model. Users get the viewing layout with swipe gestures enabled
    /// and no gizmo. Both stop location updates and start recognition.
    /// </summary>
    private void SetUserType(ResourceModelList callBack)
    {
        if (this.enterRoleType == RoleType.Administrators)
        {
            TORTAVIAInterface.relo = 0;

            isAdmin = true;
            commercialTenant.SetActive(false);
            administrator.SetActive(true);
            // Location updates stop once a layout is chosen, since the coordinates are only needed
            // for the business list.
            Input.location.Stop();
            veldeRaInterface.startRecognition();
            recognition = true;
            transformGizmo.enabled = true;
            selectInterface.SetActive(false);
            arrange.SetActive(true);
            dropdownArrange.SetActive(true);
            choreographyReturn.gameObject.SetActive(true);
            buttonParent.SetActive(true);
            panel.SetActive(true);
            panelscale(callBack);
            Debug.LogError("ab包地址:" + callBack.resourceModelList[0].iosUrl);
            // Builds one button per resource model under panel. These children are destroyed when
            // the arrange screen is left, so each visit rebuilds them.
            for (int i = 0; i < callBack.resourceModelList.Count; i++)
            {
                // A copy of i is captured so each button's click adds its own model rather than
                // the last one.
                var index = i;
                Button child = Instantiate(scrollBtn);
                child.transform.parent = panel.transform;
                child.transform.localScale = Vector3.one;
                child.onClick.RemoveAllListeners();
                // A thumbnail is loaded into the button's first child image only when a non-empty
                // URL is present.
                bool hasThumbnailUrl = callBack.resourceModelList[i].thumbnailUrl != null && callBack.resourceModelList[i].thumbnailUrl != "";
                if (hasThumbnailUrl)
                {
                    monoBehaviour.LoadSpriteFromServer(callBack.resourceModelList[i].thumbnailUrl, child.transform.GetChild(0).GetComponent<Image>());
                }
                // SetBtnImage is given the whole list, not this button's model, so every button
                // gets the same sprite.
                SetBtnImage(child, callBack.resourceModelList);

                // A click creates an add command, runs it, and records it in the command list so
                // it can be undone.
                child.onClick.AddListener(() =>
                {
                    ModelConfig modelConfig = callBack.resourceModelList[index];
                    AddCommandSetting command = new AddCommandSetting(monoBehaviour, modelConfig);
                    CommandManager.Instance.ExcuteCommand(command);
                    CommandManager.Instance.icomands.Add(command);
                    // 因为是要支持撤销的操作，所以要把执行的command加入CommandManager里的命令队列里。

                });
            }

            BarrageUIController.Instance?.OnDisable();
        }
        else if (this.enterRoleType == RoleType.User)
        {
            Debug.LogError("SelectInfo8");

            // User mode turns on isEnable, so Update starts reading swipes for the barrage panels.
            TORTAVIAInterface.relo = 0;
            isAdmin = false;
            isEnable = true;
            commercialTenant.SetActive(true);
            administrator.SetActive(false);
            Debug.LogError("SelectInfo9");
            Input.location.Stop();
            veldeRaInterface.startRecognition();
            recognition = true;
            Debug.LogError("SelectInfo10");
            // The gizmo is disabled so users can view the layout but not move, rotate or scale it.
            this.transformGizmo.enabled = false;
            selectInterface.SetActive(false);
            arrange.SetActive(true);
            dropdownArrange.SetActive(false);

            buttonParent.SetActive(false);
            panel.SetActive(false);
            transformGizmo.enabled = false;

            Debug.LogError("SelectInfo11");
        }



    }
    /// <summary>
    /// Sets the poster sprite on btn if any model in the list is not a barrage; a list holding only
    /// barrages leaves the sprite as it was.
    /// </summary>
    public void SetBtnImage(Button btn, List<ModelConfig> modelConfigs)
    {
        for (int i = 0; i < modelConfigs.Count; i++)
        {
            if (modelConfigs[i].modelType != ModelType.Barrage)
            {
                btn.image.sprite = Resources.Load<Sprite>("img_poster_model_sel");
            }
        }
    }
    /// <summary>
    /// Up to five models use a fixed panel height. Above five, the height is 175 per model and the
    /// panel is shifted down by half of that. Example: 8 models give height 1400 and y = 439.8543 -
    /// 700. The halving is integer division, so 7 models shift by 612, not 612.5.
    /// </summary>
    public void panelscale(ResourceModelList modelList)
    {
        if (modelList.resourceModelList.Count > 5)
        {
            panel.GetComponent<RectTransform>().sizeDelta = new Vector2(panel.GetComponent<RectTransform>().sizeDelta.x, modelList.resourceModelList.Count * 175);
            panel.GetComponent<RectTransform>().position = new Vector2(panel.GetComponent<RectTransform>().position.x, 439.8543f - modelList.resourceModelList.Count * 175 / 2);
        }
        else
        {
            panel.GetComponent<RectTransform>().sizeDelta = new Vector2(panel.GetComponent<RectTransform>().sizeDelta.x, 879.7086f);
            panel.GetComponent<RectTransform>().position = new Vector2(panel.GetComponent<RectTransform>().position.x, 439.8543f);
        }
    }


    /// <summary> 
    /// 活动选择界面 返回确认事件
    /// </summary>
    public void loginReturnComfirm2(bool success)
    {
        // Only a successful logout resets the UI: fields are restored, the business list is
        // dropped, the options are cleared and login is allowed again.
        if (success)
        {
            NameIp();
            // Dropping the list means a dropdown handler fired before the next login would fail on
            // a null list.
            _reqGetBusiness = null;
            loginReturn.SetActive(false);
            androidGPS();
            marketDropdown.options.Clear();
            activityDropdown.options.Clear();
            mapDropdown.options.Clear();
            loginInterface.SetActive(true);
            successfully = true;
            selectInterface.SetActive(false);
        }
        else
        {
            Debug.LogError("返回失败");
        }


    }

    /// <summary>
    /// Restarts the location lookup for the next login, but only if permission is already granted.
    /// </summary>
    public void androidGPS()
    {

        if (Permission.HasUserAuthorizedPermission("android.permission.ACCESS_FINE_LOCATION"))
        {
            StartCoroutine(StartGPS());
        }
    }

    /// <summary>
    /// 编排界面 按钮事件
    /// </summary>
    public void ChoreographyInterfaceEvent()
    {
        // Registers the arrange-screen handlers: return confirmation, gizmo modes, save, delete,
        // screenshots, recording, undo and redo.
        choreographyReturn.onClick.AddListener(() =>
        {
            arrangeLoginReturn.SetActive(true);

        });

        // Leaving the arrange screen resets the barrage UI and flags, stops recognition, destroys
        // the model buttons and calls ExitLayout, then shows the selection screen again.
        arrangeLoginReturnComfirm.onClick.AddListener(() =>
        {
            Debug.LogError("以下是排除问题日志");
            choreographyReturn.gameObject.SetActive(false);
            Debug.LogError("返回活动选择1");
            holdInformationTip.SetActive(false);
            TORTAVIAInterface.wz = false;
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
            Debug.LogError("返回活动选择2");
            isOpen = false;
            isEnable = false;
            // Writing the stored indices back makes the dropdowns show the choice that was last
            // entered.
            marketDropdown.value = marketIndex;
            activityDropdown.value = activityIndex;
            mapDropdown.value = mapIndex;
            veldeRaInterface.stopRecognition();
            recognition = false;
            Debug.LogError("返回活动选择3");
            selectInterface.SetActive(true);
            arrange.SetActive(false);
            arrangeLoginReturn.SetActive(false);
            Debug.LogError("返回活动选择4");
            BarrageUIController.Instance?.HideBarrage();
            BarrageUIController.Instance?.ResetUIDisplay();
            BarrageUIController.Instance?.ResetBarrageSettingPanel();
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and every child is visited.
            for (int i = 0; i < panel.transform.childCount; i++)
            {
                Transform _t = panel.transform.GetChild(i);
                Destroy(_t.gameObject);
            }
            monoBehaviour.ExitLayout();


        });


        arrangeLoginReturnCancel.onClick.AddListener(() =>
        {
            arrangeLoginReturn.SetActive(false);
        });

        // Each gizmo mode button also closes the save and delete popups so only one popup is open
        // at a time.
        this.move.onClick.AddListener(() =>
        {
            transformGizmo.transformType = TransformType.Move;
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
        });
        rotate.onClick.AddListener(() =>
        {
            transformGizmo.transformType = TransformType.Rotate;
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
        });
        scale.onClick.AddListener(() =>
        {
            transformGizmo.transformType = TransformType.Scale;
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
        });
        save.onClick.AddListener(() =>
        {
            saveInput.SetActive(true);
            deleteInterface.SetActive(false);
        });
        // The name typed into the save field is passed as it is, with no empty check; the callback
        // reports success or failure in the short tip.
        saveComfirm.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
            string savName = saveInputText.GetComponent<InputField>().text;
            monoBehaviour.SaveSceneLayoutConfig(savName, (bool callBack) =>
            {

                if (callBack)
                {
                    textTip("保存成功");
                }
                else
                {
                    textTip("保存失败");
                }

            });
        });
        saveCancel.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
        });

        delete.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
            deleteInterface.SetActive(true);
        });

        // Deletes the object currently selected by the gizmo through an undoable command; with
        // nothing selected it shows a tip and closes the popup.
        deleatInputComfirm.onClick.AddListener(() =>
        {
            if (TransformGizmo.hitObj != null)
            {

                // As with add, the command is both run and recorded so Undo can restore the
                // deleted object.
                DeleteCommandSetting command = new DeleteCommandSetting(monoBehaviour, TransformGizmo.hitObj);
                CommandManager.Instance.ExcuteCommand(command);
                CommandManager.Instance.icomands.Add(command);
                // 因为是要支持撤销的操作，所以要把执行的command加入CommandManager里的命令队列里。
                deleteInterface.SetActive(false);
            }
            else
            {
                textTip("删除物体未选中");
                deleteInterface.SetActive(false);
            }
        });

        deleatInputCancel.onClick.AddListener(() =>
        {
            deleteInterface.SetActive(false);
        });

        // Both screenshot buttons call saveImage; the success tip appears without waiting for a
        // result.
        screenCapture.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
            veldeRaInterface.saveImage();
            textTip("截屏成功");
        });
        screenShot.onClick.AddListener(() =>
        {
            veldeRaInterface.saveImage();
            textTip("截屏成功");
        });


        // Each press flips transcribeBool and starts or stops recording, swapping the button
        // sprite to match.
        transcribe.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
            transcribeBool = !transcribeBool;
            if (transcribeBool == true)
            {

                transcribeImage.sprite = open;
                veldeRaInterface.startRecord();
                textTip("开始录制");
            }
            else
            {
                transcribeImage.sprite = close;
                veldeRaInterface.stopRecord();
                textTip("录制结束");
            }

        });
        // Has its own flag, so its sprite and state are tracked apart from the transcribe button
        // even though both start and stop the same recording.
        ScreenRecording.onClick.AddListener(() =>
        {
            transcribeBool2 = !transcribeBool2;
            if (transcribeBool2 == true)
            {

                screenShotImag.sprite = open;
                veldeRaInterface.startRecord();
                textTip("开始录制");
            }
            else
            {
                screenShotImag.sprite = close;
                veldeRaInterface.stopRecord();
                textTip("录制结束");
            }
        });
        // Undo and redo close the popups, then step CommandManager backward or forward; the button
        // states follow its state-change events.
        revocation.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
            CommandManager.Instance.Undo();
        });
        reform.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
            CommandManager.Instance.ReverseUndo();
        });

        // The upload handlers are also registered here, because this method is called once from
        // StartInit.
        UploadPictures();
    }

    /// <summary>
    /// 截屏分享上传图片
    /// </summary>
    public void UploadPictures()
    {
        // Sends the saved screenshot to a server built from the login host and port fields, tagged
        // with the phone number. It only sends when both the phone number and the port are valid.
        uploading.onClick.AddListener(() =>
        {
            string phoneText = mobilePhoneSavedInput.GetComponent<InputField>().text;
            bool isPhoneValid = CheckPhoneIsAble(phoneText);
            int port;
            // The phone is checked first, so with both fields invalid the tip names the phone
            // number.
            if (isPhoneValid && int.TryParse(portInput.GetComponent<InputField>().text, out port))
            {
                string adres = "https://" + ipInput.GetComponent<InputField>().text + ":" + port;
                veldeRaInterface.sendImageToServer(adres, phoneText);
                mobilePhoneSaved.SetActive(false);
                Debug.Log(adres + "   DH:" + phoneText);
            }
            else
            {
                TipButton(isPhoneValid ? "端口号输入有误" : "手机号输入有误");
            }
        });

        mobilePhoneSavedcancel.onClick.AddListener(() =>
        {
            mobilePhoneSaved.SetActive(false);
        });


    }
    /// <summary>
    /// Accepts only 11-character strings that match at least one of the three patterns, each
    /// requiring a leading 1. Example: "13012345678" matches the first pattern through 1, 3, 0 and
    /// eight more digits.
    /// </summary>
    private bool CheckPhoneIsAble(string input)
    {
        // The length check comes first, so the second pattern, which has no end anchor, still
        // matches the whole string.
        if (input.Length != 11)
        {
            return false;
        }


        string regexPhone = "^1[3578][01379]\\d{8}$";
        Regex r = new Regex(regexPhone);
        string regexPhone2 = "^1[34578][01256]\\d{8}";
        Regex r2 = new Regex(regexPhone2);
        string regexPhone3 = @"^(1[012345678]\d{8}|1[345678][012356789]\d{8})$";
        Regex r3 = new Regex(regexPhone3);
        if (r.IsMatch(input) || r2.IsMatch(input) || r3.IsMatch(input))
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// 错误提示显示方法
    /// </summary>
    /// <param name="code"></param>
    public void textTip(string code)
    {
        // Shows a short message in mistakeTip and clears it after two seconds through
        // textTipFalse.
        mistakeTip.SetActive(true);
        mistakeTip.GetComponent<Text>().text = code;
        // Invoke uses the method name, so renaming textTipFalse would silently stop the tip from
        // hiding.
        Invoke("textTipFalse", 2.0f);
    }
    /// <summary>
    /// Hides the tip and empties its text so the next message starts clean.
    /// </summary>
    public void textTipFalse()
    {
        mistakeTip.SetActive(false);
        mistakeTip.GetComponent<Text>().text = "";
    }
    //识别文字提示隐藏方法
    public void TipFalse()
    {
        // Target of the Invoke in Update; also called by name, so the method name must stay as it
        // is.
        recognitionText.SetActive(false);
        recognitionText.GetComponent<Text>().text = "";
    }
    /// <summary>
    /// Unlike textTip, this dialog stays open until the tip button's listener from StartInit hides
    /// it.
    /// </summary>
    public void TipButton(string tipString)
    {
        tipInterface.SetActive(true);
        tip.text = tipString;

    }

    /// <summary>
    /// Appends maps without clearing; callers clear mapDropdown first. A null list only blanks the
    /// caption, and a non-null list must have at least one entry for the caption line.
    /// </summary>
    public void RefreshMapDropDown(List<MapList> mapList)
    {
        if (mapList != null)
        {
            mapDropdown.captionText.text = mapList[0].mapName;
            for (int i = 0; i < mapList.Count; i++)
            {
                Dropdown.OptionData optionData = new Dropdown.OptionData();
                optionData.text = mapList[i].mapName;
                mapDropdown.options.Add(optionData);
            }
        }
        else
        {
            mapDropdown.captionText.text = "";
        }

    }

    /// <summary>
    /// Pauses recognition and any transcribe recording when the app loses focus, and restarts
    /// recognition when focus returns if the flag says it should run.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // TORTAVIAInterface.relo is set to 0 on every regained focus, as it is on entering and
            // exiting a layout.
            TORTAVIAInterface.relo = 0;
            if (recognition)
            {
                veldeRaInterface.startRecognition();
            }
            // On the login screen the location is fetched again, since coordinates are needed for
            // the next business list.
            if (loginInterface.activeInHierarchy)
            {
                StartCoroutine(StartGPS());
            }
        }
        else
        {
            if (recognition)
            {
                veldeRaInterface.stopRecognition();
            }
            // Only transcribeBool is reset here; transcribeBool2 and its sprite keep their state.
            if (transcribeBool)
            {
                transcribeImage.sprite = close;
                veldeRaInterface.stopRecord();
                transcribeBool = false;
            }

        }
    }

    /// <summary>
    /// 弹幕按钮
    /// </summary>
    public void ControlBtnOnClick()
    {
        // Toggles the barrage panel from isOpen, swapping the icon to match, and hides the color
        // panel in both states.
        if (!isOpen)
        {
            ControlPanelBtn.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_弹幕框_开启");
            BarragePanel.SetActive(true);
            ColorPanel.SetActive(false);
            isOpen = true;
        }
        else
        {
            ControlPanelBtn.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("icon_弹幕框_关闭");
            BarragePanel.SetActive(false);
            ColorPanel.SetActive(false);
            isOpen = false;
        }
    }


    /// <summary>
    /// Administrator path from enterButton: the transition overlay stays up two seconds before the
    /// selection screen replaces it.
    /// </summary>
    IEnumerator Delayed()
    {
        yield return new WaitForSeconds(2f);
        transition.SetActive(false);
        selectInterface.SetActive(true);


    }
    /// <summary>
    /// Waits one second before the fixed-value login used when switchIP is off.
    /// </summary>
    IEnumerator DelayedLogin()
    {

        yield return new WaitForSeconds(1f);
        Login();


    }
    /// <summary>
    /// Starts location updates with 100-metre accuracy and distance settings and polls for up to
    /// five seconds while the service initialises. A timeout stores a fixed fallback pair of
    /// coordinates; a failure keeps the previous values; otherwise the last reading is stored.
    /// </summary>
    IEnumerator StartGPS()
    {
        // 检查用户是否已经打开定位
        if (!Input.location.isEnabledByUser)
        {
            // Location is switched off by the user, so no coordinates are written and enterButton
            // gets whatever longitude and latitude hold.
            posGPS = false;
            yield break;
        }

        //启动位置服务
        Input.location.Start(100.0f, 100.0f);
        // 等待直到定位服务是否开启
        int maxWait = 5;
        // Each pass waits one second, so maxWait counts down 5 to 0 and the loop ends after at
        // most five seconds.
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }


        // 服务初始化超时
        if (maxWait < 1)
        {
            // Timeout: fixed coordinates are stored so a business list can still be requested.
            longitude = 118.794f;
            latitude = 31.981f;
            posGPS = true;
            yield break;
        }

        // 定位服务启动失败
        if (Input.location.status == LocationServiceStatus.Failed)
        {
            // On failure posGPS is left as it was and the coordinates keep their earlier values.
            yield break;
        }

        // 开启定位成功  获取精度和纬度
        longitude = Input.location.lastData.longitude;
        // posGPS is set only here and in the timeout branch.
        latitude = Input.location.lastData.latitude;
        posGPS = true;  
    }

    /// <summary>
    /// Removes every character other than digits, commas and periods from the host field. Example:
    /// "12a.3b" becomes "12.3".
    /// </summary>
    public void InputLimt()
    {
        ipInput.GetComponent<InputField>().text = Regex.Replace(ipInput.GetComponent<InputField>().text, "[^0-9,.]", "");
    }


    /// <summary>
    /// About opened from the selection screen: hides that screen, records where to return, stops
    /// swipe reading, and shows the saved name if one exists.
    /// </summary>
    public void ActivityShowAbout()
    {
        About.SetActive(true);
        selectInterface.SetActive(false);
        isActivityorArrange = true;
        isEnable = false;
        string name = PlayerPrefs.GetString("name");
        if (!string.IsNullOrEmpty(name))
        {
            UserInfo.text = name;
        }
    }
    /// <summary>
    /// Same as ActivityShowAbout, but opened from the arrange screen and returning there.
    /// </summary>
    public void ShowAbout()
    {
        About.SetActive(true);
        arrange.SetActive(false);
        isEnable = false;
        isActivityorArrange = false;
        string name = PlayerPrefs.GetString("name");
        if (!string.IsNullOrEmpty(name))
        {
            UserInfo.text = name;
        }

    }

    /// <summary>
    /// Turns swipe reading back on. If Description is open, the first call only closes it and
    /// restores the About buttons; the next call closes About and returns to the recorded screen.
    /// </summary>
    public void HideAbout()
    {
        isEnable = true;
        // status decides whether this press closes Description or leaves About.
        if (status)
        {
            Description.SetActive(false);
            AboutBtn.SetActive(true);
            Exit.SetActive(true);
            status = false;
        }
        else
        {
            if (isActivityorArrange)
            {
                About.SetActive(false);
                selectInterface.SetActive(true);
            }
            else
            {
                About.SetActive(false);
                arrange.SetActive(true);
            }
        }

    }
    /// <summary>
    /// Replaces the About buttons with the description view; status makes the next HideAbout undo
    /// this step first.
    /// </summary>
    public void ShowDescription()
    {
        Description.SetActive(true);
        AboutBtn.SetActive(false);
        Exit.SetActive(false);
        status = true;
    }

    /// <summary>
    /// Only shows the exit confirmation; ExitApplication or ExitCancel does the work.
    /// </summary>
    public void ExitBtnOnClick()
    {
        ExitNotice.SetActive(true);
    }
    /// <summary>
    /// Leaves any screen for login. It repeats the arrange-screen teardown, hides About and the
    /// exit notice, then logs out. loginReturnComfirm2 resets the login state when the logout
    /// succeeds.
    /// </summary>
    public void ExitApplication()
    {
        holdInformationTip.SetActive(false);
        TORTAVIAInterface.wz = false;
        isOpen = false;
        isEnable = false;
        // The stored indices are written back to the dropdowns before loginReturnComfirm2 clears
        // their options.
        marketDropdown.value = marketIndex;
        activityDropdown.value = activityIndex;
        mapDropdown.value = mapIndex;
        veldeRaInterface.stopRecognition();
        TORTAVIAInterface.relo = 0;
        selectInterface.SetActive(false);
        arrange.SetActive(false);
        arrangeLoginReturn.SetActive(false);
        loginInterface.SetActive(true);
        BarrageUIController.Instance?.HideBarrage();
        BarrageUIController.Instance?.ResetUIDisplay();
        BarrageUIController.Instance?.ResetBarrageSettingPanel();
        ExitNotice.SetActive(false);
        About.SetActive(false);
        for (int i = 0; i < panel.transform.childCount; i++)
        {
            Transform _t = panel.transform.GetChild(i);
            Destroy(_t.gameObject);
        }
        // ExitLayout runs before Logout, the same order used when leaving the arrange screen.
        monoBehaviour.ExitLayout();
        monoBehaviour.Logout((bool b) =>
        {
            loginReturnComfirm2(b);
        });
    }
    /// <summary>
    /// Closes the exit confirmation and leaves every screen and flag as it was.
    /// </summary>
    public void ExitCancel()
    {
        ExitNotice.SetActive(false);
    }
}
