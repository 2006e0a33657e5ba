/*
 * POSTs a string body to a URL and returns the whole reply as text. The two public methods differ
 * only in the Content-Type header; both go through Post, which encodes the body and decodes the
 * reply as UTF-8.
 */
using System.IO;
using System.Net;
using System.Text;

namespace TeldeZo.server.util
{
    /// <summary>
    /// 与签章服务器通讯: 基于HTTP的POST，返回应答内容
    /// </summary>
    public static class HttpUtil
    {
        /// <summary>
        /// 发送信令交互的 XML（inDatas），返回应答的 XML（outDatas）
        /// </summary>
        public static string PostResponse(string uri, string request)
        {
            return Post(uri, request, "text/xml; charset=UTF-8");
        }

        /// <summary>
        /// 发送 key=value&amp; 格式的表单，返回应答的 JSON
        /// </summary>
        public static string PostJsonResponse(string uri, string request)
        {
            return Post(uri, request, "application/x-www-form-urlencoded; charset=UTF-8");
        }

        private static string Post(string uri, string request, string contentType)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.Method = "POST";
            webRequest.ContentType = contentType;
            webRequest.Timeout = 30000;
            // A null request is sent as an empty body with ContentLength 0.
            byte[] body = Encoding.UTF8.GetBytes(request ?? "");
            // ContentLength has to be set before GetRequestStream opens the body stream.
            webRequest.ContentLength = body.Length;
            using (Stream stream = webRequest.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            // For an HTTP error status, GetResponse throws WebException, and nothing here catches
            // it, so it reaches the caller.
            using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
