using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.X509;

namespace Security.Tests.SESeal
{
    /// <summary>The sample CA's CRL, served on loopback where Resource.BJCA_SM2_CRL points; SM2CertOper.DownloadCACrlFile
    /// writes it to C:\tmp\bjca_sm2.crl, which Mono (MONO_IOMAP) puts in C:/tmp/ under the current folder.</summary>
    sealed class CrlServer : IDisposable
    {
        static readonly string SampleCa = Path.Combine(Path.GetDirectoryName(typeof(CrlServer).Assembly.Location), "..", "stubs", "native", "sample-ca");
        public static readonly X509Certificate Ca = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(Path.Combine(SampleCa, "ca.pem")));

        readonly HttpListener http = new HttpListener();

        /// <summary>The CRL served, at first one revoking nothing.</summary>
        public byte[] Served = Crl(null);

        public CrlServer()
        {
            Directory.CreateDirectory("C:/tmp");
            http.Prefixes.Add("http://127.0.0.1:18080/");
            http.Start();
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = http.GetContext();
                        byte[] crl = Served;
                        ctx.Response.OutputStream.Write(crl, 0, crl.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            });
        }

        public void Dispose() => http.Close();

        /// <summary>Signs as the sample CA (SM3 with SM2).</summary>
        public static Asn1SignatureFactory CaSigner()
        {
            using (var pem = File.OpenText(Path.Combine(SampleCa, "ca.key")))
                return new Asn1SignatureFactory("1.2.156.10197.1.501", (AsymmetricKeyParameter)new PemReader(pem).ReadObject());
        }

        /// <summary>A CRL of the sample CA revoking the given serial (none when null).</summary>
        public static byte[] Crl(BigInteger revoked)
        {
            var gen = new X509V2CrlGenerator();
            gen.SetIssuerDN(Ca.SubjectDN);
            gen.SetThisUpdate(DateTime.UtcNow.AddDays(-1));
            gen.SetNextUpdate(DateTime.UtcNow.AddDays(30));
            if (revoked != null) gen.AddCrlEntry(revoked, DateTime.UtcNow.AddDays(-1), 0);
            return gen.Generate(CaSigner()).GetEncoded();
        }
    }
}
