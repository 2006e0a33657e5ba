namespace Zalriza.SESeal
{
    partial class frmCertInfo
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.skinButton_import = new CCWin.SkinControl.SkinButton();
            this.skinButton_close = new CCWin.SkinControl.SkinButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lbl_certType = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lbl_cert_subject = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lbl_issue = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.lbl_certvaild = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.lbl_certsn = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.skinButton_loadCert = new CCWin.SkinControl.SkinButton();
            this.skinButton_detail = new CCWin.SkinControl.SkinButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.skinButton_Analyze = new CCWin.SkinControl.SkinButton();
            this.txt_pfxPasswd = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txt_pfxFileName = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.skinButton_importUKey = new CCWin.SkinControl.SkinButton();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // skinButton_import
            // 
            this.skinButton_import.BackColor = System.Drawing.Color.Transparent;
            this.skinButton_import.BaseColor = System.Drawing.Color.Silver;
            this.skinButton_import.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton_import.DownBack = null;
            this.skinButton_import.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.skinButton_import.Location = new System.Drawing.Point(287, 319);
            this.skinButton_import.MouseBack = null;
            this.skinButton_import.MouseBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.skinButton_import.Name = "skinButton_import";
            this.skinButton_import.NormlBack = null;
            this.skinButton_import.Size = new System.Drawing.Size(67, 28);
            this.skinButton_import.TabIndex = 5;
            this.skinButton_import.Text = "导入系统";
            this.skinButton_import.UseVisualStyleBackColor = false;
            this.skinButton_import.Click += new System.EventHandler(this.skinButton_import_Click);
            // 
            // skinButton_close
            // 
            this.skinButton_close.BackColor = System.Drawing.Color.Transparent;
            this.skinButton_close.BaseColor = System.Drawing.Color.Silver;
            this.skinButton_close.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton_close.DownBack = null;
            this.skinButton_close.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.skinButton_close.Location = new System.Drawing.Point(360, 319);
            this.skinButton_close.MouseBack = null;
            this.skinButton_close.MouseBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.skinButton_close.Name = "skinButton_close";
            this.skinButton_close.NormlBack = null;
            this.skinButton_close.Size = new System.Drawing.Size(67, 28);
            this.skinButton_close.TabIndex = 6;
            this.skinButton_close.Text = "关闭";
            this.skinButton_close.UseVisualStyleBackColor = false;
            this.skinButton_close.Click += new System.EventHandler(this.skinButton_close_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lbl_certType);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.lbl_cert_subject);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.lbl_issue);
            this.groupBox2.Controls.Add(this.label36);
            this.groupBox2.Controls.Add(this.lbl_certvaild);
            this.groupBox2.Controls.Add(this.label35);
            this.groupBox2.Controls.Add(this.lbl_certsn);
            this.groupBox2.Controls.Add(this.label33);
            this.groupBox2.Location = new System.Drawing.Point(7, 123);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(455, 190);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "证书信息";
            // 
            // lbl_certType
            // 
            this.lbl_certType.ForeColor = System.Drawing.Color.Black;
            this.lbl_certType.Location = new System.Drawing.Point(106, 154);
            this.lbl_certType.Name = "lbl_certType";
            this.lbl_certType.Size = new System.Drawing.Size(329, 25);
            this.lbl_certType.TabIndex = 200;
            this.lbl_certType.Text = "证书类型:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(6, 154);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(89, 18);
            this.label3.TabIndex = 199;
            this.label3.Text = "证书类型:";
            // 
            // lbl_cert_subject
            // 
            this.lbl_cert_subject.ForeColor = System.Drawing.Color.Black;
            this.lbl_cert_subject.Location = new System.Drawing.Point(106, 21);
            this.lbl_cert_subject.Name = "lbl_cert_subject";
            this.lbl_cert_subject.Size = new System.Drawing.Size(329, 25);
            this.lbl_cert_subject.TabIndex = 198;
            this.lbl_cert_subject.Text = "证书主题:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(6, 21);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 18);
            this.label2.TabIndex = 197;
            this.label2.Text = "证书主题:";
            // 
            // lbl_issue
            // 
            this.lbl_issue.ForeColor = System.Drawing.Color.Black;
            this.lbl_issue.Location = new System.Drawing.Point(106, 126);
            this.lbl_issue.Name = "lbl_issue";
            this.lbl_issue.Size = new System.Drawing.Size(329, 25);
            this.lbl_issue.TabIndex = 196;
            this.lbl_issue.Text = "证书颁发者:";
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.ForeColor = System.Drawing.Color.Black;
            this.label36.Location = new System.Drawing.Point(6, 126);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(107, 18);
            this.label36.TabIndex = 195;
            this.label36.Text = "证书颁发者:";
            // 
            // lbl_certvaild
            // 
            this.lbl_certvaild.ForeColor = System.Drawing.Color.Black;
            this.lbl_certvaild.Location = new System.Drawing.Point(106, 92);
            this.lbl_certvaild.Name = "lbl_certvaild";
            this.lbl_certvaild.Size = new System.Drawing.Size(329, 25);
            this.lbl_certvaild.TabIndex = 194;
            this.lbl_certvaild.Text = "证书有效期:";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.ForeColor = System.Drawing.Color.Black;
            this.label35.Location = new System.Drawing.Point(6, 92);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(107, 18);
            this.label35.TabIndex = 193;
            this.label35.Text = "证书有效期:";
            // 
            // lbl_certsn
            // 
            this.lbl_certsn.ForeColor = System.Drawing.Color.Black;
            this.lbl_certsn.Location = new System.Drawing.Point(106, 51);
            this.lbl_certsn.Name = "lbl_certsn";
            this.lbl_certsn.Size = new System.Drawing.Size(329, 25);
            this.lbl_certsn.TabIndex = 192;
            this.lbl_certsn.Text = "证书序列号:";
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.ForeColor = System.Drawing.Color.Black;
            this.label33.Location = new System.Drawing.Point(6, 51);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(107, 18);
            this.label33.TabIndex = 191;
            this.label33.Text = "证书序列号:";
            // 
            // skinButton_loadCert
            // 
            this.skinButton_loadCert.BackColor = System.Drawing.Color.Transparent;
            this.skinButton_loadCert.BaseColor = System.Drawing.Color.Silver;
            this.skinButton_loadCert.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton_loadCert.DownBack = null;
            this.skinButton_loadCert.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.skinButton_loadCert.Location = new System.Drawing.Point(353, 19);
            this.skinButton_loadCert.MouseBack = null;
            this.skinButton_loadCert.MouseBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.skinButton_loadCert.Name = "skinButton_loadCert";
            this.skinButton_loadCert.NormlBack = null;
            this.skinButton_loadCert.Size = new System.Drawing.Size(39, 51);
            this.skinButton_loadCert.TabIndex = 8;
            this.skinButton_loadCert.Text = "选择";
            this.skinButton_loadCert.UseVisualStyleBackColor = false;
            this.skinButton_loadCert.Click += new System.EventHandler(this.skinButton_loadCert_Click);
            // 
            // skinButton_detail
            // 
            this.skinButton_detail.BackColor = System.Drawing.Color.Transparent;
            this.skinButton_detail.BaseColor = System.Drawing.Color.Silver;
            this.skinButton_detail.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton_detail.DownBack = null;
            this.skinButton_detail.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.skinButton_detail.Location = new System.Drawing.Point(141, 319);
            this.skinButton_detail.MouseBack = null;
            this.skinButton_detail.MouseBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.skinButton_detail.Name = "skinButton_detail";
            this.skinButton_detail.NormlBack = null;
            this.skinButton_detail.Size = new System.Drawing.Size(67, 28);
            this.skinButton_detail.TabIndex = 9;
            this.skinButton_detail.Text = "详细信息";
            this.skinButton_detail.UseVisualStyleBackColor = false;
            this.skinButton_detail.Click += new System.EventHandler(this.skinButton_detail_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.skinButton_Analyze);
            this.groupBox1.Controls.Add(this.txt_pfxPasswd);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txt_pfxFileName);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.skinButton_loadCert);
            this.groupBox1.Location = new System.Drawing.Point(7, 40);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(455, 77);
            this.groupBox1.TabIndex = 201;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "证书文件";
            // 
            // skinButton_Analyze
            // 
            this.skinButton_Analyze.BackColor = System.Drawing.Color.Transparent;
            this.skinButton_Analyze.BaseColor = System.Drawing.Color.Silver;
            this.skinButton_Analyze.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton_Analyze.DownBack = null;
            this.skinButton_Analyze.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.skinButton_Analyze.Location = new System.Drawing.Point(398, 19);
            this.skinButton_Analyze.MouseBack = null;
            this.skinButton_Analyze.MouseBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.skinButton_Analyze.Name = "skinButton_Analyze";
            this.skinButton_Analyze.NormlBack = null;
            this.skinButton_Analyze.Size = new System.Drawing.Size(43, 51);
            this.skinButton_Analyze.TabIndex = 195;
            this.skinButton_Analyze.Text = "解析";
            this.skinButton_Analyze.UseVisualStyleBackColor = false;
            this.skinButton_Analyze.Click += new System.EventHandler(this.skinButton_Analyze_Click);
            // 
            // txt_pfxPasswd
            // 
            this.txt_pfxPasswd.Location = new System.Drawing.Point(101, 42);
            this.txt_pfxPasswd.Name = "txt_pfxPasswd";
            this.txt_pfxPasswd.Size = new System.Drawing.Size(243, 28);
            this.txt_pfxPasswd.TabIndex = 194;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(6, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 18);
            this.label1.TabIndex = 193;
            this.label1.Text = "证书密码:";
            // 
            // txt_pfxFileName
            // 
            this.txt_pfxFileName.Location = new System.Drawing.Point(101, 19);
            this.txt_pfxFileName.Name = "txt_pfxFileName";
            this.txt_pfxFileName.Size = new System.Drawing.Size(243, 28);
            this.txt_pfxFileName.TabIndex = 192;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.ForeColor = System.Drawing.Color.Black;
            this.label12.Location = new System.Drawing.Point(6, 21);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(89, 18);
            this.label12.TabIndex = 191;
            this.label12.Text = "文件路径:";
            // 
            // skinButton_importUKey
            // 
            this.skinButton_importUKey.BackColor = System.Drawing.Color.Transparent;
            this.skinButton_importUKey.BaseColor = System.Drawing.Color.Silver;
            this.skinButton_importUKey.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton_importUKey.DownBack = null;
            this.skinButton_importUKey.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.skinButton_importUKey.Location = new System.Drawing.Point(214, 319);
            this.skinButton_importUKey.MouseBack = null;
            this.skinButton_importUKey.MouseBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.skinButton_importUKey.Name = "skinButton_importUKey";
            this.skinButton_importUKey.NormlBack = null;
            this.skinButton_importUKey.Size = new System.Drawing.Size(67, 28);
            this.skinButton_importUKey.TabIndex = 202;
            this.skinButton_importUKey.Text = "导入UKey";
            this.skinButton_importUKey.UseVisualStyleBackColor = false;
            this.skinButton_importUKey.Click += new System.EventHandler(this.skinButton_importUKey_Click);
            // 
            // frmCertInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(469, 358);
            this.Controls.Add(this.skinButton_importUKey);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.skinButton_detail);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.skinButton_close);
            this.Controls.Add(this.skinButton_import);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCertInfo";
            this.ShowDrawIcon = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "软件证书导入";
            this.Load += new System.EventHandler(this.frmCertInfo_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private CCWin.SkinControl.SkinButton skinButton_import;
        private CCWin.SkinControl.SkinButton skinButton_close;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lbl_cert_subject;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbl_issue;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label lbl_certvaild;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.Label lbl_certsn;
        private System.Windows.Forms.Label label33;
        private CCWin.SkinControl.SkinButton skinButton_loadCert;
        private CCWin.SkinControl.SkinButton skinButton_detail;
        private System.Windows.Forms.Label lbl_certType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox1;
        private CCWin.SkinControl.SkinButton skinButton_Analyze;
        private System.Windows.Forms.TextBox txt_pfxPasswd;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txt_pfxFileName;
        private System.Windows.Forms.Label label12;
        private CCWin.SkinControl.SkinButton skinButton_importUKey;
    }
}
