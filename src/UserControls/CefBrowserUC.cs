using System.Windows.Controls;
using CefSharp.Wpf;

namespace RealmMgmtManaged.UserControls
{
    /// <summary>
    /// Hosts the Chromium browser the realm management pages use when CEF is enabled
    /// </summary>
    public class CefBrowserUC : UserControl
    {
        /// <summary>
        /// One browser is created with the control; GetBrowser always returns that same instance.
        /// </summary>
        private readonly ChromiumWebBrowser browser = new ChromiumWebBrowser();

        public CefBrowserUC()
        {
            Content = browser;
        }

        public ChromiumWebBrowser GetBrowser()
        {
            return browser;
        }
    }
}
