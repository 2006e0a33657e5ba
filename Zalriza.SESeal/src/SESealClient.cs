/*
 * Runs the main client window: it reads every USB key's containers and seal through SESealOper's
 * JSON results and fills the home combo box, the certificate list and the seal list from them.
 * GetCertList rebuilds all of that from scratch at load and on every device-change message, and it
 * keeps the parsed keys in g_uKeyInfos. Picking an owner in the combo box then looks that key up
 * again to fill the home labels and seal image. The item it matched is kept in g_curSelComboxItem
 * for the seal-reading button. Closing the window only hides it to the tray; the process ends only
 * through the two confirmed exit actions.
 */
using CAPICOM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Zalriza.License;
using Zalriza.SESeal.asn1;

namespace Zalriza.SESeal
{
    public partial class SESealClient : Form
    {
        /// <summary>
        /// Cursor offset inside the form, recorded on mouse-down and used by the drag handler to
        /// move the borderless window.
        /// </summary>
        System.Drawing.Point mPoint;//定义一点  
        X509Certificate2 curX509Cert;

        /// <summary>
        /// One entry per certificate container read, not per key, so a key with two containers
        /// appears twice here.
        /// </summary>
        List<UKeyInfo> g_uKeyInfos = new List<UKeyInfo>();
        /// <summary>
        /// Starts as an empty item rather than null, so the null checks below never skip on first
        /// use; it is replaced when a combo selection matches a certificate.
        /// </summary>
        ComboxItem g_curSelComboxItem = new ComboxItem();

        public SESealClient()
        {
            InitializeComponent();
        }

        protected override void WndProc(ref Message m)
        {
            // Any exception from the refresh is shown to the user and swallowed, so base.WndProc
            // still receives the message.
            try
            {
                // 设备改变消息
                if (m.Msg == WM_DEVICECHANGE)
                {
                    GetCertList();
                }
                // The WParam switch runs for every message the form receives, independently of the
                // WM_DEVICECHANGE check above.
                int devType = m.WParam.ToInt32();
                switch (devType)
                {
                    // On arrival, the list is rebuilt once if at least one removable drive exists;
                    // the break stops after the first such drive.
                    case DBT_DEVICEARRIVAL:
                        DriveInfo[] s = DriveInfo.GetDrives();
                        foreach (DriveInfo drive in s)
                        {
                            if (drive.DriveType == DriveType.Removable)
                            {
                                GetCertList();
                                break;
                            }
                        }
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        GetCertList();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            base.WndProc(ref m);
        }

        private void btn_read_Click(object sender, EventArgs e)
        {
        }

        private void btn_certInfo_Click(object sender, EventArgs e)
        {
            // Shows a prompt instead of the certificate dialog while no certificate has been
            // stored in curX509Cert.
            if (curX509Cert == null)
            {
                MessageBox.Show("请点击读取");
                return;
            }
            X509Certificate2UI.DisplayCertificate(curX509Cert);
        }

        private void btn_make_Click(object sender, EventArgs e)
        {
        }

        private void btn_make_certInfo_Click(object sender, EventArgs e)
        {
        }

        private void txt_make_orgCodeCert_Click(object sender, EventArgs e)
        {
        }

        private void pic_make_sealImg_Click(object sender, EventArgs e)
        {
        }

        private void btn_login_Click(object sender, EventArgs e)
        {

            #region json方式
            // Fills a fixed sample sign-log record, serialises it to JSON and posts it to a local
            // endpoint; the response from GetHtml is not read.
            FileSignLog fileSignLog = new FileSignLog();
            fileSignLog.IsActive = 0;
            fileSignLog.Memo = "备注";
            fileSignLog.FileName = "合同草案.docx";
            fileSignLog.FileMd5 = "afsdfsa";
            fileSignLog.FileSha1 = "a";
            fileSignLog.ClientIP = "203.0.113.1";
            fileSignLog.SignType = 1;
            fileSignLog.OperResult = 1;
            fileSignLog.OperStaffId = 15;
            fileSignLog.SealCode = "bfeaa132-ae2b-4573";
            string jsonstr = JsonConvert.SerializeObject(fileSignLog);
            Zalriza.Common.HttpHelper http = new Zalriza.Common.HttpHelper();
            //创建Httphelper参数对象
            Zalriza.Common.HttpItem item = new Zalriza.Common.HttpItem()
            {
                URL = "http://localhost:4337/api/SESeal/FileSign",//URL     必需项                
                Encoding = null,//编码格式（utf-8,gb2312,gbk）     可选项 默认类会自动识别
                Method = "post",//URL     可选项 默认为Get
                ContentType = "application/x-www-form-urlencoded",//返回类型    可选项有默认值
                Postdata = jsonstr,//Post数据     可选项GET时不需要写             
            };
            //请求的返回值对象
            http.GetHtml(item);
            #endregion
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                using (System.IO.FileStream fs = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the whole file, so the single Read takes all of it.
                    byte[] fileData = new byte[fs.Length];
                    int fileLen = fs.Read(fileData, 0, fileData.Length);
                    // Copies just the bytes actually read, so the Base64 text passed to
                    // SESeal_DecodeSESeal has no trailing zeros from the fixed buffer.
                    byte[] xmlData = new byte[fileLen];
                    Array.Copy(fileData, xmlData, fileLen);
                    SESealOper.SESeal_DecodeSESeal(Convert.ToBase64String(xmlData));
                }
            }
        }

        private void btn_sign_Click(object sender, EventArgs e)
        {

            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (System.IO.FileStream fs = new FileStream(dlg.FileName, FileMode.Open))
                {
                    // Buffers the whole chosen file, which is the data that gets hashed and signed
                    // below.
                    byte[] data = new byte[fs.Length];
                    fs.Read(data, 0, (int)fs.Length);

                    //电子印章制作
                    StringBuilder sb = new StringBuilder(128);
                    // ListHW fills sb with the device list, and that text is what
                    // ConnectDevAndBeginTransaction connects to, returning the container handle
                    // used by every later call.
                    CardApi.ListHW(sb);
                    IntPtr container = IntPtr.Zero;
                    CardApi.ConnectDevAndBeginTransaction(sb, ref container);
                    try
                    {
                    // The 10240-byte buffer is a capacity, and pucCertLen tells ReadCertFromUKey
                    // how much room it has.
                    byte[] byteCert = new byte[10240];//如果是sm2证书 证书长度约1024
                    uint pucCertLen = 10240;
                    StringBuilder containerName = new StringBuilder(1024);
                    CardApi.ReadCertFromUKey(container, containerName, byteCert, ref pucCertLen);
                    uint retry_num = 0;
                    using (InputPinCodeForm pinForm = new InputPinCodeForm())
                    {
                        if (pinForm.ShowDialog() != DialogResult.OK) return;
                        CardApi.VerifyUserPincode(container, pinForm.LastUserPinCode, ref retry_num);
                    }
                    // In/out count: it goes in as the 200-byte capacity of szSignValue and comes
                    // back as the signature length written.
                    UInt32 unSelSealCount = 200;
                    byte[] szSignValue = new byte[200];
                    X509Certificate2 cert = new X509Certificate2(byteCert);
                    // FileMode.CreateNew throws IOException when the file already exists, so a
                    // repeat run stops here before anything is signed.
                    using (FileStream fs1 = new FileStream(@"D:\a112.cer", FileMode.CreateNew))
                    {
                        fs1.Write(cert.RawData, 0, cert.RawData.Length);
                    }
                    byte[] byteHashValue = new byte[100];//把Hash值计算出来后会填入此空间
                    // The certificate's raw bytes are passed along with the data, and the result
                    // lands in the 100-byte byteHashValue buffer, whose 32-byte digest is then signed.
                    CardApi.ComputeSM3(cert.RawData, cert.RawData.Length, data, data.Length, byteHashValue);
                    using (FileStream fs1 = new FileStream(@"D:\a112.hash", FileMode.CreateNew))
                    {
                        fs1.Write(byteHashValue, 0, byteHashValue.Length);
                    }
                    // A certificate whose signature algorithm OID equals this value takes the SM2
                    // signing call; every other OID takes the RSA call.
                    if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).SigAlgOid == "1.2.156.10197.1.501")
                    {
                        CardApi.ComputeSM2Signature(container, containerName, byteHashValue, szSignValue, ref unSelSealCount);
                    }
                    else
                    {
                        CardApi.ComputeRSASignature(container, containerName, byteHashValue, 32, szSignValue, ref unSelSealCount);
                    }
                    // Trims the signature to the length the card reported; for example, 200
                    // capacity and 71 returned gives a 71-byte array.
                    byte[] szSignValue1 = new byte[unSelSealCount];
                    for (int i = 0; i < unSelSealCount; i++)
                    {
                        szSignValue1[i] = szSignValue[i];
                    }
                    using (FileStream fs1 = new FileStream(@"D:\a112.sign", FileMode.CreateNew))
                    {
                        fs1.Write(szSignValue1, 0, szSignValue1.Length);
                    }
                    // Verification is run on the trimmed signature against the original data and
                    // certificate, then the device is released.
                    CardApi.VerifySM2Signature(szSignValue1, data, data.Length, cert.RawData, cert.RawData.Length);
                    }
                    finally
                    {
                    CardApi.DisconnectDevAndRelease(container);
                    }
             
                }
            }
        }

        private void btn_verify_Click(object sender, EventArgs e)
        {
            // Uses fixed file paths: the data comes from a.txt and the hash to sign from a.hash on
            // drive D.
            using (System.IO.FileStream fs = new FileStream("d:\\a.txt", FileMode.Open))
            {
                byte[] data = new byte[fs.Length];
                fs.Read(data, 0, (int)fs.Length);
                StringBuilder sb = new StringBuilder(128);
                int cul = CardApi.ListHW(sb);
                IntPtr container = IntPtr.Zero;
                int a = CardApi.ConnectDevAndBeginTransaction(sb, ref container);
                try
                {
                byte[] byteCert = new byte[10240];//如果是sm2证书 证书长度约1024
                uint pucCertLen = 10240;
                StringBuilder containerName = new StringBuilder(1024);
                int re = CardApi.ReadCertFromUKey(container, containerName, byteCert, ref pucCertLen);
                uint retry_num = 0;
                int e1;
                using (InputPinCodeForm pinForm = new InputPinCodeForm())
                {
                    if (pinForm.ShowDialog() != DialogResult.OK) return;
                    e1 = CardApi.VerifyUserPincode(container, pinForm.LastUserPinCode, ref retry_num);
                }
                UInt32 unSelSealCount = 200;
                byte[] szSignValue = new byte[200];
                X509Certificate2 cert = new X509Certificate2(byteCert);
                byte[] byteHashValue = new byte[100];
                // Reads the whole hash file into the 100-byte buffer, so a hash file longer than
                // 100 bytes makes Read throw.
                using (FileStream fs1 = new FileStream(@"D:\a.hash", FileMode.Open))
                {
                    fs1.Read(byteHashValue, 0, (int)fs1.Length);
                }

                int d = CardApi.ComputeSM2Signature(container, containerName, byteHashValue, szSignValue, ref unSelSealCount);

                byte[] szSignValue1 = new byte[unSelSealCount];
                for (int i = 0; i < unSelSealCount; i++)
                {
                    szSignValue1[i] = szSignValue[i];
                }
                using (FileStream fs1 = new FileStream(@"D:\anew.sign", FileMode.CreateNew))
                {
                    // Writes only the first unSelSealCount bytes of the raw buffer, which equals
                    // the trimmed szSignValue1 used for verification.
                    fs1.Write(szSignValue, 0, (int)unSelSealCount);
                }
                CardApi.VerifySM2Signature(szSignValue1, data, data.Length, cert.RawData, cert.RawData.Length);
                }
                finally
                {
                CardApi.DisconnectDevAndRelease(container);
                }
            }
        }

        private void GetCertList()
        {
            // g_uKeyInfos is emptied before the combo items, so a selection-change event raised
            // while clearing loops over nothing.
            g_uKeyInfos.Clear();
            cb_home_certowner.Items.Clear();
            lv_cert.Items.Clear();
            lv_seseal.Items.Clear();
            // Blanks the home labels and seal image so nothing from a removed key stays visible.
            ClearContent();

            string uKeyInfoInfo = SESealOper.UsbKeyIsEnable();
            JObject jsonObject = (JObject)JsonConvert.DeserializeObject(uKeyInfoInfo);
            // Here success is a Code above zero; a missing Code field makes the lookup or
            // int.Parse throw, which reaches WndProc's handler when called from there.
            if (jsonObject != null && int.Parse(jsonObject["Code"].ToString()) > 0)
            {
                //获取到所有的UKey的信息
                List<UKeyInfo> uKeyInfos = JsonConvert.DeserializeObject<List<UKeyInfo>>(JsonConvert.SerializeObject(jsonObject["Data"]));

                if (uKeyInfos.Count >= 1)
                {
                    CAPICOM.CertificatesClass certCollt = new CertificatesClass();
                    //包括USBKey里面存储的所有证书和电子印章
                    foreach (UKeyInfo uKeyInfo in uKeyInfos)
                    {
                        //读取每个UKEY里面的每个公私钥对中的证书
                        foreach (ContainerInfo containerInfo in uKeyInfo.ContainerInfos)
                        {
                            // Each container is parsed inside its own try, so one bad Base64 value
                            // or certificate is logged and the rest are still listed.
                            try
                            {
                                var certdata = Convert.FromBase64String(containerInfo.CertDataBase64);
                                X509Certificate2 cert = new X509Certificate2(certdata);


                                ComboxItem comboxItem = new ComboxItem();
                                comboxItem.Txt = cert.SubjectName.Name;
                                // Serial and key serial joined with pipes, e.g. serial 1A2B on key
                                // K01 gives 1A2B|K01|. The delimiters let the selection handler
                                // match Contains("1A2B|") for the certificate and
                                // Contains("|K01|") for the key.
                                comboxItem.value = cert.SerialNumber + "|" + uKeyInfo.UKeySN + "|";
                                comboxItem.CertSN = cert.SerialNumber;
                                comboxItem.ContainerName = containerInfo.ContainerName;
                                comboxItem.UkeySN = uKeyInfo.UKeySN;
                                comboxItem.CspName = uKeyInfo.UKeyCSP;
                                comboxItem.DevName = uKeyInfo.UKeyDevName;
                                // The same subject and value already in the combo box is not added
                                // twice, but the ListView and g_uKeyInfos still get an entry for
                                // it.
                                bool hasExist = false;
                                foreach (ComboxItem item in cb_home_certowner.Items)
                                {
                                    if (item.Txt == comboxItem.Txt && item.value == comboxItem.value)
                                    {
                                        hasExist = true;
                                    }
                                }
                                if (!hasExist)
                                {
                                    cb_home_certowner.Items.Add(comboxItem);
                                }

                                g_uKeyInfos.Add(uKeyInfo);

                                ListViewItem item1 = new ListViewItem(cert.SubjectName.Name);
                                // The certificate object is kept on the row so a double-click can
                                // show it without parsing it again.
                                item1.Tag = cert;
                                item1.SubItems.Add(cert.IssuerName.Name);
                                item1.SubItems.Add(Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).SigAlgOid);
                                item1.SubItems.Add(cert.NotBefore.ToShortDateString());
                                item1.SubItems.Add(cert.NotAfter.ToShortDateString());
                                // TimeSpan.Days drops the partial day, and an expired certificate
                                // gives a negative count.
                                TimeSpan ts = cert.NotAfter - DateTime.Now;
                                item1.SubItems.Add(ts.Days.ToString());
                                lv_cert.Items.Add(item1);
                            }
                            catch (Exception ex)
                            {
                                Common.MyLog.WritLog("获取证书失败:" + ex.Message);
                            }
                        }
                        //写入电子印章
                        if (uKeyInfo.sealInfo != null)
                        {
                            // The seal row is built outside the per-container try, so an exception
                            // here propagates to the caller.
                            ListViewItem item1 = new ListViewItem(uKeyInfo.sealInfo.GetPropertyInfo().GetName());
                            ComboxItem comboxItem = new ComboxItem();
                            comboxItem.DevName = uKeyInfo.UKeyDevName;
                            comboxItem.CspName = uKeyInfo.UKeyCSP;
                            // The row's tag only carries device and CSP names; double-clicking
                            // uses them to fetch the seal XML from the key again.
                            item1.Tag = comboxItem;
                            item1.SubItems.Add(uKeyInfo.sealInfo.GetESData().PhysicalSealInfo.Enterprise);
                            if (uKeyInfo.sealInfo.GetPropertyInfo().GetCertList() != null)
                            {
                                // Only the first certificate in the seal's certificate list is
                                // shown; a null list gives an empty cell.
                                item1.SubItems.Add(uKeyInfo.sealInfo.GetPropertyInfo().GetCertList()[0].Subject);
                            }
                            else
                            {
                                item1.SubItems.Add("");
                            }
                            item1.SubItems.Add(uKeyInfo.sealInfo.GetPropertyInfo().GetValidStart().ToShortDateString());
                            item1.SubItems.Add(uKeyInfo.sealInfo.GetPropertyInfo().GetValidEnd().ToShortDateString());
                            TimeSpan ts = uKeyInfo.sealInfo.GetPropertyInfo().GetValidEnd() - DateTime.Now;
                            item1.SubItems.Add(ts.Days.ToString());
                            lv_seseal.Items.Add(item1);
                        }
                    }
                }
            }
            if (cb_home_certowner.Items.Count > 0)
            {
                // Setting the index raises SelectedValueChanged, which fills the home tab for the
                // first owner.
                cb_home_certowner.SelectedIndex = 0;
            }
        }

        private void ClearContent()
        {
            lbl_certsn.Text = "";
            lbl_certtype.Text = "";
            lbl_certukey.Text = "";
            lbl_certvaild.Text = "";
            lbl_issue.Text = "";
            lbl_seseal_company.Text = "";
            lbl_seseal_name.Text = "";
            lbl_seseal_sn.Text = "";
            pic_sesealimg.Image = null;
        }

        private void cb_home_certowner_SelectedValueChanged(object sender, EventArgs e)
        {
            // Every selection starts from blank labels, so an owner whose key has no seal shows an
            // empty seal area.
            ClearContent();
            g_curSelComboxItem = null;
            foreach (UKeyInfo uKeyInfo in g_uKeyInfos)
            {
                foreach (ContainerInfo containerInfo in uKeyInfo.ContainerInfos)
                {
                    try
                    {
                        // Certificates are decoded again from each container's Base64, because
                        // only the strings were kept in g_uKeyInfos.
                        var certdata = Convert.FromBase64String(containerInfo.CertDataBase64);
                        X509Certificate2 cert = new X509Certificate2(certdata);


                        ComboxItem item = cb_home_certowner.SelectedItem as ComboxItem;
                        // A certificate matches when its serial followed by a pipe appears in the
                        // item value and its subject equals the shown text.
                        if (item.value.Contains(cert.SerialNumber + "|") && item.Txt == cert.SubjectName.Name)
                        {
                            g_curSelComboxItem = item;
                            lbl_certsn.Text = cert.SerialNumber;
                            lbl_issue.Text = cert.IssuerName.Name;
                            lbl_certvaild.Text = cert.NotBefore.ToShortDateString() + "至" + cert.NotAfter.ToShortDateString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.MyLog.WritLog("获取证书失败:" + ex.Message);
                    }
                }
                // Seal details come from the key whose serial sits between pipes in the matched
                // value, e.g. |K01|.
                if (g_curSelComboxItem != null && g_curSelComboxItem.value.Contains("|" + uKeyInfo.UKeySN + "|"))
                {
                    if (uKeyInfo.sealInfo != null)
                    {
                        lbl_seseal_sn.Text = uKeyInfo.sealInfo.GetESID();
                        lbl_seseal_name.Text = uKeyInfo.sealInfo.GetPropertyInfo().GetName();
                        lbl_seseal_company.Text = uKeyInfo.sealInfo.GetESData().PhysicalSealInfo.Enterprise;
                        pic_sesealimg.Image = uKeyInfo.sealInfo.GetPictureInfo().GetWinImage();
                    }
                }
            }
        }

        private void SESealClient_Load(object sender, EventArgs e)
        {
            // Removing the parent takes the settings page out of the tab control.
            this.tabPage_setting.Parent = null;
            tsslbl_curdate.Text = "当前日期:" + DateTime.Now.ToShortDateString();
            ClearContent();
            GetCertList();
            // mm is a default Message, so Msg and WParam are zero, neither refresh branch runs,
            // and the call only passes it to base.WndProc.
            WndProc(ref mm);
        }

        private void btn_readSESeal_Click(object sender, EventArgs e)
        {
            if (g_curSelComboxItem != null)
            {
                if (string.IsNullOrEmpty(g_curSelComboxItem.DevName) || string.IsNullOrEmpty(g_curSelComboxItem.CspName))
                {
                    return;
                }
                // Fetches the seal XML afresh from the device of the current selection rather than
                // using the copy parsed during listing.
                JObject jsonObject = (JObject)JsonConvert.DeserializeObject(SESealOper.SESeal_GetUsbKeySESealXML(g_curSelComboxItem.DevName, g_curSelComboxItem.CspName));
                // Here success is a Code equal to "0", unlike the above-zero test in GetCertList.
                if (jsonObject != null && jsonObject["Code"].ToString() == "0")
                {
                    SESSeal s = new SESSeal();
                    // A one-element char array holds '\0', so Trim strips NUL characters from both
                    // ends of the XML.
                    char[] flag = new char[1];
                    string xmlSESeal = jsonObject["Data"].ToString().Trim(flag);
                    // The image is replaced only when LoadByXML returns 0; any other return leaves
                    // the picture box unchanged without a message.
                    if (s.LoadByXML(xmlSESeal, null) == 0)
                    {
                        this.pic_sesealimg.Image = s.GetSealInfo().GetPictureInfo().GetWinImage();
                    }
                }
                else
                {
                    if (jsonObject != null)
                    {
                        MessageBox.Show(jsonObject["Reason"].ToString());
                    }
                    else
                    {
                        MessageBox.Show("获取电子印章失败");
                    }
                }
            }

        }

        private void lv_cert_DoubleClick(object sender, EventArgs e)
        {
            // MultiSelect is off, so a double-click only acts when exactly one row is selected.
            if (lv_cert.SelectedItems.Count == 1)
            {
                X509Certificate2 certSelected = lv_cert.SelectedItems[0].Tag as X509Certificate2;
                Zalriza.Utility.CertificateUtility.ShowCertificateDialog(certSelected);
            }
        }

        private void lv_seseal_DoubleClick(object sender, EventArgs e)
        {
            if (lv_seseal.SelectedItems.Count == 1)
            {
                // A tag that is not a ComboxItem or lacks either name returns silently.
                ComboxItem comboxItem = lv_seseal.SelectedItems[0].Tag as ComboxItem;
                if (comboxItem == null || comboxItem.CspName == "" || comboxItem.DevName == "")
                {
                    return;
                }
                JObject jsonObject = (JObject)JsonConvert.DeserializeObject(SESealOper.SESeal_GetUsbKeySESealXML(comboxItem.DevName, comboxItem.CspName));
                if (jsonObject != null && jsonObject["Code"].ToString() == "0")
                {
                    char[] flag = new char[1];
                    string xmlSESeal = jsonObject["Data"].ToString().Trim(flag);
                    SESealInfoForm sESealInfoForm = new SESealInfoForm();
                    // The XML must be set before ShowDialog, since the dialog is modal and
                    // receives nothing after it opens.
                    sESealInfoForm.xmlSESeal = xmlSESeal;
                    sESealInfoForm.ShowDialog();
                }
                else
                {
                    if (jsonObject != null)
                    {
                        MessageBox.Show(jsonObject["Reason"].ToString());
                    }
                    else
                    {
                        MessageBox.Show("获取电子印章失败");
                    }
                }
            }
        }

        private void btn_makeseseal_Click(object sender, EventArgs e)
        {
            // Opens the same dialog with no XML assigned.
            SESealInfoForm sESealInfoForm = new SESealInfoForm();
            sESealInfoForm.ShowDialog();
        }

        private void linkLabel_home_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.sealvendor.example");
        }

        private void SESealClient_FormClosing(object sender, FormClosingEventArgs e)
        {

            // A user close is cancelled and the window is minimised and hidden, leaving only the
            // tray icon; closes for other reasons go ahead.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.WindowState = FormWindowState.Minimized;
                this.Hide();
            }
            else
            {
                e.Cancel = false;
            }

        }
        private void 退出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("您确定要退出？", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                // Environment.Exit ends the process directly, without going through the
                // hide-to-tray handling in FormClosing.
                Environment.Exit(0);
            }
        }

        private void 显示ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Show must come before restoring the state, because the window was hidden as well as
            // minimised.
            this.Show();
            this.WindowState = FormWindowState.Normal;
            this.Focus();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Show();
            this.WindowState = FormWindowState.Normal;
            this.Focus();
        }

        private void btn_importcert_Click(object sender, EventArgs e)
        {
            int hr = 0;

            #region 枚举所有的厂商CSP，但一次只能插入一个厂商的USBKEY
            byte[] sbCSP= new byte[1024];

            // GetDevs returns the number of vendor CSPs found and writes their names into sbCSP.
            hr = CardApi.GetDevs(sbCSP);
            // Zero or less means no key is present; more than one is refused because the import
            // targets a single CSP.
            if (hr <= 0)
            {
                MessageBox.Show("USBKey没有插入");
                return;
            }
            if (hr > 1)
            {
                MessageBox.Show("一次只能插入一个USBKey设备");
                return;
            }
            #endregion

            #region 获取厂商CSP的具体CSP名字
            StringBuilder sbCSPname = new StringBuilder(256);
            // The byte buffer is decoded as UTF-8 and its trailing NULs from the 1024-byte buffer
            // are trimmed away.
            sbCSPname.Append(Encoding.UTF8.GetString(sbCSP).Trim(new char[1]));
            byte[] sbDev = new byte[1024];
            hr = CardApi.ListHWNamesByCsp(sbDev, sbCSPname);
            #endregion

            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    using (Ukey ukey = new Ukey(Encoding.UTF8.GetString(sbDev), Encoding.UTF8.GetString(sbCSP).Trim(new char[1])))
                    {
                        // Each import gets a new GUID container name, and the PFX is opened with
                        // the password the user enters.
                        string cname = Guid.NewGuid().ToString();
                        using (InputPinCodeForm pwdForm = new InputPinCodeForm { m_passType = "证书密码" })
                        {
                            if (pwdForm.ShowDialog() != DialogResult.OK) return;
                            ukey.ImportPfxCert(dlg.FileName, pwdForm.LastUserPinCode, cname, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("您确定要退出？", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                Environment.Exit(0);
            }
        }

        private void btnMinimize_Click(object sender, EventArgs e)
        {
            // Close is routed through FormClosing as a user close, so this button hides the window
            // to the tray.
            this.Close();
        }

        private void btnSet_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The function menu opens at the click point, given in btnSet's own coordinates.
                menu_function.Show(this.btnSet, new Point(e.X, e.Y));  //调用显示方法
            }
        }

        private void btnSet_MouseHover(object sender, EventArgs e)
        {
            this.btnSet.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button3_hover;
        }

        private void btnSet_MouseLeave(object sender, EventArgs e)
        {
            this.btnSet.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button3;
        }

        private void btnSet_MouseMove(object sender, MouseEventArgs e)
        {
            this.btnSet.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button3_hover;
        }

        private void SESealClient_MouseDown(object sender, MouseEventArgs e)
        {
            // e.X and e.Y are client coordinates, i.e. where in the form the user grabbed it.
            this.mPoint.X = e.X;//把位置赋给mPoint  定义mpoint是记录鼠标按下的位置  
            this.mPoint.Y = e.Y;
        }

        private void SESealClient_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point mp = Control.MousePosition; //声明Point结构的实例mp  
                // Subtracting the grab offset from the screen cursor keeps that point under the
                // cursor. For example, grabbing at (100,10) with the cursor at (600,300) puts the
                // form at (500,290).
                mp.Offset(-this.mPoint.X, -this.mPoint.Y);//实例mp调用了Offset方法  就是将窗体开始运动的起始点加上你所拖动的点  
                this.Location = mp;
            }
        }

        private void btnSet_Click(object sender, EventArgs e)
        {

        }

        private void btnMinimize_MouseHover(object sender, EventArgs e)
        {
            this.btnMinimize.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button_hover;
        }

        private void btnMinimize_MouseEnter(object sender, EventArgs e)
        {
            this.btnMinimize.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button_hover;
        }

        private void btnMinimize_MouseLeave(object sender, EventArgs e)
        {
            this.btnMinimize.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button;
        }

        private void btnSet_MouseEnter(object sender, EventArgs e)
        {
            this.btnSet.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button3;
        }

        private void btnClose_MouseEnter(object sender, EventArgs e)
        {
            this.btnClose.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button2_hover;
        }

        private void btnClose_MouseHover(object sender, EventArgs e)
        {
            this.btnClose.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button2_hover;
        }

        private void btnClose_MouseLeave(object sender, EventArgs e)
        {
            this.btnClose.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button2;
        }

        private void btnClose_MouseMove(object sender, MouseEventArgs e)
        {
            this.btnClose.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button2_hover;
        }

        private void btnMinimize_MouseMove(object sender, MouseEventArgs e)
        {
            this.btnMinimize.BackgroundImage = global::Zalriza.SESeal.Properties.Resources.button_hover;
        }                private const int WM_DEVICECHANGE = 0x0219;  //设备改变

        /// <summary>
        /// Values matched against WParam in WndProc to detect a device being added or removed.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;  //检测到新的设备
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004; //设备被移除
        /// <summary>
        /// Left at its default value and passed to WndProc from the Load handler.
        /// </summary>
        public Message mm;

        private void 数字信封工具ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmDigitalEnvelope form = new frmDigitalEnvelope();
            form.ShowDialog();
        }

        private void 关于ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Switches to the about tab instead of opening a separate window.
            tabControl1.SelectTab(tabPage_about);
        }

        private void 本机环境检测ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmDetection form = new frmDetection();
            form.ShowDialog();
        }

        /// <summary>
        /// Combo box entry that also carries what is needed to find its key and certificate later;
        /// the value field holds the pipe-joined serials built in GetCertList.
        /// </summary>
        private class ComboxItem
        {
            public string Txt { get; set; }
            public string value { get; set; }
            public string DevName { get; set; }
            public string CspName { get; set; }
            public string ContainerName { get; set; }
            public string UkeySN { get; set; }
            public string CertSN { get; set; }
            /// <summary>
            /// The ComboBox shows each item by its ToString, so the list displays the certificate
            /// subject.
            /// </summary>
            public override string ToString()
            {
                return Txt;
            }
        }
    }
}
