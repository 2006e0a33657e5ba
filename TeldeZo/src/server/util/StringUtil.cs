namespace TeldeZo.server.util
{
    public static class StringUtil
    {
        /// <summary>
        /// 字符串为 null 或空串
        /// </summary>
        public static bool IsNull(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
