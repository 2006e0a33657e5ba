/*
 * Fills a details ListView, on load, with five environment checks: OS name with service pack,
 * edition, bitness, and the registration state of components looked up by class ID through
 * WinOper.Computer.CheckRegistredOcx. Each row holds a check name and one result sub-item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zalriza.Common;
using WinOper = Zalriza.Common.WinOper;

namespace Zalriza.SESeal
{
    public partial class frmDetection : CCWin.CCSkinMain
    {
        public frmDetection()
        {
            InitializeComponent();
        }

        private void frmDetection_Load(object sender, EventArgs e)
        {
            // Ascending sort orders rows by their item text, not by the order in which they are
            // added.
            this.lsvLocal.View = View.Details;
            this.lsvLocal.LabelEdit = false;
            this.lsvLocal.AllowColumnReorder = false;
            this.lsvLocal.CheckBoxes = false;
            this.lsvLocal.FullRowSelect = true;
            this.lsvLocal.GridLines = true;
            this.lsvLocal.Sorting = SortOrder.Ascending;

            ListViewItem li1 = new ListViewItem("操作系统", 0);
            // Checked has no visible effect because CheckBoxes is false.
            li1.Checked = true;
            li1.SubItems.Add(WinOper.OSVersionInfo.Name + " " + WinOper.OSVersionInfo.ServicePack);

            ListViewItem li2 = new ListViewItem("操作系统版本", 0);
            li2.Checked = true;
            li2.SubItems.Add(WinOper.OSVersionInfo.Edition);

            ListViewItem li3 = new ListViewItem("操作系统位数", 0);
            li3.Checked = true;
            // For example, an OSBits value of 64 is shown as "64位".
            li3.SubItems.Add(WinOper.OSVersionInfo.OSBits.ToString() + "位");

            ListViewItem li4 = new ListViewItem("检测capicom控件", 0);
            li4.Checked = true;
            if (WinOper.Computer.CheckRegistredOcx("17E3A1C3-EA8A-4970-AF29-7F54610B1D4C"))
            {
                li4.SubItems.Add("控件已注册");
            }
            else
            {
                li4.SubItems.Add("控件未注册");
            }

            ListViewItem li5 = new ListViewItem("检测PDF签章库", 0);
            li5.Checked = true;
            // The PDF row needs two class IDs: if the first is missing it shows not registered; if
            // the first is present but the second is missing it shows a registration error; it
            // shows registered only when both are present.
            if (WinOper.Computer.CheckRegistredOcx("7C387F0D-304C-4BBB-B983-D59723E33094"))
            {
                if (WinOper.Computer.CheckRegistredOcx("13DF20E6-8496-446A-8BFB-B60A8C3BF1B5"))
                {
                    li5.SubItems.Add("控件已注册");
                }
                else
                {
                    li5.SubItems.Add("控件注册异常");
                }
            }
            else
            {
                li5.SubItems.Add("控件未注册");
            }

            // Column widths are 300 and 200 pixels, and the five rows are added after the columns.
            this.lsvLocal.Columns.Add("检测项目", 300, HorizontalAlignment.Left);
            this.lsvLocal.Columns.Add("检测结果", 200, HorizontalAlignment.Left);
            this.lsvLocal.Items.AddRange(new ListViewItem[] { li1, li2, li3, li4, li5 });
        }
    }
}
