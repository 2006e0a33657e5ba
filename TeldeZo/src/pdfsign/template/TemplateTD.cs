/*
 * Represents one table cell of a PDF template. LoadByXML reads its formatting from attributes and
 * its content from child elements, and AddTDJSON renders it as an iText PdfPCell filled from a
 * JSON-style Hashtable. Formatting is inherited: alignment, border, font and background left unset
 * fall back to the values passed down from the row and table. Content comes from one of four
 * types: literal text, a value looked up by a comma-separated param path, that value spliced into
 * the text at a marker, or today's date spliced in the same way.
 */
using System;
using System.Collections;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using TeldeZo.server.util;
using Zalriza.SESeal;

namespace TeldeZo.pdfsign.template
{
    class TemplateTD
    {
        private int hAlign;
        private int vAlign;
        private TemplateFont font;
        private int rowspan;
        private int colspan;
        private float border;
        private float borderLeft;
        private float borderRight;
        private float borderTop;
        private float borderBottom;
        private float minHeight;
        //1生成1.json中对应&的值 2生成1.json中对应&的值 + text 3生成当前日期 
        private int type;
        private string text;
        private string param;
        private TemplateBgColor bgColor;

        /// <summary>
        /// A value of -1 marks alignment and the overall border as unset, so AddTDJSON takes the
        /// parent's value. A side border left at -1 keeps the overall border, and spans default to
        /// a single cell.
        /// </summary>
        public TemplateTD()
        {
            hAlign = -1;
            vAlign = -1;
            rowspan = 1;
            colspan = 1;
            border = -1;
            borderLeft = -1;
            borderRight = -1;
            borderTop = -1;
            borderBottom = -1;
        }

        /// <summary>
        /// Returns 1 if any attribute fails to convert, else 0. Every attribute is optional, and a
        /// font or background object is created only when one of its attributes appears.
        /// </summary>
        private int LoadInfo(XmlElement td)
        {
            try
            {
                String halignStr = td.GetAttribute("halign");
                if (!StringUtil.IsNull(halignStr))
                {
                    hAlign = Convert.ToInt32(halignStr);
                }

                String valignStr = td.GetAttribute("valign");
                if (!StringUtil.IsNull(valignStr))
                {
                    vAlign = Convert.ToInt32(valignStr);
                }
                String fontSizeStr = td.GetAttribute("font_size");
                if (!StringUtil.IsNull(fontSizeStr))
                {
                    if (font == null)
                    {
                        font = new TemplateFont();
                    }
                    font.Size = Convert.ToSingle(fontSizeStr);
                }
                String fontStyleStr = td.GetAttribute("font_style");
                if (!StringUtil.IsNull(fontStyleStr))
                {
                    if (font == null)
                    {
                        font = new TemplateFont();
                    }
                    font.Style = Convert.ToInt32(fontStyleStr);
                }
                String rowspanStr = td.GetAttribute("rowspan");
                if (!StringUtil.IsNull(rowspanStr))
                {
                    rowspan = Convert.ToInt32(rowspanStr);
                }

                String colspanStr = td.GetAttribute("colspan");
                if (!StringUtil.IsNull(colspanStr))
                {
                    colspan = Convert.ToInt32(colspanStr);
                }
                String borderStr = td.GetAttribute("border");
                if (!StringUtil.IsNull(borderStr))
                {
                    border = Convert.ToSingle(borderStr);
                }

                String borderLeftStr = td.GetAttribute("border_left");
                if (!StringUtil.IsNull(borderLeftStr))
                {
                    borderLeft = Convert.ToSingle(borderLeftStr);
                }
                String borderRightStr = td.GetAttribute("border_right");
                if (!StringUtil.IsNull(borderRightStr))
                {
                    borderRight = Convert.ToSingle(borderRightStr);
                }
                String borderTopStr = td.GetAttribute("border_top");
                if (!StringUtil.IsNull(borderTopStr))
                {
                    borderTop = Convert.ToSingle(borderTopStr);
                }
                String borderBottomStr = td.GetAttribute("border_bottom");
                if (!StringUtil.IsNull(borderBottomStr))
                {
                    borderBottom = Convert.ToSingle(borderBottomStr);
                }

                String minHeightStr = td.GetAttribute("min_height");
                if (!StringUtil.IsNull(minHeightStr))
                {
                    minHeight = Convert.ToSingle(minHeightStr);
                }

                String bgColorStr = td.GetAttribute("bgcolor");
                if (!StringUtil.IsNull(bgColorStr))
                {
                    if (bgColor == null)
                    {
                        bgColor = new TemplateBgColor();
                    }
                    bgColor.LoadBgInt(Convert.ToInt32(bgColorStr));
                }
            }
            catch (Exception)
            {
                return 1;
            }
            return 0;
        }

        private int LoadContent(XmlElement td)
        {
            try
            {
                XmlElement element = XmlUtil.GetElement(td, "type");
                if (element != null)
                {
                    type = Convert.ToInt32(element.InnerText);
                }
                element = XmlUtil.GetElement(td, "text");
                if (element != null)
                {
                    text = element.InnerText;
                    // Turns the two-character sequence of a backslash followed by n, as written in
                    // the template, into a real line break, so such text renders on two lines.
                    text = text.Replace("\\n", "\n");
                }
                element = XmlUtil.GetElement(td, "param");
                if (element != null)
                {
                    this.param = element.InnerText;
                }
                // Types 1 and 2 read their value from the data through param, so a missing param
                // is rejected with 2 at load time.
                if (type == 1 || type == 2)
                {
                    if (StringUtil.IsNull(this.param))
                    {
                        return 2;
                    }
                }
            }
            catch (Exception)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>  
        /// 从Xml中加载单元格信息  
        /// </summary>  
        /// <returns>State</returns>   
        public int LoadByXML(XmlElement td)
        {
            // Maps failures to 1 for formatting attributes and 2 for content. Content is not read
            // if formatting fails.
            if (LoadInfo(td) > 0)
            {
                return 1;
            }
            if (LoadContent(td) > 0)
            {
                return 2;
            }
            return 0;
        }

        private string GetParamText(Hashtable jsonObject)
        {
            // param is a path through nested tables: "order,buyer,name" reads
            // json["order"]["buyer"]["name"], and a single "name" reads json["name"]. A missing
            // last key gives null text, while a missing earlier key leaves a null table that the
            // next lookup throws on.
            String[] paramArr = this.param.Split(',');
            Hashtable paramObject = jsonObject;
            for (int i = 1; i < paramArr.Length; i++)
            {
                paramObject = (Hashtable)paramObject[paramArr[i- 1]];
            }
            return (String)paramObject[paramArr[paramArr.Length - 1]];
        }

        private string CatParamText(string content)
        {
            // The marker "(tg_mk)" is seven characters long, hence the offset of 7. Text "Total:
            // (tg_mk) yuan" with content "12" gives "Total: 12 yuan", and text without the marker
            // gets the content appended at the end.
            int index = text.IndexOf("(tg_mk)");
            if (index < 0)
            {
                return text + content;
            }
            String prefix = text.Substring(0, index);
            String suffix = text.Substring(index + 7);
            return prefix + content + suffix;
        }

        /// <summary>  
        /// 添加单元格信息  
        /// </summary>  
        public void AddTDJSON(PdfPTable pdfTable, Font parentFont, int parentHAlign, int parentVAlign, float parentBorder, TemplateBgColor parentBgColor, Hashtable jsonObject)
        {
            // Each setting resolves against the value passed in from the row, which has itself
            // already resolved against the table.
            Font tdFont = font == null ? parentFont : font.GetFont();
            int tdHAlign = hAlign < 0 ? parentHAlign : hAlign;
            int tdVAlign = vAlign < 0 ? parentVAlign : vAlign;
            TemplateBgColor td_bgColor = bgColor == null ? parentBgColor : bgColor;
            float tdBorder = border < 0 ? parentBorder : border;
            PdfPCell tdCell = null;
            String tdText = null;
            // Type 0 uses text as written, and types 1 and 2 first fetch their value from the
            // data.
            if (type == 0)
            {
                tdCell = new PdfPCell(new Paragraph(text, tdFont));
            }
            else if (type == 1 || type == 2) 
            {
                tdText = GetParamText(jsonObject);
            }

            if (type == 1)
            {
                tdCell = new PdfPCell(new Paragraph(tdText, tdFont));
            }
            else if (type == 2)
            {
                tdCell = new PdfPCell(new Paragraph(CatParamText(tdText), tdFont));
            }
            else if (type == 3)
            {
                // The date comes from ToShortDateString, so its layout follows the current
                // culture.
                tdCell = new PdfPCell(new Paragraph(CatParamText(DateTime.Now.ToShortDateString()), tdFont));
            }

            // The overall border is applied first so that any side width of 0 or more overrides
            // just that side. For example, border 1 with border_bottom 0 leaves three sides at 1
            // and no bottom line.
            tdCell.BorderWidth = tdBorder;
            if (borderLeft >= 0)
            {
                tdCell.BorderWidthLeft = borderLeft;
            }
            if (borderRight >= 0)
            {
                tdCell.BorderWidthRight = borderRight;
            }
            if (borderTop >= 0)
            {
                tdCell.BorderWidthTop = borderTop;
            }
            if (borderBottom >= 0)
            {
                tdCell.BorderWidthBottom = borderBottom;
            }
            tdCell.HorizontalAlignment = tdHAlign;
            tdCell.VerticalAlignment = tdVAlign;
            tdCell.BackgroundColor = td_bgColor.BgColor;
            // Spans tell the PdfPTable how many column slots and rows this cell occupies when it
            // lays out the cells added to it.
            tdCell.Colspan = colspan;
            tdCell.Rowspan = rowspan;
            // minHeight stays 0 unless min_height is given, and only a positive value is applied;
            // otherwise iText sizes the cell itself.
            if (minHeight > 0)
            {
                tdCell.MinimumHeight = minHeight;
            }
            pdfTable.AddCell(tdCell);
        }

    }
}
