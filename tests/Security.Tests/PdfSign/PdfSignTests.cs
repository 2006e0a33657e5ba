/*
 * Exercises JhPdfSignLib through one PDFSignImpl per test. PDFs are made from text with
 * ConvertWordToPdf, then signed, listed, verified, deleted, greyed out, stamped, merged, encrypted
 * and searched, and the int codes and XML strings returned are checked. Sign runs the signing
 * steps in the order the library needs: reader, signature info, stamper, content and hash,
 * authenticated attributes, an outside signature with the sample private key, PdfGenSig, an
 * optional timestamp, AddSignData and output. A shell script makes the sample keys once per
 * process; they are then copied into a fresh folder for each test, named by ZYSESEAL_KEYS. The
 * seal XML is made once by Seal and kept in a static field.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JhPdfSignLib;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using Xunit;
using Zalriza.License;
using Zalriza.SESeal;

namespace Security.Tests.PdfSign
{
    /// <summary>JhPdfSignLib's PDF jobs through PDFSignImpl, on PDFs the tests make and copies of the sample keys.</summary>
    public class PdfSignTests : IDisposable
    {
        /// <summary>
        /// Folder that holds make_sample_keys.sh, reached from the test assembly's folder through
        /// "..".
        /// </summary>
        static readonly string Native = Path.Combine(Path.GetDirectoryName(typeof(PdfSignTests).Assembly.Location), "..", "stubs", "native");
        /// <summary>
        /// Lazy runs the script at most once per process, on first use. The folder is named by the
        /// process id, so two test processes do not write into one folder.
        /// </summary>
        static readonly Lazy<string> SampleKeys = new Lazy<string>(() =>
        {
            var d = Path.Combine(Path.GetTempPath(), "pdfsign-keys-" + Process.GetCurrentProcess().Id);
            // WaitForExit keeps Value from returning before the script has written the keys.
            Process.Start(new ProcessStartInfo("bash", Path.Combine(Native, "make_sample_keys.sh") + " " + d) { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
            return d;
        });
        /// <summary>
        /// Static, so the seal made by the first test that calls Seal is reused by every later test
        /// in the process, even though each test has its own key copies.
        /// </summary>
        static string sealXml;

        /// <summary>
        /// A folder for each test; xUnit makes a new instance for each fact, so each test gets a
        /// fresh one.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Some settings live on this instance, such as the password set by SetPdfPassword, so each
        /// test starts without them.
        /// </summary>
        readonly PDFSignImpl p = new PDFSignImpl();

        public PdfSignTests()
        {
            Directory.CreateDirectory(dir);
            // Copies three key folders. Seal lists these keys, and the SESealInfo test expects
            // more than one key to be found here.
            foreach (var k in new[] { "sm2user", "rsauser", "sealmaker" })
                Process.Start("cp", "-r " + Path.Combine(SampleKeys.Value, k) + " " + dir).WaitForExit();
            // Key jobs look for keys in this folder; the SESealInfo test points the variable at a
            // single key folder instead.
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", null);
            // Deletes the folder together with every file the test wrote there.
            Directory.Delete(dir, true);
        }

        string F(string name) => Path.Combine(dir, name);

        /// <summary>A PDF with the given lines of text (through the Word stand-in).</summary>
        string Pdf(string name, params string[] lines)
        {
            // The text is written with an extra line of 2000 dots after the given lines, then
            // converted.
            File.WriteAllLines(F(name + ".txt"), lines.Concat(new[] { new string('.', 2000) }));
            // 0 means the conversion worked; a missing source gives a non-zero code, as the
            // Conversions test checks.
            Assert.Equal(0, p.ConvertWordToPdf(F(name + ".txt"), F(name)));
            return F(name);
        }

        /// <summary>A key job, as after the PIN dialog.</summary>
        static JObject J(Func<string> job)
        {
            // Done before every job, nested ones included, so each job starts from the same cached
            // PIN state.
            Ukey.lastUserPinCode = "12345678";
            Ukey.hasVerifyPinCode = false;
            return JObject.Parse(job());
        }

        /// <summary>The seal made by the seal-making card and written to the SM2 user key, read back as XML.</summary>
        string Seal()
        {
            // Cached after the first call; later calls return it without touching the keys.
            if (sealXml != null) return sealXml;
            // The first key listed is taken as the user key that receives the seal, and the
            // certificate of its first container goes into the seal info.
            var user = (JObject)J(SESealOper.UsbKeyIsEnable)["Data"][0];
            string dev = user["UKeyDevName"].ToString(), csp = user["UKeyCSP"].ToString();
            var png = new MemoryStream();
            // The seal picture is an 80×80 PNG holding a filled red circle.
            using (var b = new Bitmap(80, 80)) { using (var g = Graphics.FromImage(b)) g.FillEllipse(Brushes.Red, 0, 0, 80, 80); b.Save(png, System.Drawing.Imaging.ImageFormat.Png); }
            // The format's placeholders are filled in order. Validity runs from one day before now
            // to one year after, so the seal is valid while the tests run.
            string info = string.Format(SESealOper.GetSealInfoDataFormat("Security tests"), "ES-0001", "1", "Sample seal", "",
                "<cert>" + user["ContainerInfos"][0]["CertDataBase64"] + "</cert>", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH:mm:ss"), "1",
                "png", Convert.ToBase64String(png.ToArray()), 40, 40, "P-01", "Sample", "Dept", "2026-01-01 00:00:00", "Sample Co", "ORG-1", "Legal", 40, 40, "", "", "");
            // The seal-making card, as the library finds it.
            var card = J(SESealOper.GetMakeSealUKey);
            // The inner J runs first and encodes the unsigned seal from info; the card then signs
            // it into the finished seal.
            string seal = J(() => SESealOper.SESeal_MakeSESeal(card["DevName"].ToString(), card["CspName"].ToString(), card["ContainerName"].ToString(),
                J(() => SESealOper.SESeal_EncodeUnSignSESeal(info))["Data"].ToString()))["Data"].ToString();
            // Writes the seal info (Base64) and the signed seal onto the user key, which is then
            // read back as XML.
            J(() => SESealOper.SESeal_DownloadSealInfoAndSESeal(dev, csp, "", Convert.ToBase64String(Encoding.UTF8.GetBytes(info)), seal));
            return sealXml = J(() => SESealOper.SESeal_ReadUsbKeySESealXML(dev, csp))["Data"].ToString();
        }

        /// <summary>
        /// For example, Container("rsa") is dir/rsauser/containers/user-rsa.
        /// </summary>
        string Container(string user) => Path.Combine(dir, user + "user", "containers", "user-" + user);

        /// <summary>
        /// The container's signing certificate file, Base64-encoded.
        /// </summary>
        string Cert(string user) => Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Container(user), "sign.cer")));

        AsymmetricKeyParameter Key(string user)
        {
            using (var pem = File.OpenText(Path.Combine(Container(user), "sign.key")))
            {
                // The PEM may hold a lone private key or a key pair; for a pair, only the private
                // part is returned.
                object key = new PemReader(pem).ReadObject();
                return key as AsymmetricKeyParameter ?? ((AsymmetricCipherKeyPair)key).Private;
            }
        }

        /// <summary>Signs src into dst with the seal and the certificate and private key of a sample key: "sm2" reads and
        /// writes files, "rsa" Base64.</summary>
        string Sign(string src, string dst, string user = "sm2", float x = 200, float y = 600, string tsa = null)
        {
            // Any user other than "sm2" takes the RSA path.
            bool sm2 = user == "sm2";
            byte[] cert = Convert.FromBase64String(Cert(user));
            // The SM2 path opens src by its path, while the RSA path passes the file's bytes in
            // Base64. Both must return 0.
            Assert.Equal(0, sm2 ? p.SetReader(src, "") : p.SetReaderByte(Convert.ToBase64String(File.ReadAllBytes(src))));
            // algType is 2 for SM2 and 1 for RSA. Each signature gets a new GUID as its sid, which
            // GetAllSignId is later checked for, and is placed on page 1 at x, y. The seal XML is
            // embedded in Base64.
            Assert.Equal(0, p.SetSignatureInfo("<Signature><signType>1</signType><algType>" + (sm2 ? 2 : 1) + "</algType><sid>" + Guid.NewGuid()
                + "</sid><posPage>1</posPage><posType>1</posType><posX>" + x + "</posX><posY>" + y + "</posY><certB64>" + Cert(user)
                + "</certB64><sealData>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Seal())) + "</sealData></Signature>"));
            // The stamper is created after the reader and the signature info are set, and before
            // the content is requested.
            Assert.Equal(0, p.CreateSignStamper());
            byte[] content = Convert.FromBase64String(p.GetFileContent());
            // For SM2 the SM3 hash of the content is computed here; for RSA the library's own hash
            // is used.
            byte[] hash = sm2 ? DigestUtilities.CalculateDigest("SM3", content) : Convert.FromBase64String(p.GetFileContentHash());
            DateTime now = DateTime.Now;
            // The same hash and time go into both the authenticated attributes and PdfGenSig, so
            // both steps describe one signature.
            Assert.True(p.GetAuthenicatedAttribute(cert, hash, now, out byte[] attr));
            // The attribute bytes are signed outside the library with the sample private key,
            // using SM3withSM2 or SHA1withRSA.
            ISigner signer = SignerUtilities.GetSigner(sm2 ? "SM3withSM2" : "SHA1withRSA");
            signer.Init(true, Key(user));
            signer.BlockUpdate(attr, 0, attr.Length);
            // Combines the certificate, signature, hash and time into the PKCS#7 signature.
            Assert.True(p.PdfGenSig(cert, signer.GenerateSignature(), hash, now, out byte[] p7));
            // With a TSA URL, AddTimestamp returns the PKCS#7 with a timestamp added,
            // Base64-encoded.
            string p7b64 = tsa == null ? Convert.ToBase64String(p7) : p.AddTimestamp(Convert.ToBase64String(p7), tsa);
            if (tsa != null)
                Assert.NotNull(new CmsSignedData(Convert.FromBase64String(p7b64)).GetSignerInfos().GetSigners().Cast<SignerInformation>().Single()
                    .UnsignedAttributes[PkcsObjectIdentifiers.IdAASignatureTimeStampToken]);
            // Hands the signature to the stamper, together with the hash it covers.
            Assert.Equal(0, p.AddSignData(p7b64, Convert.ToBase64String(hash)));
            // The SM2 path writes dst through the library; the RSA path takes the output as Base64
            // and writes the file here.
            if (sm2)
                Assert.Equal(0, p.SetOutputToPdf(dst));
            else
                File.WriteAllBytes(dst, Convert.FromBase64String(p.GetOutputB64()));
            return dst;
        }

        /// <summary>
        /// Every xrefId in an XML list, in order of appearance; a list without any gives an empty
        /// array.
        /// </summary>
        static int[] Xrefs(string list) => Regex.Matches(list, "<xrefId>(\\d+)</xrefId>").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();

        string Png(string name, int w = 60, int h = 30)
        {
            // A plain blue PNG of the given size, 60×30 unless other sizes are passed.
            using (var b = new Bitmap(w, h)) { using (var g = Graphics.FromImage(b)) g.Clear(Color.Blue); b.Save(F(name), System.Drawing.Imaging.ImageFormat.Png); }
            return F(name);
        }

        /// <summary>Closes the windows a job opens (GetSignCert shows the certificate).</summary>
        static T CloseWindows<T>(Func<T> job)
        {
            // Closes every open form every 200 ms while job runs. As a Windows Forms timer it also
            // ticks inside a modal dialog's message loop.
            using (var t = new System.Windows.Forms.Timer { Interval = 200 })
            {
                // ToList copies OpenForms first, because closing forms changes that collection.
                t.Tick += (s, e) => { foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList()) f.Close(); };
                t.Start();
                return job();
            }
        }

        [Fact]
        public void Sign_SM2ThenRSA_BothVerify()
        {
            // s1.pdf is first filled with 1 MiB of zero bytes, more than the signed output will
            // hold.
            File.WriteAllBytes(F("s1.pdf"), new byte[1 << 20]);
            // Signs with SM2 first into s1.pdf at the default position, then with RSA on top into
            // s2.pdf at 300, 300.
            string signed = Sign(Sign(Pdf("a.pdf", "contract"), F("s1.pdf")), F("s2.pdf"), "rsa", 300, 300);
            string list = p.GetAllSignature(signed);
            // Both signatures must verify in the final file.
            Assert.Equal(2, Regex.Matches(list, "<verify>1</verify>").Count);
            Assert.Contains("<signatureAlgorithm>SGD_SM3_SM2</signatureAlgorithm>", list);
            // The file ends with %%EOF rather than leftover zeros, so writing the output replaced
            // the longer file that was there.
            Assert.EndsWith("%%EOF", File.ReadAllText(F("s1.pdf")).TrimEnd());
        }

        [Fact]
        public void ListAndVerify_SignaturesIdsAndAChangedFile()
        {
            string signed = Sign(Sign(Pdf("a.pdf", "contract"), F("s1.pdf")), F("s2.pdf"), "rsa", 300, 300);
            // One xref per signature field, the SM2 field first.
            int[] x = Xrefs(p.GetAllSignatureField(signed));
            Assert.Equal(2, x.Length);
            Assert.Equal(100, p.GetSignatureProgress());
            Assert.Equal(2, Xrefs(p.GetSignatureByFilter(signed, "1", "0")).Length);
            // Filter "1","0" finds both signatures; filter "2","0" finds none.
            Assert.Empty(Xrefs(p.GetSignatureByFilter(signed, "2", "0")));
            Assert.Contains("<verify>1</verify>", p.GetSignatureInfo(signed, x[1]));
            // GetSignCert shows the certificate in a window, which is closed; it returns the RSA
            // signer's certificate in Base64.
            Assert.Equal(Cert("rsa"), CloseWindows(() => p.GetSignCert(signed, x[1])));
            Assert.Equal(2, p.GetSignNum(signed));
            // The ids are comma-separated, and two of them parse as the GUIDs that Sign put into
            // sid.
            Assert.Equal(2, p.GetAllSignId(signed).Split(',').Count(id => Guid.TryParse(id, out _)));
            Assert.Equal(x[1], p.GetLastSignatureXrefId(signed));
            // IsSignature gives 0 for a signature's xref and 2 for xref 9999.
            Assert.Equal(0, p.IsSignature(signed, x[0]));
            Assert.Equal(2, p.IsSignature(signed, 9999));
            Assert.Equal(1, p.GetPageNum(signed));
            // 0 means the signed file is unchanged.
            Assert.Equal(0, p.VerifyPdfIsChange(signed));

            byte[] bytes = File.ReadAllBytes(F("s1.pdf"));
            // Finds the first byte of "contract" in the once-signed file. Changing 'c' to 'C'
            // alters signed bytes, so the check reports 1.
            int at = Encoding.ASCII.GetString(bytes).IndexOf("contract");
            bytes[at] = (byte)'C';
            File.WriteAllBytes(F("changed.pdf"), bytes);
            Assert.Equal(1, p.VerifyPdfIsChange(F("changed.pdf")));
        }

        [Fact]
        public void Delete_OnlyTheLastSignatureByItsSigner()
        {
            string signed = Sign(Sign(Pdf("a.pdf", "contract"), F("s1.pdf")), F("s2.pdf"), "rsa", 300, 300);
            // x[0] is the SM2 signature and x[1] the later RSA one.
            int[] x = Xrefs(p.GetAllSignature(signed));
            // Returns 5 because x[0] is not the last signature.
            Assert.Equal(5, p.DeleteSignature(signed, x[0], Cert("sm2")));
            // Returns 4 because x[1] is the last signature but the SM2 certificate is not its
            // signer's.
            Assert.Equal(4, p.DeleteSignature(signed, x[1], Cert("sm2")));
            // With its own signer's certificate, the last signature is deleted.
            Assert.Equal(0, p.DeleteSignature(signed, x[1], Cert("rsa")));
            Assert.Equal(new[] { x[0] }, Xrefs(p.GetAllSignature(signed)));
            // Deleting the last signature gives back, byte for byte, the file as it was before
            // that signature.
            Assert.Equal(File.ReadAllBytes(F("s1.pdf")), File.ReadAllBytes(signed));

            // A second file with two signatures, SM2 and then RSA.
            Sign(F("s1.pdf"), F("s3.pdf"), "rsa");
            // The xrefs are joined with ';' with the last signature first, so each deletion
            // removes the signature that is last at that moment.
            Assert.Equal(0, p.DeleteAllSignature(F("s3.pdf"), string.Join(";", Enumerable.Reverse(Xrefs(p.GetAllSignature(F("s3.pdf")))))));
            Assert.Empty(Xrefs(p.GetAllSignature(F("s3.pdf"))));
        }

        [Fact]
        public void FingerprintAndHandwriting_AddReadDelete()
        {
            string pdf = Pdf("a.pdf", "contract");
            // Places the finger image on page 1 at 100, 100, sized 60×30, with the template text
            // "template-1".
            Assert.Equal(0, p.SetFingerSign(pdf, F("f.pdf"), Png("finger.png"), "template-1", 1, 100, 100, 60, 30));
            long x = p.GetLastSignatureXrefId(F("f.pdf"));
            // IsSignature reports 5 for a fingerprint signature.
            Assert.Equal(5, p.IsSignature(F("f.pdf"), (int)x));
            // The template comes back Base64-encoded and decodes to the text that was given.
            Assert.Equal("template-1", Encoding.Default.GetString(Convert.FromBase64String(p.GetFingerTemplate(F("f.pdf"), (int)x))));
            Assert.Equal(0, p.DeleteFingerSign(F("f.pdf"), (int)x));
            // After deletion, the xref is no longer reported as a fingerprint.
            Assert.NotEqual(5, p.IsSignature(F("f.pdf"), (int)x));

            string img = Png("hand.png");
            // The spec string joins 1, 100, 200, 60, 30 and the image path with commas.
            Assert.Equal(0, p.AddSignImage(pdf, F("h.pdf"), "1,100,200,60,30," + img));
            // AddSignImage removes the image file after using it.
            Assert.False(File.Exists(img));
            Assert.True(new FileInfo(F("h.pdf")).Length > new FileInfo(pdf).Length);
        }

        [Fact]
        public void DeleteFingerSign_FromASmallPdf_GivesBackItsUnsignedRevision()
        {
            // A single short line without Pdf's padding gives a PDF under 2048 bytes.
            File.WriteAllText(F("a.txt"), "contract");
            Assert.Equal(0, p.ConvertWordToPdf(F("a.txt"), F("a.pdf")));
            Assert.True(new FileInfo(F("a.pdf")).Length < 2048);
            Assert.Equal(0, p.SetFingerSign(F("a.pdf"), F("f.pdf"), Png("finger.png"), "template-1", 1, 100, 100, 60, 30));
            Assert.Equal(0, p.DeleteFingerSign(F("f.pdf"), (int)p.GetLastSignatureXrefId(F("f.pdf"))));
            // After the fingerprint is deleted, f.pdf is byte for byte the unsigned a.pdf.
            Assert.Equal(File.ReadAllBytes(F("a.pdf")), File.ReadAllBytes(F("f.pdf")));
        }

        [Fact]
        public void GreyOut_SealsMarkedInvalidAndConsistent()
        {
            string signed = Sign(Pdf("a.pdf", "contract"), F("s1.pdf"));
            Assert.Equal(0, p.ChangeSignImgStatus(signed, F("grey.pdf")));
            // The seals now report verify 0, while VerifyPdfIsChange still reports no change.
            Assert.Contains("<verify>0</verify>", p.GetAllSignature(F("grey.pdf")));
            Assert.Equal(0, p.VerifyPdfIsChange(F("grey.pdf")));
        }

        [Fact]
        public void QRCodeAndWatermark()
        {
            string pdf = Pdf("a.pdf", "contract");
            // AddQRCode returns the new PDF in Base64 instead of writing it to a file.
            File.WriteAllBytes(F("qr.pdf"), Convert.FromBase64String(p.AddQRCode(pdf, "https://example.org/doc/1", 1, 300, 300, 0)));
            // The QR code's xref, taken as the last one, gives -3 from IsSignature.
            Assert.Equal(-3, p.IsSignature(F("qr.pdf"), (int)p.GetLastSignatureXrefId(F("qr.pdf"))));
            using (var bmp = new Bitmap(new MemoryStream(Convert.FromBase64String(p.GetQRCodeBase64("hello")))))
                Assert.Equal(0, bmp.Width % 3);

            byte[] mark = File.ReadAllBytes(Png("mark.png", 100, 100));
            // A 100×100 watermark added at 100, 100 makes the file larger.
            Assert.Equal(0, p.AddWaterMark(pdf, F("w.pdf"), Convert.ToBase64String(mark), 100, 100));
            Assert.True(new FileInfo(F("w.pdf")).Length > new FileInfo(pdf).Length);
        }

        [Fact]
        public void Conversions_WordTifPictureAndMerge()
        {
            // A missing source gives a non-zero code.
            Assert.NotEqual(0, p.ConvertWordToPdf(F("missing.docx"), F("m.pdf")));
            string a = Pdf("a.pdf", "page one");
            Png("p.png");
            // The PNG is saved again as a TIFF for ConvertTifToPdf.
            using (var b = new Bitmap(F("p.png"))) b.Save(F("p.tif"), System.Drawing.Imaging.ImageFormat.Tiff);
            Assert.Equal(0, p.ConvertTifToPdf(F("p.tif"), F("t.pdf")));
            Assert.Equal(0, p.ConvertPicToPdf(F("p.png"), F("pic.pdf")));
            // Each image gives a one-page PDF.
            Assert.Equal(new[] { 1, 1 }, new[] { p.GetPageNum(F("t.pdf")), p.GetPageNum(F("pic.pdf")) });
            // Merging the one-page text PDF with the TIFF PDF gives two pages.
            Assert.Equal(0, p.MergePdfFile(a, F("t.pdf"), F("merged.pdf")));
            Assert.Equal(2, p.GetPageNum(F("merged.pdf")));
        }

        [Fact]
        public void ConvertWPSToPdf_DocxParagraphsOnThePdf()
        {
            // A minimal .docx: a zip with only word/document.xml, holding two paragraphs. The
            // writer is disposed before the archive, so the entry is complete when the zip is
            // closed.
            using (var zip = new ZipArchive(File.Create(F("a.docx")), ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
                w.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>"
                    + "<w:p><w:r><w:t>Party A: Zhang</w:t></w:r></w:p><w:p><w:r><w:t>Party B: Li</w:t></w:r></w:p></w:body></w:document>");
            Assert.Equal(0, p.ConvertWPSToPdf(F("a.docx"), F("a.pdf")));
            // Hits are separated by '|', and "Party" appears once in each paragraph.
            Assert.Equal(2, p.SearchKeyword(F("a.pdf"), "Party").Split('|').Length);
            // A search containing a colon and a space still finds the text of the second
            // paragraph.
            Assert.NotEqual("", p.SearchKeyword(F("a.pdf"), "B: Li"));
        }

        [Fact]
        public void MergeSigning_WithTheCertificateInTheStore()
        {
            // The RSA sample certificate goes into the current user's store, and its private key
            // goes into a key container.
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            var cert = new X509Certificate2(Convert.FromBase64String(Cert("rsa")));
            store.Add(cert);
            // Mono's store finds a certificate's private key in the key container named by the hash of its TBS part
            var tbs = new X509CertificateParser().ReadCertificate(cert.RawData).GetTbsCertificate();
            // (imported before it is persisted: turning PersistKeyInCsp on saves the key the container holds then)
            var key = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = Hex.ToHexString(DigestUtilities.CalculateDigest("SHA256", tbs)).ToUpper() });
            key.ImportParameters(DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)Key("rsa")));
            key.PersistKeyInCsp = true;
            try
            {
                Sign(Pdf("a.pdf", "contract"), F("s1.pdf"), "rsa");
                // After signing, GetMergeInfo returns XML containing a signature element.
                string info = p.GetMergeInfo();
                Assert.Contains("<signature>", info);
                // mergePdf applies that info to the unsigned a.pdf and writes m.pdf, whose
                // signature must verify.
                Assert.Equal(0, p.mergePdf(F("a.pdf"), "", info, F("m.pdf")));
                Assert.Contains("<verify>1</verify>", p.GetAllSignature(F("m.pdf")));
                byte[] changed = File.ReadAllBytes(F("m.pdf"));
                changed[12] ^= 1;  // a byte of the original document, inside the range the merged signature covers
                File.WriteAllBytes(F("m2.pdf"), changed);
                // That single flipped bit makes the signature report verify 0.
                Assert.Contains("<verify>0</verify>", p.GetAllSignature(F("m2.pdf")));
            }
            finally
            {
                // Cleanup runs even when an assert fails: the certificate leaves the store, and
                // with PersistKeyInCsp off, Clear drops the key from its container.
                store.Remove(cert);
                key.PersistKeyInCsp = false;
                key.Clear();
            }
        }

        [Fact]
        public void AddTimestamp_FromALoopbackTsa()
        {
            var gen = GeneratorUtilities.GetKeyPairGenerator("RSA");
            // A 1024-bit RSA key for a TSA that exists only for this test.
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var keys = gen.GenerateKeyPair();
            // A self-signed TSA certificate, valid from a day before now to a day after, with a
            // critical time-stamping extended key usage, which the signer certificate of a
            // timestamp token needs.
            var cg = new X509V3CertificateGenerator();
            cg.SetSerialNumber(BigInteger.One);
            cg.SetIssuerDN(new X509Name("CN=Test TSA"));
            cg.SetSubjectDN(new X509Name("CN=Test TSA"));
            cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
            cg.SetPublicKey(keys.Public);
            cg.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.IdKPTimeStamping));
            // The token generator uses SHA-1 and policy "1.2.3"; the response generator accepts
            // every algorithm in TspAlgorithms.Allowed.
            var tsa = new TimeStampResponseGenerator(new TimeStampTokenGenerator(keys.Private,
                cg.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private)), TspAlgorithms.Sha1, "1.2.3"), TspAlgorithms.Allowed);
            // A loopback HTTP listener on port 18322 serves as the TSA.
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:18322/");
            http.Start();
            // The background task answers one request only. It reads the timestamp request body,
            // builds a response with serial 1 and the current time, writes it and closes.
            Task.Run(() =>
            {
                var c = http.GetContext();
                var req = new MemoryStream();
                c.Request.InputStream.CopyTo(req);
                byte[] r = tsa.Generate(new TimeStampRequest(req.ToArray()), BigInteger.One, DateTime.UtcNow).GetEncoded();
                c.Response.OutputStream.Write(r, 0, r.Length);
                c.Response.Close();
            });
            try
            {
                // Signs with the default SM2 key and asks this TSA for a timestamp, which Sign
                // checks is present in the signature.
                string signed = Sign(Pdf("a.pdf", "contract"), F("t.pdf"), tsa: "http://127.0.0.1:18322/");
                Assert.Contains("<verify>1</verify>", p.GetAllSignature(signed));
                // For this two-byte input, AddTimestamp returns an empty string.
                Assert.Equal("", p.AddTimestamp(Convert.ToBase64String(new byte[] { 0x30, 0 }), "http://127.0.0.1:18322/"));
            }
            finally { http.Close(); }
        }

        [Fact]
        public void Encryption_EncryptCheckDecrypt()
        {
            string pdf = Pdf("a.pdf", "secret");
            // PdfIsEncrypted gives 0 for a plain file, 3 for an encrypted file with a wrong
            // password, and 1 with the right password.
            Assert.Equal(0, p.PdfIsEncrypted(pdf, ""));
            Assert.Equal(0, p.PdfEncrypt(pdf, F("e.pdf"), "pw123"));
            Assert.Equal(3, p.PdfIsEncrypted(F("e.pdf"), "wrong"));
            Assert.Equal(1, p.PdfIsEncrypted(F("e.pdf"), "pw123"));
            // Decrypting with the password gives a plain file again.
            Assert.Equal(0, p.PdfDecrypt(F("e.pdf"), "pw123", F("d.pdf")));
            Assert.Equal(0, p.PdfIsEncrypted(F("d.pdf"), ""));
            // Without a password, GetPageNum reports 0 for the encrypted file; after
            // SetPdfPassword on this instance, it reads 1 page.
            Assert.Equal(0, p.GetPageNum(F("e.pdf")));
            Assert.Equal(0, p.SetPdfPassword("pw123"));
            Assert.Equal(1, p.GetPageNum(F("e.pdf")));
        }

        [Fact]
        public void SearchKeyword_FindsEachMatch()
        {
            string pdf = Pdf("a.pdf", "Party A: Zhang", "Party B: Li");
            // Hits are separated by '|', and the fields within each hit by ','.
            string[] hits = p.SearchKeyword(pdf, "Party").Split('|');
            Assert.Equal(2, hits.Length);
            // The first field of the first hit is "1".
            Assert.Equal("1", hits[0].Split(',')[0]);
            // No match gives an empty string rather than an error.
            Assert.Equal("", p.SearchKeyword(pdf, "absent"));
        }

        [Fact]
        public void SESealInfoAndSignAuth_RefusedOnTheSampleKeys()
        {
            // With the three copied keys, the reason mentions multiple keys.
            Assert.Contains("多个UKEY", (string)J(p.GetSESealInfo)["Reason"]);
            // Pointed at the single sm2user folder, the reason turns to the licence.
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", Path.Combine(dir, "sm2user"));
            Assert.Contains("许可证", (string)J(p.GetSESealInfo)["Reason"]);
            // Sign model 3 is refused with -2.
            Assert.Equal(-2, (int)J(() => p.CheckSignAuth("<params><sealSignModel>3</sealSignModel></params>"))["Code"]);
            // Server type 3 makes GetSESealInfo return -1. The finally block sets type 0 back even
            // if the assert fails.
            Assert.Equal(0, p.SetSystemConfig("<params><signServerType>3</signServerType></params>"));
            try { Assert.Equal(-1, (int)J(p.GetSESealInfo)["Code"]); }
            finally { p.SetSystemConfig("<params><signServerType>0</signServerType></params>"); }
        }

        [Fact]
        public void GenerateImageAndSignArea()
        {
            // The image is 120 pixels wide, as asked, even for a long text.
            using (var img = new Bitmap(new MemoryStream(Convert.FromBase64String(p.GenerateImage("Approved by the board of directors", 1, 12, "255,0,0", 120, 40)))))
                Assert.Equal(120, img.Width);
            // With width 5 for "AB", GenerateImage must still return within 10 seconds; Wait
            // returns false on timeout, which fails the test.
            Assert.True(Task.Run(() => p.GenerateImage("AB", 1, 12, "255,0,0", 5, 40)).Wait(10000));
            // CreateSignArea's return value is not checked; the resulting file is counted as
            // holding one signature.
            p.CreateSignArea(Pdf("a.pdf", "x"), F("area.pdf"), "Area1", 1);
            Assert.Equal(1, p.GetSignNum(F("area.pdf")));
        }
    }
}
