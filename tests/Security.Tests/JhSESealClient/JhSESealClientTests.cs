/*
 * Drives the frmSESealClient main window through its private event handlers, reached by
 * reflection, on a per-test copy of the sample SM2 user key named by ZYSESEAL_KEYS. A shell script
 * makes the sample keys once per process. Each test instance copies the user key, creates its own
 * form and resets Ukey's static PIN cache, and Dispose tears these down. WithDialogs runs a
 * handler while a UI timer answers each modal dialog the handler opens, through an Answer
 * callback. It collects the dialogs' texts, which the tests then compare.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using JhSESealClient;
using Microsoft.Win32;
using Xunit;
using Zalriza.Common;

namespace Security.Tests.JhSESealClient
{
    /// <summary>The main window's jobs, driven through its own handlers on a copy of the sample SM2 key.</summary>
    public class JhSESealClientTests : IDisposable
    {
        const string Pin = "12345678";
        static readonly string Bin = Application.StartupPath;
        /// <summary>
        /// Lazy runs the script only on first use, and every test in the process shares the folder
        /// named by the process id.
        /// </summary>
        static readonly Lazy<string> SampleKeys = new Lazy<string>(() =>
        {
            var dir = Path.Combine(Path.GetTempPath(), "jhsesealclient-keys-" + Process.GetCurrentProcess().Id);
            Run("bash", Path.Combine(Bin, "..", "stubs", "native", "make_sample_keys.sh") + " " + dir);
            return dir;
        });

        readonly string key = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly frmSESealClient form = new frmSESealClient();

        public JhSESealClientTests()
        {
            // key does not exist yet, so cp -r makes it a copy of the sm2user folder itself rather
            // than a folder inside it.
            Run("cp", "-r " + Path.Combine(SampleKeys.Value, "sm2user") + " " + key);
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", key);
            // A fresh key copy with the sample PIN, as at a program start: no PIN remembered (J6 changes it)
            Zalriza.License.Ukey.lastUserPinCode = null;
            Zalriza.License.Ukey.hasVerifyPinCode = false;
        }

        public void Dispose()
        {
            // Disposing a form that the exit test has already disposed does no harm.
            form.Dispose();
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", null);
            Directory.Delete(key, true);
        }

        static void Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Reading standard output to the end before waiting keeps the child from blocking
                // on a full pipe.
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Finds public or private instance fields. For an unknown name GetField gives null and
        /// GetValue throws.
        /// </summary>
        T Get<T>(string name) => (T)typeof(frmSESealClient).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

        void Call(string handler, params object[] args) =>
            typeof(frmSESealClient).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args.Length > 0 ? args : new object[] { null, EventArgs.Empty });

        /// <summary>Shows the list's tab (Mono's ListView selects only once shown) and selects its first row.</summary>
        void Select(string tab, string list)
        {
            Get<TabControl>("skinTabControl1").SelectedTab = Get<TabPage>(tab);
            // Items[0] throws if the list is empty, so the list must already be filled.
            Get<ListView>(list).Items[0].Selected = true;
        }

        /// <summary>Runs act while each dialog it opens is handed once to answer (and closed if it stays open);
        /// returns the dialogs' texts.</summary>
        static List<string> WithDialogs(Action act, Action<Form> answer)
        {
            var seen = new List<string>();
            var ticks = new Dictionary<Form, int>();
            // A Windows Forms timer ticks on the UI thread. While act waits in a dialog's
            // ShowDialog, that dialog's message loop keeps the timer ticking.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the open forms first, because answering or closing a dialog
                    // changes Application.OpenForms during the loop.
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        // Counts ticks per dialog: 0 on first sight, then one more each tick. A
                        // dialog still open at 50 ticks, about five seconds, is closed.
                        ticks[f] = ticks.TryGetValue(f, out int n) ? n + 1 : 0;
                        if (ticks[f] == 0)
                        {
                            // Mono's message boxes keep their text in the private msgbox_text
                            // field; any other dialog is recorded by its title.
                            seen.Add(f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f) as string ?? f.Text);
                            answer(f);
                        }
                        else if (ticks[f] == 50)
                            f.Close();
                    }
                };
                timer.Start();
                act();
            }
            // The using block has disposed the timer, so no dialog is answered after act returns.
            return seen;
        }

        /// <summary>Answers the PIN prompt and the PIN-change dialog with the given PINs; closes any other dialog with result.</summary>
        static Action<Form> Answer(DialogResult result, string pin = Pin, string newPin = null) => f =>
        {
            // Find searches nested controls, so boxes inside panels are filled; dialogs without
            // these boxes are left alone.
            foreach (var box in new[] { "txt_passwd", "txtOldPwd" }.SelectMany(n => f.Controls.Find(n, true)))
                box.Text = pin;
            foreach (var box in new[] { "txtNewPwd", "txtNewPwd2" }.SelectMany(n => f.Controls.Find(n, true)))
                box.Text = newPin;
            // Clicking the dialog's OK button runs its own handler. A dialog with neither button
            // is closed by setting DialogResult to the given result.
            var ok = new[] { "btn_ok", "btnOK" }.SelectMany(n => f.Controls.Find(n, true)).OfType<Button>().FirstOrDefault();
            if (ok != null)
                ok.PerformClick();
            else
                f.DialogResult = result;
        };

        [Fact]
        public void J1_LoadListsTheKeysCertificateAndSeal()
        {
            // After Show the lists and home counters hold what was read from the key.
            form.Show();

            Assert.Equal(1, Get<ListView>("lv_cert").Items.Count);
            Assert.Contains("Sample SM2 User", Get<ListView>("lv_cert").Items[0].Text);
            // Sub-item 6 holds the storage, USBKey for a certificate read from the key.
            Assert.Equal("USBKey", Get<ListView>("lv_cert").Items[0].SubItems[6].Text);
            Assert.Equal(1, Get<ListView>("lv_seseal").Items.Count);
            Assert.Equal("1个", Get<Control>("skinLabel_home_ukey").Text);
        }

        [Fact]
        public void J1_RefreshIconAddsCertificatesOfCertPemFiles()
        {
            // Certificates in .pem files under the Cert folder beside the program are listed as
            // local ones.
            var certDir = Path.Combine(Bin, "Cert");
            Directory.CreateDirectory(certDir);
            var ca = Path.Combine(SampleKeys.Value, "ca", "ca.pem");
            var pem = Path.Combine(certDir, "jhsesealclient-test.pem");
            File.Copy(ca, pem, true);
            try
            {
                // With no key folder named, only the local certificate can be listed, so Single
                // finds it.
                Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", null);
                Call("skinPictureBox7_Click");

                var row = Get<ListView>("lv_cert").Items.Cast<ListViewItem>().Single();
                Assert.Equal(new X509Certificate2(ca).SubjectName.Name, row.Text);
                Assert.Equal("本机", row.SubItems[6].Text);
                Assert.Equal("1个", Get<Control>("skinLabel_home_cert").Text);
            }
            finally
            {
                // Only the copied file is removed; the Cert folder stays.
                File.Delete(pem);
            }
        }

        [Fact]
        public void J2_J3_HomePageShowsTheHolderAndRereadsTheSealPictureFromTheKey()
        {
            // The refresh handler fills the lists and the home page without the form being shown.
            Call("skinPictureBox7_Click");
            var item = (frmSESealClient.CertItem)Get<ComboBox>("cb_home_certowner").SelectedItem;
            Assert.Equal(item.Cert.SerialNumber, Get<Control>("lbl_certsn").Text);
            Assert.Equal("USBKey存储", Get<Control>("lbl_certstorage").Text);
            Assert.Equal(Get<ListView>("lv_seseal").Items[0].Text, Get<Control>("lbl_seseal_name").Text);

            var picture = Get<PictureBox>("pic_sesealimg");
            // Clearing the picture first makes the reread visible.
            picture.Image = null;
            // Any PIN prompt the reread opens is answered with the sample PIN.
            WithDialogs(() => Call("pic_sesealimg_Click"), Answer(DialogResult.OK));
            Assert.NotNull(picture.Image);
        }

        [Fact]
        public void J4_J5_CertificateDetailsDialogAndSealDetailsWindow()
        {
            // Shown first, because Select needs a visible list.
            form.Show();
            Select("tabPageEx_cert", "lv_cert");
            // Double-clicking the certificate row opens exactly one dialog, recorded by its title.
            Assert.Equal(new[] { "证书" }, WithDialogs(() => Call("lv_cert_DoubleClick"), Answer(DialogResult.OK)));

            Select("tabPageEx_seseal", "lv_seseal");
            var sealName = Get<ListView>("lv_seseal").Items[0].Text;
            string shown = null;
            // The seal window is read and closed here; any other dialog goes to Answer.
            var dialogs = WithDialogs(() => Call("lv_seseal_MouseDoubleClick", null, null), f =>
            {
                if (f is Zalriza.SESeal.SESealInfoForm)
                {
                    shown = string.Join("|", f.Controls.Find("txt_make_sesealname", true).Select(c => c.Text));
                    f.Close();
                }
                else
                    Answer(DialogResult.OK)(f);
            });
            // The seal window's title is among the recorded texts, because WithDialogs records a
            // dialog before calling the callback.
            Assert.Contains("电子印章信息", dialogs);
            // shown joins every matching text box, so it equals the name only if exactly one such
            // box exists.
            Assert.Equal(sealName, shown);
        }

        [Fact]
        public void J6_ChangeTheKeyPin()
        {
            // The old PIN is the sample one, and the new PIN goes into both new-PIN boxes.
            var dialogs = WithDialogs(() => Call("toolStripButton14_Click"), Answer(DialogResult.OK, Pin, "abc12345"));
            Assert.Contains("修改密码成功", dialogs);
            // The change is stored in key.ini in the key copy.
            Assert.Contains("userpin=abc12345", File.ReadAllText(Path.Combine(key, "key.ini")));

            // The old PIN now fails, and the message reports the tries left.
            dialogs = WithDialogs(() => Call("toolStripButton14_Click"), Answer(DialogResult.OK, Pin, "abc12345"));
            Assert.Contains(dialogs, d => d.StartsWith("修改密码失败！可重试次数："));
        }

        [Fact]
        public void J7_ProductLicenceCheckReportsAKeyWithoutRegistration()
        {
            // The sample key carries no registration, so reading the user information fails.
            var dialogs = WithDialogs(() => Call("toolStripButton1_Click_1"), Answer(DialogResult.OK));
            Assert.StartsWith("读取用户信息失败", dialogs.Single());

            // Without a key, the check asks for exactly one UKey instead.
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", null);
            Assert.Equal(new[] { "请确认是否插入Ukey，一次只能插入一个UKey设备" }, WithDialogs(() => Call("toolStripButton1_Click_1"), Answer(DialogResult.OK)));
        }

        [Fact]
        public void J8_VersionCheckAgainstTheIniVersionUrl()
        {
            // The ini beside the program supplies the version address and the current version.
            IniHelper.SetIniPath(Path.Combine(Bin, "JhSESealClient.ini"));
            var versionUrl = IniHelper.IniReadValue("SYS", "versionurl");
            var version = IniHelper.IniReadValue("VERSION", "version");
            var status = Get<Control>("skinLabel_server_status");

            Call("skinButton_update_Click");
            // Nothing listens yet, so the first check reports a failed connection.
            Assert.Equal("连接电子公章网失败!", status.Text);

            using (var server = new HttpListener())
            {
                // Keeps only the scheme, host and port with a trailing slash, as HttpListener
                // prefixes need.
                server.Prefixes.Add(new Uri(new Uri(versionUrl), "/").ToString());
                server.Start();
                foreach (var served in new[] { version, "9.9.9" })
                {
                    // Each round registers one callback, so one request is answered per click,
                    // with ini text naming the served version.
                    server.BeginGetContext(r =>
                    {
                        var context = server.EndGetContext(r);
                        var body = Encoding.UTF8.GetBytes("[JhSESealClient]\nversion=" + served + "\n");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }, null);
                    var dialogs = WithDialogs(() => Call("skinButton_update_Click"), Answer(DialogResult.No));
                    // Serving the installed version gives the no-update message; serving 9.9.9
                    // offers the upgrade, which No declines.
                    Assert.Equal(served == version ? "没有可更新的版本!" : "有新版本:9.9.9，是否升级?", dialogs.Single());
                    Assert.Equal("成功连接至电子公章网", status.Text);
                }
            }
        }

        [Fact]
        public void J9_StartWithTheSystemSetsAndClearsTheRunValueAndTheIni()
        {
            // The menu item is passed to the handler as sender.
            var item = Get<ToolStripMenuItem>("开机启动ToolStripMenuItem");
            var ini = Path.Combine(Bin, "JhSESealClient.ini");
            IniHelper.SetIniPath(ini);
            // The machine-wide Run key, read back with Registry.GetValue.
            const string run = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Run";

            // The first click turns start with the system on: the item is checked, the Run value
            // holds the program path and the ini says true.
            WithDialogs(() => Call("开机启动ToolStripMenuItem_Click", item, EventArgs.Empty), Answer(DialogResult.OK));
            Assert.True(item.Checked);
            Assert.Equal(Application.ExecutablePath, Registry.GetValue(run, "SESealClient", null));
            Assert.Equal("true", IniHelper.IniReadValue("SYS", "StartRun"));

            // The second click unchecks the item, removes the Run value and writes false to the
            // ini.
            WithDialogs(() => Call("开机启动ToolStripMenuItem_Click", item, EventArgs.Empty), Answer(DialogResult.OK));
            Assert.False(item.Checked);
            Assert.Null(Registry.GetValue(run, "SESealClient", null));
            Assert.Equal("false", IniHelper.IniReadValue("SYS", "StartRun"));
        }

        [Fact]
        public void J10_EnvironmentCheckWindowListsTheChecks()
        {
            int rows = 0;
            WithDialogs(() => Call("环境监测ToolStripMenuItem_Click"), f =>
            {
                // The environment-check window is read and closed at first sight.
                rows = ((ListView)f.Controls.Find("lsvLocal", true)[0]).Items.Count;
                f.Close();
            });
            // The local check list must hold five rows.
            Assert.Equal(5, rows);
        }

        [Fact]
        public void J11_WebPagesFallBackToTheLocalPagesWhenTheServerIsDown()
        {
            form.Show();
            // With no server reachable, each browser falls back to a page under the local web
            // folder.
            Assert.EndsWith("/web/notice_right.html", Get<MyWebBrowser>("web_notice").Url.AbsolutePath);
            Assert.EndsWith("/web/appcenter_left.html", Get<MyWebBrowser>("web_appcernter_left").Url.AbsolutePath);
            Assert.EndsWith("/web/appcenter_right.html", Get<MyWebBrowser>("web_appcernter_right").Url.AbsolutePath);
        }

        [Fact]
        public void J12_MinimiseBoxToTrayRestoreAndExitWithConfirmation()
        {
            form.Show();
            // Only direct children are searched for the minimise box.
            Button minimise = (Button)form.Controls.Find("box_mini", false).Single();
            minimise.PerformClick();
            // Minimising hides the window and shows the tray icon.
            Assert.False(form.Visible);
            Assert.True(Get<NotifyIcon>("notifyIcon1").Visible);
            Call("显示ToolStripMenuItem_Click");
            Assert.True(form.Visible);

            minimise.PerformClick();
            // Double-clicking the tray icon also restores the window, in the normal state.
            Call("notifyIcon1_MouseDoubleClick", null, null);
            Assert.True(form.Visible);
            Assert.Equal(FormWindowState.Normal, form.WindowState);

            // Declining the exit question keeps the form alive; the other exit item, answered Yes,
            // disposes it.
            Assert.Equal(new[] { "您确定要退出？" }, WithDialogs(() => Call("退出ToolStripMenuItem_Click"), Answer(DialogResult.No)));
            Assert.False(form.IsDisposed);
            WithDialogs(() => Call("toolStripMenuItem1_Click"), Answer(DialogResult.Yes));
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void J13_ChangeSkin()
        {
            form.Show();
            // Skin 2 sets a background image and full opacity.
            Call("SkinTool_Click", Get<ToolStripMenuItem>("SkinTool2"), EventArgs.Empty);
            Assert.NotNull(form.Back);
            Assert.Equal(1, form.Opacity);

            Call("SkinTool_Click", Get<ToolStripMenuItem>("SkinTool1"), EventArgs.Empty);
            // Skin 1 clears the background image, uses a plain colour and moves the check mark to
            // its own item.
            Assert.Null(form.Back);
            Assert.Equal(System.Drawing.Color.FromArgb(63, 176, 215), form.BackColor);
            Assert.True(Get<ToolStripMenuItem>("SkinTool1").Checked);
            Assert.False(Get<ToolStripMenuItem>("SkinTool2").Checked);
        }
    }
}
