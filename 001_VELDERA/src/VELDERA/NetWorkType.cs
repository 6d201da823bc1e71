namespace VELDERA
{
    /// <summary>
    /// 请求协议,名字即url的协议头
    /// </summary>
    public enum NetWorkType
    {
        Http,
        Https,
    }
}
