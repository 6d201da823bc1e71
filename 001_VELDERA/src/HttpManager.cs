/*
 * Sends requests to one server's HTTP endpoints and turns the replies into simple callbacks for a
 * Unity app. Most public methods build a query dictionary, a multipart form or a JSON body, store
 * the caller's callback in a per-operation field, and pass the request to the HttpHelper singleton
 * with a private *Event handler. Each handler gives that callback a code string: "1001" when no
 * response arrived, the HTTP status code when the request failed, otherwise the code parsed from a
 * RspBaseBean JSON envelope, with the payload usually attached only when that code is "0". Each
 * operation keeps one callback field, so calling it again before a reply arrives replaces the
 * callback the earlier reply will reach. The three downLoadModel methods bypass the helpers: they
 * stream a BestHTTP response straight into a file and report progress as a percentage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using BestHTTP;
using common;
using Newtonsoft.Json;
using VELDERA;
using TORTAVIANetWork;
using UnityEngine;

/// <summary>
/// A MonoBehaviour reached through its MonoSingleton base. Its only state is the base address and
/// one callback field per operation, which the request methods write and the matching *Event
/// handlers read.
/// </summary>
public class HttpManager : MonoSingleton<HttpManager>
{
    /// <summary>
    /// Prefix for every URLPath constant used below. It is a public field, so a value set on the
    /// component in the Unity inspector replaces this initializer. The download methods and
    /// DownloadFile_json ignore it, because they take full URLs.
    /// </summary>
    public string BASE_URL = "https://203.0.113.10:21854";
    /// <summary>
    /// Prefix added to most log lines so this class's output can be filtered.
    /// </summary>
    private static string TAG = "HttpManager:";
    /// <summary>
    /// Code passed to a callback when BestHTTP finishes with a null response. This lets callers
    /// tell a transport failure apart from an HTTP status such as "404" or a code sent by the
    /// server.
    /// </summary>
    private static readonly string REQUEST_ERROR = "1001";

    /// <summary>
    /// Each field holds the callback from the most recent call of one operation. The matching
    /// *Event handler reads it when the reply arrives. A field stays null until its operation is
    /// first started, and the handler only runs after that.
    /// </summary>
    private DelegateRegister delegateRegister;
    private DelegateAddNewArea delegateAddNewArea;
    private DelegateEditArea delegateEditArea;
    private DelegateRemoveArea delegateRemoveArea;
    private DelegatePublishMyArea delegatePublishMyArea;
    private DelegateFindAllArea delegateFindAllArea;
    private DelegateAddNewExpPointOfArea delegateAddNewExpPointOfArea;
    private DelegateEditExpPointOfArea delegateEditExpPointOfArea;
    private DelegateRemoveExpPointOfArea delegateRemoveExpPointOfArea;
    private DelegatePublishExpPointOfArea delegatePublishExpPointOfArea;
    private DelegateFindAllExpPointOfArea delegateFindAllExpPointOfArea;
    private DelegateGetAllModel delegateGetAllModel;
    private DelegateGetIdentifyConfig delegateGetIdentifyConfig;
    private DelegateUploadStudioContent delegateUploadStudioContent;
    private DelegateStartBuildMap delegateStartBuildMap;
    private DelegateExperiencePointPhotoCount delegateExperiencePointPhotoCount;
    private DelegateUploadPhoto delegateUploadPhoto;
    private DelegateGetInfo delegateGetInfo;
    private DelegateGetPublicKey delegateGetPublicKey;
    private DelegateLogin delegateLogin;
    private DelegateGetBizAndActList delegateGetBizAndActList;
    private DelegateGetDistinguishConfig delegateGetDistinguishConfig;
    private DelegateDownloadFile delegateDownloadFile;
    private DelegateGetResourceModelList delegateGetResourceModelList;
    private DelegateDownLoadFile delegateDownLoadFile;
    /// <summary>
    /// Progress callback type shared by the model downloads. Values run from 0 to 100, not 0 to 1.
    /// </summary>
    private OnDownloadProgressDelegate delegateDownLoadFile_progress;
    private DelegateUploadStudioModel delegateUploadStudioModel;


    /// <summary>
    /// Register reuses RspLoginBean as its payload type, the same as DelegateLogin.
    /// </summary>
    public delegate void DelegateRegister(string code, RspLoginBean rspLoginBean);

    public delegate void DelegateGetBizAndActList(string code, ReqGetBusinessList rspGetBusinessList);

    /// <summary>
    /// Delivers the config only when the server code is "0"; otherwise the second argument is null.
    /// </summary>
    public delegate void DelegateGetDistinguishConfig(string code, RspServerMapConfig rspServerMapConfig);

    /// <summary>
    /// Gets only a code: "1001" when no response arrived, otherwise the HTTP status code as text.
    /// This holds whether the download succeeded or failed.
    /// </summary>
    public delegate void DelegateDownloadFile(string code);

    public delegate void DelegateGetResourceModelList(string code, ResourceModelList rspResourceModelList);

    public delegate void DelegateDownLoadFile(string code);

    /// <summary>
    /// The float is a percentage, for example 25 when a quarter of the bytes have arrived.
    /// </summary>
    public delegate void OnDownloadProgressDelegate(float progress);

    /// <summary>
    /// Completion callback for downLoadModelFile. modelId is the value given to that call, carried
    /// in the closure so the caller can tell several downloads apart.
    /// </summary>
    public delegate void OnDownloadModelDelegate(HTTPRequest originalRequest, HTTPResponse response, int modelId);
    
    /// <summary>
    /// Completion callback for downLoadModelFile_config. It hands back the RspModelBean given when
    /// the download started.
    /// </summary>
    public delegate void OnDownloadModelConfigDelegate(HTTPRequest originalRequest, HTTPResponse response, RspModelBean config);
    
    /// <summary>
    /// Completion callback for downLoadModelFileToLocal. It hands back the GameObject given when
    /// the download started, for example the UI button that started it.
    /// </summary>
    public delegate void OnDownloadModelToLocalDelegate(HTTPRequest originalRequest, HTTPResponse response, GameObject button);


    /// <summary>
    /// Same percentage as OnDownloadProgressDelegate, plus the GameObject tied to the download.
    /// </summary>
    public delegate void OnDownloadToLocalProgressDelegate(float progress,GameObject button);

    /// <summary>
    /// Gets only a code: the server's envelope code, the HTTP status, or "1001".
    /// </summary>
    public delegate void DelegateUploadStudioModel(string code);

    //获取公钥
    public void getPublicKey(DelegateGetPublicKey delegateGetPublicKey)
    {
        // A GET with no parameters; the reply goes to getPublicKeyEvent. login and register each
        // need a public key string to encrypt the password, so a key must be in hand before either
        // is called.
        Debug.Log("start getPublicKey");
        this.delegateGetPublicKey = delegateGetPublicKey;
        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_PUBLIC_KEY, getPublicKeyEvent);
    }

    /// <summary>
    /// The RspPublicKey argument is non-null only when the server code is "0".
    /// </summary>
    public delegate void DelegateGetPublicKey(string code, RspPublicKey rspPublicKey);

    private void getPublicKeyEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        // Same pattern as every JSON handler below. First a null check, then the HTTP status, then
        // the envelope code decide what the stored callback receives.
        Debug.Log(TAG + "getPublicKeyEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "getPublicKeyEvent request error ,try again or check network");
            delegateGetPublicKey(REQUEST_ERROR, null);
            return;
        }

        // A failed status skips parsing entirely. The numeric status becomes the code, so 404
        // arrives as "404" with null data.
        if (response.IsSuccess)
        {
            Debug.Log(TAG + "public key rsp = " + response.DataAsText);
            // The body is read as a RspBaseBean envelope. A body that is not valid JSON makes
            // DeserializeObject throw here, so the callback is never invoked in that case.
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspPublicKey>>(response.DataAsText);
            // The payload is forwarded only for code "0". Any other server code reaches the caller
            // with null data, so callers must check the code before using the second argument.
            delegateGetPublicKey(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "public key fail statusCode =" + response.StatusCode);
            delegateGetPublicKey(response.StatusCode.ToString(), null);
        }
    }

    //登录
    public void login(string userName, string pwd, string publickey, DelegateLogin delegateLogin)
    {
        // The password is never sent as entered: it is RSA-encrypted with the given public key.
        // Both values go to HttpHelper.doGet as parameters of a GET request.
        Debug.Log("start register");
        this.delegateLogin = delegateLogin;
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("userName", userName);
        // A literal '+' in URL query data is decoded as a space. Each '+' in the encrypted text is
        // therefore escaped as %2B first, so the server receives the ciphertext unchanged. No
        // other character is escaped here.
        paramDic.Add("password", UnityUtil.RSAEncrypt(publickey, pwd).Replace("+","%2B"));

        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_LOGIN, paramDic, loginEvent);
    }

    public delegate void DelegateLogin(string code, RspLoginBean rspLoginBean);

    private void loginEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "loginEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "loginEvent request error ,try again or check network");
            delegateLogin(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "loginEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspLoginBean>>(response.DataAsText);
            // Login succeeds on "0", the same rule most handlers here use.
            delegateLogin(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "loginEvent fail statusCode =" + response.StatusCode);
            delegateLogin(response.StatusCode.ToString(), null);
        }
    }

    //注册
    public void register(string userName, string pwd, string publickey, DelegateRegister delegateRegister)
    {
        // Builds the same two parameters as login, including the encrypted and escaped password,
        // but sends them to the register path.
        Debug.Log("start register");
        this.delegateRegister = delegateRegister;
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("userName", userName);
        paramDic.Add("password", UnityUtil.RSAEncrypt(publickey, pwd).Replace("+","%2B"));

        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_REGISTER, paramDic, registerEvent);
    }

    private void registerEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "registerEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "registerEvent request error ,try again or check network");
            delegateRegister(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "registerEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspLoginBean>>(response.DataAsText);
            // Register treats "0000" as success, unlike login's "0". A reply with code "0"
            // therefore reaches the caller with null data.
            delegateRegister(baseBean.code, "0000".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "registerEvent fail statusCode =" + response.StatusCode);
            delegateRegister(response.StatusCode.ToString(), null);
        }
    }

    //根据手机位置信息获取 商家和商家名下的活动列表
    public void GetBizAndActList(float longitude, float latitude, DelegateGetBizAndActList delegateGetBizAndActList)
    {
        Debug.Log("start register");
        // Coordinates arrive as floats here, while findAllArea and the area methods take them as
        // strings.
        this.delegateGetBizAndActList = delegateGetBizAndActList;
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        // Formatted with the invariant culture, so the query always has a decimal point whatever
        // the device locale.
        paramDic.Add("longitude", longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
        paramDic.Add("latitude", latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));

        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_GetBizAndActList, paramDic, GetBizAndActListEvent);
    }

    private void GetBizAndActListEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "GetBizAndActListEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "GetBizAndActListEvent request error ,try again or check network");
            delegateGetBizAndActList(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "GetBizAndActListEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<ReqGetBusinessList>>(response.DataAsText);
            // The payload type is ReqGetBusinessList, and it is passed on only for code "0".
            delegateGetBizAndActList(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "GetBizAndActListEvent fail statusCode =" + response.StatusCode);
            delegateGetBizAndActList(response.StatusCode.ToString(), null);
        }
    }

    //获取活动算法地址 定位
    public void GetDistinguishConfig(string activityId, string mapId,
        DelegateGetDistinguishConfig delegateGetDistinguishConfig)
    {
        Debug.Log("开始获取活动算法地址 定位:GetDistinguishConfig");
        // Both ids are sent as plain query parameters with no emptiness check, so empty strings
        // are sent as they are.
        this.delegateGetDistinguishConfig = delegateGetDistinguishConfig;
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("activityId", activityId);
        paramDic.Add("mapId", mapId);

        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_GetDistinguishConfig, paramDic, GetDistinguishConfigEvent);
    }

    private void GetDistinguishConfigEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "GetDistinguishConfigEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "GetDistinguishConfigEvent request error ,try again or check network");
            delegateGetDistinguishConfig(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "GetDistinguishConfigEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspServerMapConfig>>(response.DataAsText);
            // The config comes through only on code "0"; any other code gives null.
            delegateGetDistinguishConfig(baseBean.code,
                "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "GetDistinguishConfigEvent fail statusCode =" + response.StatusCode);
            delegateGetDistinguishConfig(response.StatusCode.ToString(), null);
        }
    }

    //下载编排文件 json文件
    public void DownloadFile_json(string studioFileStoragePath, string cachePath,
        DelegateDownloadFile delegateDownloadFile)
    {
        Debug.Log("开始下载编排文件json文件");
        // The download goes to studioFileStoragePath as a complete URL, without BASE_URL.
        // HttpHelper.downLoadFile saves it to cachePath, and the callback later learns only the
        // status.
        this.delegateDownloadFile = delegateDownloadFile;
        HttpHelper.Instance.downLoadFile(studioFileStoragePath, cachePath, DownloadFile_jsonEvent);
    }

    private void DownloadFile_jsonEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "DownloadFileEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "DownloadFileEvent request error ,try again or check network");
            delegateDownloadFile(REQUEST_ERROR);
            return;
        }

        // Both branches report the HTTP status as text, for example "200" or "404". Callers must
        // compare the code to know whether the file arrived.
        if (response.IsSuccess)
        {
            // Logs the downloaded body as text before reporting the status.
            Debug.Log(TAG + "模型文件下载完成: " + response.DataAsText);
            delegateDownloadFile(response.StatusCode.ToString());
        }
        else
        {
            Debug.Log(TAG + "下载编排文件json文件失败" + response.StatusCode);
            delegateDownloadFile(response.StatusCode.ToString());
        }
    }

    //根据活动ID获取模型列表 定位: 
    public void GetResourceModelList(string businessId, DelegateGetResourceModelList delegateGetResourceModelList)
    {
        Debug.Log("开始 根据活动ID获取模型列表 定位:etResourceModelList");
        // businessId is the only query parameter and is not checked before sending.
        this.delegateGetResourceModelList = delegateGetResourceModelList;
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("businessId", businessId);

        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_GetResourceModelList, paramDic, GetResourceModelListEvent);
    }

    private void GetResourceModelListEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "getResourceModelList enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "getResourceModelList request error ,try again or check network");
            delegateGetResourceModelList(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "getResourceModelList rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<ResourceModelList>>(response.DataAsText);
            // The model list is forwarded only on code "0".
            delegateGetResourceModelList(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "getResourceModelList fail statusCode =" + response.StatusCode);
            delegateGetResourceModelList(response.StatusCode.ToString(), null);
        }
    }

    //编辑器端请求上传的编排数据
    public void UploadStudioModel(string paramsData, DelegateUploadStudioModel delegateUploadStudioModel)
    {
        Debug.Log("开始 根据活动ID获取模型列表 定位:etResourceModelList");
        // paramsData is sent as the JSON body exactly as given. Nothing is serialized here, so the
        // caller must pass ready-made JSON text.
        this.delegateUploadStudioModel = delegateUploadStudioModel;
        HttpHelper.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_UploadStudioModel, paramsData,
            UploadStudioModelEvent);
    }

    private void UploadStudioModelEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "UploadStudioModel enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "UploadStudioModel request error ,try again or check network");
            delegateUploadStudioModel(REQUEST_ERROR);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "UploadStudioModel rsp = " + response.DataAsText);
            // The envelope's data is parsed as a string and dropped; only the code reaches the
            // callback.
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<string>>(response.DataAsText);
            delegateUploadStudioModel(baseBean.code);
        }
        else
        {
            Debug.Log(TAG + "getResourceModelList fail statusCode =" + response.StatusCode);
            delegateUploadStudioModel(response.StatusCode.ToString());
        }
    }


    //1、添加新区域
    public void addNewArea(string name, string description, string address, string longitude, string latitude,
        string filePath, DelegateAddNewArea delegateAddNewArea)
    {
        // The checks run before the callback is stored. An empty name, description, address or
        // filePath, or a file that does not exist, logs a warning and returns without calling
        // delegateAddNewArea, so the caller hears nothing. longitude and latitude are not checked
        // and may be empty.
        Debug.Log(TAG + "start addNewArea");
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(description) || string.IsNullOrEmpty(address)
                                       || string.IsNullOrEmpty(filePath))
        {
            Debug.LogWarning(TAG + "addNewArea param have empty , please check");
            return;
        }

        if (!File.Exists(filePath))
        {
            Debug.LogWarning(TAG + "addNewArea file doesnt exist , please check");
            return;
        }

        this.delegateAddNewArea = delegateAddNewArea;
        Dictionary<string, string> fileDic = new Dictionary<string, string>();
        // "logoFile" is the form field name for the uploaded file. The text fields travel
        // separately in paramDic as other parts of the same multipart POST.
        fileDic.Add("logoFile", filePath);

        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("name", name);
        paramDic.Add("description", description);
        paramDic.Add("address", address);
        paramDic.Add("longitude", longitude);
        paramDic.Add("latitude", latitude);

        // HttpHelper builds the multipart request from both dictionaries, and addNewAreaEvent
        // receives the result.
        HttpHelper.Instance.doPostWithMultiPart(BASE_URL + URLPath.PATH_ADD_AREA, fileDic, addNewAreaEvent, paramDic);
    }

    public delegate void DelegateAddNewArea(string code, RspEditAreaBean rspAreaBean);

    private void addNewAreaEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "addNewAreaEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "addNewAreaEvent request error ,try again or check network");
            delegateAddNewArea(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "addNewAreaEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspEditAreaBean>>(response.DataAsText);
            // A successful add returns a RspEditAreaBean, and only on code "0".
            delegateAddNewArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "addNewAreaEvent fail statusCode =" + response.StatusCode);
            delegateAddNewArea(response.StatusCode.ToString(), null);
        }
    }

    //2、编辑区域
    public void editArea(string name, string description, string address, string longitude, string latitude,
        string filePath, string id, DelegateEditArea delegateEditArea)
    {
        // Same checks as addNewArea, plus a required id. A failed check returns before
        // delegateEditArea is replaced, so an earlier callback stays in place.
        Debug.Log(TAG + "start editNewArea");
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(description) || string.IsNullOrEmpty(address)
                                       || string.IsNullOrEmpty(filePath) || (string.IsNullOrEmpty(id)))
        {
            Debug.LogWarning(TAG + "editNewArea param have empty , please check");
            return;
        }

        if (!File.Exists(filePath))
        {
            Debug.LogWarning(TAG + "editNewArea file doesnt exist , please check");
            return;
        }

        this.delegateEditArea = delegateEditArea;
        Dictionary<string, string> fileDic = new Dictionary<string, string>();
        fileDic.Add("logoFile", filePath);

        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("name", name);
        paramDic.Add("description", description);
        paramDic.Add("address", address);
        paramDic.Add("longitude", longitude);
        paramDic.Add("latitude", latitude);
        // The id tells the server which existing area this form updates. Otherwise the fields
        // match addNewArea.
        paramDic.Add("id", id);

        HttpHelper.Instance.doPostWithMultiPart(BASE_URL + URLPath.PATH_EDIT_AREA, fileDic, editAreaEvent, paramDic);
    }

    public delegate void DelegateEditArea(string code, RspEditAreaBean rspAreaBean);

    private void editAreaEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "editNewAreaEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "editNewAreaEvent request error ,try again or check network");
            delegateEditArea(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "editNewAreaEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspEditAreaBean>>(response.DataAsText);
            // The edited area comes back as RspEditAreaBean on code "0".
            delegateEditArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "editNewAreaEvent fail statusCode =" + response.StatusCode);
            delegateEditArea(response.StatusCode.ToString(), null);
        }
    }

    //3、删除区域
    public void removeArea(string areaId, DelegateRemoveArea delegateRemoveArea)
    {
        Debug.Log(TAG + "start editNewArea");
        // No check on areaId: an empty or null id is still serialized and sent.
        this.delegateRemoveArea = delegateRemoveArea;
        ReqAreaBean reqAreaBean = new ReqAreaBean();
        reqAreaBean.id = areaId;
        // The body is ReqAreaBean serialized by Json.NET; this method sets only its id.
        string req = JsonConvert.SerializeObject(reqAreaBean);
        HttpHelper.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_REMOVE_AREA, req, removeAreaEvent);
    }

    public delegate void DelegateRemoveArea(string code, RspEditAreaBean rspAreaBean);

    private void removeAreaEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "removeAreaEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "removeAreaEvent request error ,try again or check network");
            delegateRemoveArea(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "removeAreaEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspEditAreaBean>>(response.DataAsText);
            // Removal reuses RspEditAreaBean as its reply type, forwarded on code "0".
            delegateRemoveArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "removeAreaEvent fail statusCode =" + response.StatusCode);
            delegateRemoveArea(response.StatusCode.ToString(), null);
        }
    }

    //4、 发布我的区域
    public void publishArea(string areaId, DelegatePublishMyArea delegatePublishMyArea)
    {
        Debug.Log(TAG + "start publishArea");
        // Same request shape as removeArea, just a ReqAreaBean carrying the id, posted to the
        // publish path instead.
        this.delegatePublishMyArea = delegatePublishMyArea;
        ReqAreaBean reqAreaBean = new ReqAreaBean();
        reqAreaBean.id = areaId;
        string req = JsonConvert.SerializeObject(reqAreaBean);
        HttpHelper.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_PUBLISH_MY_AREA, req, publishAreaEvent);
    }

    public delegate void DelegatePublishMyArea(string code, RspEditAreaBean rspAreaBean);

    private void publishAreaEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "publishAreaEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "publishAreaEvent request error ,try again or check network");
            delegatePublishMyArea(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "publishAreaEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspEditAreaBean>>(response.DataAsText);
            delegatePublishMyArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "publishAreaEvent fail statusCode =" + response.StatusCode);
            delegatePublishMyArea(response.StatusCode.ToString(), null);
        }
    }


    //5、 查找全部区域
    public void findAllArea(string longitude, string latitude, DelegateFindAllArea delegateFindAllArea)
    {
        Debug.Log(TAG + "start findAllArea");
        // The lookup is a POST with a JSON body, not a GET. The string coordinates are copied into
        // ReqLocationBean without parsing, so their format is left to the caller.
        this.delegateFindAllArea = delegateFindAllArea;
        ReqLocationBean reqAreaBean = new ReqLocationBean();
        reqAreaBean.longitude = longitude;
        reqAreaBean.latitude = latitude;
        string req = JsonConvert.SerializeObject(reqAreaBean);
        HttpHelper.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_FIND_ALL_AREAS, req, findAllAreaEvent);
    }

    public delegate void DelegateFindAllArea(string code, RspAllAreaBean rspAllAreaBean);

    private void findAllAreaEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "findAllAreaEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "findAllAreaEvent request error ,try again or check network");
            delegateFindAllArea(REQUEST_ERROR, null);
            return;
        }


        if (response.IsSuccess)
        {
            Debug.Log(TAG + "findAllAreaEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspAllAreaBean>>(response.DataAsText);
            // The full list comes as one RspAllAreaBean, or null when the code is not "0".
            delegateFindAllArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "findAllAreaEvent fail statusCode =" + response.StatusCode);
            delegateFindAllArea(response.StatusCode.ToString(), null);
        }
    }

    //6、添加体验点
    public void addNewExpPointOfArea(string areaId, string name, string description,
        string longitude, string latitude, string filePath, DelegateAddNewExpPointOfArea delegateAddNewExpPointOfArea)
    {
        Debug.Log(TAG + "start addNewExpPointOfArea");
        // areaId, name, description and filePath must be non-empty and the file must exist.
        // Otherwise the method warns and returns, and the callback is neither stored nor called.
        if (string.IsNullOrEmpty(areaId) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(description)
                                         || string.IsNullOrEmpty(filePath))
        {
            Debug.LogWarning(TAG + "addNewExpPointOfArea param have empty , please check");
            return;
        }

        if (!File.Exists(filePath))
        {
            Debug.LogWarning(TAG + "addNewExpPointOfArea file doesnt exist , please check");
            return;
        }

        this.delegateAddNewExpPointOfArea = delegateAddNewExpPointOfArea;
        Dictionary<string, string> fileDic = new Dictionary<string, string>();
        fileDic.Add("logoFile", filePath);

        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("name", name);
        // areaId links the new point to its area; it is a plain form field here, not parsed as a
        // number.
        paramDic.Add("areaId", areaId);
        paramDic.Add("description", description);
        paramDic.Add("longitude", longitude);
        paramDic.Add("latitude", latitude);

        HttpHelper.Instance.doPostWithMultiPart(BASE_URL + URLPath.PATH_ADD_EXPERIENCE_POINT, fileDic,
            addNewExpPointOfAreaEvent, paramDic);
    }

    public delegate void DelegateAddNewExpPointOfArea(string code, RspEditExpPointOfAreaBean rspExpPointOfAreaBean);

    private void addNewExpPointOfAreaEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "addNewExpPointOfAreaEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "findAlladdNewExpPointOfAreaEventAreaEvent request error ,try again or check network");
            delegateAddNewExpPointOfArea(REQUEST_ERROR, null);
            return;
        }


        if (response.IsSuccess)
        {
            Debug.Log(TAG + "addNewExpPointOfAreaEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspEditExpPointOfAreaBean>>(response.DataAsText);
            delegateAddNewExpPointOfArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "addNewExpPointOfAreaEvent fail statusCode =" + response.StatusCode);
            delegateAddNewExpPointOfArea(response.StatusCode.ToString(), null);
        }
    }

    //7、编辑体验点
    public void editExpPointOfArea(string areaId, string pointId, string name, string description,
        string longitude, string latitude, string filePath, DelegateEditExpPointOfArea delegateEditExpPointOfArea)
    {
        Debug.Log(TAG + "start editExpPointOfArea");
        // pointId is required in addition to the addNewExpPointOfArea checks.
        if (string.IsNullOrEmpty(areaId) || string.IsNullOrEmpty(pointId) || string.IsNullOrEmpty(name)
                                         || string.IsNullOrEmpty(description) || string.IsNullOrEmpty(filePath))
        {
            Debug.LogWarning(TAG + "editExpPointOfArea param have empty , please check");
            return;
        }

        if (!File.Exists(filePath))
        {
            Debug.LogWarning(TAG + "editExpPointOfArea file doesnt exist , please check");
            return;
        }

        this.delegateEditExpPointOfArea = delegateEditExpPointOfArea;
        Dictionary<string, string> fileDic = new Dictionary<string, string>();
        fileDic.Add("logoFile", filePath);

        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("name", name);
        paramDic.Add("areaId", areaId);
        // The point's id is sent under the form key "id", beside "areaId", matching how editArea
        // names its id.
        paramDic.Add("id", pointId);
        paramDic.Add("description", description);
        paramDic.Add("longitude", longitude);
        paramDic.Add("latitude", latitude);

        HttpHelper.Instance.doPostWithMultiPart(BASE_URL + URLPath.PATH_EDIT_EXPERIENCE_POINT, fileDic,
            editExpPointOfAreaEvent, paramDic);
    }

    public delegate void DelegateEditExpPointOfArea(string code, RspEditExpPointOfAreaBean rspExpPointOfAreaBean);

    private void editExpPointOfAreaEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "editExpPointOfAreaEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "editExpPointOfAreaEvent request error ,try again or check network");
            delegateEditExpPointOfArea(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "editExpPointOfAreaEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspEditExpPointOfAreaBean>>(response.DataAsText);
            delegateEditExpPointOfArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "editExpPointOfAreaEvent fail statusCode =" + response.StatusCode);
            delegateEditExpPointOfArea(response.StatusCode.ToString(), null);
        }
    }

    //8、删除体验点
    public void removeExpPoint(string pointId, DelegateRemoveExpPointOfArea delegateRemoveExpPointOfArea)
    {
        Debug.Log(TAG + "start removeExpPoint");
        // No check on pointId; the request is sent even when it is empty.
        this.delegateRemoveExpPointOfArea = delegateRemoveExpPointOfArea;
        ReqExpPointOfAreaBean areaBean = new ReqExpPointOfAreaBean();
        areaBean.id = pointId;
        // ReqExpPointOfAreaBean is serialized with only its id set by this method.
        string req = JsonConvert.SerializeObject(areaBean);
        HttpHelper.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_REMOVE_EXPERIENCE_POINT, req,
            removeExpPointEvent);
    }

    public delegate void DelegateRemoveExpPointOfArea(string code, RspEditExpPointOfAreaBean rspExpPointOfAreaBean);

    private void removeExpPointEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "removeExpPointEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "removeExpPointEvent request error ,try again or check network");
            delegateRemoveExpPointOfArea(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "removeExpPointEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspEditExpPointOfAreaBean>>(response.DataAsText);
            delegateRemoveExpPointOfArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "removeExpPointEvent fail statusCode =" + response.StatusCode);
            delegateRemoveExpPointOfArea(response.StatusCode.ToString(), null);
        }
    }

    //9、发布体验点
    public void publishExpPoint(string pointId, DelegatePublishExpPointOfArea delegatePublishExpPointOfArea)
    {
        Debug.Log(TAG + "start publishExpPoint");
        // Same body as removeExpPoint: a ReqExpPointOfAreaBean with the point id, posted to the
        // publish path.
        this.delegatePublishExpPointOfArea = delegatePublishExpPointOfArea;
        ReqExpPointOfAreaBean areaBean = new ReqExpPointOfAreaBean();
        areaBean.id = pointId;
        string req = JsonConvert.SerializeObject(areaBean);
        HttpHelper.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_PUBLISH_EXPERIENCE_POINT, req,
            publishExpPointEvent);
    }

    public delegate void DelegatePublishExpPointOfArea(string code, RspEditExpPointOfAreaBean rspExpPointOfAreaBean);

    private void publishExpPointEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "publishExpPointEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "publishExpPointEvent request error ,try again or check network");
            delegatePublishExpPointOfArea(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "publishExpPointEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspEditExpPointOfAreaBean>>(response.DataAsText);
            delegatePublishExpPointOfArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "publishExpPointEvent fail statusCode =" + response.StatusCode);
            delegatePublishExpPointOfArea(response.StatusCode.ToString(), null);
        }
    }

    //10、获取某个区域下的全部体验点
    public void findAllExpPointOfArea(string longitude, string latitude, string areaId,
        DelegateFindAllExpPointOfArea delegateFindAllExpPointOfArea)
    {
        Debug.Log(TAG + "start findAllExpPointOfArea");
        // The callback field is replaced before areaId is parsed below. A parse failure therefore
        // still leaves the new callback stored, even though no request goes out.
        this.delegateFindAllExpPointOfArea = delegateFindAllExpPointOfArea;
        ReqPointLocationBean reqAreaBean = new ReqPointLocationBean();
        reqAreaBean.longitude = longitude;
        reqAreaBean.latitude = latitude;
        // long.Parse turns "42" into the number 42 in the JSON. An empty or non-numeric areaId
        // throws FormatException, and a null one ArgumentNullException, from this call.
        reqAreaBean.areaId = long.Parse(areaId);
        string req = JsonConvert.SerializeObject(reqAreaBean);
        HttpHelper.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_FIND_EXPERIENCE_POINT, req,
            findAllExpPointOfAreaEvent);
    }

    public delegate void DelegateFindAllExpPointOfArea(string code, RspAllExpPointOfAreaBean rspAllExpPointOfAreaBean);

    private void findAllExpPointOfAreaEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "findAllExpPointOfAreaEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "findAllExpPointOfAreaEvent request error ,try again or check network");
            delegateFindAllExpPointOfArea(REQUEST_ERROR, null);
            return;
        }


        if (response.IsSuccess)
        {
            Debug.Log(TAG + "findAllExpPointOfAreaEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspAllExpPointOfAreaBean>>(response.DataAsText);
            delegateFindAllExpPointOfArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "findAllExpPointOfAreaEvent fail statusCode =" + response.StatusCode);
            delegateFindAllExpPointOfArea(response.StatusCode.ToString(), null);
        }
    }

    //11、获取用户个人模型列表
    public void getAllModel(DelegateGetAllModel delegateGetAllModel)
    {
        Debug.Log(TAG + "start getAllModel");
        // A GET with no parameters: the server decides which user's models to return.
        this.delegateGetAllModel = delegateGetAllModel;

        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_GET_ALL_MODEL, getAllModelEvent);
    }

    public delegate void DelegateGetAllModel(string code, RspAllModelsBean rspAllModelsBean);

    private void getAllModelEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "getAllModelEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "getAllModelEvent request error ,try again or check network");
            delegateGetAllModel(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "getAllModelEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspAllModelsBean>>(response.DataAsText);
            // The model list is forwarded on code "0"; otherwise null.
            delegateGetAllModel(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "getAllModelEvent fail statusCode =" + response.StatusCode);
            delegateGetAllModel(response.StatusCode.ToString(), null);
        }
    }

    //12、编辑器端请求上传的编排数据
    public void upLoadStudioContent(string fileStr,string experiencePointId, DelegateUploadStudioContent delegateUploadStudioContent)
    {
        Debug.Log(TAG + "start upLoadStudioContent");
        // The callback field is replaced before experiencePointId is parsed. A non-numeric id
        // throws from long.Parse and nothing is sent.
        this.delegateUploadStudioContent = delegateUploadStudioContent; 
        ReqUploadStudio reqUploadStudio = new ReqUploadStudio();
        reqUploadStudio.experiencePointId = long.Parse(experiencePointId);
        // The text is turned into bytes with Encoding.Default and then Base64-encoded for the JSON
        // field. For example, "ab" becomes bytes 0x61 0x62 and then "YWI=".
        byte[] contentBytes = Encoding.Default.GetBytes(fileStr);
        reqUploadStudio.fileStr = Convert.ToBase64String(contentBytes);
        string req = JsonConvert.SerializeObject(reqUploadStudio);
        HttpHelper.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_UPLOAD_STUDIO_CONTENT, req,upLoadStudioContentEvent);
    }

    private void upLoadStudioContentEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "upLoadStudioContentEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "upLoadStudioContentEvent request error ,try again or check network");
            delegateUploadStudioContent(REQUEST_ERROR,null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "upLoadStudioContentEvent rsp = " + response.DataAsText);
         
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<string>>(response.DataAsText);
            // Only the code is forwarded; the msg argument is always null from this handler.
            delegateUploadStudioContent(baseBean.code,null);
        }
        else
        {
            Debug.Log(TAG + "upLoadStudioContentEvent fail statusCode =" + response.StatusCode);
            delegateUploadStudioContent(response.StatusCode.ToString(),null);
        }
    }

    /// <summary>
    /// The msg parameter is never filled by upLoadStudioContentEvent.
    /// </summary>
    public delegate void DelegateUploadStudioContent(string code, string msg);


    //13、分段识别状态
    public void getIdentifyConfig(string experiencePointId, DelegateGetIdentifyConfig delegateGetIdentifyConfig)
    {
        Debug.Log(TAG + "start getIdentifyConfig");
      
        // experiencePointId stays a string here and goes out as a query parameter, unlike
        // startBuildMap, which parses it to a long.
        this.delegateGetIdentifyConfig = delegateGetIdentifyConfig;
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("experiencePointId", experiencePointId);
        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_IDENTIFY_CONFIG, paramDic,getIdentifyConfigEvent);
    }

    private void getIdentifyConfigEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "getIdentifyConfigEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "getIdentifyConfigEvent request error ,try again or check network");
            delegateGetIdentifyConfig(REQUEST_ERROR,null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "getIdentifyConfigEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspIdentifyBean>>(response.DataAsText);
            // The RspIdentifyBean is forwarded only on code "0".
            delegateGetIdentifyConfig(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "getIdentifyConfigEvent fail statusCode =" + response.StatusCode);
            delegateGetIdentifyConfig(response.StatusCode.ToString(),null);
        }
    }

    public delegate void DelegateGetIdentifyConfig(string code, RspIdentifyBean rspIdentifyBean);


    //14、开始建图
    public void startBuildMap(string experiencePointId, DelegateStartBuildMap delegateStartBuildMap)
    {
        Debug.Log(TAG + "start startBuildMap");
        // Stores the callback, then parses the id. A non-numeric experiencePointId throws before
        // any request is made.
        this.delegateStartBuildMap = delegateStartBuildMap;
        ReqStartBuildMapBean reqStartBuildMapBean = new ReqStartBuildMapBean();
        // The parsed point id is written into the field named experienceId.
        reqStartBuildMapBean.experienceId = long.Parse(experiencePointId);
        string req = JsonConvert.SerializeObject(reqStartBuildMapBean);
        HttpHelper.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_START_BUILD_MAP, req,startBuildMapEvent);
    }

    private void startBuildMapEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "startBuildMapEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "startBuildMapEvent request error ,try again or check network");
            delegateStartBuildMap(REQUEST_ERROR,null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "startBuildMapEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<string>>(response.DataAsText);
            // Like upLoadStudioContent, only the server code is passed; msg is always null.
            delegateStartBuildMap(baseBean.code, null);
        }
        else
        {
            Debug.Log(TAG + "startBuildMapEvent fail statusCode =" + response.StatusCode);
            delegateStartBuildMap(response.StatusCode.ToString(), null);
        }
    }

    public delegate void DelegateStartBuildMap(string code, string msg);

    //15、根据体验点获取该体验点下的图片总数
    public void getExperiencePointPhotoCount(string experiencePointId,
        DelegateExperiencePointPhotoCount delegateExperiencePointPhotoCount)
    {
        Debug.Log(TAG + "start getIdentifyConfig");

        // The point id is sent as a query parameter without parsing or checking.
        this.delegateExperiencePointPhotoCount = delegateExperiencePointPhotoCount;
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("experiencePointId", experiencePointId);
        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_GET_EXPERIENCE_POINT_PHOTO_COUNT, paramDic,
            getExperiencePointPhotoCountEvent);
    }

    private void getExperiencePointPhotoCountEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "getExperiencePointPhotoCountEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "getExperiencePointPhotoCountEvent request error ,try again or check network");
            // -1 stands for "no count" on every failure path. A real count of 0 still comes
            // through as 0.
            delegateExperiencePointPhotoCount(REQUEST_ERROR,-1);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "getExperiencePointPhotoCountEvent rsp = " + response.DataAsText);
            // data is an int, so if the envelope has no data property Json.NET leaves it at 0, and
            // code "0" then reports a count of 0.
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<int>>(response.DataAsText);
            // Any server code other than "0" turns the count into -1, even when data was present.
            delegateExperiencePointPhotoCount(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : -1);
        }
        else
        {
            Debug.Log(TAG + "getExperiencePointPhotoCountEvent fail statusCode =" + response.StatusCode);
            delegateExperiencePointPhotoCount(response.StatusCode.ToString(),-1);
        }
    }

    public delegate void DelegateExperiencePointPhotoCount(string code, int count);


    //16、获取手机获取网络数据的链接
    public void getInfo(DelegateGetInfo delegateGetInfo)
    {
        Debug.Log(TAG + "start GetInfo");
        // A GET with no parameters; the reply is parsed as RspInfoBean.
        this.delegateGetInfo = delegateGetInfo;
        HttpHelper.Instance.doGet(BASE_URL + URLPath.PATH_GET_INFO, getInfoEvent);
    }

    public delegate void DelegateGetInfo(string code, RspInfoBean rspInfoBean);

    private void getInfoEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "getInfoEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "getInfoEvent request error ,try again or check network");
            delegateGetInfo(REQUEST_ERROR, null);
            return;
        }

        if (response.IsSuccess)
        {
            Debug.Log(TAG + "getInfoEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspInfoBean>>(response.DataAsText);
            // The info bean is forwarded on code "0"; any other code gives null.
            delegateGetInfo(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "findAllAreaEvent fail statusCode =" + response.StatusCode);
            delegateGetInfo(response.StatusCode.ToString(), null);
        }
    }


    // 网络请求文件下载
    public void downLoadModelFile(string urlPath, string fileSavePath, int modelId,
        OnDownloadProgressDelegate progressCallback,
        OnDownloadModelDelegate callBack)
    {
        Debug.Log(TAG + "download file start");
        // Each failed check logs a warning and returns at once. No file is created and neither
        // callback runs. Only callBack is required; progressCallback may be null.
        if (string.IsNullOrEmpty(urlPath))
        {
            Debug.LogWarning(TAG + " urlPath is empty ");
            return;
        }

        if (string.IsNullOrEmpty(fileSavePath))
        {
            Debug.LogWarning(TAG + " fileSavePath is empty ");
            return;
        }

        if (null == callBack)
        {
            Debug.LogWarning(TAG + "request callback is null!");
            return;
        }
        
        Debug.Log(TAG + "urlPath build " + urlPath);
        // FileMode.Create makes a new file or truncates an existing one before any byte is
        // received. An invalid path or a missing directory throws here, and no request is sent.
        // The stream stays open until the completion lambda closes it.
        FileStream fs = new FileStream(fileSavePath,FileMode.Create);

        // The completion lambda closes the file before calling callBack, so callBack sees the file
        // as written. It also runs when the download fails (resp may be null), and then the file
        // can be empty or partial.
        HTTPRequest requestes = new HTTPRequest(new Uri(urlPath), (req, resp) =>
        {
            Debug.Log("download finish");
            fs.Close();
            fs.Dispose();
            callBack(req, resp, modelId);
        });

        // With OnStreamingData set, body fragments arrive here and are appended to the file in
        // order. Only the first length bytes of dataFragment are valid, so exactly that many are
        // written.
        requestes.OnStreamingData = (requests, response, dataFragment, length) =>
        {
            fs.Write(dataFragment,0,length);
            Debug.Log("download finish111");
            return false;
        };
        
        if (null != progressCallback)
        {
            // Attached only when a progress callback was given, so progress events cost nothing
            // otherwise.
            requestes.OnDownloadProgress = (request, downloaded, length) =>
            {
                // downloaded / length * 100 gives a percentage: 512 of 2048 bytes gives 25. The
                // float casts keep the fraction; integer division would give 0 until the end. A
                // length of 0 makes the result NaN or infinity.
                progressCallback(((float)downloaded / (float)length * 100));
            };
        }
        
        // Nothing is sent until this call. The method returns right away, and the download
        // finishes through the lambdas above.
        requestes.Send();        
    }

    public void downLoadModelFile_config(string urlPath, string fileSavePath, RspModelBean config,
        OnDownloadProgressDelegate progressCallback,
        OnDownloadModelConfigDelegate callBack)
    {
        // Same flow as downLoadModelFile: checks, truncating file stream, streaming writes,
        // optional percentage progress. The only difference is that the RspModelBean is handed
        // back to callBack instead of an id.
        Debug.Log(TAG + "download file start");
        if (string.IsNullOrEmpty(urlPath))
        {
            Debug.LogWarning(TAG + " urlPath is empty ");
            return;
        }

        if (string.IsNullOrEmpty(fileSavePath))
        {
            Debug.LogWarning(TAG + " fileSavePath is empty ");
            return;
        }

        if (null == callBack)
        {
            Debug.LogWarning(TAG + "request callback is null!");
            return;
        }
        
        Debug.Log(TAG + "urlPath build " + urlPath);
        // Truncates or creates the target before sending. It is closed only in the completion
        // lambda.
        FileStream fs = new FileStream(fileSavePath,FileMode.Create);

        HTTPRequest requestes = new HTTPRequest(new Uri(urlPath), (req, resp) =>
        {
            Debug.Log("download finish");
            fs.Close();
            fs.Dispose();
            callBack(req, resp, config);
        });

        requestes.OnStreamingData = (requests, response, dataFragment, length) =>
        {
            fs.Write(dataFragment,0,length);
            Debug.Log("download finish111");
            return false;
        };
        
        if (null != progressCallback)
        {
            requestes.OnDownloadProgress = (request, downloaded, length) =>
            {
                // Same percentage formula: downloaded / length * 100.
                progressCallback(((float)downloaded / (float)length * 100));
            };
        }
        
        requestes.Send();        
    }
    
    public void downLoadModelFileToLocal(string urlPath, string fileSavePath, GameObject button,
        OnDownloadToLocalProgressDelegate progressCallback,
        OnDownloadModelToLocalDelegate callBack)
    {
        // Same flow as the other model downloads. button is captured by both lambdas and given to
        // the progress and completion callbacks.
        Debug.Log(TAG + "download file start");
        if (string.IsNullOrEmpty(urlPath))
        {
            Debug.LogWarning(TAG + " urlPath is empty ");
            return;
        }

        if (string.IsNullOrEmpty(fileSavePath))
        {
            Debug.LogWarning(TAG + " fileSavePath is empty ");
            return;
        }

        if (null == callBack)
        {
            Debug.LogWarning(TAG + "request callback is null!");
            return;
        }
        
        Debug.Log(TAG + "urlPath build " + urlPath);
        // The stream belongs to this request until the completion lambda below closes it.
        FileStream fs = new FileStream(fileSavePath,FileMode.Create);

        HTTPRequest requestes = new HTTPRequest(new Uri(urlPath), (req, resp) =>
        {
            Debug.Log("download finish");
            fs.Close();
            fs.Dispose();
            callBack(req, resp, button);
        });

        requestes.OnStreamingData = (requests, response, dataFragment, length) =>
        {
            fs.Write(dataFragment,0,length);
            Debug.Log("download finish111");
            return false;
        };
        
        if (null != progressCallback)
        {
            requestes.OnDownloadProgress = (request, downloaded, length) =>
            {
                // The progress callback gets the same button as completion, so the caller can
                // update that control, for example at 50 for half the bytes.
                progressCallback(((float)downloaded / (float)length * 100), button);
            };
        }
        
        requestes.Send();        
    }

    //17、根据体验点获取该体验点下的全部体验点
    public void findAllExpPointOfAreaWithoutLogin(string longitude, string latitude, string areaId,
        DelegateFindAllExpPointOfArea delegateFindAllExpPointOfArea)
    {
        // Builds the same JSON body as findAllExpPointOfArea but sends it through
        // HttpHelperWithoutSession. It also stores its callback in delegateFindAllExpPointOfArea,
        // so the two lookups replace each other's callback if they overlap.
        Debug.Log(TAG + "start findAllExpPointOfArea");
        this.delegateFindAllExpPointOfArea = delegateFindAllExpPointOfArea;
        ReqPointLocationBean reqAreaBean = new ReqPointLocationBean();
        reqAreaBean.longitude = longitude;
        reqAreaBean.latitude = latitude;
        // The same long.Parse rule applies: a non-numeric areaId throws after the callback is
        // stored and before sending.
        reqAreaBean.areaId = long.Parse(areaId);
        string req = JsonConvert.SerializeObject(reqAreaBean);
        HttpHelperWithoutSession.Instance.doPostWithJsonType(BASE_URL + URLPath.PATH_FIND_EXPERIENCE_POINT, req,
            findAllExpPointOfAreaWithoutLoginEvent);
    }

    private void findAllExpPointOfAreaWithoutLoginEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "findAllExpPointOfAreaEvent enter");
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "findAllExpPointOfAreaEvent request error ,try again or check network");
            delegateFindAllExpPointOfArea(REQUEST_ERROR, null);
            return;
        }


        if (response.IsSuccess)
        {
            Debug.Log(TAG + "findAllExpPointOfAreaEvent rsp = " + response.DataAsText);
            var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspAllExpPointOfAreaBean>>(response.DataAsText);
            // The parsing and the "0" check are identical to findAllExpPointOfAreaEvent, so
            // callers see the same codes.
            delegateFindAllExpPointOfArea(baseBean.code, "0".Equals(baseBean.code) ? baseBean.data : null);
        }
        else
        {
            Debug.Log(TAG + "findAllExpPointOfAreaEvent fail statusCode =" + response.StatusCode);
            delegateFindAllExpPointOfArea(response.StatusCode.ToString(), null);
        }
    }
    

    private void writeLog(HTTPResponse response)
    {
        // Writes one response body to a fixed path on Android external storage, replacing any
        // earlier content.
        string logPath = "/storage/emulated/0/a.txt";
        if (File.Exists(logPath))
        {
            // Any earlier file is deleted first, so each call leaves only the latest body.
            File.Delete(logPath);
        }

        FileStream fs = new FileStream(logPath, FileMode.Create);
        // The response text becomes bytes through Encoding.Default before being written, flushed
        // and closed.
        byte[] bytes = Encoding.Default.GetBytes(response.DataAsText);
        fs.Write(bytes, 0, bytes.Length);
        fs.Flush();
        fs.Close();
    }

    /**
     * 上传图片
     */
    public void uploadPhoto(string filePath, DelegateUploadPhoto delegateUploadPhoto)
    {
        Debug.Log(TAG + "start editExpPointOfArea");
        // filePath is the only check. File.Exists returns false for null or empty paths, so those
        // also end with a warning and no callback.
        if (!File.Exists(filePath))
        {
            Debug.LogWarning(TAG + "uploadPhoto file doesnt exist , please check");
            return;
        }

        this.delegateUploadPhoto = delegateUploadPhoto;
        Dictionary<string, string> fileDic = new Dictionary<string, string>();
        // The image goes under the form key "photo", the same key used for the text field below.
        fileDic.Add("photo", filePath);

        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        // The text value is Time.time, seconds since the app started, plus ".png". At 12.5 s the
        // name is "12.5.png".
        paramDic.Add("photo", Time.time + ".png");
        Debug.Log(BASE_URL + URLPath.PATH_UPLOAD_PHOTO);
        // Unlike the area methods, null goes in the fourth argument and paramDic in the fifth.
        HttpHelper.Instance.doPostWithMultiPart(BASE_URL + URLPath.PATH_UPLOAD_PHOTO, fileDic, uploadPhotoEvent,
            null, paramDic);
    }

    public delegate void DelegateUploadPhoto(string code, string msg, RspUploadImage rspBean);

    private void uploadPhotoEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log(TAG + "uploadPhotoEvent enter");
        // An empty RspUploadImage is made up front, so the callback gets a non-null object on the
        // no-response and failed-status paths.
        RspUploadImage rspUploadImage = new RspUploadImage();
        if (null == response) //服务器故障或者网络异常
        {
            Debug.Log(TAG + "uploadPhotoEvent request error ,try again or check network");
            // With no response, the message is "" rather than null, along with the empty image
            // bean.
            delegateUploadPhoto(REQUEST_ERROR, "", rspUploadImage);
        }
        else
        {
            Debug.Log(response.Message);
            Debug.Log(originalRequest.CurrentUri);
            if (response.IsSuccess)
            {
                Debug.Log(TAG + "uploadPhotoEvent rsp = " + response.DataAsText);
                Debug.Log("下面开始解析json");
                var baseBean = JsonConvert.DeserializeObject<RspBaseBean<RspUploadImage>>(response.DataAsText);
                // "0000" decides only whether the envelope's message is passed. baseBean.data is
                // forwarded for any code and may be null.
                delegateUploadPhoto(baseBean.code, "0000".Equals(baseBean.code) ? baseBean.message : null, baseBean.data);
            }
            else
            {
                Debug.Log(TAG + "editNewAreaEvent fail statusCode =" + response.StatusCode);
                // A failed status sends the status text, an empty message and the pre-made empty
                // image bean.
                delegateUploadPhoto(response.StatusCode.ToString(), "", rspUploadImage);
            }
        }
    }
}
