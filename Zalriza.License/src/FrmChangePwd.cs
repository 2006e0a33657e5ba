/*
 * Collects the key's old PIN and a new PIN typed twice, checks the new one, and returns both
 * through StrOldPin and StrNewPin once the dialog ends with OK. Pressing Enter in the confirm box
 * runs the same checks as the OK button.
 */
using System;

namespace Zalriza.License
{
    public partial class frmChangePwd : CCWin.CCSkinMain
    {
        public frmChangePwd()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both PIN fields are set from the trimmed text boxes on every OK attempt, even when a
        /// later check rejects the input, so callers should read them only after an OK result.
        /// </summary>
        private string strOldPin = "";
        public string StrOldPin
        {
            get { return strOldPin; }
            set { strOldPin = value; }
        }

        private string strNewPin = "";
        public string StrNewPin
        {
            get { return strNewPin; }
            set { strNewPin = value; }
        }

        private void frmChangePwd_Load(object sender, EventArgs e)
        {
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            strOldPin = txtOldPwd.Text.Trim();
            strNewPin = txtNewPwd.Text.Trim();
            // Length is counted after trimming, so "ab1" (3 characters) and any 17-character entry
            // are refused here, before the complexity or match checks run.
            if(strNewPin.Trim().Length < 4 || strNewPin.Trim().Length > 16)
            {
                System.Windows.Forms.MessageBox.Show("密码长度必须为4-16位！");
                return;
            }

            if(!CheckPwd(strNewPin))
            {
                if(System.Windows.Forms.MessageBox.Show("密码复杂度较低，可能会带来安全隐患！仍要使用该密码吗？", "密码复杂度确认", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
            }
            if (strNewPin == this.txtNewPwd2.Text.Trim())
            {
                // Setting DialogResult on a form shown with ShowDialog closes it; a mismatch
                // leaves the dialog open for another try.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;  //must add
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("两次输入的新Pin码不相同！");
            }
        }

        private void btnCanel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private bool CheckPwd(string pwd)
        {
            if (string.IsNullOrEmpty(pwd))
            {
                return false;
            }

            // The lookaheads need at least one ASCII letter and one digit anywhere in the text:
            // "ab12" matches, while "abcd" and "1234" do not.
            var regPwd = new System.Text.RegularExpressions.Regex(@"^(?=.*[a-zA-Z])(?=.*\d).+$");
            return regPwd.IsMatch(pwd);
        }

        private void txtNewPwd2_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                btnOK_Click(sender, e);
            }
        }
    }
}
