// Stand-in for the app's servers: the data file's shape, the request bodies and the reply beans (field names as the app's beans).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Server
{
    #region Data file (data/data.json)

    public class DataFile
    {
        public List<UserData> users = new List<UserData>();
        public ClientVersionData clientVersion = new ClientVersionData();
        /// <summary>getBizAndActList's businessList, answered as written.</summary>
        public JArray businesses = new JArray();
        public List<MapConfigData> mapConfigs = new List<MapConfigData>();
        public List<ModelData> models = new List<ModelData>();
        public NavigationData navigation = new NavigationData();
        public AlgorithmData algorithm = new AlgorithmData();
        public List<AreaData> areas = new List<AreaData>();
        public List<PointData> points = new List<PointData>();
        public List<BarrageData> barrages = new List<BarrageData>();
    }

    public class UserData
    {
        public string userId;
        public string username;
        public string password;
        /// <summary>RoleType: Administrators = 0, User = 1.</summary>
        public int role;
        public InfoBean info;
    }

    public class ClientVersionData
    {
        public string latest;
        public List<string> supported = new List<string>();
    }

    /// <summary>getDistinguishConfig's answer for one activity and map; studioFileStoragePath is the absolute URL of the saved layout, or null while none is saved.</summary>
    public class MapConfigData : ServerMapConfigBean
    {
        public string activityId;
        public string mapId;
    }

    /// <summary>A ModelConfig (modelType: FbxModel = 0, ObjModel = 1, UnityAB = 2, Barrage = 3), plus whether its bundle carries the hot-fix DLL.</summary>
    public class ModelData : ModelConfigBean
    {
        public string description;
        public bool hotfix;
    }

    public class NavigationData
    {
        public string algorithmUrl;
        /// <summary>getArNvigationMapInfo's businesses, answered as written.</summary>
        public JArray businesses = new JArray();
        /// <summary>getBusinessResourceByMapId's stores (NavigationStoreInfo), picked by mapId.</summary>
        public JArray stores = new JArray();
    }

    public class AlgorithmData
    {
        /// <summary>The algorithm's address and token handed out by findDROfExperiencePoint.</summary>
        public string url;
        public string token;
        /// <summary>The map pixel the stand-in reports as the user's position before any route.</summary>
        public List<double> start = new List<double> { 256, 448 };
        public int rotation;
        /// <summary>
        /// With the default start (256, 448) and destination (256, 64), five steps make
        /// Algorithm.Locate answer a straight route upward in 76.8-pixel strides: y = 371.2, 294.4,
        /// 217.6, 140.8, 64. A steps value of 0 or less is treated there as 1.
        /// </summary>
        public int steps = 5;
        /// <summary>Where the route heads when a request names no destination (the older flow sends none).</summary>
        public List<double> destination = new List<double> { 256, 64 };
    }

    public class AreaData
    {
        public long id;
        public string name;
        public string description;
        public string address;
        public double longitude;
        public double latitude;
        public int enableStatus;
        public string logoUrl;
        public long logoId;
        public string updateTime;
    }

    public class PointData
    {
        public long id;
        public long areaId;
        public string name;
        public string description;
        public double longitude;
        public double latitude;
        public string logoUrl;
        public string updateTime;
        public int publishStatus;
        public int statusOfCOM;
        public int photoCount;
        public int collectType;
        public int distinguishType;
        public int libNum;
        public StudioContentBean studioContent;
    }

    public class BarrageData
    {
        public string activityId;
        public string barrageId;
        public string content;
        public string date;
    }

    #endregion

    #region Request bodies

    public class StudioModelParams
    {
        public string activityId;
        public string mapId;
        public string studioFileName;
        public string studioFileContent;
    }

    public class IdParams
    {
        public string id;
    }

    public class LocationParams
    {
        public string longitude;
        public string latitude;
    }

    public class PointLocationParams
    {
        public string longitude;
        public string latitude;
        public long areaId;
    }

    public class UploadStudioParams
    {
        public long experiencePointId;
        public string fileStr;
    }

    public class StartBuildParams
    {
        public long experienceId;
    }

    public class SendBarrageParams
    {
        public string activityId;
        public string barrageId;
        public string content;
    }

    public class ClientBean
    {
        public string clientVersion;
    }

    #endregion

    #region Reply beans

    public class Envelope
    {
        public string code;
        public string message;
        public object data;
    }

    public class PublicKeyBean
    {
        public string publicKeyStr;
    }

    public class LoginBean
    {
        public string userId;
        public string username;
        public int role;
    }

    public class UploadImageBean
    {
        public string id;
        public string contentId;
        public string name;
        public string url;
        public string lib;
    }

    public class AreaBean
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

    public class AreaWithDistanceBean : AreaBean
    {
        public double distance;
    }

    public class AllAreaBean
    {
        public List<AreaWithDistanceBean> areas;
        public int totalOfAreas;
        public int totalOfExperiencePoint;
    }

    public class PointBean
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

    public class PointWithDistanceBean : PointBean
    {
        public double distance;
        public int statusOfCOM;
    }

    public class AllPointBean
    {
        public List<PointWithDistanceBean> experiencePointOfAreas;
    }

    public class ModelTypeBean
    {
        public long id;
        public string name;
        public int sizeOfModel;
    }

    public class ModelBean
    {
        public long id;
        public long modelTypeId;
        public string name;
        public string description;
        public string logoUrl;
        public long logoId;
        public string androidUrl;
        public long androidId;
        public string androidName;
        public long androidSize;
        public string webUrl;
        public long webId;
        public string webName;
        public long webSize;
        public string iosUrl;
        public long iosId;
        public string iosName;
        public string String;
        public long iosSize;
        public int publishStatus;
    }

    public class AllModelsBean
    {
        public List<ModelTypeBean> modelTypes;
        public List<ModelBean> models;
    }

    public class ConstructOfMapBean
    {
        public long id;
        public int collectType;
        public int distinguishType;
        public int libNum;
    }

    public class DistinguishConfigureBean
    {
        public string url;
        public string token;
    }

    public class StudioContentBean
    {
        public long id;
        public string contentId;
        public string contentUrl;
        public string contentName;
    }

    public class IdentifyBean
    {
        public ConstructOfMapBean constructOfMap;
        public DistinguishConfigureBean distinguishConfigure;
        public StudioContentBean studioContent;
    }

    public class InfoBean
    {
        public long id;
        public string photoUrl;
        public string contentId;
        public int sexType;
        public string name;
        public string address;
    }

    public class ServerMapConfigBean
    {
        public string algorithmAddress;
        public string algorithmToken;
        public string studioFileStoragePath;
        public string studioFileName;
        public string plyUrl;
        public string settingsUrl;
    }

    public class ModelConfigBean
    {
        public string modelId;
        public string modelTitle;
        public int modelType;
        public string modelUrl;
        public string updateTime;
        public string androidUrl;
        public string iosUrl;
        public string pcUrl;
        public string hwArUrl;
        public string thumbnailUrl;
        public string startFileRelativeUrl;
        public float range;
    }

    public class ResourceModelListBean
    {
        public List<ModelConfigBean> resourceModelList;
    }

    public class BusinessListBean
    {
        public JArray businessList;
    }

    public class NavigationBusinessListBean
    {
        public string algorithmUrl;
        public JArray businesses;
    }

    public class BarrageBean
    {
        public string content;
        public string date;
    }

    public class BarragesListBean
    {
        public List<BarrageBean> barragesList;
    }

    /// <summary>The algorithm's answer, read by the app with LitJson (names are case-sensitive).</summary>
    public class LocationReply
    {
        public List<double> start;
        public int rotation;
        public List<List<double>> route;
    }

    #endregion
}
