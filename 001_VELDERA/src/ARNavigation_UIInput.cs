/*
 * Runs the user interface of an AR indoor navigation app: login, the list of nearby businesses,
 * per-floor map loading with a local file cache, position initialisation, route planning and the
 * walking session. The login button calls monoBehaviour.Login. On success, enterButton requests
 * the business list for the current longitude and latitude. Picking a business sets
 * navigationActivity, and LoadNavigation builds the floor buttons. A floor button goes through
 * LoadMapCallBack, CheckCache, then UnZipMap or LoadImageByIO, then InitLocation, and the search
 * button then leads to CaclulateNavigationPath. The map-to-panel factors x_Scale and y_Scale, the
 * rest position SearchPanelPos and the flags status and navigationInfo are shared between these
 * steps and the per-frame Update. CaclulateNavigationPath reads SearchDic as it was last built by
 * getStoreInfoIndex, so a destination name is only found after that method has run on the current
 * floor's stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using VELDERA;
using Debug = UnityEngine.Debug;

/// <summary>
/// Meant to exist once in the scene; Start stores this component as the shared instance that
/// Instance returns.
/// </summary>
public class ARNavigation_UIInput : MonoBehaviour
{
    #region Public Field

    /// <summary>
    /// Until Start has stored an instance, the getter searches the scene with FindObjectOfType, so
    /// early callers still get the component; it returns null when none exists in the scene.
    /// </summary>
    public static ARNavigation_UIInput Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<ARNavigation_UIInput>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// 导航需要：
    ///  1.初始化定位：需要调用初始化定位接口（根据登录信息中的船名请求）
    ///  2.选择起点和终点
    ///  3.规划路线
    /// </summary>

    public LayoutInterface monoBehaviour;
    /// <summary>
    /// Shared modal for messages; TipButton fills and shows it, and the listener added in Start
    /// hides it again when tipButton is pressed.
    /// </summary>
    public GameObject tipInterface;
    public Text tip;
    public Button tipButton;
    /// <summary>
    /// Template cloned once per floor into Floors by LoadNavigation; floorBtn1 is the matching
    /// template cloned into Floors1.
    /// </summary>
    public Button floorBtn;
    public GameObject FloorBackGround;
    public GameObject Floors; //楼层放置位置
    public Button floorBtn1;
    public GameObject Floors1;
    public GameObject Route;
    public GameObject RouteDetailPanel;
    public GameObject NavigationPanel;
    public Button ExitBtn;
    public Button ExitNavigationBtn;
    public GameObject NavigationReturn;
    public Button ConfirmBtn;
    public Button CancleBtn;
    public GameObject NavigationReturn1;
    public Button ConfirmBtn1;
    public Button CancleBtn1;
    public Button removeTextBtn;
    public Button MapBtn;
    public Image NavigationImage;
    public Button ExpandBtn;
    public Button RouteExpandBtn;
    public Button RouteShrinkBtn;
    public Button StartNavigationBtn;
    public Button StartNavigationBtn1;
    /// <summary>
    /// Its resting position is captured into SearchPanelPos after each map image loads, and it is
    /// shifted upward from there when the map view is expanded.
    /// </summary>
    [Header("搜索地图和搜索相关的panel")] public GameObject SearchPanel;
    public Button SearchBtn;
    public InputField SearchLocation;
    public GameObject Notice;
    /// <summary>
    /// Receives the floor map as its texture and is scaled to the map's pixel size divided by 1000
    /// in LoadImageByIO.
    /// </summary>
    public GameObject MinimapPlane;
    public GameObject BusniessInfoPanel;
    /// <summary>
    /// Template instantiated once per business into BusniessNavigatinInfoPanelParent and filled by
    /// SetBusinessPanelInfo.
    /// </summary>
    public GameObject BusniessNavigatinInfoPanel;
    public GameObject BusniessNavigatinInfoPanelParent; //prefab的放置关系两层区分不同船面


    public Button NavigationPanelExpandBtn;//地图上右边向上一箭头  
    public Button MyselfLocationBtn;
    public Image LocationImage;
    public Image StartImage;
    public Image EndImage;
    public GameObject FloorInfoBtn;
    public GameObject DesNoticePanel;
    public GameObject InitLocNotice;
    public Button RelocBtn;
    public Button ReviewContentBtn;
    public Button OKBtn;
    public GameObject LightNotice;
    /// <summary>
    /// The size of its rect, divided by the map size on the plane, gives x_Scale and y_Scale.
    /// </summary>
    public RawImage MapImage;
    #endregion Public Field
    #region Private  Field

    /// <summary>
    /// Algorithm URL taken from the business list; it is passed to InitLoc, DrawPath.GetPath and
    /// Navigation.SetValues, and route planning stops when it is null or empty.
    /// </summary>
    private string currentLocUrl;
    /// <summary>
    /// Maps a business name to its coordinates as the text "x y"; it is filled only by
    /// getStoreInfoIndex.
    /// </summary>
    private Dictionary<string, string> SearchDic;
    /// <summary>
    /// Set true when a business is entered and false on exit; while true, Update checks AR tracking
    /// every frame.
    /// </summary>
    private bool status;
    /// <summary>
    /// Toggle state of ExpandBtn, where true means the map is shown and the search panel is raised.
    /// </summary>
    private bool controlMapImageHeight;
    /// <summary>
    /// Toggle state of MapBtn during route preview.
    /// </summary>
    private bool controlNavigationPanel;
    /// <summary>
    /// True while a walk is in progress; Update then refreshes the user's marker on every 50th
    /// frame.
    /// </summary>
    private bool navigationInfo;
    /// <summary>
    /// Rest position of the search panel, used as the base for every raise and for the restore on
    /// exit.
    /// </summary>
    private Vector3 SearchPanelPos;
    private Vector2 lastPos;
    private Vector2 currentPos;
    private float timer;
    /// <summary>
    /// isStartLoadMap and isFinishLoadMap drive the loading Notice: Update shows it while the start
    /// flag is set, and hides it and clears the start flag once the finish flag is set.
    /// </summary>
    private bool isStartLoadMap = false;
    private bool isFinishLoadMap = false;
    /// <summary>
    /// Convert map-plane coordinates into positions on MapImage; both stay 1 until a map image has
    /// been loaded.
    /// </summary>
    private float x_Scale = 1f;
    private float y_Scale = 1f;
    private float offetTime = 0.01f;

    #region 格外处理cache地图文件的相关方法

    /// <summary>
    /// Name of the JSON file under persistentDataPath that maps a map URL to the path of its
    /// extracted image.
    /// </summary>
    private const string cacheMapsName = "cacheNavigationMapsPath.json";
    protected static ARNavigation_UIInput m_Instance;
    /// <summary>
    /// Folder under persistentDataPath into which downloaded map archives are extracted; Start sets
    /// it.
    /// </summary>
    private string mapCachePath;
    /// <summary>
    /// In-memory copy of the cache index; Awake loads it and UnpdateLocalCache keeps the file in
    /// step with it.
    /// </summary>
    private Dictionary<string, string> cacheMaps;

    /// <summary>
    /// Loads the cache index before Start runs, so cacheMaps is never null when a map is requested.
    /// A missing file is created empty; empty text, or JSON that deserialises to null, gives an
    /// empty dictionary.
    /// </summary>
    private void Awake()
    {
        var tempPath = Path.Combine(Application.persistentDataPath, cacheMapsName);
        if (!File.Exists(tempPath))
        {
            File.Create(tempPath).Close();
            cacheMaps = new Dictionary<string, string>();
        }
        else
        {
            string fileT = FileHelper.ReadFile(tempPath);
            if (!String.IsNullOrEmpty(fileT))
            {
                cacheMaps = JsonConvert.DeserializeObject<Dictionary<string, string>>(fileT);
                if (cacheMaps == null)
                {
                    cacheMaps = new Dictionary<string, string>();
                }
            }
            else
            {
                cacheMaps = new Dictionary<string, string>();
            }
        }
    }

    #endregion 格外处理cache地图文件的相关方法
    /// <summary>
    /// The login callback acts only while this is true; enterButton clears it, so later login
    /// responses are ignored.
    /// </summary>
    private bool successfully = true;
    #endregion Private  Field
    #region Start Function

    /// <summary>
    /// NameIp runs before LoginInterfaceEvent so that saved values are already in the fields.
    /// mapCachePath is set here, before any floor can be chosen.
    /// </summary>
    void Start()
    {
        m_Instance = this;
        SearchDic= new Dictionary<string, string>();
        #region 路径获取
        mapCachePath = System.IO.Path.Combine(Application.persistentDataPath, "NavigationMapFiles");
        #endregion 路径获取

        tipButton.onClick.AddListener(() =>
        {
            tipInterface.SetActive(false);
        });

        // Asks for the fine-location permission; androidGPS below starts GPS only if the
        // permission is already granted at this point, and Update covers a later grant.
        gpsIOS(); 

        NameIp();

        //网络请求和下载资源
        common.MonoSingleton<NetWorkManager>.Instance.Init(this);

        LoginInterfaceEvent();

        androidGPS();

        // Keeps the screen awake for the whole session so it does not dim while the user walks.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    /// <summary>
    /// Requests the Android fine-location permission and starts StartGPS only if the permission is
    /// already granted when the check runs; a grant that arrives afterwards is picked up by Update.
    /// </summary>
    public void gpsIOS()
    {
            Permission.RequestUserPermission("android.permission.ACCESS_FINE_LOCATION");
            if (Permission.HasUserAuthorizedPermission("android.permission.ACCESS_FINE_LOCATION"))
            {
                StartCoroutine(StartGPS());
            }
 
    }
    #endregion Start Function

    #region 更新函数
    /// <summary>
    /// Stays 0 until Update has started StartGPS once after the permission was granted; it is then
    /// set to 1, so Update starts it only once.
    /// </summary>
    private int gps = 0;
    /// <summary>
    /// Per frame it does several things: a one-time GPS start, the loading-notice handshake, the
    /// tracking-light check while a business is entered, and the periodic self-location while
    /// walking.
    /// </summary>
    private void Update()
    {
        if (Permission.HasUserAuthorizedPermission("android.permission.ACCESS_FINE_LOCATION") && gps == 0)
        {
                StartCoroutine(StartGPS());
                gps = 1;
        }
        ListenOperation();
        if (isStartLoadMap)
        {
            Notice.SetActive(true);
        }

        if (isFinishLoadMap)
        {
            Notice.SetActive(false);
            isStartLoadMap = false;
        }
        //此处计算点位
        if (status)
        {
            CheckTrackState();
        }

        if (navigationInfo)
        {
            // Refreshes the marker on every 50th frame; at 60 fps that is about 1.2 times per
            // second.
            if (Time.frameCount % 50 == 0)
                CaculateSelfLocation();
        }
    }
    #endregion 更新函数

    #region x和y的比例尺传送函数给DrawPath
    /// <summary>
    /// Read by DrawPath to place path points on the map image in the same scale as the markers
    /// here.
    /// </summary>
    public float getXscale() {
         return x_Scale;
    }
    public float getYscale() {
        return y_Scale;
    }
    #endregion x和y的比例尺传送函数给DrawPath
    /// <summary>
    /// Latest non-empty business list from the server; an empty response leaves it unchanged.
    /// </summary>
    NavigationBusinessList business = new NavigationBusinessList();
    /// <summary>
    /// Stores of the floor most recently chosen, replaced by the GetBusinessResourceByMapId
    /// callbacks in LoadNavigation.
    /// </summary>
    List<NavigationStoreInfo> storeInfos = new List<NavigationStoreInfo>();
    public NavigationBusinessList GetBusinessList()
    {
        return business;
    }

    #region 获取店铺信息
    /// <summary>
    /// The dictionary maps business name to "axisX axisY", rebuilt from storeInfos on each call; of
    /// two stores with the same business name the later one is kept. When storeInfos is empty, the
    /// dictionary is returned unchanged.
    /// </summary>
    public Dictionary<string, string> getStoreInfoIndex()
    {
        if (storeInfos.Count > 0){
            if(SearchDic.Count > 0)
            { 
                SearchDic.Clear();

            }
            foreach (NavigationStoreInfo item in storeInfos)
            {
                // For example, a store with axisX 12.5 and axisY 30 gives the value "12.5 30",
                // which CaclulateNavigationPath later passes to DrawPath.GetPath.
                SearchDic[item.business.businessName] = item.axisX + " " + item.axisY;

            }
        }
        return SearchDic;
    }
    public List<NavigationStoreInfo> getStoreInfo()
    {
        return storeInfos;
    }
    #endregion 获取店铺信息
    #region 关于追踪丢失的相关处理
    /// <summary>
    /// Runs every frame while status is true. When AR tracking is lost for lack of light, it shows
    /// LightNotice and starts Delayed. While the condition lasts, each frame shows the notice
    /// again, so it disappears two seconds after the last frame that started a Delayed.
    /// </summary>
    public void CheckTrackState()
    {
        if (ARSession.notTrackingReason == NotTrackingReason.InsufficientLight)
        {
            LightNotice.SetActive(true);
            StartCoroutine(Delayed());
        }
    }

    #endregion 关于追踪丢失的相关处理

    #region 监听键盘和按钮相关
    public void ListenOperation()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {

        }
    }

    /// <summary>
    /// Shows the shared tip dialog with the given text; it stays open until tipButton is pressed.
    /// </summary>
    public void TipButton(string tipString)
    {
        tipInterface.SetActive(true);
        tip.text = tipString;

    }
    #endregion 监听键盘和按钮相关
    #region 监听登陆事件
    public GameObject userName;
    public GameObject passWorld;
    public Text passWordText;
    /// <summary>
    /// True means the field is masked, so the next press of show reveals the password.
    /// </summary>
    private bool passWorldShow = true;
    public GameObject loginInterface;
    /// <summary>
    /// Starts as Administrators and is replaced by the role that a successful login reports.
    /// </summary>
    private RoleType enterRoleType = RoleType.Administrators;
    public Button setButton;
    public Button confrimButton;
    public Button cancelButton;
    public GameObject setImage;
    public GameObject ipInput;
    public GameObject portInput;
    private bool setImageBool = false;
    public Toggle toggleButton;
    public Button show;
    public Button enter;
    public GameObject transition;
    /// <summary>
    /// Locks the app to portrait and wires the settings and login buttons. Listeners are only added
    /// here, so this must run once, from Start.
    /// </summary>
    public void LoginInterfaceEvent()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = false;

        setButton.onClick.AddListener(() =>
        {
            setImageBool = !setImageBool;
            setImage.SetActive(setImageBool);
        });
        confrimButton.onClick.AddListener(() =>
        {
            // The ip and port are saved even when empty, and the tip for an empty field is shown
            // afterwards; the settings panel closes in every case.
            PlayerPrefs.DeleteKey("ip");
            PlayerPrefs.DeleteKey("point");
            PlayerPrefs.SetString("ip", ipInput.GetComponent<InputField>().text);
            PlayerPrefs.SetString("point", portInput.GetComponent<InputField>().text);
            PlayerPrefs.Save();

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
        show.onClick.AddListener(() =>
        {
            // Revealing copies the real text into passWordText; masking writes one asterisk per
            // character, so a 6-character password shows "******". An empty password leaves
            // maskedPassword null.
            if (passWorldShow)
            {
                passWorld.GetComponent<InputField>().contentType = InputField.ContentType.Standard;
                passWordText.text = passWorld.GetComponent<InputField>().text;
                passWorldShow = false;
            }
            else
            {
                passWorld.GetComponent<InputField>().contentType = InputField.ContentType.Password;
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
        enter.onClick.AddListener(() =>
        {
            // CheckNetwork and TipLogin only show a tip; they do not stop the login. Only an
            // unparsable port returns before Login is called.
            CheckNetwork();
            #region 判定输入部分

            TipLogin();

            #endregion 输入判定
            #region 登录接口
            var userNameText = userName.GetComponent<InputField>().text;
            var passWorldText = passWorld.GetComponent<InputField>().text;
            var ipText = ipInput.GetComponent<InputField>().text;
            // An empty or non-numeric port stops the login here; TipLogin above has shown the tip
            // for an empty one.
            if (!int.TryParse(portInput.GetComponent<InputField>().text, out int port)) return;

            // The callback receives the success flag and the role assigned by the server.
            monoBehaviour.Login(ipText, port, userNameText, passWorldText, (b, roleType) =>
            {
                if (successfully)
                {
                    if (b == true)
                    {
                        enterRoleType = roleType;
                        Debug.Log(enterRoleType);
                        if (toggleButton.isOn)
                        {
                            // Remembering credentials wipes every PlayerPrefs key first, then
                            // writes back only the name, ip and port; the password is not kept.
                            PlayerPrefs.DeleteAll();
                            PlayerPrefs.SetString("name", userNameText);
                            PlayerPrefs.SetString("ip", ipText);
                            PlayerPrefs.SetString("point", port.ToString());
                            PlayerPrefs.Save();
                            enterButton();
                        }
                        else
                        {
                            enterButton();
                        }
                    }
                }

            });
            #endregion
        });
    }

    /// <summary>
    /// Shows a tip for only the first empty field, checked in the order ip, port, user name,
    /// password.
    /// </summary>
    public void TipLogin()
    {
        if (ipInput.GetComponent<InputField>().text == "")
        {
            TipButton("IP地址未输入");
        }
        else if (portInput.GetComponent<InputField>().text == "")
        {
            TipButton("端口号未输入");
        }
        else if (userName.GetComponent<InputField>().text == "")
        {
            TipButton("账号未输入");
        }
        else if (passWorld.GetComponent<InputField>().text == "")
        {
            TipButton("密码未输入");
        }
    }

    /// <summary>
    /// 检测网络状态
    /// </summary>
    public void CheckNetwork()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            TipButton("网络不可用，请检查网络状态。");
        }
    }

    #endregion 监听登陆事件
    #region  checkBuildInfo接口回调成功与否
    /// <summary>
    /// Hides the login screen and shows the transition overlay, which Delayed hides after two
    /// seconds. It then requests the business list.
    /// </summary>
    public void enterButton()
    {
        loginInterface.SetActive(false);
        successfully = false;
        this.transition.SetActive(true);

        StartCoroutine(Delayed());
        GetNavigationBizAndActList();
    }
    #endregion  checkBuildInfo接口回调成功与否

    #region  获取导航大厅业务和活动列表
    /// <summary>
    /// Rebuilds the business list panel from the server response. The old entries are removed only
    /// when the new list is non-empty; otherwise a tip is shown and the previous list stays.
    /// </summary>
    public void GetNavigationBizAndActList()
    {
        // The call gets (longitude, latitude).
        // Until GPS succeeds, these are the fixed defaults set on the fields.
        monoBehaviour.GetNavigationBizAndActList(longitude, latitude, (NavigationBusinessList businessList) =>
        {
            if (businessList.businesses.Count <= 0)
            {
                TipButton("商户信息为空");
            }
            else
            {
                // Saved for position initialisation, route planning and navigation on whichever
                // business is entered next.
                currentLocUrl = businessList.algorithmUrl;
              
                BusniessInfoPanel.SetActive(true);
                try
                {
                    // Old entries are destroyed immediately so that the new list is not mixed with
                    // leftovers in the same frame; the children are copied first, since each removal
                    // shifts the ones after it.
                    foreach (Transform item in BusniessNavigatinInfoPanelParent.transform.Cast<Transform>().ToList())
                    {
                        DestroyImmediate(item.gameObject);
                    }
                    business = businessList; //更新
                    print(businessList.businesses.Count);
                    for (int i = 0; i < businessList.businesses.Count; i++)
                    {
                        // Copies the loop index so that each panel's click handler keeps its own
                        // business rather than the final loop value.
                        var index = i;

                        GameObject go = Instantiate(BusniessNavigatinInfoPanel);
                        //绑定层级关系
                        go.transform.SetParent(BusniessNavigatinInfoPanelParent.transform);
                        //设置w和h的比例尺
                        go.transform.localScale = Vector3.one;
                        //设置数据
                        SetBusinessPanelInfo(go, businessList, index);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
        });
    }
    #endregion  获取导航大厅业务和活动列表

    #region 传递数据给town 中的SetContent
    /// <summary>
    /// Walks every RectTransform in the panel, including its root, and fills each by its tag;
    /// several children with the same tag are all filled.
    /// </summary>
    public void SetBusinessPanelInfo(GameObject panel, NavigationBusinessList navigationBusinessList, int index)
    {
        foreach (RectTransform rectTransform in panel.GetComponentsInChildren<RectTransform>())
        {
            //设置业务名称
            if (rectTransform.tag == "BusniessName")
            {
                rectTransform.GetComponent<Text>().text = navigationBusinessList.businesses[index].businessName;
            }
            //设置业务Logo
            if (rectTransform.tag == "BusniessOutlookImage")
            {
                var iconPath = navigationBusinessList.businesses[index].businessLogoLink;
                if (!string.IsNullOrEmpty(iconPath))
                {
                    monoBehaviour.LoadSpriteFromServer(iconPath, rectTransform.GetComponent<Image>());
                }
            }
            //设置业务的简介
            if (rectTransform.tag == "BusniessNavigationInfoDes")
            {
                rectTransform.GetComponent<Text>().text =
                    navigationBusinessList.businesses[index].businessDesc;
            }
            //设置业务的点击事件
            if (rectTransform.tag == "EnterSceneBtn")
            {
                // The click selects that business's activity, hides the list and turns on tracking
                // checks before SelectInfo builds the exit handlers and floor buttons.
                rectTransform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    //获取当前楼层的信息 和 店铺信息
                    navigationActivity = navigationBusinessList.businesses[index].activity;
                    print("进入场景");
                    print(navigationBusinessList.businesses[index].businessName);
                    BusniessInfoPanel.SetActive(false);
                    status = true;
                    
                    SelectInfo();
                });
            }
            if (rectTransform.tag == "BusniessDistance")
            {
                // The distance is parsed with the invariant culture, so a dot decimal works on any
                // device locale. Values of 1000 and above are shown in km, for example 2500 gives
                // "2.5km"; smaller values such as 850 are shown as they are with the metre suffix.
                float distance = float.Parse(navigationBusinessList.businesses[index].businessDistance, System.Globalization.CultureInfo.InvariantCulture);
                if (distance >= 1000)
                {
                    float distanceKm = distance / 1000;
                    rectTransform.GetComponent<Text>().text = distanceKm.ToString() + "km";
                }
                else
                {
                    rectTransform.GetComponent<Text>().text = distance.ToString() + "米";
                }
            }
        }
    }
    #endregion 传递数据给town 中的SetContent

    #region 导航 左右手方向的添加 以及 进入退出导航的相关点击事件

    public Text debugText;
    /// <summary>
    /// Wires the exit confirmation first, then builds the floor buttons for navigationActivity.
    /// </summary>
    public void SelectInfo()
    {
        //退出导航相关的逻辑
        ExitNavigation();

        //加载导航相关的逻辑
        LoadNavigation();
        
    }
    public void ExitNavigation()
    {
        ExitNavigationBtn.gameObject.SetActive(true);

        // The exit button's listeners, and those of ConfirmBtn and CancleBtn, are replaced each time
        // a business is entered, so repeated entries do not stack their handlers.
        ExitNavigationBtn.onClick.RemoveAllListeners();
        ExitNavigationBtn.onClick.AddListener(delegate ()
        {
            NavigationReturn.SetActive(true);
        });

        ConfirmBtn.onClick.RemoveAllListeners();
        // Confirming the exit tears the navigation view down. It hides all overlays, resets
        // Navigation and DrawPath, stops position initialisation, and destroys the floor buttons
        // and business entries. It then clears status and requests the business list again, which
        // shows the business panel anew.
        ConfirmBtn.onClick.AddListener(delegate ()
        {
            GetMapPositionHandle.Instance?.setValues(false);
            InitLocNotice.SetActive(false);
            LightNotice.SetActive(false);
            DesNoticePanel.SetActive(false);
            MapImage.gameObject.SetActive(false);
            NavigationPanel.SetActive(false);
            FloorInfoBtn.gameObject.SetActive(false);
            Route.SetActive(false);
            RouteDetailPanel.SetActive(false);
            ExitNavigationBtn.gameObject.SetActive(false);
            DesNoticePanel.SetActive(false);
            // Returns the search panel to the rest position captured when the map was loaded.
            SearchPanel.GetComponent<RectTransform>().position = SearchPanelPos;
            SearchPanel.SetActive(false);
            NavigationReturn.SetActive(false);
            removeTextBtn.gameObject.SetActive(false);
            Floors1.SetActive(false);
            SearchLocation.text = "";
            Navigation.Instance.SetValues(true, string.Empty);
            Navigation.Instance.restNavigation();

            DrawPath.Instance.resetPath();

            controlMapImageHeight = false;
            navigationInfo = false;
            controlNavigationPanel = false;
            LocationImage.gameObject.SetActive(false);
            FloorBackGround.SetActive(false);
            // Destroy takes effect at the end of the frame, so these children are still present
            // for the rest of this handler.
            foreach (Transform item in Floors.transform)
            {
                Destroy(item.gameObject);
            }

            foreach (Transform item in Floors1.transform)
            {
                Destroy(item.gameObject);
            }
            foreach (Transform item in BusniessNavigatinInfoPanelParent.transform)
            {
                Destroy(item.gameObject);
            }
            InitialPosition.Instance.stopInit();
            Navigation.Instance.SetValues(true, string.Empty);
            Navigation.Instance.restNavigation();
            DrawPath.Instance.resetPath();
            status = false;
            // Forces a full garbage collection after the teardown, before the list is requested
            // again.
            GC.Collect();
            GetNavigationBizAndActList(); 
        });
        CancleBtn.onClick.RemoveAllListeners();
        CancleBtn.onClick.AddListener(delegate ()
        {
            NavigationReturn.SetActive(false);
        });
    }
    #endregion 导航 左右手方向的添加 以及 进入退出导航的相关点击事件
    #region 初始化定位的相关处理/传递定位信息接口给ARsession
    /// <summary>
    /// Starts position initialisation and logs any exception it throws synchronously. The finally
    /// block then runs one Update pass directly, whether or not initialisation threw.
    /// </summary>
    public void InitLocation()
    {

        try
        {
            try
            {
                print("初始化请求");
                InitLocationAgain();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        finally
        {
            //执行到这
            Update();
        }
    }

    /// <summary>
    /// 初始化定位
    /// </summary>
    private void InitLocationAgain()
    {
        InitialPosition.Instance.stopInit();
        InitialPosition.Instance.InitLoc(currentLocUrl, b =>
        {
            if (b)
            {
                //搜索栏可点击
                SearchLocation.image.raycastTarget = true;
                LightNotice.SetActive(false);
                MyselfLocationBtn.onClick.RemoveAllListeners();
                MyselfLocationBtn.onClick.AddListener(() =>
                {
                    print("计算我的位置");
                    CaculateSelfLocation();
                });

                ExpandBtn.onClick.RemoveAllListeners();
                ExpandBtn.onClick.AddListener(() =>
                {
                    if (controlMapImageHeight == false)
                    {
                        var pos = SearchPanelPos;
                        // Raises the panel by three fifths of the screen height; on a
                        // 1920-pixel-high screen that is 1152 pixels.
                        pos.y += (Screen.height * 3) / 5f;
                        SearchPanel.GetComponent<RectTransform>().position = pos;
                        MapImage.gameObject.SetActive(true);
                        GetMapPositionHandle.Instance?.setValues(true);
                        MyselfLocationBtn.gameObject.SetActive(true);
                        controlMapImageHeight = true;
                        Floors1.SetActive(true);
                    }
                    else
                    {
                        SearchPanel.GetComponent<RectTransform>().position = SearchPanelPos;
                        MapImage.gameObject.SetActive(false);
                        MyselfLocationBtn.gameObject.SetActive(false);
                        controlMapImageHeight = false;
                        Floors1.SetActive(false);
                    }
                });

                SearchBtn.onClick.RemoveAllListeners();
                //开始路径规划算法
                SearchBtn.onClick.AddListener(() =>
                {
                    Debug.Log("开始计算导航路线");
                    GetMapPositionHandle.Instance?.removeBtn();
                    //防止在规划路径的时候再次按下
                    SearchBtn.interactable = false;
                    //进行寻路规划，规划路径，传送点 和 传送Text值
                    CaclulateNavigationPath();
                });

            }
            else
            {
                //搜索栏不可点击
                SearchLocation.image.raycastTarget = false;
                InitialPosition.Instance.stopInit();
                //重定位的时候去修改 
                InitLocNotice.SetActive(true);
                RelocBtn.onClick.RemoveAllListeners();
                RelocBtn.onClick.AddListener(() =>
                {
                    InitLocation();
                    InitLocNotice.SetActive(false);
                });
                ReviewContentBtn.onClick.RemoveAllListeners();
                ReviewContentBtn.onClick.AddListener(() =>
                {
                    print("浏览其他内容");
                });
            }
        });
    }
    #endregion
    #region 计算我的位置
    /// <summary>
    /// Takes the position from Navigation and scales x by x_Scale and z by y_Scale, leaving y as it
    /// is; for example, x 200 with x_Scale 0.5 becomes 100. The marker turns with the camera's yaw.
    /// When Navigation reports arrival, the arrival notice is shown with an OK button that closes
    /// it.
    /// </summary>
    private void CaculateSelfLocation()
    {
        //计算同你自己的位置
        var Pos = Navigation.Instance.getCurrentPos();
        Pos.x *= x_Scale;
        Pos.z *= y_Scale;
        LocationImage.rectTransform.position = Pos;
        //让小人随着手机的旋转而选择
        LocationImage.rectTransform.eulerAngles = new Vector3(0f, Camera.main.transform.rotation.eulerAngles.y, 0f);
        LocationImage.gameObject.SetActive(true);

        if (Navigation.Instance.isover())
        {
            Debug.Log("已达到目的地附近");
            DesNoticePanel.SetActive(true);
            OKBtn.onClick.RemoveAllListeners();
            OKBtn.onClick.AddListener(() => { DesNoticePanel.SetActive(false); });
        }
    }
    #endregion 计算我的位置

    #region 将数据流的图片存储到本地
    /// <summary>
    /// Adds or replaces the entry for mapUrl, then rewrites the whole index file from the
    /// dictionary, so the file always matches cacheMaps.
    /// </summary>
    private void UnpdateLocalCache(string mapUrl,string imagePath)
    {
        if (cacheMaps.ContainsKey(mapUrl))
        {
            cacheMaps[mapUrl] = imagePath;
        }
        else
        {
            cacheMaps.Add(mapUrl, imagePath);
        }
        var filetoWrite = JsonConvert.SerializeObject(cacheMaps);
        FileHelper.WriteFile(Path.Combine(Application.persistentDataPath, cacheMapsName), filetoWrite, false);
    }
    #endregion 将数据流的图片存储到本地
    #region  将接口返回的floors里的楼层和Map放置在一起并按从小到大的顺序排好，避免下载Map乱序
    /// <summary>
    /// Maps each floor number, converted to an integer, to its map URL. A repeated floor number
    /// makes Dictionary.Add throw, and a non-numeric floor makes Convert.ToInt32 throw.
    /// </summary>
    private Dictionary<int, string> MySortList(List<NavigationFloors> floors)
    {
        var tempDic = new Dictionary<int, string>();

        for (var i = 0; i < floors.Count; i++)
        {
            tempDic.Add(Convert.ToInt32(floors[i].floor), floors[i].mapUrl);
        }

        return tempDic;
    }
    #endregion

    /// <summary>
    /// Set when a business entry is clicked; LoadNavigation reads its floors.
    /// </summary>
    private NavigationActivity navigationActivity;
    #region 根据所选择的大厅 进入/退出 不同的导航图 并加载所有的楼层 依据楼层加载地图
    /// <summary>
    /// Builds one button per floor in each of the two rows, Floors and Floors1, labelled "F" plus
    /// the floor number. Both buttons of a floor load the same map and request that floor's stores.
    /// </summary>
    public void LoadNavigation()
    {
        FloorBackGround.SetActive(true);
        var floors =  navigationActivity?.floors;
        // A null activity, null floors or an empty floor list all lead to the tip, because a null
        // Count makes the comparison false.
        if (!(floors?.Count > 0))
        {
            TipButton("导航活动楼层为空");
        }
        else
        {
            // Sorts the list in place by numeric floor, so floors "3", "1" and "-1" come out as
            // -1, 1, 3. The list is the one held by the activity, so its order changes there too.
            floors.Sort((x,y)=>Convert.ToInt32(x.floor).CompareTo(Convert.ToInt32(y.floor)));
            for (var i = 0; i < floors.Count; i++)
            {
                string item = floors[i].floor.ToString();
                //生成水平布局的楼层 Button按钮
                var index = i;
                var tempBtn = Instantiate(floorBtn);
                var tempBtn1 = Instantiate(floorBtn1);
                tempBtn.GetComponentInChildren<Text>().text = "F" + item;
                tempBtn1.GetComponentInChildren<Text>().text = "F" + item;
                tempBtn.transform.SetParent(Floors.transform);
                tempBtn1.transform.SetParent(Floors1.transform);
                tempBtn.transform.localScale = Vector3.one;
                tempBtn1.transform.localScale = Vector3.one;
 
                //第一次加载当前Map
                tempBtn.onClick.AddListener(delegate ()
                {
                    tempBtn.interactable = false;
                    tempBtn1.GetComponent<Image>().color = new Color(0.50f, 0.8f, 0.97f, 1f);
                    LoadMapCallBack(floors[index].mapUrl);

                    FloorInfoBtn.GetComponentInChildren<Text>(true).text = floors[index].floor + "楼";
                    FloorInfoBtn.gameObject.SetActive(true);
                    FloorInfoBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                    FloorInfoBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        Floors1.SetActive(!Floors1.activeSelf);
                    });
                    //第一次给路径规划传店铺信息 并切换颜色
                    foreach (Transform element in Floors1.transform)
                    {
                        // Buttons are matched by their label text, for example "F2", so two floors
                        // with the same label would both be highlighted.
                        if (element.gameObject.GetComponentInChildren<Text>(true).text == tempBtn.GetComponentInChildren<Text>(true).text)
                        {
                            element.gameObject.GetComponent<Image>().color = new Color(0.50f, 0.8f, 0.97f, 1f);
                        }
                        else
                        {
                            element.gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                        }
                    }
                    monoBehaviour.GetBusinessResourceByMapId(floors[index].mapId, (stores) =>
                    {
                        storeInfos = stores;
                        Debug.Log(storeInfos[0].business.businessName);
                    });
                    tempBtn.interactable = true;
                });

                // Same steps for the button in Floors1, except that the highlighting is done
                // inside the store callback, after the store list has arrived.
                tempBtn1.onClick.AddListener(delegate ()
                {
                    tempBtn1.interactable = false;
                    LoadMapCallBack(floors[index].mapUrl);
                    FloorInfoBtn.GetComponentInChildren<Text>(true).text = floors[index].floor + "楼";
                    FloorInfoBtn.gameObject.SetActive(true);
                    FloorInfoBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                    FloorInfoBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        Floors1.SetActive(!Floors1.activeSelf);
                    });

                    //第一次加载商户信息  
                    monoBehaviour.GetBusinessResourceByMapId(floors[index].mapId, (stores) =>
                    {
                        storeInfos = stores;

                        //第一次切换颜色
                        foreach (Transform element in Floors1.transform)
                        {
                            if (element.gameObject.GetComponentInChildren<Text>().text == tempBtn1.GetComponentInChildren<Text>().text)
                            {
                                element.gameObject.GetComponent<Image>().color = new Color(0.50f, 0.8f, 0.97f, 1f);
                            }
                            else
                            {
                                element.gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                            }
                        }

                    });
                    tempBtn1.interactable = true;
                });
            }
        }
    }
    #endregion 根据所选择的大厅 进入/退出 不同的导航图 并加载所有的楼层 依据楼层加载地图

    #region 加载地图对应的回调
    /// <summary>
    /// Once the map image is loaded, it resets the expand toggle, hides the floor background and
    /// starts position initialisation; otherwise it shows a tip.
    /// </summary>
    public void LoadMapCallBack(string mapurl)
    {
        //缓存地图 
        CheckCache(mapurl, b =>
        {
            if (b)
            {
                controlMapImageHeight = false;
                FloorBackGround.SetActive(false);

                InitLocation();
            }
            else
            {
                TipButton("加载导航地图失败");
            }
        });

    }
    #endregion 加载地图对应的回调
    #region 缓存地图到本地 读取本地地图文件/或解析下载地图
    /// <summary>
    /// Rewrites two fixed host and port prefixes to other hosts before use; the rewritten URL is
    /// both the cache key and the download URL. A cached entry whose file still exists is loaded
    /// from disk, and any other case downloads again. An empty URL returns without invoking
    /// callBack.
    /// </summary>
    public void CheckCache(string mapUrl, Action<bool> callBack)
    {
        string rewrittenUrl = mapUrl;
        if (mapUrl.Contains("192.168.50.89:5090"))
        {
            rewrittenUrl = mapUrl.Replace("192.168.50.89:5090", "203.0.113.10:21823");
        }
        if (mapUrl.Contains("192.168.50.175:5090"))
        {
            rewrittenUrl = mapUrl.Replace("192.168.50.175:5090", "203.0.113.10:21825");
        }
        Debug.LogFormat("更替后的URL：{0}", rewrittenUrl);
        if (!String.IsNullOrEmpty(rewrittenUrl))
        {
            if (cacheMaps.ContainsKey(rewrittenUrl))
            {
                cacheMaps.TryGetValue(rewrittenUrl, out string cachedPath);
                if (File.Exists(cachedPath))
                {
                    isStartLoadMap = true;
                    LoadImageByIO(cachedPath, callBack);

                }
                else
                {
                    UnZipMap(rewrittenUrl, callBack);

                }
            }
            else
            {
                isStartLoadMap = true;
                UnZipMap(rewrittenUrl, callBack);
            }
        }
    }

    /// <summary>
    /// Downloads the archive into mapCachePath and gets the extracted file names. Each .png or .jpg
    /// file, matched case-insensitively, is loaded and recorded in the cache, so callBack runs once
    /// per image. An archive without images never invokes it, and a failed download calls it with
    /// false.
    /// </summary>
    public void UnZipMap(string mapUrl, Action<bool> callBack)
    {
        Debug.LogFormat("UnZipMap url = {0}", mapUrl);
        ResourceManager.Instance.DownLoadZIPFromServer(mapUrl, mapCachePath,
            (b, message, files) =>
            {
                if (b)
                {
                    foreach (string item in files)
                    {
                        var imagePath = Path.Combine(mapCachePath, item);
                        if (Path.GetExtension(imagePath).ToLower() == ".png" ||
                            Path.GetExtension(imagePath).ToLower() == ".jpg")
                        {
                            LoadImageByIO(imagePath, callBack);

                            UnpdateLocalCache(mapUrl, imagePath);

                        }
                    }
                }
                else
                {
                    callBack?.Invoke(false);
                }
            }, false);
    }

    /// <summary>
    /// Reads the whole image file and loads it into a texture; LoadImage replaces the texture's
    /// initial size with the image's own. For a 2000×1000 image and an 800×400 MapImage, the plane
    /// scale is (2, 1, 1), x_Scale is 800/(2000·2) = 0.2 and y_Scale is 400/(1000·1) = 0.4.
    /// </summary>
    public void LoadImageByIO(string mapPath, Action<bool> callBack)
    {
        using (FileStream fs = new FileStream(mapPath, FileMode.Open, FileAccess.Read))
        {
            fs.Seek(0, SeekOrigin.Begin);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, (int)fs.Length);
            Texture2D t = new Texture2D(957, 947);

            t.LoadImage(bytes);
            DrawPath.Instance.SetWidthAndHeight(t.width,t.height);
            MinimapPlane.transform.localScale = new Vector3(t.width / 1000f, 1, t.height / 1000f);
            MinimapPlane.GetComponent<MeshRenderer>().material.mainTexture = t;
            x_Scale = (MapImage.rectTransform.rect.width) / (t.width*MinimapPlane.transform.localScale.x);
            y_Scale = (MapImage.rectTransform.rect.height) / (t.height*MinimapPlane.transform.localScale.z);

            isFinishLoadMap = true;

            // The search panel is activated and its rest position captured here, so later raises
            // and restores start from this point.
            SearchPanel.SetActive(true);
            SearchPanelPos = SearchPanel.GetComponent<RectTransform>().position;
            callBack?.Invoke(true);
        }
    }
    #endregion 缓存地图到本地 读取本地地图文件/或解析下载地

    #region 规划路径
    /// <summary>
    /// Looks up the typed destination name in SearchDic and replaces it with that store's "x y"
    /// coordinates. TryGetValue sets the variable to null when the name is missing. Every path out
    /// of this method re-enables SearchBtn, which the search handler disabled.
    /// </summary>
    public void CaclulateNavigationPath()
    {
        //首先计算坐标值
        var locationName = SearchLocation.GetComponent<InputField>().text;

       if( SearchDic.TryGetValue(locationName,out locationName))
        {
            print(locationName);

            print(SearchDic.Count);
            print(locationName);

            if (!string.IsNullOrEmpty(locationName) && !string.IsNullOrEmpty(currentLocUrl))
            {
                Debug.LogFormat("导航地图算法url:{0}",currentLocUrl);
                // The route callback receives only a success flag; the points are then fetched
                // from DrawPath.
                DrawPath.Instance.GetPath(currentLocUrl, locationName, b =>
                {

                    if (b)
                    {
                        //开启规划之后不能再次进行规划
                        TipButton("路径规划成功");
                        arplanetest.Instance.StartPlaneCheck();
                        //获取路径之后对路径计算XY值 再将其赋值给图片
                        List<Vector2> points = DrawPath.Instance.GetVector2();

                        // The first and last path points become the start and end markers, scaled
                        // by the same factors as the user's marker.
                        if (points.Count > 0)
                        {
                            var firstpos = points[0];
                            var lastpos = points[points.Count - 1];
                            firstpos.x *= x_Scale;
                            firstpos.y *= y_Scale;
                            lastpos.x *= x_Scale;
                            lastpos.y *= y_Scale;

                            StartImage.rectTransform.position = firstpos;
                            EndImage.rectTransform.position = lastpos;

                            StartImage.gameObject.SetActive(true);
                            EndImage.gameObject.SetActive(true);
                        }
                        controlMapImageHeight = true;
                        LocationImage.gameObject.SetActive(false);
                        Floors1.SetActive(true);
                        Route.SetActive(true);
                        MapBtn.onClick.RemoveAllListeners();
                        // Toggles between the raised map with the floor row and location button,
                        // and the collapsed view, swapping the panel's icon.
                        MapBtn.onClick.AddListener(() =>
                        {
                            if (controlNavigationPanel == false)
                            {
                                MapImage.gameObject.SetActive(true);
                                var pos = SearchPanelPos;
                                pos.y += (Screen.height * 3) / 5f;
                                SearchPanel.GetComponent<RectTransform>().position = pos;
                                Floors1.SetActive(true);
                                MyselfLocationBtn.gameObject.SetActive(true);
                                controlNavigationPanel = true;
                                NavigationImage.sprite = Resources.Load<Sprite>("input_search");
                            }
                            else
                            {
                                MapImage.gameObject.SetActive(false);
                                Floors1.SetActive(false);
                                MyselfLocationBtn.gameObject.SetActive(false);
                                controlNavigationPanel = false;
                                NavigationImage.sprite = Resources.Load<Sprite>("img_tips");
                            }
                        });
                        //开始行走，暂且设为不可点击状态
                        StartNavigationBtn.onClick.RemoveAllListeners();
                        // Starts the walk: it hides the map and search panel, sets navigationInfo
                        // so Update begins tracking the user, and shows the navigation panel. It
                        // wires the exit confirmation and then starts Navigation with the
                        // algorithm URL.
                        StartNavigationBtn.onClick.AddListener(() =>
                        {
                            StartNavigationBtn.interactable = false;
                            MapImage.gameObject.SetActive(false);
                            SearchPanel.SetActive(false);
                            controlMapImageHeight = false;
                            navigationInfo = true;
                            Floors1.SetActive(false);
                            MyselfLocationBtn.gameObject.SetActive(false);
                            NavigationPanel.SetActive(true);
                            NavigationImage.sprite = Resources.Load<Sprite>("img_tips");
                            NavigationPanelExpandBtn.onClick.RemoveAllListeners();
                            NavigationPanelExpandBtn.onClick.AddListener(()=>{
                            });
                            Route.SetActive(false);
                            DrawPath.Instance.setValues(true);
                            ExitBtn.onClick.RemoveAllListeners();
                            ExitBtn.onClick.AddListener(() =>
                            {
                                //显示退出的确认面板
                                NavigationReturn1.SetActive(true);

                            });
                            ConfirmBtn1.onClick.RemoveAllListeners();
                            ConfirmBtn1.onClick.AddListener(() =>
                            {
                                // Confirming the exit ends the walk but keeps the planned route
                                // screen open: it clears navigationInfo and resets Navigation and
                                // DrawPath.
                                StartNavigationBtn.interactable = true;
                                //回到界面初始的显示状态
                                var pos = SearchPanelPos;
                                // Integer division here: a 1920-pixel screen raises the panel by
                                // 1440, and a 1001-pixel screen by 750 rather than 750.75.
                                pos.y += (Screen.height * 3) / 4;
                                SearchPanel.GetComponent<RectTransform>().position = pos;

                                SearchPanel.SetActive(true);
                                MapImage.gameObject.SetActive(true);
                                navigationInfo = false;
                                LocationImage.gameObject.SetActive(false);
                                Route.SetActive(false);
                                RouteDetailPanel.SetActive(false);
                                NavigationPanel.SetActive(false);
                                DesNoticePanel.SetActive(false);
                                Navigation.Instance.SetValues(true, string.Empty);
                                Navigation.Instance.restNavigation();
                                DrawPath.Instance.resetPath();
                                NavigationReturn1.SetActive(false);
                            });
                            CancleBtn1.onClick.RemoveAllListeners();
                            CancleBtn1.onClick.AddListener(() => NavigationReturn1.SetActive(false));


                            Navigation.Instance.SetValues(false, currentLocUrl);
                            StartNavigationBtn.interactable = true;

                        });

                        RouteExpandBtn.onClick.RemoveAllListeners();
                        // Opens the route detail panel, whose own start button repeats the walk
                        // start above, and wires RouteShrinkBtn to return to the compact route
                        // bar.
                        RouteExpandBtn.onClick.AddListener(() =>
                        {
                            RouteDetailPanel.SetActive(true);
                            Route.SetActive(false);
                            StartNavigationBtn1.onClick.RemoveAllListeners();
                            StartNavigationBtn1.onClick.AddListener(() =>
                            {
                                StartNavigationBtn1.interactable = false;
                                navigationInfo = true;
                                MapImage.gameObject.SetActive(false);
                                SearchPanel.SetActive(false);
                                controlMapImageHeight = false;
                                Floors1.SetActive(false);
                                MyselfLocationBtn.gameObject.SetActive(false);
                                NavigationPanel.SetActive(true);
                                NavigationImage.sprite = Resources.Load<Sprite>("img_tips");
                                RouteDetailPanel.SetActive(false);
                                DrawPath.Instance.setValues(true);
                                ExitBtn.onClick.RemoveAllListeners();
                                ExitBtn.onClick.AddListener(() =>
                                {
                                    //显示退出的确认面板
                                    NavigationReturn1.SetActive(true);

                                });
                                ConfirmBtn1.onClick.RemoveAllListeners();
                                ConfirmBtn1.onClick.AddListener(() =>
                                {
                                    StartNavigationBtn.interactable = true;
                                    //回到界面初始的显示状态
                                    var pos = SearchPanelPos;
                                    pos.y += (Screen.height * 3) / 4;
                                    SearchPanel.GetComponent<RectTransform>().position = pos;

                                    SearchPanel.SetActive(true);
                                    MapImage.gameObject.SetActive(true);
                                    MyselfLocationBtn.gameObject.SetActive(true);
                                    navigationInfo = false;
                                    LocationImage.gameObject.SetActive(false);
                                    Route.SetActive(false);
                                    RouteDetailPanel.SetActive(false);
                                    NavigationPanel.SetActive(false);
                                    DesNoticePanel.SetActive(false);
                                    Navigation.Instance.SetValues(true, string.Empty);
                                    Navigation.Instance.restNavigation();
                                    DrawPath.Instance.resetPath();
                                    NavigationReturn1.SetActive(false);
                                });
                                Navigation.Instance.SetValues(false, currentLocUrl);
                                StartNavigationBtn1.interactable = true;

                            });

                            RouteShrinkBtn.onClick.RemoveAllListeners();
                            RouteShrinkBtn.onClick.AddListener(() =>
                            {
                                RouteDetailPanel.SetActive(false);
                                Route.SetActive(true);
                            });
                        });
                    }
                    else
                    {
                        TipButton("路径规划失败");
                    }
                    // Re-enabled after the route response, whether planning succeeded or failed.
                    SearchBtn.interactable = true;
                });
            }
            else
            {
                Debug.Log("locationName or currentLocUrl is null or empty");
                SearchBtn.interactable = true;
            }
        }
        else
        {
            SearchBtn.interactable = true;
        }
    }



    #endregion

    #region GPS定位

    /// <summary>
    /// Default coordinates sent with the business list request until StartGPS gets a fix; a GPS
    /// timeout restores them.
    /// </summary>
    private float longitude = 118.794f;
    private float latitude = 31.981f;
    private bool posGPS = false;
    #endregion GPS定位
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {

        }
    }


    /// <summary>
    /// Starts StartGPS only if the fine-location permission is already granted.
    /// </summary>
    public void androidGPS()
    {
        if (Permission.HasUserAuthorizedPermission("android.permission.ACCESS_FINE_LOCATION"))
        {
            StartCoroutine(StartGPS());
        }
    }
    /// <summary>
    /// 自动填充Ip和端口号
    /// </summary>
    public void NameIp()
    {
        // The saved name is filled in when its key exists (the password is not saved); the ip and
        // port are filled in only when both keys exist.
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
    /// Waits two seconds, then hides the transition overlay and the low-light notice.
    /// </summary>
    IEnumerator Delayed()
    {
        yield return new WaitForSeconds(2);
        transition.SetActive(false);
        LightNotice.SetActive(false);
    }
    /// <summary>
    /// Starts the location service with 100 m accuracy and 100 m update distance, then polls once a
    /// second for up to five seconds while it initialises. A timeout restores the default
    /// coordinates; a failure leaves the current ones. On success, the last reading is copied once,
    /// and later updates are not read here.
    /// </summary>
    private IEnumerator StartGPS()
    {
        if (!Input.location.isEnabledByUser)
        {
            TipButton("位置服务不可用，请打开定位");
            posGPS = false;
            yield break;
        }
        Input.location.Start(100,100);

        int maxWait = 5;
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        if (maxWait < 1)
        {
            TipButton("定位服务初始化超时");
            //重置坐标
            longitude = 118.794f;
            latitude = 31.981f;
            posGPS = false;
            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            TipButton("无法确定设备位置");
            yield break;
        }

        //定位成功
        longitude = Input.location.lastData.longitude;
        latitude = Input.location.lastData.latitude;
        posGPS = true;
    }

    /// <summary>
    /// Removes every character except digits, commas and dots from the ip field, so "1a2.3 4"
    /// becomes "12.34".
    /// </summary>
    public void InputLimt()
    {
        ipInput.GetComponent<InputField>().text =Regex.Replace(ipInput.GetComponent<InputField>().text, "[^0-9,.]", "");
    }
}
