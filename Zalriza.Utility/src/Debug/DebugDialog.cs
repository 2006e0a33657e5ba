/*
 * A single log window that also serves as the IDebugLogger. The static instance is built when the
 * class is first used, Init shows the window, and each Log call appends one formatted line.
 * Closing only hides the window, so the instance stays usable.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalriza.Utility.Debug
{
    public class DebugDialog : Form, IDebugLogger
    {
        private IContainer components;
        private TextBox DebugMessageTextBox;
        /// <summary>
        /// Built once in the static initializer; every logger obtained from DebugLogger shares this
        /// form.
        /// </summary>
        private static readonly DebugDialog Dialog = new DebugDialog();

        public static DebugDialog Instance
        {
            get { return Dialog; }
        }

        private DebugDialog()
        {
            InitializeComponent();
        }

        public void Init()
        {
            Show();
        }

        public void Log(DebugMessage message)
        {
            DebugMessageTextBox.AppendText(message.ToString());
            DebugMessageTextBox.AppendText("\r\n");
        }

        public void Log(string message)
        {
            Log(new DebugMessage(message));
        }

        private void DebugDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            Hide();
            // Cancelling a user close keeps the form from being disposed, so later Log calls and Init
            // still work on the hidden window.
            e.Cancel = e.CloseReason == CloseReason.UserClosing;
        }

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
            DebugMessageTextBox = new TextBox();
            SuspendLayout();
            DebugMessageTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom)
                                         | AnchorStyles.Left
                                         | AnchorStyles.Right;
            DebugMessageTextBox.Location = new Point(12, 12);
            DebugMessageTextBox.Multiline = true;
            DebugMessageTextBox.Name = "DebugMessageTextBox";
            DebugMessageTextBox.ReadOnly = true;
            DebugMessageTextBox.ScrollBars = ScrollBars.Both;
            DebugMessageTextBox.Size = new Size(501, 359);
            DebugMessageTextBox.TabIndex = 0;
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(525, 383);
            Controls.Add(DebugMessageTextBox);
            Name = "DebugDialog";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "调试信息";
            FormClosing += DebugDialog_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
