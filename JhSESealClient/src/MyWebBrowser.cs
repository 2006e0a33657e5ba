using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace JhSESealClient
{
    /// <summary>
    /// WebBrowser that reports a page it cannot load through NavigateError (as IE's NavigateError event does):
    /// StatusCode is the HTTP status, or INET_E_RESOURCE_NOT_FOUND when the server cannot be reached.
    /// The check is made here, so the pages' fall-back also runs where the browser engine shows nothing (Mono).
    /// </summary>
    public class MyWebBrowser : WebBrowser
    {
        public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);

        public event WebBrowserNavigateErrorEventHandler NavigateError;

        const int INET_E_RESOURCE_NOT_FOUND = unchecked((int)0x800C0005);
        const int INET_E_OBJECT_NOT_FOUND = unchecked((int)0x800C0006);

        private Uri requestedUrl;

        /// <summary>The page shown; where the engine shows none (Mono), the page last asked for.</summary>
        public new Uri Url
        {
            get { return base.Url ?? requestedUrl; }
            set { base.Url = value; requestedUrl = value; CheckPage(value); }
        }

        public new void Navigate(string urlString)
        {
            base.Navigate(urlString);
            requestedUrl = new Uri(urlString);
            CheckPage(requestedUrl);
        }

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            NavigateError?.Invoke(this, e);
        }

        private void CheckPage(Uri url)
        {
            int status = 0;
            if (url == null || !url.IsAbsoluteUri)
            {
                return;
            }
            if (url.IsFile)
            {
                status = File.Exists(url.LocalPath) ? 0 : INET_E_OBJECT_NOT_FOUND;
            }
            else
            {
                try
                {
                    var request = WebRequest.Create(url);
                    request.Timeout = 5000;
                    request.GetResponse().Close();
                }
                catch (WebException ex)
                {
                    var response = ex.Response as HttpWebResponse;
                    status = response != null ? (int)response.StatusCode : INET_E_RESOURCE_NOT_FOUND;
                }
            }
            if (status != 0)
            {
                OnNavigateError(new WebBrowserNavigateErrorEventArgs(status));
            }
        }
    }

    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        public WebBrowserNavigateErrorEventArgs(int statusCode)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
