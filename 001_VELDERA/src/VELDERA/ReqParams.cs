using System.Runtime.Serialization;
using UnityEngine;

namespace VELDERA
{
    /// <summary>
    ///  现实世界经纬度
    /// </summary>
    [DataContract]
    public class RealPosition
    {
        //经度
        [DataMember]
        public float longitude;
        //维度
        [DataMember]
        public float latitude;
    }


    /// <summary>
    ///  获取识别服务配置文件参数
    /// </summary>
    [DataContract]
    public class GetDistinguishConfigParams
    {
        //获取识别服务配置文件参数
        [DataMember]
        public string activityId;
    }

    /// <summary>
    ///  获取资源模型参数
    /// </summary>
    [DataContract]
    public class GetResourceModelListParams
    {
        //门店ID
        [DataMember]
        public string businessId;
    }

    /// <summary>
    ///  保存开拓者模型文件参数（编辑图层）
    /// </summary>
    [DataContract]
    public class UploadStudioModelParams
    {
        //门店ID
        [DataMember]
        public string activityId;
        //推流门店ID
        [DataMember]
        public string mapId;
        //开拓者文件名称
        [DataMember]
        public string studioFileName;
        //开拓者模型文件
        [DataMember]
        public string studioFileContent;
    }

}
