using System;

namespace Zalriza.SESeal
{
	/// <summary>
	/// 签名证书和签名私钥信息
	/// </summary>
	public class ContainerInfo
	{
		public ContainerInfo()
		{
		}

		/// <summary>
		/// 证书序列号
		/// </summary>
		public string CertSN;
		/// <summary>
		/// 证书容器名
		/// </summary>
		public string ContainerName;
		/// <summary>
		/// 签发者名
		/// </summary>
		public string Issuer;
		public string IssuerName;
		/// <summary>
		/// 签名算法
		/// </summary>
		public string SignatureAlgorithm;
		/// <summary>
		/// 使用者唯一名
		/// </summary>
		public string Subject;
		/// <summary>
		/// 使用者名
		/// </summary>
		public string SubjectName;
		/// <summary>
		/// 证书起始日期
		/// </summary>
		public string BeginVaildDate;
		/// <summary>
		/// 证书截止日期
		/// </summary>
		public string EndVaildDate;
		/// <summary>
		/// 证书数据Base64
		/// </summary>
		public string CertDataBase64;
		/// <summary>
		/// 证书中的公钥
		/// </summary>
		public string PublicKey;


		/// <summary>
		/// 证书起始日期
		/// </summary>
		public DateTime ValidStartDate
		{
			get 
			{
				return DateTime.Parse(BeginVaildDate);
			}
		}


		/// <summary>
		/// 证书截止日期
		/// </summary>
		public DateTime VaildEndDate
		{
			get 
			{
				return DateTime.Parse(EndVaildDate);
			}
		}

	}
}
