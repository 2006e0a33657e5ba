namespace Zalriza.SESeal
{
    /// <summary>
    /// UKey信息
    /// </summary>
    public class JsonUKeyInfos
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public int Code;

        /// <summary>
        /// 原因
        /// </summary>
        public string Reason;

        /// <summary>
        /// 返回消息体
        /// </summary>
        public string Data;
    }
}
