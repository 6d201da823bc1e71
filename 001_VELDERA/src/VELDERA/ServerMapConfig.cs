/*
 * Data contract for a map's server configuration: the recognition algorithm address and token, the
 * studio file location and name, the ply file URL and the settings URL.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace VELDERA
{
    /// <summary>
    ///  门店信息（推流或编辑）
    /// </summary>
    [DataContract]
    public class ServerMapConfig
    {

        [DataMember]
        //算法URL
        public string algorithmAddress;

        [DataMember]
        //算法URLtoken
        public string algorithmToken;

        [DataMember]
        //开拓者平台存储地址
        public string studioFileStoragePath;

        /// <summary>
        /// Read by LayoutInterface.LayoutName.
        /// </summary>
        [DataMember]
        //开拓者文件名称
        public string studioFileName;

        [DataMember]
        //ply文件地址
        public string plyUrl;

        //区域门店信息（desc,商圈、地铁名称）
        [DataMember]
        public string settingsUrl;

    }
}
