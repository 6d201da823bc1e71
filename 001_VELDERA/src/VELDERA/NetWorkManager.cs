using BestHTTP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace VELDERA
{
    /// <summary>
    /// Singleton through common.MonoSingleton. The request methods return void and report results
    /// only through the callbacks and actions they are given, once the helper calls back.
    /// </summary>
    public class NetWorkManager : common.MonoSingleton<NetWorkManager>
    {
        /// <summary>
        /// Created in Init. Every request, download and Update call goes through it, so using any
        /// of them before Init throws a NullReferenceException.
        /// </summary>
        private UnityWebRequestHelp httpRestful;
        /// <summary>
        /// Set by a successful GetToken and read by Login when it calls RSAEncrypt. It stays null
        /// until a key has arrived.
        /// </summary>
        private string publicKey;
        /// <summary>
        /// Saved by GetDistinguishConfig and sent by SendBarrageToServer and GetBarragesFromServer.
        /// If those two run first, they carry a null activity id.
        /// </summary>
        private string activityId;//商户配置Id

        private string mapId;//商户配置对象唯一表示
        /// <summary>
        /// Last version string returned by the version/check endpoint in clientVersionFunction.
        /// </summary>
        private string serverClientVersion;

        /// <summary>
        /// Receives short user-facing error texts. Every call uses ?.Invoke, so if nothing is
        /// assigned those texts are dropped without notice.
        /// </summary>
        public Action<string> NoticeErrorCode;

        /// <summary>
        /// With switchIP true this holds only the host. With switchIP false it must hold the whole
        /// base, scheme included, because the URLs then start directly with it.
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Read only when switchIP is true. The domain form never adds a port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Overwritten by each successful GetDistinguishConfig reply before its callback runs.
        /// </summary>
        public ServerMapConfig serverMapConfig { get; set; }

        /// <summary>
        /// Set from the login reply's numeric role, cast to RoleType.
        /// </summary>
        public RoleType roleType { get; set; }

        public NetWorkType netWorkType = NetWorkType.Https;
        /// <summary>
        /// Static, so it is shared by every instance. It is read each time a URL is built, so
        /// changing it affects the next request, not requests already sent.
        /// </summary>
        public static bool switchIP = true;//判断是否使用新ip true:使用ip(http://xx:port) false:使用域名（https://xxx.com）

        /// <summary>
        /// 使用公钥加密
        /// </summary>
        /// <param name="_publickey">公钥key</param>
        /// <param name="content">要加密的字符串</param>
        /// <returns></returns>
        public string RSAEncrypt(string _publickey, string content)
        {
            // Turns the key received from the server into the XML key text that FromXmlString
            // below requires.
            string publickey = RSAKeyConvert.RSAPublicKeyJava2DotNet(_publickey);
            // The 2048 size only sets the provider's initial key. FromXmlString replaces it, so
            // the imported key decides the output length and the plaintext limit.
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider(2048);
            provider.FromXmlString(publickey);  //创建密钥容器

            byte[] dataToEncrypt = UTF8Encoding.UTF8.GetBytes(content);//需要加密的数据
            // false selects PKCS#1 v1.5 padding. With a 2048-bit key the UTF-8 input can be at
            // most 245 bytes, otherwise Encrypt throws a CryptographicException.
            byte[] bytes = provider.Encrypt(dataToEncrypt, false);     //使用公钥进行加密
            provider.Dispose();
            // Base64 output can contain '+', '/' and '='. This matters when Login places the
            // result in a query string.
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(MonoBehaviour monoBehaviour)
        {
            // The MonoBehaviour is handed to the helper. Init must run before any method here that
            // sends a request or downloads a file.
            httpRestful = new UnityWebRequestHelp(monoBehaviour);
        }

        /// <summary>
        /// 获取接口调用权限Token
        /// </summary>
        /// <param name="callBack"></param>
        private void GetToken(Action<bool, string> callBack)
        {
            string url;
            if (switchIP)//使用ip
                url = string.Format("{0}://{1}:{2}/esurfingar/{3}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/publicKey");
            else//使用域名
                url = string.Format("{0}/esurfingar/{1}", IP, "api/publicKey");

            // The other handlers in this class follow the same reply flow: transport flag b, then
            // the Message envelope, then CheckCode, then message.data turned back into text by
            // ToString and parsed as the endpoint's type.
            httpRestful.Get(url, (b, data) =>
            {
                if (b)
                {
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    // If the envelope deserializes to null, for example from an empty body,
                    // callBack is never invoked. Login's continuation then never runs.
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            // message.data is parsed as PublicKey. publicKeyStr is cached in the
                            // field before the callback, so Login can read it from the field.
                            PublicKey tokenJson = JsonConvert.DeserializeObject<PublicKey>(message.data.ToString());
                            publicKey = tokenJson.publicKeyStr;
                            Debug.LogFormat("Get Token success = {0}", publicKey);
                            callBack?.Invoke(true, publicKey);   //获取接口调用权限Token成功
                        }
                        else
                        {
                            Debug.LogErrorFormat("GetToken code = {0},message = {1}", message.code, message.message);
                            callBack?.Invoke(false, message.message);
                        }
                    }
                }
                else
                {
                    // On transport failure the helper's data string is passed on unchanged as the
                    // message.
                    callBack?.Invoke(false, data);
                }
            });
        }

        /// <summary>
        /// 登录账号
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="callBack"></param>
        public void Login(string ip, int port, string userName, string password, Action<bool, RoleType> callBack)
        {
            // Stored before the token request because GetToken and every later call build their
            // URLs from these properties.
            IP = ip;
            Port = port;

            // Login is two requests in sequence. The public key must arrive first because the
            // password is encrypted with it.
            GetToken((bt, tokenData) =>
            {
                if (bt)
                {
                    LoginParams loginParams = new LoginParams();
                    loginParams.userName = userName;
                    // Reads the publicKey field, which GetToken set just before calling back. The
                    // tokenData argument holds the same value.
                    password = RSAEncrypt(publicKey, password);
                    // Only '+' is percent-encoded, because a raw plus in a query string is read as
                    // a space by form decoding. For example, "ab+c=" becomes "ab%2Bc=".
                    password = password.Replace("+", "%2B");
                    loginParams.password = password;
                    string paramsData = JsonConvert.SerializeObject(loginParams);
                    string url;
                    if (switchIP)//使用ip
                        url = string.Format("{0}://{1}:{2}/esurfingar/{3}?userName={4}&password={5}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/login", userName, password);
                    else//使用域名
                        url = string.Format("{0}/esurfingar/{1}?userName={2}&password={3}", IP, "api/login", userName, password);

                    // Masks the encoded password in the logged URL by plain string replacement.
                    Debug.LogFormat("url = {0}", url.Replace(password, "***"));
                    httpRestful.Get(url, (b, data) =>
                    {
                        // Hands the reply to the public OnLoginResponse, which can also be called
                        // directly with a reply obtained elsewhere.
                        OnLoginResponse(b, data, callBack);
                    });
                }
                else
                {
                    // On failure the role argument is RoleType.Administrators, so callers must
                    // check the bool before they use the role.
                    callBack?.Invoke(false, RoleType.Administrators);
                    NoticeErrorCode?.Invoke("登录失败");
                }
            });
        }

        /// <summary>
        /// Parses a login reply. On CheckCode success, message.data is read as Role, and its number
        /// is cast to RoleType, stored in roleType and passed on. Every failure reports false with
        /// RoleType.Administrators and raises the login-failed notice.
        /// </summary>
        public void OnLoginResponse(bool success, string data, Action<bool, RoleType> callBack)
        {
            if (success)
            {
                Debug.LogFormat("login data = {0}", data);
                var message = JsonConvert.DeserializeObject<Message>(data);
                if (CheckCode(message))
                {
                    Debug.LogFormat("message data = {0}", message.data);
                    Role role = JsonConvert.DeserializeObject<Role>(message.data.ToString());
                    // A number outside the defined members still casts without error and yields an
                    // unnamed RoleType value.
                    roleType = (RoleType)role.role;
                    callBack?.Invoke(true, roleType);
                }
                else
                {
                    Debug.LogErrorFormat("Login code = {0},message = {1}", message.code, message.message);
                    callBack?.Invoke(false, RoleType.Administrators);
                    NoticeErrorCode?.Invoke("登录失败");
                }
            }
            else
            {
                callBack?.Invoke(false, RoleType.Administrators);
                NoticeErrorCode?.Invoke("登录失败");
            }
        }

        /// <summary>
        /// 退出账号
        /// </summary>
        /// <param name="callBack"></param>
        public void Logout(Action<bool> callBack)
        {
            string url;
            if (switchIP)//使用ip
                url = string.Format("{0}://{1}:{2}/esurfingar/{3}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/logout");
            else//使用域名
                url = string.Format("{0}/esurfingar/{1}", IP, "api/logout");

            // If the envelope is null, the method returns with no callback and no notice. Only a
            // failed transport reaches the false path at the end.
            httpRestful.Get(url, (b, data) =>
            {
                if (b)
                {
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            callBack?.Invoke(true);
                        }
                        else
                        {
                            callBack?.Invoke(false);
                            Debug.LogErrorFormat("Logout code = {0},message = {1}", message.code, message.message);
                            NoticeErrorCode?.Invoke("终端登出异常");
                        }
                    }
                    // Returns so that a successful transport never falls through to the failure
                    // reporting below.
                    return;
                }
                // Reached only when b is false.
                callBack?.Invoke(false);
                NoticeErrorCode?.Invoke("终端登出异常");
            });
        }

        /// <summary>
        /// 根据坐标获取该位置的商户活动信息
        /// </summary>
        /// <param name="realPosition"></param>
        /// <param name="callBack"></param>
        public void GetBizAndActList(RealPosition realPosition, Action<ReqGetBusinessList> callBack)
        {
            string url;
            // InvariantCulture keeps the decimal point as '.', so longitude 116.5 is written
            // "116.5" even on a device whose locale would print "116,5".
            if (switchIP)//使用ip
                url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}://{1}:{2}/esurfingar/{3}?longitude={4}&latitude={5}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/getBizAndActList", realPosition.longitude, realPosition.latitude);
            else//使用域名
                url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/esurfingar/{1}?longitude={2}&latitude={3}", IP, "api/getBizAndActList", realPosition.longitude, realPosition.latitude);

            Debug.LogFormat("getBizAndActList url = {0}", url);
            // Failures raise NoticeErrorCode but never invoke callBack, and a null parsed result
            // skips it too. Callers therefore get a callback only on success.
            httpRestful.Get(url, (b, data) =>
            {
                if (b)
                {
                    Debug.LogFormat("getBizAndActList data = {0}", data);
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            ReqGetBusinessList reqGetBusinessList = JsonConvert.DeserializeObject<ReqGetBusinessList>(message.data.ToString());
                            if (reqGetBusinessList != null)
                            {
                                callBack?.Invoke(reqGetBusinessList);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("GetBizAndActList code = {0},message = {1}", message.code, message.message);
                            NoticeErrorCode?.Invoke("无法获取商户、活动、地图信息");
                        }
                    }
                }
                else
                {
                    NoticeErrorCode?.Invoke("无法获取商户、活动、地图信息");
                }
            });
        }

        /// <summary>
        /// 获取AR导航的id
        /// </summary>
        /// <param name="realPosition"></param>
        /// <param name="callBack"></param>
        public void GetNavigationBizAndActList(RealPosition realPosition, Action<NavigationBusinessList> callBack)
        {
            string url;
            // Uses the same invariant coordinate formatting as GetBizAndActList, but targets the
            // endpoint spelled getArNvigationMapInfo.
            if (switchIP)//使用ip
                url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}://{1}:{2}/esurfingar/{3}?longitude={4}&latitude={5}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/getArNvigationMapInfo", realPosition.longitude, realPosition.latitude);
            else//使用域名
                url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/esurfingar/{1}?longitude={2}&latitude={3}", IP, "api/getArNvigationMapInfo", realPosition.longitude, realPosition.latitude);

            Debug.LogFormat("getArNvigationMapInfo url = {0}", url);
            // Errors go to ARNavigation_UIInput.Instance.TipButton instead of NoticeErrorCode, so
            // that instance must exist when a failure arrives.
            httpRestful.Get(url, (b, data) =>
            {
                if (b)
                {
                    Debug.LogFormat("getArNvigationMapInfo data = {0}", data);
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            NavigationBusinessList navigationBusinessList = JsonConvert.DeserializeObject<NavigationBusinessList>(message.data.ToString());
                            if (navigationBusinessList != null)
                            {
                                callBack?.Invoke(navigationBusinessList);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("getArNvigationMapInfo code = {0},message = {1}", message.code, message.message);
                            ARNavigation_UIInput.Instance.TipButton("无法获取AR导航商户、活动、地图信息");
                        }
                    }
                }
                else
                {
                    ARNavigation_UIInput.Instance.TipButton("无法获取AR导航商户、活动、地图信息");
                }
            });
        }

        /// <summary>
        /// Fetches the store list for one map id. The id is placed into the query exactly as given.
        /// </summary>
        public void GetBusinessResourceByMapId(string mapid, Action<List<NavigationStoreInfo>> callback)
        {
            string url;
            if (switchIP)//使用ip
                url = string.Format("{0}://{1}:{2}/esurfingar/{3}?mapId={4}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/getBusinessResourceByMapId", mapid);
            else//使用域名
                url = string.Format("{0}/esurfingar/{1}?mapId={2}", IP, "api/getBusinessResourceByMapId", mapid);

            Debug.LogFormat("getBusinessResourceByMapId url = {0}", url);
            httpRestful.Get(url, (b, data) =>
            {
                if (b)
                {
                    Debug.LogFormat("getBusinessResourceByMapId data = {0}", data);
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            // message.data must be a JSON array here, because it is parsed as a
                            // List.
                            List<NavigationStoreInfo> storeInfoList = JsonConvert.DeserializeObject<List<NavigationStoreInfo>>(message.data.ToString());
                            if (storeInfoList != null)
                            {
                                callback?.Invoke(storeInfoList);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("getBusinessResourceByMapId code = {0},message = {1}", message.code, message.message);
                            ARNavigation_UIInput.Instance.TipButton("无法获取AR导航店铺信息");
                        }
                    }
                }
                else
                {
                    ARNavigation_UIInput.Instance.TipButton("无法获取AR导航店铺信息");
                }
            });
        }

        /// <summary>
        /// 获取地图识别配置接口
        /// </summary>
        /// <param name="_activityId"></param>
        /// <param name="_mapId"></param>
        /// <param name="callBack"></param>
        public void GetDistinguishConfig(string _activityId, string _mapId, Action<ServerMapConfig> callBack)
        {
            // Saved before the request is sent, so they change even if the request later fails.
            // The barrage methods read activityId from here.
            activityId = _activityId;
            mapId = _mapId;

            GetDistinguishConfigParams getDistinguishConfigParams = new GetDistinguishConfigParams();
            getDistinguishConfigParams.activityId = _activityId;
            string paramsData = JsonConvert.SerializeObject(getDistinguishConfigParams);

            string url;
            if (switchIP)//使用ip
                url = string.Format("{0}://{1}:{2}/esurfingar/{3}?activityId={4}&mapId={5}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/getDistinguishConfig", _activityId, _mapId);
            else//使用域名
                url = string.Format("{0}/esurfingar/{1}?activityId={2}&mapId={3}", IP, "api/getDistinguishConfig", _activityId, _mapId);

            Debug.LogFormat("getDistinguishConfig url = {0}", url);
            httpRestful.Get(url, (b, data) =>
            {
                if (b)
                {
                    Debug.LogFormat("getDistinguishConfig data = {0}", data);
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            // Stored in the property even when callBack is null, so later code can
                            // read the last config received.
                            serverMapConfig = JsonConvert.DeserializeObject<ServerMapConfig>(message.data.ToString());
                            if (callBack != null && serverMapConfig != null)
                            {
                                callBack.Invoke(serverMapConfig);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("GetDistinguishConfig code = {0},message = {1}", message.code, message.message);
                            NoticeErrorCode?.Invoke("无法获取识别配置信息");
                        }
                    }
                }
                else
                {
                    NoticeErrorCode?.Invoke("无法获取识别配置信息");
                }
            });
        }

        /// <summary>
        /// 获取AR资源列表
        /// </summary>
        /// <param name="businessId"></param>
        /// <param name="callBack"></param>
        public void GetResourceModelList(string businessId, Action<ResourceModelList> callBack)
        {
            GetResourceModelListParams getResourceModelListParams = new GetResourceModelListParams();
            getResourceModelListParams.businessId = businessId;
            string paramsData = JsonConvert.SerializeObject(getResourceModelListParams);

            string url;
            if (switchIP)//使用ip
                url = string.Format("{0}://{1}:{2}/esurfingar/{3}?businessId={4}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/getResourceModelList", businessId);
            else//使用域名
                url = string.Format("{0}/esurfingar/{1}?businessId={2}", IP, "api/getResourceModelList", businessId);

            Debug.LogFormat("getResourceModelList url = {0}", url);
            // Logs the raw reply before b is checked, so transport errors are logged as well.
            httpRestful.Get(url, (b, data) =>
            {
                Debug.LogFormat("getResourceModelList data = {0}", data);
                if (b)
                {
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            ResourceModelList resourceModelList = JsonConvert.DeserializeObject<ResourceModelList>(message.data.ToString());
                            if (resourceModelList != null)
                            {
                                callBack?.Invoke(resourceModelList);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("GetResourceModelList code = {0},message = {1}", message.code, message.message);
                            NoticeErrorCode?.Invoke("无法获取模型资源信息");
                        }
                    }
                }
                else
                {
                    NoticeErrorCode?.Invoke("无法获取模型资源信息");
                }
            });
        }

        /// <summary>
        /// 编排上传地图模型数据
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="mapId"></param>
        /// <param name="studioFileName"></param>
        /// <param name="studioFileContent"></param>
        /// <param name="callBack"></param>
        public void UploadStudioModel(string activityId, string mapId, string studioFileName, string studioFileContent, Action<bool> callBack)
        {
            UploadStudioModelParams uploadStudioModelParams = new UploadStudioModelParams();
            uploadStudioModelParams.activityId = activityId;
            uploadStudioModelParams.mapId = mapId;
            uploadStudioModelParams.studioFileName = studioFileName;
            uploadStudioModelParams.studioFileContent = studioFileContent;
            // Unlike the GET endpoints, this one sends its four fields as a JSON body through
            // Post.
            string paramsData = JsonConvert.SerializeObject(uploadStudioModelParams);

            string url;
            if (switchIP)//使用ip
                url = string.Format("{0}://{1}:{2}/esurfingar/{3}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/uploadStudioModel");
            else//使用域名
                url = string.Format("{0}/esurfingar/{1}", IP, "api/uploadStudioModel");

            httpRestful.Post(url, paramsData, (b, data) =>
            {
                if (b)
                {
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            callBack?.Invoke(true);
                        }
                        else
                        {
                            // On a rejected code it logs at normal level, then reports false to
                            // the callback and raises the upload notice.
                            Debug.LogFormat("UploadStudioModel code = {0},message = {1}", message.code, message.message);
                            callBack?.Invoke(false);
                            NoticeErrorCode?.Invoke("无法上传编排模型文件");
                        }
                    }
                }
                else
                {
                    callBack?.Invoke(false);
                    NoticeErrorCode?.Invoke("无法上传编排模型文件");
                }
            });
        }

        /// <summary>
        /// 加载编排数据
        /// </summary>
        /// <param name="mapconfig"></param>
        /// <param name="sceneConfig"></param>
        /// <param name="settingConfig"></param>
        public void LoadSceneLayoutConfig(ServerMapConfig mapconfig, Action<SceneLayoutConfig> sceneConfig, Action<List<Settings>> settingConfig)
        {
            // Needs both a storage path and a file name. Only the path is used for the download,
            // and the file is saved under a fixed local name.
            if (!string.IsNullOrEmpty(mapconfig.studioFileStoragePath) && !string.IsNullOrEmpty(mapconfig.studioFileName))
            {
                // A fixed name under persistentDataPath, so each call overwrites the previous
                // layout file.
                string localStorePath = Path.Combine(Application.persistentDataPath, "lastOpen.json");
                httpRestful.DownloadFile(mapconfig.studioFileStoragePath, localStorePath, (b, path) =>
                {
                    if (b)
                    {
                        var data = FileHelper.ReadFile(path);
                        if (!string.IsNullOrEmpty(data))
                        {
                            SceneLayoutConfig sceneLayoutConfig = JsonConvert.DeserializeObject<SceneLayoutConfig>(data);
                            // Invoked only when the file reads back non-empty. An empty file gives
                            // no callback and no notice.
                            sceneConfig?.Invoke(sceneLayoutConfig);
                        }
                    }
                    else
                    {
                        NoticeErrorCode?.Invoke("无法下载编排模型文件");
                    }
                });
            }
            // Runs right after the layout download starts, not after it ends, so the two callbacks
            // can arrive in either order. Settings still load when the layout is skipped.
            LoadSettingsConfig(mapconfig, settingConfig);
        }

        /// <summary>
        /// 加载编排数据
        /// </summary>
        /// <param name="mapconfig"></param>
        /// <param name="settingConfig"></param>
        public void LoadSettingsConfig(ServerMapConfig mapconfig, Action<List<Settings>> settingConfig)
        {
            // With no settingsUrl nothing happens and settingConfig is never called.
            if (!string.IsNullOrEmpty(mapconfig.settingsUrl))
            {
                // Kept separate from lastOpen.json so the two downloads started together do not
                // write to the same file.
                string localStorePath = Path.Combine(Application.persistentDataPath, "settingLastOpen.json");
                httpRestful.DownloadFile(mapconfig.settingsUrl, localStorePath, (b, path) =>
                {
                    if (b)
                    {
                        var data = FileHelper.ReadFile(path);
                        if (!string.IsNullOrEmpty(data))
                        {
                            List<Settings> settings = JsonConvert.DeserializeObject<List<Settings>>(data);
                            settingConfig?.Invoke(settings);
                        }
                    }
                    else
                    {
                        NoticeErrorCode?.Invoke("无法获取地图配置信息");
                    }
                });
            }
        }

        /// <summary>
        /// 发送弹幕到服务器
        /// </summary>
        /// <param name="content"></param>
        /// <param name="barrageId"></param>
        /// <param name="callBack"></param>
        public void SendBarrageToServer(string content, string barrageId, Action<bool, string> callBack)
        {
            SendBarrage sendBarrage = new SendBarrage();
            // Taken from the last GetDistinguishConfig call, not passed in.
            sendBarrage.activityId = activityId;
            sendBarrage.barrageId = barrageId;
            sendBarrage.content = content;
            string paramsData = JsonConvert.SerializeObject(sendBarrage);

            string url;
            if (switchIP)//使用ip
                url = string.Format("{0}://{1}:{2}/esurfingar/{3}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/uploadBarrageContent");
            else//使用域名
                url = string.Format("{0}/esurfingar/{1}", IP, "api/uploadBarrageContent");

            Debug.LogFormat("uploadBarrageContent url = {0}", url);
            httpRestful.Post(url, paramsData, (b, data) =>
            {
                if (b)
                {
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            // Success reports an empty string. Failure reports the server's
                            // message or the helper's data.
                            callBack?.Invoke(true, "");
                        }
                        else
                        {
                            Debug.LogFormat("uploadBarrageContent code = {0},message = {1}", message.code, message.message);
                            callBack?.Invoke(false, message.message);
                        }
                    }
                }
                else
                {
                    callBack?.Invoke(false, data);
                }
            });
        }

        /// <summary>
        /// Uses the ip and port passed in rather than IP and Port, so it can run before Login. The
        /// port is a string here and is inserted as given.
        /// </summary>
        public void clientVersionFunction(string ip, string port, string versionNumber, Action<bool, string> callBack)
        {
            client forbidClient = new client();
            forbidClient.clientVersion = versionNumber;
            string paramsData = JsonConvert.SerializeObject(forbidClient);

            string url;
            if (switchIP)//使用ip
                url = string.Format("{0}://{1}:{2}/esurfingar/{3}", Enum.GetName(typeof(NetWorkType), netWorkType), ip, port, "version/check");
            else//使用域名
                url = string.Format("{0}/esurfingar/{1}", ip, "version/check");

            Debug.LogFormat("clientVersionFunction url = {0}", url);
            httpRestful.Post(url, paramsData, (b, data) =>
            {
                if (b)
                {
                    Debug.Log("clientVersionFunction:b=true");
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        Debug.Log("clientVersionFunction: message != null");
                        if (CheckCode(message))
                        {
                            client serverClient = JsonConvert.DeserializeObject<client>(message.data.ToString());
                            // Cached in serverClientVersion and passed to the callback. Comparing
                            // it with versionNumber is left to the caller.
                            serverClientVersion = serverClient.clientVersion;
                            callBack?.Invoke(true, serverClientVersion);
                            Debug.Log("clientVersionFunction:" + paramsData);
                        }
                        else
                        {
                            Debug.LogFormat("uploadBarrageContent code = {0},message = {1}", message.code, message.message);
                            callBack?.Invoke(false, message.message);
                            Debug.Log("clientVersionFunction2:" + paramsData);
                        }
                    }
                }
                else
                {
                    callBack?.Invoke(false, data);
                }
            });
        }
        /// <summary>
        /// 从服务器获取弹幕
        /// </summary>
        /// <param name="key"></param>
        /// <param name="callBack"></param>
        public void GetBarragesFromServer(string key, Action<BarragesList> callBack)
        {
            string url;
            // The stored activityId and the key, sent as barrageId, form the query. A null
            // activityId formats as an empty value.
            if (switchIP)//使用ip
                url = string.Format("{0}://{1}:{2}/esurfingar/{3}?activityId={4}&barrageId={5}", Enum.GetName(typeof(NetWorkType), netWorkType), IP, Port, "api/getTextBarragesList", activityId, key);
            else//使用域名
                url = string.Format("{0}/esurfingar/{1}?activityId={2}&barrageId={3}", IP, "api/getTextBarragesList", activityId, key);

            Debug.LogFormat("getTextBarragesList url = {0}", url);
            httpRestful.Get(url, (b, data) =>
            {
                Debug.LogFormat("getTextBarragesList data = {0}", data);
                if (b)
                {
                    var message = JsonConvert.DeserializeObject<Message>(data);
                    if (message != null)
                    {
                        if (CheckCode(message))
                        {
                            BarragesList barragesList = JsonConvert.DeserializeObject<BarragesList>(message.data.ToString());
                            if (barragesList != null)
                            {
                                callBack?.Invoke(barragesList);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("getTextBarragesList code = {0},message = {1}", message.code, message.message);
                            NoticeErrorCode?.Invoke("无法从服务器获取弹幕信息");
                        }
                    }
                }
                else
                {
                    NoticeErrorCode?.Invoke("无法从服务器获取弹幕信息");
                }
            });
        }

        /// <summary>
        /// 检查Code返回是否正确
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool CheckCode(Message message)
        {
            // Success means exactly "0" or "0000". Any other string, including null, counts as
            // failure.
            if (message.code == "0" || message.code == "0000")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Forwards to the helper's Update. Like the request methods, it needs Init to have run
        /// first.
        /// </summary>
        public void Update()
        {
            httpRestful.Update();
        }

        /// <summary>
        /// Pass-through: both the paths and the callback go straight to the helper.
        /// </summary>
        public void DownloadFile(string modelUrl, string localPath, Action<bool, string> callBack)
        {
            httpRestful.DownloadFile(modelUrl, localPath, callBack);
        }

        /// <summary>
        /// Passes the URL to the helper's GetAssetBundleAndSaveLocal and forwards the WWW result it
        /// supplies.
        /// </summary>
        public void DownLoadGameFromServer(string modelUrl, Action<WWW> callBack)
        {
            httpRestful.GetAssetBundleAndSaveLocal(modelUrl, callBack);
        }

        /// <summary>
        /// Pass-through to the helper's texture download. The result arrives only through
        /// actionResult.
        /// </summary>
        public void DownloadTexture(string url, Action<Texture2D> actionResult)
        {
            httpRestful.DownloadTexture(url, actionResult);
        }
    }
}
