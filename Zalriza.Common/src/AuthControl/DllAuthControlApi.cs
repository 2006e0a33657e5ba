/*
 * P/Invoke declarations for LibLicenseU.dll, all using the cdecl calling convention.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Zalriza.Common.AuthControl
{
    public static class DllAuthControlApi
    {
        [DllImport("LibLicenseU.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetDllResPath(StringBuilder strAuthInfo);

        /// <summary>
        /// outMsg is a ref byte, so callers pass the first element of an array they own as the
        /// output buffer.
        /// </summary>
        [DllImport("LibLicenseU.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean GetZyLicense(string strAuthInfo, ref byte outMsg);

        /// <summary>
        /// The returned string is marshalled from Unicode.
        /// </summary>
        [DllImport("LibLicenseU.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern string QueryLastErrorDetail();
    }
}
