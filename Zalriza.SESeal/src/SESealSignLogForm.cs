/*
 * Binds the first table of each of the two DataSets from ZySignDBCache to the two grids on load,
 * but only if the SQLite store exists. It then removes the HTML tab, so only the file grid shows.
 * While that grid paints, raw IsActive values are turned into upload-status text.
 */
using System;
using System.Windows.Forms;

namespace Zalriza.SESeal
{
    public partial class SESealSignLogForm : CCWin.CCSkinMain
    {
        public SESealSignLogForm()
        {
            InitializeComponent();
        }

        private void SESealLogForm_Load(object sender, EventArgs e)
        {
            // Without this, the grid would add a column for every table field on top of the seven
            // designer columns bound by DataPropertyName.
            this.dataGridView_file.AutoGenerateColumns = false;
            if (ZySignDBCache.IsExistsSqliteDB())
            {
                System.Data.DataSet set = ZySignDBCache.GetHtmlSignLog();
                if ((set != null) && (set.Tables.Count > 0))
                {
                    this.dataGridView_html.DataSource = set.Tables[0];
                }
                System.Data.DataSet set2 = ZySignDBCache.GetFileSignLog();
                if ((set2 != null) && (set2.Tables.Count > 0))
                {
                    this.dataGridView_file.DataSource = set2.Tables[0];
                }
            }
            // Setting Parent to null removes the page from the tab control, yet the HTML grid
            // stays bound.
            this.tab_signlog.Controls["tabPage_html"].Parent = null;
        }

        private void btn_add_Click(object sender, EventArgs e)
        {
        }

        private void btn_close_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void dataGridView_file_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (this.IsActive.Index == e.ColumnIndex)
            {
                if (e.Value == null)
                {
                    return;
                }
                // For example, "2" shows as uploaded, while "0" or any other non-null value shows
                // as not uploaded.
                if (e.Value.ToString() == "2")
                {
                    e.Value = "已上传";
                }
                else
                {
                    e.Value = "未上传";
                }
            }
        }
    }
}
