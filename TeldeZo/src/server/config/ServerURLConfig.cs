/*
 * Builds each signing-server endpoint address on demand from a host and port held in public static
 * fields. A change to either field takes effect at the next property read, since nothing is
 * cached. Each property passes its own path to Url, which adds the scheme, host and port in front
 * of it.
 */
namespace TeldeZo.server.config
{
    /// <summary>
    /// 签章服务器地址: 主机和端口由 SetRemoteServer / SetSystemConfig 设置，每次读取时拼出接口地址
    /// </summary>
    public static class ServerURLConfig
    {
        /// <summary>
        /// Any code can write both fields, and every Url call reads them; by default they point at
        /// port 8080 on the local machine.
        /// </summary>
        public static string SERVER_HOST = "localhost";
        public static int SERVER_PORT = 8080;

        private static string Url(string path)
        {
            return "http://" + SERVER_HOST + ":" + SERVER_PORT + "/" + path;
        }

        //云证书、印章、签名接口（信令交互 XML）
        public static string CertOfAccountURI { get { return Url("getUserCert.action"); } }
        public static string SealOfCertURI { get { return Url("getSealList.action"); } }
        public static string AddSignRecordURI { get { return Url("addSignRecord.action"); } }
        public static string SignOfAccountURI { get { return Url("sign.action"); } }
        public static string UpdateSignRecordURI { get { return Url("updateSignRecord.action"); } }
        public static string SendPwdMsgURI { get { return Url("sendPwdMsg.action"); } }
        public static string CreateESignUserURI { get { return Url("createESignUser.action"); } }
        public static string UploadSealURI { get { return Url("uploadSeal.action"); } }

        //盖章服务器接口（JSON）
        public static string ZyURIServerTime { get { return Url("api/SESeal/GetServerTime"); } }
        public static string ZyURIVerifyUsernameAndPswd { get { return Url("api/SESeal/VerifyUsernameAndPswd"); } }
        public static string ZyURIVerifySESeal { get { return Url("api/SESeal/VerifySESeal"); } }
        public static string ZyURIServerSignTime { get { return Url("api/SESeal/GetServerSignTime"); } }
        public static string ZyURIFileSignInfo { get { return Url("api/SESeal/FileSignInfo"); } }
    }
}
