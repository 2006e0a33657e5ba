// Stand-in for iTextSharp 5 (namespace iTextSharp.text.pdf.security, with the SM2/SM3 support of the
// modified build the project was written for), written from the project's callers. The PKCS#7 / CMS
// signed data is built and checked with Portable.BouncyCastle: RSA with SHA-1 (or another SHA), and SM2 with
// SM3 (SM2 signer with the default user id "1234567812345678").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using AttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;
using Time = Org.BouncyCastle.Asn1.Cms.Time;
using ContentInfo = Org.BouncyCastle.Asn1.Cms.ContentInfo;
using SignedData = Org.BouncyCastle.Asn1.Cms.SignedData;

namespace iTextSharp.text.pdf.security
{
    public enum CryptoStandard
    {
        CMS = 0,
        CADES = 1
    }

    public interface ICrlClient
    {
        ICollection<byte[]> GetEncoded(X509Certificate checkCert, string url);
    }

    public interface ITSAClient
    {
        byte[] GetTimeStampToken(byte[] imprint);
    }

    public static class DigestAlgorithms
    {
        private static readonly Dictionary<string, string> Oids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "SHA1", "1.3.14.3.2.26" }, { "SHA-1", "1.3.14.3.2.26" },
            { "SHA256", "2.16.840.1.101.3.4.2.1" }, { "SHA-256", "2.16.840.1.101.3.4.2.1" },
            { "SM3", "1.2.156.10197.1.401" },
        };

        internal static string GetOid(string name)
            => Oids.TryGetValue(name, out var oid) ? oid : DigestUtilities.GetObjectIdentifier(name)?.Id
               ?? throw new ArgumentException("Unknown hash algorithm " + name);

        public static byte[] Digest(string algo, byte[] b) => DigestUtilities.CalculateDigest(GetOid(algo), b);

        public static byte[] Digest(Stream data, string hashAlgorithm)
        {
            IDigest d = DigestUtilities.GetDigest(GetOid(hashAlgorithm));
            var buf = new byte[8192];
            int n;
            while ((n = data.Read(buf, 0, buf.Length)) > 0)
                d.BlockUpdate(buf, 0, n);
            return DigestUtilities.DoFinal(d);
        }
    }

    public static class CertificateVerification
    {
        /// <summary>Null when the certificate is valid at the date and on no CRL; else why not.</summary>
        public static string VerifyCertificate(X509Certificate cert, ICollection<X509Crl> crls, DateTime calendar)
        {
            if (crls != null)
                foreach (var crl in crls)
                    if (crl.IsRevoked(cert))
                        return "Certificate revoked";
            try
            {
                cert.CheckValidity(calendar);
            }
            catch (Exception)
            {
                return calendar > cert.NotAfter ? "Certificate expired" : "Certificate not yet valid";
            }
            return null;
        }
    }

    /// <summary>Asks a time-stamp server (RFC 3161, over HTTP) for a token on a SHA-256 imprint.</summary>
    public class TSAClientBouncyCastle : ITSAClient
    {
        private readonly string url;

        public TSAClientBouncyCastle(string url) { this.url = url; }

        public virtual byte[] GetTimeStampToken(byte[] imprint)
        {
            var gen = new TimeStampRequestGenerator();
            gen.SetCertReq(true);
            var request = gen.Generate(TspAlgorithms.Sha256, imprint, Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.Now.Ticks));
            byte[] body = request.GetEncoded();
            var http = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            http.Method = "POST";
            http.ContentType = "application/timestamp-query";
            http.ContentLength = body.Length;
            using (var s = http.GetRequestStream())
                s.Write(body, 0, body.Length);
            using (var resp = http.GetResponse())
            using (var s = resp.GetResponseStream())
            {
                var ms = new MemoryStream();
                s.CopyTo(ms);
                var response = new TimeStampResponse(ms.ToArray());
                response.Validate(request);
                if (response.TimeStampToken == null)
                    throw new IOException("The time-stamp server refused: " + response.GetStatusString());
                return response.TimeStampToken.GetEncoded();
            }
        }
    }

    /// <summary>
    /// A PKCS#7 signature of a PDF: built from a signature value made outside (or with the private key), or
    /// read from a signed PDF and checked against the document's byte ranges.
    /// </summary>
    public class PdfPKCS7
    {
        private const string RsaOid = "1.2.840.113549.1.1.1";
        private const string Sm2Oid = "1.2.156.10197.1.301.1";
        private const string Sm2WithSm3Oid = "1.2.156.10197.1.501";

        private readonly ICipherParameters privKey;
        private readonly List<X509Certificate> certs = new List<X509Certificate>();
        private readonly string digestOid;
        private byte[] externalDigest;
        private string encryptionAlgorithm;

        // Read from a signature
        private string encryptionOid;
        private byte[] signedAttributes, signatureValue, messageDigest, signedContent, rangeData;
        private bool? verified;

        public PdfPKCS7(ICipherParameters privKey, ICollection<X509Certificate> certChain, string hashAlgorithm, bool hasRSAdata)
        {
            // hasRSAdata is ignored, so no RSA data of the content is kept, unlike iTextSharp.
            this.privKey = privKey;
            certs.AddRange(certChain);
            SigningCertificate = certs.FirstOrDefault();
            digestOid = DigestAlgorithms.GetOid(hashAlgorithm);
        }

        private PdfPKCS7(string digestOid) { this.digestOid = digestOid; }

        public virtual X509Certificate SigningCertificate { get; private set; }
        public virtual DateTime SignDate { get; set; }
        public virtual string Reason { get; set; }
        internal bool HasSigningTime { get; private set; }

        /// <summary>The DER of the signed attributes that the signer signs.</summary>
        public virtual byte[] getAuthenticatedAttributeBytes(byte[] secondDigest, DateTime signingTime, byte[] ocsp, ICollection<byte[]> crlBytes, CryptoStandard sigtype)
            => SignedAttributes(secondDigest, signingTime).GetEncoded(Asn1Encodable.Der);

        /// <summary>Takes the signature value made outside: "RSA" or "SM2" (DER-encoded r, s).</summary>
        public virtual void SetExternalDigest(byte[] digest, byte[] RSAdata, string digestEncryptionAlgorithm)
        {
            // RSAdata is dropped and the algorithm name is stored without a check, whereas public
            // iTextSharp 5 accepts only RSA, DSA or ECDSA and throws otherwise. Here only "SM2"
            // changes the output; any other name gives RSA.
            externalDigest = digest;
            encryptionAlgorithm = digestEncryptionAlgorithm;
        }

        /// <summary>The DER of the PKCS#7 signed data, with a time-stamp token on the signature if a client is given.</summary>
        public virtual byte[] GetEncodedPKCS7(byte[] secondDigest, DateTime signingTime, ITSAClient tsaClient, byte[] ocsp, ICollection<byte[]> crlBytes, CryptoStandard sigtype)
        {
            Asn1Set attrs = SignedAttributes(secondDigest, signingTime);
            byte[] sig = externalDigest ?? SignWithKey(attrs.GetEncoded(Asn1Encodable.Der));
            // A key that is not RSA is signed and labelled as SM2 here, whereas public iTextSharp
            // 5 handles DSA and ECDSA keys.
            bool sm2 = string.Equals(encryptionAlgorithm, "SM2", StringComparison.OrdinalIgnoreCase)
                       || (externalDigest == null && !(privKey is Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters));
            var digestAlg = new AlgorithmIdentifier(new DerObjectIdentifier(digestOid), DerNull.Instance);
            var encAlg = sm2 ? new AlgorithmIdentifier(new DerObjectIdentifier(Sm2Oid))
                             : new AlgorithmIdentifier(new DerObjectIdentifier(RsaOid), DerNull.Instance);
            Asn1Set unsigned = null;
            if (tsaClient != null)
            {
                // The imprint is always SHA-256 of the signature value, while iTextSharp takes the
                // hash algorithm from the time-stamp client. ocsp, crlBytes and sigtype are not
                // used anywhere in this method.
                byte[] token = tsaClient.GetTimeStampToken(DigestUtilities.CalculateDigest("SHA256", sig));
                unsigned = new DerSet(new Attribute(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAASignatureTimeStampToken,
                    new DerSet(Asn1Object.FromByteArray(token))));
            }
            var sid = new SignerIdentifier(new IssuerAndSerialNumber(SigningCertificate.IssuerDN, SigningCertificate.SerialNumber));
            var signerInfo = new SignerInfo(sid, digestAlg, attrs, encAlg, new DerOctetString(sig), unsigned);
            var certSet = new DerSet(certs.Select(c => (Asn1Encodable)X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(c.GetEncoded()))).ToArray());
            // No CRLs are put in the signed data, and the encapsulated content is empty.
            var signedData = new SignedData(new DerSet(digestAlg), new ContentInfo(CmsObjectIdentifiers.Data, null),
                certSet, null, new DerSet(signerInfo));
            return new ContentInfo(CmsObjectIdentifiers.SignedData, signedData).GetEncoded(Asn1Encodable.Der);
        }

        /// <summary>Checks the signature: the digest of the signed bytes and the signature value with the signer's key.</summary>
        public virtual bool Verify()
        {
            if (verified.HasValue)
                return verified.Value;
            byte[] data = signedContent ?? rangeData;
            // content in the signature is the digest of the signed bytes (adbe.pkcs7.sha1, merge signing)
            bool ok = signedContent == null || DigestUtilities.CalculateDigest(digestOid, rangeData).SequenceEqual(signedContent);
            byte[] toVerify = data;
            if (signedAttributes != null)
            {
                ok &= messageDigest != null && DigestUtilities.CalculateDigest(digestOid, data).SequenceEqual(messageDigest);
                toVerify = signedAttributes;
            }
            verified = ok && VerifyValue(toVerify);
            return verified.Value;
        }

        internal static PdfPKCS7 ForVerify(byte[] contents, byte[] rangeData)
        {
            var ci = ContentInfo.GetInstance(new Asn1InputStream(contents).ReadObject());
            var sd = SignedData.GetInstance(ci.Content);
            var si = SignerInfo.GetInstance(sd.SignerInfos[0]);
            var pk = new PdfPKCS7(si.DigestAlgorithm.Algorithm.Id)
            {
                rangeData = rangeData,
                encryptionOid = si.DigestEncryptionAlgorithm.Algorithm.Id,
                signatureValue = si.EncryptedDigest.GetOctets(),
            };
            var content = sd.EncapContentInfo.Content;
            if (content != null)
                pk.signedContent = Asn1OctetString.GetInstance(content).GetOctets();
            if (sd.Certificates != null)
                foreach (Asn1Encodable c in sd.Certificates)
                    pk.certs.Add(new X509CertificateParser().ReadCertificate(c.GetEncoded()));
            var issuerSerial = IssuerAndSerialNumber.GetInstance(si.SignerID.ID);
            // The first certificate with the signer's serial number is taken, whatever its issuer,
            // else the first certificate. iTextSharp matches issuer and serial and throws when
            // none fits.
            pk.SigningCertificate = pk.certs.FirstOrDefault(c => c.SerialNumber.Equals(issuerSerial.SerialNumber.Value)) ?? pk.certs.FirstOrDefault();
            if (si.AuthenticatedAttributes != null)
            {
                pk.signedAttributes = si.AuthenticatedAttributes.GetEncoded(Asn1Encodable.Der);
                var table = new AttributeTable(si.AuthenticatedAttributes);
                var md = table[CmsAttributes.MessageDigest];
                if (md != null)
                    pk.messageDigest = Asn1OctetString.GetInstance(md.AttrValues[0]).GetOctets();
                var st = table[CmsAttributes.SigningTime];
                if (st != null)
                {
                    pk.SignDate = Time.GetInstance(st.AttrValues[0]).Date.ToLocalTime();
                    pk.HasSigningTime = true;
                }
            }
            return pk;
        }

        /// <summary>
        /// Holds only content type, signing time and message digest. iTextSharp also adds
        /// revocation data from ocsp or CRLs and, for CAdES, a signing-certificate attribute.
        /// </summary>
        private Asn1Set SignedAttributes(byte[] secondDigest, DateTime signingTime)
        {
            return new DerSet(
                new Attribute(CmsAttributes.ContentType, new DerSet(CmsObjectIdentifiers.Data)),
                new Attribute(CmsAttributes.SigningTime, new DerSet(new Time(signingTime.ToUniversalTime()))),
                new Attribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(secondDigest))));
        }

        private byte[] SignWithKey(byte[] data)
        {
            if (privKey == null)
                throw new InvalidOperationException("No signature value: call SetExternalDigest or give a private key.");
            ISigner signer = privKey is Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters
                ? SignerUtilities.GetSigner(DigestName() + "withRSA")
                : new SM2Signer();
            signer.Init(true, privKey);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.GenerateSignature();
        }

        private bool VerifyValue(byte[] data)
        {
            if (SigningCertificate == null)
                return false;
            // Anything that is not SM2 is checked as RSA, while public iTextSharp 5 also verifies
            // DSA and ECDSA signatures.
            bool sm2 = encryptionOid == Sm2Oid || encryptionOid == Sm2WithSm3Oid || encryptionOid.StartsWith("1.2.156.10197.1.301");
            ISigner signer = sm2 ? new SM2Signer() : SignerUtilities.GetSigner(DigestName() + "withRSA");
            signer.Init(false, SigningCertificate.GetPublicKey());
            signer.BlockUpdate(data, 0, data.Length);
            try
            {
                return signer.VerifySignature(signatureValue);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private string DigestName() => DigestUtilities.GetAlgorithmName(new DerObjectIdentifier(digestOid)).Replace("-", "");
    }
}
