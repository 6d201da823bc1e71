namespace VELDERA
{
    /// <summary>
    /// 模型类型 type = 0、1：压缩包链接
    /// </summary>
    public enum ModelType
    {
        FbxModel = 0,
        ObjModel = 1,
        UnityAB = 2,
        Barrage = 3,
    }
}
