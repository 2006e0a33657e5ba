/*
 * Static helpers that each open a Spire.PDF PdfDocument, read or change it, write the result to a
 * path and close it. No state is kept between calls. GetPdfInfo copies document metadata and page
 * size into a PdfInfo. ConvertPdfToImage renders every page to a numbered PNG and reports the
 * outcome as a JSON-shaped string instead of throwing. The Convert* methods load one format and
 * save another, letting exceptions reach the caller. The stamping methods draw an image on one
 * page, or on every page, save to a new file and turn any exception into false; two overloads also
 * attach a PKCS12 certificate signature.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Spire.Pdf;
using Spire.Pdf.Exporting;
using Spire.Pdf.Graphics;
using System.IO;
using Spire.Pdf.Widget;
using Spire.Pdf.Security;
using Spire.Pdf.General;

namespace Zalriza.Common.Pdf
{
    public class SpirePdfOper
    {
        /// <summary>
        /// 得到pdf文件相关属性
        /// </summary>
        /// <param name="fileName">文件路径</param>
        public static PdfInfo GetPdfInfo(string fileName)
        {
            PdfInfo pdfInfo = new PdfInfo();
            // Any failure is shown to the user in a message box and then rethrown, so callers
            // still receive the original exception after the dialog closes.
            try
            {
                // 创建一个PdfDocument类的对象
                PdfDocument doc = new PdfDocument();     

                try
                {
                    // 加载指定路径下的PDF
                    doc.LoadFromFile(fileName);

                    pdfInfo.Author = doc.DocumentInformation.Author;
                    pdfInfo.Creator = doc.DocumentInformation.Creator;
                    pdfInfo.Keywords = doc.DocumentInformation.Keywords;
                    pdfInfo.Subject = doc.DocumentInformation.Subject;
                    pdfInfo.Title = doc.DocumentInformation.Title;
                    pdfInfo.Producer = doc.DocumentInformation.Producer;
                    // Width and Height come from the first page in doc.Pages when there is one, so
                    // that page's actual size is reported rather than the defaults for new pages.
                    pdfInfo.Width = doc.Pages.Count > 0 ? doc.Pages[0].Size.Width : doc.PageSettings.Width;
                    pdfInfo.Height = doc.Pages.Count > 0 ? doc.Pages[0].Size.Height : doc.PageSettings.Height;
                    pdfInfo.PageCount = doc.Pages.Count;
                    pdfInfo.Version = doc.FileInfo.Version.ToString();
                    return pdfInfo;
                }
                finally
                {
                    doc.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);                
                throw;
            }
        }

        /// <summary>
        /// 将pdf 文件转换为图片格式
        /// </summary>
        /// <param name="pdfFileName">pdf文件名</param>
        /// <param name="pdfPath">生成图片文件路径</param>
        /// <returns></returns>
        public static string ConvertPdfToImage(string pdfFileName, string pdfPath)
        {
            // The result is a JSON-shaped string built by concatenation: code 0 with PageCount
            // once every page has been saved, code -3 when saving a page fails, or code -2
            // carrying the exception message when clearing the folder, opening the file or
            // rendering throws.
            string resultInfo = "{\"Code\":-1, \"Reason\":\"异常操作\"}";
            try
            {
                // The output folder always ends up empty before rendering: an existing pdfPath is
                // deleted recursively with all its contents and then recreated, so only this
                // call's PNGs remain there afterwards.
                if (!Directory.Exists(pdfPath))
                {
                    Directory.CreateDirectory(pdfPath);
                }
                else
                {
                    Directory.Delete(pdfPath,true);
                    Directory.CreateDirectory(pdfPath);
                }

                // 创建PdfDocument对象 ，从流中加载PDF文件。
                FileStream fsW = new FileStream(pdfFileName, FileMode.Open, FileAccess.Read); 
                // The document is built from the open stream, and the stream is closed straight
                // after construction, before any page is rendered.
                PdfDocument doc;
                try
                {
                    doc = new PdfDocument(fsW);
                }
                finally
                {
                    // 关闭引用
                    fsW.Close();
                }
                 
                
                // 获取Pdf页数
                int pageCount = doc.Pages.Count;
                bool pageFailed = false;

                try
                {
                    // Page indexes start at 0 for SaveAsImage, but file names start at 1: index 0
                    // writes pdfPath\img-1.png and index 2 writes pdfPath\img-3.png.
                    for (int i = 0; i < doc.Pages.Count; i++)
                    {
                        string outFile = pdfPath +"\\" + string.Format("img-{0}.png", (i+1));
                        if (File.Exists(outFile))
                        {
                            File.Delete(outFile);
                        } 

                        //转换pdf为图片格式
                        using (System.Drawing.Image image = doc.SaveAsImage(i))
                        {
                            // A failed save of one page is caught here, so the loop carries on with
                            // the remaining pages instead of leaving through the outer catch.
                            try
                            {
                                image.Save(outFile, System.Drawing.Imaging.ImageFormat.Png);
                            }
                            catch (Exception ex)
                            {
                                pageFailed = true;
                                resultInfo = "{\"Code\":-3, \"Reason\":\"错误:"+ System.Web.HttpUtility.JavaScriptStringEncode(ex.Message) +"\"}";
                            }
                           
                        };
                    }
                }
                finally
                {
                    // 释放PdfDocument 对象
                    doc.Close();
                }

                // pageCount was read once before the loop, so a three-page file gives {"Code":0,
                // "Reason":"成功", "PageCount":3}.
                if (!pageFailed)
                {
                    resultInfo = "{\"Code\":0, \"Reason\":\"成功\",  \"PageCount\":" + pageCount.ToString() + "}";
                }
            }
            catch (System.Exception ex)
            {
                resultInfo = "{\"Code\":-2, \"Reason\":\"错误:" + System.Web.HttpUtility.JavaScriptStringEncode(ex.Message) + "\"}";
            }
            return resultInfo;
        }

        //将 PDF 转换成 Word
        public static void ConvertPdfToWord(string pdfFileName, string wordFileName)
        {
            PdfDocument doc = new PdfDocument(); 
            // There is no try/catch, so load and save errors propagate straight to the caller.
            try
            {
                doc.LoadFromFile(pdfFileName);
                doc.SaveToFile(wordFileName, FileFormat.DOC);
            }
            finally
            {
                doc.Close();
            }
        }

        /// <summary>
        /// 将 Html 转换为 PDF 
        /// </summary>
        /// <param name="htmlUrl">网页URL地址</param>
        /// <param name="pdfFileName">生成的 PDF 文件</param>
        public static void ConvertHtmlToPdf(string htmlUrl, string pdfFileName)
        {
            Spire.Pdf.PdfDocument doc = new Spire.Pdf.PdfDocument();
          
            // htmlUrl is handed to Spire.PDF's HTML loader, which lays the page out into PDF pages
            // before the whole document is saved to pdfFileName.
            try
            {
                doc.LoadFromHTML(htmlUrl, false, true, true);
                doc.SaveToFile(pdfFileName);
            }
            finally
            {
                doc.Close();
            }
        }

        /// <summary>
        /// 将 PDF 文档转换为Html文件格式
        /// </summary>
        /// <param name="pdfFileName">Pdf文件</param>
        /// <param name="htmlFileName">Html文件</param>
        public static void ConvertPdfToHtml(string pdfFileName, string htmlFileName)
        {
            Spire.Pdf.PdfDocument doc = new Spire.Pdf.PdfDocument();
            // The whole document is loaded and written out in one SaveToFile call with
            // FileFormat.HTML; errors propagate to the caller.
            try
            {
                doc.LoadFromFile(pdfFileName);
                doc.SaveToFile(htmlFileName, FileFormat.HTML);
            }
            finally
            {
                doc.Close();
            }
        }

        /// <summary>
        /// 从 XPS 中读取转换为 Pdf
        /// </summary>
        /// <param name="pdfFileName"></param>
        /// <param name="xpsFileName"></param>
        public static void ConvertPdfToXPS(string pdfFileName, string xpsFileName)
        {
            Spire.Pdf.PdfDocument doc = new Spire.Pdf.PdfDocument();
            // Data flows from xpsFileName into pdfFileName: the XPS file is loaded and saved as a
            // PDF.
            try
            {
                doc.LoadFromXPS(xpsFileName);
                doc.SaveToFile(pdfFileName);
            }
            finally
            {
                doc.Close();
            }
        }

        /// <summary>
        /// 将PDF文件转换为 XPS格式文档
        /// </summary>
        /// <param name="xpsFileName"></param>
        /// <param name="pdfFileName"></param>
        public static void ConvertXPSToPdf(string xpsFileName, string pdfFileName)
        {
            Spire.Pdf.PdfDocument doc = new Spire.Pdf.PdfDocument();
            // Data flows from pdfFileName into xpsFileName: the PDF is loaded and saved with
            // FileFormat.XPS.
            try
            {
                doc.LoadFromFile(pdfFileName);
                doc.SaveToFile(xpsFileName, FileFormat.XPS);
            }
            finally
            {
                doc.Close();
            }
        }

        /// <summary>
        /// 在PDF 文件添加印章图片
        /// </summary>
        /// <param name="inputfilepath">PDF文件路径</param>
        /// <param name="outputfilepath">加工后输出的印章文件路径</param>
        /// <param name="imgSeal">印章图片</param>
        /// <param name="iPageIndex">盖章页码</param>
        /// <param name="sealWidth">印章宽度</param>
        /// <param name="sealHeight">印章高度</param>
        /// <param name="left">左上角坐标x</param>
        /// <param name="top">左上角坐标y</param>
        /// <returns>true成功,false失败</returns>

        public static bool PDFWatermarkSeal(string inputfilepath, string outputfilepath, Bitmap imgSeal, int iPageIndex, int sealWidth, int sealHeight, float top, float left)
        {
            PdfDocument pdfVar = new PdfDocument();
            try
            {
                pdfVar.LoadFromFile(inputfilepath);
                // iPageIndex is zero-based, so an index equal to or above the page count returns
                // false before anything is drawn. Any other exception, from loading, drawing or
                // saving, is caught and also becomes false.
                if (iPageIndex >= pdfVar.Pages.Count)
                {
                    return false;
                }
                PdfPageBase pageVar = pdfVar.Pages[iPageIndex];
                PdfImage pdfImgSeal = PdfImage.FromImage(imgSeal);
                // 2.8346 is points per millimetre (72 / 25.4), so a 40 mm seal becomes about 113.4
                // points. Only the size is converted; the position values reach DrawImage
                // unchanged.
                float width = sealWidth * 2.8346f;        //把印章的宽从mm转为point
                float height = sealHeight * 2.8346f;      //把印章的高从mm转为point
                pageVar.Canvas.DrawImage(pdfImgSeal, left, top, width, height);               
                // The stamped copy goes to outputfilepath, and the file at inputfilepath is not
                // rewritten unless both paths are the same.
                pdfVar.SaveToFile(outputfilepath);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                pdfVar.Close();
            }
        }

        /// <summary>
        /// 在PDF 文件添加签名图片
        /// </summary>
        /// <param name="inputfilepath">PDF文件路径</param>
        /// <param name="outputfilepath">加工后输出的文件路径</param>
        /// <param name="bmpSign">签名图片</param>
        /// <param name="iPageIndex">页码</param>
        /// <param name="bmpWidth">图片宽度</param>
        /// <param name="bmpHeight">图片高度</param>
        /// <param name="left">左上角坐标x</param>
        /// <param name="top">左上角坐标y</param>
        /// <returns>true成功,false失败</returns>
        public static bool PDFWatermarkBmp(string inputfilepath, string outputfilepath, Bitmap bmpSign, int iPageIndex, int bmpWidth, int bmpHeight, float top, float left)
        {
            PdfDocument pdfVar = new PdfDocument();
            try
            {
                pdfVar.LoadFromFile(inputfilepath);
                // Same page rule as the seal overload: an index at or beyond the page count
                // returns false, and every exception is turned into false.
                if (iPageIndex >= pdfVar.Pages.Count)
                {
                    return false;
                }
                PdfPageBase pageVar = pdfVar.Pages[iPageIndex];
                PdfImage pdfImgSign = PdfImage.FromImage(bmpSign);

                // Unlike the seal overload, bmpWidth and bmpHeight are passed to DrawImage as
                // given, with no millimetre conversion, so they are read directly as PDF points.
                pageVar.Canvas.DrawImage(pdfImgSign, left, top, bmpWidth, bmpHeight);
                pdfVar.SaveToFile(outputfilepath);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                pdfVar.Close();
            }
        }


        /// <summary>
        /// 功能：在 PDF 返回文件添加签名和印章
        /// </summary>
        /// <param name="inputfilepath">PDF文件路径</param>
        /// <param name="iPageIndex">盖章页码</param>
        /// <param name="outputfilepath">加工后输出的印章文件路径</param>
        /// <param name="pfxPath">签名的 PKCS12 证书所在硬盘位置</param>
        /// <returns></returns>
        public static bool PDFWatermarkSeal(string inputfilepath, string outputfilepath, string pfxPath, string modelPicName, int iPageIndex, int sealWidth, int sealHeight, float top, float left)
        {
            PdfDocument pdfVar = new PdfDocument();
            try
            {
                pdfVar.LoadFromFile(inputfilepath);
                if (iPageIndex >= pdfVar.Pages.Count)
                {
                    return false;
                }
                PdfPageBase pageVar = pdfVar.Pages[iPageIndex];
                PdfImage image = PdfImage.FromFile(modelPicName);   
                // Same millimetre-to-point conversion as the Bitmap seal overload: a 30 mm seal
                // becomes about 85 points.
                float width = sealWidth * 2.8346f;                  //把印章的宽从mm转为point
                float height = sealHeight * 2.8346f;                //把印章的高从mm转为point

                //加载PKCS12证书
                PdfCertificate cert = new PdfCertificate(pfxPath, "<PFX_PASSWORD>");

                // The signature is attached to pageVar using the certificate loaded from pfxPath;
                // the last argument is the signature's name.
                PdfSignature signature = new PdfSignature(pdfVar, pageVar, cert, "证书测试");

                signature.ContactInfo = "过证书信息";
                // DocumentPermissions is assigned twice in this method, and the later
                // ForbidChanges assignment is the value in force when the file is saved.
                signature.Certificated = true;
                signature.DocumentPermissions = PdfCertificationFlags.AllowFormFill;
                // The position is scaled by 0.75 while the size stays in converted points: top 200
                // and left 100 give a corner at (75, 150), and a 40 mm square gives a 113.4-point
                // box.
                signature.Bounds = new RectangleF(new PointF(left * 0.75f, top * 0.75f), new SizeF(width, height));
                signature.IsTag = true;
                // With the Custome graphic type, the signature takes its appearance from the image
                // file at modelPicName, drawn inside Bounds.
                signature.ConfigGraphicType = ConfiguerGraphicType.Custome;
                signature.ConfiguerGraphicPath = modelPicName;
                signature.DocumentPermissions = PdfCertificationFlags.ForbidChanges;//设置电子签名文档权限为禁止修改
                pdfVar.SaveToFile(outputfilepath);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                pdfVar.Close();
            }
        }

        /// <summary>
        /// 功能：在 PDF 返回文件添加签名和印章
        /// </summary>
        /// <param name="inputfilepath">PDF文件路径</param>
        /// <param name="iPageIndex">盖章页码</param>
        /// <param name="outputfilepath">加工后输出的印章文件路径</param>
        /// <param name="pfxPath">签名的 PKCS12 证书所在硬盘位置</param>
        /// <returns></returns>
        public static bool PDFWatermarkBmp(string inputfilepath, string outputfilepath, string pfxPath, string modelPicName, int iPageIndex, int bmpWidth, int bmpHeight, float top, float left)
        {
            PdfDocument pdfVar = new PdfDocument();
            try
            {
                pdfVar.LoadFromFile(inputfilepath);
                if (iPageIndex >= pdfVar.Pages.Count)
                {
                    return false;
                }
                PdfPageBase pageVar = pdfVar.Pages[iPageIndex];
                PdfImage image = PdfImage.FromFile(modelPicName); 
                // The image is drawn at the 0.75-scaled position with bmpWidth and bmpHeight
                // unscaled: top 200 and left 100 place it at (75, 150).
                pageVar.Canvas.DrawImage(image, left * 0.75f, top * 0.75f, bmpWidth, bmpHeight);

                //加载PKCS12证书
                PdfCertificate cert = new PdfCertificate(pfxPath, "<PFX_PASSWORD>");

                PdfSignature signature = new PdfSignature(pdfVar, pageVar, cert, "证书测试");

                signature.ContactInfo = "过证书信息";
                signature.Certificated = true;
                // The signature is marked as certifying and allows only form filling, with no
                // later change to its permissions in this method.
                signature.DocumentPermissions = PdfCertificationFlags.AllowFormFill;
                pdfVar.SaveToFile(outputfilepath);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                pdfVar.Close();
            }
        }

        /// <summary>
        /// 水印
        /// </summary>
        /// <param name="inputfilepath">输入文件</param>
        /// <param name="outputfilepath">输出文件</param>
        /// <param name="modelPicName">水印路径</param>
        /// <param name="top">水印坐标</param>
        /// <param name="left">水印坐标</param>
        /// <returns></returns>
        public static bool PDFWatermark(string inputfilepath, string outputfilepath, string modelPicName, float top, float left)
        {
            PdfDocument pdfVar = new PdfDocument();
            try
            {
                pdfVar.LoadFromFile(inputfilepath);
                // Every page is stamped. A document with no pages draws nothing but is still saved
                // and returns true.
                for (int i = 0; i < pdfVar.Pages.Count; i++)
                {
                    PdfPageBase pageVar = pdfVar.Pages[i];
                    // The image file is loaded again for each page, so a missing or unreadable
                    // file fails on the first page and returns false.
                    PdfImage image = PdfImage.FromFile(modelPicName);
                    // The image is drawn at 0.75 of its native size: a 400 × 200 image becomes 300
                    // × 150 points.
                    float width = image.Width * 0.75f;
                    float height = image.Height * 0.75f;

                    //指定目标图片绘画到PDF页面的位置以及尺寸
                    float x = (pageVar.Canvas.ClientSize.Width - width) / 2;
                    // Each page receives the image at the same top and left values, whatever that
                    // page's size.
                    pageVar.Canvas.DrawImage(image, left, top, width, height);
                }
                pdfVar.SaveToFile(outputfilepath);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                pdfVar.Close();
            }
        }
    }


}
