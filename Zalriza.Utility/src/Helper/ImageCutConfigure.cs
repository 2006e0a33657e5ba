/*
 * How ImageUtility.Cut splits an image: the edge the first piece is taken from, the fraction of the
 * image that first piece takes, and the least length of every later piece.
 */
using System.Runtime.InteropServices;

namespace Zalriza.Utility.Helper
{
    [ComVisible(false)]
    public class ImageCutConfigure
    {
        public ImageCutMode CutMode { get; set; }

        public double FirstPercent { get; set; }

        public int MinPixel { get; set; }
    }
}
