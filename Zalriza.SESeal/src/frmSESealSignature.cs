/*
 * Drives a Windows Forms window that signs a chosen file with the seal on a USB key, verifies a
 * file against its signature file, checks a seal file, and reads the seal stored on the key. Each
 * button handler reads the files it needs into byte arrays and passes them to SESealOper, CardApi
 * or Ukey. JSON replies are judged by their Code field, where "0" means success. Results are shown
 * two ways: CardApi turns the bytes into XML for txt_xml, and LoadAsnToTreeView parses a file on
 * disk into tv_asn, with an icon chosen from each node's tag. The source and signature paths in
 * the two text boxes are state shared by the handlers, so a file must be picked before signing or
 * verifying.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using LipingShare.LCLib.Asn1Processor;
using LipingShare.LCLib;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Security.Certificates;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using Org.BouncyCastle.Utilities;
using CAPICOM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zalriza.License;
using Zalriza.SESeal.asn1;
using Org.BouncyCastle.Asn1.Cms;

namespace Zalriza.SESeal
{
    public class frmSESealSignature : CCWin.CCSkinMain
    {
        private IContainer components;
        private GroupBox gb2;
        private TextBox txtSrcFilePath;
        private Label label7;
        private Button btnSrcFile;
        private TextBox txtDestFilePath;
        private Label label8;
        private OpenFileDialog openFileDialog1;
        private GroupBox gb3;
        private Button btn_sign;
        private Button btn_verify;
        private TreeView tv_asn;
        private string op = "加密";
        private string alg = "RSA";
        /// <summary>
        /// Values are indices into imageListDataType, which holds 36 images (0 to 35), so every
        /// value must stay within that range. Several members share a value, so different ASN.1
        /// types show the same icon; for example, every string type but NUMERIC_STRING uses 7.
        /// </summary>
        protected enum ImgIndex : int
        {
            BOOLEAN = 21,
            INTEGER = 1,
            BIT_STRING = 23,
            OCTET_STRING = 25,
            TAG_NULL = 18,
            OBJECT_IDENTIFIER = 11,
            OBJECT_DESCRIPTOR = 11,
            EXTERNAL = 6,
            REAL = 1,
            ENUMERATED = 1,
            UTF8_STRING = 7,
            RELATIVE_OID = 35,

            SEQUENCE = 32,
            SET = 33,

            NUMERIC_STRING = 8,
            PRINTABLE_STRING = 7,
            T61_STRING = 7,
            VIDEOTEXT_STRING = 7,
            IA5_STRING = 7,
            UTC_TIME = 34,
            GENERALIZED_TIME = 34,
            GRAPHIC_STRING = 7,
            VISIBLE_STRING = 7,
            GENERAL_STRING = 7,
            UNIVERSAL_STRING = 7,
            BMPSTRING = 7,

            CONTEXT_SPECIFIC = 24,
            ROOT = 32,
            ROOT_SELECTED = 32,
        }
        private ImageList imageListDataType;
        private Button btn_seseal;
        private Label label1;
        private Button btn_verify_password;
        /// <summary>
        /// Temporary copy of the seal read from the key. It exists because LoadAsnToTreeView only
        /// takes a file path. Dispose deletes it.
        /// </summary>
        string tmpfilename = "";
        private GroupBox groupBox1;
        private TextBox txt_xml;
        private Button btn_readseseal;
        private Button btn_desFile;

        public frmSESealSignature()
        {
            // The file sits under the SystemLog folder of the program directory. Writing it with
            // FileMode.CreateNew needs that folder to exist already.
            tmpfilename = AppDomain.CurrentDomain.BaseDirectory.ToString() + "/SystemLog/tmp.asn1";
            InitializeComponent();
        }

        private void btnFile_Click(object sender, EventArgs e)
        {
            this.openFileDialog1.Filter = "All files (*.*)|*.*|txt files (*.txt)|*.txt|Word Files(*.doc)|*.doc";
            this.openFileDialog1.FilterIndex = 2;
            this.openFileDialog1.RestoreDirectory = false;
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.txtSrcFilePath.Text = this.openFileDialog1.FileName;
                // The signature path defaults to the source path plus ".asn1". btn_desFile_Click
                // undoes this pairing by cutting those five characters back off.
                this.txtDestFilePath.Text = this.openFileDialog1.FileName + ".asn1";
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the seal copy that btn_readseseal_Click may have left behind, before the
            // normal component cleanup runs.
            if (File.Exists(tmpfilename))
            {
                File.Delete(tmpfilename);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSESealSignature));
            this.gb2 = new System.Windows.Forms.GroupBox();
            this.btn_verify_password = new System.Windows.Forms.Button();
            this.btn_seseal = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_desFile = new System.Windows.Forms.Button();
            this.btn_sign = new System.Windows.Forms.Button();
            this.btn_verify = new System.Windows.Forms.Button();
            this.txtDestFilePath = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnSrcFile = new System.Windows.Forms.Button();
            this.txtSrcFilePath = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.gb3 = new System.Windows.Forms.GroupBox();
            this.tv_asn = new System.Windows.Forms.TreeView();
            this.imageListDataType = new System.Windows.Forms.ImageList(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txt_xml = new System.Windows.Forms.TextBox();
            this.btn_readseseal = new System.Windows.Forms.Button();
            this.gb2.SuspendLayout();
            this.gb3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb2
            // 
            this.gb2.Controls.Add(this.btn_readseseal);
            this.gb2.Controls.Add(this.btn_verify_password);
            this.gb2.Controls.Add(this.btn_seseal);
            this.gb2.Controls.Add(this.label1);
            this.gb2.Controls.Add(this.btn_desFile);
            this.gb2.Controls.Add(this.btn_sign);
            this.gb2.Controls.Add(this.btn_verify);
            this.gb2.Controls.Add(this.txtDestFilePath);
            this.gb2.Controls.Add(this.label8);
            this.gb2.Controls.Add(this.btnSrcFile);
            this.gb2.Controls.Add(this.txtSrcFilePath);
            this.gb2.Controls.Add(this.label7);
            this.gb2.Location = new System.Drawing.Point(11, 28);
            this.gb2.Name = "gb2";
            this.gb2.Size = new System.Drawing.Size(340, 250);
            this.gb2.TabIndex = 3;
            this.gb2.TabStop = false;
            this.gb2.Text = "文件签名";
            // 
            // btn_verify_password
            // 
            this.btn_verify_password.Location = new System.Drawing.Point(11, 103);
            this.btn_verify_password.Name = "btn_verify_password";
            this.btn_verify_password.Size = new System.Drawing.Size(65, 23);
            this.btn_verify_password.TabIndex = 19;
            this.btn_verify_password.Text = "验证密码";
            this.btn_verify_password.UseVisualStyleBackColor = true;
            this.btn_verify_password.Click += new System.EventHandler(this.btn_verify_password_Click);
            // 
            // btn_seseal
            // 
            this.btn_seseal.Location = new System.Drawing.Point(141, 218);
            this.btn_seseal.Name = "btn_seseal";
            this.btn_seseal.Size = new System.Drawing.Size(75, 23);
            this.btn_seseal.TabIndex = 18;
            this.btn_seseal.Text = "选择文件";
            this.btn_seseal.UseVisualStyleBackColor = true;
            this.btn_seseal.Click += new System.EventHandler(this.btn_seseal_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 224);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 12);
            this.label1.TabIndex = 16;
            this.label1.Text = "电子印章ASN.1文件";
            // 
            // btn_desFile
            // 
            this.btn_desFile.Location = new System.Drawing.Point(141, 155);
            this.btn_desFile.Name = "btn_desFile";
            this.btn_desFile.Size = new System.Drawing.Size(75, 23);
            this.btn_desFile.TabIndex = 15;
            this.btn_desFile.Text = "选择文件";
            this.btn_desFile.UseVisualStyleBackColor = true;
            this.btn_desFile.Click += new System.EventHandler(this.btn_desFile_Click);
            // 
            // btn_sign
            // 
            this.btn_sign.Location = new System.Drawing.Point(85, 103);
            this.btn_sign.Name = "btn_sign";
            this.btn_sign.Size = new System.Drawing.Size(58, 23);
            this.btn_sign.TabIndex = 14;
            this.btn_sign.Text = "签名";
            this.btn_sign.UseVisualStyleBackColor = true;
            this.btn_sign.Click += new System.EventHandler(this.btn_sign_Click);
            // 
            // btn_verify
            // 
            this.btn_verify.Location = new System.Drawing.Point(158, 103);
            this.btn_verify.Name = "btn_verify";
            this.btn_verify.Size = new System.Drawing.Size(58, 23);
            this.btn_verify.TabIndex = 13;
            this.btn_verify.Text = "验签";
            this.btn_verify.UseVisualStyleBackColor = true;
            this.btn_verify.Click += new System.EventHandler(this.btn_verify_Click);
            // 
            // txtDestFilePath
            // 
            this.txtDestFilePath.Enabled = false;
            this.txtDestFilePath.Location = new System.Drawing.Point(16, 184);
            this.txtDestFilePath.Name = "txtDestFilePath";
            this.txtDestFilePath.Size = new System.Drawing.Size(307, 21);
            this.txtDestFilePath.TabIndex = 11;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(14, 161);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(107, 12);
            this.label8.TabIndex = 10;
            this.label8.Text = "电子签章ASN.1文件";
            // 
            // btnSrcFile
            // 
            this.btnSrcFile.Location = new System.Drawing.Point(141, 20);
            this.btnSrcFile.Name = "btnSrcFile";
            this.btnSrcFile.Size = new System.Drawing.Size(75, 23);
            this.btnSrcFile.TabIndex = 9;
            this.btnSrcFile.Text = "选择文件";
            this.btnSrcFile.UseVisualStyleBackColor = true;
            this.btnSrcFile.Click += new System.EventHandler(this.btnFile_Click);
            // 
            // txtSrcFilePath
            // 
            this.txtSrcFilePath.Enabled = false;
            this.txtSrcFilePath.Location = new System.Drawing.Point(11, 49);
            this.txtSrcFilePath.Name = "txtSrcFilePath";
            this.txtSrcFilePath.Size = new System.Drawing.Size(315, 21);
            this.txtSrcFilePath.TabIndex = 8;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(11, 27);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(65, 12);
            this.label7.TabIndex = 7;
            this.label7.Text = "源文件地址";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // gb3
            // 
            this.gb3.Controls.Add(this.tv_asn);
            this.gb3.Location = new System.Drawing.Point(11, 284);
            this.gb3.Name = "gb3";
            this.gb3.Size = new System.Drawing.Size(802, 344);
            this.gb3.TabIndex = 5;
            this.gb3.TabStop = false;
            this.gb3.Text = "ASN.1预览";
            // 
            // tv_asn
            // 
            this.tv_asn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tv_asn.ImageIndex = 0;
            this.tv_asn.ImageList = this.imageListDataType;
            this.tv_asn.Location = new System.Drawing.Point(3, 17);
            this.tv_asn.Name = "tv_asn";
            this.tv_asn.SelectedImageIndex = 0;
            this.tv_asn.Size = new System.Drawing.Size(796, 324);
            this.tv_asn.TabIndex = 0;
            // 
            // imageListDataType
            // 
            this.imageListDataType.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDataType.ImageStream")));
            this.imageListDataType.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListDataType.Images.SetKeyName(0, "");
            this.imageListDataType.Images.SetKeyName(1, "");
            this.imageListDataType.Images.SetKeyName(2, "");
            this.imageListDataType.Images.SetKeyName(3, "");
            this.imageListDataType.Images.SetKeyName(4, "");
            this.imageListDataType.Images.SetKeyName(5, "");
            this.imageListDataType.Images.SetKeyName(6, "");
            this.imageListDataType.Images.SetKeyName(7, "");
            this.imageListDataType.Images.SetKeyName(8, "");
            this.imageListDataType.Images.SetKeyName(9, "");
            this.imageListDataType.Images.SetKeyName(10, "");
            this.imageListDataType.Images.SetKeyName(11, "");
            this.imageListDataType.Images.SetKeyName(12, "");
            this.imageListDataType.Images.SetKeyName(13, "");
            this.imageListDataType.Images.SetKeyName(14, "");
            this.imageListDataType.Images.SetKeyName(15, "");
            this.imageListDataType.Images.SetKeyName(16, "");
            this.imageListDataType.Images.SetKeyName(17, "");
            this.imageListDataType.Images.SetKeyName(18, "");
            this.imageListDataType.Images.SetKeyName(19, "");
            this.imageListDataType.Images.SetKeyName(20, "");
            this.imageListDataType.Images.SetKeyName(21, "");
            this.imageListDataType.Images.SetKeyName(22, "");
            this.imageListDataType.Images.SetKeyName(23, "");
            this.imageListDataType.Images.SetKeyName(24, "");
            this.imageListDataType.Images.SetKeyName(25, "");
            this.imageListDataType.Images.SetKeyName(26, "");
            this.imageListDataType.Images.SetKeyName(27, "");
            this.imageListDataType.Images.SetKeyName(28, "");
            this.imageListDataType.Images.SetKeyName(29, "");
            this.imageListDataType.Images.SetKeyName(30, "");
            this.imageListDataType.Images.SetKeyName(31, "");
            this.imageListDataType.Images.SetKeyName(32, "");
            this.imageListDataType.Images.SetKeyName(33, "");
            this.imageListDataType.Images.SetKeyName(34, "");
            this.imageListDataType.Images.SetKeyName(35, "");
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txt_xml);
            this.groupBox1.Location = new System.Drawing.Point(358, 28);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(455, 250);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "groupBox1";
            // 
            // txt_xml
            // 
            this.txt_xml.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_xml.Location = new System.Drawing.Point(3, 17);
            this.txt_xml.Multiline = true;
            this.txt_xml.Name = "txt_xml";
            this.txt_xml.Size = new System.Drawing.Size(449, 230);
            this.txt_xml.TabIndex = 0;
            // 
            // btn_readseseal
            // 
            this.btn_readseseal.Location = new System.Drawing.Point(222, 218);
            this.btn_readseseal.Name = "btn_readseseal";
            this.btn_readseseal.Size = new System.Drawing.Size(75, 23);
            this.btn_readseseal.TabIndex = 20;
            this.btn_readseseal.Text = "readkey";
            this.btn_readseseal.UseVisualStyleBackColor = true;
            this.btn_readseseal.Click += new System.EventHandler(this.btn_readseseal_Click);
            // 
            // frmSESealSignature
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(893, 641);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.gb2);
            this.Controls.Add(this.gb3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSESealSignature";
            this.ShowDrawIcon = false;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "电子签章工具";
            this.gb2.ResumeLayout(false);
            this.gb2.PerformLayout();
            this.gb3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        private void rdoDecFile_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void btn_sign_Click(object sender, EventArgs e)
        {
            // Without an existing source file the handler returns silently, with no message.
            if (!File.Exists(txtSrcFilePath.Text))
            {
                return;
            }
            try
            {
                // VerifyUsbKeyAuth returns JSON. Any Code other than "0" stops here. On success,
                // DevName, CspName and ContainerName name the key device and container that the
                // later calls need.
                JObject jAuth = (JObject)JsonConvert.DeserializeObject(SESealOper.VerifyUsbKeyAuth());
                if (jAuth == null || jAuth["Code"].ToString() != "0")
                {
                    return;
                }
                string DevName = jAuth["DevName"].ToString();
                string CspName = jAuth["CspName"].ToString();
                string ContainerName = jAuth["ContainerName"].ToString();
                // The whole source file is read into memory. Its length is cast to int, so this
                // path handles files only up to int.MaxValue bytes.
                using (FileStream fs = new FileStream(txtSrcFilePath.Text, FileMode.Open, FileAccess.Read))
                {
                    byte[] sourceData2 = new byte[fs.Length];
                    fs.Read(sourceData2, 0, (int)fs.Length);

                    #region 验证印章所有者加密证书
                    // The seal on the key is checked before anything is signed. A failed check
                    // shows the Reason and returns, so no signature file is written.
                    JObject jVerify = (JObject)JsonConvert.DeserializeObject(SESealOper.SESeal_VerifySESeal_byKey(DevName, CspName, ContainerName));
                    if (jVerify == null || jVerify["Code"].ToString() != "0")
                    {
                        MessageBox.Show("Jh_Signature:读取验证电子印章失败:" + jVerify["Reason"].ToString());
                        return;
                    }
                    #endregion

                    #region 签名
                    // The reply's Data field is Base64. Decoded, it is the signature structure
                    // that is written out as-is.
                    jAuth = (JObject)JsonConvert.DeserializeObject(SESealOper.SESealSign_Signature(DevName, CspName, ContainerName, sourceData2, sourceData2.Length));
                    if (jAuth == null || jAuth["Code"].ToString() != "0")
                    {
                        return;
                    }
                    string DataSign = jAuth["Data"].ToString();
                    byte[] signdata = Convert.FromBase64String(DataSign);
                    #endregion

                    #region 生成SESSignature序列
                    // FileMode.CreateNew throws if the file exists, so any earlier signature at
                    // this path is deleted first.
                    if (File.Exists(this.txtDestFilePath.Text))
                    {
                        File.Delete(this.txtDestFilePath.Text);
                    }
                    using (FileStream fsOut = new FileStream(this.txtDestFilePath.Text, FileMode.CreateNew))
                    {
                        fsOut.Write(signdata, 0, signdata.Length);

                        byte[] xmlDataTemp = new byte[1024 * 64];
                        // The native parser writes XML into the zero-filled 64 KB buffer through a
                        // reference to its first byte. Output longer than the buffer has no room.
                        CardApi.SESealParse_SESignatureDataASNToXml(signdata, signdata.Length, ref xmlDataTemp[0]);
                        // A one-element char array holds '\0', so Trim strips the unused zero
                        // bytes left at the end of the buffer, turning them into an empty tail
                        // rather than NUL characters in the text box.
                        char[] trim = new char[1];
                        string xmlString = System.Text.Encoding.UTF8.GetString(xmlDataTemp).Trim(trim);
                        this.txt_xml.Text = xmlString;
                    }

                    // Called after fsOut's using block has closed the stream, so the tree parser
                    // reads the fully written file from disk.
                    this.LoadAsnToTreeView(this.txtDestFilePath.Text);
                    #endregion
                }
            }
            catch (Exception err)
            {
                // Every exception in the flow, from file access to JSON and Base64 decoding, ends
                // here as a message box.
                MessageBox.Show(err.Message);
            }
        }

        private void btn_desFile_Click(object sender, EventArgs e)
        {
            this.openFileDialog1.Filter = "All files (*.*)|*.*|txt files (*.asn1)|*.asn1";
            this.openFileDialog1.FilterIndex = 2;
            this.openFileDialog1.RestoreDirectory = false;
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.txtDestFilePath.Text = this.openFileDialog1.FileName;
                // Drops the last five characters to get back the signed file. For example,
                // "report.doc.asn1" becomes "report.doc". A name without that suffix still loses
                // its last five characters.
                this.txtSrcFilePath.Text = this.openFileDialog1.FileName.Substring(0, this.openFileDialog1.FileName.Length - 5);
            }
            else
            {
                return;
            }

            if (!File.Exists(this.txtDestFilePath.Text))
            {
                return;
            }

            using (FileStream fs = new FileStream(this.txtDestFilePath.Text, FileMode.Open))
            {
                byte[] sourceData = new byte[fs.Length];
                fs.Read(sourceData, 0, (int)fs.Length);
                SESSignature.GetInstance(sourceData);

                // The signature is parsed twice. The 100 KB result feeds SESSignature.LoadByXML,
                // while the 64 KB result is what appears in txt_xml.
                byte[] xmlData = new byte[1024 * 100];
                CardApi.SESealParse_SESignatureDataASNToXml(sourceData, sourceData.Length, ref xmlData[0]);
                char[] trim = new char[1];
                string xmlString = System.Text.Encoding.UTF8.GetString(xmlData).Trim(trim);

                byte[] byteTemp = new byte[1024 * 64];
                CardApi.SESealParse_SESignatureDataASNToXml(sourceData, sourceData.Length, ref byteTemp[0]);
                char[] trimTemp = new char[1];
                string xmlStringTemp = System.Text.Encoding.UTF8.GetString(byteTemp).Trim(trimTemp);
                this.txt_xml.Text = xmlStringTemp;

                SESSignature sesSign = new SESSignature();
                sesSign.LoadByXML(xmlString, (System.Xml.XmlElement)null);
            }

            // The tree is built from the file path again, not from the bytes already read.
            LoadAsnToTreeView(this.txtDestFilePath.Text);
        }
        #region  load asn file
        //清除子节点
        public void ClearChildTreeNodes(TreeNodeCollection nodes) {
            for (int i = 0; i < nodes.Count; i++){
                ClearChildTreeNodes(nodes[i].Nodes);
                nodes[i].Nodes.Clear();
            }
            nodes.Clear();
        }
        //设置节点图片
        protected void SetNodeImgIndex(TreeNode node, ImgIndex i) {
            node.ImageIndex = (int)i;
            node.SelectedImageIndex = (int)i;
        }
        //通过标签设置节点图片
        public void SetNodeImgIndex(Asn1TreeNode node)
        {
            int tag = node.ANode.Tag;
            // The top two bits of a BER identifier are the tag class. Only universal tags (class
            // 0x00) reach the switch. For example, a context tag 0xA0 masks to 0x80 and gets the
            // CONTEXT_SPECIFIC icon.
            int tagType = tag & 0xC0;
            if (tagType == 0x80 || tagType == 0x40 ||
                tagType == 0xC0)
            {
                SetNodeImgIndex(node, ImgIndex.CONTEXT_SPECIFIC);
                return;
            }

            // The low five bits are the tag number with the constructed bit (0x20) removed. For
            // example, a SEQUENCE encoded as 0x30 masks to 0x10. A universal tag with no case here
            // falls to the default CONTEXT_SPECIFIC icon.
            switch (tag & 0x1F)
            {
                case 0x1: //BOOLEAN
                    SetNodeImgIndex(node, ImgIndex.BOOLEAN);
                    break;
                case 0x2: //INTEGER
                    SetNodeImgIndex(node, ImgIndex.INTEGER);
                    break;
                case 0x3: //BIT_STRING
                    SetNodeImgIndex(node, ImgIndex.BIT_STRING);
                    break;
                case 0x4: //OCTET_STRING
                    SetNodeImgIndex(node, ImgIndex.OCTET_STRING);
                    break;
                case 0x5: //TAG_NULL
                    SetNodeImgIndex(node, ImgIndex.TAG_NULL);
                    break;
                case 0x6: //OBJECT_IDENTIFIER
                    SetNodeImgIndex(node, ImgIndex.OBJECT_IDENTIFIER);
                    break;
                case 0xD: //RELATIVE_OID
                    SetNodeImgIndex(node, ImgIndex.RELATIVE_OID);
                    break;
                case 0x7: //OBJECT_DESCRIPTOR
                    SetNodeImgIndex(node, ImgIndex.OBJECT_IDENTIFIER);
                    break;
                case 0x8: //EXTERNAL
                    SetNodeImgIndex(node, ImgIndex.EXTERNAL);
                    break;
                case 0x9: //REAL
                    SetNodeImgIndex(node, ImgIndex.INTEGER);
                    break;
                case 0xA: //ENUMERATED
                    SetNodeImgIndex(node, ImgIndex.INTEGER);
                    break;
                case 0xC: //UTF8_STRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                case 0x10: //SEQUENCE
                    SetNodeImgIndex(node, ImgIndex.SEQUENCE);
                    break;
                case 0x11: //SET
                    SetNodeImgIndex(node, ImgIndex.SET);
                    break;
                case 0x12: //NUMERIC_STRING
                    SetNodeImgIndex(node, ImgIndex.NUMERIC_STRING);
                    break;
                case 0x13: //PRINTABLE_STRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                case 0x14: //T61_STRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                case 0x15: //VIDEOTEXT_STRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                case 0x16: //IA5_STRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                case 0x17: //UTC_TIME
                    SetNodeImgIndex(node, ImgIndex.UTC_TIME);
                    break;
                case 0x18: //GENERALIZED_TIME
                    SetNodeImgIndex(node, ImgIndex.UTC_TIME);
                    break;
                case 0x19: //GRAPHIC_STRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                case 0x1A: //VISIBLE_STRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                case 0x1B: //GENERAL_STRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                case 0x1C: //UNIVERSAL_STRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                case 0x1E: //BMPSTRING
                    SetNodeImgIndex(node, ImgIndex.UTF8_STRING);
                    break;
                default:
                    SetNodeImgIndex(node, ImgIndex.CONTEXT_SPECIFIC);
                    break;
            }
        }
        //构成子节点树
        private void BuildChildTreeNode(Asn1TreeNode tNode, uint mask)
        {
            SetNodeImgIndex(tNode);
            for (int i = 0; i < tNode.ANode.ChildNodeCount; i++)
            {
                Asn1TreeNode newNode = new Asn1TreeNode(tNode.ANode.GetChildNode(i), mask);
                tNode.Nodes.Add(newNode);
                BuildChildTreeNode(newNode, mask);
            }
        }
        //生成显示模式
        private uint GenMask()
        {
            // The five bits add up to a mask of 0x1F. The same value is used for building,
            // labelling and refreshing, so labels stay consistent.
            uint mask = 0;
            mask |= 0x1;
            mask |= 0x2;
            mask |= 0x4;
            mask |= 0x8;
            mask |= 0x10;

            return mask;
        }
        /// <summary>
        /// Rewrites the labels of the children from their Asn1Node and resets the icons. The caller
        /// sets the label of the node passed in.
        /// </summary>
        public void RefreshChildTreeNode(Asn1TreeNode node, uint mask)
        {
            SetNodeImgIndex(node);
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                node.Nodes[i].Text = ((Asn1TreeNode)node.Nodes[i]).ANode.GetLabel(mask);
                RefreshChildTreeNode((Asn1TreeNode)node.Nodes[i], mask);
            }
        }
        public void RefreshTreeView(TreeView treeView, uint mask)
        {
            // The tree is hidden while labels change. The finally block shows it again even after
            // the early return on an empty tree or an exception.
            treeView.Visible = false;
            try
            {
                if (treeView.Nodes.Count < 1)
                {
                    return;
                }
                Asn1TreeNode root = (Asn1TreeNode)treeView.Nodes[0];
                root.Text = root.ANode.GetLabel(mask);
                RefreshChildTreeNode(root, mask);
            }
            finally
            {
                treeView.Visible = true;
            }
        }
        //刷新asn1树
        private void RefreshTree()
        {
            // Keeps the Asn1Node behind the current selection so that the matching tree node can
            // be selected again once the labels are rebuilt.
            Asn1Node temp = null;
            if (this.tv_asn.SelectedNode != null)
            {
                temp = ((Asn1TreeNode)this.tv_asn.SelectedNode).ANode;
            }
            uint mask = GenMask();
            RefreshTreeView(this.tv_asn, mask);
            if (this.tv_asn.Nodes.Count > 0)
            {
                this.tv_asn.SelectedNode = null;
                // SearchTreeNode looks for the saved node under the root. If nothing is found,
                // including when no node was selected, the root is selected instead.
                this.tv_asn.SelectedNode = Asn1TreeNode.SearchTreeNode(this.tv_asn.Nodes[0], temp);
                if ((this.tv_asn.SelectedNode == null) &&
                    (this.tv_asn.Nodes.Count > 0))
                {
                    this.tv_asn.SelectedNode = this.tv_asn.Nodes[0];
                }
            }

            this.tv_asn.Focus();
        }
        //加载ASN1文件
        private void LoadAsnToTreeView(string fileName)
        {
            Asn1Parser tempParser = new Asn1Parser();
            // PEM text and raw binary files are loaded by different parser methods. Parse errors
            // are not caught here; they go up to the calling handler.
            if (Asn1Util.IsPemFormatedFile(fileName))
            {
                tempParser.LoadPemData(fileName);
            }
            else
            {
                tempParser.LoadData(fileName);
            }

            //build tree node
            this.tv_asn.Visible = false;
            try
            {
                // Clearing removes any tree from an earlier load, so only one root is ever present
                // and Nodes[0] is always the current document.
                ClearChildTreeNodes(this.tv_asn.Nodes);

                Asn1TreeNode root = new Asn1TreeNode(tempParser.RootNode, GenMask());
                root.ImageIndex = (int)ImgIndex.ROOT;
                root.SelectedImageIndex = (int)ImgIndex.ROOT_SELECTED;
                BuildChildTreeNode(root, GenMask());
                this.tv_asn.Nodes.Add(root);
                root.ExpandAll();

                this.tv_asn.SelectedNode = root;

                RefreshTree();

                if (tv_asn.Nodes != null)
                {
                    tv_asn.SelectedNode = tv_asn.Nodes[0];
                }
            }
            finally
            {
                this.tv_asn.Visible = true;
            }
        }
        #endregion

        private void btn_verify_Click(object sender, EventArgs e)
        {
            if (!File.Exists(txtSrcFilePath.Text))
            {
                return;
            }
            if (!File.Exists(txtDestFilePath.Text))
            {
                return;
            }
            // The source file is read whole and closed before the signature file is opened.
            FileStream fs = new FileStream(txtSrcFilePath.Text, FileMode.Open, FileAccess.Read);
            byte[] sourceData = new byte[fs.Length];
            fs.Read(sourceData, 0, (int)fs.Length);
            fs.Dispose();
            fs.Close();
            using (FileStream fs1 = new FileStream(txtDestFilePath.Text, FileMode.Open, FileAccess.Read))
            {
                byte[] detachedSignedData = new byte[fs1.Length];
                fs1.Read(detachedSignedData, 0, (int)fs1.Length);
                // The original bytes and the detached signature go to SESealSign_Verify, each with
                // its length. The success message appears only when Code is "0".
                JObject jVerify = (JObject)JsonConvert.DeserializeObject(SESealOper.SESealSign_Verify(sourceData, sourceData.Length, detachedSignedData, detachedSignedData.Length));
                if (jVerify == null || Convert.ToString(jVerify["Code"]) != "0")
                {
                    MessageBox.Show(jVerify == null ? "" : Convert.ToString(jVerify["Reason"]));
                    return;
                }
                MessageBox.Show("验证成功，签名有效");
            }

        }

        private void btn_seseal_Click(object sender, EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.Filter = "All files (*.*)|*.*|txt files (*.asn1)|*.asn1";
            if (fd.ShowDialog() == DialogResult.OK)
            {
                using (FileStream fs = new FileStream(fd.FileName, FileMode.Open, FileAccess.Read))
                {
                    long length = fs.Length;
                    byte[] bytes = new byte[length];
                    fs.Read(bytes, 0, (int)length);
                    // The seal file is sent as Base64. A failed check only shows a message. The
                    // tree is still loaded from the same file afterwards.
                    JObject jVerify = (JObject)JsonConvert.DeserializeObject(SESealOper.SESeal_VerifySESeal(Convert.ToBase64String(bytes)));
                    if (jVerify != null && jVerify["Code"].ToString() != "0")
                    {
                        MessageBox.Show("验证电子印章数据失败!");
                    }
                }
                LoadAsnToTreeView(fd.FileName);
            }
        }

        private void btn_seseal_verify_Click(object sender, EventArgs e)
        {
        }

        private void btn_verify_password_Click(object sender, EventArgs e)
        {
            using (Ukey ukey = new Ukey(true))
            {
                ukey.VerifyUserPin("");
            }
        }

        private void btn_readseseal_Click(object sender, EventArgs e)
        {
            using (Ukey ukey = new Ukey(true))
            {
                if (!ukey.IsOpenDev)
                {
                    MessageBox.Show("打开设备失败");
                    return;
                }
                byte[] data = new byte[1024 * 64];
                // length goes in as the buffer size (64 KB) and comes back as the number of bytes
                // read. Only that many bytes are copied out. A nonzero result means nothing was
                // read.
                int length = 1024 * 64;
                int result = ukey.ReadFileSESeal(data, ref length);
                if (result != 0)
                {
                    MessageBox.Show("Ukey电子印章不存在");
                    return;
                }
                byte[] dataToUse = new byte[length];
                Array.Copy(data, dataToUse, length);

                byte[] xmlDataTemp = new byte[1024 * 64];
                // The seal data uses the seal parser, not the signature parser used by the signing
                // handlers. The same zero-trim step follows.
                CardApi.SESealParse_SESealDataASNToXml(dataToUse, dataToUse.Length, ref xmlDataTemp[0]);
                char[] trim = new char[1];
                string xmlString = System.Text.Encoding.UTF8.GetString(xmlDataTemp).Trim(trim);
                this.txt_xml.Text = xmlString;
                if (File.Exists(tmpfilename))
                {
                    File.Delete(tmpfilename);
                }
                // The bytes are written to a file because the tree loader works from a path. The
                // delete just before this is needed because CreateNew fails on an existing file.
                using (FileStream fs = new FileStream(tmpfilename, FileMode.CreateNew, FileAccess.Write))
                {
                    fs.Write(dataToUse, 0, dataToUse.Length);
                }
                LoadAsnToTreeView(tmpfilename);
            }
        }
    }
}
