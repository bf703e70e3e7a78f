/*
 * Hosts a sign-in prompt control that moves the user through an introductory page, an embedded
 * sign-in view and, for non-admin users, email-reminder and email-status pages. Each page is shown
 * either in a CEF browser or in WPF WebBrowser controls, depending on a runtime flag. A
 * constructor picks the layout version and login control, subscribes callBack to that control, and
 * preloads the first page. UserControl_Loaded then captures the hosting Window, attaches the
 * matching Closing handler and may strip the caption close button. CurrWindow records the visible
 * page so the closing handlers know which tracking facts and counters to write. Static Helper
 * state is read throughout, so Helper.SourceWorkflow must be set before most other steps run.
 */
using ManagedCommon.Model;
using ManagedCommon.Utils.Tracing;
using ManagedConfigEngine;
using RealmMgmtManaged.UserManagement;
using SetUp.Utils;
using SetUp.Windows;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static RealmMgmtManaged.window.PREROA_ROAUC;
namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Interaction logic for PREROA.xaml
    /// </summary>
    public partial class PREROA_ROAUC : UserControl, IDisposable
    {
        #region Private variables
        /// <summary>
        /// GWL_STYLE is the GetWindowLong/SetWindowLong index of the window style, and WS_SYSMENU
        /// is the style bit for the caption's system menu. Clearing that bit removes the close
        /// button together with the system menu.
        /// </summary>
        const int GWL_STYLE = -16, WS_SYSMENU = 0x80000;
        /// <summary>
        /// Value written through Helper.UpdateCompanyFlagToDenoteBlock when ShowTheWindow blocks
        /// the company, and also the completion value recorded when the email-reminder page is
        /// closed; unBlocked is the value written to lift the block.
        /// </summary>
        const String blocked = "1";
        #endregion
        // In order to remove the close button from the border window, we need to first get epress the WS_SYSMENU

        //We need to call WINAPI to get the handle
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        /// <summary>
        /// Used with GetWindowLong as a read-modify-write of the style, so only the WS_SYSMENU bit
        /// changes and every other style bit is kept.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// Native call that stores the next reminder date. Callers pass a target date from
        /// Helper.getRemindMeDate together with today's date formatted MM/dd/yyyy, or "-1" as the
        /// target when CloseAfterDefer runs with zero days.
        /// </summary>
        [DllImport("FeaturesBridge.dll")]
        public static extern void SetTheReminderDate(string datePassedAsString, string today);
        /// <summary>
        /// Read by both closing handlers: when it returns true, Window_Closing skips the cancel
        /// confirmation, and RFA_PREROA_Window_Closing does nothing.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern bool CheckIdentityManagerOAuthTokensExist();
        /// <summary>
        /// WinINet connectivity check used by IsConnectedToInternet; the flags written to
        /// Description are discarded there.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        /// <summary>
        /// Completion callback supplied by the host. callBack forwards every status to it, and
        /// ShowTheWindow calls it directly with CLOSE_UNKNOWN when building the sign-in view fails.
        /// Both places tolerate null.
        /// </summary>
        public DelegateROAWindowCompleted _cb;
        /// <summary>
        /// Set by CloseWindowWithOrWithoutWarning just before it closes the window, so the closing
        /// handlers skip the cancel confirmation for a close started by code.
        /// </summary>
        public Boolean closeWithoutWarning;
        /// <summary>
        /// Set by ShowTheWindow when it writes the blocked flag. Window_Closing then writes
        /// unBlocked back if the window is closed manually or after tokens exist.
        /// </summary>
        public Boolean isBlocked = false;
        public Boolean isReloadApplicable = false;
        /// <summary>
        /// Hosting Window found on Loaded. It is null until then, or when the control is not inside
        /// a Window, so most uses check it before resizing, closing or changing icons.
        /// </summary>
        public Window windowHandleForUC;
        public const string unBlocked = "0";
        /// <summary>
        /// Decides in ShowTheWindow and SetAdminEmailAndShowRoaV2 whether a skip button, a
        /// remind-me combo box or neither is shown. The main constructor first copies it from the
        /// options and then lets DoWeWantToShowRemindMe overwrite it.
        /// </summary>
        public Boolean ShowRemindMeOption = false;
        /// <summary>
        /// When false, the loaded handlers clear WS_SYSMENU so the caption close button disappears.
        /// ShowPreROAWindow also reads it to remove the close icon in the non-admin file-open flow.
        /// </summary>
        public Boolean CanWindowClose = false;
        /// <summary>
        /// Set by LoginWindow, so that BindDataToComboBox asks for the source-specific drop-down
        /// list instead of the generic one.
        /// </summary>
        private Boolean IsNewOIIWflow = false;
        /// <summary>
        /// Set by callBack when the login control reports RoaStatus.NONE while a host callback
        /// exists. After that, btnBack_Click no longer switches back to the intro page, but it
        /// still records its tracking.
        /// </summary>
        Boolean blockBackButtonClick = false;
        public Boolean backButtonClicked = false;
        /// <summary>
        /// Set by ShowOrHideBackButton when the back button stays available in the file-open flow;
        /// both back handlers then also mark backButtonClicked.
        /// </summary>
        public Boolean backButtonAvialbleAfterBlock = false;
        /// <summary>
        /// Days left before the non-admin reminder period ends, loaded in the constructor.
        /// Positive, zero and negative values select different EmailReminderUICode stages in
        /// GetEmailReminderUICode.
        /// </summary>
        public int nonAdminDaysLeftForEmailReminder = 0;
        public bool continueWithEmailReminderFlowforNonAdmin = false;
        public EmailStatusUICode emailStatusUICode = EmailStatusUICode.SUCCESS;
        /// <summary>
        /// Recomputed by GetEmailReminderUICode and GetEmailReminderUICodeCloseButtonFlow; these
        /// initializers are only the values used before those run.
        /// </summary>
        public EmailReminderUICode emailReminderUICode = EmailReminderUICode.TILL_ONELESSTHAN_MAXDAY;
        public EmailReminderUICodeCloseButtonFlow emailReminderUICodeCloseButtonFlow = EmailReminderUICodeCloseButtonFlow.TILL_MAXCLOSEBUTTON_COUNT;
        /// <summary>
        /// Count of non-admin reminder emails. It is loaded from storage in the constructor and in
        /// GetEmailReminderUICode, and incremented and written back by
        /// SetOIICurrentEmailReminderCount.
        /// </summary>
        public int currentEmailReminderCount;
        /// <summary>
        /// Set when ShowTheWindow adds the close icon to the RFA sign-in view.
        /// RFA_PREROA_Window_Closing asks for confirmation only when this is true.
        /// </summary>
        public bool bUserClickedCloseInRFAROASceen;
        /// <summary>
        /// Script object shared by the V3 browsers. SetTheBrowser and SetTheBrowserForRFA create
        /// their own local ServerScripts instead of using this field.
        /// </summary>
        ServerScripts _objectOfServerScripts;
        /// <summary>
        /// Page currently shown. Window_Closing uses it to choose tracking facts and non-admin
        /// counters, so every page switch assigns it.
        /// </summary>
        private CurrentWindow CurrWindow;
        /// <summary>
        /// Days to defer the next reminder. The initial -1 makes CloseAfterDefer write no reminder
        /// date; 0 makes it write "-1"; a positive value writes a date that many days ahead.
        /// </summary>
        private int loginDeferredFor = -1;

        /// <summary>
        /// Passed to the login control's ReloadIUSWidget in ShowTheWindow when isReloadApplicable
        /// is set.
        /// </summary>
        public string guestUserID { get; set; }
        private String SourceFlow { get; set; }
        // DoWeWantToShowRemindMe is function will take noOfDaysLeft as parameter. 
        // -2 if Realm is already blocked and you never remind me, -1 if DID was blocked but ShowRemindMe is true and > 0 if there is no block.
        //So based on this value will determine whether to enable or diable ShowRemindMe button.
        private void DoWeWantToShowRemindMe(int noOfDaysLeft)
        {
            // Starts true, so the file-open check below can apply unless soft-block counting is
            // enabled and computes otherwise.
            bool IsWithinSkipCount = true;
            if (Helper.IsSoftBlockCountEnabled)
            {
                // True once the stored usage skip count has reached the user's allowed count. For
                // example, stored 3 against allowed 3 gives true, and stored 2 against allowed 3
                // gives false.
                IsWithinSkipCount = Helper.GetDBOIICFUsageSKipCount() >= Helper.GetUserSkipCount();
            }
            // Branch order matters. A file-open source with the DontRemindMeWindow value (-1) and
            // the count reached hides the option first. Then add-user, company and any source
            // whose lowercased name contains "appshell" hide it along with the header.
            // PAYROLL_ACT_DD hides only the option, and every other source shows it.
            if (Helper.SourceWorkflow == "OIIFILEOPEN" && noOfDaysLeft == (int)FLAGSTOSHOWREMINDMEWINDOW.DontRemindMeWindow && IsWithinSkipCount)
            {
                //If the Realm is already blocked due to F.O. and DID was blocked due to PreROA/ROA already shown, Remind Me later should not be shown
                ShowRemindMeOption = false;
                LogMessage("Skip count reached maximum limit. So disabling remind me option");
            }
            else if (Helper.SourceWorkflow == "OIIADDUSER" || Helper.SourceWorkflow == "MyCompany" || Helper.SourceWorkflow.ToLower().Contains("AppShell".ToLower()))
            {
                ShowRemindMeOption = false;
                // Hidden rather than Collapsed, so the header grid keeps its layout space.
                GridHeader.Visibility = Visibility.Hidden;
            }
            else if (Helper.SourceWorkflow == "PAYROLL_ACT_DD" || Helper.SourceWorkflow == "AppShell : PayrollMoneyMovementV2Plugin" || Helper.SourceWorkflow == "AppShell : PayrollMTLAddressV2Plugin")
                ShowRemindMeOption = false;

            else
                ShowRemindMeOption = true; // We are not showing the remind me at the "if" part, so we have to set it as true for other flows to avoid the exception while launching the window


        }
        /// <summary>
        /// Caption used for the cancel-confirmation boxes in both closing handlers.
        /// </summary>
        string MessageBoxTitle = "Intuit Account";
        /// <summary>
        /// bUserClosedManually is true when the user closed the window by forcefully closing it
        /// and false when the window is closed through the RemindMe later option
        /// </summary>
        public string CURRENT_TRACKING_WINDOW = "ESI:PREROAROA";
        public bool bUserClosedManually = true;
        /// <summary>
        /// Whether the intro page comes first. When false, the Loaded handler goes straight to the
        /// sign-in view through LoginWindow, and ShowTheWindow hides the V1 back button.
        /// </summary>
        private Boolean ShowPreROAScreen = true;
        public Boolean ShowMessageforNonAdmin = true;
        /// <summary>
        /// When false, both closing handlers close without a confirmation prompt, and
        /// CloseWindowWithOrWithoutWarning shows no server error box.
        /// </summary>
        public Boolean ShowMessageforCancel = true;
        public string adminReminderEmailId = string.Empty;
        /// <summary>
        /// Upper bound that GetEmailReminderUICode reloads from storage for file-open sources; 3 is
        /// used until that happens.
        /// </summary>
        public int maxEmailReminderCount = 3;
        #region Attributes for PREROA_ROAUC cef
        /// <summary>
        /// CEF wrapper, created only when CEF is enabled, so every jsClass call sits on a CEF-only
        /// path.
        /// </summary>
        private RealmMgtCefBrowser jsClass;
        /// <summary>
        /// True once at least one reminder email was sent. GetEmailReminderUICodeCloseButtonFlow
        /// uses it to move from counting close-button presses to counting emails.
        /// </summary>
        public bool isMailSentAtFileOpen;
        /// <summary>
        /// Times the user closed the email-reminder page in file-open before any mail was sent.
        /// Window_Closing increments and stores it.
        /// </summary>
        public int currentCloseButtonCount;
        public int nonAdminFlowExecutedAtFileOpenCount;
        public bool isNonAdminCloseButtonFlowEnabled;
        #endregion

        /// <summary>
        /// Builds the main sign-in flow. Helper.SourceWorkflow is set first because most Helper
        /// calls read it. The V3 switch is checked globally, then for the accountant SKU, and it
        /// decides the login control, layout and first page. Close, remind-me and message options
        /// come from RMOptions; the show-intro flag is kept only if Helper.DoWeNeedToShowPreroa
        /// allows it. Non-admin reminder state is loaded last. Loaded is hooked so window-level
        /// setup waits until a hosting Window exists.
        /// </summary>
        public PREROA_ROAUC(RMOptions options)
        {
            InitializeComponent();
            Helper.SourceWorkflow = options.source;
            Helper.CheckIfCefBrowserIsEnabled();

            // Either the V1 or the V2 login control; both receive the same mode, realm-creation
            // flag and callback below.
            IPPLoginUpgrade ippLoginCon = null;
            Helper.GetIfPreroaRoaV3IsEnabledForAll();
            if (!Helper.isPreRoaV3Enabled)
            {
                Helper.CheckIfPreroaV3EnabledForAccountantSKU();
            }
            
            if (Helper.isPreRoaV3Enabled)
            {
                ippLoginCon = IPPLoginUserConV2;
                preroaV2.Visibility = Visibility.Visible;
                if (Helper.isCefBrowserEnabled)
                {
                    viewboxCefBrowV2.Visibility = Visibility.Visible;
                    viewboxPreroa.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                ippLoginCon = IPPLoginUserCon;
                preroaV1.Visibility = Visibility.Visible;
                if (Helper.isCefBrowserEnabled)
                {
                    CefBrowserUC.Visibility = Visibility.Visible;
                    webBrowser.Visibility = Visibility.Hidden;
                }
            }
            
            ippLoginCon.SetRemindMeLoginMode(options.source);
            ippLoginCon.CanRealmMgmtCreateRealm(options.canRMCreateRealm);
            // Removing before adding keeps callBack subscribed only once, even if this runs again
            // on the same login control, because delegates with the same target and method compare
            // equal.
            ippLoginCon._cb -= new IPPLoginUpgrade.callBackForIppUpgrade(callBack);
            ippLoginCon._cb += new IPPLoginUpgrade.callBackForIppUpgrade(callBack);
            SetTheCurrentWorkflow();
            // The options flag counts only when Helper.DoWeNeedToShowPreroa agrees; otherwise the
            // intro page is skipped.
            ShowPreROAScreen = Helper.DoWeNeedToShowPreroa() ? options.isShowPreROA : false;
            ShowRemindMeOption = options.ShowRemindMe;
            CanWindowClose = options.ShowCloseButton;
            // Cached on Helper because DoWeWantToShowRemindMe and ShowTheWindow read
            // Helper.IsSoftBlockCountEnabled later.
            Helper.IsSoftBlockCountEnabled = Helper.IsSoftblockCntEnabled();
            ShowMessageforCancel = options.ShowMessageforCancel;
            ShowMessageforNonAdmin = options.ShowMessageforNonAdmin;
            // ReadDCEValues runs before the next lines, which copy noOfDaysUserHasSkipped and
            // compute the someone-else switch from the values it loads.
            Helper.ReadDCEValues();
            SetUp.Utils.Helper.noOfDaysUserHasSkipped = Helper.noOfDaysUserHasSkipped;
            // True while skips remain. For example, a maximum of 3 with 1 used gives 2, so true;
            // with 3 used it gives 0, so false.
            Helper.IsEnableSomeOneElse = (Helper.SomeElseMaxSkipCount - Helper.getSomeOneElseSkipCount()) > 0;
            // Runs after ShowRemindMeOption was copied from options, so its result replaces the
            // option value.
            DoWeWantToShowRemindMe(Helper.noOfDaysUserHasSkipped);
            UpdateWorkflow(options.source);
            if (Helper.isCefBrowserEnabled)
            {
                jsClass = new RealmMgtCefBrowser(this);
                if (jsClass != null)
                {
                    jsClass.InitCef("RM_PreROA");
                }
                // In CEF mode the V1 back button starts hidden; ShowTheWindow and
                // ShowOrHideBackButton decide its visibility later.
                btnBack.Visibility = Visibility.Hidden;
            }
            if (Helper.isPreRoaV3Enabled)
            {
                // The V3 path preloads its pages and then reads the cancel-message setting, which
                // replaces the value copied from options.
                setFirstScreenForPreroaV2(options.url);
                ShowMessageforCancel = Helper.GetTheStatusOfCancelMessage();
                Helper.updatePreRoaVersionUserFact("2");
                string sku = Helper.GetCurrentSKU().ToLower();
                // Non-accountant SKUs get a skip button labelled according to the sign-up switch.
                // Accountant SKUs get the combo box in SetAdminEmailAndShowRoaV2 instead.
                if (sku != "accountant" && sku != "belacct")
                {
                    if (Helper.isIUSSignUpEnabled)
                    {
                        btnSkipV3.Content = "Sign up later";
                    }
                    else
                    {
                        btnSkipV3.Content = "Sign in later";
                    }
                }
            }
            else
            {
                SetTheBrowser(options.url);
                Helper.updatePreRoaVersionUserFact("1");
            }
            Helper.TrackWhenUserSawPREROA(options.source);
            // Non-admin reminder setup loads the admin address and the days left. For the
            // close-button variant it also loads the stored counters, which
            // GetEmailReminderUICodeCloseButtonFlow needs, before computing the stage.
            if (OIIREALMMGMT.IsNonAdminEmailReminderEnabled())
            {
                adminReminderEmailId = Helper.GetTheAdminEmailID();
                nonAdminDaysLeftForEmailReminder = OIIREALMMGMT.GetNonAdminDaysLeftForEmailReminder();
                isNonAdminCloseButtonFlowEnabled = OIIREALMMGMT.IsNonAdminEmailReminderCloseButtonFlowEnabled();
                if (isNonAdminCloseButtonFlowEnabled)
                {
                    currentEmailReminderCount = OIIREALMMGMT.GetNonAdminEmailReminderCount();
                    currentCloseButtonCount = OIIREALMMGMT.GetNonAdminCloseButtonCount();
                    nonAdminFlowExecutedAtFileOpenCount = OIIREALMMGMT.GetNonAdminFlowFileOpenExecutedCount();
                    // Any reminder already sent counts as mail sent at file open.
                    isMailSentAtFileOpen = (currentEmailReminderCount > 0) ? true : false;
                    GetEmailReminderUICodeCloseButtonFlow();
                    LogMessage(CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Close Button Flow Enabled for CF");
                }
                // Only the non-CEF browser is preloaded with the email-to-admin page. In CEF mode
                // ShowEmailReminderWindow loads it when it is needed.
                if (!Helper.isCefBrowserEnabled)
                {
                    SetTheBrowserForEmailToAdmin();
                }
                LogMessage(CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Enabled for CF");
            }
            Helper.SetSendEmailForResetIntuitIdRevamp(false);
            // Loaded is used because the hosting Window can only be found after the control is
            // placed in it.
            this.Loaded += UserControl_Loaded;
            Helper.ShowBackBackButtonStatus();

        }
        /// <summary>
        /// Request-for-access variant. It always uses the V1 login control and layout, gates the
        /// intro page with Helper.DoWeNeedToShowRFAPreroa and loads the RFA intro URL.
        /// Helper.SourceWorkflow comes from the RFA options and is assigned after
        /// SetTheCurrentWorkflow and the intro-page check. The tracking prefix becomes RFA:: plus
        /// that source.
        /// </summary>
        public PREROA_ROAUC(RMOptions options, RFAOptions rfaOptions)
        {
            InitializeComponent();
            Helper.CheckIfCefBrowserIsEnabled();
            // CEF is initialised before SetTheBrowserForRFA, which calls jsClass in CEF mode.
            if (Helper.isCefBrowserEnabled)
            {
                jsClass = new RealmMgtCefBrowser(this);
                jsClass.InitCef("RFA_PreROA");
            }


            IPPLoginUserCon.SetRemindMeLoginMode(options.source);
            IPPLoginUserCon.CanRealmMgmtCreateRealm(options.canRMCreateRealm);

            preroaV1.Visibility = Visibility.Visible;
            IPPLoginUserCon._cb -= new IPPLoginUpgrade.callBackForIppUpgrade(callBack);
            IPPLoginUserCon._cb += new IPPLoginUpgrade.callBackForIppUpgrade(callBack);
            SetTheCurrentWorkflow();
            ShowPreROAScreen = Helper.DoWeNeedToShowRFAPreroa() ? rfaOptions.ShowRFAPreROA : false;
            ShowRemindMeOption = options.ShowRemindMe;
            CanWindowClose = options.ShowCloseButton;
            Helper.SourceWorkflow = rfaOptions.source.ToString();
            // ShowRFA together with a realm ID makes the Loaded handler attach
            // RFA_PREROA_Window_Closing instead of Window_Closing.
            Helper.ShowRFA = rfaOptions.ShowRFA;
            ShowMessageforCancel = options.ShowMessageforCancel;
            ShowMessageforNonAdmin = options.ShowMessageforNonAdmin;
            SetTheBrowserForRFA(rfaOptions.rfaPreROAUrl);
            CURRENT_TRACKING_WINDOW = "RFA::" + Helper.SourceWorkflow;
            RFAHelper.FactTrackWhenUserViewedRFAPreROA(Helper.SourceWorkflow);
            this.Loaded += UserControl_Loaded;
        }
        /// <summary>
        /// Gives the host window a fixed 1069 by 736 size, then positions it from the primary
        /// screen size and this control's own Width and Height.
        /// </summary>
        void centerThewindowForV2(Window _window)
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            _window.Width = 1069;
            _window.Height = 736;
            _window.Left = (screenWidth / 2) - (this.Width / 2);
            _window.Top = (screenHeight / 2) - (this.Height / 2);
            TraceMessage.Info("PreROA_ROAUCWindow V2:centerThewindow is completed.");
        }

        /// <summary>
        /// Runs once the control is inside a Window. It records the window, sets CurrWindow to the
        /// intro page and attaches one Closing handler. It may also remove the caption close
        /// button, and then either shows the intro page or jumps to sign-in.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            windowHandleForUC = Window.GetWindow(this);
            CurrWindow = CurrentWindow.PREROA_WINDOW;
            if (windowHandleForUC != null)
            {
                if(Helper.isPreRoaV3Enabled)
                {
                    centerThewindowForV2(windowHandleForUC);
                }
                // The RFA context (realm ID plus ShowRFA) gets the RFA closing handler; every
                // other flow gets Window_Closing.
                if (Helper.HasRealmID() && Helper.ShowRFA)
                    windowHandleForUC.Closing += new System.ComponentModel.CancelEventHandler(RFA_PREROA_Window_Closing);
                else
                    windowHandleForUC.Closing += new System.ComponentModel.CancelEventHandler(Window_Closing);
            }
            // && binds tighter than ||, so this reads (close not allowed and window present) or
            // (window present and the RFA intro close button not allowed). The style is read, the
            // WS_SYSMENU bit is cleared, and the result is written back.
            if (CanWindowClose == false && windowHandleForUC != null || windowHandleForUC != null && ShowCloseButtonInRFAPreROAWindow() == false)
            {
                IconHelper.RemoveIcon(windowHandleForUC);
                var windowHandle = new System.Windows.Interop.WindowInteropHelper(windowHandleForUC).Handle;
                SetWindowLong(windowHandle, GWL_STYLE, GetWindowLong(windowHandle, GWL_STYLE) & ~WS_SYSMENU);
            }

            // With the intro page disabled, the sign-in view appears at once and CurrWindow
            // becomes ROA_WINDOW, which changes what Window_Closing records.
            if (ShowPreROAScreen == false)
            {
                CurrWindow = CurrentWindow.ROA_WINDOW;
                webBrowser.Visibility = Visibility.Hidden;
                LoginWindow();
                LogMessage(CURRENT_TRACKING_WINDOW + " :PreROA is disabled so ROA window loaded first");
            }
            else
            {
                // Records that the intro page was seen, using the source workflow now set on
                // Helper.
                Helper.TrackWhenUserSawPREROA(Helper.SourceWorkflow);

            }
            LogMessage(CURRENT_TRACKING_WINDOW + " :PreROA window loaded");
        }
        /// <summary>
        /// Outside the RFA context (no realm ID, no ShowRFA or no window yet) the close button is
        /// allowed. In RFA for file-open and company sources it is allowed only when hard and soft
        /// block are both off and no-block is on. For example, soft block on gives false, and all
        /// three off also gives false. Other RFA sources follow IsShowCloseButtonPreRoaEnabled.
        /// </summary>
        public bool ShowCloseButtonInRFAPreROAWindow()
        {
            if(Helper.HasRealmID() && Helper.ShowRFA && windowHandleForUC != null)
            {
                if (Helper.SourceWorkflow == PointOfNeed.FileOpen.ToString() || Helper.SourceWorkflow == PointOfNeed.MyCompany.ToString())
                {
                    if (RFADCEConfig.IsHardBlockEnabled() || RFADCEConfig.IsSoftBlockEnabled() || !RFADCEConfig.IsNoBlockEnabled())
                    {
                        // If hard or soft block is enabled then close button will disable
                        return false;
                    }
                    return true;
                }
                else
                {
                    return RFADCEConfig.IsShowCloseButtonPreRoaEnabled();
                }
            }
            return true;
        }
        /// <summary>
        /// Sign-in view counterpart. In RFA for file-open and company sources it returns true when
        /// hard block is off or soft block or no-block is on, so only hard block on with the other
        /// two off gives false. Outside the RFA context, and after any exception, it returns false,
        /// so ShowTheWindow adds no close icon there.
        /// </summary>
        public bool ShowCloseButtonInRFAROAWindow()
        {
            try
            {
                if (Helper.HasRealmID() && Helper.ShowRFA && windowHandleForUC != null)
                {
                    if (Helper.SourceWorkflow == PointOfNeed.FileOpen.ToString() || Helper.SourceWorkflow == PointOfNeed.MyCompany.ToString())
                    {
                        if (!RFADCEConfig.IsHardBlockEnabled() || RFADCEConfig.IsSoftBlockEnabled() || RFADCEConfig.IsNoBlockEnabled())
                        {
                            return true;
                        }
                        return false;
                    }
                    else
                    {
                        return RFADCEConfig.IsShowCloseButtonPreRoaEnabled();
                    }
                }
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request For Access : ShowCloseButtonInRFAROAWindow" + e.ToString());
            }
            return false;
            
        }
        #region Private methods
        /// <summary>
        /// Reads a REALMMANAGEMENT config value and falls back per key when it is empty. For
        /// PREROA_URL, the V1 switch must equal exactly "True" to pick the old URL; otherwise the
        /// environment value is tried, then the V2 constant. Unlisted keys keep whatever config
        /// returned. An exception is logged and the value reached so far is returned.
        /// </summary>
        private String GetUrls(string configurationKey)
        {
            String url = "";
            try
            {
                url = ConfigEngine.Instance.GetValue("REALMMANAGEMENT", configurationKey);
                if (String.IsNullOrEmpty(url))
                {
                    switch (configurationKey)
                    {
                        case "PREROA_URL":
                            if (ConfigEngine.Instance.GetValue("REALMMANAGEMENT", "PREROA_URL_V1") == "True")
                            {
                                url = PreRoaUrls.PREROA_OLD_URL;
                                break;
                            }
                            url = Helper.GetConfigValuefromQBEnvironment("OIIPreROAURL");
                            if (String.IsNullOrEmpty(url))
                            {
                                url = PreRoaUrls.PREROA_V2_URL;
                                break;
                            }
                            break;
                        case "EMAILTOADMIN_URL":
                            url = PreRoaUrls.EMAIL_TO_ADMIN_URL;
                            break;
                        case "EMAILSTATUS_URL":
                            url = PreRoaUrls.EMAIL_STATUS_URL;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("GetUrls:: exception has been thrown " + e.Message);
            }
            return url;
        }
        /// <summary>
        /// Exposes only the V1 login control's browser objects; the V2 control is not consulted by
        /// either accessor.
        /// </summary>
        public WebBrowser GetEmbeddedBrowserOfIUS()
        {
            return this.IPPLoginUserCon.GetBrowserObject();
        }
        public CefSharp.Wpf.ChromiumWebBrowser GetCefBrowserObject()
        {
            return this.IPPLoginUserCon.GetCefBrowserObject();
        }
        #endregion
        /// <summary>
        /// Tears down the login controls and browsers. The V1 login control is told the window is
        /// closing whenever webBrowser exists; the V2 control and the four V3 browsers only when V3
        /// is enabled; the two email browsers last. Window_Closing calls this directly after
        /// recording a close.
        /// </summary>
        public void Dispose()
        {
            if (webBrowser != null)
            {
                this.IPPLoginUserCon.window_Closing();
                webBrowser.Dispose();
            }
            if (Helper.isPreRoaV3Enabled)
            {
                this.IPPLoginUserConV2.window_Closing();
                if (preroaWebBrowser != null)
                {
                    preroaWebBrowser.Dispose();
                }
                if (askAdminEmailIDWebBrowser != null)
                {
                    askAdminEmailIDWebBrowser.Dispose();
                }
                if (AskEmailIdToSendMailWebBrowser != null)
                {
                    AskEmailIdToSendMailWebBrowser.Dispose();
                }
                if(leftOfRoaBrowser != null)
                {
                    leftOfRoaBrowser.Dispose();
                }
            }
            if (webBrowserEmailToAdmin != null)
                webBrowserEmailToAdmin.Dispose();
            if (webBrowserEmailStatus != null)
                webBrowserEmailStatus.Dispose();
        }

      
        /// <summary>
        /// Sets the tracking prefix and records that the intro page was shown. Add-user gets its
        /// own prefix and fact, file-open keeps the default prefix and records its own fact, and
        /// every other source gets ESI:: plus its name with no fact.
        /// </summary>
        private void UpdateWorkflow(String SourceFlow)
        {
            if (SourceFlow == "OIIADDUSER")
            {
                CURRENT_TRACKING_WINDOW = "ESI::AddUser";
                Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_PRE_ADDUSER_PREROA_SHOWN, "");
            }
            else if (SourceFlow == "OIIFILEOPEN")
            {
                Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_PRE_FILEOPEN_PREROA_SHOWN, "");
            }
            else
                CURRENT_TRACKING_WINDOW = "ESI::" + SourceFlow;
        }
        /// <summary>
        /// Loads the V1 intro page, using the configured PREROA_URL when none was passed. In CEF
        /// mode the script object is registered before the URL is set; in WebBrowser mode it
        /// becomes ObjectForScripting before navigation.
        /// </summary>
        private void SetTheBrowser(String urlpassed)
        {
            String Url = urlpassed;
            if (String.IsNullOrEmpty(Url))
                Url = GetUrls("PREROA_URL");
            ServerScripts _objectOfServerScripts = new ServerScripts(this);
            if (Helper.isCefBrowserEnabled)
            {
                bindJsClass(_objectOfServerScripts);
                jsClass.setCefBrowserUrl(Url);
            }
            else
            {
                webBrowser.ObjectForScripting = _objectOfServerScripts;
                webBrowser.Navigate(Url);
            }
        }

        /// <summary>
        /// Registers the script object under the name "external", but only while the CEF browser
        /// has no bound objects, so later calls leave the first object in place.
        /// CamelCaseJavascriptNames is off, so page script sees the .NET member names unchanged.
        /// aSync selects CefSharp's asynchronous binding. Failures are only logged.
        /// </summary>
        private void bindJsClass(ServerScripts serverScripts, bool aSync = false)
        {
            if (!Helper.isCefBrowserEnabled)
                return;
            try
            {
                if (!jsClass.GetChromiumWebBrowser().JavascriptObjectRepository.HasBoundObjects)
                {
                    var options = CefSharp.BindingOptions.DefaultBinder;
                    options.CamelCaseJavascriptNames = false;
                    jsClass.GetChromiumWebBrowser().JavascriptObjectRepository.Register("external",
                        serverScripts, isAsync: aSync, options: options);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PreROA: Failure in binding class for CEF " + ex.Message);
            }
        }
        /// <summary>
        /// In CEF mode only the URL changes and no new object is bound here; the WebBrowser path
        /// gets a fresh ServerScripts before navigating.
        /// </summary>
        private void SetTheBrowserForEmailToAdmin()
        {
            String Url = GetUrls("EMAILTOADMIN_URL");
            if (Helper.isCefBrowserEnabled)
            {
                jsClass.setCefBrowserUrl(Url);
            }
            else
            {
                webBrowserEmailToAdmin.ObjectForScripting = new ServerScripts(this);
                webBrowserEmailToAdmin.Navigate(Url);
            }
        }
        /// <summary>
        /// Same pattern as the email-to-admin page, for the V1 status page.
        /// </summary>
        public void SetTheBrowserForEmailStatus()
        {
            String Url = GetUrls("EMAILSTATUS_URL");
            if (Helper.isCefBrowserEnabled)
            {
                jsClass.setCefBrowserUrl(Url);
            }
            else
            {
                webBrowserEmailStatus.ObjectForScripting = new ServerScripts(this);
                webBrowserEmailStatus.Navigate(Url);
            }

        }
        /// <summary>
        /// V3 page confirming the email was sent. WebBrowser mode reuses
        /// AskEmailIdToSendMailWebBrowser with a new shared script object; CEF mode hides the
        /// admin-email viewbox and loads the page into the CEF view. Errors, including a URL that
        /// does not parse as a Uri, are logged.
        /// </summary>
        public void SetTheBrowserForEmailStatusV2()
        {
            try
            {
                String Url = GetUrlV3("OIIEmailSentPageV3");
                if (!Helper.isCefBrowserEnabled)
                {
                    _objectOfServerScripts = new ServerScripts(this);
                    AskEmailIdToSendMailWebBrowser.ObjectForScripting = _objectOfServerScripts;
                    AskEmailIdToSendMailWebBrowser.Navigate(new Uri(Url));
                }
                else
                {
                    viewboxAskAdminEmailIDWebBrowser.Visibility = Visibility.Hidden;
                    jsClass.setCefBrowserUrl(Url);
                }
                LogMessage("PREROAV3:EmailSentPage window is loaded and Email sent successfully");
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SetTheBrowserForEmailStatusV2:: SetTheBrowserForEmailStatusV2 exception has been thrown " + ex.Message);
            }
        }
        /// <summary>
        /// Returns to the V3 page for entering the address to send mail to, and steps the header
        /// back one screen.
        /// </summary>
        public void SetTheBrowserForNonAdminEmailSendV2()
        {
            try
            {
                String url = GetUrlV3("OIIProvideEmailToSendEmailV3");
                if (!Helper.isCefBrowserEnabled)
                {
                    _objectOfServerScripts = new ServerScripts(this);
                    AskEmailIdToSendMailWebBrowser.ObjectForScripting = _objectOfServerScripts;
                    AskEmailIdToSendMailWebBrowser.Navigate(new Uri(url));
                }
                else
                {
                    viewboxAskAdminEmailIDWebBrowser.Visibility = Visibility.Hidden;
                    jsClass.setCefBrowserUrl(url);
                }
                this.headerControl.MoveToBackScreen();
                LogMessage("PREROAV3:EmailSentPage window is loaded and back button is clicked");
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SetTheBrowserForNonAdminEmailSendV2:: SetTheBrowserForNonAdminEmailSendV2 exception has been thrown " + ex.Message);
            }
        }
        /// <summary>
        /// Picks the close-button stage for file-open. With MaxCloseButtonCount 3 and no mail sent,
        /// count 2 gives TILL_MAXCLOSEBUTTON_COUNT and count 3 gives AT_MAXCLOSEBUTTON_COUNT. Once
        /// mail was sent, or the count is above the maximum, the email count decides: reaching
        /// MaxEmailSentCount gives the hard-block stage, and fewer gives TILL_MAXEMAILSENT_COUNT.
        /// Other sources always get TILL_MAXCLOSEBUTTON_COUNT.
        /// </summary>
        public void GetEmailReminderUICodeCloseButtonFlow()
        {
            if (Helper.SourceWorkflow == "OIIFILEOPEN")
            {
                int MaxCloseButtonCount = OIIREALMMGMT.GetNonAdminEmailReminderMaxCloseButtonCount();
                if (!isMailSentAtFileOpen && currentCloseButtonCount < MaxCloseButtonCount)
                {
                    emailReminderUICodeCloseButtonFlow = EmailReminderUICodeCloseButtonFlow.TILL_MAXCLOSEBUTTON_COUNT;
                }
                else if (!isMailSentAtFileOpen && currentCloseButtonCount == MaxCloseButtonCount)
                {
                    emailReminderUICodeCloseButtonFlow = EmailReminderUICodeCloseButtonFlow.AT_MAXCLOSEBUTTON_COUNT;
                }
                else
                {
                    int MaxEmailSentCount = OIIREALMMGMT.GetNonAdminEmailReminderMaxEmailSentCount();
                    if (currentEmailReminderCount >= MaxEmailSentCount)
                    {
                        emailReminderUICodeCloseButtonFlow = EmailReminderUICodeCloseButtonFlow.AT_MAXEMAILSENT_COUNT_HARDBLOCK;
                        LogMessage(CURRENT_TRACKING_WINDOW + " IAMNOTADMIN: Hard Block Date is " + DateTime.Now.ToString("dd/MM/yyyy"));
                    }
                    else
                    {
                        emailReminderUICodeCloseButtonFlow = EmailReminderUICodeCloseButtonFlow.TILL_MAXEMAILSENT_COUNT;
                    }
                }
            }
            else //if Source is Add User and My Company
            {
                emailReminderUICodeCloseButtonFlow = EmailReminderUICodeCloseButtonFlow.TILL_MAXCLOSEBUTTON_COUNT;
            }
            TraceMessage.Info("RealmMgmt::IAMNOTADMIN EmailReminderUICodeCloseButtonFlow Enum code is " + ((int)emailReminderUICodeCloseButtonFlow).ToString());
        }
        /// <summary>
        /// Increments the in-memory count loaded in the constructor and stores the new value.
        /// </summary>
        public void UpdateNonAdminFlowExecutedCountAtFileOpen()
        {
            nonAdminFlowExecutedAtFileOpenCount++;
            TraceMessage.Info("IAMNOTADMIN: Flow Executed at File Open Count is " + nonAdminFlowExecutedAtFileOpenCount);
            OIIREALMMGMT.SetNonAdminFlowFileOpenExecutedCount(nonAdminFlowExecutedAtFileOpenCount);
        }
        /// <summary>
        /// Chooses the reminder stage from nonAdminDaysLeftForEmailReminder: positive gives
        /// TILL_ONELESSTHAN_MAXDAY, and zero gives ON_MAXDAY. A negative value for file-open
        /// reloads the stored count and maximum; for example, 3 sent with a maximum of 3 gives the
        /// hard-block code, and 2 gives MAXDAYS_PLUS_MAXREMINDERCOUNT. Other negative cases always
        /// get MAXDAYS_PLUS_MAXREMINDERCOUNT. The result is stored in the field and returned.
        /// </summary>
        public EmailReminderUICode GetEmailReminderUICode()
        {
            if (nonAdminDaysLeftForEmailReminder > 0)
                emailReminderUICode = EmailReminderUICode.TILL_ONELESSTHAN_MAXDAY;
            else if (nonAdminDaysLeftForEmailReminder == 0)
                emailReminderUICode = EmailReminderUICode.ON_MAXDAY;
            else if (Helper.SourceWorkflow == "OIIFILEOPEN")
            {
                currentEmailReminderCount = OIIREALMMGMT.GetNonAdminEmailReminderCount();
                maxEmailReminderCount = OIIREALMMGMT.GetNonAdminEmailReminderMaxClickCount();
                if (currentEmailReminderCount >= maxEmailReminderCount)
                {
                    emailReminderUICode = EmailReminderUICode.AFTER_MAXREMINDERCOUNT_HARDBLOCK;
                    LogMessage(CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Hard Block Date is " + DateTime.Now.ToString("dd/MM/yyyy"));
                }
                else
                    emailReminderUICode = EmailReminderUICode.MAXDAYS_PLUS_MAXREMINDERCOUNT;
            }
            else
                emailReminderUICode = EmailReminderUICode.MAXDAYS_PLUS_MAXREMINDERCOUNT;
            TraceMessage.Info("RealmMgmt::IAMNOTADMIN GetEmailReminderUICode Enum code is " + ((int)emailReminderUICode).ToString());
            return emailReminderUICode;
        }
        /// <summary>
        /// Adds one to the in-memory count, which was last loaded in the constructor or
        /// GetEmailReminderUICode, and stores it.
        /// </summary>
        public void SetOIICurrentEmailReminderCount()
        {
            currentEmailReminderCount++;
            TraceMessage.Info("IAMNOTADMIN: Current Reminder Count is " + currentEmailReminderCount);
            OIIREALMMGMT.SetNonAdminEmailReminderCount(currentEmailReminderCount);
        }
        public int GetNumberofEmailsSent()
        {
            return OIIREALMMGMT.GetNonAdminEmailReminderCount();
        }
        /// <summary>
        /// Takes the two characters at offset 8 of the user facts string as the sent count, adds
        /// one and caps it at 99 before storing. For example, "07" there stores 8; non-digits leave
        /// TryParse at 0 and store 1; 99 stays 99, which keeps the value within two characters.
        /// </summary>
        public void UpdateEmailReminderCounter()
        {
            String outString = Helper.ReadUserFactsDB("OII_USER_FACTSDATA");
            int NonAdminEmailSentCount = 0;
            if (!String.IsNullOrEmpty(outString))
            {
                int.TryParse(outString.Substring(8, 2), out NonAdminEmailSentCount);
            }
            NonAdminEmailSentCount++;
            LogMessage(CURRENT_TRACKING_WINDOW + " IAMNOTADMIN: Mail Sent Successfully Till now is " + NonAdminEmailSentCount);
            if (NonAdminEmailSentCount > 99) NonAdminEmailSentCount = 99;
            Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_EMAILSENT_COUNT, ""+NonAdminEmailSentCount);
        }
        /// <summary>
        /// Returns the remaining days when they are positive; at zero or below it reports the
        /// configured maximum days instead.
        /// </summary>
        public int GetNonAdminDaysLeftForEmailReminder()
        {
            TraceMessage.Info("IAMNOTADMIN: Days Left Till Email Reminder is exhaused " + nonAdminDaysLeftForEmailReminder);
            if(nonAdminDaysLeftForEmailReminder > 0)
                return nonAdminDaysLeftForEmailReminder;
            else
                return OIIREALMMGMT.GetNonAdminEmailReminderMaxDays();
        }
        /// <summary>
        /// RFA intro page. The URL comes from the caller, else RFA config, else the built-in
        /// constant. CEF mode switches visibility to the CEF control and binds the script object
        /// after setting the URL; WebBrowser mode navigates first and assigns ObjectForScripting
        /// afterwards.
        /// </summary>
        private void SetTheBrowserForRFA(String urlpassed)
        {
            String Url = urlpassed;
            if (String.IsNullOrEmpty(Url))
            {
                Url = RFADCEConfig.GetRFA_PREROA_URL();
                if (String.IsNullOrEmpty(Url))
                    Url = PreRoaUrls.RFA_PREROA_URL;
            }
            ServerScripts _objectOfServerScripts = new ServerScripts(this);
            if(Helper.isCefBrowserEnabled)
            {
                webBrowser.Visibility = Visibility.Hidden;
                CefBrowserUC.Visibility = Visibility.Visible;
                jsClass.setCefBrowserUrl(Url);
                bindJsClass(_objectOfServerScripts);
            }
            else
            {
                webBrowser.Navigate(Url);
                webBrowser.ObjectForScripting = _objectOfServerScripts;
            }
        }
        #region bool functions to determine what the OII workflow Is

        /// <summary>
        /// Attach mode is chosen when any one of the three Helper checks is true; otherwise the
        /// default workflow is stored on Helper.
        /// </summary>
        void SetTheCurrentWorkflow()
        {
            if (Helper.IsPayrollEnabled() || Helper.IsTSheetsActivated() || Helper.IsPaymentsRealmExist())
                Helper.currentworkflow = Helper.CurrentWorkflow.AttachEnabled;
            else
                Helper.currentworkflow = Helper.CurrentWorkflow.defaultvalue;
        }

        #endregion bool functions to determine what the OII workflow Is
        /// <summary>
        /// Runs through Dispatcher.Invoke, so it can be called from threads other than the UI
        /// thread. The V1 layout hides the other browsers, shows or loads the email-to-admin page,
        /// resizes to 490 by 620 and centers. It adds the caption icon only in the file-open
        /// close-button flow while the close count is below its maximum. V3 advances the header and
        /// shows the send-email page.
        /// </summary>
        public void ShowEmailReminderWindow()
        {
            this.Dispatcher.Invoke(() => {
                try
                {
                    if (!Helper.isPreRoaV3Enabled)
                    {
                        webBrowser.Visibility = Visibility.Hidden;
                        webBrowserEmailStatus.Visibility = Visibility.Hidden;
                        if (Helper.isCefBrowserEnabled)
                        {
                            SetTheBrowserForEmailToAdmin();
                        }
                        else
                        {
                            webBrowserEmailToAdmin.Visibility = Visibility.Visible;
                        }
                        if (windowHandleForUC != null)
                        {
                            windowHandleForUC.Width = 490;
                            windowHandleForUC.Height = 620;
                            centerThewindow(windowHandleForUC.Width, windowHandleForUC.Height);
                            if (isNonAdminCloseButtonFlowEnabled && Helper.SourceWorkflow == "OIIFILEOPEN"
                            && emailReminderUICodeCloseButtonFlow == EmailReminderUICodeCloseButtonFlow.TILL_MAXCLOSEBUTTON_COUNT)
                            {
                                IconHelper.AddIcon(windowHandleForUC);
                            }
                        }
                    }
                    else
                    {
                        this.headerControl.MoveToNextScreen();
                        viewboxPreroa.Visibility = Visibility.Hidden;
                        if(Helper.isCefBrowserEnabled)
                        {
                            this.viewboxAskEmailIdToSendMailWebBrowser.Visibility = Visibility.Hidden;
                            jsClass.setCefBrowserUrl(GetUrlV3("OIIProvideEmailToSendEmailV3"));
                        }
                        else
                        {
                            this.viewboxAskEmailIdToSendMailWebBrowser.Visibility = Visibility.Visible;
                        }
                        LogMessage("PREROAV3:ProvideEmailToSendEMail window is loaded");
                    }
                    // EMAILREMINDER_WINDOW makes Window_Closing count a close-button press and
                    // record the blocked completion value.
                    CurrWindow = CurrentWindow.EMAILREMINDER_WINDOW;
                    TraceMessage.Info("IAMNOTADMIN: Email Reminder Window shown");
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("IAMNOTADMIN:: ShowEmailReminderWindow exception has been thrown " + ex.Message);
                }
            });
        }
        /// <summary>
        /// Switches to the email status page at 630 by 400, centered. Unlike
        /// ShowEmailReminderWindow it does not marshal to the UI thread, so callers must already be
        /// on it. In the file-open close-button flow the close icon is removed only in the
        /// hard-block stage with hard block enabled; otherwise the icon is added.
        /// </summary>
        public void ShowEmailStatusWindow()
		{
            try
            { 
                if(Helper.isCefBrowserEnabled)
                {
                    webBrowserEmailToAdmin.Visibility = Visibility.Hidden;
                    webBrowser.Visibility = Visibility.Hidden;
                    CefBrowserUC.Visibility = Visibility.Visible;
                }
                else
                {
                    webBrowserEmailToAdmin.Visibility = Visibility.Hidden;
                    webBrowser.Visibility = Visibility.Hidden;
                    webBrowserEmailStatus.Visibility = Visibility.Visible;
                }
				if (windowHandleForUC != null)
				{
					windowHandleForUC.Width = 630;
					windowHandleForUC.Height = 400;
					if (isNonAdminCloseButtonFlowEnabled && Helper.SourceWorkflow == "OIIFILEOPEN")
					{
						if (emailReminderUICodeCloseButtonFlow == EmailReminderUICodeCloseButtonFlow.AT_MAXEMAILSENT_COUNT_HARDBLOCK && OIIREALMMGMT.IsNonAdminEmailReminderHardBlockEnabled())
						{
							IconHelper.RemoveCloseIcon(windowHandleForUC);
						}
						else
						{
							IconHelper.AddIcon(windowHandleForUC);
						}
					}
					centerThewindow(windowHandleForUC.Width, windowHandleForUC.Height);
				}
				// EMAILSTATUS_WINDOW makes Window_Closing store "2" as the completion value.
				CurrWindow = CurrentWindow.EMAILSTATUS_WINDOW;
                TraceMessage.Info("IAMNOTADMIN: Email Status Window shown");
            }
            catch (Exception ex)
            {
                TraceMessage.Error("IAMNOTADMIN:: ShowEmailStatusWindow exception has been thrown " + ex.Message);
            }
        }
        /// <summary>
        /// Returns to the V1 intro page at 840 by 720. In CEF mode it reloads the PREROA_URL into
        /// the CEF view instead of showing a separate browser.
        /// </summary>
        public void ShowPreROAWindow()
        {
            try
            {
                webBrowserEmailToAdmin.Visibility = Visibility.Hidden;
                webBrowserEmailStatus.Visibility = Visibility.Hidden;
                if (Helper.isCefBrowserEnabled)
                {
                    jsClass.setCefBrowserUrl(GetUrls("PREROA_URL"));
                }
                else
                {
                    webBrowser.Visibility = Visibility.Visible;
                }
                if (windowHandleForUC != null)
                {
                    windowHandleForUC.Width = 840;
                    windowHandleForUC.Height = 720;
                    // The close icon is removed only for the non-admin close-button flow in
                    // file-open when closing was not allowed by the options.
                    if (isNonAdminCloseButtonFlowEnabled && !CanWindowClose && Helper.SourceWorkflow == "OIIFILEOPEN")
                    {
                        //Removing Close Icon from Pre-ROA during File Open IAmNotAdmin Non-CloseButton Flow
                        IconHelper.RemoveCloseIcon(windowHandleForUC);
                    }
                    centerThewindow(windowHandleForUC.Width, windowHandleForUC.Height);
                }
                CurrWindow = CurrentWindow.PREROA_WINDOW;
                TraceMessage.Info("IAMNOTADMIN: PreROA Window shown");
            }
            catch (Exception ex)
            {
                TraceMessage.Error("IAMNOTADMIN:: ShowPreROAWindow exception has been thrown " + ex.Message);
            }
        }
        /// <summary>
        /// Static helper that returns the WinINet result directly, without looking at the
        /// connection type.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            int Description;
            return InternetGetConnectedState(out Description, 0);
        }

        /// <summary>
        /// Marshals to the UI thread and optionally shows the server error box. It then sets
        /// closeWithoutWarning before Close, so the closing handlers skip the confirmation, and
        /// finally reports _status through callBack. An exception is logged, and in that case
        /// callBack is not reached.
        /// </summary>
        public void CloseWindowWithOrWithoutWarning(Boolean showError = false, SetUp.Utils.RoaStatus _status = RoaStatus.NONE)
        {
            this.Dispatcher.Invoke(() => 
          {
              try
              {
                  if (showError == true && ShowMessageforCancel)
                  {
                      CustomMessageBox.Show("The server encountered a temporary error and could not complete your request. Try again later.", "Server connection lost", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                      TraceMessage.Error("RemindMeLoginWindow::CloseWindowWithOrWithoutWarning an explicit call to close the window has been called");
                  }
                  closeWithoutWarning = true;
                  if (windowHandleForUC != null)
                      windowHandleForUC.Close();
                  TraceMessage.Info("callback function is being triggered from CloseWindowWithOrWithoutWarning ");
                  callBack(_status);
              }
              catch (Exception ex)
              {
                  TraceMessage.Error("RemindMeLoginWindow::CloseWindowWithOrWithoutWarning an exception has been thrown " + ex.Message);
              }
          });
         }
        /// <summary>
        /// Closing handler for the RFA context. It sets the RFA status to window-closed only when
        /// no tokens exist and the user closed manually. It asks for confirmation only if, in
        /// addition, closeWithoutWarning is false, cancel messages are on and the sign-in view
        /// showed its close button. Answering Yes (continue to sign in) cancels the close.
        /// </summary>
        public void RFA_PREROA_Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ProxyToQB.LogMessage("Entering RFA_PREROA_Window_Closing...");
            try
            {
                if (CheckIdentityManagerOAuthTokensExist() == false && bUserClosedManually == true)
                {
                    RFAHelper.RFA_STATUS = RFAStatus.RFA_PRE_ROA_WINDOW_CLOSED;
                    ProxyToQB.LogMessage("Request For Access : User closed RFA Pre-ROA Manually");
                    if (closeWithoutWarning == false)
                    {
                        //QBISTRING: Text shown when user clicks into the "x" , cancel, escape key with showrefreshmessage
                        var PreroaClosePopUpMessage = "\nTo continue using QuickBooks seamlessly in future, sign in to your Intuit Account now.";
                        if(ShowMessageforCancel && bUserClickedCloseInRFAROASceen)
                        {
                            if (Helper.SourceWorkflow == PointOfNeed.FileOpen.ToString())
                            {
                                //If File Open, then another close message will be fetched for ROA close scenario
                                String ROAMessage = RFADCEConfig.GetCloseMessage();
                                if (String.IsNullOrEmpty(ROAMessage))
                                    ROAMessage = PreroaClosePopUpMessage;
                                if (CustomMessageBox.ShowYesNo(windowHandleForUC, ROAMessage, MessageBoxTitle, "Continue to Sign in", "Cancel", MessageBoxImage.Exclamation, 14, ManagedCommon.Windows.FontFormatType.Bold) == MessageBoxResult.Yes)
                                {
                                    e.Cancel = true;
                                }
                            }
                            else
                            {
                                if (CustomMessageBox.ShowYesNo(windowHandleForUC, PreroaClosePopUpMessage, MessageBoxTitle, "Continue to Sign in", "Cancel", MessageBoxImage.Exclamation, 14, ManagedCommon.Windows.FontFormatType.Bold) == MessageBoxResult.Yes)
                                {
                                    e.Cancel = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("Request For Access : RFA_PREROA_Window_Closing - Error while closing the RFA PreROA Window" + ex.ToString());
            }
        }
        /// <summary>
        /// Main closing handler. Without tokens, after a manual close and without
        /// closeWithoutWarning, it may ask for confirmation: Yes cancels the close, while No
        /// records facts and disposes. The later blocks then run in order regardless: the V3
        /// reminder date if the close was not cancelled, the back-button hard-block fact, non-admin
        /// counters for the email pages and the connected-service fact.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                Boolean bIdentityManagerExists = CheckIdentityManagerOAuthTokensExist();
                if (bIdentityManagerExists == false && bUserClosedManually == true && closeWithoutWarning == false)
                {
                    //QBISTRING: Text shown when user clicks into the "x" , cancel, escape key.
                    var closeConfirmationMessage = "";
                    if (Helper.SourceWorkflow == "MyCompany" || Helper.SourceWorkflow == "OIIFILEOPEN")
                    {
                        closeConfirmationMessage = "\nAre you sure you want to cancel signing in to your Intuit account?";
                    }
                    else if (Helper.SourceWorkflow == "CRM")
                    {
                        closeConfirmationMessage = "\nAre you sure you want to cancel signing in to your Intuit account?";
                    }
                    else if (Helper.SourceWorkflow == "PAYROLL_ACT_DD" || Helper.SourceWorkflow == "AppShell : PayrollMoneyMovementV2Plugin")
                    {
                        closeConfirmationMessage = "\nTo begin activation, you’ll need to sign in to your Intuit account";
                    }
                    else
                    {
                        closeConfirmationMessage = "Are you sure you want to cancel signing in to your Intuit account? \nClicking Cancel will cancel adding user to the company. To assign user roles and permission you'll need to sign in to your Intuit account";
                    }
                    
                    // With cancel messages off, no prompt appears and none of the facts in the No
                    // branch below are written.
                    if (ShowMessageforCancel)
                    {
                        if (CustomMessageBox.ShowYesNo(windowHandleForUC, closeConfirmationMessage, MessageBoxTitle,
                             "Continue to Sign in", "Cancel", MessageBoxImage.Exclamation, 14) == MessageBoxResult.Yes)
                        {
                            e.Cancel = true;
                        }
                        else
                        {
                            LogMessage(CURRENT_TRACKING_WINDOW + " :PreROA/ROA-User closed the form");
                            if (CurrWindow == CurrentWindow.ROA_WINDOW)
                            {
                                Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_USER_CLOSED_WINDOW_WHENROAIS_SHOWN, "");
                            }


                            // Remaining skip days. showRemindMeWindow (-2) is recorded as -2. A
                            // value of 0 or more is subtracted from the total, so a total of 30
                            // with 7 skipped gives 23. Anything else, meaning -1, records
                            // NothingIsLeft, which is 0.
                            int daysOfRemainingSkip = 0;
                            if (Helper.noOfDaysUserHasSkipped == (int)FLAGSTOSHOWREMINDMEWINDOW.showRemindMeWindow)
                            {
                                daysOfRemainingSkip = Helper.noOfDaysUserHasSkipped;
                            }
                            else if (Helper.noOfDaysUserHasSkipped >= (int)FLAGSTOSHOWREMINDMEWINDOW.NothingIsLeft)
                            {
                                daysOfRemainingSkip = OIIREALMMGMT.GetTotalSkipDays(false) - Helper.noOfDaysUserHasSkipped;
                            }
                            else
                            {
                                daysOfRemainingSkip = (int)FLAGSTOSHOWREMINDMEWINDOW.NothingIsLeft;
                            }
                            Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_REMAININGSKIP_DAYS, "" + daysOfRemainingSkip);
                            //ROA Screen
                            if (CurrWindow == CurrentWindow.ROA_WINDOW)
                            {
                                Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_ADMIN_CLOSED, "");

                                //Telemetry for tracking exit addusers when either ROA or EE page is shown
                                if (Helper.SourceWorkflow == "OIIADDUSER")
                                {
                                    Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_ADD_USER_ROA_CLOSED_MANUALLY, "");
                                    Helper.WriteUserFactsToDB();
                                }
                            }
                            Helper.WriteFactsToDB();
                            // Disposes the browsers here, inside the Closing event, after the
                            // facts are written.
                            this.Dispose();
                        }
                    }
                }
                else if (isBlocked && (bUserClosedManually == true || bIdentityManagerExists == true))
                {
                    // Reached only when the confirmation branch was not entered, for example when
                    // tokens exist or the close came from code; a blocked company is then
                    // unblocked.
                    Helper.UpdateCompanyFlagToDenoteBlock(unBlocked);
                }
                //Write Pre-ROA to Admin CF for v2
                if (Helper.isPreRoaV3Enabled && !e.Cancel)
                {
                    //If user clicks into "X" , cancel, escape key.
                    if (bUserClosedManually == true && Helper.SourceWorkflow == "OIIFILEOPEN")
                    {
                        var remindMeLaterDays = ConfigEngine.Instance.GetValue("REALMMANAGEMENT", "PREROAV3SKIPDAYS");
                        var defaultDays = OIIREALMMGMT.GetSomeoneElseRemindMeDays();
                        int skipDays;
                        if (remindMeLaterDays != null && Int32.TryParse(remindMeLaterDays, out skipDays))
                            defaultDays = skipDays;
                        if (defaultDays != 0)
                        {
                            string remindedDate = Helper.getRemindMeDate(defaultDays.ToString());
                            string TodayDateAsString = DateTime.Today.ToString("MM/dd/yyyy");
                            SetTheReminderDate(remindedDate, TodayDateAsString);
                        }
                    }
                    Helper.WriteFactsToDB();
                    this.Dispose();
                }
                // User has not clicked the back button and it is a Hard Block Scenario
                if (bIdentityManagerExists == true && btnBack.Visibility == Visibility.Hidden)
                {
                    Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_BACK_BUTTON_HARD_BLOCKED_WINDOW_CLOSE, "");
                    Helper.WriteFactsToDB();
                }
                // The completion value is blocked (1) for the email-reminder page and "2" for the
                // status page; other pages write no completion fact.
                string nonAdminFlowCompleted = blocked;
                //IAMNOTADMIN
                if (CurrWindow == CurrentWindow.EMAILREMINDER_WINDOW)
                {
                    nonAdminFlowCompleted = blocked;
                    // Each close of the reminder page in the file-open close-button flow, before
                    // any mail is sent, adds one to the stored close count, which
                    // GetEmailReminderUICodeCloseButtonFlow compares with its maximum on the next
                    // run.
                    if (isNonAdminCloseButtonFlowEnabled && Helper.SourceWorkflow == "OIIFILEOPEN" && isMailSentAtFileOpen == false)
                    {
                        currentCloseButtonCount++;
                        OIIREALMMGMT.SetNonAdminCloseButtonCount(currentCloseButtonCount);
                    }
                    Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_FLOWCOMPLETED, nonAdminFlowCompleted);
                    Helper.WriteUserFactsToDB();
                    LogMessage(CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer Closing Window at Email Reminder screen");
                }


                if (CurrWindow == CurrentWindow.EMAILSTATUS_WINDOW)
                {
                    nonAdminFlowCompleted = "2";
                    Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_FLOWCOMPLETED, nonAdminFlowCompleted);
                    Helper.WriteUserFactsToDB();
                    LogMessage(CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer Closing Window at Email Status screen");
                }
                //PreROAV3_ConnectedService fact
                if (Helper.isPreroaConnectedServiceShown)
                {
                    Helper.updateConnectedServiceUserFact("1");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error while closing the No Realm PreROA Window" + ex.ToString());
            }
        }

        //To show or hide back button
        private void ShowOrHideBackButton()
        {
            //if back button hardblock is disabled not showing it for both atleast
            if (!Helper.isBackButtonHardBlockDisabled && Helper.SourceWorkflow == "OIIFILEOPEN")
            {
                //If this method returns true it means user has exhausted back button limit for the company & QB instance
                if (Helper.CheckIfUserHasExahaustedBackButton())
                {
                    // Limit reached: the back button of the current layout is hidden and the
                    // hard-block fact is written at once.
                    if(Helper.isPreRoaV3Enabled)
                    {
                        btnBackV2.Visibility = Visibility.Hidden;
                        LogMessage("PREROAV3:ROAWindow is loaded and back button is Disabled");
                    }
                    else
                    {
                        btnBack.Visibility = Visibility.Hidden;
                    }
                    Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_BACK_BUTTON_HARD_BLOCKED, "");
                    Helper.WriteFactsToDB();
                }
                else
                {
                    // The back button stays available, and backButtonAvialbleAfterBlock tells the
                    // back handlers to mark backButtonClicked. V1 places the button with a margin
                    // that depends on CEF mode; V3 leaves btnBackV2 unchanged here.
                    backButtonAvialbleAfterBlock = true;
                    if(!Helper.isPreRoaV3Enabled)
                    {
                        btnBack.Visibility = Visibility.Visible;
                        if (Helper.isCefBrowserEnabled)
                        {
                            btnBack.Margin = new System.Windows.Thickness(165, 645, -210, 12);
                        }
                        else
                        {
                            btnBack.Margin = new System.Windows.Thickness(472, 628, -110, 23);
                        }
                    }
                }
            }
            else
            {
                // Outside file-open, or when the back-button hard block is disabled, the V1 back
                // button is always shown at the WebBrowser-mode margin.
                if(!Helper.isPreRoaV3Enabled)
                {
                    btnBack.Margin = new System.Windows.Thickness(472, 628, -110, 23);
                    btnBack.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Repeats the start of UserControl_Loaded, but uses windowHandleForUC as already set and
        /// attaches no Closing handler.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CurrWindow = CurrentWindow.PREROA_WINDOW;
            if (CanWindowClose == false)
            {
                var windowHandle = new System.Windows.Interop.WindowInteropHelper(windowHandleForUC).Handle;
                SetWindowLong(windowHandle, GWL_STYLE, GetWindowLong(windowHandle, GWL_STYLE) & ~WS_SYSMENU);
            }
            if (ShowPreROAScreen == false)
            {
                CurrWindow = CurrentWindow.ROA_WINDOW;
                webBrowser.Visibility = Visibility.Hidden;
                LoginWindow();
                LogMessage(CURRENT_TRACKING_WINDOW + " :PreROA is disabled so ROA window loaded first");
            }

            LogMessage(CURRENT_TRACKING_WINDOW + " :PreROA window loaded");
        }

        /// <summary>
        /// Sends every message both to the tracking sync and to the trace log.
        /// </summary>
        private void LogMessage(String message)
        {
            Helper.TrackLoginSync(message);
            TraceMessage.Info(message);

        }

        /// <summary>
        /// Skip button. bUserClosedManually is cleared first, so the Closing handler treats the
        /// close as a deferral. The deferral days come from RemindMeFrequency config, else 7. It
        /// then shows the reminder message, tracks the skip, increments the usage skip count and
        /// closes through CloseAfterDefer. A non-numeric config value makes Int32.Parse throw; the
        /// catch logs it and the window stays open.
        /// </summary>
        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bUserClosedManually = false;
                //by default next time after skipping is 7 days unless updated via registry
                loginDeferredFor = 7;
                //ReMindMeAt will store at DateOfReckoning
                string remindMeLaterDays = ConfigEngine.Instance.GetValue("REALMMANAGEMENT", "OIIFILEOPEN", "RemindMeFrequency");
                if (!String.IsNullOrEmpty(remindMeLaterDays))
                {
                    loginDeferredFor = Int32.Parse(remindMeLaterDays);
                }
                string loginSkippedbyUserValue = loginDeferredFor.ToString();
                int noOfDaysLeftAfterUserSkips = Helper.getAdminRemainingDaysforSkip();
                int fontSize = 14;
                // showRemindMeWindow (-2) shows the message with the deferral days only. Other
                // values also pass the days left after this skip, and V3 uses a different title.
                if (Helper.noOfDaysUserHasSkipped == (int)FLAGSTOSHOWREMINDMEWINDOW.showRemindMeWindow)
                {
                    //QBISTRING: Message shown when user Clicks on Remind me Later By default i.e when the previously skipped days is not greater than 7 days
                    string message = Helper.returnDisplayMessageforAdmin(Int32.Parse(loginSkippedbyUserValue));
                    if (windowHandleForUC != null)
                        CustomMessageBox.ShowOK(windowHandleForUC, message, "Sign in reminder", MessageBoxButton.OK,
                        MessageBoxImage.Exclamation, fontSize, loginSkippedbyUserValue, "");
                }
                else
                {
                    //QBISTRING: Message shown when user is skipping the ROA pre_page login for less than 7 days
                    string message = Helper.returnDisplayMessageforAdmin(Int32.Parse(loginSkippedbyUserValue), noOfDaysLeftAfterUserSkips);
                    if (windowHandleForUC != null)
                    {
                        if (Helper.isPreRoaV3Enabled)
                        {
                            CustomMessageBox.ShowOK(windowHandleForUC, message, "Intuit Account", MessageBoxButton.OK,
                                MessageBoxImage.Exclamation, fontSize, loginSkippedbyUserValue, noOfDaysLeftAfterUserSkips.ToString());
                        }
                        else
                        {
                            CustomMessageBox.ShowOK(windowHandleForUC, message, "Sign in reminder", MessageBoxButton.OK,
                                MessageBoxImage.Exclamation, fontSize, loginSkippedbyUserValue, noOfDaysLeftAfterUserSkips.ToString());
                        }
                    }
                }

                string opted_remind_me_later = "REMINDMELATERTOLOGIN " + loginDeferredFor.ToString() + " days";
                if (!String.IsNullOrEmpty(Helper.SourceWorkflow))
                {
                    TraceMessage.Info("User opted for Skip ROA Sign in. Skip option is " + loginDeferredFor.ToString());
                    Helper.TrackLoginSync(CURRENT_TRACKING_WINDOW + ":" + Helper.SourceWorkflow + opted_remind_me_later);
                }

                // The source-qualified tracking line is an extra; this plain line is sent in every
                // case.
                Helper.TrackLoginSync(CURRENT_TRACKING_WINDOW + ":" + opted_remind_me_later);
                Helper.SetOIICFUsageSKipCount();
                Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_ADMIN_SKIPPED, "");
                Helper.WriteFactsToDB();
                CloseAfterDefer(null, null);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("btnSkip_Click has thrown error in PreROAROA window" + ex.ToString());
            }

        }
        /// <summary>
        /// Goes back from sign-in to the intro page, unless callBack blocked that after a NONE
        /// status. CEF mode also hides the V1 skip, remind-me and help controls. The tracking below
        /// runs even when the switch is blocked.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (blockBackButtonClick == false)
            {
                CurrWindow = CurrentWindow.PREROA_WINDOW;
                IPPLoginUserCon.Visibility = Visibility.Hidden;
                if(Helper.isCefBrowserEnabled)
                {
                    CefBrowserUC.Visibility = Visibility.Visible;
                    webBrowser.Visibility = Visibility.Hidden;
                    btnBack.Visibility = Visibility.Hidden;
                    btnSkip.Visibility = Visibility.Hidden;
                    WhyDoIneedThis.Visibility = Visibility.Hidden;
                    cmbbox_RemindMeToLogin.Visibility = Visibility.Hidden;
                }
                else
                {
                    webBrowser.Visibility = Visibility.Visible;
                }
            }
                
            LogMessage(CURRENT_TRACKING_WINDOW + " :BackButton is triggered without block");
            Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_BACK_BUTTON_USED, "");
            if (backButtonAvialbleAfterBlock == true)
            {
                LogMessage(CURRENT_TRACKING_WINDOW + " :BackButton is triggered after block");
                backButtonClicked = true;
            }
            // In RFA, with the RFA back button enabled, returning to the intro page is recorded as
            // another view of it.
            if (Helper.ShowRFA && Helper.HasRealmID() == true && RFADCEConfig.IsShowROABackButtonEnabled())
            {
                RFAHelper.FactTrackWhenUserViewedRFAPreROA(Helper.SourceWorkflow);
            }
        }

        /// <summary>
        /// Writes the reminder date and closes. loginDeferredFor above 0 writes a date that many
        /// days ahead, 0 writes "-1", and a negative value (the initial -1) writes nothing. With a
        /// window it hides, closes and records that remind-me was used; without one it reports
        /// TOKEN_REMINDER_SKIP through callBack.
        /// </summary>
        public void CloseAfterDefer(Object sender, RoutedEventArgs e)
        {
            bUserClosedManually = false;
            try
            {
                string remindedDate = "";

		if (loginDeferredFor > 0) {
                     remindedDate = Helper.getRemindMeDate(loginDeferredFor.ToString());
                 }
                 else if (loginDeferredFor == 0) {
                     remindedDate = "-1";
                  }

                string TodayDateAsString = DateTime.Today.ToString("MM/dd/yyyy");
                if (!String.IsNullOrEmpty(remindedDate))
                {
                    SetTheReminderDate(remindedDate, TodayDateAsString);
                }
                if (windowHandleForUC != null)
                {
                    windowHandleForUC.Hide();
                    windowHandleForUC.Close();
                    Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_REMIND_MEOPTION_USED, "");
                }
                else
                    callBack(RoaStatus.TOKEN_REMINDER_SKIP);            
            }
            catch (Exception ex)
            {
                TraceMessage.Error("RemindMeLoginWindow::CloseAfterLogin has thrown error" + ex.ToString());
            }
        }

        /// <summary>
        /// Deferral chosen from the combo box. It ignores a null event and the DontRemindMeWindow
        /// (-1) item, then uses the item value as loginDeferredFor. An empty AddedItems list
        /// throws, and the catch logs it. It then tracks the choice, increments the skip count and
        /// finishes through CloseAfterDefer.
        /// </summary>
        private void cmbbox_RemindMeToLogin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e != null)
                {

                    SetUp.Utils.Helper.RemindMeToLogin selectedOption = (SetUp.Utils.Helper.RemindMeToLogin)e.AddedItems[0];
                    if (selectedOption.Value == (int)FLAGSTOSHOWREMINDMEWINDOW.DontRemindMeWindow)
                        return;
                }
                else
                    return;
                bUserClosedManually = false;
                this.loginDeferredFor = e == null ? (int)FLAGSTOSHOWREMINDMEWINDOW.DontRemindMeWindow : loginDeferredFor = ((SetUp.Utils.Helper.RemindMeToLogin)e.AddedItems[0]).Value;
                string loginSkippedbyUserValue = loginDeferredFor.ToString();
                if(Helper.isPreRoaV3Enabled)
                {
                    LogMessage("PREROAV3:ROAWindow is loaded and SignInLater clicked for :" + loginSkippedbyUserValue + "days");
                }
                //after skipping remaining days will be
                int noOfDaysLeftAfterUserSkips = Helper.getAdminRemainingDaysforSkip();
                bool bIsRealmMgmtGlobalSwitch = SetUp.Utils.Helper.isRealmManagmentGlobalSwitchOn();
                // The message appears only for a positive deferral with the global switch on. For
                // example, choosing 7 days shows 7 plus the days left after skipping, unless
                // noOfDaysUserHasSkipped is -2, in which case only 7 is shown.
                if (loginDeferredFor > (int)FLAGSTOSHOWREMINDMEWINDOW.NothingIsLeft && bIsRealmMgmtGlobalSwitch)
                {
                    int fontSize = 14;
                    if (Helper.noOfDaysUserHasSkipped == (int)FLAGSTOSHOWREMINDMEWINDOW.showRemindMeWindow)
                    {
                        //QBISTRING: Message shown when user Clicks on Remind me Later By default i.e when the previously skipped days is not greater than 7 days
                        string message = Helper.returnDisplayMessageforAdmin(Int32.Parse(loginSkippedbyUserValue));
                        if (windowHandleForUC != null)
                            CustomMessageBox.ShowOK(windowHandleForUC, message, "Sign in reminder", MessageBoxButton.OK,
                        MessageBoxImage.Exclamation, fontSize, loginSkippedbyUserValue, "");
                    }
                    else
                    {
                        //QBISTRING: Message shown when user clicks on Remind me Later By other than default option but when the skipped days is less than 7 days
                        string message = Helper.returnDisplayMessageforAdmin(Int32.Parse(loginSkippedbyUserValue), noOfDaysLeftAfterUserSkips);
                        if (windowHandleForUC != null)
                            CustomMessageBox.ShowOK(windowHandleForUC, message, "Sign in reminder", MessageBoxButton.OK,
                            MessageBoxImage.Exclamation, fontSize, loginSkippedbyUserValue, noOfDaysLeftAfterUserSkips.ToString());
                    }

                }

                this.loginDeferredFor = e == null ? (int)FLAGSTOSHOWREMINDMEWINDOW.DontRemindMeWindow : loginDeferredFor = ((SetUp.Utils.Helper.RemindMeToLogin)e.AddedItems[0]).Value;
                // Any value above -1 is tracked: 0 as never remind, positive values as a deferral
                // in days.
                if (loginDeferredFor > (int)FLAGSTOSHOWREMINDMEWINDOW.DontRemindMeWindow)
                {
                    if (loginDeferredFor == (int)FLAGSTOSHOWREMINDMEWINDOW.NothingIsLeft)
                    {
                        Helper.TrackLoginSync(CURRENT_TRACKING_WINDOW + ":REMINDMENEVERTOLOGIN");
                    }
                    else
                    {
                        string opted_remind_me_later = "REMINDMELATERTOLOGIN " + loginDeferredFor.ToString() + " days";
                        if (!String.IsNullOrEmpty(Helper.SourceWorkflow))
                        {
                            TraceMessage.Info("User opted for Skip ROA Sign in. Skip option is " + loginDeferredFor.ToString());
                            Helper.TrackLoginSync(CURRENT_TRACKING_WINDOW + ":" + Helper.SourceWorkflow + opted_remind_me_later);
                        }
                        Helper.TrackLoginSync(CURRENT_TRACKING_WINDOW + ":" + opted_remind_me_later);
                    }
                }
                Helper.SetOIICFUsageSKipCount();
                Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_ADMIN_SKIPPED, "");
                Helper.WriteFactsToDB();
                // Resetting to index 0 raises SelectionChanged again when the index actually
                // changes, so the guard at the top also screens that re-entry.
                cmbbox_RemindMeToLogin.SelectedIndex = 0;
                CloseAfterDefer(null, null);

            }
            catch(Exception ex)
            {
                TraceMessage.Error("cmbbox_RemindMeToLogin_SelectionChanged has thrown error" + ex.ToString());
            }

        }

        /// <summary>
        /// Opens the help topic. The RFA context uses the RFA topic id and other flows use the
        /// general one; the id is then run as an application command. WhyDoIneedThis_KeyDown also
        /// calls this with null event args, which this method does not read.
        /// </summary>
        private void WhyDoIneedThis_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string HAP_ID_WHYDOINEEDTHIS = String.Empty;
                if (Helper.HasRealmID() && Helper.ShowRFA)
                {
                    Helper.TrackLoginSync(CURRENT_TRACKING_WINDOW + ":HAP_RFA_WHYDOINEEDTHIS");
                    HAP_ID_WHYDOINEEDTHIS = Helper.GetQBHAPId("HAP_RFA_WHYDOINEEDTHIS");
                }
                else
                {
                    Helper.TrackLoginSync(CURRENT_TRACKING_WINDOW + ":WHYDOINEEDTHIS");
                    HAP_ID_WHYDOINEEDTHIS = Helper.GetQBHAPId("HAP_WHYDOINEEDTHIS");
                }
                FEATURESBRIDGE.StartWorksExecuteQBCommand(HAP_ID_WHYDOINEEDTHIS);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("WhyDoIneedThis_MouseDown::Launch of Why Do I need this KB has thrown error:" + ex.ToString());
            }

        }

        /// <summary>
        /// Enter and Space act like a click, so the help link can be used from the keyboard.
        /// </summary>
        private void WhyDoIneedThis_KeyDown(object sender, KeyEventArgs e)
        {
            if (e != null)
            {
                if (e.Key == Key.Return || e.Key == Key.Space)
                    WhyDoIneedThis_MouseDown(sender, null);
            }
        }

        /// <summary>
        /// Entry point to the V1 sign-in view. It hides the combo box, marks that
        /// BindDataToComboBox should use the source-specific list, and builds the view.
        /// </summary>
        public void LoginWindow()
        {
            cmbbox_RemindMeToLogin.Visibility = Visibility.Hidden;
            IsNewOIIWflow = true;
            ShowTheWindow();

        }

        /// <summary>
        /// this method will bind the data to combobox
        /// </summary>
        public void BindDataToComboBox(ComboBox _cmbBox)
        {
            // Loads the list for the current source once LoginWindow has run, otherwise the
            // generic list, and shows each item's ValueString. SelectedIndex 0 selects the first
            // entry.
            SetUp.Utils.Helper H = new SetUp.Utils.Helper();
            //Default option to display 
            if (IsNewOIIWflow)//src 
            {
                _cmbBox.ItemsSource = H.GetListOfDropDown(Helper.SourceWorkflow);
            }
            else //if no source is passed
            {
                _cmbBox.ItemsSource = H.GetListOfDropDown("");
            }
            _cmbBox.DisplayMemberPath = "ValueString";
            _cmbBox.SelectedItem = true;
            _cmbBox.SelectedIndex = 0;
        }
        /// <summary>
        /// Builds the V1 sign-in view. It adds the RFA close icon when allowed and picks a skip
        /// button, a combo box or neither. It hides the back button when the intro page was skipped
        /// or RFA disallows it, and for companies without a realm ID shows a block header or a
        /// reminder banner. Source banners follow, then the intro browser hides and the login
        /// control shows. An exception reports CLOSE_UNKNOWN to _cb.
        /// </summary>
        public void ShowTheWindow()
        {
            try
            {
                if(windowHandleForUC != null && ShowCloseButtonInRFAROAWindow())
                {
                    bUserClickedCloseInRFAROASceen = true;
                    IconHelper.AddIcon(windowHandleForUC);
                }
                DataContext = this;
                if (isReloadApplicable)
                {
                    IPPLoginUserCon.ReloadIUSWidget("");
                }
                SetUp.Utils.Helper H = new SetUp.Utils.Helper();
                CurrWindow = CurrentWindow.ROA_WINDOW;
                WhyDoIneedThis.Visibility = Visibility.Visible;
                // A non-empty source with remind-me off hides all skip controls and lets
                // ShowOrHideBackButton set the back button. A null or empty source with remind-me
                // off falls through to the last branch.
                if (ShowRemindMeOption == false && String.IsNullOrEmpty(Helper.SourceWorkflow) == false)//false//
                {
                    cmbbox_RemindMeToLogin.Visibility = Visibility.Hidden;
                    btnSkip.Visibility = Visibility.Hidden;
                    btnSkipV3.Visibility = Visibility.Hidden;
                    ShowOrHideBackButton();
                }
                else if (ShowRemindMeOption == true)//true remind me flow
                {
                    // Soft-block counting uses the single skip button; otherwise the combo box
                    // offers the deferral choices.
                    bool IsSoftBlockCountEnabled = Helper.IsSoftBlockCountEnabled;
                    if (IsSoftBlockCountEnabled)
                    {
                        //ADD USER and MyCampany FLOW WILL SHOW THIS PART
                        cmbbox_RemindMeToLogin.Visibility = Visibility.Hidden;
                        btnSkip.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnSkip.Visibility = Visibility.Hidden;
                        btnSkipV3.Visibility = Visibility.Hidden;
                        BindDataToComboBox(cmbbox_RemindMeToLogin);
                        cmbbox_RemindMeToLogin.Visibility = Visibility.Visible;
                    }
                }
                else//do not have remind me flow
                {
                    cmbbox_RemindMeToLogin.Visibility = Visibility.Hidden;
                    btnSkip.Visibility = Visibility.Hidden;
                    btnSkipV3.Visibility = Visibility.Hidden;
                }

                if (ShowPreROAScreen == false)
                {
                    btnBack.Visibility = Visibility.Hidden;
                }
                else if (Helper.HasRealmID() && Helper.ShowRFA && !RFADCEConfig.IsShowROABackButtonEnabled())
                {
                    btnBack.Visibility = Visibility.Hidden;
                }
                // When a reload applies, the widget is reloaded twice: with an empty id at the
                // start and with guestUserID here, after the buttons are set.
                if (isReloadApplicable)
                {
                    IPPLoginUserCon.ReloadIUSWidget(guestUserID);
                }
                //This does not will have realmid and has OII_BLOCKid in the DF7
                if (Helper.HasRealmID() == false)
                {
                    // Full block for companies without a realm ID needs three things together: -1
                    // days left, the combo box hidden and the skip count reached. The header
                    // states the total reminder days; 1 gives the singular text and 14 gives the
                    // plural text with 14. Soft-block counting replaces it with a fixed text.
                    int noOfDaysLeftAfterUserSkips = Helper.getAdminRemainingDaysforSkip();
                    bool IsWithinSkipCount = true;
                    if (Helper.IsSoftBlockCountEnabled)
                    {
                        IsWithinSkipCount = Helper.GetDBOIICFUsageSKipCount() >= Helper.GetUserSkipCount();
                    }
                    //fully blocked on FO or MyCo
                    if (noOfDaysLeftAfterUserSkips == (int)FLAGSTOSHOWREMINDMEWINDOW.DontRemindMeWindow && cmbbox_RemindMeToLogin.Visibility == Visibility.Hidden && IsWithinSkipCount)
                    {
                        #region Block Part
                        int days = OIIREALMMGMT.GetTotalSkipDays(false);
                        //QBISTRING: Backup Text shown when the blockdate is met.
                        String textHeaderRemindeMe = days == 1 ? "Your 1 day reminder period is over. Sign in to your Intuit account now" : String.Format("Your {0} days reminder period is over. Sign in to your Intuit account now", days);
                        if (Helper.IsSoftBlockCountEnabled)
                        {
                            //QBISTRING: Text shown when the Max skip count is exhasuted for partners skip for FO/MyCmapany/addusers
                            textHeaderRemindeMe = "As your reminder period is over, you need to sign in to your Intuit account now.";
                        }

                        this.lHeader.Content = textHeaderRemindeMe;
                        // A total of -1 hides the header grid; any other total shows it.
                        if (days == (int)FLAGSTOSHOWREMINDMEWINDOW.DontRemindMeWindow)
                            GridHeader.Visibility = Visibility.Hidden;
                        else
                            GridHeader.Visibility = Visibility.Visible;
                        viewboxIUS.Margin = new System.Windows.Thickness(100, 68, -0.4, 77.4);
                        // Marks the company blocked; isBlocked lets Window_Closing write unBlocked
                        // back on close.
                        Helper.UpdateCompanyFlagToDenoteBlock(blocked);
                        isBlocked = true;
                        #endregion
                    }
                    else if (Helper.noOfDaysUserHasSkipped > (int)FLAGSTOSHOWREMINDMEWINDOW.NothingIsLeft || Helper.noOfDaysUserHasSkipped == (int)FLAGSTOSHOWREMINDMEWINDOW.DontRemindMeWindow && !IsWithinSkipCount)
                    {
                        //QBISTRING: Banner text shown for ADD USER , MyCo, for Days. {0}indicates skip days
                        //QBISTRING: Banner text shown for FO by PARTNERS , very 1st time
                        if (Helper.SourceWorkflow == "OIIFILEOPEN")
                        {
                            // Reached when skipped days are above 0, or when they are -1 and the
                            // skip count is not reached (&& binds first). File-open shows a banner
                            // with the skipped days. Under soft-block counting that banner is
                            // replaced by a generic text, or by the ROA_BANNER config value when
                            // set.
                            String HeaderText = "You previously requested additional " + Helper.noOfDaysUserHasSkipped + " days time. Please sign in to your Intuit account now";
                            if (Helper.IsSoftBlockCountEnabled)
                            {
                                HeaderText = "You had asked for more time to sign in to your Intuit Account. For seamless experience, sign in now";
                                string _HeaderText = ConfigEngine.Instance.GetValue("REALMMANAGEMENT", "ROA_BANNER");
                                if (!String.IsNullOrEmpty(_HeaderText))
                                    HeaderText = _HeaderText;
                            }
                            
                            this.lHeader.Content = HeaderText;
                            GridHeader.Visibility = Visibility.Visible;
                            viewboxIUS.Margin = new System.Windows.Thickness(100, 68, -0.4, 77.4);
                        }
                    }
                    Helper.TrackLoginSync(CURRENT_TRACKING_WINDOW + " :NUDGEUSER");
                }
                // Source-specific banners are applied after the block banners and overwrite their
                // text when a source matches.
                if (Helper.SourceWorkflow == "AppShell : PayrollEquifaxConsentPlugin")
                {
                    //QBISTRING: Payroll Equifax consent flow, will show this banner/message
                    this.lHeader.Content = "You need to sign in to your Intuit Account to save your preferences.";
                    GridHeader.Visibility = Visibility.Visible;
                    viewboxIUS.Margin = new System.Windows.Thickness(0, 48, -0.4, 77.4);
                    lHeader.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                }
                //Below code block are only for Payments signin flow.
                else if (Helper.SourceWorkflow == "PaymentsOnboarding")
                {
                    ShowOrHideBannersInWindow(true, "You need an Intuit Account to access connected services like payments.");
                }
                // CEF mode hides the intro CEF control and runs ShowOrHideBackButton again;
                // WebBrowser mode hides the intro browser.
                if (Helper.isCefBrowserEnabled)
                {
                    CefBrowserUC.Visibility = Visibility.Hidden;
                    ShowOrHideBackButton();
                }
                else
                {
                    webBrowser.Visibility = Visibility.Hidden;
                }
                IPPLoginUserCon.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("RemindMeLoginWindow::ShowTheWindow has thrown error" + ex.ToString());
                if (_cb != null)
                    _cb(SetUp.Utils.RoaStatus.CLOSE_UNKNOWN);
            }
        }
        /// <summary>
        /// Shows a header stretched across the top with the given text and shifts the login and
        /// help controls to make room, or hides the header.
        /// </summary>
        private void ShowOrHideBannersInWindow(bool showheaderBanner, string headerBannerText)
        {
            if (showheaderBanner)
            {
                this.lHeader.Content = headerBannerText;
                this.lHeader.Foreground = System.Windows.Media.Brushes.Black;
                GridHeader.HorizontalAlignment = HorizontalAlignment.Stretch;
                GridHeader.VerticalAlignment = VerticalAlignment.Top;
                GridHeader.Margin = new Thickness(0, 0, 0, 0);
                GridHeader.Visibility = Visibility.Visible;
                viewboxIUS.Margin = new System.Windows.Thickness(0, 48, -0.4, 77.4);
                WhyDoIneedThis.Margin = new Thickness(10, 0, 0, 0);
                WhyDoIneedThis.VerticalAlignment = VerticalAlignment.Bottom;
            }
            else
            {
                GridHeader.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Centers the host window on the primary screen. For example, a 1920 by 1080 screen and a
        /// 490 by 620 window give Left 715 and Top 230. The size is passed in because callers set
        /// Width and Height just before.
        /// </summary>
        private void centerThewindow(double width,double height)
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            //What ever the width is same stuff subtract and add
            // leftaligment=leftColumnsize + widthofrightpadding/2
            if (this.windowHandleForUC != null)
            {
                windowHandleForUC.Left = (screenWidth / 2) - (width / 2);
                windowHandleForUC.Top = (screenHeight / 2) - (height / 2);
            }
        }

        /// <summary>
        /// Alt+F4 check on key down. With the DISABLEALTF4CLOSE switch on, the key is marked
        /// handled. In every case, a positive Helper.getAltF4days value writes a reminder date that
        /// many days ahead.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                if (Keyboard.IsKeyDown(Key.F4))
                {
                    LogMessage("User tried to close PreROAROA by AltF4");
                    if (FEATURESBRIDGE.GetKillSwitchValue("REALMMANAGEMENT", "DISABLEALTF4CLOSE"))
                        e.Handled = true;
                    int days = 0;
                    days = Helper.getAltF4days();
                    if (days > (int)FLAGSTOSHOWREMINDMEWINDOW.NothingIsLeft)
                    {
                        string TodayDateAsString = DateTime.Today.ToString("MM/dd/yyyy");
                        SetTheReminderDate(Helper.getRemindMeDate(days.ToString()), TodayDateAsString);
                    }
                    // This is taken care while closing the window because if your close the window using alt+F4 the isWindowClosing will never be equal to 1 and default will be block.
                }
            }
        }
        /// <summary>
        /// Single exit point for statuses from the login control and from this control.
        /// TOKEN_CREATED with sign-up enabled flags the sign-up flow first. A NONE status with a
        /// host callback blocks later back clicks. The status is then passed to _cb when it is set.
        /// </summary>
        public void callBack(SetUp.Utils.RoaStatus _status)
        {
            if (_status == RoaStatus.TOKEN_CREATED && Helper.isIUSSignUpEnabled)
            {
                FEATURESBRIDGE.SetIsSignUpFlow("1");
            }
            if (_cb != null)
            {
                if(_status==RoaStatus.NONE)
                    blockBackButtonClick = true;
                TraceMessage.Info("_cb function is being triggered from callBack back function ");
                _cb(_status);
            }
        }
        

        #region ToCenterTheIUSBrowser

        /// <summary>
        /// The login layout puts a 554-pixel square CEF view at the left with 100 above and below.
        /// Other pages use a centered 1200 by 736 view placed 95 from the top.
        /// </summary>
        private void setCefBrowserSize(bool bLoginScreen)
        {
            if(bLoginScreen)
            {
                this.viewboxCefBrowV2.HorizontalAlignment = HorizontalAlignment.Left;
                this.viewboxCefBrowV2.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                this.CefBrowserUCV2.Width = 554;
                this.CefBrowserUCV2.Height = 554;
                this.CefBrowserUCV2.Margin = new System.Windows.Thickness(0, 100, 0, 100);
            }
            else
            {
                this.viewboxCefBrowV2.HorizontalAlignment = HorizontalAlignment.Center;
                this.viewboxCefBrowV2.Margin = new System.Windows.Thickness(0, 95, 0, 0);
                this.CefBrowserUCV2.Width = 1200;
                this.CefBrowserUCV2.Height = 736;
                this.CefBrowserUCV2.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            }
        }

        #endregion

        #region OII CETT Changes
        /// <summary>
        /// This function is to set the email and display ROA screen
        /// </summary>
        public void SetAdminEmailAndShowRoaV2()
        {
            // V3 sign-in screen. It reloads the V2 login control when needed, hides the
            // admin-email page and shows the left sign-in page, in CEF through the CEF view at
            // login size. It then sets skip controls: non-accountant SKUs get btnSkipV3 labelled
            // by the sign-up switch, and accountant SKUs get the V2 combo box. The header advances
            // one screen last.
            if (isReloadApplicable)
            {
                IPPLoginUserConV2.ReloadIUSWidget("");
            }
            this.viewboxAskAdminEmailIDWebBrowser.Visibility = Visibility.Hidden;
            if (Helper.isCefBrowserEnabled)
            {
                this.viewboxleftOfRoa.Visibility = Visibility.Hidden;
                setCefBrowserSize(true);
                jsClass.setCefBrowserUrl(GetUrlV3("OIILeftSignInPageV3"));
                this.viewboxCefBrowV2.Visibility = Visibility.Visible;
            }
            else
            {
                viewboxCefBrowV2.Visibility = Visibility.Hidden;
                this.viewboxleftOfRoa.Visibility = Visibility.Visible;
            }
            this.viewboxROA.Visibility = Visibility.Visible;
            btnBackV2.Visibility = Visibility.Visible;
            LogMessage("PREROAV3:ROAWindow is loaded");
            if (ShowRemindMeOption == false && String.IsNullOrEmpty(Helper.SourceWorkflow) == false)//false/8//
            {
                cmbbox_RemindMeToLoginV2.Visibility = Visibility.Hidden;
                ShowOrHideBackButton();
            }
            else if (ShowRemindMeOption == true)//true remind me flow
            {
                string sku;
                sku = Helper.GetCurrentSKU();
                sku = sku.ToLower();
                if (sku != "accountant" && sku != "belacct")
                {
                    // QBENTITLED_KILLSWITCH = FALSE not Entitled SKU
                    cmbbox_RemindMeToLogin.Visibility = Visibility.Hidden;
                    btnSkipV3.Visibility = Visibility.Visible;
                    if (Helper.isIUSSignUpEnabled)
                    {
                        btnSkipV3.Content = "Sign up later";
                    }
                    else
                    {
                        btnSkipV3.Content = "Sign in later";
                    }
                }
                else
                {
                    // QBENTITLED_KILLSWITCH = TRUE Entitled SKU
                    BindDataToComboBox(cmbbox_RemindMeToLoginV2);
                    cmbbox_RemindMeToLoginV2.Visibility = Visibility.Visible;
                    LogMessage("PREROAV3:ROAWindow is loaded and RemindmeOption is Enabled");
                }

            }
            else//do not have remind me flow
            {
                cmbbox_RemindMeToLoginV2.Visibility = Visibility.Hidden;
                btnSkipV3.Visibility = Visibility.Hidden;
                LogMessage("PREROAV3:ROAWindow is loaded and RemindmeOption is Disabled");
            }
            this.headerControl.MoveToNextScreen();
        }
        //function to set the first Screen for preroa v2
        private void setFirstScreenForPreroaV2(String url)
        {
            // Sets the V1 login control to ACCOUNTANT mode. CEF mode loads only the V3 intro page
            // into the CEF view. WebBrowser mode preloads the intro, admin-email and send-email
            // pages into separate browsers that share one script object.
            string source = "ACCOUNTANT";
            IPPLoginUserCon.SetRemindMeLoginMode(source);
            _objectOfServerScripts = new ServerScripts(this);
            if (Helper.isCefBrowserEnabled)
            {
                jsClass.setCefBrowserUrl(GetUrlV3("OIIPreROAURLV3"));
                bindJsClass(_objectOfServerScripts);
            }
            else
            {
                preroaWebBrowser.ObjectForScripting = _objectOfServerScripts;
                preroaWebBrowser.Navigate(new Uri(GetUrlV3("OIIPreROAURLV3")));

                askAdminEmailIDWebBrowser.Navigate(new Uri(GetUrlV3("OIIProvideEmailURLV3")));
                askAdminEmailIDWebBrowser.ObjectForScripting = _objectOfServerScripts;

                AskEmailIdToSendMailWebBrowser.Navigate(new Uri(GetUrlV3("OIIProvideEmailToSendEmailV3")));
                AskEmailIdToSendMailWebBrowser.ObjectForScripting = _objectOfServerScripts;
            }
            // The left sign-in page browser is loaded in both modes, and the V2 combo box is bound
            // now so it is ready before the sign-in screen appears.
            leftOfRoaBrowser.Navigate(new Uri(GetUrlV3("OIILeftSignInPageV3")));
            leftOfRoaBrowser.ObjectForScripting = _objectOfServerScripts;
            BindDataToComboBox(cmbbox_RemindMeToLoginV2);
            LogMessage("PREROAV3:SelectYourRole window is loaded");
        }

        /// <summary>
        /// Back from the V3 sign-in screen to the admin-email page. The header steps back and the
        /// sign-in controls hide; CEF mode reloads that page at full size. The tracking matches
        /// btnBack_Click.
        /// </summary>
        private void btnBackV2_Click(object sender, RoutedEventArgs e)
        {
            this.headerControl.MoveToBackScreen();
            this.viewboxleftOfRoa.Visibility = Visibility.Hidden;
            this.viewboxROA.Visibility = Visibility.Hidden;
            btnBackV2.Visibility = Visibility.Hidden;
            cmbbox_RemindMeToLoginV2.Visibility = Visibility.Hidden;
            btnSkipV3.Visibility = Visibility.Hidden;
            if(!Helper.isCefBrowserEnabled)
            {
                this.viewboxAskAdminEmailIDWebBrowser.Visibility = Visibility.Visible;
            }
            else
            {
                setCefBrowserSize(false);
                this.viewboxCefBrowV2.Visibility = Visibility.Visible;
                jsClass.setCefBrowserUrl(GetUrlV3("OIIProvideEmailURLV3"));
                this.viewboxAskAdminEmailIDWebBrowser.Visibility = Visibility.Hidden;
            }
            
            LogMessage("PREROAV3:ROAWindow BackButton v2 is triggered without block");
            Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_BACK_BUTTON_USED, "");
            if (backButtonAvialbleAfterBlock == true)
            {
                LogMessage("PREROAV3:ROAWindow BackButton V2 is triggered after block");
                backButtonClicked = true;
            }
        }
        /// <summary>
        /// Like GetUrls, but it reads only the environment config and falls back to one constant
        /// per key; unknown keys return the config result unchanged.
        /// </summary>
        private String GetUrlV3(string configurationKey)
        {
            String url = "";

            try
            {
                url = Helper.GetConfigValuefromQBEnvironment(configurationKey);
                if (String.IsNullOrEmpty(url))
                {
                    switch (configurationKey)
                    {
                        case "OIIPreROAURLV3":
                            url = PreRoaUrls.PREROA_V3_URL;
                            break;
                        case "OIIProvideEmailURLV3":
                            url = PreRoaUrls.PROVIDE_YOUR_EMAIL_V3_URL;
                            break;
                        case "OIIProvideEmailToSendEmailV3":
                            url = PreRoaUrls.PROVIDE_EMAIL_TO_SEND_V3_URL;
                            break;
                        case "OIILeftSignInPageV3":
                            url = PreRoaUrls.ROAPAGE_LEFT_SIDE_V3_URL;
                            break;
                        case "OIIEmailSentPageV3":
                            url = PreRoaUrls.EMAIL_SENT_V3_URL;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("GetUrlV3:: exception has been thrown " + e.Message);
            }
            return url;
        }
        /// <summary>
        /// Both navigation helpers here use jsClass, which exists only when CEF is enabled.
        /// </summary>
        public void MoveToAdminScreenV2()
        {
            jsClass.setCefBrowserUrl(GetUrlV3("OIIProvideEmailURLV3"));
        }
        public void MoveToPreRoaScreenV2()
        {
            jsClass.setCefBrowserUrl(GetUrlV3("OIIPreROAURLV3"));
        }
        #endregion OII CETT Changes

        /// <summary>
        /// Page recorded in CurrWindow; NONE is only the field's default before Loaded assigns a
        /// page.
        /// </summary>
        private enum CurrentWindow
        {
            NONE = 0,
            PREROA_WINDOW = 1,
            ROA_WINDOW = 2,
            EMAILREMINDER_WINDOW = 3,
            EMAILSTATUS_WINDOW = 4,
        }
        /// <summary>
        /// Reminder stages from GetEmailReminderUICode. IN_MIDDLE is an alias with the same value 2
        /// as MAXDAYS_PLUS_MAXREMINDERCOUNT, so the two compare equal.
        /// </summary>
        public enum EmailReminderUICode
        {
            TILL_ONELESSTHAN_MAXDAY = 0,
            ON_MAXDAY = 1,
            MAXDAYS_PLUS_MAXREMINDERCOUNT = 2,
            IN_MIDDLE = MAXDAYS_PLUS_MAXREMINDERCOUNT,
            AFTER_MAXREMINDERCOUNT_HARDBLOCK = 3,
        }
        /// <summary>
        /// Close-button stages from GetEmailReminderUICodeCloseButtonFlow, in increasing order; the
        /// stage is traced as its integer value.
        /// </summary>
        public enum EmailReminderUICodeCloseButtonFlow
        {
            TILL_MAXCLOSEBUTTON_COUNT = 0,
            AT_MAXCLOSEBUTTON_COUNT = 1,
            TILL_MAXEMAILSENT_COUNT = 2,
            AT_MAXEMAILSENT_COUNT_HARDBLOCK = 3,
        }
        /// <summary>
        /// Type of emailStatusUICode, which starts at SUCCESS.
        /// </summary>
        public enum EmailStatusUICode
        {
            SUCCESS = 0,
            SUCCESS_HARDBLOCK = 1,
            FAILURE = 2,
        }
        /// <summary>
        /// Sentinel day values 0, -1 and -2 compared against skip and deferral counts. Real day
        /// counts are positive, so a test such as greater than NothingIsLeft means a positive
        /// number of days.
        /// </summary>
        public enum FLAGSTOSHOWREMINDMEWINDOW
        {
            NothingIsLeft = 0,
            DontRemindMeWindow = -1,
            showRemindMeWindow = -2,
        }
    }
}
