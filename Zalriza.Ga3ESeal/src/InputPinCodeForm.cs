/*
 * Modal PIN prompt. The caller can set m_passType to change the label, shows the dialog, and on
 * DialogResult.OK reads LastUserPinCode. OK stays disabled until at least four characters are
 * typed, and Enter accepts the same way as OK. Cancel returns DialogResult.Cancel and leaves
 * LastUserPinCode unchanged.
 */
using System;
using CCWin;
using System.Windows.Forms;

namespace Zalriza.Ga3ESeal
{
    public partial class InputPinCodeForm : CCSkinMain
    {

        // 最近一次用户输入的PIN码信息
        public string LastUserPinCode { get; private set; }

        /// <summary>
        /// Copied into the label on Load, so set it before the dialog is shown.
        /// </summary>
        public String m_passType = "用户口令";
        public InputPinCodeForm()
        {
            InitializeComponent();
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            LastUserPinCode = txt_passwd.Text;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void txt_passwd_TextChanged(object sender, EventArgs e)
        {
            if (txt_passwd.Text.Length < 4)
                btn_ok.Enabled = false;
            else
                btn_ok.Enabled = true;
        }

        private void btn_cancle_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
         
        private void InputPinCodeForm_Load(object sender, EventArgs e)
        {
            label_passType.Text = m_passType;
        }

        private void txt_passwd_KeyDown(object sender, KeyEventArgs e)
        {
            //表示处理来自回车键
            if (e.KeyCode == Keys.Enter && txt_passwd.Text.Length >= 4)
                btn_ok_Click(sender, e);
        }
    }
}
