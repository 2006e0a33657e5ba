/*
 * Declares the COM-facing contract for PDF work: loading a source PDF from a path or Base64 bytes,
 * preparing and applying signatures, inspecting and deleting existing ones, merging, converting
 * other formats to PDF, and encryption. Most members return an int status or a string, types that
 * late-bound script callers can pass easily. Several members take no file argument, so they rely
 * on state the implementing object keeps between calls. This declaration does not enforce any
 * order for those calls.
 */
using System;
using System.Runtime.InteropServices;

namespace JhPdfSignLib
{
    /// <summary>
    /// Fixed interface identifier for COM registration. With no InterfaceType attribute, interop
    /// exposes a dual interface: early-bound clients depend on member order in the vtable, and
    /// late-bound clients depend on the DispId numbers. Reordering members, changing this GUID or
    /// renumbering breaks callers that are already compiled.
    /// </summary>
    [Guid("108F577C-2188-49E4-A507-0F0DDE03A563")]
    public interface PDFSignInterface
    {
        /// <summary>
        /// Each DispId must stay unique. Numbers run 1 to 47, then the extension group continues at
        /// 80 to 93, so 48 to 79 are unused here.
        /// </summary>
        [DispId(1)]
        int SetReader(String srcFile, String srcPwd);
        [DispId(2)]
        int SetSignatureInfo(String xmlInfo);
        [DispId(3)]
        int CreateSignStamper();
        /// <summary>
        /// Takes no path or data argument, so its result comes from state held by the implementing
        /// object rather than from its arguments.
        /// </summary>
        [DispId(4)]
        String GetFileContent();
        [DispId(5)]
        int AddSignData(String signResultB64, String hashB64);
        [DispId(6)]
        String GetOutputB64();

        [DispId(7)]
        int SetReaderByte(String srcByteB64);
        [DispId(8)]
        String GetSignDate();  

        
        //关键字检索
        [DispId(9)]
        String SearchKeyword(string fileName, string keyword);

        [DispId(10)]
        String GenerateImage(string textContent, int fontType, float fontSize, string color,
            float imgWidth,float imgHeight);

        [DispId(11)]
        string GetAllSignature(string filePath);
        [DispId(12)]
        int IsSignature(string filePath, int xrefId);

        //获取签章信息
        [DispId(13)]
        String GetSignatureInfo(string filePath, int xrefId);

        //获取签章证书信息
        [DispId(14)]
        String GetSignCert(string filePath,int xrefId);

        [DispId(15)]
        int DeleteSignature(string filePath,int xrefId,String certB64);
        //添加二维码图片
        [DispId(16)]
        String AddQRCode(string filePath, string text,int page,float posX,float posY, int xrefId);

        //Word转Pdf
        [DispId(17)]
        int ConvertWordToPdf(string srcFilePath, string dstFilePath);

        //通过插件Word转PDF
        [DispId(18)]
        int ConvertWordToPdfByPlugin(string sourceFilePath,string destFilePath);

        //Tif转Pdf
        [DispId(19)]
        int ConvertTifToPdf(string sourceFilePath, string destFilePath);

        //图片转PDF
        [DispId(20)]
        int ConvertPicToPdf(string sourceFilePath, string destFilePath);

        //WPS转PDF
        [DispId(21)]
        int ConvertWPSToPdf(string sourceFilePath, string destFilePath);
        
        [DispId(22)]
        String GetFileContentHash();

        [DispId(23)]
        string GetSignatureByFilter(string filePath, string page, string type);

        //添加图片水印
        [DispId(24)]
        int AddWaterMark(string fileName, string outPath, string imgB64, int x, int y);

        /// <summary>
        /// GetMergeInfo, ClearMergeInfo and GetMergeHash likewise take no arguments and work on
        /// merge state that the implementing object keeps between calls.
        /// </summary>
        [DispId(25)]
        string GetMergeInfo();

        [DispId(26)]
        int ClearMergeInfo();

        [DispId(27)]
        int mergePdf(string fileName,string password,string mergeInfo,string resulFilePath);
        //合并PDF文件方法
        [DispId(28)]
        int MergePdfFile(string srcFile1,string srcFile2,string dstFile);

        //时间戳签章
        [DispId(29)]
        string AddTimestamp(string signRes, string tsURL);

        //当前合并hash
        [DispId(30)]
        string GetMergeHash();

        [DispId(31)]
        int AddMergeSignData(string signResult);

        //获取页码
        [DispId(32)]
        int GetPageNum(string filePath);

        [DispId(33)]
        string GetAllSignatureOld(string filePath);

        [DispId(34)]
        string GetAllSignatureField(string filePath);

        [DispId(35)]
        int GetSignatureProgress();
        [DispId(36)]
        int SetOutputToPdf(string pdfpath);

        [DispId(37)]
        int DeleteAllSignature(string filePath, string xrefIds);

        [DispId(38)]
        int AddSignImage(string sourceFilePath,string despeFilePath,string infos);

        [DispId(39)]
        int SetFingerSign(string sourceFilePath,string despeFilePath,string picPath,string contact,int pageNo,int posX,int posY,int width,int height);

        [DispId(40)]
        String GetFingerTemplate(string filePath, int xrefId);

        [DispId(41)]
        int DeleteFingerSign(string filePath, int xrefId);

        [DispId(42)]
        int GetSignNum(string filePath);

        [DispId(43)]
        Boolean MakeOutputB64AndLoad2Reader();

        [DispId(44)]
        int SetPdfPassword(string password);

        [DispId(45)]
        int SetProjectFlag(int nFlag);

        [DispId(46)]
        string GetAllSignId(string filePath);

        /// <summary>
        /// Declared as an ordinary member rather than inherited from IDisposable, so COM callers
        /// reach it through the interface like any other method.
        /// </summary>
        [DispId(47)]
        void Dispose();


        /***印章-SE签扩展接口**/
        [DispId(80)]
        string GetSESealInfo();
        /// <summary>
        /// Under default interop marshaling, the byte arrays cross COM as byte SAFEARRAYs and the
        /// DateTime as an OLE DATE. The caller receives the signature only through the by-reference
        /// out argument, returned alongside the bool result.
        /// </summary>
        [DispId(81)]
        bool PdfGenSig(byte[] rawData, byte[] digest, byte[] hash, DateTime now, out byte[] sig);
        [DispId(82)]
        bool GetAuthenicatedAttribute(byte[] rawData, byte[] hash, DateTime now, out byte[] authenticatedAttributeBytes);
        [DispId(83)]
        string GetFileContentHash2();
        [DispId(84)]
        byte[] GetFileContentByte();


        [DispId(85)]
        String GetQRCodeBase64(string text);

        /// <summary>
        /// Returns a 64-bit value, unlike the int xrefId parameters elsewhere, so a result passed
        /// back to those methods has to fit in an int.
        /// </summary>
        [DispId(86)]
        long GetLastSignatureXrefId(string filePath);

        [DispId(87)]
        int SetSystemConfig(string configParams);

        [DispId(88)]
        int VerifyPdfIsChange(string filePath);

        [DispId(89)]
        int  ChangeSignImgStatus(string filePath,string outputFile);

        //验证文件PDF文件密码
        [DispId(90)]
        int PdfIsEncrypted(string srcFile, string userPassWord);

        //PDF文件加密
        [DispId(91)]
        int PdfEncrypt(string srcFile, string desFile, string userPassWord);

        //解密文件
        [DispId(92)]
        int PdfDecrypt(string srcFile, string userPassWord, string desFile);

        [DispId(93)]
        string CheckSignAuth(string configParams);
    }
}
