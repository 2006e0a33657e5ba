namespace Zalriza.Common.AuthControl
{
    partial class ZyAuthControlForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btn_createuuid = new System.Windows.Forms.Button();
            this.txt_serialID = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txt_UserID = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txt_extra = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txt_direction = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txt_position = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txt_username = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txt_company = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txt_authInfo = new System.Windows.Forms.TextBox();
            this.btn_decoder = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btn_createuuid);
            this.groupBox2.Controls.Add(this.txt_serialID);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.txt_UserID);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.txt_extra);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.txt_direction);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txt_position);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.txt_username);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.txt_company);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(341, 289);
            this.groupBox2.TabIndex = 23;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "用户信息";
            // 
            // btn_createuuid
            // 
            this.btn_createuuid.Location = new System.Drawing.Point(289, 28);
            this.btn_createuuid.Margin = new System.Windows.Forms.Padding(4);
            this.btn_createuuid.Name = "btn_createuuid";
            this.btn_createuuid.Size = new System.Drawing.Size(45, 21);
            this.btn_createuuid.TabIndex = 36;
            this.btn_createuuid.Text = "UUID";
            this.btn_createuuid.UseVisualStyleBackColor = true;
            this.btn_createuuid.Click += new System.EventHandler(this.btn_createuuid_Click);
            // 
            // txt_serialID
            // 
            this.txt_serialID.Location = new System.Drawing.Point(105, 29);
            this.txt_serialID.Margin = new System.Windows.Forms.Padding(4);
            this.txt_serialID.Name = "txt_serialID";
            this.txt_serialID.Size = new System.Drawing.Size(176, 21);
            this.txt_serialID.TabIndex = 32;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(4, 32);
            this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(47, 12);
            this.label8.TabIndex = 31;
            this.label8.Text = "序列号:";
            // 
            // txt_UserID
            // 
            this.txt_UserID.Location = new System.Drawing.Point(106, 141);
            this.txt_UserID.Margin = new System.Windows.Forms.Padding(4);
            this.txt_UserID.Name = "txt_UserID";
            this.txt_UserID.Size = new System.Drawing.Size(220, 21);
            this.txt_UserID.TabIndex = 30;
            this.txt_UserID.Text = "0002";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(5, 144);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(47, 12);
            this.label7.TabIndex = 29;
            this.label7.Text = "用户ID:";
            // 
            // txt_extra
            // 
            this.txt_extra.Location = new System.Drawing.Point(106, 249);
            this.txt_extra.Margin = new System.Windows.Forms.Padding(4);
            this.txt_extra.Name = "txt_extra";
            this.txt_extra.Size = new System.Drawing.Size(220, 21);
            this.txt_extra.TabIndex = 28;
            this.txt_extra.Text = "备案";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(5, 252);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(59, 12);
            this.label6.TabIndex = 27;
            this.label6.Text = "扩展信息:";
            // 
            // txt_direction
            // 
            this.txt_direction.Location = new System.Drawing.Point(106, 213);
            this.txt_direction.Margin = new System.Windows.Forms.Padding(4);
            this.txt_direction.Name = "txt_direction";
            this.txt_direction.Size = new System.Drawing.Size(220, 21);
            this.txt_direction.TabIndex = 26;
            this.txt_direction.Text = "公安";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 216);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 12);
            this.label5.TabIndex = 25;
            this.label5.Text = "直属机构:";
            // 
            // txt_position
            // 
            this.txt_position.Location = new System.Drawing.Point(106, 177);
            this.txt_position.Margin = new System.Windows.Forms.Padding(4);
            this.txt_position.Name = "txt_position";
            this.txt_position.Size = new System.Drawing.Size(220, 21);
            this.txt_position.TabIndex = 24;
            this.txt_position.Text = "郑州";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 180);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 12);
            this.label4.TabIndex = 23;
            this.label4.Text = "地址:";
            // 
            // txt_username
            // 
            this.txt_username.Location = new System.Drawing.Point(106, 103);
            this.txt_username.Margin = new System.Windows.Forms.Padding(4);
            this.txt_username.Name = "txt_username";
            this.txt_username.Size = new System.Drawing.Size(220, 21);
            this.txt_username.TabIndex = 22;
            this.txt_username.Text = "测试用户";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 105);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 12);
            this.label3.TabIndex = 21;
            this.label3.Text = "用户名称:";
            // 
            // txt_company
            // 
            this.txt_company.Location = new System.Drawing.Point(106, 63);
            this.txt_company.Margin = new System.Windows.Forms.Padding(4);
            this.txt_company.Name = "txt_company";
            this.txt_company.Size = new System.Drawing.Size(220, 21);
            this.txt_company.TabIndex = 20;
            this.txt_company.Text = "示例公司";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 65);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 12);
            this.label2.TabIndex = 19;
            this.label2.Text = "企业名称:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txt_authInfo);
            this.groupBox1.Location = new System.Drawing.Point(388, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(341, 289);
            this.groupBox1.TabIndex = 34;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "授权码";
            // 
            // txt_authInfo
            // 
            this.txt_authInfo.Location = new System.Drawing.Point(7, 21);
            this.txt_authInfo.Margin = new System.Windows.Forms.Padding(4);
            this.txt_authInfo.Multiline = true;
            this.txt_authInfo.Name = "txt_authInfo";
            this.txt_authInfo.Size = new System.Drawing.Size(327, 261);
            this.txt_authInfo.TabIndex = 33;
            // 
            // btn_decoder
            // 
            this.btn_decoder.Location = new System.Drawing.Point(332, 327);
            this.btn_decoder.Margin = new System.Windows.Forms.Padding(4);
            this.btn_decoder.Name = "btn_decoder";
            this.btn_decoder.Size = new System.Drawing.Size(80, 31);
            this.btn_decoder.TabIndex = 35;
            this.btn_decoder.Text = "解码";
            this.btn_decoder.UseVisualStyleBackColor = true;
            this.btn_decoder.Click += new System.EventHandler(this.btn_decoder_Click);
            // 
            // ZyAuthControlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(741, 393);
            this.Controls.Add(this.btn_decoder);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ZyAuthControlForm";
            this.Text = "动态库授权";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txt_serialID;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txt_UserID;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txt_extra;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txt_direction;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txt_position;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txt_username;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txt_company;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btn_decoder;
        private System.Windows.Forms.TextBox txt_authInfo;
        private System.Windows.Forms.Button btn_createuuid;
    }
}
