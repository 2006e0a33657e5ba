/*
 * Declares the managed entry points into two native libraries for a USB key and for electronic
 * seal data. The calls cover device listing and connection, applications, containers and files on
 * the key, PIN checks, certificates, keys, hashing, signing and encryption, and converting seal
 * and signature data between ASN and XML. No method has a managed body: each call goes straight to
 * a native export using Cdecl, and the class keeps no state. Every IntPtr handle therefore belongs
 * to the caller. Going by the class's own comments, ConnectDevAndBeginTransaction hands out the
 * card handle, and it is released through DisconnectDevAndRelease.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
namespace Zalriza.License
{
    /// <summary>
    /// A static class that holds only extern declarations, so there is no instance or shared
    /// managed state to protect. ComVisible(false) keeps these members from being exposed when the
    /// assembly is registered for COM.
    /// </summary>
    [ComVisible(false)]
    public static class CardApi
    {
        /// <summary>
        /// Every import in this class sets SetLastError to false, so the runtime never captures the
        /// thread's last Win32 error after these calls and Marshal.GetLastWin32Error tells nothing
        /// about them. The native library reports errors through this export and
        /// QueryLastErrorDetail instead. PreserveSig = true hands the raw return value back without
        /// turning it into an exception. Cdecl means the caller cleans the stack, so this must
        /// match how the native exports were built.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint QueryLastError();
        /// <summary>
        /// No CharSet is given, so the StringBuilder is marshalled as an ANSI character buffer that
        /// the native side can read and write in place. The bool result is marshalled by default as
        /// a 4-byte Win32 BOOL, where any nonzero value becomes true.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetDllResPath(StringBuilder dllPath);
        /// <summary>
        /// A string return makes the marshaller read the returned native pointer as an ANSI string
        /// (no CharSet is set) and copy it into a managed string. The runtime then releases the
        /// native pointer with CoTaskMemFree, so the pointer must come from memory that call can
        /// free.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern string QueryLastErrorDetail();
        //枚举CSP名字，多个CSP名字之间用“|”分开
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetDevs(Byte[] bDevCSPs);
        //枚举CSP支持的设备,多个设备名之间用“|”分开
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ListHWNamesByCsp(Byte[] bDevNames, StringBuilder szCSPName);
        //连接设备（指定设备和CSP），可用于发行
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConnectDev(
            Byte[] bDevNames
             , StringBuilder szCSPName
             , ref IntPtr hDev);
        //枚举设备(一个CSP先枚举，然后CSP）
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ListHW(StringBuilder szUKeyName);
        //连接&开启事务,hCard是句柄，如果不操作请及时释放
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConnectDevAndBeginTransaction(StringBuilder UKeyName, ref IntPtr hCard);
        //停止事务&断开连接
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 DisconnectDevAndRelease(IntPtr hCard);
        //获取设备序列号
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetSerialID(IntPtr hCard, Byte[] SerialID);
        //设备认证
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 DevAuth(IntPtr hCard, string dev_auth_key);
        //设备认证密钥修改，规则是16位HEX
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ChangeDevAuthKey(IntPtr hCard, string new_auth_key);
        //设备标签设置
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SetDevLabel(IntPtr hCard, string devlabel);
        //获取设备信息;信息是二进制数组，需要基于协议转换
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetDevInfo(IntPtr hCard, ref Byte devInfo);
        //删除应用
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 DeleteApplication(IntPtr hCard, string appName);
        //创建应用
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CreateApplication(IntPtr hCard, string appName, string adminPin, int ulAdminRetryTimes, string userPin, int ulUserRetryTimes);
        //1.1	获取应用名
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetApplicationName(IntPtr hCard, ref Byte appName, ref Int32 ulAppNameLen);
        //1.2	获取容器名
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetContainerName(IntPtr hCard, string appName, ref Byte conName, ref Int32 ulConNameLen);
        //1.3	创建容器
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CreateContainer(IntPtr hCard, string appName, string conName);
        //1.4	删除容器
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 DeleteContainer(IntPtr hCard, string appName, string conName);
        //1.5	获取用户PIN码的信息
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetUserPINInfo(IntPtr hCard, string appName, ref Int32 pulMaxRetryCount, ref Int32 pulRemainRetryCount, ref Boolean isDefaultPin);
        //1.6	获取管理员PIN码的信息
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetAdminPINInfo(IntPtr hCard, string appName, ref Int32 pulMaxRetryCount, ref Int32 pulRemainRetryCount, ref Boolean isDefaultPin);
        //1.7	获取应用下文件名列表
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetUKeyFilesName(IntPtr hCard, string appName, ref Byte filesName, ref Int32 ulFilesNameLen);
        //1.9	删除文件
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 DeleteUKeyFile(IntPtr hCard, string appName, string fileName);
        //1.10	创建文件
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CreateUKeyFile(IntPtr hCard, string appName, string fileName, uint dwFileSize, uint ulReadRights, uint ulWriteRights);
        //1.11	写文件
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WriteUKeyFile(IntPtr hCard, string appName, string fileName, Byte[] data, uint dataLen);
        //1.12	读文件 用户需要确保文件大小->包括写入时
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ReadUKeyFile(IntPtr hCard, string appName, string fileName, Byte[] data, ref uint dataLen);
        //1.13	获取文件信息
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetUKeyFileInfo(IntPtr hCard, string appName, string fileName, ref Byte devInfo);
        /// <summary>
        /// This DllImport attribute applies to the extern declaration below even though a comment
        /// line sits between them, because C# attaches attributes to the next declaration whatever
        /// comments come before it. The Byte[] crosses as a pointer to its first element, pinned
        /// for the duration of the call. The length goes by reference, so the native side can both
        /// read it and write it back.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        //2.1	取登录用户私钥证书container名
        public static extern Int32 GetKeyContainerName(IntPtr hCard, Byte[] KeyContainerName, ref UInt32 KeyContainerNameLen);
        //2.2	写私有文件
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WriteFileToUKey(IntPtr hCard, UInt32 fileID, Byte[] data, UInt32 dataLen);
        //2.3	写公开文件
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WriteCommonFileToUKey(IntPtr hCard, UInt32 fileID, Byte[] data, UInt32 dataLen);
        //2.4	获取文件大小
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetFileSizeFromUKey(IntPtr hCard, UInt32 fileID, ref UInt32 dataLen);
        //2.5	文件是否存在
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 FileIsExist(IntPtr hCard, StringBuilder fileName, ref UInt32 dataLen);
        //2.6	读文件
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ReadFileFromUKey(IntPtr hCard, UInt32 fileID
            , Byte[] data
            , ref UInt32 dataLen);
        //2.7	读公开文件
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ReadCommonFileFromUKey(IntPtr hCard, UInt32 fileID, Byte[] data, ref UInt32 dataLen);
        //2.8	删除文件
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 DeleteFileFromUKey(IntPtr hCard, UInt32 fileID);
        //2.9	用户PIN码验证
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 VerifyUserPincode(IntPtr hCard, string pin, ref UInt32 dwRetryNum);
        //2.10 管理员PIN码验证
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 VerifyAdminPincode(IntPtr hCard, string pin, ref UInt32 dwRetryNum);
        //2.11 用户PIN码修改
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ChangeUserPincode(IntPtr hCard, string oldPin, string newPin, ref UInt32 dwRetryNum);

        #region 国密标志位使用
        /// <summary>
        /// A private int-backed enum, so code outside this class cannot name it and passes plain
        /// Int32 values to the algorithm parameters. The values are written out explicitly, so
        /// casting a member to int gives a fixed number from 0 to 4, whatever order the members are
        /// listed in.
        /// </summary>
        private enum CertAlgEnum : int
        {
            /// <summary>
            /// Zero, so it is also default(CertAlgEnum). A field of this type that is never
            /// assigned reads as SM2.
            /// </summary>
            SM2 = 0,            // 国密
            /// <summary>
            /// Casting this member to int gives 1. Casting 1 back to CertAlgEnum gives this member
            /// again.
            /// </summary>
            SHA1 = 1,
            /// <summary>
            /// Casting this member to int gives 2. Reordering the lines would not change that,
            /// because the value is written out.
            /// </summary>
            SHA256 = 2,
            /// <summary>
            /// RSA2048 is 3 and RSA1024 is 4, so numeric order does not follow key size. Compare
            /// members by identity, not by greater or less than.
            /// </summary>
            RSA2048 = 3,
            /// <summary>
            /// The highest defined value. C# allows casting any int to this enum, so for example
            /// (CertAlgEnum)7 is a legal unnamed value. Range checks must be done explicitly.
            /// </summary>
            RSA1024 = 4
        };
        #endregion
        //2.12 读证书
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ReadCertFromUKey(IntPtr hCard, StringBuilder pszContainerName, Byte[] Cert, ref UInt32 CertLen);
        //2.13 读加密证书
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ReadEncryptCertFromUKey(IntPtr hCard, StringBuilder pszContainerName, Byte[] Cert, ref UInt32 CertLen);
        //2.14公钥数据导出
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ExportPublicKey(IntPtr hCard, StringBuilder pszContainerName, Boolean isSign, Byte[] publickeyData, ref UInt32 publickeyLen);
        //2.15 签名
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ComputeRSASignature(IntPtr hCard, StringBuilder pszContainerName
            , byte[] hashBytes, Int32 hashLen
            , byte[] signature, ref UInt32 sigLen);
        //2.16 不依赖证书ECC加密
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ExtECCEncrypt(IntPtr hCard, StringBuilder pszContainerName, Boolean isSignature, Byte[] dataBytes, UInt32 dataLen, Byte[] cipherData, ref UInt32 cipherDataLen);
        //2.16.1 不依赖证书ECC加密By密钥对证书
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ExtECCEncryptByPemCert(IntPtr hCard, Byte[] cert, UInt32 certLen, Byte[] dataBytes, UInt32 dataLen, Byte[] cipherData, ref UInt32 cipherDataLen);
        //2.16.2 不依赖证书ECC加密By密钥对
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ExtECCEncryptByPublicKey(IntPtr hCard, Byte[] pubKey, UInt32 pubKeyLen, Byte[] dataBytes, UInt32 dataLen, Byte[] cipherData, ref UInt32 cipherDataLen);
        //2.16.3 不依赖证书ECC解密By私钥对
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ExtECCDecryptByPrivateKey(IntPtr hCard, Byte[] priKey, UInt32 priKeyLen, string password, Byte[] cipherData, UInt32 cipherDataLen, Byte[] data, ref UInt32 dataLen);
        //2.17 不依赖证书ECC解密
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ExtECCDecrypt(IntPtr hCard, StringBuilder pszContainerName, Boolean isSignature, Byte[] cipherData, UInt32 cipherDataLen, Byte[] data, ref UInt32 dataLen);
        //2.18 写P12私钥证书
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ImportPfxCert(IntPtr hCard, String pfxFile, String pfxPasswd, String containerName, Boolean bSignFlag);
        //2.19 私钥证书解析
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 AnalyzePFXFile(String pfxFile, String pfxPasswd,
            byte[] pubKey,
            byte[] priKey,
            byte[] cert,
            ref Int64 certLen, ref Int64 keyType);

        #region 印章验章部分
        //3.1	签章实现
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_SESealDataToASN(Byte[] asnSealInfoData, Int32 dwASNDataLen, Byte[] certData, Int32 dwCertLen, Byte[] signData, Int32 dwSignDataLen, ref Byte asnSESealData, ref Int32 dwAsnDataLen, Int32 certAlgorithm);
        //3.2	印章数据解释(新旧编码同时适用)
        [DllImport("DllSESealParse.dll", EntryPoint = "SESealParse_SESealDataASNToXml", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_OldSESealDataASNToXml(Byte[] asnSealData, UInt32 dwASNDataLen
            , ref Byte xmlSESealData);
        /// <summary>
        /// Uses the same EntryPoint as SESealParse_OldSESealDataASNToXml above. Both managed names
        /// therefore bind to one native export in the same library and run identical native code,
        /// and only the C# name differs. The ref Byte output is the usual buffer idiom: passing ref
        /// buffer[0] gives the native side the address of the array's first element. The caller
        /// must size that array, because no capacity is passed.
        /// </summary>
        [DllImport("DllSESealParse.dll", EntryPoint = "SESealParse_SESealDataASNToXml", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_NewSESealDataASNToXml(Byte[] asnSealData, UInt32 dwASNDataLen
            , ref Byte xmlSESealData);
        /// <summary>
        /// Returns an Int32 code rather than a Boolean, unlike the parse functions around it, so
        /// callers must compare it against the library's codes instead of testing true or false.
        /// CharSet.Unicode only affects string and char parameters, and this signature has none.
        /// With ExactSpelling false it does make the runtime try a W-suffixed export name before
        /// the plain one.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SESealParse_VerifySESealASNData(Byte[] asnSealData, Int32 dwASNDataLen);
        /// <summary>
        /// Has the same native name as the export bound at the two declarations above, but this one
        /// is loaded from the other native library. Its length is Int32 rather than UInt32, so
        /// which declaration is called decides which implementation runs. The XML output again goes
        /// through a caller-sized buffer passed as ref to its first byte.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_SESealDataASNToXml(Byte[] asnSealData, Int32 dwASNDataLen
            , ref Byte xmlSESealData);
        //3.3	创建印章接口
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_SESealInfoDataXmlToASN(Byte[] xmlSealInfo
            , Byte[] publicKey
            , ref Byte asnSealInfoData, ref Int32 dwASNDataLen);
        //3.4	印章制作相关
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_SESealInfoDataASNToXml(Byte[] asnSealInfoData, Int32 dwASNDataLen
            , ref Byte xmlSealInfo);
        /// <summary>
        /// Takes the XML as raw bytes, so the caller chooses the text encoding and the marshaller
        /// never sees characters. The result comes back in two parts: bytes written through the ref
        /// Byte buffer pointer, and a length through the ref Int32. The caller reads only that many
        /// bytes from its array afterward.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_SESealXmlToASN(Byte[] xmlSealInfo, ref Byte asnSealInfoData, ref Int32 dwASNDataLen);
        /// <summary>
        /// Its output is a byte buffer plus an Int32 length. That is the same shape as the
        /// asnUnSignSealData and dwAsnLen pair that SESealParse_SignSESealToASN takes, so the
        /// buffer and the returned length can be passed straight on.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_UnSignSESealXmlToASN(Byte[] sealXmlData, ref Byte asnSealData, ref Int32 dwASNDataLen);
        /// <summary>
        /// A Byte[] crosses as a bare pointer, so each array's extent reaches the native side only
        /// through the Int32 that follows it. For example, a 512-byte certificate array whose real
        /// content is 300 bytes must be passed with signCertDataLen = 300, not the array's Length.
        /// certAlgorithm is a plain Int32 because CertAlgEnum is private.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_SignSESealToASN(Byte[] asnUnSignSealData, Int32 dwAsnLen
            , Byte[] signCertData, Int32 signCertDataLen, Int32 certAlgorithm
            , Byte[] signData, Int32 signDataLen
            , ref Byte asnSealData, ref Int32 dwASNDataLen);
        /// <summary>
        /// Unlike dataHash and signCert, timeInfo and propertyInfo have no length argument. How
        /// many bytes the native side reads from them is therefore set by the native code alone,
        /// not by this signature. The encoded result comes back through the caller-sized buffer and
        /// the ref Int32 length.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_TBSSignDataToASN(Byte[] asnSESealData, Int32 dwAsnSESealDataLen
            , Int32 version, Byte[] timeInfo
            , Byte[] dataHash, Int32 dataHashLen, Byte[] propertyInfo, Byte[] signCert, Int32 signCertLen, Int32 signatureAlgorithm
            , ref Byte cASNData, ref Int32 dwDataLen);
        /// <summary>
        /// Takes the unsigned data and the signature bytes, each with its own Int32 length. Unlike
        /// SESealParse_SignSESealToASN, it has no certificate or algorithm arguments, so those must
        /// already be inside the unsigned data.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_SESignatureToASNByUnSign(Byte[] asnUnSignData, Int32 dwUnSignDataLen
            , Byte[] signData, Int32 dwSignDataLen
            , ref Byte cASNData, ref Int32 dwDataLen);
        /// <summary>
        /// Accepts the same inputs as SESealParse_TBSSignDataToASN plus the signature bytes and
        /// their length, so the signed result can be produced in one call. timeInfo and
        /// propertyInfo again carry no length, and the output uses the same caller-sized buffer
        /// with a ref Int32 length.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_SESignatureDataToASN(Byte[] asnSESealData, Int32 dwAsnSESealDataLen
            , Int32 version, Byte[] timeInfo, Byte[] dataHash, Int32 dataHashLen
            , Byte[] propertyInfo, Byte[] signCert, Int32 signCertLen
            , Byte[] signatureData, Int32 dwSignatureDataLen, Int32 signatureAlgorithm
            , ref Byte cASNData, ref Int32 dwDataLen);
        /// <summary>
        /// Only a ref Byte is passed for the XML output, with no capacity or length argument. The
        /// caller's array must already be big enough for whatever the native side writes, and the
        /// end of the XML can't be read from a returned length.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_SESignatureDataASNToXml(Byte[] asnSESealData, Int32 dwAsnSESealDataLen, ref Byte xmlSignatureInfo);
        /// <summary>
        /// Each ref Byte output must be passed as ref to the first element of a caller-allocated
        /// array, and each such array is pinned while the call runs. The ref Int32 lengths next to
        /// a buffer let the native side report how much it wrote. timeInfo, propertyInfo and
        /// signatureAlgorithm have no length of their own. version is a single Int32 written
        /// directly.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESealParse_DecodeSESignatureASNData(Byte[] asnSealSignatureData, Int32 dwASNLen
            , ref Byte bTBSignData, ref Int32 dwTBSignDataLen, ref Byte bSignData, ref Int32 dwSignDataLen
            , ref Int32 version, ref Byte bSESealData, ref Int32 dwSESealDataLen, ref Byte timeInfo, ref Byte bHashData, ref Int32 dwHashDataLen
            , ref Byte propertyInfo, ref Byte certData, ref Int32 certDataLen, ref Byte signatureAlgorithm);
        #endregion
        #region 授权模式下印章操作相关
        //4.1 生成授权凭据
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SESeal_MakeSESealEncryptAuth(Byte[] xmlSESealInfo, ref Byte authInfoBase64);
        /// <summary>
        /// Runs the opposite direction from SESeal_MakeSESealEncryptAuth: Base64 auth bytes go in
        /// and XML comes out. Both sides are byte arrays, so the caller chooses the encoding of the
        /// Base64 text. The XML lands in a caller-sized buffer with no length returned.
        /// </summary>
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SESeal_MakeSESealDecryptAuth(Byte[] authInfoBase64, ref Byte xmlSESealInfo);
        //4.2	印章盖章制作
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SESeal_MakeByAuth(Byte[] authInfoBase64, Byte[] asnSESealInfoBase64, ref Byte asnSESealBase64);
        //4.3	印章制作
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SESeal_SESealInfoDataXmlToASNByAuth(Byte[] authInfoBase64, Byte[] xmlSealInfo
            , ref Byte asnSealInfoData, ref Int32 dwASNDataLen);
        #endregion
        //5.1 客户端设备使用情况
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 HNCA_HSUsbKeyIsEnable(String strCSPName);
        //5.2 客户端上传印章
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 HNCA_HSUploadSESealFromKey(String strCSPName, ref Byte bASNData, ref Int32 dwDataLen);
        //5.3 客户端用户证书信息
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 HNCA_HSUsbKeyGetCertInfo(String strCSPName, ref Byte bCertInfoData);

        //5.4创建 SM2 签名--CSR请求
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CreateSM2RequestCSR(String strCSPName, String subject, ref Byte csrData, ref UInt32 csrDataLen);

        //5.5下载证书
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 InstallCert(StringBuilder strCert);
        //5.6 请求CSR请求
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CreateRequestCSR(String strCSPName, Int32 alg,
            String subject, ref Byte containerName,
            ref Byte csrData, ref UInt32 csrDataLen);
        //5.7对接-下载证书
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 InstallCertOffLine(String strCSPName,String strContainerName, Int32 alg, StringBuilder strCert);

        //5.8 BASE64解码
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Base64Decode(String sourceDataBase64, ref Byte destData, ref Int32 dwDataLen);
        //5.9 BASE64编码
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Base64Encode(String sourceData, Int32 dwSourceDataLen, ref Byte destData, ref Int32 dwDataLen);
        //5.10 私钥数据导出
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 getPrivateKey(Byte[] pbPriCert, Int32 nbPriCert
            , String priPassword, Byte[] priKeyBlob, ref UInt32 priKeyBlobLen);
        //5.11 公钥数据导出
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 getPublicKey(Byte[] pbPubCert, Int32 nbPubCert, Byte[] pubKeyBlob, ref UInt32 pubKeyBlobLen);
        //5.12 SM3摘要计算
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ComputeSM3(Byte[] pbCert, Int32 nbCert
            , Byte[] strPdfText, Int32 nPdfTextLen
            , Byte[] hash);
        //5.13 SM2签名
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SM2Signature(Byte[] pbPriCert/*私钥数据*/, Int32 nbPriCert/*私钥数据大小*/
            , String priPassword/*证书密码*/, Byte[] hash/*摘要值*/
            , Byte[] signature, ref UInt32 sigLen);
        //5.14 SM2验签
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 VerifySM2Signature(Byte[] signature/*SM2中0x04直接获取*/
                                                            , Byte[] strPdfText, Int32 nPdfTextLen
                                                            , Byte[] pbCert, Int32 nbCert
                                                            );

        //5.15 生成随机数
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GenRandom_Ukey(IntPtr hCard
            , Byte[] pbRandom, Int32 ulRandomLen);
        //5.16 SM3摘要计算
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SM3Hash_Ukey(IntPtr hCard
            , Byte[] text, Int32 nTextLen
            , Byte[] hash, ref UInt32 hashLen);

        //5.17 去除SM3摘要中GetByte之类的
        [DllImport("ZySESeal.dll", ExactSpelling = false, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ComputeSM2Signature(IntPtr hCard, StringBuilder pszContainerName
            , byte[] hashBytes
            , byte[] signature, ref UInt32 sigLen);
    }
}
