using System;
using System.Windows.Forms;

namespace CynoNo.Authentication
{
    /// <summary>
    /// A dialog with a browser that shows the service's sign-in page. When the page sends the
    /// browser to the redirect address, the navigation is cancelled, its query is kept in the
    /// response and the dialog closes with OK; closing the window otherwise gives Cancel.
    /// </summary>
    public class AuthenticationWebView : Form
    {
        private readonly WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill };
        private OAuthOptions options;
        private OAuthResponse response;

        public AuthenticationWebView()
        {
            Width = 800;
            Height = 600;
            StartPosition = FormStartPosition.CenterScreen;
            browser.Navigating += OnNavigating;
            Controls.Add(browser);
        }

        public DialogResult Authenticate(OAuthOptions options, OAuthResponse response)
        {
            this.options = options;
            this.response = response;
            DialogResult = DialogResult.Cancel;
            browser.Navigate(options.authenticationURL);
            return ShowDialog();
        }

        private void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            string address = e.Url.OriginalString;
            if (!address.StartsWith(options.redirectURL, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            e.Cancel = true;
            int queryStart = address.IndexOf('?');
            if (queryStart >= 0)
            {
                foreach (string pair in address.Substring(queryStart + 1).Split('&'))
                {
                    if (pair.Length == 0)
                    {
                        continue;
                    }
                    string[] parts = pair.Split(new[] { '=' }, 2);
                    response.redirectParams[Uri.UnescapeDataString(parts[0])] =
                        parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
