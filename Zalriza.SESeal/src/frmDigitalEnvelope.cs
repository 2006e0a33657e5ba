/*
 * Lets the user pick a source file and derives an output path from it. The data-envelope button
 * asks SESealOper for an authorised USB key, signs a fixed byte string with that key's device, CSP
 * and container names, and writes the Base64-decoded signature to a file the user chooses. Both
 * SESealOper calls return JSON whose Code is "0" on success; a null parse or any other code ends
 * the handler with no message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Zalriza.SESeal
{
    public partial class frmDigitalEnvelope : CCWin.CCSkinMain
    {
        private string op = "加密";
        /// <summary>
        /// Only read in this file, as the suffix of the output path.
        /// </summary>
        private string alg = "RSA";
        public frmDigitalEnvelope()
        {
            InitializeComponent();
        }

        private void btnFile_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = "All files (*.*)|*.*|txt files (*.txt)|*.txt|Word Files(*.doc)|*.doc";
            // FilterIndex is 1-based, so 2 preselects the txt filter.
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = false;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                txtSrcFilePath.Text = openFileDialog1.FileName;
                // For example, C:\a.txt gives C:\a.txt.RSAEnc.
                txtEncFilePath.Text = openFileDialog1.FileName + "." + alg + "Enc";
            }
        }

        private void btnEnc_Click(object sender, EventArgs e)
        {
        }

        private void frmDigitalEnvelope_Load(object sender, EventArgs e)
        {

        }

        private void btnDec_Click(object sender, EventArgs e)
        {
            JObject jo = (JObject)JsonConvert.DeserializeObject(SESealOper.VerifyUsbKeyAuth());
            if (jo != null)
            {
                if (jo["Code"].ToString() == "0")
                {
                    string devName = jo["DevName"].ToString();
                    string cspName = jo["CspName"].ToString();
                    string cName = jo["ContainerName"].ToString();
                    // The signed input is always the eight UTF-8 bytes of "12345678", never text
                    // from the form.
                    byte[] src = Encoding.UTF8.GetBytes("12345678");
                    // jo is reused for the signing result, so the key fields must be read before
                    // this call.
                    jo = (JObject)JsonConvert.DeserializeObject(SESealOper.SESealSign_Signature(devName, cspName, cName, src, src.Length));
                    if (jo != null)
                    {
                        if (jo["Code"].ToString() == "0")
                        {
                            byte[] signature = Convert.FromBase64String(jo["Data"].ToString());
                            using (SaveFileDialog sfd = new SaveFileDialog())
                            {
                                if (sfd.ShowDialog() == DialogResult.OK)
                                {
                                    // FileMode.Create overwrites any existing file at the chosen
                                    // path.
                                    using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create))
                                    {
                                        fs.Write(signature, 0, signature.Length);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {

        }




    }
}
