namespace Zalriza.SESeal
{
    partial class SESealClient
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SESealClient));
            this.label4 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslbl_version = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslbl_update = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslbl_curdate = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.pl_content = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage_home = new System.Windows.Forms.TabPage();
            this.btn_readSESeal = new System.Windows.Forms.Button();
            this.lbl_seseal_company = new System.Windows.Forms.Label();
            this.label44 = new System.Windows.Forms.Label();
            this.lbl_seseal_name = new System.Windows.Forms.Label();
            this.label43 = new System.Windows.Forms.Label();
            this.lbl_seseal_sn = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.label40 = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.pic_sesealimg = new System.Windows.Forms.PictureBox();
            this.label39 = new System.Windows.Forms.Label();
            this.lbl_certukey = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.lbl_certtype = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.lbl_issue = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.lbl_certvaild = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.lbl_certsn = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.cb_home_certowner = new System.Windows.Forms.ComboBox();
            this.label32 = new System.Windows.Forms.Label();
            this.tabPage_cert = new System.Windows.Forms.TabPage();
            this.lv_cert = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.pl_cert_bottom = new System.Windows.Forms.Panel();
            this.btn_importcert = new System.Windows.Forms.Button();
            this.tabPage_seseal = new System.Windows.Forms.TabPage();
            this.lv_seseal = new System.Windows.Forms.ListView();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.pl_seseal_bottom = new System.Windows.Forms.Panel();
            this.btn_makeseseal = new System.Windows.Forms.Button();
            this.tabPage_tools = new System.Windows.Forms.TabPage();
            this.btn_login = new System.Windows.Forms.Button();
            this.btn_verify = new System.Windows.Forms.Button();
            this.btn_sign = new System.Windows.Forms.Button();
            this.tabPage_setting = new System.Windows.Forms.TabPage();
            this.tabPage_about = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.menu_tray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.显示ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.退出ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_function = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.更新设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.本机环境检测ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.签名验签工具ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.数字信封工具ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.关于ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSet = new System.Windows.Forms.Button();
            this.btnMinimize = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.statusStrip1.SuspendLayout();
            this.pl_content.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage_home.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_sesealimg)).BeginInit();
            this.tabPage_cert.SuspendLayout();
            this.pl_cert_bottom.SuspendLayout();
            this.tabPage_seseal.SuspendLayout();
            this.pl_seseal_bottom.SuspendLayout();
            this.tabPage_tools.SuspendLayout();
            this.tabPage_about.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.menu_tray.SuspendLayout();
            this.menu_function.SuspendLayout();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("宋体", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new System.Drawing.Point(21, 19);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(462, 31);
            this.label4.TabIndex = 45;
            this.label4.Text = "SESeal证书和电子印章客户端";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslbl_version,
            this.tsslbl_update,
            this.tsslbl_curdate,
            this.toolStripStatusLabel3});
            this.statusStrip1.Location = new System.Drawing.Point(0, 439);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(793, 22);
            this.statusStrip1.TabIndex = 6;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsslbl_version
            // 
            this.tsslbl_version.AutoSize = false;
            this.tsslbl_version.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsslbl_version.Name = "tsslbl_version";
            this.tsslbl_version.Size = new System.Drawing.Size(200, 17);
            this.tsslbl_version.Text = "程序版本V1.0.0.0";
            this.tsslbl_version.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsslbl_update
            // 
            this.tsslbl_update.AutoSize = false;
            this.tsslbl_update.IsLink = true;
            this.tsslbl_update.Name = "tsslbl_update";
            this.tsslbl_update.Size = new System.Drawing.Size(150, 17);
            this.tsslbl_update.Text = "检查更新";
            this.tsslbl_update.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsslbl_curdate
            // 
            this.tsslbl_curdate.AutoSize = false;
            this.tsslbl_curdate.Name = "tsslbl_curdate";
            this.tsslbl_curdate.Size = new System.Drawing.Size(130, 17);
            this.tsslbl_curdate.Text = "2017-08-02";
            this.tsslbl_curdate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.AutoSize = false;
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(280, 17);
            this.toolStripStatusLabel3.Text = "SESeal证书和电子印章客户端";
            this.toolStripStatusLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pl_content
            // 
            this.pl_content.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pl_content.Controls.Add(this.tabControl1);
            this.pl_content.Location = new System.Drawing.Point(0, 71);
            this.pl_content.Name = "pl_content";
            this.pl_content.Size = new System.Drawing.Size(793, 368);
            this.pl_content.TabIndex = 7;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage_home);
            this.tabControl1.Controls.Add(this.tabPage_cert);
            this.tabControl1.Controls.Add(this.tabPage_seseal);
            this.tabControl1.Controls.Add(this.tabPage_tools);
            this.tabControl1.Controls.Add(this.tabPage_setting);
            this.tabControl1.Controls.Add(this.tabPage_about);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(793, 368);
            this.tabControl1.TabIndex = 2;
            // 
            // tabPage_home
            // 
            this.tabPage_home.Controls.Add(this.btn_readSESeal);
            this.tabPage_home.Controls.Add(this.lbl_seseal_company);
            this.tabPage_home.Controls.Add(this.label44);
            this.tabPage_home.Controls.Add(this.lbl_seseal_name);
            this.tabPage_home.Controls.Add(this.label43);
            this.tabPage_home.Controls.Add(this.lbl_seseal_sn);
            this.tabPage_home.Controls.Add(this.label42);
            this.tabPage_home.Controls.Add(this.label40);
            this.tabPage_home.Controls.Add(this.label34);
            this.tabPage_home.Controls.Add(this.pic_sesealimg);
            this.tabPage_home.Controls.Add(this.label39);
            this.tabPage_home.Controls.Add(this.lbl_certukey);
            this.tabPage_home.Controls.Add(this.label38);
            this.tabPage_home.Controls.Add(this.lbl_certtype);
            this.tabPage_home.Controls.Add(this.label37);
            this.tabPage_home.Controls.Add(this.lbl_issue);
            this.tabPage_home.Controls.Add(this.label36);
            this.tabPage_home.Controls.Add(this.lbl_certvaild);
            this.tabPage_home.Controls.Add(this.label35);
            this.tabPage_home.Controls.Add(this.lbl_certsn);
            this.tabPage_home.Controls.Add(this.label33);
            this.tabPage_home.Controls.Add(this.cb_home_certowner);
            this.tabPage_home.Controls.Add(this.label32);
            this.tabPage_home.Location = new System.Drawing.Point(4, 22);
            this.tabPage_home.Name = "tabPage_home";
            this.tabPage_home.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_home.Size = new System.Drawing.Size(785, 342);
            this.tabPage_home.TabIndex = 5;
            this.tabPage_home.Text = "首页";
            this.tabPage_home.UseVisualStyleBackColor = true;
            // 
            // btn_readSESeal
            // 
            this.btn_readSESeal.Location = new System.Drawing.Point(410, 161);
            this.btn_readSESeal.Name = "btn_readSESeal";
            this.btn_readSESeal.Size = new System.Drawing.Size(63, 31);
            this.btn_readSESeal.TabIndex = 44;
            this.btn_readSESeal.Text = "读取印章";
            this.btn_readSESeal.UseVisualStyleBackColor = true;
            this.btn_readSESeal.Click += new System.EventHandler(this.btn_readSESeal_Click);
            // 
            // lbl_seseal_company
            // 
            this.lbl_seseal_company.Location = new System.Drawing.Point(502, 108);
            this.lbl_seseal_company.Name = "lbl_seseal_company";
            this.lbl_seseal_company.Size = new System.Drawing.Size(262, 25);
            this.lbl_seseal_company.TabIndex = 43;
            this.lbl_seseal_company.Text = "所有者:";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(401, 108);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(95, 12);
            this.label44.TabIndex = 42;
            this.label44.Text = "电子印章所有者:";
            // 
            // lbl_seseal_name
            // 
            this.lbl_seseal_name.Location = new System.Drawing.Point(502, 75);
            this.lbl_seseal_name.Name = "lbl_seseal_name";
            this.lbl_seseal_name.Size = new System.Drawing.Size(262, 25);
            this.lbl_seseal_name.TabIndex = 41;
            this.lbl_seseal_name.Text = "名称:";
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(401, 75);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(83, 12);
            this.label43.TabIndex = 40;
            this.label43.Text = "电子印章名称:";
            // 
            // lbl_seseal_sn
            // 
            this.lbl_seseal_sn.Location = new System.Drawing.Point(502, 42);
            this.lbl_seseal_sn.Name = "lbl_seseal_sn";
            this.lbl_seseal_sn.Size = new System.Drawing.Size(262, 25);
            this.lbl_seseal_sn.TabIndex = 39;
            this.lbl_seseal_sn.Text = "序列号:";
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(401, 42);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(95, 12);
            this.label42.TabIndex = 38;
            this.label42.Text = "电子印章序列号:";
            // 
            // label40
            // 
            this.label40.Font = new System.Drawing.Font("宋体", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label40.Location = new System.Drawing.Point(399, 12);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(222, 25);
            this.label40.TabIndex = 37;
            this.label40.Text = "电子印章:";
            // 
            // label34
            // 
            this.label34.Font = new System.Drawing.Font("宋体", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label34.Location = new System.Drawing.Point(17, 12);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(222, 25);
            this.label34.TabIndex = 36;
            this.label34.Text = "我的证书:";
            // 
            // pic_sesealimg
            // 
            this.pic_sesealimg.Location = new System.Drawing.Point(504, 146);
            this.pic_sesealimg.Name = "pic_sesealimg";
            this.pic_sesealimg.Size = new System.Drawing.Size(208, 173);
            this.pic_sesealimg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pic_sesealimg.TabIndex = 35;
            this.pic_sesealimg.TabStop = false;
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(401, 136);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(83, 12);
            this.label39.TabIndex = 34;
            this.label39.Text = "电子印章图像:";
            // 
            // lbl_certukey
            // 
            this.lbl_certukey.Location = new System.Drawing.Point(122, 192);
            this.lbl_certukey.Name = "lbl_certukey";
            this.lbl_certukey.Size = new System.Drawing.Size(251, 25);
            this.lbl_certukey.TabIndex = 33;
            this.lbl_certukey.Text = "证书介质:";
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(22, 192);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(59, 12);
            this.label38.TabIndex = 32;
            this.label38.Text = "证书介质:";
            // 
            // lbl_certtype
            // 
            this.lbl_certtype.Location = new System.Drawing.Point(122, 164);
            this.lbl_certtype.Name = "lbl_certtype";
            this.lbl_certtype.Size = new System.Drawing.Size(251, 25);
            this.lbl_certtype.TabIndex = 31;
            this.lbl_certtype.Text = "证书类型:";
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(22, 164);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(59, 12);
            this.label37.TabIndex = 30;
            this.label37.Text = "证书类型:";
            // 
            // lbl_issue
            // 
            this.lbl_issue.Location = new System.Drawing.Point(122, 136);
            this.lbl_issue.Name = "lbl_issue";
            this.lbl_issue.Size = new System.Drawing.Size(251, 25);
            this.lbl_issue.TabIndex = 29;
            this.lbl_issue.Text = "证书颁发者:";
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(22, 136);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(71, 12);
            this.label36.TabIndex = 28;
            this.label36.Text = "证书颁发者:";
            // 
            // lbl_certvaild
            // 
            this.lbl_certvaild.Location = new System.Drawing.Point(122, 108);
            this.lbl_certvaild.Name = "lbl_certvaild";
            this.lbl_certvaild.Size = new System.Drawing.Size(251, 25);
            this.lbl_certvaild.TabIndex = 27;
            this.lbl_certvaild.Text = "证书有效期:";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(22, 108);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(71, 12);
            this.label35.TabIndex = 26;
            this.label35.Text = "证书有效期:";
            // 
            // lbl_certsn
            // 
            this.lbl_certsn.Location = new System.Drawing.Point(122, 80);
            this.lbl_certsn.Name = "lbl_certsn";
            this.lbl_certsn.Size = new System.Drawing.Size(251, 25);
            this.lbl_certsn.TabIndex = 25;
            this.lbl_certsn.Text = "证书序列号:";
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(22, 80);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(71, 12);
            this.label33.TabIndex = 24;
            this.label33.Text = "证书序列号:";
            // 
            // cb_home_certowner
            // 
            this.cb_home_certowner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_home_certowner.FormattingEnabled = true;
            this.cb_home_certowner.Location = new System.Drawing.Point(124, 47);
            this.cb_home_certowner.Name = "cb_home_certowner";
            this.cb_home_certowner.Size = new System.Drawing.Size(249, 20);
            this.cb_home_certowner.TabIndex = 23;
            this.cb_home_certowner.SelectedValueChanged += new System.EventHandler(this.cb_home_certowner_SelectedValueChanged);
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(22, 50);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(71, 12);
            this.label32.TabIndex = 22;
            this.label32.Text = "证书持有者:";
            // 
            // tabPage_cert
            // 
            this.tabPage_cert.Controls.Add(this.lv_cert);
            this.tabPage_cert.Controls.Add(this.pl_cert_bottom);
            this.tabPage_cert.Location = new System.Drawing.Point(4, 22);
            this.tabPage_cert.Name = "tabPage_cert";
            this.tabPage_cert.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_cert.Size = new System.Drawing.Size(785, 342);
            this.tabPage_cert.TabIndex = 6;
            this.tabPage_cert.Text = "证书管理";
            this.tabPage_cert.UseVisualStyleBackColor = true;
            // 
            // lv_cert
            // 
            this.lv_cert.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
            this.lv_cert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lv_cert.FullRowSelect = true;
            this.lv_cert.Location = new System.Drawing.Point(3, 3);
            this.lv_cert.MultiSelect = false;
            this.lv_cert.Name = "lv_cert";
            this.lv_cert.Size = new System.Drawing.Size(779, 288);
            this.lv_cert.TabIndex = 2;
            this.lv_cert.UseCompatibleStateImageBehavior = false;
            this.lv_cert.View = System.Windows.Forms.View.Details;
            this.lv_cert.DoubleClick += new System.EventHandler(this.lv_cert_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "颁发给";
            this.columnHeader1.Width = 250;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "颁发者";
            this.columnHeader2.Width = 150;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "算法";
            this.columnHeader3.Width = 100;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "开始日期";
            this.columnHeader4.Width = 80;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "截止日期";
            this.columnHeader5.Width = 80;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "到期天数";
            // 
            // pl_cert_bottom
            // 
            this.pl_cert_bottom.Controls.Add(this.btn_importcert);
            this.pl_cert_bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pl_cert_bottom.Location = new System.Drawing.Point(3, 291);
            this.pl_cert_bottom.Name = "pl_cert_bottom";
            this.pl_cert_bottom.Size = new System.Drawing.Size(779, 48);
            this.pl_cert_bottom.TabIndex = 1;
            // 
            // btn_importcert
            // 
            this.btn_importcert.Location = new System.Drawing.Point(33, 11);
            this.btn_importcert.Name = "btn_importcert";
            this.btn_importcert.Size = new System.Drawing.Size(76, 28);
            this.btn_importcert.TabIndex = 3;
            this.btn_importcert.Text = "导入证书";
            this.btn_importcert.UseVisualStyleBackColor = true;
            this.btn_importcert.Click += new System.EventHandler(this.btn_importcert_Click);
            // 
            // tabPage_seseal
            // 
            this.tabPage_seseal.Controls.Add(this.lv_seseal);
            this.tabPage_seseal.Controls.Add(this.pl_seseal_bottom);
            this.tabPage_seseal.Location = new System.Drawing.Point(4, 22);
            this.tabPage_seseal.Name = "tabPage_seseal";
            this.tabPage_seseal.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_seseal.Size = new System.Drawing.Size(785, 342);
            this.tabPage_seseal.TabIndex = 7;
            this.tabPage_seseal.Text = "电子印章管理";
            this.tabPage_seseal.UseVisualStyleBackColor = true;
            // 
            // lv_seseal
            // 
            this.lv_seseal.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader7,
            this.columnHeader8,
            this.columnHeader9,
            this.columnHeader10,
            this.columnHeader11,
            this.columnHeader12});
            this.lv_seseal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lv_seseal.FullRowSelect = true;
            this.lv_seseal.Location = new System.Drawing.Point(3, 3);
            this.lv_seseal.MultiSelect = false;
            this.lv_seseal.Name = "lv_seseal";
            this.lv_seseal.Size = new System.Drawing.Size(779, 288);
            this.lv_seseal.TabIndex = 3;
            this.lv_seseal.UseCompatibleStateImageBehavior = false;
            this.lv_seseal.View = System.Windows.Forms.View.Details;
            this.lv_seseal.DoubleClick += new System.EventHandler(this.lv_seseal_DoubleClick);
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "电子印章名称";
            this.columnHeader7.Width = 200;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "使用单位";
            this.columnHeader8.Width = 200;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "证书主题";
            this.columnHeader9.Width = 150;
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "开始日期";
            this.columnHeader10.Width = 80;
            // 
            // columnHeader11
            // 
            this.columnHeader11.Text = "截止日期";
            this.columnHeader11.Width = 80;
            // 
            // columnHeader12
            // 
            this.columnHeader12.Text = "到期天数";
            // 
            // pl_seseal_bottom
            // 
            this.pl_seseal_bottom.Controls.Add(this.btn_makeseseal);
            this.pl_seseal_bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pl_seseal_bottom.Location = new System.Drawing.Point(3, 291);
            this.pl_seseal_bottom.Name = "pl_seseal_bottom";
            this.pl_seseal_bottom.Size = new System.Drawing.Size(779, 48);
            this.pl_seseal_bottom.TabIndex = 2;
            // 
            // btn_makeseseal
            // 
            this.btn_makeseseal.Location = new System.Drawing.Point(33, 11);
            this.btn_makeseseal.Name = "btn_makeseseal";
            this.btn_makeseseal.Size = new System.Drawing.Size(126, 28);
            this.btn_makeseseal.TabIndex = 3;
            this.btn_makeseseal.Text = "Ukey电子印章制作";
            this.btn_makeseseal.UseVisualStyleBackColor = true;
            this.btn_makeseseal.Click += new System.EventHandler(this.btn_makeseseal_Click);
            // 
            // tabPage_tools
            // 
            this.tabPage_tools.Controls.Add(this.btn_login);
            this.tabPage_tools.Controls.Add(this.btn_verify);
            this.tabPage_tools.Controls.Add(this.btn_sign);
            this.tabPage_tools.Location = new System.Drawing.Point(4, 22);
            this.tabPage_tools.Name = "tabPage_tools";
            this.tabPage_tools.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_tools.Size = new System.Drawing.Size(785, 342);
            this.tabPage_tools.TabIndex = 8;
            this.tabPage_tools.Text = "常用功能";
            this.tabPage_tools.UseVisualStyleBackColor = true;
            // 
            // btn_login
            // 
            this.btn_login.Location = new System.Drawing.Point(35, 69);
            this.btn_login.Name = "btn_login";
            this.btn_login.Size = new System.Drawing.Size(68, 31);
            this.btn_login.TabIndex = 4;
            this.btn_login.Text = "登录";
            this.btn_login.UseVisualStyleBackColor = true;
            // 
            // btn_verify
            // 
            this.btn_verify.Location = new System.Drawing.Point(143, 35);
            this.btn_verify.Name = "btn_verify";
            this.btn_verify.Size = new System.Drawing.Size(76, 28);
            this.btn_verify.TabIndex = 3;
            this.btn_verify.Text = "验签";
            this.btn_verify.UseVisualStyleBackColor = true;
            this.btn_verify.Click += new System.EventHandler(this.btn_verify_Click);
            // 
            // btn_sign
            // 
            this.btn_sign.Location = new System.Drawing.Point(35, 35);
            this.btn_sign.Name = "btn_sign";
            this.btn_sign.Size = new System.Drawing.Size(76, 28);
            this.btn_sign.TabIndex = 2;
            this.btn_sign.Text = "签名";
            this.btn_sign.UseVisualStyleBackColor = true;
            this.btn_sign.Click += new System.EventHandler(this.btn_sign_Click);
            // 
            // tabPage_setting
            // 
            this.tabPage_setting.Location = new System.Drawing.Point(4, 22);
            this.tabPage_setting.Name = "tabPage_setting";
            this.tabPage_setting.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_setting.Size = new System.Drawing.Size(785, 342);
            this.tabPage_setting.TabIndex = 9;
            this.tabPage_setting.Text = "环境配置";
            this.tabPage_setting.UseVisualStyleBackColor = true;
            // 
            // tabPage_about
            // 
            this.tabPage_about.Controls.Add(this.splitContainer1);
            this.tabPage_about.Location = new System.Drawing.Point(4, 22);
            this.tabPage_about.Name = "tabPage_about";
            this.tabPage_about.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_about.Size = new System.Drawing.Size(785, 342);
            this.tabPage_about.TabIndex = 10;
            this.tabPage_about.Text = "关于";
            this.tabPage_about.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pictureBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.linkLabel1);
            this.splitContainer1.Panel2.Controls.Add(this.label3);
            this.splitContainer1.Panel2.Controls.Add(this.label2);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            this.splitContainer1.Size = new System.Drawing.Size(779, 336);
            this.splitContainer1.SplitterDistance = 232;
            this.splitContainer1.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(232, 336);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // linkLabel1
            // 
            this.linkLabel1.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.linkLabel1.Location = new System.Drawing.Point(95, 282);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(349, 21);
            this.linkLabel1.TabIndex = 4;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "www.sealvendor.example";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_home_LinkClicked);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.Location = new System.Drawing.Point(94, 121);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(350, 129);
            this.label3.TabIndex = 2;
            this.label3.Text = "    专业为企业提供数字证书、电子印章的所有网络安全服务，包括RSA证书、SM2国密证书、电子签章、PDF签章客户端、电子签章管理系统等服务，为企业的安全保驾护航。";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(97, 250);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(347, 25);
            this.label2.TabIndex = 1;
            this.label2.Text = "版权所有 示例电子商务有限公司  ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("宋体", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(97, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(347, 21);
            this.label1.TabIndex = 0;
            this.label1.Text = "SESeal证书和电子印章客户端";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.menu_tray;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "SESeal证书和签章客户端";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // menu_tray
            // 
            this.menu_tray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.显示ToolStripMenuItem,
            this.退出ToolStripMenuItem});
            this.menu_tray.Name = "contextMenuStrip1";
            this.menu_tray.Size = new System.Drawing.Size(101, 48);
            // 
            // 显示ToolStripMenuItem
            // 
            this.显示ToolStripMenuItem.Name = "显示ToolStripMenuItem";
            this.显示ToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.显示ToolStripMenuItem.Text = "打开";
            this.显示ToolStripMenuItem.Click += new System.EventHandler(this.显示ToolStripMenuItem_Click);
            // 
            // 退出ToolStripMenuItem
            // 
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.退出ToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.退出ToolStripMenuItem.Text = "退出";
            this.退出ToolStripMenuItem.Click += new System.EventHandler(this.退出ToolStripMenuItem_Click);
            // 
            // menu_function
            // 
            this.menu_function.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.更新设置ToolStripMenuItem,
            this.本机环境检测ToolStripMenuItem,
            this.签名验签工具ToolStripMenuItem,
            this.数字信封工具ToolStripMenuItem,
            this.关于ToolStripMenuItem});
            this.menu_function.Name = "contextMenuStrip2";
            this.menu_function.Size = new System.Drawing.Size(149, 114);
            // 
            // 更新设置ToolStripMenuItem
            // 
            this.更新设置ToolStripMenuItem.Name = "更新设置ToolStripMenuItem";
            this.更新设置ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.更新设置ToolStripMenuItem.Text = "更新设置";
            // 
            // 本机环境检测ToolStripMenuItem
            // 
            this.本机环境检测ToolStripMenuItem.Name = "本机环境检测ToolStripMenuItem";
            this.本机环境检测ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.本机环境检测ToolStripMenuItem.Text = "本机环境检测";
            this.本机环境检测ToolStripMenuItem.Click += new System.EventHandler(this.本机环境检测ToolStripMenuItem_Click);
            // 
            // 签名验签工具ToolStripMenuItem
            // 
            this.签名验签工具ToolStripMenuItem.Name = "签名验签工具ToolStripMenuItem";
            this.签名验签工具ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.签名验签工具ToolStripMenuItem.Text = "签名验签工具";
            this.签名验签工具ToolStripMenuItem.Visible = false;
            // 
            // 数字信封工具ToolStripMenuItem
            // 
            this.数字信封工具ToolStripMenuItem.Name = "数字信封工具ToolStripMenuItem";
            this.数字信封工具ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.数字信封工具ToolStripMenuItem.Text = "数字信封工具";
            this.数字信封工具ToolStripMenuItem.Click += new System.EventHandler(this.数字信封工具ToolStripMenuItem_Click);
            // 
            // 关于ToolStripMenuItem
            // 
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.关于ToolStripMenuItem.Text = "关于";
            this.关于ToolStripMenuItem.Click += new System.EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // btnSet
            // 
            this.btnSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSet.BackColor = System.Drawing.Color.Transparent;
            this.btnSet.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnSet.FlatAppearance.BorderSize = 0;
            this.btnSet.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSet.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSet.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSet.Image = global::Zalriza.SESeal.Properties.Resources.button3;
            this.btnSet.Location = new System.Drawing.Point(714, 3);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(20, 20);
            this.btnSet.TabIndex = 48;
            this.btnSet.UseVisualStyleBackColor = false;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            this.btnSet.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnSet_MouseDown);
            this.btnSet.MouseEnter += new System.EventHandler(this.btnSet_MouseEnter);
            this.btnSet.MouseLeave += new System.EventHandler(this.btnSet_MouseLeave);
            this.btnSet.MouseHover += new System.EventHandler(this.btnSet_MouseHover);
            this.btnSet.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btnSet_MouseMove);
            // 
            // btnMinimize
            // 
            this.btnMinimize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMinimize.BackColor = System.Drawing.Color.Transparent;
            this.btnMinimize.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnMinimize.FlatAppearance.BorderSize = 0;
            this.btnMinimize.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnMinimize.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnMinimize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnMinimize.Image = global::Zalriza.SESeal.Properties.Resources.button;
            this.btnMinimize.Location = new System.Drawing.Point(740, 3);
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Size = new System.Drawing.Size(20, 20);
            this.btnMinimize.TabIndex = 47;
            this.btnMinimize.UseVisualStyleBackColor = false;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            this.btnMinimize.MouseEnter += new System.EventHandler(this.btnMinimize_MouseEnter);
            this.btnMinimize.MouseLeave += new System.EventHandler(this.btnMinimize_MouseLeave);
            this.btnMinimize.MouseHover += new System.EventHandler(this.btnMinimize_MouseHover);
            this.btnMinimize.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btnMinimize_MouseMove);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Image = global::Zalriza.SESeal.Properties.Resources.button2;
            this.btnClose.Location = new System.Drawing.Point(766, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(20, 20);
            this.btnClose.TabIndex = 46;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            this.btnClose.MouseEnter += new System.EventHandler(this.btnClose_MouseEnter);
            this.btnClose.MouseLeave += new System.EventHandler(this.btnClose_MouseLeave);
            this.btnClose.MouseHover += new System.EventHandler(this.btnClose_MouseHover);
            this.btnClose.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btnClose_MouseMove);
            // 
            // SESealClient
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(793, 461);
            this.ControlBox = false;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnMinimize);
            this.Controls.Add(this.pl_content);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.statusStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SESealClient";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SESeal证书和签章客户端";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SESealClient_FormClosing);
            this.Load += new System.EventHandler(this.SESealClient_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SESealClient_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SESealClient_MouseMove);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.pl_content.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage_home.ResumeLayout(false);
            this.tabPage_home.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_sesealimg)).EndInit();
            this.tabPage_cert.ResumeLayout(false);
            this.pl_cert_bottom.ResumeLayout(false);
            this.tabPage_seseal.ResumeLayout(false);
            this.pl_seseal_bottom.ResumeLayout(false);
            this.tabPage_tools.ResumeLayout(false);
            this.tabPage_about.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.menu_tray.ResumeLayout(false);
            this.menu_function.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tsslbl_version;
        private System.Windows.Forms.ToolStripStatusLabel tsslbl_update;
        private System.Windows.Forms.ToolStripStatusLabel tsslbl_curdate;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.Panel pl_content;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage_home;
        private System.Windows.Forms.Button btn_readSESeal;
        private System.Windows.Forms.Label lbl_seseal_company;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label lbl_seseal_name;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label lbl_seseal_sn;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.PictureBox pic_sesealimg;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label lbl_certukey;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label lbl_certtype;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Label lbl_issue;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label lbl_certvaild;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.Label lbl_certsn;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.ComboBox cb_home_certowner;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.TabPage tabPage_cert;
        private System.Windows.Forms.TabPage tabPage_seseal;
        private System.Windows.Forms.TabPage tabPage_tools;
        private System.Windows.Forms.Button btn_login;
        private System.Windows.Forms.Button btn_verify;
        private System.Windows.Forms.Button btn_sign;
        private System.Windows.Forms.TabPage tabPage_setting;
        private System.Windows.Forms.ListView lv_cert;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.Panel pl_cert_bottom;
        private System.Windows.Forms.Button btn_importcert;
        private System.Windows.Forms.ListView lv_seseal;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        private System.Windows.Forms.Panel pl_seseal_bottom;
        private System.Windows.Forms.Button btn_makeseseal;
        private System.Windows.Forms.TabPage tabPage_about;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip menu_tray;
        private System.Windows.Forms.ToolStripMenuItem 显示ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 退出ToolStripMenuItem;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnSet;
        private System.Windows.Forms.Button btnMinimize;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ContextMenuStrip menu_function;
        private System.Windows.Forms.ToolStripMenuItem 更新设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 本机环境检测ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 签名验签工具ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 数字信封工具ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 关于ToolStripMenuItem;
    }
}
