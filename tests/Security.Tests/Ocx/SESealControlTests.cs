/*
 * Drives the seal client control through its ISESealClient interface, as page script does, and
 * checks the JSON strings its jobs return. Each test instance copies the sample key folders into
 * its own temp folder and points ZYSESEAL_KEYS at it, so PIN tries, deleted keys and installed
 * certificates stay within one test. Dispose clears that variable and the two others the tests
 * set, then deletes the folder. The PIN cache lives in static fields of Ukey and is cleared at
 * both ends of a test. Jobs that open modal dialogs run inside WithDialogs, whose answer callbacks
 * click buttons (Click) or drive the fingerprint dialog step by step (Finger).
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SESealClientOcx;
using Xunit;
using Zalriza.Common;
using Zalriza.License;

namespace Security.Tests.Ocx
{
    /// <summary>The jobs of the SESealClientOcx control, called through ISESealClient as a page's script calls them,
    /// on copies of the sample keys (bin/keys: the SM2 user key and the seal-making card) and the fingerprint reader
    /// stand-in; dialogs are answered under Xvfb.</summary>
    public class SESealControlTests : IDisposable
    {
        /// <summary>
        /// PIN, device name, CSP name and container name of the SM2 user key in the copied sample
        /// keys; the wrong-PIN cases use "00000000" instead.
        /// </summary>
        const string Pin = "12345678", Dev = "SimKey-SM2-User", Csp = "Longmai mToken GM3000 CSP V1.1", Con = "user-sm2";
        /// <summary>
        /// Folder of the control's assembly. Its keys subfolder holds the sample keys, and
        /// Get_OcxLocation is expected to report this same folder.
        /// </summary>
        static readonly string Bin = Path.GetDirectoryName(typeof(SESealControl).Assembly.Location);
        /// <summary>
        /// A fresh folder name for each test, because xUnit makes a new instance of the class for
        /// each fact; the "N" format gives a GUID without dashes.
        /// </summary>
        readonly string keys = Path.Combine(Path.GetTempPath(), "ocx-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A new control for each test, typed as the interface so calls reach it the way page
        /// script does.
        /// </summary>
        readonly ISESealClient page = new SESealControl();

        public SESealControlTests()
        {
            // The folder must exist before cp copies the two key folders into it.
            Directory.CreateDirectory(keys);
            // Copies the user key and the seal-making card recursively. Tests change these copies
            // (PIN tries, a deleted sealmaker folder, an installed certificate) and never the
            // files in bin/keys.
            Run("cp", $"-r {Bin}/keys/sm2user {Bin}/keys/sealmaker {keys}");
            // Points the control at the copies; CertLogin_NoKey later sets this to a folder that
            // does not exist to reach the no-key path.
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", keys);
            // Ukey's PIN fields are static, so without this a PIN left by an earlier test in the
            // same process would be reused.
            ForgetPin();
        }

        /// <summary>A PIN cached for another key makes Ukey ask again through its dialog.</summary>
        static void ForgetPin()
        {
            // Both fields are static and shared by every control in the process; clearing both
            // sends the next key job back to the PIN dialog.
            Ukey.lastUserPinCode = null;
            Ukey.hasVerifyPinCode = false;
        }

        public void Dispose()
        {
            // Done again at teardown so a PIN verified in this test does not carry over into the
            // next one, whichever class it belongs to.
            ForgetPin();
            // Every variable any test here may set is cleared, even if this test did not set it,
            // so the next test starts from the defaults.
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", null);
            Environment.SetEnvironmentVariable("ZKFP_READER_DIR", null);
            Environment.SetEnvironmentVariable("TWAIN_SCANNER_DIR", null);
            // The recursive delete also removes every file the tests wrote here: reader templates,
            // scanner pages, the CSR and the fingerprint database.
            Directory.Delete(keys, true);
        }

        /// <summary>
        /// Starts a program without a shell and returns only what it wrote to standard output; the
        /// Enrolment test reads the certificate issued by openssl this way.
        /// </summary>
        static string Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                // Standard output is read to its end first, then the exit is awaited; standard
                // error text is not returned.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>Runs call while each modal dialog it opens is handed to answer until answer returns true.</summary>
        static T WithDialogs<T>(Func<T> call, Func<Form, bool> answer)
        {
            // Forms already answered. A form stays in Application.OpenForms until it has closed,
            // and this set keeps it from being answered again meanwhile; a form whose answer
            // returned false is offered again on the next tick.
            var done = new System.Collections.Generic.HashSet<Form>();
            // A Windows Forms timer ticks on the UI thread's message loop. While call is blocked
            // inside a modal dialog, that dialog's own loop still runs the ticks, so the dialog
            // the call waits on can be answered. The using disposes the timer once call returns.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList takes a snapshot because answering may close forms and change
                    // OpenForms during the loop. Every 100 ms, visible modal forms not yet
                    // answered are offered.
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !done.Contains(f)).ToList())
                        if (answer(f))
                            done.Add(f);
                };
                // Started before call, so a dialog that opens at once is found on the first tick.
                timer.Start();
                return call();
            }
        }

        /// <summary>
        /// Finds a button by its exact text among the form's controls and their direct children
        /// (one level down, no deeper) and clicks it. First throws if there is no such button.
        /// Returning true marks the form as answered.
        /// </summary>
        static bool Click(Form f, string text)
        {
            f.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>()))
                .OfType<Button>().First(b => b.Text == text).PerformClick();
            return true;
        }

        /// <summary>
        /// Each job returns a JSON object as a string; the tests read Code, Reason, Data and fields
        /// specific to each job.
        /// </summary>
        static JObject Json(string s) => JObject.Parse(s);

        /// <summary>
        /// Checks the fixed texts the control reports about itself and its answer to the
        /// IObjectSafety query.
        /// </summary>
        [Fact]
        public void Identity_CopyRightsVersionLocationAndComponentType()
        {
            Assert.Equal("SESealClientOcx by meltatec.com", (string)Json(page.Get_CopyRights())["Data"]);
            Assert.Equal("SESealClientOcx V1.0.0.1", (string)Json(page.Get_Version())["Data"]);
            // The reported location is compared as a plain string with the folder of the control's
            // assembly.
            Assert.Equal(Bin, (string)Json(page.Get_OcxLocation())["Data"]);
            Assert.Equal("ocx", page.GetComponentType());

            // a browser asks the control, by the standard IIDs, whether it is safe to script
            Assert.Equal(new Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"), typeof(IObjectSafety).GUID);
            // The IID of IDispatch, passed by ref as the interface being asked about.
            Guid dispatch = new Guid("00020400-0000-0000-C000-000000000046");
            int supported = 0, enabled = 0;
            // The call must return 0, the COM S_OK. The supported and enabled flags come back
            // through ref but are not checked.
            Assert.Equal(0, ((IObjectSafety)page).GetInterfaceSafetyOptions(ref dispatch, ref supported, ref enabled));
        }

        [Fact]
        public void TestCertificate_SignVerifyAndCheckCertValid()
        {
            string cert = (string)Json(page.GetLocalSignCert())["Data"];
            // The signature covers the text "login-random". Verifying with the same text gives
            // Code 0; verifying with other text gives the SM2 verification-failed reason.
            string sig = (string)Json(page.LocalCertSignData("login-random"))["Data"];
            Assert.Equal(0, (int)Json(page.VerifySignedData(cert, "login-random", sig))["Code"]);
            Assert.Equal("SM2签名验证失败", (string)Json(page.VerifySignedData(cert, "other-random", sig))["Reason"]);

            // The key's signing certificate, read straight from the copied files and
            // Base64-encoded as a page would pass it.
            string keyCert = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(keys, "sm2user/containers/user-sm2/sign.cer")));
            // Compared as the exact string, including the space after the comma, so any change to
            // the control's JSON formatting breaks this line.
            Assert.Equal("{\"Code\":0, \"Reason\":\"证书在有效期内\"}", page.CheckCertValid(keyCert));
        }

        [Fact]
        public void KeyCertificate_ReadAndSignOnTheKey()
        {
            // The PIN is verified first, so the key jobs below use the cached PIN without a
            // dialog.
            Assert.Equal(0, (int)Json(page.SESeal_VerifyPIN(Dev, Csp, Pin))["Code"]);
            string cert = (string)Json(page.GetUKeySignCert(Dev, Csp, Con))["Data"];
            // Decoding the returned Data must give the same bytes as sign.cer in the user-sm2
            // container.
            Assert.Equal(File.ReadAllBytes(Path.Combine(keys, "sm2user/containers/user-sm2/sign.cer")), Convert.FromBase64String(cert));

            // UKeySignedData returns both the signature (Data) and the signing certificate
            // (SignCertBase64).
            var signed = Json(page.UKeySignedData(Dev, Csp, Con, "待签数据"));
            Assert.Equal(cert, (string)signed["SignCertBase64"]);
            Assert.Equal(0, (int)Json(page.VerifySignedData(cert, "待签数据", (string)signed["Data"]))["Code"]);
            // A signature made over one text must fail against another text, with Code -1.
            Assert.Equal(-1, (int)Json(page.VerifySignedData(cert, "其他数据", (string)signed["Data"]))["Code"]);
        }

        [Fact]
        public void Login_UserKeyCertificatePasswordAndWindowsStore()
        {
            // With only the SM2 user key left, the login jobs find exactly one key and open no
            // dialog to choose a certificate.
            Directory.Delete(Path.Combine(keys, "sealmaker"), true); // one key: no certificate choice
            var user = Json(page.SESeal_GetUserUKey());
            Assert.Equal(0, (int)user["Code"]);
            Assert.Equal(Dev, (string)user["DevName"]);
            // CertLogin picks that same key, so its CertSN equals the one from SESeal_GetUserUKey.
            Assert.Equal((string)user["CertSN"], (string)Json(page.CertLogin())["CertSN"]);
            // A wrong PIN is refused with the remaining-tries reason; the exact text, with 5 tries
            // left, is asserted. The right PIN still logs in after it.
            Assert.Equal("PIN码输入错误，剩余次数：5次", (string)Json(page.CertLoginByPassword(Dev, Csp, Con, "00000000"))["Reason"]);
            Assert.Equal((string)user["CertSN"], (string)Json(page.CertLoginByPassword(Dev, Csp, Con, Pin))["CertSN"]);

            // The same certificate is put into the current user's personal store, where
            // GetWindowsCert looks.
            var cert = new X509Certificate2(Path.Combine(keys, "sm2user/containers/user-sm2/sign.cer"));
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cert);
            try
            {
                // GetWindowsCert opens a choice dialog. Clicking OK accepts it, and the returned
                // CertSN must match the serial number of the certificate added to the store.
                var windows = Json(WithDialogs(page.GetWindowsCert, f => Click(f, "OK")));
                Assert.Equal(cert.SerialNumber, (string)windows["CertSN"]);
            }
            finally
            {
                // Removed in finally so the certificate does not stay in the user's store after a
                // failed assert.
                store.Remove(cert);
                store.Close();
            }
        }

        [Fact]
        public void CertLogin_NoKey_OffersTheWindowsStore()
        {
            var cert = new X509Certificate2(Path.Combine(keys, "sm2user/containers/user-sm2/sign.cer"));
            // No key folder exists at this path, so SESeal_GetUserUKey reports Code -1.
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", Path.Combine(keys, "none"));
            Assert.Equal(-1, (int)Json(page.SESeal_GetUserUKey())["Code"]);
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cert);
            try
            {
                // With no key present, CertLogin falls back to the store's choice dialog; OK
                // returns the serial number of the added certificate.
                Assert.Equal(cert.SerialNumber, (string)Json(WithDialogs(page.CertLogin, f => Click(f, "OK")))["CertSN"]);
            }
            finally
            {
                store.Remove(cert);
                store.Close();
            }
            // After the certificate is removed, cancelling the dialog makes CertLogin fail with
            // its login-failed reason.
            Assert.Equal("登录失败", (string)Json(WithDialogs(page.CertLogin, f => Click(f, "Cancel")))["Reason"]);
        }

        [Fact]
        public void Fingerprint_ReaderRegisterAndLogin()
        {
            // Data is "0" while ZKFP_READER_DIR is unset and "1" once it names an existing folder.
            Assert.Equal("0", (string)Json(page.IsHasFingerDevice())["Data"]);
            string reader = Path.Combine(keys, "reader");
            Directory.CreateDirectory(reader);
            Environment.SetEnvironmentVariable("ZKFP_READER_DIR", reader);
            Assert.Equal("1", (string)Json(page.IsHasFingerDevice())["Data"]);

            byte[] finger = Encoding.ASCII.GetBytes("finger-template-7");
            // Each press writes the template bytes to reader/<name>.tpl for every name given. The
            // lambda reads the finger variable when it runs, not when it is made.
            Action<string[]> press = names => Array.ForEach(names, n => File.WriteAllBytes(Path.Combine(reader, n + ".tpl"), finger));
            // Registration with finger index "0" takes three presses (files 1 to 3). The dialog's
            // button is pressed once its status shows the completion text passed here.
            var registered = Json(WithDialogs(() => page.FingerRegister("0"), Finger(() => press(new[] { "1", "2", "3" }), "指纹识别完成，请执行注册!")));
            // Take(finger.Length) checks only the leading bytes of the registered template against
            // the pressed bytes.
            Assert.Equal(finger, Convert.FromBase64String((string)registered["FingerRegisterBase64"]).Take(finger.Length));

            // The fingerprint database, at a file URL, holds user 4242 with the registered finger.
            string db = Path.Combine(keys, "finger.db");
            // Only the database path is set on the form before it is shown.
            using (var form = new FingerIdentifyFrm { dataBasePath = db })
            {
                form.Show(); // the form's login run makes the database, with its finger table and password
                form.Close();
            }
            // The connection string's password has to match the one the form used when it created
            // the database.
            using (var conn = new SQLiteConnection("Data Source=" + db + ";password=CHANGE_ME_DB_PASSWORD"))
            using (var cmd = new SQLiteCommand("insert into finger(userid, fingerindex, template_10) values(@userid, 1, @template)", conn))
            {
                conn.Open();
                // FingerLogin must report userid 4242 back. fingerindex is 1, and template_10
                // receives the Base64 template from registration.
                cmd.Parameters.AddWithValue("userid", 4242);
                cmd.Parameters.AddWithValue("template", (string)registered["FingerRegisterBase64"]);
                cmd.ExecuteNonQuery();
            }
            string url = new Uri(db).AbsoluteUri;
            // Login takes a single press (file 4). With a null status, the button is pressed as
            // soon as the prompt has gone.
            var login = Json(WithDialogs(() => page.FingerLogin(url), Finger(() => press(new[] { "4" }), null)));
            // Code and User_ID are compared together as one array, so a failure shows both values.
            Assert.Equal(new object[] { 0, "4242" }, new object[] { (int)login["Code"], (string)login["User_ID"] });
            Assert.Equal(finger, Convert.FromBase64String((string)login["FingerBase64"]).Take(finger.Length));

            finger = Encoding.ASCII.GetBytes("another-finger"); // what press writes from here on
            // A press with different template bytes matches no stored finger, so the login gives
            // Code -1.
            Assert.Equal(-1, (int)Json(WithDialogs(() => page.FingerLogin(url), Finger(() => press(new[] { "5" }), null)))["Code"]);
        }

        /// <summary>Presses the finger once the fingerprint dialog asks for it (a press made before could be taken while
        /// the dialog is still loading, and its result overwritten by the prompt), then presses the dialog's button once
        /// its status shows the capture (with a null status, any result of the press); closes the message box after a login.</summary>
        static Func<Form, bool> Finger(Action press, string status)
        {
            // Captured by the returned lambda, so one Finger answer presses at most once across
            // all ticks.
            bool pressed = false;
            return f =>
            {
                // The fingerprint dialog has a status bar. A form without one is closed as the
                // message box that follows a login.
                var bar = f.Controls.OfType<StatusBar>().FirstOrDefault();
                if (bar == null)
                    f.Close();
                else if (!pressed && bar.Panels[0].Text == "请按下手指!")
                {
                    // The press happens only after the prompt appears in the first panel.
                    press();
                    pressed = true;
                    // Returning false keeps the same form on offer for later ticks. The next
                    // branch then waits for the first panel to show exactly the given status or,
                    // with a null status, anything other than the prompt.
                    return false;
                }
                else if (status == null ? bar.Panels[0].Text == "请按下手指!" : bar.Panels[0].Text != status)
                    return false;
                else
                    ((Button)f.Controls.Find("btn_login", true)[0]).PerformClick();
                // Reached after closing the form or clicking btn_login; true marks the form as
                // answered so it is not handled again.
                return true;
            };
        }

        [Fact]
        public void Files_LocalFileAndImage()
        {
            // cwd is kept so that finally can restore the working folder.
            string file = Path.Combine(keys, "page.txt"), cwd = Environment.CurrentDirectory;
            File.WriteAllText(file, "page file");
            // The dialogs open in the working folder (then in the one last shown, which must stay), not in bin: Mono's file dialog can hang
            // when closed while it still makes thumbnails of the folder's images.
            Environment.CurrentDirectory = Path.Combine(Bin, "keys");
            try
            {
                var read = Json(WithDialogs(page.Get_LocalFileBase64, f =>
                {
                    // The file name box is the combo box whose text is empty. The full path typed
                    // there is opened by the Open button.
                    f.Controls.OfType<ComboBox>().First(c => c.Text == "").Text = file;
                    return Click(f, "Open");
                }));
                // Data is the file's bytes in Base64; decoded as UTF-8, it must give back the text
                // written above.
                Assert.Equal("page file", Encoding.UTF8.GetString(Convert.FromBase64String((string)read["Data"])));
                // Cancelling the image dialog gives Code -2.
                Assert.Equal(-2, (int)Json(WithDialogs(page.Get_LocalImageBase64, f => Click(f, "Cancel")))["Code"]);
            }
            finally { Environment.CurrentDirectory = cwd; }
        }

        [Fact]
        public void Scan_ThePageInTheScannerFolder()
        {
            string scanner = Path.Combine(keys, "scanner");
            Directory.CreateDirectory(scanner);
            // The scanner job takes its pages from the folder named by TWAIN_SCANNER_DIR.
            Environment.SetEnvironmentVariable("TWAIN_SCANNER_DIR", scanner);
            // Clicks the dialog's accept button, or its cancel button when it has no accept
            // button; either way the form is marked answered.
            Func<Form, bool> confirm = f => { (f.AcceptButton ?? f.CancelButton).PerformClick(); return true; };
            // With the scanner folder empty, the job returns Code -2.
            Assert.Equal(-2, (int)Json(WithDialogs(page.Get_ScanImageBase64, confirm))["Code"]);

            // A sample PNG is copied in as the page to scan.
            File.Copy(Path.Combine(Bin, "keys/gacard/seal.png"), Path.Combine(scanner, "page.png"));
            var scanned = Json(WithDialogs(page.Get_ScanImageBase64, confirm));
            Assert.Equal(0, (int)scanned["Code"]);
            // Data must be exactly the page file's bytes, in Base64.
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(scanner, "page.png"))), (string)scanned["Data"]);
        }

        [Fact]
        public void KeysAndPin_ListKeysMakeCardAndVerifyPin()
        {
            // Code carries the number of keys found: 2, for the two copied folders.
            var listed = Json(page.SESeal_UsbKeyIsEnable());
            Assert.Equal(2, (int)listed["Code"]);
            // Ordering by name length makes the check independent of listing order: Dev has 15
            // characters and "SimKey-SealMaker" has 16.
            Assert.Equal(new[] { Dev, "SimKey-SealMaker" }, listed["Data"].Select(k => (string)k["UKeyDevName"]).OrderBy(n => n.Length));
            // Of the two keys, SESeal_GetMakeCardUKey must return the seal-making card.
            Assert.Equal("SimKey-SealMaker", (string)Json(page.SESeal_GetMakeCardUKey())["DevName"]);
            // A wrong PIN reports 5 tries left, and the right PIN still verifies afterwards.
            Assert.Equal("PIN码输入错误，剩余次数：5次", (string)Json(page.SESeal_VerifyPIN(Dev, Csp, "00000000"))["Reason"]);
            Assert.Equal(0, (int)Json(page.SESeal_VerifyPIN(Dev, Csp, Pin))["Code"]);
        }

        [Fact]
        public void Seal_ReadTheKeysSealAsXmlJsonAsnAndSealInfo()
        {
            // The seal is read from the key only after the PIN has been verified.
            Assert.Equal(0, (int)Json(page.SESeal_VerifyPIN(Dev, Csp, Pin))["Code"]);
            // files/10 of the user key holds the seal in ASN.1 form; the job must return these
            // bytes unchanged, in Base64.
            byte[] asn = File.ReadAllBytes(Path.Combine(keys, "sm2user/files/10"));
            Assert.Equal(asn, Convert.FromBase64String((string)Json(page.SESeal_GetUsbKeySESealASN(Dev, Csp))["Data"]));
            // The XML form is checked only for a leading Code of 0 in the raw string.
            Assert.StartsWith("{\"Code\":0", page.SESeal_GetUsbKeySESealXML(Dev, Csp));
            Assert.Equal(0, (int)Json(page.SESeal_GetUsbKeySESealJson(Dev, Csp))["Code"]);
            // The seal info job's reply must contain the text of files/11 word for word.
            Assert.Contains(File.ReadAllText(Path.Combine(keys, "sm2user/files/11")), page.SESeal_GetUsbKeySealInfo(Dev, Csp));
        }

        [Fact]
        public void Enrolment_CreateRequestAndInstallTheIssuedCertificate()
        {
            // Asks for a new key of type 1 and a request with this subject; the reply also names
            // the new container.
            var request = Json(page.CreateRequestCSR(Csp, 1, "CN=Page User,O=Security sample,C=CN"));
            // The container name and the CSR both come back padded with trailing NUL characters,
            // which are trimmed before use.
            string container = ((string)request["ContainerName"]).TrimEnd('\0');
            string csr = Path.Combine(keys, "req.csr");
            File.WriteAllBytes(csr, Convert.FromBase64String(((string)request["CSR"]).TrimEnd('\0')));
            // openssl signs the DER request with the sample CA using SM3, giving the same
            // distinguishing ID for signing and for verifying the request. With no -out option,
            // the PEM certificate is what Run returns.
            string issued = Run("openssl", $"x509 -req -inform DER -in {csr} -CA {Bin}/keys/ca/ca.pem -CAkey {Bin}/keys/ca/ca.key -days 30 -sm3 -sigopt distid:1234567812345678 -vfyopt distid:1234567812345678");

            // The issued PEM is installed into the container the request was made in.
            Assert.Equal(0, (int)Json(page.InstallCertOffLine(Csp, container, 1, issued))["Code"]);
            Assert.Equal(0, (int)Json(page.SESeal_VerifyPIN(Dev, Csp, Pin))["Code"]);
            // Reading the signing certificate back from the new container shows the subject that
            // was requested.
            Assert.Contains("Page User", new X509Certificate2(Convert.FromBase64String((string)Json(page.GetUKeySignCert(Dev, Csp, container))["Data"])).Subject);
        }
    }
}
