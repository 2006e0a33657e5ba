/*
 * Holds a background color for template items, white unless it is set from a color or from a
 * packed RGB integer.
 */
using iTextSharp.text;

namespace TeldeZo.pdfsign.template
{
    /// <summary>
    /// 模板节点的背景颜色，默认白色
    /// </summary>
    class TemplateBgColor
    {
        private BaseColor bgColor;

        public BaseColor BgColor
        {
            get { return bgColor; }
        }

        public TemplateBgColor()
        {
            bgColor = BaseColor.WHITE;
        }

        public TemplateBgColor(BaseColor color)
        {
            bgColor = color;
        }

        /// <summary>
        /// 从整数 RGB 值（0xRRGGBB）载入颜色
        /// </summary>
        public void LoadBgInt(int rgb)
        {
            // Splits the integer into bytes, e.g. 0x336699 gives red 51, green 102, blue 153; bits
            // above the low 24 are ignored.
            bgColor = new BaseColor((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
        }
    }
}
