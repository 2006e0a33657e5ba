/*
 * Shows an electronic seal, or makes a new one, depending on whether xmlSESeal is set before the
 * form loads. With xmlSESeal set, Load parses the seal, fills every field, disables the inputs and
 * hides the make and authorization buttons. Otherwise Load needs exactly one UKey. It keeps the
 * key's CSP, device and container names and its certificate in fields, and loads any authorization
 * stored on the key. An authorization can also come from a file. btn_make_Click then formats the
 * seal info, encodes it with the authorization, makes the seal, decodes it as a check and writes
 * it back to the same key by the names kept at Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zalriza.SESeal.asn1;
using Zalriza.SESeal;
using Zalriza.Utility.Helper;
using Zalriza.License;
using Zalriza.Common;

namespace Zalriza.SESeal
{
    /// <summary>
    /// 电子印章信息组件
    /// </summary>
    public partial class SESealInfoForm : CCWin.CCSkinMain
    {
        /// <summary>
        /// 制作电子印章的X509证书
        /// </summary>
        private X509Certificate2 curMakeX509Cert = null;

        /// <summary>
        /// 验证电子印章的X509证书
        /// </summary>
        private X509Certificate2 curAuthX509Cert = null;

        /// <summary>
        /// 当前驱动,用于授权
        /// </summary>
        private String g_cspName = "";

        /// <summary>
        /// 当前设备，用于授权读取电子印章
        /// </summary>
        private String g_devName = "";

        /// <summary>
        /// 容器名称，用于制作电子印章
        /// </summary>
        private String g_containerName = "";

        /// <summary>
        /// 当前授权文件，用于制作电子印章
        /// </summary>
        private String makeAuth = "";

        private List<UKeyInfo> uKeyInfos = null;
        private GroupBox groupBox2;
        private TextBox txt_make_orgCodeCert;
        private TextBox txt_make_physealsize;
        private Label label23;
        private Label label24;
        private Label label25;
        private TextBox txt_make_phyApprDept;
        private Label label26;
        private TextBox txt_make_enterprise;
        private Label label27;
        private TextBox txt_make_physealname;
        private Label label28;
        private TextBox txt_make_legalPerson;
        private Label label29;
        private TextBox txt_make_physealcode;
        private Label label30;
        private Button btn_loadAuthSESeal;
        private Button btn_make;
        private PictureBox pic_make_sealImg;
        private Label label21;
        private TextBox txt_make_sesealcode;
        private Label label20;
        private TextBox txt_make_sesealname;
        private Label label19;
        private Label label18;
        private Label label17;
        private TextBox txt_make_certSubject;
        private Button btn_make_certInfo;
        private Label label31;
        private GroupBox groupBox1;
        private Button btn_close;
        private Label label1;
        private TextBox txt_sealtype;
        private Label lbl_info;
        private DateTimePicker dtp_make_phyApprDate;
        private DateTimePicker dtp_make_validStart;
        private DateTimePicker dtp_make_validEnd;
        /// <summary>
        /// When non-empty at Load, the form runs in view mode. The text is trimmed of '\0'
        /// characters before parsing, because new char[1] holds a single '\0'.
        /// </summary>
        public String xmlSESeal = "";
        /// <summary>
        /// Appended to the window title in view mode only.
        /// </summary>
        public String updateSESeal = "";
        public SESealInfoForm()
        {
            InitializeComponent();
        }

        private void readseseal()
        {
            JObject data = (JObject)JsonConvert.DeserializeObject(SESealOper.VerifyUsbKeyAuth());
            if (data != null)
            {
                if (data["Code"].ToString() == "0")
                {
                    JObject data2 = (JObject)JsonConvert.DeserializeObject(SESealOper.SESeal_GetUsbKeySESealXML(data["DevName"].ToString(), data["CspName"].ToString()));
                    if (data2 != null)
                    {
                        if (data2["Code"].ToString() == "0")
                        {
                            SESSeal seseal = new SESSeal();
                            String sealxml = data2["Data"].ToString().Trim(new char[1]);
                            seseal.LoadByXML(sealxml, null);
                        }
                        else
                        {
                            MessageBox.Show(data2["Reason"].ToString());
                        }
                    }
                    else {
                        MessageBox.Show("获取电子印章失败");
                    }
                }
            }
        }

        /// <summary>
        /// 制作电子印章
        /// </summary>
        private void btn_make_Click(object sender, EventArgs e)
        {
            // g_cspName, g_devName, g_containerName and curMakeX509Cert are only filled when Load
            // found exactly one UKey and read it, so this check refuses to make a seal in any
            // other case. It also refuses when no seal image has been loaded.
            if ((g_cspName == "") || (g_devName == "") || (g_containerName == "") || (curMakeX509Cert == null) || (pic_make_sealImg.Image == null))
            {
                MessageBox.Show("请插入待制作的UKey，或章模图像");
                return;
            }
            String mCertStr = "";
            // The certificate is round-tripped through base64 and a new X509Certificate2. If the
            // constructor throws, mCertStr stays empty, the error is logged and making continues
            // with an empty certificate slot in both info strings.
            String cerData = Convert.ToBase64String(curMakeX509Cert.RawData);
            try
            {
                X509Certificate2 mycert = new X509Certificate2(Convert.FromBase64String(cerData));
                mCertStr = "<cert>" + cerData + "</cert>";
            }
            catch (Exception ex)
            {
                MyLog.WritLog("制作电子印章失败:" + ex.Message);
            }

            String sealdata = "";
            // The image bytes go only into signInfo; the copy of the info stored on the key gets
            // an empty picture slot.
            sealdata = Convert.ToBase64String(ImageUtility.ToBitmapBytes(pic_make_sealImg.Image));
            // Splits on either case of X, so "40X40" gives w = 40 and h = 40. Text without a
            // separator leaves both at 0, and a non-numeric part parses to 0.
            String[] psize = txt_make_physealsize.Text.Split('X', 'x');
            int w = 0;
            int h = 0;
            if (psize.Length > 1)
            {
                int.TryParse(psize[0], out w);
                int.TryParse(psize[1], out h);
            }
            int psealtype = 1;
            // "公章" maps to 1 and any other text to 2. This is the reverse of the property-type
            // mapping used when the seal or authorization is loaded.
            if (txt_sealtype.Text == "公章")
            {
                psealtype = 1;
            }
            else
            {
                psealtype = 2;
            }
            // A composite-format template with numbered slots, filled positionally by the two
            // String.Format calls below.
            String strSealInfo = SESealOper.GetSealInfoDataFormat("seal-vendor.example");
            DateTime dat = dtp_make_phyApprDate.Value;
            // Stored copy of the info: slot 10 (picture data) and slots 11 and 12 are empty
            // strings. In signInfo those slots hold the base64 image and w and h. Every other
            // argument is the same in both, so changing the order here means changing it in both
            // calls.
            String saveSealinfo = String.Format(strSealInfo,
                txt_make_sesealcode.Text,
                psealtype.ToString(),
                txt_make_sesealname.Text,
                "",
                mCertStr, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                dtp_make_validStart.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                dtp_make_validEnd.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                "1",
                "png", "", "", "",
                txt_make_physealcode.Text,
                txt_make_physealname.Text,
                txt_make_phyApprDept.Text,
                dat.ToString("yyyy-MM-dd HH:mm:ss"),
                txt_make_enterprise.Text,
                txt_make_orgCodeCert.Text,
                txt_make_legalPerson.Text,
                w, h, "", "", "");
            String signInfo = String.Format(strSealInfo.ToString(),
                txt_make_sesealcode.Text,
                psealtype.ToString(),
                txt_make_sesealname.Text,
                "",
                mCertStr, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                dtp_make_validStart.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                dtp_make_validEnd.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                "1",
                "png",
                sealdata,
                w, h,
                txt_make_physealcode.Text,
                txt_make_physealname.Text,
                txt_make_phyApprDept.Text,
                dat.ToString("yyyy-MM-dd HH:mm:ss"),
                txt_make_enterprise.Text,
                txt_make_orgCodeCert.Text,
                txt_make_legalPerson.Text,
                w, h, "", "", "");
            // Four native steps run in order: encode with the authorization, make the seal, decode
            // the result as a check, then download to the key. Each returns JSON whose Code must
            // be "0". On any other code or a null parse, a message is shown and nothing is written
            // to the key.
            JObject data = (JObject)JsonConvert.DeserializeObject(SESealOper.SESeal_EncodeSESealInfoByAuth(makeAuth, signInfo));
            if (data != null && data["Code"].ToString() == "0")
            {
                // Data is trimmed of '\0' characters before being passed to the next step.
                String encodedata = data["Data"].ToString().Trim(new char[1]);
                String seseal_str = SESealOper.SESeal_MakeSESealByAuth(makeAuth, encodedata);
                JObject tempMakedata = (JObject)JsonConvert.DeserializeObject(seseal_str);
                if (tempMakedata != null && tempMakedata["Code"].ToString() == "0")
                {
                    String data_makeinfo = tempMakedata["Data"].ToString().Trim(new char[1]);
                    JObject tempDecodeSESeal = (JObject)JsonConvert.DeserializeObject(SESealOper.SESeal_DecodeSESeal(data_makeinfo));
                    if (tempDecodeSESeal != null && tempDecodeSESeal["Code"].ToString() == "0")
                    {

                        // The stored info travels as base64 of its UTF-8 bytes. The seal goes into
                        // the container named at Load, on the device and CSP recorded then.
                        String sealinfo_base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(saveSealinfo));
                        String download_str = SESealOper.SESeal_DownloadSealInfoAndSESeal(g_devName, g_cspName, g_containerName, sealinfo_base64, data_makeinfo);

                        JObject seseal_data = (JObject)JsonConvert.DeserializeObject(download_str);
                        if (seseal_data != null && seseal_data["Code"].ToString() == "0")
                        {
                            MessageBox.Show("制作完成!");
                        } else
                        {
                            MessageBox.Show("下载电子印章失败,请确认是否插入Ukey");
                        }
                    }
                    else
                    {
                        MessageBox.Show("验证电子印章失败!");
                    }
                }
                else
                {
                    MessageBox.Show("制作电子印章失败!");
                }
            }
            else
            {
                MessageBox.Show("编码电子印章失败!");
            }

        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void btn_close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Resets the text boxes, including the designer's default texts, and puts the size back to
        /// its "40X40" default. Dates, the type box and the image are left as they are.
        /// </summary>
        private void cleardata()
        {
            txt_make_enterprise.Text = "";
            txt_make_legalPerson.Text = "";
            txt_make_orgCodeCert.Text = "";
            txt_make_phyApprDept.Text = "";
            txt_make_physealcode.Text = "";
            txt_make_physealname.Text = "";
            txt_make_physealsize.Text = "40X40";
            txt_make_certSubject.Text = "";
            txt_make_sesealcode.Text = "";
            txt_make_sesealname.Text = "";
        }

        private void SESealInfoForm_Load(object sender, EventArgs e)
        {
            // Runs first so the designer's default texts never leak into either mode.
            cleardata();
            if (xmlSESeal != "")
            {
                this.Text = "电子印章信息" + this.updateSESeal;
                SESSeal tempSESSeal = new SESSeal();
                String xmlbase64 = xmlSESeal.Trim(new char[1]);
                // LoadByXML signals success with 0. On any other result the fields stay blank, but
                // the inputs below are still disabled.
                if (tempSESSeal.LoadByXML(xmlbase64, null) == 0)
                {
                    this.pic_make_sealImg.Image = tempSESSeal.GetSealInfo().GetPictureInfo().GetWinImage();
                    this.txt_make_enterprise.Text = tempSESSeal.GetSealInfo().GetESData().PhysicalSealInfo.Enterprise;
                    this.txt_make_legalPerson.Text = tempSESSeal.GetSealInfo().GetESData().PhysicalSealInfo.LegalPerson;
                    this.txt_make_orgCodeCert.Text = tempSESSeal.GetSealInfo().GetESData().PhysicalSealInfo.OrgCodeCert;
                    // The approval date is stored as a string and converted here; the same
                    // conversion is used when an authorization is loaded.
                    this.dtp_make_phyApprDate.Value = Convert.ToDateTime(tempSESSeal.GetSealInfo().GetESData().PhysicalSealInfo.phyApprDate);
                    this.txt_make_phyApprDept.Text = tempSESSeal.GetSealInfo().GetESData().PhysicalSealInfo.PhyApprDept;
                    this.txt_make_physealcode.Text = tempSESSeal.GetSealInfo().GetESData().PhysicalSealInfo.PhySealCode;
                    this.txt_make_physealname.Text = tempSESSeal.GetSealInfo().GetESData().PhysicalSealInfo.PhySealName;
                    // Rebuilt in the width X height form that btn_make_Click parses.
                    this.txt_make_physealsize.Text = tempSESSeal.GetSealInfo().GetESData().PhysicalSealInfo.SealWidth + "X" + tempSESSeal.GetSealInfo().GetESData().PhysicalSealInfo.SealHeight;
                    this.dtp_make_validStart.Value = tempSESSeal.GetSealInfo().GetPropertyInfo().GetValidStart().Date;
                    this.dtp_make_validEnd.Value = tempSESSeal.GetSealInfo().GetPropertyInfo().GetValidEnd().Date;

                    List<System.Security.Cryptography.X509Certificates.X509Certificate2> certs = tempSESSeal.GetSealInfo().GetPropertyInfo().GetCertList();
                    if (certs != null && certs.Count > 0)
                    {
                        // The seal's first certificate becomes curMakeX509Cert, so the
                        // view-certificate button works in view mode too.
                        curMakeX509Cert = certs[0];
                    }
                    if (curMakeX509Cert != null)
                    {
                        this.txt_make_certSubject.Text = curMakeX509Cert.Subject;
                    }
                    // Property type 1 means an official seal; every other value is shown as a
                    // personal seal.
                    if (tempSESSeal.GetSealInfo().GetPropertyInfo().GetPropertyType() == 1)
                    {
                        this.txt_sealtype.Text = "公章";
                    }
                    else
                    {
                        this.txt_sealtype.Text = "个人私章";
                    }
                    this.txt_make_sesealcode.Text = tempSESSeal.GetSealInfo().GetESID();
                    this.txt_make_sesealname.Text = tempSESSeal.GetSealInfo().GetPropertyInfo().GetName();
                }
                // View mode locks editing. The certificate button stays usable, and the disabled
                // picture box no longer opens the image dialog.
                txt_make_enterprise.Enabled = false;
                txt_make_legalPerson.Enabled = false;
                txt_make_orgCodeCert.Enabled = false;
                txt_make_phyApprDept.Enabled = false;
                txt_make_physealcode.Enabled = false;
                txt_make_physealname.Enabled = false;
                txt_make_physealsize.Enabled = false;
                pic_make_sealImg.Enabled = false;
                dtp_make_phyApprDate.Enabled = false;
                lbl_info.Hide();
                this.btn_make.Hide();
                this.btn_loadAuthSESeal.Hide();
            }
            else
            {
                this.Text = "电子印章制作";
                //启动时判断UKey设备数量
                String cspname = "";
                String devname = "";
                // Any result other than 1 stops here, with the device, CSP and container fields
                // left empty, so btn_make_Click refuses to run.
                if (Ukey.GetDevNameOneUKey(ref cspname, ref devname) != 1)
                {
                    MessageBox.Show("请确认是否插入Ukey，一次只能插入一个UKey设备");
                    return;
                }
                try
                {
                    // The key is opened only for reading here and released by the using block.
                    // Only its names are kept; the download later addresses the key by those
                    // names.
                    using (Ukey ukey = new Ukey(devname, cspname))
                    {
                        // The certificate is read before the other assignments. If a later read
                        // throws, curMakeX509Cert can be set while the name fields stay empty, and
                        // the guard in btn_make_Click still catches that.
                        curMakeX509Cert = ukey.ReadCertificate();
                        this.txt_make_certSubject.Text = this.curMakeX509Cert.Subject;
                        this.g_containerName = ukey.ContainerName.ToString();
                        this.g_cspName = cspname;
                        this.g_devName = devname;
                        // An authorization already stored on the key is loaded automatically.
                        // makeAuth keeps its UTF-8 text for the encode and make calls, while
                        // LoadSESealAuth gets the raw bytes.
                        if (ukey.SESealAuthIsExist())
                        {
                            byte[] sealAuth = ukey.ReadSESealAuth();
                            makeAuth = Encoding.UTF8.GetString(sealAuth);
                            LoadSESealAuth(sealAuth);
                        }
                    }
                }
                catch (Ukey.ReadError ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// 加载授权
        /// </summary>
        /// <param name="sealAuth"></param>
        private void LoadSESealAuth(byte[] sealAuth)
        {
            // Fixed 102400-byte output buffer. The native decrypt writes into it through a
            // reference to its first element, so the decrypted XML must fit in this size.
            byte[] sealAuthObj = new byte[102400];
            StringBuilder dllPath = new StringBuilder();
            dllPath.Append(Application.StartupPath + @"\ZyVCCommonU.dll");
            //获取资源包路径
            bool sflag = Zalriza.License.CardApi.SetDllResPath(dllPath);
            // If the resource path can't be set, the method returns without any message.
            if (!sflag)
            {
                return;
            }
            //解密授权文件
            int iret = Zalriza.License.CardApi.SESeal_MakeSESealDecryptAuth(sealAuth, ref sealAuthObj[0]);
            // The decrypt call signals success with 1, unlike LoadByXML and LoadByXMLString, which
            // use 0.
            if (iret == 1)
            {
                SESSealInfo sealInfo = new SESSealInfo();
                // The buffer is newly allocated and so zero-filled; trimming '\0' removes its
                // unused tail before XML parsing.
                String xmldata = System.Text.Encoding.UTF8.GetString(sealAuthObj).Trim(new char[] { '\0' });
                // If parsing fails, nothing is filled in and no message is shown.
                if (sealInfo.LoadByXMLString(xmldata) == 0)
                {

                    this.pic_make_sealImg.Image = sealInfo.GetPictureInfo().GetWinImage();
                    this.txt_make_enterprise.Text = sealInfo.GetESData().PhysicalSealInfo.Enterprise;
                    this.txt_make_legalPerson.Text = sealInfo.GetESData().PhysicalSealInfo.LegalPerson;
                    this.txt_make_orgCodeCert.Text = sealInfo.GetESData().PhysicalSealInfo.OrgCodeCert;
                    this.dtp_make_phyApprDate.Value = Convert.ToDateTime(sealInfo.GetESData().PhysicalSealInfo.phyApprDate);
                    this.txt_make_phyApprDept.Text = sealInfo.GetESData().PhysicalSealInfo.PhyApprDept;
                    this.txt_make_physealcode.Text = sealInfo.GetESData().PhysicalSealInfo.PhySealCode;
                    this.txt_make_physealname.Text = sealInfo.GetESData().PhysicalSealInfo.PhySealName;
                    this.dtp_make_validStart.Value = sealInfo.GetPropertyInfo().GetValidStart().Date;
                    this.dtp_make_validEnd.Value = sealInfo.GetPropertyInfo().GetValidEnd().Date;
                    if (sealInfo.GetPropertyInfo().GetCertList() != null && sealInfo.GetPropertyInfo().GetCertList().Count > 0)
                    {
                        // X509Certificate equality compares issuer and serial number. A mismatch
                        // only warns, and loading continues.
                        if (curMakeX509Cert != null)
                        {
                            if (!sealInfo.GetPropertyInfo().GetCertList().Contains(curMakeX509Cert))
                            {
                                MessageBox.Show("授权文件中，不包含当前待制作电子印章的证书");
                            }
                        }
                        else
                        {
                            // With no UKey certificate, the authorization's first certificate is
                            // only displayed. curMakeX509Cert stays null, so making is still
                            // refused.
                            curAuthX509Cert = sealInfo.GetPropertyInfo().GetCertList()[0];
                            txt_make_certSubject.Text = curAuthX509Cert.Subject;
                        }
                    }
                    if (sealInfo.GetPropertyInfo().GetPropertyType() == 1)
                    {
                        this.txt_sealtype.Text = "公章";
                    }
                    else
                    {
                        this.txt_sealtype.Text = "个人私章";
                    }
                    this.txt_make_sesealcode.Text = sealInfo.GetESID();
                    this.txt_make_sesealname.Text = sealInfo.GetPropertyInfo().GetName();
                    // Hiding the button keeps the authorization from being loaded again. The
                    // physical seal size is not filled in here, so the user sets it.
                    this.btn_loadAuthSESeal.Visible = false;
                    this.lbl_info.Text = "提示信息:\n1、授权信息已经加载，请填写物理印章信息；\n2、点击印章图像，加载印章图像；\n3、点击制作";

                }
            }
            else
            {
                MessageBox.Show("加载授权信息错误");
            }
        }

        private void btn_make_certInfo_Click(object sender, EventArgs e)
        {
            // Only the UKey certificate is shown, never one taken from an authorization.
            if (this.curMakeX509Cert == null)
            {
                MessageBox.Show("请插入待制作电子印章的UKey");
                return;
            }
            Zalriza.Utility.CertificateUtility.ShowCertificateDialog(this.curMakeX509Cert);
        }

        private void btn_loadAuthSESeal_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                using (FileStream fs = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read))
                {
                    // The whole file is read into one buffer. Its length is cast to int, and the
                    // bytes are both kept as text in makeAuth and decrypted.
                    byte[] fdata = new byte[fs.Length];
                    fs.Read(fdata, 0, (int)fs.Length);
                    makeAuth = Encoding.UTF8.GetString(fdata);
                    LoadSESealAuth(fdata);
                }
            }
        }

        /// <summary>
        /// Replaces the seal image with a user-chosen file.
        /// </summary>
        private void pic_make_sealImg_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "PNG图像(*.png)|*.png|JPG图像(*.jpg)|*.jpg|BMP图像(*.bmp)|*.bmp|所有文件(*.*)|*.*";
            dlg.FilterIndex = 0;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Image oldImage = pic_make_sealImg.Image;
                // Copying into a new Bitmap lets the file image be disposed at the end of the
                // using block, so the file is not kept locked.
                using (Image fileImage = Image.FromFile(dlg.FileName))
                {
                    pic_make_sealImg.Image = new Bitmap(fileImage);
                }
                // The previous image is disposed only after the picture box holds the new one, so
                // the control never shows a disposed image.
                if (oldImage != null)
                {
                    oldImage.Dispose();
                }
                pic_make_sealImg.SizeMode = PictureBoxSizeMode.StretchImage;
            }
        }
    }
}
