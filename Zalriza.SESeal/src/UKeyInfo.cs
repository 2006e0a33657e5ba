using System;
using System.Collections.Generic;

namespace Zalriza.SESeal
{
	/// <summary>
	/// UKey信息结构
	/// </summary>
	[Serializable()]	
	public class UKeyInfo
	{
		public UKeyInfo()
		{
		}

		/// <summary>
		/// UKey设备名
		/// </summary>
		public string UKeyDevName;
		/// <summary>
		/// CSP名称
		/// </summary>
		public string UKeyCSP;
		/// <summary>
		/// UKey设备序列号
		/// </summary>
		public string UKeySN;
		/// <summary>
		/// UKey类型
		/// </summary>
		public int UKeyType;
		/// <summary>
		/// Container信息集合
		/// </summary>
		public List<ContainerInfo> ContainerInfos;

        /// <summary>
        /// 印章信息结构
        /// </summary>
        public Zalriza.SESeal.asn1.SESSealInfo sealInfo;

        /// <summary>
        ///产品授权许可证
        /// </summary>
        public string ProductAuth;

        /// <summary>
        ///产品授权许可证过期时间
        /// </summary>
        public string ProductAuthValid;
	}
}
