/*
 * Tests the helper class's hashing and DN parsing, then its PFX and CER handling and its RSA
 * signing and verifying from files. The second test writes the PFX to a fresh temp folder and
 * loads it with the right password and with a wrong one. It then adds the certificate to the
 * current user's My store, so that lookups by subject name can find it, and exports PFX and CER
 * copies from there. The finally block takes the certificate back out of the store. The exported
 * CER must then verify a signature made with the original PFX.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Xunit;
using Zalriza.Common;

namespace Security.Tests.Common
{
    public class CertOperTests
    {
        // RSA-1024 self-signed "CN=Security RSA Test" with its key, password "test".
        const string Pfx = "MIIGEQIBAzCCBdcGCSqGSIb3DQEHAaCCBcgEggXEMIIFwDCCAr8GCSqGSIb3DQEHBqCCArAwggKsAgEAMIICpQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMwDgQI7ZnxO1K4JWMCAggAgIICeIDl/nhznMmkVJ63pe38AGt1AoKaKbX2RqJr30LR525l8tj/cGH3FAFXGWpmNUrzaNWa3n/LXvEMNy/g/9MOkBewV7nA/yPCL+o9zzbD/CCHL3lICNMxE7p6JQ1ID9u86hM8qb3aI60PglJFtFs957gb36JYDa8IYkoGTKf4lEQ9ia8iNqM0Ynno3aMuOrVWDBTC4Z9WBpzo9H38rR/5ntq4i2FbwXcdxYckl4isL0EBtPOhyxS6mnXs8l4Qk199pc/LYA92335f96fK7/mfTsKWVKUP/URi82AC6qz8anNTez954T637393jNRcdbD5rNRLmRTpSX3byAiuC8NIj847j4ZElvL1O29/NdKe7n8a7Y9lU2gaQUphJJtFTEAhM1Xzd77d3m7e4gVyHGVeX0cWc+5nEUjUmmI2k07/3oZMD9clJp0HXjVWEVFH/m9HzAEM3RqLumgQ1uWa/9XGQPPVhqQ1YDMGGBkENi5kh50svgB4PCSIWHeVfDM7olmgHINTEr49cnhHAhlz4vmenmNE/rVUW1Iib7dU+f54nNQwSnC8F7ioVroTKFmwfvpR9vJWeOV/cS2kDCzb8WSdKaRu5pUT1L3RwMKuLr97dX5kU+g2MsbL3vEDjW8XF2ydOUos+K1EOeC1GLl5z70HdyefPmWmzOFhBDHyIB2iuv62H80rwmPF/Me/BKL0Vc06nIkbOVOqyc0DQ87is/UrI/LFG7BWpjoM4pP8X7cgjOfYOsmBA1pRAnPl75UDGi4V6lTEbAma3imjBa+7sD4HkHa2ZR+Lw8FbY7d5poEJd1Oneh1krhB/BGm7dxFL2XoexriI2hW3jAptMIIC+QYJKoZIhvcNAQcBoIIC6gSCAuYwggLiMIIC3gYLKoZIhvcNAQwKAQKgggKmMIICojAcBgoqhkiG9w0BDAEDMA4ECAnpcZpyEyTvAgIIAASCAoBhMr92rwYqpB+IElB2R/ZwjIbm/3yniAUDAIZqNUgkwe1OGXZOEqc3JiEPjaTEg78x1B0jcRiV9+P4oBuIbp1LYuEUrN8XihrMT9+ZNi9DGEXkrmpr/ju9RxU2zqCOGDSjSoM9ipm7SgU9gGU0FO5SLBeknRCYY6fjcZqG/qgSd7H6+Q1pHkfp7vMaskAKvONqSGVDb+dobtsoUBQqVhplvgXn+kybHHBYxbttD46eCRCEPzC6FMpuEjYw5z9qNdlbPHkXJFJu7jxXOkQAnjdfvzsdxDFryeBT90taZSmf+QiZfxKT8uwxssovAGaXWJ/dreJg4HgyiLMGJNKNcvHIkY4NrCQoGaCvUWX1zoVCbMRvp0GmuXQRJkvi/dH5Zsc+BCQE1xuLajwk8IyfDhY8vJdcW8Cw/g6Pa6b7z+moZISIgKilM2bxw4sM1klLGqk2ib7zwQBYUCVlZTEllqE+xXW1XCxrB6hkheKPeb2IVmSNkS2Fa7x9LWydLkW/tvjeuhPQY+k1092W9E9CGK7gc9spgni4y9tLnWq5u/e3P8+A4ngviaNDtP/95f3RgRsY+0ioPnKIA+ZetkamsdsQ6MIQoz0mjo+A+O5PDaEDPInen8Sad6RZ7XKz9ox45WB6fgG+tMXhNyjq/VII0WS22qvLAqvlFEG9P1EuwODCcf4FSzM5s3pEVP/s0mtFP4s1ATuQIGtA5waKZxNQiBFfUdMuyO8kf0kPUdvR9Ea/wWHfw8Vq3ETHgmF0tRpxL+oWrVOudHi8q/ctwaYM6ujLG41X3TXGJj8p8+C5uaJ2AJEtDdTSGTWzRXdy1KyXvWdZUeNPhWJ89Wt92DBxZU5SMSUwIwYJKoZIhvcNAQkVMRYEFOP7bUwmUyI07ALJ/UkcBQw9iCfSMDEwITAJBgUrDgMCGgUABBRno0uDN6ISPG+EG/JJS2sr88TG3AQI0jxwJNr/LkcCAggA";

        /// <summary>
        /// Lowercase two-digit hex, so digests compare as strings with the usual test-vector
        /// spelling; {0xA9, 0x99} gives "a999".
        /// </summary>
        static string Hex(byte[] b) => string.Concat(b.Select(x => x.ToString("x2")));

        [Fact]
        public void HashHelpers_Sha1HmacSha1AndDnField()
        {
            // Standard SHA-1 and HMAC-SHA1 vectors, which pin the algorithm and the byte encoding
            // of the string key and message.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Hex(CertOper.ComputeHash(Encoding.ASCII.GetBytes("abc"))));
            Assert.Equal("de7c9b85b8b78aa6bc8a7a36f70a90701c9db4d9", Hex(CertOper.HMACSHA1_ComputeHash("key", "The quick brown fox jumps over the lazy dog")));
            Assert.Equal("Sample", CertOper.ReadDN("CN=User, O=Sample, C=CN", "O="));
            // A DN without the requested field gives an empty string, not null; the call above
            // shows that only the value after "O=" is returned, without the following ", C=CN".
            Assert.Equal("", CertOper.ReadDN("CN=User", "O="));
        }

        [Fact]
        public void PfxAndCer_ImportExportFromStoreAndRsaSignVerify()
        {
            // A unique folder per run, so repeated or parallel runs never share the pfx, cer or
            // sig files.
            string dir = Path.Combine(Path.GetTempPath(), "certoper-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string pfxIn = Path.Combine(dir, "in.pfx"), pfxOut = Path.Combine(dir, "out.pfx"), cer = Path.Combine(dir, "out.cer"), sig = Path.Combine(dir, "data.sig");
            File.WriteAllBytes(pfxIn, Convert.FromBase64String(Pfx));
            X509Certificate2 cert = CertOper.GetCertificateFromPfxFile(pfxIn, "test");
            Assert.True(cert.HasPrivateKey);
            // A wrong password is expected to come back as null rather than as an exception.
            Assert.Null(CertOper.GetCertificateFromPfxFile(pfxIn, "wrong"));

            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // GetCertificateFromStore and both exports find the certificate by name only through
            // this store entry, so they must run before the finally removes it.
            store.Add(cert);
            try
            {
                Assert.Equal(cert.Thumbprint, CertOper.GetCertificateFromStore("Security RSA Test").Thumbprint);
                Assert.True(CertOper.ExportToPfxFile("Security RSA Test", pfxOut, "pw2", false));
                Assert.True(CertOper.ExportToCerFile("Security RSA Test", cer));
            }
            finally
            {
                store.Remove(cert);
                store.Close();
            }

            // Mono's store keeps no private key for an imported PFX, so the exported PFX holds the certificate only.
            Assert.Equal(cert.Thumbprint, CertOper.GetCertificateFromPfxFile(pfxOut, "pw2").Thumbprint);
            byte[] data = Encoding.UTF8.GetBytes("签章数据");
            // A wrong password must give false rather than throw; the next call then writes the
            // signature file that the verifications read.
            Assert.False(CertOper.Sign_byPfx(data, sig, pfxIn, "wrong"));
            Assert.True(CertOper.Sign_byPfx(data, sig, pfxIn, "test"));
            // The signature came from the PFX but is checked against the exported CER, so this
            // proves that the export kept the same public key.
            Assert.True(CertOper.Verify_byCert(data, sig, cer));
            Assert.True(CertOper.VerifyRSASign(File.ReadAllBytes(cer), data, File.ReadAllBytes(sig)));
            // Altered data with the same signature must fail, so the check really depends on the
            // content and not just on the certificate.
            Assert.False(CertOper.VerifyRSASign(File.ReadAllBytes(cer), Encoding.UTF8.GetBytes("changed"), File.ReadAllBytes(sig)));
            Directory.Delete(dir, true);
        }
    }
}
