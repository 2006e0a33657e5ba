/*
 * Pairs a TBSSign body with its signature bit string, encodes them as a two-element DER sequence,
 * and loads or writes them as XML. Every loader hands the body to toSign.LoadByXML, turns a
 * positive result from it into 3 and any exception into 9. The plain-string and element loaders
 * then read the signature element through the Signature property. SESWaterMark reads a text or
 * image watermark description from an XML element. It draws that watermark centred on a Graphics
 * surface that the caller supplies.
 */
using System;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    //电子印章带签名
    [Serializable]
    public class SESSignature : Asn1Encodable
    {
        /// <summary>
        /// Public so callers can reach the body directly; the default constructor creates it so
        /// that the loaders can fill it.
        /// </summary>
        public TBSSign toSign;//头+印章内容+签名内容
        DerBitString signature;//印章签名结果

        public string Signature
        {
            get { return signature == null ? "" : Convert.ToBase64String(signature.GetOctets()); }
            set { signature = new DerBitString(Convert.FromBase64String(value)); }
        }

        //编码
        public override Asn1Object ToAsn1Object()
        {
            // Body at index 0 and signature at index 1, matching the private constructor.
            return new DerSequence(toSign, signature);
        }

        //实例
        public new static SESSignature GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }

        //实例
        public new static SESSignature GetInstance(object obj)
        {
            if (obj is SESSignature)
            {
                return (SESSignature)obj;
            }
            if (obj == null)
            {
                return null;
            }

            // Input that is not a sequence fails in Asn1Sequence.GetInstance; a sequence of the
            // wrong size fails in the constructor.
            return new SESSignature(Asn1Sequence.GetInstance(obj));
        }

        private SESSignature(Asn1Sequence seq)
        {
            if (seq.Count != 2)
            {
                throw new ArgumentException("Bad sequence size: " + seq.Count);
            }

            toSign = TBSSign.GetInstance(seq[0]);
            signature = DerBitString.GetInstance(seq[1]);
        }

        public SESSignature(TBSSign toSign, DerBitString signature)
        {
            this.toSign = toSign;
            this.signature = signature;
        }

        public SESSignature(TBSSign toSign, byte[] signature)
        {
            this.toSign = toSign;
            this.signature = new DerBitString(signature);
        }

        public SESSignature()
        {
            // toSign must exist before any LoadByXML call, since every loader calls into it.
            toSign = new TBSSign();
        }
        /// <summary>
        /// 从XML加载电子印章
        /// </summary>
        /// <param name="signData">XML字符串</param>
        /// <param name="wmEle">水印数据节点</param>
        /// <returns></returns>
        public int LoadByXML(string signData, System.Xml.XmlElement wmEle)
        {
            // Same as the three-argument overload with isBlock set to 0.
            return LoadByXML(signData, wmEle,0);
        }
        /// <summary>
        /// 从XML加载电子印章
        /// </summary>
        /// <param name="signDataBase64">XML字符串</param>
        /// <param name="wmEle">水印数据节点</param>
        /// <returns></returns>
        public int LoadByXMLStringBase64(string signDataBase64, System.Xml.XmlElement wmEle,int isBlock)
        {
            try
            {
                // The decoded bytes are read as UTF-8 XML text; bad base64 or malformed XML ends
                // in the catch and returns 9.
                byte[] xmlData = Convert.FromBase64String(signDataBase64); 
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities that the
                // document references.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(Encoding.UTF8.GetString(xmlData));
                System.Xml.XmlElement root = xmlDoc.DocumentElement;
                // Only toSign is loaded here; the signature field keeps whatever value it already
                // had.
                if (toSign.LoadByXML(root, wmEle, isBlock) > 0)
                {
                    return 3;
                }
            }
            catch (Exception e)
            {
                MyLog.WritLog("SESSignature类中,函数LoadByXML异常:" + e.Message);
                return 9;
            }
            return 0;
        }
        public int LoadByXML(string signData, System.Xml.XmlElement wmEle, int isBlock)
        {
            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.XmlResolver = null;
                // signData is raw XML text here, not base64.
                xmlDoc.LoadXml(signData);
                System.Xml.XmlElement root = xmlDoc.DocumentElement;
                if(toSign.LoadByXML(root,wmEle,isBlock)>0)
                {
                    return 3;
                }

                // Bad base64 in the signature element throws inside the setter and returns 9,
                // after toSign has already been loaded.
                string vl= XmlUtil.GetElementText(root,"signature");
                Signature = vl; 
            }
            catch (Exception e)
            {                
                MyLog.WritLog("SESSignature类中,函数LoadByXML异常:" + e.Message);
                return 9;
            }
            return 0;
        }
        public int LoadByXML(System.Xml.XmlElement documentElement, System.Xml.XmlElement wmEle, int isBlock)
        {
            try
            { 
                // documentElement itself is the root, so the signature child must sit directly
                // under it.
                if (toSign.LoadByXML(documentElement, wmEle, isBlock) > 0)
                {
                    return 3;
                }

                string vl = XmlUtil.GetElementText(documentElement, "signature");
                Signature = vl;
            }
            catch (Exception e)
            {
                MyLog.WritLog("SESSignature类中,函数LoadByXML异常:" + e.Message);
                return 9;
            }
            return 0;
        }

        public System.Xml.XmlElement ToXML()
        {
             
            // A private XmlDocument owns the returned element, so callers must import it before
            // inserting it into another document.
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement root = xmlDoc.CreateElement("SESSignature");           
            root.AppendChild(toSign.ToXML(xmlDoc));
            // AppendChild returns the new signature node, so InnerText is set on it; a null
            // signature gives empty text.
            root.AppendChild(xmlDoc.CreateElement("signature")).InnerText = Signature;
            return root;
        }
        public string ToXMLString()
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // The root here is named SESeal, while ToXML names it SESSignature; the children are
            // the same.
            System.Xml.XmlElement root = xmlDoc.CreateElement("SESeal");
            root.AppendChild(toSign.ToXML(xmlDoc)); 
            root.AppendChild(xmlDoc.CreateElement("signature")).InnerText = Signature;
            return root.OuterXml;
        }
    }

    //电子印章水印数据
    [Serializable]
    public class SESWaterMark
    {
        /// <summary>
        /// 1 means text and 2 means image; DrawWaterMark draws nothing for any other value.
        /// </summary>
        public int type = 1;//默认文字
        public string content;
        public string imgPath;

        /// <summary>
        /// Colour channels passed to Color.FromArgb for text, so each must lie in 0..255 or drawing
        /// throws.
        /// </summary>
        public int red;
        public int green;
        public int blue;

        public int Type { get { return type; } }
        /// <summary>
        /// Returns 2 when wmEle is null or when the content or imgPath that type requires is
        /// missing, 1 when a number fails to parse, and 0 otherwise. Elements that are missing
        /// leave existing field values in place, so a reused instance keeps its old data.
        /// </summary>
        public int LoadByXML(System.Xml.XmlElement wmEle)
        {
            try
            {
                if (wmEle == null)
                {
                    return 2;
                }
                //水印的类型
                string bufStr = XmlUtil.GetElementText(wmEle, "type");
                if (!string.IsNullOrEmpty(bufStr))
                {
                    // A type that is not numeric throws FormatException, which returns 1.
                    type = Convert.ToInt32(bufStr);
                }
               
                //内容
                bufStr = XmlUtil.GetElementText(wmEle, "content");
                if (!string.IsNullOrEmpty(bufStr))
                {
                    content = bufStr ;
                }
                if (type == 1 && string.IsNullOrEmpty(content))//文字类型水印
                {
                    // Returning here skips the image and colour fields, which keep their earlier
                    // values.
                    return 2;
                }

                //图片
                bufStr = XmlUtil.GetElementText(wmEle, "imgPath");
                if (!string.IsNullOrEmpty(bufStr))
                {
                    imgPath = bufStr ;
                }
                if (type == 2 && string.IsNullOrEmpty(imgPath))//图片类型水印
                {
                    return 2;
                }

                //红色
                bufStr = XmlUtil.GetElementText(wmEle, "red");
                if (!string.IsNullOrEmpty(bufStr))
                {
                    red = Convert.ToInt32(bufStr) ;
                }

                //绿色
                bufStr = XmlUtil.GetElementText(wmEle, "green");
                if (!string.IsNullOrEmpty(bufStr))
                {
                    green = Convert.ToInt32(bufStr);
                }

                //蓝色
                bufStr = XmlUtil.GetElementText(wmEle, "blue");
                if (!string.IsNullOrEmpty(bufStr))
                {
                    blue = Convert.ToInt32(bufStr);
                }
            }
            catch (Exception)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// 绘制水印
        /// </summary>
        /// <param name="grap"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageAtt"></param>
        public void DrawWaterMark(System.Drawing.Graphics grap,int width,int height,System.Drawing.Imaging.ImageAttributes imageAtt)
        {
            // Type holds one value, so at most one of these branches runs.
            if (type == 1)//文字水印
            {
                DrawWMString(grap, width, height);
            }
            if (type == 2)//图片水印
            {
                DrawWMImage(grap, width, height, imageAtt);
            }
        }
        /// <summary>
        /// 绘制文字类型水印
        /// </summary>
        /// <param name="grap"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void DrawWMString(System.Drawing.Graphics grap,int width,int height)
        {
            // Candidate point sizes from largest to smallest; the first one that fits inside width
            // is used, and if none fits the loop ends on size 4.
            int[] sizes = new int[] { 90, 80, 70, 60, 50, 48, 46, 44, 42, 40, 38, 36
          , 34, 32, 30, 28, 26, 24, 22, 20, 18, 16, 14, 12, 10,8,6,4};
            System.Drawing.Font crFont = null;
            System.Drawing.SizeF crSize  = new System.Drawing.SizeF();
            for (int i = 0; i < sizes.Length; i++)
            {
                // Disposes the previous candidate before creating the next, so only the final font
                // is still alive after the loop.
                if (crFont != null)
                    crFont.Dispose();
                crFont = new System.Drawing.Font("Arial Black", sizes[i],
                  System.Drawing.FontStyle.Bold);
                crSize = grap.MeasureString(content, crFont);

                // Example: with width 300, if 90pt measures 320 wide and 80pt measures 285, the
                // loop stops at 80pt.
                if ((ushort)crSize.Width < (ushort)width)
                    break;
            }

            // An alpha of 50 out of 255 makes the text mostly transparent in the loaded colour.
            System.Drawing.Brush semiTransBrush2 = new System.Drawing.SolidBrush(
            System.Drawing.Color.FromArgb(50, red, green, blue));
          
            grap.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            // Centres the text: for width 300, height 100 and a 285 by 40 text box, x = (300 -
            // 285) / 2 = 7.5 and y = 50 - 20 = 30.
            grap.DrawString(content,
                      crFont,
                      semiTransBrush2,
                      (width - crSize.Width) / 2, height / 2 - crSize.Height / 2,
                      System.Drawing.StringFormat.GenericDefault);
            // Both GDI objects are released here; grap stays with the caller.
            crFont.Dispose();
            semiTransBrush2.Dispose();
        }
        /// <summary>
        /// 绘制图片类型水印
        /// </summary>
        /// <param name="grap"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageAtt"></param>
        public void DrawWMImage(System.Drawing.Graphics grap, int width, int height, System.Drawing.Imaging.ImageAttributes imageAtt)
        {
            // A missing file draws nothing and raises no error.
            if (System.IO.File.Exists(imgPath))
            {
                using (System.Drawing.Image img = System.Drawing.Image.FromFile(imgPath))
                {
                    // A new 32-bit ARGB bitmap starts fully transparent, so only the scaled image
                    // adds visible pixels.
                    System.Drawing.Bitmap transparent = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(transparent);

                    // Scales the whole image into the top-left area of width/2 by height/2,
                    // ignoring its aspect ratio.
                    g.DrawImage(img,
                        new System.Drawing.Rectangle(0, 0, width / 2, height / 2),
                        new System.Drawing.Rectangle(0, 0, img.Width, img.Height),
                        System.Drawing.GraphicsUnit.Pixel);

                    g.Dispose();

                    // White pixels from the image become transparent; the empty area was already
                    // transparent.
                    transparent.MakeTransparent(System.Drawing.Color.White);//白色是透明

                    // Copies that quarter area to the centre: for width 400 and height 200 the
                    // image lands in a 200 by 100 box at (100, 50), with imageAtt applied.
                    grap.DrawImage(transparent,
                        new System.Drawing.Rectangle(width / 4, height / 4, width / 2, height / 2),
                        0, 0,
                        width / 2, height / 2, System.Drawing.GraphicsUnit.Pixel, imageAtt);

                    transparent.Dispose();
                    img.Dispose();
                }
            }
        }
    }
}
