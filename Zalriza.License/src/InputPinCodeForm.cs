/*
 * Modal PIN prompt: OK stores the text in LastUserPinCode and closes with DialogResult.OK, while
 * Cancel closes with DialogResult.Cancel and leaves LastUserPinCode as it was. The text handler
 * keeps OK disabled while fewer than four characters are entered.
 */
using System;
using System.Windows.Forms;

namespace Zalriza.License
{
    public partial class InputPinCodeForm : CCWin.CCSkinMain
    {
        public string LastUserPinCode { get; private set; }
        /// <summary>
        /// Copied into the label on Load, so it must be set before the dialog is shown.
        /// </summary>
        public string m_passType = "用户口令";
        public InputPinCodeForm()
        {
            InitializeComponent();
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            LastUserPinCode = txt_passwd.Text;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void txt_passwd_TextChanged(object sender, EventArgs e)
        {
            if (txt_passwd.Text.Length < 4)
            {
                btn_ok.Enabled = false;
                return;
            }
            
            btn_ok.Enabled = true;
        }

        private void btn_cancle_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void InputPinCodeForm_Load(object sender, EventArgs e)
        {
            this.label_passType.Text = m_passType;
        }

        private void txt_passwd_KeyDown(object sender, KeyEventArgs e)
        {
            // Tests btn_ok.Enabled, so Enter follows the same four-character rule as the button.
            if (e.KeyCode == Keys.Return && btn_ok.Enabled) //按回车触发登录按钮。
            {
                btn_ok_Click(sender, e);
            }
        }
    }
}
