/*
 * Lets the user pick a PFX file and password, parses it through the card API, shows the
 * certificate's serial number, validity, issuer, subject and type, then either copies it into a
 * Cert folder under the executable's directory or imports it onto the one inserted USB key.
 * LoadCertInfo, run by the parse button, is the only code that assigns curX509Cert and
 * m_pfxFileName. The detail, file-import and UKey handlers all depend on a parse having succeeded
 * first. A parse that fails in the card API or in the certificate constructor clears both fields,
 * so those buttons then do nothing or warn.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using Zalriza.Common;

namespace Zalriza.SESeal
{
    public partial class frmCertInfo : CCWin.CCSkinMain
    {
        /// <summary>
        /// Null until a parse succeeds; while null, the detail and file-import buttons do nothing
        /// and UKey import shows a warning.
        /// </summary>
        X509Certificate2 curX509Cert;//当前证书
        /// <summary>
        /// Path of the PFX that produced curX509Cert, captured at parse time, so imports copy that
        /// file even if the path text box is edited afterwards.
        /// </summary>
        private string m_pfxFileName = "";

        public frmCertInfo()
        {
            InitializeComponent();
        }

        //加载证书信息
        private void LoadCertInfo()
        {
            // These early returns leave any earlier parsed certificate and path in place.
            if (this.txt_pfxFileName.Text == "" || !File.Exists(this.txt_pfxFileName.Text))
            {
                MessageBox.Show("请选择证书文件!");
                return;
            }

            if (this.txt_pfxPasswd.Text == "")
            {
                MessageBox.Show("请输入证书密码!");
                return;
            }
            if (this.txt_pfxFileName.Text != "" && File.Exists(this.txt_pfxFileName.Text) && this.txt_pfxPasswd.Text != "")
            {
                // Reset before the native call so that a failure in the card API leaves no stale
                // certificate from a previous parse.
                curX509Cert = null;
                m_pfxFileName = "";
                // Output buffers for the card API; lpCertInfoLeg passes pbyCertInfo's capacity,
                // 8192, by reference.
                byte[] byRdID = new byte[2048];
                byte[] bySmName = new byte[2048];
                byte[] pbyCertInfo = new byte[8192];
                long lpCertInfoLeg = 8192;
                long lpCertAlgorith = 0;

                // A return of 0 is treated as success; pbyCertInfo then holds the certificate
                // bytes and lpCertAlgorith the algorithm code.
                if (Zalriza.License.CardApi.AnalyzePFXFile(this.txt_pfxFileName.Text, this.txt_pfxPasswd.Text, byRdID, bySmName, pbyCertInfo, ref lpCertInfoLeg, ref lpCertAlgorith) == 0)
                {
                    try
                    {
                        curX509Cert = new X509Certificate2(pbyCertInfo);

                        this.lbl_certsn.Text = curX509Cert.SerialNumber;
                        // ToShortDateString follows the current culture, and the two dates are
                        // joined with "至".
                        this.lbl_certvaild.Text = curX509Cert.NotBefore.ToShortDateString() + "至" + curX509Cert.NotAfter.ToShortDateString();
                        this.lbl_issue.Text = curX509Cert.IssuerName.Name;
                        this.lbl_cert_subject.Text = curX509Cert.Subject;
                        // Only the exact code 131328 is labelled SM2; any other value, including 0
                        // if the call left it unchanged, is shown as RSA.
                        if (lpCertAlgorith == 131328)
                        {
                            this.lbl_certType.Text = "国密SM2证书";
                        }
                        else
                        {
                            this.lbl_certType.Text = "RSA证书";
                        }
                        // Recorded only after every label is filled, so the path is kept only when
                        // parsing fully succeeded.
                        m_pfxFileName = this.txt_pfxFileName.Text;
                    }
                    catch (Exception ex)
                    {
                        // The X509Certificate2 constructor throws on bytes it cannot decode; both
                        // fields are reset so later buttons treat it as unparsed.
                        curX509Cert = null;
                        m_pfxFileName = "";
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    MessageBox.Show("证书解析失败，请检查证书文件和密码!");
                }
            }
        }
        /// <summary>
        /// Blanks the placeholder captions that the designer puts into the value labels.
        /// </summary>
        private void frmCertInfo_Load(object sender, EventArgs e)
        {
            this.lbl_certsn.Text = "";
            this.lbl_certType.Text = "";
            this.lbl_certvaild.Text = "";
            this.lbl_cert_subject.Text = "";
            this.lbl_issue.Text = "";
        }

        private void skinButton_detail_Click(object sender, EventArgs e)
        {
            if (curX509Cert != null)
            {
                Zalriza.Utility.CertificateUtility.ShowCertificateDialog(curX509Cert);  
            }
        }

        private void skinButton_loadCert_Click(object sender, EventArgs e)
        {
            // No filter is set, so any file can be chosen; the path only fills the text box and is
            // not parsed until the parse button is pressed.
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.txt_pfxFileName.Text = dlg.FileName;
            }
        }

        private void skinButton_close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void skinButton_import_Click(object sender, EventArgs e)
        {
            if (curX509Cert != null)
            {
                string certDir = Application.StartupPath + "\\Cert\\";
                if (!Directory.Exists(certDir))
                {
                    Directory.CreateDirectory(certDir);
                }

                // Both target names are serial number, underscore, then whatever ReadDN returns
                // for "CN="; for serial 01AB and value Test this gives 01AB_Test.pfx and
                // 01AB_Test.pem.
                string signerName = CertOper.ReadDN(curX509Cert.Subject, "CN=");
                string targetPath = certDir + curX509Cert.SerialNumber + "_" + signerName + ".pfx";
                string pemPath = certDir + curX509Cert.SerialNumber + "_" + signerName + ".pem";
                //如果缓存中证书存在，则询问是否覆盖
                //否则，直接复制文件
                if (File.Exists(targetPath))
                {
                    // Only Yes overwrites; No and Cancel both leave the existing files untouched.
                    if (MessageBox.Show("证书已经存在，是否覆盖", "提示", MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
                    {
                        // When the source already is the target file, compared case-insensitively
                        // on full paths, the copy is skipped, because deleting the target first
                        // would also delete the source.
                        if (!string.Equals(Path.GetFullPath(m_pfxFileName), Path.GetFullPath(targetPath), StringComparison.OrdinalIgnoreCase))
                        {
                            File.Delete(targetPath);
                            File.Copy(m_pfxFileName, targetPath);
                        }

                        // FileMode.CreateNew throws if the file exists, so any old .pem is removed
                        // first; the file receives the certificate's RawData bytes.
                        if (File.Exists(pemPath))
                        {
                            File.Delete(pemPath);
                        }
                        using (FileStream fs = new FileStream(pemPath, FileMode.CreateNew))
                        {
                            fs.Write(curX509Cert.RawData, 0, curX509Cert.RawData.Length);
                        }
                    }
                }
                else
                {
                    File.Copy(m_pfxFileName, targetPath);

                    if (File.Exists(pemPath))
                    {
                        File.Delete(pemPath);
                    }
                    using (FileStream fs = new FileStream(pemPath, FileMode.CreateNew))
                    {
                        fs.Write(curX509Cert.RawData, 0, curX509Cert.RawData.Length);
                    }
                }
            }
        }

        private void skinButton_Analyze_Click(object sender, EventArgs e)
        {
            LoadCertInfo();
        }

        private void skinButton_importUKey_Click(object sender, EventArgs e)
        {
            int iret = 0;

            if (curX509Cert == null)
            {
                MessageBox.Show("请选择证书，并解析证书!");
                return;
            }

            byte[] pBuffer = new byte[1024];
            // The return value is treated as a device count: zero or negative means none inserted
            // and above one is rejected, so only a single device is ever handled.
            iret = Zalriza.License.CardApi.GetDevs(pBuffer);
            if (iret <= 0)
            {
                MessageBox.Show("USBKey没有插入");
                return;
            }

            if (iret > 1)
            {
                MessageBox.Show("一次只能插入一个USBKey设备");
                return;
            }

            System.Text.StringBuilder cspName = new System.Text.StringBuilder(256);
            // The buffer is decoded as UTF-8 and trailing NUL characters are trimmed to form the
            // name passed to ListHWNamesByCsp and to the Ukey constructor.
            cspName.Append(System.Text.Encoding.UTF8.GetString(pBuffer).Trim((Char)0));
            byte[] devNames = new byte[1024];
            iret = Zalriza.License.CardApi.ListHWNamesByCsp(devNames, cspName);

            try
            {
                using (Zalriza.License.Ukey p_Ukey = new Zalriza.License.Ukey(System.Text.Encoding.UTF8.GetString(devNames),
                    System.Text.Encoding.UTF8.GetString(pBuffer).Trim((Char)0)))
                {
                    // Imports the file recorded at parse time, using the password currently in the
                    // text box and a newly generated GUID string; a false return shows no message.
                    if (p_Ukey.ImportPfxCert(m_pfxFileName, this.txt_pfxPasswd.Text, Guid.NewGuid().ToString(), true))
                    {
                        MessageBox.Show("导入成功!");
                    }
                }
            }
            catch (Zalriza.License.Ukey.ReadError readEx)
            {
                MessageBox.Show(readEx.Message);
            }
        }
    }
}
