/*
 * Tests Ukey's device lookup, opening, PIN handling, certificate reading, signing, key files, PFX
 * import and licence reading on simulated keys. Keys builds each scenario: it copies the chosen
 * sample key folders into a new temporary folder, names that folder in ZYSESEAL_KEYS, and clears
 * Ukey's static PIN, serial and verification state, so a test can switch keys midway. Answer runs
 * a call while a UI timer acts once on each matching window. MessageBoxes uses Answer to close and
 * record message boxes, and ESealOperTests reuses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Zalriza.Common;
using Zalriza.License;

namespace Security.Tests.License
{
    // Ukey on the simulated keys of libZySESeal.so: copies of the sample keys (bin/keys, made by
    // stubs/native/make_sample_keys.sh) in a fresh folder named by ZYSESEAL_KEYS.
    public class UkeyTests
    {
        const string Pin = "12345678";
        static readonly string SampleKeys = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "keys");

        static string Keys(params string[] names)
        {
            // Each call makes a fresh folder; with no names it stays empty, which the tests treat
            // as no key inserted.
            string dir = Path.Combine(Path.GetTempPath(), "ukeys-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string name in names)
                foreach (string file in Directory.GetFiles(Path.Combine(SampleKeys, name), "*", SearchOption.AllDirectories))
                {
                    // Keeps the path below the sample key folder, so keys/sm2user/containers/x
                    // lands at dir/sm2user/containers/x.
                    string to = Path.Combine(dir, name, file.Substring(Path.Combine(SampleKeys, name).Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(file, to);
                }
            Environment.SetEnvironmentVariable("ZYSESEAL_KEYS", dir);
            // Ukey keeps these in static fields, so without this reset one scenario's PIN and
            // serial would carry into the next.
            Ukey.lastUserPinCode = null;
            Ukey.lastSerialID = null;
            Ukey.hasVerifyPinCode = false;
            return dir;
        }

        // Runs call while a timer answers each modal window that match picks.
        static T Answer<T>(Func<Form, bool> match, Action<Form> act, Func<T> call)
        {
            // This Timer is the Windows Forms one; it ticks on the UI thread while the call's
            // modal window runs its message loop.
            using (var timer = new Timer { Interval = 100 })
            {
                var seen = new HashSet<Form>();
                // seen.Add returns false for a form already handled, so each window is acted on
                // once. ToList copies the list first, because act may close windows.
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Visible && match(f) && seen.Add(f)).ToList().ForEach(act);
                timer.Start();
                return call();
            }
        }

        // Runs call, closing its message boxes and collecting their texts (Mono's MessageBoxForm).
        internal static T MessageBoxes<T>(List<string> texts, Func<T> call) => Answer(f => f.GetType().Name == "MessageBoxForm", f =>
        {
            // Mono's message box keeps its text in the private msgbox_text field; if that field is
            // missing, the null-conditional gives null.
            texts.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f));
            f.Close();
        }, call);

        /// <summary>
        /// Searches nested controls; Single throws unless exactly one control has that name.
        /// </summary>
        static Control Find(Form form, string name) => form.Controls.Find(name, true).Single();

        [Fact]
        public void FindSingleKey_NoKeyAndTwoKeysRefused()
        {
            string csp = "", dev = "";
            Keys();
            // With an empty key folder, lookup does not report one key and the constructor throws
            // ReadError.
            Assert.NotEqual(1, Ukey.GetDevNameOneUKey(ref csp, ref dev));
            Assert.Contains("未检测到UKEY", Assert.Throws<Ukey.ReadError>(() => new Ukey(false)).Message);

            Keys("sm2user", "rsauser");
            var texts = new List<string>();
            // Two keys give a count of 2 and one message box; the constructor then refuses with
            // its own error.
            Assert.Equal(2, MessageBoxes(texts, () => Ukey.GetDevNameOneUKey(ref csp, ref dev)));
            Assert.Equal(new[] { "一次只能插入一个USBKey设备" }, texts);
            Assert.Contains("检测到多个UKEY", Assert.Throws<Ukey.ReadError>(() => new Ukey(false)).Message);

            Keys("sm2user");
            Assert.Equal(1, Ukey.GetDevNameOneUKey(ref csp, ref dev));
            // With exactly one key, the CSP and device names come back through the ref parameters.
            Assert.Equal(new[] { "Longmai mToken GM3000 CSP V1.1", "SimKey-SM2-User" }, new[] { csp, dev });
        }

        [Fact]
        public void OpenByNameAndOnlyKey_ThenClose()
        {
            Keys("sealmaker");
            using (var key = new Ukey("SimKey-SealMaker", "HNCA-HaiTai Cryptographic Service Provider"))
            {
                Assert.True(key.IsOpenDev);
                Assert.True(key.SESealMakeCardIsExist());
                // Close clears IsOpenDev; the using block still disposes the key afterwards.
                key.Close();
                Assert.False(key.IsOpenDev);
            }
            using (var key = new Ukey(true))
                Assert.Equal("SIMKEY0000000003", key.ReadSerialId().TrimEnd('\0'));

            var texts = new List<string>();
            // An unknown device name shows a message box but does not throw; the key comes back
            // unopened.
            using (var key = MessageBoxes(texts, () => new Ukey("NoSuchKey", "HNCA-HaiTai Cryptographic Service Provider")))
                Assert.False(key.IsOpenDev);
            Assert.Equal(new[] { "打开USBKey设备失败" }, texts);
        }

        [Fact]
        public void UserPin_RightWrongLocked_AndChange()
        {
            Keys("sm2user");
            using (var key = new Ukey(true))
            {
                // A wrong PIN returns the tries left, here 5; the right PIN returns 0 and is
                // cached.
                Assert.Equal(5, key.VerifyUserPin("00000000"));
                Assert.Equal(0, key.VerifyUserPin(Pin));
                Assert.Equal(Pin, Ukey.lastUserPinCode);

                uint retry = 0;
                Assert.Equal(0, key.ChangeUserPin(Pin, "abc12345", ref retry));
                // The overload taking only retry opens frmChangePwd, which is answered with the
                // current PIN and a new one typed twice.
                Assert.Equal(0, Answer(f => f is frmChangePwd, f =>
                {
                    Find(f, "txtOldPwd").Text = "abc12345";
                    Find(f, "txtNewPwd").Text = Find(f, "txtNewPwd2").Text = "xyz67890";
                    ((Button)Find(f, "btnOK")).PerformClick();
                }, () => key.ChangeUserPin(ref retry)));
                Assert.Equal(0, key.VerifyUserPin("xyz67890"));
                Assert.True(Ukey.hasVerifyPinCode);

                // The first wrong try returns 5 again, so a correct PIN restores the count. i runs
                // from 6 down to 2, expecting 5, 4, 3, 2 and 1.
                for (int i = 6; i > 1; i--)
                    Assert.Equal(i - 1, key.VerifyUserPin("00000000"));
                // The sixth wrong try spends the last one and locks the PIN.
                Assert.NotEqual(0, key.VerifyUserPin("00000000"));
                // Locked: even the right PIN is refused.
                Assert.NotEqual(0, key.VerifyUserPin("xyz67890"));
                Assert.NotEqual(0, key.ChangeUserPin("xyz67890", "abc12345", ref retry));
                // A locked key reports zero tries left through retry.
                Assert.Equal(0u, retry);
            }
        }

        [Fact]
        public void ChangePin_ThenReadSeal_WithNoPromptNorTrySpent()
        {
            string dir = Keys("sm2user");
            using (var key = new Ukey(true))
            {
                Assert.Equal(0, key.VerifyUserPin(Pin));
                uint retry = 0;
                Assert.Equal(0, key.ChangeUserPin(Pin, "abc12345", ref retry));
                var prompts = new List<Form>();
                byte[] buffer = new byte[8192];
                int len = 0;
                // The read must open no PIN prompt; any prompt that appears is recorded and
                // closed.
                Assert.Equal(0, Answer(f => f is InputPinCodeForm, f => { prompts.Add(f); f.Close(); }, () => key.ReadFileSESeal(buffer, ref len)));
                Assert.Empty(prompts);
                // The retry count in key.ini stays at six, so no try was spent on a stale PIN.
                Assert.Contains("userretries=6", File.ReadAllText(Path.Combine(dir, "sm2user", "key.ini")));
            }
        }

        [Fact]
        public void PinDialog_OpensWhenNoPinCached_AndReachesVerify()
        {
            Keys("sm2user");
            using (var key = new Ukey(true))
            {
                // With no PIN cached, VerifyUserPin(null) opens the PIN window; typing the sample
                // PIN and clicking OK verifies it.
                Assert.Equal(0, Answer(f => f is InputPinCodeForm, f =>
                {
                    Find(f, "txt_passwd").Text = Pin;
                    ((Button)Find(f, "btn_ok")).PerformClick();
                }, () => key.VerifyUserPin(null)));
                Assert.Equal(Pin, Ukey.lastUserPinCode);
            }
        }

        [Fact]
        public void ReadCertificates_AndSignBySm2AndRsa()
        {
            byte[] data = Encoding.UTF8.GetBytes("document to sign"), sig = new byte[512];
            Keys("sm2user");
            using (var key = new Ukey(true))
            {
                Ukey.lastUserPinCode = Pin;
                X509Certificate2 cert = key.ReadCertificate();
                string container = key.ContainerName.ToString();
                Assert.Equal("user-sm2", container);
                // The algorithm type is 2 for this SM2 key and 1 for the RSA key below.
                Assert.Equal(2, key.GetCertAlgType());
                Assert.Equal(Convert.ToBase64String(cert.RawData), key.ReadCertificateBase64());

                // len goes in as the size allowed and comes back as the signature length, so it is
                // reset before the second call.
                uint len = 200;
                Assert.Equal(0, key.SM2Signature(container, data, data.Length, sig, ref len));
                Assert.True(SM2CertOper.VerifySM2(data, sig.Take((int)len).ToArray(), cert.RawData));
                // Changed data must fail verification against the same signature.
                Assert.False(SM2CertOper.VerifySM2(Encoding.UTF8.GetBytes("changed"), sig.Take((int)len).ToArray(), cert.RawData));
                len = 200;
                // UKeySignature on the SM2 key yields a signature that SM2 verification accepts.
                Assert.Equal(0, key.UKeySignature(container, data, data.Length, sig, ref len));
                Assert.True(SM2CertOper.VerifySM2(data, sig.Take((int)len).ToArray(), cert.RawData));
            }
            Keys("rsauser");
            using (var key = new Ukey(true))
            {
                Ukey.lastUserPinCode = Pin;
                X509Certificate2 cert = key.ReadCertificate();
                Assert.Equal(1, key.GetCertAlgType());
                // Here the whole buffer size is offered.
                uint len = (uint)sig.Length;
                Assert.Equal(0, key.UKeySignature(key.ContainerName.ToString(), data, data.Length, sig, ref len));
                Assert.True(CertOper.VerifyRSASign(cert.RawData, data, sig.Take((int)len).ToArray()));
            }
        }

        [Fact]
        public void KeyFiles_SealSealInfoPicture_WriteAndRead()
        {
            Keys("rsauser");
            using (var key = new Ukey(true))
            {
                Ukey.lastUserPinCode = Pin;
                // The RSA user key starts with neither a seal nor a make card.
                Assert.False(key.SESealIsExist());
                Assert.False(key.SESealMakeCardIsExist());
                byte[] seal = { 0x30, 0x03, 0x02, 0x01, 0x07 }, info = Encoding.UTF8.GetBytes("<SealInfo/>"), picture = { 0x89, 0x50, 0x4E, 0x47 };
                Assert.Equal(0, key.WriteFileSESeal(seal));
                Assert.True(key.SESealIsExist());
                byte[] buffer = new byte[1024];
                int len = 0;
                Assert.Equal(0, key.ReadFileSESeal(buffer, ref len));
                // Only the first len bytes of the buffer hold the seal.
                Assert.Equal(seal, buffer.Take(len));

                Assert.Equal(0, key.WriteFileSealInfo(info));
                buffer = new byte[1024];
                // This read returns no length, so only a prefix as long as the written info is
                // compared.
                Assert.Equal(0, key.ReadFileSealInfo(buffer));
                Assert.Equal(info, buffer.Take(info.Length));

                key.WriteBitmap(picture);
                // The picture must come back byte for byte.
                Assert.Equal(picture, key.ReadStampBytes());
            }
        }

        [Fact]
        public void ImportPfx_IntoKey()
        {
            Keys("sm2user");
            string pfx = Path.Combine(SampleKeys, "pfx", "rsauser.pfx");
            using (var key = new Ukey(true))
            {
                Ukey.lastUserPinCode = Pin;
                // Imports the RSA user's PFX into the SM2 key under the container name imported.
                Assert.True(key.ImportPfxCert(pfx, Pin, "imported", true));
                // The imported container's certificate must match the RSA sample key's signing
                // certificate.
                Assert.Equal(File.ReadAllBytes(Path.Combine(SampleKeys, "rsauser", "containers", "user-rsa", "sign.cer")), key.ReadCertificate("imported").RawData);
            }
        }

        [Fact]
        public void Licence_StaysInForce_OnSampleKeys()
        {
            Keys("sm2user");
            using (var key = new Ukey(true))
            {
                Ukey.lastUserPinCode = Pin;
                // The sample key holds no registration: reading it gives null, reading user info
                // throws and no auth file exists.
                Assert.Null(key.ReadFromXml());
                Assert.Throws<Ukey.ReadError>(() => key.ReadUserInfo());
                Assert.False(key.SESealAuthIsExist());
                Assert.Null(key.TryReadFile(12));
                // Even a registration the program writes itself cannot be given a secret, nor pass.
                string xml = "<ZySignature><products><pdf name=\"pdf\" level=\"旗舰版\" validStart=\"\" validEnd=\"\"/></products></ZySignature>";
                Assert.ThrowsAny<Exception>(() => key.GenerateRegXmlSecret(xml));
                Assert.ThrowsAny<Exception>(() => new GxLicence(key.ReadSerialId(), new byte[128], Encoding.UTF8.GetBytes(xml), RegisterInformationFormat.New, ValidateOptions.Offline));
            }
        }
    }
}
