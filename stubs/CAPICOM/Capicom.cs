// Stand-in for the outside library CAPICOM (the COM certificate API), written from the project's
// callers (CertOper.GetMyCertBase64, SESealOper, SESealClient, frmSESealClient): the members they
// use, over .NET's X509Store and X509Certificate2. Collections are 1-based, as in COM.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace CAPICOM
{
    public enum CAPICOM_ENCODING_TYPE { CAPICOM_ENCODE_BASE64 = 0 }

    public enum CAPICOM_STORE_LOCATION { CAPICOM_CURRENT_USER_STORE = 2 }

    public enum CAPICOM_STORE_OPEN_MODE { CAPICOM_STORE_OPEN_READ_WRITE = 1 }

    public class Certificate
    {
        internal X509Certificate2 X509;

        public virtual string SerialNumber => X509.SerialNumber;

        public virtual string SubjectName => X509.Subject;

        /// <summary>Takes a certificate as Base64 (DER, with or without PEM armour and line breaks).</summary>
        public virtual void Import(string EncodedCertificate)
        {
            string b64 = EncodedCertificate.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
            X509 = new X509Certificate2(Convert.FromBase64String(b64));
        }

        /// <summary>Base64 of the DER encoding, broken into lines with CRLF as CAPICOM does.</summary>
        public virtual string Export(CAPICOM_ENCODING_TYPE EncodingType = CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64)
        {
            // EncodingType is ignored and the result is always Base64, unlike CAPICOM, whose
            // Export can also give the binary DER encoding.
            return Convert.ToBase64String(X509.RawData, Base64FormattingOptions.InsertLineBreaks) + "\r\n";
        }
    }

    public class CertificateClass : Certificate { }

    public interface ICertificates
    {
        int Count { get; }
        object this[int Index] { get; }
    }

    public interface ICertificates2 : ICertificates { }

    public class Certificates : ICertificates2
    {
        private readonly List<Certificate> items = new List<Certificate>();

        public virtual int Count => items.Count;

        public virtual object this[int Index] => items[Index - 1];

        public virtual void Add(Certificate pVal) => items.Add(pVal);

        /// <summary>Lets the user pick from a list; a cancelled dialog gives an empty collection.</summary>
        public virtual Certificates Select(string Title = "", string DisplayString = "", bool bMultiSelect = false)
        {
            var picked = new Certificates();
            // The stub builds its own list of subject and serial number, unlike CAPICOM, which
            // shows the Windows certificate selection dialog.
            using (var form = new Form { Text = Title, Width = 520, Height = 320, StartPosition = FormStartPosition.CenterScreen })
            {
                var label = new Label { Text = DisplayString, Dock = DockStyle.Top, Height = 24 };
                var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = bMultiSelect, HideSelection = false };
                list.Columns.Add("Subject", 300);
                list.Columns.Add("Serial", 180);
                foreach (var c in items)
                    list.Items.Add(new ListViewItem(new[] { c.SubjectName, c.SerialNumber }) { Tag = c });
                if (list.Items.Count > 0)
                    list.Items[0].Selected = true;
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);
                form.Controls.Add(list);
                form.Controls.Add(label);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                list.DoubleClick += (s, e) => form.DialogResult = DialogResult.OK;
                if (form.ShowDialog() == DialogResult.OK)
                    foreach (ListViewItem item in list.SelectedItems)
                        picked.Add((Certificate)item.Tag);
            }
            return picked;
        }
    }

    public class CertificatesClass : Certificates { }

    public class Store
    {
        private readonly Certificates certificates = new Certificates();

        public virtual Certificates Certificates => certificates;

        /// <summary>Opens a store of the current user (e.g. "My") and lists its certificates.</summary>
        public virtual void Open(CAPICOM_STORE_LOCATION StoreLocation, string StoreName, CAPICOM_STORE_OPEN_MODE OpenMode)
        {
            // StoreLocation and OpenMode are ignored: the stub always opens the current user's
            // store read-write, unlike CAPICOM, which opens the store at the location and in the
            // mode it is given.
            var store = new X509Store(StoreName, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                foreach (var x in store.Certificates)
                    certificates.Add(new Certificate { X509 = x });
            }
            finally { store.Close(); }
        }
    }
}
