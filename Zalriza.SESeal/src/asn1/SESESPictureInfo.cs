/*
 * Represents a seal picture as four ASN.1 values (an IA5String type, an OCTET STRING of image
 * bytes, and INTEGER width and height) and moves them between a DER SEQUENCE, XML elements and
 * drawn images. Constructors and GetInstance fill the four values. LoadByXML fills them from XML
 * together with the watermark and isBlock, and ToXML or ToXMLString write them back under the same
 * element names. The image methods decode the bytes and pass them through opacityImg, which fades
 * alpha and adds the watermark. They then gray the result when projectFlag is 5, or always in the
 * Gray variants, and return either a System.Drawing bitmap or iTextSharp images, optionally cut
 * into equal-width strips.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1;
using System.Xml;
using Zalriza.SESeal.Tool;
using Zalriza.Common;


namespace Zalriza.SESeal.asn1
{
    /// <summary>
    /// 印章图片(PKCS#10和印章中通用)
    /// </summary>
    [Serializable]
    public class SESESPictureInfo : Asn1Encodable
    {

        /// <summary>
        /// These four values are the only ones written to ASN.1 and XML; wm, isBlock and
        /// projectFlag exist only in memory.
        /// </summary>
        DerIA5String type = null;			//图片类型
        DerOctetString data = null;			//图片
        DerInteger width = null;			//图片宽
        DerInteger height = null;			//图片高
        /// <summary>
        /// Drawn over each rendered image when set; LoadByXML creates it only when a watermark
        /// element is passed.
        /// </summary>
        public SESWaterMark wm = null;	//水印类
        /// <summary>
        /// Read by opacityImg: 0 draws the source through the alpha-fading color matrix, and any
        /// other value draws it unchanged.
        /// </summary>
        public int isBlock = 0;             //是否分块 0:分块  1:不分块
        /// <summary>
        /// Only the value 5 changes rendering, making the colour image methods convert their output
        /// to gray.
        /// </summary>
        public int projectFlag = 0;             //工程标识0:无，1：主办方，2：供应方，3：承办方,4：结论，5：不可用章

        /// <summary>
        /// 图片类型
        /// </summary>
        /// <returns></returns>
        public String Type
        {
            // Returns an empty string rather than null while no type is set; Width and Height
            // likewise read as 0 when unset.
            get { if (type != null) { return type.GetString(); } else { return ""; } }
            set { this.type = new DerIA5String(value); }
        }
        /// <summary>
        /// 图片数据
        /// </summary>
        public String Data
        {
            get { if (data != null) { return Convert.ToBase64String(data.GetOctets()); } else { return ""; } }
            // Expects Base64 text; invalid input makes Convert.FromBase64String throw a
            // FormatException.
            set { this.data = new DerOctetString(Convert.FromBase64String(value)); }
        }
        /// <summary>
        /// 图片宽度单位为mm
        /// </summary>
        public int Width
        {
            get { if (width != null) { return width.Value.IntValue; } else { return 0; } }
            set { this.width = new DerInteger(value); }
        }
        /// <summary>
        /// 图片高度,单位mm
        /// </summary> 
        public int Height
        {
            get { if (height != null) { return height.Value.IntValue; } else { return 0; } }
            set { this.height = new DerInteger(value); }
        }

        public SESESPictureInfo() { }

        /// <summary>
        /// 印章图片
        /// </summary>
        /// <returns></returns>
        public override Asn1Object ToAsn1Object()
        {
            Asn1EncodableVector vec = new Asn1EncodableVector();
            // The order must match the indexes read by the sequence constructor: type, data,
            // width, height.
            vec.Add(type);
            vec.Add(data);
            vec.Add(width);
            vec.Add(height);
            return new DerSequence(vec);
        }
        public static SESESPictureInfo GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            // Unwraps a tagged value, explicitly or implicitly according to the flag, then parses
            // the sequence inside.
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }
        public static SESESPictureInfo GetInstance(object obj)
        {
            // An existing instance is returned as is and null gives null; anything else must
            // convert to an Asn1Sequence.
            if (obj is SESESPictureInfo)
            {
                return (SESESPictureInfo)obj;
            }

            if (obj == null)
            {
                return null;
            }

            return new SESESPictureInfo(Asn1Sequence.GetInstance(obj));
        }
        private SESESPictureInfo(Asn1Sequence seq)
        {
            // Exactly four elements are accepted; wm, isBlock and projectFlag keep their defaults
            // because they are not part of the encoding.
            if (seq.Count != 4)
            {
                throw new ArgumentException("Bad sequence size: "
                   + seq.Count);
            }
            this.type = DerIA5String.GetInstance(seq[0]);
            this.data = (DerOctetString)Asn1OctetString.GetInstance(seq[1]);
            this.width = DerInteger.GetInstance(seq[2]);
            this.height = DerInteger.GetInstance(seq[3]);
           
        }
        public SESESPictureInfo(DerIA5String type, DerOctetString data, DerInteger width, DerInteger height)
        {
            this.type = type;
            this.data = data;
            this.width = width;
            this.height = height;
           
        }
        
        /// <summary>
        /// type: GIF,BMP,JPG
        /// data: 印章图片数据
        /// width:印章宽度 毫米
        /// height:印章高度 毫米
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public SESESPictureInfo(String type, byte[] data, int width, int height)
        {
            this.type = new DerIA5String(type);
            this.data = new DerOctetString(data);
            this.width = new DerInteger(width);
            this.height = new DerInteger(height);
        }


        public void SetProjectFlag(int projectFlag)
        {
            this.projectFlag = projectFlag;
        }

        public int GetProjectFlag()
        {
            return projectFlag;
        }

        /// <summary>
        /// 图片类型
        /// </summary>
        /// <returns></returns>
        public String GetPicType()
        {
            // Unlike the Type and Data properties, which return empty strings, GetPicType and
            // GetPicData throw when the field was never set.
            return this.type.GetString();
        }

        public void SetPicType(string t)
        {
            this.type = new DerIA5String(t);
        }
        /// <summary>
        /// 图片数据
        /// </summary>
        public byte[] GetPicData()
        {
            return this.data.GetOctets();
        }
        public void SetPicData(byte[] d)
        {
            this.data = new DerOctetString(d);
        }
        /// <summary>
        /// 图片宽度单位为pix
        /// </summary>
        public float GetWidth()
        {
            // Scales the stored integer by a fixed factor, e.g. a width of 40 gives 40 *
            // 0.03937008 * 72 ≈ 113.39; throws if width was never set.
            return Convert.ToSingle(this.width.Value.LongValue * 0.03937008 * 72);
        }
        public void SetWidth(int w)
        {
            this.width = new DerInteger(w);
        }

        public void SetHeight(int h)
        {
            this.height = new DerInteger(h);
        }
        /// <summary>
        /// 图片高度,单位pix
        /// </summary> 
        public float GetHeight()
        {
            // Uses the same factor as GetWidth, so a height of 50 gives about 141.73.
            return Convert.ToSingle(this.height.Value.LongValue * 0.03937008 * 72); ;
        }


        /// <summary>
        /// 加载印章内容信息
        /// </summary>
        /// <param name="sealInfo"></param>
        /// <param name="wmEle"></param>
        /// <param name="isBlock"></param>
        /// <returns></returns>
        public int LoadByXML(XmlElement sealInfo,XmlElement wmEle,int isBlock)
        {
            // Returns 0 on success, 2 when neither a picture nor a SESESPictureInfo element exists
            // or no type text is found, and 1 when anything throws, after logging the message.
            try
            {
                XmlElement xmlElement = XmlUtil.GetElement(sealInfo, "picture");
                if (xmlElement == null)
                {
                    xmlElement = XmlUtil.GetElement(sealInfo, "SESESPictureInfo");
                    if (xmlElement == null)
                        return 2;
                }
                String value = XmlUtil.GetElementText(xmlElement, "type");
                if (string.IsNullOrEmpty(value))
                {
                    value = XmlUtil.GetElementText(xmlElement, "picType");
                    if (string.IsNullOrEmpty(value))
                        return 2;
                }
                type = new DerIA5String(value);
                // Each value is looked up under its short name first, then under its pic-prefixed
                // name; when both are empty, the current field is kept.
                value = XmlUtil.GetElementText(xmlElement, "data");
                if (string.IsNullOrEmpty(value))
                {
                    value = XmlUtil.GetElementText(xmlElement, "picData");
                }
                if(!string.IsNullOrEmpty(value))
                {
                    data = new DerOctetString(Convert.FromBase64String(value));
                }
                
                value = XmlUtil.GetElementText(xmlElement, "width");
                if (string.IsNullOrEmpty(value))
                {
                    value = XmlUtil.GetElementText(xmlElement, "picWidth");
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Convert.ToInt16 accepts only -32768 to 32767, so a value such as 40000
                        // throws OverflowException and the method returns 1, with fields assigned
                        // earlier in this call already changed.
                        width = new DerInteger(Convert.ToInt16(value));
                    }
                        
                }
                else
                {
                    width = new DerInteger(Convert.ToInt16(value));
                }
                value = XmlUtil.GetElementText(xmlElement, "height");
                if (string.IsNullOrEmpty(value))
                {
                    value = XmlUtil.GetElementText(xmlElement, "picHeight");
                    if (!string.IsNullOrEmpty(value))
                    {
                        height = new DerInteger(Convert.ToInt16(value));
                    }
                       
                }
                else
                {
                    height = new DerInteger(Convert.ToInt16(value));
                }

              
                 // Without a watermark element, any existing wm stays in place.
                 if(wmEle!=null)
                 {
                     wm=new SESWaterMark();
                     wm.LoadByXML(wmEle);
                 }

                 // Set only when every step above succeeded.
                 this.isBlock = isBlock;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESESPictureInfo,加载xml异常:" + ex.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        ///  返回印章XML节点包括子节点 
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            // Writes the same element names that LoadByXML looks for first, so its output loads
            // back; all four fields must be set or this throws.
            XmlElement elementSESESPictureInfo = xmlDoc.CreateElement("picture");
            XmlElement elementType = xmlDoc.CreateElement("type");
            elementType.InnerText = this.type.GetString();
            elementSESESPictureInfo.AppendChild(elementType);
            XmlElement elementData = xmlDoc.CreateElement("data");
            elementData.InnerText = Convert.ToBase64String(this.data.GetOctets());
            elementSESESPictureInfo.AppendChild(elementData);
            XmlElement elementWidth = xmlDoc.CreateElement("width");
            elementWidth.InnerText = this.width.Value.IntValue.ToString();
            elementSESESPictureInfo.AppendChild(elementWidth);
            XmlElement elementHeight = xmlDoc.CreateElement("height");
            elementHeight.InnerText = this.height.Value.IntValue.ToString();
            elementSESESPictureInfo.AppendChild(elementHeight);
            return elementSESESPictureInfo;
        }
        /// <summary>
        /// 返回印章XML字符串包括子节点
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public string ToXMLString(XmlDocument xmlDoc)
        {

            // xmlDoc serves only to create nodes; nothing is appended to it.
            XmlElement elementSESESPictureInfo = xmlDoc.CreateElement("picture");
            XmlElement elementType = xmlDoc.CreateElement("type");
            elementType.InnerText = this.type.GetString();
            elementSESESPictureInfo.AppendChild(elementType);
            XmlElement elementData = xmlDoc.CreateElement("data");
            elementData.InnerText = Convert.ToBase64String(this.data.GetOctets()); ;
            elementSESESPictureInfo.AppendChild(elementData);
            XmlElement elementWidth = xmlDoc.CreateElement("width");
            elementWidth.InnerText = this.width.Value.IntValue.ToString();
            elementSESESPictureInfo.AppendChild(elementWidth);
            XmlElement elementHeight = xmlDoc.CreateElement("height");
            elementHeight.InnerText = this.height.Value.IntValue.ToString();
            elementSESESPictureInfo.AppendChild(elementHeight);
            // Returns text rather than a node: the children's markup, escaped by InnerXml, wrapped
            // in a literal picture tag pair.
            return "<picture>" + elementSESESPictureInfo.InnerXml+ "</picture>";

        }
        /// <summary>
        /// 根据透明度获取图片
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public Bitmap opacityImg(System.Drawing.Image image, int width, int height, int srcX, int srcY)
        {
            // With val at 0 the last matrix row adds nothing to the colour channels, so the matrix
            // only scales alpha by 0.8; an opaque pixel at alpha 255 is drawn at about 204.
            int val = 0;
            float changecolor = 0.006f * val;
            System.Drawing.Imaging.ColorMatrix colormatrix = new System.Drawing.Imaging.ColorMatrix(
                new float[][] 
                {
                new float[]{1,0,0,0,0},
                new float[]{0,1,0,0,0},
                new float[]{0,0,1,0,0},
                new float[]{0,0,0,0.8f,0},
                new float[]{changecolor,changecolor,changecolor,0,1} 
                });

            System.Drawing.Imaging.ImageAttributes imgAttributes = new System.Drawing.Imaging.ImageAttributes();
            imgAttributes.SetColorMatrix(colormatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);


            // A 32-bit ARGB target keeps the faded transparency; the caller owns the returned
            // bitmap and must dispose it.
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            if (this.isBlock == 0)//0:分块 1:不分块
            {
                // Copies the width × height region starting at (srcX, srcY) in the source to the
                // top-left of the new bitmap, which is how the strip methods cut one slice per
                // call.
                graphics.DrawImage(image, new System.Drawing.Rectangle(0, 0, width, height), srcX, srcY, width, height, GraphicsUnit.Pixel, imgAttributes);
            }
            else
            {
                graphics.DrawImage(image, new System.Drawing.Rectangle(0, 0, width, height), srcX, srcY, width, height, GraphicsUnit.Pixel);
            }
            if (this.wm != null)
            {
                // The watermark is given the full source size, not the slice size passed in.
                wm.DrawWaterMark(graphics, image.Width, image.Height, imgAttributes);
            }
            graphics.Dispose();
            imgAttributes.Dispose();

            return bitmap;
        }
        /// <summary>
        /// 把图片灰度化
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public static Bitmap ToGray(Bitmap bmp)
        {
            // Rewrites pixels in place and returns the same bitmap, so the argument is changed
            // too. Example: R=200, G=100, B=50 gives 60 + 59 + 5.5 = 124.5, truncated to 124, and
            // alpha is kept.
            for (int i = 0; i < bmp.Width; i++)
            {
                for (int j = 0; j < bmp.Height; j++)
                {
                    Color color = bmp.GetPixel(i, j);
                    //计算灰度值
                    int Avg = (int)(color.R * 0.3d + color.G * 0.59d + color.B * 0.11d);
                    Color newColor = Color.FromArgb(color.A, Avg, Avg, Avg);
                    bmp.SetPixel(i, j, newColor);
                }
            }
            return bmp;
        }
        public System.Drawing.Image GetWinImage()
        {
            // Returns null when there are no image bytes or when decoding or drawing throws;
            // errors are logged.
            if (this.data == null || this.data.Equals("") || this.data.GetOctets() == null || this.data.GetOctets().Length == 0)
                return null;

            System.Drawing.Image image = null;
            try
            {
                byte[] datas = this.data.GetOctets();
                System.Drawing.Image src = System.Drawing.Image.FromStream(new MemoryStream(datas, 0, datas.Length));
             

                    // The decoded source is disposed once faded; the returned object is the bitmap
                    // itself, grayed in place when projectFlag is 5.
                    Bitmap bitmap = this.opacityImg(src, src.Width, src.Height, 0, 0);
                    src.Dispose();
                    if (projectFlag == 5)//5代表不可用章
                    {
                        bitmap = ToGray(bitmap);
                    }
                    image = bitmap;
                

            }
            catch (Exception ex)
            {
                Zalriza.Common.MyLog.WritLog("SESESPictureInfo中, GetWinImage异常:" + ex.Message);
                return null;
            }
            return image;
        }
      

        public iTextSharp.text.Image GetImage()
        {
            if (this.data == null || this.data.Equals(""))
            return null;

            iTextSharp.text.Image image = null;
            try
            {
                byte[] datas = this.data.GetOctets();
                System.Drawing.Image src = System.Drawing.Image.FromStream(new MemoryStream(datas, 0, datas.Length));
                    Bitmap bitmap = this.opacityImg(src, src.Width, src.Height, 0, 0);
                    src.Dispose();
                    if (projectFlag == 5)//5代表不可用章
                    {
                        bitmap = ToGray(bitmap);
                    }

                    // Converts the bitmap through PNG into an iTextSharp image, after which the
                    // bitmap is disposed.
                    image = iTextSharp.text.Image.GetInstance(bitmap, System.Drawing.Imaging.ImageFormat.Png);
                    bitmap.Dispose();
            }
            catch (Exception ex)
            {
                Zalriza.Common.MyLog.WritLog("SESESPictureInfo中, GetImage异常:" + ex.Message);
                return null;
            }
            return image;
        }

        public iTextSharp.text.Image GetGrayImage()
        {
            if (this.data == null || this.data.Equals(""))
                return null;

            iTextSharp.text.Image image = null;
            try
            {
                byte[] datas = this.data.GetOctets();
                System.Drawing.Image src = System.Drawing.Image.FromStream(new MemoryStream(datas, 0, datas.Length));
                
                    Bitmap bitmap = this.opacityImg(src, src.Width, src.Height, 0, 0);
                    src.Dispose();
                    // Always grays regardless of projectFlag, then draws two 4-pixel black lines
                    // across the image; a height of 200 puts them at y = 50 and y = 150.
                    bitmap = ToGray(bitmap);
                    using (Graphics g = Graphics.FromImage(bitmap))
                    using (Pen blackPen = new Pen(Color.Black, 4))
                    {
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                    g.DrawLine(blackPen, 0, bitmap.Height / 4, bitmap.Width, bitmap.Height / 4);
                    g.DrawLine(blackPen, 0, bitmap.Height * 3 / 4, bitmap.Width, bitmap.Height * 3 / 4);
                    image = iTextSharp.text.Image.GetInstance(bitmap, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    bitmap.Dispose();
                
            }
            catch (Exception ex)
            {
                Zalriza.Common.MyLog.WritLog("SESESPictureInfo中, GetImage异常:" + ex.Message);
                return null;
            }
            return image;
        }

        /// <summary>
        /// 获取印章集合
        /// </summary>
        /// <param name="sealCount">印章数量</param>
        /// <returns></returns>
        public List<iTextSharp.text.Image> GetImage(int sealCount)
        {
            // Any failure returns null instead of a partial list.
            List<iTextSharp.text.Image> list = new List<iTextSharp.text.Image>();
            try
            {
                byte[] datas = this.data.GetOctets();
                System.Drawing.Image src = System.Drawing.Image.FromStream(new MemoryStream(datas, 0, datas.Length));
                // Integer division splits the picture into equal strips: width 301 with sealCount
                // 3 gives 100-pixel strips at x = 0, 100 and 200, and the last column is not used.
                // A sealCount of 0 or missing data throws inside the try, so the method returns
                // null.
                int imgWidth = src.Width / sealCount;
                for (int i = 0; i < sealCount; i++)
                {
                    Bitmap bitmap = this.opacityImg(src, imgWidth, src.Height, i * imgWidth, 0);
                    if (projectFlag == 5)//5代表不可用章
                    {
                        bitmap = ToGray(bitmap);
                    }
                    iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(bitmap, System.Drawing.Imaging.ImageFormat.Png);
                    bitmap.Dispose();
                    list.Add(image);
                }
                src.Dispose();
            }
            catch (Exception ex)
            {
                Zalriza.Common.MyLog.WritLog("SESESPictureInfo中, GetImage异常:" + ex.Message);
                return null;
            }
            return list;
        }

        public List<iTextSharp.text.Image> GetGrayImage(int sealCount)
        {
            List<iTextSharp.text.Image> list = new List<iTextSharp.text.Image>();
            try
            {
                byte[] datas = this.data.GetOctets();
                System.Drawing.Image src = System.Drawing.Image.FromStream(new MemoryStream(datas, 0, datas.Length));
                int imgWidth = src.Width / sealCount;
                
                    for (int i = 0; i < sealCount; i++)
                    {
                        // Every strip is grayed and struck with the same two lines as
                        // GetGrayImage(), regardless of projectFlag.
                        Bitmap bitmap = this.opacityImg(src, imgWidth, src.Height, i * imgWidth, 0);
                        bitmap = ToGray(bitmap);
                        Graphics g = Graphics.FromImage(bitmap);
                        Pen blackPen = new Pen(Color.Black, 4);
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                        g.DrawLine(blackPen, 0, bitmap.Height / 4, bitmap.Width, bitmap.Height / 4);
                        g.DrawLine(blackPen, 0, bitmap.Height * 3 / 4, bitmap.Width, bitmap.Height * 3 / 4);
                        blackPen.Dispose();
                        g.Dispose();

                        iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(bitmap, System.Drawing.Imaging.ImageFormat.Png);
                        bitmap.Dispose();
                        list.Add(image);
                    
                }
                src.Dispose();
            }
            catch (Exception ex)
            {
                Zalriza.Common.MyLog.WritLog("SESESPictureInfo中, GetImage异常:" + ex.Message);
                return null;
            }
            return list;
        }
    }
}
