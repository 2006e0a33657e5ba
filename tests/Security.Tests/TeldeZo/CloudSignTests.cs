/*
 * Exercises the cloud paths of JhPdfSignImpl against a local server process started by
 * Env.CloudServer. The tests cover signing and approving by password, placement at keywords, SMS
 * passwords, sign-log upload and network signing with a USB key. Each test starts its own server
 * and kills it in finally, so a failed assertion does not leave the process running. Results are
 * checked through the returned sign ids or error codes, and through SignatureInfo, which reports
 * the verification flag and signer CN of each signature.
 */
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TeldeZo;
using Xunit;

namespace Security.Tests.TeldeZo
{
    /// <summary>Signing through the cloud sign server stand-in (stubs/cloudserver).</summary>
    public class CloudSignTests
    {
        /// <summary>
        /// xUnit constructs the class once per test, so Env.Init runs before every test.
        /// </summary>
        public CloudSignTests() { Env.Init(); }

        [Fact]
        public void CloudSignAndApprove_ServerCertificateSealAndSignature()
        {
            JhPdfSignImpl impl = new JhPdfSignImpl();
            using (Process server = Env.CloudServer(impl))
            {
                try
                {
                    string file = Env.Pdf(Env.Dir());
                    // A wrong user password in the parameter XML gives error 5112 instead of a
                    // sign id.
                    Assert.Equal("ERROR:5112", impl.CloudSign(Env.Param(file, 1).Replace("<userPwd>12345678", "<userPwd>wrong")));
                    string sid = impl.CloudSign(Env.Param(file, 1));
                    Assert.DoesNotContain("ERROR", sid);
                    // The signed file must show a verified signature by clouduser that carries the
                    // returned id.
                    string info = impl.SignatureInfo(file);
                    Assert.Contains("<verify>1</verify><certcn>clouduser</certcn>", info);
                    Assert.Contains("<signId>" + sid + "</signId>", info);

                    string file2 = Env.Pdf(Env.Dir());
                    string approve = "<seal><approveText>Approved</approveText><approveFSize>20</approveFSize><approveWidth>200</approveWidth><approveHeight>60</approveHeight></seal>";
                    // The approve parameters are the sign parameters with a seal element added
                    // after the cert element, giving the approval text, font size and box size.
                    sid = impl.CloudApprove(Env.Param(file2, 1).Replace("</cert>", "</cert>" + approve));
                    Assert.DoesNotContain("ERROR", sid);
                    Assert.Contains("<verify>1</verify><certcn>clouduser</certcn>", impl.SignatureInfo(file2));
                }
                finally { server.Kill(); }
            }
        }

        [Fact]
        public void UploadSignLog_ReachesTheServersSignLog()
        {
            JhPdfSignImpl impl = new JhPdfSignImpl();
            using (Process server = Env.CloudServer(impl))
            {
                try
                {
                    // Built directly with a sign id and an account, so the upload carries sign-1.
                    var cloud = new global::TeldeZo.server.CloudServer(new global::TeldeZo.pdfsign.param.ParamSign { SId = "sign-1" }, "clouduser", "12345678");
                    Assert.Equal(0, cloud.UploadSignLogToServer());
                    // The server prints one line when it receives a log. Reading it asynchronously
                    // lets the test give up after 10 seconds instead of blocking.
                    var line = server.StandardOutput.ReadLineAsync();
                    Assert.True(line.Wait(10000));
                    Assert.Equal("sign log received: sign-1", line.Result);
                }
                finally { server.Kill(); }
            }
        }

        [Fact]
        public void CloudSignAndApprove_KeywordSignsEachMatchByServer()
        {
            JhPdfSignImpl impl = new JhPdfSignImpl();
            using (Process server = Env.CloudServer(impl))
            {
                try
                {
                    // Parameter mode 4 signs at the SIGNHERE keyword. This two-page file has
                    // matches on both pages, so a signature lands on each page.
                    string file = Env.Pdf(Env.Dir(), 2, guids: 1);
                    Assert.DoesNotContain("ERROR", impl.CloudSign(Env.Param(file, 4)));
                    iTextSharp.text.pdf.AcroFields fields = new iTextSharp.text.pdf.PdfReader(file).AcroFields;
                    // The page of each signature field's first widget, sorted, must be exactly 1
                    // and 2.
                    Assert.Equal(new[] { 1, 2 }, fields.GetSignatureNames().Select(n => fields.GetFieldPositions(n)[0].page).OrderBy(p => p));
                    Assert.Equal(2, Regex.Matches(impl.SignatureInfo(file), "<verify>1</verify><certcn>clouduser</certcn>").Count);

                    string approve = "<seal><approveText>Approved</approveText><approveFSize>20</approveFSize><approveWidth>200</approveWidth><approveHeight>60</approveHeight></seal>";
                    string file2 = Env.Pdf(Env.Dir(), 2, guids: 1);
                    Assert.DoesNotContain("ERROR", impl.CloudApprove(Env.Param(file2, 4).Replace("</cert>", "</cert>" + approve)));
                    Assert.Equal(2, Regex.Matches(impl.SignatureInfo(file2), "<verify>1</verify><certcn>clouduser</certcn>").Count);
                    // A keyword the file lacks makes signing fail with 5145.
                    Assert.Equal("ERROR:5145", impl.CloudSign(Env.Param(Env.Pdf(Env.Dir()), 4).Replace("SIGNHERE", "NOWHERE")));
                }
                finally { server.Kill(); }
            }
        }

        [Fact]
        public void SendSignPwd_SmsPasswordSignsByMobile()
        {
            JhPdfSignImpl impl = new JhPdfSignImpl();
            using (Process server = Env.CloudServer(impl))
            {
                try
                {
                    // An unregistered mobile gives 5131. The registered one gives 0, and the
                    // server prints the SMS text on its output.
                    Assert.Equal(5131, impl.SendSignPwd("13900000000"));
                    Assert.Equal(0, impl.SendSignPwd("13800000000"));
                    string sms = server.StandardOutput.ReadLine();
                    string file = Env.Pdf(Env.Dir());
                    // The SMS password is the last six characters of that line. The parameters
                    // switch from authType 1 with account and password to authType 3 with the
                    // mobile and that password.
                    string byMobile = Env.Param(file, 1).Replace("<authType>1</authType><mobile>clouduser</mobile><userPwd>12345678", "<authType>3</authType><mobile>13800000000</mobile><userPwd>" + sms.Substring(sms.Length - 6));
                    Assert.DoesNotContain("ERROR", impl.CloudSign(byMobile));
                    Assert.Contains("<verify>1</verify>", impl.SignatureInfo(file));
                }
                finally { server.Kill(); }
            }
        }

        [Fact]
        public void NetSign_UsbKeySignChecksLoginAndSealOnServer()
        {
            string sealId;
            // Reads the seal id from the USB key; it is later passed to the server with --seal so
            // the server recognizes the seal.
            using (Zalriza.License.Ukey ukey = new Zalriza.License.Ukey(true))
                sealId = ukey.GetSESealID(ukey.ReadSESealInfo());
            JhPdfSignImpl impl = new JhPdfSignImpl();
            string file = Env.Pdf(Env.Dir());
            string param = Env.Param(file, 1, "<isNetSign>true</isNetSign>");
            // With no app account set, network signing stops with this message before any server
            // is running.
            Assert.Contains("请设置用户名和密码", impl.UsbKeySign(param));
            using (Process server = Env.CloudServer(impl))
            {
                try
                {
                    impl.SetAppAccount("clouduser", "wrong");
                    // A wrong password fails the login. The right one logs in, but a server
                    // started without --seal rejects the seal's status.
                    Assert.Contains("和密码失败", impl.UsbKeySign(param));
                    impl.SetAppAccount("clouduser", "12345678");
                    Assert.Contains("验证电子公章状态失败", impl.UsbKeySign(param));
                }
                finally { server.Kill(); }
            }
            using (Process server = Env.CloudServer(impl, "--seal", sealId))
            {
                try
                {
                    // Once the server knows the seal, UsbKeySign returns JSON with Code 0 and the
                    // signed file verifies.
                    Assert.Equal(0, (int)JObject.Parse(impl.UsbKeySign(param))["Code"]);
                    Assert.Contains("<verify>1</verify>", impl.SignatureInfo(file));
                }
                finally { server.Kill(); }
            }
        }
    }
}
