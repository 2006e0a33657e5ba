/*
 * Managed layout of the Windows CryptUI CRYPTUI_VIEWCERTIFICATE_STRUCT, for passing to the
 * certificate view dialog. Fields stay in native order with Unicode strings. As with other Win32
 * structs, dwSize must be set to the marshalled size, and bool fields marshal as 4-byte BOOLs.
 */
using System.Runtime.InteropServices;

namespace Zalriza.Utility
{
    

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CRYPTUI_VIEWCERTIFICATE_STRUCT
    {
        public int dwSize;
        public System.IntPtr hwndParent;
        public int dwFlags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string szTitle;
        public System.IntPtr pCertContext;
        public System.IntPtr rgszPurposes;
        public int cPurposes;
        public System.IntPtr pCryptProviderData;
        public bool fpCryptProviderDataTrustedUsage;
        public int idxSigner;
        public int idxCert;
        public bool fCounterSigner;
        public int idxCounterSigner;
        public int cStores;
        public System.IntPtr rghStores;
        public int cPropSheetPages;
        public System.IntPtr rgPropSheetPages;
        public int nStartPage;
    }
}
