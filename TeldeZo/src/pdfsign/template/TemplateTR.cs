/*
 * Represents one template row. LoadByXML reads row-level attributes and builds a TemplateTD for
 * every td element, and AddTRJSON passes resolved formatting down to each cell. A normal row (type
 * 0) emits its cells once against the given data. A looping row (type 1) emits them once per item
 * of the list named by param. Cells go straight into the table, so iText wraps them into rows by
 * its column count rather than at this row's boundary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using TeldeZo.server.util;
using Zalriza.SESeal;

namespace TeldeZo.pdfsign.template
{
    class TemplateTR
    {
        private int hAlign;
        private int vAlign;
        //0普通、1循环遍历
        private int type;
        private string param;
        private TemplateFont font;
        private TemplateBgColor bgColor;

        private int tdCount;
        private List<TemplateTD> tds = null;

        /// <summary>
        /// hAlign and vAlign start at -1 so that an unset row alignment inherits from the table.
        /// </summary>
        public TemplateTR()
        {
            hAlign = -1;
            vAlign = -1;
        }

        private int LoadInfo(XmlElement tr)
        {
            try
            {
                String typeStr = tr.GetAttribute("type");
                if (!StringUtil.IsNull(typeStr))
                {
                    type = Convert.ToInt32(typeStr);
                }

                String paramStr = tr.GetAttribute("param");
                if (!StringUtil.IsNull(paramStr))
                {
                    this.param = paramStr;
                }
                // A looping row needs param to find its list, so it fails here with 2, which
                // LoadByXML reports as 1 like any other attribute error.
                if (type == 1 && StringUtil.IsNull(this.param))
                {
                    return 2;
                }
                String halignStr = tr.GetAttribute("halign");
                if (!StringUtil.IsNull(halignStr))
                {
                    hAlign = Convert.ToInt32(halignStr);
                }

                String valignStr = tr.GetAttribute("valign");
                if (!StringUtil.IsNull(valignStr))
                {
                    vAlign = Convert.ToInt32(valignStr);
                }
                String fontSizeStr = tr.GetAttribute("font_size");
                if (!StringUtil.IsNull(fontSizeStr))
                {
                    if (font == null)
                    {
                        font = new TemplateFont();
                    }
                    font.Size = Convert.ToSingle(fontSizeStr);
                }
                String fontStyleStr = tr.GetAttribute("font_style");
                if (!StringUtil.IsNull(fontStyleStr))
                {
                    if (font == null)
                    {
                        font = new TemplateFont();
                    }
                    font.Style = Convert.ToInt32(fontStyleStr);
                }
                String bgColorStr = tr.GetAttribute("bgcolor");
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

        private int LoadTds(XmlElement tr)
        {
            // GetElementsByTagName returns every descendant td in document order, not only direct
            // children.
            XmlNodeList tdList = tr.GetElementsByTagName("td");
            // A row without cells is rejected with 1. A cell that fails to load stops the loop
            // with 2, leaving the earlier cells in tds.
            if (tdList == null || tdList.Count <= 0)
            {
                return 1;
            }
            tdCount = tdList.Count;
            tds = new List<TemplateTD>();
            for (int i = 0; i < tdCount; i++)
            {
                TemplateTD td = new TemplateTD();
                if (td.LoadByXML((XmlElement)tdList.Item(i)) > 0)
                {
                    return 2;
                }
                tds.Add(td);
            }

            return 0;
        }
        /// <summary>  
        /// 从Xml中加载行信息  
        /// </summary>  
        /// <returns>State</returns>   
        public int LoadByXML(XmlElement tr)
        {
            if (LoadInfo(tr) > 0)
            {
                return 1;
            }
            if (LoadTds(tr) > 0)
            {
                return 2;
            }
            return 0;
        }
        /// <summary>  
        /// 添加行信息  
        /// </summary>  
        public void AddTRJSON(PdfPTable pdfTable, Font parentFont, int parentHAlign, int parentVAlign, float parentBorder, TemplateBgColor parentBgColor, Object jsonObject)
        {
            // Row values left unset fall back to the table's. The border is not set per row and
            // passes straight through to the cells.
            Font trFont = font == null ? parentFont : font.GetFont();
            int trHAlign = hAlign < 0 ? parentHAlign : hAlign;
            int trVAlign = vAlign < 0 ? parentVAlign : vAlign;
            TemplateBgColor tr_bgColor = bgColor == null ? parentBgColor : bgColor;
            // The data must be a Hashtable; a non-null value of another type makes this cast
            // throw.
            Hashtable jsonObjectTmp = (Hashtable)jsonObject;
            if (type == 1)
            {
                // For a looping row, param names a key holding an ArrayList of Hashtables. With
                // three items and two tds, the row adds six cells, and each item's cells read from
                // that item rather than from the outer data.
                ArrayList arrayList = (ArrayList)jsonObjectTmp[this.param];
                for (int i = 0; i < arrayList.Count; i++)
                {
                    Hashtable jsonObjectItem = (Hashtable)arrayList[i];
                    for (int j = 0; j < tds.Count; j++)
                    {
                        TemplateTD td = tds[j];
                        if (td != null)
                        {
                            td.AddTDJSON(pdfTable, trFont, trHAlign, trVAlign, parentBorder, tr_bgColor, jsonObjectItem);
                        }
                    }
                }
            }
            else 
            {
                // A normal row gives every cell the same data object it received.
                for (int i = 0; i < tds.Count; i++)
                {
                    TemplateTD td = tds[i];
                    if (td != null)
                    {
                        td.AddTDJSON(pdfTable, trFont, trHAlign, trVAlign, parentBorder, tr_bgColor, jsonObjectTmp);
                    }
                }
            }
        }
    }
}
