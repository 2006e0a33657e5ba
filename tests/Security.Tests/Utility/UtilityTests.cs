/*
 * Exercises the utility library. It covers JPEG compression, transparency, scaling, and cutting
 * images into pieces, plus feature flags read from the current user's registry, the debug logger
 * form, stream copy helpers and the certificate dialog. Inputs are built in memory, in temp files,
 * or in registry keys that the test deletes. The dialog test closes its own modal form from a
 * timer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Zalriza.Utility;
using Zalriza.Utility.Debug;
using Zalriza.Utility.Features;
using Zalriza.Utility.Helper;

namespace Security.Tests.Utility
{
    public class UtilityTests
    {
        /// <summary>
        /// A self-signed certificate used only by the dialog test, which expects its subject,
        /// serial number and expiry date among the shown fields.
        /// </summary>
        const string DialogTestCertificate = "MIIBgjCCASegAwIBAgIUcG83viu5BulV+tGE50yGnc/qlqIwCgYIKoZIzj0EAwIwFjEUMBIGA1UEAwwLRGlhbG9nIFRlc3QwHhcNMjYxMjE4MTA0MDQ2WhcNMzYxMjE1MTA0MDQ2WjAWMRQwEgYDVQQDDAtEaWFsb2cgVGVzdDBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABJvYKNeShjrExurkQ/wryOM+uC2jUi5hNrgAlsPz1wpv1+0Vr7zZBrYsig7SPUA/zDVelQJUYcE5ieXxbrcBGR2jUzBRMB0GA1UdDgQWBBR5tS9ps+79Aak8JFj3kjFzLS+/TjAfBgNVHSMEGDAWgBR5tS9ps+79Aak8JFj3kjFzLS+/TjAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0kAMEYCIQCQc7jExF+zr3AFTs2n3OagdRyxf/rqlgOi5rekPvZkDgIhAMqzF5Tx6M/19ij7MZyJoEjTdrVaNI/y2hF7iGnmtZtA";

        /// <summary>
        /// Each call returns a new 40×20 white bitmap with a red 10×10 square at (10,5).
        /// </summary>
        static Bitmap RedSquareOnWhite()
        {
            var bitmap = new Bitmap(40, 20);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Red, 10, 5, 10, 10);
            }
            return bitmap;
        }

        [Fact]
        public void ImageCompressToJpegAndTransparentBackground()
        {
            var jpeg = ImageUtility.CompressImg(RedSquareOnWhite(), 50);
            // FF D8 is the JPEG start-of-image marker.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2).ToArray());
            using (var decoded = new Bitmap(new MemoryStream(jpeg)))
                Assert.Equal(40, decoded.Width);
            string png = Path.GetTempFileName(), compressed = png + ".jpg";
            RedSquareOnWhite().Save(png, System.Drawing.Imaging.ImageFormat.Png);
            ImageUtility.CompressImgFile(png, compressed, 50);
            using (var decoded = new Bitmap(compressed))
                Assert.Equal(new Size(40, 20), decoded.Size);

            var transparent = ImageUtility.TransparentBackground(RedSquareOnWhite(), Color.White, 10);
            // With white as the colour to clear, the white corner pixel must get alpha 0, while
            // pixel (15,10), inside the square, stays opaque red.
            Assert.Equal(0, transparent.GetPixel(0, 0).A);
            Assert.Equal(Color.Red.ToArgb(), transparent.GetPixel(15, 10).ToArgb());

            var scaled = ImageUtility.Scale(RedSquareOnWhite(), 0.5);
            // A factor of 0.5 halves both sides, so 40×20 becomes 20×10.
            Assert.Equal(new Size(20, 10), scaled.Size);
        }

        /// <summary>
        /// Each row gives a mode, then the expected first and last of four pieces for a 100×100
        /// image. For TopFirst, the first piece is 40% of 100, so 40 high at the top. The remaining
        /// 60 split three ways gives 20 each, so the last piece starts at y 80.
        /// </summary>
        [Theory]
        [InlineData(ImageCutMode.TopFirst, 0, 0, 100, 40, 0, 80, 100, 20)]
        [InlineData(ImageCutMode.LeftFirst, 0, 0, 40, 100, 80, 0, 20, 100)]
        [InlineData(ImageCutMode.BottomFirst, 0, 60, 100, 40, 0, 0, 100, 20)]
        [InlineData(ImageCutMode.RightFirst, 60, 0, 40, 100, 0, 0, 20, 100)]
        public void ImageCutByEachMode(ImageCutMode mode, int x0, int y0, int w0, int h0, int xl, int yl, int wl, int hl)
        {
            var configure = new ImageCutConfigure { CutMode = mode, FirstPercent = 0.4, MinPixel = 5 };
            var image = new Bitmap(100, 100);
            Assert.Equal(new Rectangle(x0, y0, w0, h0), ImageUtility.CalculateRectangle(image, 0, 4, configure));
            Assert.Equal(new Rectangle(xl, yl, wl, hl), ImageUtility.CalculateRectangle(image, 3, 4, configure));
            // Cut returns the pieces in index order, so piece 0 has the first piece's size.
            var pieces = ImageUtility.Cut(image, 4, configure);
            Assert.Equal(4, pieces.Length);
            Assert.Equal(new Size(w0, h0), pieces[0].Size);
        }

        [Fact]
        public void ImageCutRaisesSmallPiecesToMinPixel()
        {
            // 90% of 100 is 90 for the first piece, leaving 10 split into two pieces of 5. That is
            // below MinPixel, so piece 1 is raised to 30.
            var configure = new ImageCutConfigure { CutMode = ImageCutMode.TopFirst, FirstPercent = 0.9, MinPixel = 30 };
            Assert.Equal(30, ImageUtility.CalculateRectangle(new Bitmap(10, 100), 1, 3, configure).Height);
        }

        [Fact]
        public void FeatureFlagsReadBackFromRegistry()
        {
            // A unique product name keeps runs from sharing keys; finally deletes the whole tree.
            var product = "SecurityTests" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\" + product + @"\Features"))
            {
                key.SetValue("Sign.Pdf", 1);
                key.SetValue("Sign.Word", 1);
            }
            try
            {
                var features = new FeatureCollection { ProductRegistryKeyString = product };
                Assert.True(features.LoadFromRegistry());
                Assert.True(features.ContainsFeature("Sign.Pdf"));
                // Dotted names group under their prefix, so Sign has two sub-features.
                Assert.Equal(2, features.QueryFeature("Sign").SubFeatures.Count);
                Assert.False(features.ContainsFeature("Sign.Ofd"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + product);
            }
        }

        [Fact]
        public void DebugLoggerReceivesMessagesAtTheirLevels()
        {
            // The logger is also a Form, and its DebugMessageTextBox holds the rendered lines. The
            // plain string overload is expected to log at Debug level.
            var logger = DebugLogger.GetLogger();
            logger.Log(new DebugMessage("warned", DebugLevel.Warn));
            logger.Log("plain");
            var text = ((Form)logger).Controls["DebugMessageTextBox"].Text;
            Assert.Contains("[Warn]", text);
            Assert.Contains("] - warned", text);
            Assert.Contains("[Debug]", text);
        }

        [Fact]
        public void TempStreamCopiesThePrefixAndDumpStreamCopiesAll()
        {
            // 2500 bytes whose values count 0 to 255 and repeat, with the source starting
            // mid-stream at position 7.
            var source = new MemoryStream(Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray());
            source.Position = 7;
            // The copy must hold 2000 bytes and start at position 0, and the source position must
            // be left at 7.
            using (var copy = Zalriza.Utility.Helper.Utility.TempStream(source, 2000))
            {
                Assert.Equal(7, source.Position);
                Assert.Equal(2000, copy.Length);
                Assert.Equal(0, copy.Position);
            }
            var target = new MemoryStream();
            source.Position = 0;
            // DumpStream from position 0 must copy all 2500 bytes unchanged.
            Zalriza.Utility.Helper.Utility.DumpStream(source, target);
            Assert.Equal(source.ToArray(), target.ToArray());
        }

        [Fact]
        public void CertificateDialogShowsTheCertificateFields()
        {
            var cert = new X509Certificate2(Convert.FromBase64String(DialogTestCertificate));
            string shown = null;
            // ShowCertificateDialog blocks in a modal loop, and this WinForms timer ticks inside
            // that loop. Each tick looks for the form titled 证书, reads column 1 of its ListView
            // into a pipe-joined string, and closes the form.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "证书");
                if (form == null) return;
                timer.Stop();
                shown = string.Join("|", ((ListView)form.Controls[0]).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                form.Close();
            };
            timer.Start();
            // Returns only after the timer has closed the dialog, so shown is filled before the
            // asserts run.
            CertificateUtility.ShowCertificateDialog(cert);
            Assert.Contains("CN=Dialog Test", shown);
            Assert.Contains(cert.SerialNumber, shown);
            Assert.Contains("2036-12-15", shown);
        }
    }
}
