using System.Runtime.InteropServices;
namespace SESealClientOcx
{
    [ComVisible(true)]
    [Guid("44E59BBC-815E-4C72-806E-FE85AAA3E822")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISESealClient
    {
        void SetUrlText(string strUrl, string pra);

        string Get_CopyRights();

        string Get_OcxLocation();

        string Get_Version();

        /// <summary>
        /// 获取本地加密数字证书：1、初始化(安装根证书) 2、存在证书
        /// 初始状态 status_getcert,"" 返回当前状态
        ///返回值 status_error_state，状态错误
        /// 安装根证书 status_installrootcert, 结果(0-成功,非0-失败)
        ///获取证书unCertContent, 证书Base64编码内容 
        ///证书签名S2C_Sign，server-签名值Base64码 ，
        ///状态 status_getcert,"" 返回当前状态 
        ///P/S.客户端安装根证书后，返回0(挂起)，同时状态status_getcert，需要等待操作，
        /// 服务器端相应后(确定证书认证通过，允许进行下一步操作)再次返回签名值
        /// </summary>
        /// <returns></returns>
        string GetLocalSignCert();

        /// <summary>
        /// 使用本地证书进行签名,签名格式为CAPICOM格式
        /// </summary>
        /// <param name="UnSignedData"></param>
        /// <returns></returns>
        string LocalCertSignData(string UnSignedData);

        /// <summary>
        /// 获取UKey签名证书：        
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conName"></param>
        /// <returns></returns>
        string GetUKeySignCert(string devName, string cspName, string conName);

        string CheckCertValid(string CertBase64);

        /// <summary>
        /// 验证服务器签名是否正确
        /// </summary>
        /// <param name="LoginServerCert"></param>
        /// <param name="LoginRandom"></param>
        /// <param name="ServerSignedData"></param>
        /// <returns></returns>
        string VerifySignedData(string LoginServerCert, string LoginRandom, string ServerSignedData);

        /// <summary>
        /// 使用UKey进行签名
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conName"></param>
        /// <param name="UnSignedData"></param>
        /// <returns></returns>
        string UKeySignedData(string devName, string cspName, string conName, string UnSignedData);

        /// <summary>
        /// 是否有指纹仪可用
        /// </summary>
        /// <returns></returns>
        string IsHasFingerDevice();

        /// <summary>
        /// 指纹比对
        /// </summary>
        /// <param name="urlFingerDB"></param>
        /// <returns></returns>
        string FingerLogin(string urlFingerDB);

        /// <summary>
        /// 指纹采集
        /// </summary>
        /// <param name="FingerDevId"></param>
        /// <returns></returns>
        string FingerRegister(string FingerDevId);

        /// <summary>
        /// 证书登录
        /// </summary>
        /// <returns></returns>
        string CertLogin();

        string CertLoginByPassword(string devName, string cspName, string conName, string password);

        /// <summary>
        /// 获取Windows证书库中证书进行证书登录
        /// </summary>
        /// <returns></returns>
        string GetWindowsCert();

        /// <summary>
        /// 获取服务器端的类型
        /// </summary>
        /// <returns></returns>
        string GetComponentType();

        string Get_LocalFileBase64();

        string Get_LocalImageBase64();

        string Get_ScanImageBase64();

        string SESeal_UsbKeyIsEnable();

        /// <summary>
        /// 获取USBKey中的用户证书
        /// </summary>
        /// <returns></returns>
        string SESeal_GetUserUKey();

        /// <summary>
        /// 初始化时获取USBKey中的制证证书
        /// </summary>
        /// <returns></returns>
        string SESeal_GetMakeCardUKey();

        /// <summary>
        /// 验证PIN值，并初始化USBKey
        /// </summary>
        /// <returns></returns>
        string SESeal_VerifyPIN(string devName, string cspName, string password);

        /// <summary>
        /// 获取UsbKey印章文件信息
        /// </summary>
        /// <returns></returns>
        string SESeal_GetUsbKeySESealXML(string devName, string cspName);

        /// <summary>
        /// 获取UsbKey印章文件信息，Json格式
        /// </summary>
        /// <returns></returns>
        string SESeal_GetUsbKeySESealJson(string devName, string cspName);

        string SESeal_GetUsbKeySESealASN(string devName, string cspName);

        /// <summary>
        /// 获取UsbKey印章文件信息(BASE64)
        /// </summary>
        /// <returns></returns>
        string SESeal_GetUsbKeySealInfo(string devName, string cspName);

        /// <summary>
        /// 使用UsbKey生成CSR
        /// </summary>
        /// <returns></returns>
        string CreateRequestCSR(string strCSPName, int alg, string subject);

        /// <summary>
        /// 离线请求时使用的安装证书函数(另加csp和algorithm参数)
        /// </summary>
        /// <returns></returns>
        string InstallCertOffLine(string strCSPName, string strContainerName, int alg, string strCert);
    }
}
