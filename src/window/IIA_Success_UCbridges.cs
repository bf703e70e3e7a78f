using RealmMgmtManaged.UserManagement;
using System;
using System.Linq;
using System.Windows;
using System.Security.Permissions;



namespace RealmMgmtManaged.window
{
    /// <summary>
    /// ComVisible lets the WebBrowser expose this object to page script, so every public method
    /// here can be called by the page.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class IIAServerScripts
    {
        #region "Normal Variables"
        IIA_Success_UC iiaSuccessUC = null;
        #endregion

        public IIAServerScripts(IIA_Success_UC iiaSuccessUC)
        {
            this.iiaSuccessUC = iiaSuccessUC;
        }

        /// <summary>
        /// getRFASubWorkFlow
        /// Returns the RFA sub-workflow enumeration to the html page
        /// The sub-workflow could be normal or Guest or IIA
        /// </summary>

        public string getRFASubWorkFlow()
        {
            return RFAHelper.subWorkFlow.ToString();
        }

        /// <summary>
        /// getOfferingRolesString
        /// We dynamically form the offering roles string with all the roles passed in the URL
        /// </summary>

        public string getOfferingRolesString()
        {
            return RFAHelper.offeringRoleTextForUI;
        }

        /// <summary>
        /// GetIIAAddedOfferingRolesString
        /// We dynamically form the offering roles string with only those roles added by the user from IIA html page
        /// </summary>

        public string getIIAAddedOfferingRolesString()
        {
            return RFAHelper.iiaAddedOfferingRoleTextForUI;
        }

        /// <summary>
        /// getMMAEmail
        /// In case of Guest Work flow, our html page needs to show the email id of primary admin
        /// </summary>

        public string getMMAEmail()
        {
            return RFAHelper.mmaEmail;
        }

        /// <summary>
        /// Method to get the user id of the currently logged in user
        /// This is required by the url pased to RFA Success html
        /// </summary>
        public string getCurrentLoggedInUserID()
        {
            return ProxyToQB.getCurrentLoggedInUserID();
        }

        /// <summary>
        /// GetCurrentSybaseUserName
        /// This value will be used in RFA Success HTML for RFA flow to guest user
        /// where user will see his/her email id
        /// </summary>
        public string GetCurrentSybaseUserName()
        {
            return ProxyToQB.GetSybaseUserName();
        }

        /// <summary>
        /// CloseForm
        /// Method to call when RFA Success form is closed. 
        /// In the AppShell workflow the callback is invoked; otherwise the close
        /// is marked as not done manually by the user and the window is closed.
        /// </summary>
        public void CloseForm()
        {
            // Exceptions are logged and swallowed rather than passed back into the page script.
            try
            {
                // In the AppShell workflow no window handlers exist, so the host is notified
                // through callBack.
                if (iiaSuccessUC.rfaOpts.isAppShellWorkflow)
                {
                    iiaSuccessUC.callBack();
                }
                else
                {
                    // Cleared before Close so Window_Closing skips the hydrated-session
                    // confirmation.
                    iiaSuccessUC.bUserClosedManually = false;
                    // windowHandleForUC stays null until Loaded finds a hosting window; until then
                    // the close is skipped.
                    if (null != iiaSuccessUC.windowHandleForUC)
                    {
                        iiaSuccessUC.windowHandleForUC.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("Request for Access IIA : Exception is encountered in the CancelForm in RFASucessWindow" + ex.Message);
                return;
            }

        }


        public string getGuestSessionExpiry()
        {
            return RFADCEConfig.GetValueFromDCEConfig("guestUserTikenExpiryTime", "24");
        }


        public string getGuestSessionType()
        {
            return RFAHelper.sessionType.ToString();
        }

        public string GetSybaseUserRole()
        {
            // The page receives only these two values.
            return ProxyToQB.IsAdminUser() ? "Admin" : "NonAdmin";
        }

        public void SendRequest()
        {
            // All three fields must be set before Close, because Window_Closing reads them to
            // decide whether to send.
            iiaSuccessUC.bUserClosedManually = false;

            iiaSuccessUC.rfaOpts.rfaStatus = RFAStatus.SEND_RFA_REQUEST;
            iiaSuccessUC.canStartRFA = true;

            // In AppShell, callBack sends directly since no Closing handler is attached.
            if (iiaSuccessUC.rfaOpts.isAppShellWorkflow)
            {
                iiaSuccessUC.callBack();
            }
            else
            {
                if (null != iiaSuccessUC.windowHandleForUC)
                {
                    iiaSuccessUC.windowHandleForUC.Close();
                }
            }
        }

        public void ServerEndPointToCloseRFASuccessWindow()
        {
            ProxyToQB.LogErrorMessage("Request For Access IIA : RFA Success html page returned error");
            // Closes without confirmation; canStartRFA is not set here, so this path does not send
            // a request by itself.
            iiaSuccessUC.bUserClosedManually = false;
            if (null != iiaSuccessUC.windowHandleForUC)
            {
                iiaSuccessUC.windowHandleForUC.Close();
            }
        }

        /// <summary>
        /// Uses the company name first, then the file name; returns an empty string if both are
        /// empty or a call throws, and only traces the failure.
        /// </summary>
        public string GetCompanyName()
        {
            string companyName = string.Empty;
            try
            {
                companyName = FEATURESBRIDGE.GetCompanyNameForRM();
                if (String.IsNullOrEmpty(companyName))
                {
                    companyName = FEATURESBRIDGE.GetCompanyFileNameOnly();
                }
                if (String.IsNullOrEmpty(companyName))
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("Request For Access IIA :Company Name is empty");
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Request For Access IIA ::Exception to get Company Name" + ex.Message);
            }

            return companyName;
        }

        public string GetSourceFlow()
        {
            return Helper.SourceWorkflow;
        }
    }
}
