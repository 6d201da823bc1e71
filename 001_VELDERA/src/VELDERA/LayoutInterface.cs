/*
 * Front-end MonoBehaviour that forwards app calls to the shared NetWorkManager, ResourceManager,
 * VirtualObjectManger and BarragesController instances. Awake initializes Loom, passes this
 * component to the Init calls of three managers, and relays the network manager's error codes
 * through NoticeErrorCode. The layout flow goes from login, to store listing, to
 * SelectBusinessAndActivity. That last step stores the activity and map ids that
 * SaveSceneLayoutConfig reuses later. Camera matrices go to the virtual object manager on each
 * call, and application focus decides whether isReposition may be raised.
 */
using DG.Tweening;
using System;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using UnityEngine.UI;
using VELDERA;

using VELDERALog;
using ZXing;

/// <summary>
/// 标准对外接口  
/// </summary>
namespace VELDERA
{
    public class LayoutInterface : MonoBehaviour
    {
        /// <summary>
        /// Set true by UpdateCameraTransform while the app has focus; cleared in Awake, on losing
        /// focus and by ExitLayout.
        /// </summary>
        public bool isReposition { get; set; }

        /// <summary>
        /// Raised inside SelectBusinessAndActivity with the algorithm address, the map id and the
        /// algorithm token, in that order.
        /// </summary>
        public UnityAction<string, string, string> OnGetDistinguishConfig;

        /// <summary>
        /// Raised with the map config's ply URL and the settings list once LoadSceneLayoutConfig
        /// reports its settings.
        /// </summary>
        public UnityAction<string, List<Settings>> OnGetMapConfig;

        /// <summary>
        /// Written by SelectBusinessAndActivity together with _mapId and read by
        /// SaveSceneLayoutConfig; saving before any selection passes null for both.
        /// </summary>
        private string _activityId;

        private string _mapId;


        private string _clientVersion;


        public String LayoutName
        {
            // Returns the studio file name of the network manager's current map config, or an
            // empty string while that config is null.
            get { 
                if(common.MonoSingleton<NetWorkManager>.Instance.serverMapConfig !=null)
                {
                    return common.MonoSingleton<NetWorkManager>.Instance.serverMapConfig.studioFileName;

                }
                else return "";
             }
        }



        /// <summary>
        /// 提示code错误
        /// </summary>
        public Action<string> NoticeErrorCode; 

        #region method

        public void Awake()
        {
            
            Loom.Initialize();//初始化多线程


            Singleton<ResourceManager>.Instance.Init(this);
            // Each of the three managers receives this component through its Init call.
            common.MonoSingleton<NetWorkManager>.Instance.Init(this);
            Singleton<VirtualObjectManger>.Instance.Init(this);
            // The lambda forwards every code raised by the network manager to this class's
            // NoticeErrorCode; with no subscriber, the ?. operator skips the call.
            common.MonoSingleton<NetWorkManager>.Instance.NoticeErrorCode += (string code) => {
                NoticeErrorCode?.Invoke(code);
            };
      

            isReposition = false;
            // isRuning starts true so that camera updates can set isReposition before any focus
            // event has arrived.
            isRuning = true;
        }
        public void Update()
        {
            // Drives the network manager from this component's Update, once per frame.
            common.MonoSingleton<NetWorkManager>.Instance.Update();
        }

        void OnDestroy()
        {

        }


        public void OnClickModel(GameObject go)
        {

           // Objects without a BarrageModelController are ignored, so clicks on other objects do
           // nothing.
           BarrageModelController  barrageModelController =  go.GetComponent<BarrageModelController>();
            if (barrageModelController != null)
            {
                barrageModelController.OnClickModel();
            }
        }

        public void OnClickRandomDoor(GameObject go)
        {

            BarrageModelController barrageModelController = go.GetComponent<BarrageModelController>();
            if (barrageModelController != null)
            {
                barrageModelController.OnClickRandomDoor();
            }
        }


        /// <summary>
        /// Tracks application focus; UpdateCameraTransform only raises isReposition while this is
        /// true.
        /// </summary>
        private bool isRuning = false;


        void OnApplicationFocus(bool focus)
        {
            isRuning = focus;
            if(!focus)
            {
                // Losing focus also clears isReposition, so the next focused camera update has to
                // set it again.
                isReposition = false; 
            }
        }

        /// <summary>
        /// 每帧调用
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="oldMat"></param>
        public void UpdateCameraTransform(Matrix4x4 matrix, Matrix4x4 oldMat)
        {
            // The matrices are forwarded whether or not the app has focus; only the flag depends
            // on focus.
            Singleton<VirtualObjectManger>.Instance.UpdateCameraTransform(matrix, oldMat);
            if (isRuning)
            {
                isReposition = true;
            }
            else
            {
                Debug.Log("程序失去焦点！");
            }
        }


        #region AR算法



        public void ReleaseVersuon(string ip,string port, string clientVersion, Action<bool,string> callBack)
        {
            // Passes the server address and client version to the network manager's version check;
            // the callback receives its bool and string result.
            common.MonoSingleton<NetWorkManager>.Instance.clientVersionFunction(ip, port, clientVersion, callBack);
        }

      
        #region 登录退出


        /// <summary>
        ///  登录代理服务器
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="callBack"></param>

        public void Login(string ip,int port, string userName,string password, Action<bool,RoleType> callBack)
        {
            // The callback receives the success flag and the RoleType, which
            // SelectBusinessAndActivity later compares against Administrators.
            common.MonoSingleton<NetWorkManager>.Instance.Login(ip,port, userName, password, callBack);
        }
        /// <summary>
        ///  退出登录代理服务器
        /// </summary>
        /// <param name="callBack"></param>
        public void Logout(Action<bool> callBack)
        {
             common.MonoSingleton<NetWorkManager>.Instance.Logout(callBack);
        }


        #endregion


        #region  APP第一步


        /// <summary>
        /// 获取商圈（区域）和门店列表
        /// </summary>
        /// <param name="longitude">经度</param>
        /// <param name="latitude">纬度</param>
        public  void GetBizAndActList(float longitude, float latitude, Action<ReqGetBusinessList> callBack)
        {
            // Wraps the coordinates in a RealPosition request object before handing it to the
            // network manager.
            RealPosition realPosition = new RealPosition();
            realPosition.longitude = longitude;
            realPosition.latitude = latitude;
            common.MonoSingleton<NetWorkManager>.Instance.GetBizAndActList(realPosition, callBack);
        }


        /// <summary>
        /// 获取导航栏门店信息
        /// </summary>
        /// <param name="longitude">经度</param>
        /// <param name="latitude">纬度</param>
        public void GetNavigationBizAndActList(float longitude, float latitude, Action<NavigationBusinessList> callBack)
        {
            // Same wrapping as GetBizAndActList, but the result arrives as a
            // NavigationBusinessList.
            RealPosition realPosition = new RealPosition();
            realPosition.longitude = longitude;
            realPosition.latitude = latitude;
            common.MonoSingleton<NetWorkManager>.Instance.GetNavigationBizAndActList(realPosition, callBack);
        }

        /// <summary>
        /// 获取楼层和导航锚点信息
        /// </summary>
        /// <param name="mapid"></param>
        /// <param name="callback"></param>
        public void GetBusinessResourceByMapId(string mapid, Action<List<NavigationStoreInfo>> callback)
        {
            common.MonoSingleton<NetWorkManager>.Instance.GetBusinessResourceByMapId(mapid, callback);
        }

        #endregion

        #endregion

        #region 业务功能

        #region APP第二步

        /// <summary>
        /// 点击门店进行布局
        /// </summary>
        /// <param name="businessId"></param>
        public void SelectBusinessAndActivity(string businessId,string activityId,string mapId,Action<ResourceModelList> callBack)
        {

            // Stored before the request is sent, so a later SaveSceneLayoutConfig targets this
            // activity and map.
            _activityId = activityId;
            _mapId = mapId;


            //建立布局场景资源模型
            common.MonoSingleton<NetWorkManager>.Instance.GetDistinguishConfig(activityId,mapId, (ServerMapConfig serverMapConfig) => { 
                
                Debug.Log(serverMapConfig.algorithmAddress);
                // Listeners receive the recognition service address and token for this map before
                // the layout itself loads.
                OnGetDistinguishConfig?.Invoke(serverMapConfig.algorithmAddress,mapId, serverMapConfig.algorithmToken);



                // Two callbacks: the first builds every virtual object from the loaded layout, the
                // second reports the settings together with the ply URL.
                common.MonoSingleton<NetWorkManager>.Instance.LoadSceneLayoutConfig(serverMapConfig, (SceneLayoutConfig layoutConfig) =>
                {

                    Singleton<VirtualObjectManger>.Instance.LoadAllVirtualObject(layoutConfig);
                }, (List<Settings> settingConfig) => {
                    OnGetMapConfig?.Invoke(serverMapConfig.plyUrl, settingConfig);
                });

                // Only administrators request the model list; any other role gets an empty
                // ResourceModelList whose list field stays null.
                if (common.MonoSingleton<NetWorkManager>.Instance.roleType == RoleType.Administrators)
                {
                    common.MonoSingleton<NetWorkManager>.Instance.GetResourceModelList(businessId, callBack);
                }
                else
                {

                    //権限不足
                    ResourceModelList resourceModelList = new ResourceModelList();

                    callBack?.Invoke(resourceModelList);

                }
            });

        }


        #endregion


        #region APP第三步


        /// <summary>
        /// 增加模型
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public void AddVirtualObject(ModelConfig config, Action<GameObject> callBack)
        {
            UnityEngine.Debug.Log("AddModel Start");
            Singleton<VirtualObjectManger>.Instance.AddVirtualObject(config, callBack);

        }

        /// <summary>
        /// 删除模型
        /// </summary>
        /// <param name="gameObject"></param>
        public  void DeleteVirtualObject(GameObject gameObject)
        {
            Singleton<VirtualObjectManger>.Instance.DeleteVirtualObject(gameObject, true);
        }

        /// <summary>
        /// 退出布局
        /// </summary>
        public  void ExitLayout()
        {

            // The layout config is reset first, then the flag is cleared, the virtual object root
            // is hidden and the barrages are cleared.
            ResetSceneLayoutConfig();

            isReposition = false;
            Singleton<VirtualObjectManger>.Instance.Root.gameObject.SetActive(false);

            Singleton<BarragesController>.Instance.Clear();
        }

        /// <summary>
        /// 重置场景布局配置信息
        /// </summary>
        public  void ResetSceneLayoutConfig()
        {
            Singleton<VirtualObjectManger>.Instance.ResetSceneLayoutConfig();
        }

        /// <summary>
        /// 保存场景布局配置：布局其他图层
        /// </summary>
        /// <returns></returns>
        public void SaveSceneLayoutConfig(string name,Action<bool> callBack)
        {
            //保存本地状态
            Singleton<VirtualObjectManger>.Instance.SaveSceneLayoutConfig(_activityId, _mapId, name, callBack);

        }


        #endregion


        #endregion


        #endregion

        #region 导航请求海报

        public void LoadSpriteFromServer(string _url,Image _image)
        {
            // In the download callback, the texture becomes a sprite that covers the whole image
            // with a centered pivot, and that sprite is assigned to the given Image.
            common.MonoSingleton<NetWorkManager>.Instance.DownloadTexture(_url,  (tex2D) =>
            {
                _image.sprite = Sprite.Create(tex2D, new Rect(0.0f, 0.0f, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
            });
        }
        #endregion

    }



}
