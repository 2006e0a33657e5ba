/*
 * Form that decodes a licence code pasted into txt_authInfo and fills the user fields from it; it
 * can also put a new GUID in the serial field. The decode handler first parses the Base64 text as
 * XML. It then hands the trimmed code to the native library through DllAuthControlApi, which fills
 * a 5 KB buffer with an XML reply. The first node of that reply supplies the text boxes. The
 * encode button does nothing.
 */
using System; 
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Xml;
using System.Text;

namespace Zalriza.Common.AuthControl
{
    public partial class ZyAuthControlForm : Form
    {
        public ZyAuthControlForm()
        {
            InitializeComponent();
        }
         

        private void btn_encode_Click(object sender, EventArgs e)
        {
           
        }


        private void btn_createuuid_Click(object sender, EventArgs e)
        {
            // Guid.ToString() gives the 36-character hyphenated form.
            this.txt_serialID.Text = System.Guid.NewGuid().ToString();
        }

        private void btn_decoder_Click(object sender, EventArgs e)
        {
            // Only an exactly empty box returns early; whitespace-only text trims to an empty
            // string and still goes on to decoding.
            if (txt_authInfo.Text == "")
            {
                return;
            }

            XmlDocument xmlDoc = new XmlDocument();
            //将加密授权信息解码
            byte[] encodeInfo = Convert.FromBase64String(txt_authInfo.Text.Trim());
            string strEncodedInfo = Encoding.Default.GetString(encodeInfo);

            xmlDoc.LoadXml(strEncodedInfo);  //利用Xml件装载授权信息

    
            #region MyRegion

            byte[] encodedKey = Encoding.UTF8.GetBytes(txt_authInfo.Text.Trim());

            StringBuilder xmlKey = new StringBuilder();
            xmlKey.Append(txt_authInfo.Text.Trim());
            byte[] basicInfo = new byte[5 * 1024];

            StringBuilder strSrcPath = new StringBuilder();
            strSrcPath.Append(Application.StartupPath + "\\" + "ZyVCCommonU.dll");
            // The resource path, ZyVCCommonU.dll in the application folder, is passed to the
            // native library on every click, before GetZyLicense is called.
            DllAuthControlApi.SetDllResPath(strSrcPath);

            //解析返回授权信息
            if (DllAuthControlApi.GetZyLicense(txt_authInfo.Text.Trim(), ref basicInfo[0]))
            {
                //返回的信息是基本软件信息
                XmlDocument xmlDocInfo = new XmlDocument();
                // ref basicInfo[0] made the native call write into this 5 × 1024 = 5120-byte
                // array, and all 5120 bytes are decoded with the ANSI code page.
                string strKeyInfo = Encoding.Default.GetString(basicInfo);
                xmlDocInfo.LoadXml(strKeyInfo);

                //选择节点
                System.Collections.IEnumerator rootNode = xmlDocInfo.GetEnumerator();

                if (null == rootNode)
                {
                    MessageBox.Show("注册信息文件非法");
                    return;
                }
                // The document's first child node is cast to XmlElement, so the reply must begin
                // with its root element and not with a declaration or comment.
                rootNode.MoveNext();
                XmlElement child = (XmlElement)rootNode.Current;

                // Each box is filled through XmlOper.ReadText by child element name; txt_position
                // is not filled from the reply.
                txt_company.Text = Zalriza.Common.XML.XmlOper.ReadText(child, "Company");
                txt_direction.Text = Zalriza.Common.XML.XmlOper.ReadText(child, "Direction");
                txt_UserID.Text = Zalriza.Common.XML.XmlOper.ReadText(child, "UserID");
                txt_username.Text = Zalriza.Common.XML.XmlOper.ReadText(child, "UserName");
                txt_serialID.Text = Zalriza.Common.XML.XmlOper.ReadText(child, "SerialID");
                txt_extra.Text = Zalriza.Common.XML.XmlOper.ReadText(child, "ExtraInfo");
            }
            #endregion
        }
    }
}
