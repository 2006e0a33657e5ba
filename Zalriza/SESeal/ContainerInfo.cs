using System;

namespace Zalriza.SESeal
{
    public class ContainerInfo
    {
        /// <summary>
        /// 证书序列号
        /// </summary>
        public string CertSN;
        /// <summary>
        /// 证书唯一标识(CertSN16进制 +SM2公钥的信任值
        /// [0,15]=122BCDFFCF2820E7
        /// [16,31]=9498448BDB6BDB2B
        /// [32,47]=DE0ED1040B7E1D8D
        /// [48,63]=4F354C394E4A24A8
        /// [64,64]=02得到0122BCDFFCF2820E79498448BDB6BDB2BDE0ED1040B7E1D8D4F354C394E4A24A802)
        /// </summary>
        public string ContainerName;
        /// <summary>
        /// 颁发者
        /// </summary>
        public string Issuer;
        /// <summary>
        /// 颁发这简称
        /// </summary>
        public string IssuerName;
        /// <summary>
        /// 签名算法
        /// </summary>
        public string SignatureAlgorithm;
        /// <summary>
        /// 使用者
        /// </summary>
        public string Subject;
        /// <summary>
        /// 使用者简称
        /// </summary>
        public string SubjectName;
        /// <summary>
        /// 证书生效时间
        /// </summary>
        public string BeginVaildDate;
        /// <summary>
        /// 证书过期时间
        /// </summary>
        public string EndVaildDate;
        /// <summary>
        /// 证书正文信息
        /// </summary>
        public string CertDataBase64;
        /// <summary>
        /// 公钥
        /// </summary>
        public string PublicKey;

        public DateTime ValidStartDate
        {
            get { return DateTime.Parse(BeginVaildDate); }
        }
        public DateTime VaildEndDate
        {
        get { return DateTime.Parse(EndVaildDate); }
        }
    }
}
