/*
 * Tests the sign service's cryptographic helpers and its refusal paths. It covers digests with and
 * without the SM2 Z prefix, signed-attribute DER, RFC 3161 time stamps from a local HTTP
 * time-stamp authority, the sign log cache sent to the stub cloud server, and authorization checks
 * that must fail. Each test signs fresh PDFs in new temp folders with its own copy of the sample
 * key, so tests share no files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using TeldeZo;
using Xunit;

namespace Security.Tests.TeldeZo
{
    /// <summary>Digests and signed attributes, time stamps, the sign log cache and the checks that refuse.</summary>
    public class ServiceTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so Env.Init runs before every test and gives
        /// each one a fresh key copy and preset PIN state.
        /// </summary>
        public ServiceTests() { Env.Init(); }

        /// <summary>
        /// Returns the sample key's certificate as DER bytes and disposes the Ukey as soon as the
        /// certificate is read.
        /// </summary>
        static byte[] KeyCert()
        {
            using (Zalriza.License.Ukey ukey = new Zalriza.License.Ukey(true))
                return Convert.FromBase64String(ukey.ReadCertificateBase64());
        }

        [Fact]
        public void ComputeDigestHash_SM3WithUserZVerifiesSM2Signature_AndSignAttrDer()
        {
            byte[] cert = KeyCert(), data = System.Text.Encoding.UTF8.GetBytes("签章数据");
            JhPdfSignImpl impl = new JhPdfSignImpl();
            // With SHA-256 the certificate plays no part, so the result must equal a plain digest
            // of data.
            Assert.Equal(DigestUtilities.CalculateDigest("SHA-256", data), impl.ComputeDigestHash("SHA-256", cert, data));
            // A one-byte array is no certificate, so SM3 has no public key to build Z from and
            // null is expected.
            Assert.Null(impl.ComputeDigestHash("SM3", new byte[] { 1 }, data));

            // e = SM3(Z || data): an SM3withSM2 signature of data checks out against e (GM/T 0003 verification)
            byte[] e = impl.ComputeDigestHash("SM3", cert, data);
            // The signature comes from BouncyCastle's SM3withSM2 signer with the container's PEM
            // private key. That signer hashes Z and data itself, so the check below holds only if
            // ComputeDigestHash builds the same Z from the certificate's public key.
            var signer = SignerUtilities.GetSigner("SM3withSM2");
            using (var reader = File.OpenText(Path.Combine(Env.Bin, "keys", "sm2user", "containers", "user-sm2", "sign.key")))
                signer.Init(true, (Org.BouncyCastle.Crypto.AsymmetricKeyParameter)new PemReader(reader).ReadObject());
            signer.BlockUpdate(data, 0, data.Length);
            // The DER signature is a SEQUENCE of two INTEGERs, r then s.
            Asn1Sequence sig = Asn1Sequence.GetInstance(signer.GenerateSignature());
            BigInteger r = DerInteger.GetInstance(sig[0]).Value, s = DerInteger.GetInstance(sig[1]).Value;
            var pub = (ECPublicKeyParameters)new X509CertificateParser().ReadCertificate(cert).GetPublicKey();
            BigInteger n = pub.Parameters.N;
            // SM2 verification computes t = (r + s) mod n and the point s·G + t·Q. Normalize is
            // needed before the affine x coordinate can be read.
            ECPoint p = ECAlgorithms.SumOfTwoMultiplies(pub.Parameters.G, s, pub.Q, r.Add(s).Mod(n)).Normalize();
            // The signature is valid when r equals (e + x1) mod n. The sign argument 1 reads e as
            // unsigned, so a leading byte of 0x80 or more is not taken as negative.
            Assert.Equal(r, new BigInteger(1, e).Add(p.AffineXCoord.ToBigInteger()).Mod(n));

            // The attributes DER is a SET, and its messageDigest attribute must hold e unchanged.
            byte[] attrs = impl.GetSignAttrDer(cert, e, DateTime.Now);
            var table = new Org.BouncyCastle.Asn1.Cms.AttributeTable(Asn1Set.GetInstance(attrs));
            Assert.Equal(e, Asn1OctetString.GetInstance(table[CmsAttributes.MessageDigest].AttrValues[0]).GetOctets());
        }

        [Fact]
        public void SetTimestamp_UsbKeySignStampsSignatureAtLoopbackTsa()
        {
            // A throwaway RSA key and self-signed certificate form the local time-stamp authority.
            // The critical time-stamping extended key usage is there because the token generator
            // checks for it.
            var gen = new RsaKeyPairGenerator();
            gen.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var key = gen.GenerateKeyPair();
            var certGen = new X509V3CertificateGenerator();
            certGen.SetSerialNumber(BigInteger.One);
            certGen.SetIssuerDN(new X509Name("CN=Loopback TSA"));
            certGen.SetSubjectDN(new X509Name("CN=Loopback TSA"));
            certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certGen.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certGen.SetPublicKey(key.Public);
            certGen.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.IdKPTimeStamping));
            var tsaCert = certGen.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private));
            var tokens = new TimeStampTokenGenerator(key.Private, tsaCert, TspAlgorithms.Sha256, "1.2.3.4");
            // stamped counts answered requests and also serves as each token's serial number.
            int stamped = 0;
            var listener = new HttpListener();
            // The fixed port must be free, or Start throws and the test fails.
            listener.Prefixes.Add("http://127.0.0.1:18457/");
            listener.Start();
            // This thread serves requests in the background. After listener.Stop in finally,
            // GetContext throws, the catch swallows it, and IsListening ends the loop.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var ctx = listener.GetContext();
                        var req = new TimeStampRequest(ctx.Request.InputStream);
                        byte[] resp = new TimeStampResponseGenerator(tokens, TspAlgorithms.Allowed).Generate(req, BigInteger.ValueOf(++stamped), DateTime.UtcNow).GetEncoded();
                        ctx.Response.ContentType = "application/timestamp-reply";
                        ctx.Response.OutputStream.Write(resp, 0, resp.Length);
                        ctx.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            try
            {
                JhPdfSignImpl impl = new JhPdfSignImpl();
                string file = Env.Pdf(Env.Dir());
                Assert.Equal(0, impl.SetTimestamp("http://127.0.0.1:18457/tsa"));
                Assert.Equal(0, (int)JObject.Parse(impl.UsbKeySign(Env.Param(file, 1)))["Code"]);
                // One signature must cause exactly one time-stamp request.
                Assert.Equal(1, stamped);
                Assert.Contains("<verify>1</verify>", impl.SignatureInfo(file));
                var pdf = new iTextSharp.text.pdf.PdfReader(file);
                // For signType 1 the field is Signature1_SM2, and its Contents hold the CMS
                // signature bytes.
                byte[] contents = pdf.AcroFields.GetSignatureDictionary("Signature1_SM2").GetAsString(iTextSharp.text.pdf.PdfName.CONTENTS).GetBytes();
                // That OID is the signature time-stamp token attribute, so the token must be
                // embedded in the signature and not only requested.
                Assert.Contains("1.2.840.113549.1.9.16.2.14", Asn1Dump(contents));

                // Nothing listens on loopback port 1, so stamping fails and the sign result is
                // expected to name AddTimestamp.
                impl.SetTimestamp("http://127.0.0.1:1/tsa");
                Assert.Contains("AddTimestamp", impl.UsbKeySign(Env.Param(Env.Pdf(Env.Dir()), 1)));
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Turns DER into BouncyCastle's text dump, so an OID can be found with a substring check.
        /// </summary>
        static string Asn1Dump(byte[] der)
        {
            using (var input = new Asn1InputStream(der))
                return Org.BouncyCastle.Asn1.Utilities.Asn1Dump.DumpAsString(input.ReadObject());
        }

        [Fact]
        public void SignLogCache_SyncedToServer_ServerTime_ErrorMsg_LogDialog()
        {
            JhPdfSignImpl impl = new JhPdfSignImpl();
            string file = Env.Pdf(Env.Dir());
            // Signing adds an entry to the sign log cache. Data holds its sign ID, which the stub
            // echoes when it receives the log.
            string sid = JObject.Parse(impl.UsbKeySign(Env.Param(file, 1)))["Data"].ToString();
            using (Process server = Env.CloudServer(impl))
            {
                try
                {
                    impl.SyncSignLogCache(file, "");
                    // CloudServer already read the stub's first line, so this read waits for the
                    // stub's reply to the sync.
                    Assert.Equal("sign log received: " + sid, server.StandardOutput.ReadLine());
                    Assert.True(DateTime.TryParse(impl.GetSignServerTime(), out DateTime serverTime));
                    // The stub runs on this machine, so its time must be within a minute of local
                    // time.
                    Assert.True(Math.Abs((serverTime - DateTime.Now).TotalMinutes) < 1);
                }
                finally { server.Kill(); }
            }
            Assert.Equal("", impl.CleanSignLogCache(file, ""));
            // With the stub killed, the server time call returns its failure text instead of a
            // time.
            Assert.Equal("网络签章，获取服务器时间失败", impl.GetSignServerTime());
            Assert.Equal("云证书口令错误", impl.GetErrorMsg(5112));

            // the log dialog is modal: shown on its own thread, closed from here
            Form shown = null;
            // WinForms dialogs need an STA thread. The loop below polls every 100 ms, up to 100
            // times (about ten seconds), for the log form.
            var ui = new Thread(() => impl.ViewSignCacheDlg()) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            for (int i = 0; i < 100 && shown == null; i++)
            {
                Thread.Sleep(100);
                shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is Zalriza.SESeal.SESealSignLogForm);
            }
            Assert.NotNull(shown);
            // A form must be closed on the thread that created it, so Close goes through Invoke.
            // Closing ends the modal loop, which lets ui be joined.
            shown.Invoke(new Action(shown.Close));
            Assert.True(ui.Join(5000));
        }

        [Fact]
        public void Refusals_CheckSignAuthWithoutRegistration_GA3ByExpiry()
        {
            JhPdfSignImpl impl = new JhPdfSignImpl();
            Assert.Contains("\"Code\":-1", impl.CheckSignAuth("<params></params>"));
            // Only the absence of a Code 0 grant is checked for model 3.
            Assert.DoesNotContain("\"Code\":0", impl.CheckSignAuth("<params><sealSignModel>3</sealSignModel></params>"));
            // Switching signServerType to 3 is expected to be refused, either by a network failure
            // or by a demand to upgrade.
            string ga3 = Env.Param(Env.Pdf(Env.Dir()), 1).Replace("<signServerType>0", "<signServerType>3");
            JObject ret = JObject.Parse(impl.UsbKeySign(ga3));
            Assert.Equal(-1, (int)ret["Code"]);
            Assert.Matches("网络连接失败|请升级软件", ret["Reason"].ToString());
        }
    }
}
