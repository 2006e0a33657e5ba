namespace Zalriza.SESeal
{
    partial class frmDetection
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
            this.lsvLocal = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // lsvLocal
            // 
            this.lsvLocal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvLocal.Location = new System.Drawing.Point(4, 28);
            this.lsvLocal.Name = "lsvLocal";
            this.lsvLocal.Size = new System.Drawing.Size(440, 195);
            this.lsvLocal.TabIndex = 0;
            this.lsvLocal.UseCompatibleStateImageBehavior = false;
            this.lsvLocal.View = System.Windows.Forms.View.Details;
            // 
            // frmDetection
            // 
            this.ClientSize = new System.Drawing.Size(448, 227);
            this.Controls.Add(this.lsvLocal);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDetection";
            this.ShowDrawIcon = false;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "本机环境检测";
            this.Load += new System.EventHandler(this.frmDetection_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lsvLocal;
    }
}
