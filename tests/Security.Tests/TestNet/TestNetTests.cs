using System;
using System.IO;
using System.Reflection;
using System.Threading;
using TestNet;
using Xunit;
using Zalriza.License;

namespace Security.Tests.TestNet
{
    /// <summary>TestNet's start: Form1's constructor and Load, in a domain based at bin/ as the program is (the runner's
    /// domain is based at the runner, and Form1 loads USK218_GM.dll and writes its log from the domain's base).</summary>
    public class TestNetTests
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(TestNetTests).Assembly.Location);

        public class Start : MarshalByRefObject
        {
            /// <summary>Shows Form1 (its Load reads the key's certificate); returns the device-event thread's state,
            /// the log lines it wrote and the certificate and container that Load read.</summary>
            public object[] Run(string keys)
            {
                Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", keys);
                string log = Path.Combine(Bin, "log", DateTime.Now.ToString("yyyyMMdd") + ".log");
                long before = File.Exists(log) ? new FileInfo(log).Length : 0;
                using (Form1 form = new Form1())
                {
                    form.Show();
                    Thread wait = ((Thread[])typeof(Form1).GetField("thUkeyThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form))[0];
                    Thread.Sleep(500);
                    string written = "";
                    if (File.Exists(log))
                        using (FileStream fs = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            fs.Position = before;
                            written = new StreamReader(fs).ReadToEnd();
                        }
                    return new object[] { wait.IsAlive && wait.IsBackground, written, Ukey._curX509Certificate2?.RawData, Ukey._curContainerName };
                }
            }
        }

        [Fact]
        public void Start_WaitsForKeyEventsAndLoadReadsTheKeyCertificate()
        {
            string keys = Path.Combine(Bin, "keys", "sm2user"), old = Environment.GetEnvironmentVariable("ZYSESEAL_KEYS");
            AppDomain domain = AppDomain.CreateDomain("TestNet", null, new AppDomainSetup { ApplicationBase = Bin + Path.DirectorySeparatorChar });
            object[] r;
            try
            {
                r = ((Start)domain.CreateInstanceAndUnwrap(typeof(Start).Assembly.FullName, typeof(Start).FullName)).Run(keys);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", old);
            }
            Assert.True((bool)r[0]);
            Assert.DoesNotContain("cuowu", (string)r[1]);
            Assert.Equal(File.ReadAllBytes(Path.Combine(keys, "containers", "user-sm2", "sign.cer")), (byte[])r[2]);
            Assert.Equal("user-sm2", r[3]);
        }
    }
}
