// Puts a seal on the sample SM2 user key with the project's own seal code (Zalriza.SESeal's SESealOper), as the seal-making
// window does: the seal information is encoded, the seal-making card signs it, and the seal and its information are
// written to the user key. Run by make_sample_keys.sh with Mono's csharp, ZYSESEAL_KEYS naming the sample keys.
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using Zalriza.License;
using Zalriza.SESeal;

// The sample PIN, as after the PIN dialog
Func<string, JObject> call = json => { Ukey.lastUserPinCode = "12345678"; Ukey.hasVerifyPinCode = false; return JObject.Parse(json); };
var picture = new Bitmap(160, 160);
using (var g = Graphics.FromImage(picture))
using (var red = new Pen(Color.Red, 6))
{
    g.DrawEllipse(red, 6, 6, 148, 148);
    g.DrawString("★", new Font(FontFamily.GenericSansSerif, 40), Brushes.Red, 42, 42);
    g.DrawString("样章", new Font(FontFamily.GenericSansSerif, 16), Brushes.Red, 52, 108);
}
var png = new MemoryStream();
picture.Save(png, ImageFormat.Png);
// the same picture is the sample GA e-seal card's seal
File.WriteAllBytes(Path.Combine(Environment.GetEnvironmentVariable("ZYSESEAL_KEYS"), "gacard", "seal.png"), png.ToArray());
var user = (JObject)call(SESealOper.UsbKeyIsEnable())["Data"].First(k => k["UKeyDevName"].ToString() == "SimKey-SM2-User");
var now = DateTime.Now;
string xml = string.Format(SESealOper.GetSealInfoDataFormat("Security"), "ES-SAMPLE-0001", "1", "Sample seal", "",
    "<cert>" + user["ContainerInfos"][0]["CertDataBase64"] + "</cert>", now.ToString("yyyy-MM-dd HH:mm:ss"),
    now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), now.AddYears(5).ToString("yyyy-MM-dd HH:mm:ss"), "1",
    "png", Convert.ToBase64String(png.ToArray()), 40, 40, "P-0001", "Sample seal", "Sample department",
    now.ToString("yyyy-MM-dd"), "Sample Company", "ORG-0001", "Sample Person", 40, 40, "", "", "");
var unsignedSeal = call(SESealOper.SESeal_EncodeUnSignSESeal(xml));
var card = call(SESealOper.GetMakeSealUKey());
var seal = call(SESealOper.SESeal_MakeSESeal(card["DevName"].ToString(), card["CspName"].ToString(), card["ContainerName"].ToString(), unsignedSeal["Data"].ToString()));
var written = call(SESealOper.SESeal_DownloadSealInfoAndSESeal(user["UKeyDevName"].ToString(), user["UKeyCSP"].ToString(), "",
    Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)), seal["Data"].ToString()));
Console.WriteLine("sample seal: " + written);
Environment.Exit(written["Code"].ToString() == "0" ? 0 : 1);
