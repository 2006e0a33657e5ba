/*
 * Keeps a size and a style for template text, 12 and 0 by default, and turns them into an iText
 * font.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace TeldeZo.pdfsign.template
{
    /// <summary>
    /// 模板节点的字体: 字号和样式，字体为宋体（STSong-Light）
    /// </summary>
    class TemplateFont
    {
        private float size;
        private int style;

        public float Size
        {
            get { return size; }
            set { size = value; }
        }

        public int Style
        {
            get { return style; }
            set { style = value; }
        }

        public TemplateFont()
        {
            size = 12;
            style = 0;
        }

        public Font GetFont()
        {
            // Built anew on every call from the STSong-Light CJK font with the horizontal UCS-2 GB
            // encoding, and not embedded (the false argument).
            BaseFont baseFont = BaseFont.CreateFont("STSong-Light", "UniGB-UCS2-H", false);
            return new Font(baseFont, size, style);
        }
    }
}
