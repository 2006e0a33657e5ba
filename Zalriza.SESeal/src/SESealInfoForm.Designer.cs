namespace Zalriza.SESeal
{
    partial class SESealInfoForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.dtp_make_phyApprDate = new System.Windows.Forms.DateTimePicker();
            this.txt_make_orgCodeCert = new System.Windows.Forms.TextBox();
            this.txt_make_physealsize = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.txt_make_phyApprDept = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.txt_make_enterprise = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.txt_make_physealname = new System.Windows.Forms.TextBox();
            this.label28 = new System.Windows.Forms.Label();
            this.txt_make_legalPerson = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.txt_make_physealcode = new System.Windows.Forms.TextBox();
            this.label30 = new System.Windows.Forms.Label();
            this.btn_loadAuthSESeal = new System.Windows.Forms.Button();
            this.btn_make = new System.Windows.Forms.Button();
            this.pic_make_sealImg = new System.Windows.Forms.PictureBox();
            this.label21 = new System.Windows.Forms.Label();
            this.txt_make_sesealcode = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.txt_make_sesealname = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.txt_make_certSubject = new System.Windows.Forms.TextBox();
            this.btn_make_certInfo = new System.Windows.Forms.Button();
            this.label31 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dtp_make_validStart = new System.Windows.Forms.DateTimePicker();
            this.dtp_make_validEnd = new System.Windows.Forms.DateTimePicker();
            this.txt_sealtype = new System.Windows.Forms.TextBox();
            this.btn_close = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lbl_info = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_make_sealImg)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.dtp_make_phyApprDate);
            this.groupBox2.Controls.Add(this.txt_make_orgCodeCert);
            this.groupBox2.Controls.Add(this.txt_make_physealsize);
            this.groupBox2.Controls.Add(this.label23);
            this.groupBox2.Controls.Add(this.label24);
            this.groupBox2.Controls.Add(this.label25);
            this.groupBox2.Controls.Add(this.txt_make_phyApprDept);
            this.groupBox2.Controls.Add(this.label26);
            this.groupBox2.Controls.Add(this.txt_make_enterprise);
            this.groupBox2.Controls.Add(this.label27);
            this.groupBox2.Controls.Add(this.txt_make_physealname);
            this.groupBox2.Controls.Add(this.label28);
            this.groupBox2.Controls.Add(this.txt_make_legalPerson);
            this.groupBox2.Controls.Add(this.label29);
            this.groupBox2.Controls.Add(this.txt_make_physealcode);
            this.groupBox2.Controls.Add(this.label30);
            this.groupBox2.Location = new System.Drawing.Point(12, 200);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(447, 183);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "物理印章信息";
            // 
            // dtp_make_phyApprDate
            // 
            this.dtp_make_phyApprDate.Location = new System.Drawing.Point(294, 152);
            this.dtp_make_phyApprDate.Name = "dtp_make_phyApprDate";
            this.dtp_make_phyApprDate.Size = new System.Drawing.Size(140, 21);
            this.dtp_make_phyApprDate.TabIndex = 13;
            this.dtp_make_phyApprDate.Visible = false;
            // 
            // txt_make_orgCodeCert
            // 
            this.txt_make_orgCodeCert.Location = new System.Drawing.Point(92, 121);
            this.txt_make_orgCodeCert.Name = "txt_make_orgCodeCert";
            this.txt_make_orgCodeCert.Size = new System.Drawing.Size(342, 21);
            this.txt_make_orgCodeCert.TabIndex = 15;
            // 
            // txt_make_physealsize
            // 
            this.txt_make_physealsize.Location = new System.Drawing.Point(361, 40);
            this.txt_make_physealsize.Name = "txt_make_physealsize";
            this.txt_make_physealsize.Size = new System.Drawing.Size(72, 21);
            this.txt_make_physealsize.TabIndex = 8;
            this.txt_make_physealsize.Text = "40X40";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(242, 43);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(119, 12);
            this.label23.TabIndex = 16;
            this.label23.Text = "印章大小(例:40X40):";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(5, 123);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(83, 12);
            this.label24.TabIndex = 14;
            this.label24.Text = "统一信用代码:";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(228, 154);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(59, 12);
            this.label25.TabIndex = 12;
            this.label25.Text = "审批日期:";
            this.label25.Visible = false;
            // 
            // txt_make_phyApprDept
            // 
            this.txt_make_phyApprDept.Location = new System.Drawing.Point(92, 151);
            this.txt_make_phyApprDept.Name = "txt_make_phyApprDept";
            this.txt_make_phyApprDept.Size = new System.Drawing.Size(112, 21);
            this.txt_make_phyApprDept.TabIndex = 12;
            this.txt_make_phyApprDept.Text = "地方";
            this.txt_make_phyApprDept.Visible = false;
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(5, 154);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(59, 12);
            this.label26.TabIndex = 10;
            this.label26.Text = "审批机关:";
            this.label26.Visible = false;
            // 
            // txt_make_enterprise
            // 
            this.txt_make_enterprise.Enabled = false;
            this.txt_make_enterprise.Location = new System.Drawing.Point(92, 94);
            this.txt_make_enterprise.Name = "txt_make_enterprise";
            this.txt_make_enterprise.ReadOnly = true;
            this.txt_make_enterprise.Size = new System.Drawing.Size(177, 21);
            this.txt_make_enterprise.TabIndex = 10;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(5, 97);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(59, 12);
            this.label27.TabIndex = 8;
            this.label27.Text = "所属企业:";
            // 
            // txt_make_physealname
            // 
            this.txt_make_physealname.Location = new System.Drawing.Point(92, 67);
            this.txt_make_physealname.Name = "txt_make_physealname";
            this.txt_make_physealname.Size = new System.Drawing.Size(342, 21);
            this.txt_make_physealname.TabIndex = 9;
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(5, 70);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(83, 12);
            this.label28.TabIndex = 6;
            this.label28.Text = "物理印章名称:";
            // 
            // txt_make_legalPerson
            // 
            this.txt_make_legalPerson.Location = new System.Drawing.Point(329, 95);
            this.txt_make_legalPerson.Name = "txt_make_legalPerson";
            this.txt_make_legalPerson.Size = new System.Drawing.Size(105, 21);
            this.txt_make_legalPerson.TabIndex = 11;
            this.txt_make_legalPerson.Text = "地方";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(288, 98);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(35, 12);
            this.label29.TabIndex = 4;
            this.label29.Text = "法人:";
            // 
            // txt_make_physealcode
            // 
            this.txt_make_physealcode.Location = new System.Drawing.Point(92, 40);
            this.txt_make_physealcode.Name = "txt_make_physealcode";
            this.txt_make_physealcode.Size = new System.Drawing.Size(112, 21);
            this.txt_make_physealcode.TabIndex = 7;
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(5, 43);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(83, 12);
            this.label30.TabIndex = 2;
            this.label30.Text = "物理印章编码:";
            // 
            // btn_loadAuthSESeal
            // 
            this.btn_loadAuthSESeal.Location = new System.Drawing.Point(473, 348);
            this.btn_loadAuthSESeal.Name = "btn_loadAuthSESeal";
            this.btn_loadAuthSESeal.Size = new System.Drawing.Size(68, 31);
            this.btn_loadAuthSESeal.TabIndex = 16;
            this.btn_loadAuthSESeal.Text = "加载授权";
            this.btn_loadAuthSESeal.UseVisualStyleBackColor = true;
            this.btn_loadAuthSESeal.Click += new System.EventHandler(this.btn_loadAuthSESeal_Click);
            // 
            // btn_make
            // 
            this.btn_make.Location = new System.Drawing.Point(548, 348);
            this.btn_make.Name = "btn_make";
            this.btn_make.Size = new System.Drawing.Size(68, 31);
            this.btn_make.TabIndex = 15;
            this.btn_make.Text = "制作";
            this.btn_make.UseVisualStyleBackColor = true;
            this.btn_make.Click += new System.EventHandler(this.btn_make_Click);
            // 
            // pic_make_sealImg
            // 
            this.pic_make_sealImg.Location = new System.Drawing.Point(465, 129);
            this.pic_make_sealImg.Name = "pic_make_sealImg";
            this.pic_make_sealImg.Size = new System.Drawing.Size(225, 209);
            this.pic_make_sealImg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pic_make_sealImg.TabIndex = 1;
            this.pic_make_sealImg.TabStop = false;
            this.pic_make_sealImg.Click += new System.EventHandler(this.pic_make_sealImg_Click);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(5, 41);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(83, 12);
            this.label21.TabIndex = 0;
            this.label21.Text = "电子印章编码:";
            // 
            // txt_make_sesealcode
            // 
            this.txt_make_sesealcode.Enabled = false;
            this.txt_make_sesealcode.Location = new System.Drawing.Point(94, 38);
            this.txt_make_sesealcode.Name = "txt_make_sesealcode";
            this.txt_make_sesealcode.ReadOnly = true;
            this.txt_make_sesealcode.Size = new System.Drawing.Size(205, 21);
            this.txt_make_sesealcode.TabIndex = 1;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(5, 68);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(83, 12);
            this.label20.TabIndex = 2;
            this.label20.Text = "电子印章名称:";
            // 
            // txt_make_sesealname
            // 
            this.txt_make_sesealname.Enabled = false;
            this.txt_make_sesealname.Location = new System.Drawing.Point(94, 65);
            this.txt_make_sesealname.Name = "txt_make_sesealname";
            this.txt_make_sesealname.ReadOnly = true;
            this.txt_make_sesealname.Size = new System.Drawing.Size(339, 21);
            this.txt_make_sesealname.TabIndex = 3;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(5, 95);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(47, 12);
            this.label19.TabIndex = 4;
            this.label19.Text = "有效期:";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(224, 95);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(17, 12);
            this.label18.TabIndex = 7;
            this.label18.Text = "至";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(5, 122);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(59, 12);
            this.label17.TabIndex = 8;
            this.label17.Text = "证书主题:";
            // 
            // txt_make_certSubject
            // 
            this.txt_make_certSubject.Enabled = false;
            this.txt_make_certSubject.Location = new System.Drawing.Point(94, 119);
            this.txt_make_certSubject.Multiline = true;
            this.txt_make_certSubject.Name = "txt_make_certSubject";
            this.txt_make_certSubject.ReadOnly = true;
            this.txt_make_certSubject.Size = new System.Drawing.Size(205, 39);
            this.txt_make_certSubject.TabIndex = 6;
            // 
            // btn_make_certInfo
            // 
            this.btn_make_certInfo.Location = new System.Drawing.Point(305, 119);
            this.btn_make_certInfo.Name = "btn_make_certInfo";
            this.btn_make_certInfo.Size = new System.Drawing.Size(76, 20);
            this.btn_make_certInfo.TabIndex = 10;
            this.btn_make_certInfo.Text = "查看证书";
            this.btn_make_certInfo.UseVisualStyleBackColor = true;
            this.btn_make_certInfo.Click += new System.EventHandler(this.btn_make_certInfo_Click);
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(305, 41);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(35, 12);
            this.label31.TabIndex = 20;
            this.label31.Text = "类型:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dtp_make_validStart);
            this.groupBox1.Controls.Add(this.dtp_make_validEnd);
            this.groupBox1.Controls.Add(this.txt_sealtype);
            this.groupBox1.Controls.Add(this.label31);
            this.groupBox1.Controls.Add(this.btn_make_certInfo);
            this.groupBox1.Controls.Add(this.txt_make_certSubject);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Controls.Add(this.txt_make_sesealname);
            this.groupBox1.Controls.Add(this.label20);
            this.groupBox1.Controls.Add(this.txt_make_sesealcode);
            this.groupBox1.Controls.Add(this.label21);
            this.groupBox1.Location = new System.Drawing.Point(12, 30);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(447, 164);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "电子印章信息";
            // 
            // dtp_make_validStart
            // 
            this.dtp_make_validStart.Enabled = false;
            this.dtp_make_validStart.Location = new System.Drawing.Point(94, 92);
            this.dtp_make_validStart.Name = "dtp_make_validStart";
            this.dtp_make_validStart.Size = new System.Drawing.Size(124, 21);
            this.dtp_make_validStart.TabIndex = 4;
            // 
            // dtp_make_validEnd
            // 
            this.dtp_make_validEnd.Enabled = false;
            this.dtp_make_validEnd.Location = new System.Drawing.Point(247, 92);
            this.dtp_make_validEnd.Name = "dtp_make_validEnd";
            this.dtp_make_validEnd.Size = new System.Drawing.Size(114, 21);
            this.dtp_make_validEnd.TabIndex = 5;
            // 
            // txt_sealtype
            // 
            this.txt_sealtype.Enabled = false;
            this.txt_sealtype.Location = new System.Drawing.Point(346, 38);
            this.txt_sealtype.Name = "txt_sealtype";
            this.txt_sealtype.ReadOnly = true;
            this.txt_sealtype.Size = new System.Drawing.Size(88, 21);
            this.txt_sealtype.TabIndex = 2;
            // 
            // btn_close
            // 
            this.btn_close.Location = new System.Drawing.Point(622, 348);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(68, 31);
            this.btn_close.TabIndex = 18;
            this.btn_close.Text = "关闭";
            this.btn_close.UseVisualStyleBackColor = true;
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(471, 108);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 12);
            this.label1.TabIndex = 22;
            this.label1.Text = "印章图像:";
            // 
            // lbl_info
            // 
            this.lbl_info.ForeColor = System.Drawing.Color.Red;
            this.lbl_info.Location = new System.Drawing.Point(471, 29);
            this.lbl_info.Name = "lbl_info";
            this.lbl_info.Size = new System.Drawing.Size(219, 79);
            this.lbl_info.TabIndex = 23;
            this.lbl_info.Text = "操作提示：\r\n1、加载授权;\r\n2、点击印章图像，加载图像;\r\n3、点击制作，制作电子印章;";
            // 
            // SESealInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(702, 390);
            this.Controls.Add(this.lbl_info);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_close);
            this.Controls.Add(this.btn_loadAuthSESeal);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btn_make);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.pic_make_sealImg);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SESealInfoForm";
            this.ShowDrawIcon = false;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "电子印章信息";
            this.Load += new System.EventHandler(this.SESealInfoForm_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_make_sealImg)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
