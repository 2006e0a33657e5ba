using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using iTextSharp.text.pdf.security;

using System.Collections;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Math;

using Org.BouncyCastle.Crypto.Engines;

using System.Runtime.InteropServices;

using System.Security.Cryptography;
using System.Drawing;

using System.ComponentModel;
using Zalriza.License;
using Zalriza.Common;
using Zalriza.Common.gm;
using TeldeZo;

using JhPdfSignLib;
using System.Text;
using Zalriza.SESeal;
using Zalriza.SESeal.pkcs;
using Zalriza.SESeal.asn1;
using iTextSharp.text.xml.xmp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

namespace TestNet
{
    public class Form1 : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Thread[] thUkeyThread;
        public Form1()
        {
            InitializeComponent();

            thUkeyThread = new Thread[1];
                        
            thUkeyThread[0] = new Thread(waitForDevThread);
            thUkeyThread[0].Name = "ukey";
            thUkeyThread[0].IsBackground = true;
            thUkeyThread[0].Start();
        }


        public void waitForDevThread()
        {
            UkeyOper utils = new UkeyOper();
            utils.LoadDll(AppDomain.CurrentDomain.BaseDirectory.ToString()+"USK218_GM.dll");

            while (true) {
                UInt32 DevNameLen = 1024;
                UInt32 lEvent = 0;
                Byte[] pDevNme = new Byte[DevNameLen];
                
                int nRet = utils.skf_WaitForDevEvent(pDevNme,ref DevNameLen,ref lEvent);
                
                if(nRet==0)
                {
                    if (lEvent == 1)
                    {
                        MyLog.WritLog("charu:" + System.Text.Encoding.UTF8.GetString(pDevNme) + "\r\n");
                    }
                    else if (lEvent == 2)
                    {
                        MyLog.WritLog("bachu :" + System.Text.Encoding.UTF8.GetString(pDevNme) + "\r\n");
                    }
                    else
                    {
                        MyLog.WritLog("qita:" + System.Text.Encoding.UTF8.GetString(pDevNme) + "\r\n");
                    }
                }
                else
                {
                    MyLog.WritLog("cuowu:" + nRet.ToString() + "\r\n");
                }

                
            }
           
        }
        private void VerifyCertValid()
        {
            using (Zalriza.License.Ukey ukey = new Ukey(true))
            {
                ukey.ReadKeyContainerName();
                X509Certificate2 vCert = ukey.ReadCertificate();
                DateTime? cerDate=null;

                string sIetfName = vCert.IssuerName.Name;

                string sLocalDestFileName = "d:\\tmp\\cacrlfile.crl";
                SM2CertOper.DownloadCACrlFile(sIetfName, sLocalDestFileName);
                SESealOper.VerifyCertCRLIsRevoked(vCert, sLocalDestFileName,ref cerDate);

                Org.BouncyCastle.X509.X509Certificate c1 = (Org.BouncyCastle.X509.X509Certificate)new X509CertificateParser().ReadCertificate(vCert.RawData);

                //2CRL加载证书
                ICollection<Org.BouncyCastle.X509.X509Crl> crls = new List<Org.BouncyCastle.X509.X509Crl>();
                X509CrlParser cp = new X509CrlParser();
                var fileStreams = new FileStream("F:\\MySvnData\\hnca_rsa_ADD2_crl.crl", FileMode.Open, FileAccess.Read);
                crls.Add(cp.ReadCrl(fileStreams));
                System.Windows.Forms.MessageBox.Show(iTextSharp.text.pdf.security.CertificateVerification.VerifyCertificate(c1, crls, DateTime.Now));

                //2.进行证书路径验证的常规设置
                X509Chain chain = new X509Chain()
                {
                    ChainPolicy = {
                        RevocationMode = X509RevocationMode.Online, //吊销列表的验证是在线还是离线的
                        RevocationFlag = X509RevocationFlag.EntireChain, //对象的哪一个元素被检查是否吊销
                        UrlRetrievalTimeout = new TimeSpan(1000),
                        VerificationFlags = X509VerificationFlags.NoFlag,//选项，设置要执行的验证设置
                        VerificationTime = DateTime.Now// 检查证书吊销的时间
                    }
                };
                //3.开始证书路径验证
                chain.Build(vCert);

                string sUseType = "";
                //4.依次查看证书路径每个元素的证书是否存在问题 。如果存在吊销证书问题
                foreach (X509ChainStatus item in chain.ChainStatus)
                {
                    sUseType = item.Status.ToString();
                    sUseType = sUseType + sUseType + "\r\n";
                }

                //5.检查证书是否在不受信任的证书存储中
                X509Store store = new X509Store(StoreName.Disallowed, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                bool isHave = store.Certificates.Contains(vCert);
                store.Close();

                if (!isHave)
                {
                    if (vCert.Verify())
                    {
                        System.Windows.Forms.MessageBox.Show("OK");
                    }
                }

                System.Windows.Forms.MessageBox.Show(sUseType);

                
            }
        }
        private void Form1_Load(object sender, EventArgs e)
        {

            using (Ukey ukey = new Ukey(true))
            {
                ukey.ReadCertificateBase64();
            }
             

        }

        public static ICollection<byte[]> ProcessCrl(Org.BouncyCastle.X509.X509Certificate cert, ICollection<ICrlClient> crlList)
        {
            if (crlList == null)
            {
                return null;
            }
            List<byte[]> bc=new List<byte[]>();
            foreach (ICrlClient cc in crlList)
            {
                if (cc == null)
                    continue;
                ICollection<byte[]> byteArray = cc.GetEncoded(cert, null);
                if (byteArray == null)
                    continue;
                bc.AddRange(byteArray);

            }
            if (bc.Count == 0)
                return null;
            return bc;
        }
        private void testSESealAsn()
        {
            using(FileStream fss=new FileStream(@"D:\tmp\aa22.asn1",FileMode.Open)) 
            {
                byte[] vByte=new byte[fss.Length];
                fss.Read(vByte,0,(int)fss.Length);
                SESSeal vSeal= SESSeal.GetInstance(vByte);

                vSeal.ToXMLString();
                System.Windows.Forms.MessageBox.Show("");
            }
        }
        private void btn_signsingle_Click(object sender, EventArgs e)
        {
            string signed="<signatures><signType>1</signType><signServerType>0</signServerType><file><fileName>D:\\test\\1000.pdf</fileName><hashB64></hashB64><posPage>2</posPage><posX>147</posX><posY>206</posY><keyword></keyword></file><cert><authType>1</authType><mobile></mobile><userPwd></userPwd><certB64></certB64><certId></certId></cert><seal><sealType></sealType><approveText></approveText><approveFSize></approveFSize><approveFType></approveFType><approveWidth>113</approveWidth><approveHeight>113</approveHeight><sealData></sealData><sealId ></sealId></seal><signedAttrB64></signedAttrB64><signDate></signDate><sId></sId></signatures>";
            JhPdfSignInterface jf=new JhPdfSignImpl();
            string s3 = jf.UsbKeySign(signed);
            if (s3.StartsWith("ERROR:"))
            {
                System.Windows.Forms.MessageBox.Show(s3.Substring(6));
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(s3);
            }

        }

        private void btn_verify_Click(object sender, EventArgs e)
        {
            PDFSignImpl pso = new PDFSignImpl();
            ((PDFSignInterface)pso).SetSystemConfig("<params><signServerType>0</signServerType></params>");
            string s3 = ((PDFSignInterface)pso).GetAllSignature("D:\\tmp\\mutilFile\\cygwin-api001.pdf");
            if (s3 != "")
            {
                System.Windows.Forms.MessageBox.Show(s3);
            }
        }

        private void btn_mutilPageSign_Click(object sender, EventArgs e)
        {
            string signed = string.Format("<signatures><signType>2</signType><isNetSign>false</isNetSign><file><fileName>{0}</fileName><posPage>1-5,8,9</posPage><posX>200</posX><posY>200</posY><keyword></keyword></file><cert><authType>1</authType><mobile></mobile><userPwd></userPwd><certB64></certB64><certId></certId></cert><seal><sealType></sealType><approveText></approveText><approveFSize></approveFSize><approveFType></approveFType><approveWidth>113</approveWidth><approveHeight>113</approveHeight><sealData></sealData><sId ></sId></seal></signatures> ", "F:\\cygwin-api.pdf");
            JhPdfSignInterface jf = new JhPdfSignImpl();
            string s3 = jf.UsbKeySign(signed);
            if (s3.StartsWith("ERROR:"))
            {
                System.Windows.Forms.MessageBox.Show(s3.Substring(6));
            }
        }

        private void btn_qifeng_Click(object sender, EventArgs e)
        {
            string signed = string.Format("<signatures><signType>{0}</signType><file><fileName>{1}</fileName><posPage>{2}</posPage><posX>{3}</posX><posY>{4}</posY><keyword></keyword></file><cert><authType>1</authType><mobile></mobile><userPwd></userPwd><certB64>{5}</certB64><signedAttrB64>{6}</signedAttrB64><certId></certId></cert><seal><sealType></sealType><approveText></approveText><approveFSize></approveFSize><approveFType></approveFType><approveWidth>113</approveWidth><approveHeight>113</approveHeight><sealData></sealData><sId ></sId></seal></signatures> ", 3, "F:\\cygwin-api.pdf", "1-5,8,9",0,200,"","");
            JhPdfSignInterface jf = new JhPdfSignImpl();
            string s3 = jf.UsbKeySign(signed);
            if (s3.StartsWith("ERROR:"))
            {
                System.Windows.Forms.MessageBox.Show(s3.Substring(6));
            }
            

        }
        public BigInteger[] DerDecode(byte[] encoding)
        {
            Asn1Sequence s = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(encoding));
            if (s.Count != 2)
            {
                return null;
            }

            BigInteger r = DerInteger.GetInstance(s[0]).Value;
            BigInteger ss = DerInteger.GetInstance(s[1]).Value;

            if (!Arrays.ConstantTimeAreEqual(
                        DerEncode(r, ss), encoding))
            {
                return null;
            }

            return new BigInteger[]{ r, ss };
        }

         public byte[] DerEncode(BigInteger r, BigInteger s)
	    {
		      return new DerSequence(new Asn1Encodable[] {
                new DerInteger(r),
                new DerInteger(s)
            }).GetEncoded("DER");
	    }

        public void Sign()
        {


        }
        private void test()
        {
            string sPath = @"D:\tmp\";
            string pkFileName = sPath + "Sm2Privatekey.pem";
            string pbFileName = sPath + "Sm2PublicCert.pem";
            string sourceFileName = sPath + "sourceData.txt";
            string sourcePdfFileName = sPath + "testSource.pdf";
            string desPdfFileName = sPath + "testDes.pdf";
            string sealFileName = sPath + "SESeal.png";
            string outFileName = sPath + "certCSharpSign.txt";
            string outFileName2 = sPath + "certCSign.txt";
            string outFileName3 = sPath + "certSign.txt";


            /* 读取源文件 */
            FileStream fs = new FileStream(sourceFileName, FileMode.Open);
            byte[] textInByte22 = new byte[fs.Length];
            fs.Read(textInByte22, 0, (int)fs.Length);
            fs.Close();

            StringBuilder wszDevs = new StringBuilder(128);

            CardApi.ListHW(wszDevs);

            IntPtr phDev = IntPtr.Zero;
            CardApi.ConnectDevAndBeginTransaction(wszDevs, ref phDev);

            /* 读取用户本地证书  UsbKey的第一个容器对应的证书 */
            Byte[] cerBuffer = new Byte[1024 * 10];
            UInt32 certLen = 1024 * 10;
            var certName = new StringBuilder(1024);
            CardApi.ReadCertFromUKey(phDev, certName, cerBuffer, ref certLen);

            Byte[] cer = new Byte[certLen];
            Array.Copy(cerBuffer, cer, certLen);

            UInt32 HashLen = 200;
            Byte[] retHash = new Byte[200];
            Byte[] retSignature = new Byte[200];
            UInt32 triesLeft = 0;

            CardApi.VerifyUserPincode(phDev, "12345678", ref triesLeft);

            Byte[] Signz = new byte[32];

            FileStream fs2 = new FileStream(pkFileName, FileMode.Open);
            byte[] pkInHexByte = new byte[fs2.Length];
            fs2.Read(pkInHexByte, 0, (int)fs2.Length);
            fs2.Close();

            FileStream fs3 = new FileStream(pbFileName, FileMode.Open);
            byte[] pbInHexByte = new byte[fs3.Length];
            fs3.Read(pbInHexByte, 0, (int)fs3.Length);
            fs3.Close();

            SM2CertOper.SM3DigestHash(cer, textInByte22);
            SM2CertOper.ComputeSM3(pbInHexByte, pbInHexByte.Length, textInByte22, textInByte22.Length, Signz);

            Byte[] sigerValue = new byte[200];
            UInt32 sig_length = 200;
            SM2CertOper.SM2Signature(pkInHexByte, pkInHexByte.Length, "sesealca", Signz,sigerValue, ref sig_length);

            using (FileStream aa = new FileStream(outFileName2, FileMode.Create))
            {
                aa.Write(sigerValue, 0, (int)sig_length);
            }

            using (FileStream fss = new FileStream(outFileName2, FileMode.Open))
            {
                byte[] vByte = new byte[fss.Length];
                fss.Read(vByte, 0, (int)fss.Length);

                SM2CertOper.VerifySM2Signature(vByte, textInByte22, textInByte22.Length, pbInHexByte, pbInHexByte.Length);
                SM2CertOper.VerifySM2(textInByte22, vByte, pbInHexByte);
            }
           

            /* 通过哈希编码计算摘要 */
            byte[] retHashByte = SM2CertOper.SM3DigestHash(cer, textInByte22);
            
            /* 计算签名值 */
            CardApi.ComputeSM2Signature(phDev, certName, retHashByte, retSignature, ref HashLen);

            Byte[] bb = new Byte[HashLen];
            for (int i = 0; i < HashLen;i++ )
            {
                bb[i] = retSignature[i];
            }

            SM2CertOper.VerifySM2Signature(bb, textInByte22, textInByte22.Length, cer, cer.Length);
            SM2CertOper.VerifySM2(textInByte22, bb, cer);

            CardApi.DisconnectDevAndRelease(phDev);

        }
        private void btn_createErCode_Click(object sender, EventArgs e)
        {
            PDFSignImpl jf = new PDFSignImpl();
            byte[] sourceB=System.Text.Encoding.UTF8.GetBytes("发发大大的");
            string se=System.Text.Encoding.UTF8.GetString(sourceB);
            byte[] bb = System.Convert.FromBase64String(((PDFSignInterface)jf).GetQRCodeBase64(se));
            System.Drawing.Image vImg= System.Drawing.Image.FromStream(new System.IO.MemoryStream(bb));
            pic_erCode.Image = vImg;


        }

        private void btn_convertWord_Click(object sender, EventArgs e)
        {
            OpenFileDialog of=new OpenFileDialog();

            if(of.ShowDialog()== System.Windows.Forms.DialogResult.OK)
            {
                PDFSignImpl jf = new PDFSignImpl();
                ((PDFSignInterface)jf).ConvertWordToPdf(of.FileName, of.FileName+".pdf");
            }
           
        }

        private void btn_testseal_Click(object sender, EventArgs e)
        {

            DateTime? cerDate = Zalriza.Common.WebTimeOper.getWebTime();
            if (cerDate != null)
            {
                MessageBox.Show(cerDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }



        }


        private void btn_delsign_Click(object sender, EventArgs e)
        {
            
        }

        private void testMutilFileSign()
        {
            string uniqueSId ="22222";
            int posX=100;
            int posY=100;
            string posPage="2";
            int signType=1;
            string keyword="";

            string sourceFilePath = @"D:\tmp\mutilFile";
            string destFilePath =@"D:\tmp\mutilSignedFile";

            DateTime nowTime=DateTime.Now;
            string signDate = nowTime.ToString("yyyy-MM-dd HH:mm:ss");

            string signed = string.Format("<signatures><signType>{0}</signType><signServerType>0</signServerType><file><fileName>{1}</fileName><iMutilFile>{2}</iMutilFile><sourceFilePath>{3}</sourceFilePath><destFilePath>{4}</destFilePath><hashB64>{5}</hashB64><posPage>{6}</posPage><posX>{7}</posX><posY>{8}</posY><keyword></keyword></file><cert><authType>1</authType><mobile></mobile><userPwd></userPwd><certB64>{9}</certB64><certId>{10}</certId></cert><seal><sealType>{11}</sealType><approveText></approveText><approveFSize></approveFSize><approveFType></approveFType><approveWidth></approveWidth><approveHeight></approveHeight><sealData>{12}</sealData><sealId >{13}</sealId></seal><signedAttrB64>{14}</signedAttrB64><signDate>{15}</signDate><sId>{16}</sId></signatures> ", 
                signType,
                keyword,
                1,
                sourceFilePath,
                destFilePath,
                "",
                posPage, 
                posX,
                posY,
                "",
                "",
                1,
                "",
                "",
                "",
                signDate,
                uniqueSId);
            
            JhPdfSignInterface jf = new JhPdfSignImpl();
            string s3 = jf.UsbKeySignMutilFiles(signed);
            if (s3.StartsWith("ERROR:"))
            {
                System.Windows.Forms.MessageBox.Show(s3.Substring(6));
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(s3);
            }
            
        }

        private void testMutilFileSign01()
        {
            string uniqueSId = "";
            string signedHash = "";
            string certB64 = "";
            string signedData = "";
            string signDate = "";
            string jobFileName = "";
            int signType = 0;
            string sealId = "";
            string tmp_SealData = "";
            string certId = "";
            string posPage = "2";

            float posX = 0;
            float posY = 0;

            int sealType = 1;
            string sourceFilePath = @"D:\tmp\mutilFile";
            string destFilePath = @"D:\tmp\mutilSignedFile";

            
            if (!Directory.Exists(destFilePath))
            {
                Directory.CreateDirectory(destFilePath);
            }
            DirectoryInfo TheFolder = new DirectoryInfo(sourceFilePath);
            MessageBox.Show(DateTime.Now.ToString());

            using (Ukey myUkey = new Ukey(true))
            {
                certId = myUkey.ReadSerialId().Trim('\0');
                string containerName=myUkey.ReadKeyContainerName();
                certB64 = myUkey.ReadCertificateBase64().Trim('\0');

                var certAlgType = myUkey.GetCertAlgType();

                string sSealInfo=myUkey.ReadSESealInfo();
                sealId = myUkey.GetSESealID(sSealInfo);
                tmp_SealData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sSealInfo));

                foreach (System.IO.FileInfo NextFile in TheFolder.GetFiles("*.pdf"))
                {
                    uniqueSId = Guid.NewGuid().ToString();
                    posX = 100;
                    posY = 100;
                    posPage = "2";
                    signType = 1;
                    jobFileName = NextFile.Name;

                    DateTime nowTime = DateTime.Now;
                    signDate = nowTime.ToString("yyyy-MM-dd HH:mm:ss");

                    string signed = string.Format("<signatures><signType>{0}</signType><signServerType>0</signServerType><file><fileName>{1}</fileName><hashB64>{2}</hashB64><posPage>{3}</posPage><posX>{4}</posX><posY>{5}</posY><keyword></keyword></file><cert><authType>1</authType><mobile></mobile><userPwd></userPwd><certB64>{6}</certB64><certId>{7}</certId></cert><seal><sealType>{8}</sealType><approveText></approveText><approveFSize></approveFSize><approveFType></approveFType><approveWidth>113</approveWidth><approveHeight>113</approveHeight><sealData>{9}</sealData><sealId >{10}</sealId></seal><signedAttrB64>{11}</signedAttrB64><signDate>{12}</signDate><sId>{13}</sId></signatures> ", signType,
                        NextFile.FullName,
                        signedHash,
                        posPage,
                        posX,
                        posY,
                        certB64,
                        certId,
                        sealType,
                        tmp_SealData,
                        sealId,
                        signedData, 
                        signDate, 
                        uniqueSId);
                    JhPdfSignImpl ii = new JhPdfSignImpl();

                    byte[] minByte = Convert.FromBase64String(((object)((JObject)JsonConvert.DeserializeObject(ii.GetFileContentB64(signed)))["Data"]).ToString());

                    JObject json = (JObject)JsonConvert.DeserializeObject(ii.BeginSign(signed));
                    if (json != null)
                    {
                        if (int.Parse(((object)json["Code"]).ToString()) == 0)
                        {
                            //计算Hash
                            byte[] tmpData;
                            if (certAlgType == 2)
                            {
                                tmpData = DigestAlgorithms.Digest("SM3", minByte);
                            }
                            else
                            {
                                tmpData = Ukey.SHA1ComputeHash(minByte);
                            }

                            signedHash = System.Convert.ToBase64String(tmpData);

                            //生成signedAttributes
                            byte[] signedAttributesByte = ii.GetSignAttrDer(System.Convert.FromBase64String(certB64), tmpData, nowTime);

                            Byte[] sigerValue = new byte[1024];
                            UInt32 sig_length = 1024;
                            

                            myUkey.UKeySignature(containerName.Trim('\0'), signedAttributesByte,signedAttributesByte.Length, sigerValue, ref sig_length);

                            Byte[] bb = new Byte[200];
                            Byte[] S = new Byte[32];

                            Byte[] textCer = new byte[sig_length];
                            for (int i = 0; i < sig_length; i++)
                            {
                                textCer[i] = sigerValue[i];
                            }
                            string strB01 = "";
                            string strB02 = "";
                            for (int i = 0; i < 32; i++)
                            {
                                if (textCer.Length > 32 + i)
                                {
                                    strB01 = strB01 + textCer[32 + i].ToString("X2");
                                }

                                if (textCer.Length > 32 * 3 + i)
                                {
                                    strB02 = strB02 + textCer[32 * 3 + i].ToString("X2");
                                }
                            }
                            BigInteger bigInt01 = new BigInteger(strB01, 16);
                            BigInteger bigInt02 = new BigInteger(strB02, 16);

                            signedData = System.Convert.ToBase64String(DerEncode(bigInt01, bigInt02));

                            JObject jb = (JObject)JsonConvert.DeserializeObject(ii.EndSign(signedHash, signedData, jobFileName));
                            if (jb != null)
                            {
                                if (int.Parse(((object)jb["Code"]).ToString()) == 0)
                                {
                                    
                                    using (FileStream fs = new FileStream(destFilePath + "\\" + NextFile.Name, FileMode.Create, FileAccess.Write))
                                    {
                                        byte[] fileContentB64 = Convert.FromBase64String(((object)jb["FileContentB64"]).ToString());
                                        fs.Write(fileContentB64, 0, fileContentB64.Length);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            MessageBox.Show(DateTime.Now.ToString());

            
        }

        private void button_testpdf_Click(object sender, EventArgs e)
        {
            string uniqueSId = "";
            string signedHash = "";
            string certB64 = "";
            string signedData = "";
            string signDate = "";
            string jobFileName = "";
            int signType = 0;
            string sealId = "";
            string tmp_SealData = "";
            string certId = "";
            string posPage = "2";

            float posX = 0;
            float posY = 0;
            int certAlgType = 0;

            int sealType = 1;

            using (Ukey myUkey = new Ukey(true))
            {
                certId = myUkey.ReadSerialId().Trim('\0');
                string containerName = myUkey.ReadKeyContainerName();
                certB64 = myUkey.ReadCertificateBase64().Trim('\0');
                certAlgType = myUkey.GetCertAlgType();

                string sSealInfo = myUkey.ReadSESealInfo();
                sealId = myUkey.GetSESealID(sSealInfo);
                tmp_SealData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sSealInfo));
            }

            uniqueSId = "22222";
            posX = 100;
            posY = 100;
            posPage = "2";
            signType = 1;
            jobFileName = @"D:\testWebSign\cygwin-api.pdf";

            DateTime nowTime = DateTime.Now;
            signDate = nowTime.ToString("yyyy-MM-dd HH:mm:ss");

            string signed = string.Format("<signatures><signType>{0}</signType><signServerType>0</signServerType><file><fileName>{1}</fileName><hashB64>{2}</hashB64><posPage>{3}</posPage><posX>{4}</posX><posY>{5}</posY><keyword></keyword></file><cert><authType>1</authType><mobile></mobile><userPwd></userPwd><certB64>{6}</certB64><certId>{7}</certId></cert><seal><sealType>{8}</sealType><approveText></approveText><approveFSize></approveFSize><approveFType></approveFType><approveWidth>113</approveWidth><approveHeight>113</approveHeight><sealData>{9}</sealData><sealId >{10}</sealId></seal><signedAttrB64>{11}</signedAttrB64><signDate>{12}</signDate><sId>{13}</sId></signatures> ",
                signType,
                jobFileName,
                signedHash,
                posPage,
                posX,
                posY,
                certB64,
                certId,
                sealType,
                tmp_SealData,
                sealId,
                signedData,
                signDate,
                uniqueSId);
            JhPdfSignImpl ii = new JhPdfSignImpl();

            byte[] minByte = Convert.FromBase64String(((object)((JObject)JsonConvert.DeserializeObject(ii.GetFileContentB64(signed)))["Data"]).ToString());

            JObject json = (JObject)JsonConvert.DeserializeObject(ii.BeginSign(signed));
            if (json != null)
            {
                if (int.Parse(((object)json["Code"]).ToString()) == 0)
                {
                    //计算Hash
                    byte[] tmpData;
                    if (certAlgType == 2)
                    {
                        tmpData = DigestAlgorithms.Digest("SM3", minByte);
                    }
                    else
                    {
                        tmpData = Ukey.SHA1ComputeHash(minByte);
                    }

                    signedHash = System.Convert.ToBase64String(tmpData);

                    //生成signedAttributes
                    byte[] signedAttributesByte = ii.GetSignAttrDer(System.Convert.FromBase64String(certB64), tmpData, nowTime);

                    Byte[] sigerValue = new byte[1024];
                    UInt32 sig_length = 1024;
                    //调用Ukey签名方法
                    using (Ukey myUkey = new Ukey(true))
                    {
                        string containerName = myUkey.ReadKeyContainerName();

                        int iRet = myUkey.UKeySignature(containerName.Trim('\0'), signedAttributesByte, signedAttributesByte.Length, sigerValue, ref sig_length);

                        Byte[] bb = new Byte[200];
                        Byte[] S = new Byte[32];

                        Byte[] textCer = new byte[sig_length];
                        for (int i = 0; i < sig_length; i++)
                        {
                            textCer[i] = sigerValue[i];
                        }
                        string strB01 = "";
                        string strB02 = "";
                        for (int i = 0; i < 32; i++)
                        {
                            if (textCer.Length > 32 + i)
                            {
                                strB01 = strB01 + textCer[32 + i].ToString("X2");
                            }

                            if (textCer.Length > 32 * 3 + i)
                            {
                                strB02 = strB02 + textCer[32 * 3 + i].ToString("X2");
                            }
                        }
                        BigInteger bigInt01 = new BigInteger(strB01, 16);
                        BigInteger bigInt02 = new BigInteger(strB02, 16);

                        signedData = System.Convert.ToBase64String(DerEncode(bigInt01, bigInt02));

                        if (iRet == 0)
                        {
                            MessageBox.Show("ddd");
                        }
                    }
                    JObject jb = (JObject)JsonConvert.DeserializeObject(ii.EndSign(signedHash, signedData, jobFileName));
                    if (jb != null)
                    {
                        if (int.Parse(((object)jb["Code"]).ToString()) == 0)
                        {
                           
                            using (FileStream fs = new FileStream(@"D:\testWebSign\aa_signed.pdf", FileMode.Create, FileAccess.Write))
                            {
                                byte[] fileContentB64 = Convert.FromBase64String(((object)jb["FileContentB64"]).ToString());
                                fs.Write(fileContentB64, 0, fileContentB64.Length);
                            }
                            MessageBox.Show("OK");
                        }

                    }
                }
            }
        }

        private void btn_sqlite_Click(object sender, EventArgs e)
        {
            DataTable dd = new DataTable();
            ZySignDBCache.UpdateUnSignLogCache("30a6226f-4bbc-4b2c-bdc8-439ac8ca1331,aa202bd3-b405-4b9b-af1a-ddab1c71d67a,899a180d-a2bc-4256-865b-01d4f9907e0d,554deabf-cf73-4e39-91b2-904eadb5f7bc,22a3df04-637b-495d-a4d8-f1aedd1463db");
            dd=ZySignDBCache.QuerySignLogCache("30a6226f-4bbc-4b2c-bdc8-439ac8ca1331,aa202bd3-b405-4b9b-af1a-ddab1c71d67a,899a180d-a2bc-4256-865b-01d4f9907e0d,554deabf-cf73-4e39-91b2-904eadb5f7bc,22a3df04-637b-495d-a4d8-f1aedd1463db");
            if (dd != null && dd.Rows != null)
            {
                MessageBox.Show(dd.Rows.Count.ToString());
            }
        }

        private void btn_testpic_Click(object sender, EventArgs e)
        {
            using (Stream inputStream = HttpWebRequest.Create(string.Format("http://{0}/uploadFiles/SESealMould/20180712/2018071203274323364.gif", Zalriza.DBUtility.PubConstant.GetConfigValue("SESealMouldServer")))
                        .GetResponse().GetResponseStream())
            {
                this.pic_erCode.Image = Image.FromStream(inputStream);
            }
        }

        private void btn_networktest_Click(object sender, EventArgs e)
        {
            DateTime? cerDate = Zalriza.Common.WebTimeOper.getWebTime();
            DateTime skfValidTime = new DateTime(2018, 12, 8, 0, 0, 0);

            if (cerDate == null)
            {
                MessageBox.Show("网络连接失败，请确认当前网络连接正常.");
                return;
            }


            MessageBox.Show(cerDate.Value.ToString());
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
            this.btn_signsingle = new System.Windows.Forms.Button();
            this.btn_verify = new System.Windows.Forms.Button();
            this.btn_mutilPageSign = new System.Windows.Forms.Button();
            this.btn_qifeng = new System.Windows.Forms.Button();
            this.btn_keywords = new System.Windows.Forms.Button();
            this.pic_erCode = new System.Windows.Forms.PictureBox();
            this.btn_createErCode = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_convertWord = new System.Windows.Forms.Button();
            this.btn_testseal = new System.Windows.Forms.Button();
            this.btn_delsign = new System.Windows.Forms.Button();
            this.button_testpdf = new System.Windows.Forms.Button();
            this.btn_sqlite = new System.Windows.Forms.Button();
            this.btn_testpic = new System.Windows.Forms.Button();
            this.btn_networktest = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pic_erCode)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_signsingle
            // 
            this.btn_signsingle.Location = new System.Drawing.Point(9, 9);
            this.btn_signsingle.Name = "btn_signsingle";
            this.btn_signsingle.Size = new System.Drawing.Size(85, 33);
            this.btn_signsingle.TabIndex = 0;
            this.btn_signsingle.Text = "单页签章";
            this.btn_signsingle.UseVisualStyleBackColor = true;
            this.btn_signsingle.Click += new System.EventHandler(this.btn_signsingle_Click);
            // 
            // btn_verify
            // 
            this.btn_verify.Location = new System.Drawing.Point(9, 47);
            this.btn_verify.Name = "btn_verify";
            this.btn_verify.Size = new System.Drawing.Size(85, 33);
            this.btn_verify.TabIndex = 1;
            this.btn_verify.Text = "验证签章";
            this.btn_verify.UseVisualStyleBackColor = true;
            this.btn_verify.Click += new System.EventHandler(this.btn_verify_Click);
            // 
            // btn_mutilPageSign
            // 
            this.btn_mutilPageSign.Location = new System.Drawing.Point(106, 9);
            this.btn_mutilPageSign.Name = "btn_mutilPageSign";
            this.btn_mutilPageSign.Size = new System.Drawing.Size(85, 33);
            this.btn_mutilPageSign.TabIndex = 2;
            this.btn_mutilPageSign.Text = "多页签章";
            this.btn_mutilPageSign.UseVisualStyleBackColor = true;
            this.btn_mutilPageSign.Visible = false;
            this.btn_mutilPageSign.Click += new System.EventHandler(this.btn_mutilPageSign_Click);
            // 
            // btn_qifeng
            // 
            this.btn_qifeng.Location = new System.Drawing.Point(197, 9);
            this.btn_qifeng.Name = "btn_qifeng";
            this.btn_qifeng.Size = new System.Drawing.Size(85, 33);
            this.btn_qifeng.TabIndex = 3;
            this.btn_qifeng.Text = "骑缝签章";
            this.btn_qifeng.UseVisualStyleBackColor = true;
            this.btn_qifeng.Visible = false;
            this.btn_qifeng.Click += new System.EventHandler(this.btn_qifeng_Click);
            // 
            // btn_keywords
            // 
            this.btn_keywords.Location = new System.Drawing.Point(287, 9);
            this.btn_keywords.Name = "btn_keywords";
            this.btn_keywords.Size = new System.Drawing.Size(85, 33);
            this.btn_keywords.TabIndex = 4;
            this.btn_keywords.Text = "关键字签章";
            this.btn_keywords.UseVisualStyleBackColor = true;
            this.btn_keywords.Visible = false;
            // 
            // pic_erCode
            // 
            this.pic_erCode.Location = new System.Drawing.Point(16, 117);
            this.pic_erCode.Margin = new System.Windows.Forms.Padding(2);
            this.pic_erCode.Name = "pic_erCode";
            this.pic_erCode.Size = new System.Drawing.Size(93, 74);
            this.pic_erCode.TabIndex = 5;
            this.pic_erCode.TabStop = false;
            this.pic_erCode.Visible = false;
            // 
            // btn_createErCode
            // 
            this.btn_createErCode.Location = new System.Drawing.Point(121, 117);
            this.btn_createErCode.Margin = new System.Windows.Forms.Padding(2);
            this.btn_createErCode.Name = "btn_createErCode";
            this.btn_createErCode.Size = new System.Drawing.Size(77, 24);
            this.btn_createErCode.TabIndex = 6;
            this.btn_createErCode.Text = "生成二维码";
            this.btn_createErCode.UseVisualStyleBackColor = true;
            this.btn_createErCode.Visible = false;
            this.btn_createErCode.Click += new System.EventHandler(this.btn_createErCode_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(83, 94);
            this.textBox1.Margin = new System.Windows.Forms.Padding(2);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(155, 21);
            this.textBox1.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 96);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 12);
            this.label1.TabIndex = 8;
            this.label1.Text = "二维码内容:";
            this.label1.Visible = false;
            // 
            // btn_convertWord
            // 
            this.btn_convertWord.Location = new System.Drawing.Point(16, 207);
            this.btn_convertWord.Margin = new System.Windows.Forms.Padding(2);
            this.btn_convertWord.Name = "btn_convertWord";
            this.btn_convertWord.Size = new System.Drawing.Size(101, 24);
            this.btn_convertWord.TabIndex = 9;
            this.btn_convertWord.Text = "转换wordToPdf";
            this.btn_convertWord.UseVisualStyleBackColor = true;
            this.btn_convertWord.Visible = false;
            this.btn_convertWord.Click += new System.EventHandler(this.btn_convertWord_Click);
            // 
            // btn_testseal
            // 
            this.btn_testseal.Location = new System.Drawing.Point(143, 207);
            this.btn_testseal.Margin = new System.Windows.Forms.Padding(2);
            this.btn_testseal.Name = "btn_testseal";
            this.btn_testseal.Size = new System.Drawing.Size(126, 24);
            this.btn_testseal.TabIndex = 10;
            this.btn_testseal.Text = "测试三所电子公章";
            this.btn_testseal.UseVisualStyleBackColor = true;
            this.btn_testseal.Visible = false;
            this.btn_testseal.Click += new System.EventHandler(this.btn_testseal_Click);
            // 
            // btn_delsign
            // 
            this.btn_delsign.Location = new System.Drawing.Point(106, 48);
            this.btn_delsign.Name = "btn_delsign";
            this.btn_delsign.Size = new System.Drawing.Size(85, 33);
            this.btn_delsign.TabIndex = 11;
            this.btn_delsign.Text = "删除签章";
            this.btn_delsign.UseVisualStyleBackColor = true;
            this.btn_delsign.Visible = false;
            this.btn_delsign.Click += new System.EventHandler(this.btn_delsign_Click);
            // 
            // button_testpdf
            // 
            this.button_testpdf.Location = new System.Drawing.Point(286, 207);
            this.button_testpdf.Margin = new System.Windows.Forms.Padding(2);
            this.button_testpdf.Name = "button_testpdf";
            this.button_testpdf.Size = new System.Drawing.Size(126, 24);
            this.button_testpdf.TabIndex = 12;
            this.button_testpdf.Text = "测试pdf";
            this.button_testpdf.UseVisualStyleBackColor = true;
            this.button_testpdf.Visible = false;
            this.button_testpdf.Click += new System.EventHandler(this.button_testpdf_Click);
            // 
            // btn_sqlite
            // 
            this.btn_sqlite.Location = new System.Drawing.Point(293, 165);
            this.btn_sqlite.Margin = new System.Windows.Forms.Padding(2);
            this.btn_sqlite.Name = "btn_sqlite";
            this.btn_sqlite.Size = new System.Drawing.Size(97, 27);
            this.btn_sqlite.TabIndex = 13;
            this.btn_sqlite.Text = "测试Sqlite";
            this.btn_sqlite.UseVisualStyleBackColor = true;
            this.btn_sqlite.Visible = false;
            this.btn_sqlite.Click += new System.EventHandler(this.btn_sqlite_Click);
            // 
            // btn_testpic
            // 
            this.btn_testpic.Location = new System.Drawing.Point(298, 124);
            this.btn_testpic.Margin = new System.Windows.Forms.Padding(2);
            this.btn_testpic.Name = "btn_testpic";
            this.btn_testpic.Size = new System.Drawing.Size(102, 31);
            this.btn_testpic.TabIndex = 14;
            this.btn_testpic.Text = "测试获取图片";
            this.btn_testpic.UseVisualStyleBackColor = true;
            this.btn_testpic.Visible = false;
            this.btn_testpic.Click += new System.EventHandler(this.btn_testpic_Click);
            // 
            // btn_networktest
            // 
            this.btn_networktest.Location = new System.Drawing.Point(229, 50);
            this.btn_networktest.Margin = new System.Windows.Forms.Padding(2);
            this.btn_networktest.Name = "btn_networktest";
            this.btn_networktest.Size = new System.Drawing.Size(110, 31);
            this.btn_networktest.TabIndex = 15;
            this.btn_networktest.Text = "网络测试";
            this.btn_networktest.UseVisualStyleBackColor = true;
            this.btn_networktest.Click += new System.EventHandler(this.btn_networktest_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 261);
            this.Controls.Add(this.btn_networktest);
            this.Controls.Add(this.btn_testpic);
            this.Controls.Add(this.btn_sqlite);
            this.Controls.Add(this.button_testpdf);
            this.Controls.Add(this.btn_delsign);
            this.Controls.Add(this.btn_testseal);
            this.Controls.Add(this.btn_convertWord);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.btn_createErCode);
            this.Controls.Add(this.pic_erCode);
            this.Controls.Add(this.btn_keywords);
            this.Controls.Add(this.btn_qifeng);
            this.Controls.Add(this.btn_mutilPageSign);
            this.Controls.Add(this.btn_verify);
            this.Controls.Add(this.btn_signsingle);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pic_erCode)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btn_signsingle;
        private System.Windows.Forms.Button btn_verify;
        private System.Windows.Forms.Button btn_mutilPageSign;
        private System.Windows.Forms.Button btn_qifeng;
        private System.Windows.Forms.Button btn_keywords;
        private System.Windows.Forms.PictureBox pic_erCode;
        private System.Windows.Forms.Button btn_createErCode;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btn_convertWord;
        private System.Windows.Forms.Button btn_testseal;
        private System.Windows.Forms.Button btn_delsign;
        private System.Windows.Forms.Button button_testpdf;
        private System.Windows.Forms.Button btn_sqlite;
        private System.Windows.Forms.Button btn_testpic;
        private System.Windows.Forms.Button btn_networktest;
    }
}
