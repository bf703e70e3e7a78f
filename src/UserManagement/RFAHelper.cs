/*
 * Runs the request-for-access workflow steps and records their outcomes.
 * PreConditionChecksToShowRFA gates the flow. executeRequestForRealmOrRoleAccess validates the
 * user's realm association, and sendRFA calls the access service when the options carry
 * SEND_RFA_REQUEST; both turn exceptions into RFA_FAILURE_SERVER_ERROR. The static fields hold
 * workflow state for the whole process: the RFAOptions constructor writes triggerSource, sendRFA
 * writes mmaEmail and RFAPopUpViewer writes RFA_STATUS. TrackRFA reads RFA_STATUS, subWorkFlow and
 * offeringRoleTextForUI to build its log line, so it reflects whatever the last workflow stored.
 * The FactTrack methods write "0" under a fact field chosen by source, admin mode and outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ROAHelper.Utils;
using global::ROAHelper;

namespace RealmMgmtManaged.UserManagement
{
    public class RFAHelper
    {
        /// <summary>
        /// Static, so one value per process is shared by every caller; values carry over from one
        /// workflow to the next unless something overwrites them.
        /// </summary>
        public static RFASubWorkflow subWorkFlow = RFASubWorkflow.RFA;
        public static string offeringRoleTextForUI = "";
        public static string iiaAddedOfferingRoleTextForUI = "";
        public static string mmaEmail = "";
        public static RFAStatus RFA_STATUS = RFAStatus.NONE;
        public static SessionType sessionType = SessionType.UNKNOWN;
        public static PointOfNeed triggerSource = PointOfNeed.None;
        public static string SybaseRolesOfCurrentUser = "";

        /*
         * Pre-conditions to check if concierge or no action
         */
        public static RFAStatus PreConditionChecksToShowRFA(ref string strUserIUSRolesForRFA, ref string strUserSybaseRolesForRFA)
        {
            // Starts at NONE and returns NONE only when every check passes. The ref strings are
            // handed to the config check, which may update the caller's role strings.
            RFAStatus rfaStatus = RFAStatus.NONE;
            ProxyToQB.LogMessage("Request For Access : Checking for Pre-conditions");

            // 1. RFA feature flag check
            if (!RFADCEConfig.PreConditionChecksToShowRFAFromConfig(ref strUserIUSRolesForRFA, ref strUserSybaseRolesForRFA))
            {
                rfaStatus = RFAStatus.RFA_FEATURE_IS_DISABLED;
            }

            // 2. Check that the realm exists
            ProxyToQB.LogMessage("Request For Access : Checking for Realm Exists");
            // Each check after the first runs only while the status is still NONE, so the first
            // failing check decides the result. With the feature disabled, the realm and internet
            // checks are skipped, though their log lines still print.
            if (rfaStatus == RFAStatus.NONE && !ROAHelper.Utils.Helper.HasRealmID())
            {
                rfaStatus = RFAStatus.NO_REALM_UNSUPPORTED;
            }

            // 3. Check for internet connectvity
            ProxyToQB.LogMessage("Request For Access : Checking for Internet connection");
            if (rfaStatus == RFAStatus.NONE && !window.PREROA_ROAUC.IsConnectedToInternet())
            {
                rfaStatus = RFAStatus.NO_INTERNET;
            }

            ProxyToQB.LogMessage("Request For Access: RFA status after checking all pre-conditions is " + rfaStatus);
            return rfaStatus;
        }

        /*
         * Request For Access and Request For Role Access
         */
        public static RFAStatus executeRequestForRealmOrRoleAccess(RFAOptions rfaOptions)
        {
            ProxyToQB.LogMessage("Entering executeRequestForRealmOrRoleAccess...");
            try
            {
                // A null options object is reported as a server error instead of being thrown, the
                // same result the catch below gives.
                if (rfaOptions == null)
                {
                    return RFAStatus.RFA_FAILURE_SERVER_ERROR;
                }

                int httpStatusCode = 0;
                // Copies the requested offering roles into the options as their enum names before
                // validation, so later readers such as TrackRFA can see them; { Basic_User }
                // becomes ["Basic_User"].
                rfaOptions.setRequestedOfferingRolesForRFRA(convertToStringList(rfaOptions.offeringRoles));
                ProxyToQB.LogMessage("Calling ValidateRealmUserAssociation");
                // The HTTP status code comes back through out but is not passed on; only the
                // status enum reaches the caller.
                RFAStatus rfaStatus = APIHelper.ValidateRealmUserAssociation(rfaOptions, out httpStatusCode);
                return rfaStatus;
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request For Access: Failure in executeRequestForRealmOrRoleAccess. Exception=" + e.Message);
                return RFAStatus.RFA_FAILURE_SERVER_ERROR;
            }
        }

        /* 
         * Request for Access
         */
        public static RFAStatus sendRFA(RFAOptions rfaOptions)
        {
            try
            {
                // Stays empty when the service is not called, so mmaEmail is cleared on that path.
                string strMMAEmail = "";
                int httpStatusCode = 0;

                // The service is called only when the options already carry SEND_RFA_REQUEST. Any
                // other status is returned unchanged, so the call does nothing for states decided
                // earlier.
                if (rfaOptions.rfaStatus == RFAStatus.SEND_RFA_REQUEST)
                {
                    ProxyToQB.LogMessage("Request for Access : Calling RFA service");
                    // Overwrites the status on the options object itself, so the caller's instance
                    // carries the service result.
                    rfaOptions.rfaStatus = APIHelper.RequestForAccess(rfaOptions, out strMMAEmail, out httpStatusCode);
                    ProxyToQB.LogMessage("Status returned by RequestForAccess is " + rfaOptions.rfaStatus);
                }
                mmaEmail = strMMAEmail;
                return rfaOptions.rfaStatus;
            }
            catch (Exception e)
            {
                // Also covers a null rfaOptions, whose first member access throws inside the try.
                ProxyToQB.LogErrorMessage("Request For Access: Failure in sendRFA. Exception=" + e.ToString());
                return RFAStatus.RFA_FAILURE_SERVER_ERROR;
            }
        }

        // Check if it is a hydrated case or non hydrated case.
        public static bool IsHydrated()
        {
            // Hydrated means an OAuth2 header could be obtained for the logged-in user. An empty
            // user ID skips the lookup and counts as non-hydrated.
            string userName = ProxyToQB.getCurrentLoggedInUserID();
            System.Net.WebHeaderCollection iusheaders = null;
            if (!string.IsNullOrEmpty(userName))
            {
                iusheaders = IUSHelper.GetOAuth2Header(new ROAHelper.Model.IUSOptions(userName, false, null));
            }

            if (iusheaders != null)
            {
                // Sets the shared sessionType as a side effect in both branches, so callers can
                // read it after this call.
                sessionType = SessionType.HYDRATED;
                return true;
            }

            sessionType = SessionType.NON_HYDRATED;
            return false;
        }

        // Converter methods

        private static List<String> convertToStringList(OfferingRole[] offeringRoles)
        {
            // Keeps input order. A null array throws here, and executeRequestForRealmOrRoleAccess
            // turns that into a server error.
            List<String> strRoles = new List<String>();
            foreach (OfferingRole o in offeringRoles)
            {
                strRoles.Add(o.ToString());
            }
            return strRoles;
        }

        public static OfferingRole[] convertToStringToEnumAray(string strUserIUSRolesForRFA)
        {
            List<OfferingRole> listOfferingRoles = new List<OfferingRole>();
            try
            {

                // Null input throws here and is caught, giving an empty array.
                string[] rolesCutToArray = strUserIUSRolesForRFA.Split(',');
                // Stops before the last piece, so the input is expected to end with a comma.
                // "Basic_User," splits to ["Basic_User", ""] and yields { Basic_User }, while
                // "Basic_User" alone yields an empty array.
                for (int i = 0; i < rolesCutToArray.Length - 1; i++)
                {
                    OfferingRole role = (OfferingRole)Enum.Parse(typeof(OfferingRole), rolesCutToArray[i]);
                    listOfferingRoles.Add(role);
                }
            }
            catch (Exception e)
            {
                // The first name Enum.Parse can't match ends the loop. Roles parsed before it are
                // kept, the rest are dropped, and the caller gets no error.
                ProxyToQB.LogErrorMessage("Request For Access: Failure in convertToStringToEnumAray. Exception=" + e.ToString());
            }

            return listOfferingRoles.ToArray();
        }

        /// <summary>
        /// Builds the log line from the shared RFA_STATUS plus this options object, so call it
        /// after RFAPopUpViewer has stored the status for the same workflow.
        /// </summary>
        internal static void TrackRFA(RFAOptions rfaOptions, string userType)
        {
            ProxyToQB.LogMessage("Entering Track RFA...");
            // An empty UI role text is logged as Basic_User, which matches the RFAOptions default
            // role.
            String tmpOfferingRoleForUI = offeringRoleTextForUI;
            if(string.IsNullOrEmpty(offeringRoleTextForUI))
            {
                 tmpOfferingRoleForUI = OfferingRole.Basic_User.ToString();
            }
            String messageToSeek = "Secondary admin";
            String fact_tracking_message = "Request For Access : RFA Execution Status=";
            String finalMsg = RFA_STATUS.ToString() + ",UserType=" + userType + ",Source=" + rfaOptions.source.ToString()
                                + ",OfferingRole=" + tmpOfferingRoleForUI + ",SubWorkFlow=" + subWorkFlow
                                + ",RequestedBusinessRole=" + rfaOptions.requestedBusinessRole
                                + ",CurrentUserSybaseRoles=" + rfaOptions.currentUserSybaseRoles;

            String currBusinessRole = rfaOptions.currentBusinessRole;
            // The extra messages apply only to a sent request from a user who already has a
            // business role.
            if(!string.IsNullOrEmpty(currBusinessRole) && RFA_STATUS == RFAStatus.RFA_SUCCESS_REQUEST_SENT)
            {
                if (currBusinessRole.Equals(BusinessRole.CA.ToString()) || currBusinessRole.Equals(BusinessRole.EMPLOYEE.ToString()))
                {
                    // Needs the requested role list to be set, as
                    // executeRequestForRealmOrRoleAccess does; Count is read on it directly.
                    if (rfaOptions.getRequestedOfferingRolesForRFRA().Count > 0)
                    {
                        // Skips only the case where the UI role text is exactly the single entry
                        // "Secondary admin". "Secondary admin" alone is skipped, while "Secondary
                        // admin,Basic_User" is logged.
                        if (tmpOfferingRoleForUI == null ||
                            !((tmpOfferingRoleForUI.Split(',')).Length == 1 &&
                            (tmpOfferingRoleForUI.Split(','))[0].Equals(messageToSeek)))
                        {
                            fact_tracking_message = "Request For Access: UserPartOfRealm but seeking additional roles : RFA Execution Status=";
                            ProxyToQB.LogMessage(fact_tracking_message + finalMsg);
                        }
                    }
                }
                
                // Independent of the block above. An EMPLOYEE requesting CA with extra roles gets
                // both messages, and the second one replaces fact_tracking_message.
                if (currBusinessRole.Equals(BusinessRole.EMPLOYEE.ToString()))
                {
                    if (!string.IsNullOrEmpty(rfaOptions.requestedBusinessRole) && rfaOptions.requestedBusinessRole.Equals(BusinessRole.CA.ToString()))
                    {
                        fact_tracking_message = "Request For Access: UserPartOfRealm as EMPLOYEE but workflow seeking CA : RFA Execution Status=";
                        ProxyToQB.LogMessage(fact_tracking_message + finalMsg);
                    }
                }
            }
            
            
            // Logs with whichever prefix was assigned last, so a case matched above writes its
            // message a second time.
            ProxyToQB.LogMessage(fact_tracking_message + finalMsg);
        }

        /// <summary>
        /// Writes "0" to one of three viewed facts. FileOpen and MyCompany sources are split by
        /// admin mode, and every other source shares one field. The source is compared with the
        /// enum names as strings, so it must be passed as PointOfNeed.ToString().
        /// </summary>
        public static void FactTrackWhenUserViewedRFAPreROA(string source)
        {
            if (source == PointOfNeed.FileOpen.ToString() || source == PointOfNeed.MyCompany.ToString())
            {
                if (ProxyToQB.IsAdminUser())
                {
                    RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_PRE_ROA_VIEWED, "0");
                }
                else
                {
                    RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_NONADMIN_PRE_ROA_VIEWED, "0");
                }
            }
            else
            {
                RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_OTHER_ACCESS_POINTS_PRE_ROA_VIEWED, "0");
            }
        }

        /// <summary>
        /// Same routing as FactTrackWhenUserViewedRFAPreROA, using the ROA-viewed fields.
        /// </summary>
        public static void FactTrackWhenUserViewedRFAROA(string source)
        {
            if (source == PointOfNeed.FileOpen.ToString() || source == PointOfNeed.MyCompany.ToString())
            {
                if (ProxyToQB.IsAdminUser())
                {
                    RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_ROA_VIEWED, "0");
                }
                else
                {
                    RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_NONADMIN_ROA_VIEWED, "0");
                }
            }
            else
            {
                RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_OTHER_ACCESS_POINTS_ROA_VIEWED, "0");
            }
        }

        /// <summary>
        /// Records only three outcomes: MMA, request sent and part of realm. Each is routed by
        /// source and admin mode like the viewed facts, and every other status is only logged.
        /// </summary>
        public static void FactTrackWhenRFAWorkFlowEnds(string source, RFAStatus status)
        {
            switch (status)
            {
                case RFAStatus.RFA_SUCCESS_USER_IS_MMA:
                    if (source == PointOfNeed.FileOpen.ToString() || source == PointOfNeed.MyCompany.ToString())
                    {
                        if (ProxyToQB.IsAdminUser())
                        {
                            RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_USER_IS_MMA, "0");
                        }
                        else
                        {
                            RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_NONADMIN_USER_IS_MMA, "0");
                        }
                    }
                    else
                    {
                        RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_OTHER_ACCESS_POINTS_USER_IS_MMA, "0");
                    }
                    break;
                case RFAStatus.RFA_SUCCESS_REQUEST_SENT:
                    if (source == PointOfNeed.FileOpen.ToString() || source == PointOfNeed.MyCompany.ToString())
                    {
                        if (ProxyToQB.IsAdminUser())
                        {
                            RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_REQUEST_FOR_ACCESS_SENT, "0");
                        }
                        else
                        {
                            RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_NONADMIN_REQUEST_FOR_ACCESS_SENT, "0");
                        }
                    }
                    else
                    {
                        RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_OTHER_ACCESS_POINTS_REQUEST_FOR_ACCESS_SENT, "0");
                    }
                    break;
                case RFAStatus.RFA_SUCCESS_PART_OF_REALM:
                    if (source == PointOfNeed.FileOpen.ToString() || source == PointOfNeed.MyCompany.ToString())
                    {
                        if (ProxyToQB.IsAdminUser())
                        {
                            RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_USER_IS_PART_OF_REALM, "0");
                        }
                        else
                        {
                            RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_NONADMIN_USER_IS_PART_OF_REALM, "0");
                        }
                    }
                    else
                    {
                        RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_OTHER_ACCESS_POINTS_USER_IS_PART_OF_REALM, "0");
                    }
                    break;
                default:
                    ProxyToQB.LogMessage("RFA : FactTrackWhenRFAWorkFlowEnds - No fact tracking");
                    break;
            }
        }

        /// <summary>
        /// Reads the MMA user ID through Helper in admin mode and through ProxyToQB's Sybase lookup
        /// otherwise.
        /// </summary>
        public static string GetPrimaryAdminUserIdOfRealm()
        {
            if (ProxyToQB.IsAdminUser())
            {
                return Helper.GetMMAUserIdOfRealm();
            }
            else
            {
                return ProxyToQB.GetMMAUserIdOfRealmInSybaseNonAdminMode();
            }
        }

        public static string GetMaskedEmail(string email)
        {
            return System.Text.RegularExpressions.Regex.Replace(email, @"(\d|.{1})(?<=.).(?=[^@]*?@)", "$1*");
        }
    }
}
