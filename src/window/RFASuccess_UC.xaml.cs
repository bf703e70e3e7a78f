/*
 * Shows an embedded web page for the access-request step, using either a Chromium browser or the
 * WPF WebBrowser depending on Helper.isCefBrowserEnabled, and exposes an RFAServerScripts object
 * to the page. The page drives the step by calling SendRequest, CloseForm or
 * ServerEndPointToCloseRFASuccessWindow; these run on the UI thread and set flags on the control.
 * In the app-shell workflow those calls go to callBack, which may send the request and then passes
 * rfaOpts to _cb. Otherwise they close the host window, and Window_Closing reads
 * bUserClosedManually and canStartRFA to confirm, send, and flag a popup for Window_Closed.
 * rfaOpts.rfaStatus carries the outcome between all of these.
 */
using CefSharp;
using RealmMgmtManaged.UserManagement;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Interaction logic for RFASuccess_UC.xaml
    /// </summary>
    public partial class RFASuccess_UC : UserControl
    {
        /// <summary>
        /// Receives rfaOpts when callBack finishes in the app-shell workflow; when nothing is
        /// attached, callBack skips the call.
        /// </summary>
        public DelegateRFARequestSendComplete _cb;
        /// <summary>
        /// Set in UserControl_Loaded and null before that, so script calls that close the window do
        /// nothing until the control is in a window.
        /// </summary>
        public Window windowHandleForUC;
        public RFAOptions rfaOpts = null;
        /// <summary>
        /// Set by Window_Closing after a send attempt and read by Window_Closed to decide whether
        /// to show the result popup.
        /// </summary>
        private bool showRFAPopUpMessages = false;
        /// <summary>
        /// Set to true only by SendRequest; Window_Closing resets it after sending, so a second
        /// Closing event cannot send the request again.
        /// </summary>
        public bool canStartRFA = false;
        /// <summary>
        /// Stays true unless a page script closes the window, so true means the user closed it and
        /// Window_Closing may ask for confirmation.
        /// </summary>
        public bool bUserClosedManually = true;
        private string MessageBoxTitle = "Intuit account";
        /// <summary>
        /// Created only when the Chromium browser is enabled and null otherwise; SetTheBrowser and
        /// bindJsClass touch it only under the same flag.
        /// </summary>
        private RealmMgtCefBrowser jsClass;

        public RFASuccess_UC(RFAOptions options)
        {
            InitializeComponent();
            // The flag must be refreshed here, before the constructor and SetTheBrowser read
            // Helper.isCefBrowserEnabled.
            Helper.CheckIfCefBrowserIsEnabled();
            if (Helper.isCefBrowserEnabled)
            {
                jsClass = new RealmMgtCefBrowser(this);
                if (jsClass != null)
                {
                    jsClass.InitCef("RFA_Success");
                }
            }

            SetTheBrowser(options.rfaUrl);
            rfaOpts = options;
            // Window hooks wait for Loaded because Window.GetWindow only finds the host once the
            // control is attached to a window.
            this.Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            windowHandleForUC = Window.GetWindow(this);

            // In the app-shell workflow the window events are not hooked, so closing the window
            // neither confirms nor sends; completion goes through callBack instead.
            if (windowHandleForUC != null && !rfaOpts.isAppShellWorkflow)
            {
                windowHandleForUC.Closing += Window_Closing;
                windowHandleForUC.Closed += Window_Closed;
            }

            ProxyToQB.LogMessage("Request for Access : RFASuccess User Control loaded");
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ProxyToQB.LogMessage("Entering RFA Success Window_Closing...");
            // Only a hydrated session closed by the user gets the confirmation; No cancels the
            // close, while Yes lets the window close without sending.
            if (bUserClosedManually && RFAHelper.sessionType == SessionType.HYDRATED)
            {
                ProxyToQB.LogMessage("Request for Access : Hydrated Flow - User chose not to send the RFRA request");
                string msg = "Are you sure you don't want to send access request for Intuit account role(s) " + RFAHelper.offeringRoleTextForUI + " to your primary admin?";
                MessageBoxResult msgResult = ManagedCommon.Model.CustomMessageBox.ShowYesNo(windowHandleForUC, msg, MessageBoxTitle, "Yes", "No", MessageBoxImage.Exclamation, 14);

                if (msgResult == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
            // Reached after SendRequest closes the window; a successful send becomes
            // SHOW_RFRA_REQUEST_SENT_POPUP, and any other status returned by sendRFA is left in
            // rfaOpts as is.
            if (canStartRFA && (rfaOpts.rfaStatus == RFAStatus.SEND_RFA_REQUEST))
            {
                ProxyToQB.LogMessage("Request for Access : Hydrated Flow - User Chose to Send Request");
                rfaOpts.rfaStatus = RFAHelper.sendRFA(rfaOpts);
                if (rfaOpts.rfaStatus == RFAStatus.RFA_SUCCESS_REQUEST_SENT)
                {
                    ProxyToQB.LogMessage("Request for Access : Hydrated Flow - RFRA returned success");
                    rfaOpts.rfaStatus = RFAStatus.SHOW_RFRA_REQUEST_SENT_POPUP;
                }
                else
                {
                    ProxyToQB.LogMessage("Request for Access : Hydrated Flow - RFRA returned failure");
                }
                canStartRFA = false;
                showRFAPopUpMessages = true;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The popup is built from whatever status Window_Closing left in rfaOpts, once the
            // window is already gone.
            if (showRFAPopUpMessages)
            {
                ProxyToQB.LogMessage("Request for Access : Hydrated Flow - RFRA Request sent successfully");
                RFAPopUpViewer popUpViewer = new RFAPopUpViewer();
                popUpViewer.ShowRFAPopUpMessage(rfaOpts);
            }
        }


        private void SetTheBrowser(string urlpassed)
        {
            string navigateUrl = urlpassed;
            // URL fallback order: the URL passed in, then the configured value from RFADCEConfig,
            // then the built-in default address.
            if (string.IsNullOrEmpty(navigateUrl))
            {
                navigateUrl = RFADCEConfig.GetRFA_SUCCESS_URL();

                if (string.IsNullOrEmpty(navigateUrl))
                {
                    navigateUrl = "https://downloads.example/RFA/RFA_Success.html";
                }
            }

            // One scripting object serves whichever browser is shown, so page calls reach this
            // control either way.
            RFAServerScripts rfaServerScripts = new RFAServerScripts(this);
            if (Helper.isCefBrowserEnabled)
            {
                rfaWebBrowser.Visibility = Visibility.Collapsed;
                CefBrowserUC.Visibility = Visibility.Visible;
                // The binding is registered before navigation so the page can reach it as soon as
                // it loads.
                bindJsClass(rfaServerScripts);
                jsClass.setCefBrowserUrl(navigateUrl);
            }
            else
            {
                rfaWebBrowser.Visibility = Visibility.Visible;
                rfaWebBrowser.ObjectForScripting = rfaServerScripts;
                rfaWebBrowser.Navigate(navigateUrl);
            }
        }

        /// <summary>
        /// Shared by SendRequest and CloseForm in the app-shell workflow, it sends only when the
        /// status is already SEND_RFA_REQUEST. For example, SendRequest sets SEND_RFA_REQUEST,
        /// sendRFA returns RFA_SUCCESS_REQUEST_SENT, which becomes SHOW_RFRA_REQUEST_SENT_POPUP
        /// before _cb runs. A CloseForm call passes the status through unchanged.
        /// </summary>
        public void callBack()
        {
            if (rfaOpts.rfaStatus == RFAStatus.SEND_RFA_REQUEST)
            {
                rfaOpts.rfaStatus = RFAHelper.sendRFA(rfaOpts);
                if (rfaOpts.rfaStatus == RFAStatus.RFA_SUCCESS_REQUEST_SENT)
                {
                    ProxyToQB.LogMessage("Request for Access Appshell Flow: Hydrated Flow - RFRA returned success");
                    rfaOpts.rfaStatus = RFAStatus.SHOW_RFRA_REQUEST_SENT_POPUP;
                }
            }
            _cb?.Invoke(rfaOpts);
        }


        private void bindJsClass(RFAServerScripts rfaServerScripts, bool aSync = false)
        {
            if (!Helper.isCefBrowserEnabled)
                return;

            try
            {
                // Registers only when nothing is bound yet, so if an object is already registered
                // the new RFAServerScripts is not registered.
                if (!jsClass.GetChromiumWebBrowser().JavascriptObjectRepository.HasBoundObjects)
                {
                    BindingOptions parameterNaming = BindingOptions.DefaultBinder;
                    // Turning off camel-casing keeps method names exactly as declared, e.g.
                    // getMMAEmail and GetCurrentSybaseUserName, matching how the WebBrowser path
                    // exposes them.
                    parameterNaming.CamelCaseJavascriptNames = false;
                    // The name "external" mirrors window.external, which the WPF WebBrowser uses
                    // for ObjectForScripting, so one page script works in both browsers.
                    jsClass.GetChromiumWebBrowser().JavascriptObjectRepository.Register("external", rfaServerScripts, aSync, parameterNaming);
                }
            }
            catch (Exception e)
            {
                // A binding failure is only traced; the page still loads but cannot call back into
                // this control.
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreROA: Failure in binding class for CEF " + e.Message);
            }
        }
    }

    /// <summary>
    /// Methods the page calls from script. ComVisible is needed for use as the WebBrowser
    /// ObjectForScripting. Getters return values from RFAHelper, ProxyToQB or config. Action
    /// methods marshal onto the UI thread with Dispatcher.Invoke, because script calls may arrive
    /// off that thread.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisible(true)]
    public class RFAServerScripts
    {
        private RFASuccess_UC rfaSuccessUC;

        public RFAServerScripts(RFASuccess_UC rfaSuccessUC)
        {
            this.rfaSuccessUC = rfaSuccessUC;
        }

        public string getRFASubWorkFlow()
        {
            return RFAHelper.subWorkFlow.ToString();
        }
        public string getOfferingRolesString()
        {
            return RFAHelper.offeringRoleTextForUI;
        }

        public string getMMAEmail()
        {
            return RFAHelper.mmaEmail;
        }

        public string getCurrentLoggedInUserID()
        {
            return ProxyToQB.getCurrentLoggedInUserID();
        }

        public string GetCurrentSybaseUserName()
        {
            return ProxyToQB.GetSybaseUserName();
        }

        /// <summary>
        /// Cancel path: without the app-shell workflow it closes with bUserClosedManually false and
        /// canStartRFA untouched, so Window_Closing neither confirms nor sends.
        /// </summary>
        public void CloseForm()
        {
            try
            {
                rfaSuccessUC.Dispatcher.Invoke(() =>
                {
                    if (rfaSuccessUC.rfaOpts.isAppShellWorkflow)
                    {
                        rfaSuccessUC.callBack();
                    }
                    else
                    {
                        rfaSuccessUC.bUserClosedManually = false;
                        rfaSuccessUC.windowHandleForUC?.Close();
                    }

                });
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("Request for Access : Exception is encountered in the CancelForm in RFASucessWindow" + ex.Message);
            }
        }

        public string getGuestSessionExpiry()
        {
            // Returns the configured guest session expiry, with "24" passed as the fallback value.
            return RFADCEConfig.GetValueFromDCEConfig("guestUserTikenExpiryTime", "24");
        }

        public string getGuestSessionType()
        {
            return RFAHelper.sessionType.ToString();
        }

        /// <summary>
        /// Returns only one of two strings, "Admin" or "NonAdmin".
        /// </summary>
        public string GetSybaseUserRole()
        {
            if (ProxyToQB.IsAdminUser())
                return "Admin";
            else
                return "NonAdmin";
        }

        public string getSourceWorkFlow()
        {
            return rfaSuccessUC.rfaOpts.source.ToString();
        }

        /// <summary>
        /// The flags and status must be set before Close, because Window.Close raises Closing
        /// synchronously and Window_Closing reads them to decide to send.
        /// </summary>
        public void SendRequest()
        {
            rfaSuccessUC.Dispatcher.Invoke(() =>
            {
                rfaSuccessUC.bUserClosedManually = false;
                rfaSuccessUC.rfaOpts.rfaStatus = RFAStatus.SEND_RFA_REQUEST;
                rfaSuccessUC.canStartRFA = true;
                if (rfaSuccessUC.rfaOpts.isAppShellWorkflow)
                {
                    rfaSuccessUC.callBack();
                }
                else
                {
                    rfaSuccessUC.windowHandleForUC?.Close();
                }
            });
        }
        /// <summary>
        /// Page-reported error: the window closes without confirmation and, since canStartRFA is
        /// not set, without sending.
        /// </summary>
        public void ServerEndPointToCloseRFASuccessWindow()
        {
            rfaSuccessUC.Dispatcher.Invoke(() =>
            {
                ProxyToQB.LogErrorMessage("Request For Access : RFA Success html page returned error");
                rfaSuccessUC.bUserClosedManually = false;
                rfaSuccessUC.windowHandleForUC?.Close();
            });
        }
    }
}
