// Stand-in for the cloud sign server of TeldeZo's TeldeZo.server.CloudServer (a server that can't be had), written from
// that class's requests and parsers: the .action XML exchanges (<inDatas> in, <outDatas> out) and the JSON services
// (form k=v& in, {"Code":..} out), over HTTP on 127.0.0.1 only. It holds one account with its password and mobile,
// an RSA certificate and key it makes at start, and seals; it signs the hashes it is sent for real (detached PKCS#7,
// Portable.BouncyCastle). The SMS gateway can't be had either: a sign password "sent" by SMS is printed instead.
// Start: mono cloudserver.exe <port> [--account A] [--password P] [--mobile M] [--seal CODE]...
//   (--seal registers a seal code made elsewhere, e.g. on a USB key, for the VerifySESeal service)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using ContentInfo = Org.BouncyCastle.Asn1.Cms.ContentInfo;
using IssuerAndSerialNumber = Org.BouncyCastle.Asn1.Cms.IssuerAndSerialNumber;
using SignedData = Org.BouncyCastle.Asn1.Cms.SignedData;
using SignerInfo = Org.BouncyCastle.Asn1.Cms.SignerInfo;
using Time = Org.BouncyCastle.Asn1.Cms.Time;

namespace CloudServerStub
{
    public static class Program
    {
        static string account = "clouduser", password = "12345678", mobile = "13800000000", smsPassword;
        static AsymmetricCipherKeyPair key;
        static X509Certificate cert;
        static string certB64;
        static readonly List<string[]> seals = new List<string[]>();          // sealID, type, name, png b64
        static readonly HashSet<string> sealCodes = new HashSet<string>();
        static readonly Dictionary<string, string> signRecords = new Dictionary<string, string>();
        static readonly Dictionary<string, string> fileSignInfos = new Dictionary<string, string>();

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--account": account = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    case "--mobile": mobile = args[i + 1]; break;
                    case "--seal": sealCodes.Add(args[i + 1]); break;
                }
            }
            MakeCertificate();
            AddSeal("1", account + " official seal");
            AddSeal("2", account + " personal seal");

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("cloudserver listening on http://127.0.0.1:" + port + "/ account " + account);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string name = path.Substring(path.LastIndexOf('/') + 1);
                string reply;
                try
                {
                    reply = name.EndsWith(".action") ? Action(name, body) : Json(name, body, context.Request.ContentType ?? "");
                }
                catch (Exception e)
                {
                    Console.WriteLine(name + ": " + e.Message);
                    reply = null;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
                context.Response.StatusCode = reply == null ? 404 : 200;
                context.Response.ContentType = name.EndsWith(".action") ? "text/xml; charset=UTF-8" : "application/json; charset=UTF-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        // ---- the .action exchanges ----

        static string Action(string name, string body)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(body);
            Func<string, string> p = tag => doc.DocumentElement[tag]?.InnerText ?? "";
            switch (name)
            {
                case "getUserCert.action":
                    {
                        int ret = Login(p("account"), p("password"), p("identifyMode"));
                        return Out(ret, ret == 0 ? "<Cert>" + certB64 + "</Cert>" : "");
                    }
                case "getSealList.action":
                    if (p("userCert") != certB64)
                        return Out(2, "");
                    StringBuilder list = new StringBuilder("<sealList>");
                    foreach (string[] seal in seals)
                        list.Append(SealElement(seal));
                    return Out(0, list.Append("</sealList><sealNum>").Append(seals.Count).Append("</sealNum>").ToString());
                case "uploadSeal.action":
                    {
                        if (p("userCert") != certB64)
                            return Out(2, "");
                        XmlElement seal = doc.DocumentElement["seal"];
                        string image = seal?["image"]?.InnerText;
                        if (string.IsNullOrEmpty(image))
                            return Out(1, "");
                        Convert.FromBase64String(image);
                        string[] made = { Guid.NewGuid().ToString("N"), "3", account + " approval", image };
                        if (seal["isSave"]?.InnerText == "1")
                            seals.Add(made);
                        // answered in the form CloudServer parses it with (as getSealList)
                        return Out(0, "<sealList>" + SealElement(made) + "</sealList><sealNum>1</sealNum>");
                    }
                case "addSignRecord.action":
                case "updateSignRecord.action":
                    {
                        string signId = p("signID");
                        if (name == "addSignRecord.action" && signId == "")
                            signId = Guid.NewGuid().ToString();
                        if (name == "updateSignRecord.action" && !signRecords.ContainsKey(signId))
                            return Out(2, "");
                        if (p("certID") != "" && p("certID") != cert.SerialNumber.ToString(16))
                            return Out(1, "");
                        signRecords[signId] = body;
                        return Out(0, "<signID>" + signId + "</signID>");
                    }
                case "sign.action":
                    {
                        int ret = Login(p("account"), p("password"), p("identifyMode"));
                        if (ret != 0)
                            return Out(ret, "");
                        if (p("signType") != "pkcs7")
                            return Out(3, "");
                        byte[] hash = Convert.FromBase64String(p("inData"));
                        return Out(0, "<SignedData>" + Convert.ToBase64String(SignHash(hash)) + "</SignedData>");
                    }
                case "sendPwdMsg.action":
                    if (p("telephone") != mobile)
                        return Out(1, "");
                    smsPassword = new Random().Next(100000, 999999).ToString();
                    Console.WriteLine("SMS to " + mobile + ": sign password " + smsPassword);
                    return Out(0, "");
            }
            return null;
        }

        // identifyMode acc: the account and its password; pho: the mobile and the password last sent by SMS
        static int Login(string user, string pwd, string mode)
        {
            if (mode == "pho")
                return user != mobile ? 1 : (smsPassword == null || pwd != smsPassword ? 2 : 0);
            return user != account ? 1 : (pwd != password ? 2 : 0);
        }

        static string Out(int retcode, string content)
        {
            return "<outDatas><retcode>" + retcode + "</retcode><retdesc>" + (retcode == 0 ? "" : "error " + retcode) + "</retdesc>" + content + "</outDatas>";
        }

        // A seal as listed: the documented fields, and what Signature.LoadByXML reads (a new sign id, the
        // certificate, the seal data as Base64 of the SESeal XML)
        static string SealElement(string[] seal)
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string expire = cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");
            return "<seal><sealID>" + seal[0] + "</sealID><type>" + seal[1] + "</type><createTime>" + now + "</createTime><expire>" + expire
                + "</expire><sealStatus>0</sealStatus><compID>Security sample cloud</compID><Photo>" + seal[3] + "</Photo><picformat>PNG</picformat>"
                + "<Width>160</Width><Height>160</Height><sid>" + Guid.NewGuid() + "</sid><certB64>" + certB64 + "</certB64><sealData>"
                + Convert.ToBase64String(Encoding.UTF8.GetBytes(SESealXml(seal, now))) + "</sealData></seal>";
        }

        // The seal in the XML form of the project's asn1 classes (header, esID, property, picture, extDatas)
        static string SESealXml(string[] seal, string now)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement info = (XmlElement)doc.AppendChild(doc.CreateElement("SESeal")).AppendChild(doc.CreateElement("esealInfo"));
            Func<XmlElement, string, string, XmlElement> add = (parent, tag, text) =>
            {
                XmlElement e = (XmlElement)parent.AppendChild(doc.CreateElement(tag));
                if (text != null)
                    e.InnerText = text;
                return e;
            };
            XmlElement header = add(info, "header", null);
            add(header, "sesID", "ES");
            add(header, "version", "4");
            add(header, "makerid", "cloudserver");
            add(info, "esID", seal[0]);
            XmlElement property = add(info, "property", null);
            add(property, "type", seal[1]);
            add(property, "name", seal[2]);
            add(add(property, "certList", null), "cert", certB64);
            add(property, "createDate", now);
            add(property, "validStart", now);
            add(property, "validEnd", cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"));
            XmlElement picture = add(info, "picture", null);
            add(picture, "type", "png");
            add(picture, "data", seal[3]);
            add(picture, "width", "40");
            add(picture, "height", "40");
            add(info, "extDatas", "<PhysicalSealInfo><phySealCode>" + seal[0] + "</phySealCode><phySealName>" + seal[2]
                + "</phySealName><enterprise>Security sample cloud</enterprise><sealWidth>40</sealWidth><sealHeight>40</sealHeight></PhysicalSealInfo>");
            return doc.OuterXml;
        }

        // ---- the JSON services ----

        static string Json(string name, string body, string contentType)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            if (contentType.StartsWith("application/json"))
            {
                // the whole record as URL-encoded JSON: only its SignId is needed here
                string json = HttpUtility.UrlDecode(body);
                int i = json.IndexOf("\"SignId\":\"");
                if (i >= 0)
                    form["SignId"] = json.Substring(i + 10, json.IndexOf('"', i + 10) - i - 10);
            }
            else
            {
                foreach (string pair in body.Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                        form[pair.Substring(0, eq)] = HttpUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
            Func<string, string> p = k => form.ContainsKey(k) ? form[k] : "";
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            switch (name)
            {
                case "GetServerTime":
                    return "{\"Code\":0,\"ServerTime\":\"" + now + "\"}";
                case "GetServerSignTime":
                    return "{\"Code\":0,\"ServerSignTime\":\"" + now + "\"}";
                case "VerifyUsernameAndPswd":
                    return "{\"Code\":0,\"Result\":" + (p("USERNAME") == account && p("PASSWORD") == password ? "true" : "false") + "}";
                case "VerifySESeal":
                    if (form.ContainsKey("USERNAME") && p("USERNAME") != account)
                        return "{\"Code\":1,\"Reason\":\"unknown user\"}";
                    if (!sealCodes.Contains(p("SEALCODE")) && !seals.Exists(s => s[0] == p("SEALCODE")))
                        return "{\"Code\":2,\"Reason\":\"seal not registered\"}";
                    return "{\"Code\":0,\"Reason\":\"seal valid\"}";
                case "FileSignInfo":
                    if (p("SignId") == "")
                        return "{\"Code\":1,\"Reason\":\"no SignId\"}";
                    fileSignInfos[p("SignId")] = body;
                    Console.WriteLine("sign log received: " + p("SignId"));
                    return "{\"Code\":0,\"Reason\":\"saved\"}";
            }
            return null;
        }

        // ---- certificate, seals and signing ----

        static void MakeCertificate()
        {
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            key = generator.GenerateKeyPair();
            X509V3CertificateGenerator certGen = new X509V3CertificateGenerator();
            X509Name subject = new X509Name("C=CN,O=Security sample cloud,CN=" + account);
            certGen.SetSerialNumber(BigInteger.ProbablePrime(64, new Random()));
            certGen.SetIssuerDN(subject);
            certGen.SetSubjectDN(subject);
            certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certGen.SetNotAfter(DateTime.UtcNow.AddYears(2));
            certGen.SetPublicKey(key.Public);
            certGen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
            cert = certGen.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private));
            certB64 = Convert.ToBase64String(cert.GetEncoded());
        }

        static void AddSeal(string type, string name)
        {
            using (Bitmap bitmap = new Bitmap(160, 160))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Pen pen = new Pen(Color.Red, 6))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.Transparent);
                if (type == "1")
                    g.DrawEllipse(pen, 5, 5, 150, 150);
                else
                    g.DrawRectangle(pen, 5, 5, 150, 150);
                g.FillPolygon(Brushes.Red, new[] { new Point(80, 50), new Point(100, 110), new Point(50, 75), new Point(110, 75), new Point(60, 110) });
                bitmap.Save(ms, ImageFormat.Png);
                seals.Add(new[] { Guid.NewGuid().ToString("N"), type, name, Convert.ToBase64String(ms.ToArray()) });
            }
        }

        // Detached PKCS#7 over a hash made by the caller: signed attributes (content type, signing time, message
        // digest = the hash), signed with the account's RSA key; SHA-1 for a 20-byte hash, else SHA-256
        static byte[] SignHash(byte[] hash)
        {
            bool sha1 = hash.Length == 20;
            AlgorithmIdentifier digestAlg = new AlgorithmIdentifier(sha1 ? OiwObjectIdentifiers.IdSha1 : Org.BouncyCastle.Asn1.Nist.NistObjectIdentifiers.IdSha256, DerNull.Instance);
            DerSet signedAttrs = new DerSet(
                new Attribute(CmsAttributes.ContentType, new DerSet(PkcsObjectIdentifiers.Data)),
                new Attribute(CmsAttributes.SigningTime, new DerSet(new Time(DateTime.UtcNow))),
                new Attribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(hash))));
            ISigner signer = SignerUtilities.GetSigner(sha1 ? "SHA1withRSA" : "SHA256withRSA");
            signer.Init(true, key.Private);
            byte[] encoded = signedAttrs.GetEncoded(Asn1Encodable.Der);
            signer.BlockUpdate(encoded, 0, encoded.Length);
            SignerInfo signerInfo = new SignerInfo(
                new SignerIdentifier(new IssuerAndSerialNumber(cert.IssuerDN, cert.SerialNumber)), digestAlg, signedAttrs,
                new AlgorithmIdentifier(PkcsObjectIdentifiers.RsaEncryption, DerNull.Instance), new DerOctetString(signer.GenerateSignature()), null);
            SignedData signedData = new SignedData(new DerSet(digestAlg), new ContentInfo(CmsObjectIdentifiers.Data, null),
                new DerSet(X509CertificateStructure.GetInstance(cert.GetEncoded())), null, new DerSet(signerInfo));
            return new ContentInfo(CmsObjectIdentifiers.SignedData, signedData).GetEncoded(Asn1Encodable.Der);
        }
    }
}
