/*
 * Shows a read-only view of a license. A caller assigns regInfo and curUserInfo, then shows the
 * form, and the Load handler copies them into controls. Product entries keyed "pdf", "word",
 * "html" and "tsa" tick a checkbox and select a level in the matching drop-down. Where a
 * "begin||end" string exists, they also fill disabled date pickers. User fields fill read-only
 * text boxes. As laid out, only the pdf row is visible; the word, html and tsa controls are
 * hidden, so their values are set but not seen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Zalriza.License;
namespace Zalriza.SESeal
{
    public class ProductsAuthFrm : CCWin.CCSkinMain
    {
        /// <summary>
        /// Must be set before the form is first shown, because the Load handler reads it only then;
        /// null leaves the product area at its designer defaults.
        /// </summary>
        public RegisterInformationV2 regInfo;
        /// <summary>
        /// Read at the same point as regInfo; null leaves every user text box empty.
        /// </summary>
        public UserInfo curUserInfo;

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox4;
        private DateTimePicker dt_word_end;
        private Label label16;
        private DateTimePicker dt_word_begin;
        private Label label17;
        private DateTimePicker dt_html_end;
        private Label label14;
        private DateTimePicker dt_html_begin;
        private Label label15;
        private DateTimePicker dt_pdf_end;
        private Label label13;
        private DateTimePicker dt_pdf_begin;
        private Label label12;
        private CheckBox check_tsa;
        private Label label10;
        private ComboBox cb_htmllevel;
        private CheckBox check_html;
        private Label label9;
        private ComboBox cb_wordlevel;
        private CheckBox check_word;
        private Label label11;
        private ComboBox cb_pdflevel;
        private CheckBox check_pdf;
        private GroupBox groupBox2;
        private TextBox txt_serialID;
        private Label label8;
        private TextBox txt_UserID;
        private Label label7;
        private TextBox txt_extra;
        private Label label6;
        private TextBox txt_direction;
        private Label label5;
        private TextBox txt_position;
        private Label label4;
        private TextBox txt_username;
        private Label label3;
        private TextBox txt_company;
        private Label label2;

        /// <summary>
        /// Controls exist once InitializeComponent returns, but they get their values only when
        /// Load fires.
        /// </summary>
        public ProductsAuthFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scans every item and keeps the last index whose text equals key exactly
        /// (case-sensitive), or -1 when none match; with the three level items, a key equal to the
        /// second item gives 1. Assigning -1 to SelectedIndex leaves the combo with no selection.
        /// </summary>
        public int GetComboxValue(ComboBox cb, string key)
        {
            int i = -1;
            for (int j = 0; j < cb.Items.Count; j++)
            {
                if (cb.Items[j].ToString() == key)
                {
                    i = j;
                }
            }
            return i;
        }

        private void ProductsAuthFrm_Load(object sender, EventArgs e)
        {
            if (regInfo != null)
            {
                // Keys are compared exactly, so any other key or different casing is ignored; each
                // recognised key drives only its own row of controls.
                foreach (KeyValuePair<string, string> kv in regInfo.LevelOfProductDic)
                {
                    if (kv.Key == "pdf")
                    {
                        check_pdf.Checked = true;
                        cb_pdflevel.SelectedIndex = GetComboxValue(cb_pdflevel, kv.Value);
                        string p_pdf_val = "";
                        // A product that has a level but no validity entry keeps the pickers'
                        // default values.
                        if (regInfo.ValidOfProductDic.TryGetValue(kv.Key, out p_pdf_val))
                        {
                            // Expects exactly two parts separated by "||". Empty parts are
                            // dropped, so a string ending in "||" yields one part and both pickers
                            // stay unchanged. Each part is parsed with the current culture, and a
                            // part that fails to parse leaves only its own picker unchanged.
                            string[] arr = p_pdf_val.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                            if (arr != null && arr.Length == 2)
                            {
                                DateTime dt;
                                if (DateTime.TryParse(arr[0], out dt))
                                {
                                    dt_pdf_begin.Value = dt;
                                }
                                if (DateTime.TryParse(arr[1], out dt))
                                {
                                    dt_pdf_end.Value = dt;
                                }
                            }
                        }
                    }
                    if (kv.Key == "word")
                    {
                        check_word.Checked = true;
                        cb_wordlevel.SelectedIndex = GetComboxValue(cb_wordlevel, kv.Value);
                        string p_word_val = "";
                        if (regInfo.ValidOfProductDic.TryGetValue(kv.Key, out p_word_val))
                        {
                            string[] arr = p_word_val.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                            if (arr != null && arr.Length == 2)
                            {
                                DateTime dt;
                                if (DateTime.TryParse(arr[0], out dt))
                                {
                                    dt_word_begin.Value = dt;
                                }
                                if (DateTime.TryParse(arr[1], out dt))
                                {
                                    dt_word_end.Value = dt;
                                }
                            }
                        }
                    }
                    if (kv.Key == "html")
                    {
                        check_html.Checked = true;
                        cb_htmllevel.SelectedIndex = GetComboxValue(cb_htmllevel, kv.Value);
                        string p_html_val = "";
                        if (regInfo.ValidOfProductDic.TryGetValue(kv.Key, out p_html_val))
                        {
                            string[] arr = p_html_val.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                            if (arr != null && arr.Length == 2)
                            {
                                DateTime dt;
                                if (DateTime.TryParse(arr[0], out dt))
                                {
                                    dt_html_begin.Value = dt;
                                }
                                if (DateTime.TryParse(arr[1], out dt))
                                {
                                    dt_html_end.Value = dt;
                                }
                            }
                        }
                    }
                    if (kv.Key == "tsa")
                    {
                        // tsa carries no level or validity, so only its hidden checkbox is ticked.
                        check_tsa.Checked = true;
                    }
                }
            }
            if (curUserInfo != null)
            {
                txt_username.Text = curUserInfo.UserName;
                txt_UserID.Text = curUserInfo.UserID;
                txt_company.Text = curUserInfo.Company;
                txt_direction.Text = curUserInfo.Direction;
                txt_extra.Text = curUserInfo.ExtraInfo;
                txt_position.Text = curUserInfo.Position;
                // SerialID is held as bytes and is shown by decoding them as UTF-8 text.
                txt_serialID.Text = Encoding.UTF8.GetString(curUserInfo.SerialID);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a user-details group above a products group. Layout is suspended while children
        /// are added and resumed at the end, so it is computed once. This method also wires Load to
        /// ProductsAuthFrm_Load, which is how the handler runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.dt_word_end = new System.Windows.Forms.DateTimePicker();
            this.label16 = new System.Windows.Forms.Label();
            this.dt_word_begin = new System.Windows.Forms.DateTimePicker();
            this.label17 = new System.Windows.Forms.Label();
            this.dt_html_end = new System.Windows.Forms.DateTimePicker();
            this.label14 = new System.Windows.Forms.Label();
            this.dt_html_begin = new System.Windows.Forms.DateTimePicker();
            this.label15 = new System.Windows.Forms.Label();
            this.dt_pdf_end = new System.Windows.Forms.DateTimePicker();
            this.label13 = new System.Windows.Forms.Label();
            this.dt_pdf_begin = new System.Windows.Forms.DateTimePicker();
            this.label12 = new System.Windows.Forms.Label();
            this.check_tsa = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cb_htmllevel = new System.Windows.Forms.ComboBox();
            this.check_html = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cb_wordlevel = new System.Windows.Forms.ComboBox();
            this.check_word = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cb_pdflevel = new System.Windows.Forms.ComboBox();
            this.check_pdf = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txt_serialID = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txt_UserID = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txt_extra = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txt_direction = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txt_position = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txt_username = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txt_company = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox4.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.dt_word_end);
            this.groupBox4.Controls.Add(this.label16);
            this.groupBox4.Controls.Add(this.dt_word_begin);
            this.groupBox4.Controls.Add(this.label17);
            this.groupBox4.Controls.Add(this.dt_html_end);
            this.groupBox4.Controls.Add(this.label14);
            this.groupBox4.Controls.Add(this.dt_html_begin);
            this.groupBox4.Controls.Add(this.label15);
            this.groupBox4.Controls.Add(this.dt_pdf_end);
            this.groupBox4.Controls.Add(this.label13);
            this.groupBox4.Controls.Add(this.dt_pdf_begin);
            this.groupBox4.Controls.Add(this.label12);
            this.groupBox4.Controls.Add(this.check_tsa);
            this.groupBox4.Controls.Add(this.label10);
            this.groupBox4.Controls.Add(this.cb_htmllevel);
            this.groupBox4.Controls.Add(this.check_html);
            this.groupBox4.Controls.Add(this.label9);
            this.groupBox4.Controls.Add(this.cb_wordlevel);
            this.groupBox4.Controls.Add(this.check_word);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Controls.Add(this.cb_pdflevel);
            this.groupBox4.Controls.Add(this.check_pdf);
            this.groupBox4.Location = new System.Drawing.Point(9, 315);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(577, 149);
            this.groupBox4.TabIndex = 26;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "授权产品";
            // 
            // dt_word_end
            // 
            this.dt_word_end.Enabled = false;
            this.dt_word_end.Location = new System.Drawing.Point(452, 85);
            this.dt_word_end.Name = "dt_word_end";
            this.dt_word_end.Size = new System.Drawing.Size(104, 21);
            this.dt_word_end.TabIndex = 31;
            this.dt_word_end.Visible = false;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(430, 88);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(11, 12);
            this.label16.TabIndex = 30;
            this.label16.Text = "-";
            this.label16.Visible = false;
            // 
            // dt_word_begin
            // 
            this.dt_word_begin.Enabled = false;
            this.dt_word_begin.Location = new System.Drawing.Point(316, 85);
            this.dt_word_begin.Name = "dt_word_begin";
            this.dt_word_begin.Size = new System.Drawing.Size(103, 21);
            this.dt_word_begin.TabIndex = 29;
            this.dt_word_begin.Visible = false;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(246, 91);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(47, 12);
            this.label17.TabIndex = 28;
            this.label17.Text = "有效期:";
            this.label17.Visible = false;
            // 
            // dt_html_end
            // 
            this.dt_html_end.Enabled = false;
            this.dt_html_end.Location = new System.Drawing.Point(451, 56);
            this.dt_html_end.Name = "dt_html_end";
            this.dt_html_end.Size = new System.Drawing.Size(104, 21);
            this.dt_html_end.TabIndex = 27;
            this.dt_html_end.Visible = false;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(430, 59);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(11, 12);
            this.label14.TabIndex = 26;
            this.label14.Text = "-";
            this.label14.Visible = false;
            // 
            // dt_html_begin
            // 
            this.dt_html_begin.Enabled = false;
            this.dt_html_begin.Location = new System.Drawing.Point(316, 56);
            this.dt_html_begin.Name = "dt_html_begin";
            this.dt_html_begin.Size = new System.Drawing.Size(103, 21);
            this.dt_html_begin.TabIndex = 25;
            this.dt_html_begin.Visible = false;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(246, 62);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(47, 12);
            this.label15.TabIndex = 24;
            this.label15.Text = "有效期:";
            this.label15.Visible = false;
            // 
            // dt_pdf_end
            // 
            this.dt_pdf_end.Enabled = false;
            this.dt_pdf_end.Location = new System.Drawing.Point(451, 23);
            this.dt_pdf_end.Name = "dt_pdf_end";
            this.dt_pdf_end.Size = new System.Drawing.Size(104, 21);
            this.dt_pdf_end.TabIndex = 23;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(430, 26);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(11, 12);
            this.label13.TabIndex = 22;
            this.label13.Text = "-";
            // 
            // dt_pdf_begin
            // 
            this.dt_pdf_begin.Enabled = false;
            this.dt_pdf_begin.Location = new System.Drawing.Point(316, 23);
            this.dt_pdf_begin.Name = "dt_pdf_begin";
            this.dt_pdf_begin.Size = new System.Drawing.Size(103, 21);
            this.dt_pdf_begin.TabIndex = 21;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(246, 29);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(47, 12);
            this.label12.TabIndex = 20;
            this.label12.Text = "有效期:";
            // 
            // check_tsa
            // 
            this.check_tsa.AutoSize = true;
            this.check_tsa.Location = new System.Drawing.Point(20, 117);
            this.check_tsa.Name = "check_tsa";
            this.check_tsa.Size = new System.Drawing.Size(60, 16);
            this.check_tsa.TabIndex = 19;
            this.check_tsa.Text = "时间戳";
            this.check_tsa.UseVisualStyleBackColor = true;
            this.check_tsa.Visible = false;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(77, 56);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(35, 12);
            this.label10.TabIndex = 18;
            this.label10.Text = "等级:";
            this.label10.Visible = false;
            // 
            // cb_htmllevel
            // 
            this.cb_htmllevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_htmllevel.FormattingEnabled = true;
            this.cb_htmllevel.Items.AddRange(new object[] {
            "标准版",
            "高级版",
            "旗舰版"});
            this.cb_htmllevel.Location = new System.Drawing.Point(127, 53);
            this.cb_htmllevel.Name = "cb_htmllevel";
            this.cb_htmllevel.Size = new System.Drawing.Size(106, 20);
            this.cb_htmllevel.TabIndex = 17;
            this.cb_htmllevel.Visible = false;
            // 
            // check_html
            // 
            this.check_html.AutoSize = true;
            this.check_html.Location = new System.Drawing.Point(20, 55);
            this.check_html.Name = "check_html";
            this.check_html.Size = new System.Drawing.Size(48, 16);
            this.check_html.TabIndex = 16;
            this.check_html.Text = "Html";
            this.check_html.UseVisualStyleBackColor = true;
            this.check_html.Visible = false;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(77, 86);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(35, 12);
            this.label9.TabIndex = 15;
            this.label9.Text = "等级:";
            this.label9.Visible = false;
            // 
            // cb_wordlevel
            // 
            this.cb_wordlevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_wordlevel.FormattingEnabled = true;
            this.cb_wordlevel.Items.AddRange(new object[] {
            "标准版",
            "高级版",
            "旗舰版"});
            this.cb_wordlevel.Location = new System.Drawing.Point(127, 83);
            this.cb_wordlevel.Name = "cb_wordlevel";
            this.cb_wordlevel.Size = new System.Drawing.Size(106, 20);
            this.cb_wordlevel.TabIndex = 14;
            this.cb_wordlevel.Visible = false;
            // 
            // check_word
            // 
            this.check_word.AutoSize = true;
            this.check_word.Location = new System.Drawing.Point(20, 85);
            this.check_word.Name = "check_word";
            this.check_word.Size = new System.Drawing.Size(48, 16);
            this.check_word.TabIndex = 13;
            this.check_word.Text = "Word";
            this.check_word.UseVisualStyleBackColor = true;
            this.check_word.Visible = false;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(77, 26);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(35, 12);
            this.label11.TabIndex = 12;
            this.label11.Text = "等级:";
            // 
            // cb_pdflevel
            // 
            this.cb_pdflevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_pdflevel.FormattingEnabled = true;
            this.cb_pdflevel.Items.AddRange(new object[] {
            "标准版",
            "高级版",
            "旗舰版"});
            this.cb_pdflevel.Location = new System.Drawing.Point(127, 23);
            this.cb_pdflevel.Name = "cb_pdflevel";
            this.cb_pdflevel.Size = new System.Drawing.Size(106, 20);
            this.cb_pdflevel.TabIndex = 11;
            // 
            // check_pdf
            // 
            this.check_pdf.AutoSize = true;
            this.check_pdf.Location = new System.Drawing.Point(20, 25);
            this.check_pdf.Name = "check_pdf";
            this.check_pdf.Size = new System.Drawing.Size(42, 16);
            this.check_pdf.TabIndex = 0;
            this.check_pdf.Text = "Pdf";
            this.check_pdf.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txt_serialID);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.txt_UserID);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.txt_extra);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.txt_direction);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txt_position);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.txt_username);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.txt_company);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(9, 28);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(577, 280);
            this.groupBox2.TabIndex = 27;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "企业信息";
            // 
            // txt_serialID
            // 
            this.txt_serialID.Location = new System.Drawing.Point(105, 29);
            this.txt_serialID.Margin = new System.Windows.Forms.Padding(4);
            this.txt_serialID.Name = "txt_serialID";
            this.txt_serialID.ReadOnly = true;
            this.txt_serialID.Size = new System.Drawing.Size(320, 21);
            this.txt_serialID.TabIndex = 32;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(4, 32);
            this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(83, 12);
            this.label8.TabIndex = 31;
            this.label8.Text = "USBKey序列号:";
            // 
            // txt_UserID
            // 
            this.txt_UserID.Location = new System.Drawing.Point(106, 141);
            this.txt_UserID.Margin = new System.Windows.Forms.Padding(4);
            this.txt_UserID.Name = "txt_UserID";
            this.txt_UserID.ReadOnly = true;
            this.txt_UserID.Size = new System.Drawing.Size(319, 21);
            this.txt_UserID.TabIndex = 30;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(5, 144);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(47, 12);
            this.label7.TabIndex = 29;
            this.label7.Text = "用户ID:";
            // 
            // txt_extra
            // 
            this.txt_extra.Location = new System.Drawing.Point(106, 249);
            this.txt_extra.Margin = new System.Windows.Forms.Padding(4);
            this.txt_extra.Name = "txt_extra";
            this.txt_extra.ReadOnly = true;
            this.txt_extra.Size = new System.Drawing.Size(319, 21);
            this.txt_extra.TabIndex = 28;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(5, 252);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(59, 12);
            this.label6.TabIndex = 27;
            this.label6.Text = "扩展信息:";
            // 
            // txt_direction
            // 
            this.txt_direction.Location = new System.Drawing.Point(106, 213);
            this.txt_direction.Margin = new System.Windows.Forms.Padding(4);
            this.txt_direction.Name = "txt_direction";
            this.txt_direction.ReadOnly = true;
            this.txt_direction.Size = new System.Drawing.Size(319, 21);
            this.txt_direction.TabIndex = 26;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 216);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 12);
            this.label5.TabIndex = 25;
            this.label5.Text = "直属机构:";
            // 
            // txt_position
            // 
            this.txt_position.Location = new System.Drawing.Point(106, 177);
            this.txt_position.Margin = new System.Windows.Forms.Padding(4);
            this.txt_position.Name = "txt_position";
            this.txt_position.ReadOnly = true;
            this.txt_position.Size = new System.Drawing.Size(319, 21);
            this.txt_position.TabIndex = 24;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 180);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 12);
            this.label4.TabIndex = 23;
            this.label4.Text = "地址:";
            // 
            // txt_username
            // 
            this.txt_username.Location = new System.Drawing.Point(106, 103);
            this.txt_username.Margin = new System.Windows.Forms.Padding(4);
            this.txt_username.Name = "txt_username";
            this.txt_username.ReadOnly = true;
            this.txt_username.Size = new System.Drawing.Size(319, 21);
            this.txt_username.TabIndex = 22;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 105);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 12);
            this.label3.TabIndex = 21;
            this.label3.Text = "用户名称:";
            // 
            // txt_company
            // 
            this.txt_company.Location = new System.Drawing.Point(106, 63);
            this.txt_company.Margin = new System.Windows.Forms.Padding(4);
            this.txt_company.Name = "txt_company";
            this.txt_company.ReadOnly = true;
            this.txt_company.Size = new System.Drawing.Size(319, 21);
            this.txt_company.TabIndex = 20;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 65);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 12);
            this.label2.TabIndex = 19;
            this.label2.Text = "企业名称:";
            // 
            // ProductsAuthFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(598, 471);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProductsAuthFrm";
            this.ShowDrawIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "签章授权检测";
            this.Load += new System.EventHandler(this.ProductsAuthFrm_Load);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
