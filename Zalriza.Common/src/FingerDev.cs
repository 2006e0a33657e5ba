/*
 * Checks for fingerprint readers by initializing the zkfp2 library, reading its device count and
 * terminating it again, mapping any exception to -1.
 */
using System;
using libzkfpcsharp;
using System.Windows.Forms;

namespace Zalriza.Common
{
    public class FingerDev
    {
        /// <summary>
        /// 检查是否连接指纹仪 
        /// </summary>
        /// <returns>-1 异常  0 未连接 其他 已连接</returns>
        public static int IsHasFingerDevice()
        {
            int devCount = 0;

            try
            {
                if (zkfp2.Init() == zkfperrdef.ZKFP_ERR_OK)
                {
                    devCount = zkfp2.GetDeviceCount();
                    // Terminate runs only after a successful Init; a failed Init leaves the count
                    // at 0.
                    zkfp2.Terminate();
                }
            }
            catch (Exception)
            {
                devCount = -1;
            }

            return devCount;
        }
    }
}
