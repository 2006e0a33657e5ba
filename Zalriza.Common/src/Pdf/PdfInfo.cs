/*
 * Holds a PDF's metadata strings, page size, dimensions, page count and version, with no behaviour
 * of its own.
 */
using System;

namespace Zalriza.Common.Pdf
{
    public class PdfInfo
    {
        public string Title { get; set; }

        public string Author { get; set; }

        public string Creator { get; set; }

        public string Producer { get; set; }

        public string Subject { get; set; }

        public string Keywords { get; set; }

        /// <summary>
        /// The creation date is kept as a string and is not parsed here.
        /// </summary>
        public string CreateDate { get; set; }

        public string PageSize { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public int PageCount { get; set; }

        public string Version { get; set; }
    }
}
