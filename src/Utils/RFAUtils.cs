/*
 * Drives the life of the V3 access screen. RFA_PreRequisite stores the options and resets the
 * shared close flags, and it has to run before triggerRFA or RFA_Window_Closed, which read those
 * options. Either ShowCloseButton method records the window, so that a successful sign-in in
 * triggerRFA can validate, send the request and close it. The Closing handler may cancel a manual
 * close to ask the user to sign in. The Closed handler shows the result popup only after a
 * successful sign-in.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using ManagedCommon.Model;
using ManagedCommon.Utils.Tracing;
using RealmMgmtManaged.RealmCleanUp;
using RealmMgmtManaged.UserManagement;
using RealmMgmtManaged.window;
using SetUp.Utils;

namespace RealmMgmtManaged.Utils
{
    /// <summary>
    /// Logic of the RFA V3 screen (RFA_PRE_ROA_V3_UC): what it needs before it shows, the RFA once the user signs in,
    /// and the rules for closing it
    /// </summary>
    public class RFAUtils
    {
        /// <summary>
        /// Static, so shared by every instance; RFA_Window_Closing shows its prompt only when both
        /// flags are true, and RFA_PreRequisite resets the second one.
        /// </summary>
        public static bool ShowMessageforCancel = true;
        public static bool bUserClickedCloseInRFAROASceen = false;

        /// <summary>
        /// Set only by RFA_PreRequisite; null before that call.
        /// </summary>
        private RFAOptions rfaOptions;
        /// <summary>
        /// The window last passed to either ShowCloseButton method; triggerRFA closes it and does
        /// nothing when none was recorded.
        /// </summary>
        private Window rfaWindow;
        /// <summary>
        /// Set only on a successful sign-in; RFA_Window_Closed reads it to decide whether to show
        /// the popup.
        /// </summary>
        private bool signedIn = false;

        public void RFA_PreRequisite(RFAOptions options)
        {
            rfaOptions = options;
            Helper.ShowRFA = options.ShowRFA;
            // Treats any close as manual until a successful sign-in clears the flag, so closing
            // without signing in counts as a cancel.
            RFA_PRE_ROA_V3_UC.bUserClosedManually = true;
            bUserClickedCloseInRFAROASceen = false;
            RFAHelper.FactTrackWhenUserViewedRFAROA(Helper.SourceWorkflow);
        }

        //Validate API, then the request for access when the user needs one
        public static void ValidateAndSendRFA(RFAOptions rfaOptions)
        {
            // The first call decides the outcome; only SEND_RFA_REQUEST leads to sending, whose
            // status replaces the first one before it is stored in the static RFA_STATUS.
            rfaOptions.rfaStatus = RFAHelper.executeRequestForRealmOrRoleAccess(rfaOptions);
            if (rfaOptions.rfaStatus == RFAStatus.SEND_RFA_REQUEST)
            {
                rfaOptions.rfaStatus = RFAHelper.sendRFA(rfaOptions);
            }
            RFAHelper.RFA_STATUS = rfaOptions.rfaStatus;
            ProxyToQB.LogMessage("Request For Access : RFA status after sign in is " + rfaOptions.rfaStatus);
        }

        //Sign in from the V3 screen is done: RFA, then close the screen
        public void triggerRFA(RoaStatus status)
        {
            ProxyToQB.LogMessage("V3 ROA screen: sign in returned " + status);
            // Any other status leaves the screen open and records nothing.
            if (status == RoaStatus.Success || status == RoaStatus.KpiReenabled)
            {
                signedIn = true;
                ValidateAndSendRFA(rfaOptions);
                // Cleared before Close because WPF raises Closing synchronously inside Close, and
                // the handler must not see this close as manual.
                RFA_PRE_ROA_V3_UC.bUserClosedManually = false;
                rfaWindow?.Close();
            }
        }

        /// <summary>
        /// Shows the button when there is no realm ID, RFA is off or there is no window. In the
        /// FileOpen and MyCompany workflows it is hidden if hard or soft block is on or no-block is
        /// off; for example, hard off, soft off and no-block on gives true. Other workflows follow
        /// the DCE setting.
        /// </summary>
        public bool ShowCloseButtonInRFAPreROAWindow(Window window)
        {
            rfaWindow = window;
            if (Helper.HasRealmID() && Helper.ShowRFA && window != null)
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
                return RFADCEConfig.IsShowCloseButtonPreRoaEnabled();
            }
            return true;
        }

        /// <summary>
        /// In FileOpen and MyCompany this is false only when hard block is on while soft block and
        /// no-block are both off. Unlike the pre-ROA check, it falls through to false when there is
        /// no realm, RFA is off or there is no window, and also on any exception.
        /// </summary>
        public bool ShowCloseButtonInRFAROAWindow(Window window)
        {
            rfaWindow = window;
            try
            {
                if (Helper.HasRealmID() && Helper.ShowRFA && window != null)
                {
                    if (Helper.SourceWorkflow == PointOfNeed.FileOpen.ToString() || Helper.SourceWorkflow == PointOfNeed.MyCompany.ToString())
                    {
                        return !RFADCEConfig.IsHardBlockEnabled() || RFADCEConfig.IsSoftBlockEnabled() || RFADCEConfig.IsNoBlockEnabled();
                    }
                    return RFADCEConfig.IsShowCloseButtonPreRoaEnabled();
                }
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request For Access : ShowCloseButtonInRFAROAWindow" + e.ToString());
            }
            return false;
        }

        public void RFA_Window_Closing(object sender, CancelEventArgs args)
        {
            ProxyToQB.LogMessage("Entering RFA V3 RFA_Window_Closing...");
            try
            {
                // Acts only when no OAuth tokens exist and the close is still marked manual; the
                // status is set to closed before any prompt.
                if (RFA_PRE_ROA_V3_UC.CheckIdentityManagerOAuthTokensExist() == false && RFA_PRE_ROA_V3_UC.bUserClosedManually)
                {
                    RFAHelper.RFA_STATUS = RFAStatus.RFA_PRE_ROA_WINDOW_CLOSED;
                    ProxyToQB.LogMessage("Request For Access : User closed RFA V3 screen manually");
                    if (ShowMessageforCancel && bUserClickedCloseInRFAROASceen)
                    {
                        string closeMessage = "\nTo continue using QuickBooks seamlessly in future, sign in to your Intuit Account now.";
                        // The DCE message replaces the default only in the FileOpen workflow and
                        // only when it is non-empty.
                        if (Helper.SourceWorkflow == PointOfNeed.FileOpen.ToString() && !string.IsNullOrEmpty(RFADCEConfig.GetCloseMessage()))
                        {
                            closeMessage = RFADCEConfig.GetCloseMessage();
                        }
                        if (CustomMessageBox.ShowYesNo(sender as Window, closeMessage, "Intuit Account", "Continue to Sign in", "Cancel", MessageBoxImage.Exclamation, 14, ManagedCommon.Windows.FontFormatType.Bold) == MessageBoxResult.Yes)
                        {
                            // Yes cancels the close and keeps the screen open, while RFA_STATUS
                            // keeps the closed value set above.
                            args.Cancel = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("Request For Access : RFA_Window_Closing - Error while closing the RFA V3 screen" + ex.ToString());
            }
        }

        public void RFA_Window_Closed(object sender, EventArgs args)
        {
            // A close without a successful sign-in shows no popup.
            if (signedIn)
            {
                new RFAPopUpViewer().ShowRFAPopUpMessage(rfaOptions);
            }
        }

        public static bool isRealmConnected()
        {
            bool isConnected = false;
            try
            {
                // Result blocks the calling thread until the task ends. Any exception, including
                // the AggregateException that Result throws, is traced and gives false.
                isConnected = Task.Run(() => ConnectedServicesHelper.GetRealmConnectedStatus()).Result;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("RFAUtils.isRealmConnected Error: Message = " + ex.Message);
            }
            return isConnected;
        }
    }
}
