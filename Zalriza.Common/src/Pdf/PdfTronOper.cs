/*
 * Opens a PDF with PDFTron to read its page count, after emptying and recreating the output
 * directory and removing any img-N.png file there for each page. The outcome is returned as a
 * hand-built JSON string: Code 0 carries the escaped file path and page count, and -2 carries the
 * exception message.
 */
using System;
using System.IO;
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
            // Default reply, replaced by the success or the error branch below.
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
                    // Deleting recursively and then recreating leaves the directory empty,
                    // discarding earlier output.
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
                        // Page numbers are 1-based: i = 0 gives "img-1.png", joined to the
                        // directory with a backslash.
                        fileName = pdfPath + "\\" + string.Format("img-{0}.png", i + 1);
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                    }
                }
                finally
                {
                    // Closes the document even if page counting throws; that exception then
                    // reaches the outer catch.
                    doc.Close();
                }
                // JavaScriptStringEncode escapes quotes and backslashes in the path, so the
                // hand-built JSON stays well formed.
                strResult = "{\"Code\":0, \"Reason\":\"成功\", \"FilePath\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(pdfFileName) + "\", \"PageCount\":" + count + "}";
            }
            catch (Exception ex)
            {
                // Any exception in the steps above ends here and yields code -2.
                strResult = "{\"Code\":-2, \"Reason\":\"错误:" + System.Web.HttpUtility.JavaScriptStringEncode(ex.Message) + "\"}";
            }
            return strResult;
        }
    }
}
