using System.Windows;
using System.Windows.Controls;
using RealmMgmtManaged.UserControls;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Browser of the re-login and RFA V3 screens: the web browser, or the CEF browser when CEF is enabled
    /// </summary>
    public class ReLoginWebBrowserControl : UserControl
    {
        public WebBrowser webBrowser = new WebBrowser();
        /// <summary>
        /// Both browsers share one grid cell. CEF starts collapsed, so the WebBrowser is visible
        /// until the visibility is switched.
        /// </summary>
        public CefBrowserUC CefBrowserUC = new CefBrowserUC { Visibility = Visibility.Collapsed };

        public ReLoginWebBrowserControl()
        {
            Grid grid = new Grid();
            grid.Children.Add(webBrowser);
            grid.Children.Add(CefBrowserUC);
            Content = grid;
        }
    }
}
