/*
 * Hosts the pre-ROA V3 request-for-access page in a web browser inside a WPF user control. The
 * constructor copies the options into shared Helper statics and runs rfaUtils prerequisites. It
 * also hooks rfaUtils.triggerRFA to the login control's callback when a realm ID exists. On Loaded
 * it sizes and centers the host window, routes Closing and Closed to rfaUtils and may strip the
 * system menu, then picks the page URL and fills the banner and footer. The page calls back
 * through scriptObjects, which returns the shared workflow values and context and can close the
 * window after a server error.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Input;
using Microsoft.Win32;
using ManagedCommon.Utils.Tracing;
using ManagedCommon.Model;
using RealmMgmtManaged.Utils;

namespace RealmMgmtManaged.window
{
    /// <summary>
    ///     This window is a blank. However, we have Header and footer in place, where we need to change the text dynamically
    /// </summary>
    
    public partial class RFA_PRE_ROA_V3_UC : UserControl
    {
        #region Fields
        /// <summary>
        /// Win32 style index and system-menu style bit. UserControl_Loaded clears this bit to
        /// remove the title-bar menu and close button.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        /// <summary>
        /// Used by centerThewindowForV3 as both the fixed size and the minimum size of the host
        /// window.
        /// </summary>
        private const int WIN_WIDTH = 1210;
        private const int WIN_HEIGHT = 780;
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Set in UserControl_Loaded and null until then. ShowTheWindow adds the close icon to it.
        /// </summary>
        public Window windowHandleForUC;
        UserManagement.RFAOptions rfaOptions;
        RMOptions rmOptions;
        //
        // Flag indicating whether page was closed by user or because of navigation error
        //
        public static bool bUserClosedManually = true;
        public DelegateROAWindowCompleted _cb;

        public RealmMgmtManaged.Utils.RFAUtils rfaUtils = new Utils.RFAUtils();
        public const string V3_CONNECTED_URL_STRING = "https://downloads.example/oii/RequestForAccessV3/Connected/RFAWindowV3.html";
        /// <summary>
        /// Copied from rmOptions in the constructor and returned to the page through
        /// scriptObjects.GetContextforROA.
        /// </summary>
        public string contextForROA = String.Empty;

        [DllImport("FeaturesBridge.dll")]
        public static extern bool CheckIdentityManagerOAuthTokensExist();
        #endregion Fields

        /// <summary>
        /// Sends each message both to the login-sync tracker and to the trace log.
        /// </summary>
        private void LogMessage(string message)
        {
            Helper.TrackLoginSync(message);
            TraceMessage.Info(message);
        }
        #region PageInitialization

        /// <summary>
        ///     This class creates a browser instance for ROA
        /// </summary>
        public RFA_PRE_ROA_V3_UC(RMOptions options, UserManagement.RFAOptions rfaOptions)
        {
            InitializeComponent();

            rmOptions = options;
            this.rfaOptions = rfaOptions;
            // These statics outlive the control. scriptObjects hands them to the page, and the log
            // messages include RMOptionsSourceWorkflow.
            Helper.SourceWorkflow = rmOptions.source;
            Helper.RMOptionsSourceWorkflow = rmOptions.source;
            contextForROA = rmOptions.contextForROA;

            rfaUtils.RFA_PreRequisite(rfaOptions);
            
            IPPLoginUserControl.SetRemindMeLoginMode(rmOptions.source);
            IPPLoginUserControl.CanRealmMgmtCreateRealm(false);
            RFAUtils.ShowMessageforCancel = rmOptions.ShowMessageforCancel;

            // Login completion on IPPLoginUserControl triggers rfaUtils.triggerRFA only when a
            // realm ID exists and ShowRFA is set.
            if (Helper.HasRealmID() && rfaOptions.ShowRFA)
            {
                // Subscribe IPP login page's event
                IPPLoginUserControl._cb -= rfaUtils.triggerRFA;
                IPPLoginUserControl._cb += rfaUtils.triggerRFA;
            }

            // Window-dependent setup is deferred to Loaded, because Window.GetWindow returns null
            // until the control sits in a window.
            Loaded += UserControl_Loaded;
            SizeChanged += RFA_PRE_ROA_V3_UC_SizeChanged;
        }


        private void RFA_PRE_ROA_V3_UC_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (e != null && e.WidthChanged)
                {
                    // Keeps the left margin of viewboxKB at 8% of the grid width. A grid 1210 wide
                    // gives a margin of 96.8. The other three margins are kept as they were.
                    double margin = ROAGrid.ActualWidth * 0.08;
                    viewboxKB.Margin = new Thickness(margin, viewboxKB.Margin.Top, viewboxKB.Margin.Right, viewboxKB.Margin.Bottom);   
                }
            }
            catch (System.Exception ex)
            {
                // Layout errors are logged and swallowed so a resize never throws out of the
                // handler.
                RealmMgmtManaged.UserManagement.ProxyToQB.LogErrorMessage("V3 ROA screen: : RFA_PRE_ROA_V3_UC_SizeChanged - Error : " + ex.ToString());
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            windowHandleForUC = Window.GetWindow(this);
            if (windowHandleForUC != null)
            {
                centerThewindowForV3(windowHandleForUC);
                windowHandleForUC.Closing += Window_Closing;
                windowHandleForUC.Closed += Window_Closed;
            }

            // When rfaUtils rules out a close button, the icon is removed and the system-menu bit
            // is cleared from the window style. This also hides the title-bar close button.
            if (!rfaUtils.ShowCloseButtonInRFAPreROAWindow(Window.GetWindow(this)))
            {
                IconHelper.RemoveIcon(Window.GetWindow(this));
                var hwnd = new WindowInteropHelper(Window.GetWindow(this)).Handle;
                SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);

            }

            // ShowTheWindow relies on windowHandleForUC set above. The banner and footer text is
            // filled after navigation starts.
            ShowTheWindow();
            SetTheBrowser();
            SetTheBannerText();
            SetKBUserText();
            LogMessage("V3 ROA screen: Displayed Successfully, workflowname=" + Helper.RMOptionsSourceWorkflow);
        }


        private void ShowTheWindow()
        {
            //Add or not close button
            TraceMessage.Info("ShowTheWindow():  Add close button icon on window");
            // Uses a different rfaUtils check from the one above. Whenever the close icon is
            // added, the static bUserClickedCloseInRFAROASceen is set true.
            if (Window.GetWindow(this) != null && rfaUtils.ShowCloseButtonInRFAROAWindow(Window.GetWindow(this)))
            {
                RFAUtils.bUserClickedCloseInRFAROASceen = true;
                IconHelper.AddIcon(windowHandleForUC);
            }
        }
        #endregion PageInitialization

        /// <summary>
        /// Set the URL for this browser
        /// </summary>
        private void SetTheBrowser()
        {
            string RFAV3_WINDOW_PATH_STRING = string.Empty;
            // A connected realm tries the QB environment value, then the DCE connected URL, then
            // the built-in constant. Without a connection it tries the environment value and then
            // DCE, with no built-in fallback.
            if (RFAUtils.isRealmConnected())
            {
                TraceMessage.Info("SetTheBrowser(): RealmExist, find out URL for web browser");
                RFAV3_WINDOW_PATH_STRING = Helper.GetConfigValuefromQBEnvironment("RFA_V3_CONNECTED_URL");
                if (string.IsNullOrEmpty(RFAV3_WINDOW_PATH_STRING))
                {
                    RFAV3_WINDOW_PATH_STRING = UserManagement.RFADCEConfig.GetRFAScreenConnectedV3URL();
                    if (ManagedConfigEngine.Helper.IsNullOrEmpty(RFAV3_WINDOW_PATH_STRING))
                    {
                        RFAV3_WINDOW_PATH_STRING = V3_CONNECTED_URL_STRING;
                    }
                }
            }
            else
            {
                TraceMessage.Info("SetTheBrowser(): Realm not connected, find out URL for web browser");
                RFAV3_WINDOW_PATH_STRING = Helper.GetConfigValuefromQBEnvironment(Helper.RFA_V3_UNCONNECTED_URL);
                if (string.IsNullOrEmpty(RFAV3_WINDOW_PATH_STRING))
                {
                    RFAV3_WINDOW_PATH_STRING = UserManagement.RFADCEConfig.GetRFAScreenUnConnectedV3URL();
                }
            }
        
            // The scripting object is attached before navigating, so the page's script can reach
            // scriptObjects as soon as it loads.
            RFAWebBrowser.webBrowser.ObjectForScripting = new scriptObjects(this);
            RFAWebBrowser.webBrowser.Navigate(RFAV3_WINDOW_PATH_STRING);
            TraceMessage.Info("Web Browser navigating to URL - " + RFAV3_WINDOW_PATH_STRING);
        }

        /// <summary>
        ///  Set the Banner text as per source workflow
        /// </summary>
        private void SetTheBannerText()
        {
            string bannerText = string.Empty;
            // Precedence is the rfaOptions text first, then the INI or DCE setting, then the
            // resource default. An empty string at any stage falls through to the next.
            bannerText = rfaOptions.topBannerTextForAppshell;
            if (string.IsNullOrEmpty(bannerText))
            {
                bannerText = Helper.GetValuefromINIorDCE("REALMMANAGEMENT", "PREROA_V3_APPSHELL_TOP_BANNER_TEXT");
                if (string.IsNullOrEmpty(bannerText))
                {
                    bannerText = Properties.Resources.ConfigurableTopBannerText;
                }
            }
            BannerText.Text = bannerText;

            TraceMessage.Info("SetTheBannerText :: RFA banner text set from RMOption");
        }

        /// <summary>
        /// Method to set the Footer from the UserText through the rfaOptions (It is expected to have hardcoded footer and KB Article link New X screen) 
        /// </summary>
        private void SetKBUserText()
        {
            string KBUserText = string.Empty;
            // Same precedence as the banner: rfaOptions, then the INI or DCE setting, then the
            // resource default.
            KBUserText = rfaOptions.kbUserTextForAppShell;

            if (string.IsNullOrEmpty(KBUserText))
            {
                KBUserText = Helper.GetValuefromINIorDCE("REALMMANAGEMENT", "PREROA_V3_APPSHELL_KB_USER_TEXT");
                if (string.IsNullOrEmpty(KBUserText))
                {
                    KBUserText = Properties.Resources.ConfigurableSetKBUserText;
                }
            }
            KBLearnMoreText.Text = KBUserText;
            TraceMessage.Info("SetKBUserText() Set the Footer from the rfOption");
        }

        private void KBLearnMoreText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Space act as a click. Null mouse arguments are passed because the click
            // handler does not read them.
            if (e!=null && (e.Key == Key.Enter || e.Key == Key.Space))
                KBLearnMoreText_MouseDown(sender, null);
        }

        private void KBLearnMoreText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string KBUserTextURL = string.Empty;
            KBUserTextURL = rfaOptions.kbUserTextURLForAppShell;
            if (string.IsNullOrEmpty(KBUserTextURL))
            {
                KBUserTextURL = Helper.GetValuefromINIorDCE("REALMMANAGEMENT", "PREROA_V3_APPSHELL_KB_USER_URL");
                if (string.IsNullOrEmpty(KBUserTextURL))
                {
                    // Only the resource default is trimmed. Values from rfaOptions or config are
                    // used exactly as given.
                    KBUserTextURL = Properties.Resources.ConfigurableSetKBUserTextURL.Trim();
                }
            }

            // A value starting with "HAP" is turned into an ID by Helper.GetQBHAPId and run as a
            // QB command through FEATURESBRIDGE. Anything else is passed to Process.Start.
            if (KBUserTextURL.StartsWith("HAP"))
            {
                FEATURESBRIDGE.StartWorksExecuteQBCommand(Helper.GetQBHAPId(KBUserTextURL));
            }
            else
            {
                Process.Start(KBUserTextURL);
            }
            LogMessage("V3 ROA screen:KB Article Clicked from footer , workflowname=" + Helper.RMOptionsSourceWorkflow);
        }

        /// <summary>
        /// Event for Window Close
        /// </summary>
        /// <param name="sender">Event arguments</param>
        /// <param name="args">Arguments</param>
        void Window_Closed(object sender, EventArgs args)
        {

            // rfaUtils handles the close first. Only then is the log line chosen from the static
            // bUserClosedManually.
            rfaUtils.RFA_Window_Closed(sender, args);

            if (bUserClosedManually == true)
                LogMessage("V3 ROA screen:Closed Manually, workflowname=" + Helper.RMOptionsSourceWorkflow);
            else
                LogMessage("V3 ROA screen:Hydration done Successfully, workflowname=" + Helper.RMOptionsSourceWorkflow);
        }

        void Window_Closing(object sender, CancelEventArgs args)
        {
            // The CancelEventArgs is passed straight on, so any cancellation of the close is
            // decided by rfaUtils.
            rfaUtils.RFA_Window_Closing(sender, args);
        }

        private void centerThewindowForV3(Window _window)
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            _window.Width = WIN_WIDTH;
            _window.Height = WIN_HEIGHT;

            // Left and Top subtract half of this control's Width and Height from the screen
            // center. On a 1920x1080 screen with 1210x780 this gives Left 355 and Top 150.
            _window.Left = screenWidth / 2 - this.Width / 2;
            _window.Top = screenHeight / 2 - this.Height / 2;
            _window.MinWidth = WIN_WIDTH;
            _window.MinHeight = WIN_HEIGHT;
        }
    }


    /// <summary>
    /// Exposed through COM so the browser page's script can call its public methods as the
    /// scripting object.
    /// </summary>
    [ComVisibleAttribute(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class scriptObjects
    {
        private RFA_PRE_ROA_V3_UC RFAWindow;

        public scriptObjects(RFA_PRE_ROA_V3_UC RFAWindow)
        {
            this.RFAWindow = RFAWindow;
        }

        /// <summary>
        /// Both getters return the shared Helper values set by the control's constructor, not
        /// per-instance data.
        /// </summary>
        public string GetRMOptionsSourceFlow()
        {
            return Helper.RMOptionsSourceWorkflow;
        }

        public string GetSourceFlow()
        {
            return Helper.SourceWorkflow;
        }
        
        /// <summary>
        /// Show the Message when End Point to close the RFA ROA V3 window as of connection lost, water fall or exception issue
        /// </summary>
        public void ServerEndPointToCloseAppShellPreRoaV3Window()
        {
            // Logs the server error and shows the error box. It then closes the host window, which
            // runs the control's Closing and Closed handlers.
            RealmMgmtManaged.UserManagement.ProxyToQB.LogErrorMessage("V3 ROA screen: ServerError, workflowname=" + Helper.RMOptionsSourceWorkflow);
            ShowCustomMessage("The server encountered a temporary error and could not complete your request. Try again later.");
            Window.GetWindow(RFAWindow).Close();
        }

        private void ShowCustomMessage(string message)
        {
            string title = "Server connection lost";
            CustomMessageBox.ShowOK(Window.GetWindow(RFAWindow), message, title, MessageBoxButton.OK, MessageBoxImage.Error, 16, true);
        }
        
        public string GetContextforROA()
        {
            // Returns the contextForROA captured from rmOptions when the control was built.
            return RFAWindow.contextForROA;
        }
    }
}
