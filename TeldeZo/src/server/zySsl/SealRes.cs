/*
 * Integer codes for signing-server failures, numbered from 5110 with gaps: 5121, 5125 to 5129,
 * 5132 and 5136 to 5140 are not assigned.
 */
namespace TeldeZo.server.zySsl
{
    /// <summary>
    /// 签章服务器返回的错误，取值为 ErrorMsg 中对应的错误码
    /// </summary>
    public static class SealRes
    {
        /// <summary>
        /// These are const, so their values are compiled into every calling assembly; a renumbered
        /// code reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const int SERVER_ERROR = 5110;
        public const int CERT_ACCOUNT_NULL = 5111;
        public const int CERT_PASSWORD_ERROR = 5112;
        public const int CERT_ONLINE_NOT_EMPTY = 5113;
        public const int REQ_CERT = 5114;
        public const int REQ_SEALINFO = 5115;
        public const int SIGN_VERIFY_ERROR = 5116;
        /// <summary>
        /// SIGN_VERIFY_ERROR1 is a code of its own, one above SIGN_VERIFY_ERROR.
        /// </summary>
        public const int SIGN_VERIFY_ERROR1 = 5117;
        public const int SEAL_ABNORMAL = 5118;
        public const int SERVER_UNKNOW_ERROR = 5119;
        public const int SEAL_GET_ABNORMAL = 5120;
        public const int REQ_ADD_SEALRECORD = 5122;
        public const int SIGN_VERIFY_PAY_ACCOUNT_NONE = 5123;
        public const int SIGN_VERIFY_PAY_ACCOUNT_PASSWORD_ERR = 5124;
        public const int VERIFY_ERROR_MOBILE_INTERFACE = 5130;
        public const int VERIFY_ERROR_MOBILE_NUM = 5131;
        public const int SIGN_VERIFY_ERROR_THROW = 5133;
        public const int SIGN_VERIFY_ERROR_UNBOUND = 5134;
        public const int SHANXI_VALIDATION_MODE_CERTIFICATE_INVALID = 5135;
        public const int NAME_ERROR_SPECIAL_CARACTER = 5141;
        public const int PHONE_REGISTERED = 5142;
    }
}
