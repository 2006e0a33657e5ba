namespace Zalriza.SESeal
{
    partial class SESealSignLogForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SESealSignLogForm));
            this.dataGridView_file = new System.Windows.Forms.DataGridView();
            this.btn_close = new System.Windows.Forms.Button();
            this.panel_bottom = new System.Windows.Forms.Panel();
            this.tab_signlog = new System.Windows.Forms.TabControl();
            this.tabPage_file = new System.Windows.Forms.TabPage();
            this.tabPage_html = new System.Windows.Forms.TabPage();
            this.dataGridView_html = new System.Windows.Forms.DataGridView();
            this.SignId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SealCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CertSn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SignLocalTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsActive = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_file)).BeginInit();
            this.panel_bottom.SuspendLayout();
            this.tab_signlog.SuspendLayout();
            this.tabPage_file.SuspendLayout();
            this.tabPage_html.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_html)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView_file
            // 
            this.dataGridView_file.AllowUserToAddRows = false;
            this.dataGridView_file.AllowUserToDeleteRows = false;
            this.dataGridView_file.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_file.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SignId,
            this.FileName,
            this.FilePath,
            this.SealCode,
            this.CertSn,
            this.SignLocalTime,
            this.IsActive});
            this.dataGridView_file.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView_file.Location = new System.Drawing.Point(3, 3);
            this.dataGridView_file.Name = "dataGridView_file";
            this.dataGridView_file.RowTemplate.Height = 23;
            this.dataGridView_file.Size = new System.Drawing.Size(770, 251);
            this.dataGridView_file.TabIndex = 0;
            this.dataGridView_file.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_file_CellFormatting);
            // 
            // btn_close
            // 
            this.btn_close.Location = new System.Drawing.Point(337, 6);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(76, 37);
            this.btn_close.TabIndex = 1;
            this.btn_close.Text = "关闭";
            this.btn_close.UseVisualStyleBackColor = true;
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
            // 
            // panel_bottom
            // 
            this.panel_bottom.Controls.Add(this.btn_close);
            this.panel_bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_bottom.Location = new System.Drawing.Point(4, 311);
            this.panel_bottom.Name = "panel_bottom";
            this.panel_bottom.Size = new System.Drawing.Size(784, 39);
            this.panel_bottom.TabIndex = 2;
            // 
            // tab_signlog
            // 
            this.tab_signlog.Controls.Add(this.tabPage_file);
            this.tab_signlog.Controls.Add(this.tabPage_html);
            this.tab_signlog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tab_signlog.Location = new System.Drawing.Point(4, 28);
            this.tab_signlog.Name = "tab_signlog";
            this.tab_signlog.SelectedIndex = 0;
            this.tab_signlog.Size = new System.Drawing.Size(784, 283);
            this.tab_signlog.TabIndex = 3;
            // 
            // tabPage_file
            // 
            this.tabPage_file.Controls.Add(this.dataGridView_file);
            this.tabPage_file.Location = new System.Drawing.Point(4, 22);
            this.tabPage_file.Name = "tabPage_file";
            this.tabPage_file.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_file.Size = new System.Drawing.Size(776, 257);
            this.tabPage_file.TabIndex = 0;
            this.tabPage_file.Text = "文件签章日志";
            this.tabPage_file.UseVisualStyleBackColor = true;
            // 
            // tabPage_html
            // 
            this.tabPage_html.Controls.Add(this.dataGridView_html);
            this.tabPage_html.Location = new System.Drawing.Point(4, 22);
            this.tabPage_html.Name = "tabPage_html";
            this.tabPage_html.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_html.Size = new System.Drawing.Size(636, 257);
            this.tabPage_html.TabIndex = 1;
            this.tabPage_html.Text = "HTML签章日志";
            this.tabPage_html.UseVisualStyleBackColor = true;
            // 
            // dataGridView_html
            // 
            this.dataGridView_html.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_html.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView_html.Location = new System.Drawing.Point(3, 3);
            this.dataGridView_html.Name = "dataGridView_html";
            this.dataGridView_html.RowTemplate.Height = 23;
            this.dataGridView_html.Size = new System.Drawing.Size(630, 251);
            this.dataGridView_html.TabIndex = 1;
            // 
            // SignId
            // 
            this.SignId.DataPropertyName = "SignId";
            this.SignId.HeaderText = "签章ID";
            this.SignId.Name = "SignId";
            // 
            // FileName
            // 
            this.FileName.DataPropertyName = "FileName";
            this.FileName.HeaderText = "文件";
            this.FileName.Name = "FileName";
            // 
            // FilePath
            // 
            this.FilePath.DataPropertyName = "FilePath";
            this.FilePath.HeaderText = "文件路径";
            this.FilePath.Name = "FilePath";
            // 
            // SealCode
            // 
            this.SealCode.DataPropertyName = "SealCode";
            this.SealCode.HeaderText = "印章编码";
            this.SealCode.Name = "SealCode";
            // 
            // CertSn
            // 
            this.CertSn.DataPropertyName = "CertSn";
            this.CertSn.HeaderText = "证书序列号";
            this.CertSn.Name = "CertSn";
            // 
            // SignLocalTime
            // 
            this.SignLocalTime.DataPropertyName = "SignLocalTime";
            this.SignLocalTime.HeaderText = "签署时间";
            this.SignLocalTime.Name = "SignLocalTime";
            // 
            // IsActive
            // 
            this.IsActive.DataPropertyName = "IsActive";
            this.IsActive.HeaderText = "是否上传";
            this.IsActive.Name = "IsActive";
            // 
            // SESealSignLogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 354);
            this.Controls.Add(this.tab_signlog);
            this.Controls.Add(this.panel_bottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SESealSignLogForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "签章日志查询";
            this.Load += new System.EventHandler(this.SESealLogForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_file)).EndInit();
            this.panel_bottom.ResumeLayout(false);
            this.tab_signlog.ResumeLayout(false);
            this.tabPage_file.ResumeLayout(false);
            this.tabPage_html.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_html)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dataGridView_file;
        private System.Windows.Forms.Button btn_close;
        private System.Windows.Forms.Panel panel_bottom;
        private System.Windows.Forms.TabControl tab_signlog;
        private System.Windows.Forms.TabPage tabPage_file;
        private System.Windows.Forms.TabPage tabPage_html;
        private System.Windows.Forms.DataGridView dataGridView_html;
        private System.Windows.Forms.DataGridViewTextBoxColumn SignId;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn FilePath;
        private System.Windows.Forms.DataGridViewTextBoxColumn SealCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn CertSn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SignLocalTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn IsActive;
    }
}
