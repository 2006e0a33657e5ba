namespace Zalriza.Ga3ESeal
{
    /// <summary>
    /// EPS_Sign 的 dwFlags
    /// </summary>
    public enum SignType : uint
    {
        /// <summary>
        /// 对预处理后的文档摘要签章(0为对原文签章)
        /// </summary>
        SIGN_DIGEST = 1
    }
}
