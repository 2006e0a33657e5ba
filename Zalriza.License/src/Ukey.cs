/*
 * Wraps a USB key device reached through CardApi: connecting, PIN and device-key checks, reading
 * and writing numbered and named files, reading certificates and public keys, hashing, signing and
 * encryption, and checking a license secret stored on the key. An instance opens one device handle
 * in a constructor or Open, and every device call passes that handle until Close or Dispose zeroes
 * it. PIN state lives in static fields shared by all instances. The Verify methods cache the last
 * accepted PIN and the device serial, and many reads and writes first call
 * VerifyUserPin(lastUserPinCode), so a dialog appears only when no PIN is cached or the serial has
 * changed. Certificate readers record the chosen container in _ContainerName and the static
 * _curX509Certificate2, which the public-key, hashing and signing methods then depend on. Files
 * written with WriteCommonFileToUKey are read back through ReadCommonFileFromUKey, and files
 * written with WriteFileToUKey through ReadFileFromUKey.
 */
using System.Collections;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Zalriza.Common;
using Zalriza.License.Properties;
using System;
using System.IO;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing.Drawing2D;
using Zalriza.Utility.Helper;
using System.Collections.Generic;

namespace Zalriza.License
{
    /// <summary>
    /// Owns one native device handle per instance. Dispose and the finalizer release it once,
    /// guarded by _disposed.
    /// </summary>
    public class Ukey: IDisposable
    {
        /// <summary>
        /// Raised for device read failures and for wrapped parse failures. The read methods rethrow
        /// it unchanged and wrap other exceptions into it, so callers can catch this one type.
        /// </summary>
        public class ReadError : Exception
        {
            public ReadError(string message, Exception ex = null)
                : base(message, ex)
            {
            }
        }

        /// <summary>
        /// Raised only through ThrowWriteError, whose message carries the last native error code
        /// and its detail text.
        /// </summary>
        internal class WriteError : Exception
        {
            public WriteError(string message)
                : base(message)
            {
            }
        }
        /// <summary>
        /// Last user PIN that passed verification, shared by every instance. The file and crypto
        /// methods pass it to VerifyUserPin, so a non-empty value lets them verify against the
        /// device without showing a dialog.
        /// </summary>
        public static String lastUserPinCode = null;
        public static String lastAdminPinCode = null;
        public static String lastAuthKeyCode = null;
        /// <summary>
        /// Serial string recorded by whichever Verify method last succeeded. User, admin and
        /// device-key checks all share it, and each compares the connected key's serial with it to
        /// notice a swapped key.
        /// </summary>
        public static String lastSerialID = null;
        /// <summary>
        /// Set true after a user PIN was accepted. While it is true, VerifyUserPin compares serials
        /// and drops the cached PIN if the key has changed.
        /// </summary>
        public static Boolean hasVerifyPinCode = false;
        public static Boolean hasVerifyAdminPinCode = false;
        public static Boolean hasVerifyAuthKeyCode = false;
        /// <summary>
        /// Numeric file ids passed to the CardApi file calls. Other ids (10, 11, 16, 17) appear as
        /// literals in the methods below.
        /// </summary>
        public const uint SecretFileId = 12;
        public const uint UserInfoFileId = 13;
        public const uint StampPictureFileId = 14;
        public const uint RegisterInformationXmlFileId = 15;
        public const int UkeySerialIdLength = 8;
        /// <summary>
        /// 0 for a normal key. It becomes 1 when the file checked by SESealMakeCardIsExist exists
        /// at construction. It only changes the labels shown in the PIN dialogs.
        /// </summary>
        private int ukeyType = 0;
        private bool _disposed = false;
        /// <summary>
        /// Static, so the certificate last read by any instance is the one GetCertAlgType and the
        /// hashing and signing methods look at.
        /// </summary>
        public static X509Certificate2 _curX509Certificate2 = null;
        /// <summary>
        /// Static name of the container chosen by the no-argument certificate readers.
        /// </summary>
        public static String _curContainerName = "";
        private String _devName;
        private String _cspName;
        /// <summary>
        /// Width and height are filled only by ReadImageBytes from the seal XML and stay zero until
        /// it runs.
        /// </summary>
        private int _picWidth;
        private int _picHeight;

        public int PicWidth
        {
            get
            {
                return _picWidth;
            }
        }

        public int PicHeight
        {
            get
            {
                return _picHeight;
            }
        }

        /// <summary>
        /// Reflects only whether a handle is held. Close resets the handle to zero, so this turns
        /// false after Close or Dispose.
        /// </summary>
        public bool IsOpenDev
        {
            get
            {
                if (_handle != IntPtr.Zero)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Raw native handle. It stays valid only until Close or Dispose disconnects it.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return _handle;
            }
        }

        /// <summary>
        /// Returns the live builder, not a copy. A caller holding it can see the content change
        /// when the no-argument certificate readers clear and refill it in place.
        /// </summary>
        public StringBuilder ContainerName
        {
            get
            {
                return this._ContainerName;
            }
        }

        /// <summary>
        /// Set by either Open overload after a successful connection; null before that.
        /// </summary>
        public String DevName
        {
            get
            {
                return this._devName;
            }
        }

        IntPtr _handle = IntPtr.Zero;
        /// <summary>
        /// Container used by the public-key export methods. ReadCertificate(string),
        /// ReadEncryptCertificate and ReadKeyContainerName replace it with a new builder. The
        /// no-argument certificate readers clear and refill it in place.
        /// </summary>
        StringBuilder _ContainerName = new StringBuilder(1024);

        /// <summary>
        /// Holds the DER bytes of the certificate last read by ReadCertificateBase64(string).
        /// certDataLen gives the used length, and the rest of the 10 KB buffer is zero.
        /// </summary>
        public byte[] certData = new byte[1024 * 10];  //证书数据
        int certDataLen = 1024 * 10;


        /// <summary>
        /// Connects to a named device. Any failure in Open or in the file check is caught and only
        /// reported in a message box, so the object is still created after a failed connection.
        /// </summary>
        public Ukey(string devName, string cspName)
        {
            try
            {
                Open(devName, cspName);
                // ukeyType is set only here and in the parameterless constructor, and only changes
                // PIN dialog labels.
                if (SESealMakeCardIsExist())
                {
                    ukeyType = 1;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("打开USBKey设备失败");
            }
        }

        /// <summary>
        /// Fills len bytes from the device's random generator. Any nonzero CardApi status gives
        /// null instead of an exception.
        /// </summary>
        public byte[] GenerateRandom(int len)
        {
            byte[] random = new byte[len];
            int ret = CardApi.GenRandom_Ukey(_handle, random, len);
            if (ret != 0) return null;
            return random;
        }

        /// <summary>
        /// Hashes on the device into a 512-byte scratch buffer. The call overwrites sm3hashLen with
        /// the real digest size, and only that many bytes are returned: a 32-byte digest yields a
        /// 32-element array. A nonzero status returns null.
        /// </summary>
        public byte[] SM3Hash(byte[] text)
        {
            uint sm3hashLen = 512;
            byte[] hash = new byte[sm3hashLen];
            int ret = CardApi.SM3Hash_Ukey(_handle, text, text.Length, hash, ref sm3hashLen);
            if (ret != 0) return null;
            byte[] res = new byte[sm3hashLen];
            Array.Copy(hash, res, sm3hashLen);
            return res;
        }

        /// <summary>
        /// With autoOpen true, connection errors are swallowed and the object may hold no handle.
        /// With false, Open still runs, but its ReadError reaches the caller and the make-card
        /// check that sets ukeyType is skipped.
        /// </summary>
        public Ukey(bool autoOpen = true)
        {
            if(autoOpen)
            {
                try
                {
                    Open();
                    if (SESealMakeCardIsExist())
                    {
                        ukeyType = 1;
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                Open();
            }
            
        }

        public void Open(string devName, string cspName)
        {
            // The CSP name is passed in a 128-character builder and the device name as bytes in
            // the system default encoding.
            StringBuilder csp = new StringBuilder(128);  
            csp.Append(cspName);
            int ret = CardApi.ConnectDev(Encoding.Default.GetBytes(devName), csp, ref _handle);
            if (ret != 0)
            {
                ThrowReadError("连接设备失败");
            }
            // ThrowReadError always throws, so these fields change only after a successful
            // connect.
            _devName = devName;
            _cspName = cspName;
        }

        public void Open()
        {
            StringBuilder csp = new StringBuilder(128);
            // ListHW returns the number of keys present and writes the CSP name into csp. Exactly
            // one key is required: zero or several raise ReadError before any connection is
            // attempted.
            int deviceCount = CardApi.ListHW(csp);
            if (deviceCount == 0)
            {
                ThrowReadError("未检测到UKEY");
                return;
            }
            else if (deviceCount > 1)
            {
                ThrowReadError("检测到多个UKEY，请拔去多余的UKEY");
                return;
            }
            if (CardApi.ConnectDevAndBeginTransaction(csp, ref _handle) != 0)
            {
                ThrowReadError("连接设备失败");
                return;
            }
            // The device name is taken from the csp builder after the connection call.
            _devName = csp.ToString();
        }

        public void Close()
        {
            // A second call does nothing, because the handle is already zero. Zeroing it
            // afterwards makes IsOpenDev report false.
            if (_handle == IntPtr.Zero) return;
            CardApi.DisconnectDevAndRelease(_handle);
            _handle = IntPtr.Zero;
        }

        /// <summary>
        /// 读取UKEY序列号
        /// </summary>
        /// <returns></returns>
        public String ReadSerialId()
        {
            // The whole 128-byte buffer is decoded, so the string keeps any trailing NUL
            // characters. The Verify methods decode serials the same way, which keeps their
            // comparisons with lastSerialID consistent.
            byte[] serialiId = new byte[128];
            if (CardApi.GetSerialID(_handle, serialiId) != 0)
            {
                ThrowReadError("读取UKEY序列号失败");
            }
            return Encoding.UTF8.GetString(serialiId);
        }

        /// <summary>
        /// Static probe with several results. It returns a negative CardApi code on failure, or the
        /// device count after a message box when more than one key is present. If the name lookup
        /// fails it returns that lookup's nonzero status, and it returns 1 when both names were
        /// filled in. The ref parameters are written only on that last path.
        /// </summary>
        public static int GetDevNameOneUKey(ref String cspName, ref String devName)
        {
            int ret = 0;

            //根据csp获取设备名称列表
            byte[] szDevs = new byte[1024];
            ret = CardApi.GetDevs(szDevs);
            if (ret < 0) return ret;
            if (ret > 1)
            {
                MessageBox.Show("一次只能插入一个USBKey设备");
                return ret;
            }
            StringBuilder szcspName = new StringBuilder(256);
            // Leading and trailing NULs are trimmed, so the 1024-byte buffer becomes a plain CSP
            // name before it is passed to the name lookup.
            szcspName.Append(Encoding.UTF8.GetString(szDevs).Trim(new char[] { '\0' }));
            //根据csp获取设备名称列表
            byte[] szDevsName = new byte[1024];
            ret = CardApi.ListHWNamesByCsp(szDevsName, szcspName);
            if (ret != 0) return ret;
            else
            {
                cspName = Encoding.UTF8.GetString(szDevs).Trim(new char[] { '\0' });
                devName = Encoding.UTF8.GetString(szDevsName).Trim(new char[] { '\0' });

                // 1 marks success for callers, independent of the count GetDevs returned.
                ret = 1;
            }
            return ret;
        }

        public bool IsFileExist(uint fileId, String filename = "UKEY文件")
        {
            uint dataLen = 0;
            // Existence is inferred from whether the size query succeeds. Any nonzero status,
            // whatever its cause, reads as absent.
            if (0 != CardApi.GetFileSizeFromUKey(_handle, fileId, ref dataLen))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询UKEY产品信息
        /// </summary>
        /// <returns></returns>
        public string GetDevInfo()
        {
            byte[] devinfo = new byte[1024];
            // The CardApi status is ignored, and all 1024 bytes are decoded, so the string carries
            // trailing NULs.
            CardApi.GetDevInfo(this._handle, ref devinfo[0]);
            return Encoding.UTF8.GetString(devinfo);
        }

        /// <summary>
        /// 设置产品标签
        /// </summary>
        /// <param name="devLabel"></param>
        public void SetDevLabel(string devLabel)
        {
            CardApi.SetDevLabel(this._handle, devLabel);
        }

        /// <summary>
        /// 查询UKEY内应用列表
        /// </summary>
        /// <returns></returns>
        public byte[] GetApplicationsName()
        {
            byte[] apps = new byte[1024];
            int appsLen = 1024;
            // appsLen goes in as the buffer size and comes back as the used length, and only that
            // prefix is returned. Callers split it on NUL into application names. On failure the
            // method returns null.
            if (CardApi.GetApplicationName(_handle, ref apps[0], ref appsLen) == 0)
            {
                byte[] res = new byte[appsLen];
                Array.Copy(apps, res, appsLen);
                return res;
            }
            return null;
        }

        /// <summary>
        /// 查询指定应用下的文件列表
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <returns></returns>
        public byte[] GetContainersName(string appName)
        {
            byte[] containers = new byte[1024];
            int cotainLen = 1024;
            // Same in-out length handling as GetApplicationsName, applied to the container list of
            // one application. Null on failure.
            if (CardApi.GetContainerName(_handle, appName, ref containers[0], ref cotainLen) == 0)
            {
                byte[] res = new byte[cotainLen];
                Array.Copy(containers, res, cotainLen);
                return res;
            }
            return null;
        }

        /// <summary>
        /// 创建应用
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="adminPin">管理员pin</param>
        /// <param name="adminPinRetry">管理员pin重试次数</param>
        /// <param name="userPin">用户pin</param>
        /// <param name="userPinRetry">用户pin重试次数</param>
        /// <returns></returns>
        public int CreateApplication(string appName, string adminPin
                                            , int adminPinRetry, string userPin, int userPinRetry)
        {
            //验证用户密码
            if (VerifyDevAuth(lastUserPinCode) != 0) return -1;

            // Runs only after VerifyDevAuth returns 0. Any nonzero result there, including a
            // cancelled dialog, becomes -1; otherwise the CardApi status is returned.
            return CardApi.CreateApplication(_handle, appName, adminPin, adminPinRetry, userPin, userPinRetry);
        }
        /// <summary>
        /// 删除指定应用及包含的文件
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <returns></returns>
        public int DeleteApplication(string appName)
        {
            //验证用户密码
            if (VerifyDevAuth(lastUserPinCode) != 0) return -1;

            // Gated by VerifyDevAuth like CreateApplication: -1 when the check fails, otherwise
            // the CardApi status.
            return CardApi.DeleteApplication(_handle, appName);
        }
        /// <summary>
        /// 创建keycontainer
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="conName">container名</param>
        /// <returns></returns>
        public int CreateContainer(string appName, string conName)
        {
            // Unlike the neighbouring create and delete calls, this performs no PIN or device-key
            // check before calling CardApi.
            return CardApi.CreateContainer(_handle, appName, conName);
        }

        /// <summary>
        /// 删除指定应用下的container
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="conName">container名</param>
        /// <returns></returns>
        public int DeleteContainer(string appName, string conName)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return -1;
            // Returns -1 when user PIN verification fails, otherwise the CardApi status.
            return CardApi.DeleteContainer(this._handle, appName, conName);
        }
        /// <summary>
        /// 查询指定应用用户PIN信息
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="pulMaxRetryCount">最大重试次数</param>
        /// <param name="pulRemainRetryCount">剩余重试次数。等于0，则表示KEY已经被锁死。</param>
        /// <param name="isDefaultPin">返回TRUE表示PIN码为默认值，FALSE表示不是默认值。</param>
        public void GetUserPINInfo(string appName, ref int pulMaxRetryCount, ref int pulRemainRetryCount, ref bool isDefaultPin)
        {
            // The ref values are filled by CardApi and its status is discarded, so a caller cannot
            // tell a failed query from real values.
            CardApi.GetUserPINInfo(this._handle, appName, ref pulMaxRetryCount, ref pulRemainRetryCount, ref isDefaultPin);
        }

        /// <summary>
        /// 查询指定应用管理员PIN信息
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="pulMaxRetryCount"></param>
        /// <param name="pulRemainRetryCount"></param>
        /// <param name="isDefaultPin"></param>
        public void GetAdminPINInfo(string appName, ref int pulMaxRetryCount, ref int pulRemainRetryCount, ref bool isDefaultPin)
        {
            CardApi.GetAdminPINInfo(this._handle, appName, ref pulMaxRetryCount, ref pulRemainRetryCount, ref isDefaultPin);
        }

        /// <summary>
        /// 查询指定应用下的数据文件列表
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <returns></returns>
        public byte[] GetUKeyFilesName(string appName)
        {
            byte[] fileNames = new byte[1024];
            int fileNamesLen = 1024;
            // Same in-out length handling as the other list queries: the filled prefix is
            // returned, and null on failure.
            if (CardApi.GetUKeyFilesName(_handle, appName, ref fileNames[0], ref fileNamesLen) == 0)
            {
                byte[] res = new byte[fileNamesLen];
                Array.Copy(fileNames, res, fileNamesLen);
                return res;
            }
            return null;
        }

        /// <summary>
        /// 删除指定应用下的数据文件
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public int DeleteUKeyFile(string appName, string fileName)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return -1;
            return CardApi.DeleteUKeyFile(_handle, appName, fileName);
        }
        /// <summary>
        /// 创建指定名称的数据文件
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="fileName">文件名</param>
        /// <param name="dwFileSize">文件大小</param>
        /// <param name="ulReadRights">读权限：0x0000：公开；0x0001：用户PIN或管理员PIN；0x0010：必须是用户PIN或应用创建时的管理员PIN；0x0100：必须是管理员PIN。其中0x0000，属于以前的方式，现在不支持了。</param>
        /// <param name="ulWriteRights">写权限：0x0100：必须是管理员PIN；0x0010：必须是用户PIN或应用创建时的管理员PIN；0x0001：用户PIN或管理员PIN。其中0x0000，属于以前的方式，现在不支持了。</param>
        /// <returns></returns>
        public int CreateUKeyFile(string appName, string fileName, uint dwFileSize, uint ulReadRights, uint ulWriteRights)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return -1;
            int ret = -1;
            try
            {
                // Any exception from the native call is turned into -1, the same code as a failed
                // PIN check, so the two outcomes look alike to the caller.
                ret = CardApi.CreateUKeyFile(_handle, appName, fileName, dwFileSize, ulReadRights, ulWriteRights);
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }
        /// <summary>
        /// 向指定的数据文件中写入数据
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="fileName">文件名</param>
        /// <param name="data">待写入字节数据</param>
        /// <param name="dataLen">待写入字节数据长度</param>
        /// <returns></returns>
        public int WriteUKeyFile(string appName, string fileName, byte[] data, uint dataLen)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return -1;
            // -1 means the user PIN check failed. Otherwise the CardApi status is returned, with
            // dataLen telling it how many bytes of data to write.
            return CardApi.WriteUKeyFile(_handle, appName, fileName, data, dataLen);
        }
        /// <summary>
        /// 读取指定数据文件
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="fileName">文件名</param>
        /// <param name="data">读取到的数据</param>
        /// <param name="dataLen">读取到的数据长度</param>
        /// <returns></returns>
        public int ReadUKeyFile(string appName, string fileName, byte[] data, ref uint dataLen)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return -1;
            // dataLen goes in as the capacity of data and comes back from CardApi. -1 means the
            // PIN check failed.
            return CardApi.ReadUKeyFile(_handle, appName, fileName, data, ref dataLen);
        }

        /// <summary>
        /// 查询指定应用下的数据文件信息
        /// </summary>
        /// <param name="appName">应用名</param>
        /// <param name="fileName">文件名</param>
        public string GetUKeyFileInfo(string appName, string fileName)
        {
            byte[] fileInfo = new byte[1024];
            // The status is ignored and the full 1024-byte buffer is decoded, trailing NULs
            // included.
            CardApi.GetUKeyFileInfo(_handle, appName, fileName, ref fileInfo[0]);
            return Encoding.UTF8.GetString(fileInfo);
        }

        /// <summary>
        /// 抛出读操作异常
        /// </summary>
        /// <param name="message"></param>
        private void ThrowReadError(string message)
        {
            // Always throws, so code after a call never runs on that path. The message reads
            // 'text: [last native error] ' with an empty detail part, unlike ThrowWriteError,
            // which appends QueryLastErrorDetail.
            throw new ReadError(String.Format("{0}: [{1}] {2}", message, CardApi.QueryLastError(), ""), null);
        }

        /// <summary>
        /// 查询读取Key容器名称
        /// </summary>
        /// <returns>容器名称</returns>
        public String ReadKeyContainerName()
        {
            StringBuilder conName = new StringBuilder(1024);
            byte[] con = new byte[1024];
            // conLen starts at the builder's capacity, 1024, which matches the byte buffer size.
            uint conLen = (uint)conName.Capacity;
            if (CardApi.GetKeyContainerName(_handle, con, ref conLen) != 0)
            {
                ThrowReadError("读取容器名称失败");
            }
            // All 1024 bytes are decoded, so the stored and returned name keep trailing NULs.
            // _ContainerName is replaced by this new builder, which the public-key exports then
            // use.
            _ContainerName = conName.Append(Encoding.UTF8.GetString(con));
            return conName.ToString();
        }
        #region New
        /// <summary>
        /// Returns seal image bytes from one of two sources. When a file named SealInfo.xml exists,
        /// the picture inside file 10 (converted to XML by CardApi) is decoded, resized and
        /// re-saved as PNG. Otherwise the raw bytes of StampPictureFileId are returned as stored.
        /// ReadError passes through, and any other exception is wrapped.
        /// </summary>
        public byte[] ReadImageBytes()
        {
            byte[] bmpData;
            try
            {
                StringBuilder fileName = new StringBuilder(256);
                uint filesize = 0;
                fileName.Append("SealInfo.xml");

                // FileIsExist returns 0 when the named file is found; the filesize it fills is not
                // used further.
                if(CardApi.FileIsExist(_handle,fileName,ref filesize) ==0)
                    {
                    // ReadFile returns null when the user PIN is not verified. data.Length then
                    // throws, and the catch below turns that into a ReadError.
                    byte[] data = ReadFile(10, "签章图片");
                    // The XML produced from the ASN.1 data must fit in this 64 KB buffer. Unused
                    // bytes stay NUL and are trimmed before parsing.
                    byte[] xmlData = new byte[1024 * 64];
                     CardApi.SESealParse_SESealDataASNToXml(data,data.Length,ref xmlData[0]);
                    XmlDocument doc = new XmlDocument();
                    char[] charTrim = { '\0' };
                    String xml = Encoding.UTF8.GetString(xmlData).Trim(charTrim);
                    doc.LoadXml(xml);
                    // Only the first picture element is read; the code relies on at least one
                    // being present.
                    var picEnumerator = doc.GetElementsByTagName("picture").GetEnumerator();
                    picEnumerator.MoveNext();
                    System.Xml.XmlElement xmlElement = (System.Xml.XmlElement)picEnumerator.Current;
                    String text = RegisterInformationV2.ReadText(xmlElement, "data");
                    // int.Parse throws on non-numeric text, which surfaces as a wrapped ReadError.
                    // The parsed values are also kept for PicWidth and PicHeight.
                    _picWidth = int.Parse(RegisterInformationV2.ReadText(xmlElement, "width"));
                    _picHeight = int.Parse(RegisterInformationV2.ReadText(xmlElement, "height"));


                    using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(text)))
                    {
                        Bitmap bmp = new Bitmap(ms);
                        // The factor 0.03937008 is 1/25.4, so width and height are treated as
                        // millimetres and converted to pixels with the image's DPI. A width of 40
                        // at 96 DPI gives 40 × 0.03937008 × 96 ≈ 151.18, truncated to 151 pixels.
                        // The resized bitmap then goes through TransparentBackground with white
                        // and 2.
                        bmp = ImageUtility.TransparentBackground(new System.Drawing.Bitmap(bmp, (int)((_picWidth) * 0.03937008 * bmp.VerticalResolution), (int)((_picHeight) * 0.03937008 * bmp.HorizontalResolution)), Color.White, 2);

                        MemoryStream ms2 = new MemoryStream();
                        bmp.Save(ms2, System.Drawing.Imaging.ImageFormat.Png);
                        // GetBuffer returns the stream's internal array, which can be longer than
                        // the PNG written into it, so the result may carry trailing zero bytes.
                        bmpData = ms2.GetBuffer();
                        ms2.Close();
                    }
                    }
                else
                {

                // The fallback reads the stored picture through ReadFile, which pairs with the
                // WriteFileToUKey call in WriteBitmap.
                bmpData = ReadFile(StampPictureFileId, "签章图片");
                }

            }
            catch (ReadError)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ReadError(string.Format("读取签章图片失败，请确认UKEY已正确注册：{0}", ex));
            }
            return bmpData;
        }

        /// <summary>
        /// Builds a Bitmap from ReadImageBytes. A null or undecodable byte array becomes a
        /// ReadError, while an existing ReadError is rethrown as is.
        /// </summary>
        public Bitmap ReadBitmap()
        {
            Bitmap bitmap;
            try
            {
                using (MemoryStream ms = new MemoryStream(ReadImageBytes()))
                {
                    bitmap = new Bitmap(ms);
                }
            }
            catch (ReadError)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ReadError(String.Format("读取签章图片失败，请确认UKEY已正确注册：{0}", ex));
            }
            return bitmap;
        }

        public byte[] ReadSecret()
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return null;
            // After the PIN gate (null when it fails), the secret is read through the common-file
            // read, matching the WriteCommonFileToUKey call in WriteSecret.
            return ReadFileNoPin(SecretFileId, "许可证文件");
        }
        #endregion

        /// <summary>
        /// 读取CA证书
        /// </summary>
        /// <param name="strContainerName">容器名</param>
        /// <returns>成功返回0</returns>
        public int ReadCertificateBase64(String strContainerName)
        {
            // Returns 0 on success and -1 when either the PIN check or the device read fails. A
            // certificate that cannot be parsed throws ReadError instead. On success the
            // certificate becomes the static _curX509Certificate2 and its DER bytes are copied
            // into certData.
            if (this.VerifyUserPin(lastUserPinCode) != 0) return -1;
            StringBuilder szContainerName = new StringBuilder(256);
            szContainerName.Append(strContainerName);
            // ulDataLength carries the 10 KB buffer size in and the actual certificate length out,
            // so only that prefix is parsed.
            uint ulDataLength = 1024 * 10;
            byte[] pucCertData = new byte[ulDataLength];
            if (CardApi.ReadCertFromUKey(_handle, szContainerName, pucCertData, ref ulDataLength) != 0)
            {
                return -1;
            }
            try
            {
                byte[] certRawData = new byte[ulDataLength];
                Array.Copy(pucCertData, certRawData, ulDataLength);
                X509Certificate2 _curCertificate = new X509Certificate2(certRawData);
                _curX509Certificate2 = _curCertificate;
                // certData is cleared first so that no bytes of a longer earlier certificate
                // remain after a shorter copy.
                Array.Clear(certData, 0, 1024 * 10);
                certDataLen = _curCertificate.RawData.Length;
                Array.Copy(_curCertificate.RawData, certData, _curCertificate.RawData.Length);
            }
            catch (Exception ex)
            {
                throw new ReadError(String.Format("读取证书失败，请确认UKEY已正确注册：{0}", ex));
            }
            return 0;
        }

        /// <summary>
        /// 读取CA证书
        /// </summary>
        /// <returns>证书 BASE64字符串</returns>
        public String ReadCertificateBase64()
        {
            // Only the first application is searched. If the listing fails, apps is null and
            // GetString throws ArgumentNullException, which is not wrapped.
            byte[] apps = GetApplicationsName();
            // The list is NUL-separated: a buffer 'app1\0app2\0\0' trims to 'app1\0app2' and
            // splits into two names.
            String[] appNames = Encoding.UTF8.GetString(apps).Trim(new char[] { '\0' }).Split(new char[] { Convert.ToChar(0) });
            if (appNames == null || appNames.Length < 0) ThrowReadError("读取证书失败，不支持一个Ukey，多个应用!");
            byte[] containers = GetContainersName(appNames[0]);
            // An empty container list still yields one empty name after the split, and that name
            // is then tried as a container.
            String[] containerNames = Encoding.UTF8.GetString(containers).Trim(new char[] { '\0' }).Split(new char[] { Convert.ToChar(0) });

            if (containerNames == null) ThrowReadError("读取证书失败，Ukey中无容器!");
            String certificate = "";
            String containerName = "";
            X509Certificate2 curX509Certificate2 = null;
            ArrayList lst_containerName = new ArrayList();
            #region copy new
            // Each container's certificate is read, and the one with the latest NotAfter wins. On
            // equal NotAfter the earlier container stays, because the comparison is strict.
            // Containers whose read returns null are skipped, but a certificate that fails to
            // parse throws out of the loop.
            for (int i = 0; i < containerNames.Length; i++)
            {
                X509Certificate2 x509 = null;
                // On every successful read, ReadCertificate(string) also overwrites
                // _curX509Certificate2 and _ContainerName, so during the loop they track the last
                // certificate read rather than the best one.
                x509 = ReadCertificate(containerNames[i]);

                if (x509 != null)
                {
                    // lst_containerName serves only to detect the first certificate found; the
                    // first hit is taken without comparison.
                    if (lst_containerName.Count == 0)
                    {
                        containerName = containerNames[i];
                        curX509Certificate2 = x509;
                    }
                    else
                    {
                        if (x509.NotAfter > curX509Certificate2.NotAfter)
                        {
                            containerName = containerNames[i];
                            curX509Certificate2 = x509;
                        }
                    }
                    lst_containerName.Add(x509);
                }
            }
            #endregion
            // _ContainerName is cleared and refilled in place, so it ends up naming the chosen
            // container. It becomes empty if no certificate was found.
            _ContainerName.Remove(0, _ContainerName.Length);
            _ContainerName.Append(containerName);
            _curContainerName = containerName;
            try
            {
                // The chosen certificate is made the static current one, replacing whatever the
                // last per-container read left. With no certificate found this stores null, and
                // RawData then throws; that failure is reported as a ReadError.
                _curX509Certificate2 = curX509Certificate2;
                certificate = Convert.ToBase64String(curX509Certificate2.RawData);
            }
            catch (Exception ex)
            {
                throw new ReadError(String.Format("读取证书失败，请确认UKEY已正确注册：{0}", ex));
            }
            return certificate;
        }


        /// <summary>
        /// 读取公钥
        /// </summary>
        /// <param name="isSign">是否签名证书</param>
        /// <returns>公钥</returns>
        public String ReadPublickeyHex(Boolean isSign)
        {
            uint pubKeyLen = 1024 * 10;
            byte[] pubKey = new byte[pubKeyLen];
            // Exports from the container named in _ContainerName, so a certificate or container
            // name must have been read first. pubKeyLen comes back as the export length, and only
            // those bytes are hex-encoded.
            if (CardApi.ExportPublicKey(this._handle, this._ContainerName, isSign, pubKey, ref pubKeyLen) != 0)
            {
                ThrowReadError("读取公钥失败，请确认UKEY已正确注册");
            }
            byte[] params_ = new byte[pubKeyLen];
            Array.Copy(pubKey, params_, pubKeyLen);

            return SM2CertOper.HexEncode(params_);
        }

        /// <summary>
        /// 读取证书公钥
        /// </summary>
        /// <param name="isSign">是否签名证书</param>
        /// <returns>公钥</returns>
        public String Read64BytesPublickeyHex(Boolean isSign)
        {
            uint pubKeyLen = 1024 * 10;
            byte[] pubKey = new byte[pubKeyLen];
            if (CardApi.ExportPublicKey(this._handle, this._ContainerName, isSign, pubKey, ref pubKeyLen) != 0)
            {
                ThrowReadError("读取公钥失败，请确认UKEY已正确注册");
            }
            //兼容sm2算法
            if (pubKeyLen < 132)
            {
                return "";
            }
            byte[] bigInt64 = new byte[64];
            Array.Copy(pubKey, 36, bigInt64, 0, 32);
            Array.Copy(pubKey, 100, bigInt64, 32, 32);

            return SM2CertOper.HexEncode(bigInt64);
        }

        /// <summary>
        /// 从ukey中获取公钥
        /// </summary>
        /// <param name="isSign">是否签名证书</param>
        /// <returns></returns>
        public byte[] ExportPublicKey(Boolean isSign)
        {
            uint pubKeyLen = 1024 * 10;
            byte[] pubKey = new byte[pubKeyLen];
            // Same export as ReadPublickeyHex, returning the trimmed bytes instead of hex text.
            if (CardApi.ExportPublicKey(this._handle, this._ContainerName, isSign, pubKey, ref pubKeyLen) != 0)
            {
                ThrowReadError("读取公钥失败，请确认UKEY已正确注册");
            }
            byte[] params_ = new byte[pubKeyLen];
            Array.Copy(pubKey, params_, pubKeyLen);

            return params_;
        }

        /// <summary>
        /// 使用指定容器中的证书进行数据加密
        /// </summary>
        /// <param name="isSign">是否是签名证书</param>
        /// <param name="data">加密数据</param>
        /// <returns>加密数据</returns>
        public int ExtECCEncrypt(string pszContainerName, Boolean isSign, byte[] data, uint dataLen, byte[] cipherData, ref uint cipherDataLen)
        {
            // -101 signals that the user PIN check failed; otherwise the CardApi status is
            // returned, with cipherDataLen passed through for CardApi to fill.
            if (VerifyUserPin(lastUserPinCode) != 0)
            {
                return -101;
            }
            StringBuilder szContainerName = new StringBuilder(256);
            szContainerName.Append(pszContainerName);
            return CardApi.ExtECCEncrypt(_handle, szContainerName, isSign, data, dataLen, cipherData, ref cipherDataLen);
        }

        public int ExtECCEncryptByPublicKey(byte[] publicKey,uint publicKeyLen, byte[] data, uint dataLen, byte[] cipherData, ref uint cipherDataLen)
        {
            // No PIN check: encryption with a caller-supplied public key runs directly on the
            // handle.
            return CardApi.ExtECCEncryptByPublicKey(_handle, publicKey,publicKeyLen, data, dataLen,cipherData, ref cipherDataLen);
        }

        public int ExtECCEncryptByPemCert(byte[] cert,uint certLen, byte[] data, uint dataLen, byte[] cipherData, ref uint cipherDataLen)
        {
            return CardApi.ExtECCEncryptByPemCert(_handle, cert, certLen, data, dataLen, cipherData, ref cipherDataLen);
        }

        /// <summary>
        /// 使用指定容器中的证书进行数据解密
        /// </summary>
        /// <param name="isSign">是否是签名证书</param>
        /// <param name="cipherData">密文</param>
        /// <param name="data">加密数据存储地。调用前应先分配内存，SM2密文长度不能超过512 bytes</param>
        /// <returns>加密数据</returns>
        public int ExtECCDecrypt(string pszContainerName, Boolean isSign, byte[] cipherData, uint cipherDataLen, byte[] data, ref uint dataLen)
        {
            // -101 signals that the PIN check failed. dataLen goes in as the capacity of data and
            // is returned updated by CardApi.
            if (VerifyUserPin(lastUserPinCode) != 0)
            {
                return -101;
            }
            StringBuilder szContainerName = new StringBuilder(256);
            szContainerName.Append(pszContainerName);
            return CardApi.ExtECCDecrypt(_handle, szContainerName, isSign, cipherData, cipherDataLen, data, ref dataLen);
        }

        /// <summary>
        /// 获取证书算法类型
        /// </summary>
        /// <returns>0：无证书，1：RSA  2：SM2</returns>
        public int GetCertAlgType()
        {
            // Looks only at the static _curX509Certificate2, so the answer reflects whichever
            // instance read a certificate last. The signature algorithm OID is read through
            // BouncyCastle: OID 1.2.156.10197.1.501 gives 2, any other OID gives 1, and no
            // certificate gives 0.
            int algType = 0;
            if (_curX509Certificate2 != null)
            {
                if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(_curX509Certificate2).SigAlgOid == "1.2.156.10197.1.501") // Mono: SignatureAlgorithm throws for SM2
                {
                    algType = 2;
                }
                else
                {
                    algType = 1;
                }
            }
            return algType;
        }


        /// <summary>
        /// 读取CA证书
        /// </summary>
        /// <param name="strContainerName">容器名</param>
        /// <returns>CA证书</returns>
        public X509Certificate2 ReadCertificate(string strContainerName)
        {
            // Needs no PIN. Returns null when the device read fails and throws ReadError when the
            // bytes do not parse. On success it makes the certificate the static current one and
            // this container builder the instance's _ContainerName.
            uint ulDataLength = 1024 * 10;
            byte[] pucCertData = new byte[ulDataLength];
            StringBuilder szContainerName = new StringBuilder(256);
            szContainerName.Append(strContainerName);
            if (CardApi.ReadCertFromUKey(_handle, szContainerName, pucCertData, ref ulDataLength) != 0)
            {
                return null;
            }
            X509Certificate2 _curCertificate;
            try
            {
                byte[] certRawData = new byte[ulDataLength];
                Array.Copy(pucCertData, certRawData, ulDataLength);
                _curCertificate = new X509Certificate2(certRawData);
                _curX509Certificate2 = _curCertificate;
                // The builder object itself is stored, so later in-place edits by the no-argument
                // readers modify this same object.
                _ContainerName = szContainerName;
            }
            catch (Exception ex)
            {
                throw new ReadError(String.Format("读取证书失败，请确认UKEY已正确注册：{0}", ex));
            }
            return _curCertificate;
        }

        /// <summary>
        /// 读取加密CA证书
        /// </summary>
        /// <param name="strContainerName">容器名</param>
        /// <returns>CA证书</returns>
        public X509Certificate2 ReadEncryptCertificate(string strContainerName)
        {
            // Same flow as ReadCertificate(string) but through ReadEncryptCertFromUKey. It also
            // replaces _curX509Certificate2 and _ContainerName, so GetCertAlgType and the key
            // exports see the encryption certificate's container until another read.
            uint ulDataLength = 1024 * 10;
            byte[] pucCertData = new byte[ulDataLength];
            StringBuilder szContainerName = new StringBuilder(256);
            szContainerName.Append(strContainerName);
            if (CardApi.ReadEncryptCertFromUKey(_handle, szContainerName, pucCertData, ref ulDataLength) != 0)
            {
                return null;
            }
            X509Certificate2 _curCertificate;
            try
            {
                byte[] certRawData = new byte[ulDataLength];
                Array.Copy(pucCertData, certRawData, ulDataLength);
                _curCertificate = new X509Certificate2(certRawData);
                _curX509Certificate2 = _curCertificate;
                _ContainerName = szContainerName;
            }
            catch (Exception ex)
            {
                throw new ReadError(String.Format("读取证书失败，请确认UKEY已正确注册：{0}", ex));
            }
            return _curCertificate;
        }

        /// <summary>
        /// 读取UKEY中有效期最晚的CA证书
        /// </summary>
        /// <returns>CA证书</returns>
        public X509Certificate2 ReadCertificate()
        {
            // Same latest-NotAfter selection as ReadCertificateBase64(), but it returns the
            // certificate, or null when none is found. It points _ContainerName and
            // _curContainerName at the winner and leaves _curX509Certificate2 as set by the last
            // per-container read.
            byte[] apps = GetApplicationsName();
            String[] appNames = Encoding.UTF8.GetString(apps).Trim(new char[] { '\0' }).Split(new char[] { Convert.ToChar(0) });
            if (appNames == null || appNames.Length < 0) ThrowReadError("读取证书失败，不支持一个Ukey，多个应用!");
            byte[] containers = GetContainersName(appNames[0]);
            String[] containerNames = Encoding.UTF8.GetString(containers).Trim(new char[] { '\0' }).Split(new char[] { Convert.ToChar(0) });

            if (containerNames == null) ThrowReadError("读取证书失败，Ukey中无容器!");
            X509Certificate2 curX509Certificate2 = null;
            String containerName = "";
            ArrayList lst_containerName = new ArrayList();
            for (int i = 0; i < containerNames.Length; i++)
            {
                X509Certificate2 x509 = ReadCertificate(containerNames[i]);
                if (x509 != null)
                {
                    if (lst_containerName.Count == 0)
                    {
                        containerName = containerNames[i];
                        curX509Certificate2 = x509;
                    }
                    else if (x509.NotAfter > curX509Certificate2.NotAfter)
                    {
                        containerName = containerNames[i];
                        curX509Certificate2 = x509;
                    }
                    lst_containerName.Add(x509);
                }
            }
            _ContainerName.Remove(0, _ContainerName.Length);
            _ContainerName.Append(containerName);
            _curContainerName = containerName;
            return curX509Certificate2;
        }

        /// <summary>
        /// 计算SM3值
        /// </summary>
        public int ComputeSM3(string pszContainerName, byte[] unSignedData, int unSignedDataLen, byte[] hashData)
        {
            // The container's certificate is read first, because CardApi.ComputeSM3 takes the
            // certificate bytes along with the data. The digest goes into the caller's hashData
            // (SM2Signature uses 32 bytes). The CardApi return is passed through, and
            // UKeySignature treats 1 from this call as success.
            if (VerifyUserPin(lastUserPinCode) != 0)
            {
                return -101;
            }
            if (ReadCertificateBase64(pszContainerName) != 0)
            {
                return -1;
            }
            return CardApi.ComputeSM3(_curX509Certificate2.RawData, _curX509Certificate2.RawData.Length, unSignedData, unSignedDataLen, hashData);
        }

        public int ComputeSM2Signature(string pszContainerName, byte[] arrayHash, int arrayHashLen, byte[] signedData, ref uint signedDataLen)
        {
            // Signs a precomputed hash with the container's key. -101 means the PIN failed and -1
            // that the certificate could not be read. ReadCertificateBase64 also refreshes the
            // static certificate before signing.
            if (VerifyUserPin(lastUserPinCode) != 0)
            {
                return -101;
            }
            if (ReadCertificateBase64(pszContainerName) != 0)
            {
                return -1;
            }
            StringBuilder szContainerName = new StringBuilder(256);
            szContainerName.Append(pszContainerName);
            return CardApi.ComputeSM2Signature(_handle, szContainerName, arrayHash, 
                signedData, ref signedDataLen);
            
        }

        public int SM2Signature(string pszContainerName, byte[] unSignedData, int unSignedDataLen, byte[] signedData,
            ref uint signedDataLen)
        {
            if (VerifyUserPin(lastUserPinCode) != 0)
            {
                return -101;
            }
            if (ReadCertificateBase64(pszContainerName) != 0)
            {
                return -1;
            }

            // The data is hashed together with the certificate bytes into 32 bytes, and that
            // digest is what gets signed.
            byte[] hashData = new byte[32];
            CardApi.ComputeSM3(_curX509Certificate2.RawData, _curX509Certificate2.RawData.Length, unSignedData, unSignedDataLen, hashData);

            StringBuilder szContainerName = new StringBuilder(256);
            szContainerName.Append(pszContainerName);
            return CardApi.ComputeSM2Signature(_handle, szContainerName, hashData, signedData, ref signedDataLen);
        }

        public int UKeySignature(string pszContainerName, byte[] unSignedData, int unSignedDataLen, byte[] signedData, ref uint signedDataLen)
        {
            // Picks the algorithm from the certificate read for the container. For the SM2 OID,
            // the digest is CardApi.ComputeSM3 over certificate plus data, signed by
            // ComputeSM2Signature. For any other OID, a SHA-1 of the data is signed by
            // ComputeRSASignature. Codes: -101 PIN failure, -1 certificate unreadable, the hash
            // call's value when it is not 1, otherwise the signing status.
            if (VerifyUserPin(lastUserPinCode) != 0)
            {
                return -101;
            }
            int ret = ReadCertificateBase64(pszContainerName);
            if (ret != 0)
            {
                return -1;
            }
            byte[] hashData = new byte[32];
            if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(_curX509Certificate2).SigAlgOid == "1.2.156.10197.1.501") // Mono: SignatureAlgorithm throws for SM2
            {
                ret = CardApi.ComputeSM3(_curX509Certificate2.RawData, _curX509Certificate2.RawData.Length, unSignedData, unSignedDataLen, hashData);
                // Here 1, not 0, is the success value of CardApi.ComputeSM3; any other value goes
                // back to the caller unchanged.
                if (ret != 1) return ret;
            }
            else
            {
                // SHA-1 replaces the 32-byte array with a 20-byte one, so the RSA branch signs a
                // 20-byte digest.
                hashData = SHA1ComputeHash(unSignedData);
            }
            StringBuilder szContainerName = new StringBuilder(256);
            szContainerName.Append(pszContainerName);
            if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(_curX509Certificate2).SigAlgOid == "1.2.156.10197.1.501") // Mono: SignatureAlgorithm throws for SM2
            {
                ret = CardApi.ComputeSM2Signature(_handle, szContainerName, hashData, signedData, ref signedDataLen);
            }
            else
            {
                ret = CardApi.ComputeRSASignature(_handle, szContainerName, hashData, 100, signedData, ref signedDataLen);
            }
            return ret;
        }


        /// <summary>
        /// 验证SM2签名
        /// </summary>
        /// <returns>0：成功，</returns>
        public static int VerifySM2Signature(byte[] signature, byte[] strPdfText, int nPdfTextLen, byte[] pbCert, int nbCert)
        {
            // 0 means the signature verified; other values come straight from CardApi.
            return CardApi.VerifySM2Signature(signature, strPdfText, nPdfTextLen, pbCert, nbCert);
        }

        public static bool VerifySM2Signature2(byte[] signature, byte[] strPdfText, byte[] pbCert)
        {
            // Any null argument gives false without calling the device library, and the lengths
            // are taken from the arrays themselves.
            if (signature == null || strPdfText == null || pbCert == null)
            {
                return false;
            }
            return VerifySM2Signature(signature, strPdfText, strPdfText.Length, pbCert, pbCert.Length) == 0;
        }

        /// <summary>
        /// 对指定字节数组计算SHA摘要值
        /// </summary>
        /// <param name="bytes">待摘要字节数组</param>
        /// <returns></returns>
        public static byte[] SHA1ComputeHash(byte[] bytes)
        {
            // A new SHA1Managed is created on each call and returns a 20-byte digest.
            var sha1Managed = new SHA1Managed();
            return sha1Managed.ComputeHash(bytes);
        }
        /// <summary>
        /// 根据注册信息计算散列值
        /// </summary>
        /// <param name="registerInformation"></param>
        /// <returns></returns>
        private byte[] ComputeHash(RegisterInformationV2 registerInformation)
        {
            // Builds the text that the license secret covers: six profile fields, then one
            // 'key|value' line per entry of the level dictionary and then of the valid dictionary,
            // each ended by AppendLine's Environment.NewLine. An entry with key A and value 2 adds
            // the line 'A|2'. The digest depends on field order, dictionary enumeration order and
            // the newline, which GenerateUserInfoSecret and Validate reproduce by calling this
            // same method.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(registerInformation.UserID);
            sb.AppendLine(registerInformation.UserName);
            sb.AppendLine(registerInformation.Company);
            sb.AppendLine(registerInformation.Position);
            sb.AppendLine(registerInformation.Direction);
            sb.AppendLine(registerInformation.ExtraInfo);
            foreach (var dicItem in registerInformation.LevelOfProductDic)
            {
                String value = dicItem.Key + "|" + dicItem.Value;
                sb.AppendLine(value);
            }

            foreach (var dicItem in registerInformation.ValidOfProductDic)
            {
                String value = dicItem.Key + "|" + dicItem.Value;
                sb.AppendLine(value);
            }

            var text = Encoding.UTF8.GetBytes(sb.ToString());
            var sha1Managed = new SHA1Managed();
            return sha1Managed.ComputeHash(text);
        }
        /// <summary>
        /// 判断计算注册信息的hash值与许可证文件值是否一致
        /// </summary>
        /// <param name="hashBytes"></param>
        /// <param name="secret"></param>
        /// <returns></returns>
        private bool IsEqual(byte[] hashBytes, byte[] secret)
        {
            // Compares byte by byte, stopping at the first mismatch. Arrays of different length
            // are unequal.
            if (hashBytes.Length != secret.Length)
                return false;
            for (int i = 0; i < hashBytes.Length; i++)
            {
                if (hashBytes[i] != secret[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// 抛出写操作异常
        /// </summary>
        /// <param name="message"></param>
        private void ThrowWriteError(string message)
        {
            // Always throws, with both the last native error code and its detail in the message.
            throw new WriteError(String.Format("{0}: [{1}] {2}", message, CardApi.QueryLastError(), CardApi.QueryLastErrorDetail()));
        }

        /// <summary>
        /// 写UKEY许可证文件
        /// </summary>
        /// <param name="secret"></param>
        public void WriteSecret(byte[] secret)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return;
            // If the user PIN is not verified, the method returns without writing and without
            // throwing. A failed device write throws WriteError.
            if (CardApi.WriteCommonFileToUKey(_handle, SecretFileId, secret, (uint)secret.Length) != 0)
            {
                ThrowWriteError("写入认证文件Secret错误");
            }
        }
        /// <summary>
        /// 写UKEY签章图片
        /// </summary>
        /// <param name="imageData"></param>
        public void WriteBitmap(byte[] imageData)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return;
            // Uses WriteFileToUKey rather than the common-file write, so the picture is read back
            // through ReadFile, as ReadStampBytes and the fallback of ReadImageBytes do.
            if (CardApi.WriteFileToUKey(_handle, StampPictureFileId, imageData, (uint)imageData.Length) != 0)
            {
                ThrowWriteError("写入图片错误");
            }
        }

        /// <summary>
        /// 判断是否存在电子印章制作授权文件
        /// </summary>
        /// <returns></returns>
        public bool SESealAuthIsExist()
        {
            return IsFileExist(16, "电子印章制作授权文件");
        }

        /// <summary>
        /// 判断是否存在电子印章制章卡文件
        /// </summary>
        /// <returns></returns>
        public bool SESealMakeCardIsExist()
        {
            // The constructors call this to decide ukeyType. Like the other checks here, it relies
            // only on the size query inside IsFileExist.
            return IsFileExist(17, "电子印章制章卡文件");
        }

        /// <summary>
        /// 判断是否存在电子印章
        /// </summary>
        /// <returns></returns>
        public bool SESealIsExist()
        {
            return IsFileExist(10, "电子印章");
        }

        /// <summary>
        /// 判断是否存在签章图片
        /// </summary>
        /// <returns></returns>
        public bool SealBitmapIsExist()
        {
            return IsFileExist(StampPictureFileId, "印章图像");
        }

        /// <summary>
        /// 读取电子印章制作授权文件
        /// </summary>
        /// <returns></returns>
        public byte[] ReadSESealAuth()
        {
            // Reads without a PIN check, using the common-file read that matches WriteSESealAuth.
            return ReadFileNoPin(16, "电子印章制作授权文件");
        }

        public byte[] ReadSESealMakeCard()
        {
            return ReadFileNoPin(17, "电子印章制章卡文件");
        }

        /// <summary>
        /// 写电子印章制作授权文件
        /// </summary>
        /// <param name="sesealAuth"></param>
        public int WriteSESealAuth(byte[] sesealAuth)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return -1;
            // Returns -1 on PIN failure and the raw CardApi status otherwise, unlike the void
            // writers, which throw WriteError.
            return CardApi.WriteCommonFileToUKey(_handle, 16, sesealAuth, (uint)sesealAuth.Length);
        }

        /// <summary>
        /// 写电子印章制章卡文件
        /// </summary>
        /// <param name="userInfo"></param>
        public void WriteSESealMakeCard(UserInfo userInfo)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return;
            // Stores userInfo with BinaryFormatter in file 17. ReadSESealMakeCard returns those
            // raw bytes, so a reader has to deserialize them with a compatible type.
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(ms, userInfo);
                byte[] byteValue = ms.ToArray();

                if (CardApi.WriteCommonFileToUKey(_handle, 17, byteValue, (uint)byteValue.Length) != 0)
                {
                    ThrowWriteError("写入制章卡信息出错");
                }
            }
        }

        /// <summary>
        /// 写电子印章文件
        /// </summary>
        /// <param name="fileData">印章文件</param>
        /// <returns></returns>
        public int WriteFileSESeal(byte[] fileData)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return -2;

            // Before writing file 10, the method requires the first application to return a
            // container list. -2 means PIN failure, -1 a missing container list or a failed write,
            // and 0 success.
            byte[] apps = GetApplicationsName();
            String[] appNames = Encoding.UTF8.GetString(apps).Trim(new char[] { '\0' }).Split(new char[] { Convert.ToChar(0) });
            if (appNames == null || appNames.Length < 0)
            {
                return -1;
            }
            byte[] containers = GetContainersName(appNames[0]);
            if (containers == null)
            {
                //应用中不存在容器                
                return -1;
            }
            if (CardApi.WriteCommonFileToUKey(_handle, 10, fileData, (uint)fileData.Length) != 0)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// 写电子印章文件
        /// </summary>
        /// <param name="fileData">印章文件</param>
        /// <returns></returns>
        public int WriteFileSESealByAuth(byte[] fileData)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return -2;

            byte[] apps = GetApplicationsName();
            String[] appNames = Encoding.UTF8.GetString(apps).Trim(new char[] { '\0' }).Split(new char[] { Convert.ToChar(0) });
            // The named file SESeal.asn1 in the first application is deleted first, and the delete
            // status is ignored, so a missing file does not stop the write. File 10 is then
            // written with WriteFileToUKey, which ReadFileSESealByAuth reads back.
            CardApi.DeleteUKeyFile(_handle, appNames[0], "SESeal.asn1");
            if (CardApi.WriteFileToUKey(_handle, 10, fileData, (uint)fileData.Length) != 0)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 读取电子印章文件
        /// </summary>
        /// <param name="asnData">密钥ASN1编码</param>
        /// <param name="asnDataLen">密钥ASN1编码长度</param>
        /// <returns></returns>
        public int ReadFileSESeal(byte[] asnData, ref int asnDataLen)
        {
            uint dataLen = 0;
            if (VerifyUserPin(lastUserPinCode) != 0) return -1;
            // Codes: -1 PIN failure, -2 size query failed, -3 read failed, 0 success.
            if (CardApi.GetFileSizeFromUKey(_handle, 10, ref dataLen) != 0)
            {
                return -2;
            }
            byte[] tempData = new byte[dataLen];
            // asnDataLen is set to the file size before the read. asnData must hold at least that
            // many bytes, or the Array.Copy below throws.
            asnDataLen = (int)dataLen;
            // The native read fills tempData, sized exactly to the file, and the copy then uses
            // the length CardApi reports back in dataLen.
            if (CardApi.ReadCommonFileFromUKey(_handle, 10, tempData, ref dataLen) != 0)
            {
                return -3;
            }

            Array.Copy(tempData, asnData, dataLen);

            return 0;
        }

        /// <summary>
        /// 读取电子印章文件
        /// </summary>
        /// <param name="asnData">密钥ASN1编码</param>
        /// <param name="asnDataLen">密钥ASN1编码长度</param>
        /// <returns></returns>
        public int ReadFileSESealByAuth(byte[] asnData, ref int asnDataLen)
        {
            uint dataLen = 0;
            if (VerifyUserPin(lastUserPinCode) != 0) return -1;
            if (CardApi.GetFileSizeFromUKey(_handle, 10, ref dataLen) != 0)
            {
                return -2;
            }
            // The read goes straight into the caller's buffer, with the queried file size as
            // capacity, so asnData must hold at least asnDataLen bytes. Codes are as in
            // ReadFileSESeal.
            asnDataLen = (int)dataLen;
            if (CardApi.ReadFileFromUKey(_handle, 10, asnData, ref dataLen) != 0)
            {
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// 写电子印章信息文件
        /// </summary>
        /// <param name="fileData">印章信息文件</param>
        /// <returns></returns>
        public int WriteFileSealInfo(byte[] fileData)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return -2;

            byte[] apps = GetApplicationsName();
            String[] appNames = Encoding.UTF8.GetString(apps).Trim(new char[] { '\0' }).Split(new char[] { Convert.ToChar(0) });
            // The named file SealInfo.xml in the first application is deleted first, and the
            // status is ignored, before file 11 is written with the common write.
            CardApi.DeleteUKeyFile(_handle, appNames[0], "SealInfo.xml");
            if (CardApi.WriteCommonFileToUKey(_handle, 11, fileData, (uint)fileData.Length) != 0)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 读取电子印章信息文件
        /// </summary>
        /// <param name="xmlData">印章信息文件</param>
        /// <returns></returns>
        public int ReadFileSealInfo(byte[] xmlData)
        {
            uint dataLen = 0;
            // No PIN check here. -2 means the size query failed and -3 the read failed. The
            // device-reported size is passed as capacity, so xmlData must be at least that large.
            if (CardApi.GetFileSizeFromUKey(_handle, 11, ref dataLen) != 0)
            {
                return -2;
            }
            if (CardApi.ReadCommonFileFromUKey(_handle, 11, xmlData, ref dataLen) != 0)
            {
                return -3;
            }

            return 0;
        }


        /// <summary>
        /// 写用户注册信息
        /// </summary>
        /// <param name="userInfo"></param>
        public void WriteUserInfo(UserInfo userInfo)
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return;
            // Serializes with BinaryFormatter into UserInfoFileId. ReadUserInfo later reads these
            // bytes through RegisterInformationParser when no XML registration file can be read.
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(ms, userInfo);
                byte[] byteValue = ms.ToArray();

                if (CardApi.WriteCommonFileToUKey(_handle, UserInfoFileId, byteValue, (uint)byteValue.Length) != 0)
                {
                    ThrowWriteError("写入用户信息出错");
                }
            }
        }

        /// <summary>
        /// 写用户注册信息xml
        /// </summary>
        /// <param name="xml"></param>
        public void WriteRegisterInformationXml(String xml)
        {
            // The XML is encoded as UTF-8, the same encoding ReadRegisterInformationXml and
            // Validate use to turn the file back into text and hash it.
            byte[] xmlData = Encoding.UTF8.GetBytes(xml);
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return;
            if (CardApi.WriteCommonFileToUKey(_handle, RegisterInformationXmlFileId, xmlData, (uint)xmlData.Length) != 0)
            {
                ThrowWriteError("写入注册信息错误");
            }

        }

        /// <summary>
        /// 根据注册信息生成并写许可证文件
        /// </summary>
        /// <param name="regInfoXml"></param>
        public void GenerateRegXmlSecret(String regInfoXml)
        {
            byte[] hashBytes = null;
            try
            {
                // The secret is the 20-byte SHA-1 of the UTF-8 XML, RSA-encrypted with PKCS#1 v1.5
                // padding (fOAEP false) under the key in Resources.ValidationPrivateKey. Validate
                // accepts this form through its decrypt-and-compare branch, provided the XML
                // stored in file 15 is byte-identical.
                hashBytes = System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(regInfoXml));
            }
            catch (ReadError)
            {
                return;
            }
            RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider();
            cryptoServiceProvider.FromXmlString(Resources.ValidationPrivateKey);
            byte[] secret = cryptoServiceProvider.Encrypt(hashBytes, false);
            WriteSecret(secret);
        }

        /// <summary>
        /// 根据用户注册信息生成并写许可证文件
        /// </summary>
        /// <param name="userInfo"></param>
        public void GenerateUserInfoSecret(UserInfo userInfo)
        {
            byte[] hashBytes = null;
            // Only a RegisterInformationV2 is handled; any other UserInfo returns without writing
            // a secret.
            if (!(userInfo is RegisterInformationV2)) return;
            hashBytes = ComputeHash(userInfo as RegisterInformationV2);
            RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider();
            cryptoServiceProvider.FromXmlString(Resources.ValidationPrivateKey);
            // Same encrypt-and-store scheme as GenerateRegXmlSecret, but over the ComputeHash text
            // that Validate rebuilds when no XML file is readable.
            byte[] secret = cryptoServiceProvider.Encrypt(hashBytes, false);
            WriteSecret(secret);
        }

        /// <summary>
        /// 验证UKEY中的许可证是否正确
        /// </summary>
        public void Validate()
        {
            byte[] hashBytes = null;
            try
            {
                // The hash source is the SHA-1 of the registration XML file when it can be read. A
                // ReadError leaves hashBytes null, which switches to the user-info path below.
                hashBytes = System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(ReadRegisterInformationXml()));
            }
            catch (ReadError)
            {

            }
            if (hashBytes == null)
            {
                UserInfo userInfo = ReadUserInfo();
                // With no XML and user info that is not a RegisterInformationV2, the method
                // returns without checking the secret.
                if (!(userInfo is RegisterInformationV2)) return;
                hashBytes = ComputeHash(userInfo as RegisterInformationV2);
            }
            RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider();
            cryptoServiceProvider.FromXmlString(Resources.ValidationPublicKey);
            byte[] secret = ReadSecret();
            // The secret is first checked as an RSA SHA-1 signature under
            // Resources.ValidationPublicKey. Only when that fails is the encrypted-hash form
            // tried.
            if (!cryptoServiceProvider.VerifyHash(hashBytes, CryptoConfig.MapNameToOID("SHA1"), secret))
            {
                RSACryptoServiceProvider cryptoPServiceProvider = new RSACryptoServiceProvider();
                cryptoPServiceProvider.FromXmlString(Resources.ValidationPrivateKey);
                // The secret is read again for the decrypt branch. Decrypt throws
                // CryptographicException when the bytes are not a valid encryption under this key,
                // and that exception escapes as is rather than as ReadError.
                byte[] secretOld = ReadSecret();
                byte[] secretNew = cryptoPServiceProvider.Decrypt(secretOld, false);
                // Decryption must give exactly the 20-byte hash; any difference raises ReadError.
                if (!IsEqual(hashBytes, secretNew))
                    ThrowReadError("UKEY未通过许可证验证，请确认UKEY已正确注册");
            }
        }

        /// <summary>
        /// 读取UKEY签章信息
        /// </summary>
        /// <returns>UserInfo</returns>
        public RegisterInformationV2 ReadFromXml()
        {
            String xml;
            try
            {
                // A ReadError while reading file 15 yields null, so ReadUserInfo can fall back.
                // Anything RegisterInformationV2.FromXml throws propagates.
                xml = ReadRegisterInformationXml();
            }
            catch (ReadError)
            {
                return null;
            }
            return RegisterInformationV2.FromXml(xml);
        }

        /// <summary>
        /// 读取UKEY签章信息
        /// </summary>
        /// <returns>UserInfo</returns>
        public UserInfo ReadUserInfo()
        {
            try
            {
                // Prefers the XML registration file and falls back to the binary user-info file
                // parsed by RegisterInformationParser. Failures other than ReadError are wrapped
                // with their message.
                RegisterInformationV2 registerInformationV2 = ReadFromXml();
                if (registerInformationV2 != null) return registerInformationV2;
                byte[] data = ReadFileNoPin(UserInfoFileId, "用户信息");
                return RegisterInformationParser.Parse(data);
            }
            catch (ReadError)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ReadError(String.Format("读取用户信息失败，请确认UKEY已注册 [{0}]", ex.Message));
            }
        }

        public String ReadRegisterInformationXml()
        {
            // Reads without a PIN check and decodes exactly the file's bytes as UTF-8.
            byte[] data = ReadFileNoPin(RegisterInformationXmlFileId, "注册信息文件");
            return Encoding.UTF8.GetString(data);
        }

        public byte[] TryReadFile(uint fileId, String filename = "UKEY文件")
        {
            try
            {
                // Any exception becomes null. ReadFile also returns null when the user PIN is not
                // verified, so null does not tell these causes apart.
                return ReadFile(fileId, filename);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public byte[] TryReadFileNoPin(uint fileId, String filename = "UKEY文件")
        {
            try
            {
                // Exception-free variant of ReadFileNoPin that returns null for any failure.
                return ReadFileNoPin(fileId, filename);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 读取不需要验证Pin是否正确的UKEY文件数据
        /// </summary>
        /// <param name="fileId">文件ID</param>
        /// <param name="fileName">文件名称(用于失败时提示)</param>
        /// <returns></returns>
        public byte[] ReadFileNoPin(uint fileId, String fileName = "UKEY文件")
        {
            // Works in two steps: the size query sizes the array, then the common-file read fills
            // it. The array keeps the queried length even if realLen reports fewer bytes. Either
            // failure raises ReadError naming fileName.
            uint dataLen = 0;
            if (CardApi.GetFileSizeFromUKey(_handle, fileId, ref dataLen) != 0)
            {
                ThrowReadError(String.Format("读取{0}失败，请确认UKEY已正确注册", fileName));
            }
            byte[] data = new byte[dataLen];
            uint realLen = dataLen;
            if (CardApi.ReadCommonFileFromUKey(_handle, fileId, data, ref realLen) != 0)
            {
                ThrowReadError(String.Format("读取{0}失败，请确认UKEY已正确注册", fileName));
            }
            return data;
        }

        /// <summary>
        /// 读取需要验证Pin是否正确的UKEY文件信息
        /// </summary>
        /// <param name="fileId">文件ID</param>
        /// <param name="fileName">文件名称（用于失败提示）</param>
        /// <returns></returns>
        public byte[] ReadFile(uint fileId, String fileName = "UKEY文件")
        {
            // Same two-step read, but through ReadFileFromUKey and only after VerifyUserPin
            // succeeds. A failed or cancelled PIN returns null instead of throwing.
            uint dataLen = 0;
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return null;
            if (CardApi.GetFileSizeFromUKey(_handle, fileId, ref dataLen) != 0)
            {
                ThrowReadError(String.Format("读取{0}失败，请确认UKEY已正确注册", fileName));
            }
            byte[] data = new byte[dataLen];
            uint realLen = dataLen;
            if (CardApi.ReadFileFromUKey(_handle, fileId, data, ref realLen) != 0)
            {
                ThrowReadError(String.Format("读取{0}失败，请确认UKEY已正确注册", fileName));
            }
            return data;
        }

        /// <summary>
        /// 验证用户PIN码
        /// </summary>
        public static bool VerifyUserPin()
        {
            // Static check that opens its own device connection instead of using an instance
            // handle. It prompts only when no PIN was verified yet or the connected key's serial
            // differs from lastSerialID; otherwise it returns true without asking. On acceptance
            // it stores the PIN, serial and flag in the shared statics, so instance methods
            // afterwards verify with lastUserPinCode without a dialog. Any exception returns false
            // and leaves hasVerifyPinCode as it was.
            try
            {
                StringBuilder csp = new StringBuilder(128);
                CardApi.ListHW(csp);
                IntPtr hDev = IntPtr.Zero;
                CardApi.ConnectDevAndBeginTransaction(csp, ref hDev);
                byte[] serialiId = new byte[128];
                if (CardApi.GetSerialID(hDev, serialiId) != 0)
                {
                    CardApi.DisconnectDevAndRelease(hDev);
                    hasVerifyPinCode = false;
                    return false;
                }
                String curSerialID = Encoding.UTF8.GetString(serialiId);
                uint pulRetryCount = 0;
                // A different serial forces a prompt even if a PIN was verified for another key.
                if (!hasVerifyPinCode || lastSerialID != curSerialID)
                {
                    while (true)
                    {
                        using (InputPinCodeForm dlg = new InputPinCodeForm())
                        {
                            if (dlg.ShowDialog() != DialogResult.OK)
                            {
                                CardApi.DisconnectDevAndRelease(hDev);
                                hasVerifyPinCode = false;
                                return false;
                            }
                            lastUserPinCode = dlg.LastUserPinCode;
                        }
                        // A failed verification fills pulRetryCount, which the retry prompt shows:
                        // a wrong PIN with 2 tries left shows 2, and choosing OK loops back to the
                        // dialog.
                        if (CardApi.VerifyUserPincode(hDev, lastUserPinCode, ref pulRetryCount) == 0)
                        {
                            break;
                        }
                        else
                        {
                            if (MessageBox.Show("PIN码输入错误，剩余次数：" + pulRetryCount + "!\n是否重新输入？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                            {
                                hasVerifyPinCode = false;
                                return false;
                            }
                            // This check runs only after the user chose OK, so a key with 0 tries
                            // left still ends the loop with false.
                            if (pulRetryCount == 0)
                            {
                                hasVerifyPinCode = false;
                                return false;
                            }
                        }
                    }
                    lastSerialID = curSerialID;
                    hasVerifyPinCode = true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证用户PIN码
        /// </summary>
        public static bool TriggerPassword(X509Certificate2 certificate)
        {
            // Same prompt-and-cache flow as the static VerifyUserPin, with the temporary handle
            // disconnected on every non-exception return path.
            try
            {
                StringBuilder csp = new StringBuilder(128);
                CardApi.ListHW(csp);
                IntPtr hDev = IntPtr.Zero;
                CardApi.ConnectDevAndBeginTransaction(csp, ref hDev);
                byte[] serialiId = new byte[128];
                if (CardApi.GetSerialID(hDev, serialiId) != 0)
                {
                    CardApi.DisconnectDevAndRelease(hDev);
                    hasVerifyPinCode = false;
                    return false;
                }
                String curSerialID = Encoding.UTF8.GetString(serialiId);
                uint pulRetryCount = 0;
                if (!hasVerifyPinCode || lastSerialID != curSerialID)
                {
                    while (true)
                    {
                        using (InputPinCodeForm dlg = new InputPinCodeForm())
                        {
                            if (dlg.ShowDialog() != DialogResult.OK)
                            {
                                CardApi.DisconnectDevAndRelease(hDev);
                                hasVerifyPinCode = false;
                                return false;
                            }
                            lastUserPinCode = dlg.LastUserPinCode;
                        }
                        if (CardApi.VerifyUserPincode(hDev, lastUserPinCode, ref pulRetryCount) == 0)
                        {
                            break;
                        }
                        else
                        {
                            if (MessageBox.Show("PIN码输入错误，剩余次数：" + pulRetryCount + "!\n是否重新输入？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                            {
                                CardApi.DisconnectDevAndRelease(hDev);
                                hasVerifyPinCode = false;
                                return false;
                            }
                            if (pulRetryCount == 0)
                            {
                                CardApi.DisconnectDevAndRelease(hDev);
                                hasVerifyPinCode = false;
                                return false;
                            }
                        }
                    }
                    lastSerialID = curSerialID;
                    hasVerifyPinCode = true;
                }
                // Reached both after a fresh verification and when the cached verification still
                // matches this key's serial.
                CardApi.DisconnectDevAndRelease(hDev);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static String ReadSESealCertSN()
        {
            byte[] szCertInfo = new byte[1024 * 4];
            // Static: it queries certificate information by a fixed CSP name rather than through
            // an open handle, and decodes the whole 4 KB buffer, trailing NULs included.
            CardApi.HNCA_HSUsbKeyGetCertInfo("HNCA-HaiTai Cryptographic Service Provider", ref szCertInfo[0]);
            return Encoding.UTF8.GetString(szCertInfo);
        }

        /// <summary>
        /// 读取制章卡签章信息
        /// </summary>
        /// <returns>签章信息xml</returns>
        public String ReadSESealInfo()
        {
            String sesealXml = "";
            try
            {
                StringBuilder fileName = new StringBuilder(256);
                fileName.Append("SealInfo.xml");
                // Seal file 10 is read with the user PIN. A null result (PIN not verified) makes
                // data.Length throw, which the catch below wraps in ReadError.
                byte[] data = ReadFile(10, "签章图片");
                byte[] xmlData = new byte[1024 * 64];
                // CardApi converts the ASN.1 seal into XML in a 64 KB buffer, and the NUL padding
                // is trimmed so the string ends at the XML text.
                CardApi.SESealParse_SESealDataASNToXml(data, data.Length, ref xmlData[0]);

                char[] charTrim = { '\0' };
                sesealXml = Encoding.UTF8.GetString(xmlData).Trim(charTrim);
            }
            catch (ReadError)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ReadError(String.Format("读取签章图片失败，请确认UKEY已正确注册：{0}", ex));
            }
            return sesealXml;
        }

        public String GetSESealID(String seseal)
        {
            var doc = new XmlDocument();
            try
            {
                // Returns the esID text of the first esealInfo element in a seal XML such as
                // ReadSESealInfo produces. Any failure gives an empty string.
                doc.LoadXml(seseal);
                var picEnumerator = doc.GetElementsByTagName("esealInfo").GetEnumerator();
                picEnumerator.MoveNext();
                System.Xml.XmlElement xmlElement = (System.Xml.XmlElement)picEnumerator.Current;
                return RegisterInformationV2.ReadText(xmlElement, "esID");
            }
            catch (Exception)
            {
                return "";
            }
        }

        public String GetSESealIMGMd5(String seseal)
        {
            var doc = new XmlDocument();
            try
            {
                // Decodes the first picture element's Base64 data and returns SecurityOper.GetMD5
                // of those bytes. Invalid XML or Base64 gives an empty string.
                doc.LoadXml(seseal);
                var picEnumerator = doc.GetElementsByTagName("picture").GetEnumerator();
                picEnumerator.MoveNext();
                System.Xml.XmlElement xmlElement = (System.Xml.XmlElement)picEnumerator.Current;
                String text = RegisterInformationV2.ReadText(xmlElement, "data");
                return SecurityOper.GetMD5(Convert.FromBase64String(text));
            }
            catch (Exception)
            {
                return "";
            }
        }

        public String GetSESealInfo()
        {
            String sesealXml = "";
            String xmlInfo = ReadSESealInfo();
            // The fallback runs only when parsing yields empty text, because read failures in
            // ReadSESealInfo throw instead of returning an empty string.
            if (xmlInfo != "")
            {
                sesealXml = xmlInfo;
            }
            else
            {
                byte[] data = ReadFile(Ukey.StampPictureFileId, "签章图片");
                // The stored picture file's bytes, decoded as UTF-8, go verbatim between the data
                // tags, with a fixed size of 40 by 40.
                sesealXml = String.Format("<SESeal> <esealInfo><picture><data>{0}</data><picWidth>40</picWidth><picHeight>40</picHeight></picture></esealInfo></SESeal>", Encoding.UTF8.GetString(data));

            }
            return sesealXml;
        }

        /// <summary>
        /// 验证设备密钥
        /// </summary>
        /// <param name="strPin"></param>
        /// <returns></returns>
        public int VerifyDevAuth(string strPin)
        {
            // Device-key counterpart of VerifyUserPin. It returns 0 when the key is accepted, and
            // -100 on a cancelled dialog, a declined retry, a serial read failure or a rejected
            // explicit key.
            int ret = -100;
            uint pulRetryCount = 0;

            if (hasVerifyAuthKeyCode)
            {
                byte[] serialiId = new byte[128];
                if (CardApi.GetSerialID(_handle, serialiId) != 0)
                {
                    return -100;

                }
                String curSerialID = Encoding.UTF8.GetString(serialiId);

                // After an earlier success, a different serial clears the cached key and returns
                // -100 at once, without prompting.
                if (lastSerialID != curSerialID)
                {
                    hasVerifyAuthKeyCode = false;
                    lastAuthKeyCode = "";
                    return -100;

                }
            }
            // An empty or null key opens a dialog loop that repeats until the key is accepted or
            // the user cancels.
            if (strPin == "" || strPin == null)
            {
                while (true)
                {
                    using (InputPinCodeForm dlg = new InputPinCodeForm())
                    {
                        dlg.TopMost = true;
                        if (ukeyType == 1)
                        {
                            dlg.m_passType = "制章卡UKey设备认证密钥";
                        }
                        else
                        {
                            dlg.m_passType = "UKey设备认证密钥";
                        }

                        if (dlg.ShowDialog() != DialogResult.OK)
                        {
                            hasVerifyAuthKeyCode = false;
                            return -100;

                        }
                        strPin = dlg.LastUserPinCode;
                    }

                    if (CardApi.DevAuth(_handle, strPin) == 0)
                    {
                        byte[] serialiId = new byte[128];
                        if (CardApi.GetSerialID(_handle, serialiId) != 0)
                        {
                            return -100;

                        }
                        lastAuthKeyCode = strPin;
                        // On success the key and serial become shared state. lastSerialID is the
                        // same field the user and admin checks compare against.
                        lastSerialID = Encoding.UTF8.GetString(serialiId);

                        hasVerifyAuthKeyCode = true;
                        return 0;
                    }
                    else
                    {
                        if (MessageBox.Show("设备认证密钥输入错误!\n是否重新输入？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        {
                            return -100;
                        }
                    }
                }


            }
            else
            {
                if (CardApi.DevAuth(_handle, strPin) == 0)
                {
                    byte[] serialiId = new byte[128];
                    if (CardApi.GetSerialID(_handle, serialiId) != 0)
                    {
                        return -100;

                    }
                    lastAuthKeyCode = strPin;
                    lastSerialID = Encoding.UTF8.GetString(serialiId);

                    hasVerifyAuthKeyCode = true;
                    return 0;

                }
                else
                {
                    // pulRetryCount is never passed to DevAuth, so it stays 0 and a rejected
                    // explicit key yields -100.
                    ret = pulRetryCount > 0 ? (int)pulRetryCount : -100;
                }
            }
            return ret;
        }

        /// <summary>
        /// 验证用户口令
        /// </summary>
        /// <param name="strPin"></param>
        /// <returns></returns>
        public int VerifyUserPin(string strPin)
        {
            // Returns 0 when the PIN is accepted, and -100 for cancellation or a serial read
            // failure. After a rejected explicit PIN it returns the remaining retry count if above
            // 0, else -100; callers only test for nonzero. Even with a matching serial the PIN is
            // sent to the device again, because there is no path that skips verification on a
            // cache hit.
            int ret = -100;
            uint pulRetryCount = 0;

            if (hasVerifyPinCode)
            {
                byte[] serialiId = new byte[128];
                if (CardApi.GetSerialID(_handle, serialiId) != 0)
                {
                    return -100;

                }
                String curSerialID = Encoding.UTF8.GetString(serialiId);

                if (lastSerialID != curSerialID)
                {
                    hasVerifyPinCode = false;
                    lastUserPinCode = "";
                    // Clearing strPin forces the dialog branch below for the new key instead of
                    // trying the old key's PIN.
                    strPin = "";
                }
            }
            if (strPin == "" || strPin == null)
            {
                while (true)
                {
                    using (InputPinCodeForm dlg = new InputPinCodeForm())
                    {
                        // Only a make-card key changes the dialog label; otherwise the dialog
                        // keeps its own default.
                        if (ukeyType == 1)
                        {
                            dlg.m_passType = "制章卡用户口令";
                        }
                        dlg.TopMost = true;
                        if (dlg.ShowDialog() != DialogResult.OK)
                        {
                            hasVerifyPinCode = false;
                            return -100;

                        }
                        strPin = dlg.LastUserPinCode;
                    }

                    // On success the PIN and serial become the shared cache, so the next call with
                    // lastUserPinCode succeeds without a dialog.
                    if (CardApi.VerifyUserPincode(_handle, strPin, ref pulRetryCount) == 0)
                    {
                        byte[] serialiId = new byte[128];
                        if (CardApi.GetSerialID(_handle, serialiId) != 0)
                        {
                            return -100;

                        }
                        lastUserPinCode = strPin;
                        lastSerialID = Encoding.UTF8.GetString(serialiId);

                        hasVerifyPinCode = true;
                        return 0;
                    }
                    else
                    {
                        if (MessageBox.Show("PIN码输入错误，剩余次数：" + pulRetryCount + "!\n是否重新输入？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        {
                            return -100;
                        }
                    }
                }

            }
            else
            {
                if (CardApi.VerifyUserPincode(_handle, strPin, ref pulRetryCount) == 0)
                {
                    byte[] serialiId = new byte[128];
                    if (CardApi.GetSerialID(_handle, serialiId) != 0)
                    {
                        return -100;

                    }
                    lastUserPinCode = strPin;
                    lastSerialID = Encoding.UTF8.GetString(serialiId);

                    hasVerifyPinCode = true;
                    return 0;

                }
                else
                {
                    // A wrong PIN with 3 tries left returns 3, and with none left -100.
                    ret = pulRetryCount > 0 ? (int)pulRetryCount : -100;
                }
            }
            return ret;
        }

        /// <summary>
        /// 验证管理员口令
        /// </summary>
        /// <param name="strPin"></param>
        /// <returns></returns>
        public int VerifyAdminPin(string strPin)
        {
            // Same flow as VerifyUserPin for the admin PIN. The difference is that a changed
            // serial after an earlier verification returns -100 immediately instead of prompting.
            // Success also overwrites the shared lastSerialID.
            int ret = -100;
            uint pulRetryCount = 0;

            if (hasVerifyAdminPinCode)
            {
                byte[] serialiId = new byte[128];
                if (CardApi.GetSerialID(_handle, serialiId) != 0)
                {
                    return -100;

                }
                String curSerialID = Encoding.UTF8.GetString(serialiId);

                if (lastSerialID != curSerialID)
                {
                    hasVerifyAdminPinCode = false;
                    lastAdminPinCode = "";
                    return -100;

                }
            }
            if (strPin == "" || strPin == null)
            {
                while (true)
                {
                    using (InputPinCodeForm dlg = new InputPinCodeForm())
                    {
                        dlg.TopMost = true;
                        if (ukeyType == 1)
                        {
                            dlg.m_passType = "制章卡UKey管理员口令";
                        }
                        else
                        {
                            dlg.m_passType = "UKey管理员口令";
                        }
                        if (dlg.ShowDialog() != DialogResult.OK)
                        {
                            hasVerifyAdminPinCode = false;
                            return -100;

                        }
                        strPin = dlg.LastUserPinCode;
                    }

                    if (CardApi.VerifyAdminPincode(_handle, strPin, ref pulRetryCount) == 0)
                    {
                        byte[] serialiId = new byte[128];
                        if (CardApi.GetSerialID(_handle, serialiId) != 0)
                        {
                            return -100;

                        }
                        lastAdminPinCode = strPin;
                        lastSerialID = Encoding.UTF8.GetString(serialiId);

                        hasVerifyAdminPinCode = true;
                        return 0;
                    }
                    else
                    {
                        // Declining the retry prompt returns -100; choosing OK loops back to the
                        // dialog with no limit on attempts.
                        if (MessageBox.Show("管理员PIN码输入错误，剩余次数：" + pulRetryCount + "!\n是否重新输入？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        {
                            return -100;
                        }
                    }
                }


            }
            else
            {
                if (CardApi.VerifyAdminPincode(_handle, strPin, ref pulRetryCount) == 0)
                {
                    byte[] serialiId = new byte[128];
                    if (CardApi.GetSerialID(_handle, serialiId) != 0)
                    {
                        return -100;

                    }
                    lastAdminPinCode = strPin;
                    lastSerialID = Encoding.UTF8.GetString(serialiId);

                    hasVerifyAdminPinCode = true;
                    return 0;

                }
                else
                {
                    ret = pulRetryCount > 0 ? (int)pulRetryCount : -100;
                }
            }
            return ret;
        }

        /// <summary>
        /// 导入证书
        /// </summary>
        /// <param name="pfxFile"></param>
        /// <param name="pfxPasswd"></param>
        /// <param name="containerName"></param>
        /// <param name="bSignFlag"></param>
        /// <returns>成功：返回true 失败：返回false</returns>
        public bool ImportPfxCert(string pfxFile, string pfxPasswd, string containerName, bool bSignFlag)
        {
            bool result = false;
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return result;
            // Returns false only when the PIN check fails, because a failed import throws
            // WriteError.
            if (CardApi.ImportPfxCert(_handle, pfxFile, pfxPasswd, containerName, bSignFlag) != 0)
            {
                ThrowWriteError("导入证书错误");
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 修改用户口令
        /// </summary>
        /// <param name="retryNum">剩余重试次数</param>
        /// <returns>成功返回0 失败返回 -1</returns>
        public int ChangeUserPin(ref uint retryNum)
        {
            // Shows the change-password dialog and returns -1 if it is cancelled; otherwise it
            // returns the CardApi status with retryNum updated.
            int ret = -1;
            frmChangePwd dlg = new frmChangePwd();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ret = CardApi.ChangeUserPincode(_handle, dlg.StrOldPin, dlg.StrNewPin, ref retryNum);
                // The new PIN replaces the cached one, so later verifications with lastUserPinCode
                // use it without a dialog.
                if (ret == 0) lastUserPinCode = dlg.StrNewPin;
            }
            return ret;
        }

        /// <summary>
        /// 修改用户口令
        /// </summary>
        /// <param name="retryNum">剩余重试次数</param>
        /// <returns>成功返回0 失败返回 -1</returns>
        public int ChangeUserPin(String oldPwd, String newPwd, ref uint retryNum)
        {
            // Dialog-free variant with the same cache update on success.
            int ret = CardApi.ChangeUserPincode(_handle, oldPwd, newPwd, ref retryNum);
            if (ret == 0) lastUserPinCode = newPwd;
            return ret;
        }

        public void Dispose()
        {
            // _disposed makes the body run once, and Close releases the handle. The finalizer
            // calls this too, so an instance that was never disposed disconnects when it is
            // collected.
            if (!_disposed)
            {
                _disposed = true;
                Close();
            }
        }

        ~Ukey()
        {
            Dispose();
        }

        /// <summary>
        /// 读取UKEY签章图片
        /// </summary>
        /// <returns>签章图片</returns>
        public Byte[] ReadStampBytes()
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return null;
            // The PIN is checked here and again inside ReadFile, which reuses the cached PIN.
            // Returns null when the PIN fails.
            return ReadFile(StampPictureFileId, "签章图片");
        }

        public void DeleteSecret()
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return;
            // These PIN-gated deletes return silently when verification fails and throw WriteError
            // when the device delete fails.
            if (CardApi.DeleteFileFromUKey(_handle, SecretFileId) != 0)
            {
                ThrowWriteError("删除UKEY许可证文件失败");
            }
        }

        public void DeleteMakerCard()
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return;
            if (CardApi.DeleteFileFromUKey(_handle, 17) != 0)
            {
                ThrowWriteError("删除UKEY制章卡文件失败");
            }
        }

        public void DeleteBitmap()
        {
            //验证用户密码
            if (VerifyUserPin(lastUserPinCode) != 0) return;
            if (CardApi.DeleteFileFromUKey(_handle, StampPictureFileId) != 0)
            {
                ThrowWriteError("删除签章图片文件失败");
            }
        }

        public void DeleteRegisterInformationXml()
        {
            // Unlike the deletes above, this one and DeleteUserInfo run without a user PIN check.
            if (CardApi.DeleteFileFromUKey(_handle, RegisterInformationXmlFileId) != 0)
            {
                ThrowWriteError("删除注册信息文件失败");
            }
        }

        public void DeleteUserInfo()
        {
            if (CardApi.DeleteFileFromUKey(_handle, UserInfoFileId) != 0)
            {
                ThrowWriteError("删除用户信息文件失败");
            }
        }
    }
}
