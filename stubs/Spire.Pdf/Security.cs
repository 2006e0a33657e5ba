// Stand-in for the outside library Spire.PDF (certificate signatures), written from the project's
// callers (SpirePdfOper). The certificate is loaded for real; a document holding a signature
// cannot be saved, since no served package signs here (SaveToFile throws NotSupportedException).
using System.Drawing;
using System.Security.Cryptography.X509Certificates;

namespace Spire.Pdf.Security
{
    public enum ConfiguerGraphicType { Custome = 0 }

    public enum PdfCertificationFlags { ForbidChanges = 1, AllowFormFill = 2 }

    public class PdfCertificate
    {
        internal readonly X509Certificate2 Certificate;

        public PdfCertificate(string path, string password)
        {
            Certificate = new X509Certificate2(path, password);
        }
    }

    public class PdfSignature
    {
        public PdfSignature(PdfDocument document, PdfPageBase page, PdfCertificate certificate, string signatureName)
        {
            document.Signatures.Add(this);
        }

        public ConfiguerGraphicType ConfigGraphicType { get; set; }
        public PdfCertificationFlags DocumentPermissions { get; set; }
        public RectangleF Bounds { get; set; }
        public bool Certificated { get; set; }
        public bool IsTag { get; set; }
        public string ConfiguerGraphicPath { get; set; }
        public string ContactInfo { get; set; }
    }
}
