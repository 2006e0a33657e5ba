/*
 * Signs generated PDFs with the sample key through JhPdfSignImpl and checks the results through
 * SignatureInfo and the PDF's field names. It covers single-file signing for each sign type,
 * signing a whole folder, and two-phase signing where the test computes the signature value
 * itself. Parameters come from Env.Param and are then edited by string replacement, so each
 * replaced marker must match Env.Param's output exactly.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using TeldeZo;
using Xunit;

namespace Security.Tests.TeldeZo
{
    public class UsbKeySignTests
    {
        /// <summary>
        /// Runs before each test, giving it a fresh key copy.
        /// </summary>
        public UsbKeySignTests() { Env.Init(); }

        /// <summary>
        /// Each case pairs a signType with a page count; types 2 and 3 get three pages. Env.Param
        /// sets posPage to 1 only for type 1.
        /// </summary>
        [Theory]
        [InlineData(1, 1)]
        [InlineData(2, 3)]
        [InlineData(3, 3)]
        [InlineData(4, 1)]
        public void UsbKeySign_SignTypes_SignFileWithKeySeal(int signType, int pages)
        {
            string file = Env.Pdf(Env.Dir(), pages);
            JhPdfSignImpl impl = new JhPdfSignImpl();
            JObject ret = JObject.Parse(impl.UsbKeySign(Env.Param(file, signType)));
            Assert.Equal(0, (int)ret["Code"]);
            string info = impl.SignatureInfo(file);
            Assert.Contains("<verify>1</verify>", info);
            // Every signature in the file must verify, not just one.
            Assert.DoesNotContain("<verify>0</verify>", info);
            // The sign ID returned in Data must appear in the file's signature list.
            Assert.Contains("<signId>" + ret["Data"] + "</signId>", info);
            string names = string.Join(",", new iTextSharp.text.pdf.PdfReader(file).AcroFields.Fields.Keys);
            // Types 2 and 3 have their own field names; types 1 and 4 both produce Signature1_SM2.
            Assert.Contains(signType == 2 ? "Signature1_SM2_DY_3" : signType == 3 ? "Signature1_QF_3" : "Signature1_SM2", names);
        }

        [Fact]
        public void UsbKeySignMutilFiles_SignsEveryPdfOfFolder()
        {
            string src = Env.Dir(), dst = Path.Combine(Env.Dir(), "out");
            Env.Pdf(src, 1, "a.pdf");
            Env.Pdf(src, 2, "b.pdf");
            JhPdfSignImpl impl = new JhPdfSignImpl();
            // file is empty, so Env.Param writes an empty fileName element, and that element is
            // replaced by the folder-mode elements.
            string param = Env.Param("", 1).Replace("<fileName></fileName>", "<iMutilFile>1</iMutilFile><sourceFilePath>" + src + "</sourceFilePath><destFilePath>" + dst + "</destFilePath>");
            JObject ret = JObject.Parse(impl.UsbKeySignMutilFiles(param));
            Assert.Equal(0, (int)ret["Code"]);
            // Data holds three comma-separated entries for the one-page and two-page files
            // together.
            Assert.Equal(3, ret["Data"].ToString().Split(',').Length);
            Assert.Contains("<verify>1</verify>", impl.SignatureInfo(Path.Combine(dst, "a.pdf")));
            Assert.Contains("<verify>1</verify>", impl.SignatureInfo(Path.Combine(dst, "b.pdf")));

            // keyword signing searches each file of the folder
            dst = Path.Combine(Env.Dir(), "out");
            param = Env.Param("", 4).Replace("<fileName></fileName>", "<iMutilFile>1</iMutilFile><sourceFilePath>" + src + "</sourceFilePath><destFilePath>" + dst + "</destFilePath>");
            Assert.Equal(0, (int)JObject.Parse(impl.UsbKeySignMutilFiles(param))["Code"]);
            Assert.Contains("<verify>1</verify>", impl.SignatureInfo(Path.Combine(dst, "b.pdf")));
        }

        [Fact]
        public void TwoPhase_BeginSignEndSign_WithSignatureMadeOutside()
        {
            string dir = Env.Dir(), file = Env.Pdf(dir);
            string certB64, sealXml;
            DateTime signDate = DateTime.Now;
            using (Zalriza.License.Ukey ukey = new Zalriza.License.Ukey(true))
            {
                certB64 = ukey.ReadCertificateBase64();
                sealXml = ukey.ReadSESealInfo();
            }
            // The same signDate must go into the signed attributes later. The certificate and seal
            // are passed in as data, with the seal XML base64-encoded.
            string param = Env.Param(file, 1, "<sId>" + Guid.NewGuid() + "</sId><signDate>" + signDate.ToString("yyyy-MM-dd HH:mm:ss") + "</signDate>")
                .Replace("</cert>", "<certB64>" + certB64 + "</certB64></cert><seal><sealData>" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sealXml)) + "</sealData></seal>");
            JhPdfSignImpl impl = new JhPdfSignImpl();
            Assert.Equal(0, (int)JObject.Parse(impl.GetFileContentB64(param))["Code"]);
            // EndSign before any BeginSign must fail with code 4001.
            Assert.Contains("4001", impl.EndSign("", "", null));

            Assert.Equal(0, (int)JObject.Parse(impl.BeginSign(param))["Code"]);
            // The SM3 hash covers the bytes that BeginSign prepared, as returned by
            // GetFileContentByte.
            byte[] hash = iTextSharp.text.pdf.security.DigestAlgorithms.Digest("SM3", impl.GetFileContentByte());
            // The signed attributes carry that hash, and the signer signs these attribute bytes
            // with the key file, outside the service.
            byte[] attrs = impl.GetSignAttrDer(Convert.FromBase64String(certB64), hash, signDate);
            var signer = SignerUtilities.GetSigner("SM3withSM2");
            using (var reader = File.OpenText(Path.Combine(Env.Bin, "keys", "sm2user", "containers", "user-sm2", "sign.key")))
                signer.Init(true, (Org.BouncyCastle.Crypto.AsymmetricKeyParameter)new PemReader(reader).ReadObject());
            signer.BlockUpdate(attrs, 0, attrs.Length);
            // EndSign takes the hash and the raw signature in base64. The signed PDF comes back as
            // FileContentB64 and is written over the input before it is verified.
            JObject ret = JObject.Parse(impl.EndSign(Convert.ToBase64String(hash), Convert.ToBase64String(signer.GenerateSignature()), null));
            Assert.Equal(0, (int)ret["Code"]);
            File.WriteAllBytes(file, Convert.FromBase64String(ret["FileContentB64"].ToString()));
            Assert.Contains("<verify>1</verify>", impl.SignatureInfo(file));
        }
    }
}
