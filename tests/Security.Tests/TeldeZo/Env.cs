using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using iTextSharp.text;
using iTextSharp.text.pdf;
using TeldeZo;

namespace Security.Tests.TeldeZo
{
    /// <summary>The sample SM2 key (PIN 12345678), PDFs made for a test, the cloud sign server stand-in.</summary>
    static class Env
    {
        public static readonly string Bin = Path.GetDirectoryName(typeof(Env).Assembly.Location);

        /// <summary>Each test signs with its own copy of the sample key, PIN given, as other classes change all three.</summary>
        public static void Init()
        {
            string keys = Path.Combine(Dir(), "sm2user");
            Process.Start("cp", "-r \"" + Path.Combine(Bin, "keys", "sm2user") + "\" \"" + keys + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", keys);
            Zalriza.License.Ukey.lastUserPinCode = "12345678";
            Zalriza.License.Ukey.hasVerifyPinCode = false;
        }

        public static string Dir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "teldezo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A PDF of the given pages, each with the word SIGNHERE (and, with the default count of GUIDs, an overflow page).</summary>
        public static string Pdf(string dir, int pages = 1, string name = "a.pdf", int guids = 100)
        {
            string file = Path.Combine(dir, name);
            using (FileStream fs = new FileStream(file, FileMode.Create))
            {
                Document doc = new Document(PageSize.A4);
                PdfWriter.GetInstance(doc, fs);
                doc.Open();
                Font font = new Font(BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false));
                for (int i = 1; i <= pages; i++)
                {
                    doc.Add(new Paragraph("Contract page " + i + " SIGNHERE " + string.Join(" ", new int[guids].Select(_ => Guid.NewGuid())), font));
                    if (i < pages)
                        doc.NewPage();
                }
                doc.Close();
            }
            return file;
        }

        public static string Param(string file, int signType, string extra = "", string fileExtra = "")
        {
            return "<signatures><signType>" + signType + "</signType><signServerType>0</signServerType>" + extra
                + "<file><fileName>" + file + "</fileName><posPage>" + (signType == 1 ? "1" : "0") + "</posPage><posType>1</posType>"
                + "<posX>200</posX><posY>300</posY><keyword>SIGNHERE</keyword>" + fileExtra + "</file>"
                + "<cert><authType>1</authType><mobile>clouduser</mobile><userPwd>12345678</userPwd></cert></signatures>";
        }

        /// <summary>Starts stubs/cloudserver on a free loopback port and points JhPdfSignImpl at it.</summary>
        public static Process CloudServer(JhPdfSignImpl impl, params string[] args)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Process server = Process.Start(new ProcessStartInfo("mono", "cloudserver.exe " + port + " " + string.Join(" ", args))
            {
                WorkingDirectory = Bin, UseShellExecute = false, RedirectStandardOutput = true
            });
            server.StandardOutput.ReadLine();
            impl.SetRemoteServer("127.0.0.1", port);
            return server;
        }
    }
}
