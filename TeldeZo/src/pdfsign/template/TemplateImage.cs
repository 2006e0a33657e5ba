/*
 * Describes one picture stamped onto an existing PDF. Its resource name, size, alignment and
 * position are read from a template XML element, and AddImage draws it through an iText
 * PdfStamper. LoadByXML must succeed before AddImage, since the name is only set there. Without
 * scale or position elements, the image is 100 by 100 points at (100, 100) on page 1.
 */
using System;
using System.Xml;
using TeldeZo.server.util;
using Zalriza.SESeal;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Drawing.Imaging;

namespace TeldeZo.pdfsign.template
{
    class TemplateImage
    {
        private string name;
        private float width;
        private float height;
        private int align;
        private float posX;
        private float posY;
        private int posPage;

        public TemplateImage()
        {
            width = 100;
            height = 100;
            posX = 100;
            posY = 100;
            posPage = 1;
        }

        /// <summary>
        /// Returns 2 when the name element is missing, 1 when an attribute fails to convert, and 0
        /// otherwise. Absent attributes keep the constructor defaults.
        /// </summary>
        public int LoadByXML(XmlElement image)
        {
            try
            {
                XmlElement element = XmlUtil.GetElement(image, "name");
                if (element == null)
                {
                    return 2;
                }
                name = element.InnerText;
                element = XmlUtil.GetElement(image, "scale");
                if (element != null)
                {
                    String widthStr = element.GetAttribute("width");
                    if (!StringUtil.IsNull(widthStr))
                    {
                        width = Convert.ToSingle(widthStr);
                    }
                    String heightStr = element.GetAttribute("height");
                    if (!StringUtil.IsNull(heightStr))
                    {
                        height = Convert.ToSingle(heightStr);
                    }
                }
                element = XmlUtil.GetElement(image, "position");
                if (element != null)
                {
                    String alignStr = element.GetAttribute("align");
                    if (!StringUtil.IsNull(alignStr))
                    {
                        align = Convert.ToInt32(alignStr);
                    }
                    String posXStr = element.GetAttribute("posX");
                    if (!StringUtil.IsNull(posXStr))
                    {
                        posX = Convert.ToSingle(posXStr);
                    }
                    String posYStr = element.GetAttribute("posY");
                    if (!StringUtil.IsNull(posYStr))
                    {
                        posY = Convert.ToSingle(posYStr);
                    }
                    String posPageStr = element.GetAttribute("posPage");
                    if (!StringUtil.IsNull(posPageStr))
                    {
                        posPage = Convert.ToInt32(posPageStr);
                    }
                }


            }
            catch (Exception)
            {
                return 1;
            }
            return 0;
        }

        private void AddSingleImage(PdfStamper stamp, int page)
        {
            // Over content is drawn above the page's existing content, so the image covers
            // anything beneath it.
            PdfContentByte cb = stamp.GetOverContent(page);
            System.Resources.ResourceManager rm = global::TeldeZo.Properties.Resources.ResourceManager;
            // The resource key is the name without its last extension: "logo.png" becomes "logo",
            // "a.b.png" becomes "a.b", and a name with no dot is used unchanged.
            int dotIndex = name.LastIndexOf('.');
            String imageName = dotIndex < 0 ? name : name.Substring(0, dotIndex);
            iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance((System.Drawing.Image)(rm.GetObject(imageName, global::TeldeZo.Properties.Resources.Culture)), System.Drawing.Imaging.ImageFormat.Png);
            img.Alignment = align;
            // ScaleAbsolute stretches the picture to exactly width by height, ignoring its aspect
            // ratio. SetAbsolutePosition places its lower-left corner measured from the page's
            // lower-left corner.
            img.ScaleAbsolute(width, height);
            img.SetAbsolutePosition(posX, posY);
            cb.AddImage(img);
        }

        public void AddImage(PdfStamper stamp, int totlePage)
        {
            // posPage 0 means every page, and a negative page or one beyond the document's count
            // adds nothing. With totlePage 3, posPage 0 stamps pages 1 to 3 and posPage 4 stamps
            // none.
            if (posPage < 0 || posPage > totlePage)
            {
                return;
            }
            if (posPage == 0)
            {
                for (int i = 1; i <= totlePage; i++)
                {
                    AddSingleImage(stamp, i);
                }
            }
            else
            {
                AddSingleImage(stamp, posPage);
            }

        }


    }
}
