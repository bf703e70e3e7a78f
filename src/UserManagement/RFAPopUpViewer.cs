/*
 * Shows the window that matches an options object's status and stores the outcome in
 * RFAHelper.RFA_STATUS for later tracking. ShowRFAPopUpMessage copies the status first and maps
 * the two display-only states to their outcomes. It then hands the options to a window class that
 * blocks until closed. Each step catches and logs its own exceptions, so no failure here reaches
 * the caller.
 */
using System;
using System.Windows;
using ROAHelper;
using ROAHelper.Utils;

namespace RealmMgmtManaged.UserManagement
{
    class RFAPopUpViewer
    {
        public void ShowRFAPopUpMessage(RFAOptions options)
        {
            try
            {
                if (options == null)
                {
                    return;
                }

                // Stored before the switch, so every status reaches TrackRFA, including ones the
                // switch does not handle.
                RFAHelper.RFA_STATUS = options.rfaStatus;
                ProxyToQB.LogMessage("Request for Access : ShowRFAPopUpMessage - RFA Status =" + options.rfaStatus);
                switch (options.rfaStatus)
                {
                    // The request-sent and consent states both open the success window with the
                    // same options.
                    case RFAStatus.RFA_SUCCESS_REQUEST_SENT:
                        ShowRFASuccessWindow(options);
                        break;
                    case RFAStatus.SHOW_RFA_USER_CONSENT_DIALOG:
                        ShowRFASuccessWindow(options);
                        break;
                    case RFAStatus.RFA_FAILURE_SERVER_ERROR:
                    case RFAStatus.GRANTS_MISSING_ERROR:
                        ShowRFAServerErrorPopUp(options);
                        break;
                    // Display-only statuses are translated into the outcome that tracking expects:
                    // a role-access request sent counts as RFA_SUCCESS_REQUEST_SENT, and the
                    // education popup counts as RFA_SUCCESS_PART_OF_REALM.
                    case RFAStatus.SHOW_RFRA_REQUEST_SENT_POPUP:
                        RFAHelper.RFA_STATUS = RFAStatus.RFA_SUCCESS_REQUEST_SENT;
                        ShowRFRARequestSentPopUp(options);
                        break;
                    case RFAStatus.SHOW_EDUCATION_POPUP:
                        RFAHelper.RFA_STATUS = RFAStatus.RFA_SUCCESS_PART_OF_REALM;
                        ShowEducationPopup(options);
                        break;
                    // The MMA case shows no window; only a log line is written.
                    case RFAStatus.RFA_SUCCESS_USER_IS_MMA:
                        ProxyToQB.LogMessage("Request for Access : User is MMA of realm");
                        break;
                    default:
                        ProxyToQB.LogErrorMessage("Request for Access : RFA workflow entered an unexpected state");
                        break;
                }
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request for Access : Error in ShowRFAPopUpMessage" + e.ToString());
            }
        }

        private void ShowRFASuccessWindow(RFAOptions options)
        {
            try
            {
                ProxyToQB.LogMessage("Request For Access : RFA Success Window Open");
                window.RFASuccessWindow successWindow = new window.RFASuccessWindow(options);
                // ShowDialog is modal, so ShowRFAPopUpMessage returns only after the user closes
                // the window.
                successWindow.ShowDialog();
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request for Access : Error in ShowRFASuccessWindow" + e.ToString());
            }
        }
        private void ShowEducationPopup(RFAOptions options)
        {
            try
            {
                // The translated status is already stored even when this is false, which it is for
                // every non-admin user.
                if (options.ShowEducationPopUp)
                {
                    ProxyToQB.LogMessage("Request For Access : RFA Education Window Open");
                    window.RFAPopupWindow popwindow = new window.RFAPopupWindow(options);
                    popwindow.ShowDialog();
                }
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request for Access : Error in ShowEducationPopup" + e.ToString());
            }
        }

        private void ShowRFAServerErrorPopUp(RFAOptions options)
        {
            try
            {
                ProxyToQB.LogMessage("Request For Access : RFA Server Error Window Open");
                // The same popup class serves the error, education and request-sent cases and
                // receives only the options to tell them apart.
                window.RFAPopupWindow popwindow = new window.RFAPopupWindow(options);
                popwindow.ShowDialog();
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request for Access : Error in ShowRFAServerErrorPopUp" + e.ToString());
            }
        }

        private void ShowRFRARequestSentPopUp(RFAOptions options)
        {
            try
            {
                ProxyToQB.LogMessage("Request For Access : RFA Request Sent Window Open");
                window.RFAPopupWindow popwindow = new window.RFAPopupWindow(options);
                popwindow.ShowDialog();
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request for Access : Error in ShowRFRARequestSentPopUp" + e.ToString());
            }
        }
    }
}
