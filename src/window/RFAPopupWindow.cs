using System.Windows;
using System.Windows.Interop;
using RealmMgmtManaged.UserManagement;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Window of an RFA message (RFAPopupUserControl); it closes when the user dismisses the message
    /// </summary>
    public class RFAPopupWindow : Window
    {
        public RFAPopupWindow(RFAOptions options)
        {
            ProxyToQB.LogMessage("RFAPopupWindow:RFAPopupWindow is being launched for " + options.rfaStatus);
            Width = 480;
            Height = 240;
            RFAPopupUserControl popup = new RFAPopupUserControl(options);
            // Clicking OK in the message closes this window.
            popup._cb += Close;
            Content = popup;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Setting the native owner keeps this window in front of the QuickBooks main window
            // while it is open.
            new WindowInteropHelper(this).Owner = ProxyToQB.GetQBMainWindow();
        }
    }
}
