/*
 * Plain data holders: a placed object with its id, scene object and model config, and a pair of
 * server and local matrices.
 */
using UnityEngine;

namespace VELDERA
{
    /// <summary>
    /// 虚拟对象的信息存储类
    /// </summary>
    public class VirtualObject
    {
        public string ID;
        public GameObject gameObject;
        public ModelConfig config;
    }

    /// <summary>
    /// 服务器数据类
    /// </summary>
    public class ServerData
    {
        public Matrix4x4 serverMat;
        public Matrix4x4 localMat;


    }
}
