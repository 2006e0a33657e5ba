/*
 * Main window of a client that lists digital certificates and electronic seals found on USB keys
 * and in a local Cert folder, shows their details and opens the key tools. A refresh starts in
 * GetUKeyCertList, and in GetLocalSoftCertList for the folder; these rebuild the shared
 * m_ukeyCert, m_ukeySESeal and m_localSoftCert lists. ShowCertAndSESeal then links each
 * certificate to the seals whose cert list contains it and repaints the lists, the combo box and
 * the counters. WndProc repeats the USB-key refresh whenever Windows reports a device change, and
 * it hides the window to the tray on minimize. Load reads JhSESealClient.ini, checks the server
 * version and points three browser panes at the configured site, with local HTML pages as the
 * fall-back when the server cannot be reached.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using CCWin;
using CCWin.SkinControl;
using Zalriza.Common;
using Zalriza.License;
using Zalriza.SESeal;
using CAPICOM;
using JhSESealClient.Properties;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using System.Xml;
using Zalriza.Utility;

using Zalriza.SESeal.asn1;

namespace JhSESealClient
{
    public partial class frmSESealClient : CCSkinMain
    {

        /// <summary>
        /// Electronic seal found on a storage medium, kept with its device and CSP names so the
        /// seal can be read again later. MakerId 0 marks a seal read from a USB key;
        /// lv_seseal_MouseDoubleClick takes another path for any other value.
        /// </summary>
        public class SESealItem
        {
            public string DevName
            {
                get;
                set;
            }
            public string CspName
            {
                get;
                set;
            }

            /// <summary>
            /// Either "UKey" or "Soft"; these exact strings are compared when the lists are drawn.
            /// </summary>
            public string CertStorge
            {
                get;
                set;
            }
            /// <summary>
            /// Parsed seal whose property info carries the certificate list that ShowCertAndSESeal
            /// uses to tie seals to certificates.
            /// </summary>
            public SESSealInfo sealInfo;
            public int MakerId
            {
                get;
                set;
            }
        }
        /// <summary>
        /// One certificate from a USB key container or a local .pem file, as shown in the
        /// certificate list and the combo box. ToString returns Txt, so the combo box displays the
        /// subject name.
        /// </summary>
        public class CertItem
        {
            /// <summary>
            /// 1 when the key holding the certificate also carries a seal-making card, otherwise 0;
            /// it only changes the seal-column text of USB-key rows.
            /// </summary>
            public int IsMaker
            {
                get;
                set;
            }
            public string Txt
            {
                get;
                set;
            }
            /// <summary>
            /// Duplicate key built as serial + "|" + key serial + "|", for example "0A1B|K123|" for
            /// a key, or "0A1B||" for a local file.
            /// </summary>
            public string value
            {
                get; set;
            }
            public string DevName
            {
                get;
                set;
            }
            public string CspName
            {
                get;
                set;
            }
            /// <summary>
            /// Key container that held the certificate; empty for local files.
            /// </summary>
            public string ContainerName
            {
                get;
                set;
            }
            public string UkeySN
            {
                get;
                set;
            }
            public string CertSN
            {
                get;
                set;
            }
            public X509Certificate2 Cert
            {
                get; set;
            }
            //授权的那些电子印章
            public List<SESealItem> authSESeal
            {
                get; set;
            }
            public string CertStorge
            {
                get;
                set;
            }
            public override string ToString()
            {
                return Txt;
            }
        }
        /// <summary>
        /// Number of USB keys reported by the last GetUKeyCertList call, counted per key even when
        /// a key yields no certificate.
        /// </summary>
        public int m_ukeyNum = 0;

        /// <summary>
        /// Per-source counters reset and recounted by ShowCertAndSESeal and summed into the
        /// home-page totals.
        /// </summary>
        public int m_ukeyCertNum = 0;
        public int m_ukeySESealNum = 0;

        /// <summary>
        /// Local counters; both are reset in ShowCertAndSESeal and added into the certificate and
        /// seal totals.
        /// </summary>
        public int m_localSoftCertNum = 0;
        public int m_localSoftSESealNum = 0;

        /// <summary>
        /// Certificates from USB keys, cleared and refilled on every GetUKeyCertList call.
        /// </summary>
        public List<CertItem> m_ukeyCert = new List<CertItem>();
        /// <summary>
        /// Certificates from the Cert folder, refilled only by GetLocalSoftCertList.
        /// </summary>
        public List<CertItem> m_localSoftCert = new List<CertItem>();

        /// <summary>
        /// Seals read from USB keys, rebuilt together with m_ukeyCert.
        /// </summary>
        public List<SESealItem> m_ukeySESeal = new List<SESealItem>();
        public List<SESealItem> m_localSoftSESeal = new List<SESealItem>();


        private System.Drawing.Point mPoint;
        private List<UKeyInfo> g_uKeyInfos = new List<UKeyInfo>();

        public frmSESealClient()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Certificate chosen in the home combo box. It starts as an empty CertItem whose
        /// authSESeal is null, so pic_sesealimg_Click does nothing before a selection.
        /// </summary>
        private CertItem g_curSelComboxItem = new CertItem();
        private X509Certificate2 curX509Cert;



        #region UKey设备监视相关
        /// <summary>
        /// Win32 values: WM_SYSCOMMAND carries an SC_* command in WParam, and WM_DEVICECHANGE
        /// carries a DBT_* event in WParam.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_CLOSE = 0xF060;
        const int SC_MINIMIZE = 0xF020;
        const int SC_MAXIMIZE = 0xF030;
        const int WM_DEVICECHANGE = 0x219;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        //DBT_DEVICEARRIVAL = 0x8000  USBKey设备设备插入
        //DBT_DEVICEREMOVECOMPLETE = 0x8004  USBKey设备拔出
        public Message mm;

        //WM_DEVICECHANGE = 0x0219
        protected override void WndProc(ref Message m)
        {
            // Any exception, including one from a refresh, is shown in a message box, so the
            // message still reaches base.WndProc below.
            try
            {
                int msgType = m.Msg;
                // For the minimize command the window is hidden at once; base.WndProc still runs
                // afterwards with the same message.
                if (msgType == WM_SYSCOMMAND)
                {
                    msgType = m.WParam.ToInt32();
                    if (msgType == SC_MINIMIZE)
                    {
                        HideMainForm();
                    }
                }
                // Any device-change notification triggers a full USB-key rescan, whatever its
                // event code.
                if (m.Msg == WM_DEVICECHANGE) //UKey设备监视消息
                {
                    GetUKeyCertList();
                }
                // WParam is tested for every message, not only WM_DEVICECHANGE. A device change
                // carrying an arrival or removal code therefore rescans again here, on top of the
                // rescan above.
                int wParam = m.WParam.ToInt32();
                switch (wParam)
                {
                    case DBT_DEVICEARRIVAL:
                        // On arrival, rescans once if any drive is removable. The inner break
                        // stops the drive loop and the outer one leaves the switch; msgType is
                        // reused as the loop index.
                        DriveInfo[] drives = DriveInfo.GetDrives();
                        for (msgType = 0; msgType < drives.Length; msgType++)
                        {
                            if (drives[msgType].DriveType == DriveType.Removable)
                            {
                                GetUKeyCertList();
                                break;
                            }
                        }
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        GetUKeyCertList();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            base.WndProc(ref m);
        }
        #endregion

        #region   主界面
        //切换皮肤
        private void SkinTool_Click(object sender, EventArgs e)
        {
            // The skin items act as a radio group: SelectItem holds the checked one, and Load sets
            // it to SkinTool1 before any click can reach here.
            ToolStripMenuItem tool = (ToolStripMenuItem)sender;
            tool.Checked = true;
            SelectItem.Checked = false;
            SelectItem = tool;
            // Tag "0" means no image: a plain blue background at 90% opacity. Any other tag loads
            // Skin\<tag>.jpg from the start-up folder at full opacity; for example, Tag "3" loads
            // Skin\3.jpg.
            if (tool.Tag.ToString().Equals("0"))
            {
                Back = null;
                BackColor = Color.FromArgb(63, 176, 215);
                Opacity = SkinOpacity = 0.9;
            }
            else
            {
                Opacity = SkinOpacity = 1;
                Back = Image.FromFile(Path.Combine(Application.StartupPath, "Skin", tool.Tag + ".jpg"));
            }
        }

        #region 相关参数
        private ToolStripMenuItem SelectItem;
        #endregion

        private void frmSESealClient_SysBottomClick(object sender, SysButtonEventArgs e)
        {
            // Places the drop-down menu one pixel below the clicked system button, in screen
            // coordinates.
            Point P = PointToScreen(e.SysButton.Location);
            P.Y = P.Y + e.SysButton.Size.Height + 1;
            if (e.SysButton.Name == "SysTool")
            {
                SkinToolMenu.Show(P);
            }
            else if (e.SysButton.Name == "SysSkin")
            {
                SkinMenu.Show(P);
            }
            else if (e.SysButton.Name == "SysMsg")
            {
            }
            else
            {
                // Any button other than the three named ones just shows its name.
                MessageBox.Show(e.SysButton.Name);
            }
        }

        /// <summary>
        /// -2146697211 is INET_E_RESOURCE_NOT_FOUND (0x800C0005), the status MyWebBrowser reports
        /// when the server gives no HTTP response. An HTTP error status such as 404 does not lead
        /// to this fall-back.
        /// </summary>
        private void Web_company_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            if (e.StatusCode == -2146697211)
            {
                // Builds an absolute path under the current working directory, not the start-up
                // folder, using forward slashes so Navigate can turn it into a file URI;
                // company.html is loaded into web_notice.
                var path = Path.GetFullPath(Environment.CurrentDirectory + "/company.html").Replace(Path.DirectorySeparatorChar, '/');
                web_notice.Navigate(path);
            }
        }

        private void Web_notice_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            // Same fall-back for the notice pane. A missing local file is reported with
            // INET_E_OBJECT_NOT_FOUND instead, so the fall-back does not trigger itself again.
            if (e.StatusCode == -2146697211)
            {
                var path = Path.GetFullPath(Environment.CurrentDirectory + "/web/notice_right.html").Replace(Path.DirectorySeparatorChar, '/');
                web_notice.Navigate(path);
            }
        }

        /// <summary>
        /// Rebuilds the certificate list, the seal list, the combo box and the home-page counters
        /// from m_ukeyCert, m_localSoftCert and m_ukeySESeal, and attaches to each certificate the
        /// seals that list it. It runs at the end of every GetUKeyCertList call, so it shows
        /// whatever the lists hold at that moment.
        /// </summary>
        public void ShowCertAndSESeal()
        {
            cb_home_certowner.Items.Clear();
            lv_cert.Items.Clear();
            lv_seseal.Items.Clear();
            // Detail labels are cleared because the combo items they describe are about to be
            // replaced.
            this.ClearContent();
            this.m_ukeyCertNum = 0;
            this.m_ukeySESealNum = 0;

            this.m_localSoftCertNum = 0;
            this.m_localSoftSESealNum = 0;
            foreach (CertItem item in m_ukeyCert)
            {
                foreach (SESealItem sealItem in m_ukeySESeal)
                {
                    // A seal is attached to a USB-key certificate when the seal's property cert
                    // list contains that certificate; each level is null-checked, so a seal
                    // without property info or a cert list is skipped. Every USB-key certificate
                    // is tested against every USB-key seal, so one seal can attach to several
                    // certificates.
                    if (sealItem.sealInfo != null && 
                       sealItem.sealInfo.GetPropertyInfo() != null &&
                       sealItem.sealInfo.GetPropertyInfo().GetCertList() != null &&
                       sealItem.sealInfo.GetPropertyInfo().GetCertList().Contains(item.Cert))
                    {
                        if (item.authSESeal == null)
                        {
                            item.authSESeal = new List<SESealItem>();
                        }
                        item.authSESeal.Add(sealItem);
                    }
                }

                cb_home_certowner.Items.Add(item);
                // Columns in order: subject, issuer, algorithm, valid from, valid to, days left,
                // medium and seal.
                var it = new ListViewItem(item.Cert.SubjectName.Name);
                it.Tag = item.Cert;
                it.SubItems.Add(item.Cert.IssuerName.Name);
                // Reads the signature algorithm OID from the BouncyCastle form of the certificate;
                // this OID is labelled SM2 and every other certificate is labelled RSA.
                if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(item.Cert).SigAlgOid == "1.2.156.10197.1.501")
                {
                    it.SubItems.Add("国密SM2");
                }
                else
                {
                    it.SubItems.Add("RSA");
                }
                
                it.SubItems.Add(item.Cert.NotBefore.ToShortDateString());
                it.SubItems.Add(item.Cert.NotAfter.ToShortDateString());
                // TimeSpan.Days drops the fraction: 10.7 days left shows 10, half a day past
                // expiry shows 0, and 3.2 days past expiry shows -3.
                var datetime = item.Cert.NotAfter - System.DateTime.Now;
                it.SubItems.Add(datetime.Days.ToString());
                // A CertStorge other than "UKey" or "Soft" adds no medium cell, which moves the
                // seal cell into the medium column.
                if (item.CertStorge == "UKey")
                {
                    it.SubItems.Add("USBKey");//存储介质
                }
                else if (item.CertStorge == "Soft")
                {
                    it.SubItems.Add("本机");
                }
               
                // The seal column shows "有" or "无" for whether any seal is linked, with "(制章卡)"
                // appended when IsMaker is 1.
                if (item.authSESeal != null && item.authSESeal.Count > 0)
                {
                    if (item.IsMaker == 1)
                    {
                        it.SubItems.Add("有(制章卡)");
                    }
                    else
                    {
                        it.SubItems.Add("有");
                    }
                }
                else
                {
                    if (item.IsMaker == 1)
                    {
                        it.SubItems.Add("无(制章卡)");
                    }
                    else
                    {
                        it.SubItems.Add("无");
                    }
                   
                }

                lv_cert.Items.Add(it);
                this.m_ukeyCertNum++;
            }

            //将本地证书添加到界面
            foreach (CertItem item in m_localSoftCert)
            {
                // Local certificates are matched only against local seals, never against USB-key
                // seals.
                foreach (SESealItem sealItem in m_localSoftSESeal)
                {
                    if (sealItem.sealInfo.GetPropertyInfo().GetCertList().Contains(item.Cert))
                    {
                        if (item.authSESeal == null)
                        {
                            item.authSESeal = new List<SESealItem>();
                        }
                        item.authSESeal.Add(sealItem);
                    }
                }

                cb_home_certowner.Items.Add(item);
                {
                    var it = new ListViewItem(item.Cert.SubjectName.Name);
                    it.Tag = item.Cert;
                    it.SubItems.Add(item.Cert.IssuerName.Name);

                    if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(item.Cert).SigAlgOid == "1.2.156.10197.1.501")
                    {
                        it.SubItems.Add("国密SM2");
                    }
                    else
                    {
                        it.SubItems.Add("RSA");
                    }

                    it.SubItems.Add(item.Cert.NotBefore.ToShortDateString());
                    it.SubItems.Add(item.Cert.NotAfter.ToShortDateString());
                    {
                        var datetime = item.Cert.NotAfter - System.DateTime.Now;
                        it.SubItems.Add(datetime.Days.ToString());
                    }
                    if (item.CertStorge == "UKey")
                    {
                        it.SubItems.Add("USBKey");//存储介质
                    }
                    else if (item.CertStorge == "Soft")
                    {
                        it.SubItems.Add("本机");
                    }
                   
                    // Local rows use "是"/"否" and never show the seal-making-card marker.
                    if (item.authSESeal != null && item.authSESeal.Count > 0)
                    {
                        it.SubItems.Add("是");
                    }
                    else
                    {
                        it.SubItems.Add("否");
                    }

                    lv_cert.Items.Add(it);
                    this.m_localSoftCertNum++;
                }
            }

            //添加UKey电子印章到列表
            foreach (SESealItem item in m_ukeySESeal)
            {
                // Seal columns: name, enterprise from the physical seal info, subject of the first
                // listed certificate (empty when there is no list), valid from, valid to, and days
                // left computed as for certificates.
                ListViewItem it = new ListViewItem(item.sealInfo.GetPropertyInfo().GetName());

                // Tag holds the SESealItem so the double-click handler can find its device and
                // CSP.
                it.Tag = item;
                it.SubItems.Add(item.sealInfo.GetESData().PhysicalSealInfo.Enterprise);
                if (item.sealInfo.GetPropertyInfo().GetCertList() != null)
                {
                    it.SubItems.Add(item.sealInfo.GetPropertyInfo().GetCertList()[0].Subject);
                }
                else
                {
                    it.SubItems.Add("");
                }
                
                it.SubItems.Add(item.sealInfo.GetPropertyInfo().GetValidStart().ToShortDateString());
                it.SubItems.Add(item.sealInfo.GetPropertyInfo().GetValidEnd().ToShortDateString());

                var datetime = item.sealInfo.GetPropertyInfo().GetValidEnd() - System.DateTime.Now;
                it.SubItems.Add(datetime.Days.ToString());
                lv_seseal.Items.Add(it);

                this.m_ukeySESealNum++;
            }

            // Selects the first certificate, so the combo box has an entry whenever any
            // certificate exists.
            if (cb_home_certowner.Items.Count > 0)
            {
                cb_home_certowner.SelectedIndex = 0;
            }

            // Totals add the USB-key and local counters; the key count comes from m_ukeyNum, set
            // by GetUKeyCertList.
            int certNum = m_ukeyCertNum + m_localSoftCertNum;
            int sealNum = m_ukeySESealNum + m_localSoftSESealNum;

            skinLabel_home_cert.Text = certNum.ToString() + "个";
            skinLabel_home_ukey.Text = this.m_ukeyNum.ToString() + "个";
            skinLabel_home_seseal.Text = sealNum.ToString() + "个";
        }

        //获取USBKey里面的证书信息
        private void GetUKeyCertList()
        {
            // Queries every connected USB key, rebuilds m_ukeyCert and m_ukeySESeal, then repaints
            // through ShowCertAndSESeal. It is called on load, on manual refresh and from WndProc
            // on device changes.
            m_ukeySESeal.Clear();
            m_ukeyCert.Clear();
            m_ukeyNum = 0;

            // UsbKeyIsEnable returns JSON with an integer Code and a Data array of key
            // descriptions. A Code of 0 or less leaves the lists empty but still repaints.
            var objList = SESealOper.UsbKeyIsEnable();

            JObject retJObj = (JObject)JsonConvert.DeserializeObject(objList);
            if (retJObj != null)
            {
                var code = int.Parse(retJObj["Code"].ToString());
                if (code > 0)
                {

                    // Data is passed through JSON text to turn it into typed UKeyInfo objects.
                    List<UKeyInfo> uKeyInfos = JsonConvert.DeserializeObject<List<UKeyInfo>>(JsonConvert.SerializeObject(retJObj["Data"]));
                    if (uKeyInfos.Count >= 1)
                    {
                        CertificatesClass myCer = new CertificatesClass();
                        foreach(UKeyInfo uKeyInfo in uKeyInfos)
                        {
                            foreach (ContainerInfo container in uKeyInfo.ContainerInfos)
                            {
                                // A container is skipped silently if its certificate data fails to
                                // decode or parse, or if its key cannot be opened; other
                                // containers still load.
                                try
                                {

                                    X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(container.CertDataBase64));
                                    // value ties the certificate serial to the key serial, so the
                                    // same certificate on two keys is kept twice, while a repeat
                                    // with the same subject on one key is dropped.
                                    CertItem curCert = new CertItem { IsMaker = 0, Txt = cert.SubjectName.Name, value = cert.SerialNumber + "|" + uKeyInfo.UKeySN + "|", CertSN = cert.SerialNumber
                                    , ContainerName=container.ContainerName, UkeySN=uKeyInfo.UKeySN, CspName=uKeyInfo.UKeyCSP
                                    ,DevName=uKeyInfo.UKeyDevName,Cert=cert, CertStorge="UKey" };

                                    //判断是不是制章卡
                                    using (Ukey uKey = new Ukey(uKeyInfo.UKeyDevName, uKeyInfo.UKeyCSP))
                                    {
                                        //如果是在制章卡登陆
                                        if (uKey.SESealMakeCardIsExist())
                                        {
                                            // The flag comes from the key, not the certificate, so
                                            // every certificate on a key with a seal-making card
                                            // gets IsMaker 1.
                                            curCert.IsMaker = 1;
                                        }
                                    }
                                    // Linear duplicate check on Txt and value against the
                                    // certificates already collected from all keys.
                                    bool IsExist = false;
                                    foreach (CertItem item in m_ukeyCert)
                                    {
                                        if (item.Txt == curCert.Txt && item.value == curCert.value)
                                        {
                                            IsExist = true;
                                        }
                                    }
                                    if (!IsExist)
                                    {
                                        m_ukeyCert.Add(curCert);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }

                            //如果含有了电子印章则加入到电子印章列表中
                            if (uKeyInfo.sealInfo != null)
                            {
                                // At most one seal is recorded per key, taken from
                                // uKeyInfo.sealInfo, with MakerId 0 so that a double-click reads
                                // it again from the same device.
                                SESealItem sealItem = new SESealItem { MakerId = 0, sealInfo = uKeyInfo.sealInfo, CertStorge = "UKey", CspName = uKeyInfo.UKeyCSP
                                    , DevName = uKeyInfo.UKeyDevName};

                                m_ukeySESeal.Add(sealItem);
                            }

                            // Counts every key listed in Data, including keys with no readable
                            // certificate.
                            m_ukeyNum++;
                        }
                    }


                }

            }
            // Repaints even when no key was found, which empties the USB-key rows.
            ShowCertAndSESeal();
        }

        //获取本地证书列表
        private void GetLocalSoftCertList()
        {
            // Loads every *.pem file in the Cert folder under the start-up directory into
            // m_localSoftCert. It does not repaint, so skinPictureBox7_Click calls GetUKeyCertList
            // afterwards; Load does not call it, so local certificates appear only after that
            // refresh.
            m_localSoftCert.Clear();
            string pathStr = Application.StartupPath + "\\Cert\\";
            // With no Cert folder, the list stays empty.
            if (!Directory.Exists(pathStr))
            {
                return;
            }
            string[] pathArry = Directory.GetFiles(pathStr, "*.pem");
            if (pathArry.Length != 0)
            {
                foreach (string curPath in pathArry)
                {

                    using (FileStream pr = new FileStream(curPath, FileMode.Open, FileAccess.Read))
                    {
                        // Reads the whole file into a buffer of the file's length before parsing.
                        byte[] by = new byte[pr.Length];
                        pr.Read(by, 0, (int)pr.Length);

                        // A file that cannot be parsed as a certificate is skipped, and the rest
                        // still load.
                        try
                        {

                            X509Certificate2 cert = new X509Certificate2(by);
                            // Local entries have no container, key or device, so value becomes
                            // "<serial>||" and IsMaker keeps its default of 0.
                            CertItem curCert = new CertItem
                            {
                                Txt = cert.SubjectName.Name,
                                value = cert.SerialNumber + "|" + "|",
                                CertSN = cert.SerialNumber,
                                ContainerName = "",
                                UkeySN = "",
                                CspName = "",
                                DevName = "",
                                Cert = cert,
                                CertStorge = "Soft"
                            };

                            m_localSoftCert.Add(curCert);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
          
        }

        /// <summary>
        /// Blanks the certificate and seal detail labels and the seal picture.
        /// </summary>
        private void ClearContent()
        {
            lbl_certsn.Text = "";
            lbl_certtype.Text = "";
            lbl_certstorage.Text = "";
            lbl_certvaild.Text = "";
            lbl_issue.Text = "";
            lbl_seseal_company.Text = "";
            lbl_seseal_name.Text = "";
            lbl_seseal_sn.Text = "";
            pic_sesealimg.Image = null;
        }

        //退出
        private void ExitApp()
        {
            // Close raises FormClosing, which asks for confirmation before the application ends.
            Close();
        }

        //显示软件界面
        private void ShowMainForm()
        {
            // Shows the hidden window again, then returns it to normal size and focuses it.
            this.Show();
            WindowState = FormWindowState.Normal;
            this.Focus();
        }


        //隐藏界面
        private void HideMainForm()
        {
            // Minimizes first, then hides, so the window leaves the taskbar and is reached again
            // through the tray icon or its menu.
            WindowState = FormWindowState.Minimized;
            this.Hide();
        }
        #endregion

        private void cb_home_certowner_SelectedValueChanged(object sender, EventArgs e)
        {
            // Returns when nothing is selected.
            if (cb_home_certowner.SelectedItem == null)
            {
                return;
            }
            ClearContent();
            CertItem item = cb_home_certowner.SelectedItem as CertItem;
            // Remembered for pic_sesealimg_Click.
            g_curSelComboxItem = item;

            lbl_certsn.Text = item.Cert.SerialNumber;
            lbl_issue.Text = item.Cert.IssuerName.Name;
            lbl_certvaild.Text = item.Cert.NotBefore.ToShortDateString() + "至" + item.Cert.NotAfter.ToShortDateString();
            // Same OID test as the list: this OID shows "SM2国密证书", anything else shows "RSA证书".
            if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(item.Cert).SigAlgOid == "1.2.156.10197.1.501")
            {
                lbl_certtype.Text = "SM2国密证书";
            }
            else
            {
                lbl_certtype.Text = "RSA证书";
            }

            if(item.CertStorge == "UKey")
            {
                lbl_certstorage.Text = "USBKey存储";
            }
            else if (item.CertStorge == "Soft")
            {
                lbl_certstorage.Text = "本机存储";
            }

            
            // Only the first linked seal is shown, even when several seals list this certificate.
            if (item.authSESeal != null && item.authSESeal.Count > 0)
            {
                lbl_seseal_sn.Text = item.authSESeal[0].sealInfo.GetESID();
                lbl_seseal_name.Text = item.authSESeal[0].sealInfo.GetPropertyInfo().GetName();
                lbl_seseal_company.Text = item.authSESeal[0].sealInfo.GetESData().PhysicalSealInfo.Enterprise;
                pic_sesealimg.Image = item.authSESeal[0].sealInfo.GetPictureInfo().GetWinImage();
            }

        }

        /// <summary>
        /// Downloads the version INI from versionUrl into JhSESealClient-update.ini in the start-up
        /// folder and compares its [JhSESealClient] version with the local one. It returns true
        /// whenever the download succeeds, whatever the user answers, and false on download failure
        /// or any exception; callers use the result only for the server status text.
        /// </summary>
        private bool checkVersion(string version, string versionUrl, string updateUrl, bool isInfo = false)
        {
            try
            {
                string filename = Application.StartupPath + "\\JhSESealClient-update.ini";
                if (DownloadFile.HttpDownload(versionUrl, filename))
                {
                    // IniHelper keeps one current file, so after this call its reads go to the
                    // update file; callers set JhSESealClient.ini again before they use it.
                    IniHelper.SetIniPath(filename);
                    string serverVersion = IniHelper.IniReadValue("JhSESealClient", "version");
                    // Any difference counts as new, so a local "2.1" against a server "2.0" still
                    // offers an upgrade.
                    if (version != serverVersion)
                    {
                        // Only Yes opens updateUrl through the shell; No and Cancel do nothing.
                        if (MessageBox.Show("有新版本:" + serverVersion + "，是否升级?", "版本升级", MessageBoxButtons.YesNoCancel) == System.Windows.Forms.DialogResult.Yes)
                        {
                            System.Diagnostics.Process.Start(updateUrl);
                        }
                    }
                    else
                    {
                        // isInfo is true only for the manual update button, so only that path
                        // reports an up-to-date version.
                        if (isInfo)
                        {
                            MessageBox.Show("没有可更新的版本!");
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void frmSESealClient_Load(object sender, EventArgs e)
        {
            // Hides the settings menu, then makes SkinTool1 the checked skin item that
            // SkinTool_Click unchecks on the first change.
            软件设置ToolStripMenuItem.Visible = false;
            SelectItem = SkinTool1;

            bool isBoot = false;




            // The QR image must exist in the start-up folder, since Image.FromFile throws
            // otherwise.
            pic_ercode.Image = Image.FromFile(Path.Combine(Application.StartupPath, "yunsealercode.jpg"));
            pic_ercode.SizeMode = PictureBoxSizeMode.Zoom;

            // All settings are read before checkVersion, because checkVersion points IniHelper at
            // the update file.
            IniHelper.SetIniPath(System.Windows.Forms.Application.StartupPath + "\\JhSESealClient.ini");

            var weburl = IniHelper.IniReadValue("SYS", "weburl");

            // Only the exact text "true" turns the start-up check mark on; the registry itself is
            // not read.
            if (IniHelper.IniReadValue("SYS", "StartRun") == "true")
            { //开机启动
                isBoot = true;
            }

            if (isBoot)
            {
                开机启动ToolStripMenuItem.Checked = true;
            }
            else
            {
                开机启动ToolStripMenuItem.Checked = false;
            }


            var versionUrl = IniHelper.IniReadValue("SYS", "versionurl");
            var version = IniHelper.IniReadValue("VERSION", "version");
            var updateurl = IniHelper.IniReadValue("SYS", "updateurl");

            // Shows the local version, e.g. "V1.2.0" for version=1.2.0.
            skinLabel_version.Text = "V" + version;
            // A failed download marks the server as unreachable on the home page.
            if (!checkVersion(version, versionUrl, updateurl, false))
            {
                skinLabel_server_status.Text = "连接电子公章网失败!";
            }
            else
            {
                skinLabel_server_status.Text = "成功连接至电子公章网";
            }

            ClearContent();
            // Fills in the USB-key certificates and seals; local certificates are not loaded here.
            GetUKeyCertList();

            // Each pane loads a page of the configured site chosen by the do parameter; if the
            // server cannot be reached, that pane's NavigateError handler loads a local page
            // instead.
            web_notice.Url = new System.Uri(weburl + @"//web/index.php?c=article&a=assistant-show&do=notice", System.UriKind.Absolute);
            web_notice.IsWebBrowserContextMenuEnabled = false;
            web_notice.ScrollBarsEnabled = false;

            web_appcernter_left.Url = new System.Uri(weburl + @"//web/index.php?c=article&a=assistant-show&do=app", System.UriKind.Absolute);
            web_appcernter_left.IsWebBrowserContextMenuEnabled = false;
            web_appcernter_left.ScrollBarsEnabled = false;

            web_appcernter_right.Url = new System.Uri(weburl + @"//web/index.php?c=article&a=assistant-show&do=link", System.UriKind.Absolute);
            web_appcernter_right.IsWebBrowserContextMenuEnabled = false;
            web_appcernter_right.ScrollBarsEnabled = false;

            #region UKey设备监视相关
            // Passes the zeroed mm through WndProc; with Msg and WParam both 0, no branch matches,
            // so nothing is refreshed here.
            WndProc(ref mm);
            #endregion

            // Opens on the home tab; setting Parent to null removes the product tab from the tab
            // control.
            skinTabControl1.SelectTab(tabPageEx_home);
            tabPageEx_product.Parent = null;
        }

        private void frmSESealClient_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Yes lets the form close; any other answer cancels it, including closes started by
            // ExitApp.
            if (MessageBox.Show("您确定要退出？", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,
            MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void 退出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExitApp();

        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ExitApp();


        }

        private void 显示ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowMainForm();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowMainForm();
        }

        private void webShow_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {

        }





        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            ShowMainForm();
        }

        private void 访问SESealToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the portal in the default browser through the shell.
            System.Diagnostics.Process.Start("https://www.sealportal.example");

        }



        private void 关于ToolStripMenuItem_Click(object sender, EventArgs e)
        {

            skinTabControl1.SelectTab(tabPageEx_about);
        }


        private void pic_sesealimg_Click(object sender, EventArgs e)
        {
            // Acts only for a USB-key certificate that has a linked seal; the picture is refreshed
            // from the seal now stored on the key, not from the cached sealInfo.
            if (g_curSelComboxItem != null && g_curSelComboxItem.authSESeal != null && g_curSelComboxItem.authSESeal.Count > 0)
            {
                if (g_curSelComboxItem.CertStorge == "UKey")//如果是USBKey存储则从USBKey中读取XML
                {
                    // Reads by the device and CSP names of the selected certificate.
                    var seal = SESealOper.SESeal_ReadUsbKeySESealXML(g_curSelComboxItem.DevName, g_curSelComboxItem.CspName);
                    JObject ret = (JObject)JsonConvert.DeserializeObject(seal);
                    if (ret != null)
                    {
                        // Codes "0" and "-1" both carry seal XML, and lv_seseal_MouseDoubleClick
                        // treats "-1" as a seal that needs an upgrade; any other code shows
                        // Reason.
                        if (ret["Code"].ToString() == "0"|| ret["Code"].ToString() == "-1")
                        {
                            SESSeal ess = new SESSeal();

                            // Trailing NUL padding is removed before parsing. LoadByXML returning
                            // 0 is taken as success; any other result leaves the old picture.
                            if (ess.LoadByXML(ret["Data"].ToString().Trim('\0'), null) == 0)
                            {

                                pic_sesealimg.Image = ess.GetSealInfo().GetPictureInfo().GetWinImage();
                            }
                        }
                        else
                        {
                            MessageBox.Show(ret["Reason"].ToString());
                        }
                    }
                    else
                    {
                        MessageBox.Show("获取电子印章失败");
                    }
                }              
            }
        }


        private void 数字信封工具ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmDigitalEnvelope frmDigEvelop = new frmDigitalEnvelope();
            frmDigEvelop.ShowDialog();
        }


        private void 环境监测ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmDetection frmCheck = new frmDetection();
            frmCheck.ShowDialog();
        }

        /// <summary>
        /// Imports a PFX file into the single connected USB key. It refuses when no key or more
        /// than one key is present, asks for the file and the certificate password, and stores the
        /// certificate under a new GUID container name.
        /// </summary>
        public void ImportPfxCertToUKey()
        {
            int ret = 0;
            byte[] cspNames = new byte[1024];

            // GetDevs fills cspNames and returns the number of devices; only exactly one is
            // accepted.
            ret = CardApi.GetDevs(cspNames);
            if (ret <= 0)
            {

                System.Windows.Forms.MessageBox.Show("USBKey没有插入");
                return;
            }

            if (ret > 1)
            {
                System.Windows.Forms.MessageBox.Show("一次只能插入一个USBKey设备");
                return;
            }

            StringBuilder sbCspName = new StringBuilder(256);
            // The buffers are decoded as UTF-8 and stripped of NUL padding to get the names.
            sbCspName.Append(System.Text.Encoding.UTF8.GetString(cspNames).Trim('\0'));
            byte[] devNames = new byte[1024];

            ret = CardApi.ListHWNamesByCsp(devNames, sbCspName);

            OpenFileDialog dialog = new OpenFileDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    using (Ukey uKey = new Ukey(Encoding.UTF8.GetString(devNames).Trim('\0'), Encoding.UTF8.GetString(cspNames).Trim('\0')))
                    {
                        using (InputPinCodeForm pwdForm = new InputPinCodeForm { m_passType = "证书密码" })
                        {
                            // Cancelling the password dialog ends the import without changes; the
                            // using blocks still dispose the dialog and the key.
                            if (pwdForm.ShowDialog() != DialogResult.OK) return;
                            uKey.ImportPfxCert(dialog.FileName, pwdForm.LastUserPinCode, Guid.NewGuid().ToString(), true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from opening the key or importing the file are shown as text.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }

        private void toolStripButton15_Click(object sender, EventArgs e)
        {
            frmCertInfo certInfo = new frmCertInfo();
            certInfo.ShowDialog();
        }



        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            SESealInfoForm frmUsbKey = new SESealInfoForm();
            frmUsbKey.ShowDialog();
        }

        private void toolStripButton14_Click(object sender, EventArgs e)
        {
            string devNames = "";
            string csp = "";
            // GetDevNameOneUKey must return 1, meaning exactly one key is present, before any key
            // operation; the same check guards the authorization and product tools.
            if (Ukey.GetDevNameOneUKey(ref csp, ref devNames) != 1)
            {
                MessageBox.Show("请确认是否插入Ukey，一次只能插入一个UKey设备");
                return;
            }
            // Only Ukey.ReadError is caught here; any other exception propagates out of the
            // handler.
            try
            {
                using (Ukey uKey = new Ukey(devNames, csp))
                {
                    // retryTimes goes in as 1000 and comes back from ChangeUserPin. Result 0 is
                    // success, a nonzero result with 0 retries means the key is locked, and -1
                    // with retries left shows nothing.
                    uint retryTimes = 1000;
                    int result = uKey.ChangeUserPin(ref retryTimes);
                    if (result == 0)
                    {
                        MessageBox.Show("修改密码成功");
                    }
                    else if (result != 0 && retryTimes == 0)
                    {
                        MessageBox.Show("修改密码失败！该Key已经锁住，请联系我们进行解锁！");
                    }
                    else if (result != -1)
                    {
                        // For example, a failed change with 5 tries left shows "可重试次数：5".
                        MessageBox.Show("修改密码失败！可重试次数：" + retryTimes);
                    }

                }
            }
            catch (Ukey.ReadError ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }



        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            string devNames = "";
            string csp = "";
            if (Ukey.GetDevNameOneUKey(ref csp, ref devNames) != 1)
            {
                MessageBox.Show("请确认是否插入Ukey，一次只能插入一个UKey设备");
                return;
            }
            try
            {
                using (Ukey uKey = new Ukey(devNames, csp))
                {
                    // Reports whether the key carries a seal authorization.
                    if (uKey.SESealAuthIsExist())
                    {
                        MessageBox.Show("已经授权");
                    }
                    else
                    {
                        MessageBox.Show("未被授权");
                    }
                }
            }
            catch (Ukey.ReadError ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void lv_seseal_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Acts only when exactly one seal row is selected.
            if (lv_seseal.SelectedItems.Count == 1)
            {
                SESealItem item = lv_seseal.SelectedItems[0].Tag as SESealItem;
                // MakerId 0 reads the seal XML from the row's device; any other value builds the
                // XML from the in-memory sealInfo.
                if (item.MakerId == 0)//授权列表中的印章
                {
                    // Rows without a device or CSP name cannot be read again and are ignored.
                    if (item == null || item.CspName == "" || item.DevName == "")
                    {
                        return;
                    }

                    var seal = SESealOper.SESeal_ReadUsbKeySESealXML(item.DevName, item.CspName);
                    JObject ret = (JObject)JsonConvert.DeserializeObject(seal);
                    if (ret != null)
                    {
                        if (ret["Code"].ToString() == "0" || ret["Code"].ToString() == "-1")
                        {
                            string xmlData = ret["Data"].ToString().Trim('\0');

                            SESealInfoForm frmUsbKey = new SESealInfoForm();
                            // Code "-1" still opens the viewer, but flags the seal as needing an
                            // upgrade.
                            if (ret["Code"].ToString() == "-1")
                            {
                                frmUsbKey.updateSESeal = "(请升级电子印章)";
                            }
                            frmUsbKey.xmlSESeal = xmlData;
                            frmUsbKey.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show(ret["Reason"].ToString());
                        }
                        
                    }
                    else
                    {
                        MessageBox.Show("获取电子印章失败");
                    }
                }
                else//制章卡
                {
                    // Wraps the seal's own XML in an <SESeal> element; xmlData is that element
                    // written out as text.
                    XmlDocument doc = new XmlDocument();
                    XmlElement root = doc.CreateElement("SESeal");
                    
                    root.AppendChild(item.sealInfo.ToXML(doc));

                    doc.AppendChild(root);
                    string xmlData = "<SESeal>" + root.InnerXml + "</SESeal>";

                    SESealInfoForm frmSESeal = new SESealInfoForm();
                    frmSESeal.xmlSESeal = xmlData;
                    frmSESeal.ShowDialog();

                }

            }
        }

        private void 证书申请ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void 证书查询ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void linkLabel_home_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.sealportal.example");
        }

        private void frmSESealClient_Deactivate(object sender, EventArgs e)
        {
            // Losing focus while minimized hides the window, as WndProc does for the minimize
            // command.
            if (WindowState == FormWindowState.Minimized)
            {
                HideMainForm();
            }
        }

        private void lv_cert_DoubleClick(object sender, EventArgs e)
        {
            if (lv_cert.SelectedItems.Count == 1)
            {
                // Tag was set to the X509Certificate2 in ShowCertAndSESeal.
                CertificateUtility.ShowCertificateDialog(lv_cert.SelectedItems[0].Tag as X509Certificate2);
            }
        }


        private void toolStripButton10_Click(object sender, EventArgs e)
        {
        }


        private void toolStripButton11_Click(object sender, EventArgs e)
        {
        }

        private void skinPictureBox7_Click(object sender, EventArgs e)
        {
            // Manual refresh: the local folder first, then USB keys, because only GetUKeyCertList
            // repaints and it draws both lists.
            ClearContent();
            GetLocalSoftCertList();
            GetUKeyCertList();
        }

        private void web_appcernter_left_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            // Same fall-back as the notice pane, using appcenter_left.html.
            if (e.StatusCode == -2146697211)
            {
                var path = Path.GetFullPath(Environment.CurrentDirectory + "/web/appcenter_left.html").Replace(Path.DirectorySeparatorChar, '/');
                web_appcernter_left.Navigate(path);
            }
        }

        private void web_appcernter_right_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            // Same fall-back, using appcenter_right.html.
            if (e.StatusCode == -2146697211)
            {
                var path = Path.GetFullPath(Environment.CurrentDirectory + "/web/appcenter_right.html").Replace(Path.DirectorySeparatorChar, '/');
                web_appcernter_right.Navigate(path);
            }
        }

        private void 电子签章工具ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmSESealSignature frmSign = new frmSESealSignature();
            frmSign.ShowDialog();
        }

        private void toolStripButton1_Click_1(object sender, EventArgs e)
        {
            string devNames = "";
            string csp = "";
            if (Ukey.GetDevNameOneUKey(ref csp, ref devNames) != 1)
            {
                MessageBox.Show("请确认是否插入Ukey，一次只能插入一个UKey设备");
                return;
            }
            try
            {
                using (Ukey uKey = new Ukey(devNames, csp))
                {
                    // Reads registration data and user info from the key; the product window opens
                    // only when both are present.
                    RegisterInformationV2 regInfo = uKey.ReadFromXml();
                    UserInfo curUserInfo = uKey.ReadUserInfo();
                    if (regInfo != null && curUserInfo != null)
                    {
                        ProductsAuthFrm prodFrm = new ProductsAuthFrm();
                        prodFrm.regInfo = regInfo;
                        prodFrm.curUserInfo = curUserInfo;
                        prodFrm.ShowDialog();
                    }
                }
            }
            catch (Ukey.ReadError ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void skinButton_update_Click(object sender, EventArgs e)
        {
            // Points IniHelper at the main settings file again, since an earlier checkVersion left
            // it on the update file.
            IniHelper.SetIniPath(System.Windows.Forms.Application.StartupPath + "\\JhSESealClient.ini");


            var weburl = IniHelper.IniReadValue("SYS", "weburl");

            var versionUrl = IniHelper.IniReadValue("SYS", "versionurl");
            var version = IniHelper.IniReadValue("VERSION", "version");
            var updateurl = IniHelper.IniReadValue("SYS", "updateurl");

            // isInfo is true, so an up-to-date result is also reported.
            if (!checkVersion(version, versionUrl, updateurl, true))
            {
                skinLabel_server_status.Text = "连接电子公章网失败!";
            }
            else
            {
                skinLabel_server_status.Text = "成功连接至电子公章网";
            }
        }

        private void 开机启动ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;

            try
            {
            // The check mark before the click decides the action: unchecked registers start-up,
            // checked removes it.
            if (!item.Checked)
            {
                //没有选中则进行开机自动启动设置
                MessageBox.Show("设置开机自启动，需要修改注册表", "提示");

                string appCfg = Application.ExecutablePath;
                // Writes the executable path as the value SESealClient under HKLM Run, which
                // Windows starts at logon for all users. Writing under HKLM normally needs
                // administrator rights; a failure jumps to the catch below before the check mark
                // or the INI changes.
                RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", RegistryKeyPermissionCheck.ReadWriteSubTree);
                key.SetValue("SESealClient", appCfg);
                key.Close();
                item.Checked = true;

                IniHelper.SetIniPath(System.Windows.Forms.Application.StartupPath + "\\JhSESealClient.ini");
                // StartRun in the INI is what Load reads to restore the check mark.
                IniHelper.IniWriteValue("SYS", "StartRun", "true");
            }
            else
            {
                MessageBox.Show("取消开机自启动，需要修改注册表", "提示");

                string appCfg = Application.ExecutablePath;
                RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", RegistryKeyPermissionCheck.ReadWriteSubTree);
                // false means a missing value does not throw.
                key.DeleteValue("SESealClient", false);
                key.Close();

                item.Checked = false;

                IniHelper.SetIniPath(System.Windows.Forms.Application.StartupPath + "\\JhSESealClient.ini");
                IniHelper.IniWriteValue("SYS", "StartRun", "false");
            }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void 软件设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
    }
}
