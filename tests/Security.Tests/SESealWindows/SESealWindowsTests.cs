/*
 * Drives the seal library's forms inside the test process. Each test shows a form, sets its
 * private controls by reflection and calls its private click handlers, while a WinForms timer
 * answers or closes every modal dialog those handlers open. The constructor copies the sample SM2
 * user key tree into a fresh temp folder, points ZYSESEAL_KEYS at it, presets the static Ukey PIN
 * state and starts a CRL server. Dispose undoes each of these, so imports and signatures written
 * during a test never reach the sample key. Get and Call depend on the forms' non-public member
 * names staying as they are.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Org.BouncyCastle.X509;
using Xunit;
using Zalriza.License;
using Zalriza.SESeal;

namespace Security.Tests.SESealWindows
{
    /// <summary>Zalriza.SESeal's own windows, driven through their handlers on a copy of the sample SM2 user key.</summary>
    public class SESealWindowsTests : IDisposable
    {
        /// <summary>
        /// The tests only read from the sample folder; everything they write goes into the copy
        /// under key.
        /// </summary>
        static readonly string Keys = Path.Combine(Application.StartupPath, "keys");
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own GUID-named folder
        /// and its own copy of the key.
        /// </summary>
        readonly string key = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept in a field so Dispose can stop the server after each test.
        /// </summary>
        readonly Security.Tests.SESeal.CrlServer crlServer;

        public SESealWindowsTests()
        {
            Directory.CreateDirectory(key);
            // Copies every file under sm2user, including files in subfolders, and keeps their
            // relative layout.
            foreach (var f in Directory.GetFiles(Path.Combine(Keys, "sm2user"), "*", SearchOption.AllDirectories))
            {
                // The relative part is whatever follows the sm2user prefix, and the +1 skips the
                // separator; for example keys/sm2user/containers/x becomes key/containers/x.
                var to = Path.Combine(key, f.Substring(Path.Combine(Keys, "sm2user").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            // The container counts that the tests take under key rely on the library resolving its
            // key through this variable.
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", key);
            // These are static fields that every Ukey shares, so Dispose resets them; otherwise a
            // PIN verified in one test would carry into the next.
            Ukey.lastUserPinCode = "12345678";
            Ukey.hasVerifyPinCode = false;
            // An empty CRL of the sample CA, for the seal checks before signing
            crlServer = new Security.Tests.SESeal.CrlServer();
            // The constructor deletes this file and Dispose deletes it again, so no test starts or
            // ends with it present.
            File.Delete("C:/tmp/bjca_sm2.crl");
        }

        public void Dispose()
        {
            // Stops the server first, then clears the shared static state and the environment
            // variable, and only then deletes the key copy recursively.
            crlServer.Dispose();
            File.Delete("C:/tmp/bjca_sm2.crl");
            Ukey.lastUserPinCode = null;
            Ukey.hasVerifyPinCode = false;
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", null);
            Directory.Delete(key, true);
        }

        /// <summary>
        /// Looks the field up on the form's concrete type; if the name is wrong, GetField returns
        /// null and the call throws NullReferenceException.
        /// </summary>
        static T Get<T>(Form form, string name) => (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        /// <summary>
        /// With no arguments it passes (null, EventArgs.Empty) to match an event-handler signature.
        /// A single byte[] is not an object[], so params wraps it as the one argument, which is how
        /// LoadSESealAuth receives its bytes.
        /// </summary>
        static void Call(Form form, string handler, params object[] args) =>
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args.Length > 0 ? args : new object[] { null, EventArgs.Empty });

        /// <summary>Runs act while a timer hands each dialog it opens to answer (by default closes it); returns their texts.</summary>
        static List<string> WithDialogs(Action act, Action<Form> answer = null)
        {
            // Texts are recorded in the order the timer finds the dialogs.
            var seen = new List<string>();
            // This timer ticks on the UI thread, so it only fires while act, or a modal loop that
            // act opens, is pumping messages. Disposing it when act returns stops any further
            // ticks.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList takes a snapshot because answering closes forms and changes
                    // OpenForms. Only visible modal forms are picked, so the form under test,
                    // opened with Show, is left alone.
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        // A form that has a private msgbox_text field reports that text; any other
                        // form reports its title.
                        seen.Add(f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f) as string ?? f.Text);
                        (answer ?? (d => d.Close()))(f);
                    }
                };
                timer.Start();
                // act runs synchronously, so a dialog opened after it returns is never seen.
                act();
            }
            return seen;
        }

        [Fact]
        public void SESealClient_SignAsksForThePinAndImportAsksForThePfxPassword()
        {
            // The test assumes the handler writes its result to the path in sign. That name is
            // never passed to the form.
            string file = Path.Combine(key, "data.txt"), sign = "D:/a112.sign";
            File.WriteAllText(file, "data");
            Directory.CreateDirectory("D:");
            // Collects the label text of each PIN prompt, in order, across the sign and both
            // imports.
            var prompts = new List<string>();
            // Answer captures this variable, so changing it between calls changes what the next
            // prompt receives.
            string password = "12345678";
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // The open-file dialog gets the file; each password prompt is answered with the password.
            void Answer(Form f)
            {
                // A PIN prompt records which kind of password it asked for, then gets the password
                // typed in and its OK handler run.
                if (f is InputPinCodeForm pin)
                {
                    prompts.Add(Get<Label>(pin, "label_passType").Text);
                    Get<TextBox>(pin, "txt_passwd").Text = password;
                    Call(pin, "btn_ok_Click");
                }
                else if (f.GetType().GetField("owner", flags)?.GetValue(f) is FileDialog fd)
                {
                    // Mono's dialog makes image thumbnails on a thread that holds a lock while it waits for this one,
                    // and closing waits for that lock: the dialog is answered at a tick when the lock is free.
                    var view = typeof(FileDialog).GetField("mwfFileView", flags).GetValue(fd);
                    // thumbCreator can be null. In that case a new unshared object is locked
                    // instead, and TryEnter always succeeds on it.
                    var thumbs = view.GetType().GetField("thumbCreator", flags).GetValue(view);
                    var thumbsLock = thumbs?.GetType().GetField("lockobject", flags).GetValue(thumbs) ?? new object();
                    // If the thumbnail thread holds the lock, the dialog is left open and the next
                    // tick, 100 ms later, tries again.
                    if (!System.Threading.Monitor.TryEnter(thumbsLock)) return;
                    // While holding the lock, the test types the file name into the dialog's name
                    // box and runs its Open/Save click handler, as a user's click would.
                    try
                    {
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(fd)).Text = file;
                        typeof(FileDialog).GetMethod("OnClickOpenSaveButton", flags).Invoke(fd, new object[] { null, EventArgs.Empty });
                    }
                    finally
                    {
                        // Released in finally so that an exception from the dialog's handler
                        // cannot leave the thumbnail thread blocked.
                        System.Threading.Monitor.Exit(thumbsLock);
                    }
                }
                else f.Close();
            }
            using (var form = new SESealClient())
            {
                form.Show();
                try
                {
                    // Signing opens the file dialog and then exactly one PIN prompt, which carries
                    // the user-password label.
                    WithDialogs(() => Call(form, "btn_sign_Click"), Answer);
                    Assert.Equal(new[] { "用户口令" }, prompts);
                    // A 128-byte file at the fixed path shows that signing finished.
                    Assert.Equal(128, File.ReadAllBytes(sign).Length);

                    // From here on the file dialog returns the sample PFX instead of the data
                    // file.
                    file = Path.Combine(Keys, "pfx", "sm2user.pfx");
                    // Baseline container count in the copy, so the assertions measure only what
                    // the imports add.
                    int containers = Directory.GetFileSystemEntries(Path.Combine(key, "containers")).Length;
                    // Importing with a wrong PFX password must leave the container count
                    // unchanged.
                    password = "wrong";
                    WithDialogs(() => Call(form, "btn_importcert_Click"), Answer);
                    Assert.Equal(containers, Directory.GetFileSystemEntries(Path.Combine(key, "containers")).Length);
                    password = "12345678";
                    // Importing with the right password adds exactly one container, and the last
                    // prompt asked for the certificate password.
                    WithDialogs(() => Call(form, "btn_importcert_Click"), Answer);
                    Assert.Equal("证书密码", prompts.Last());
                    Assert.Equal(containers + 1, Directory.GetFileSystemEntries(Path.Combine(key, "containers")).Length);
                }
                finally
                {
                    // Runs even when an assertion fails, so the D: folder never outlives the test.
                    Directory.Delete("D:", true);
                }
            }
        }

        [Fact]
        public void SESealClient_LoadListsTheKeysCertificateWithItsAlgorithmAndTheSeal()
        {
            // No handler is called here: the lists are checked straight after Show, so the form
            // must fill them while it loads.
            using (var form = new SESealClient())
            {
                form.Show();
                // Single fails the test unless the key copy shows exactly one certificate.
                var cert = Get<ListView>(form, "lv_cert").Items.Cast<ListViewItem>().Single();
                Assert.Contains("Sample SM2 User", cert.Text);
                // The third column must hold this algorithm OID.
                Assert.Equal("1.2.156.10197.1.501", cert.SubItems[2].Text);
                Assert.Equal("Sample Company", Get<ListView>(form, "lv_seseal").Items.Cast<ListViewItem>().Single().SubItems[1].Text);
                // The seal's serial number and image are filled in without the test selecting
                // anything.
                Assert.Equal("ES-SAMPLE-0001", Get<Label>(form, "lbl_seseal_sn").Text);
                Assert.NotNull(Get<PictureBox>(form, "pic_sesealimg").Image);
            }
        }

        [Fact]
        public void SESealSignature_SignsAFileWithTheKeysSealAndVerifiesIt()
        {
            // The source file lives inside the temp key folder, so Dispose removes it together
            // with its .asn1 output.
            var src = Path.Combine(key, "contract.txt");
            File.WriteAllText(src, "contract text");
            using (var form = new frmSESealSignature())
            {
                form.Show();
                Get<TextBox>(form, "txtSrcFilePath").Text = src;
                Get<TextBox>(form, "txtDestFilePath").Text = src + ".asn1";
                // A successful sign opens no dialog, so the empty list is the success check.
                Assert.Empty(WithDialogs(() => Call(form, "btn_sign_Click")));
                Assert.StartsWith("<SESSignature>", Get<TextBox>(form, "txt_xml").Text);
                // Written back to XML, the signature loads again with the same contents.
                var sig = new Zalriza.SESeal.asn1.SESSignature();
                // LoadByXML returns 0 on success, which is the check for both loads.
                Assert.Equal(0, sig.LoadByXML(Get<TextBox>(form, "txt_xml").Text, null, 0));
                var again = new Zalriza.SESeal.asn1.SESSignature();
                Assert.Equal(0, again.LoadByXML(sig.ToXML().OuterXml, null, 0));
                // Compares the signed time, certificate, hash, algorithm and signature value
                // position by position; xUnit compares nested arrays by content.
                Assert.Equal(new[] { sig.toSign.TimeInfo, sig.toSign.Cert, sig.toSign.DataHash, sig.toSign.SignatureAlgorithm, sig.Signature },
                    new[] { again.toSign.TimeInfo, again.toSign.Cert, again.toSign.DataHash, again.toSign.SignatureAlgorithm, again.Signature });
                // Signing also fills the ASN.1 tree view.
                Assert.NotEmpty(Get<TreeView>(form, "tv_asn").Nodes);
                // Verifying the unchanged file gives exactly one dialog, with the success text.
                Assert.Equal(new[] { "验证成功，签名有效" }, WithDialogs(() => Call(form, "btn_verify_Click")));

                // Changing one letter of the source makes the stored hash stale, so the single
                // verify dialog must report changed data.
                File.WriteAllText(src, "contract texT");
                Assert.Contains("数据被改动", WithDialogs(() => Call(form, "btn_verify_Click")).Single());

                // Reading the seal replaces the XML box with the seal's own XML, which carries the
                // sample seal's id.
                Call(form, "btn_readseseal_Click");
                Assert.Contains("<esID>ES-SAMPLE-0001</esID>", Get<TextBox>(form, "txt_xml").Text);
            }
        }

        [Fact]
        public void SESealInfoForm_MakeModeShowsTheKeysCertificateAndRefusesAForeignAuthorization()
        {
            // Created without arguments, the form opens in make mode, which its title shows.
            using (var form = new SESealInfoForm())
            {
                form.Show();
                Assert.Equal("电子印章制作", form.Text);
                Assert.Contains("Sample SM2 User", Get<TextBox>(form, "txt_make_certSubject").Text);
                // Three arbitrary bytes are not a valid authorization, so LoadSESealAuth must
                // report exactly one loading error.
                Assert.Equal(new[] { "加载授权信息错误" }, WithDialogs(() => Call(form, "LoadSESealAuth", new byte[] { 1, 2, 3 })));
            }
        }

        [Fact]
        public void CertInfo_AnalyzesAPfxAndImportsItIntoTheKey()
        {
            using (var form = new frmCertInfo())
            {
                form.Show();
                Get<TextBox>(form, "txt_pfxFileName").Text = Path.Combine(Keys, "pfx", "sm2user.pfx");
                Get<TextBox>(form, "txt_pfxPasswd").Text = "wrong";
                // A wrong password gives one error dialog and leaves the type label empty.
                Assert.Equal(new[] { "证书解析失败，请检查证书文件和密码!" }, WithDialogs(() => Call(form, "skinButton_Analyze_Click")));
                Assert.Equal("", Get<Label>(form, "lbl_certType").Text);

                Get<TextBox>(form, "txt_pfxPasswd").Text = "12345678";
                // This call is not wrapped in WithDialogs, and a modal dialog would block the
                // test, so a successful analysis must open none.
                Call(form, "skinButton_Analyze_Click");
                Assert.Equal("国密SM2证书", Get<Label>(form, "lbl_certType").Text);
                Assert.Contains("Sample SM2 User", Get<Label>(form, "lbl_cert_subject").Text);
                // Taken right before the import, so the check below counts only the container the
                // import adds to the copy.
                int containers = Directory.GetFileSystemEntries(Path.Combine(key, "containers")).Length;
                // Import confirms with exactly one dialog.
                Assert.Equal(new[] { "导入成功!" }, WithDialogs(() => Call(form, "skinButton_importUKey_Click")));
                Assert.Equal(containers + 1, Directory.GetFileSystemEntries(Path.Combine(key, "containers")).Length);
            }
        }

        [Fact]
        public void SignLogForm_ShowsTheFileSignLogWithItsUploadState()
        {
            string id = Guid.NewGuid().ToString();
            // The SQLite cache may already exist. It is created only when absent and deleted
            // afterwards only if this test created it.
            bool existed = ZySignDBCache.IsExistsSqliteDB();
            if (!existed) ZySignDBCache.CreateSqliteDB();
            try
            {
                // A fresh SignId singles out this row among any rows already in the database. The
                // test expects IsActive 2 to show as the uploaded state.
                ZySignDBCache.InsertSignLog(new FileSignLog { SignId = id, FileName = "a.pdf", CertSn = "01", SealCode = "ES-0001", IsActive = 2, SignLocalTime = "2026-12-18 10:00:00" });
                using (var form = new SESealSignLogForm())
                {
                    form.Show();
                    // Single fails if this test's row is missing or appears twice.
                    var row = Get<DataGridView>(form, "dataGridView_file").Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["SignId"].Value == id);
                    Assert.Equal("a.pdf", row.Cells["FileName"].Value);
                    // Uses FormattedValue rather than Value because the grid shows text for the
                    // stored number.
                    Assert.Equal("已上传", row.Cells["IsActive"].FormattedValue);
                }
            }
            finally
            {
                // Removes only the row inserted here; other rows in an existing database stay.
                ZySignDBCache.CleanSignLogCache(id);
                if (!existed) File.Delete(ZySignDBCache.sqlitDBFile);
            }
        }
    }
}
