using System;
using System.Collections.Generic;
using Zalriza.SESeal.asn1;

namespace Zalriza.SESeal
{
    /// <summary>
    /// 全部key信息
    /// </summary>
    [Serializable]
    public class UKeyInfo
    {
        /// <summary>
        /// key的名称
        /// </summary>
        public string UKeyDevName;
        /// <summary>
        /// key的sn
        /// </summary>
        public string UKeySN;
        /// <summary>
        /// key的CSP类型
        /// </summary>
        public string UKeyCSP;
        /// <summary>
        /// key的类型
        /// </summary>
        public int UKeyType;
        /// <summary>
        /// key中每个容器的信息
        /// </summary>
        public List<ContainerInfo> ContainerInfos;
        /// <summary>
        /// 印章信息数据
        /// </summary>
        public SESSealInfo sealInfo;

        /// <summary>
        /// 印章系统产品授权ID，取产品授权文件中UniqueIdentification的值，base64编码
        /// </summary> 
        public string ProductAuth;
        /// <summary>
        /// 产品的有效期，格式为Yyyyddmm
        /// </summary>
        public string ProductAuthValid;
        public UKeyInfo()
        {
        }
    }
}
