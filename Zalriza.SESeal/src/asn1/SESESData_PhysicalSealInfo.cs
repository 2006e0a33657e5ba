/*
 * Carries nine text fields describing a physical seal and moves them between objects and XML.
 * LoadByXML accepts three input shapes: a PhysicalSealInfo element somewhere below the given
 * element, the field elements placed directly under it, or Base64 text that LoadByXMLStringBase64
 * decodes and reads. ToXML and ToXMLString write the fields back as a PhysicalSealInfo element
 * with nine children in a fixed order. Every loader reads and assigns all nine fields. A tag that
 * is absent therefore overwrites the earlier value with null rather than keeping it.
 */
using System;
using System.Text;
using System.Xml;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    [Serializable]
    public class SESESData_PhysicalSealInfo
    {
        /// <summary>
        /// 印章编码, 不超过 64 个字符
        /// </summary>
        public string phySealCode;
        /// <summary>
        /// 印章名称, 不超过 64 个字符
        /// </summary>
        public string phySealName;
        /// <summary>
        /// 印章批准单位, 不超过 128 个字符
        /// </summary>
        public string phyApprDept;
        /// <summary>
        /// 印章批准日期, 8 个字符，格式YYYY.M等
        /// </summary>
        public string phyApprDate;
        /// <summary>
        /// 企业名称, 企业印章如填写则需与元素 orgCodeCert 必须成对出现, 不超过256 个字符（选填）
        /// </summary>
        public string enterprise;
        /// <summary>
        /// 企业编码, 企业印章如填写则需与元素 enterprise 必须成对出现, 不超过 128 个字符（选填）
        /// </summary>
        public string orgCodeCert;
        /// <summary>
        /// 企业法人姓名，企业印章如填写则需与必填元素 orgCodeCert 必须成对出
        /// 现, 不超过 128 个字符（选填
        /// </summary>
        public string legalPerson;
        /// <summary>
        /// 印章宽度
        /// </summary>
        public string sealWidth;
        /// <summary>
        /// 印章高度
        /// </summary>
        public string sealHeight;

        /// <summary>
        /// These properties only read; the loaders assign through the public fields directly.
        /// </summary>
        public string PhySealCode
        {
            get { return phySealCode; }
        }

        public string PhySealName
        {
            get { return phySealName; }
        }

        public string PhyApprDept
        {
            get { return phyApprDept; }
        }

        public string PhyApprDate
        {
            get { return phyApprDate; }
        }

        public string Enterprise
        {
            get { return enterprise; }
        }

        public string OrgCodeCert
        {
            get { return orgCodeCert; }
        }

        public string LegalPerson
        {
            get { return legalPerson; }
        }

        public string SealWidth
        {
            get { return sealWidth; }
        }

        public string SealHeight
        {
            get { return sealHeight; }
        }

        /// <summary>
        /// Returns 0 after reading the fields, or 1 after logging any exception. The exception may
        /// come from bad Base64, bad XML, or a missing document element.
        /// </summary>
        public int LoadByXMLStringBase64(string physealinfo)
        {
            try
            {
                // Encoding.Unicode reads the bytes as UTF-16 little-endian, so Base64 of UTF-8
                // text would not decode to the intended XML here.
                string decodedString = Encoding.Unicode.GetString(Convert.FromBase64String(physealinfo));

                XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(decodedString);
                XmlElement pinfoRoot = xmlDoc.DocumentElement;
                // GetElementText searches all descendants of the document element and takes the
                // first match in document order. A field tag nested at any depth is therefore
                // still found.
                string val = XmlUtil.GetElementText(pinfoRoot, "phySealCode");
                phySealCode = val;
                val = XmlUtil.GetElementText(pinfoRoot, "phySealName");
                phySealName = val;

                val = XmlUtil.GetElementText(pinfoRoot, "phyApprDept");
                phyApprDept = val;

                val = XmlUtil.GetElementText(pinfoRoot, "phyApprDate");
                phyApprDate = val;

                val = XmlUtil.GetElementText(pinfoRoot, "enterprise");
                enterprise = val;

                val = XmlUtil.GetElementText(pinfoRoot, "orgCodeCert");
                orgCodeCert = val;

                val = XmlUtil.GetElementText(pinfoRoot, "legalPerson");
                legalPerson = val;

                val = XmlUtil.GetElementText(pinfoRoot, "sealWidth");
                sealWidth = val;

                val = XmlUtil.GetElementText(pinfoRoot, "sealHeight");
                sealHeight = val;

            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESESData_PhysicalSealInfo,加载xml异常:" + ex.Message);
                return 1;
            }

            return 0;
        }
        /// <summary>
        /// Returns 0 on success, 1 after a logged exception, and 2 when the Base64 fallback fails.
        /// For &lt;extDatas&gt;&lt;PhysicalSealInfo&gt;…&lt;/PhysicalSealInfo&gt;&lt;/extDatas&gt;,
        /// proot becomes the inner element. For
        /// &lt;PhysicalSealInfo&gt;&lt;phySealCode&gt;…&lt;/phySealCode&gt;…&lt;/PhysicalSealInfo&gt;,
        /// the first lookup misses because GetElementsByTagName never returns root itself. The
        /// phySealCode lookup then succeeds and proot becomes root. For
        /// &lt;data&gt;text&lt;/data&gt;, both lookups miss and the text is decoded as Base64.
        /// </summary>
        public int LoadByXML(XmlElement root)
        {
            try
            {
                //PhysicalSealInfo
                XmlElement proot = XmlUtil.GetElement(root, "PhysicalSealInfo");
                if (proot == null)
                {
                    XmlElement es = XmlUtil.GetElement(root, "phySealCode");
                    if (es == null)
                    {
                        // InnerText joins every text node beneath root. The fallback returns here,
                        // so the field reads below are skipped on this path.
                        string s = root.InnerText;
                        if ((LoadByXMLStringBase64(s)) > 0) return 2;
                        return 0;
                    }
                    else proot = root;

                }
                // Each GetElementText call returns null for a missing tag, so all nine fields are
                // replaced on every load.
                string val = XmlUtil.GetElementText(proot, "phySealCode");
                phySealCode = val;
                val = XmlUtil.GetElementText(proot, "phySealName");
                phySealName = val;

                val = XmlUtil.GetElementText(proot, "phyApprDept");
                phyApprDept = val;

                val = XmlUtil.GetElementText(proot, "phyApprDate");
                phyApprDate = val;

                val = XmlUtil.GetElementText(proot, "enterprise");
                enterprise = val;

                val = XmlUtil.GetElementText(proot, "orgCodeCert");
                orgCodeCert = val;

                val = XmlUtil.GetElementText(proot, "legalPerson");
                legalPerson = val;

                val = XmlUtil.GetElementText(proot, "sealWidth");
                sealWidth = val;

                val = XmlUtil.GetElementText(proot, "sealHeight");
                sealHeight = val;

            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESESData_PhysicalSealInfo,加载xml异常:" + ex.Message);
                return 1;
            }

            return 0;
        }
        /// <summary>
        /// Builds the same nine children as ToXML. The element serves only to produce escaped child
        /// markup, which is then wrapped in literal PhysicalSealInfo tags. Nothing is added to
        /// xmlDoc.
        /// </summary>
        public string ToXMLString(XmlDocument xmlDoc)
        {

            XmlElement pl = xmlDoc.CreateElement("PhysicalSealInfo");

            XmlElement phySealCodeEle = xmlDoc.CreateElement("phySealCode");
            // The append order fixes the output order: code, name, dept, date, enterprise,
            // orgCodeCert, legalPerson, width, height.
            phySealCodeEle.InnerText = phySealCode;
            pl.AppendChild(phySealCodeEle);

            XmlElement phySealNameEle = xmlDoc.CreateElement("phySealName");
            phySealNameEle.InnerText = phySealName;
            pl.AppendChild(phySealNameEle);

            XmlElement phyApprDeptEle = xmlDoc.CreateElement("phyApprDept");
            phyApprDeptEle.InnerText = phyApprDept;
            pl.AppendChild(phyApprDeptEle);

            XmlElement phyApprDateEle = xmlDoc.CreateElement("phyApprDate");
            phyApprDateEle.InnerText = phyApprDate;
            pl.AppendChild(phyApprDateEle);

            XmlElement enterpriseEle = xmlDoc.CreateElement("enterprise");
            enterpriseEle.InnerText = enterprise;
            pl.AppendChild(enterpriseEle);

            XmlElement orgCodeCertEle = xmlDoc.CreateElement("orgCodeCert");
            orgCodeCertEle.InnerText = orgCodeCert;
            pl.AppendChild(orgCodeCertEle);

            XmlElement legalPersonEle = xmlDoc.CreateElement("legalPerson");
            legalPersonEle.InnerText = legalPerson;
            pl.AppendChild(legalPersonEle);

            XmlElement sealWidthEle = xmlDoc.CreateElement("sealWidth");
            sealWidthEle.InnerText = sealWidth;
            pl.AppendChild(sealWidthEle);

            XmlElement sealHeigthEle = xmlDoc.CreateElement("sealHeight");
            sealHeigthEle.InnerText = sealHeight;
            pl.AppendChild(sealHeigthEle);

            // InnerXml serializes the children with the text escaped. The wrapper is added by
            // concatenation, so the result is one complete element as text.
            return "<PhysicalSealInfo>" + pl.InnerXml + "</PhysicalSealInfo>";
        }

        /// <summary>
        /// Returns a detached element that the caller must append, as SESESData.ToXML does. Passing
        /// this element back to LoadByXML takes the direct-children path, because the
        /// PhysicalSealInfo lookup skips root itself.
        /// </summary>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {

            XmlElement pl = xmlDoc.CreateElement("PhysicalSealInfo");

            XmlElement phySealCodeEle = xmlDoc.CreateElement("phySealCode");
            phySealCodeEle.InnerText = phySealCode;
            pl.AppendChild(phySealCodeEle);

            XmlElement phySealNameEle = xmlDoc.CreateElement("phySealName");
            phySealNameEle.InnerText = phySealName;
            pl.AppendChild(phySealNameEle);

            XmlElement phyApprDeptEle = xmlDoc.CreateElement("phyApprDept");
            phyApprDeptEle.InnerText = phyApprDept;
            pl.AppendChild(phyApprDeptEle);

            XmlElement phyApprDateEle = xmlDoc.CreateElement("phyApprDate");
            phyApprDateEle.InnerText = phyApprDate;
            pl.AppendChild(phyApprDateEle);

            XmlElement enterpriseEle = xmlDoc.CreateElement("enterprise");
            enterpriseEle.InnerText = enterprise;
            pl.AppendChild(enterpriseEle);

            XmlElement orgCodeCertEle = xmlDoc.CreateElement("orgCodeCert");
            orgCodeCertEle.InnerText = orgCodeCert;
            pl.AppendChild(orgCodeCertEle);

            XmlElement legalPersonEle = xmlDoc.CreateElement("legalPerson");
            legalPersonEle.InnerText = legalPerson;
            pl.AppendChild(legalPersonEle);

            XmlElement sealWidthEle = xmlDoc.CreateElement("sealWidth");
            sealWidthEle.InnerText = sealWidth;
            pl.AppendChild(sealWidthEle);

            XmlElement sealHeigthEle = xmlDoc.CreateElement("sealHeight");
            sealHeigthEle.InnerText = sealHeight;
            pl.AppendChild(sealHeigthEle);

            // The element has no attributes, so its OuterXml would match the string built by
            // ToXMLString.
            return pl;
        }
    }
}
