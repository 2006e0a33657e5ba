using System;
using System.IO;
using System.Text;
using pdftron.PDF;

namespace Zalriza.Common.Pdf
{
    /// <summary>
    /// PDFTron操作类
    /// </summary>
    public class PdfTronOper
    {
        /// <summary>
        /// 重建Pdf页面图像目录并返回页数
        /// </summary>
        public static string ConvertPdfToImage(string pdfFileName, string pdfPath)
        {
            string strResult = "{\"Code\":-1, \"Reason\":\"异常操作\"}";

            try
            {
                //创建生成页面内容目录
                if (!Directory.Exists(pdfPath))
                {
                    Directory.CreateDirectory(pdfPath);
                }
                else
                {
                    Directory.Delete(pdfPath, true);
                    Directory.CreateDirectory(pdfPath);
                }

                PDFDoc doc;
                using (FileStream fsPdf = new FileStream(pdfFileName, FileMode.Open, FileAccess.Read))
                {
                    doc = new PDFDoc(fsPdf);
                }
                int count;
                try
                {
                    count = doc.GetPageCount();
                    string fileName = string.Empty;
                    for (int i = 0; i < count; i++)
                    {
                        fileName = pdfPath + "\\" + string.Format("img-{0}.png", i + 1);
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                    }
                }
                finally
                {
                    doc.Close();
                }
                strResult = "{\"Code\":0, \"Reason\":\"成功\", \"FilePath\":\"" + JsonEscape(pdfFileName) + "\", \"PageCount\":" + count + "}";
            }
            catch (Exception ex)
            {
                strResult = "{\"Code\":-2, \"Reason\":\"错误:" + JsonEscape(ex.Message) + "\"}";
            }
            return strResult;
        }

        private static string JsonEscape(string s)
        {
            if (s == null) return string.Empty;
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < 0x20) sb.AppendFormat("\\u{0:x4}", (int)c);
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
