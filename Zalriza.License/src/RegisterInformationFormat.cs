namespace Zalriza.License
{
    /// <summary>
    /// 表示注册码信息的编码格式
    /// </summary>
    public enum RegisterInformationFormat
    {
        /// <summary>
        /// 证书生成程序 v2.x 支持的编码格式
        /// </summary>
        V1UserInfo,

        /// <summary>
        /// 数字证书序列号生成器 v3.x 起支持的编码格式
        /// </summary>
        V2RegisterInformation,

        /// <summary>
        /// 数字证书序列号生成器 v6 以上支持的编码格式
        /// </summary>
        V3Xml,

        /// <summary>
        /// 未知格式：不验证签名
        /// </summary>
        Unknown,

        /// <summary>
        /// 最新的编码格式
        /// </summary>
        New = V3Xml
    }

}
