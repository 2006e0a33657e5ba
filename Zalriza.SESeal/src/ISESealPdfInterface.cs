/*
 * Declares the dual COM contract for a PDF signing component: opening, paging, printing, hashing,
 * saving and posting a document, plus seal, certificate and key calls shared in part with the
 * other seal interfaces. Document members such as PageUp, Save, PageCount and GetFileContentMd5
 * take no file argument. The implementing object must therefore keep the file opened by LoadFile
 * between calls.
 */
using System.Runtime.InteropServices;

namespace Zalriza.SESeal
{
    /// <summary>
    /// This GUID differs from the other seal interfaces, so each contract is registered and queried
    /// on its own. Reordering members breaks vtable clients that are already built.
    /// </summary>
    [Guid("2A5BA55F-19FF-4089-8C90-2EE2DF545721")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISESealPdfInterface
    {
        void SetUrlText(string strUrl,string pra);
        string Get_CopyRights();
        string Get_OcxLocation();
        string Get_Version();
        string GetComponentType();
        string Get_LocalFileBase64();
        string Get_LocalImageBase64();
        string Get_ScanImageBase64();

        string SESeal_UsbKeyIsEnable();
        string SESeal_GetMakeCardUKey();
        string SESeal_VerifyPIN(string devName, string cspName, string password);
        string SESeal_EncodeSESealInfo(string devName, string cspName ,string conName,string xmlData);
        string SESeal_MakeSESeal(string devName, string cspName,string conName, string SESealInfoAsnDataBase64);
        string SESeal_DownloadSealInfoAndSESeal(string devName, string cspName, string conName, string SESealInfoXML,
                                                string SESealAsnDataBase64);
        string SESeal_DownloadSealInfo(string devName, string cspName, string SESealInfoXML);
        string SESeal_DownloadSESealASN(string devName, string cspName, string SesealASNBase64);

        string SESeal_GetUsbKeySESealXML(string devName, string cspName);
        string SESeal_GetUsbKeySESealASN(string devName, string cspName);
        string SESeal_GetUsbKeySealInfo(string devName, string cspName);

        string SESeal_DecodeSESeal(string asnDataBase64);

        string VerifyLocalCertAuth();
        string VerifyServerCertAuth();
        string GetWindowsCert();
        string CertAuthLogin();
        string CertLogin();
        /// <summary>
        /// COM cannot give two members one name, so the type library exporter renames this second
        /// CertLogin with a decorated name such as CertLogin_2, and script clients must call it by
        /// that name.
        /// </summary>
        string CertLogin(string certBase64);
        string LoadFile(string fileName);
        string Save();
        string SaveTo(string fileName);
        string CloseFile();
        string PageUp();
        string PageDown();
        void SetPageMode(int iMode);
        void ShowToolBar(bool flag);
        bool GetToolBar();
        bool GetMenuBar();
        void ShowMenuBar(bool flag);
        string GetFileContentMd5();
        string GetFileContentSHA1();
        void HttpInit();
        void AddPostString(string name, string value);
        string PostFile(string url);
        int PageCount();
        string PageJumpTo(int pageNum);
        string PrintPdf();
        bool isSignFinished();
        string GetSignPdfFileBase64();
        string CreateRequestCSR(string strCSPName, int alg, string subject);
        string InstallCertOffLine(string strCSPName, string strContainerName, int alg, string strCert);
    }
}
