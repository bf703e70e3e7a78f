/*
 * Hosts a PREROA_ROAUC built from the RFA options and subscribes to its sign-in callback. On
 * success it marks the sign-in, clears the control's manual-close flag, runs ValidateAndSendRFA
 * and closes itself. The Closed handler then shows the result popup, but only after a successful
 * sign-in.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using RealmMgmtManaged.UserManagement;
using RealmMgmtManaged.Utils;
using SetUp.Utils;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Window of the RFA sign-in prompt (PREROA_ROAUC in RFA mode): once the user signs in, it closes and the RFA runs
    /// </summary>
    public class PREROAROAWindow : Window
    {
        private readonly RFAOptions rfaOptions;
        private readonly PREROA_ROAUC preRoaUC;
        private bool signedIn = false;

        public PREROAROAWindow(RFAOptions rfaOptions)
        {
            ProxyToQB.LogMessage("PREROAROAWindow:PREROAROAWindow is being launched.");
            this.rfaOptions = rfaOptions;
            // The options' show flag, page URL and source, the last as a string, become the
            // control's RMOptions.
            preRoaUC = new PREROA_ROAUC(new RMOptions(rfaOptions.ShowRFAPreROA, rfaOptions.rfaPreROAUrl, rfaOptions.source.ToString()), rfaOptions);
            preRoaUC._cb += onSignInComplete;
            Content = preRoaUC;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The owner is set as a native handle so the window stays above the main window it
            // belongs to.
            new WindowInteropHelper(this).Owner = ProxyToQB.GetQBMainWindow();
            Closed += Window_Closed;
        }

        private void onSignInComplete(RoaStatus status)
        {
            ProxyToQB.LogMessage("PREROAROAWindow: sign in returned " + status);
            if (status == RoaStatus.Success || status == RoaStatus.KpiReenabled)
            {
                signedIn = true;
                // Marks the close that follows as not done by the user.
                preRoaUC.bUserClosedManually = false;
                RFAUtils.ValidateAndSendRFA(rfaOptions);
                Close();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing without a successful sign-in shows nothing.
            if (signedIn)
            {
                new RFAPopUpViewer().ShowRFAPopUpMessage(rfaOptions);
            }
        }
    }
}
