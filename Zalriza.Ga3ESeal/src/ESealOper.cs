/*
 * Wraps a native seal-key library (Ga3CardApi) in static methods that each return a JSON-shaped
 * string with a numeric Code and a Reason, plus data fields on success. Every public operation
 * opens the library with EPS_Initialize and calls EPS_Finalize before each return: on success,
 * after a jump to its _END label on a nonzero status, and in its catch block. Most operations
 * first list the plugged-in keys with EPS_GetDeviceList and then work on those device handles.
 * ESealUkeySign produces a signature structure that Struct2Bytes serializes, and ESealVerify
 * rebuilds that structure with Bytes2Struct to check it. A PIN that passed once is kept in static
 * fields shared by GetUkeyESeal and ESealUkeySign, so later calls in the same process can skip the
 * prompt.
 */
using System;
using System.Collections.Generic;
using Zalriza.Common;
using Zalriza.SESeal.asn1;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json;
using Zalriza.SESeal;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Zalriza.Ga3ESeal
{
    public class ESealOper
    {
        /// <summary>
        /// Host:port strings. The first is passed to every EPS_SealVerify call, and the second
        /// becomes the timestamp argument of EPS_Sign. They are public mutable statics, so changing
        /// one affects every later call in the process.
        /// </summary>
        public static string VERIFY_URL = "203.0.113.10:8092";
        public static string TIMESTAMP_URL = "203.0.113.10:8094";
        /// <summary>
        /// Holds the last PIN typed into InputPinCodeForm that EPS_VerifyPIN accepted. It is
        /// cleared when a silent retry with it returns EPS_ERR_PIN_COMPARE_FAILED.
        /// </summary>
        public static string lastUserPinCode = null;
        /// <summary>
        /// Read only by GetUkeyESeal. While it is true, that method does no PIN verification at all
        /// and goes straight to seal verification.
        /// </summary>
        public static bool hasVerifyPinCode = false;
        /// <summary>
        /// ESealUkeySign sets this to a prompt that contains the hash fragment it shows the user.
        /// </summary>
        public static string infoTip = "";

        /// <summary>
        /// Lists every plugged-in key and builds, for each one, a UKeyInfo with a single
        /// ContainerInfo from its certificate and a SESSealInfo from its seal data. Code is the
        /// number of keys on success, 0 when none are found, and -1 on any failure. A failure on
        /// any one key jumps to _END, which discards the entries already built for the other keys.
        /// </summary>
        public static string UsbKeyIsEnable()
        {
            string retInfo = "{\"Code\":-1, \"Reason\":\"获取失败\"}";
            unsafe
            {
                UInt32 ret = 0;

                try
                {
                    //初始化动态库
                    ret = Ga3CardApi.EPS_Initialize(0);
                    if (ret != 0)
                    {
                        goto _END;
                    }
                    uint devCount = 0;
                    char **p = null;
                    // p receives an array of device handles, and devCount receives its length.
                    // Each later per-device call is given one entry of this array.
                    ret = Ga3CardApi.EPS_GetDeviceList(&p, ref devCount, 2);
                    if (ret != 0)
                    {
                        goto _END;
                    }

                    List<UKeyInfo> list_ukeyinfo = new List<UKeyInfo>();
                    for (int i = 0; i < devCount; i++)
                    {
                        // Takes handle i from the array by pointer arithmetic. With devCount 2,
                        // the loop reads *(p+0) and then *(p+1).
                        char* pDevice = *(p + i);
                        UKeyInfo ukeyinfo = new UKeyInfo();
                        ukeyinfo.UKeyCSP = "Ga3ESeal";
                        ukeyinfo.UKeyDevName = "";
                        ukeyinfo.ContainerInfos = new List<ContainerInfo>();
                        ContainerInfo container = new ContainerInfo();
                        Ga3CardApi.EPS_DEVICE_INFO devInfo = new Ga3CardApi.EPS_DEVICE_INFO();
                        // Only the status of this call is used here. devInfo itself is not read in
                        // this method.
                        ret = Ga3CardApi.EPS_GetDeviceInfo(pDevice, ref devInfo, 0);
                        if (ret != 0)
                        {
                            goto _END;
                        }

                        Ga3CardApi.EPS_CERT_INFO certInfo = new Ga3CardApi.EPS_CERT_INFO();

                        ret = Ga3CardApi.EPS_GetCertInfo(pDevice, ref certInfo, 0);
                        if (ret != 0)
                        {
                            goto _END;
                        }

                        // pbCert is parsed as a certificate. Bytes that do not parse throw, and
                        // the catch block below turns that into a -1 result.
                        X509Certificate2 x509 = new X509Certificate2(certInfo.pbCert);

                        container.CertDataBase64 = Convert.ToBase64String(x509.RawData);
                        container.PublicKey = x509.GetPublicKeyString();
                        container.CertSN = x509.SerialNumber;
                        container.Issuer = x509.Issuer;
                        container.Subject = x509.Subject;
                        container.SubjectName = x509.SubjectName.Name;
                        // Converts the certificate to a BouncyCastle certificate only to read the
                        // OID of its signature algorithm.
                        container.SignatureAlgorithm = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(x509).SigAlgOid;
                        container.IssuerName = x509.IssuerName.Name;
                        // ToShortDateString uses the current culture, so these two strings change
                        // with the machine's locale.
                        container.BeginVaildDate = x509.NotBefore.ToShortDateString();
                        container.EndVaildDate = x509.NotAfter.ToShortDateString();

                        ukeyinfo.ContainerInfos.Add(container);

                        // 验证印章接口调用
                        int Data_Len = Marshal.SizeOf(typeof(Ga3CardApi.EPS_VERIFY_INFO));
                        IntPtr pVerifyInfo = IntPtr.Zero;
                        pVerifyInfo = Marshal.AllocHGlobal(Data_Len);
                        int iVerifyLen = 0;
                        ret = Ga3CardApi.EPS_SealVerify(VERIFY_URL, pDevice, pVerifyInfo, ref iVerifyLen, (IntPtr)0, (IntPtr)0, 0);

                        if (ret != 0)
                        {
                            Marshal.FreeHGlobal(pVerifyInfo);
                            goto _END;
                        }
                        Ga3CardApi.EPS_VERIFY_INFO VerifyInfo = (Ga3CardApi.EPS_VERIFY_INFO)Marshal.PtrToStructure(pVerifyInfo, typeof(Ga3CardApi.EPS_VERIFY_INFO));
                        Marshal.FreeHGlobal(pVerifyInfo);
                        // Copies only the first dwPicCompressLen bytes of the picture. If that
                        // length exceeds the pbPicCompress array, Array.Copy throws and the catch
                        // block reports the failure.
                        byte[] sealPicture = new byte[VerifyInfo.dwPicCompressLen];
                        Array.Copy(VerifyInfo.pbPicCompress, sealPicture, VerifyInfo.dwPicCompressLen);
                        // szSealSpec is split on '/', and each part is parsed as a float. For
                        // example, "40/40" gives {40, 40}. With fewer than two parts, spec[1]
                        // throws IndexOutOfRangeException, and a non-numeric part throws
                        // FormatException; the catch block handles both.
                        float[] spec = Array.ConvertAll(VerifyInfo.szSealSpec.Split('/'), s => float.Parse(s));

                        string ImageSealdataBase64 = Convert.ToBase64String(sealPicture);

                        // The Base64 certificate is wrapped in a cert element before it is
                        // substituted into the seal XML template.
                        string xmlCerHebase64 = "<cert>" + container.CertDataBase64 + "</cert>";

                        // The template comes from SESealOper under the key "ga3eseal" and is
                        // filled positionally, so the argument order must match its placeholders.
                        // The two spec values are supplied twice, and the last three slots are
                        // empty. Validity times here are the certificate's NotBefore and NotAfter
                        // in "yyyy-MM-dd HH:mm:ss".
                        string retSealXmlStr = string.Format(SESealOper.GetSealInfoDataFormat("ga3eseal"), certInfo.szSeID, VerifyInfo.szSealTypeCode,
                        VerifyInfo.szSealName, "", xmlCerHebase64, VerifyInfo.szProductDate, x509.NotBefore.ToString("yyyy-MM-dd HH:mm:ss"), x509.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"), "1", "png", ImageSealdataBase64, spec[0], spec[1],
                            VerifyInfo.szSealSerial, VerifyInfo.szSealName, VerifyInfo.szApprovalCompanyNameChs, VerifyInfo.szApprovalDate, VerifyInfo.szUserCompanyNameChs, VerifyInfo.szSocialCredit, VerifyInfo.szPersonName,
                        spec[0], spec[1], "", "", "");
                        ukeyinfo.sealInfo = new SESSealInfo();
                        // Parses the filled template back into a SESSealInfo. The template and its
                        // arguments must therefore produce XML that LoadByXMLString accepts, or it
                        // throws into the catch block.
                        ukeyinfo.sealInfo.LoadByXMLString(retSealXmlStr);

                        list_ukeyinfo.Add(ukeyinfo);
                    }

                    if (list_ukeyinfo.Count > 0)
                    {
                        // On success, Code carries the key count. For example, two keys give Code
                        // 2, with Data holding a JSON array of two UKeyInfo objects.
                        retInfo = "{\"Code\":" + list_ukeyinfo.Count + ", \"Reason\":\"成功\", \"Data\":" + JsonConvert.SerializeObject(list_ukeyinfo) + "}";
                    }
                    else
                    {
                        retInfo = "{\"Code\":" + 0 + ", \"Reason\":\"没有UKey插入\"}";
                    }
                    // 释放动态库资源
                    ret = Ga3CardApi.EPS_Finalize(0);
                    return retInfo;
                }
                catch (Exception ex)
                {
                    MyLog.WritLog("UsbKeyIsEnable,读取三所电子印章异常:" + ex.Message);
                    ret = Ga3CardApi.EPS_Finalize(0);
                    retInfo = "{\"Code\":-1, \"Reason\":\"获取失败:" + ex.Message + "\"}";
                    return retInfo;
                }

// Reached by goto with ret holding the failing status. Its message is looked up before
// EPS_Finalize runs, while the library is still initialized.
_END:
                String strError = Ga3CardApi.EPS_GetLastErrString(ret);
                ret = Ga3CardApi.EPS_Finalize(0);
                retInfo = "{\"Code\":-1, \"Reason\":\"获取失败:" + strError + "\"}";

                return retInfo;
            }
        }


        /// <summary>
        /// Returns the Base64 DER certificate of the single plugged-in key with Code 0. Two or more
        /// keys, or none, give Code -1 with different reasons, and neither case reaches _END.
        /// </summary>
        public static string GetUsbKeySignCert()
        {
            string retInfo = "{\"Code\":-1, \"Reason\":\"获取失败\"}";
            unsafe
            {
                UInt32 ret = 0;
                String strError = null;
                try
                {
                    //初始化动态库
                    ret = Ga3CardApi.EPS_Initialize(0);
                    if (ret != 0)
                    {
                        goto _END;
                    }
                    uint devCount = 0;
                    char **p = null;
                    ret = Ga3CardApi.EPS_GetDeviceList(&p, ref devCount, 2);
                    if (ret != 0)
                    {
                        goto _END;
                    }

                    if(devCount == 1)
                    {
                        // With exactly one key, *p is its only handle.
                        char* pDevice = *p;
                        Ga3CardApi.EPS_CERT_INFO certInfo = new Ga3CardApi.EPS_CERT_INFO();
                        ret = Ga3CardApi.EPS_GetCertInfo(pDevice, ref certInfo, 0);
                        if (ret != 0)
                        {
                            goto _END;
                        }

                        X509Certificate2 x509 = new X509Certificate2(certInfo.pbCert);
                        // RawData is the DER encoding of the certificate, so CertB64 is that
                        // encoding in Base64.
                        string strBase64Cert = Convert.ToBase64String(x509.RawData);

                        retInfo = "{\"Code\":" + 0 + ", \"Reason\":\"成功\", \"CertB64\":\"" + strBase64Cert + "\"}";
                    }
                    else if( devCount > 1)
                    {
                        retInfo = "{\"Code\":" + (-1) + ", \"Reason\":\"一次只能插入一个UsbKey\"}";
                    }
                    else
                    {
                        retInfo = "{\"Code\":" + (-1) + ", \"Reason\":\"没有UKey插入\"}";
                    }

                    // 释放动态库资源
                    ret = Ga3CardApi.EPS_Finalize(0);

                    return retInfo;
                }
                catch (Exception ex)
                {
                    MyLog.WritLog("GetUsbKeySignCert,读取三所电子印章异常:" + ex.Message);
                    ret = Ga3CardApi.EPS_Finalize(0);
                    retInfo = "{\"Code\":-1, \"Reason\":\"获取失败:" + ex.Message + "\"}";
                    return retInfo;
                }
// Unlike the other methods, this label does not return itself. After Finalize it falls out of the
// unsafe block to the final return.
_END:
                strError = Ga3CardApi.EPS_GetLastErrString(ret);
                retInfo = "{\"Code\":" + (-1) + ", \"Reason\":\"获取失败:" + strError + "\"}";
                ret = Ga3CardApi.EPS_Finalize(0);
            }
            return retInfo;
        }


        /// <summary>
        /// Reads the single plugged-in key's seal after making sure the user PIN has been verified.
        /// The order is: one key, device info, certificate, PIN, EPS_SealVerify, seal XML. On
        /// success it returns SealId, CertSN, CertB64 and the filled seal XML with Code 0.
        /// </summary>
        public static string GetUkeyESeal()
        {
            unsafe
            {
                UInt32 ret = 0;
                String strError = null;

                try
                {
                    //初始化动态库
                    ret = Ga3CardApi.EPS_Initialize(0);
                    if (ret != 0)
                    {
                        goto _END;
                    }
                    uint devCount = 0;
                    char **p = null;
                    ret = Ga3CardApi.EPS_GetDeviceList(&p, ref devCount, 2);
                    if (ret != 0)
                    {
                        goto _END;
                    }
                    // Two or more keys set ret to the library's own error code, so that _END can
                    // fetch a matching message for it.
                    if (devCount > 1)
                    {
                        ret = (uint)(ErrorCode.EPS_ERR_FOUND_USBKEY_OVERSE);
                        goto _END;
                    }
                    // No key returns directly rather than through _END. There is no library status
                    // to describe, so the Reason is fixed text.
                    if (devCount == 0)
                    {
                        ret = Ga3CardApi.EPS_Finalize(0);
                        return "{\"Code\":-1, \"Reason\":\"没有UKey插入\"}";
                    }
                    char* pDevice = *p;

                    Ga3CardApi.EPS_DEVICE_INFO devInfo = new Ga3CardApi.EPS_DEVICE_INFO();
                    ret = Ga3CardApi.EPS_GetDeviceInfo(pDevice, ref devInfo, 0);
                    if (ret != 0)
                    {
                        goto _END;
                    }

                    Ga3CardApi.EPS_CERT_INFO certInfo = new Ga3CardApi.EPS_CERT_INFO();

                    ret = Ga3CardApi.EPS_GetCertInfo(pDevice, ref certInfo, 0);
                    if (ret != 0)
                    {
                        goto _END;
                    }

                    X509Certificate2 x509 = new X509Certificate2(certInfo.pbCert);

                    string CertDataBase64 = Convert.ToBase64String(x509.RawData);
                    string CertSN = x509.SerialNumber;

                    // Starts nonzero so the prompt loop below runs at least once. Its address goes
                    // to every EPS_VerifyPIN call, and the value it holds afterwards is both shown
                    // to the user and tested by the loop.
                    UInt32 retryCount = 7;

                    // The cached PIN is tried once, silently, only when this method has not yet
                    // marked the PIN as verified. Success jumps past the prompt loop to _START. A
                    // compare failure shows the remaining count, clears both cache fields and
                    // returns -1 without prompting. Any other status goes to _END.
                    if (ESealOper.lastUserPinCode != null && ESealOper.lastUserPinCode != "" && !ESealOper.hasVerifyPinCode)
                    {
                        ret = Ga3CardApi.EPS_VerifyPIN(*p, ESealOper.lastUserPinCode, &retryCount, 0);
                        if (ret == 0)
                        {
                            ESealOper.hasVerifyPinCode = true;
                            goto _START;
                        }
                        else if ((uint)(ErrorCode.EPS_ERR_PIN_COMPARE_FAILED) == ret)
                        {
                            MessageBox.Show("PIN码输入错误，剩余次数：" + retryCount + "!\n");
                            string retInfo = "{\"Code\":-1, \"Reason\":\"PIN码错误，重试次数为:" + retryCount + "\"}";
                            ESealOper.hasVerifyPinCode = false;
                            ESealOper.lastUserPinCode = null;
                            ret = Ga3CardApi.EPS_Finalize(0);
                            return retInfo;
                        }
                        else
                        {
                            ESealOper.hasVerifyPinCode = false;
                            goto _END;
                        }
                    }

                    // When hasVerifyPinCode is already true from an earlier call, this whole block
                    // is skipped and no PIN is checked in this call.
                    if(!ESealOper.hasVerifyPinCode)
                    {
                    while (retryCount > 0)
                    {
                        //用户PIN码操作流程，在设备面板上输密码
                        if (1 == devInfo.bPinBoardSupport)
                        {
                            MessageBox.Show("请点击确定后，在设备上输入PIN码...");
                            ret = Ga3CardApi.EPS_VerifyPIN(*p, null/*输入PIN码*/, &retryCount, 0);
                        }
                        else
                        {

                            using (InputPinCodeForm pinForm = new InputPinCodeForm())
                            {
                            pinForm.TopMost = true;
                            pinForm.m_passType = "请输入4至16位数字PIN码:";
                            // Any dialog result other than OK counts as cancellation. The method
                            // then finalizes the library and returns -1 without trying another
                            // PIN.
                            if (pinForm.ShowDialog() != DialogResult.OK)
                            {
                                ret = Ga3CardApi.EPS_Finalize(0);
                                return "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
                            }
                            string pin = pinForm.LastUserPinCode;
                            // Accepts only 4 to 16 ASCII digits: "1234" passes, while "123" and
                            // "12a4" fail. On failure, continue disposes the form and prompts
                            // again without calling EPS_VerifyPIN, so retryCount does not change.
                            if (!Regex.IsMatch(pin, "^[0-9]{4,16}$"))
                            {
                                MessageBox.Show("PIN码格式错误");
                                continue;
                            }
                            ret = Ga3CardApi.EPS_VerifyPIN(*p, pin, &retryCount, 0);
                            if (ret == 0)
                            {
                                ESealOper.lastUserPinCode = pin;
                                ESealOper.hasVerifyPinCode = true;
                            }
                            }
                        }
                        // Handles the status from either entry path. A compare failure asks
                        // whether to retry, and OK loops again while Cancel returns the remaining
                        // count. Any other status ends in _END.
                        if (ret == 0)
                        {
                            ESealOper.hasVerifyPinCode = true;
                            break;
                        }
                        else if ((uint)(ErrorCode.EPS_ERR_PIN_COMPARE_FAILED) == ret)
                        {
                            ESealOper.hasVerifyPinCode = false;
                            if (DialogResult.Cancel != MessageBox.Show("PIN码输入错误，剩余次数：" + retryCount + "!\n是否重新输入？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                            {
                                    continue;
                            }
                            else
                            {
                                string retInfo = "{\"Code\":-1, \"Reason\":\"PIN码错误，重试次数为:" + retryCount + "\"}";
                                ret = Ga3CardApi.EPS_Finalize(0);
                                return retInfo;
                            }
                        }
                        else
                        {
                            ESealOper.hasVerifyPinCode = false;
                            goto _END;
                        }
                    }
                    // A nonzero status here means the loop ended because retryCount reached zero
                    // before any PIN was accepted.
                    if (ret != 0)
                    {
                        goto _END;
                    }
                    }

// Reached either by falling through after the PIN steps or by the jump after the cached PIN
// succeeds.
_START:
                    //验证印章接口调用
                    int Data_Len = Marshal.SizeOf(typeof(Ga3CardApi.EPS_VERIFY_INFO));
                    IntPtr pVerifyInfo = IntPtr.Zero;
                    pVerifyInfo = Marshal.AllocHGlobal(Data_Len);
                    int iVerifyLen = 0;


                    ret = Ga3CardApi.EPS_SealVerify(VERIFY_URL, pDevice, pVerifyInfo, ref iVerifyLen, (IntPtr)0, (IntPtr)0, 0);

                    if (ret != 0)
                    {
                        Marshal.FreeHGlobal(pVerifyInfo);
                        goto _END;
                    }

                    Ga3CardApi.EPS_VERIFY_INFO VerifyInfo = (Ga3CardApi.EPS_VERIFY_INFO)Marshal.PtrToStructure(pVerifyInfo, typeof(Ga3CardApi.EPS_VERIFY_INFO));
                    Marshal.FreeHGlobal(pVerifyInfo);
                    byte[] sealPicture = new byte[VerifyInfo.dwPicCompressLen];
                    Array.Copy(VerifyInfo.pbPicCompress, sealPicture, VerifyInfo.dwPicCompressLen);
                    float[] spec = Array.ConvertAll(VerifyInfo.szSealSpec.Split('/'), s => float.Parse(s));

                    string ImageSealdataBase64 = Convert.ToBase64String(sealPicture);

                        string xmlCerHebase64 = "<cert>" + CertDataBase64 + "</cert>";

                        // Unlike UsbKeyIsEnable, the validity slots here take certInfo.timeStart
                        // and certInfo.timeEnd exactly as the library returns them.
                        string retSealXmlStr = string.Format(SESealOper.GetSealInfoDataFormat("ga3eseal"), certInfo.szSeID, VerifyInfo.szSealTypeCode,
                        VerifyInfo.szSealName, "", xmlCerHebase64, VerifyInfo.szProductDate, certInfo.timeStart, certInfo.timeEnd, "1", "png", ImageSealdataBase64, spec[0], spec[1],
                            VerifyInfo.szSealSerial, VerifyInfo.szSealName, VerifyInfo.szApprovalCompanyNameChs, VerifyInfo.szApprovalDate, VerifyInfo.szUserCompanyNameChs, VerifyInfo.szSocialCredit, VerifyInfo.szPersonName,
                        spec[0], spec[1], "", "", "");

                    // Code 0 result. SealId comes from the key's certificate info, and xmlSESeal
                    // is the filled seal template.
                    string retInfo1 = "{\"Code\":" + 0 + ", \"Reason\":\"成功\", \"SealId\":\"" + certInfo.szSeID + "\", \"CertSN\":\"" + CertSN + "\", \"CertB64\":\"" + CertDataBase64 + "\", \"xmlSESeal\":\"" + retSealXmlStr + "\"}";
                    ret = Ga3CardApi.EPS_Finalize(0);

                    return retInfo1;


                }
                catch (Exception ex)
                {
                    MyLog.WritLog("GetUkeyESeal,读取三所电子印章异常:" + ex.Message);
                    ret = Ga3CardApi.EPS_Finalize(0);
                    // Replaces CRLF in the exception message with a space, so the Reason stays on
                    // one line.
                    return "{\"Code\":-1, \"Reason\":\"GetUkeyESeal,读取三所电子印章异常:" + ex.Message.Replace("\r\n", " ") + "\"}";
                }

_END:

                strError = Ga3CardApi.EPS_GetLastErrString(ret);
                // Reports both the numeric status and the library's message for it.
                string retInfo2 = "{\"Code\":-1, \"Reason\":\"获取三所电子印章失败,错误代码:" + ret.ToString() + ",错误提示:" + strError + "\"}";
                ret = Ga3CardApi.EPS_Finalize(0);
                return retInfo2;


            }
        }

        /// <summary>
        /// Copies a structure's marshaled layout into a new byte array of Marshal.SizeOf bytes
        /// through a temporary unmanaged buffer. The buffer is freed in finally, even if a copy
        /// throws. StructureToPtr is called with false because freshly allocated memory has no old
        /// contents to release.
        /// </summary>
        public static byte[] Struct2Bytes(object structObj)
        {
            //得到结构体的大小
            int size = Marshal.SizeOf(structObj);
            //创建byte数组
            byte[] bytes = new byte[size];
            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            try
            {
                //将结构体拷到分配好的内存空间
                Marshal.StructureToPtr(structObj, structPtr, false);
                //从内存空间拷到byte数组
                Marshal.Copy(structPtr, bytes, 0, size);
            }
            finally
            {
                //释放内存空间
                Marshal.FreeHGlobal(structPtr);
            }
            //返回byte数组
            return bytes;
        }

        /// <summary>
        /// Signs toSigData on the single plugged-in key and returns the resulting
        /// EPS_SIGNATURE_INFO as Base64 in SignatureInfoB64. The order is: one key, device info,
        /// seal verification, PIN, a one-byte device flag that picks the signing mode, an optional
        /// hash shown for comparison with the key's screen, EPS_Sign, then serialization.
        /// </summary>
        public static string ESealUkeySign(byte[] toSigData, string docAttr)
        {
            unsafe
            {
                UInt32 ret = 0;
                String strError = null;

                try
                {
                    //初始化动态库
                    ret = Ga3CardApi.EPS_Initialize(0);
                    if (ret != 0)
                    {    goto _END;                    }

                    uint devCount = 0;
                    char **p = null;
                    ret = Ga3CardApi.EPS_GetDeviceList(&p, ref devCount, 2);
                    if (ret != 0)
                    {
                        goto _END;
                    }
                    if (devCount > 1)
                    {
                        ret = (uint)(ErrorCode.EPS_ERR_FOUND_USBKEY_OVERSE);
                        goto _END;
                    }
                    if (devCount == 0)
                    {
                        ret = Ga3CardApi.EPS_Finalize(0);
                        return "{\"Code\":-1, \"Reason\":\"没有UKey插入\"}";
                    }
                    char* pDevice = *p;
                    Ga3CardApi.EPS_DEVICE_INFO devInfo = new Ga3CardApi.EPS_DEVICE_INFO();
                    ret = Ga3CardApi.EPS_GetDeviceInfo(*p, ref devInfo, 0);
                    if (ret != 0)
                    {
                        goto _END;
                    }
                    // 验证印章接口调用
                    int Data_Len = Marshal.SizeOf(typeof(Ga3CardApi.EPS_VERIFY_INFO));
                    IntPtr pVerifyInfo = IntPtr.Zero;
                    pVerifyInfo = Marshal.AllocHGlobal(Data_Len);
                    int iVerifyLen = 0;
                    // The verification result is freed without being read, since only the status
                    // matters here. A seal that fails verification stops signing before any PIN
                    // prompt appears.
                    ret = Ga3CardApi.EPS_SealVerify(VERIFY_URL, pDevice, pVerifyInfo, ref iVerifyLen, (IntPtr)0, (IntPtr)0, 0);
                    Marshal.FreeHGlobal(pVerifyInfo);
                    if (ret != 0)
                    {
                        goto _END;
                    }

                    // Starts nonzero so the prompt loop below runs at least once. The loop then
                    // tests the value EPS_VerifyPIN leaves behind.
                    UInt32 retryCount = 6;
                    // Unlike GetUkeyESeal, the cached PIN is retried on every call whatever
                    // hasVerifyPinCode says, and this method never sets that flag. Success jumps
                    // to VerifyPinSuccess. A compare failure clears the cache and returns -1 with
                    // the remaining count. Other statuses go to _END.
                    if (ESealOper.lastUserPinCode != null && ESealOper.lastUserPinCode != "")
                    {
                        ret = Ga3CardApi.EPS_VerifyPIN(*p, ESealOper.lastUserPinCode, &retryCount, 0);
                        if (ret == 0)
                        {
                            goto VerifyPinSuccess;
                        }
                        else if ((uint)(ErrorCode.EPS_ERR_PIN_COMPARE_FAILED) == ret)
                        {
                            MessageBox.Show("PIN码输入错误，剩余次数：" + retryCount + "!\n");
                            string retInfo = "{\"Code\":-1, \"Reason\":\"PIN码错误，重试次数为:" + retryCount + "\"}";
                            ESealOper.lastUserPinCode = null;
                            ret = Ga3CardApi.EPS_Finalize(0);
                            return retInfo;
                        }
                        else
                        {
                            goto _END;
                        }
                    }

                    while (retryCount > 0)
                    {
                        //用户PIN码操作流程，在设备面板上输密码
                        if (1 == devInfo.bPinBoardSupport)
                        {
                            MessageBox.Show("请点击确定后，在设备上输入PIN码...");
                            ret = Ga3CardApi.EPS_VerifyPIN(*p, null/*输入PIN码*/, &retryCount, 0);
                        }
                        else
                        {

                            using (InputPinCodeForm pinForm = new InputPinCodeForm())
                            {
                            pinForm.TopMost = true;
                            pinForm.m_passType = "请输入4至16位数字PIN码:";
                            if (pinForm.ShowDialog() != DialogResult.OK)
                            {
                                ret = Ga3CardApi.EPS_Finalize(0);
                                return "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
                            }
                            string pin = pinForm.LastUserPinCode;
                            if (!Regex.IsMatch(pin, "^[0-9]{4,16}$"))
                            {
                                MessageBox.Show("PIN码格式错误");
                                continue;
                            }
                            ret = Ga3CardApi.EPS_VerifyPIN(*p, pin, &retryCount, 0);
                            if (ret == 0)
                            {
                                // Only a typed PIN is cached. A keypad success leaves
                                // lastUserPinCode unchanged, so the next call prompts again.
                                ESealOper.lastUserPinCode = pin;
                            }
                            }
                        }

                        if (ret == 0)
                        {
                            break;
                        }
                        else if ((uint)(ErrorCode.EPS_ERR_PIN_COMPARE_FAILED) == ret)
                        {
                            if (DialogResult.Cancel != MessageBox.Show("PIN码输入错误，剩余次数：" + retryCount + "!\n是否重新输入？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                            {
                                continue;
                            }
                            else
                            {
                                string retInfo = "{\"Code\":-1, \"Reason\":\"PIN码错误，重试次数为:" + retryCount + "\"}";
                                ret = Ga3CardApi.EPS_Finalize(0);
                                return retInfo;
                            }

                        }
                        else
                        {
                            goto _END;
                        }
                    }
                    if (ret != 0)
                    {
                        goto _END;
                    }


VerifyPinSuccess:
                    //时间戳服务器地址
                    string tsa = null;
                    // An empty TIMESTAMP_URL leaves tsa null, and that null is what EPS_Sign
                    // receives.
                    if (TIMESTAMP_URL.Length > 0)
                    {
                        tsa = TIMESTAMP_URL;
                    }

                    //检查文档是否预处理
                    byte[] needPremark = new byte[1];
                    // Reads a single byte from the device. The value 1 selects SIGN_DIGEST, and
                    // any other value leaves the flag at 0. A failed read aborts signing through
                    // _END.
                    ret = Ga3CardApi.EPS_ReadExtFile(pDevice, 2, 10000, needPremark, (UInt32)needPremark.Length, 0);
                    if (ret != 0)
                        goto _END;
                    UInt32 dwSignFlag = 0;
                    if (needPremark[0] == 1)
                        dwSignFlag = (uint)SignType.SIGN_DIGEST;

                    string strSignDataHash = "HASH：";
                    //如果支持显示功能，则进行原文杂凑校验功能
                    if (1 == devInfo.bViewSupport && dwSignFlag == 0)
                    {
                        // 哈希摘要
                        byte[] hashData = new byte[32];
                        UInt32 dwHashDataLen = (UInt32)hashData.Length;


                        Ga3CardApi.EPS_CERT_INFO certInfo = new Ga3CardApi.EPS_CERT_INFO();
                        ret = Ga3CardApi.EPS_GetCertInfo(pDevice, ref certInfo, 0);
                        // If EPS_GetCertInfo or EPS_Digest fails, nothing is shown, and signing
                        // goes on because EPS_Sign below overwrites ret.
                        if (ret == 0)
                        {
                            int Data_Len1 = Marshal.SizeOf(typeof(Ga3CardApi.EPS_CERT_INFO));
                            IntPtr pCert = IntPtr.Zero;
                            pCert = Marshal.AllocHGlobal(Data_Len1);
                            // EPS_Digest takes the certificate info as a pointer, so the struct is
                            // marshaled into unmanaged memory and freed right after the call.
                            Marshal.StructureToPtr(certInfo, pCert, false);
                            ret = Ga3CardApi.EPS_Digest(toSigData, (uint)toSigData.Length, hashData, &dwHashDataLen, pCert, docAttr, 0);
                            Marshal.FreeHGlobal(pCert);
                            if(ret == 0)
                            {
                                // Shows only bytes 16 through 31 of the 32-byte digest, as two
                                // uppercase hex digits each. For example, bytes 0xAB and 0x01
                                // become "AB01", so the prompt is the prefix followed by 32 hex
                                // characters.
                                for (uint i = 16; i < 32; i++)
                                {
                                    strSignDataHash += hashData[i].ToString("X2");
                                }
                                ESealOper.infoTip = "请比对字符串\"" + strSignDataHash + "\",与uKey屏幕显示的字符串是否一致，一致则在uKey键盘点击确认按钮";
                                MessageBox.Show(strSignDataHash + "\r\n请点击确定后，比对以上字符串与uKey屏幕显示的字符串是否一致，一致则在uKey键盘点击确认按钮");
                            }

                        }
                    }

                    // 签章
                    Ga3CardApi.EPS_SIGNATURE_INFO SignInfo = new Ga3CardApi.EPS_SIGNATURE_INFO();
                    // The signing mode chosen from the device byte goes in as the last argument,
                    // and on success the library fills SignInfo.
                    ret = Ga3CardApi.EPS_Sign(tsa, pDevice, toSigData, (uint)toSigData.Length, docAttr, ref SignInfo, (IntPtr)0, (IntPtr)0, dwSignFlag);
                    if (ret != 0)
                    {
                        goto _END;
                    }
                    // The Base64 of these marshaled bytes can be decoded and passed to ESealVerify
                    // as storeData, which rebuilds the struct with Bytes2Struct.
                    string SignInfoBase64 = Convert.ToBase64String(ESealOper.Struct2Bytes(SignInfo));
                    string retInfo1 = "{\"Code\":" + 0 + ", \"Reason\":\"签章成功\", \"SignatureInfoB64\":\"" + SignInfoBase64 + "\"}";
                    ret = Ga3CardApi.EPS_Finalize(0);
                    return retInfo1;



                }
                catch (Exception ex)
                {
                    MyLog.WritLog("ESealUkeySign,读取三所电子印章异常:" + ex.Message);
                    ret = Ga3CardApi.EPS_Finalize(0);
                    return "{\"Code\":-1, \"Reason\":\"签章失败:" + ex.Message + "\"}";
                }

_END:
                strError = Ga3CardApi.EPS_GetLastErrString(ret);
                string retInfo2 = "{\"Code\":-1, \"Reason\":\"签章失败:" + strError + "\"}";

                ret = Ga3CardApi.EPS_Finalize(0);
                return retInfo2;
            }
        }

        /// <summary>
        /// Reverses Struct2Bytes. It copies exactly Marshal.SizeOf(type) bytes into unmanaged
        /// memory and marshals them into a new instance of type, ignoring any extra bytes. A
        /// shorter array makes Marshal.Copy throw, and finally still frees the buffer.
        /// </summary>
        public static object Bytes2Struct(byte[] bytes, Type type)
        {
            //得到结构体的大小
            int size = Marshal.SizeOf(type);
            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            try
            {
                //将byte数组拷到分配好的内存空间
                Marshal.Copy(bytes, 0, structPtr, size);
                //将内存空间转换为目标结构体
                object obj = Marshal.PtrToStructure(structPtr, type);
                //返回结构体
                return obj;
            }
            finally
            {
                //释放内存空间
                Marshal.FreeHGlobal(structPtr);
            }
        }

        /// <summary>
        /// Checks a stored signature against the document without touching a key. It recomputes the
        /// digest of toSigData with no certificate, compares it with 32 bytes inside storeData,
        /// then has the library verify the rebuilt EPS_SIGNATURE_INFO. Code is 0 when valid, 1 when
        /// the library reports it invalid, and -1 on a digest mismatch or any error.
        /// </summary>
        public static string ESealVerify(byte[] toSigData, string docAttr, byte[] storeData)
        {
            string retInfo = "{\"Code\":-1, \"Reason\":\"签署失败\"}";
            unsafe
            {
                UInt32 ret = 0;
                String strError = null;
                try
                {
                    // 初始化动态库
                    ret = Ga3CardApi.EPS_Initialize(0);
                    if(ret != 0)
                        goto _END;


                    byte[] hashData = new byte[32];
                    UInt32 dwHashDataLen = (UInt32)hashData.Length;
                    ret = Ga3CardApi.EPS_Digest(toSigData, (uint)toSigData.Length, hashData, &dwHashDataLen, (IntPtr)0, docAttr, 0);
                    if(ret != 0 )
                        goto _END;
                    string HashReCal = System.Convert.ToBase64String(hashData);
                    // Takes the 32 bytes from offset 204 through 235. storeData shorter than 236
                    // bytes throws here and ends as -1 in the catch block.
                    string HashInStroe = System.Convert.ToBase64String(storeData, 204, 32);
                    // Comparing the Base64 strings is the same as comparing the bytes. A mismatch
                    // sets ret to a library error code so _END has a message, and returns -1
                    // without calling EPS_VerifySignature.
                    if (HashReCal != HashInStroe)
                    {
                        ret = (UInt32)ErrorCode.EPS_ERR_MALLOC_FAILED;
                        goto _END;
                    }


                    int iSignatureValid = 0;

                    Ga3CardApi.EPS_SIGNATURE_INFO signatureInfo = (Ga3CardApi.EPS_SIGNATURE_INFO)ESealOper.Bytes2Struct(storeData, typeof(Ga3CardApi.EPS_SIGNATURE_INFO));
                    // The outcome is decided only by iSignatureValid. Because it starts at 0, a
                    // call that never sets it counts as invalid, and ret is used only for the
                    // reason text in that case.
                    ret = Ga3CardApi.EPS_VerifySignature(ref signatureInfo, &iSignatureValid, (IntPtr)0, (IntPtr)0, 0);



                    if (iSignatureValid == 0)
                    {
                        retInfo = "{\"Code\":" + 1 + ", \"Reason\":\"验证失败:" + Ga3CardApi.EPS_GetLastErrString((ret)) + "\"}";
                    }
                    else
                    {
                        retInfo = "{\"Code\":" + 0 + ", \"Reason\":\"验证成功,文件未被修改\"}";
                    }
                    ret = Ga3CardApi.EPS_Finalize(0);

                    return retInfo;

                }
                catch (Exception ex)
                {
                    MyLog.WritLog("ESealVerify,读取三所电子印章异常:" + ex.Message);
                    ret = Ga3CardApi.EPS_Finalize(0);
                    retInfo = "{\"Code\":-1, \"Reason\":\"验证失败:" + ex.Message + "\"}";
                    return retInfo;
                }

_END:
                strError = Ga3CardApi.EPS_GetLastErrString(ret);
                ret = Ga3CardApi.EPS_Finalize(0);
                retInfo = "{\"Code\":-1, \"Reason\":\"验证失败:" + strError + "\"}";
                return retInfo;
            }
        }
        /// <summary>
        /// Computes the 32-byte digest of toSigData under docAttr with no certificate or device,
        /// and returns it as Base64 in HashB64 with Code 0.
        /// </summary>
        public static string ESealDigest(byte[] toSigData, string docAttr)
        {
            unsafe
            {
                UInt32 ret = 0;
                String strError = null;

                try
                {
                    //初始化动态库
                    ret = Ga3CardApi.EPS_Initialize(0);

                    byte[] hashData = new byte[32];
                    UInt32 dwHashDataLen = (UInt32)hashData.Length;

                    ret = Ga3CardApi.EPS_Digest(toSigData, (uint)toSigData.Length, hashData, &dwHashDataLen, (IntPtr)0, docAttr, 0);
                    if (ret != 0)
                    {
                        goto _END;
                    }
                    // 32 bytes encode to 44 Base64 characters: 11 groups of four, with one '=' for
                    // the final two-byte group.
                    string HashB64 = System.Convert.ToBase64String(hashData);
                    string retInfo = "{\"Code\":" + 0 + ", \"Reason\":\"哈希摘要成功\", \"HashB64\":\"" + HashB64 + "\"}";
                    ret = Ga3CardApi.EPS_Finalize(0);

                    return retInfo;
                }
                catch (Exception ex)
                {
                    MyLog.WritLog("ESealDigest,读取三所电子印章异常:" + ex.Message);
                    ret = Ga3CardApi.EPS_Finalize(0);
                    return "{\"Code\":-1, \"Reason\":\"三所电子印章,哈希摘要失败:" + ex.Message + "\"}";
                }

_END:
                strError = Ga3CardApi.EPS_GetLastErrString(ret);
                // Reports both the numeric status and the library's message for it.
                string retInfo1 = "{\"Code\":-1, \"Reason\":\"三所电子印章哈希摘要失败,错误代码:" + ret.ToString() + ",错误信息:" + strError + "\"}";
                ret = Ga3CardApi.EPS_Finalize(0);
                return retInfo1;
            }
        }
    }
}
