namespace VELDERA
{
    /// <summary>
    /// 0管理员 1用户
    /// </summary>
    public enum RoleType
    {
        Administrators = 0,
        User = 1,
    }
}
