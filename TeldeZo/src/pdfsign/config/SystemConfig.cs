/*
 * Holds process-wide static settings that choose the signature algorithm and the signing server
 * type, each from an enum declared alongside.
 */
namespace TeldeZo.pdfsign.config
{
    class SystemConfig
    {
        public static SignatureAlgorithm SYSTEM_SIGN_ALGORITHM;

        public static ServerType SYSTEM_SERVER_TYPE;

        public enum SignatureAlgorithm
        {
            SGD_SHA1_RSA,
            SGD_SM3_SM2
        }
        public enum ServerType
        {
            Local_Server,
            ESign_Server,
            ZYSign_Server,
            GA3ESeal_Server
        }
    }
}
