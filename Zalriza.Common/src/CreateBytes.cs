/*
 * Builds a multipart/form-data request around one boundary string, fixed when the instance is
 * created. Each CreateFieldData call yields one part. JoinBytes joins the parts in list order and
 * appends the closing boundary, and UploadData posts the result under a Content-Type naming that
 * same boundary. The parts, the join and the upload must therefore all come from one instance.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;

namespace Zalriza.Common
{
    /// <summary>
    /// Builds a multipart/form-data body field by field and posts it.
    /// </summary>
    public class CreateBytes
    {
        /// <summary>
        /// The boundary is ten dashes followed by the clock ticks in hex. No field value may
        /// contain it, or the body splits at that point.
        /// </summary>
        private readonly string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
        private readonly Encoding encoding = Encoding.UTF8;

        public byte[] CreateFieldData(string fieldName, string fieldValue)
        {
            return encoding.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, fieldName, fieldValue));
        }

        public byte[] CreateFieldData(string fieldName, string fileName, string contentType, byte[] fileBytes)
        {
            byte[] head = encoding.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n", boundary, fieldName, fileName, contentType));
            MemoryStream ms = new MemoryStream();
            ms.Write(head, 0, head.Length);
            ms.Write(fileBytes, 0, fileBytes.Length);
            // This CRLF ends the file bytes before the next boundary line; in UTF-8 it is exactly
            // 2 bytes.
            ms.Write(encoding.GetBytes("\r\n"), 0, 2);
            return ms.ToArray();
        }

        /// <summary>
        /// The fields in order, closed by the final boundary.
        /// </summary>
        public byte[] JoinBytes(ArrayList byteArrays)
        {
            MemoryStream ms = new MemoryStream();
            // Every item must be a byte[]; any other type throws InvalidCastException.
            foreach (byte[] part in byteArrays)
            {
                ms.Write(part, 0, part.Length);
            }
            byte[] end = encoding.GetBytes("--" + boundary + "--\r\n");
            ms.Write(end, 0, end.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// POSTs the body; responseBytes gets the reply, or an empty array when there is none.
        /// </summary>
        public bool UploadData(string uploadUrl, byte[] bytes, out byte[] responseBytes)
        {
            WebClient client = new WebClient();
            client.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);
            try
            {
                responseBytes = client.UploadData(uploadUrl, "POST", bytes);
                return true;
            }
            catch (WebException ex)
            {
                responseBytes = new byte[0];
                // When a reply with an error status such as 500 arrives, its body is copied out,
                // so the caller still sees the server's message. With no reply at all, as on a
                // failed connection, responseBytes stays empty.
                if (ex.Response != null)
                {
                    MemoryStream ms = new MemoryStream();
                    ex.Response.GetResponseStream().CopyTo(ms);
                    responseBytes = ms.ToArray();
                }
                return false;
            }
            finally
            {
                client.Dispose();
            }
        }
    }
}
