namespace JhSESealClient
{
    partial class frmSESealClient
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

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSESealClient));
            CCWin.CmSysButton cmSysButton1 = new CCWin.CmSysButton();
            CCWin.CmSysButton cmSysButton2 = new CCWin.CmSysButton();
            CCWin.CmSysButton cmSysButton3 = new CCWin.CmSysButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.skinTabControl1 = new CCWin.SkinControl.SkinTabControl();
            this.tabPageEx_home = new CCWin.SkinControl.SkinTabPage();
            this.panel_seal = new System.Windows.Forms.Panel();
            this.label43 = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.lbl_seseal_sn = new System.Windows.Forms.Label();
            this.lbl_seseal_name = new System.Windows.Forms.Label();
            this.label44 = new System.Windows.Forms.Label();
            this.lbl_seseal_company = new System.Windows.Forms.Label();
            this.pic_sesealimg = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.skinLabel_home_seseal = new CCWin.SkinControl.SkinLabel();
            this.skinPictureBox3 = new CCWin.SkinControl.SkinPictureBox();
            this.skinLabel_home_ukey = new CCWin.SkinControl.SkinLabel();
            this.skinPictureBox2 = new CCWin.SkinControl.SkinPictureBox();
            this.skinLabel_home_cert = new CCWin.SkinControl.SkinLabel();
            this.skinPictureBox1 = new CCWin.SkinControl.SkinPictureBox();
            this.skinLabel_version = new CCWin.SkinControl.SkinLabel();
            this.lbl_certstorage = new System.Windows.Forms.Label();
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
            this.skinButton_update = new CCWin.SkinControl.SkinButton();
            this.skinLabel_server_status = new CCWin.SkinControl.SkinLabel();
            this.skinPictureBox_server_status = new CCWin.SkinControl.SkinPictureBox();
            this.skinLabel19 = new CCWin.SkinControl.SkinLabel();
            this.skinPictureBox7 = new CCWin.SkinControl.SkinPictureBox();
            this.tabPageEx_cert = new CCWin.SkinControl.SkinTabPage();
            this.skinToolStrip2 = new CCWin.SkinControl.SkinToolStrip();
            this.toolStripButton14 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.lv_cert = new CCWin.SkinControl.SkinListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
            this.tabPageEx_seseal = new CCWin.SkinControl.SkinTabPage();
            this.lv_seseal = new CCWin.SkinControl.SkinListView();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.tabPageEx_product = new CCWin.SkinControl.SkinTabPage();
            this.web_appcernter_left = new MyWebBrowser();
            this.web_appcernter_right = new MyWebBrowser();
            this.tabPageEx_about = new CCWin.SkinControl.SkinTabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pic_logo = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.web_notice = new MyWebBrowser();
            this.skinLogoPanel = new CCWin.SkinControl.SkinPanel();
            this.pic_ercode = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.SkinMenu = new CCWin.SkinControl.SkinContextMenuStrip();
            this.SkinTool1 = new System.Windows.Forms.ToolStripMenuItem();
            this.SkinTool2 = new System.Windows.Forms.ToolStripMenuItem();
            this.SkinTool3 = new System.Windows.Forms.ToolStripMenuItem();
            this.SkinTool4 = new System.Windows.Forms.ToolStripMenuItem();
            this.SkinTool5 = new System.Windows.Forms.ToolStripMenuItem();
            this.SkinTool6 = new System.Windows.Forms.ToolStripMenuItem();
            this.SkinTool7 = new System.Windows.Forms.ToolStripMenuItem();
            this.SkinTool8 = new System.Windows.Forms.ToolStripMenuItem();
            this.SkinTool9 = new System.Windows.Forms.ToolStripMenuItem();
            this.SkinToolMenu = new CCWin.SkinControl.SkinContextMenuStrip();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.开机启动ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.环境监测ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.软件设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.电子签章工具ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.关于ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.退出ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.menu_tray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.显示ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.skinTabControl1.SuspendLayout();
            this.tabPageEx_home.SuspendLayout();
            this.panel_seal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_sesealimg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox_server_status)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox7)).BeginInit();
            this.tabPageEx_cert.SuspendLayout();
            this.skinToolStrip2.SuspendLayout();
            this.tabPageEx_seseal.SuspendLayout();
            this.tabPageEx_product.SuspendLayout();
            this.tabPageEx_about.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_logo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.skinLogoPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_ercode)).BeginInit();
            this.SkinMenu.SuspendLayout();
            this.SkinToolMenu.SuspendLayout();
            this.menu_tray.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "hover_360MobileMgr1.png");
            this.imageList.Images.SetKeyName(1, "ico_AdvTools.png");
            this.imageList.Images.SetKeyName(2, "ico_diannaomenzhen.png");
            this.imageList.Images.SetKeyName(3, "ico_dsmain.png");
            this.imageList.Images.SetKeyName(4, "ico_Examine.png");
            this.imageList.Images.SetKeyName(5, "ico_expert.png");
            this.imageList.Images.SetKeyName(6, "ico_rescue.png");
            this.imageList.Images.SetKeyName(7, "ico_softmgr.png");
            this.imageList.Images.SetKeyName(8, "ico_SpeedupOpt.png");
            this.imageList.Images.SetKeyName(9, "ico_SysRepair.png");
            this.imageList.Images.SetKeyName(10, "ico_TraceCleaner.png");
            this.imageList.Images.SetKeyName(11, "ico_VulRepair.png");
            this.imageList.Images.SetKeyName(12, "cert-check.png");
            this.imageList.Images.SetKeyName(13, "pro-ico3.png");
            this.imageList.Images.SetKeyName(14, "pro-ico1.png");
            this.imageList.Images.SetKeyName(15, "pro-ico5.png");
            this.imageList.Images.SetKeyName(16, "pro-ico2.png");
            // 
            // skinTabControl1
            // 
            this.skinTabControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.skinTabControl1.AnimatorType = CCWin.SkinControl.AnimationType.HorizSlide;
            this.skinTabControl1.CloseRect = new System.Drawing.Rectangle(2, 2, 12, 12);
            this.skinTabControl1.Controls.Add(this.tabPageEx_home);
            this.skinTabControl1.Controls.Add(this.tabPageEx_cert);
            this.skinTabControl1.Controls.Add(this.tabPageEx_seseal);
            this.skinTabControl1.Controls.Add(this.tabPageEx_product);
            this.skinTabControl1.Controls.Add(this.tabPageEx_about);
            this.skinTabControl1.HeadBack = null;
            this.skinTabControl1.ImageList = this.imageList;
            this.skinTabControl1.ImgSize = new System.Drawing.Size(48, 48);
            this.skinTabControl1.ImgTxtOffset = new System.Drawing.Point(0, 0);
            this.skinTabControl1.ItemSize = new System.Drawing.Size(80, 75);
            this.skinTabControl1.Location = new System.Drawing.Point(1, 26);
            this.skinTabControl1.Margin = new System.Windows.Forms.Padding(0);
            this.skinTabControl1.Name = "skinTabControl1";
            this.skinTabControl1.Padding = new System.Drawing.Point(0, 0);
            this.skinTabControl1.PageArrowDown = ((System.Drawing.Image)(resources.GetObject("skinTabControl1.PageArrowDown")));
            this.skinTabControl1.PageArrowHover = ((System.Drawing.Image)(resources.GetObject("skinTabControl1.PageArrowHover")));
            this.skinTabControl1.PageCloseHover = ((System.Drawing.Image)(resources.GetObject("skinTabControl1.PageCloseHover")));
            this.skinTabControl1.PageCloseNormal = ((System.Drawing.Image)(resources.GetObject("skinTabControl1.PageCloseNormal")));
            this.skinTabControl1.PageDown = ((System.Drawing.Image)(resources.GetObject("skinTabControl1.PageDown")));
            this.skinTabControl1.PageHover = ((System.Drawing.Image)(resources.GetObject("skinTabControl1.PageHover")));
            this.skinTabControl1.PageImagePosition = CCWin.SkinControl.SkinTabControl.ePageImagePosition.Top;
            this.skinTabControl1.PageNorml = null;
            this.skinTabControl1.PageTextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.skinTabControl1.SelectedIndex = 0;
            this.skinTabControl1.Size = new System.Drawing.Size(795, 495);
            this.skinTabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.skinTabControl1.TabIndex = 141;
            // 
            // tabPageEx_home
            // 
            this.tabPageEx_home.BackColor = System.Drawing.Color.White;
            this.tabPageEx_home.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPageEx_home.BackgroundImage")));
            this.tabPageEx_home.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tabPageEx_home.Controls.Add(this.panel_seal);
            this.tabPageEx_home.Controls.Add(this.skinLabel_home_seseal);
            this.tabPageEx_home.Controls.Add(this.skinPictureBox3);
            this.tabPageEx_home.Controls.Add(this.skinLabel_home_ukey);
            this.tabPageEx_home.Controls.Add(this.skinPictureBox2);
            this.tabPageEx_home.Controls.Add(this.skinLabel_home_cert);
            this.tabPageEx_home.Controls.Add(this.skinPictureBox1);
            this.tabPageEx_home.Controls.Add(this.skinLabel_version);
            this.tabPageEx_home.Controls.Add(this.lbl_certstorage);
            this.tabPageEx_home.Controls.Add(this.label38);
            this.tabPageEx_home.Controls.Add(this.lbl_certtype);
            this.tabPageEx_home.Controls.Add(this.label37);
            this.tabPageEx_home.Controls.Add(this.lbl_issue);
            this.tabPageEx_home.Controls.Add(this.label36);
            this.tabPageEx_home.Controls.Add(this.lbl_certvaild);
            this.tabPageEx_home.Controls.Add(this.label35);
            this.tabPageEx_home.Controls.Add(this.lbl_certsn);
            this.tabPageEx_home.Controls.Add(this.label33);
            this.tabPageEx_home.Controls.Add(this.cb_home_certowner);
            this.tabPageEx_home.Controls.Add(this.label32);
            this.tabPageEx_home.Controls.Add(this.skinButton_update);
            this.tabPageEx_home.Controls.Add(this.skinLabel_server_status);
            this.tabPageEx_home.Controls.Add(this.skinPictureBox_server_status);
            this.tabPageEx_home.Controls.Add(this.skinLabel19);
            this.tabPageEx_home.Controls.Add(this.skinPictureBox7);
            this.tabPageEx_home.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageEx_home.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.tabPageEx_home.ForeColor = System.Drawing.Color.White;
            this.tabPageEx_home.ImageIndex = 4;
            this.tabPageEx_home.Location = new System.Drawing.Point(0, 75);
            this.tabPageEx_home.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageEx_home.Name = "tabPageEx_home";
            this.tabPageEx_home.Size = new System.Drawing.Size(795, 420);
            this.tabPageEx_home.TabIndex = 0;
            this.tabPageEx_home.TabItemImage = null;
            this.tabPageEx_home.Text = "首页";
            // 
            // panel_seal
            // 
            this.panel_seal.Controls.Add(this.label43);
            this.panel_seal.Controls.Add(this.label42);
            this.panel_seal.Controls.Add(this.lbl_seseal_sn);
            this.panel_seal.Controls.Add(this.lbl_seseal_name);
            this.panel_seal.Controls.Add(this.label44);
            this.panel_seal.Controls.Add(this.lbl_seseal_company);
            this.panel_seal.Controls.Add(this.pic_sesealimg);
            this.panel_seal.Controls.Add(this.label5);
            this.panel_seal.Location = new System.Drawing.Point(541, 0);
            this.panel_seal.Name = "panel_seal";
            this.panel_seal.Size = new System.Drawing.Size(254, 388);
            this.panel_seal.TabIndex = 204;
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.label43.ForeColor = System.Drawing.Color.Black;
            this.label43.Location = new System.Drawing.Point(8, 55);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(83, 17);
            this.label43.TabIndex = 179;
            this.label43.Text = "电子印章名称:";
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.label42.ForeColor = System.Drawing.Color.Black;
            this.label42.Location = new System.Drawing.Point(6, 6);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(95, 17);
            this.label42.TabIndex = 177;
            this.label42.Text = "电子印章序列号:";
            // 
            // lbl_seseal_sn
            // 
            this.lbl_seseal_sn.ForeColor = System.Drawing.Color.Black;
            this.lbl_seseal_sn.Location = new System.Drawing.Point(9, 23);
            this.lbl_seseal_sn.Name = "lbl_seseal_sn";
            this.lbl_seseal_sn.Size = new System.Drawing.Size(220, 32);
            this.lbl_seseal_sn.TabIndex = 178;
            this.lbl_seseal_sn.Text = "序列号:";
            // 
            // lbl_seseal_name
            // 
            this.lbl_seseal_name.ForeColor = System.Drawing.Color.Black;
            this.lbl_seseal_name.Location = new System.Drawing.Point(9, 80);
            this.lbl_seseal_name.Name = "lbl_seseal_name";
            this.lbl_seseal_name.Size = new System.Drawing.Size(225, 41);
            this.lbl_seseal_name.TabIndex = 180;
            this.lbl_seseal_name.Text = "名称:";
            // 
            // label44
            // 
            this.label44.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.label44.ForeColor = System.Drawing.Color.Black;
            this.label44.Location = new System.Drawing.Point(8, 126);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(227, 28);
            this.label44.TabIndex = 181;
            this.label44.Text = "电子印章所有者:";
            // 
            // lbl_seseal_company
            // 
            this.lbl_seseal_company.ForeColor = System.Drawing.Color.Black;
            this.lbl_seseal_company.Location = new System.Drawing.Point(10, 154);
            this.lbl_seseal_company.Name = "lbl_seseal_company";
            this.lbl_seseal_company.Size = new System.Drawing.Size(225, 41);
            this.lbl_seseal_company.TabIndex = 182;
            this.lbl_seseal_company.Text = "所有者:";
            // 
            // pic_sesealimg
            // 
            this.pic_sesealimg.Location = new System.Drawing.Point(30, 246);
            this.pic_sesealimg.Name = "pic_sesealimg";
            this.pic_sesealimg.Size = new System.Drawing.Size(157, 135);
            this.pic_sesealimg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pic_sesealimg.TabIndex = 195;
            this.pic_sesealimg.TabStop = false;
            this.pic_sesealimg.Click += new System.EventHandler(this.pic_sesealimg_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(12, 226);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(83, 17);
            this.label5.TabIndex = 196;
            this.label5.Text = "电子印章图像:";
            // 
            // skinLabel_home_seseal
            // 
            this.skinLabel_home_seseal.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.skinLabel_home_seseal.AutoSize = true;
            this.skinLabel_home_seseal.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel_home_seseal.BorderColor = System.Drawing.Color.White;
            this.skinLabel_home_seseal.Font = new System.Drawing.Font("微软雅黑", 8F);
            this.skinLabel_home_seseal.ForeColor = System.Drawing.Color.Black;
            this.skinLabel_home_seseal.Location = new System.Drawing.Point(385, 84);
            this.skinLabel_home_seseal.Name = "skinLabel_home_seseal";
            this.skinLabel_home_seseal.Size = new System.Drawing.Size(25, 16);
            this.skinLabel_home_seseal.TabIndex = 203;
            this.skinLabel_home_seseal.Text = "0个";
            // 
            // skinPictureBox3
            // 
            this.skinPictureBox3.BackColor = System.Drawing.Color.Transparent;
            this.skinPictureBox3.Image = global::JhSESealClient.Properties.Resources._512;
            this.skinPictureBox3.Location = new System.Drawing.Point(352, 79);
            this.skinPictureBox3.Name = "skinPictureBox3";
            this.skinPictureBox3.Size = new System.Drawing.Size(28, 26);
            this.skinPictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.skinPictureBox3.TabIndex = 202;
            this.skinPictureBox3.TabStop = false;
            // 
            // skinLabel_home_ukey
            // 
            this.skinLabel_home_ukey.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.skinLabel_home_ukey.AutoSize = true;
            this.skinLabel_home_ukey.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel_home_ukey.BorderColor = System.Drawing.Color.White;
            this.skinLabel_home_ukey.Font = new System.Drawing.Font("微软雅黑", 8F);
            this.skinLabel_home_ukey.ForeColor = System.Drawing.Color.Black;
            this.skinLabel_home_ukey.Location = new System.Drawing.Point(317, 84);
            this.skinLabel_home_ukey.Name = "skinLabel_home_ukey";
            this.skinLabel_home_ukey.Size = new System.Drawing.Size(25, 16);
            this.skinLabel_home_ukey.TabIndex = 201;
            this.skinLabel_home_ukey.Text = "0个";
            // 
            // skinPictureBox2
            // 
            this.skinPictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.skinPictureBox2.Image = global::JhSESealClient.Properties.Resources.u盘;
            this.skinPictureBox2.Location = new System.Drawing.Point(284, 79);
            this.skinPictureBox2.Name = "skinPictureBox2";
            this.skinPictureBox2.Size = new System.Drawing.Size(28, 26);
            this.skinPictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.skinPictureBox2.TabIndex = 200;
            this.skinPictureBox2.TabStop = false;
            // 
            // skinLabel_home_cert
            // 
            this.skinLabel_home_cert.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.skinLabel_home_cert.AutoSize = true;
            this.skinLabel_home_cert.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel_home_cert.BorderColor = System.Drawing.Color.White;
            this.skinLabel_home_cert.Font = new System.Drawing.Font("微软雅黑", 8F);
            this.skinLabel_home_cert.ForeColor = System.Drawing.Color.Black;
            this.skinLabel_home_cert.Location = new System.Drawing.Point(249, 84);
            this.skinLabel_home_cert.Name = "skinLabel_home_cert";
            this.skinLabel_home_cert.Size = new System.Drawing.Size(25, 16);
            this.skinLabel_home_cert.TabIndex = 199;
            this.skinLabel_home_cert.Text = "0个";
            // 
            // skinPictureBox1
            // 
            this.skinPictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.skinPictureBox1.Image = global::JhSESealClient.Properties.Resources.证书1;
            this.skinPictureBox1.Location = new System.Drawing.Point(216, 79);
            this.skinPictureBox1.Name = "skinPictureBox1";
            this.skinPictureBox1.Size = new System.Drawing.Size(28, 26);
            this.skinPictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.skinPictureBox1.TabIndex = 198;
            this.skinPictureBox1.TabStop = false;
            // 
            // skinLabel_version
            // 
            this.skinLabel_version.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.skinLabel_version.AutoSize = true;
            this.skinLabel_version.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel_version.BorderColor = System.Drawing.Color.White;
            this.skinLabel_version.Font = new System.Drawing.Font("微软雅黑", 8F);
            this.skinLabel_version.ForeColor = System.Drawing.Color.Black;
            this.skinLabel_version.Location = new System.Drawing.Point(698, 396);
            this.skinLabel_version.Name = "skinLabel_version";
            this.skinLabel_version.Size = new System.Drawing.Size(48, 16);
            this.skinLabel_version.TabIndex = 197;
            this.skinLabel_version.Text = "V1.1.0.0";
            // 
            // lbl_certstorage
            // 
            this.lbl_certstorage.ForeColor = System.Drawing.Color.Black;
            this.lbl_certstorage.Location = new System.Drawing.Point(155, 356);
            this.lbl_certstorage.Name = "lbl_certstorage";
            this.lbl_certstorage.Size = new System.Drawing.Size(370, 25);
            this.lbl_certstorage.TabIndex = 194;
            this.lbl_certstorage.Text = "证书介质:";
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.ForeColor = System.Drawing.Color.Black;
            this.label38.Location = new System.Drawing.Point(55, 356);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(59, 17);
            this.label38.TabIndex = 193;
            this.label38.Text = "证书介质:";
            // 
            // lbl_certtype
            // 
            this.lbl_certtype.ForeColor = System.Drawing.Color.Black;
            this.lbl_certtype.Location = new System.Drawing.Point(155, 321);
            this.lbl_certtype.Name = "lbl_certtype";
            this.lbl_certtype.Size = new System.Drawing.Size(362, 25);
            this.lbl_certtype.TabIndex = 192;
            this.lbl_certtype.Text = "证书类型:";
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.ForeColor = System.Drawing.Color.Black;
            this.label37.Location = new System.Drawing.Point(55, 321);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(59, 17);
            this.label37.TabIndex = 191;
            this.label37.Text = "证书类型:";
            // 
            // lbl_issue
            // 
            this.lbl_issue.ForeColor = System.Drawing.Color.Black;
            this.lbl_issue.Location = new System.Drawing.Point(155, 282);
            this.lbl_issue.Name = "lbl_issue";
            this.lbl_issue.Size = new System.Drawing.Size(362, 25);
            this.lbl_issue.TabIndex = 190;
            this.lbl_issue.Text = "证书颁发者:";
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.ForeColor = System.Drawing.Color.Black;
            this.label36.Location = new System.Drawing.Point(55, 282);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(71, 17);
            this.label36.TabIndex = 189;
            this.label36.Text = "证书颁发者:";
            // 
            // lbl_certvaild
            // 
            this.lbl_certvaild.ForeColor = System.Drawing.Color.Black;
            this.lbl_certvaild.Location = new System.Drawing.Point(155, 248);
            this.lbl_certvaild.Name = "lbl_certvaild";
            this.lbl_certvaild.Size = new System.Drawing.Size(362, 25);
            this.lbl_certvaild.TabIndex = 188;
            this.lbl_certvaild.Text = "证书有效期:";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.ForeColor = System.Drawing.Color.Black;
            this.label35.Location = new System.Drawing.Point(55, 248);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(71, 17);
            this.label35.TabIndex = 187;
            this.label35.Text = "证书有效期:";
            // 
            // lbl_certsn
            // 
            this.lbl_certsn.ForeColor = System.Drawing.Color.Black;
            this.lbl_certsn.Location = new System.Drawing.Point(155, 207);
            this.lbl_certsn.Name = "lbl_certsn";
            this.lbl_certsn.Size = new System.Drawing.Size(362, 25);
            this.lbl_certsn.TabIndex = 186;
            this.lbl_certsn.Text = "证书序列号:";
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.ForeColor = System.Drawing.Color.Black;
            this.label33.Location = new System.Drawing.Point(55, 207);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(71, 17);
            this.label33.TabIndex = 185;
            this.label33.Text = "证书序列号:";
            // 
            // cb_home_certowner
            // 
            this.cb_home_certowner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_home_certowner.ForeColor = System.Drawing.Color.Black;
            this.cb_home_certowner.FormattingEnabled = true;
            this.cb_home_certowner.Location = new System.Drawing.Point(157, 168);
            this.cb_home_certowner.Name = "cb_home_certowner";
            this.cb_home_certowner.Size = new System.Drawing.Size(321, 25);
            this.cb_home_certowner.TabIndex = 184;
            this.cb_home_certowner.SelectedValueChanged += new System.EventHandler(this.cb_home_certowner_SelectedValueChanged);
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.ForeColor = System.Drawing.Color.Black;
            this.label32.Location = new System.Drawing.Point(55, 171);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(71, 17);
            this.label32.TabIndex = 183;
            this.label32.Text = "证书持有者:";
            // 
            // skinButton_update
            // 
            this.skinButton_update.BackColor = System.Drawing.Color.Transparent;
            this.skinButton_update.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton_update.DownBack = ((System.Drawing.Image)(resources.GetObject("skinButton_update.DownBack")));
            this.skinButton_update.DrawType = CCWin.SkinControl.DrawStyle.Img;
            this.skinButton_update.Location = new System.Drawing.Point(773, 402);
            this.skinButton_update.MouseBack = ((System.Drawing.Image)(resources.GetObject("skinButton_update.MouseBack")));
            this.skinButton_update.Name = "skinButton_update";
            this.skinButton_update.NormlBack = ((System.Drawing.Image)(resources.GetObject("skinButton_update.NormlBack")));
            this.skinButton_update.Size = new System.Drawing.Size(12, 12);
            this.skinButton_update.TabIndex = 176;
            this.skinButton_update.UseVisualStyleBackColor = false;
            this.skinButton_update.Click += new System.EventHandler(this.skinButton_update_Click);
            // 
            // skinLabel_server_status
            // 
            this.skinLabel_server_status.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.skinLabel_server_status.AutoSize = true;
            this.skinLabel_server_status.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel_server_status.BorderColor = System.Drawing.Color.White;
            this.skinLabel_server_status.Font = new System.Drawing.Font("微软雅黑", 8F);
            this.skinLabel_server_status.ForeColor = System.Drawing.Color.Black;
            this.skinLabel_server_status.Location = new System.Drawing.Point(41, 396);
            this.skinLabel_server_status.Name = "skinLabel_server_status";
            this.skinLabel_server_status.Size = new System.Drawing.Size(118, 16);
            this.skinLabel_server_status.TabIndex = 175;
            this.skinLabel_server_status.Text = "成功连接至电子公章网";
            // 
            // skinPictureBox_server_status
            // 
            this.skinPictureBox_server_status.BackColor = System.Drawing.Color.Transparent;
            this.skinPictureBox_server_status.Image = ((System.Drawing.Image)(resources.GetObject("skinPictureBox_server_status.Image")));
            this.skinPictureBox_server_status.Location = new System.Drawing.Point(17, 401);
            this.skinPictureBox_server_status.Name = "skinPictureBox_server_status";
            this.skinPictureBox_server_status.Size = new System.Drawing.Size(17, 12);
            this.skinPictureBox_server_status.TabIndex = 174;
            this.skinPictureBox_server_status.TabStop = false;
            // 
            // skinLabel19
            // 
            this.skinLabel19.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.skinLabel19.AutoSize = true;
            this.skinLabel19.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel19.BorderColor = System.Drawing.Color.White;
            this.skinLabel19.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.skinLabel19.ForeColor = System.Drawing.Color.FromArgb(112, 112, 112);
            this.skinLabel19.Location = new System.Drawing.Point(206, 43);
            this.skinLabel19.Name = "skinLabel19";
            this.skinLabel19.Size = new System.Drawing.Size(219, 26);
            this.skinLabel19.TabIndex = 163;
            this.skinLabel19.Text = "请插入电子印章USBKey";
            // 
            // skinPictureBox7
            // 
            this.skinPictureBox7.BackColor = System.Drawing.Color.Transparent;
            this.skinPictureBox7.Image = ((System.Drawing.Image)(resources.GetObject("skinPictureBox7.Image")));
            this.skinPictureBox7.Location = new System.Drawing.Point(33, 27);
            this.skinPictureBox7.Name = "skinPictureBox7";
            this.skinPictureBox7.Size = new System.Drawing.Size(146, 118);
            this.skinPictureBox7.TabIndex = 162;
            this.skinPictureBox7.TabStop = false;
            this.skinPictureBox7.Click += new System.EventHandler(this.skinPictureBox7_Click);
            // 
            // tabPageEx_cert
            // 
            this.tabPageEx_cert.BackColor = System.Drawing.Color.White;
            this.tabPageEx_cert.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tabPageEx_cert.Controls.Add(this.skinToolStrip2);
            this.tabPageEx_cert.Controls.Add(this.lv_cert);
            this.tabPageEx_cert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageEx_cert.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.tabPageEx_cert.ForeColor = System.Drawing.Color.White;
            this.tabPageEx_cert.ImageIndex = 14;
            this.tabPageEx_cert.Location = new System.Drawing.Point(0, 75);
            this.tabPageEx_cert.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageEx_cert.Name = "tabPageEx_cert";
            this.tabPageEx_cert.Size = new System.Drawing.Size(795, 420);
            this.tabPageEx_cert.TabIndex = 4;
            this.tabPageEx_cert.TabItemImage = null;
            this.tabPageEx_cert.Text = "证书管理";
            // 
            // skinToolStrip2
            // 
            this.skinToolStrip2.Arrow = System.Drawing.Color.White;
            this.skinToolStrip2.AutoSize = false;
            this.skinToolStrip2.Back = System.Drawing.Color.Transparent;
            this.skinToolStrip2.BackColor = System.Drawing.Color.Transparent;
            this.skinToolStrip2.BackRadius = 4;
            this.skinToolStrip2.BackRectangle = new System.Drawing.Rectangle(5, 5, 5, 5);
            this.skinToolStrip2.Base = System.Drawing.Color.Transparent;
            this.skinToolStrip2.BaseFore = System.Drawing.Color.FromArgb(124, 124, 124);
            this.skinToolStrip2.BaseForeAnamorphosis = false;
            this.skinToolStrip2.BaseForeAnamorphosisBorder = 4;
            this.skinToolStrip2.BaseForeAnamorphosisColor = System.Drawing.Color.Black;
            this.skinToolStrip2.BaseForeOffset = new System.Drawing.Point(3, 6);
            this.skinToolStrip2.BaseHoverFore = System.Drawing.Color.FromArgb(124, 124, 124);
            this.skinToolStrip2.BaseItemAnamorphosis = false;
            this.skinToolStrip2.BaseItemBorder = System.Drawing.Color.FromArgb(93, 93, 93);
            this.skinToolStrip2.BaseItemBorderShow = false;
            this.skinToolStrip2.BaseItemDown = ((System.Drawing.Image)(resources.GetObject("skinToolStrip2.BaseItemDown")));
            this.skinToolStrip2.BaseItemHover = System.Drawing.Color.FromArgb(30, 255, 255, 255);
            this.skinToolStrip2.BaseItemMouse = ((System.Drawing.Image)(resources.GetObject("skinToolStrip2.BaseItemMouse")));
            this.skinToolStrip2.BaseItemNorml = null;
            this.skinToolStrip2.BaseItemPressed = System.Drawing.Color.Transparent;
            this.skinToolStrip2.BaseItemRadius = 2;
            this.skinToolStrip2.BaseItemRadiusStyle = CCWin.SkinClass.RoundStyle.None;
            this.skinToolStrip2.BaseItemSplitter = System.Drawing.Color.Transparent;
            this.skinToolStrip2.BindTabControl = null;
            this.skinToolStrip2.Dock = System.Windows.Forms.DockStyle.None;
            this.skinToolStrip2.DropDownImageSeparator = System.Drawing.Color.FromArgb(197, 197, 197);
            this.skinToolStrip2.Fore = System.Drawing.Color.Black;
            this.skinToolStrip2.GripMargin = new System.Windows.Forms.Padding(0);
            this.skinToolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.skinToolStrip2.HoverFore = System.Drawing.Color.White;
            this.skinToolStrip2.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.skinToolStrip2.ItemAnamorphosis = false;
            this.skinToolStrip2.ItemBorder = System.Drawing.Color.FromArgb(60, 148, 212);
            this.skinToolStrip2.ItemBorderShow = false;
            this.skinToolStrip2.ItemHover = System.Drawing.Color.FromArgb(60, 148, 212);
            this.skinToolStrip2.ItemPressed = System.Drawing.Color.FromArgb(60, 148, 212);
            this.skinToolStrip2.ItemRadius = 1;
            this.skinToolStrip2.ItemRadiusStyle = CCWin.SkinClass.RoundStyle.None;
            this.skinToolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton14,
            this.toolStripButton1});
            this.skinToolStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.skinToolStrip2.Location = new System.Drawing.Point(11, 331);
            this.skinToolStrip2.Name = "skinToolStrip2";
            this.skinToolStrip2.Padding = new System.Windows.Forms.Padding(0);
            this.skinToolStrip2.RadiusStyle = CCWin.SkinClass.RoundStyle.None;
            this.skinToolStrip2.Size = new System.Drawing.Size(778, 83);
            this.skinToolStrip2.SkinAllColor = true;
            this.skinToolStrip2.TabIndex = 174;
            this.skinToolStrip2.Text = "今天";
            this.skinToolStrip2.TitleAnamorphosis = false;
            this.skinToolStrip2.TitleColor = System.Drawing.Color.FromArgb(209, 228, 236);
            this.skinToolStrip2.TitleRadius = 4;
            this.skinToolStrip2.TitleRadiusStyle = CCWin.SkinClass.RoundStyle.None;
            // 
            // toolStripButton14
            // 
            this.toolStripButton14.AutoSize = false;
            this.toolStripButton14.AutoToolTip = false;
            this.toolStripButton14.ForeColor = System.Drawing.Color.White;
            this.toolStripButton14.Image = global::JhSESealClient.Properties.Resources._2;
            this.toolStripButton14.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButton14.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton14.Margin = new System.Windows.Forms.Padding(0);
            this.toolStripButton14.MergeIndex = 0;
            this.toolStripButton14.Name = "toolStripButton14";
            this.toolStripButton14.Size = new System.Drawing.Size(82, 71);
            this.toolStripButton14.Text = "修改UKey密码";
            this.toolStripButton14.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton14.Click += new System.EventHandler(this.toolStripButton14_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.AutoSize = false;
            this.toolStripButton1.AutoToolTip = false;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(82, 71);
            this.toolStripButton1.Text = "签章授权检测";
            this.toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click_1);
            // 
            // lv_cert
            // 
            this.lv_cert.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader14,
            this.columnHeader13});
            this.lv_cert.Dock = System.Windows.Forms.DockStyle.Top;
            this.lv_cert.FullRowSelect = true;
            this.lv_cert.HeadColor = System.Drawing.Color.LightGray;
            this.lv_cert.HideSelection = false;
            this.lv_cert.Location = new System.Drawing.Point(0, 0);
            this.lv_cert.MultiSelect = false;
            this.lv_cert.Name = "lv_cert";
            this.lv_cert.OwnerDraw = true;
            this.lv_cert.RowBackColor2 = System.Drawing.Color.White;
            this.lv_cert.SelectedColor = System.Drawing.Color.LightGray;
            this.lv_cert.Size = new System.Drawing.Size(795, 328);
            this.lv_cert.TabIndex = 2;
            this.lv_cert.UseCompatibleStateImageBehavior = false;
            this.lv_cert.View = System.Windows.Forms.View.Details;
            this.lv_cert.DoubleClick += new System.EventHandler(this.lv_cert_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "颁发给";
            this.columnHeader1.Width = 231;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "颁发者";
            this.columnHeader2.Width = 126;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "算法";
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
            // columnHeader14
            // 
            this.columnHeader14.Text = "存储介质";
            // 
            // columnHeader13
            // 
            this.columnHeader13.Text = "电子印章";
            this.columnHeader13.Width = 86;
            // 
            // tabPageEx_seseal
            // 
            this.tabPageEx_seseal.BackColor = System.Drawing.Color.White;
            this.tabPageEx_seseal.Controls.Add(this.lv_seseal);
            this.tabPageEx_seseal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageEx_seseal.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.tabPageEx_seseal.ForeColor = System.Drawing.Color.White;
            this.tabPageEx_seseal.ImageIndex = 13;
            this.tabPageEx_seseal.Location = new System.Drawing.Point(0, 75);
            this.tabPageEx_seseal.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageEx_seseal.Name = "tabPageEx_seseal";
            this.tabPageEx_seseal.Size = new System.Drawing.Size(795, 420);
            this.tabPageEx_seseal.TabIndex = 5;
            this.tabPageEx_seseal.TabItemImage = null;
            this.tabPageEx_seseal.Text = "电子印章管理";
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
            this.lv_seseal.Dock = System.Windows.Forms.DockStyle.Top;
            this.lv_seseal.FullRowSelect = true;
            this.lv_seseal.HeadColor = System.Drawing.Color.LightGray;
            this.lv_seseal.HideSelection = false;
            this.lv_seseal.Location = new System.Drawing.Point(0, 0);
            this.lv_seseal.MultiSelect = false;
            this.lv_seseal.Name = "lv_seseal";
            this.lv_seseal.OwnerDraw = true;
            this.lv_seseal.RowBackColor2 = System.Drawing.Color.White;
            this.lv_seseal.SelectedColor = System.Drawing.Color.LightGray;
            this.lv_seseal.Size = new System.Drawing.Size(795, 420);
            this.lv_seseal.TabIndex = 176;
            this.lv_seseal.UseCompatibleStateImageBehavior = false;
            this.lv_seseal.View = System.Windows.Forms.View.Details;
            this.lv_seseal.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lv_seseal_MouseDoubleClick);
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "电子印章名称";
            this.columnHeader7.Width = 250;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "使用单位";
            this.columnHeader8.Width = 150;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "证书主题";
            this.columnHeader9.Width = 100;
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
            // tabPageEx_product
            // 
            this.tabPageEx_product.BackColor = System.Drawing.Color.White;
            this.tabPageEx_product.Controls.Add(this.web_appcernter_left);
            this.tabPageEx_product.Controls.Add(this.web_appcernter_right);
            this.tabPageEx_product.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageEx_product.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold);
            this.tabPageEx_product.ImageIndex = 15;
            this.tabPageEx_product.Location = new System.Drawing.Point(0, 75);
            this.tabPageEx_product.Name = "tabPageEx_product";
            this.tabPageEx_product.Size = new System.Drawing.Size(795, 420);
            this.tabPageEx_product.TabIndex = 7;
            this.tabPageEx_product.TabItemImage = null;
            this.tabPageEx_product.Text = "服务中心";
            // 
            // web_appcernter_left
            // 
            this.web_appcernter_left.Dock = System.Windows.Forms.DockStyle.Fill;
            this.web_appcernter_left.Location = new System.Drawing.Point(0, 0);
            this.web_appcernter_left.Margin = new System.Windows.Forms.Padding(0);
            this.web_appcernter_left.MinimumSize = new System.Drawing.Size(20, 20);
            this.web_appcernter_left.Name = "web_appcernter_left";
            this.web_appcernter_left.ScriptErrorsSuppressed = true;
            this.web_appcernter_left.Size = new System.Drawing.Size(558, 420);
            this.web_appcernter_left.TabIndex = 12;
            this.web_appcernter_left.Url = new System.Uri("", System.UriKind.Relative);
            this.web_appcernter_left.NavigateError += new MyWebBrowser.WebBrowserNavigateErrorEventHandler(this.web_appcernter_left_NavigateError);
            // 
            // web_appcernter_right
            // 
            this.web_appcernter_right.Dock = System.Windows.Forms.DockStyle.Right;
            this.web_appcernter_right.Location = new System.Drawing.Point(558, 0);
            this.web_appcernter_right.Margin = new System.Windows.Forms.Padding(0);
            this.web_appcernter_right.MinimumSize = new System.Drawing.Size(20, 20);
            this.web_appcernter_right.Name = "web_appcernter_right";
            this.web_appcernter_right.ScriptErrorsSuppressed = true;
            this.web_appcernter_right.Size = new System.Drawing.Size(237, 420);
            this.web_appcernter_right.TabIndex = 11;
            this.web_appcernter_right.Url = new System.Uri("", System.UriKind.Relative);
            this.web_appcernter_right.NavigateError += new MyWebBrowser.WebBrowserNavigateErrorEventHandler(this.web_appcernter_right_NavigateError);
            // 
            // tabPageEx_about
            // 
            this.tabPageEx_about.BackColor = System.Drawing.Color.White;
            this.tabPageEx_about.Controls.Add(this.splitContainer1);
            this.tabPageEx_about.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageEx_about.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.tabPageEx_about.ForeColor = System.Drawing.Color.White;
            this.tabPageEx_about.ImageIndex = 16;
            this.tabPageEx_about.Location = new System.Drawing.Point(0, 75);
            this.tabPageEx_about.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageEx_about.Name = "tabPageEx_about";
            this.tabPageEx_about.Size = new System.Drawing.Size(795, 420);
            this.tabPageEx_about.TabIndex = 6;
            this.tabPageEx_about.TabItemImage = null;
            this.tabPageEx_about.Text = "关于";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pic_logo);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.pictureBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.web_notice);
            this.splitContainer1.Size = new System.Drawing.Size(795, 420);
            this.splitContainer1.SplitterDistance = 512;
            this.splitContainer1.TabIndex = 1;
            // 
            // pic_logo
            // 
            this.pic_logo.Image = global::JhSESealClient.Properties.Resources._64;
            this.pic_logo.Location = new System.Drawing.Point(231, 38);
            this.pic_logo.Name = "pic_logo";
            this.pic_logo.Size = new System.Drawing.Size(99, 97);
            this.pic_logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pic_logo.TabIndex = 5;
            this.pic_logo.TabStop = false;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(57, 361);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(393, 30);
            this.label2.TabIndex = 1;
            this.label2.Text = "版权所有 示例软件工作室";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(16, 198);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(481, 129);
            this.label3.TabIndex = 2;
            this.label3.Text = "    专业为企业提供数字证书、电子印章的所有网络安全服务，包括RSA证书、SM2国密证书、电子签章、PDF签章客户端、电子签章管理系统等服务，为企业的安全保驾护航。";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(121, 138);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(279, 60);
            this.label1.TabIndex = 0;
            this.label1.Text = "电子公章管理客户端";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(512, 420);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // web_notice
            // 
            this.web_notice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.web_notice.Location = new System.Drawing.Point(0, 0);
            this.web_notice.Margin = new System.Windows.Forms.Padding(0);
            this.web_notice.MinimumSize = new System.Drawing.Size(20, 20);
            this.web_notice.Name = "web_notice";
            this.web_notice.ScriptErrorsSuppressed = true;
            this.web_notice.Size = new System.Drawing.Size(279, 420);
            this.web_notice.TabIndex = 10;
            this.web_notice.Url = new System.Uri("", System.UriKind.Relative);
            this.web_notice.NavigateError += new MyWebBrowser.WebBrowserNavigateErrorEventHandler(this.Web_notice_NavigateError);
            // 
            // skinLogoPanel
            // 
            this.skinLogoPanel.BackColor = System.Drawing.Color.Transparent;
            this.skinLogoPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.skinLogoPanel.Controls.Add(this.pic_ercode);
            this.skinLogoPanel.Controls.Add(this.label4);
            this.skinLogoPanel.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinLogoPanel.DownBack = null;
            this.skinLogoPanel.Location = new System.Drawing.Point(429, 25);
            this.skinLogoPanel.MouseBack = null;
            this.skinLogoPanel.Name = "skinLogoPanel";
            this.skinLogoPanel.NormlBack = null;
            this.skinLogoPanel.Size = new System.Drawing.Size(361, 75);
            this.skinLogoPanel.TabIndex = 2;
            this.skinLogoPanel.Text = "skinLogoPanel";
            // 
            // pic_ercode
            // 
            this.pic_ercode.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pic_ercode.Dock = System.Windows.Forms.DockStyle.Right;
            this.pic_ercode.Location = new System.Drawing.Point(275, 0);
            this.pic_ercode.Name = "pic_ercode";
            this.pic_ercode.Size = new System.Drawing.Size(86, 75);
            this.pic_ercode.TabIndex = 47;
            this.pic_ercode.TabStop = false;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("宋体", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.label4.Location = new System.Drawing.Point(14, 0);
            this.label4.Name = "label4";
            this.label4.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.label4.Size = new System.Drawing.Size(260, 75);
            this.label4.TabIndex = 46;
            this.label4.Text = "电子公章管理客户端";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SkinMenu
            // 
            this.SkinMenu.Arrow = System.Drawing.Color.Black;
            this.SkinMenu.Back = System.Drawing.Color.White;
            this.SkinMenu.BackRadius = 4;
            this.SkinMenu.Base = System.Drawing.Color.FromArgb(105, 200, 254);
            this.SkinMenu.DropDownImageSeparator = System.Drawing.Color.FromArgb(197, 197, 197);
            this.SkinMenu.Fore = System.Drawing.Color.Black;
            this.SkinMenu.HoverFore = System.Drawing.Color.White;
            this.SkinMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.SkinMenu.ItemAnamorphosis = false;
            this.SkinMenu.ItemBorder = System.Drawing.Color.FromArgb(180, 60, 148, 212);
            this.SkinMenu.ItemBorderShow = false;
            this.SkinMenu.ItemHover = System.Drawing.Color.FromArgb(180, 60, 148, 212);
            this.SkinMenu.ItemPressed = System.Drawing.Color.FromArgb(180, 60, 148, 212);
            this.SkinMenu.ItemRadius = 4;
            this.SkinMenu.ItemRadiusStyle = CCWin.SkinClass.RoundStyle.None;
            this.SkinMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SkinTool1,
            this.SkinTool2,
            this.SkinTool3,
            this.SkinTool4,
            this.SkinTool5,
            this.SkinTool6,
            this.SkinTool7,
            this.SkinTool8,
            this.SkinTool9});
            this.SkinMenu.ItemSplitter = System.Drawing.Color.FromArgb(60, 148, 212);
            this.SkinMenu.Name = "skinContextMenuStrip1";
            this.SkinMenu.RadiusStyle = CCWin.SkinClass.RoundStyle.All;
            this.SkinMenu.Size = new System.Drawing.Size(125, 202);
            this.SkinMenu.SkinAllColor = true;
            this.SkinMenu.TitleAnamorphosis = false;
            this.SkinMenu.TitleColor = System.Drawing.Color.FromArgb(209, 228, 236);
            this.SkinMenu.TitleRadius = 4;
            this.SkinMenu.TitleRadiusStyle = CCWin.SkinClass.RoundStyle.All;
            // 
            // SkinTool1
            // 
            this.SkinTool1.Name = "SkinTool1";
            this.SkinTool1.Size = new System.Drawing.Size(124, 22);
            this.SkinTool1.Tag = "0";
            this.SkinTool1.Text = "默认皮肤";
            this.SkinTool1.Click += new System.EventHandler(this.SkinTool_Click);
            // 
            // SkinTool2
            // 
            this.SkinTool2.Name = "SkinTool2";
            this.SkinTool2.Size = new System.Drawing.Size(124, 22);
            this.SkinTool2.Tag = "1";
            this.SkinTool2.Text = "绚彩紫色";
            this.SkinTool2.Click += new System.EventHandler(this.SkinTool_Click);
            // 
            // SkinTool3
            // 
            this.SkinTool3.Name = "SkinTool3";
            this.SkinTool3.Size = new System.Drawing.Size(124, 22);
            this.SkinTool3.Tag = "2";
            this.SkinTool3.Text = "悠然百合";
            this.SkinTool3.Click += new System.EventHandler(this.SkinTool_Click);
            // 
            // SkinTool4
            // 
            this.SkinTool4.Name = "SkinTool4";
            this.SkinTool4.Size = new System.Drawing.Size(124, 22);
            this.SkinTool4.Tag = "3";
            this.SkinTool4.Text = "漫舞派对";
            this.SkinTool4.Click += new System.EventHandler(this.SkinTool_Click);
            // 
            // SkinTool5
            // 
            this.SkinTool5.Checked = true;
            this.SkinTool5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.SkinTool5.Name = "SkinTool5";
            this.SkinTool5.Size = new System.Drawing.Size(124, 22);
            this.SkinTool5.Tag = "4";
            this.SkinTool5.Text = "绿化环保";
            // 
            // SkinTool6
            // 
            this.SkinTool6.Name = "SkinTool6";
            this.SkinTool6.Size = new System.Drawing.Size(124, 22);
            this.SkinTool6.Tag = "5";
            this.SkinTool6.Text = "蔚蓝风车";
            // 
            // SkinTool7
            // 
            this.SkinTool7.Name = "SkinTool7";
            this.SkinTool7.Size = new System.Drawing.Size(124, 22);
            this.SkinTool7.Tag = "6";
            this.SkinTool7.Text = "固若精钢";
            // 
            // SkinTool8
            // 
            this.SkinTool8.Name = "SkinTool8";
            this.SkinTool8.Size = new System.Drawing.Size(124, 22);
            this.SkinTool8.Tag = "7";
            this.SkinTool8.Text = "原木韵味";
            // 
            // SkinTool9
            // 
            this.SkinTool9.Name = "SkinTool9";
            this.SkinTool9.Size = new System.Drawing.Size(124, 22);
            this.SkinTool9.Tag = "8";
            this.SkinTool9.Text = "恭贺新春";
            // 
            // SkinToolMenu
            // 
            this.SkinToolMenu.Arrow = System.Drawing.Color.Black;
            this.SkinToolMenu.Back = System.Drawing.Color.White;
            this.SkinToolMenu.BackRadius = 4;
            this.SkinToolMenu.Base = System.Drawing.Color.FromArgb(105, 200, 254);
            this.SkinToolMenu.DropDownImageSeparator = System.Drawing.Color.FromArgb(197, 197, 197);
            this.SkinToolMenu.Fore = System.Drawing.Color.Black;
            this.SkinToolMenu.HoverFore = System.Drawing.Color.White;
            this.SkinToolMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.SkinToolMenu.ItemAnamorphosis = false;
            this.SkinToolMenu.ItemBorder = System.Drawing.Color.FromArgb(180, 60, 148, 212);
            this.SkinToolMenu.ItemBorderShow = false;
            this.SkinToolMenu.ItemHover = System.Drawing.Color.FromArgb(180, 60, 148, 212);
            this.SkinToolMenu.ItemPressed = System.Drawing.Color.FromArgb(180, 60, 148, 212);
            this.SkinToolMenu.ItemRadius = 4;
            this.SkinToolMenu.ItemRadiusStyle = CCWin.SkinClass.RoundStyle.None;
            this.SkinToolMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem5,
            this.toolStripMenuItem4,
            this.开机启动ToolStripMenuItem,
            this.环境监测ToolStripMenuItem,
            this.软件设置ToolStripMenuItem,
            this.电子签章工具ToolStripMenuItem,
            this.toolStripMenuItem6,
            this.关于ToolStripMenuItem,
            this.toolStripMenuItem7,
            this.退出ToolStripMenuItem});
            this.SkinToolMenu.ItemSplitter = System.Drawing.Color.FromArgb(60, 148, 212);
            this.SkinToolMenu.Name = "SkinToolMenu";
            this.SkinToolMenu.RadiusStyle = CCWin.SkinClass.RoundStyle.All;
            this.SkinToolMenu.Size = new System.Drawing.Size(149, 176);
            this.SkinToolMenu.SkinAllColor = true;
            this.SkinToolMenu.TitleAnamorphosis = false;
            this.SkinToolMenu.TitleColor = System.Drawing.Color.FromArgb(209, 228, 236);
            this.SkinToolMenu.TitleRadius = 4;
            this.SkinToolMenu.TitleRadiusStyle = CCWin.SkinClass.RoundStyle.All;
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(148, 22);
            this.toolStripMenuItem5.Text = "显示主界面";
            this.toolStripMenuItem5.Click += new System.EventHandler(this.toolStripMenuItem5_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(145, 6);
            // 
            // 开机启动ToolStripMenuItem
            // 
            this.开机启动ToolStripMenuItem.Name = "开机启动ToolStripMenuItem";
            this.开机启动ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.开机启动ToolStripMenuItem.Text = "开机启动";
            this.开机启动ToolStripMenuItem.Click += new System.EventHandler(this.开机启动ToolStripMenuItem_Click);
            // 
            // 环境监测ToolStripMenuItem
            // 
            this.环境监测ToolStripMenuItem.Name = "环境监测ToolStripMenuItem";
            this.环境监测ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.环境监测ToolStripMenuItem.Text = "本机环境检测";
            this.环境监测ToolStripMenuItem.Click += new System.EventHandler(this.环境监测ToolStripMenuItem_Click);
            // 
            // 软件设置ToolStripMenuItem
            // 
            this.软件设置ToolStripMenuItem.Name = "软件设置ToolStripMenuItem";
            this.软件设置ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.软件设置ToolStripMenuItem.Text = "软件设置";
            this.软件设置ToolStripMenuItem.Click += new System.EventHandler(this.软件设置ToolStripMenuItem_Click);
            // 
            // 电子签章工具ToolStripMenuItem
            // 
            this.电子签章工具ToolStripMenuItem.Name = "电子签章工具ToolStripMenuItem";
            this.电子签章工具ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.电子签章工具ToolStripMenuItem.Text = "电子签章工具";
            this.电子签章工具ToolStripMenuItem.Visible = false;
            this.电子签章工具ToolStripMenuItem.Click += new System.EventHandler(this.电子签章工具ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(145, 6);
            // 
            // 关于ToolStripMenuItem
            // 
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.关于ToolStripMenuItem.Text = "关于";
            this.关于ToolStripMenuItem.Click += new System.EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(145, 6);
            // 
            // 退出ToolStripMenuItem
            // 
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.退出ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.退出ToolStripMenuItem.Text = "退出";
            this.退出ToolStripMenuItem.Click += new System.EventHandler(this.退出ToolStripMenuItem_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.menu_tray;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "电子公章客户端";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // menu_tray
            // 
            this.menu_tray.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.menu_tray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.显示ToolStripMenuItem,
            this.toolStripMenuItem1});
            this.menu_tray.Name = "contextMenuStrip1";
            this.menu_tray.Size = new System.Drawing.Size(101, 48);
            // 
            // 显示ToolStripMenuItem
            // 
            this.显示ToolStripMenuItem.Name = "显示ToolStripMenuItem";
            this.显示ToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.显示ToolStripMenuItem.Text = "显示";
            this.显示ToolStripMenuItem.Click += new System.EventHandler(this.显示ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(100, 22);
            this.toolStripMenuItem1.Text = "退出";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // frmSESealClient
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.SkyBlue;
            this.BackShade = false;
            this.CanResize = false;
            this.CaptionFont = new System.Drawing.Font("Microsoft YaHei UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.CaptionHeight = 22;
            this.ClientSize = new System.Drawing.Size(800, 525);
            this.CloseBoxSize = new System.Drawing.Size(27, 22);
            this.CloseDownBack = global::JhSESealClient.Properties.Resources.CloseDownBack;
            this.CloseMouseBack = global::JhSESealClient.Properties.Resources.CloseMouseBack;
            this.CloseNormlBack = global::JhSESealClient.Properties.Resources.CloseNormlBack;
            this.Controls.Add(this.skinLogoPanel);
            this.Controls.Add(this.skinTabControl1);
            this.EffectBack = System.Drawing.Color.Black;
            this.EffectCaption = CCWin.TitleType.Title;
            this.EffectWidth = 0;
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.MaximizeBox = false;
            this.MaxSize = new System.Drawing.Size(27, 22);
            this.MiniDownBack = global::JhSESealClient.Properties.Resources.MiniDownBack;
            this.MiniMouseBack = global::JhSESealClient.Properties.Resources.MiniMouseBack;
            this.MiniNormlBack = global::JhSESealClient.Properties.Resources.MiniNormlBack;
            this.MiniSize = new System.Drawing.Size(27, 22);
            this.Name = "frmSESealClient";
            this.Radius = 1;
            this.RoundStyle = CCWin.SkinClass.RoundStyle.None;
            this.ShowBorder = false;
            this.ShowDrawIcon = false;
            this.SkinOpacity = 0.99D;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            cmSysButton1.Bounds = new System.Drawing.Rectangle(713, 0, 27, 22);
            cmSysButton1.BoxState = CCWin.ControlBoxState.Normal;
            cmSysButton1.Location = new System.Drawing.Point(713, 0);
            cmSysButton1.Name = "SysTool";
            cmSysButton1.OwnerForm = this;
            cmSysButton1.Size = new System.Drawing.Size(27, 22);
            cmSysButton1.SysButtonDown = global::JhSESealClient.Properties.Resources.cmSysButton1_SysButtonDown;
            cmSysButton1.SysButtonMouse = global::JhSESealClient.Properties.Resources.cmSysButton1_SysButtonMouse;
            cmSysButton1.SysButtonNorml = global::JhSESealClient.Properties.Resources.cmSysButton1_SysButtonNorml;
            cmSysButton1.ToolTip = "主菜单";
            cmSysButton2.Bounds = new System.Drawing.Rectangle(686, 0, 27, 22);
            cmSysButton2.BoxState = CCWin.ControlBoxState.Normal;
            cmSysButton2.Location = new System.Drawing.Point(686, 0);
            cmSysButton2.Name = "SysMsg";
            cmSysButton2.OwnerForm = this;
            cmSysButton2.Size = new System.Drawing.Size(27, 22);
            cmSysButton2.SysButtonDown = global::JhSESealClient.Properties.Resources.cmSysButton2_SysButtonDown;
            cmSysButton2.SysButtonMouse = global::JhSESealClient.Properties.Resources.cmSysButton2_SysButtonMouse;
            cmSysButton2.SysButtonNorml = global::JhSESealClient.Properties.Resources.cmSysButton2_SysButtonNorml;
            cmSysButton2.ToolTip = "反馈意见";
            cmSysButton3.Bounds = new System.Drawing.Rectangle(659, 0, 27, 22);
            cmSysButton3.BoxState = CCWin.ControlBoxState.Normal;
            cmSysButton3.Location = new System.Drawing.Point(659, 0);
            cmSysButton3.Name = "SysSkin";
            cmSysButton3.OwnerForm = this;
            cmSysButton3.Size = new System.Drawing.Size(27, 22);
            cmSysButton3.SysButtonDown = global::JhSESealClient.Properties.Resources.cmSysButton3_SysButtonDown;
            cmSysButton3.SysButtonMouse = global::JhSESealClient.Properties.Resources.cmSysButton3_SysButtonMouse;
            cmSysButton3.SysButtonNorml = global::JhSESealClient.Properties.Resources.cmSysButton3_SysButtonNorml;
            cmSysButton3.ToolTip = "换肤";
            cmSysButton3.Visibale = false;
            this.SysButtonItems.AddRange(new CCWin.CmSysButton[] {
            cmSysButton1,
            cmSysButton2,
            cmSysButton3});
            this.Text = "电子公章管理客户端";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleOffset = new System.Drawing.Point(13, 4);
            this.SysBottomClick += new CCWin.CCSkinMain.SysBottomEventHandler(this.frmSESealClient_SysBottomClick);
            this.Deactivate += new System.EventHandler(this.frmSESealClient_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSESealClient_FormClosing);
            this.Load += new System.EventHandler(this.frmSESealClient_Load);
            this.skinTabControl1.ResumeLayout(false);
            this.tabPageEx_home.ResumeLayout(false);
            this.tabPageEx_home.PerformLayout();
            this.panel_seal.ResumeLayout(false);
            this.panel_seal.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_sesealimg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox_server_status)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skinPictureBox7)).EndInit();
            this.tabPageEx_cert.ResumeLayout(false);
            this.skinToolStrip2.ResumeLayout(false);
            this.skinToolStrip2.PerformLayout();
            this.tabPageEx_seseal.ResumeLayout(false);
            this.tabPageEx_product.ResumeLayout(false);
            this.tabPageEx_about.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic_logo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.skinLogoPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic_ercode)).EndInit();
            this.SkinMenu.ResumeLayout(false);
            this.SkinToolMenu.ResumeLayout(false);
            this.menu_tray.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CCWin.SkinControl.SkinTabControl skinTabControl1;
        private CCWin.SkinControl.SkinPanel skinLogoPanel;
        private CCWin.SkinControl.SkinTabPage tabPageEx_home;
        private CCWin.SkinControl.SkinLabel skinLabel19;
        private CCWin.SkinControl.SkinPictureBox skinPictureBox7;
        private CCWin.SkinControl.SkinTabPage tabPageEx_cert;
        private CCWin.SkinControl.SkinTabPage tabPageEx_seseal;
        private CCWin.SkinControl.SkinTabPage tabPageEx_about;
        private System.Windows.Forms.ImageList imageList;
        private CCWin.SkinControl.SkinListView lv_cert;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.DataGridViewTextBoxColumn JCName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Miaosu;
        private System.Windows.Forms.DataGridViewTextBoxColumn Gs;
        private System.Windows.Forms.DataGridViewTextBoxColumn JsId;
        private System.Windows.Forms.DataGridViewTextBoxColumn fuJcId;
        private System.Windows.Forms.DataGridViewTextBoxColumn Yxj;
        private CCWin.SkinControl.SkinContextMenuStrip SkinMenu;
        private System.Windows.Forms.ToolStripMenuItem SkinTool1;
        private System.Windows.Forms.ToolStripMenuItem SkinTool2;
        private System.Windows.Forms.ToolStripMenuItem SkinTool3;
        private System.Windows.Forms.ToolStripMenuItem SkinTool4;
        private System.Windows.Forms.ToolStripMenuItem SkinTool5;
        private System.Windows.Forms.ToolStripMenuItem SkinTool6;
        private System.Windows.Forms.ToolStripMenuItem SkinTool7;
        private System.Windows.Forms.ToolStripMenuItem SkinTool8;
        private System.Windows.Forms.ToolStripMenuItem SkinTool9;
        private CCWin.SkinControl.SkinContextMenuStrip SkinToolMenu;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 开机启动ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 软件设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 关于ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 退出ToolStripMenuItem;
        private System.Windows.Forms.Label label4;
        private CCWin.SkinControl.SkinButton skinButton_update;
        private CCWin.SkinControl.SkinLabel skinLabel_server_status;
        private CCWin.SkinControl.SkinPictureBox skinPictureBox_server_status;
        private CCWin.SkinControl.SkinToolStrip skinToolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripButton14;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbl_seseal_company;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label lbl_seseal_name;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label lbl_seseal_sn;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label lbl_certstorage;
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
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox pic_sesealimg;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip menu_tray;
        private System.Windows.Forms.ToolStripMenuItem 显示ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private CCWin.SkinControl.SkinListView lv_seseal;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        private CCWin.SkinControl.SkinTabPage tabPageEx_product;
        private System.Windows.Forms.ToolStripMenuItem 环境监测ToolStripMenuItem;
        private CCWin.SkinControl.SkinLabel skinLabel_version;
        private CCWin.SkinControl.SkinLabel skinLabel_home_ukey;
        private CCWin.SkinControl.SkinPictureBox skinPictureBox2;
        private CCWin.SkinControl.SkinLabel skinLabel_home_cert;
        private CCWin.SkinControl.SkinPictureBox skinPictureBox1;
        private CCWin.SkinControl.SkinLabel skinLabel_home_seseal;
        private CCWin.SkinControl.SkinPictureBox skinPictureBox3;
        private System.Windows.Forms.ColumnHeader columnHeader13;
        private System.Windows.Forms.ColumnHeader columnHeader14;
        private System.Windows.Forms.PictureBox pic_logo;
        private System.Windows.Forms.Panel panel_seal;
        private MyWebBrowser web_notice;
        private MyWebBrowser web_appcernter_left;
        private MyWebBrowser web_appcernter_right;
        private System.Windows.Forms.PictureBox pic_ercode;
        private System.Windows.Forms.ToolStripMenuItem 电子签章工具ToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
    }
}
