/*
 * Parses a complete signing request from an XML string into its own fields and into the file,
 * certificate and seal parameter objects it owns. Top-level values are read first because the file
 * section needs signType. Then file and cert are loaded, both required, followed by seal, which is
 * optional and otherwise defaulted. Each section's failure collapses into one code: 5102 for file,
 * 5103 for cert and 5104 for seal, plus 5100 for an empty string and 5101 for malformed XML or any
 * thrown conversion. For server type 3 it also writes two URLs into process-wide static fields.
 */
using System;
using System.Security.Cryptography;
using System.Xml;

namespace TeldeZo.pdfsign.param
{
    /**
    * <p><b>Title:</b><i>基本签名参数</i></p>
    * <p>Description: 包含PDF签名方式，为本地签名，云签名，还是远程签名</p>
    * <p>Description: 包含印章，证书，待签名原文信息</p>
    */
    public class ParamSign
    {


        /**
        * 签名方式，区分签章，和添加坐标
        * 本地：1,2,3,(5)
        * 远程：1,2,3
        */
        private int signType;
        /**
        * 签名服务端类型：
        * 0 本地签名
        * 1 e-sign远端服务
        * 2 明码远端服务
        * 3 GA3电子印章服务
        */
        private int signServerType;
        /**
         * 如果是本地签名通过此属性判断是本地密码机还是本地证书签名
         */
        private bool isNetSign;
        /**
        * 待签名原文参数类
        */
        private ParamFile file;
        /**
        * 数字证书参数类
        */
        private ParamCert cert;
        /**
        * 印章参数类
        */
        private ParamSeal seal;

        private String sId;

        //摘要签名返回参数
        private String signedAttrB64;
        //签名时间参数
        private String signDate;

        public Int32 SignServerType
        {
            get { return signServerType; }
        }

        public String SId
        {
            get { return sId; }
            set { sId = value; }
        }

        public String SignedAttrB64
        {
            get { return signedAttrB64; }
        }

        public String SignDate
        {
            get { return signDate; }
        }



        public Int32 SignType
        {
            get { return signType; }
        }

        public Boolean IsNetSign
        {
            get { return isNetSign; }
            set { isNetSign = value; }
        }

        public ParamCert Cert
        {
            get { return cert; }
        }
        public ParamFile File
        {
            get { return file; }
        }
        public ParamSeal Seal
        {
            get { return seal; }
        }
        /// <summary>  
        ///无参构造函数，默认签名类型为本地签名  
        /// </summary>   
        public ParamSign()
        {
            signType = 1;
            file = new ParamFile();
            cert = new ParamCert();
        }

        /**
         * @Title: LoadByXML
         * @Description: 将xml数据转换到当前对象实例
         * @param xmlString
         * @return
         */
        public int LoadByXML(String xmlString)
        {
            if (String.IsNullOrEmpty(xmlString))
            {
                return 5100;
            }
            XmlDocument document = new XmlDocument();
            // Setting XmlResolver to null stops the parser from fetching external DTDs or entities
            // named in the request.
            document.XmlResolver = null;
            try
            {
                document.LoadXml(xmlString);
                XmlElement xmlElement = document.DocumentElement;

                //签名方式，区分签章，和添加坐标
                String temp = Zalriza.SESeal.XmlUtil.GetElementText(xmlElement, "signType");
                if (!String.IsNullOrEmpty(temp))
                {
                    // A missing signType keeps the constructor's value of 1.
                    signType = Convert.ToInt32(temp);
                }

                //签名服务类型
                temp = Zalriza.SESeal.XmlUtil.GetElementText(xmlElement, "signServerType");
                if (!String.IsNullOrEmpty(temp))
                {
                    signServerType = Convert.ToInt32(temp);
                }

                //获取证书认证服务的URL地址
                if (signServerType == 3)
                {
                    temp = Zalriza.SESeal.XmlUtil.GetElementText(xmlElement, "Ga3VerifyUrl");
                    if (!String.IsNullOrEmpty(temp))
                    {
                        Zalriza.Ga3ESeal.ESealOper.VERIFY_URL = temp;
                        Zalriza.Common.MyLog.WritLog(Zalriza.Ga3ESeal.ESealOper.VERIFY_URL);
                    }

                    temp = Zalriza.SESeal.XmlUtil.GetElementText(xmlElement, "Ga3TimeStampUrl");
                    if (!String.IsNullOrEmpty(temp))
                    {
                        Zalriza.Ga3ESeal.ESealOper.TIMESTAMP_URL = temp;
                        Zalriza.Common.MyLog.WritLog(Zalriza.Ga3ESeal.ESealOper.TIMESTAMP_URL);
                    }
                }
                // 只要该参数出现，并且为true。都标示：本地进行服务端签名
                temp = Zalriza.SESeal.XmlUtil.GetElementText(xmlElement, "isNetSign");
                if (!String.IsNullOrEmpty(temp))
                {
                    // Convert.ToBoolean accepts "true" or "false" in any letter case, with
                    // surrounding whitespace allowed. Any other text throws, and the method
                    // returns 5101.
                    isNetSign = Convert.ToBoolean(temp);
                }

                // 待签名的签名属性集
                temp = Zalriza.SESeal.XmlUtil.GetElementText(xmlElement, "signedAttrB64");
                if (!String.IsNullOrEmpty(temp))
                {
                    signedAttrB64 = temp;
                }

                // 签名时间
                temp = Zalriza.SESeal.XmlUtil.GetElementText(xmlElement, "signDate");
                if (!String.IsNullOrEmpty(temp))
                {
                    signDate = temp;
                }
                // 唯一识别号
                temp = Zalriza.SESeal.XmlUtil.GetElementText(xmlElement, "sId");
                if (!String.IsNullOrEmpty(temp))
                {
                    sId = temp;
                }



                //待签名原文
                XmlElement e = Zalriza.SESeal.XmlUtil.GetElement(xmlElement, "file");
                if (e == null)
                {
                    return 5102;
                }
                // Sub-loaders return positive codes on failure, so any nonzero result from file is
                // reported only as 5102. The detail, for example 3 for a missing posX, is lost.
                if (file.LoadByXML(e, signType) > 0)
                {
                    return 5102;
                }

                //设置数字证书
                e = Zalriza.SESeal.XmlUtil.GetElement(xmlElement, "cert");
                if (e == null)
                {
                    return 5103;
                }
                if (cert.LoadByXML(e) > 0)
                {
                    return 5103;
                }

                //设置印章
                e = Zalriza.SESeal.XmlUtil.GetElement(xmlElement, "seal");
                if (e != null)
                {
                    // An existing seal is reused when LoadByXML is called again on the same
                    // instance, so values from the earlier request persist unless the new XML
                    // overwrites them.
                    if (seal == null)
                    {
                        seal = new ParamSeal();
                    }
                    if (seal.LoadByXML(e) > 0)
                    {
                        return 5104;
                    }
                }
                else {
                    //设置默认的
                    seal = new ParamSeal();
                }

            }
            catch (Exception e)
            {
                return 5101;
            }
            return 0;
        }
    }
}
