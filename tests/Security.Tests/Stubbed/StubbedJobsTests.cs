/*
 * Runs jobs of the common library end to end: picking a certificate from the CurrentUser My store,
 * registering and identifying fingers through a reader simulated by a folder of template files,
 * reading and stamping generated PDFs, and a licence-decoding form. Shared helpers give each test
 * a new temp folder, pump messages while waiting for background work, and answer a modal window
 * from a timer by its title. WithStore swaps the store's whole contents for one test and puts them
 * back in finally. WithFingerForm fails the test if the form shows an error box. xUnit runs the
 * tests of one class one after another, so their windows never overlap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalriza.Common;
using Zalriza.Common.AuthControl;
using Zalriza.Common.Pdf;

namespace Security.Tests.Stubbed
{
    // Jobs of Zalriza.Common that run through the stand-ins CAPICOM, libzkfpcsharp, Spire.Pdf and PDFNet, and
    // through the native licence decoder. One class, so that its windows never run side by side.
    public class StubbedJobsTests
    {
        /// <summary>
        /// Base64 DER of the certificate placed in the store; the pick result must return exactly
        /// this text as CertRawData.
        /// </summary>
        const string StoreCert = "MIIBiTCCAS+gAwIBAgIULtCDD9qTKpTK6KDQl9S4qfB7ESIwCgYIKoZIzj0EAwIwGjEYMBYGA1UEAwwPU3RvcmUgUGljayBUZXN0MB4XDTI2MTIxODEwNTQyN1oXDTM2MTIxNTEwNTQyN1owGjEYMBYGA1UEAwwPU3RvcmUgUGljayBUZXN0MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEWXcGwasnztxw62ubmaGRMEDJPRCyDyawtUb2iuBUhxrjldv+TAIq/4SeZ9Ua/geeL4LSO6P+2NY0ngfQsCCWi6NTMFEwHQYDVR0OBBYEFOFjYMwjZlkcjb7oILnSd+xAYSZuMB8GA1UdIwQYMBaAFOFjYMwjZlkcjb7oILnSd+xAYSZuMA8GA1UdEwEB/wQFMAMBAf8wCgYIKoZIzj0EAwIDSAAwRQIhANuqZDTAkJ2Bz+157z8t/BZqeDPQ5B+WO/bQjQSkqgo5AiBN5AIYDObUbFdJ/7/MiJ+KJ0xD9PWRsvB48f45k0FJIw==";

        static string NewDir()
        {
            // The GUID in the name keeps each test's files apart.
            string dir = Path.Combine(Path.GetTempPath(), "stubbed-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static void WaitFor(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            // Polls for up to 15 seconds and pumps messages so that timers and form events on this
            // thread keep running. The final Assert fails the test if done never became true.
            while (!done() && watch.ElapsedMilliseconds < 15000)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        // Runs call while a timer answers the modal window titled title.
        static string WithDialog(string title, Action<Form> answer, Func<string> call)
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Matches the title exactly and takes the first visible window that has it.
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                    // The timer stops before answering, so the window is answered once and any
                    // later window with the same title is not answered at all.
                    if (form != null) { timer.Stop(); answer(form); }
                };
                timer.Start();
                // The value is returned from inside the using, so the timer is disposed only after
                // call has finished.
                return call();
            }
        }

        // Runs body with the current user's "My" store holding only the given certificates.
        static void WithStore(X509Certificate2[] certs, Action body)
        {
            // Works on the real store of the user running the tests.
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // A snapshot of everything present before the test, so it can be put back afterwards.
            var kept = store.Certificates.Cast<X509Certificate2>().ToList();
            try
            {
                // The store then holds only certs, so the picker lists just those, and none in the
                // empty case.
                kept.ForEach(store.Remove);
                certs.ToList().ForEach(store.Add);
                body();
            }
            finally
            {
                // Runs even if body fails: the test's certificates are removed and the earlier
                // ones are added back.
                certs.ToList().ForEach(store.Remove);
                kept.ForEach(store.Add);
                store.Close();
            }
        }

        [Fact]
        public void CertStorePick_ReturnsChosenCertificate_OrCancel()
        {
            var cert = new X509Certificate2(Convert.FromBase64String(StoreCert));
            WithStore(new[] { cert }, () =>
            {
                // Clicking the dialog's accept button returns the only certificate in the store as
                // JSON, with Code 0, its serial, its subject and its base64 raw data.
                string json = WithDialog("选择证书", f => ((Button)f.AcceptButton).PerformClick(), CertOper.GetMyCertBase64);
                Assert.Contains("\"Code\":0", json);
                Assert.Contains("\"CertSN\":\"" + cert.SerialNumber + "\"", json);
                Assert.Contains("CN=Store Pick Test", json);
                Assert.Contains("\"CertRawData\":\"" + StoreCert + "\"", json);

                // The cancel button gives a cancellation message instead of a certificate.
                json = WithDialog("选择证书", f => ((Button)f.CancelButton).PerformClick(), CertOper.GetMyCertBase64);
                Assert.Contains("用户取消操作", json);
            });
        }

        [Fact]
        public void CertStorePick_EmptyStoreGivesNoCertificateMessage()
        {
            // Called without a dialog handler, so it must return without showing any window; the
            // whole JSON text with Code -1 is compared.
            WithStore(new X509Certificate2[0], () => Assert.Equal("{\"Code\":-1, \"Reason\":\"本地没有可用证书\"}", CertOper.GetMyCertBase64()));
        }

        // One finger press on the simulated reader: a template file (written whole, then renamed).
        static void Press(string reader, string name, byte[] template)
        {
            // The .part name is not a .tpl name, so the template name appears only once the file
            // is complete.
            string tmp = Path.Combine(reader, name + ".part");
            File.WriteAllBytes(tmp, template);
            File.Move(tmp, Path.Combine(reader, name + ".tpl"));
        }

        static void WithFingerForm(bool register, string db, Action<FingerIdentifyFrm> body)
        {
            // Set from the timer tick and checked after the form is closed.
            bool messageBox = false;
            using (var guard = new System.Windows.Forms.Timer { Interval = 200 })
            using (var form = new FingerIdentifyFrm { IsRegister = register, dataBasePath = db })
            {
                // An error message box of the form is closed and fails the test instead of waiting.
                guard.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList().ForEach(f => { messageBox = true; f.Close(); });
                // Started before the form is shown, so an error box raised during loading is also
                // caught.
                guard.Start();
                form.Show();
                // Lets the form finish loading before body starts pressing.
                Application.DoEvents();
                body(form);
                // Closed inside the using, so the next run gets a new form on the same database.
                form.Close();
            }
            // Checked after cleanup, so the form and timer are disposed even when this assertion
            // fails.
            Assert.False(messageBox);
        }

        [Fact]
        public void Fingerprint_DeviceCheck_RegisterThenIdentify()
        {
            string dir = NewDir(), reader = Path.Combine(dir, "reader"), db = Path.Combine(dir, "finger.db");
            // Before the folder exists the check returns 0, and after it is created it returns 1,
            // so the device counts as present exactly when the folder exists.
            Environment.SetEnvironmentVariable("ZKFP_READER_DIR", reader);
            Assert.Equal(0, FingerDev.IsHasFingerDevice());
            Directory.CreateDirectory(reader);
            Assert.Equal(1, FingerDev.IsHasFingerDevice());
            byte[] finger = { 7, 1, 2, 3, 4, 5, 6 }, other = { 9, 9, 9 };

            // The first login run creates the encrypted template store.
            WithFingerForm(false, db, form => { });
            // A login run with no presses only has to create the database file.
            Assert.True(File.Exists(db));

            WithFingerForm(true, db, form =>
            {
                // A different finger in between is dropped; three presses of one finger register it.
                Press(reader, "1", finger);
                Press(reader, "2", other);
                Press(reader, "3", finger);
                Press(reader, "4", finger);
                // The run is done when every press file has been consumed and fingerBase64 is set.
                WaitFor(() => !Directory.EnumerateFiles(reader).Any() && form.fingerBase64 != "");
                // Only the leading bytes are compared, and they must be finger's, which shows the
                // odd press of other was not used.
                Assert.Equal(finger, Convert.FromBase64String(form.fingerBase64).Take(finger.Length));
            });

            WithFingerForm(false, db, form =>
            {
                Press(reader, "5", finger);
                // Identifying the registered finger reports the first registration as user "1".
                WaitFor(() => form.userid != "");
                Assert.Equal("1", form.userid);
                // An unknown finger clears both userid and fingerBase64 once its file has been
                // taken.
                Press(reader, "6", other);
                WaitFor(() => !Directory.EnumerateFiles(reader).Any() && form.userid == "" && form.fingerBase64 == "");
            });

            // A second finger registered in a later run is saved beside the first and identified.
            WithFingerForm(true, db, form =>
            {
                // Three presses of other in a new run register it as a second entry in the same
                // database.
                foreach (var name in new[] { "7", "8", "9" }) Press(reader, name, other);
                WaitFor(() => !Directory.EnumerateFiles(reader).Any() && form.fingerBase64 != "");
            });
            WithFingerForm(false, db, form =>
            {
                Press(reader, "10", other);
                // The later login run identifies it; any non-empty id passes.
                WaitFor(() => form.userid != "");
            });
        }

        // A small PDF with the given page count and a title, written with a correct cross-reference table.
        static string WritePdf(string dir, int pages)
        {
            // Objects are numbered from 1 in list order: catalog 1, page tree 2, info 3, and the
            // pages from 4, which is why Kids starts at 4.
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(4, pages).Select(n => n + " 0 R")) + "] /Count " + pages + " >>",
                "<< /Title (Sample) /Author (Tester) >>",
            };
            // Every page has the same 595 by 842 point MediaBox, the size the read test expects.
            objects.AddRange(Enumerable.Repeat("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>", pages));
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                // Each offset is recorded before its object is appended. The lengths count as byte
                // offsets only because the text is ASCII, one byte per character.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            // The table has one entry more than there are objects, with entry 0 as the head of the
            // free list; each offset is padded to ten digits.
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10")).Append(" 00000 n \n"));
            // startxref holds the byte offset of the xref keyword. With 2 pages there are 5
            // objects, Kids is [4 0 R 5 0 R] and Size is 6.
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R /Info 3 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            string path = Path.Combine(dir, "in.pdf");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
            return path;
        }

        /// <summary>
        /// Counts occurrences of /Subtype /Image in the raw file text, allowing any whitespace
        /// between the two names.
        /// </summary>
        static int ImageCount(string pdf) => Regex.Matches(File.ReadAllText(pdf, Encoding.ASCII), @"/Subtype\s*/Image").Count;

        [Fact]
        public void PdfInfoAndPageCount_SpireAndPdfTron()
        {
            string dir = NewDir(), pdf = WritePdf(dir, 2);
            // Title and Author come from object 3, the size from the MediaBox and the version from
            // the %PDF-1.4 header.
            PdfInfo info = SpirePdfOper.GetPdfInfo(pdf);
            Assert.Equal(new object[] { "Sample", "Tester", 2, 595f, 842f, "Version1_4" },
                new object[] { info.Title, info.Author, info.PageCount, info.Width, info.Height, info.Version });
            // The JSON from the image conversion must report both pages.
            Assert.Contains("\"PageCount\":2}", PdfTronOper.ConvertPdfToImage(pdf, Path.Combine(dir, "img")));
        }

        [Fact]
        public void PdfStampImage_OnePageAndEveryPage_PageOutOfRangeRefused()
        {
            string dir = NewDir(), pdf = WritePdf(dir, 2), one = Path.Combine(dir, "one.pdf"), all = Path.Combine(dir, "all.pdf"), png = Path.Combine(dir, "seal.png");
            using (var seal = new Bitmap(30, 30, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(seal))
                    g.Clear(Color.Red);
                seal.Save(png);
                // Page indexes here count from 0: index 1 puts the seal on the second page, and
                // index 2 lies past the end of a two-page file, so that call returns false and
                // writes no file.
                Assert.True(SpirePdfOper.PDFWatermarkSeal(pdf, one, seal, 1, 40, 40, 100, 10));
                Assert.False(SpirePdfOper.PDFWatermarkSeal(pdf, Path.Combine(dir, "none.pdf"), seal, 2, 40, 40, 100, 100));
            }
            Assert.Equal(1, ImageCount(one));
            // left is the x of the seal's corner, top its distance from the top of the page
            using (var doc = UglyToad.PdfPig.PdfDocument.Open(one))
            {
                // PdfPig numbers pages from 1, so page 2 is the page stamped with index 1.
                var bounds = doc.GetPage(2).GetImages().Single().Bounds;
                // With top 100 and left 10, the image's left edge sits at x 10 and its top at 842
                // minus 100, because PDF coordinates count up from the bottom of the page.
                Assert.Equal((10d, 842d - 100), (bounds.Left, bounds.Top));
            }
            // Stamping keeps the page count.
            Assert.Equal(2, SpirePdfOper.GetPdfInfo(one).PageCount);
            // With an image file path, the watermark goes on every page: one image per page, two
            // in all.
            Assert.True(SpirePdfOper.PDFWatermark(pdf, all, png, 10, 10));
            Assert.Equal(2, ImageCount(all));
            Assert.False(File.Exists(Path.Combine(dir, "none.pdf")));
        }

        [Fact]
        public void LicenceCodeForm_IsRefusedByDecoder()
        {
            using (var form = new ZyAuthControlForm())
            {
                form.Show();
                Application.DoEvents();
                Control Find(string name) => form.Controls.Find(name, true).Single();
                ((Button)Find("btn_createuuid")).PerformClick();
                // A generated serial is 36 characters long, the length of a GUID string with
                // hyphens.
                Assert.Equal(36, Find("txt_serialID").Text.Length);
                // Plain base64 of a licence XML that names a company and a user.
                Find("txt_authInfo").Text = Convert.ToBase64String(Encoding.UTF8.GetBytes("<License><Company>ACME</Company><UserName>Bob</UserName></License>"));
                // Field texts from before decoding, kept to show that the decoder leaves them
                // unchanged.
                string[] before = { Find("txt_company").Text, Find("txt_username").Text };
                ((Button)Find("btn_decoder")).PerformClick();
                // Refusal means the fields keep their earlier values, and the next check makes
                // sure those values were not already ACME.
                Assert.Equal(before, new[] { Find("txt_company").Text, Find("txt_username").Text });
                Assert.NotEqual("ACME", before[0]);
                form.Close();
            }
        }
    }
}
