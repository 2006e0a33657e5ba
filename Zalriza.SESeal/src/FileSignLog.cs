/*
 * Carries one document-signing record, with signer, client machine, file hash and timing fields,
 * and offers two ways to hand it on. The instance SendSignLog raises sendSignEvent so that a
 * subscriber decides how the record is uploaded. The static SendSignLog serializes the record to
 * JSON and posts it to a URL as the form body. The static path answers with a JSON-serialized
 * ReturnValBase: Code 0 on server success, the server's own code and reason on a reported failure,
 * and -1 on a non-OK status or any exception.
 */
using System;
using System.Text;
using System.Net;
using Zalriza.Common;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Zalriza.SESeal
{
    public class FileSignLog
    {
        /// <summary>
        /// 需要回调上传时，需要先订阅事件
        /// </summary>
        /// <param name="signlog"></param>
        public delegate void SendSignDelegate(FileSignLog signlog);
        /// <summary>
        /// Subscribers receive this record itself, not a copy; with no subscriber, SendSignLog()
        /// does nothing.
        /// </summary>
        public event SendSignDelegate sendSignEvent;//事件声明

        public FileSignLog()
        {
        }

        /// <summary>
        /// 文件签章请求唯一ID,用于判断请求重入
        /// </summary>
        public string SignId { get; set; }

        /// <summary>
        /// 印章证书唯一序列号
        /// </summary>
        public string CertSn { get; set; }

        public string SealCode { get; set; }

        public int SESealId { get; set; }

        /// <summary>
        /// 待签章文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 待签章文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 文档MD5
        /// </summary>
        public string FileMd5 { get; set; }

        /// <summary>
        /// 文档sha1
        /// </summary>
        public string FileSha1 { get; set; }

        /// <summary>
        /// 文档数据Base64
        /// 原文Hash：CAPICOM只能支持SHA1摘要算法
        /// </summary>
        public string OriginalFileHash { get; set; }

        /// <summary>
        /// 签章值Base64
        /// </summary>
        public string SignatureBytes { get; set; }

        /// <summary>
        /// 签章者自有签名值Base64
        /// </summary>
        public string SelfSignatureBytes { get; set; }

        /// <summary>
        /// 签章备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 客户端IP
        /// </summary>
        public string ClientIP { get; set; }

        /// <summary>
        /// 客户端机器名
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// 客户端CPUID
        /// </summary>
        public string CpuIds { get; set; }

        /// <summary>
        /// 客户端主板ID
        /// </summary>
        public string MainboardId { get; set; }

        /// <summary>
        /// 客户端硬盘ID
        /// </summary>
        public string DiskIds { get; set; }

        /// <summary>
        /// 签章员ID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 签章员真实姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// 职位
        /// </summary>
        public string Position { get; set; }

        public string Direction { get; set; }

         /// <summary>
        /// 用户签章操作日志ID
        /// </summary>
        public int OperStaffId { get; set; }

        /// <summary>
        /// 签章类型 1:pdf签章 2:CAPICOM签章 3:SOF数字签章
        /// </summary>
        public int SignType { get; set; }

        public string SignPages { set; get; }
        /// <summary>
        /// 签章是否成功:1签章失败,0签章成功
        /// </summary>
        public int OperResult { get; set; }

        /// <summary>
        /// 本机签章时间
        /// </summary>
        public string SignLocalTime { set; get; }

        /// <summary>
        /// TSA授时时间
        /// </summary>
        public string SignTsaTime { set; get; }

        /// <summary>
        /// 服务器时间
        /// </summary>
        public string SignServerTime { set; get; }

        /// <summary>
        /// 记录是否已上传，方便重传
        /// </summary>
        public int IsActive { get; set; }

        /// <summary>
        /// 是否已验证标志
        /// </summary>
        public int SysFlag { get; set; }


        public void SendSignLog()
        {
            // Invoking a null delegate would throw NullReferenceException, so the event is raised
            // only when something has subscribed.
            if (sendSignEvent != null)
            {
                sendSignEvent(this);
            }
        }

        /// <summary>
        /// Returns a JSON string rather than an object, so callers must parse its Code field to
        /// learn the outcome. If the server returns Code 0, the result is Code 0 with the fixed
        /// reason 成功 (success). Any other server code is copied through with its reason.
        /// </summary>
        public static string SendSignLog(string url, FileSignLog signLog)
        {
            try
            {
                // The whole record, including hashes and signature values, is serialized with
                // property names as keys and passed to MyLog.writestr before sending.
                string json = JsonConvert.SerializeObject(signLog);
                MyLog.writestr(json);
                // The JSON, passed through HttpHelper.UrlEncode with UTF-8, is the entire POST
                // body, with no key=value pair around it.
                string strUrlEncode = HttpHelper.UrlEncode(json, "UTF-8");

                HttpHelper http = new HttpHelper();
                var item = new HttpItem()
                {
                    URL = url,
                    Encoding = Encoding.UTF8,
                    Method = "post",
                    ContentType = "application/x-www-form-urlencoded",
                    Postdata = strUrlEncode,
                };
                var result = http.GetHtml(item);
                // Only a 200 status reads the response; any other status skips to the failure
                // result after the catch block.
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // A body that is not valid JSON makes DeserializeObject throw, which ends in
                    // the catch block as Code -1.
                    ReturnValBase retItem = JsonConvert.DeserializeObject<ReturnValBase>(result.Html);
                    if (retItem.Code == 0)
                    {
                        // A fresh object is built instead of reserializing retItem, so any extra
                        // fields in the server reply are dropped.
                        ReturnValBase retSucc = new ReturnValBase();
                        retSucc.Code = 0;
                        retSucc.Reason = "成功" ;
                        return JsonConvert.SerializeObject(retSucc);
                    }
                    else
                    {
                        ReturnValBase retSucc = new ReturnValBase();
                        retSucc.Code = retItem.Code;
                        retSucc.Reason = retItem.Reason;
                        return JsonConvert.SerializeObject(retSucc);
                    }
                }
            }
            catch (Exception ex)
            {
                // MessageBox.Show is modal, so on a UI thread this call waits until the user
                // dismisses the box; the same text is then returned as Reason with Code -1.
                MessageBox.Show(ex.Message);
                ReturnValBase retItem = new ReturnValBase();
                retItem.Code = -1;
                retItem.Reason = ex.Message;
                return JsonConvert.SerializeObject(retItem);
            }
            // Reached only when the HTTP status was not OK; the reason 请求失败 means request failed.
            ReturnValBase retFailed = new ReturnValBase();
            retFailed.Code = -1;
            retFailed.Reason = "请求失败";
            return JsonConvert.SerializeObject(retFailed);
        }
    }
}
