namespace Zalriza.Ga3ESeal
{
    /// <summary>
    /// EPS_Sign 的 dwFlags
    /// </summary>
    public enum SignType : uint
    {
        /// <summary>
        /// 对预处理后的文档摘要签章(0为对原文签章;值同 JhPdfSignImpl 的 EPS_SIGN_NEED_HASH)
        /// </summary>
        SIGN_DIGEST = 2
    }
}
