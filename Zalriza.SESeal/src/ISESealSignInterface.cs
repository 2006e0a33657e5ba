/*
 * Declares a smaller dual COM contract for login, key detection, and seal signing and
 * verification, where every member except SetUrlText returns its result as a string.
 */
using System.Runtime.InteropServices;

namespace Zalriza.SESeal
{
    [Guid("187C277D-3E76-4FD9-99BC-7FE14DAE8A0F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISESealSignInterface
    {
        void SetUrlText(string strUrl, string pra);
        string Get_CopyRights();
        string Get_OcxLocation();
        string Get_Version();

        string Get_LocalFileBase64();
        string Get_LocalImageBase64();
        string Get_ScanImageBase64();

        string IsHasFingerDevice();
        string FingerLogin(string urlFingerDB);
        string FingerRegister(string FingerDevId);
        string CertLogin();
        string GetWindowsCert();
        string GetComponentType();
        string SESeal_UsbKeyIsEnable();
        string SESeal_GetMakeCardUKey();
        string SESeal_GetSignature(string uuid);
        string SESealSign_Signature(string uuid, string unSignData);
        /// <summary>
        /// Verification needs the original unsigned data alongside the signed seal data, so callers
        /// must keep both.
        /// </summary>
        string SESealSign_Verify(string unSignData, string signSESealData);
    }
}
