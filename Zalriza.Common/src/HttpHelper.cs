/*
 * Sends a single HTTP request built from an HttpItem and returns the result in an HttpResult,
 * without throwing. GetHtml copies the method, content type, credentials and headers onto the
 * request, and writes a body for methods other than GET. It then reads the whole reply and decodes
 * it with the item's Encoding or the server's charset. The two UrlEncode overloads are separate
 * static helpers for building query strings.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Zalriza.Common
{
    /// <summary>
    /// One HTTP request: GetHtml sends the item and returns the status and body; an error status still gives its body.
    /// </summary>
    public class HttpHelper
    {
        public HttpResult GetHtml(HttpItem item)
        {
            HttpResult result = new HttpResult();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(item.URL);
                // A null or empty Method becomes GET, and any other method is upper-cased, so
                // "post" becomes "POST" and the GET check below compares like with like.
                request.Method = string.IsNullOrEmpty(item.Method) ? "GET" : item.Method.ToUpperInvariant();
                request.ContentType = item.ContentType;
                if (item.ICredentials != null)
                {
                    request.Credentials = item.ICredentials;
                }
                foreach (string name in item.Header.AllKeys)
                {
                    request.Headers.Add(name, item.Header[name]);
                }
                // A body is written only when the method is not GET and Postdata is set; a null
                // PostEncoding falls back to Encoding.Default, and ContentLength is set from the
                // encoded byte count.
                if (request.Method != "GET" && item.Postdata != null)
                {
                    byte[] body = (item.PostEncoding ?? Encoding.Default).GetBytes(item.Postdata);
                    request.ContentLength = body.Length;
                    using (Stream s = request.GetRequestStream())
                    {
                        s.Write(body, 0, body.Length);
                    }
                }
                HttpWebResponse response;
                // An error status such as 404 raises a WebException that carries the response, so
                // its status and body are read like a success; a WebException with no response
                // goes to the outer catch.
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                {
                    result.StatusCode = response.StatusCode;
                    result.StatusDescription = response.StatusDescription;
                    MemoryStream ms = new MemoryStream();
                    response.GetResponseStream().CopyTo(ms);
                    Encoding encoding = item.Encoding;
                    if (encoding == null)
                    {
                        // An empty charset means UTF-8, and a charset name the platform does not
                        // know throws ArgumentException, which also falls back to UTF-8.
                        try { encoding = Encoding.GetEncoding(string.IsNullOrEmpty(response.CharacterSet) ? "utf-8" : response.CharacterSet); }
                        catch (ArgumentException) { encoding = Encoding.UTF8; }
                    }
                    result.Html = encoding.GetString(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Any other failure puts the message in both Html and StatusDescription, and
                // StatusCode stays at its default of 0.
                result.Html = ex.Message;
                result.StatusDescription = ex.Message;
            }
            return result;
        }

        public static string UrlEncode(string str, Encoding encoding)
        {
            return HttpUtility.UrlEncode(str, encoding);
        }

        public static string UrlEncode(string str, string encodingName)
        {
            // Encoding.GetEncoding throws for an unknown name, and this method does not catch that
            // exception.
            return UrlEncode(str, Encoding.GetEncoding(encodingName));
        }
    }

    public class HttpItem
    {
        public string URL { get; set; }
        public string Method { get; set; } = "GET";
        /// <summary>
        /// Encoding of the reply; null takes the charset the server names.
        /// </summary>
        public Encoding Encoding { get; set; }
        public Encoding PostEncoding { get; set; }
        public string ContentType { get; set; } = "text/html";
        public string Postdata { get; set; }
        public ICredentials ICredentials { get; set; }
        public WebHeaderCollection Header { get; set; } = new WebHeaderCollection();
    }

    public class HttpResult
    {
        public string Html { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }
    }
}
