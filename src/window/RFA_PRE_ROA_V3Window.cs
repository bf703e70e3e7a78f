using System.Windows;
using System.Windows.Interop;
using RealmMgmtManaged.UserManagement;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Window of the RFA V3 screen (RFA_PRE_ROA_V3_UC), which sizes, centers and closes it
    /// </summary>
    public class RFA_PRE_ROA_V3Window : Window
    {
        public RFA_PRE_ROA_V3Window(RMOptions rmOptions, RFAOptions rfaOptions)
        {
            ProxyToQB.LogMessage("RFA_PRE_ROA_V3Window:RFA_PRE_ROA_V3Window is being launched.");
            Content = new RFA_PRE_ROA_V3_UC(rmOptions, rfaOptions);
            // The owner is set through the interop helper, which takes a native handle, so this
            // window stays above the host's main window.
            new WindowInteropHelper(this).Owner = ProxyToQB.GetQBMainWindow();
        }
    }
}
