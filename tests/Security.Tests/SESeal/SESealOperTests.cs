/*
 * Drives SESealOper's static seal, signing, certificate and cache jobs against simulated keys. A
 * shell script builds the sample keys once per process, and each test copies the user key and the
 * seal-making card into its own temporary folder, which ZYSESEAL_KEYS names. Each test also gets
 * its own CrlServer, whose CRL the revocation tests replace. Every job runs through Call, which
 * sets the static PIN state first and parses the JSON the job returns. MakeSeal chains four jobs:
 * encode the unsigned seal, find the card, sign with it, and write the result to the user key.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Xunit;
using Zalriza.License;
using Zalriza.SESeal;

namespace Security.Tests.SESeal
{
    /// <summary>The seal jobs of Zalriza.SESeal's SESealOper, called as the programs call them, on copies of the sample keys:
    /// the SM2 user key and the seal-making card.</summary>
    public class SESealOperTests : IDisposable
    {
        /// <summary>
        /// Resolved from the test assembly's folder, so the stubs must sit one level above the
        /// build output.
        /// </summary>
        static readonly string Native = Path.Combine(Path.GetDirectoryName(typeof(SESealOperTests).Assembly.Location), "..", "stubs", "native");
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs make_sample_keys.sh at most once per
        /// process. The folder name carries the process id, so two test processes do not share
        /// generated keys.
        /// </summary>
        static readonly Lazy<string> SampleKeys = new Lazy<string>(() =>
        {
            var dir = Path.Combine(Path.GetTempPath(), "seseal-keys-" + Process.GetCurrentProcess().Id);
            // Run returns only after the script exits, so the folder is complete when the first
            // test copies from it.
            Run("bash", Path.Combine(Native, "make_sample_keys.sh") + " " + dir);
            return dir;
        });

        /// <summary>
        /// xUnit builds a new instance for every test, so each test writes seals and PIN counters
        /// into a fresh copy of the keys.
        /// </summary>
        readonly string keys = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The server listens on a fixed loopback port, so the previous test's server must be
        /// disposed before this one starts.
        /// </summary>
        readonly CrlServer crlServer = new CrlServer();

        public SESealOperTests()
        {
            Directory.CreateDirectory(keys);
            // Copies both keys, so the card and the user key are listed together. Some tests later
            // narrow the variable to sm2user alone to hide the card.
            Run("cp", "-r " + Path.Combine(SampleKeys.Value, "sm2user") + " " + Path.Combine(SampleKeys.Value, "sealmaker") + " " + keys);
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", keys);
        }

        public void Dispose()
        {
            // Closing the listener frees the port for the next test's server and ends its serving
            // loop.
            crlServer.Dispose();
            // These Ukey fields are static and outlive the test, so they are cleared to stop one
            // test's PIN state reaching the next.
            Ukey.lastUserPinCode = null;
            Ukey.hasVerifyPinCode = false;
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", null);
            // Deletes everything written during the test, including seals.
            Directory.Delete(keys, true);
        }

        static void Run(string file, string args)
        {
            // Standard output is redirected so the child's output does not mix into the test log.
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // The pipe is read to the end before WaitForExit, because a child that fills the
                // pipe buffer would otherwise block and never exit.
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
        }

        /// <summary>The next key call finds the sample PIN, as after the PIN dialog.</summary>
        static JObject Call(Func<string> job)
        {
            // Every job starts with the sample PIN stored and marked as not yet verified. A job
            // whose result is not JSON makes JObject.Parse throw.
            Ukey.lastUserPinCode = "12345678";
            Ukey.hasVerifyPinCode = false;
            return JObject.Parse(job());
        }

        /// <summary>
        /// The tests treat the first listed key as the user key.
        /// </summary>
        static JObject UserKey() => (JObject)Call(SESealOper.UsbKeyIsEnable)["Data"][0];

        /// <summary>Makes a seal for the user key with the seal-making card and writes it there; returns its ASN.1 (Base64).</summary>
        string MakeSeal(string certListCert, DateTime validEnd)
        {
            var user = UserKey();
            var png = new MemoryStream();
            // A blank 40×40 PNG serves as the seal picture; its size matches the 40, 40 passed
            // later as the picture's width and height.
            new Bitmap(40, 40).Save(png, System.Drawing.Imaging.ImageFormat.Png);
            // The arguments are positional and must follow the placeholders of the format
            // GetSealInfoDataFormat returns. The certificate list is certListCert wrapped in cert
            // tags, and validity runs from yesterday to validEnd.
            string xml = string.Format(SESealOper.GetSealInfoDataFormat("Security tests"), "ES-0001", "1", "Sample seal", "",
                "<cert>" + certListCert + "</cert>", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), validEnd.ToString("yyyy-MM-dd HH:mm:ss"), "1",
                "png", Convert.ToBase64String(png.ToArray()), 40, 40, "P-01", "Sample", "Dept", "2026-01-01 00:00:00",
                "Sample Co", "ORG-1", "Legal", 40, 40, "", "", "");
            // Each step checks Code "0" before its Data is passed to the next step.
            var unsigned = Call(() => SESealOper.SESeal_EncodeUnSignSESeal(xml));
            Assert.Equal("0", unsigned["Code"].ToString());
            var card = Call(SESealOper.GetMakeSealUKey);
            Assert.Equal("0", card["Code"].ToString());
            // Signs the unsigned seal with the device, CSP and container that the card lookup
            // returned.
            var seal = Call(() => SESealOper.SESeal_MakeSESeal(card["DevName"].ToString(), card["CspName"].ToString(), card["ContainerName"].ToString(), unsigned["Data"].ToString()));
            Assert.Equal("0", seal["Code"].ToString());
            // Writes the seal and its info XML (as UTF-8 Base64) to the user key, replacing the
            // seal an earlier MakeSeal wrote.
            var written = Call(() => SESealOper.SESeal_DownloadSealInfoAndSESeal(user["UKeyDevName"].ToString(), user["UKeyCSP"].ToString(), "",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)), seal["Data"].ToString()));
            Assert.Equal("0", written["Code"].ToString());
            // Returns the signed seal, not the unsigned one, for later comparison and
            // verification.
            return seal["Data"].ToString();
        }

        string UserCert() => UserKey()["ContainerInfos"][0]["CertDataBase64"].ToString();

        [Fact]
        public void SealInfoXml_ANonNumericSealTypeIsRefused()
        {
            var info = new Zalriza.SESeal.asn1.SESSealInfo();
            // A non-numeric type such as "x" makes LoadByXMLString return 3.
            Assert.Equal(3, info.LoadByXMLString("<esealInfo><esID>ES-1</esID><property><type>x</type><name>Seal</name></property></esealInfo>"));
        }

        [Fact]
        public void ListKeys_UserKeyWithCertificateAndTheSealMakingCard()
        {
            // With both keys present, UsbKeyIsEnable answers Code "2".
            Assert.Equal("2", Call(SESealOper.UsbKeyIsEnable)["Code"].ToString());
            var card = Call(SESealOper.GetMakeSealUKey);
            Assert.Equal("SimKey-SealMaker", card["DevName"].ToString());

            // With only the user key visible, authorization finds the user container with an empty
            // ProductAuth, and the card lookup returns a reason instead of a device.
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", Path.Combine(keys, "sm2user"));
            var auth = Call(SESealOper.VerifyUsbKeyAuth);
            Assert.Equal("SimKey-SM2-User", auth["DevName"].ToString());
            Assert.Equal("user-sm2", auth["ContainerName"].ToString());
            Assert.Equal("", auth["ProductAuth"].ToString());
            Assert.Equal("没有制章卡插入", Call(SESealOper.GetMakeSealUKey)["Reason"].ToString());
        }

        [Fact]
        public void MakeSeal_SignedByTheCardReadsBackFromTheUserKey()
        {
            string asn = MakeSeal(UserCert(), DateTime.Now.AddYears(1));
            var user = UserKey();
            string dev = user["UKeyDevName"].ToString(), csp = user["UKeyCSP"].ToString();

            // The seal read back from the key must equal the one made, byte for byte in Base64.
            Assert.Equal(asn, Call(() => SESealOper.SESeal_GetUsbKeySESealASN(dev, csp))["Data"].ToString());
            string xml = Call(() => SESealOper.SESeal_ReadUsbKeySESealXML(dev, csp))["Data"].ToString();
            Assert.Contains("<esID>ES-0001</esID>", xml);
            // The XML read from the key must carry no NUL characters.
            Assert.DoesNotContain("\0", xml);
            Assert.Contains("ES-0001", Call(() => SESealOper.SESeal_GetUsbKeySESealJson(dev, csp))["Data"].ToString());
            // Decoding the ASN.1 directly must give the same XML as reading it from the key.
            Assert.Equal(xml, Call(() => SESealOper.SESeal_DecodeSESeal(asn))["Data"].ToString());
            Assert.Contains("Sample Co", Call(() => SESealOper.SESeal_GetUsbKeySealInfo(dev, csp))["Data"].ToString());
            Assert.Equal("0", Call(() => SESealOper.SESeal_VerifySESeal(asn))["Code"].ToString());
            Assert.Equal("0", Call(() => SESealOper.SESeal_VerifySESeal_byKey(dev, csp, ""))["Code"].ToString());
        }

        [Fact]
        public void VerifySeal_ExpiredSealAndRevokedMakerFail()
        {
            // Validity runs from yesterday to yesterday, so it has already ended when the seal is
            // verified.
            string expired = MakeSeal(UserCert(), DateTime.Now.AddDays(-1));
            Assert.Equal("电子印章不在有效期之内", Call(() => SESealOper.SESeal_VerifySESeal(expired))["Reason"].ToString());

            string asn = MakeSeal(UserCert(), DateTime.Now.AddYears(1));
            var maker = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(Call(SESealOper.GetMakeSealUKey)["CertRawData"].ToString()));
            // Crl dates the revocation one day back. The seal was made just before, so
            // verification sees a seal made after its maker was revoked.
            crlServer.Served = CrlServer.Crl(maker.SerialNumber);
            Assert.Equal("制章人证书被吊销之后制作的电子印章无效", Call(() => SESealOper.SESeal_VerifySESeal(asn))["Reason"].ToString());
        }

        [Fact]
        public void SignAndVerify_WithTheKeysSeal_ChangedDataAndSignerNotInTheSealFail()
        {
            MakeSeal(UserCert(), DateTime.Now.AddYears(1));
            var user = UserKey();
            byte[] data = Encoding.UTF8.GetBytes("contract text");
            // A delegate, so the same user container can sign again after the seal on the key is
            // replaced.
            Func<byte[]> sign = () => Convert.FromBase64String(Call(() => SESealOper.SESealSign_Signature(user["UKeyDevName"].ToString(), user["UKeyCSP"].ToString(), "user-sm2", data, data.Length))["Data"].ToString());
            byte[] sig = sign();

            Assert.Equal("0", Call(() => SESealOper.SESealSign_Verify(data, data.Length, sig, sig.Length))["Code"].ToString());
            // Only the case of the last letter differs, which is enough to fail verification.
            byte[] changed = Encoding.UTF8.GetBytes("contract texT");
            Assert.Contains("数据被改动", Call(() => SESealOper.SESealSign_Verify(changed, changed.Length, sig, sig.Length))["Reason"].ToString());

            // The new seal lists only the card's certificate, so the user key's signature comes
            // from a signer the seal does not list.
            MakeSeal(Call(SESealOper.GetMakeSealUKey)["CertRawData"].ToString(), DateTime.Now.AddYears(1));
            sig = sign();
            Assert.Equal("签章人证书不在电子印章签章人证书列表中", Call(() => SESealOper.SESealSign_Verify(data, data.Length, sig, sig.Length))["Reason"].ToString());
        }

        [Fact]
        public void LoginByPassword_ReadsCertificateAndSealId_WrongPinCountsDown()
        {
            MakeSeal(UserCert(), DateTime.Now.AddYears(1));
            var user = UserKey();
            string dev = user["UKeyDevName"].ToString(), csp = user["UKeyCSP"].ToString();
            // A password login returns both the seal id and the user certificate.
            var login = Call(() => SESealOper.CertLoginByPassword(dev, csp, "user-sm2", "12345678"));
            Assert.Equal("ES-0001", login["SESealID"].ToString());
            Assert.Equal(UserCert(), login["CertInfo"]["CertDataBase64"].ToString());
            Assert.Equal("0", Call(() => SESealOper.SESeal_VerifyPIN(dev, csp, "12345678"))["Code"].ToString());
            // Each test uses a fresh copy of the keys, so one wrong PIN always leaves the same
            // remaining count.
            Assert.Equal("PIN码输入错误，剩余次数：5次", Call(() => SESealOper.SESeal_VerifyPIN(dev, csp, "87654321"))["Reason"].ToString());
        }

        [Fact]
        public void RawSignatures_LocalTestCertificateAndUserKeyVerify()
        {
            string cert = Call(SESealOper.GetLocalSignCert)["Data"].ToString();
            string sig = Call(() => SESealOper.LocalCertSignData("login random"))["Data"].ToString();
            Assert.Equal("0", Call(() => SESealOper.VerifySignedData(cert, "login random", sig))["Code"].ToString());
            // One changed character makes verification return "-1".
            Assert.Equal("-1", Call(() => SESealOper.VerifySignedData(cert, "login randon", sig))["Code"].ToString());

            var user = UserKey();
            // UKeySignedData returns the signer's certificate beside the signature, so
            // verification needs nothing else from the key.
            var signed = Call(() => SESealOper.UKeySignedData(user["UKeyDevName"].ToString(), user["UKeyCSP"].ToString(), "user-sm2", "login random"));
            Assert.Equal("0", Call(() => SESealOper.VerifySignedData(signed["SignCertBase64"].ToString(), "login random", signed["Data"].ToString()))["Code"].ToString());
        }

        [Fact]
        public void CheckCertValid_RevokedCertificateOnTheCrlIsRefused()
        {
            string cert = UserCert();
            // The server's first CRL revokes nothing, so the certificate passes.
            Assert.Equal("0", Call(() => SESealOper.CheckCertValid(cert))["Code"].ToString());
            // The new CRL lists this certificate's serial and applies to any CRL fetched after
            // this line.
            crlServer.Served = CrlServer.Crl(new X509CertificateParser().ReadCertificate(Convert.FromBase64String(cert)).SerialNumber);
            Assert.Contains("被吊销", Call(() => SESealOper.CheckCertValid(cert))["Reason"].ToString());
        }

        [Fact]
        public void WriteUSBKeyAuthInfo_RefusedWithoutTheLicenceKey()
        {
            // Only the user key is visible for this write.
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", Path.Combine(keys, "sm2user"));
            var written = Call(() => SESealOper.WriteUSBKeyAuthInfo("<ZySignature><products><pdf name=\"pdf\" level=\"9\" validStart=\"\" validEnd=\"\" /></products>"
                + "<ukey><serialNumber>SIMKEY0000000001</serialNumber><user><id>1</id><name>User</name></user></ukey></ZySignature>"));
            Assert.StartsWith("写入授权失败", written["Reason"].ToString());
            // Besides the error reason, nothing may be written to the key's file named 12.
            Assert.False(File.Exists(Path.Combine(keys, "sm2user", "files", "12")));
        }

        [Fact]
        public void CsrAndOfflineInstall_IssuedCertificateLandsOnTheKey()
        {
            const string csp = "Longmai mToken GM3000 CSP V1.1";
            string other = UserCert();
            var req = Call(() => SESealOper.CreateRequestCSR(csp, 1, "CN=New User,O=Security Sample,C=CN"));
            Assert.Equal("0", req["Code"].ToString());
            // Trailing NUL characters are trimmed from the returned container name and CSR before
            // use.
            string container = req["ContainerName"].ToString().TrimEnd('\0');
            var csr = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(Convert.FromBase64String(req["CSR"].ToString().TrimEnd('\0')));
            var gen = new X509V3CertificateGenerator();
            // The sample CA issues the certificate for the subject and public key of the CSR.
            gen.SetSerialNumber(BigInteger.ValueOf(0x2001));
            gen.SetIssuerDN(CrlServer.Ca.SubjectDN);
            gen.SetSubjectDN(csr.GetCertificationRequestInfo().Subject);
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddYears(1));
            gen.SetPublicKey(csr.GetPublicKey());
            string cert = Convert.ToBase64String(gen.Generate(CrlServer.CaSigner()).GetEncoded());

            Assert.Equal("0", Call(() => SESealOper.InstallCertOffLine(csp, container, 1, new StringBuilder(cert)))["Code"].ToString());
            Assert.Contains(cert, Call(SESealOper.UsbKeyIsEnable)["Data"][0]["ContainerInfos"].ToString());
            // Installing the user key's existing certificate into the new container is refused
            // with "-1".
            Assert.Equal("-1", Call(() => SESealOper.InstallCertOffLine(csp, container, 1, new StringBuilder(other)))["Code"].ToString());
        }

        [Fact]
        public void SignLogCache_InsertQueryUpdateClean()
        {
            // The cache is SignDBCache.db3 beside the running program, as JhPdfSignImpl makes it; other rows may be there.
            string a = Guid.NewGuid().ToString(), b = Guid.NewGuid().ToString();
            // Keeps only this test's two ids, so rows from other runs in the shared cache do not
            // affect the checks.
            Func<DataTable, string[]> mine = t => t.Rows.Cast<DataRow>().Select(r => (string)r["SignId"]).Where(id => id == a || id == b).ToArray();
            // The database is created only when missing, and the finally block deletes it only in
            // that case.
            bool existed = ZySignDBCache.IsExistsSqliteDB();
            if (!existed) ZySignDBCache.CreateSqliteDB();
            try
            {
                foreach (var id in new[] { a, b })
                    Assert.Equal(1, ZySignDBCache.InsertSignLog(new FileSignLog { SignId = id, FileName = "a.pdf", CertSn = "01", SealCode = "ES-0001", SignLocalTime = "2026-12-18 10:00:00" }));
                // After this call, a appears in QuerySignLogCache("") and b does not.
                ZySignDBCache.UpdateUnSignLogCache(a);
                Assert.Equal(new[] { a }, mine(ZySignDBCache.QuerySignLogCache("")));
                // This call takes a out of that query result again.
                ZySignDBCache.UpdateSignLogCache(a);
                Assert.Empty(mine(ZySignDBCache.QuerySignLogCache("")));
                // Ids are joined with commas. Afterwards the full log still holds a but no longer
                // b.
                ZySignDBCache.CleanSignLogCache(a + "," + b);
                Assert.Equal(new[] { a }, mine(ZySignDBCache.GetFileSignLog().Tables[0]));
            }
            finally
            {
                if (!existed) File.Delete(ZySignDBCache.sqlitDBFile);
            }
        }
    }
}
