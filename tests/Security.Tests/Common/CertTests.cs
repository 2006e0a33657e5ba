/*
 * Tests the SM2 certificate checks against the project's sample CA: validity windows, trust by the
 * CA root, and fetching the CA's CRL over HTTP. The certificates are fixed DER constants plus the
 * built-in test certificate. The CRL test starts a loopback HttpListener whose background task
 * answers exactly one request. Only while that listener runs can the download return the expected
 * CRL bytes. The listener is closed in a finally block before the last call, which expects the
 * download to fail.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xunit;
using Zalriza.Common;

namespace Security.Tests.Common
{
    public class CertTests
    {
        // Issued by the project's sample CA (Resource.BJCA_SM2_ROOT): expired in 2021; revoked (serial 1002) on its CRL.
        const string Expired = "MIICFDCCAbqgAwIBAgICEAEwCgYIKoEcz1UBg3UwTTEkMCIGA1UEAwwbU2VjdXJpdHkgU2FtcGxlIEJKQ0EgU00yIENBMRgwFgYDVQQKDA9TZWN1cml0eSBTYW1wbGUxCzAJBgNVBAYTAkNOMB4XDTIwMDEwMTAwMDAwMFoXDTIxMDEwMTAwMDAwMFowQjEZMBcGA1UEAwwQU00yIEV4cGlyZWQgVXNlcjEYMBYGA1UECgwPU2VjdXJpdHkgU2FtcGxlMQswCQYDVQQGEwJDTjBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABHFYZctm4/SJUoWBNRS3QDur2ophT8A8yJ+CXDk8av3Hs+l9q9/QC4H7W8b9TjumeAAa0WL2cbwG+GaocElQddCjgZQwgZEwCQYDVR0TBAIwADAOBgNVHQ8BAf8EBAMCBPAwHQYDVR0OBBYEFPlzFG51ySi+7SLjaP+WqU15ZcM0MB8GA1UdIwQYMBaAFKWLhcvQ7TgzVO/QLcrUyTkkK7B7MDQGA1UdHwQtMCswKaAnoCWGI2h0dHA6Ly8xMjcuMC4wLjE6MTgwODAvYmpjYV9zbTIuY3JsMAoGCCqBHM9VAYN1A0gAMEUCIQDePmJ9EdFJG3NOoH1vsQlQ7Skmlf0xxQWbnKiQDJAaJgIgYr30Dl0wWrxpeVpCGtiaYKaesWksg9bkkh0pFarJwZw=";
        const string Revoked = "MIICFDCCAbqgAwIBAgICEAIwCgYIKoEcz1UBg3UwTTEkMCIGA1UEAwwbU2VjdXJpdHkgU2FtcGxlIEJKQ0EgU00yIENBMRgwFgYDVQQKDA9TZWN1cml0eSBTYW1wbGUxCzAJBgNVBAYTAkNOMB4XDTI2MTIxODEwNDYzNVoXDTQ2MTIxMzEwNDYzNVowQjEZMBcGA1UEAwwQU00yIFJldm9rZWQgVXNlcjEYMBYGA1UECgwPU2VjdXJpdHkgU2FtcGxlMQswCQYDVQQGEwJDTjBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABMthlsBzdSjFvYgQnUErIKGBxRWSOwxvVkVbuNc9t0lt75Yjfcemvmw9K0PfA623A9asoqXmsIMSmQimLymMmrujgZQwgZEwCQYDVR0TBAIwADAOBgNVHQ8BAf8EBAMCBPAwHQYDVR0OBBYEFBhXxGcV0v/qKDQmNXtgLB2a1J7wMB8GA1UdIwQYMBaAFKWLhcvQ7TgzVO/QLcrUyTkkK7B7MDQGA1UdHwQtMCswKaAnoCWGI2h0dHA6Ly8xMjcuMC4wLjE6MTgwODAvYmpjYV9zbTIuY3JsMAoGCCqBHM9VAYN1A0gAMEUCIQDpEPAX+2oOpM2Pv/VB8LwP0N/dnT7TSWonO14Nm7kuVAIgV6vXpCB3SczNfGSXUG2OTROF6Tq6x3WrQ0HGVPpgNO4=";
        const string Crl = "MIIBDDCBsgIBATAKBggqgRzPVQGDdTBNMSQwIgYDVQQDDBtTZWN1cml0eSBTYW1wbGUgQkpDQSBTTTIgQ0ExGDAWBgNVBAoMD1NlY3VyaXR5IFNhbXBsZTELMAkGA1UEBhMCQ04XDTI2MTIxODEwNDYzNVoXDTQ2MTIxMzEwNDYzNVowIzAhAgIQAhcNMjYxMjE4MTA0NjM1WjAMMAoGA1UdFQQDCgEBoA8wDTALBgNVHRQEBAICEAAwCgYIKoEcz1UBg3UDSQAwRgIhAI0pRMIxIyZ16uiQ9Wx9R1SZRv3dM7G4CELSaOtqwADWAiEAmLR1oBxpP3XyAVA/yhAqlGsWxb6xZbI+rQ/mN7HpHb8=";
        // Names the sample CA as issuer but is signed by another key.
        const string Forged = "MIIBijCCATACFAbWenqy1zlrDJNeS/95I3l6HFlpMAoGCCqBHM9VAYN1ME0xJDAiBgNVBAMMG1NlY3VyaXR5IFNhbXBsZSBCSkNBIFNNMiBDQTEYMBYGA1UECgwPU2VjdXJpdHkgU2FtcGxlMQswCQYDVQQGEwJDTjAeFw0yNjEyMTgxMDUwMzBaFw00NjEyMTMxMDUwMzBaMEIxGTAXBgNVBAMMEFNNMiBSZXZva2VkIFVzZXIxGDAWBgNVBAoMD1NlY3VyaXR5IFNhbXBsZTELMAkGA1UEBhMCQ04wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATLYZbAc3Uoxb2IEJ1BKyChgcUVkjsMb1ZFW7jXPbdJbe+WI33Hpr5sPStD3wOttwPWrKKl5rCDEpkIpi8pjJq7MAoGCCqBHM9VAYN1A0gAMEUCIQD+Ev1PEafSoXdshrStn2oVLJu7bTrin25gy0zwrqfIhgIgHBeg4rcMOtTvX7YLWqocg6qpZGjwbiazZd9fXA7zrr4=";

        static X509Certificate2 Cert(string b64) => new X509Certificate2(Convert.FromBase64String(b64));
        /// <summary>
        /// The project's built-in SM2 test certificate, used as the case that passes every check.
        /// </summary>
        static readonly X509Certificate2 Good = new X509Certificate2(SM2CertOper.GetSM2TestPublickey());

        [Fact]
        public void CertValidity_GoodAndExpiredCertificates()
        {
            Assert.True(SM2CertOper.VerifyCertValid(Good, DateTime.Now));
            Assert.False(SM2CertOper.VerifyCertValid(Cert(Expired), DateTime.Now));
            // With the time given, only the validity window counts: the same expired certificate
            // passes at 2020-06-01, which lies inside its window.
            Assert.True(SM2CertOper.VerifyCertValid(Cert(Expired), new DateTime(2020, 6, 1)));
            // A window from 2030-01-01 to 2031-01-01 is expected to be invalid at the current
            // time.
            Assert.False(SM2CertOper.VerifyDatetimeValid(new DateTime(2030, 1, 1), new DateTime(2031, 1, 1), DateTime.Now));
        }

        [Fact]
        public void CertRoot_SampleCATrustsItsOwnCertificatesOnly()
        {
            // VerifyCertRoot writes its failure text into info through ref; the same variable is
            // reused, and each Contains checks the text after the call just before it.
            string info = "";
            Assert.True(SM2CertOper.VerifyCertRoot(Good, ref info));
            Assert.False(SM2CertOper.VerifyCertRoot(Cert(Expired), ref info));
            // The expired certificate fails at the certificate check ("certificate check failed")
            // before any root check takes place.
            Assert.Contains("证书检查失败", info);
            Assert.False(SM2CertOper.VerifyCertRoot(Cert(Forged), ref info));
            // The forged certificate fails at the signature check against the root ("root
            // certificate verification failed"), even though it names the sample CA as its issuer.
            Assert.Contains("根证书验证失败", info);
            Assert.Contains("BEGIN CERTIFICATE", SM2CertOper.GetCertRoot(Good.IssuerName.Name));
            // An issuer with no known root gives an empty string, not null.
            Assert.Equal("", SM2CertOper.GetCertRoot("CN=Other CA"));
        }

        [Fact]
        public void CrlDownload_RevokedCertificatesCaCrlFromLoopbackServer()
        {
            string file = Path.Combine(Path.GetTempPath(), "sample_sm2.crl");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18080/");
            listener.Start();
            // Answers one request only: the CRL body with 200 for /bjca_sm2.crl, any other path an
            // empty 404.
            Task.Run(() =>
            {
                var ctx = listener.GetContext();
                byte[] body = ctx.Request.Url.AbsolutePath == "/bjca_sm2.crl" ? Convert.FromBase64String(Crl) : new byte[0];
                ctx.Response.StatusCode = body.Length > 0 ? 200 : 404;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            try
            {
                // For the sample CA's issuer name, the download must request /bjca_sm2.crl from
                // this listener, because the file has to equal the served CRL exactly.
                Assert.True(SM2CertOper.DownloadCACrlFile(Cert(Revoked).IssuerName.Name, file));
                Assert.Equal(Convert.FromBase64String(Crl), File.ReadAllBytes(file));
                // An unknown issuer is expected to fail.
                Assert.False(SM2CertOper.DownloadCACrlFile("CN=Other CA", file));
            }
            finally
            {
                listener.Close();
            }
            // The listener is closed by now, so no CRL can come from it, and false is expected for
            // the test certificate's issuer.
            Assert.False(SM2CertOper.DownloadCACrlFile(Good.IssuerName.Name, file));
            File.Delete(file);
        }
    }
}
