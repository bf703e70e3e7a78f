/*
 * Logs the status, then builds a dock panel with the OK button at the bottom and the message
 * filling the rest. The message is chosen once in the constructor from rfaOptions.rfaStatus, so
 * later changes to the status are not reflected. Pressing OK only invokes _cb, which the owning
 * window uses to close.
 */
using System.Windows;
using System.Windows.Controls;
using RealmMgmtManaged.UserManagement;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// The RFA message for the status reached (education, request sent, grants missing, server error) and an OK button that ends it
    /// </summary>
    public class RFAPopupUserControl : UserControl
    {
        /// <summary>
        /// Invoked with a null check, so OK does nothing when there is no subscriber.
        /// </summary>
        public DelegateRFAPopUpUCComplete _cb;

        public RFAPopupUserControl(RFAOptions rfaOptions)
        {
            ProxyToQB.LogMessage("Request for Access : RFA popup shown for " + rfaOptions.rfaStatus);
            Button okButton = new Button { Content = "OK", Width = 80, Margin = new Thickness(20), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            okButton.Click += (sender, e) => _cb?.Invoke();
            DockPanel panel = new DockPanel();
            // The button is docked before being added, and as the last child the text fills the
            // remaining space because LastChildFill is on by default.
            DockPanel.SetDock(okButton, Dock.Bottom);
            panel.Children.Add(okButton);
            panel.Children.Add(new TextBlock { Text = GetMessage(rfaOptions.rfaStatus), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(20) });
            Content = panel;
        }

        private static string GetMessage(RFAStatus rfaStatus)
        {
            switch (rfaStatus)
            {
                case RFAStatus.SHOW_EDUCATION_POPUP:
                    return "You already have access to this company's Intuit account. To get more access, ask your primary admin.";
                case RFAStatus.SHOW_RFRA_REQUEST_SENT_POPUP:
                    // Reads the static RFAHelper role text and admin email when the control is
                    // built, with the email masked by GetMaskedEmail.
                    return "Your request for access to " + RFAHelper.offeringRoleTextForUI + " was sent to your primary admin " + RFAHelper.GetMaskedEmail(RFAHelper.mmaEmail) + ".";
                case RFAStatus.GRANTS_MISSING_ERROR:
                    return "This company's Intuit account isn't set up for the access you asked for. Ask your primary admin to set it up.";
                // Any status not listed above gets the temporary-error text.
                default:
                    return "The server encountered a temporary error and could not complete your request. Try again later.";
            }
        }
    }
}
