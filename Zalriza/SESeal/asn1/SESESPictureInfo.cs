/*
 * Holds a seal picture as a four-field ASN.1 sequence (IA5 type text, octet-string image bytes,
 * integer width and height), plus in-memory settings that are not encoded: a watermark, a
 * chained-seal flag and a project flag. An instance is built from a decoded sequence, from raw
 * values, or from XML through LoadByXML, and is written back out through ToAsn1Object, ToXML or
 * ToXMLString. The image getters decode the stored bytes with System.Drawing and pass them through
 * opacityImg, which scales alpha to 0.7 unless isBlock is nonzero and draws any watermark. When
 * projectFlag is 5 the result is then turned gray. The getters return a Bitmap, one iTextSharp
 * image, or a list of equal-width iTextSharp slices.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Math;
using System.Drawing;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Xml;
using Zalriza.Common;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalriza.SESeal.asn1
{
    [Serializable]
    public class SESESPictureInfo : Asn1Encodable
    {
        /// <summary>
        /// These four fields are the only ones ToAsn1Object encodes, so wm, isBlock and projectFlag
        /// are lost on a DER round trip.
        /// </summary>
        DerIA5String type;
        DerOctetString data;
        DerInteger width;
        DerInteger height;
        /// <summary>
        /// Assigned only by LoadByXML when a watermark element is passed, and drawn over each
        /// picture rendered by opacityImg.
        /// </summary>
        public SESWaterMark wm;
        public int isBlock;//是否连章
        /// <summary>
        /// A value of 5 makes every image getter convert its result to gray through ToGray.
        /// </summary>
        public int projectFlag;

        public string Type
        {
            // Returns an empty string when unset, whereas GetPicType and ToXML dereference type
            // directly.
            get { return (type != null) ? ((DerStringBase)type).GetString() : ""; }
            set { type = new DerIA5String(value); }
        }

        public string Data
        {
            // The setter goes through Convert.FromBase64String, so text that is not valid Base64
            // throws instead of being stored.
            get { return (data != null) ? Convert.ToBase64String(((Asn1OctetString)data).GetOctets()) : ""; }
            set { data = new DerOctetString(Convert.FromBase64String(value)); }
        }

        public int Width
        {
            // Returns 0 when unset; the raw stored number is returned here, not the point value
            // that GetWidth computes.
            get { return (width != null) ? width.Value.IntValue : 0; }
            set { width = new DerInteger(value); }
        }

        public int Height
        {
            get { return (height != null) ? height.Value.IntValue : 0; }
            set { height = new DerInteger(value); }
        }


        public SESESPictureInfo()
        {
        }

        public override Asn1Object ToAsn1Object()
        {
            // The element order must match the indices the private sequence constructor reads:
            // type, data, width, height.
            return new DerSequence(type, data, width, height);
        }

        public static SESESPictureInfo GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            // The explicitly flag is handed to Asn1Sequence.GetInstance, which decides whether the
            // tag wraps the sequence explicitly or implicitly.
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }

        public static SESESPictureInfo GetInstance(object obj)
        {
            // An existing instance is returned as is, null gives null, and anything else must
            // parse as an ASN.1 sequence.
            if (obj is SESESPictureInfo)
                return (SESESPictureInfo)obj;

            if (obj == null)
                return null;

            return new SESESPictureInfo(Asn1Sequence.GetInstance(obj));
        }

        private SESESPictureInfo(Asn1Sequence seq)
        {
            // Exactly four elements are accepted; a sequence with fewer or extra fields is
            // rejected rather than partly read.
            if (seq.Count != 4)
            {
                throw new ArgumentException("Bad sequence size: " + seq.Count);
            }

            type = DerIA5String.GetInstance(seq.GetObjectAt(0));
            data = (DerOctetString)Asn1OctetString.GetInstance(seq.GetObjectAt(1));
            width = DerInteger.GetInstance(seq.GetObjectAt(2));
            height = DerInteger.GetInstance(seq.GetObjectAt(3));


        }

        public SESESPictureInfo(
            DerIA5String type,
            DerOctetString data,
            DerInteger width,
            DerInteger height)
        {
            this.type = type;
            this.data = data;
            this.width = width;
            this.height = height;
        }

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
        public String GetPicType()
        {
            return ((DerStringBase)type).GetString();
        }

        public void SetPicType(string t)
        {
            type = new DerIA5String(t);
        }

        public byte[] GetPicData()
        {
            return ((Asn1OctetString)data).GetOctets();
        }

        public void SetPicData(byte[] d)
        {
            data = new DerOctetString(d);
        }

        public float GetWidth()
        {
            // Treats the stored value as millimetres and converts it to PDF points: mm ×
            // 0.03937008 inches per mm × 72 points per inch. For example, 40 gives 40 × 2.83464576
            // ≈ 113.39 points. width must have been set.
            return Convert.ToSingle(width.Value.LongValue * 0.03937008 * 72);

        }

        public void SetWidth(int w)
        {
            width = new DerInteger(w);
        }

        public void SetHeight(int h)
        {
            height = new DerInteger(h);
        }

        public float GetHeight()
        {
            // Same conversion as GetWidth; for example, a height of 30 gives about 85.04 points.
            return Convert.ToSingle(height.Value.LongValue * 0.03937008 * 72);
        }

        /// <summary>
        /// Returns 0 on success, 2 when neither a picture nor a SESESPictureInfo element exists or
        /// no type text is found, and 1 when an exception is logged. Each field tries its primary
        /// element name first, then the pic-prefixed name. Fields assigned before a failure keep
        /// their new values.
        /// </summary>
        public int LoadByXML(XmlElement sealInfo, XmlElement wmEle,int isBlock)
        {
            {
                try
                {
                    XmlElement proot = XmlUtil.GetElement(sealInfo, "picture");
                    if (proot == null)
                    {
                        proot = XmlUtil.GetElement(sealInfo, "SESESPictureInfo");
                        if (proot == null) return 2;
                    }
                    string p = XmlUtil.GetElementText(proot, "type");
                    if (string.IsNullOrEmpty(p))
                    {
                        p = XmlUtil.GetElementText(proot, "picType");
                        if (string.IsNullOrEmpty(p)) return 2;
                    }

                    type = new DerIA5String(p);

                    // If both data and picData are empty, an empty string decodes to zero bytes,
                    // while a null string throws and the method returns 1.
                    p = XmlUtil.GetElementText(proot, "data");
                    if (string.IsNullOrEmpty(p))
                    {
                        p = XmlUtil.GetElementText(proot, "picData");
                        if (string.IsNullOrEmpty(p)) { }

                    }
                    data = new DerOctetString(Convert.FromBase64String(p));

                    // Width and height parse through Convert.ToInt16, so values outside
                    // -32768..32767 or non-numeric text throw and give 1. A missing element leaves
                    // the previous value, or null, unchanged.
                    p = XmlUtil.GetElementText(proot, "width");
                    if (string.IsNullOrEmpty(p))
                    {
                        p = XmlUtil.GetElementText(proot, "picWidth");
                        if (string.IsNullOrEmpty(p)) { }
                        else width = new DerInteger(Convert.ToInt16(p));
                    }
                    else
                        width = new DerInteger(Convert.ToInt16(p));

                    p = XmlUtil.GetElementText(proot, "height");
                    if (string.IsNullOrEmpty(p))
                    {
                        p = XmlUtil.GetElementText(proot, "picHeight");
                        if (string.IsNullOrEmpty(p)) { }
                        else height = new DerInteger(Convert.ToInt16(p));
                    }
                    else
                        height = new DerInteger(Convert.ToInt16(p));

                    // When wmEle is null, any watermark already held is kept rather than cleared.
                    if (wmEle != null)
                    {
                        wm = new SESWaterMark();
                        wm.LoadByXML(wmEle);
                    }
                    // The flag is stored only when every earlier step succeeded.
                    this.isBlock = isBlock;
                }
                catch (Exception ex)
                {
                    MyLog.WritLog("SESESPictureInfo,加载xml异常:" + ex.Message);
                    return 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Writes the primary element names, which LoadByXML reads first, so output from here loads
        /// back without the fallback names. All four encoded fields must be set.
        /// </summary>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {

            XmlElement pl = xmlDoc.CreateElement("picture");

            XmlElement phySealCodeEle = xmlDoc.CreateElement("type");
            phySealCodeEle.InnerText = ((DerStringBase)type).GetString();
            pl.AppendChild(phySealCodeEle);

            XmlElement phySealNameEle = xmlDoc.CreateElement("data");
            phySealNameEle.InnerText = Convert.ToBase64String(((Asn1OctetString)data).GetOctets());
            pl.AppendChild(phySealNameEle);

            XmlElement phyApprDeptEle = xmlDoc.CreateElement("width");
            phyApprDeptEle.InnerText = width.Value.IntValue + "";
            pl.AppendChild(phyApprDeptEle);

            XmlElement phyApprDateEle = xmlDoc.CreateElement("height");
            phyApprDateEle.InnerText = height.Value.IntValue + "";
            pl.AppendChild(phyApprDateEle);
            return pl;
        }

        /// <summary>
        /// Builds the same element as ToXML, but returns it as text. The element is never appended
        /// to xmlDoc, which serves only as a factory.
        /// </summary>
        public string ToXMLString(XmlDocument xmlDoc)
        {

            XmlElement pl = xmlDoc.CreateElement("picture");

            XmlElement phySealCodeEle = xmlDoc.CreateElement("type");
            phySealCodeEle.InnerText = ((DerStringBase)type).GetString();
            pl.AppendChild(phySealCodeEle);

            XmlElement phySealNameEle = xmlDoc.CreateElement("data");
            phySealNameEle.InnerText = Convert.ToBase64String(((Asn1OctetString)data).GetOctets());
            pl.AppendChild(phySealNameEle);

            XmlElement phyApprDeptEle = xmlDoc.CreateElement("width");
            phyApprDeptEle.InnerText = width.Value.IntValue + "";
            pl.AppendChild(phyApprDeptEle);

            XmlElement phyApprDateEle = xmlDoc.CreateElement("height");
            phyApprDateEle.InnerText = height.Value.IntValue + "";
            pl.AppendChild(phyApprDateEle);
            return "<picture>" + pl.InnerXml + "</picture>";
        }


        /**
         * 返回半透明图案.
         *
         * @param width  宽度
         * @param height 高度
         * @param srcX   源x起点
         * @param srcY   源y起点
         * @return image
         */
        public Bitmap opacityImg(System.Drawing.Image image, int width, int height, int srcX, int srcY)
        {
            // Identity matrix except that alpha is scaled by 0.7, so a fully opaque pixel (alpha
            // 255) comes out at about 178.
            float[][] nArray = { new float[]{ 1, 0, 0, 0, 0 },//ColorMatrix elements
                   new float[]{ 0, 1, 0, 0, 0 },
                   new float[]{ 0, 0, 1, 0, 0 },
                   new float[]{ 0, 0, 0, 0.7f, 0 },
                   new float[]{ 0, 0, 0, 0, 1 }};
            ColorMatrix mColorMatrix = new ColorMatrix(nArray);

            using (ImageAttributes mImageAttributes = new ImageAttributes())
            {
                mImageAttributes.SetColorMatrix(mColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                //按指定大小建立图象
                Bitmap tmpBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                // The source rectangle starts at srcX,srcY and is width by height pixels, which
                // lets GetImage(int) cut one slice per seal by shifting srcX.
                using (Graphics gp = Graphics.FromImage(tmpBitmap))
                {
                    gp.SmoothingMode = SmoothingMode.AntiAlias;
                    gp.InterpolationMode = InterpolationMode.High;
                    // With isBlock 0 the picture is drawn through the translucent attributes; any
                    // other value draws it at full opacity.
                    if (isBlock == 0)
                    {//子章
                        gp.DrawImage(image, new System.Drawing.Rectangle(0, 0, width, height), srcX, srcY, width, height, GraphicsUnit.Pixel, mImageAttributes);
                    }
                    else
                    {//连章章
                        gp.DrawImage(image, new System.Drawing.Rectangle(0, 0, width, height), srcX, srcY, width, height, GraphicsUnit.Pixel);
                    }

                    //印章水印
                    if (wm != null)
                    {
                        // The watermark is sized from the whole source image, not from the output
                        // bitmap, and uses the same translucency attributes.
                        wm.DrawWaterMark(gp, image.Width, image.Height, mImageAttributes);
                    }
                }

                // The Graphics object has been disposed here, so all drawing is done. The caller
                // owns and must dispose the returned bitmap.
                return tmpBitmap;
            }
        }

        public static Bitmap ToGray(Bitmap bmp)
        {
            // Changes bmp in place and returns the same instance. The weights sum to 1 and alpha
            // is kept: for example, (R200, G100, B50) gives 60 + 59 + 5.5 = 124.5, truncated to
            // 124.
            for (int x = 0; x < bmp.Width; x++)
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    System.Drawing.Color pixelColor = bmp.GetPixel(x, y);
                    int rgb = (int)(pixelColor.R * 0.3 + pixelColor.G * 0.59 + pixelColor.B * 0.11);
                    System.Drawing.Color newColor = System.Drawing.Color.FromArgb((int)pixelColor.A, rgb, rgb, rgb);
                    bmp.SetPixel(x, y, newColor);
                }

            }
            return bmp;
        }

        /**
         * 转成system.Drawing图片获取.
         *
         * @return Image System.Drawing图片
         */
        public System.Drawing.Image GetWinImage()
        {
            // Returns null when no image bytes have been set.
            if (data == null || data.Equals(""))
            {
                return null;
            }

            System.Drawing.Image image = null;

            try
            {
                byte[] b = ((Asn1OctetString)data).GetOctets();
                using (System.IO.MemoryStream tempStream = new System.IO.MemoryStream(b, 0, b.Length))
                using (System.Drawing.Image pImage = System.Drawing.Image.FromStream(tempStream))
                {
                    // opacityImg draws into a new bitmap, so the result stays valid after pImage
                    // and its stream are disposed.
                    Bitmap tBitmap = opacityImg(pImage, pImage.Width, pImage.Height, 0, 0);
                    if (5 == projectFlag) tBitmap = ToGray(tBitmap);//如果是灰度图
                    image = tBitmap;
                }

            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESESPictureInfo中, GetWinImage异常:" + ex.Message);
                // Bytes that System.Drawing cannot decode are logged and give null instead of
                // throwing.
                return null;
            }

            return image;
        }

        /**
         * 转成iTextSharp图片获取.
         *
         * @return Image iTextSharp图片
         */
        public iTextSharp.text.Image GetImage()
        {
            if (data == null || data.Equals(""))
            {
                return null;
            }

            iTextSharp.text.Image image = null;



            try
            {
                byte[] b = ((Asn1OctetString)data).GetOctets();
                using (MemoryStream tempStream = new MemoryStream(b, 0, b.Length))
                using (System.Drawing.Image pImage = System.Drawing.Image.FromStream(tempStream))
                {
                    Bitmap tBitmap = opacityImg(pImage, pImage.Width, pImage.Height, 0, 0);
                    if (5 == projectFlag) tBitmap = ToGray(tBitmap);//如果是灰度图
                    // PNG keeps the alpha channel produced by opacityImg. The bitmap is disposed
                    // once iTextSharp has its own copy.
                    image = iTextSharp.text.Image.GetInstance(tBitmap, ImageFormat.Png);
                    tBitmap.Dispose();
                }

            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESESPictureInfo中, GetImage异常:" + ex.Message);
                return null;
            }

            return image;
        }
        /// <summary>
        /// 将连章的章图按章数切分为多个图片
        /// </summary>
        public List<iTextSharp.text.Image> GetImage(int sealCount)
        {
            List<iTextSharp.text.Image> imgList = new List<iTextSharp.text.Image>();
            try
            {
                byte[] b = ((Asn1OctetString)data).GetOctets();
                using (MemoryStream tempStream = new MemoryStream(b, 0, b.Length))
                using (System.Drawing.Image pImage = System.Drawing.Image.FromStream(tempStream))
                {
                    // Integer division drops any leftover columns: a 301-pixel-wide picture with 3
                    // seals gives three slices 100 pixels wide, starting at 0, 100 and 200. A
                    // sealCount of 0 throws and is caught, and the method returns null.
                    int width = pImage.Width / sealCount;
                    for (int i = 0; i < sealCount; i++)
                    {
                        // Every slice keeps the full picture height and goes through the same
                        // opacity, watermark and gray steps as the single-image getter.
                        Bitmap tBitmap = opacityImg(pImage, width, pImage.Height, i * width, 0);
                        if (5 == projectFlag) tBitmap = ToGray(tBitmap);//如果是灰度图
                        iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(tBitmap, ImageFormat.Png);
                        tBitmap.Dispose();
                        imgList.Add(image);
                    }
                }

            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESESPictureInfo中, GetImage异常:" + ex.Message);
                // Failure returns null, not an empty list, and any slices already made are
                // discarded, so callers must check for null.
                return null;
            }

            return imgList;
        }
    }
}
