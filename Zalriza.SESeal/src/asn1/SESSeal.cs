/*
 * Holds an electronic seal as two parts, the seal information (SESSealInfo) and the signature over
 * it (SESSignInfo), and converts it both ways between a two-element DER sequence and XML. ASN.1
 * input goes through the static GetInstance overloads into the private sequence constructor, which
 * hands each element to that part's own GetInstance. The LoadBy* methods parse XML and let each
 * part read its own elements, seal information first. They return 0 on success, 3 or 4 when the
 * seal information or signature part fails, 2 when no eseal element is found, and 9 on any
 * exception. The ToXML methods build the reverse, appending seal information before signature.
 */
using System;
using Org.BouncyCastle.Asn1;
using System.Xml;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    /// <summary>
    /// Both parts are public fields and are also reachable through the Get/Set pairs. The
    /// parameterless constructor fills them with empty parts, so the LoadBy* methods can call into
    /// them at once without null checks.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 印章信息
    /// </summary>
    public class SESSeal : Asn1Encodable
    {
        /// <summary>
        /// 印章头信息
        /// </summary>
        public SESSealInfo esealInfo;

        /// <summary>
        /// 印章数据签名信息
        /// </summary>
        public SESSignInfo signInfo;

        /// <summary>
        /// 印章原始数据(base64字符串,有时只有signInfo里的内容)
        /// </summary>
        public string seSealData;

        /// <summary>
        /// 获取印章头信息
        /// </summary>
        /// <returns>印章头信息</returns>
        public SESSealInfo GetSealInfo() {
            return this.esealInfo;
        }

        /// <summary>
        /// 设置印章头信息
        /// </summary>
        /// <param name="sealInfo">印章头信息</param>
        public void SetSealInfo(SESSealInfo sealInfo)
        {
            this.esealInfo = sealInfo;
        }

        /// <summary>
        /// 获取印章数据签名信息
        /// </summary>
        /// <returns>印章数据签名信息</returns>
        public SESSignInfo GetSignInfo()
        {
            return this.signInfo;
        }

        /// <summary>
        /// 设置印章数据签名信息
        /// </summary>
        /// <param name="signInfo">印章数据签名信息</param>
        public void SetSignInfo(SESSignInfo signInfo)
        {
            this.signInfo = signInfo;
        }

        /// <summary>
        /// 获取完整的印章数据
        /// </summary>
        /// <returns>完整的印章数据</returns>
        public string GetSESealData() {
            // Builds the XML again from the two parts on each call instead of returning the stored
            // seSealData field, so the text reflects any Set calls made after loading.
            return ToXMLString();
        }

        public override Asn1Object ToAsn1Object()
        {
            // The order, seal information then signature, is the order the sequence constructor
            // reads back by index; swapping it here would break a decode of this encoding.
            return new DerSequence(esealInfo, signInfo);
        }

        /// <summary>
        /// Unwraps the tagged object into a sequence, explicitly or implicitly as the flag says,
        /// and reuses the object overload.
        /// </summary>
        public new static SESSeal GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }

        /// <summary>
        /// SESSeal构造函数
        /// </summary>
        public SESSeal()
        {
            // Empty parts are created because every LoadBy* method calls esealInfo and signInfo
            // directly.
            this.esealInfo = new SESSealInfo();
            this.signInfo = new SESSignInfo();
        }

        public static new SESSeal GetInstance(object obj)
        {
            // An existing SESSeal is returned as it is and null maps to null; anything else must
            // convert to an Asn1Sequence, otherwise Asn1Sequence.GetInstance throws.
            if (obj is SESSeal)
            {
                return (SESSeal)obj;
            }
            if (obj == null)
            {
                return null;
            }
            return new SESSeal(Asn1Sequence.GetInstance(obj));
        }

        private SESSeal(Asn1Sequence seq)
        {
            // Exactly two elements are accepted; for example, a three-element sequence throws
            // ArgumentException with "Bad sequence size: 3" before any field is set.
            if (seq.Count != 2)
            {
                throw new ArgumentException("Bad sequence size: " + seq.Count);
            }
            esealInfo = SESSealInfo.GetInstance(seq[0]);
            signInfo = SESSignInfo.GetInstance(seq[1]);
        }

        /// <summary>
        /// Stores the given parts without a null check; ToXML and the LoadBy* methods dereference
        /// both parts.
        /// </summary>
        public SESSeal
            (
                SESSealInfo esealInfo,
                SESSignInfo signInfo)
        {
            this.esealInfo = esealInfo;
            this.signInfo = signInfo;
        }

        /// <summary>
        /// 从签章XML数据中加载出一个完整的印章数据.
        /// </summary>
        /// <param name="sealData">印章数据XML</param>
        /// <param name="wmEle">水印XML</param>
        public int LoadByXML(string sealData, XmlElement wmEle) {
            // Delegates with isBlock 0, which is passed on to the seal information part for its
            // picture load.
            return LoadByXML(sealData, wmEle, 0);
        }

        /// <summary>
        /// 从base64编码的印章数据XML加载出一个完整的印章数据.
        /// </summary>
        /// <param name="sealDataBase64">印章数据XML base64字符串</param>
        public int LoadByBase64XML(string sealDataBase64, XmlElement wmEle, int isBlock)
        {
            try
            {
                // The argument is base64 of UTF-8 XML; invalid base64 throws FormatException,
                // which the catch below reports as 9.
                byte[] bytes = Convert.FromBase64String(sealDataBase64);
                //实例化一个xml处理对象
                XmlDocument doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities named in the
                // document.
                doc.XmlResolver = null;
                //加载xml数据
                doc.LoadXml(System.Text.Encoding.UTF8.GetString(bytes));

                // 获取根元素.
                XmlElement root = doc.DocumentElement;

                // 加载印章信息.
                if (esealInfo.LoadByXML(root, wmEle, isBlock) > 0)
                {
                    // 3 covers every nonzero code from the seal information part, for example its
                    // 2 when neither esealInfo nor SESSealInfo is found under the root.
                    return 3;
                }

                // 加载印章数据签名.
                if (signInfo.LoadByXML(root) > 0)
                {
                    // In this overload any nonzero result from the signature part fails the load.
                    return 4;
                }

                // The stored data is the base64 text that was passed in, and it is stored only
                // after both parts have loaded.
                this.seSealData = sealDataBase64;

            }
            catch (Exception ex)
            {
                // Any exception, malformed XML included, is logged and reported as 9; parts that
                // loaded before the failure keep their new values.
                MyLog.WritLog("SESSeal类中,函数LoadByXML异常:" + ex.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        /// 从签章XML数据中加载出一个完整的印章数据.
        /// </summary>
        /// <param name="sealData">印章数据XML</param>
        public int LoadByXML(string sealData,XmlElement wmEle, int isBlock)
        {
            try
            {

                //实例化一个xml处理对象
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                //加载xml数据
                doc.LoadXml(sealData);

                // 获取根元素.
                XmlElement root = doc.DocumentElement;

                // 加载印章信息.
                if (esealInfo.LoadByXML(root, wmEle, isBlock) > 0)
                {
                    return 3;
                }

                // 加载印章数据签名.
                if (signInfo.LoadByXML(root) > 0 && !string.IsNullOrEmpty(XmlUtil.GetElementText(root, "signData")))
                {
                    return 4;
                }
                // Unlike the base64 overload, this keeps the raw XML string.
                this.seSealData = sealData;

            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSeal类中,函数LoadByXML异常:" + ex.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        /// 从签章XML数据中加载一个完整的印章数据.
        /// </summary>
        /// <param name="documentElement">eseal节点</param>
        public int LoadByXML(XmlElement documentElement, XmlElement wmEle, int isBlock)
        {
            try
            {
                // 获取根元素.
                XmlElement root = XmlUtil.GetElement(documentElement, "eseal");
                if (root == null)
                {
                    // Only this overload returns 2, when XmlUtil.GetElement finds no eseal element
                    // from the given starting element.
                    return 2;
                }

                // 加载印章信息.
                if (esealInfo.LoadByXML(root, wmEle, isBlock) > 0)
                {
                    return 3;
                }

                // 加载印章数据签名.
                if (signInfo.LoadByXML(root) > 0)
                {
                    // This overload leaves seSealData unchanged, even on success.
                    return 4;
                }
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSeal类中,函数LoadByXML异常:" + ex.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        /// 校验旧版本格式的印章数据XML,并确保印章信息对象存在.
        /// </summary>
        /// <param name="xmlData">印章数据XML</param>
        public int LoadByOldSESealXML(string xmlData)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // The parse only checks that the text is well-formed XML; malformed text throws
                // and yields 9, and no values are read from the document.
                doc.LoadXml(xmlData);
                // Missing parts are recreated so that later ToXML calls do not meet null; existing
                // parts are kept with their current values.
                if (esealInfo == null)
                {
                    esealInfo = new SESSealInfo();
                }

                if (signInfo == null)
                {
                    signInfo = new SESSignInfo();
                }
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSeal类中,函数LoadByXML异常:" + ex.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        /// 旧版本格式的&lt;SESeal&gt;XML元素值数据(返回空字符串)
        /// </summary>
        /// <returns>空字符串</returns>
        public string ToOldSESealXMLString()
        {
            return "";
        }

        /// <summary>
        /// 打包成一个&lt;SESeal&gt;XML元素节点
        /// </summary>
        /// <returns>&lt;SESeal&gt;XML元素节点</returns>
        public XmlElement ToXML()
        {
            // The element belongs to this private document and is never attached as its root; a
            // caller must import it with ImportNode before appending it to another document.
            XmlDocument doc = new XmlDocument();
            XmlElement element = doc.CreateElement("SESeal");
            element.AppendChild(esealInfo.ToXML(doc));
            element.AppendChild(signInfo.ToXML(doc));
            return element;
        }

        /// <summary>
        /// 打包成一个&lt;eseal&gt;XML元素节点
        /// </summary>
        /// <returns>&lt;eseal&gt;XML元素节点</returns>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            // Created in the caller's document, so the caller can append it there directly; this
            // variant is named eseal, not SESeal.
            XmlElement element = xmlDoc.CreateElement("eseal");
            element.AppendChild(esealInfo.ToXML(xmlDoc));
            element.AppendChild(signInfo.ToXML(xmlDoc));
            return element;
        }

        /// <summary>
        /// 打包成一个&lt;SESeal&gt;XML元素值数据
        /// </summary>
        /// <returns>&lt;SESeal&gt;XML元素值数据</returns>
        public string ToXMLString()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement element = xmlDoc.CreateElement("SESeal");
            element.AppendChild(esealInfo.ToXML(xmlDoc));
            element.AppendChild(signInfo.ToXML(xmlDoc));
            xmlDoc.AppendChild(element);
            // Returns the children's markup, seal information then signature, between hand-written
            // SESeal tags with no XML declaration; attributes on the element itself would not
            // appear in this text.
            return "<SESeal>"+element.InnerXml+"</SESeal>";
        }
    }
}
