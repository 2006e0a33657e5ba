/*
 * Compresses, rescales, trims, splits and recolours bitmaps for placing on documents. Most methods
 * walk pixels with GetPixel/SetPixel, or draw the source onto a new Bitmap through Graphics. The
 * JPEG compressors all route through Compress(Bitmap, Stream, long), which takes its encoder from
 * GetEncoderInfo. Cut gets each piece's frame from CalculateRectangle, which reads the mode, first
 * fraction and minimum size from an ImageCutConfigure.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Zalriza.Utility.Helper
{
    [ComVisible(false)]
    public static class ImageUtility
    {
        #region Const

        public const int PointsPerInch = 72; //每英寸多少
        public const float DocumentResolution = 300f; //文档的分辨率

        #endregion

        /// <summary>
        ///     位图到PNG格式的内存流
        /// </summary>
        /// <returns></returns>
        public static byte[] ToBitmapBytes(Image image)
        {
            // Encodes the whole image as PNG and returns a new array; the stream is disposed on
            // return.
            using (var png = new System.IO.MemoryStream())
            {
                image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                return png.ToArray();
            }
        }

        /// <summary>
        /// Linear scan that returns the first installed encoder whose MimeType matches exactly, or
        /// null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            var arici = ImageCodecInfo.GetImageEncoders();
            for (var i = 0; i < arici.Length; i++)
            {
                if (arici[i].MimeType == mimeType)
                {
                    return arici[i];
                }
            }
            return null;
        }

        /// <summary>
        ///     压缩图片
        /// </summary>
        /// <param name="srcBitmap">Bitmap</param>
        /// <param name="destStream">输出流</param>
        /// <param name="level">压缩品质（1~100）</param>
        public static void Compress(Bitmap srcBitmap, System.IO.Stream destStream, long level)
        {
            // A single Quality parameter carries the 1 to 100 level to the JPEG encoder.
            var myImageCodecInfo = GetEncoderInfo("image/jpeg");
            var myEncoder = Encoder.Quality;
            var myEncoderParameters = new EncoderParameters(1);
            var JpegParam = new EncoderParameter(myEncoder, level);
            myEncoderParameters.Param[0] = JpegParam;
            using (
                var canvas = new Bitmap(srcBitmap.Width, srcBitmap.Height))
            {
                // Giving the canvas the source's dpi makes DrawImageUnscaled copy pixels one to
                // one rather than resizing for a resolution difference.
                // A source without a resolution (0 dpi, as a new Bitmap under Mono) leaves the canvas its own.
                if (srcBitmap.HorizontalResolution > 0 && srcBitmap.VerticalResolution > 0)
                    canvas.SetResolution(srcBitmap.HorizontalResolution, srcBitmap.VerticalResolution);
                using (
                    var graphics = Graphics.FromImage(canvas))
                {
                    // JPEG stores no alpha, so transparent areas are first flattened onto white
                    // instead of being left to the encoder.
                    graphics.Clear(Color.White);
                    graphics.DrawImageUnscaled(srcBitmap, 0, 0);
                }
                canvas.Save(destStream, myImageCodecInfo, myEncoderParameters);
            }
        }

        /// <summary>
        ///     压缩图片
        /// </summary>
        /// <param name="srcBitMap">Bitmap</param>
        /// <param name="destFile">输出图片文件路径</param>
        /// <param name="level">压缩品质（1~100）</param>
        public static void Compress(Bitmap srcBitMap, string destFile, long level)
        {
            // FileMode.Create creates destFile or truncates an existing one.
            System.IO.Stream s = new System.IO.FileStream(destFile, System.IO.FileMode.Create);
            Compress(srcBitMap, s, level);
            s.Close();
        }

        /// <summary>
        ///     压缩图片
        /// </summary>
        /// <param name="srcBitMap">Bitmap</param>
        /// <param name="level">压缩品质（1~100）</param>
        public static byte[] CompressImg(Bitmap srcBitMap, long level)
        {
            // Writes the JPEG to a temp file whose name ends in the current tick count, reads the
            // bytes back and deletes the file before returning them.
            var fileName = System.IO.Path.GetTempPath() + "CompressImg.tmp" + 11 + Environment.TickCount;
            System.IO.Stream s = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
            Compress(srcBitMap, s, level);
            s.Close();
            var bytes = FileUtility.ReadByte(fileName);
            FileUtility.DeleteFile(fileName);
            return bytes;
        }

        /// <summary>
        ///     压缩图片
        /// </summary>
        /// <param name="srcFile">原始文件路径</param>
        /// <param name="destFile">输出图片文件路径</param>
        /// <param name="level">压缩品质（1~100）</param>
        public static void CompressImgFile(string srcFile, string destFile, long level)
        {
            // The loaded image is copied into a new Bitmap, and that copy is what gets compressed.
            using (var srcImage = Image.FromFile(srcFile))
            using (var srcBitMap = new Bitmap(srcImage))
            {
                Compress(srcBitMap, destFile, level);
            }
        }

        /// <summary>
        ///     将图中所有接近白色的转成透明
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static Bitmap TransparentBitmap(Bitmap bitmap)
        {
            // Changes the bitmap passed in and returns that same instance, not a copy.
            for (var i = 0; i < bitmap.Width; i++)
            {
                for (var j = 0; j < bitmap.Height; j++)
                {
                    var pixel = bitmap.GetPixel(i, j);
                    // Only pixels with all three channels in 251..255 are cleared; alpha is not
                    // checked.
                    if (pixel.R > 250 && pixel.G > 250 && pixel.B > 250)
                    {
                        bitmap.SetPixel(i, j, Color.Transparent);
                    }
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Points = 72 × pixels / dpi; for example, 300 pixels at 300 dpi gives 72 points, which is
        /// one inch.
        /// </summary>
        public static double PixelToPoints(double pixel, double dpi)
        {
            return PointsPerInch * pixel / dpi;
        }

        public static Bitmap ToDocumentBitmap(Bitmap bitmap)
        {
            // Keeps the physical size while changing the dpi: a 960-pixel-wide image at 96 dpi
            // becomes 960 × 300 / 96 = 3000 pixels wide at 300 dpi, truncated to int.
            var destBitmap =
                new Bitmap((int)(bitmap.Width * DocumentResolution / bitmap.HorizontalResolution),
                    (int)(bitmap.Height * DocumentResolution / bitmap.VerticalResolution));
            destBitmap.SetResolution(DocumentResolution, DocumentResolution);
            using (var g = Graphics.FromImage(destBitmap))
            {
                g.DrawImage(bitmap, new Rectangle(0, 0, destBitmap.Width, destBitmap.Height),
                    new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
            }
            return destBitmap;
        }

        /// <summary>
        /// The new Bitmap(int, int) uses 32bpp ARGB, so the copy has alpha whatever the source
        /// format; size and dpi are kept.
        /// </summary>
        public static Bitmap CopyBitmap(Bitmap bitmap)
        {
            var destBitmap = new Bitmap(bitmap.Width, bitmap.Height);
            destBitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            using (var g = Graphics.FromImage(destBitmap))
            {
                g.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
            }
            return destBitmap;
        }

        public static void GetImageSizeInPoints(out double width, out double height, Image image)
        {
            GraphicsUnit unit = GraphicsUnit.Point;
            // GetBounds replaces unit with the unit the bounds are in; for a Bitmap this is Pixel,
            // so the pixel sizes are converted with each axis's own dpi.
            RectangleF rect = image.GetBounds(ref unit);
            switch (unit)
            {
                case GraphicsUnit.Pixel:
                    width = PixelToPoints(rect.Width, image.HorizontalResolution);
                    height = PixelToPoints(rect.Height, image.VerticalResolution);
                    break;
                case GraphicsUnit.Point:
                    width = rect.Width;
                    height = rect.Height;
                    break;
                default:
                    throw new Exception(String.Format("不支持的分辨率类型[{0}]，请联系客服升级新版本", unit));
            }
        }

        /// <summary>
        /// 按比例缩放图像
        /// </summary>
        /// <param name="originalBitmap"></param>
        /// <param name="scaleRate"></param>
        /// <returns></returns>
        public static Bitmap Scale(Bitmap originalBitmap, double scaleRate)
        {
            // Same factor on both axes.
            return Scale(originalBitmap, scaleRate, scaleRate);
        }

        /// <summary>
        /// 按比例缩放图像
        /// </summary>
        /// <param name="originalBitmap"></param>
        /// <param name="horizonScaleRate"></param>
        /// <param name="verticalScaleRate"></param>
        /// <returns></returns>
        public static Bitmap Scale(Bitmap originalBitmap, double horizonScaleRate, double verticalScaleRate)
        {
            // The new size is truncated, so 101 pixels at rate 0.5 gives 50; a result of zero or
            // less makes the Bitmap constructor throw.
            var bitmap = new Bitmap(
                (int)(originalBitmap.Width * horizonScaleRate),
                (int)(originalBitmap.Height * verticalScaleRate)
                );
            using (var g = Graphics.FromImage(bitmap))
            {
                // Bilinear resampling is used both when shrinking and when enlarging.
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                g.DrawImage(originalBitmap, 0, 0, bitmap.Width, bitmap.Height);
            }
            return bitmap;
        }

        /// <summary>
        /// 裁边员工章
        /// </summary>
        /// <param name="orignalBitmap"></param>
        /// <returns></returns>
        public static Bitmap CutEdge(Bitmap orignalBitmap)
        {
            // The largest and smallest x and y of pixels whose alpha is above 0. minX and minY
            // start at the far edge so any hit lowers them.
            int maxY = 0;
            int maxX = 0;
            int minX = orignalBitmap.Width - 1;
            int minY = orignalBitmap.Height - 1;

            for (int i = 0; i < orignalBitmap.Width; i++)
            {
                for (int j = 0; j < orignalBitmap.Height; j++)
                {
                    if (orignalBitmap.GetPixel(i, j).A > 0)
                    {
                        maxX = i > maxX ? i : maxX;
                        maxY = j > maxY ? j : maxY;
                        minX = i < minX ? i : minX;
                        minY = j < minY ? j : minY;
                    }
                }
            }

            // w and h are the x and y spans of the non-transparent pixels: for hits spanning x
            // 10..109 and y 5..54, w = 99, h = 49, and copying starts at (10, 5).
            var w = maxX - minX;
            var h = maxY - minY;

            // Returns null only when both spans are under 20. A fully transparent image also gives
            // null, because then w = 0 - (Width - 1) and h = 0 - (Height - 1).
            if (w < 20 && h < 20)
            {
                return null;
            }
            else
            {
                Bitmap section = new Bitmap(w, h);
                section.SetResolution(ImageUtility.DocumentResolution, ImageUtility.DocumentResolution);

                for (int i = 0; i < w; i++)
                {
                    for (int j = 0; j < h; j++)
                    {
                        section.SetPixel(i, j, orignalBitmap.GetPixel(i + minX, j + minY));
                    }
                }
                return section;
            }
        }

        /// <summary>
        ///按照背景色进行透明化
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="backgroundColor"></param>
        /// <returns></returns>
        public static Bitmap TransparentBackground(Bitmap bitmap, Color backgroundColor, int colorRange)
        {
            // Works on a copy, so the caller's bitmap is left unchanged.
            var newBitmap = new Bitmap(bitmap);
            for (var i = 0; i < newBitmap.Width; i++)
            {
                for (var j = 0; j < newBitmap.Height; j++)
                {
                    var pixel = newBitmap.GetPixel(i, j);
                    if (IsInColorRange(pixel, backgroundColor, colorRange))
                    {
                        newBitmap.SetPixel(i, j, Color.Transparent);
                    }
                }
            }
            return newBitmap;
        }

        /// <summary>
        /// Bounds are strict on every channel, including alpha: with range 10 around 255, values
        /// 246..255 match. Range 0 never matches anything.
        /// </summary>
        private static bool IsInColorRange(Color colorToTest, Color baseColor, int colorRange)
        {
            return colorToTest.R > baseColor.R - colorRange && colorToTest.R < baseColor.R + colorRange //红色的值在range之内
                    && colorToTest.G > baseColor.G - colorRange && colorToTest.G < baseColor.G + colorRange //绿色的值在range之内
                    && colorToTest.B > baseColor.B - colorRange && colorToTest.B < baseColor.B + colorRange //蓝色的值在range之内
                    && colorToTest.A > baseColor.A - colorRange && colorToTest.A < baseColor.A + colorRange; //alpha的值在range之内
        }

        /// <summary>
        /// Returns imageCount new bitmaps, one for each frame from CalculateRectangle.
        /// </summary>
        public static Bitmap[] Cut(Image image, int imageCount, ImageCutConfigure configure)
        {
            Bitmap originalBitmap = new Bitmap(image);
            Bitmap[] result = new Bitmap[imageCount];
            for (int index = 0; index < imageCount; index++)
            {
                Rectangle frame = CalculateRectangle(originalBitmap, index, imageCount, configure);
                Bitmap newBitmap = new Bitmap(frame.Width, frame.Height);
                for (int x = 0; x < frame.Width; x++)
                {
                    for (int y = 0; y < frame.Height; y++)
                    {
                        // A frame enlarged to MinPixel can reach past the image, so positions
                        // outside the source are filled transparent.
                        if (x + frame.X < originalBitmap.Width && y + frame.Y < originalBitmap.Height)
                        {
                            newBitmap.SetPixel(x, y, originalBitmap.GetPixel(x + frame.X, y + frame.Y));
                        }
                        else
                        {
                            newBitmap.SetPixel(x, y, Color.Transparent);
                        }
                    }
                }
                result[index] = newBitmap;
            }
            originalBitmap.Dispose();
            return result;
        }

        /// <summary>
        /// Piece 0 takes FirstPercent of the image along the cut axis, starting from the edge the
        /// mode names. The rest is split evenly among the other imageCount - 1 pieces, and each
        /// piece's length is raised to at least MinPixel.
        /// </summary>
        public static Rectangle CalculateRectangle(Bitmap originalBitmap, int index, int imageCount, ImageCutConfigure configure)
        {
            switch (configure.CutMode)
            {
                case ImageCutMode.TopFirst:
                    {
                        // Height 1000, FirstPercent 0.4, imageCount 4: piece 0 is y 0..400; the
                        // other 600 pixels give pieces at y 400, 600 and 800, each 200 high.
                        int firstHeight = (int) (configure.FirstPercent*originalBitmap.Height);
                        int leftTotalHeight = originalBitmap.Height - firstHeight;
                        int width = originalBitmap.Width;
                        int x = 0;
                        if (index == 0)
                        {
                            int y = 0;
                            int height = firstHeight;
                            return new Rectangle(x, y, width, height);
                        }
                        else
                        {
                            int y = (int) (((double) (index - 1)/(imageCount - 1))*leftTotalHeight) + firstHeight;
                            // The last piece always ends at the image height, so the remainder
                            // from truncation falls on it.
                            int height = (index + 1 == imageCount
                                ? originalBitmap.Height
                                : (int) (((double) index/(imageCount - 1))*leftTotalHeight) + firstHeight) - y;
                            height = height > configure.MinPixel ? height : configure.MinPixel;
                            return new Rectangle(x, y, width, height);
                        }
                    }
                // Same as TopFirst, but along x: piece 0 is the left strip and the later pieces
                // move right.
                case ImageCutMode.LeftFirst:
                    {
                        int firstWidth = (int) (configure.FirstPercent*originalBitmap.Width);
                        int leftTotalWidth = originalBitmap.Width - firstWidth;
                        int height = originalBitmap.Height;
                        int y = 0;
                        if (index == 0)
                        {
                            int x = 0;
                            int width = firstWidth;
                            return new Rectangle(x, y, width, height);
                        }
                        else
                        {
                            int x = (int) (((double) (index - 1)/(imageCount - 1))*leftTotalWidth) + firstWidth;
                            int width = (index + 1 == imageCount
                                ? originalBitmap.Width
                                : (int) (((double) index/(imageCount - 1))*leftTotalWidth) + firstWidth) - x;
                            width = width > configure.MinPixel ? width : configure.MinPixel;
                            return new Rectangle(x, y, width, height);
                        }
                    }
                // Height 1000, FirstPercent 0.4, imageCount 4: piece 0 is y 600..1000; the later
                // pieces move upward to y 400, 200 and 0, each 200 high.
                case ImageCutMode.BottomFirst:
                    {
                        int firstHeight = (int) (configure.FirstPercent*originalBitmap.Height);
                        int leftTotalHeight = originalBitmap.Height - firstHeight;
                        int width = originalBitmap.Width;
                        int x = 0;
                        if (index == 0)
                        {
                            int y = originalBitmap.Height - firstHeight;
                            int height = firstHeight;
                            return new Rectangle(x, y, width, height);
                        }
                        else
                        {

                            // The last piece always starts at 0, so truncation leftovers go to the
                            // piece at the top edge.
                            int y = (index + 1 == imageCount
                                ? 0
                                : leftTotalHeight - (int) (((double) index/(imageCount - 1))*leftTotalHeight));
                            int height = leftTotalHeight - (int) (((double) (index - 1)/(imageCount - 1))*leftTotalHeight) - y;
                            height = height > configure.MinPixel ? height : configure.MinPixel;
                            return new Rectangle(x, y, width, height);
                        }
                    }
                // Mirrors BottomFirst along x: piece 0 is the right strip and the later pieces
                // move left, ending at x 0.
                case ImageCutMode.RightFirst:
                    {
                        int firstWidth = (int) (configure.FirstPercent*originalBitmap.Width);
                        int leftTotalWidth = originalBitmap.Width - firstWidth;
                        int height = originalBitmap.Height;
                        int y = 0;
                        if (index == 0)
                        {
                            int width = firstWidth;
                            int x = originalBitmap.Width - firstWidth;
                            return new Rectangle(x, y, width, height);
                        }
                        else
                        {
                            int x = (index + 1 == imageCount
                                ? 0
                                : leftTotalWidth - (int) (((double) index/(imageCount - 1))*leftTotalWidth));
                            int width = leftTotalWidth - (int) (((double) (index - 1)/(imageCount - 1))*leftTotalWidth) - x;
                            width = width > configure.MinPixel ? width : configure.MinPixel;
                            return new Rectangle(x, y, width, height);
                        }
                    }
                // Any other CutMode value throws.
                default:
                    throw new Exception();
            }
        }
    }

    /// <summary>
    /// Names the image edge that CalculateRectangle takes the first, FirstPercent-sized piece from.
    /// </summary>
    [ComVisible(false)]
    public enum ImageCutMode
    {
        TopFirst,
        LeftFirst,
        BottomFirst,
        RightFirst
    }
}
