/*
 * Holds the settings for stamping one electronic seal onto a PDF and applies them through
 * iTextSharp's signature appearance and stamper. LoadByXML fills the fields and the seal object
 * from an XML request. CreateSignStamper then places the seal image on one page (signType 1), on a
 * list of pages (2), or as slices along the page edge (3), and builds the signature dictionary
 * with a Base64 XML description in its Contact entry. A second path handles merged signing:
 * GetHashFromMergeInfo hashes the document range, SignMergeInfo CMS-signs that hash, and
 * GetMergeXMLString and LoadMergeByXML carry the result as XML. Every step reads and writes the
 * same instance fields, so the calls must come in this order.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using System;
using System.Text;
using Zalriza.Common;
using Zalriza.SESeal.asn1;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Zalriza.SESeal
{
    /// <summary>
    /// 签章类
    /// </summary>
    public class Signature
    {
        #region 内部变量

        /// <summary>
        /// 签章结构信息
        /// </summary>
        private int signType;

        /// <summary>
        /// 签名方式
        /// </summary>
        private int algType;

        /// <summary>
        /// 签名的原因/备注(在PDF文档中作为注释内容进行显示)
        /// </summary>
        private String sid;

        /// <summary>
        /// 签名者证书
        /// </summary>
        private String certB64;

        /// <summary>
        /// 签章所在页,单页"1",多页"1,3,4",所有页"0"
        /// </summary>
        private String posPage;

        /// <summary>
        /// 签章深处X坐标
        /// </summary>
        private float posX;

        /// <summary>
        /// 签章图片Y坐标
        /// </summary>
        private float posY;

        /// <summary>
        /// 印章数据
        /// </summary>
        private String sealData;

        /// <summary>
        /// seal印章的序列化数据格式
        /// </summary>
        private SESSeal seal;

        /// <summary>
        /// 印章ID号
        /// </summary>
        private String sealId;

        /// <summary>
        /// 证书ID号
        /// </summary>
        private String certId;

        /// <summary>
        /// 印章原文的hash值
        /// </summary>
        private String hashB64;

        /// <summary>
        /// 签章时间
        /// </summary>
        private String signDate;

		/// <summary>
		/// 签章服务器时间
		/// </summary>
		private String signServerDate;

		/// <summary>
		/// 签名attr原文
		/// </summary>
		private String signedAttrB64;

        /// <summary>
        /// 签章结果
        /// </summary>
        private String signResult;

		/// <summary>
		/// Stays 0 unless LoadByXML or the setter changes it; it is only echoed into the XML that
		/// ToXMLString, ToSignXMLString and GetMergeXMLString build.
		/// </summary>
		private int signServerType = 0;

        /// <summary>
        /// 定位方式
        /// </summary>
        private int posType;

        /// <summary>
        /// 是否云印章
        /// </summary>
        private int isCloud;

        #endregion

        /// <summary>
        /// 构造过程
        /// </summary>
        public Signature()
        {
            // Defaults describe a single-page stamp on page 1, centred on (100, 100) because
            // posType 1 means centre in GetSealArea, with the SM2 algorithm name.
            signType = 1;
            posPage = "1";
            posX = 100;
            posY = 100;
            signatureAlgorithm = "SGD_SM3_SM2";//默认文档方式为国密算法

            // The seal is created only here; LoadByXML fills it later through seal.LoadByXML, and
            // every method that reads picture size or images goes through it.
            seal = new SESSeal();
            posType = 1;
        }

        /// <summary>
        /// Write-only property; the value shows up only in the generated XML strings.
        /// </summary>
        public int SignServerType
        {
            set { this.signServerType = value; }
        }

        /// <summary>
        /// 构造过程
        /// </summary>
        public Signature(int signType, String posPage, float posX, float posY)
        {
            // Unlike the parameterless constructor, this one leaves seal and signatureAlgorithm
            // unassigned, so methods that read either of them need an instance built the other
            // way.
            this.signType = signType;
            this.posPage = posPage;
            this.posX = posX;
            this.posY = posY;
        }

        /// <summary>
        /// 构造过程
        /// </summary>
        public Signature(int signType, int algType, String posPage, int posType, float posX, float posY, string cert64, string certid, string sealData, string sid)
        {
            // sealData is stored as given and written back out by ToXMLString and ToSignXMLString;
            // it is not parsed into the seal here, and seal and signatureAlgorithm stay
            // unassigned.
            this.signType = signType;
            this.algType = algType;
            this.posPage = posPage;
            this.posType = posType;
            this.posX = posX;
            this.posY = posY;
            certB64 = cert64;
            this.sealData = sealData;
            this.sid = sid;
            certId = certid;
        }

        /// <summary>
        /// 设置iSigning印章的项目权限  值由项目对接人提供
        /// </summary>
        /// <param name="nFlag">印章的项目权限标志</param>
        public void SetProjectFlag(int nFlag)
        {
            // Forwards to the seal's picture information, so the seal object created by the
            // parameterless constructor must exist.
            seal.GetSealInfo().GetPictureInfo().SetProjectFlag(nFlag);
        }

        /// <summary>
        /// 设置签名算法类型 （deprecated）
        /// </summary>
        /// <param name="type">签名算法类型 </param>
        public int AlgType
        {
            // LoadByXML reads algType into a local variable, so this field changes only through
            // this setter or the ten-argument constructor; the algorithm actually used is
            // signatureAlgorithm.
            get { return algType; }
            set { this.algType = value; }
        }

        /// <summary>
        /// 设置签章类型  （Deprecated)
        /// </summary>
        public int SignType
        {
            set { this.signType = value; }
        }

        /// <summary>
        /// 获取签章的SID号    签章的原因/备注(在PDF文档中作为注释内容进行显示)
        /// </summary>
        /// <returns></returns>
        public String Sid
        {
            get { return this.sid; }
            set { this.sid = value; }
        }

        /// <summary>
        /// 获取证书，用于验证签章结果  签名者证书
        /// </summary>
        /// <returns></returns>
        public String CertB64
        {
            get { return this.certB64; }
            set { this.certB64 = value; }
        }

        /// <summary>
        ///  设置签名的页面   签章所在页,单页"1",多页"1,3,4",所有页"0"
        /// </summary>
        public string PosPage
        {
            // GetPageNums also accepts ranges such as "2-5" among the comma-separated entries,
            // while case 1 of CreateSignStamper needs a single whole number.
            set { this.posPage = value; }
        }

        /// <summary>
        /// 设置签名区域的Left位置
        /// </summary>
        /// <param name="posX">左侧相对坐标（像素）</param>
        public float PosX
        {
            // Interpreted by GetSealArea: the centre of the image when posType is not 2, otherwise
            // the left edge; for slice stamps only whether it is 0 matters.
            set { this.posX = value; }
        }

        /// <summary>
        ///  设置签名区域的Top位置
        /// </summary>
        /// <param name="posX">顶部相对坐标（像素）</param>
        public float PosY
        {
            // With posType 2 this is the top edge of the image, otherwise its vertical centre;
            // slice stamps centre on it vertically.
            set { this.posY = value; }
        }

        /// <summary>
        /// 获取印章ID
        /// </summary>
        /// <returns>印章ID</returns>
        public String SealId
        {
            get { return this.sealId; }
        }

        /// <summary>
        /// 获取证书ID
        /// </summary>
        /// <returns>证书ID</returns>
        public String CertId
        {
            get { return this.certId; }
        }

        /// <summary>
        /// 获取原文的HASH值  签名结果的HASH值
        /// </summary>
        /// <returns>原文的HASH值</returns>
        public String HashB64
        {
            // Set only from outside and written into the <hash> element of ToXMLString.
            get { return hashB64; }
            set { this.hashB64 = value; }
        }

        /// <summary>
        /// 签章时间
        /// </summary>
        public string SignDate
        {
            get
            {
                return signDate;
            }
            set
            {
                // If this is still empty when SetSignAppearance runs, it is filled from the
                // appearance's sign date before the Contact XML is built.
                signDate = value;
            }
        }
		/// <summary>
		/// 服务器签章时间
		/// </summary>
		public string SignServerDate
		{
			get
			{
				return signServerDate;
			}
			set
			{
				signServerDate = value;
			}
		}

		/// <summary>
		/// 签名attr原文
		/// </summary>
		public string SignedAttrB64
		{
			get
			{
				return signedAttrB64;
			}
			set
			{
				signedAttrB64 = value;
			}
		}


        /// <summary>
        /// 获取签章的结果 
        /// </summary>
        /// <returns>签章结果</returns>
        public String SignResult
        {
            // Written into the <signResult> element of the XML stored in the PDF's Contact entry.
            get { return this.signResult; }
            set { this.signResult = value; }
        }

        /// <summary>
        /// Two values drive behaviour: "SGD_SM3_SM2" adds an "_SM2" suffix to field names, and
        /// "SGD_SHA1_RSA" enables certificate loading in CreateSignStamper and the merge-hash path;
        /// LoadMergeByXML forces the latter.
        /// </summary>
        private string signatureAlgorithm;
        /// <summary>
        /// Set by CreateSignStamper or LoadMergeByXML and written out by GetMergeXMLString.
        /// </summary>
        private string fieldName;

        /// <summary>
        /// Byte length of the document range that is hashed for merged signing;
        /// GetHashFromMergeInfo sets it and passes it to the appearance.
        /// </summary>
        private long mergeRange = 0;

        public string FieldName
        {
            get { return fieldName; }
        }

        /// <summary>
        /// Base64 copy of the merge range bytes, filled and read only by the obsolete SetMergeInfo_
        /// and HashMergeInfo_.
        /// </summary>
        private string mergeContent;

        public long MergeRange
        {
            get { return mergeRange; }
        }

        /// <summary>
        /// Base64 SHA-1 of the merge range and the input to SignMergeInfo.
        /// </summary>
        private string mergeHashB64;

        public string MergeHashB64
        {
            get { return mergeHashB64; }
        }

        /// <summary>
        /// Base64 CMS signature of mergeHashB64; once set, SignMergeInfo will not recompute it.
        /// </summary>
        private string mergeSignResult;

        public string MergeSignResult
        {
            get { return mergeSignResult; }
            set { mergeSignResult = value; }
        }

        //页数超20时，将签署的最后一页分散到前面的几页
        private int qfSealCount;        //印章总数
        /// <summary>
        /// Both values are set together by GetQFSealNum and read by SetSignAppearanceQF; case 3 of
        /// CreateSignStamper calls them in that order.
        /// </summary>
        private int qfPerSealNum;       //平均每个印章的页数

        /// <summary>
        /// 通过拼接XML 字符串 的方式产生
        /// </summary>
        /// <param name="xmlInfo">印章数据信息</param>
        /// <returns></returns>
        public int LoadByXML(string xmlInfo)
        {
            // Return codes are 0 success, 1 missing sid, certB64 or sealData, 2 seal loading
            // reported failure, and 9 any exception. Fields read before an early return keep their
            // new values, because nothing is rolled back.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlInfo);
                XmlElement sign = doc.DocumentElement;

                string text = XmlUtil.GetElementText(sign, "signType");
                if (!string.IsNullOrEmpty(text))
                {
                    signType = Convert.ToInt32(text);//签章类型
                }
                text = XmlUtil.GetElementText(sign, "signServerType");
                if (!string.IsNullOrEmpty(text))
                {
                    signServerType = Convert.ToInt32(text);
                }
                text = XmlUtil.GetElementText(sign, "algType");
                if (!string.IsNullOrEmpty(text))
                {
                    // This local hides the field; only the value 2 touches signatureAlgorithm, and
                    // it sets the same name as the default, so other values leave the current
                    // algorithm in place.
                    int algType = Convert.ToInt32(text);//签章的类型
                    if (algType == 2)//SM2
                    {
                        signatureAlgorithm = "SGD_SM3_SM2";
                    }
                }
                text = XmlUtil.GetElementText(sign, "signDate");
                if (!string.IsNullOrEmpty(text))
                {
                    signDate = text;//用于显示的签名时间
                }
				text = XmlUtil.GetElementText(sign, "signServerDate");
				if (!string.IsNullOrEmpty(text))
				{
					signServerDate = text;//用于服务器显示的时间
				}
				text = XmlUtil.GetElementText(sign, "sid");
                // sid and certB64 are required; when either is missing the method returns 1 before
                // reading the position or seal fields.
                if (string.IsNullOrEmpty(text))
                {
                    return 1;
                }
                sid = text;                                     //印章ID
                text = XmlUtil.GetElementText(sign, "certB64");
                if (string.IsNullOrEmpty(text))
                {
                    return 1;
                }
                certB64 = text;                                 //签名证书

                text = XmlUtil.GetElementText(sign, "posPage");
                if (!string.IsNullOrEmpty(text))
                {
                    posPage = text;
                }
                text = XmlUtil.GetElementText(sign, "posType");
                if (!string.IsNullOrEmpty(text))
                {
                    posType = Convert.ToInt16(text);            //签名方式
                }
                text = XmlUtil.GetElementText(sign, "posX");
                if (!string.IsNullOrEmpty(text))
                {
                    posX = Convert.ToSingle(text);              //签名位置
                }
                text = XmlUtil.GetElementText(sign, "posY");
                if (!string.IsNullOrEmpty(text))
                {
                    posY = Convert.ToSingle(text);              //签名位置
                }
                text = XmlUtil.GetElementText(sign, "posType");
                if (!string.IsNullOrEmpty(text))
                {
                    posType = Convert.ToInt32(text);            //定位方式
                }

                int isBlock = 0;                                //是否加密印章
                text = XmlUtil.GetElementText(sign, "isBlock");
                if (!string.IsNullOrEmpty(text))
                {
                    isBlock = Convert.ToInt32(text);
                }
                text = XmlUtil.GetElementText(sign, "sealData");
                if (string.IsNullOrEmpty(text))
                {
                    return 1;
                }
                // The text is first treated as Base64 of UTF-8 text; if decoding throws, the error
                // is logged and the raw text goes to the seal unchanged. The sealData field itself
                // is not assigned here.
                string data = text;
                try
                {
                    byte[] bytes = Convert.FromBase64String(text);
                    data = Encoding.UTF8.GetString(bytes);
                }
                catch (Exception ee)
                {
                    Zalriza.Common.MyLog.WritLog(ee.Message);
                }
                // The watermark element is passed as looked up, together with the isBlock flag, so
                // the seal loader decides how to treat its absence.
                XmlElement waterMark = XmlUtil.GetElement(sign, "waterMark");
                if (seal.LoadByXML(data, waterMark, isBlock)> 0)//电子印章数据
                {
                    return 2;
                }

                // isCloud is read only after the seal loads, so a return of 2 leaves it unchanged.
                text = XmlUtil.GetElementText(sign, "isCloud");
                if (!string.IsNullOrEmpty(text))
                {
                    isCloud = Convert.ToInt32(text);
                }
                // Values other than 0 and 1 fall back to 0, so "5" ends up as 0.
                if (isCloud != 1 && isCloud != 0)
                {
                    isCloud = 0;
                }
            }
            catch (System.Exception e)
            {
                Zalriza.Common.MyLog.WritLog(e.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        ///   通过拼接XML 字符串 的方式产生
        /// </summary>
        /// <param name="seal">数据</param>
        /// <returns></returns>
        public int LoadByXML(XmlElement documentElement)
        {
            // Same parsing and return codes as the string overload, but it works on an already
            // parsed element. Here signDate and signServerDate are read after sid and certB64, so
            // a missing required value also leaves the dates untouched.
            try
            {

                string text = XmlUtil.GetElementText(documentElement, "signType");
                if (!string.IsNullOrEmpty(text))
                {
                    signType = Convert.ToInt32(text);//签章类型
                }
                text = XmlUtil.GetElementText(documentElement, "signServerType");
                if (!string.IsNullOrEmpty(text))
                {
                    signServerType = Convert.ToInt32(text);
                }
                text = XmlUtil.GetElementText(documentElement, "algType");
                if (!string.IsNullOrEmpty(text))
                {
                    int algType = Convert.ToInt32(text);//签章的类型
                    if (algType == 2)//SM2
                    {
                        signatureAlgorithm = "SGD_SM3_SM2";
                    }
                }
                text = XmlUtil.GetElementText(documentElement, "sid");
                if (string.IsNullOrEmpty(text))
                {
                    return 1;
                }
                sid = text;                                     //印章ID
                text = XmlUtil.GetElementText(documentElement, "certB64");
                if (string.IsNullOrEmpty(text))
                {
                    return 1;
                }
                certB64 = text;                                 //签名证书
                text = XmlUtil.GetElementText(documentElement, "signDate");
                if (!string.IsNullOrEmpty(text))
                {
                    signDate = text;//签名带入的签名时间
                }
				text = XmlUtil.GetElementText(documentElement, "signServerDate");
				if (!string.IsNullOrEmpty(text))
				{
					signServerDate = text;//服务器签名带入的签名时间
				}
				text = XmlUtil.GetElementText(documentElement, "posPage");
                if (!string.IsNullOrEmpty(text))
                {
                    posPage = text;
                }
                text = XmlUtil.GetElementText(documentElement, "posType");
                if (!string.IsNullOrEmpty(text))
                {
                    posType = Convert.ToInt16(text);            //签名方式
                }
                text = XmlUtil.GetElementText(documentElement, "posX");
                if (!string.IsNullOrEmpty(text))
                {
                    posX = Convert.ToSingle(text);              //签名位置
                }
                text = XmlUtil.GetElementText(documentElement, "posY");
                if (!string.IsNullOrEmpty(text))
                {
                    posY = Convert.ToSingle(text);              //签名位置
                }
                text = XmlUtil.GetElementText(documentElement, "posType");
                if (!string.IsNullOrEmpty(text))
                {
                    posType = Convert.ToInt32(text);            //定位方式
                }

                int isBlock = 0;                                //是否加密印章
                text = XmlUtil.GetElementText(documentElement, "isBlock");
                if (!string.IsNullOrEmpty(text))
                {
                    isBlock = Convert.ToInt32(text);
                }
                text = XmlUtil.GetElementText(documentElement, "sealData");
                if (string.IsNullOrEmpty(text))
                {
                    return 1;
                }
                string data = text;
                try
                {
                    byte[] bytes = Convert.FromBase64String(text);
                    data = Encoding.UTF8.GetString(bytes);
                }
                catch (Exception ee)
                {
                    Zalriza.Common.MyLog.WritLog(ee.Message);
                }
                XmlElement waterMark = XmlUtil.GetElement(documentElement, "waterMark");
                if (seal.LoadByXML(data, waterMark, isBlock) > 0)//电子印章数据
                {
                    return 2;
                }

                text = XmlUtil.GetElementText(documentElement, "isCloud");
                if (!string.IsNullOrEmpty(text))
                {
                    isCloud = Convert.ToInt32(text);
                }
                if (isCloud != 1 && isCloud != 0)
                {
                    isCloud = 0;
                }
            }
            catch (System.Exception e)
            {
                Zalriza.Common.MyLog.WritLog(e.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        /// 获得x509证书格式
        /// </summary>
        /// <returns> x509证书</returns>
        public X509Certificate GetSignCertX509()
        {
            // Returns null when certB64 is empty, when Base64 or certificate parsing throws (the
            // error is logged), or when no certificate results. The .NET certificate only
            // validates the bytes; its raw DER is then parsed again into the BouncyCastle type the
            // PDF code uses.
            if (certB64 == null || certB64.Equals(""))
                return null;
            X509Certificate x509cert = null;
            try
            {
                System.Byte[] bytCer = System.Convert.FromBase64String(certB64);
                X509Certificate2 cert = new X509Certificate2(bytCer);

                if (cert == null)
                    return null;
                X509CertificateParser myParser = new X509CertificateParser();
                x509cert = myParser.ReadCertificate(cert.RawData);
            }
            catch (System.Exception ee)
            {
                MyLog.WritLog(ee.Message);
                return null;
            }
            return x509cert;
        }

        /// <summary>
        /// 得到单页签章区域
        /// </summary>
        /// <returns>单页签章区域</returns>
        private Rectangle GetSealArea()
        {
            // The rectangle is in PDF units, with y growing upward. Example with a 100×80 image at
            // posX 200, posY 300: posType 2 gives left 200, bottom 220, right 300, top 300, so the
            // point is the upper-left corner; any other posType centres the image, giving 150,
            // 260, 250, 340.
            float width = seal.GetSealInfo().GetPictureInfo().GetWidth();
            float height = seal.GetSealInfo().GetPictureInfo().GetHeight();

            //分辨率为0.72，1像素=0.05毫米
            int fwidth = (int)Math.Ceiling(width);
            int fheight = (int)Math.Ceiling(height);

            Rectangle srcRect;
            if (posType == 2)//左下角
            {
                srcRect = new Rectangle(posX, posY - height, posX + width, posY);
            }
            else
            {
                srcRect = new Rectangle(posX - width / 2.0f, posY - height / 2.0f, posX + width / 2.0f, posY + height / 2.0f);
            }

            return srcRect;
        }

        /// <summary>
        /// 得到骑缝签章区域
        /// </summary>
        /// <returns>骑缝签章区域</returns>
        private Rectangle GetSealArea(PdfReader reader, int pageNum, int sealNum)
        {
            // The slice width is the rounded-up image width divided by the number of pages the
            // seal spans: a width of 120.3 becomes 121, and over 4 pages each slice is 30.25 wide.
            // Height is rounded up to a whole unit.
            float width = seal.GetSealInfo().GetPictureInfo().GetWidth();
            float height = seal.GetSealInfo().GetPictureInfo().GetHeight();

            float fwidth = (int)Math.Ceiling(width) * 1.0f / sealNum;       //分辨率为0.72，1像素=0.05毫米
            float fheight = (int)Math.Ceiling(height);                      //分辨率为0.72，1像素=0.05毫米

            Rectangle pageRect = reader.GetCropBox(pageNum);//获取页面宽度和高度
            Rectangle srcRect;
            // A rotation of 90 puts the slice along the crop box's top edge, centred on posY
            // horizontally. Otherwise posX 0 puts it against the left edge and any other posX
            // against the right, centred vertically on posY.
            if ((reader.GetPageRotation(pageNum) - 90) % 360 == 0)//页面顺时针旋转了90度
            {
                srcRect = new Rectangle(posY - fheight / 2, pageRect.Top - fwidth, posY + fheight / 2, pageRect.Top);
            }
            else
            {
                if (posX == 0) //左骑缝章
                {
                    srcRect = new Rectangle(pageRect.Left, posY - fheight / 2, pageRect.Left + fwidth, posY + fheight / 2);
                }
                else//右骑缝章
                {
                    srcRect = new Rectangle(pageRect.Right - fwidth, posY - fheight / 2, pageRect.Right, posY + fheight / 2);
                }
            }

            return srcRect;
        }

        /// <summary>
        /// 获得页面编号
        /// </summary>
        /// <returns>页面编号</returns>
        private int GetPosPage()
        {
            // Returns 0 when posPage is not a single integer; "1,3", for example, throws inside,
            // is logged, and yields 0.
            int startPage = 0;
            try
            {
                startPage = Convert.ToInt32(this.posPage);
            }
            catch (System.Exception ee)
            {
                MyLog.WritLog(ee.Message);
            }
            return startPage;
        }

        /// <summary>
        /// 获取证书CN
        /// </summary>
        /// <returns></returns>
        public string GetCertCN(X509Certificate cert)
        {
            // Cuts the subject DN from "CN=" onward, then takes the text up to the first comma.
            // For "CN=Test Seal,O=Org" the comma is at 12, so Substring(3, 9) gives "Test Seal".
            // Without a comma the rest is taken. If "CN=" is absent, Substring(-1) throws
            // ArgumentOutOfRangeException.
            string strCertCN = cert.SubjectDN.ToString();
            strCertCN = strCertCN.Substring(strCertCN.IndexOf("CN="));

            string certCN = "";
            if (strCertCN.IndexOf(",") > 0)
            {
                certCN = strCertCN.Substring(strCertCN.IndexOf("CN=") + 3, strCertCN.IndexOf(",") - 3);
            }
            else
            {
                certCN = strCertCN.Substring(strCertCN.IndexOf("CN=") + 3);
            }
            return certCN;
        }

        /// <summary>
        /// 将印章转化为XML格式的字符串
        /// </summary>
        /// <returns>XML格式的字符串</returns>
        private string ToXMLString()
        {
            // The certificate must parse: the serial number and CN are read from it without a null
            // check, so a null from GetSignCertX509 ends in a NullReferenceException.
            X509Certificate cert = GetSignCertX509();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<Signature>");
            sb.Append("<signType>").Append(signType).Append("</signType>");
            sb.Append("<signServerType>").Append(signServerType).Append("</signServerType>");
            sb.Append("<algType>").Append(algType).Append("</algType>");
            sb.Append("<isCloud>").Append(isCloud).Append("</isCloud>");//云印章

            sb.Append("<sid>").Append(sid).Append("</sid>");    //印章签章理由
            sb.Append("<seal>").Append(seal.ToXMLString()).Append("</seal>");
            sb.Append("<sealData>").Append(sealData).Append("</sealData>");
            sb.Append("<signDate>").Append(signDate).Append("</signDate>");//签章日期
			sb.Append("<signServerDate>").Append(signServerDate).Append("</signServerDate>");//服务器签章日期
			sb.Append("<hash>").Append(hashB64).Append("</hash>");        //签章原文哈希值

            // BigInteger.ToString(16) gives lowercase hex without leading zeros; serial 255
            // becomes "ff".
            sb.Append("<certSN>").Append(cert.SerialNumber.ToString(16)).Append("</certSN>");

            sb.Append("<certCN>").Append(GetCertCN(cert)).Append("</certCN>");

            sb.Append("<certB64>").Append(certB64).Append("</certB64>");
            sb.Append("<signatureAlgorithm>").Append(signatureAlgorithm).Append("</signatureAlgorithm>");

            sb.Append("<signResult>").Append(signResult).Append("</signResult>");//签名结果
            sb.Append("</Signature>");

            return sb.ToString();
        }

        /// <summary>
        /// 将印章转化为XML格式的字符串
        /// </summary>
        /// <returns>XML格式的字符串</returns>
        public string ToSignXMLString()
        {
            // The element names match those LoadByXML reads, so this output can be loaded again to
            // rebuild the signing request. sealData is the raw field value, not the decoded seal.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<Signature>");
            sb.Append("<signType>").Append(signType).Append("</signType>");
            sb.Append("<signServerType>").Append(signServerType).Append("</signServerType>");
            sb.Append("<algType>").Append(algType).Append("</algType>");

            sb.Append("<signDate>").Append(signDate).Append("</signDate>");
			sb.Append("<signServerDate>").Append(signServerDate).Append("</signServerDate>");

            sb.Append("<sid>").Append(sid).Append("</sid>");        //印章签章理由

            sb.Append("<posPage>").Append(posPage).Append("</posPage>");
            sb.Append("<posType>").Append(posType).Append("</posType>");
            sb.Append("<posX>").Append(posX).Append("</posX>");
            sb.Append("<posY>").Append(posY).Append("</posY>");

            sb.Append("<certB64>").Append(certB64).Append("</certB64>");
            sb.Append("<sealData>").Append(sealData).Append("</sealData>");
            sb.Append("</Signature>");

            return sb.ToString();
        }


        /// <summary>
        /// 获得页面编号
        /// </summary>
        /// <returns>页面编号</returns>
        public int[] GetPageNums(int totolePageNum)
        {
            // "0" means every page: with 4 pages it yields 1,2,3,4. Otherwise each comma piece is
            // a page or a range. Pages beyond the total and repeated pages are skipped, and the
            // result is sorted; "3,1-2,2,9" on 5 pages gives 1,2,3. Non-numeric pieces make
            // int.Parse throw FormatException.
            if (posPage.Trim().CompareTo("0") == 0)
            {
                int[] pageNums = new int[totolePageNum];
                for (int i = 0; i < totolePageNum; i++)
                    pageNums[i] = i + 1;
                return pageNums;
            }
            List<int> pagelist = new List<int>();
            string[] pages = posPage.Split(new char[]{ ',' });
            for(int i = 0; i < pages.Length; i ++)
            {
                // A single page yields one element, so the first and last are equal. A reversed
                // range such as "5-3" adds nothing, and for "2-4-6" only 2 and 6 are used as the
                // bounds.
                string[] range = pages[i].Split(new char[] { '-' });
                int firstNum = int.Parse(range[0]);
                int lastNum = int.Parse(range[range.Length - 1]);
                for (int j = firstNum; j <= lastNum; j ++)
                {
                    if (pagelist.Contains(j))
                        continue;
                    if (j > totolePageNum)
                        continue;
                    pagelist.Add(j);
                }
            }
            pagelist.Sort();
            return pagelist.ToArray();
        }

       
        /// <summary>
        /// Fills the appearance for the main visible stamp. signDate must be set before ToXMLString
        /// runs, because the XML stored in Contact includes it. Reason carries sid, and the graphic
        /// is anchored at the area's lower-left corner.
        /// </summary>
        void SetSignAppearance(PdfSignatureAppearance sap, int pageStart, X509Certificate cert, Rectangle area, iTextSharp.text.Image sealImage)
        {
            sap.SignatureGraphic = sealImage;
            sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
            sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;

            sap.Certificate = cert;
            sap.Reason = sid;

            if (string.IsNullOrEmpty(signDate))
            {
                signDate = sap.SignDate.ToString("yyyy-MM-dd HH:mm:ss");
            }

            //前一个参数可使"印章验证插件"在读取该章时判定该章为iSigning所签署
            sap.Contact = Convert.ToBase64String(Encoding.UTF8.GetBytes(ToXMLString()));

            // Acro6 layering with empty layer-2 text, together with GRAPHIC rendering mode, means
            // only the seal image appears, with no description text.
            sap.Acro6Layers = true;
            sap.Layer2Text = "";
        }

        /// <summary>
        /// Creates an extra signature widget whose V entry points at the shared signature
        /// reference, so all widgets show one signature. The name is sap.FieldName, plus "_SM2"
        /// under SM2, then "_QF_" and the page; base "S" on page 3 gives "S_SM2_QF_3". Widgets are
        /// printable and locked, and an invisible signature gets a zero-size rectangle.
        /// </summary>
        PdfFormField SetSignatureField(PdfWriter writer, PdfIndirectReference refSig, PdfSignatureAppearance sap, 
            Rectangle area, int currentPageNum)
        {
            PdfFormField signatureField = PdfFormField.CreateSignature(writer);
            signatureField.Flags = PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_LOCKED;
            String name = sap.FieldName;
            if (signatureAlgorithm.CompareTo("SGD_SM3_SM2") == 0)
            {
                name += "_SM2";
            }
            signatureField.FieldName = name + "_QF_" + currentPageNum;
            signatureField.Put(PdfName.V, refSig);
            signatureField.Page = currentPageNum;
            // Create an empty field if the signature is invisible
            if (!sap.IsInvisible())
                signatureField.SetWidget(area, null);
            else
                signatureField.SetWidget(new Rectangle(0, 0), null);

            //操作序列顺序不能变化，否则将导致签署的文档中的“sign by”位置会改变
            signatureField.SetAppearance(PdfAnnotation.APPEARANCE_NORMAL, sap.GetReAppearance());

            return signatureField;
        }

        /// <summary>
        /// Starts at index 1 because the first listed page already received the main visible
        /// signature in CreateSignStamper. For pages 1,3,4, extra widgets go on pages 3 and 4, all
        /// at the same rectangle and all referring to the one sigRef.
        /// </summary>
        void SetSignAppearanceMuti(PdfSignatureAppearance sap, PdfStamper stp, int[] pageNums, Rectangle area)
        {
            PdfWriter writer = stp.Writer;

            //注意：writer.PdfIndirectReference必让先生成，否则在“应用多级签章”时会出现获取分页总数的错误
            PdfIndirectReference sigRef = writer.PdfIndirectReference;

            for (int i = 1; i < pageNums.Length; i++)
            {
                int pageNum = pageNums[i];
                PdfFormField signatureField = SetSignatureField(writer, sigRef, sap, area, pageNum);

                stp.AddAnnotation(signatureField, pageNum);
            }
        }

        /// <summary>
        /// 根据PDF文件的页数，计算为应用骑缝章而获得的印章总数和每个印章的平均页数
        /// </summary>
        /// <param name="reader">待检测的PDF文件</param>
        /// <returns>求得的印章数</returns>
        void GetQFSealNum(int pageCount)
        {
            // Splits the pages into groups of at most 20, one seal per group. 12 pages give 1
            // group of 12; 40 give 2 of 20. For 50: step1 is 2, the remainder is 10, num1 becomes
            // 3, step3 = 10/3 = 3, and num2 = 17, so the groups are 17, 17 and 16. Zero pages give
            // a group size of 0, which CreateSignStamper rejects with 1024.
            const int step = 20;
            int num1;
            int num2;

            // pageCount / step is integer division, so step1 is always a whole number, such as 45
            // / 20 giving 2.0.
            double step1 = pageCount / step * 1.0;

            if (step1 < 1.0)
            {
                num1 = 1;
                num2 = pageCount;
            }
            else
            {
                int step2 = pageCount% step;
                num1 = (int)step1;

                if (step2 > 0)
                {
                    num1++;
                    int step3 = (step - step2) / num1;

                    double step3_1 = (step - step2) / num1 * 1.0;

                    if (step3_1 - step3 >= 0.5)
                    {
                        step3++;
                    }

                    num2 = step - step3;
                }
                else
                {
                    num2 = step;
                }
            }

            this.qfSealCount = num1;
            this.qfPerSealNum = num2;
        }

        /// <summary>
        /// Puts one slice per page, walking pageNums from index 1, because slice 0 of the first
        /// group sits on pageNums[0] through the main signature. For 50 pages in groups 17, 17, 16,
        /// the loops cover indexes 1–16, 17–33 and 34–49. Each iteration repositions sap, which is
        /// why CreateSignStamper resets it afterwards. Always returns 0.
        /// </summary>
        int SetSignAppearanceQF(PdfSignatureAppearance sap, PdfStamper stp, int[] pageNums, List<iTextSharp.text.Image> sealImages)
        {
            PdfReader reader = stp.Reader;
            PdfWriter writer = stp.Writer;
            PdfIndirectReference sigRef = writer.PdfIndirectReference;

            int index = 1;
            int pageNum = pageNums.Length;

            for (int qfSealIndex = 1; qfSealIndex <= qfSealCount; qfSealIndex ++)
            {
                int start = 0;
                int end   = qfPerSealNum;

                if (qfSealIndex == 1)
                {
                    start = 1;
                }
                if (qfSealIndex == qfSealCount)
                {
                    // The last group takes the remaining pages, for example 50 − 17 × 2 = 16, and
                    // fetches a new image list for that count. Middle groups reuse the list
                    // fetched for qfPerSealNum.
                    int sealNum = pageNum - qfPerSealNum * (qfSealIndex - 1);

                    sealImages = seal.GetSealInfo().GetPictureInfo().GetImage(sealNum);
                    end = sealNum;
                }

                for (; start < end; start++)
                {
                    int pageIndex = pageNums[index ++];

                    // The group size is passed as the divisor, so slices in the short last group
                    // are wider than those in full groups.
                    Rectangle area = GetSealArea(reader, pageIndex, end);

                    sap.SetVisibleSignature(area, pageIndex, null);

                    sap.SignatureGraphic = sealImages[start];         //骑缝章
                    sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);

                    ///骑缝章中的一个章也得为可见章
                    PdfFormField signatureField = SetSignatureField(writer, sigRef, sap, area, pageIndex);
                    stp.AddAnnotation(signatureField, pageIndex);
                }
            }

            return 0;
        }

        /// <summary>
        /// 建立证书、印章、页面之间的关系，也即盖章
        /// </summary>
        /// <returns>电子印章签名字典</returns>
        public int CreateSignStamper(PdfSignatureAppearance sap, PdfStamper stp)
        {
            // Returns 0 on success. The error codes are 1021 when the certificate cannot be loaded
            // under SHA1_RSA, 1022 for no area, 1023 for no image and 1024 for a bad page
            // selection. Under SM2 the certificate stays null and sap.Certificate is set to null.
            // The method only configures sap and the stamper; it computes no signature.
            X509Certificate cert = null;
            if (signatureAlgorithm.CompareTo("SGD_SHA1_RSA") == 0)
            {
                cert = GetSignCertX509();
                if (cert == null)
                {
                    return 1021;
                }
            }

            // The stored name gets "_SM2" under SM2, and this is the name passed to
            // SetVisibleSignature and later written by GetMergeXMLString.
            this.fieldName = sap.FieldName;
            if (signatureAlgorithm.CompareTo("SGD_SM3_SM2") == 0)
            {
                this.fieldName += "_SM2";
            }

            switch (this.signType)
            {
                case 1:
                    {
                        iTextSharp.text.Image sealImage = seal.GetSealInfo().GetPictureInfo().GetImage();
                        if (sealImage == null)
                        {
                            return 1023;
                        }
                        // posPage must be one positive integer here. A list such as "1,3" makes
                        // Convert.ToInt32 throw, and nothing in this method catches it.
                        int startPage = Convert.ToInt32(posPage);
                        if (startPage <= 0)
                        {
                            return 1024;
                        }
                        Rectangle area = GetSealArea();
                        if (area == null)
                        {
                            return 1022;
                        }
                        sap.SetVisibleSignature(area, startPage, this.fieldName);
                        SetSignAppearance(sap, startPage, cert, area, sealImage);
                        break;
                    }
                case 2:
                    {
                        iTextSharp.text.Image sealImage = seal.GetSealInfo().GetPictureInfo().GetImage();
                        if (sealImage == null)
                        {
                            return 1023;
                        }
                        // A selection that keeps no pages, such as only pages beyond the
                        // document's end, gives an empty array and code 1024.
                        int[] pageNums = GetPageNums(stp.Reader.NumberOfPages);
                        if (pageNums == null || pageNums.Length <= 0)
                        {
                            return 1024;
                        }
                        int firstPage = pageNums[0];
                        Rectangle area = GetSealArea();
                        if (area == null)
                        {
                            return 1022;
                        }
                        sap.SetVisibleSignature(area, firstPage, this.fieldName);
                        SetSignAppearance(sap, firstPage, cert, area, sealImage);
                        SetSignAppearanceMuti(sap, stp, pageNums, area);
                        break;
                    }
                case 3:
                    {
                        // An empty page list is not rejected here; it reaches GetQFSealNum as 0
                        // pages, gives a group size of 0, and returns 1024 below.
                        int[] pageNums = GetPageNums(stp.Reader.NumberOfPages);
                        if (pageNums == null)
                        {
                            return 1024;
                        }
                        GetQFSealNum(pageNums.Length);

                        if (qfSealCount <= 0 || qfPerSealNum <= 0)
                        {
                            return 1024;
                        }

                        // Images are requested for a full group; SetSignAppearanceQF indexes this
                        // list by slice position within each group.
                        List<iTextSharp.text.Image> sealImages = seal.GetSealInfo().GetPictureInfo().GetImage(qfPerSealNum);
                        if (sealImages == null)
                        {
                            return 1023;
                        }

                        int startPage = pageNums[0];
                        // The rectangle for the first page divides the width by the full group
                        // size, matching the slices that SetSignAppearanceQF draws in the first
                        // group.
                        Rectangle area = GetSealArea(stp.Reader, startPage, qfPerSealNum);
                        if (area == null)
                        {
                            return 1022;
                        }
                        // Reason, certificate and Contact are set before the slice widgets are
                        // built from sap. Afterwards the visible signature and graphic are pointed
                        // back at the first page and slice, because the loop leaves sap on the
                        // last page.
                        SetSignAppearance(sap, startPage, cert, area, sealImages[0]);
                        SetSignAppearanceQF(sap, stp, pageNums, sealImages);

                        sap.SetVisibleSignature(area, startPage, this.fieldName);
                        sap.SignatureGraphic = sealImages[0];                       //设置演示章
                        sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
                        break;
                    }
            }

            // The type is fixed to CAdES, so an ESIC extension level 2 is declared and the
            // dictionary uses the Adobe.PPKLite filter with the ETSI.CAdES.detached subfilter.
            CryptoStandard sigtype = CryptoStandard.CADES; //签名的类型，前面说过是cms和cades

            if (sigtype == CryptoStandard.CADES) sap.AddDeveloperExtension(PdfDeveloperExtension.ESIC_1_7_EXTENSIONLEVEL2);

            PdfSignature dic = new PdfSignature(PdfName.ADOBE_PPKLITE, sigtype == CryptoStandard.CADES ? PdfName.ETSI_CADES_DETACHED : PdfName.ADBE_PKCS7_DETACHED);
            dic.Date = new PdfDate(sap.SignDate);//签名的日期
            // The signature's Name entry carries the seal's name, not a name from the certificate.
            string psname = seal.GetSealInfo().GetPropertyInfo().GetName();//印章名称
            dic.Name = psname;

            // These values were set earlier on sap: Reason holds sid and Contact holds the Base64
            // XML, so both end up in the signature dictionary.
            if (sap.Reason != null)
                dic.Reason = sap.Reason;//签名的原因
            if (sap.Location != null)
                dic.Location = sap.Location;//签名的地址
            if (sap.Contact != null)
                dic.Contact = sap.Contact;//签名的联系人

            sap.CryptoDictionary = dic;//自定义的签名字典
            return 0;
        }

        /// <summary>
        /// 计算SHA1的HASH值
        /// </summary>
        /// <param name="stream">流</param>
        /// <returns></returns>
        public byte[] ComputeHashSHA1(Stream stream)
        {
            // Reads 4096-byte chunks. Full chunks go to TransformBlock, and a read that reaches
            // the end of the stream finalizes. For 10000 bytes, that is 4096, 4096, then a final
            // 1808. When the length is a multiple of 4096, the next read returns 0 at the end and
            // finalizes with an empty block. Position and Length must be readable, so the stream
            // must support seeking.
            SHA1CryptoServiceProvider sha1Csp = new SHA1CryptoServiceProvider();
            byte[] buf = new byte[4096];//设置为4096，可提高性能

            int n;
            do
            {
                n = stream.Read(buf, 0, 4096);

                if (n == 4096)
                {
                    sha1Csp.TransformBlock(buf, 0, n, buf, 0);
                }
                else if (stream.Length == stream.Position)
                {
                    sha1Csp.TransformFinalBlock(buf, 0, n);
                }
                else if (n > 0)
                {
                    // A short read before the end is copied into its own buffer and hashed without
                    // finalizing, so hashing continues with the next read.
                    byte[] tmp = new byte[n];
                    Buffer.BlockCopy(buf, 0, tmp, 0, n);
                    sha1Csp.TransformBlock(tmp, 0, n, tmp, 0);
                }
            } while (n > 0);

            return sha1Csp.Hash;
        }

        #region 骑缝签名-合并
        /// <summary>
        /// Marked obsolete with error set to true, so any call fails to compile. It stores the raw
        /// range bytes in mergeContent for HashMergeInfo_ instead of hashing them directly.
        /// </summary>
        [Obsolete("该函数已经废弃，请使用 GetHashFromMergeInfo", true)]
        public void SetMergeInfo_(PdfSignatureAppearance sap, PdfStamper stp, long preMergeRange)
        {
            if (signatureAlgorithm.CompareTo("SGD_SHA1_RSA") != 0)
            {
                return;
            }

            if (preMergeRange > 0)
            {
                mergeRange = preMergeRange;
            }
            else
            {
                mergeRange = stp.Reader.FileLength - 9L;
            }

            sap.MergeRangeInfo = mergeRange;

            try
            {
                Stream stream = sap.GetMergeRangeStream();                  //PDF文档Hash的范围
                stream.Seek(0, SeekOrigin.Begin);                           //将读取器置0

                byte[] bytes = new byte[stream.Length];                     //设置byte数组的大小为PDF文档的Hash范围
                int count = stream.Read(bytes, 0, 2048);                    //读取Stream

                while (count < stream.Length)
                {
                    bytes[count++] = Convert.ToByte(stream.ReadByte());
                }

                this.mergeContent = Convert.ToBase64String(bytes);
                stream.Close();
            }
            catch (Exception ee)
            {
                MyLog.WritLog(ee.Message);
            }
        }

        /// <summary>
        /// Returns "" unless the algorithm is SHA1_RSA, or when hashing throws; in the second case
        /// the error is logged and mergeHashB64 keeps its previous value. With no earlier range,
        /// the range is the file length minus 9, so a 50000-byte file hashes 49991 bytes. The
        /// result is the Base64 of a 20-byte SHA-1, which is 28 characters.
        /// </summary>
        public string GetHashFromMergeInfo(PdfSignatureAppearance sap, PdfStamper stp, long preMergeRange)
        {
            if (signatureAlgorithm.CompareTo("SGD_SHA1_RSA") != 0)
            {
                return "";
            }

            if (preMergeRange > 0)
            {
                mergeRange = preMergeRange;
            }
            else
            {
                mergeRange = stp.Reader.FileLength - 9L;
            }

            // The range must be given to the appearance before the stream is requested, because
            // the stream covers exactly this range.
            sap.MergeRangeInfo = mergeRange;

            try
            {
                Stream stream = sap.GetMergeRangeStream();                  //PDF文档Hash的范围

                stream.Seek(0, SeekOrigin.Begin);                           //将读取器置0
                byte[] hash = ComputeHashSHA1(stream);
                mergeHashB64 = System.Convert.ToBase64String(hash);

                stream.Close();
            }
            catch (Exception ee)
            {
                MyLog.WritLog(ee.Message);
                return "";
            }

            return mergeHashB64;
        }

        /// <summary>
        /// Obsolete with error set to true; it hashed the bytes saved by SetMergeInfo_ and returns
        /// false when none were saved.
        /// </summary>
        [Obsolete("该函数已经废弃，请使用 GetHashFromMergeInfo", true)]
        public bool HashMergeInfo_()
        {
            if (string.IsNullOrEmpty(this.mergeContent))
            {
                return false;
            }

            try
            {
                byte[] bytes = Convert.FromBase64String(mergeContent);
                HashAlgorithm hash = new SHA1CryptoServiceProvider();
                hash.TransformBlock(bytes, 0, bytes.Length, bytes, 0);
                hash.TransformFinalBlock(bytes, 0, 0);

                mergeHashB64 = Convert.ToBase64String(hash.Hash);
            }
            catch (Exception ee)
            {
                MyLog.WritLog(ee.Message);
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Runs only when no signature exists yet. The SHA-1 value itself becomes the CMS content,
        /// and because detached is false it is embedded in the output. The signer is the
        /// certificate in the current user's personal store whose serial number equals the one in
        /// certB64. If none matches, signer stays null, the next line throws, and the error is
        /// logged with mergeSignResult left empty.
        /// </summary>
        public void SignMergeInfo()
        {
            if (!string.IsNullOrEmpty(mergeSignResult))
            {
                return;
            }

            try
            {
                //使用hash值进行sizeHashSig签名
                byte[] hash = Convert.FromBase64String(mergeHashB64);
                byte[] bytesSigner = Convert.FromBase64String(certB64);
                X509Certificate2 signerCert = new X509Certificate2(bytesSigner);


                ContentInfo content = new ContentInfo(hash);
                SignedCms signedCms = new SignedCms(content, false);
                CmsSigner signer = null;


                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);//打开

                X509Certificate2Enumerator e = store.Certificates.GetEnumerator();
                while (e.MoveNext())            //如果当前集合中存在此数字证书
                {
                    X509Certificate2 cert = e.Current;
                    if (cert.SerialNumber == signerCert.SerialNumber)
                    {
                        signer = new CmsSigner(cert);
                        break;
                    }
                }
                store.Close();

                // Only the signer's own certificate is embedded in the CMS, not its chain.
                signer.IncludeOption = X509IncludeOption.EndCertOnly;

                //对签名器使用密钥对
                signedCms.ComputeSignature(signer, false);

                Byte[] signedBytes = signedCms.Encode();                            //对分离出的签名进行编码
                mergeSignResult = Convert.ToBase64String(signedBytes);
            }
            catch (Exception ee)
            {
                MyLog.WritLog(ee.Message);
            }
        }

        /// <summary>
        /// 操作PdfSignature, 返回对所合并信息的XML
        /// </summary>
        /// <returns></returns>
        public string GetMergeXMLString()
        {
            // Element names match what LoadMergeByXML reads. fieldName comes from
            // CreateSignStamper, signContent from SignMergeInfo, and the image bytes and size from
            // the seal's picture information.
            StringBuilder sb = new StringBuilder();
            sb.Append("<signature>");
            sb.Append("<signType>").Append(signType).Append("</signType>");
            sb.Append("<signServerType>").Append(signServerType).Append("</signServerType>");
            sb.Append("<signCert>").Append(certB64).Append("</signCert>");

            sb.Append("<rect>");

            sb.Append("<x>").Append(posX).Append("</x>");
            sb.Append("<y>").Append(posY).Append("</y>");
            sb.Append("<width>").Append(seal.GetSealInfo().GetPictureInfo().Width).Append("</width>");
            sb.Append("<height>").Append(seal.GetSealInfo().GetPictureInfo().Height).Append("</height>");

            sb.Append("</rect>");

            sb.Append("<pageNo>").Append(posPage).Append("</pageNo>");
            sb.Append("<fieldName>").Append(fieldName).Append("</fieldName>");
            sb.Append("<dateTime>").Append(signDate).Append("</dateTime>");
            sb.Append("<signId>").Append(sid).Append("</signId>");

            sb.Append("<mergeRange>").Append(mergeRange).Append("</mergeRange>");
            sb.Append("<imageContent>").Append(Convert.ToBase64String(seal.GetSealInfo().GetPictureInfo().GetPicData())).Append("</imageContent>");
            sb.Append("<signContent>").Append(mergeSignResult).Append("</signContent>");
            
            sb.Append("<isCloud>").Append(isCloud).Append("</isCloud>");//云印章
            
            sb.Append("</signature>");
            return sb.ToString();                                   //将XML文档转换为字符串，并返回
        }

        /// <summary>
        /// 操作PdfSignature,记录所合并信息
        /// </summary>
        /// <param name="?"></param>
        public int LoadMergeByXML(XmlElement merge)
        {
            // Returns 0, or 9 on any exception, after logging it. The coordinates must be whole
            // numbers here: a value such as 100.5 from GetMergeXMLString's float output throws
            // FormatException and gives 9. Width and height must fit Int16, and mergeRange must
            // fit Int32. The SHA1_RSA algorithm is set only after every field loads without error.
            try
            {
                string text = XmlUtil.GetElementText(merge, "signCert");
                if (!string.IsNullOrEmpty(text))
                {
                    certB64 = text;
                }

                // The rect element is looked up once and then searched for x, y, width and height.
                XmlElement rect = XmlUtil.GetElement(merge, "rect");
                text = XmlUtil.GetElementText(rect, "x");
                if (!string.IsNullOrEmpty(text))
                {
                    posX = Convert.ToInt32(text);
                }
                text = XmlUtil.GetElementText(rect, "y");
                if (!string.IsNullOrEmpty(text))
                {
                    posY = Convert.ToInt32(text);
                }
                text = XmlUtil.GetElementText(rect, "width");
                if (!string.IsNullOrEmpty(text))
                {
                    seal.GetSealInfo().GetPictureInfo().SetWidth(Convert.ToInt16(text));
                }
                text = XmlUtil.GetElementText(rect, "height");
                if (!string.IsNullOrEmpty(text))
                {
                    seal.GetSealInfo().GetPictureInfo().SetHeight(Convert.ToInt16(text));
                }
                text = XmlUtil.GetElementText(merge, "pageNo");
                if (!string.IsNullOrEmpty(text))
                {
                    posPage = text;
                }
                text = XmlUtil.GetElementText(merge, "fieldName");
                if (!string.IsNullOrEmpty(text))
                {
                    fieldName = text;
                }
                text = XmlUtil.GetElementText(merge, "dateTime");
                if (!string.IsNullOrEmpty(text))
                {
                    signDate = text;
                }
                text = XmlUtil.GetElementText(merge, "signId");
                if (!string.IsNullOrEmpty(text))
                {
                    sid = text;
                }
                text = XmlUtil.GetElementText(merge, "mergeRange");
                if (!string.IsNullOrEmpty(text))
                {
                    mergeRange = Convert.ToInt32(text);
                }
                text = XmlUtil.GetElementText(merge, "imageContent");
                if (!string.IsNullOrEmpty(text))
                {
                    seal.GetSealInfo().GetPictureInfo().SetPicData(Convert.FromBase64String(text));
                }
                text = XmlUtil.GetElementText(merge, "signContent");
                if (!string.IsNullOrEmpty(text))
                {
                    mergeSignResult = text;
                }
                text = XmlUtil.GetElementText(merge, "signType");
                if (!string.IsNullOrEmpty(text))
                {
                    signType = Convert.ToInt32(text);
                }
                text = XmlUtil.GetElementText(merge, "isCloud");
                if (!string.IsNullOrEmpty(text))
                {
                    isCloud = Convert.ToInt32(text);
                }


                // Forcing SHA1_RSA means a later GetHashFromMergeInfo call on this instance does
                // not return early.
                signatureAlgorithm = "SGD_SHA1_RSA";
            }
            catch (Exception ee)
            {
                MyLog.WritLog(ee.Message);
                return 9;
            }

            return 0;
        }

    }
}
