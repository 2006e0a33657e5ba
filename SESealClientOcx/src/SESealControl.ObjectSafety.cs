/*
 * Lets a host query and set the control's safety options for COM scripting and for persisted data
 * through IObjectSafety, and declares the control's fields, events and constructor.
 * GetInterfaceSafetyOptions turns the requested interface ID into a braced GUID string and puts it
 * in one of two groups. For the dispatch interfaces the enabled option is the untrusted-caller
 * flag when _fSafeForScripting is set. For the persistence interfaces it is the untrusted-data
 * flag when _fSafeForInitializing is set. SetInterfaceSafetyOptions uses the same grouping but
 * only accepts or refuses a request and stores nothing, and any other interface ID gets
 * E_NOINTERFACE from both.
 */
#define DEBUG_LOG

using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Zy;
using Zalriza.SESeal;
using Zalriza.Common;
using System.Security.Cryptography.X509Certificates;


namespace SESealClientOcx
{
    /// <summary>
    /// 实现IObjectSafety为了能在IE中调用，如果是用ActiveX的方式安装，可以直接用C#脚本调用
    /// </summary>
    [ComSourceInterfaces(typeof(ControlEvents))]
    [System.Runtime.InteropServices.Guid("66D13768-5E7B-4BF2-B8F9-775719E16EFA")]
    [System.Runtime.InteropServices.ProgId("SESealClientOcx.SESealControl")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public partial class SESealControl : UserControl, ISESealClient, IObjectSafety
    {
        /// <summary>
        /// Written in lowercase with braces because Guid.ToString("B") produces that form and the
        /// switch compares strings exactly; an uppercase constant would never match.
        /// </summary>
        private const string _IID_IDispatch = "{00020400-0000-0000-c000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010a-0000-0000-c000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";

        /// <summary>
        /// Bit flags from IObjectSafety; both together give 3, the value always reported as
        /// supported.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;

        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;

        private const int S_OK = 0;
        /// <summary>
        /// Standard HRESULTs; unchecked lets these values, which have the high bit set, be stored
        /// in an int.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        

        #region 属性
        public string CVERSION = "1.0.0.1";
        private string SignSoftware = "SESealClientOcx";
        /// <summary>
        /// Both true, so both interface groups report their flag as enabled and Set requests for
        /// them can succeed.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;
        private System.Windows.Forms.Timer _timer;
        public string ComponentType = "ocx";   //指出这是哪种类型的组件
        private string  strFileContract = "";
        #endregion  

        #region event
        /// <summary>
        /// Raised to COM clients through the ControlEvents source interface, which binds each event
        /// by name to a method of the same name.
        /// </summary>
        public event RecvMsgHandler OnRecvMsg;
        /// <summary>
        /// 当录音机停止时激发的事件
        /// </summary>
        public event SimpleHandler OnRecordStopped;//录音机停止时 
        /// <summary>
        /// 当图像上传处理完成时候被激发
        /// </summary>
        public event UploadImgFinish OnUploadImgFinished; //图像上传完成


        #region 安全使用相关的属性
        /// <summary>
        /// 获取安全等级
        /// </summary>
        /// <param name="riid"></param>
        /// <param name="pdwSupportedOptions"></param>
        /// <param name="pdwEnabledOptions"></param>
        /// <returns></returns>
        public int GetInterfaceSafetyOptions(ref Guid riid, ref Int32 pdwSupportedOptions, ref Int32 pdwEnabledOptions)
        {
            int retval = E_FAIL;

            string iid = riid.ToString("B");
            // Set before the switch, so the supported mask is 3 even when the interface is unknown
            // and E_NOINTERFACE is returned.
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            switch (iid)
            {
                // The object can be safely scripted (to use methods 
                // and properties). It will be made scriptable only 
                // if _fSafeForScripting is true.
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    retval = S_OK;
                    // Cleared first so the result holds only the one flag, 1 here, and never bits
                    // from the caller's value.
                    pdwEnabledOptions = 0;
                    if (_fSafeForScripting)
                        pdwEnabledOptions |= INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;

                // The object can be safely initialized from persisted 
                // data. It will be initialized only if 
                // _fSafeForInitializing is true.
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    retval = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForInitializing)
                        pdwEnabledOptions |= INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;

                default:
                    // pdwEnabledOptions is left as the caller passed it.
                    retval = E_NOINTERFACE;
                    break;
            }

            return retval;
        }

        /// <summary>
        /// Succeeds only when the options the caller enables within its mask equal exactly the one
        /// flag of the interface group and the matching field is true. For example, for IDispatch
        /// mask 1 with options 1 gives S_OK, while mask 3 with options 3 gives 3, not 1, and so
        /// E_FAIL. Neither field is changed.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref Guid riid,
            int dwOptionSetMask, int dwEnabledOptions)
        {
            int retval = E_FAIL;

            switch (riid.ToString("B"))
            {
                // Client wants to know if object is safe for 
                // scripting.
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    if (((dwEnabledOptions &
                    dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER)
                    && (_fSafeForScripting == true))
                        retval = S_OK;
                    else
                        retval = E_FAIL;
                    break;

                // Client wants to know if object is safe for 
                // initializing.
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    if (((dwEnabledOptions &
                    dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA)
                    && (_fSafeForInitializing == true))
                        retval = S_OK;
                    else
                        retval = E_FAIL;
                    break;

                default:
                    retval = E_NOINTERFACE;
                    break;
            }

            return retval;
        }
        #endregion
        #endregion

        public SESealControl()
        {
            InitializeComponent();

        }
    }
}
