using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace VELDERA
{
    /// <summary>
    ///  模型配置
    /// </summary>
    [DataContract]
    public class ModelConfig
    {
        [DataMember]
        public string modelId;//模型Id（唯一标识）
        /// <summary>
        /// Not a DataMember, so it is never serialized and starts at 0 on every received instance.
        /// </summary>
        public int downLoadTimes = 0;
        [DataMember]
        public string modelTitle;//模型标题
        [DataMember]
        public ModelType modelType;//模型类型
        /// <summary>
        /// How the link is read depends on modelType: a video for type 2, an archive for types 0
        /// and 1.
        /// </summary>
        [DataMember]
        public string modelUrl;//模型下载地址   type = 2： 视频链接     type = 0、1：压缩包链接
        [DataMember]
        public string updateTime;//模型时间
        [DataMember]//约束字段 android模型链接
        public string androidUrl;
        [DataMember]//约束字段 ios模型链接
        public string iosUrl;
        [DataMember]//约束字段 pc模型链接
        public string pcUrl;
        [DataMember]//约束字段 华为AR模型链接
        public string hwArUrl;
        [DataMember]//约束字段 模型缩略图
        public string thumbnailUrl;
        [DataMember]//约束字段 模型加载主路径
        public string startFileRelativeUrl;
        [DataMember]//约束字段 推流距离
        public float range;
    }



    /// <summary>
    ///  模型列表
    /// </summary>
    [DataContract]
    public class ResourceModelList
    {
        //模型配置集合
        [DataMember]
        public List<ModelConfig> resourceModelList;
    }

}
