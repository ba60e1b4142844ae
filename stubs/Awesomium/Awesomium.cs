// Stands in for the Awesomium browser engine (a renderer, not served by the package registry): a plain
// WPF control that fetches the address it is given (HTTP or file URI), follows redirects, shows the
// page's text and reports the final address, which is all the sign-in window (webBrowser) uses.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Awesomium.Core
{
    public class UrlEventArgs : EventArgs
    {
        public UrlEventArgs(Uri url) { Url = url; }
        public Uri Url { get; private set; }
    }

    public delegate void UrlEventHandler(object sender, UrlEventArgs e);
}

namespace Awesomium.Windows.Controls
{
    public class WebControl : ContentControl
    {
        private Uri source;

        /// <summary>Raised on the control's thread when a load has ended, with the address it ended at.</summary>
        public event Awesomium.Core.UrlEventHandler AddressChanged;

        /// <summary>Setting it loads the address in the background.</summary>
        public Uri Source
        {
            get { return source; }
            set { source = value; Task.Run(() => load(value)); }
        }

        private void load(Uri address)
        {
            Uri final = address;
            string text;
            try
            {
                using (WebResponse response = WebRequest.Create(address).GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    final = response.ResponseUri;
                    text = reader.ReadToEnd();
                }
            }
            catch (WebException ex) when (ex.Response != null) { final = ex.Response.ResponseUri; text = ex.Message; }
            catch (Exception ex) { text = ex.Message; }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                source = final;
                Content = text;
                if (AddressChanged != null) AddressChanged(this, new Awesomium.Core.UrlEventArgs(final));
            }));
        }
    }
}
