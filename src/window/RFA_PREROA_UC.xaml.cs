/*
 * Shows a sequence of child controls in MainUCGrid that either runs an access-request flow or only
 * the pre-ROA step, and reports one RoaStatus through _cb when done. The constructor picks the
 * Loaded handler once, using CanLaunchRFAFlow, which needs ShowRFA, the app-shell workflow and a
 * clean precondition check. In the request flow, a hydrated session goes straight to
 * executeRequestForRealmOrRoleAccess; otherwise PREROA_ROAUC runs first and onRFAPREROAComplete
 * continues. DoRFAWorkFlow and onRFASuccessUCComplete map the RFAStatus to finishing, an
 * RFASuccess_UC, or an RFAPopupUserControl whose dismissal finishes with Failure, recording the
 * status in RFAHelper for tracking.
 */
using RealmMgmtManaged.UserManagement;
using SetUp.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Interaction logic for RFA_PREROA_UC.xaml
    /// </summary>
    public partial class RFA_PREROA_UC : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The only way the result leaves this control; callBackDoneRFAPREROA invokes it with
        /// _roaStatus.
        /// </summary>
        public DelegateRFAFlowCompleted _cb;
        private RFAOptions rfaOptions;
        private RMOptions rmOptions;
        /// <summary>
        /// Starts as UkNown; request-flow endings after a sent request or a popup report Failure,
        /// and a hydrated session that finishes directly reports Success.
        /// </summary>
        private RoaStatus _roaStatus = RoaStatus.UkNown;
        /// <summary>
        /// NONE means the request flow has not run yet; LoadRFAWorkflow uses it so a repeated
        /// Loaded event only reports again instead of restarting.
        /// </summary>
        private RFAStatus _rfaStatus = RFAStatus.NONE;
        /// <summary>
        /// Filled by ValidatePreConditionsforRFA and passed to TrackRFA; it stays empty when the
        /// request flow is not considered.
        /// </summary>
        private string _userType = "";
        /// <summary>
        /// Captured only in the pre-ROA path and null in the request flow.
        /// </summary>
        private WebBrowser _webBrowser;
        private CefSharp.Wpf.ChromiumWebBrowser _cefBrowser;
        public RFA_PREROA_UC(RMOptions rmOptions, RFAOptions rfaOptions)
        {
            InitializeComponent();
            this.rfaOptions = rfaOptions;
            this.rmOptions = rmOptions;
            // Runs during construction, so the precondition check and its writes to rfaOptions and
            // RFAHelper happen before anything is loaded.
            if (CanLaunchRFAFlow())
            {
                this.Loaded += LoadRFAWorkflow;
            }
            else
            {
                this.Loaded += LoadPreROA;
            }
        }

        #region  RFA

        private void LoadRFAWorkflow(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing keeps only the child for the current step in the grid.
                MainUCGrid.Children.Clear();
                if (_rfaStatus == RFAStatus.NONE)
                {
                    // A hydrated session counts as ROA success and skips the sign-in control.
                    if (RFAHelper.IsHydrated())
                    {
                        _roaStatus = RoaStatus.Success;
                        ProxyToQB.LogMessage("Request for Access : RFASuccess User Control loaded");
                        _rfaStatus = RFAHelper.executeRequestForRealmOrRoleAccess(rfaOptions);
                        rfaOptions.rfaStatus = _rfaStatus;
                        DoRFAWorkFlow();
                    }
                    else
                    {
                        // This overload also receives rfaOptions; its result returns through
                        // onRFAPREROAComplete.
                        PREROA_ROAUC preROAUC = new PREROA_ROAUC(rmOptions, rfaOptions);
                        preROAUC._cb += onRFAPREROAComplete;
                        MainUCGrid.Children.Add(preROAUC);
                    }
                }
                else
                {
                    callBackDoneRFAPREROA();
                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("Event=RFA,ACTION=LoadRFAWorkflow,PARAMS=SOURCE=" + rfaOptions.source.ToString() + ";Message=" + ex.Message);
                // Any exception in this path ends the flow with Failure reported to _cb.
                _roaStatus = RoaStatus.Failure;
                callBackDoneRFAPREROA();
            }
        }

        /// <summary>
        /// Maps _rfaStatus to the next step. For example, SEND_RFA_REQUEST sends at once:
        /// GRANTS_MISSING_ERROR shows the popup, and any other result, failures included, loads
        /// RFASuccess_UC. SHOW_EDUCATION_POPUP is recorded as RFA_SUCCESS_PART_OF_REALM.
        /// </summary>
        private void DoRFAWorkFlow()
        {
            switch (_rfaStatus)
            {
                case RFAStatus.RFA_SUCCESS_PART_OF_REALM:
                case RFAStatus.RFA_SUCCESS_USER_IS_MMA:
                    ProxyToQB.LogMessage("Event=RFA,ACTION=" + rfaOptions.rfaStatus.ToString() + ",PARAMS=SOURCE=" + rfaOptions.source.ToString());
                    callBackDoneRFAPREROA();
                    break;

                case RFAStatus.SHOW_EDUCATION_POPUP:
                    ProxyToQB.LogMessage("Event=RFA,ACTION=SHOW_EDUCATION_POPUP,PARAMS=SOURCE=" + rfaOptions.source.ToString());
                    _rfaStatus = RFAStatus.RFA_SUCCESS_PART_OF_REALM;
                    // With ShowEducationPopUp false, the flow ends at once with the current
                    // _roaStatus, which is Success in the hydrated path.
                    if (rfaOptions.ShowEducationPopUp)
                    {
                        LoadRFAPopUC();
                    }
                    else
                    {
                        callBackDoneRFAPREROA();
                    }
                    break;

                case RFAStatus.SEND_RFA_REQUEST:
                    ProxyToQB.LogMessage("Event=RFA,ACTION=SEND_RFA_REQUEST,PARAMS=SOURCE=" + rfaOptions.source.ToString());
                    rfaOptions.rfaStatus = RFAHelper.sendRFA(rfaOptions);
                    _rfaStatus = rfaOptions.rfaStatus;
                    if (_rfaStatus != RFAStatus.GRANTS_MISSING_ERROR)
                    {
                        LoadRFASuccessUC();
                    }
                    else
                    {
                        LoadRFAPopUC();
                    }
                    break;

                case RFAStatus.SHOW_RFA_USER_CONSENT_DIALOG:
                    ProxyToQB.LogMessage("Event=RFA,ACTION=SHOW_RFA_USER_CONSENT_DIALOG,PARAMS=SOURCE=" + rfaOptions.source.ToString());
                    LoadRFASuccessUC();
                    break;

                case RFAStatus.RFA_FAILURE_SERVER_ERROR:
                    ProxyToQB.LogMessage("Event=RFA,ACTION=RFA_FAILURE_SERVER_ERROR,PARAMS=SOURCE=" + rfaOptions.source.ToString());
                    LoadRFAPopUC();
                    break;
                case RFAStatus.GRANTS_MISSING_ERROR:
                    {
                        // The popup is built from rfaOptions, so its status is set before
                        // LoadRFAPopUC.
                        rfaOptions.rfaStatus = RFAStatus.GRANTS_MISSING_ERROR;
                        ProxyToQB.LogMessage("Event=RFA,ACTION=GRANTS_MISSING_ERROR,PARAMS=SOURCE=" + rfaOptions.source.ToString());
                        LoadRFAPopUC();
                        break;
                    }
                // Any other status ends the flow at once.
                default:
                    callBackDoneRFAPREROA();
                    break;

            }
            // Tracking runs after every branch, including those that only loaded a child, so it
            // records the status at branch time; onRFASuccessUCComplete tracks again when
            // RFASuccess_UC reports.
            RFAHelper.RFA_STATUS = _rfaStatus;
            RFAHelper.TrackRFA(rfaOptions, _userType);
            RFAHelper.FactTrackWhenRFAWorkFlowEnds(Helper.SourceWorkflow, RFAHelper.RFA_STATUS);
        }

        private void onRFAPREROAComplete(RoaStatus status)
        {
            _roaStatus = status;
            // Only Success or KpiReenabled continue into the request; every other status is
            // reported as Failure. The continuation runs through Dispatcher.Invoke because the
            // callback may be raised off the UI thread.
            if (status == RoaStatus.Success || status == RoaStatus.KpiReenabled)
            {
                this.Dispatcher.Invoke(() =>
                {
                    MainUCGrid.Children.Clear();
                    rfaOptions.rfaStatus = RFAHelper.executeRequestForRealmOrRoleAccess(rfaOptions);
                    _rfaStatus = rfaOptions.rfaStatus;
                    DoRFAWorkFlow();
                });
            }
            else
            {
                _roaStatus = RoaStatus.Failure;
                callBackDoneRFAPREROA();
            }
        }

        #endregion

        #region PreROA

        /// <summary>
        /// Pre-ROA only: the child's status goes straight to _cb through preRoaUCCallback, with no
        /// request step.
        /// </summary>
        private void LoadPreROA(object sender, RoutedEventArgs e)
        {
            PREROA_ROAUC preROAUC = new PREROA_ROAUC(rmOptions);
            preROAUC._cb += preRoaUCCallback;
            MainUCGrid.Children.Add(preROAUC);
            // The child's browsers are kept so callers can reach them through the two getters.
            _webBrowser = preROAUC.GetEmbeddedBrowserOfIUS();
            _cefBrowser = preROAUC.GetCefBrowserObject();
        }

        private void preRoaUCCallback(RoaStatus status)
        {
            _roaStatus = status;
            callBackDoneRFAPREROA();
        }

        #endregion

        /// <summary>
        /// The parameter is the same object LoadRFASuccessUC passed to RFASuccess_UC, which hands
        /// it back through _cb, so changes land on the shared options.
        /// </summary>
        private void onRFASuccessUCComplete(RFAOptions rfaOptions)
        {
            MainUCGrid.Children.Clear();
            _rfaStatus = rfaOptions.rfaStatus;
            switch (_rfaStatus)
            {
                case RFAStatus.RFA_SUCCESS_REQUEST_SENT:
                    ProxyToQB.LogMessage("Event=RFA,ACTION=RFA_SUCCESS_REQUEST_SENT,PARAMS=SOURCE=" + rfaOptions.source.ToString());
                    // A sent request without a popup still reports Failure as the ROA result.
                    _roaStatus = RoaStatus.Failure;
                    callBackDoneRFAPREROA();
                    break;

                // The popup is shown first, then the step is tracked as RFA_SUCCESS_REQUEST_SENT
                // instead of SHOW_RFRA_REQUEST_SENT_POPUP.
                case RFAStatus.SHOW_RFRA_REQUEST_SENT_POPUP:
                    LoadRFAPopUC();
                    _rfaStatus = RFAStatus.RFA_SUCCESS_REQUEST_SENT;
                    ProxyToQB.LogMessage("Event=RFA,ACTION=" + RFAStatus.RFA_SUCCESS_REQUEST_SENT.ToString() + ",PARAMS=SOURCE=" + rfaOptions.source.ToString());
                    break;

                case RFAStatus.RFA_FAILURE_SERVER_ERROR:
                    ProxyToQB.LogMessage("Event=RFA,ACTION=" + rfaOptions.rfaStatus.ToString() + ",PARAMS=SOURCE=" + rfaOptions.source.ToString());
                    LoadRFAPopUC();
                    break;

                case RFAStatus.SHOW_EDUCATION_POPUP:
                    LoadRFAPopUC();
                    _rfaStatus = RFAStatus.RFA_SUCCESS_PART_OF_REALM;
                    ProxyToQB.LogMessage("Event=RFA,ACTION=" + RFAStatus.RFA_SUCCESS_PART_OF_REALM.ToString() + ",PARAMS=SOURCE=" + rfaOptions.source.ToString());
                    break;

                case RFAStatus.GRANTS_MISSING_ERROR:
                    {
                        // this.rfaOptions is written explicitly because the parameter shadows the
                        // field; here both refer to the same object.
                        this.rfaOptions.rfaStatus = RFAStatus.GRANTS_MISSING_ERROR;
                        ProxyToQB.LogMessage("Event=RFA,ACTION=GRANTS_MISSING_ERROR,PARAMS=SOURCE=" + rfaOptions.source.ToString());
                        LoadRFAPopUC();
                        break;
                    }

                default:
                    callBackDoneRFAPREROA();
                    break;
            }
            RFAHelper.RFA_STATUS = _rfaStatus;
            // Writes the remapped status back, e.g. SHOW_EDUCATION_POPUP is stored as
            // RFA_SUCCESS_PART_OF_REALM.
            rfaOptions.rfaStatus = _rfaStatus;
            RFAHelper.TrackRFA(rfaOptions, _userType);
            RFAHelper.FactTrackWhenRFAWorkFlowEnds(Helper.SourceWorkflow, _rfaStatus);
        }

        /// <summary>
        /// Closing a popup always ends the flow with Failure, whatever the popup showed.
        /// </summary>
        public void callBackRFAPopupDone()
        { 
            _roaStatus = RoaStatus.Failure;
            callBackDoneRFAPREROA();
        }
        public void callBackDoneRFAPREROA()
        {
            _cb?.Invoke(_roaStatus);
        }

        public WebBrowser GetEmbeddedBrowserOfIUS()
        {
            return _webBrowser;
        }

        public CefSharp.Wpf.ChromiumWebBrowser GetCefBrowserObject()
        {
            return _cefBrowser;
        }

        /// <summary>
        /// The &amp;&amp; order means the precondition check, with its writes, only runs when
        /// ShowRFA and isAppShellWorkflow are both true.
        /// </summary>
        private bool CanLaunchRFAFlow()
        {
            bool result = false;
            if (rfaOptions.ShowRFA && rfaOptions.isAppShellWorkflow)
            {
                if (ValidatePreConditionsforRFA())
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true only when PreConditionChecksToShowRFA yields NONE. As a side effect it
        /// records the user's roles: non-admins get offeringRoles and their Sybase roles, also
        /// copied to RFAHelper; admins get the string "Admin" and offeringRoles is left as is.
        /// </summary>
        private bool ValidatePreConditionsforRFA()
        {
            bool result = false;
            _userType = "";
            string userIUSRoles = "";
            string sSybaseRolesOfCurrentUser = "";

            rfaOptions.rfaStatus = RFAHelper.PreConditionChecksToShowRFA(ref userIUSRoles, ref sSybaseRolesOfCurrentUser);

            if (!ProxyToQB.IsAdminUser())
            {
                rfaOptions.offeringRoles = RFAHelper.convertToStringToEnumAray(userIUSRoles);
                rfaOptions.currentUserSybaseRoles = sSybaseRolesOfCurrentUser;
                RFAHelper.SybaseRolesOfCurrentUser = sSybaseRolesOfCurrentUser;
                _userType = "NonAdmin";
            }
            else
            {
                rfaOptions.currentUserSybaseRoles = "Admin";
                _userType = "Admin";
            }

            if (rfaOptions.rfaStatus == RFAStatus.NONE)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Dismissing the popup reaches callBackRFAPopupDone, which ends the flow with Failure.
        /// </summary>
        private void LoadRFAPopUC()
        {
            RFAPopupUserControl rfaPopUpUC = new RFAPopupUserControl(rfaOptions);
            rfaPopUpUC._cb += callBackRFAPopupDone;
            MainUCGrid.Children.Add(rfaPopUpUC);
        }

        /// <summary>
        /// The child reports back through onRFASuccessUCComplete with the shared rfaOptions.
        /// </summary>
        private void LoadRFASuccessUC()
        {
            RFASuccess_UC rFASuccess_UC = new RFASuccess_UC(rfaOptions);
            rFASuccess_UC._cb += onRFASuccessUCComplete;
            MainUCGrid.Children.Add(rFASuccess_UC);
        }
    }

}
