/*
 * Shows a certificate to the user. Windows' certificate view dialog (CryptUI) has no counterpart
 * here, so a small form lists the certificate's fields.
 */
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Zalriza.Utility
{
    public static class CertificateUtility
    {
        /// <summary>
        /// Blocks until the user closes the form, because ShowDialog is modal; the using block then
        /// disposes the form and the list it contains.
        /// </summary>
        public static void ShowCertificateDialog(X509Certificate2 certificate)
        {
            using (var form = new Form())
            {
                var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
                list.Columns.Add("字段", 120);
                list.Columns.Add("值", 360);
                // Each row is a label and a value; the version gets a V prefix, so version 3 shows
                // as V3, and both validity dates use a fixed 24-hour pattern.
                string[,] fields =
                {
                    { "版本", "V" + certificate.Version },
                    { "序列号", certificate.SerialNumber },
                    { "颁发者", certificate.Issuer },
                    { "有效期从", certificate.NotBefore.ToString("yyyy-MM-dd HH:mm:ss") },
                    { "到", certificate.NotAfter.ToString("yyyy-MM-dd HH:mm:ss") },
                    { "使用者", certificate.Subject },
                    { "指纹", certificate.Thumbprint }
                };
                // GetLength(0) is the row count, so adding a row to the table needs no other
                // change.
                for (int i = 0; i < fields.GetLength(0); i++)
                {
                    list.Items.Add(new ListViewItem(new[] { fields[i, 0], fields[i, 1] }));
                }
                form.Text = "证书";
                form.ClientSize = new Size(500, 260);
                form.StartPosition = FormStartPosition.CenterScreen;
                form.Controls.Add(list);
                form.ShowDialog();
            }
        }
    }
}
