/*
 * Declares the dual COM contract that script and native clients call for seal encoding and
 * decoding, writing seals to and reading them from USB keys, certificate login and signing,
 * fingerprint and camera capture, and text encoding. Almost every member takes and returns plain
 * strings, so seals, certificates and files cross the boundary as text; parameter names mark where
 * that text is Base64 or XML. Most key calls name the key by a devName and cspName pair, adding
 * conName where a container is involved.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalriza.SESeal
{
    /// <summary>
    /// The fixed GUID is the identity COM clients bind to. Because the interface is dual, members
    /// are reached by name through IDispatch and by vtable slot in declaration order. Changing the
    /// GUID, or inserting, removing or reordering members, breaks vtable clients that are already
    /// built.
    /// </summary>
    [Guid("06EB1623-0EE6-40A8-A007-1C629A64E57D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISESealInterface
    {
        /// <summary>
        /// This is one of only two void members, the other being SetScanPara, so callers get no
        /// result back from it.
        /// </summary>
        void SetUrlText(string strUrl, string pra);
        string Get_CopyRights();
        string Get_OcxLocation();
        string Get_Version();
        string GetUSBKeyAuthInfo();
        string WriteUSBKeyAuthInfo(string xmlUserInfo);
        string UKeyChangPassword(string devName, string cspName);
        /// <summary>
        /// This is the only member returning bool. Its parameters come cspName first, then devName,
        /// the reverse of the other key calls.
        /// </summary>
        bool UKeyIsExist(string cspName, string devName);
        string GetLocalSignCert();
        string LocalCertSignData(string UnSignedData);
        string GetUKeySignCert(string devName, string cspName, string conName);
        string CheckCertValid(string CertBase64);
        string VerifySignedData(string LoginServerCert, string LoginRandom, string ServerSignedData);
        string UKeySignedData(string devName, string cspName, string conName, string UnSignedData);
        string IsHasFingerDevice();
        string FingerLogin(string urlFingerDB);
        string FingerRegister(string FingerDevId);
        string CertLogin();
        string CertLoginByPassword(string devName, string cspName, string conName, string password);
        string GetWindowsCert();
        string GetComponentType();
        string Get_LocalFileBase64();
        string Get_LocalImageBase64();
        string Get_ScanImageBase64();

        string SESeal_UsbKeyIsEnable();
        string SESeal_GetUserUKey();
        string SESeal_GetMakeCardUKey();
        string SESeal_ChangePassword(string devName, string cspName,string oldPassword, string password);
        string SESeal_VerifyPIN(string devName, string cspName, string password);
        string SESeal_EncodeUnSignSESeal(string xmlSESealStr);
        string SESeal_DecodeSESeal(string asnDataBase64);
        string SESeal_MakeSESeal(string devName, string cspName, string conName, string SESealInfoAsnDataBase64);
        string SESeal_DownloadSealInfoAndSESeal(string devName, string cspName, string conName,
                                                    string SESealInfoXML, string SESealAsnDataBase64);
        string SESeal_DownloadSealInfo(string devName, string cspName, string SESealInfoXML);
        string SESeal_DownloadSESealASN(string devName, string cspName, string SesealASNBase64);

        string SESeal_GetUsbKeySESealJson(string devName, string cspName);
        string SESeal_GetUsbKeySESealXML(string devName, string cspName);
        string SESeal_GetUsbKeySESealASN(string devName, string cspName);
        string SESeal_GetUsbKeySealInfo(string devName, string cspName);
        string SESeal_AgentMakeSeal(string xmlData);
        string SignPdfFile(string devName, string cspName, string paramSign);
        string CertSignFile(string devName,string cspName,string dataB64);
        string CreateRequestCSR(string strCSPName, int alg, string subject);
        string InstallCertOffLine(string strCSPName, string strContainerName, int alg, string strCert);

        void SetScanPara();
        string CallCamera(string type);
        string GetIDCard();
        string GetBar2Code(string imgBase64);
        string hex_encode(string data);
        string hex_decode(string dataHex);
        string base64_encode(string data);
        string base64_decode(string dataB64);
    }
}
