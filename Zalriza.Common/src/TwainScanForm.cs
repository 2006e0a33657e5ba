/*
 * Stand-in for the scan dialog with its scanner (a device): the scanner is the folder named by the environment
 * variable TWAIN_SCANNER_DIR and the scanned page is the first image file in it by name (.png, .jpg, .jpeg, .bmp).
 * The dialog shows the page; OK sets strImgBase64 to the Base64 of the file's bytes. Without a page it says so and
 * offers only Cancel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Zalriza.Common
{
    public class TwainScanForm : Form
    {
        /// <summary>
        /// The scanned image as Base64, set when the dialog closes with OK.
        /// </summary>
        public string strImgBase64 = "";

        public TwainScanForm()
        {
            string dir = Environment.GetEnvironmentVariable("TWAIN_SCANNER_DIR");
            string page = string.IsNullOrEmpty(dir) || !Directory.Exists(dir) ? null : Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => new[] { ".png", ".jpg", ".jpeg", ".bmp" }.Contains(Path.GetExtension(f).ToLowerInvariant()));
            Text = "扫描";
            StartPosition = FormStartPosition.CenterParent;
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            if (page == null)
            {
                ClientSize = new Size(260, 90);
                Controls.Add(new Label { Text = "未找到扫描仪或扫描的图像", AutoSize = true, Location = new Point(20, 20) });
                cancel.Location = new Point(160, 50);
            }
            else
            {
                byte[] image = File.ReadAllBytes(page);
                ClientSize = new Size(420, 400);
                Controls.Add(new PictureBox { Image = Image.FromStream(new MemoryStream(image)), SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(10, 10, 400, 340) });
                Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(240, 360) };
                ok.Click += (s, e) => strImgBase64 = Convert.ToBase64String(image);
                Controls.Add(ok);
                AcceptButton = ok;
                cancel.Location = new Point(330, 360);
            }
            Controls.Add(cancel);
            CancelButton = cancel;
        }
    }
}
