using DG.Tweening;
using VELDERA;
using common;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using TriLibCore.Samples;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using RenveRel;
using Object = UnityEngine.Object;

/// <summary>
/// 用户界面
/// </summary>
public class pcUIInput : MonoBehaviour
{

    public bool switchIP = true;
    private string cacheMapsName = "cacheMapsPath.json";
    public Sprite buttonBG1;
    public Sprite buttonBG2;
    private bool buttonBG = true;
    private bool successfully = true;
    private RoleType enterRoleType = RoleType.Administrators;
    public Slider progressSlider;
    public Text progressText;
    public GameObject loadMapSlider;

    //缓存地图文件
    private string mapCachePath;
    private Dictionary<string, string> cacheMaps;

    protected static pcUIInput m_Instance;
    private PointCloudToMesh pointCloudToMesh;

    //地图演示界面
    [Header("地图演示界面")] public GameObject BG;//地图名称界面下加载地图名称

    public GameObject market;//加载地图名称按钮
    public GameObject activity;//加载场景按钮
    public GameObject activityParent;
    public Button activityButton;//加载场景名称按钮
    private LayoutInterface monoBehaviour;

    //提示界面
    [Header("提示界面")] public GameObject tip1;//提示界面
    public Text textTip1;//提示界面的Text
    public GameObject tipInterface;//输入地址、端口以及账号密码后弹出提示界面
    public Button tipButton;//提示界面的关闭按钮

    //加载场景按钮
    [Header("加载场景按钮")] public Button scrollBtn;//加载场景按钮

    //登录界面
    [Header("登录界面")] public Button enter;//登录按钮
    public GameObject userName;//登录界面用户名栏目
    public GameObject passWorld;//登录界面密码栏目
    public Text passWordText;//登录界面密码隐藏框
    public GameObject loginInterface;//登录界面
    public Button setButton;//设置按钮
    public Button confrimButton;//确认按钮
    public Button cancelButton;//取消按钮
    public GameObject setImage;//设置界面
    public GameObject ipInput;//设置界面中的IP栏目
    public GameObject portInput;//设置界面中的端口栏目
    public Button show;//显示密码
    private bool passWorldShow = true;
    private bool setImageBool = false;
    private float longitude = 0;
    private float latitude = 0;

    //一级界面
    [Header("一级界面")] public GameObject arrange;
    public GameObject dropdownArrange;

    //实现二级界面的方法
    [Header("实现二级界面的方法")] public Button choreographyReturn;//返回按钮
    public Button move;//移动
    public Button rotate;//旋转
    public Button scale;//放大
    public Button save;//保存
    public Button delete;//删除
    public GameObject deleteInterface;//删除界面
    public Button deleatInputComfirm;//删除界面的确定按钮
    public Button deleatInputCancel;//删除界面的取消按钮
    public Button revocation;//撤销
    public Button reform;//撤销下的恢复

    //红色方块
    public GameObject panel;

    public GameObject saveInput;//保存按钮下的输入框
    public GameObject saveInputText;//保存按钮下输入框中的Text
    public Button saveComfirm;//保存按钮下输入框的保存按钮
    public Button saveCancel; //保存按钮下输入框的取消按钮

    [SerializeField] private RuntimeGizmos.TransformGizmo transformGizmo;

    public float panlHeight = 0;

    private ReqGetBusinessList _reqGetBusiness = new ReqGetBusinessList();

    private ModelConfig config;

    public static pcUIInput Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<pcUIInput>();
            }

            return m_Instance;
        }
    }

    public void SetValues(bool status)
    {
        isFinishLoadMap = status;
    }

    void Awake()
    {
        string path = Path.Combine(Application.persistentDataPath,cacheMapsName);
        if (!File.Exists(path))
        {
            File.Create(path).Close();
            cacheMaps = new Dictionary<string, string>();
        }
        else
        {
            string data = FileHelper.ReadFile(path);
            if (!string.IsNullOrEmpty(data))
            {
                cacheMaps = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string,string>>(data);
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

    // Use this for initialization
    void Start()
    {
        m_Instance = this;
        mapCachePath = Path.Combine(Environment.CurrentDirectory,"MapFiles");
        
        Debug.Log(mapCachePath);
        //需要根据不同项目来指定地图资源存放的位置
        

        tipButton.onClick.AddListener(() =>
        {
            tipInterface.SetActive(false);
        });
        monoBehaviour = GetComponent<LayoutInterface>();
        pointCloudToMesh = GetComponent<PointCloudToMesh>();
        //点云回调
        monoBehaviour.OnGetMapConfig += LoadPLYMap;
        
        //撤销的回调
        CommandManager.Instance.UndoStateChanged += (bool Operable) =>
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
        //恢复的回调
        CommandManager.Instance.ReverseUndoStateChanged += (bool Operable) =>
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
        monoBehaviour.NoticeErrorCode += (code) =>
        {
            TipButton(code);
        };
        
        
        if (PlayerPrefs.HasKey("name"))
        {
            userName.GetComponent<InputField>().text = PlayerPrefs.GetString("name");
        }

        if (PlayerPrefs.HasKey("ip") && PlayerPrefs.HasKey("point"))
        {
            ipInput.GetComponent<InputField>().text = PlayerPrefs.GetString("ip");
            portInput.GetComponent<InputField>().text = PlayerPrefs.GetString("point");
        }
        MonoSingleton<NetWorkManager>.Instance.Init(this);
        LodinInterfaceEvent();
        ChoreographyInterfaceEvent();
    }

    private bool isStartLoadMap = false;
    private bool isFinishLoadMap = false;

    void Update()
    {
        if (isStartLoadMap)
        {
            loadMapSlider.SetActive(true);
        }

        if (isFinishLoadMap)
        {
            loadMapSlider.SetActive(false);
            isStartLoadMap = false;
        }
    }

    /// <summary>
    /// 文字弹出
    /// </summary>
    public void textTip(string code)
    {
        tip1.SetActive(true);
        textTip1.GetComponent<Text>().text = code;
        Invoke("textTipFalse", 2);
    }

    /// <summary>
    /// 关闭文字弹出提示
    /// </summary>
    public void textTipFalse()
    {
        tip1.SetActive(false);
        textTip1.GetComponent<Text>().text = "";
    }

    /// <summary>
    /// 提示按钮
    /// </summary>
    public void TipButton(string tipString)
    {
        tipInterface.SetActive(true);
        textTip1.text = tipString;
    }

    /// <summary>
    /// 账号密码未输入弹窗
    /// </summary>
    public void TipLogin()
    {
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
    /// .输入过滤
    /// </summary>
    public void InputLimt()
    {
        ipInput.GetComponent<InputField>().text =
            Regex.Replace(ipInput.GetComponent<InputField>().text, @"[^0-9,.]", "");
    }

    /// <summary>
    /// 登录界面按钮事件
    /// </summary>
    public void LodinInterfaceEvent()
    {
        //登录界面设置按钮
        setButton.onClick.AddListener(() =>
        {
            setImageBool = !setImageBool;
            setImage.SetActive(setImageBool);
        });
        //登录界面IP地址确定按钮
        confrimButton.onClick.AddListener(() =>
        {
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
        //登录界面IP地址取消按钮
        cancelButton.onClick.AddListener(() =>
        {
            setImageBool = false;
            setImage.SetActive(setImageBool);
        });
        //登陆界面显示密码按钮
        show.onClick.AddListener(showPassWorld);
        //登录界面进入按钮
        enter.onClick.AddListener(() =>
        {
            longitude = 118.794f;
            latitude = 31.981f;
            TipLogin();
            string userNameText = userName.GetComponent<InputField>().text;
            string passWorldText = passWorld.GetComponent<InputField>().text;
            if (userNameText == "" || passWorldText == "")
            {
                return;
            }
            string ip;
            int port;
            if (switchIP)
            {
                ip = ipInput.GetComponent<InputField>().text;
                if (!int.TryParse(portInput.GetComponent<InputField>().text, out port))
                {
                    TipButton("端口号输入有误");
                    return;
                }
                NetWorkManager.switchIP = true;
            }
            else
            {
                ip = "https://ar-service.example";
                port = 443;
                NetWorkManager.switchIP = false;
            }



            monoBehaviour.Login(ip, port, userNameText, passWorldText, (b, roleType) =>
            {
                enterRoleType = roleType;
                PlayerPrefs.DeleteKey("password");
                PlayerPrefs.SetString("name", userNameText);
                PlayerPrefs.Save();
                enterButton();
            });
        });
    }

    /// <summary>
    /// 进入按钮点击事件
    /// </summary>
    public void enterButton()
    {
        monoBehaviour.GetBizAndActList(longitude, latitude, (callBack) =>
        {
            if (callBack.businessList != null)
            {
                loginInterface.SetActive(false);
                successfully = false;
                arrange.SetActive(true);
                _reqGetBusiness = callBack;
                Activity(callBack);
            }
        });
    }

    /// <summary>
    /// 显示密码
    /// </summary>
    public void showPassWorld()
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
            int count = passWorld.GetComponent<InputField>().text.Length;
            string passWordCount = null;
            for (int i = 0; i < count; i++)
            {
                passWordCount = passWordCount + "*";
            }

            Debug.Log(passWordCount);
            passWordText.text = passWordCount;
            passWorldShow = true;
        }
    }

    /// <summary>
    /// 加载地图
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadMap(float m_scale)
    {
        AssetBundleCreateRequest request =
            AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, "pointcloud"));
        yield return request;
        var names = request.assetBundle.GetAllAssetNames();
        GameObject map =
            Instantiate(request.assetBundle.LoadAsset<GameObject>(names[0]));
        map.transform.localPosition = Vector3.zero;
        Quaternion quaternion = Quaternion.identity;
        quaternion.eulerAngles = new Vector3(-90, 0, 0);
        map.transform.rotation = quaternion;
        map.transform.localScale = Vector3.one * m_scale;
    }

    /// <summary>
    /// 二级界面按钮事件
    /// </summary>
    public void ChoreographyInterfaceEvent()
    {
        //返回按钮
        choreographyReturn.onClick.AddListener(() =>
        {
            monoBehaviour.Logout((b) =>
            {
                if (b)
                {
                    arrange.SetActive(false);
                    loginInterface.SetActive(true);
                    for (int i = 0; i < BG.transform.childCount; i++)
                    {
                        Transform childs = BG.transform.GetChild(i);
                        Destroy(childs.gameObject);
                    }

                    for (int i = 0; i < panel.transform.childCount; i++)
                    {
                        Transform childs = panel.transform.GetChild(i);
                        Destroy(childs.gameObject);
                    }

                    monoBehaviour.ResetSceneLayoutConfig();


                    var pointClouds = GameObject.Find("PointClouds");
                    if (pointClouds != null)
                    {
                        Destroy(pointClouds);
                    }
                }
                else
                {
                    TipButton("返回失败");
                }
            });
        });
        //移动按钮
        move.onClick.AddListener(() =>
        {
            this.move.GetComponent<Image>().sprite = buttonBG1;
            rotate.GetComponent<Image>().sprite = buttonBG2;
            scale.GetComponent<Image>().sprite = buttonBG2;
            transformGizmo.transformType = RuntimeGizmos.TransformType.Move;
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
        });
        //旋转按钮
        rotate.onClick.AddListener(() =>
        {
            this.move.GetComponent<Image>().sprite = buttonBG2;
            rotate.GetComponent<Image>().sprite = buttonBG1;
            scale.GetComponent<Image>().sprite = buttonBG2;
            transformGizmo.transformType = RuntimeGizmos.TransformType.Rotate;
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
        });
        //放大按钮
        scale.onClick.AddListener(() =>
        {
            this.move.GetComponent<Image>().sprite = buttonBG2;
            rotate.GetComponent<Image>().sprite = buttonBG2;
            scale.GetComponent<Image>().sprite = buttonBG1;
            transformGizmo.transformType = RuntimeGizmos.TransformType.Scale;
            saveInput.SetActive(false);
            deleteInterface.SetActive(false);
        });
        //保存按钮
        save.onClick.AddListener(() =>
        {
            transformGizmo.enabled = false;
            saveInput.SetActive(true);
            deleteInterface.SetActive(false);
        });
        //保存界面保存按钮
        saveComfirm.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
            string name = saveInputText.GetComponent<InputField>().text;
            Debug.Log(name);
            monoBehaviour.SaveSceneLayoutConfig(name, (callBack) =>
            {
                if (callBack == true)
                {
                    textTip("保存成功");
                }
                else
                {
                    textTip("保存失败");
                }
            });
            transformGizmo.enabled = true;
        });
        //保存界面取消按钮
        saveCancel.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
            transformGizmo.enabled = true;
        });
        //删除按钮
        delete.onClick.AddListener(() =>
        {
            saveInput.SetActive(false);
            deleteInterface.SetActive(true);
        });
        //删除界面确定按钮
        deleatInputComfirm.onClick.AddListener(() =>
        {
            if (RuntimeGizmos.TransformGizmo.hitObj != null)
            {
                DeleteCommandSetting deleteCommandSetting = new DeleteCommandSetting(monoBehaviour, RuntimeGizmos.TransformGizmo.hitObj);
                CommandManager.Instance.ExcuteCommand(deleteCommandSetting);
                CommandManager.Instance.icomands.Add(deleteCommandSetting);
                deleteInterface.SetActive(false);
            }
            else
            {
                TipButton("删除物体信息为空");
                deleteInterface.SetActive(false);
            }
        });
        //删除界面取消按钮
        deleatInputCancel.onClick.AddListener(() => { deleteInterface.SetActive(false); });
        //撤销按钮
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
    }

    private void UnpdateLocalCache(string plyUrl,string imagePath)
    {
        if (cacheMaps.ContainsKey(plyUrl))
        {
            cacheMaps[plyUrl] = imagePath;
        }
        else
        {
            cacheMaps.Add(plyUrl,imagePath);
        }

        string saveCacheJson = Newtonsoft.Json.JsonConvert.SerializeObject(cacheMaps);
        FileHelper.WriteFile(Path.Combine(Application.persistentDataPath, cacheMapsName), saveCacheJson);

    }


    /// <summary>
    /// 读取模型缩放大小
    /// </summary>
    /// <param name="setting">模型的配置项</param>
    private float loadScale(List<Settings> setting)
    {
        float scale = 1;
        for (int i = 0; i < setting.Count; i++)
        {
            if (setting[i].id == "scale")
            {
                scale = setting[i].value;
            }
        }

        return scale;
    }



    /// <summary>
    /// 加载点云地图
    /// </summary>
    /// <param name="plyUrl"></param>
    /// <param name="setting"></param>
    private void LoadPLYMap(string plyUrl, List<Settings> setting)
    {
        isStartLoadMap = true;

        if (cacheMaps.ContainsKey(plyUrl))
        {
            string localPath = null;
            if(cacheMaps.TryGetValue(plyUrl,out localPath))
            {
                if (File.Exists(localPath))
                {
                    pointCloudToMesh.LoadMap(localPath, loadScale(setting));
                }
                else
                {
                    UnZipMap(plyUrl, setting);
                }
            }

        }
        else
        {
            UnZipMap(plyUrl, setting);
        }

    }

    private void UnZipMap(string plyUrl, List<Settings> setting)
    {
        ResourceManager.Instance.DownLoadZIPFromServer(plyUrl, mapCachePath, (b, message, files) =>
        {
            if (b)
            {
                foreach (string path in files)
                {
                    string filename = Path.Combine(mapCachePath, path);
                    if (Path.GetExtension(filename).ToLower() == ".ply")
                    {
                        pointCloudToMesh.LoadMap(filename, loadScale(setting));
                        UnpdateLocalCache(plyUrl,filename);

                    }
                }
            }
        });
    }
    IEnumerator Delayed()
    {
        yield return new WaitForSeconds(2.0f);
        arrange.SetActive(true);
    }

    /// <summary>
    /// 加载场景名称
    /// </summary>
    /// <param name="business"></param>
    public void Activity(ReqGetBusinessList business)
    {
        if (business.businessList != null)
        {
            panlHeight = 0;
            for (int i = 0; i < business.businessList.Count; i++)
            {
                int businessIndex = i;
                GameObject marketobj = Instantiate(market);
                marketobj.transform.parent = BG.transform;
                marketobj.transform.localScale = Vector3.one;
                marketobj.transform.GetChild(1).GetComponent<Text>().text = business.businessList[i].businessName;
                panlHeight += 103;

                if (business.businessList[i].activityList != null)
                {
                    panlHeight += 103;
                    GameObject activityParentobj = Instantiate(activityParent);
                    activityParentobj.transform.parent = BG.transform;
                    activityParentobj.transform.localScale = Vector3.one;
                    activityParentobj.GetComponent<RectTransform>().sizeDelta = new Vector2(
                        panel.GetComponent<RectTransform>().sizeDelta.x,
                        _reqGetBusiness.businessList[i].activityList.Count * 88);
                    activityParentobj.SetActive(false);
                    marketobj.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
                    {
                        if (isOn == true)
                        {
                            activityParentobj.SetActive(false);
                            BG.GetComponent<RectTransform>().sizeDelta = new Vector2(
                                BG.GetComponent<RectTransform>().sizeDelta.x,
                                BG.GetComponent<RectTransform>().sizeDelta.y - activityParentobj.transform.childCount *
                                88);
                        }
                        else
                        {
                            activityParentobj.SetActive(true);
                            BG.GetComponent<RectTransform>().sizeDelta = new Vector2(
                                BG.GetComponent<RectTransform>().sizeDelta.x,
                                BG.GetComponent<RectTransform>().sizeDelta.y + activityParentobj.transform.childCount *
                                88);
                        }
                    });
                    for (int j = 0; j < business.businessList[i].activityList.Count; j++)
                    {
                        int activityIndex = j;
                        GameObject activityButtonObj = Instantiate(activity);
                        activityButtonObj.transform.parent = activityParentobj.transform;
                        activityButtonObj.transform.localScale = Vector3.one;
                        activityButtonObj.transform.GetChild(1).GetComponent<Text>().text =
                            business.businessList[i].activityList[j].activityName;
                        if (business.businessList[i].activityList[j].mapList != null)
                        {
                            GameObject mapListParent = Instantiate(activityParent);
                            mapListParent.transform.parent = activityParentobj.transform;
                            mapListParent.transform.localScale = Vector3.one;
                            mapListParent.GetComponent<RectTransform>().sizeDelta = new Vector2(
                                panel.GetComponent<RectTransform>().sizeDelta.x,
                                _reqGetBusiness.businessList[i].activityList[j].mapList.Count * 50);
                            mapListParent.SetActive(false);
                            activityButtonObj.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
                            {
                                ToggleBool(isOn, mapListParent, activityButtonObj);
                            });
                            for (int k = 0; k < business.businessList[i].activityList[j].mapList.Count; k++)
                            {
                                int mapIndex = k;
                                Button activityObj = Instantiate(activityButton);
                                activityObj.transform.parent = mapListParent.transform;
                                activityObj.transform.localScale = Vector3.one;

                                activityObj.transform.GetChild(0).GetComponent<Text>().text =
                                    business.businessList[i].activityList[j].mapList[k].mapName;
                                activityObj.onClick.AddListener(() =>
                                {
                                    progressSlider.gameObject.SetActive(false);
                                    progressText.gameObject.SetActive(false);
                                    point();
                                    monoBehaviour.ResetSceneLayoutConfig();
                                    monoBehaviourButton(business.businessList[businessIndex].id,
                                        business.businessList[businessIndex].activityList[activityIndex].id,
                                        business.businessList[businessIndex].activityList[activityIndex].mapList[mapIndex].mapId);
                                });
                            }
                        }
                    }
                }
            }
        }

        BG.GetComponent<RectTransform>().sizeDelta =
            new Vector2(BG.GetComponent<RectTransform>().sizeDelta.x, panlHeight - 406);
        BG.GetComponent<RectTransform>().position =
            new Vector2(BG.GetComponent<RectTransform>().position.x,
                BG.GetComponent<RectTransform>().position.y - panlHeight / 2);
    }

    /// <summary>
    /// 按钮下的gameobject显示事件
    /// </summary>
    /// <param name="isOn"></param>
    /// <param name="mapListParent"></param>
    public void ToggleBool(bool isOn, GameObject mapListParent, GameObject activityButtonObj)
    {
        if (isOn == true)
        {
            mapListParent.SetActive(false);
            activityButtonObj.GetComponent<RectTransform>().sizeDelta = new Vector2(
                panel.GetComponent<RectTransform>().sizeDelta.x,
                activityButtonObj.GetComponent<RectTransform>().sizeDelta.y -
                mapListParent.transform.childCount * 50);
        }
        else
        {
            mapListParent.SetActive(true);
            activityButtonObj.GetComponent<RectTransform>().sizeDelta = new Vector2(
                panel.GetComponent<RectTransform>().sizeDelta.x,
                activityButtonObj.GetComponent<RectTransform>().sizeDelta.y +
                mapListParent.transform.childCount * 50);
        }
    }

    /// <summary>
    /// 销毁当前已加载的资源
    /// </summary>
    public void point()
    {
        var pointClouds = GameObject.Find("PointClouds");
        if (pointClouds != null)
        {
            Destroy(pointClouds);
        }

        for (int i = 0; i < panel.transform.childCount; i++)
        {
            Transform childs = panel.transform.GetChild(i);
            Destroy(childs.gameObject);
        }
    }

    /// <summary>
    /// 打开场景请求对应的动态资源信息
    /// </summary>
    /// <param name="businessListID"></param>
    /// <param name="activityListID"></param>
    /// <param name="mapID"></param>
    public void monoBehaviourButton(string businessListID, string activityListID, string mapID)
    {
        monoBehaviour.SelectBusinessAndActivity(businessListID, activityListID, mapID, (callBack) =>
        {
            transformGizmo.enabled = true;
            dropdownArrange.SetActive(true);
            panel.SetActive(true);
            if (callBack.resourceModelList.Count > 5)
            {
                panel.GetComponent<RectTransform>().sizeDelta =
                    new Vector2(panel.GetComponent<RectTransform>().sizeDelta.x,
                        callBack.resourceModelList.Count * 175);
                panel.GetComponent<RectTransform>().position =
                    new Vector2(panel.GetComponent<RectTransform>().position.x,
                        439.8543f - callBack.resourceModelList.Count * 175 / 2);
            }
            else
            {
                panel.GetComponent<RectTransform>().sizeDelta =
                    new Vector2(panel.GetComponent<RectTransform>().sizeDelta.x, 879.7086f);
                panel.GetComponent<RectTransform>().position =
                    new Vector2(panel.GetComponent<RectTransform>().position.x, 439.8543f);
            }

            for (int i = 0; i < callBack.resourceModelList.Count; i++)
            {
                int indexconfig = i;
                Button s = Instantiate(scrollBtn);
                s = Instantiate(s);
                s.transform.parent = panel.transform;
                s.transform.localScale = Vector3.one;
                s.onClick.RemoveAllListeners();
                bool hasThumbnailUrl = callBack.resourceModelList[i].thumbnailUrl != null &&
                                       callBack.resourceModelList[i].thumbnailUrl != "";
                if (hasThumbnailUrl)
                {
                    monoBehaviour.LoadSpriteFromServer(callBack.resourceModelList[i].thumbnailUrl,
                        s.transform.GetChild(0).GetComponent<Image>());
                }
                s.onClick.AddListener(() =>
                {
                    if (buttonBG == true)
                    {
                        move.GetComponent<Image>().sprite = buttonBG1;
                        buttonBG = false;
                    }

                    ModelConfig config = callBack.resourceModelList[indexconfig];
                    AddCommandSetting addCommandSetting = new AddCommandSetting(monoBehaviour,config);
                    CommandManager.Instance.ExcuteCommand(addCommandSetting);
                    CommandManager.Instance.icomands.Add(addCommandSetting);
                });
            }
        });
    }

    public void CallLoadingSlider(float progress, string info)
    {
        StartCoroutine(SetLoadingSlider(progress, info));
    }

    IEnumerator SetLoadingSlider(float progress, string info)
    {
        progressSlider.gameObject.SetActive(true);
        progressText.gameObject.SetActive(true);

        progressSlider.value = progress;
        progressText.text = info+(progress*100).ToString("0.")+"%";
        yield return null;
    }

    public void SetLoadingSliderHide()
    {
        progressSlider.gameObject.SetActive(false);
        progressText.gameObject.SetActive(false);
    }

}
