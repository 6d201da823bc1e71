using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.SocialPlatforms;


namespace VELDERA
{
    /// <summary>
    ///  客户端服务端通讯消息
    /// </summary>
    [DataContract]
    public class Message
    {
        /// <summary>
        /// The result code is text, so compare it as a string.
        /// </summary>
        [DataMember]
        //返回码
        public string code;
        [DataMember]
        //返回消息
        public string message;
        /// <summary>
        /// Typed as object, so the body has to be converted into the concrete type each request
        /// expects.
        /// </summary>
        [DataMember]
        //数据body
        public object data;

    }

    [DataContract]
    public class PublicKey
    {
        [DataMember]
        //公钥
        public string publicKeyStr;

    }

    

    /// <summary>
    ///  角色类型 推流 或 管理员 ,管理员才能布局或编辑模型
    /// </summary>
    [DataContract]
    public class Role
    {
        [DataMember]
        //角色类型 推流 或 管理员 ,管理员才能布局或编辑模型  0 推流，1 管理员
        public int role;
    }


    /// <summary>
    ///  登录参数
    /// </summary>
    [DataContract]
    public class LoginParams
    {
        [DataMember]
        //登录用户名
        public string userName;

        [DataMember]
        //密码
        public string password;
    }


    /// <summary>
    ///  多实例服务器地址
    /// </summary>
    [DataContract]
    public class Settings
    {
        [DataMember]
        //ID
        public string id;
        [DataMember]
        //名称  app_version（app版本）、app_version_list（app版本列表）和apk_address（app下载地址），这几个名称需要保持一致
        public string name;
        /// <summary>
        /// Only numbers fit here; free text belongs in notice.
        /// </summary>
        [DataMember]
        //value（值）
        public float value;
        [DataMember]
        //备注
        public string notice;

    }
}
