/*
 * Plain stand-in for the scan dialog: the scanner is a device that is not here, so the dialog only says so
 * and closes with Cancel, leaving strImgBase64 empty.
 */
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
            Text = "扫描";
            ClientSize = new System.Drawing.Size(260, 90);
            StartPosition = FormStartPosition.CenterParent;
            Label label = new Label { Text = "未找到扫描仪", AutoSize = true, Location = new System.Drawing.Point(20, 20) };
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(160, 50) };
            Controls.Add(label);
            Controls.Add(cancel);
            CancelButton = cancel;
        }
    }
}
