/*
 * Represents a table in a PDF template. LoadByXML reads the table attributes and builds a
 * TemplateTR for every tr element. AddTableJSON turns it into an iText PdfPTable, fills it from
 * JSON-style data and adds it to a Document. Font, alignment, border and background set on the
 * table serve as defaults that rows, and then cells, may override.
 */
using TeldeZo.server.util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace TeldeZo.pdfsign.template
{
    class TemplateTable
    {
        private int hAlign;
        private int vAlign;
        private float border;
        private float width;
        private int column;
        private float[] widths;
        private float spaceBefore;
        private float spaceAfter;
        private TemplateFont font;
        private TemplateBgColor bgColor;

        private int trCount;
        private List<TemplateTR> trs = null;

        public TemplateTable()
        {
            // Defaults are bottom vertical alignment, full available width, four columns, 15
            // points of space before, a white background, and hAlign and border at 0. Unlike rows
            // and cells, the table has no -1 unset value, since it sits at the top of the
            // inheritance chain.
            vAlign = PdfPCell.ALIGN_BOTTOM;  //默认底端对齐
            width = 100;
            column = 4;
            spaceBefore = 15;
            spaceAfter = 0;
            bgColor = new TemplateBgColor(BaseColor.WHITE);//默认背景白色
        }

        /// <summary>  
        /// 从Xml中加载表格信息  
        /// </summary>  
        /// <returns>State</returns>   
        private int LoadInfo(XmlElement table)
        {
            try
            {
                String widthsStr = table.GetAttribute("widths");
                if (!StringUtil.IsNull(widthsStr))
                {
                    // widths are relative proportions, so "1,2,1" splits the table width into 25%,
                    // 50% and 25%.
                    String[] ss = widthsStr.Split(',');
                    widths = new float[ss.Length];
                    for (int j = 0; j < ss.Length; j++)
                    {
                        widths[j] = Convert.ToSingle(ss[j]);
                    }
                }
                String columnStr = table.GetAttribute("column");
                if (!StringUtil.IsNull(columnStr))
                {
                    column = Convert.ToInt32(columnStr);
                }
                // The count must equal column and is checked after both are read, so "1,2,1" needs
                // column="3". With the default of 4, the load fails with 2 before the remaining
                // attributes are read.
                if (widths != null && widths.Length != 0 && widths.Length != column)
                {
                    return 2;
                }

                String halignStr = table.GetAttribute("halign");
                if (!StringUtil.IsNull(halignStr))
                {
                    hAlign = Convert.ToInt32(halignStr);
                }

                String valignStr = table.GetAttribute("valign");
                if (!StringUtil.IsNull(valignStr))
                {
                    vAlign = Convert.ToInt32(valignStr);
                }

                String fontSizeStr = table.GetAttribute("font_size");
                if (!StringUtil.IsNull(fontSizeStr))
                {
                    if (font == null)
                    {
                        font = new TemplateFont();
                    }
                    font.Size = Convert.ToSingle(fontSizeStr);
                }

                String fontStyleStr = table.GetAttribute("font_style");
                if (!StringUtil.IsNull(fontStyleStr))
                {
                    if (font == null)
                    {
                        font = new TemplateFont();
                    }
                    font.Style = Convert.ToInt32(fontStyleStr);
                }

                String borderStr = table.GetAttribute("border");
                if (!StringUtil.IsNull(borderStr))
                {
                    border = Convert.ToSingle(borderStr);
                }

                String widthStr = table.GetAttribute("width");
                if (!StringUtil.IsNull(widthStr))
                {
                    width = Convert.ToSingle(widthStr);
                }

                String spaceBeforeStr = table.GetAttribute("spacebefore");
                if (!StringUtil.IsNull(spaceBeforeStr))
                {
                    spaceBefore = Convert.ToSingle(spaceBeforeStr);
                }
                String spaceAfterStr = table.GetAttribute("spaceafter");
                if (!StringUtil.IsNull(spaceAfterStr))
                {
                    spaceAfter = Convert.ToSingle(spaceAfterStr);
                }

                String bgColorStr = table.GetAttribute("bgcolor");
                if (!StringUtil.IsNull(bgColorStr))
                {
                    // bgColor always exists from the constructor, so a bgcolor attribute updates
                    // that instance in place instead of creating a new one.
                    bgColor.LoadBgInt(Convert.ToInt32(bgColorStr));
                }

            }
            catch (Exception)
            {
                return 1;
            }
            return 0;
        }
        private int LoadTrs(XmlElement table)
        {
            // Collects every descendant tr element. A table with none fails with 1, and a row that
            // fails to load stops the loop with 2.
            XmlNodeList trList = table.GetElementsByTagName("tr");
            if (trList == null || trList.Count <= 0)
            {
                return 1;
            }
            trCount = trList.Count;
            trs = new List<TemplateTR>();
            for (int i = 0; i < trCount; i++)
            {
                TemplateTR tr = new TemplateTR();
                if (tr.LoadByXML((XmlElement)trList.Item(i)) > 0)
                {
                    return 2;
                }
                trs.Add(tr);
            }

            return 0;
        }
        /// <summary>  
        /// 从Xml中加载表格信息  
        /// </summary>  
        /// <returns>State</returns>   
        public int LoadByXML(XmlElement table)
        {
            // Maps attribute failures to 1 and row failures to 2. Rows are not read if the
            // attributes fail.
            if (LoadInfo(table) > 0)
            {
                return 1;
            }
            if (LoadTrs(table) > 0)
            {
                return 2;
            }
            return 0;
        }
        /// <summary>  
        /// 添加表格信息  
        /// </summary>  
        public void AddTableJSON(Document document, Font parentFont, Object jsonObject)
        {
            // column fixes how many cells make one table row, so with 4 columns the cells added by
            // all template rows are laid out four at a time.
            PdfPTable table = new PdfPTable(column);
            // WidthPercentage treats width as a percentage of the available page width, so the
            // default of 100 spans it fully.
            table.WidthPercentage = width;
            if (widths != null)
            {
                table.SetWidths(widths);
            }
            table.SpacingBefore = spaceBefore;
            table.SpacingAfter = spaceAfter;
            Font tableFont = font == null ? parentFont : font.GetFont();

            for (int i = 0; i < trs.Count; i++)
            {
                TemplateTR tr = trs[i];
                if (tr != null)
                {
                    // Each row receives the table's own alignment, border and background as its
                    // parent values, along with the resolved font.
                    tr.AddTRJSON(table, tableFont, hAlign, vAlign, border, bgColor, jsonObject);
                }
            }
            document.Add(table);
        }
    }
}
