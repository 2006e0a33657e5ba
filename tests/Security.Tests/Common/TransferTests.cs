/*
 * Drives two transfer windows against a loopback HttpListener. FileDownloadFrm fetches an update
 * list and a file and records the update in conf.config; frmUpload posts a multipart form whose
 * body the server records. Serve answers from a path table on a background task, and Field reads
 * the forms' private controls by reflection. PumpUntil runs the message loop so that posted
 * download events reach the form. Each test changes the current directory, then restores it,
 * closes the listener and deletes its files in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zalriza.Common;

namespace Security.Tests.Common
{
    public class TransferTests
    {
        // Answers each request from the table (path -> body) until closed; the request bodies are kept.
        static HttpListener Serve(string prefix, Dictionary<string, string> pages, List<string> posted)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                // GetContext throws once Close stops the listener, which ends this loop and the
                // task.
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch (Exception) { return; }
                    // Every request body is read and recorded before the answer, even for paths
                    // that get 404.
                    posted.Add(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    string body;
                    // When the lookup fails, body stays null, so an unknown path gets 404 with an
                    // empty body.
                    ctx.Response.StatusCode = pages.TryGetValue(ctx.Request.Url.AbsolutePath, out body) ? 200 : 404;
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// Reads a private instance field. For an unknown name GetField returns null, so the call
        /// throws rather than giving a default.
        /// </summary>
        static T Field<T>(object form, string name) => (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        // Hands the download's events to the form's thread, as the program's own message loop does (Mono's WindowsFormsSynchronizationContext
        // posts to the thread that made the first control, which under xunit may be another test's thread).
        sealed class FormContext : SynchronizationContext
        {
            readonly Control form;
            public FormContext(Control form) { this.form = form; }
            public override void Post(SendOrPostCallback d, object state) => form.BeginInvoke(d, state);
        }

        static void PumpUntil(Func<bool> done)
        {
            // Waits at most 200 rounds of 50 ms, about ten seconds, and returns silently on
            // timeout, leaving the asserts that follow to fail.
            for (int i = 0; i < 200 && !done(); i++) { Application.DoEvents(); Thread.Sleep(50); }
        }

        [Fact]
        public void FileDownload_UpdatesCheckedProjectWithProgressFromLoopbackServer()
        {
            string dir = Application.StartupPath, cwd = Environment.CurrentDirectory, conf = Path.Combine(dir, "conf.config"), target = Path.Combine(dir, "sample-update.txt");
            // The configuration points Url at the loopback server and lists one project with key
            // Sample.
            File.WriteAllText(conf, "<configuration><appSettings><add key=\"Url\" value=\"http://127.0.0.1:18081/\" /></appSettings>"
                + "<project name=\"SampleUpdateProject\" key=\"Sample\" lastUpdateDate=\"\" updateXml=\"\" /></configuration>");
            // Serves the update list, the file it names and the update-time document; any other
            // path the form asks for gets 404.
            var pages = new Dictionary<string, string>
            {
                { "/FileDownload/SampleUpdate.xml", "<UpdateFiles><UpdateFileList><UpdateFile>sample-update.txt</UpdateFile></UpdateFileList></UpdateFiles>" },
                { "/FileDownload/Sample/sample-update.txt", "new version" },
                { "/FileDownload/FileDownload.xml", "<FileDownload><UpdateTime Date=\"2026-12-18\" /></FileDownload>" },
            };
            var listener = Serve("http://127.0.0.1:18081/", pages, new List<string>());
            // The test runs in the startup folder, where conf.config and the target file are
            // written; finally restores the previous folder.
            Environment.CurrentDirectory = dir;
            var previous = SynchronizationContext.Current;
            try
            {
                using (var form = new FileDownloadFrm())
                {
                    form.Show();
                    // Installed after Show, because BeginInvoke needs the form's window handle to
                    // exist.
                    SynchronizationContext.SetSynchronizationContext(new FormContext(form));
                    form.Controls.OfType<CheckBox>().Single(c => c.Name == "cb_Sample").Checked = true;
                    Field<Button>(form, "btn_down").PerformClick();
                    // The download runs asynchronously. Pumping lets its posted events run on this
                    // thread until conf.config gains the UpDate entry.
                    PumpUntil(() => File.ReadAllText(conf).Contains("UpDate"));
                    Assert.Equal("new version", File.ReadAllText(target));
                    Assert.Contains("<add key=\"UpDate\" value=\"2026-12-18\" />", File.ReadAllText(conf));
                    // The progress bar must have reached 100 once the download is recorded.
                    Assert.Equal(100, Field<ProgressBar>(form, "progressBar1").Value);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                Environment.CurrentDirectory = cwd;
                listener.Close();
                File.Delete(conf);
                File.Delete(target);
                // Removes the folder the download may have created under the startup folder.
                if (Directory.Exists(Path.Combine(dir, "FileDownload"))) Directory.Delete(Path.Combine(dir, "FileDownload"), true);
            }
        }

        [Fact]
        public void Upload_FormPostsMultipartFieldsAndShowsReply()
        {
            // The reply goes to c:\response.text, which Mono maps to c:/response.text below the current directory (the form makes the folder).
            string cwd = Environment.CurrentDirectory, dir = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            string file = Path.Combine(dir, "avatar.png");
            File.WriteAllText(file, "avatar bytes");
            var posted = new List<string>();
            // Listens on port 80 under /UploadData/; the table holds the reply text for the upload
            // page.
            var listener = Serve("http://localhost:80/UploadData/", new Dictionary<string, string> { { "/UploadData/UploadAvatar.aspx", "已上传" } }, posted);
            try
            {
                using (var form = new frmUpload())
                {
                    form.Show();
                    Field<TextBox>(form, "txtAmigoToken").Text = "token-1";
                    Field<TextBox>(form, "txtFilename").Text = "avatar.png";
                    Field<TextBox>(form, "txtFileData").Text = file;
                    Field<Button>(form, "btnUpload").PerformClick();
                    // The reply is already in txtResponse when the click returns, with no pumping.
                    Assert.Equal("已上传", Field<TextBox>(form, "txtResponse").Text);
                }
                // The reply file is read after the form is disposed, so it outlives the form.
                Assert.Equal("已上传", File.ReadAllText(Path.Combine(dir, "c:", "response.text")));
                // Single requires that exactly one request reached the server.
                string body = posted.Single();
                // Each part needs its name header, a blank line, the value and CRLF. The file part
                // carries the full path from txtFileData and the octet-stream type.
                Assert.Contains("name=\"FileName\"\r\n\r\navatar.png\r\n", body);
                Assert.Contains("name=\"AmigoToken\"\r\n\r\ntoken-1\r\n", body);
                Assert.Contains("name=\"FileData\"; filename=\"" + file + "\"\r\nContent-Type: application/octet-stream\r\n\r\navatar bytes\r\n", body);
            }
            finally
            {
                listener.Close();
                Environment.CurrentDirectory = cwd;
                // Removes the temporary folder, including the c: folder made for the reply file.
                Directory.Delete(dir, true);
            }
        }
    }
}
