using System;
using System.Net;

namespace Zalriza.Common
{
    public class DownloadFile
    {
        /// <summary>
        /// Saves the resource at url to path; false when the download fails.
        /// </summary>
        public static bool HttpDownload(string url, string path)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, path);
                }
                return true;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("下载" + url + "失败:" + ex.Message);
                return false;
            }
        }
    }
}
