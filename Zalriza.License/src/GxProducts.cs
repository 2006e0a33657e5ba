namespace Zalriza.License
{
    /// <summary>
    /// 产品 ID
    /// </summary>
    public static class GxProducts
    {

        /// <summary>
        /// 电子签章验签产品 Id
        /// </summary>
        public const string PdfProductId = "pdf";
        /// <summary>
        /// 时间戳产品 Id
        /// </summary>
        public const string TsaProductId = "tsa";

    }
}
