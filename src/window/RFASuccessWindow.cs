using System.Windows;
using System.Windows.Interop;
using RealmMgmtManaged.UserManagement;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Window of the RFA success / consent page (RFASuccess_UC), owned by the QuickBooks main window
    /// </summary>
    public class RFASuccessWindow : Window
    {
        public RFASuccessWindow(RFAOptions options)
        {
            ProxyToQB.LogMessage("RFASuccessWindow:RFASuccessWindow is being launched.");
            Width = 600;
            Height = 560;
            Content = new RFASuccess_UC(options);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Owning it by the QuickBooks main window keeps it in front of that window while open.
            new WindowInteropHelper(this).Owner = ProxyToQB.GetQBMainWindow();
        }
    }
}
