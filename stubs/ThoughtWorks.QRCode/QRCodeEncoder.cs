// Stand-in for the outside library ThoughtWorks.QRCode: the QRCodeEncoder members that
// PDFSignImpl.CreateQRCodeImage calls. QRCoder (NuGet) encodes; the modules are drawn here,
// QRCodeScale pixels each, black on white.
using System.Drawing;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { BYTE }

        public enum ERROR_CORRECTION { M }

        public ENCODE_MODE QRCodeEncodeMode { get; set; }

        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; }

        /// <summary>Pixels per module.</summary>
        public int QRCodeScale { get; set; } = 4;

        /// <summary>1-40; 0 picks the smallest version that holds the content.</summary>
        public int QRCodeVersion { get; set; }

        public Bitmap Encode(string content)
        {
            QRCodeData data = new QRCodeGenerator().CreateQrCode(content, QRCodeGenerator.ECCLevel.M, true, false,
                QRCodeGenerator.EciMode.Default, QRCodeVersion > 0 ? QRCodeVersion : -1);
            int n = data.ModuleMatrix.Count, s = QRCodeScale;
            Bitmap bitmap = new Bitmap(n * s, n * s);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                for (int y = 0; y < n; y++)
                    for (int x = 0; x < n; x++)
                        if (data.ModuleMatrix[y][x])
                            g.FillRectangle(Brushes.Black, x * s, y * s, s, s);
            }
            return bitmap;
        }
    }
}
