/*
 * Talks to the seal server for one signing job, holding a ParamSign and a Signature built from it.
 * Each XML action builds an inDatas request from those, from the optional pay account and from the
 * static SystemConfig settings, and posts it with HttpUtil.PostResponse. It then maps the outDatas
 * retcode to a SealRes code and on success writes results back into the Signature. That shared
 * Signature sets the order of calls: GetCertFromServer fills CertB64, which GetSealFromServer and
 * UploadSealToServer send. SignFromServer fills SignResult, which AddSignToServer sends, and
 * AddSignToServer stores the returned signID, which UpdateSignToServer then sends. The JSON
 * methods post URL-encoded name=value pairs with PostJsonResponse, read the Code field, and return
 * null, false, text or small integers instead of SealRes codes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Drawing.Imaging;
using System.Xml;
using System.Security;

using Zalriza.Ga3ESeal;
using Zalriza.Common;
using XmlUtil = Zalriza.SESeal.XmlUtil;

using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Security.Cryptography;
using Newtonsoft.Json; 

using TeldeZo.server;
using TeldeZo.server.util;
using TeldeZo.server.config;
using TeldeZo.server.zySsl;
using TeldeZo.server.zySsl.crypto;
using TeldeZo.pdfsign;
using TeldeZo.pdfsign.config;
using TeldeZo.pdfsign.param;
using TeldeZo.pdfsign.pdf;
using Newtonsoft.Json.Linq;

namespace TeldeZo.server
{
    public class CloudServer
    {
        /// <summary>
        /// Caller's input; it is null after the parameterless constructor, and then every request
        /// builder that reads it throws NullReferenceException.
        /// </summary>
        private ParamSign paramSign;
        /// <summary>
        /// Built in each constructor that takes parameters, then read and filled by the request
        /// builders and parsers, so it carries state from one server call to the next.
        /// </summary>
        private Zalriza.SESeal.Signature signature;

        //新的签名和防伪电子公章用的账户
        private string esignAccount;
        /// <summary>
        /// Set only by the constructors that take an esign account; when both values are non-empty
        /// they replace the certificate's mobile and password as payAccount and payPwd.
        /// </summary>
        private string esignPwd;

        /// <summary>
        /// Exposes the Signature so callers can read what the server calls filled in, such as
        /// CertB64, SignResult and Sid.
        /// </summary>
        public Zalriza.SESeal.Signature SignInfo
        {
            get { return signature;  }
        }

        public ParamSign ParamSign
        {
            get { return paramSign; }
        }

        /// <summary>
        /// Leaves every field null, so the instance methods that read paramSign or signature have
        /// nothing to build a request from; the static methods need no instance at all.
        /// </summary>
        public CloudServer()
        {

        }

        /// <summary>
        /// 不带电子签名账户的构造函数
        /// </summary>
        /// <param name="param"></param>
        /// <param name="algType"></param>
        public CloudServer(ParamSign param, int algType)
        {
            // The Signature takes its type, position, certificate, seal data and SId from the
            // parameters. esignAccount and esignPwd stay null, so ESign_Server requests fall back
            // to the certificate's mobile and password.
            paramSign = param;
            signature = new Zalriza.SESeal.Signature(param.SignType, algType,
                param.File.PosPage, param.File.PosType, param.File.PosX,
                param.File.PosY, param.Cert.CertB64, param.Cert.CertId,
                param.Seal.SealData, param.SId);
        }

        /// <summary>
        /// 电子签名要求
        /// </summary>
        /// <param name="param"></param>
        /// <param name="algType"></param>
        /// <param name="esignAccount"></param>
        /// <param name="esignPwd"></param>
        public CloudServer(ParamSign param, int algType, string esignAccount, string esignPwd)
        {
            paramSign = param;
            this.esignAccount = esignAccount;
            this.esignPwd = esignPwd;
            signature = new Zalriza.SESeal.Signature(param.SignType, algType,
                param.File.PosPage, param.File.PosType, param.File.PosX,
                param.File.PosY, param.Cert.CertB64, param.Cert.CertId,
                param.Seal.SealData, param.SId);

            // Only this constructor copies SignServerType and SignDate; a non-empty SignDate is
            // then sent as signDate by CreateSignRequest.
            signature.SignServerType = paramSign.SignServerType;
            signature.SignDate = param.SignDate;
        }

        /// <summary>
        /// 构造验证电子签名时要求的数据
        /// </summary>
        /// <param name="param"></param>
        /// <param name="esignAccount"></param>
        /// <param name="esignPwd"></param>
        public CloudServer(ParamSign param, string esignAccount, string esignPwd)
        {
            paramSign = param;
            this.esignAccount = esignAccount;
            this.esignPwd = esignPwd;
            // For verification: the Signature gets only the sign type, the page and the x/y
            // position, with no certificate, seal or position type.
            signature = new Zalriza.SESeal.Signature(param.SignType,
            param.File.PosPage, param.File.PosX, param.File.PosY);
        }


        //将值转为可放入 XML 元素内容的文本
        private static string EscapeXml(object value)
        {
            // Convert.ToString turns null into an empty string, and Escape replaces the XML
            // special characters, e.g. a&b<c becomes a&amp;b&lt;c, so user text stays element
            // content.
            return SecurityElement.Escape(Convert.ToString(value));
        }

        //构造查看证书时要求的数据
        private string CreateCertRequest()
        {
            //getUserCert.action
            //请求方式：https协议，基于HTTP的POST 
            //采用信令交互framework编码格式，参数如下：
            //	参数 	<inDatas>
            //             <account></account>
            //             <password></password>
            //             <identifyMode></identifyMode>
            //             <payAccount></payAccount>
            //             <payPwd></payPwd>
            //             <signType></signType>
            //           </inDatas>
            //参数说明：account:账号  password：密码    identifyMode：验证模式
            //          payAccount  支付账号，如果配置外网环境取参数 （如果没有配置外网账户体系 不填） 
            //          payPwd     支付账号账户密码，如果配置外网环境取参数 （如果没有配置外网账户体系 不填）
            //          signType   签名类型，值为 RSA或者SM2 （如果没有配置外网账户体系 不填） 
            //返回Http Response body内容格式XML/Json。
            //采用信令交互framework XML格式,参数如下:
            //	参数	    <outDatas>
            //			      <retcode>0</retcode> 
            //			      <retdesc></retdesc>
            //			      <Cert></Cert>
            //		    </outDatas>
            //参数说明：Cert:签名证书
            //返回码（retcode）说明： 0 表示校验成功，1 表示用户名不存在 2 表示密码错误 4 该账户绑定终端为空
            //返回消息（retdesc）说明： 用于解释返回码,出现非 0 结果返回码此信息才有效。


            StringBuilder request = new StringBuilder();
            // Account, password and identifyMode come from the certificate parameters and are
            // always sent; the remaining elements are added only on an ESign_Server.
            request.Append("<inDatas>");
            request.Append("<account>").Append(EscapeXml(paramSign.Cert.Mobile)).Append("</account>");
            request.Append("<password>").Append(EscapeXml(paramSign.Cert.UserPwd)).Append("</password>");
            request.Append("<identifyMode>").Append(EscapeXml(paramSign.Cert.AuthType)).Append("</identifyMode>");
            //如果使用 外网的 服务器则需要下面的参数 
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.ESign_Server)
            {
                //如果已经输入了 支付账号和支付密码 则使用这个字段 
                if (!String.IsNullOrEmpty(esignAccount) && !String.IsNullOrEmpty(esignPwd))
                {
                    // Both esign values must be non-empty. For example, with an account but an
                    // empty password, the certificate's mobile and password are sent as payAccount
                    // and payPwd instead.
                    request.Append("<payAccount>").Append(EscapeXml(esignAccount)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(esignPwd)).Append("</payPwd>");
                }
                else
                {
                    request.Append("<payAccount>").Append(EscapeXml(paramSign.Cert.Mobile)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(paramSign.Cert.UserPwd)).Append("</payPwd>");
                }
                //如果是外网则需要输入证书类型 
                //SM2类型
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    // SM2 only for SGD_SM3_SM2; every other configured algorithm is reported as
                    // RSA.
                    request.Append("<signType>").Append("SM2").Append("</signType>");
                }
                //RSA类型
                else
                {
                    request.Append("<signType>").Append("RSA").Append("</signType>");
                }
            }
            request.Append("</inDatas>");
            // Always non-empty, since it holds at least the inDatas tags.
            return request.ToString();
        }

        //构造查看印章时要的数据集
        private string CreateSealRequest()
        {
            //	getSealList.action
            //请求方式：https协议，基于HTTP的POST 
            //采用信令交互framework编码格式，参数如下：
            //	参数	<inDatas>
            //             <userCert></userCert>
            //             <signType></signType>
            //       </inDatas>
            //参数说明：userCert:Base64编码后的用户证书    signType    签名类型，值为 RSA或者SM2 （如果没有配置外网账户体系 不填） 
            //返回Http Response body内容格式XML/Json。

            //采用信令交互framework XML格式
            //	参数	<outDatas>
            //			    <retcode>0</retcode>
            //			    <retdesc></retdesc>
            //			    <sealList>
            //				    <seal>
            //					    <sealID></sealID> 
            //                      <type>1</type>
            //					    <createTime></createTime>
            //					    <expire></expire>
            //					    <sealStatus>0</sealStatus>
            //                      <compID></compID>	
            //					    <Photo>Base64格式印章图片</Photo>
            //					    <picformat>PNG</picformat> 大小写的png或jpg
            //					    <Width>280</Width> 
            //					    <Height>280</Height>
            //				    </seal>
            //			    </sealList>
            //			    <sealNum>1</sealNum>
            //		    </outDatas>
            //参数说明：sealList	印章列表
            //          sealID		印章ID
            //          type		印章类型，1公章，2私章，3手写签名
            //          createTime	印章创建时间
            //          expire		证书有效期
            //          sealStatus	印章状态，0正常，1不可用 
            //          compID     	使用印章的机构
            //          Photo		Base64编码后印章图片文件
            //          sealNum		印章个数

            //返回码（retcode）说明： 0 表示成功，1 表示验证错误 2 表示验证错误，报文中用户证与系统记录严重不符 4 签名不合法。
            //返回消息（retdesc）说明： 用于解释返回码,出现非 0 结果返回码此信息才有效。

            StringBuilder request = new StringBuilder();
            request.Append("<inDatas>");
            // CertB64 comes from the constructor's certificate or from ParseCertResponse, so
            // without a certificate in the parameters GetCertFromServer has to run first.
            request.Append("<userCert>").Append(EscapeXml(signature.CertB64)).Append("</userCert>");
            // signType is added only on ESign_Server, with the same SM2/RSA choice as in the
            // certificate request.
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.ESign_Server)
            {
                //SM2类型
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<signType>").Append("SM2").Append("</signType>");
                }
                //RSA类型
                else
                {
                    request.Append("<signType>").Append("RSA").Append("</signType>");
                }
            }
            request.Append("</inDatas>");
            return request.ToString();
        }

        //构造添加印章时要的数据集
        private string CreateSignRequest()
        {
            //	addSignRecord.action
            //请求方式：https协议，基于HTTP的POST 
            //采用信令交互framework编码格式,参数如下
            //	参数  	        <inDatas>
            //                      <signID></signID>
            //			            <certID></certID>
            //			            <sesealId></sesealId> 
            //                      <signDate></signDate> 
            //                      <signature></signature>
            //			            <fileName></fileName>
            //			            <fileDigist></fileDigist>
            //                      <account></account>
            //                      <password></password>
            //			            <payAccount></payAccount>
            //			            <payPwd></payPwd>
            //                      <serverType></serverType>
            //		            </inDatas>
            //参数说明：signID 签名记录id 
            //          certID证书序列号
            //          sesealId印章记录编号
            //          signature 服务端返回签名数据,仅当恢复业务或者对服务端没有印章时 必须传入前端客户签名结果 
            //          fileName签名文件名
            //          fileDigist对签名文件做 Hash 并Base64 编码，Hash 使用的算法为 SHA256，使用的摘要模式（Padding Schema） 为 PKCS7-v1.5
            //          signDate 签名时间
            //          account 账号名称
            //          password 账号登录密码
            //          payAccount支付账号，如果配置外网环境取参数（如果没有配置外网账户体系不填）
            //          payPwd支付账号账户密码，如果配置外网环境取参数（如果没有配置外网账户体系不填）
            //          serverType 签名类型,值为 RSA或者SM2 （如果没有配置外网账户体系不填） 
            //返回Http Response body内容格式XML/Json。
            //采用信令交互framework XML格式
            //	参数	            <outDatas>
            //				            <retcode>0</retcode>
            //				            <retdesc></retdesc>
            //				            <signID></signID>
            //				        </outDatas>
            //返回消息（retdesc）说明： 用于解释返回码,出现非 0 结果返回码此信息才有效。


            StringBuilder request = new StringBuilder();
            request.Append("<inDatas>");
            // signID, signDate, signature and fileDigist are optional and left out when empty;
            // certID, sesealId and fileName are always written, as empty elements if null.
            if (!string.IsNullOrEmpty(signature.Sid))
            {
                // Present after AddSignToServer has stored the returned signID; UpdateSignToServer
                // uses it to name the same record.
                request.Append("<signID>").Append(EscapeXml(signature.Sid)).Append("</signID>");
            }
            request.Append("<certID>").Append(EscapeXml(signature.CertId)).Append("</certID>");
            request.Append("<sesealId>").Append(EscapeXml(signature.SealId)).Append("</sesealId>");
            if (!string.IsNullOrEmpty(signature.SignDate))
            {
                request.Append("<signDate>").Append(EscapeXml(signature.SignDate)).Append("</signDate>");
            }
            if (!string.IsNullOrEmpty(signature.SignResult))
            {
                // SignResult is filled by SignFromServer, so calling that first puts the server's
                // signature into the record.
                request.Append("<signature>").Append(EscapeXml(signature.SignResult)).Append("</signature>");
            }
            // fileName comes from the file parameters, not from the Signature.
            request.Append("<fileName>").Append(EscapeXml(paramSign.File.FileName)).Append("</fileName>");
            if (!string.IsNullOrEmpty(signature.HashB64))
            {
                // fileDigist is HashB64, the Base64 SHA256 digest described above, when the
                // Signature has one.
                request.Append("<fileDigist>").Append(EscapeXml(signature.HashB64)).Append("</fileDigist>");
            }
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.ESign_Server)
            {
                if (!String.IsNullOrEmpty(esignAccount) && !String.IsNullOrEmpty(esignPwd))
                {
                    request.Append("<payAccount>").Append(EscapeXml(esignAccount)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(esignPwd)).Append("</payPwd>");
                }
                else
                {
                    request.Append("<payAccount>").Append(EscapeXml(paramSign.Cert.Mobile)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(paramSign.Cert.UserPwd)).Append("</payPwd>");
                }
                // Unlike the certificate request, the ESign_Server branch here sends both the pay
                // credentials and the plain account and password, and names the algorithm
                // serverType.
                request.Append("<account>").Append(EscapeXml(paramSign.Cert.Mobile)).Append("</account>");
                request.Append("<password>").Append(EscapeXml(paramSign.Cert.UserPwd)).Append("</password>");
                //SM2类型
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<serverType>").Append("SM2").Append("</serverType>");
                }
                //RSA类型
                else
                {
                    request.Append("<serverType>").Append("RSA").Append("</serverType>");
                }
            }
            request.Append("</inDatas>");
            return request.ToString();
        }

        //构造远程签名时需要的数据集
        private string CreateSignCloudRequest()
        {
            //sign.action
            //请求方式：https协议，基于HTTP的POST 
            //数据编码格式，参数如下：
            //	参数名	    <inDatas>
            //			      <account></account>
            //			      <password></password>
            //			      <identifyMode></identifyMode>
            //			      <signType></signType>
            //			      <inData></inData>
            //			      <payAccount></payAccount>
            //			      <payPwd></payPwd>
            //			      <serverType></serverType>
            //		        </inDatas>
            //参数说明：account:账号 password：密码 identifyMode：验证模式
            //          signType ：签名类型 pkcs7：PKCS7-Detached格式
            //          inData ： 对签名文件做 Hash 并Base64 编码，Hash 使用的算法为 SHA256，使用的摘要模式（Padding
            //             Schema） 为 PKCS7-v1.5
            //          payAccount  支付账号，如果配置外网环境取参数 （如果没有配置外网账户体系 不填）
            //          payPwd     支付账号账户密码，如果配置外网环境取参数 （如果没有配置外网账户体系 不填）
            //          serverType 签名类型，值为 RSA或者SM2 （如果没有配置外网账户体系 不填）
            //返回Http Response body内容格式XML/Json。
            //数据编码格式，参数如下:
            //      参数    <outDatas>
            //			      <retcode>0</retcode>
            //			      <retdesc></retdesc> 
            //			      <SignedData></SignedData> 
            //		        </outDatas>
            //参数说明：retcode：返回码,retdesc：返回描述,SignedData:返回签名结果

            //返回码（retcode）说明： 
            //0 表示成功
            //1 表示用户名不存在
            //2 表示密码错误
            //4 该账户绑定终端为空


            StringBuilder request = new StringBuilder();
            request.Append("<inDatas>");
            request.Append("<account>").Append(EscapeXml(paramSign.Cert.Mobile)).Append("</account>");
            request.Append("<password>").Append(EscapeXml(paramSign.Cert.UserPwd)).Append("</password>");
            request.Append("<identifyMode>").Append(EscapeXml(paramSign.Cert.AuthType)).Append("</identifyMode>");
            // The signature format is fixed to pkcs7; the algorithm goes separately in serverType.
            request.Append("<signType>").Append("pkcs7").Append("</signType>");
            // HashB64 is sent without an emptiness check, so an unset hash goes out as an empty
            // inData element.
            request.Append("<inData>").Append(EscapeXml(signature.HashB64)).Append("</inData>");
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.ESign_Server)
            {
                if (!String.IsNullOrEmpty(esignAccount) && !String.IsNullOrEmpty(esignPwd))
                {
                    request.Append("<payAccount>").Append(EscapeXml(esignAccount)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(esignPwd)).Append("</payPwd>");
                }
                else
                {
                    request.Append("<payAccount>").Append(EscapeXml(paramSign.Cert.Mobile)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(paramSign.Cert.UserPwd)).Append("</payPwd>");
                }

                //SM2类型
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<serverType>").Append("SM2").Append("</serverType>");
                }
                //RSA类型
                else
                {
                    request.Append("<serverType>").Append("RSA").Append("</serverType>");
                }
            }
            request.Append("</inDatas>");
            return request.ToString();
        }

        //构造发送 签名密码时所需要的数据集
        private string CreateMobilePwdRequest(string mobile)
        {
            //	sendPwdMsg.action
            //请求方式：https协议，基于HTTP的POST 
            //采用信令交互framework编码格式，参数如下：
            //	参数	<inDatas>
            //             <telephone></telephone> 
            //             <serverType></serverType> 
            //           </inDatas>
            //参数说明：telephone:发送短信密码的手机号 
            //           serverType 签名类型，值为 RSA或者SM2 （如果没有配置外网账户体系 不填）
            //返回Http Response body内容格式XMl/Json。
            //采用信令交互framework XML格式。
            //	参数	<outDatas>
            //			    <retcode>0</retcode>
            //			    <retdesc></retdesc>
            //		    </outDatas>
            //参数说明：retcode：返回码,retdesc：返回描述


            //返回码（retcode）说明： 0 表示成功，1 表示短信待发送条数不足,请充值后重试 2 短信接口调用失败请联系维护人员 3验签不成功。
            //返回消息（retdesc）说明： 用于解释返回码,出现非 0 结果返回码此信息才有效。

            StringBuilder request = new StringBuilder();
            request.Append("<inDatas>");
            // The phone number is the argument, not the certificate's mobile.
            request.Append("<telephone>").Append(EscapeXml(mobile)).Append("</telephone>");
            // No credentials in this request; only the algorithm is added on ESign_Server.
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.ESign_Server)
            {
                //SM2类型
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<serverType>").Append("SM2").Append("</serverType>");
                }
                //RSA类型
                else
                {
                    request.Append("<serverType>").Append("RSA").Append("</serverType>");
                }
            }
            request.Append("</inDatas>");
            return request.ToString();
        }

        //构造上传印章时需要的数据集
        private string CreateUploadSealRequest(string imgB64)
        {
            //uploadSeal.action
            //请求方式：https协议，基于HTTP的POST 
            //采用信令交互framework编码格式，参数如下：
            //	参数	<inDatas>
            //                     <userCert></userCert> 
            //                     <seal>
            //                     <image></image> 
            //                     <isSave></isSave>
            //                     </seal> 
            //              </inDatas>
            //参数说明：userCert	Base64编码后的用户证书 
            //          seal		印章信息
            //          image		base64格式印章图片文件 
            //          isSave		0：只生成一个印章图片，不保存印章信息；1：不只生成印章图片，还保存印章信息。
            //返回Http Response body内容格式XMl/Json。

            //采用信令交互framework XML格式。
            //	参数	<outDatas>
            //			    <retcode>0</retcode>
            //			    <retdesc></retdesc>
            //			    <seal>
            //				    <sealID></sealID>
            //				    <type>1</type>
            //				    <createTime></createTime>
            //				    <expire></expire>
            //				    <sealStatus>0</sealStatus>
            //				    <Photo>Base64格式印章图片</Photo>
            //                  <compID></compID>
            //				    <picformat>PNG</picformat> 大小写的png或jpg
            //				    <Width>280</Width> 
            //				    <Height>280</Height>
            //			    </seal>
            //		    </outDatas>
            //参数说明：sealID		印章ID
            //          type		印章类型，1公章，2私章，3手写签名
            //          createTime	印章创建时间
            //          expire		印章有效期
            //          sealStatus	印章状态，0正常，1不可用
            //          compID	    公司名称
            //          Photo		Base64编码后印章图片文件

            //返回码（retcode）说明： 0 表示成功，1 表示验证错误 2 表示验证错误，报文中用户证与系统记录严重不符  4 签名不合法。
            //返回消息（retdesc）说明： 用于解释返回码,出现非 0 结果返回码此信息才有效。


            StringBuilder request = new StringBuilder();
            request.Append("<inDatas>");
            // SignInfo returns the same Signature, so this request needs CertB64 just as the seal
            // request does.
            request.Append("<userCert>").Append(EscapeXml(SignInfo.CertB64)).Append("</userCert>");
            request.Append("<seal>");
            request.Append("<image>").Append(EscapeXml(imgB64)).Append("</image>");
            // Always 0, which per the protocol above asks the server only to produce the image and
            // not to save the seal.
            request.Append("<isSave>").Append(0).Append("</isSave>");
            request.Append("</seal>");
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.ESign_Server)
            {
                //SM2类型
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<serverType>").Append("SM2").Append("</serverType>");
                }
                //RSA类型
                else
                {
                    request.Append("<serverType>").Append("RSA").Append("</serverType>");
                }
            }
            request.Append("</inDatas>");
            return request.ToString();
        }

        //解析 查看证书时返回的数据 成功会在 Signature中填入相应的数据
        private int ParseCertResponse(string response)
        {
            // LoadXml throws on malformed text and Convert.ToInt32 on a non-numeric retcode; each
            // caller runs the parser inside a try that turns either failure into SERVER_ERROR.
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(response);
            XmlElement outdatas = xmldoc.DocumentElement;
            string retcode = XmlUtil.GetElementText(outdatas, "retcode");
            // An empty or missing retcode is reported as a server error, not raised as an
            // exception.
            if (String.IsNullOrEmpty(retcode))
                return SealRes.SERVER_ERROR;
            // Convert.ToInt32 accepts surrounding spaces, so " 0 " gives 0, but text such as 0.0
            // throws.
            int ncode = Convert.ToInt32(retcode);
            // e.g. retcode 2 gives CERT_PASSWORD_ERROR, while 3, which has no case, gives
            // SERVER_UNKNOW_ERROR; only 0 continues.
            switch (ncode)
            {
                case 0: break;
                case 1: return SealRes.CERT_ACCOUNT_NULL;
                case 2: return SealRes.CERT_PASSWORD_ERROR;
                case 4: return SealRes.CERT_ONLINE_NOT_EMPTY;
                default: return SealRes.SERVER_UNKNOW_ERROR;
            }

            // A success without a Cert element is reported as CERT_ACCOUNT_NULL, the same result
            // as an unknown user.
            string tag = XmlUtil.GetElementText(outdatas, "Cert");
            if (String.IsNullOrEmpty(tag))
                return SealRes.CERT_ACCOUNT_NULL;
            // Trim drops whitespace and line breaks around the Base64 text before it is reused in
            // later requests.
            signature.CertB64 = tag.Trim();
            return Errors.SUCCESS;
        }

        //解析 查看印章时返回的数据 成功会在 Signature中填入相应的数据
        private int ParseSealResponse(string response)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(response);
            XmlElement outdatas = xmldoc.DocumentElement;
            string retcode = XmlUtil.GetElementText(outdatas, "retcode");
            if (String.IsNullOrEmpty(retcode))
                return SealRes.SERVER_ERROR;
            int ncode = Convert.ToInt32(retcode);
            // Seal responses use their own table of seven failure codes; e.g. 4 maps to
            // SIGN_VERIFY_PAY_ACCOUNT_PASSWORD_ERR here but to CERT_ONLINE_NOT_EMPTY for
            // certificates.
            switch (ncode)
            {
                case 0: break;
                case 1: return SealRes.SIGN_VERIFY_ERROR;
                case 2: return SealRes.SIGN_VERIFY_ERROR1;
                case 3: return SealRes.SIGN_VERIFY_PAY_ACCOUNT_NONE;
                case 4: return SealRes.SIGN_VERIFY_PAY_ACCOUNT_PASSWORD_ERR;
                case 5: return SealRes.SIGN_VERIFY_ERROR_THROW;
                case 6: return SealRes.SIGN_VERIFY_ERROR_UNBOUND;
                case 7: return SealRes.SHANXI_VALIDATION_MODE_CERTIFICATE_INVALID;
                default: return SealRes.SERVER_UNKNOW_ERROR;
            }

            //返回数据结果是成功则 寻找 印章 的信息
            XmlElement sealListElem = XmlUtil.GetElement(outdatas, "sealList");
            // A success without sealList, or with no seal elements in it, is SEAL_ABNORMAL.
            if (sealListElem == null)
                return SealRes.SEAL_ABNORMAL;
            // GetElementsByTagName also finds seal elements nested deeper under sealList.
            XmlNodeList sealList = sealListElem.GetElementsByTagName("seal");
            if (sealList == null || sealList.Count <= 0)
                return SealRes.SEAL_ABNORMAL;
            //如果参数签署的的要求印章类型 则 查找到相应的印章类型, 否则只使用第一个
            if (paramSign.Seal != null && paramSign.Seal.SealType > 0)
            {
                for (int i = 0; i < sealList.Count; i++)
                {
                    sealListElem = (XmlElement)sealList.Item(i);
                    string tag = XmlUtil.GetElementText(sealListElem, "type");
                    if (!String.IsNullOrEmpty(tag))
                    {
                        // A non-numeric type throws, and the calling method's catch turns that
                        // into SERVER_ERROR.
                        if (Convert.ToInt32(tag) == paramSign.Seal.SealType)
                            break;
                    }
                    // Reached only when the seal did not match, so after the loop the variable is
                    // null exactly when no seal matched.
                    sealListElem = null;
                }
            }
            else sealListElem = (XmlElement)sealList.Item(0);

            //如果没有找到相应的印章则 印章异常
            if (sealListElem == null)
                return SealRes.SEAL_ABNORMAL;
            //载入印章信息
            if (signature.LoadByXML(sealListElem) > 0)
                return SealRes.SEAL_GET_ABNORMAL;

            return Errors.SUCCESS;
        }

        //解析 添加印章记录 时返回的数据 成功会在 Signature中填入相应的数据
        private int ParseSignResponse(string response)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(response);
            XmlElement outdatas = xmldoc.DocumentElement;
            string retcode = XmlUtil.GetElementText(outdatas, "retcode");
            if (String.IsNullOrEmpty(retcode))
                return SealRes.SERVER_ERROR;
            int ncode = Convert.ToInt32(retcode);
            // This table differs again: 1 is CERT_ONLINE_NOT_EMPTY, 3 is CERT_PASSWORD_ERROR, and
            // 2 counts as unknown.
            switch (ncode)
            {
                case 0: break;
                case 1: return SealRes.CERT_ONLINE_NOT_EMPTY;
                case 3: return SealRes.CERT_PASSWORD_ERROR;
                default: return SealRes.SERVER_UNKNOW_ERROR;
            }
            //如果 成功则读入 签名记录的Id
            retcode = XmlUtil.GetElementText(outdatas, "signID");
            // The Sid is replaced only when the response carries a signID, so a response without
            // one keeps the earlier value.
            if (!String.IsNullOrEmpty(retcode))
                signature.Sid = retcode;
            return Errors.SUCCESS;
        }

        //解析 远程签名 时返回的数据 成功会在 Signature中填入相应的数据
        private int ParseSignCloudResponse(string response)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(response);
            XmlElement outdatas = xmldoc.DocumentElement;
            string retcode = XmlUtil.GetElementText(outdatas, "retcode");
            if (String.IsNullOrEmpty(retcode))
                return SealRes.SERVER_ERROR;
            int ncode = Convert.ToInt32(retcode);
            switch (ncode)
            {
                case 0: break;
                case 1: return SealRes.CERT_ACCOUNT_NULL;
                case 2: return SealRes.CERT_PASSWORD_ERROR;
                case 4: return SealRes.CERT_ONLINE_NOT_EMPTY;
                default: return SealRes.SERVER_UNKNOW_ERROR;
            }
            retcode = XmlUtil.GetElementText(outdatas, "SignedData");
            // retcode 0 without SignedData is still a failure, SERVER_ERROR, and SignResult is
            // left unchanged.
            if (String.IsNullOrEmpty(retcode))
                return SealRes.SERVER_ERROR;
            signature.SignResult = retcode;
            return Errors.SUCCESS;
        }

        //解析 发送验证密码短信 返回的结果
        private int ParseMobilePwdResponse(string response)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(response);
            XmlElement outdatas = xmldoc.DocumentElement;

            string retcode = XmlUtil.GetElementText(outdatas, "retcode");
            if (String.IsNullOrEmpty(retcode))
                return SealRes.SERVER_ERROR;
            int ncode = Convert.ToInt32(retcode);
            if (ncode == 0)
                return Errors.SUCCESS;
            // Codes 1 to 3 map to their own results, and 3 reuses CERT_ONLINE_NOT_EMPTY.
            switch (ncode)
            {
                case 1: return SealRes.VERIFY_ERROR_MOBILE_NUM;
                case 2: return SealRes.VERIFY_ERROR_MOBILE_INTERFACE;
                case 3: return SealRes.CERT_ONLINE_NOT_EMPTY;
                default: return SealRes.SERVER_UNKNOW_ERROR;
            }
        }

        // 解析 新建 e签通账户返回的结果
        private int ParseCreateUserResponse(string response)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(response);
            XmlElement outdatas = xmldoc.DocumentElement;

            string retcode = XmlUtil.GetElementText(outdatas, "retcode");
            if (String.IsNullOrEmpty(retcode))
                return SealRes.SERVER_ERROR;
            int ncode = Convert.ToInt32(retcode);
            if (ncode == 0)
                return Errors.SUCCESS;
            switch (ncode)
            {
                case 1: return SealRes.NAME_ERROR_SPECIAL_CARACTER;
                case 2: return SealRes.PHONE_REGISTERED;
                case 3: return SealRes.CERT_ONLINE_NOT_EMPTY;
                default: return SealRes.SERVER_UNKNOW_ERROR;
            }
        }

        //从服务器中获取证书
        public int GetCertFromServer()
        {
            // Built outside the try, so a null paramSign or Cert here throws to the caller instead
            // of becoming SERVER_ERROR.
            string request = CreateCertRequest();
            if (String.IsNullOrEmpty(request))
                return SealRes.REQ_CERT;
            try
            {
                // Posted to CertOfAccountURI; the parser writes CertB64 into the Signature only on
                // success.
                string response = HttpUtil.PostResponse(ServerURLConfig.CertOfAccountURI, request);
                if (String.IsNullOrEmpty(response))
                    return SealRes.SERVER_ERROR;
                // A parser result above Errors.SUCCESS is returned as it is; an empty response, or
                // any exception from the post or the parse, becomes SERVER_ERROR.
                int ret = ParseCertResponse(response);
                if (ret > Errors.SUCCESS)
                    return ret;
            }
            catch (Exception ex)
            {
                return SealRes.SERVER_ERROR;
            }
            return Errors.SUCCESS;
        }

        //从 服务器中获取 印章信息
        public int GetSealFromServer()
        {
            string request = CreateSealRequest();
            if (String.IsNullOrEmpty(request))
                return SealRes.REQ_SEALINFO;
            try
            {
                // Needs signature.CertB64; on success ParseSealResponse loads the chosen seal into
                // the Signature.
                string response = HttpUtil.PostResponse(ServerURLConfig.SealOfCertURI, request);
                if (String.IsNullOrEmpty(response))
                    return SealRes.SERVER_ERROR;
                int ret = ParseSealResponse(response);
                if (ret > Errors.SUCCESS)
                    return ret;
            }
            catch (Exception ex)
            {
                return SealRes.SERVER_ERROR;
            }
            return Errors.SUCCESS;
        }

        //向服务器添加印章记录
        public int AddSignToServer()
        {
            string request = CreateSignRequest();
            if (String.IsNullOrEmpty(request))
                return SealRes.REQ_ADD_SEALRECORD;
            try
            {
                // Same request body as UpdateSignToServer; only the URI differs.
                string response = HttpUtil.PostResponse(ServerURLConfig.AddSignRecordURI, request);
                if (String.IsNullOrEmpty(response))
                    return SealRes.SERVER_ERROR;
                // ParseSignResponse stores the returned signID in the Signature, and the next
                // UpdateSignToServer sends it.
                int ret = ParseSignResponse(response);
                if (ret > Errors.SUCCESS)
                    return ret;
            }
            catch (Exception ex)
            {
                return SealRes.SERVER_ERROR;
            }
            return Errors.SUCCESS;
        }

        //从服务器签名
        public int SignFromServer()
        {
            // Sends signature.HashB64 and on success leaves the server's signature in SignResult
            // for the following AddSignToServer.
            string request = CreateSignCloudRequest();
            if (String.IsNullOrEmpty(request))
                return SealRes.REQ_ADD_SEALRECORD;
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.SignOfAccountURI, request);
                if (String.IsNullOrEmpty(response))
                    return SealRes.SERVER_ERROR;
                int ret = ParseSignCloudResponse(response);
                if (ret > Errors.SUCCESS)
                    return ret;
            }
            catch (Exception ex)
            {
                return SealRes.SERVER_ERROR;
            }
            return Errors.SUCCESS;
        }

        //更新服务器签名记录
        public int UpdateSignToServer()
        {
            string request = CreateSignRequest();
            if (String.IsNullOrEmpty(request))
                return SealRes.REQ_ADD_SEALRECORD;
            try
            {
                // Sends the Sid stored by an earlier AddSignToServer, and the response may replace
                // it.
                string response = HttpUtil.PostResponse(ServerURLConfig.UpdateSignRecordURI, request);
                if (String.IsNullOrEmpty(response))
                    return SealRes.SERVER_ERROR;
                int ret = ParseSignResponse(response);
                if (ret > Errors.SUCCESS)
                    return ret;
            }
            catch (Exception ex)
            {
                return SealRes.SERVER_ERROR;
            }
            return Errors.SUCCESS;
        }

        //发送密码
        public int SendSignPwd(string mobile)
        {
            string request = CreateMobilePwdRequest(mobile);
            if (String.IsNullOrEmpty(request))
                return SealRes.REQ_ADD_SEALRECORD;
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.SendPwdMsgURI, request);
                if (String.IsNullOrEmpty(response))
                    return SealRes.SERVER_ERROR;
                int ret = ParseMobilePwdResponse(response);
                if (ret > Errors.SUCCESS)
                    return ret;
            }
            catch (Exception ex)
            {
                return SealRes.SERVER_ERROR;
            }
            return Errors.SUCCESS;
        }

        //新建账户
        public int CreateESignAccount(string request)
        {
            try
            {
                // The caller supplies the whole request body, which is posted as given; no inDatas
                // is built here.
                string response = HttpUtil.PostResponse(ServerURLConfig.CreateESignUserURI, request);
                if (String.IsNullOrEmpty(response))
                    return SealRes.SERVER_ERROR;
                int ret = ParseCreateUserResponse(response);
                if (ret > Errors.SUCCESS)
                    return ret;
            }
            catch (Exception ex)
            {
                return SealRes.SERVER_ERROR;
            }
            return Errors.SUCCESS;
        }

        //上传印章
        public int UploadSealToServer(string imgB64)
        {
            string request = CreateUploadSealRequest(imgB64);
            if (String.IsNullOrEmpty(request))
                return SealRes.REQ_ADD_SEALRECORD;
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.UploadSealURI, request);
                if (String.IsNullOrEmpty(response))
                    return SealRes.SERVER_ERROR;
                // The response goes through the seal-list parser, so its retcode table, its
                // sealList element and its seal choice apply here too.
                int ret = ParseSealResponse(response);
                if (ret > Errors.SUCCESS)
                    return ret;
            }
            catch (Exception ex)
            {
                return SealRes.SERVER_ERROR;
            }
            return Errors.SUCCESS;
        }

        //获取服务器时间
        public static DateTime? GetServerTime()
        {
            try
            {
                // Posts an empty body. Success needs Code "0" and a ServerTime, which is parsed
                // with DateTime.Parse in the current culture; any failure is logged and returns
                // null.
                string reponse = HttpUtil.PostJsonResponse(ServerURLConfig.ZyURIServerTime, "");
                if (String.IsNullOrEmpty(reponse))
                    return null;
                // A response that is JSON but not an object fails the cast and ends in the catch.
                JObject ret = (JObject)JsonConvert.DeserializeObject(reponse);
                if (ret != null && ret["Code"] != null && ret["Code"].ToString() == "0" && ret["ServerTime"] != null)
                {
                    return DateTime.Parse(ret["ServerTime"].ToString()); ;
                }
                return null;
            }
            catch (Exception ex)
            {
                // Only this method in the class logs its failure; the others return their fallback
                // value without logging.
                MyLog.WritLog("请求地址: " + ServerURLConfig.ZyURIServerTime + ",执行GetServerTime失败:" + ex.Message);
                return null;
            }
        }

        //验证账户名密码
        public static bool VerifyLogin(string username, string password)
        {
            try
            {
                Dictionary<string, string> requestJSON = new Dictionary<string, string>();

                StringBuilder sb = new StringBuilder();


                requestJSON.Add("USERNAME", username);
                requestJSON.Add("PASSWORD", password);

                foreach (string a in requestJSON.Keys)
                {
                    // Each pair is URL-encoded as UTF-8 and followed by &, so the body ends with a
                    // trailing &, e.g. USERNAME=u&PASSWORD=p&.
                    sb.AppendFormat("{0}={1}&", a, HttpHelper.UrlEncode(requestJSON[a], Encoding.UTF8));
                }
                // Posted with PostJsonResponse, although the body is form-style pairs rather than
                // JSON.
                string reponse = HttpUtil.PostJsonResponse(ServerURLConfig.ZyURIVerifyUsernameAndPswd, sb.ToString());
                if (String.IsNullOrEmpty(reponse))
                    return false;
                JObject ret = (JObject)JsonConvert.DeserializeObject(reponse);
                if (ret != null && ret["Code"] != null && ret["Code"].ToString() == "0" && ret["Result"] != null)
                {
                    // Result must be text that Convert.ToBoolean accepts, such as true or False;
                    // other text throws and gives false.
                    return Convert.ToBoolean(ret["Result"].ToString());
                }
                return false;
            }
            catch (Exception ex)
            {
                // Every failure, network errors included, reads as a failed login.
                return false;
            }
        }

        //验证电子公章是否合法
        public string VerifySESeal(string username, string sealCode)
        {
            try
            {
                //准备参数数据
                Dictionary<string, string> requestJSON = new Dictionary<string, string>();

                StringBuilder sb = new StringBuilder();
                requestJSON.Add("USERNAME", username);
                requestJSON.Add("SEALCODE", sealCode);
                // SignId comes from paramSign, so this overload needs an instance built with
                // parameters; otherwise the exception ends in the Code -100 answer.
                requestJSON.Add("SignId", paramSign.SId);
                foreach (string a in requestJSON.Keys)
                {
                    sb.AppendFormat("{0}={1}&", a, HttpHelper.UrlEncode(requestJSON[a], Encoding.UTF8));
                }

                //发出请求
                string reponse = HttpUtil.PostJsonResponse(ServerURLConfig.ZyURIVerifySESeal, sb.ToString());
                // An empty response gets a fixed Code -1 answer without parsing.
                if (String.IsNullOrEmpty(reponse))
                    return "{\"Code\":-1, \"Reason\":\"请求服务器异常.\"}";

                //解析返回请求
                JObject ret = (JObject)JsonConvert.DeserializeObject(reponse);
                if (ret != null && ret["Code"] != null && ret["Code"].ToString() == "0")
                {
                    // On Code 0 the server's own JSON is returned unchanged; failures are wrapped
                    // in a JSON-like string with Code -1, or -100 for an exception.
                    return reponse;
                }
                return "{\"Code\":-1, \"Reason\":\"请求服务器异常:" + ret["Reason"] + "\"}";
            }
            catch (Exception ex)
            {
                return "{\"Code\":-100, \"Reason\":\"验证电子公章异常:" + ex.Message + "\"}";
            }
        }

        //验证电子公章是否合法 盖章服务器没有开启身份认证管理
        public string VerifySESeal(string sealCode)
        {
            try
            {
                //准备参数数据
                Dictionary<string, string> requestJSON = new Dictionary<string, string>();

                StringBuilder sb = new StringBuilder();
                // Sends only SEALCODE, to the same URI as the other overloads; a refused answer
                // carries the whole response text rather than its Reason.
                requestJSON.Add("SEALCODE", sealCode);
                foreach (string a in requestJSON.Keys)
                {
                    sb.AppendFormat("{0}={1}&", a, HttpHelper.UrlEncode(requestJSON[a], Encoding.UTF8));
                }

                //发出请求
                string reponse = HttpUtil.PostJsonResponse(ServerURLConfig.ZyURIVerifySESeal, sb.ToString());
                if (String.IsNullOrEmpty(reponse))
                    return "{\"Code\":-1, \"Reason\":\"请求服务器异常.\"}";

                //解析返回请求
                JObject ret = (JObject)JsonConvert.DeserializeObject(reponse);
                if (ret != null && ret["Code"] != null && ret["Code"].ToString() == "0")
                {
                    return reponse;
                }
                return "{\"Code\":-1, \"Reason\":\"请求服务器异常:" + reponse + "\"}";
            }
            catch (Exception ex)
            {
                return "{\"Code\":-100, \"Reason\":\"验证电子公章异常:" + ex.Message + "\"}";
            }
        }

        //验证电子公章是否合法
        public string VerifySESealImg(string sealCode, string sealImgMd5)
        {
            try
            {
                //准备参数数据
                Dictionary<string, string> requestJSON = new Dictionary<string, string>();

                StringBuilder sb = new StringBuilder();
                requestJSON.Add("SEALCODE", sealCode);
                // Adds the caller's SEALIMAGEMD5 value next to the seal code and posts to the same
                // verification URI.
                requestJSON.Add("SEALIMAGEMD5", sealImgMd5);
                foreach (string a in requestJSON.Keys)
                {
                    sb.AppendFormat("{0}={1}&", a, HttpHelper.UrlEncode(requestJSON[a], Encoding.UTF8));
                }

                //发出请求
                string reponse = HttpUtil.PostJsonResponse(ServerURLConfig.ZyURIVerifySESeal, sb.ToString());
                if (String.IsNullOrEmpty(reponse))
                    return "{\"Code\":-1, \"Reason\":\"请求服务器异常.\"}";

                //解析返回请求
                JObject ret = (JObject)JsonConvert.DeserializeObject(reponse);
                if (ret != null && ret["Code"] != null && ret["Code"].ToString() == "0")
                {
                    return reponse;
                }
                return "{\"Code\":-1, \"Reason\":\"请求服务器异常:" + reponse + "\"}";
            }
            catch (Exception ex)
            {
                return "{\"Code\":-100, \"Reason\":\"验证电子公章异常:" + ex.Message + "\"}";
            }
        }

        //获取服务器签名时间
        public DateTime? GetServerSignTime()
        {
            try
            {
                //准备参数数据
                Dictionary<string, string> requestJSON = new Dictionary<string, string>();

                //签字时间只需要 账户名和要签的签名的id就OK了
                StringBuilder sb = new StringBuilder();
                // esignAccount is null unless a constructor with an esign account set it.
                // paramSign is read with ?., so a missing paramSign sends a null SignId instead of
                // throwing here.
                requestJSON.Add("USERNAME", esignAccount);
                requestJSON.Add("SignId", paramSign?.SId);
                foreach (string a in requestJSON.Keys)
                {
                    sb.AppendFormat("{0}={1}&", a, HttpHelper.UrlEncode(requestJSON[a], Encoding.UTF8));
                }

                //发出请求
                string reponse = HttpUtil.PostJsonResponse(ServerURLConfig.ZyURIServerSignTime, sb.ToString());
                if (String.IsNullOrEmpty(reponse))
                    return null;
                JObject ret = (JObject)JsonConvert.DeserializeObject(reponse);
                if (ret != null && ret["Code"] != null && ret["Code"].ToString() == "0" && ret["ServerSignTime"] != null)
                {
                    // Any response without Code 0 and ServerSignTime, and any exception, ends in
                    // null.
                    return DateTime.Parse(ret["ServerSignTime"].ToString()); ;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }

        //更新服务器日志查询
        public int UploadSignLogToServer()
        {
            try
            {
                //准备参数数据
                Dictionary<string, string> requestJSON = new Dictionary<string, string>();

                //签章日志只需要 账户名和签名的id就OK了
                StringBuilder sb = new StringBuilder();
                // Sends the same two fields as the sign-time request, but reads paramSign without
                // ?., so a null paramSign throws and the method returns -3.
                requestJSON.Add("USERNAME", esignAccount);
                requestJSON.Add("SignId", paramSign.SId);
                foreach (string a in requestJSON.Keys)
                {
                    sb.AppendFormat("{0}={1}&", a, HttpHelper.UrlEncode(requestJSON[a], Encoding.UTF8));
                }

                //发出请求
                string reponse = HttpUtil.PostJsonResponse(ServerURLConfig.ZyURIFileSignInfo, sb.ToString());
                // Returns its own codes, not SealRes ones: 0 for success, -1 for an empty
                // response, -2 for a non-zero Code, -3 for an exception.
                if (String.IsNullOrEmpty(reponse))
                    return -1;
                JObject ret = (JObject)JsonConvert.DeserializeObject(reponse);
                if (ret != null && ret["Code"] != null && ret["Code"].ToString() == "0")
                {
                    return 0;
                }
                else return -2;
            }
            catch (Exception ex)
            {
                return -3;
            }
        }
    }
}
