/*
 * A small upload form: the browse button fills the path box, and the upload button reads that file
 * into memory, packs the file name, token and file bytes as form fields through CreateBytes, posts
 * them to a fixed page, saves the raw reply to a fixed local file and shows it decoded as UTF-8.
 */
namespace Zalriza.Common
{
	using System;
	using System.Drawing;
	using System.Web;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.IO;
	using System.Text;
	/// <summary>
	/// Summary description for frmUpload.
	/// </summary>
	public class frmUpload : System.Windows.Forms.Form
	{
 		private Label lblAmigoToken;
		private TextBox txtAmigoToken;
		private Label lblFilename;
		private TextBox txtFilename;
		private Button btnBrowse;
		private TextBox txtFileData;
		private Label lblFileData;
		private Button btnUpload;
		private OpenFileDialog openFileDialog1;
		private TextBox txtResponse;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmUpload()
		{
            InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
  			this.lblAmigoToken = new System.Windows.Forms.Label();
			this.txtAmigoToken = new System.Windows.Forms.TextBox();
			this.lblFilename = new System.Windows.Forms.Label();
			this.txtFilename = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.txtFileData = new System.Windows.Forms.TextBox();
			this.lblFileData = new System.Windows.Forms.Label();
			this.btnUpload = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.txtResponse = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblAmigoToken
			// 
			this.lblAmigoToken.Location = new System.Drawing.Point(40, 48);
			this.lblAmigoToken.Name = "lblAmigoToken";
			this.lblAmigoToken.Size = new System.Drawing.Size(72, 23);
			this.lblAmigoToken.TabIndex = 0;
			this.lblAmigoToken.Text = "AmigoToken";
			// 
			// txtAmigoToken
			// 
			this.txtAmigoToken.Location = new System.Drawing.Point(120, 48);
			this.txtAmigoToken.Name = "txtAmigoToken";
			this.txtAmigoToken.Size = new System.Drawing.Size(248, 21);
			this.txtAmigoToken.TabIndex = 1;
			this.txtAmigoToken.Text = "";
			// 
			// lblFilename
			// 
			this.lblFilename.Location = new System.Drawing.Point(40, 96);
			this.lblFilename.Name = "lblFilename";
			this.lblFilename.Size = new System.Drawing.Size(80, 23);
			this.lblFilename.TabIndex = 2;
			this.lblFilename.Text = "Filename";
			// 
			// txtFilename
			// 
			this.txtFilename.Location = new System.Drawing.Point(120, 96);
			this.txtFilename.Name = "txtFilename";
			this.txtFilename.Size = new System.Drawing.Size(248, 21);
			this.txtFilename.TabIndex = 3;
			this.txtFilename.Text = "";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(296, 144);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.TabIndex = 4;
			this.btnBrowse.Text = "浏览";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// txtFileData
			// 
			this.txtFileData.Location = new System.Drawing.Point(120, 144);
			this.txtFileData.Name = "txtFileData";
			this.txtFileData.Size = new System.Drawing.Size(168, 21);
			this.txtFileData.TabIndex = 5;
			this.txtFileData.Text = "";
			// 
			// lblFileData
			// 
			this.lblFileData.Location = new System.Drawing.Point(40, 144);
			this.lblFileData.Name = "lblFileData";
			this.lblFileData.Size = new System.Drawing.Size(72, 23);
			this.lblFileData.TabIndex = 6;
			this.lblFileData.Text = "FileData";
			// 
			// btnUpload
			// 
			this.btnUpload.Location = new System.Drawing.Point(48, 184);
			this.btnUpload.Name = "btnUpload";
			this.btnUpload.TabIndex = 7;
			this.btnUpload.Text = "Upload";
			this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
			// 
			// txtResponse
			// 
			this.txtResponse.Location = new System.Drawing.Point(136, 184);
			this.txtResponse.Multiline = true;
			this.txtResponse.Name = "txtResponse";
			this.txtResponse.Size = new System.Drawing.Size(248, 72);
			this.txtResponse.TabIndex = 8;
			this.txtResponse.Text = "";
			// 
			// frmUpload
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(400, 269);
			this.Controls.Add(this.txtResponse);
			this.Controls.Add(this.btnUpload);
			this.Controls.Add(this.lblFileData);
			this.Controls.Add(this.txtFileData);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.txtFilename);
			this.Controls.Add(this.lblFilename);
			this.Controls.Add(this.txtAmigoToken);
			this.Controls.Add(this.lblAmigoToken);
			this.Name = "frmUpload";
			this.Text = "frmUpload";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnUpload_Click(object sender, System.EventArgs e)
		{
			// The token and path are trimmed for this check but the file name box is not, so a
			// name made only of spaces passes.
			if (txtAmigoToken.Text.Trim() == "" || txtFilename.Text == "" || txtFileData.Text.Trim() == "")
			{
				MessageBox.Show("Please fill data");
				return;
			}

			// The file read here comes from the box the browse button fills; the file name box is
			// only sent as a field value.
			string fileName = txtFileData.Text.Trim();
			if (!File.Exists(fileName))
			{
				MessageBox.Show(string.Format("{0} does not exist!", fileName));
				return ;
			}
			FileStream fs = new FileStream( fileName,FileMode.Open, FileAccess.Read, FileShare.Read);
			string contentType = "application/octet-stream";
			// The whole file goes into one array sized from the stream length, so Convert.ToInt32
			// throws for files over the Int32 range.
			byte []postData;
			try
			{
				postData =new byte[fs.Length];
				fs.Read(postData, 0,Convert.ToInt32(fs.Length));
			}
			finally
			{
				fs.Close();
			}

      CreateBytes myHelper = new CreateBytes();
      ArrayList alParams = new ArrayList();
			// Fields are added in the order name, token, file data; the file field carries the
			// full local path and a generic binary content type.
			alParams.Add(myHelper.CreateFieldData("FileName", txtFilename.Text));
			alParams.Add(myHelper.CreateFieldData("AmigoToken", txtAmigoToken.Text));
			alParams.Add(myHelper.CreateFieldData("FileData", fileName, contentType, postData));
      byte[]upload = myHelper.JoinBytes(alParams);
      byte[]content;
			myHelper.UploadData("http://localhost/UploadData/UploadAvatar.aspx", upload, out content);
      Directory.CreateDirectory(Path.GetDirectoryName("c:\\response.text")); // under Mono (MONO_IOMAP) a folder "c:" of the working folder
      try
      {
        using (FileStream sr = 
                 new FileStream( "c:\\response.text", FileMode.Create, FileAccess.Write, FileShare.Read))
        {
          sr.Write(content, 0, content.Length);
        }
      }
      catch (UnauthorizedAccessException ex)
      {
        MessageBox.Show(ex.Message);
      }

			txtResponse.Text = Encoding.UTF8.GetString(content);
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			if( openFileDialog1.ShowDialog() == DialogResult.OK )
			{
				txtFileData.Text = openFileDialog1.FileName;
				
			}
		}
	}
}
