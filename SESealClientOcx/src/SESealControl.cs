/*
 * Exposes the control's methods to a hosting page and answers each call with a string. Most
 * methods forward straight to SESealOper, CertOper, FingerDev or Base64Oper and return their
 * result unchanged. The rest build JSON-shaped text by hand in the form {"Code","Reason","Data"},
 * where Code 0 means success, -1 means failure and -2 means the user cancelled. The file, image,
 * scan and fingerprint methods open a modal dialog, wait for it to close, read the result from the
 * form and then dispose it. LoadProductAuth reads a serialized license file next to the host
 * executable and reports the "pdf" product entry.
 */
#define DEBUG_LOG

using System;
using System.Text;
using Newtonsoft.Json;
using Zalriza.Common;
using System.IO;
using System.Windows.Forms;

namespace SESealClientOcx
{
    public partial class SESealControl
    {
        #region public fun
        /// <summary>
        /// Get_OcxLocation 获取ocx控件文件路径
        /// 
        /// </summary>
        /// <returns> 
        /// {"Code":0, "Reason":"成功", "Data":"d:\xxx"}
        /// </returns>
        public string Get_OcxLocation()
        {
            string strFilePath = System.IO.Path.GetDirectoryName(new System.Uri(this.GetType().Assembly.CodeBase).LocalPath);
            // Backslashes are doubled so that a JSON parser reads the original path back: C:\ocx
            // is written as "C:\\ocx".
            string strReturn = "{\"Code\":0, \"Reason\":\"成功\", \"Data\":\"" + strFilePath.Replace("\\", "\\\\") + "\"}";
            return strReturn;
        }
        /// <summary>
        /// 获取版权信息,用于取得OCX制造商信息
        /// </summary>
        /// <returns>返回字符串类型版权信息 {"Code":0, "Reason":"成功", "Data":"SESealClientOcx by meltatec.com"}</returns>
        public string Get_CopyRights()
        {

            // Data is SignSoftware followed by a fixed " by ..." suffix, wrapped in the success
            // envelope.
            string strReturn = "{\"Code\":0, \"Reason\":\"成功\", \"Data\":\"" + SignSoftware + " by meltatec.com\"}";
            return strReturn;
        }

        /// <summary>
        /// 获取OCX控件的的版本号
        /// </summary>
        /// <returns> {"Code":0, "Reason":"成功", "Data":"V1.0.0.10"}</returns>
        public string Get_Version()
        {
            string strReturn = "{\"Code\":0, \"Reason\":\"成功\", \"Data\":\"" + SignSoftware +" V"+CVERSION + "\"}";
            return strReturn;
        }

        public void SetUrlText(string strUrl, string pra)
        {


        }
        #endregion

        #region SESeal jsinterface
        /// <summary>
        /// ocx调用获取本地登录证书
        /// </summary>
        /// <returns>返回本地登录的签名证书</returns>
        public string GetLocalSignCert()
        {
            // Returns SESealOper's string unchanged. This control adds no envelope and no
            // try/catch, so SESealOper's format and any exception it throws reach the caller
            // directly, as with the other forwarding methods below.
            return Zalriza.SESeal.SESealOper.GetLocalSignCert();
        }
        /// <summary>
        /// 使用本地签名证书进行数据签名
        /// </summary>
        /// <param name="UnSignedData">需要签名的数据</param>
        /// <returns>返回签名后字符串</returns>
        public string LocalCertSignData(string UnSignedData)
        {
            // Signs with the local certificate that GetLocalSignCert reports; the result comes
            // back in SESealOper's own format.
            return Zalriza.SESeal.SESealOper.LocalCertSignData(UnSignedData);
        }
       
        /// <summary>
        ///使用UKEY内的签名证书进行签名
        /// </summary>
        /// <param name="devName">USB KEY设备名</param>
        /// <param name="cspName">CSP设备名,不可为空</param>
        /// <param name="conName">容器设备名,不可为空</param>
        /// <returns>返回Ukey签名证书base64格式</returns>
        public string GetUKeySignCert(string devName, string cspName, string conName)
        {
            // All three device identifiers are passed through as given, with no checking here for
            // the empty cspName or conName the summary forbids.
            return Zalriza.SESeal.SESealOper.GetUKeySignCert(devName, cspName, conName);
        }
        /// <summary>
        /// 检查证书是否合法
        /// </summary>
        /// <param name="CertBase64"></param>
        /// <returns></returns>
        public string CheckCertValid(string CertBase64)
        {
            // Forwards the base64 certificate as is.
            return Zalriza.SESeal.SESealOper.CheckCertValid(CertBase64);
        }
        /// <summary>
        /// 校验服务器签名的数据
        /// </summary>
        /// <param name="LoginServerCert">服务器签发证书</param>
        /// <param name="LoginRandom">本地随机数据</param>
        /// <param name="ServerSignedData">服务器签名的数据</param>
        /// <returns>校验成功返回1</returns>
        public string VerifySignedData(string LoginServerCert, string LoginRandom, string ServerSignedData)
        {
            // Forwards the server certificate, the local random value and the server signature
            // together so they can be checked as one set.
            return Zalriza.SESeal.SESealOper.VerifySignedData(LoginServerCert, LoginRandom, ServerSignedData);
        }
        /// <summary>
        /// 用UKEY对证书进行签名
        /// </summary>
        /// <param name="devName">USB KEY设备名</param>
        /// <param name="cspName">CSP设备名,不可为空</param>
        /// <param name="conName">容器设备名,不可为空</param>
        /// <param name="UnSignedData">进行签名的数据</param>
        /// <returns>返回base64签名数据</returns>
        public string UKeySignedData(string devName, string cspName, string conName, string UnSignedData)
        {
            // Uses the same device, CSP and container triple as GetUKeySignCert, so a caller can
            // fetch the certificate and sign with the same key.
            return Zalriza.SESeal.SESealOper.UKeySignedData(devName, cspName, conName, UnSignedData);
        }
        /// <summary>
        ///  创建证书申请文件
        /// </summary>
        /// <param name="strCSPName"></param>
        /// <param name="alg"></param>
        /// <param name="subject"></param>
        /// <returns>返回base64编码的请求文件</returns>
        public string CreateRequestCSR(string strCSPName, int alg, string subject)
        {
            // The alg and subject values pass through unchanged; their meaning is decided by
            // SESealOper.
            return Zalriza.SESeal.SESealOper.CreateRequestCSR(strCSPName, alg, subject);
        }

        /// <summary>
        /// 将离线证书安装到UKEY中
        /// </summary>
        /// <param name="strCSPName"></param>
        /// <param name="strContainerName"></param>
        /// <param name="alg">1:Sign 2:ENCRYPT</param>
        /// <param name="strCert"></param>
        /// <returns>安装成功返回1</returns>
        public string InstallCertOffLine(string strCSPName, string strContainerName, int alg, string strCert)
        {
            // The certificate is handed to SESealOper as a StringBuilder pre-sized to 4000
            // characters. Append grows the capacity automatically if strCert is longer.
            StringBuilder sCert = new StringBuilder(4000);
            sCert.Append(strCert);
            return Zalriza.SESeal.SESealOper.InstallCertOffLine(strCSPName, strContainerName, alg, sCert);
        }
        
        /// <summary>
        /// 用户名+口令登录 即根据用户名+口令生成一个证书
        /// </summary>
        /// <param name="devName"> 4144 or 8520</param>
        /// <param name="cspName">SOWEI GM3000 Cryptographic Service Provider</param>
        /// <param name="conName">用户名+口令</param>
        /// <param name="password">口令</param>
        /// <returns>"Code":0 根据用户名和口令生成的证书的base64</returns>
        public string CertLoginByPassword(string devName, string cspName, string conName, string password)
        {
            // conName carries the user name and password text as the container name; the password
            // is also passed separately.
            return Zalriza.SESeal.SESealOper.CertLoginByPassword(devName, cspName, conName, password);
        }
        /// <summary>
        /// 取出组件类型签章柜台可以据此判断组件类型
        /// </summary>
        /// <returns>组件类型</returns>
        public string GetComponentType()
        { 
            // Returns the ComponentType value as plain text rather than in the JSON envelope.
            return ComponentType; 
        }
        #endregion

        #region public common function
        /// <summary>
        /// 本地浏览文件并返回base64编码的数据
        /// </summary>
        /// <returns>文件的base64编码数据
        /// {"Code":0, "Reason":"成功", "Data":"fsdfidsfi"}
        /// {"Code":-1, "Reason":"失败"}  
        /// {"Code":-2, "Reason":"用户取消操作"}
        /// </returns>
        public string Get_LocalFileBase64()
        {
            // The -1 result is the starting value; both dialog outcomes below replace it.
            string strReturn = @"{""Code"":-1, ""Reason"":""失败""}";
            //取得文件路径，指定文件类型  
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            // A single filter entry, so any file type can be chosen.
            openFileDialog1.Filter = "所有文件(*.*)|*.*";
            // ShowDialog is modal and blocks this call until the user closes the dialog.
            System.Windows.Forms.DialogResult dr = openFileDialog1.ShowDialog();
            if (dr == System.Windows.Forms.DialogResult.OK)
            {     //如果用户操作没错的化  
                // The whole chosen file is read and encoded into memory, so very large files give
                // very large strings.
                string strBase64Str = Zalriza.Common.Base64Oper.FileToBase64String(openFileDialog1.FileName);
                // The base64 text is placed into Data by concatenation, with no JSON escaping.
                strReturn = "{\"Code\":0, \"Reason\":\"成功\", \"Data\":\"" + strBase64Str + "\"}";
            }
            else
                 strReturn = @"{""Code"":-2, ""Reason"":""用户取消操作""}";
            // FileName has already been read, so the dialog can be disposed before returning.
            openFileDialog1.Dispose();
            return strReturn;
        }
        /// <summary>
        /// 本地浏览载入本地图像并返回base64编码的数据
        /// </summary>
        /// <returns>文件的base64编码数据
        /// {"Code":0, "Reason":"成功", "Data":"fsdfidsfi"}
        /// {"Code":-1, "Reason":"失败"}
        /// {"Code":-2, "Reason":"用户取消操作"}
        /// </returns>
        public string Get_LocalImageBase64()
        {
            string strReturn = @"{""Code"":-1, ""Reason"":""失败""}";
            //取得文件路径，指定文件类型  
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            // Four filter entries. The default FilterIndex of 1 makes PNG the filter shown first,
            // and the last entry still allows any file.
            openFileDialog1.Filter = "PNG图像(*.png)|*.png|JPG图像(*.jpg)|*.jpg|BMP图像(*.bmp)|*.bmp|所有文件(*.*)|*.*";
            System.Windows.Forms.DialogResult dr = openFileDialog1.ShowDialog();
            if (dr == System.Windows.Forms.DialogResult.OK)
            {     //如果用户操作没错的化  

                // As with Get_LocalFileBase64, any file the user picks is encoded; the image
                // filters do not check the content.
                string strBase64Str = Zalriza.Common.Base64Oper.FileToBase64String(openFileDialog1.FileName);
                strReturn = "{\"Code\":0, \"Reason\":\"成功\", \"Data\":\"" + strBase64Str + "\"}";
            }
            else
                 strReturn = @"{""Code"":-2, ""Reason"":""用户取消操作""}";
            openFileDialog1.Dispose();
            return strReturn;
        }

        /// <summary>
        /// 调用扫描仪载入扫描的图像并返回base64编码的数据
        /// {"Code":-1, "Reason":"失败""}
        /// {"Code":-2, "Reason":"用户取消操作"}
        /// {"Code":0, "Reason":"成功", "Data":"fsdfidsfi"}
        /// </summary>
        /// <returns>
        /// </returns>
        public string Get_ScanImageBase64()
        {
            // Same pattern as the file methods, but the data comes from TwainScanForm instead of a
            // file dialog.
            string strReturn = @"{""Code"":-1, ""Reason"":""失败""}";
            TwainScanForm scanForm = new TwainScanForm();
            System.Windows.Forms.DialogResult dr = scanForm.ShowDialog();
            if (dr == System.Windows.Forms.DialogResult.OK)
            {     //如果用户操作没错的话 
                // strImgBase64 is read from the form while it is still undisposed; the form fills
                // it before closing with OK.
                strReturn = "{\"Code\":0, \"Reason\":\"成功\", \"Data\":\"" + scanForm.strImgBase64 + "\"}";
            }
            else
                 strReturn = @"{""Code"":-2, ""Reason"":""用户取消操作""}";
            // Dispose only after the image string has been copied into the result.
            scanForm.Dispose();
            return strReturn;
        }
        #endregion


        #region public SESeal function 
        /// <summary>
        /// 判断是否有SESeal能力（针对ukey）
        /// </summary>
        /// <returns>
        /// //{"Code":0, "Reason":"支持"}  ----------成功
        /// //{"Code": -1, "Reason":"不支持，缺少C_Sign_SSign函数"}
        /// </returns>
        public string SESeal_UsbKeyIsEnable() //签章支持检测
        {

            // Checks whether the key supports signing and returns SESealOper's result directly, as
            // listed in the returns comment.
            return Zalriza.SESeal.SESealOper.UsbKeyIsEnable();
        }

        /// <summary>
        ///  获取用户UKEY 并且验证用户UKEY和公司的合法性 如果合法返回制卡的证书
        /// </summary>
        /// <returns>
        ///  1, 1, “成功”  strRet = @"{""Code"":0, ""Reason"":""成功"", ""Data"":""" + strLocalMakeUKey + @"""}";
        ///  0, 0, "证书不在信任账号列表中,请联系管理员" strRet = @"{""Code"":-1, ""Reason"":""未认证UKEY - 证书不在信任账号列表中,请联系管理员""}";
        /// -1, "已超过最大许可用户数" strRet = @"{""Code"":-1, ""Reason"":""设备领取上限，超过合约限制""}";
        /// -2, "系统超时" strRet = @"{""Code"":-1, ""Reason"":""系统超时,请联系管理员更换服务器地址或更改计算机系统时间""}";
        /// -98, "无法获取本地UKEY证书 strRet = @"{""Code"":-1, ""Reason"":""无法获取本地UKEY证书""}";
        /// -99, "抛出异常错误" strRet = @"{""Code"":-1, ""Reason"":""调用UKEY或者网络异常 - ""}";
        /// </returns>
        public string SESeal_GetUserUKey() //身份认证
        {
            // Calls VerifyUsbKeyAuth; the public name differs from the SESealOper method it uses.
            return Zalriza.SESeal.SESealOper.VerifyUsbKeyAuth();
        }

        /// <summary>
        /// 从USB Key中取制作印章证书
        /// </summary>
        /// <returns>
        /// 1, 取得证书成功 strRet = @"{""Code"":0, ""Reason"":""成功"", ""Data"":""" + strGetResult + @"""}";
        /// -1,  没有UKEY支持 strRet = @"{""Code"":-1, ""Reason"":""没有ukey安全组件支持""}";
        /// -2, "车机验证失败" strRet = @"{""Code"":-2, ""Reason"":""未认证UKEY""}";
        /// -99, "抛出异常错误" strRet = @"{""Code"":-1, ""Reason"":""""}";
        /// </returns>
        public string SESeal_GetMakeCardUKey() //制证申请
        {
            // Calls GetMakeSealUKey, which returns the certificate used to make the seal.
            return Zalriza.SESeal.SESealOper.GetMakeSealUKey();
        }

        /// <summary>
        /// 验证本地UKEY的PIN码
        /// </summary>
        /// <param name="devName">USB KEY设备名</param>
        /// <param name="cspName">CSP设备名,不可为空</param>
        /// <param name="password">PIN码</param>
        /// <returns>成功返回 1 </returns>
        /// <example>
        /// 比如：SESeal_VerifyPIN("4144", "SOWEI GM3000 Cryptographic Service Provider", "PINCode");//验证计算机绑定锁PIN码
        /// </example>
        public string SESeal_VerifyPIN(string devName, string cspName, string password)
        {
            // Verifies the PIN on the key named by devName and cspName; the result format is
            // SESealOper's.
            return Zalriza.SESeal.SESealOper.SESeal_VerifyPIN(devName, cspName, password);
        }
        /// <summary>
        /// 从UKEY中得到SESeal印章信息，XML格式
        /// </summary>
        /// <param name="devName">USB KEY设备名</param>
        /// <param name="cspName">CSP设备名,不可为空</param>
        /// <returns>"Code":0:</returns>
        public string SESeal_GetUsbKeySESealXML(string devName, string cspName)
        {
            // The XML, Json and ASN variants below take the same two arguments and differ only in
            // which SESealOper method they call.
            return Zalriza.SESeal.SESealOper.SESeal_GetUsbKeySESealXML(devName, cspName);
        }

        /// <summary>
        /// 从UKEY中得到SESeal印章信息，Json格式
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <returns></returns>
        public string SESeal_GetUsbKeySESealJson(string devName, string cspName)
        {
            return Zalriza.SESeal.SESealOper.SESeal_GetUsbKeySESealJson(devName, cspName);
        }
        /// <summary>
        /// 从UKEY中得到SESeal印章信息，ASN结构
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <returns></returns>
        public string SESeal_GetUsbKeySESealASN(string devName, string cspName)
        {
            return Zalriza.SESeal.SESealOper.SESeal_GetUsbKeySESealASN(devName, cspName);
        }

        /// <summary>
        /// 得到UKEY中Seal的相关信息
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <returns></returns>
        public string SESeal_GetUsbKeySealInfo(string devName, string cspName)
        {
            // Returns the seal details for the same device and CSP pair.
            return Zalriza.SESeal.SESealOper.SESeal_GetUsbKeySealInfo(devName, cspName);
        }


        #region 用户验证 
        /// <summary>
        /// 本机证书认证，获取本机verifyCode
        /// </summary>
        /// <returns></returns>
        public string VerifyLocalCertAuth()
        {
            // The verify code comes back exactly as SESealOper produces it.
            string ret = Zalriza.SESeal.SESealOper.VerifyLocalCertAuth();
            return ret;
        }
        /// <summary>
        /// 服务器证书认证
        /// </summary>
        /// <returns></returns>
        public string VerifyServerCertAuth()
        {

            string strCertAuth = "";
            // Same call as GetWindowsCert, so both methods return the same certificate string.
            strCertAuth = Zalriza.Common.CertOper.GetMyCertBase64();
            return strCertAuth;
        }

        /// <summary>
        /// 获取操作系统下的第一张证书
        /// </summary>
        /// <returns></returns>
        public string GetWindowsCert()
        {
            string strWindowsCert = "";
            // Returns CertOper's base64 certificate with no envelope.
            strWindowsCert = Zalriza.Common.CertOper.GetMyCertBase64();
            return strWindowsCert;
        }

        /// <summary>
        /// 证书登录取得设备ID
        /// </summary>
        /// <returns></returns>
        public string CertLogin()
        {
            // The device ID comes back exactly as SESealOper produces it.
            string ret = Zalriza.SESeal.SESealOper.CertLogin();
            return ret;
        }
        /// <summary>
        /// 是否有指纹设备
        /// </summary>
        /// <returns>返回指纹设备检测结果</returns>
        public string IsHasFingerDevice()
        {
           string strFingerMsg = "{\"Code\":-1, \"Reason\":\"没有指纹设备\"}";
            // A return of -1 means the driver is missing. Any other value counts as a found device
            // and is put into Data, so a return of 2 gives "Data":"2".
            int ret = Zalriza.Common.FingerDev.IsHasFingerDevice();
            if (ret == -1)
                strFingerMsg = "{\"Code\":-1, \"Reason\":\"指纹驱动没有安装\"}";
            else
                strFingerMsg = "{\"Code\":0, \"Reason\":\"找到指纹设备\", \"Data\":\"" + ret + "\"}";
            return strFingerMsg;
        }

        /// <summary>
        /// 指纹登录返回UserId
        /// </summary>
        /// <param name="urlFingerDB">指纹数据库地址</param>
        /// <returns>指纹识别结果</returns>
        public string FingerLogin(string urlFingerDB)
        {
            string strFingerMsg = "{\"Code\":-1, \"Reason\":\"指纹识别失败\"}";
            // GetTempPath already ends with a separator. The database goes to a fixed name,
            // finger.db, in the temp folder.
            string strDataBasePath = string.Format("{0}\\finger.db", System.IO.Path.GetTempPath());
            // The download is synchronous and replaces any existing finger.db. If it throws, the
            // exception leaves this method before the form is shown.
            new System.Net.WebClient().DownloadFile(urlFingerDB, strDataBasePath);
            FingerIdentifyFrm fingerFrm = new FingerIdentifyFrm();
            // The form properties are set before ShowDialog so that they are in place when the
            // form opens in identify mode against the downloaded database.
            fingerFrm.dataBasePath = strDataBasePath;
            fingerFrm.IsRegister = false;
            if (fingerFrm.ShowDialog() == DialogResult.OK)
            {
                // This success result uses User_ID and FingerBase64 keys instead of Data.
                strFingerMsg = "{\"Code\":0, \"Reason\":\"指纹识别成功\", \"User_ID\":\"" + fingerFrm.userid + "\", \"FingerBase64\":\"" + fingerFrm.fingerBase64 + "\"}";
                // The result is also shown in a message box, and the user must close it before the
                // method returns.
                MessageBox.Show( strFingerMsg); 
            }
            fingerFrm.Dispose();
            // The downloaded database is deleted after the form closes, whether or not
            // identification succeeded.
            System.IO.File.Delete(strDataBasePath);     
            return strFingerMsg;
        }

        /// <summary>
        /// 指纹注册函数--注册成功返回注册后的指纹信息
        /// </summary>
        /// <param name="FingerDevId">指纹设备号</param>
        /// <returns>注册成功返回strFingerBase64</returns>
        public string FingerRegister(string FingerDevId)
        {
            // Registration opens the same form as FingerLogin, but no database path is given and
            // no download is made.
            string strFingerMsg = "{\"Code\":-1, \"Reason\":\"指纹注册失败\"}";
            FingerIdentifyFrm fingerFrm = new FingerIdentifyFrm();
            fingerFrm.IsRegister = true;
            // IsRegisterLocalDB is false, so the form is told not to update a local database.
            fingerFrm.IsRegisterLocalDB = false;  //注册数据库更新状态
            //注册成功 返回注册指纹图像的base64格式
            if (fingerFrm.ShowDialog() == DialogResult.OK)
            {
                // On success only the fingerprint base64 is returned, under the
                // FingerRegisterBase64 key.
                strFingerMsg = "{\"Code\":0, \"Reason\":\"指纹注册成功\", \"FingerRegisterBase64\":\"" + fingerFrm.fingerBase64 + "\"}";

            }
            fingerFrm.Dispose();
            return strFingerMsg;
        }

        #endregion
        #endregion
        #region 处理授权
        private string LoadProductAuth()
        {
            // The path is relative to Application.StartupPath, the folder of the executable that
            // hosts the control, not the OCX folder that Get_OcxLocation reports.
            string LicPath = string.Format("{0}/PdfSignature/ZyProductLic.lic", Application.StartupPath);
            string reMsg;
            // Every outcome is a plain message, except success, which starts with "pdf||". A
            // caller tells the two apart by that prefix.
            if (!File.Exists(LicPath))
            {
                reMsg="授权文件丢失";
                return reMsg;
            }

            try
            {
                // The whole license file is read into memory and deserialized from a MemoryStream.
                byte[] LicBytes = File.ReadAllBytes(LicPath);
                using (MemoryStream ms = new MemoryStream(LicBytes))
                {

                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The binder is set before Deserialize so that type resolution for the stream
                    // goes through StaticCertInfoBinder.
                    bf.Binder = new Zalriza.License.StaticCertInfoBinder();
                    // The cast fails with an exception if the stream holds another type; the catch
                    // below turns that into its message.
                    Zalriza.License.StaticCertInfo cert = (Zalriza.License.StaticCertInfo)bf.Deserialize(ms);


                    //检查证书有效性
                    if (!cert.IsValidate())
                    {
                        // An invalid license stops here, before the product list is read.
                        reMsg = "证书许可证无效";
                        return reMsg;
                    }
                    // RegisteredProducts is looked up by key; only the "pdf" entry is used.
                    var p = cert.RegisteredProducts;
                    //简单的取产品信息
                    if (p.ContainsKey("pdf")) //pdf是个签章操作的意思
                        reMsg = "pdf||" + p["pdf"];
                    else
                        reMsg = "未取得pdf操作授权";
                    return reMsg;
                }
            }
            catch (Exception e)
            {

                // Any read, deserialize or cast failure returns the exception message instead of
                // throwing.
                reMsg = e.Message;
                return reMsg;
            }
        }
        #endregion
    }
}
