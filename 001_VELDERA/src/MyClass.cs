using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// 响应数据

/// <summary>
/// 服务端的RSA公钥响应类
/// </summary>
public class RspPublicKey
{
    public string publicKeyStr;
}

/// <summary>
/// 登录请求响应类
/// </summary>
public class RspLoginBean
{
    /// <summary>
    /// ID
    /// </summary>
    public string userId;

    /// <summary>
    /// 名字
    /// </summary>
    public string username;

    /// <summary>
    /// 角色
    /// </summary>
    public int role;
}

/// <summary>
/// 图片上传响应类
/// </summary>
public class RspUploadImage
{
    public string id;
    public string contentId;
    public string name;
    public string url;
    public string lib;
}

/// <summary>
/// 响应的区域详情
/// </summary>
public class RspEditAreaBean
{

    public string address;

    public string description;
    public int enableStatus;
    public long id;
    public double latitude;
    public string logoUrl;
    public double longitude;
    public string name;
    public string updateTime;
    public string sizeOfExperiencePoint;
    public long logoId;
}

/// <summary>
/// 响应的所有的区域
/// </summary>
public class RspAllAreaBean
{
    public List<RspAreaBean> areas;
    public int totalOfAreas;
    public int totalOfExperiencePoint;

    /// <summary>
    /// 单个区域的对象
    /// </summary>
    public class RspAreaBean
    {
        /// <summary>
        /// 地址
        /// </summary>
        public string address;
        /// <summary>
        /// 描述
        /// </summary>
        public string description;
        /// <summary>
        /// 启用状态
        /// </summary>
        public int enableStatus;
        /// <summary>
        /// ID
        /// </summary>
        public long id;
        public double latitude;
        public string logoUrl;
        public double longitude;
        /// <summary>
        /// 区域名称
        /// </summary>
        public string name;
        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateTime;
        /// <summary>
        /// 文件大小
        /// </summary>
        public string sizeOfExperiencePoint;
        public long logoId;
        /// <summary>
        /// Only the list item carries distance; RspEditAreaBean has no such field.
        /// </summary>
        public double distance;
    }
}


/// <summary>
/// 响应的单个经验点详情
/// </summary>
public class RspEditExpPointOfAreaBean
{
    public long id;
    public string name;
    public string description;
    public double longitude;
    public double latitude;
    public string logoUrl;
    public string updateTime;
    public int publishStatus;
}

/// <summary>
/// 实体类JSON数据
/// </summary>
public class RspAllExpPointOfAreaBean
{
    public List<RspExpPointOfAreaBean> experiencePointOfAreas;

    /// <summary>
    /// 响应的单个经验点的对象
    /// </summary>
    public class RspExpPointOfAreaBean
    {

        /// <summary>
        /// ID
        /// </summary>
        public long id;

        /// <summary>
        /// 名称
        /// </summary>
        public string name;

        /// <summary>
        /// 描述
        /// </summary>
        public string description;

        public double longitude;

        public double latitude;

        public string logoUrl;

        public string updateTime;
        /// <summary>
        /// 打开状态
        /// </summary>
        public int publishStatus;

        /// <summary>
        /// distance exists only on list items, not on RspEditExpPointOfAreaBean.
        /// </summary>
        public double distance;

        /// <summary>
        /// 地图制作状态
        /// </summary>
        public int statusOfCOM;
    }
}

/// <summary>
/// 响应的Allmodels
/// </summary>
public class RspAllModelsBean
{

    /// <summary>
    /// modeltypes
    /// </summary>
    public List<RspModelTypesBean> modelTypes;
    public List<RspModelBean> models;
}
/// <summary>
/// 响应的获取算法服务配置
/// </summary>
public class RspIdentifyBean
{

    /// <summary>
    /// RspConStructOfMapBean
    /// </summary>
    public RspConStructOfMapBean constructOfMap;
    /// <summary>
    /// RspDistinguishConfigureBean
    /// </summary>
    public RspDistinguishConfigureBean distinguishConfigure;

    /// <summary>
    /// RspStudioContentBean
    /// </summary>
    public RspStudioContentBean studioContent;
}

public class RspConStructOfMapBean
{
    public long id;
    public int collectType;
    public int distinguishType;
    public int libNum;
}

public class RspDistinguishConfigureBean
{
    public string url;
    public string token;
}

public class RspStudioContentBean
{
    public long id;
    public string contentId;
    public string contentUrl;
    public string contentName;
}


public class RspModelTypesBean
{

    /// <summary>
    /// id
    /// </summary>
    public long id;

    /// <summary>
    /// name
    /// </summary>
    public string name;

    /// <summary>
    /// sizeOfModel
    /// </summary>
    public int sizeOfModel;

}

public class RspModelBean
{

    /// <summary>
    /// id
    /// </summary>
    public long id;

    /// <summary>
    /// modelTypeId
    /// </summary>
    public long modelTypeId;

    /// <summary>
    /// name
    /// </summary>
    public string name;

    /// <summary>
    /// description
    /// </summary>
    public string description;

    /// <summary>
    /// logoUrl
    /// </summary>
    public string logoUrl;

    /// <summary>
    /// logoId
    /// </summary>
    public long logoId;

    /// <summary>
    /// androidUrl
    /// </summary>
    public string androidUrl;

    /// <summary>
    /// androidId
    /// </summary>
    public long androidId;

    /// <summary>
    /// androidName
    /// </summary>
    public string androidName;

    /// <summary>
    /// androidSize
    /// </summary>
    public long androidSize;

    /// <summary>
    /// webUrl
    /// </summary>
    public string webUrl;

    /// <summary>
    /// webId
    /// </summary>
    public long webId;

    /// <summary>
    /// webName
    /// </summary>
    public string webName;

    /// <summary>
    /// webSize
    /// </summary>
    public long webSize;

    /// <summary>
    /// iosUrl
    /// </summary>
    public string iosUrl;

    /// <summary>
    /// iosId
    /// </summary>
    public long iosId;

    /// <summary>
    /// iosName
    /// </summary>
    public string iosName;

    /// <summary>
    /// String
    /// </summary>
    public string String;

    /// <summary>
    /// iosSize
    /// </summary>
    public long iosSize;


    /// <summary>
    /// publishStatus
    /// </summary>
    public int publishStatus;
}
/// <summary>
/// 个人信息的响应数据类
/// </summary>
public class RspInfoBean
{
    public long id;
    public string photoUrl;
    public string contentId;
    public int sexType;
    public string name;
    public string address;
}



// 请求数据

/// <summary>
/// 请求区域的请求参数
/// </summary>
public class ReqAreaBean
{
    /// <summary>
    /// The id is sent as a string, although area ids arrive as long in RspEditAreaBean and
    /// RspAreaBean.
    /// </summary>
    public string id;
}

/// <summary>
/// 请求位置信息的请求类
/// </summary>
public class ReqLocationBean
{

    /// <summary>
    /// Requests send coordinates as strings, while responses use double. Formatting a double with
    /// the current culture can produce "1,5" instead of "1.5".
    /// </summary>
    public string longitude;
    public string latitude;
}

/// <summary>
/// 请求的单个经验点详情
/// </summary>
public class ReqExpPointOfAreaBean
{
    public string id;
}
/// <summary>
/// 请求的位置信息
/// </summary>
public class ReqPointLocationBean
{
    public string longitude;
    public string latitude;
    /// <summary>
    /// areaId is a long, while the coordinates beside it are strings.
    /// </summary>
    public long areaId;
}

/// <summary>
/// 请求类
/// </summary>
public class ReqUploadStudio
{
    public long experiencePointId;
    public string fileStr;
}

/// <summary>
/// 请求开始制作地图的请求类
/// </summary>
public class ReqStartBuildMapBean
{
    public long experienceId;
}

/// <summary>
/// 获得可以切换业务列表的请求体
/// </summary>
public class ReqGetBusinessList
{
    /// <summary>
    /// businessList
    /// </summary>
    public List<Business> businessList;
}

public class Business
{
    [DataMember]
    public string id;
    [DataMember]
    public string businessName;
    [DataMember]
    public int isCurrent;

    /// <summary>
    /// activityList
    /// </summary>
    [DataMember]
    public List<Activity> activityList;
}

public class Activity
{
    [DataMember]
    public string id;
    [DataMember]
    public string activityName;

    /// <summary>
    /// mapList
    /// </summary>
    [DataMember]
    public List<MapList> mapList;
}

public class MapList
{
    [DataMember]
    public string mapId;
    [DataMember]
    public string mapName;
}

/// <summary>
/// 从服务端获取地图制作配置的响应实体
/// </summary>
public class RspServerMapConfig
{
    [DataMember]
    public string algorithmAddress;
    [DataMember]
    public string algorithmToken;
    [DataMember]
    public string studioFileStoragePath;
    [DataMember]
    public string studioFileName;


    /// <summary>
    /// URL
    /// </summary>
    [DataMember]
    public string plyUrl;

    /// <summary>
    /// URL
    /// </summary>
    [DataMember]
    public string settingsUrl;
}


//下载文件

/// <summary>
/// 下载文件的进度类
/// </summary>
public class DownloadFile_progress
{
    /// <summary>
    /// 进度
    /// </summary>
    public float progress;
}

/// <summary>
/// 下载文件类
/// </summary>
public class DownloadFile
{
    /// <summary>
    /// 下载路径
    /// </summary>
    public string filepath;
}
/// <summary>
/// 场景模型数据
/// </summary>
public class SceneLayoutConfig
{
    public List<VELDERA.LayoutConfig> list;
}


/// <summary>
/// 响应的数据实体
/// </summary>
public class RspBaseBean<T>
{

    /// <summary>
    /// Common response envelope: code and message, plus a payload whose type is given by T.
    /// </summary>
    public string code;
    public string message;
    public T data;
}
/// <summary>
/// These are static readonly rather than const, so they cannot be used in switch cases or attribute
/// arguments.
/// </summary>
public class URLPath
{
    /// <summary>
    /// 获取加密公钥
    /// </summary>
    public static readonly string PATH_PUBLIC_KEY = "/jaltafenar/api/publicKey";

    /// <summary>
    /// 登陆
    /// </summary>
    public static readonly string PATH_LOGIN = "/jaltafenar/api/login";

    /// <summary>
    /// 注册
    /// </summary>
    public static readonly string PATH_REGISTER = "/jaltafenar/api/register";

    /// <summary>
    /// 新增区域
    /// </summary>
    public static readonly string PATH_ADD_AREA = "/jaltafenar/api/addArea";

    /// <summary>
    /// 编辑区域
    /// </summary>
    public static readonly string PATH_EDIT_AREA = "/jaltafenar/api/editArea";

    /// <summary>
    /// 删除区域
    /// </summary>
    public static readonly string PATH_REMOVE_AREA = "/jaltafenar/api/removeArea";

    /// <summary>
    /// 公开区域，提交地址给管理部门审核
    /// </summary>
    public static readonly string PATH_PUBLISH_MY_AREA = "/jaltafenar/api/publishMyArea";

    /// <summary>
    /// 获取区域详情列表
    /// </summary>
    public static readonly string PATH_FIND_ALL_AREAS = "/jaltafenar/api/findMyAllAreas";

    /// <summary>
    /// 新增经验点
    /// </summary>
    public static readonly string PATH_ADD_EXPERIENCE_POINT = "/jaltafenar/api/addExperiencePointOfArea";

    /// <summary>
    /// 编辑经验点详情
    /// </summary>
    public static readonly string PATH_EDIT_EXPERIENCE_POINT = "/jaltafenar/api/editExperiencePointOfArea";

    /// <summary>
    /// 删除经验点详情
    /// </summary>
    public static readonly string PATH_REMOVE_EXPERIENCE_POINT = "/jaltafenar/api/removeExperiencePointOfArea";

    /// <summary>
    /// 公开经验点
    /// </summary>
    public static readonly string PATH_PUBLISH_EXPERIENCE_POINT = "/jaltafenar/api/publishExperiencePointOfArea";

    /// <summary>
    /// 获取经验点详情列表
    /// </summary>
    public static readonly string PATH_FIND_EXPERIENCE_POINT = "/jaltafenar/api/findAllExperiencePointsOfArea";

    /// <summary>
    /// 获得所有模型数据
    /// </summary>
    public static readonly string PATH_GET_ALL_MODEL = "/jaltafenar/api/findMyAllModels";

    /// <summary>
    /// 上传采录文件
    /// </summary>
    public static readonly string PATH_UPLOAD_STUDIO_CONTENT = "/jaltafenar/api/uploadStudioContent";

    /// <summary>
    /// 获取影像识别算法服务配置
    /// </summary>
    public static readonly string PATH_IDENTIFY_CONFIG = "/jaltafenar/api/findDROfExperiencePoint";

    /// <summary>
    /// 开始制作地图
    /// </summary>
    public static readonly string PATH_START_BUILD_MAP = "/jaltafenar/api/startBuild";

    /// <summary>
    /// 获取照片数量
    /// </summary>
    public static readonly string PATH_GET_EXPERIENCE_POINT_PHOTO_COUNT = "/jaltafenar/api/countPhoto";

    /// <summary>
    /// 上传照片
    /// </summary>
    public static readonly string PATH_UPLOAD_PHOTO = "/jaltafenar/api/photo/upload/v2";

    /// <summary>
    /// 获得个人信息
    /// </summary>
    public static readonly string PATH_GET_INFO = "/jaltafenar/api/getInfo";

    /// <summary>
    /// 获得业务列表
    /// </summary>
    public static readonly string PATH_GetBizAndActList = "/jaltafenar/api/getBizAndActList";

    /// <summary>
    /// 获取服务算法配置
    /// </summary>
    public static readonly string PATH_GetDistinguishConfig = "/jaltafenar/api/getDistinguishConfig";

    /// <summary>
    /// 请求热更资源
    /// </summary>
    public static readonly string PATH_GetResourceModelList = "/jaltafenar/api/getResourceModelList";

    /// <summary>
    /// 上传AB文件到服务器
    /// </summary>
    public static readonly string PATH_UploadStudioModel = "/jaltafenar/api/uploadStudioModel";

}
/// <summary>
/// The key string passes through RSAKeyConvert.RSAPublicKeyJava2DotNet first because FromXmlString
/// accepts only the XML key format.
/// </summary>
public class UnityUtil
{
    /// <summary>
    /// 使用RSA加密
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    public static string RSAEncrypt(string _publickey, string content)
    {
        //获取密钥string
        string publicKeyStr = RSAKeyConvert.RSAPublicKeyJava2DotNet(_publickey);
        //提取参数
        RSACryptoServiceProvider rsaRoot = new RSACryptoServiceProvider(2048);
        // This replaces the key, so the key size follows the imported key, not the 2048 passed to
        // the constructor.
        rsaRoot.FromXmlString(publicKeyStr);
        //加密的时候是指定密钥位数的，所以支持不同的位数；
        byte[] encryDataBytes = rsaRoot.Encrypt(Encoding.UTF8.GetBytes(content), false);
        //释放资源
        rsaRoot.Dispose();

        // Encrypt with false uses PKCS#1 v1.5 padding. A 2048-bit key allows at most 245 bytes of
        // UTF-8 input, and longer content throws. Its 256-byte output becomes 344 Base64
        // characters.
        return Convert.ToBase64String(encryDataBytes);
    }
}
