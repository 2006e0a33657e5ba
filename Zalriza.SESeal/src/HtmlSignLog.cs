/*
 * Builds a signing-log record holding signature, client machine and user details, and sends it in
 * one of two ways. The instance SendSignLog hands the record to whoever subscribed to
 * sendSignEvent. The static SendSignLog serializes the record to JSON, URL-encodes it and posts
 * it. It then returns the outcome as a JSON ReturnValBase string: code 0 on success, the server's
 * code and reason when the server rejects it, and -1 on an exception or a non-OK status.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Zalriza.Common;

namespace Zalriza.SESeal
{
    public class HtmlSignLog
    {
        /// <summary>
        /// 发送签章日志委托
        /// </summary>
        /// <param name="signLog"></param>
        public delegate void SendSignDelegate(HtmlSignLog signLog);
        /// <summary>
        /// Subscribers receive this instance itself; with no subscriber attached, the instance
        /// SendSignLog does nothing.
        /// </summary>
        public event SendSignDelegate sendSignEvent;
        public string id { get; set; }
        public string OriginalDataUUID { get; set; }
        /// <summary>
        /// 原文哈希
        /// </summary>
        public string OriginalDataHash { get; set; }
        /// <summary>
        /// 签名数据
        /// </summary>
        public string SignatureBytes { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// 客户端IP
        /// </summary>
        public string ClientIP { get; set; }
        public string HostName { get; set; }
        public string CpuIds { get; set; }
        public string MainboardId { get; set; }
        public string DiskIds { get; set; }
        public string CertSn { get; set; }
        public string SESealCode { get; set; }
        public int SESealId { get; set; }
        /// <summary>
        /// 用户编号
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 用户所在公司
        /// </summary>
        public string Company { get; set; }
        public string Position { get; set; }
        public string Direction { get; set; }
        public int OperStaffId { get; set; }
        public int OperType { get; set; }
        public int OperResult { get; set; }
        public string SignLocalTime { get; set; }
        public string SignTsaTime { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// （异步）发送签章日志
        /// </summary>
        public void SendSignLog()
        {
            // Checking for null avoids invoking an event that has no subscribers.
            if (sendSignEvent!=null)
            {
                sendSignEvent(this);
            }
        }

        /// <summary>
        /// （同步）发送签章日志
        /// </summary>
        /// <param name="signLog"></param>
        public static string SendSignLog(string url,HtmlSignLog signLog)
        {
            try
            {
                string postData = Newtonsoft.Json.JsonConvert.SerializeObject(signLog);
                // The raw JSON is logged, not the URL-encoded form that is actually sent.
                MyLog.writestr(postData);
                // The whole encoded JSON text becomes the request body, not the value of a named
                // form field.
                string postData1 = HttpHelper.UrlEncode(postData, "UTF-8");
                HttpHelper http = new HttpHelper();
                HttpItem item = new HttpItem()
                {
                    URL = url,
                    Encoding = Encoding.UTF8,
                    Method = "post",
                    ContentType = "application/x-www-form-urlencoded",
                    Postdata = postData1,
                };
                HttpResult result = http.GetHtml(item);
                // Any other status falls through to the "request failed" result at the end.
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A response body that fails to parse throws and ends in the catch block,
                    // which returns code -1.
                    ReturnValBase retB = Newtonsoft.Json.JsonConvert.DeserializeObject<ReturnValBase>(result.Html);
                    if (retB.Code == 0)
                    {
                        
                        // On success a fixed reason is returned rather than the server's text.
                        return Newtonsoft.Json.JsonConvert.SerializeObject(new ReturnValBase() { Code = 0, Reason = "成功" });
                    }
                    else
                    {
                        return Newtonsoft.Json.JsonConvert.SerializeObject(new ReturnValBase() { Code = retB.Code, Reason = retB.Reason });
                    }
                }
            }
            catch (Exception ex)
            {
                // MessageBox.Show waits until the user closes the dialog, so the error result is
                // returned only after that.
                MessageBox.Show(ex.Message);
                return Newtonsoft.Json.JsonConvert.SerializeObject(new ReturnValBase() { Code = -1, Reason = ex.Message });
            }
            // Reached only when the request completed without an exception but with a non-OK
            // status.
            return Newtonsoft.Json.JsonConvert.SerializeObject(new ReturnValBase() { Code = -1, Reason = "请求失败" });
        }

    }
}
