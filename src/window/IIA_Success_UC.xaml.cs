/*
 * Shows a web page for the IIA success step of a request-for-access flow and decides, when its
 * window closes, whether to send the access request. The page calls in through IIAServerScripts,
 * which sets the send flags and then either closes the window or, in the AppShell workflow, calls
 * callBack. Outside AppShell, Window_Closing may confirm a manual close, then sends the request if
 * flagged, and Window_Closed shows the result popup.
 */
using RealmMgmtManaged.UserManagement;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using ManagedCommon.Utils.Tracing;
using ManagedCommon.Model;


using System.Security.Permissions;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Interaction logic for IIA_Success_UC.xaml
    /// </summary>
    public partial class IIA_Success_UC : UserControl
    {
        /// <summary>
        /// Invoked only by callBack, with rfaOpts, after any send; when null it is skipped.
        /// </summary>
        public DelegateRFARequestSendComplete _cb = null;
        /// <summary>
        /// Set in Loaded; until then it is null, so the scripting object's close calls do nothing.
        /// </summary>
        public Window windowHandleForUC = null;
        public RFAOptions rfaOpts;
        /// <summary>
        /// Window_Closing sends only when this is true and the status is SEND_RFA_REQUEST, then
        /// clears it so a later Closing does not send again.
        /// </summary>
        public bool canStartRFA = false;

        private string MessageBoxTitle = "Intuit Account";

        /// <summary>
        /// Only a true value triggers the hydrated-session confirmation prompt.
        /// </summary>
        public bool bUserClosedManually = true;

        /// <summary>
        /// Set after a send attempt, whether it succeeded or failed, and read by Window_Closed.
        /// </summary>
        private bool showRFAPopUpMessages;

        public IIA_Success_UC(RFAOptions options)
        {
            this.InitializeComponent();

            SetTheBrowser(options.rfaUrl);
            rfaOpts = options;

            Loaded += UserControl_Loaded;

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            windowHandleForUC = Window.GetWindow(this);
            // In the AppShell workflow no close handlers are attached, so sending goes through
            // callBack instead.
            if ((null != windowHandleForUC) && !rfaOpts.isAppShellWorkflow)
            {
                windowHandleForUC.Closing += Window_Closing;
                windowHandleForUC.Closed += Window_Closed;
            }
            ProxyToQB.LogMessage("Request for Access IIA : IIA_Success_UC loaded");
        }


        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ProxyToQB.LogMessage("Entering IIA_Success_UC Window_Closing...");

            // Answering No cancels the close and keeps the window open.
            if (bUserClosedManually && RFAHelper.sessionType == SessionType.HYDRATED) 
            {
                ProxyToQB.LogMessage("Request for Access IIA : Hydrated Flow - User chose not to send the RFRA request");

                string hydratedFlowCloseConfirmationMsg;
                hydratedFlowCloseConfirmationMsg = "Are you sure you don't want to send access request for Intuit account role(s) " + RFAHelper.offeringRoleTextForUI + " to your primary admin?";
                MessageBoxResult result = CustomMessageBox.ShowYesNo(windowHandleForUC, hydratedFlowCloseConfirmationMsg, MessageBoxTitle, "Yes", "No", MessageBoxImage.Warning, (int)RFADialogType.IIA_Confirmation);

                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }

            }


            if ((canStartRFA) && (rfaOpts.rfaStatus == RFAStatus.SEND_RFA_REQUEST))
            {
                ProxyToQB.LogMessage("Request for Access IIA : Hydrated Flow - User Chose to Send Request");

                // A success status is rewritten to SHOW_RFRA_REQUEST_SENT_POPUP, while a failure
                // status is kept as sendRFA returned it.
                rfaOpts.rfaStatus = RFAHelper.sendRFA(rfaOpts);

                if (rfaOpts.rfaStatus == RFAStatus.RFA_SUCCESS_REQUEST_SENT)
                {
                    ProxyToQB.LogMessage("Request for Access IIA : Hydrated Flow - RFRA returned success");
                    rfaOpts.rfaStatus = RFAStatus.SHOW_RFRA_REQUEST_SENT_POPUP;
                }
                else
                {
                    ProxyToQB.LogMessage("Request for Access IIA : Hydrated Flow - RFRA returned failure");
                }

                canStartRFA = false;
                showRFAPopUpMessages = true;
            }
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            if (showRFAPopUpMessages)
            {
                ProxyToQB.LogMessage("Request for Access IIA : Hydrated Flow - RFRA Request sent successfully");
                // Runs after the close for both success and failure, using the status that
                // Window_Closing left.
                RFAPopUpViewer rfapopUpViewer= new RFAPopUpViewer();
                rfapopUpViewer.ShowRFAPopUpMessage(rfaOpts);
            }

        }
   

        private void SetTheBrowser(string urlpassed)
        {
           
            string _url = urlpassed;

            // The URL is chosen in this order: the passed URL, then the configured value, then the
            // built-in address. Each later choice is used only when the previous one is null or
            // empty.
            if (String.IsNullOrEmpty(_url))
            {
                _url = RFADCEConfig.GetIIA_SUCCESS_URL();
                if (String.IsNullOrEmpty(_url))
                {
                    _url = "https://http-download.example/oii/RFA/IIA_Success.html";
                }
            }

           
            // The scripting object is registered before navigating, so the page can call its
            // methods.
            iiaWebBrowser.ObjectForScripting = new IIAServerScripts(this);
            iiaWebBrowser.Navigate(_url);

        }

        /// <summary>
        /// Sends the request when the status is SEND_RFA_REQUEST and rewrites a success to the
        /// popup status. It then passes rfaOpts to _cb.
        /// </summary>
        public void callBack()
        {
            if (rfaOpts.rfaStatus == RFAStatus.SEND_RFA_REQUEST)
            {
                rfaOpts.rfaStatus = RFAHelper.sendRFA(rfaOpts);

                if (rfaOpts.rfaStatus == RFAStatus.RFA_SUCCESS_REQUEST_SENT)
                {
                    ProxyToQB.LogMessage("Request for Access Appshell Flow IIA: Hydrated Flow - RFRA returned success");
                    rfaOpts.rfaStatus = RFAStatus.SHOW_RFRA_REQUEST_SENT_POPUP; 
                }
            }


            if (_cb != null)
            {
                _cb(rfaOpts);
            }
        }

    }
}
