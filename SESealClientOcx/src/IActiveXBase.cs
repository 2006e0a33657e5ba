namespace SESealClientOcx
{
    public interface IActiveXBase
    {
        /// <summary>
        /// 获取版权信息
        /// </summary>
        string CopyRights();

        string GetOcxLocation();

        /// <summary>
        /// 获取版本信息
        /// </summary>
        string GetVersion();

    }
}
