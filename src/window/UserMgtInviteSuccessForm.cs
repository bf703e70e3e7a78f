using System.Windows;
using RealmMgmtManaged.UserControls;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// User management invite success page, shown in the CEF browser
    /// </summary>
    public class UserMgtInviteSuccessForm : Window
    {
        /// <summary>
        /// Public so callers can drive the browser, which is also the window's only content.
        /// </summary>
        public CefBrowserUC CefBrowserUC = new CefBrowserUC();

        public UserMgtInviteSuccessForm()
        {
            Content = CefBrowserUC;
        }
    }
}
