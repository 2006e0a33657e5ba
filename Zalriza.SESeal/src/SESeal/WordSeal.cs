/*
 * Finds a keyword in a PDF and reports where each occurrence sits on its page, using iTextSharp's
 * content parser. For each page, matchPage builds a fresh KeyWordPositionListener and gives it the
 * keyword, page number and page size. PdfReaderContentParser then feeds the listener every text
 * chunk through RenderText. The listener keeps each chunk's cleaned text and bounding box, and
 * separately keeps the chunks that equal the keyword. findKeywordItems adds occurrences split
 * across consecutive chunks and chunks that hold the keyword inside longer text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;

namespace Zalriza.SESeal.SESeal
{
    //查找文档中关键字的位置
    public class KeyWordPositionListener : IRenderListener
    {

        /// <summary>
        /// Chunks whose cleaned text equals the keyword, ignoring case; findKeywordItems appends
        /// further hits to this same list.
        /// </summary>
        private List<MatchItem> matches = new List<MatchItem>();

        /// <summary>
        /// Every chunk on the page in render order, empty ones included; findKeywordItems relies on
        /// this order to join neighbouring chunks into a split keyword.
        /// </summary>
        private List<MatchItem> allItems = new List<MatchItem>();

        private iTextSharp.text.Rectangle curPageSize;

        private string keyword;

        private int pageNumber;

        public void BeginTextBlock()
        {
        }

        /// <summary>
        /// The parser calls this once per text chunk; keyword, pageNumber and curPageSize are read
        /// here, so all three must be set before parsing.
        /// </summary>
        public void RenderText(TextRenderInfo renderInfo)
        {
            string ss = renderInfo.GetText();
            // Brackets, quotes, colons, enumeration commas, periods and spaces are stripped, so a
            // chunk 《ABC》 compares equal to keyword ABC. The keyword itself is not cleaned, so a
            // keyword holding these characters can never equal a single chunk.
            ss = ss.Replace("<", "").Replace("《", "").Replace("(", "").Replace("（", "").Replace("\"", "").Replace("'", "")
                .Replace(">", "").Replace("》", "").Replace(")", "").Replace("）", "").Replace("、", "").Replace(".", "")
                .Replace("：", "").Replace(":", "").Replace(" ", "");

            // Position and size come from the bounding rectangle of the chunk's descent line, in
            // PDF page coordinates.
            System.util.RectangleJ boundPoint = renderInfo.GetDescentLine().GetBoundingRectange();

            MatchItem item = new MatchItem();
            item.setContent(ss);
            item.setPageNum(pageNumber);
            item.setPageWidth(curPageSize.Width);
            item.setPageHeight(curPageSize.Height);
            item.setX((float)boundPoint.X);
            item.setY((float)(boundPoint.Y));
            item.setRectWidth((float)boundPoint.Width);
            item.setRectHeight((float)boundPoint.Height);

            if (ss != null && ss != "")
            {
                //去掉空格和其它一些特殊字符
                if (ss.ToLower() == keyword.ToLower())
                {
                    matches.Add(item);
                }
            }
            else
            {
                // Empty chunks get the placeholder 空字符串 (empty string). Later IndexOf calls on
                // chunk text therefore never search for "", which would be found inside every
                // keyword.
                item.setContent("空字符串");
            }
            allItems.Add(item);
        }

        public void EndTextBlock()
        {   
        }

        public void RenderImage(ImageRenderInfo renderInfo)
        {
        }

        public void setPageNumber(int pageNumber)
        {
            this.pageNumber = pageNumber;
        }

        public void setKeyword(String keyword)
        {
            this.keyword = keyword;
        }

        public List<MatchItem> getMatches()
        {
            return matches;
        }

        public void setCurPageSize(iTextSharp.text.Rectangle rect)
        {
            this.curPageSize = rect;
        }

        public List<MatchItem> getAllItems()
        {
            return allItems;
        }

        public void setAllItems(List<MatchItem> allItems)
        {
            this.allItems = allItems;
        }
        /// <summary>
        /// Merges three kinds of hit: exact single chunks already in matches, keywords split across
        /// consecutive chunks, and chunks holding the keyword among other text. Results are added
        /// to the listener's own matches list, so a second call adds duplicates.
        /// </summary>
        public static List<MatchItem> findKeywordItems(KeyWordPositionListener renderListener, string keyword)
        {
            List<MatchItem> allItems = renderListener.getAllItems();
            StringBuilder sb = new StringBuilder("");
            foreach (MatchItem tempItem in allItems)
            {
                sb.Append(tempItem.getContent());
            }

            // If the joined page text lacks the keyword (a case-sensitive check), only the exact
            // matches are returned and both passes below are skipped.
            if (sb.ToString().IndexOf(keyword) == -1)
            {
                return renderListener.getMatches();
            }
            List<MatchItem> curMatches = renderListener.getMatches();

            sb = new StringBuilder("");
            List<MatchItem> tempItems = new List<MatchItem>();
            foreach (MatchItem item in allItems)
            {
                // A chunk joins the current run only when it is a proper substring of the keyword;
                // any other chunk clears the run.
                if (keyword.IndexOf(item.getContent()) != -1 && keyword != item.getContent())
                {
                    tempItems.Add(item);
                    sb.Append(item.getContent());
                    // When appending breaks the run, assembly restarts from this chunk alone.
                    // Example with keyword ABC and chunks AB, AB, C: the run is AB, then ABAB
                    // fails and restarts at the second AB, then ABC matches.
                    if (keyword.IndexOf(sb.ToString()) == -1)
                    {
                        sb = new StringBuilder(item.getContent());
                        tempItems.Clear();
                        tempItems.Add(item);
                    }
                    if (sb.ToString().ToLower() == keyword.ToLower())
                    {
                        // The run is reported by its first chunk, so the position is that of the
                        // keyword's first part (the second AB in the example), not a box covering
                        // the whole keyword.
                        MatchItem rightMatch = getRightItem(tempItems, keyword);
                        if (rightMatch != null)
                        {
                            curMatches.Add(rightMatch);
                        }
                        sb = new StringBuilder("");
                        tempItems.Clear();
                    }
                }
                else
                {
                    sb = new StringBuilder("");
                    tempItems.Clear();
                }
            }

            // Third pass, case-sensitive: chunks that contain the keyword plus other text, such as
            // ABCD for keyword ABC.
            foreach (MatchItem item in allItems)
            {
                if (item.getContent().IndexOf(keyword) != -1 && keyword != item.getContent())
                {
                    curMatches.Add(item);
                }
            }
            return curMatches;
        }
 
        /// <summary>
        /// Returns the first item whose text is a proper substring of keyword, or null. Every item
        /// findKeywordItems places in tempItems already passes that test, so this yields the run's
        /// first chunk.
        /// </summary>
        public static MatchItem getRightItem(List<MatchItem> tempItems, string keyword)
        {
            foreach (MatchItem tempItem in tempItems)
            {
                if (keyword.IndexOf(tempItem.getContent()) != -1 && keyword != tempItem.getContent())
                {
                    return tempItem;
                }
            }
            return null;
        }

    }

    public class MatchItem
    {
        private int pageNum;

        private float x;

        private float y;

        private float rectWidth;

        private float rectHeight;

        private float pageWidth;

        private float pageHeight;

        private string content;

        public int getPageNum()
        {
            return pageNum;
        }

        public void setPageNum(int pageNum)
        {
            this.pageNum = pageNum;
        }

        public float getX()
        {
            return x;
        }

        public void setX(float x)
        {
            this.x = x;
        }

        public float getY()
        {
            return y;
        }

        public void setY(float y)
        {
            this.y = y;
        }

        public float getRectWidth()
        {
            return rectWidth;
        }

        public void setRectWidth(float rectWidth)
        {
            this.rectWidth = rectWidth;
        }

        public float getRectHeight()
        {
            return rectHeight;
        }

        public void setRectHeight(float rectHeight)
        {
            this.rectHeight = rectHeight;
        }

        public float getPageWidth()
        {
            return pageWidth;
        }

        public void setPageWidth(float pageWidth)
        {
            this.pageWidth = pageWidth;
        }

        public float getPageHeight()
        {
            return pageHeight;
        }

        public void setPageHeight(float pageHeight)
        {
            this.pageHeight = pageHeight;
        }

        public string getContent()
        {
            return content;
        }

        public void setContent(string content)
        {
            this.content = content;
        }

        public string toString()
        {
            return "MatchItem [pageNum=" + pageNum + ", x=" + x + ", y=" +
                y + ", rectWidth=" + rectWidth + ", rectHeight=" + rectHeight + ", pageWidth=" + pageWidth + ", pageHeight=" +
                pageHeight + ", content=" + content + "]";
        }

        public MatchItem(string content)
        {
            this.content = content;
        }

        public MatchItem()
        {
        }

        public static List<MatchItem> matchPage(string fileName, string keyword)
        {

            List<MatchItem> matches = new List<MatchItem>();
            // The reader opens the file at fileName and is closed in finally even if parsing
            // throws.
            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(fileName);
            try
            {
                int numberOfPages = reader.NumberOfPages;
                // iTextSharp numbers pages from 1, so the loop runs from 1 through NumberOfPages
                // inclusive.
                for (int i = 1; i <= numberOfPages; i++)
                {
                    foreach (MatchItem matchTemp in matchPage(reader, i, keyword))
                    {
                        matches.Add(matchTemp);
                    }

                }
            }
            finally
            {
                reader.Close();
            }
            return matches;
        }
        
        public static List<MatchItem> matchPage(iTextSharp.text.pdf.PdfReader reader, int pageNumber, string keyword)
        {
            // A new listener for each page keeps one page's chunks out of another page's keyword
            // assembly.
            KeyWordPositionListener renderListener = new KeyWordPositionListener();
            renderListener.setKeyword(keyword);
            iTextSharp.text.pdf.parser.PdfReaderContentParser parser =
                new iTextSharp.text.pdf.parser.PdfReaderContentParser(reader);
            iTextSharp.text.Rectangle pageSize = reader.GetPageSize(pageNumber);
            renderListener.setPageNumber(pageNumber);
            renderListener.setCurPageSize(pageSize);
            // Parsing drives RenderText for every text chunk on the page, and the collected lists
            // are read only after it returns.
            parser.ProcessContent<KeyWordPositionListener>(pageNumber, renderListener);
            return KeyWordPositionListener.findKeywordItems(renderListener, keyword); 
        }
    }
}
