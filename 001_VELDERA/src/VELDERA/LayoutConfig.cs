/*
 * Serializable data-contract records for a scene layout: each LayoutConfig places one model config
 * at a stored position, rotation and scale, and SceneLayoutConfig gathers these entries into a
 * single list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using UnityEngine;



namespace VELDERA
{
    /// <summary>
    ///  布局配置
    /// </summary>
    [DataContract]
	public class LayoutConfig
    {
        [DataMember]
        //唯一标识：默认值标识，可用于加载布局file
        public string id;

        [DataMember]
        //模型配置
        public ModelConfig config;

        [DataMember]
        //position
        public MVector3 position;

        [DataMember]
        //rotation
        public MQuaternion rotation;

        [DataMember]
        //scale
        public MVector3 scale;

    }

    /// <summary>
    ///  场景布局配置
    /// </summary>
    [DataContract]
    public class SceneLayoutConfig
    {
        [DataMember]
        //布局配置集合
        public List<LayoutConfig> list;
    }
}
