using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace VELDERA
{
    #region 弹幕

    /// <summary>
    ///  弹幕配置
    /// </summary>
    [DataContract]
    public class BarrageConfig
    {
        //弹幕内容
        [DataMember]
        public string content;

        //发送弹幕日期
        [DataMember]
        public string date;

    }


    /// <summary>
    ///  弹幕列表
    /// </summary>
    [DataContract]
    public class BarragesList
    {
        //弹幕配置集合
        [DataMember]
        public List<BarrageConfig> barragesList;
    }


    /// <summary>
    ///  发送弹幕
    /// </summary>
    [DataContract]
    public class SendBarrage
    {
        //门店ID
        [DataMember]
        public string activityId;

        //弹幕ID
        [DataMember]
        public string barrageId;

        //弹幕内容
        [DataMember]
        public string content;
    }
    #endregion



    #region 检查App版本
    /// <summary>
    ///  检查新版本传输实体
    /// </summary>
    [DataContract]
    public class client
    {
        //客户端版本
        [DataMember]
        public string clientVersion;

    }

    #endregion

}
