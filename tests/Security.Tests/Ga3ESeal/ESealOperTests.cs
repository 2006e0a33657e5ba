/*
 * Tests ESealOper's card jobs: listing the key and seal, digesting, signing and verifying, a wrong
 * PIN and a missing card. xunit builds a new instance per test. So the constructor copies the
 * sample card into a fresh temporary folder, points ELECTRONICSEAL_CARD at it, and resets
 * ESealOper's static addresses and PIN cache. Dispose clears that shared static state and deletes
 * the copy, so no test sees another test's changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using Zalriza.Ga3ESeal;
using Security.Tests.License;

namespace Security.Tests.Ga3ESeal
{
    /// <summary>Zalriza.Ga3ESeal's GA e-seal card jobs through ESealOper, on a copy of the sample card (bin/keys/gacard) in the
    /// card stand-in libElectronicSeal.so; the verification and time-stamp addresses point at this machine.</summary>
    public class ESealOperTests : IDisposable
    {
        readonly string card = Path.Combine(Path.GetTempPath(), "gacard-" + Guid.NewGuid().ToString("N"));
        readonly byte[] doc = Encoding.UTF8.GetBytes("%PDF-1.4 a document to seal");

        public ESealOperTests()
        {
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "keys", "gacard");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                // Substring drops the sample folder and its separator, so gacard/sub/x in the
                // sample lands at sub/x in the copy.
                string to = Path.Combine(card, file.Substring(sample.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            Environment.SetEnvironmentVariable("ELECTRONICSEAL_CARD", card);
            ESealOper.VERIFY_URL = "127.0.0.1:8092";
            ESealOper.TIMESTAMP_URL = "127.0.0.1:8094";
            // Caches the sample card's PIN. The verified flag starts false, so a test can see when
            // verification happens.
            ESealOper.lastUserPinCode = "12345678";
            ESealOper.hasVerifyPinCode = false;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ELECTRONICSEAL_CARD", null);
            ESealOper.lastUserPinCode = null;
            ESealOper.hasVerifyPinCode = false;
            Directory.Delete(card, true);
        }

        [Fact]
        public void ReadSealAndCertificate()
        {
            string cert = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(card, "sign.cer")));
            var keys = JObject.Parse(ESealOper.UsbKeyIsEnable());
            // Listing the key reports success as Code 1, while the seal and signing jobs below use
            // Code 0.
            Assert.Equal(1, (int)keys["Code"]);
            Assert.Equal(cert, (string)keys["Data"][0]["ContainerInfos"][0]["CertDataBase64"]);
            Assert.Equal(new DateTime(2026, 1, 1), (DateTime)keys["Data"][0]["sealInfo"]["property"]["CreateDate"]);
            Assert.Equal(cert, (string)JObject.Parse(ESealOper.GetUsbKeySignCert())["CertB64"]);

            var seal = JObject.Parse(ESealOper.GetUkeyESeal());
            Assert.Equal(0, (int)seal["Code"]);
            Assert.Equal("110100000001", (string)seal["SealId"]);
            Assert.Equal(cert, (string)seal["CertB64"]);
            Assert.Contains("示例公司合同专用章", (string)seal["xmlSESeal"]);
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(card, "seal.png"))), (string)seal["xmlSESeal"]);
            // Reading the seal verified the cached PIN and set the static flag.
            Assert.True(ESealOper.hasVerifyPinCode);
        }

        [Fact]
        public void SignAndVerify_ChangedDocumentOrSignatureFails()
        {
            string hash = (string)JObject.Parse(ESealOper.ESealDigest(doc, "attr"))["HashB64"];
            var signed = JObject.Parse(ESealOper.ESealUkeySign(doc, "attr"));
            Assert.Equal(0, (int)signed["Code"]);
            byte[] record = Convert.FromBase64String((string)signed["SignatureInfoB64"]);
            // The signature record holds the same 32-byte hash that ESealDigest returned, at byte
            // offset 204.
            Assert.Equal(hash, Convert.ToBase64String(record, 204, 32));
            Assert.Equal(0, (int)JObject.Parse(ESealOper.ESealVerify(doc, "attr", record))["Code"]);

            byte[] changed = (byte[])doc.Clone();
            changed[0] ^= 1;
            // A changed document fails with Code -1 while the record is still intact; the record
            // is altered only afterwards.
            Assert.Equal(-1, (int)JObject.Parse(ESealOper.ESealVerify(changed, "attr", record))["Code"]);
            record[2004] ^= 1;  // the SM2 signature value
            // A damaged signature with the original document gives Code 1, so the two failures can
            // be told apart.
            Assert.Equal(1, (int)JObject.Parse(ESealOper.ESealVerify(doc, "attr", record))["Code"]);
        }

        [Fact]
        public void WrongPin_RefusedWithTriesLeft()
        {
            ESealOper.lastUserPinCode = "87654321";
            var texts = new List<string>();
            // Signing shows one message box, which MessageBoxes closes and records.
            var signed = JObject.Parse(UkeyTests.MessageBoxes(texts, () => ESealOper.ESealUkeySign(doc, "")));
            Assert.Equal(-1, (int)signed["Code"]);
            Assert.Contains("重试次数为:5", (string)signed["Reason"]);
            Assert.Contains("PIN码输入错误，剩余次数：5", Assert.Single(texts));
            // The failed verification clears the cached PIN, so the wrong one is not tried again.
            Assert.Null(ESealOper.lastUserPinCode);
        }

        [Fact]
        public void NoCard_Refused()
        {
            // With no card folder named, every job refuses; Dispose still deletes the copy.
            Environment.SetEnvironmentVariable("ELECTRONICSEAL_CARD", null);
            Assert.Contains("没有UKey插入", ESealOper.UsbKeyIsEnable());
            Assert.Equal(-1, (int)JObject.Parse(ESealOper.GetUsbKeySignCert())["Code"]);
            Assert.Equal(-1, (int)JObject.Parse(ESealOper.GetUkeyESeal())["Code"]);
        }
    }
}
