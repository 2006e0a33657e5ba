/*
 * Reads the certificate section of a signing request from an XML element into private fields and
 * exposes them through properties. LoadByXML requires an authType of 1 or 3. It takes every other
 * value only when the element is present and non-empty, so absent elements keep whatever the
 * object held before. It returns 0 on success, 1 for a missing or unsupported authType, and 9 when
 * any step throws.
 */
using System;
using System.Xml;

namespace TeldeZo.pdfsign.param
{
    /**
    * <p><b>Title:</b><i>证书参数</i></p>
    */
    public class ParamCert
    {
        private Int32 authType;
        private String mobile;
        private String userPwd;
        private String certB64;
        private String certId;

        public string CertId
        {
            get { return certId; }
            set { certId = value; }
        }

        public string CertB64
        {
            get { return certB64; }
            set { certB64 = value; }
        }

        public String AuthType
        {
            get {
                // Maps the numeric type to a code: 3 gives "pho", while 1 and the unloaded default
                // 0 both give "acc".
                return authType == 3 ? "pho" : "acc";
            }
        }

        /// <summary>
        /// Mobile and UserPwd have no setters, so LoadByXML is the only way to fill them.
        /// </summary>
        public String Mobile
        {
            get { return mobile; }
        }

        public String UserPwd
        {
            get { return userPwd; }
        }

        /**
         * @Title: LoadByXML
         * @Description: 含有返回码的XML形式转换为参数值
         * @param parent
         * @return
         */
        public int LoadByXML(XmlElement parent)
        {
            try
            {
                String authTypeStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "authType");
                if (String.IsNullOrEmpty(authTypeStr))
                {
                    return 1;
                }
                // Non-numeric text such as "x" makes Convert throw, and the catch turns that into
                // 9 rather than 1.
                authType = Convert.ToInt32(authTypeStr);
                if (authType != 1 && authType != 3)
                {
                    return 1;
                }

                String mobileStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "mobile");
                if (!String.IsNullOrEmpty(mobileStr))
                {
                    mobile = mobileStr;
                }

                String userPwdStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "userPwd");
                if (!String.IsNullOrEmpty(userPwdStr))
                {
                    userPwd = userPwdStr;
                }
                String certB64Str = Zalriza.SESeal.XmlUtil.GetElementText(parent, "certB64");
                if (!String.IsNullOrEmpty(certB64Str))
                {
                    certB64 = certB64Str;
                }
                String certIdStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "certId");
                if (!String.IsNullOrEmpty(certIdStr))
                {
                    certId = certIdStr;
                }
            }
            catch (Exception e)
            {
                return 9;
            }
            return 0;
        }

    }
 }
