namespace Zalriza.SESeal
{
    partial class frmDigitalEnvelope
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox gb2;
        private System.Windows.Forms.TextBox txtSrcFilePath;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnSrcFile;
        private System.Windows.Forms.TextBox txtEncFilePath;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox chkIsDel;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rdoRSA;
        private System.Windows.Forms.RadioButton rdoSM2;
        private System.Windows.Forms.GroupBox gb3;
        private System.Windows.Forms.Button btnDec;
        private System.Windows.Forms.TextBox txtDecData;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtDecSrcData;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button btn_desFile;
        private System.Windows.Forms.Button button4;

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
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rdoRSA = new System.Windows.Forms.RadioButton();
            this.rdoSM2 = new System.Windows.Forms.RadioButton();
            this.gb2 = new System.Windows.Forms.GroupBox();
            this.btn_desFile = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.chkIsDel = new System.Windows.Forms.CheckBox();
            this.button2 = new System.Windows.Forms.Button();
            this.txtEncFilePath = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnSrcFile = new System.Windows.Forms.Button();
            this.txtSrcFilePath = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.gb3 = new System.Windows.Forms.GroupBox();
            this.btnDec = new System.Windows.Forms.Button();
            this.txtDecData = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtDecSrcData = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.button4 = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.gb2.SuspendLayout();
            this.gb3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rdoRSA);
            this.groupBox2.Controls.Add(this.rdoSM2);
            this.groupBox2.Location = new System.Drawing.Point(11, 28);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(724, 55);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "密码算法";
            // 
            // rdoRSA
            // 
            this.rdoRSA.AutoSize = true;
            this.rdoRSA.Checked = true;
            this.rdoRSA.Location = new System.Drawing.Point(16, 22);
            this.rdoRSA.Name = "rdoRSA";
            this.rdoRSA.Size = new System.Drawing.Size(41, 16);
            this.rdoRSA.TabIndex = 0;
            this.rdoRSA.TabStop = true;
            this.rdoRSA.Text = "RSA";
            this.rdoRSA.UseVisualStyleBackColor = true;
            // 
            // rdoSM2
            // 
            this.rdoSM2.AutoSize = true;
            this.rdoSM2.Location = new System.Drawing.Point(108, 22);
            this.rdoSM2.Name = "rdoSM2";
            this.rdoSM2.Size = new System.Drawing.Size(41, 16);
            this.rdoSM2.TabIndex = 1;
            this.rdoSM2.Text = "SM2";
            this.rdoSM2.UseVisualStyleBackColor = true;
            // 
            // gb2
            // 
            this.gb2.Controls.Add(this.btn_desFile);
            this.gb2.Controls.Add(this.button1);
            this.gb2.Controls.Add(this.chkIsDel);
            this.gb2.Controls.Add(this.button2);
            this.gb2.Controls.Add(this.txtEncFilePath);
            this.gb2.Controls.Add(this.label8);
            this.gb2.Controls.Add(this.btnSrcFile);
            this.gb2.Controls.Add(this.txtSrcFilePath);
            this.gb2.Controls.Add(this.label7);
            this.gb2.Location = new System.Drawing.Point(12, 260);
            this.gb2.Name = "gb2";
            this.gb2.Size = new System.Drawing.Size(723, 113);
            this.gb2.TabIndex = 3;
            this.gb2.TabStop = false;
            this.gb2.Text = "文件信封";
            // 
            // btn_desFile
            // 
            this.btn_desFile.Location = new System.Drawing.Point(509, 25);
            this.btn_desFile.Name = "btn_desFile";
            this.btn_desFile.Size = new System.Drawing.Size(75, 23);
            this.btn_desFile.TabIndex = 15;
            this.btn_desFile.Text = "选择文件";
            this.btn_desFile.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(338, 40);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(58, 23);
            this.button1.TabIndex = 14;
            this.button1.Text = "制作";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // chkIsDel
            // 
            this.chkIsDel.AutoSize = true;
            this.chkIsDel.Location = new System.Drawing.Point(62, 74);
            this.chkIsDel.Name = "chkIsDel";
            this.chkIsDel.Size = new System.Drawing.Size(168, 16);
            this.chkIsDel.TabIndex = 13;
            this.chkIsDel.Text = "制作数字信封后删除源文件";
            this.chkIsDel.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(338, 69);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(58, 23);
            this.button2.TabIndex = 13;
            this.button2.Text = "解密";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // txtEncFilePath
            // 
            this.txtEncFilePath.Enabled = false;
            this.txtEncFilePath.Location = new System.Drawing.Point(406, 53);
            this.txtEncFilePath.Name = "txtEncFilePath";
            this.txtEncFilePath.Size = new System.Drawing.Size(307, 21);
            this.txtEncFilePath.TabIndex = 11;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(404, 30);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(53, 12);
            this.label8.TabIndex = 10;
            this.label8.Text = "密文地址";
            // 
            // btnSrcFile
            // 
            this.btnSrcFile.Location = new System.Drawing.Point(106, 20);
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
            this.gb3.Controls.Add(this.btnDec);
            this.gb3.Controls.Add(this.txtDecData);
            this.gb3.Controls.Add(this.label10);
            this.gb3.Controls.Add(this.txtDecSrcData);
            this.gb3.Controls.Add(this.label11);
            this.gb3.Controls.Add(this.button4);
            this.gb3.Location = new System.Drawing.Point(11, 86);
            this.gb3.Name = "gb3";
            this.gb3.Size = new System.Drawing.Size(724, 168);
            this.gb3.TabIndex = 5;
            this.gb3.TabStop = false;
            this.gb3.Text = "数据信封";
            // 
            // btnDec
            // 
            this.btnDec.Location = new System.Drawing.Point(335, 48);
            this.btnDec.Name = "btnDec";
            this.btnDec.Size = new System.Drawing.Size(58, 23);
            this.btnDec.TabIndex = 12;
            this.btnDec.Text = "制作";
            this.btnDec.UseVisualStyleBackColor = true;
            this.btnDec.Click += new System.EventHandler(this.btnDec_Click);
            // 
            // txtDecData
            // 
            this.txtDecData.Location = new System.Drawing.Point(399, 42);
            this.txtDecData.Multiline = true;
            this.txtDecData.Name = "txtDecData";
            this.txtDecData.Size = new System.Drawing.Size(315, 102);
            this.txtDecData.TabIndex = 6;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(401, 23);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(29, 12);
            this.label10.TabIndex = 5;
            this.label10.Text = "密文";
            // 
            // txtDecSrcData
            // 
            this.txtDecSrcData.Location = new System.Drawing.Point(12, 42);
            this.txtDecSrcData.Multiline = true;
            this.txtDecSrcData.Name = "txtDecSrcData";
            this.txtDecSrcData.Size = new System.Drawing.Size(315, 102);
            this.txtDecSrcData.TabIndex = 4;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(14, 23);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(29, 12);
            this.label11.TabIndex = 3;
            this.label11.Text = "原文";
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(335, 88);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(58, 23);
            this.button4.TabIndex = 0;
            this.button4.Text = "解密";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // frmDigitalEnvelope
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(747, 379);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.gb2);
            this.Controls.Add(this.gb3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDigitalEnvelope";
            this.ShowDrawIcon = false;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "数字信封工具";
            this.Load += new System.EventHandler(this.frmDigitalEnvelope_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.gb2.ResumeLayout(false);
            this.gb2.PerformLayout();
            this.gb3.ResumeLayout(false);
            this.gb3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private void rdoDecFile_CheckedChanged(object sender, System.EventArgs e)
        {

        }

        private void button4_Click(object sender, System.EventArgs e)
        {

        }
    }
}
