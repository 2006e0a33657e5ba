namespace Zalriza.License
{
    /// <summary>
    /// 定义证书验证的方法

    /// </summary>
    public enum ValidateOptions
    {

        /// <summary>
        /// 不抛出异常

        /// </summary>
        NoThrow,
        /// <summary>
        /// 如果未通过验证直接抛出异常
        /// </summary>
        ThrowInvalid,
        /// <summary>
        /// 离线验证，不抛出异常
        /// </summary>
        Offline
    }
}
