/*
 * Holds the seal appearance and seal data for a signing request. The constructor sets a default
 * font size of 12 and a 161 by 161 image. LoadByXML overwrites a field only when its element is
 * present and non-empty, so omitted elements keep those defaults. Several XML names differ from
 * the properties they fill: approveFSize, approveFType, approveWidth and approveHeight feed
 * FontSize, FontType, Width and Height. It returns 0 on success and 9 if any conversion throws;
 * fields read before the throw keep their new values.
 */
using System;
using System.Xml;

namespace TeldeZo.pdfsign.param
{
    /**
    * <p><b>Title:</b><i>印章参数</i></p>
    */
    public class ParamSeal
    {
        /**
          * 印章上端文字显示类型
          * 1 圆
          * 2 方
          * 3 椭圆
          */
        private int sealType;
        /**
         * 印章上端显示的文字
         */
        private String approveText;
        /**
         * 上端文字字体大小
         */
        private int fontSize;
        /**
         * 字体，目前传入0或者不传都是表示默认用楷体
         */
        private int fontType;
        /**
         * 印章图片宽度
         */
        private float width;
        /**
         * 印章图片高度
         */
        private float height;
        /**
         * 印章的@EseaModel
         */
        private String sealData;

        /// <summary>
        /// Seal identifier from the sealId element, trimmed on load. The setter also lets callers
        /// assign it directly.
        /// </summary>
        private String sealId;

        public String SealData
        {
            get { return sealData; }
            set { sealData = value;  }
        }

        public string SealId
        {
            get { return sealId; }
            set { sealId = value; }
        }

        public int SealType
        {
            get { return sealType; }
        }

        public String ApproveText
        {
            get { return approveText; }
        }

        public int FontSize
        {
            get { return fontSize; }
        }

        public int FontType
        {
            get { return fontType; }
        }

        public float Width
        {
            get { return width; }
        }

        public float Height
        {
            get { return height; }
        }

        /// <summary>  
        /// 无参构造函数，默认显示楷体12号  
        /// </summary>   
        public ParamSeal()
        {
            fontSize = 12;
            width = 161f;
            height = 161f;
        }


        /**
         * @Title: LoadByXML
         * @Description: XmlElement转换为类本身
         * @param parent
         * @return
         */
        public int LoadByXML(XmlElement parent)
        {
            try
            {
                String sealTypeStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "sealType");
                if (!String.IsNullOrEmpty(sealTypeStr))
                {
                    // sealType stays 0 when the element is absent. The number is not checked
                    // against the listed types, so any integer is accepted.
                    sealType = Convert.ToInt32(sealTypeStr);
                }
                String approveTextStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "approveText");
                if (!String.IsNullOrEmpty(approveTextStr))
                {
                    approveText = approveTextStr;
                }
                String fontSizeStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "approveFSize");
                if (!String.IsNullOrEmpty(fontSizeStr))
                {
                    fontSize = Convert.ToInt32(fontSizeStr);
                }
                String fontTypeStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "approveFType");
                if (!String.IsNullOrEmpty(fontTypeStr))
                {
                    fontType = Convert.ToInt32(fontTypeStr);
                }
                String widthStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "approveWidth");
                if (!String.IsNullOrEmpty(widthStr))
                {
                    // Width and height accept fractional values such as "80.5". Non-numeric text
                    // throws and yields 9.
                    width = Convert.ToSingle(widthStr);
                }
                String heightStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "approveHeight");
                if (!String.IsNullOrEmpty(heightStr))
                {
                    height = Convert.ToSingle(heightStr);
                }
                //EseaIm,或者EseaModel签章数据
                String sealDataStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "sealData");
                if (!String.IsNullOrEmpty(sealDataStr))
                {
                    // Only sealData and sealId are trimmed, so surrounding whitespace or line
                    // breaks in these two elements are dropped, while approveText keeps its
                    // spacing.
                    sealData = sealDataStr.Trim();
                }
                //签章编号
                String sealIdStr = Zalriza.SESeal.XmlUtil.GetElementText(parent, "sealId");
                if (!String.IsNullOrEmpty(sealIdStr))
                {
                    sealId = sealIdStr.Trim();
                }

            }
            catch (Exception e)
            {
                return 9;
            }
            return 0;
        }

    }
}
