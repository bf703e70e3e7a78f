/*
 * Drives a request-for-access workflow against two HTTP JSON services: a validate call that
 * decides what the current user needs, and a request call that asks for access. APIHelper builds
 * JSON bodies from realm and session user data, resolves each endpoint from an environment
 * override or a config fallback, and posts with OAuth2 headers plus a transaction id header taken
 * from one static field that both calls share. Both calls retry once after a token refresh when
 * the service answers 401, and they map HTTP errors and error bodies to RFAStatus values.
 * RequestForAccessExecutor handles the UI side: precondition checks, a hydrated or dialog-based
 * path, fact tracking, and the entry points for file open and the MyCompany point of need.
 */
namespace RealmMgmtManaged.UserManagement
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Text;
	using System.Windows;
	using SetUp.QIM;
	using ManagedConfigEngine;
	using RealmMgmtManaged.window;
	using ROAHelper.Model;
	using ROAHelper.Utils;
	using ManagedCommon.Utils.Tracing;
	using RealmMgmtManaged;
	using ManagedCommon.QBEnvironment;

    /// <summary>
    /// All members are static and share one transaction id field, and each HTTP call blocks the
    /// calling thread until a reply arrives or the 30-second timeout expires.
    /// </summary>
    public class APIHelper
	{

		/// <summary>
		/// Transaction id that is sent as a header and appended to log lines. RequestForAccess sets
		/// it only when it is empty, so later request calls reuse it. ValidateRealmUserAssociation
		/// replaces it on every call, including its retry.
		/// </summary>
		private static string intuit_tid = "";

        /// <summary>
        /// Each call yields a fresh random GUID string, and callers decide when to store it in the
        /// shared field.
        /// </summary>
        private static string getIntuitTID()
        {
            return Guid.NewGuid().ToString();
        }
    
        /// <summary>
        /// Posts the access request and returns its outcome; on success, approverEmailId holds the
        /// service's message text and statusCode is RESULT_OK. callDepth counts retries: 0 is the
        /// first try, 1 is the single retry after a token refresh, and anything above 1 fails at
        /// once, so a service that keeps answering 401 costs at most two HTTP calls.
        /// </summary>
        public static RFAStatus RequestForAccess(RFAOptions rfaOptions, out string approverEmailId, out int statusCode, short callDepth=0)
        {
                // Both out values are set first because every return path, including the early
                // depth exit, must have assigned them; each recursive retry resets them again.
                statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_ERR_BAD_REQUEST);
                approverEmailId = string.Empty;
            if (1 < callDepth)
            {
                return RFAStatus.RFA_FAILURE_SERVER_ERROR;
            }

            if (1 == callDepth)
            {
                // The retry refreshes the web session before posting. The refresh result is not
                // checked, so a failed refresh still lets the retry go out with whatever token the
                // header builder then finds.
                doRefreshAuthTokens();
            }


            if (string.IsNullOrEmpty(intuit_tid))
            {
                intuit_tid = getIntuitTID();
            }

            ProxyToQB.LogMessage("UserManagement.RequestforAccess Info: RFA IUS API call, intuit_tid = " + intuit_tid);
            try
            {

                // If building the body throws, the builder logs the error and returns an empty
                // string, which is then posted as is.
                var requestBody = GetRequestForAccessRequestBody(rfaOptions.getRequestedOfferingRolesForRFRA().ToList(), rfaOptions.source.ToString(), rfaOptions.requestedBusinessRole, rfaOptions.currentUserSybaseRoles);

                // getHTTPRequest has already written the body, so GetResponse only waits for the
                // reply. HttpWebRequest throws WebException for 4xx and 5xx replies, which sends
                // those to the catch below.
                using (var response = getHTTPRequest(GetRFAServiceURL(), requestBody).GetResponse())
                {


                    // Read the response into a Stream object.

                    using (var responseReader = new StreamReader(response.GetResponseStream()))
                    {
                        var webresult = responseReader.ReadToEnd();
                        // Only non-error replies reach this check, so it rejects success codes
                        // other than 200, such as 204. The thrown exception lands in the generic
                        // catch and yields RESULT_ERR_UNEXPECTED.
                        if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                        {
                            throw new Exception("UserManagement.RequestforAccess: Response body received from service is invalid");
                        }


                        ProxyToQB.LogMessage("UserManagement.RequestforAccess Info: RFA IUS API call returned SUCCESS, intuit_tid = " + intuit_tid);

                        var successBody = UserManagmentHelpers.FromJSON<RFAServiceSuccessBody>(webresult);

                        
                        // A body that deserializes to null leaves both using blocks and falls to
                        // the final failure return, with statusCode still at its entry value of
                        // RESULT_ERR_BAD_REQUEST.
                        if (successBody != null)
                        {
                            ProxyToQB.LogMessage("UserManagement.RequestforAccess Info: RFA IUS API call returned valid response, intuit_tid = " + intuit_tid);

                            // The success message field is passed back unchanged as the approver
                            // value, with no format check.
                            approverEmailId = successBody.message;
                            statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_OK);
                            return RFAStatus.RFA_SUCCESS_REQUEST_SENT;
                        }
                    }




                }
            }

            catch (WebException webExcep)
            {
                ProxyToQB.LogErrorMessage("UserManagement.RequestforAccess Error: WebException Message = " + webExcep.Message + ", intuit_tid = " + intuit_tid);

                // A missing response means a transport failure such as a timeout or name
                // resolution error; statusCode keeps RESULT_ERR_BAD_REQUEST on this path.
                if (webExcep.Response == null)
                {
                    return RFAStatus.RFA_FAILURE_SERVER_ERROR;
                }

                HttpStatusCode responseStatus = ((System.Net.HttpWebResponse)webExcep.Response).StatusCode;

                // A 401 is treated as an expired token. The response is closed to free its
                // connection, then the method recurses with callDepth + 1; that retry refreshes
                // tokens first, and its out values become this call's.
                if (HttpStatusCode.Unauthorized == responseStatus)
                {
                    ProxyToQB.LogMessage("Re-triggering the RFA API with next call depth, intuit_tid = " + intuit_tid);
                    webExcep.Response.Close();
                    return RequestForAccess(rfaOptions, out approverEmailId, out statusCode, (short)(callDepth + 1));
                }



                // Only ProtocolError carries an HTTP status with a readable body; any other status
                // that still has a response skips to the final failure return.
                if (webExcep.Status == WebExceptionStatus.ProtocolError)
                {

                    RFAServiceErrorBody errBody = null;
                    try
                    {
                        // The error body is parsed into RFAServiceErrorBody; an unreadable body
                        // and a null result both end in RESULT_ERR_UNEXPECTED and a server-error
                        // status.
                        using (var errorReader = new StreamReader(webExcep.Response.GetResponseStream()))
                        {
                            errBody = UserManagmentHelpers.FromJSON<RFAServiceErrorBody>(errorReader.ReadToEnd());
                        }

                        if (errBody == null)
                        {
                            throw new Exception("UserManagement.RequestforAccess: Response body received from RFA service is invalid");
                        }
                    }
                    catch (Exception e)
                    {
                        statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_ERR_UNEXPECTED);
                        ProxyToQB.LogErrorMessage("UserManagement.RequestforAccess Error: Exception Message = " + e.Message + ", intuit_tid = " + intuit_tid);
                        return RFAStatus.RFA_FAILURE_SERVER_ERROR;
                    }


                    string errorMsgReceived = errBody.message;

                    
                    // A 400 whose message is exactly GRANTS_MISSING gives GRANTS_MISSING_ERROR,
                    // and any other 400 gives a server-error status; both keep statusCode at
                    // RESULT_ERR_BAD_REQUEST. A 500, and every other code, breaks out of the
                    // switch and sets RESULT_ERR_UNEXPECTED below.
                    switch (responseStatus)
                    {
                        
                        case HttpStatusCode.BadRequest:
                            //status code is 400, Bad Request
                            if (!string.IsNullOrEmpty(errorMsgReceived) && "GRANTS_MISSING".Equals(errorMsgReceived))
                            {
                                return RFAStatus.GRANTS_MISSING_ERROR;
                            }

                            return RFAStatus.RFA_FAILURE_SERVER_ERROR;
                        case HttpStatusCode.InternalServerError:
                            //status code is 500, Internal Server Error
                            //Server side error, no retries

                            break;


                    }


                    statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_ERR_UNEXPECTED);


                }
            }
            catch (Exception e)
            {
                // Covers the non-200 throw, JSON parse failures and any exception from the body or
                // header builders.
                statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_ERR_UNEXPECTED);

                ProxyToQB.LogErrorMessage("UserManagement.RequestforAccess Error: Exception Message = " + e.Message + ", intuit_tid = " + intuit_tid);

            }

            // Shared fallback for every path that did not return earlier.
            return RFAStatus.RFA_FAILURE_SERVER_ERROR;
        }
        /// <summary>
        /// Builds the access-request JSON from the caller's roles, point of need and business role,
        /// plus realm id and requester fields read from the running session. Any exception is
        /// logged and an empty string is returned instead of being rethrown.
        /// </summary>
        internal static string GetRequestForAccessRequestBody(List<string> offeringRoleList, string pointOfNeedId, string businessRole, string sybaseRoles)
        {


            string requestBody = "";
            try
            {
                ProxyToQB.LogMessage("UserManagement.GetRequestForAccessRequestBody Entering...");
                String realmId = ProxyToQB.GetRealmId();

                RFAInputUserData rfainput = new RFAInputUserData();

                rfainput.realmId = realmId;
                rfainput.pon = pointOfNeedId;
                rfainput.businessRole = businessRole;
                rfainput.requester = new Requester();
                // Identity values are read at call time, so the body describes whoever is signed
                // in when it is built.
                rfainput.requester.authId = QBIdentityManager.Instance.GetUserAuthID(); 
                rfainput.requester.emailId = ProxyToQB.GetIAMUserId();
                rfainput.requester.fname = ProxyToQB.GetIAMUserFirstName();
                rfainput.requester.lname = ProxyToQB.GetIAMUserLastName();
                rfainput.requester.sybaseUsername = ProxyToQB.GetSybaseUserName();
                rfainput.requester.sybaseRoles = sybaseRoles;
                rfainput.webUserRoles = new WebUserRoles();
                // roleIdList is created only when roles exist, so an empty list leaves it null; a
                // null offeringRoleList throws here, and the method then returns an empty body.
                if (offeringRoleList.Count > 0)
                {
                    rfainput.webUserRoles.roleIdList = new List<string>();
                    foreach (var offeringRole in offeringRoleList)
                    {
                        rfainput.webUserRoles.roleIdList.Add(offeringRole);
                    }

                }
                

             

                requestBody = UserManagmentHelpers.AsJSON(rfainput);

                ProxyToQB.LogMessage("UserManagement.GetRequestForAccessRequestBody: RealmID=" + realmId
                    + ",AuthID=" + rfainput.requester.authId
                    + "Intuit_TID=" + intuit_tid);
            }
            catch (Exception exc)
            {
                ProxyToQB.LogErrorMessage("UserManagement.GetRequestForAccessRequestBody Error: Message = " + exc.Message + ", intuit_tid = " + intuit_tid);

            }
            return requestBody;
        }

        /// <summary>
        /// Resolves the access-request endpoint: the environment base URL under
        /// RFA_SERVICE_ENDPOINT is used when it is non-empty; otherwise the config value is used.
        /// </summary>
        public static string GetRFAServiceURL()
        {
            string rfaServiceURL = GetQBEnvServiceURL("RFA_SERVICE_ENDPOINT");
            if (string.IsNullOrEmpty(rfaServiceURL))
            {
                rfaServiceURL = RFADCEConfig.GetRFAServiceEndpoint();
            }
            return rfaServiceURL;
        }

        /// <summary>
        /// Same lookup order as GetRFAServiceURL, keyed by RFA_VALIDATE_SERVICE_ENDPOINT.
        /// </summary>
        public static string GetValidateAPIServiceURL()
        {
            string validateApiservice = GetQBEnvServiceURL("RFA_VALIDATE_SERVICE_ENDPOINT");

            if (string.IsNullOrEmpty(validateApiservice))
            {
                validateApiservice = RFADCEConfig.GetValidateAPIServiceEndpoint();
            }
            return validateApiservice;
        }

        /// <summary>
        /// Returns an empty string when no environment object can be created, which makes both URL
        /// getters fall back to config.
        /// </summary>
        public static string GetQBEnvServiceURL(string endpointKey)
        {
            string envValue = "";
            QBEnvironment qbEnv = QBEnvironment.CreateQBEnvironment();
            if (qbEnv != null)
            {
                envValue = qbEnv.ReadBaseURLForKey(endpointKey);
            }
            return envValue;
        }

        /// <summary>
        /// Reads key from the RequestForAccessWorkflow config group. A null or empty value, or any
        /// exception while reading, yields defaultValue, so the result is either a non-empty config
        /// value or defaultValue.
        /// </summary>
        public static string GetValueFromDCEConfig(string key, string defaultValue)
        {
            string value = null;
            try
            {
                String ConfigGroupName = "RequestForAccessWorkflow";
                value = ConfigEngine.Instance.GetValue(ConfigGroupName, key);
                if (string.IsNullOrEmpty(value))
                {
                    value = defaultValue;
                }
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("UserManagement.GetValueFromDCEConfig Error:" + e.Message + ": in Reading " + key + " URL Value from DCE");
                value = defaultValue;

            }

            return value;
        }
        public static RealmUserExecutionStatus GetUserOfferingRoleList(out List<string> offeringRoleList)
        {
            offeringRoleList = null;
            RealmUserExecutionStatus status = RealmUserExecutionStatus.SUCCESS_NO_ERROR;
            return status;
        }

        /// <summary>
        /// Builds the validate-request JSON with realm id, point of need, business role and
        /// optional role ids, but no requester details. Failures are traced and produce an empty
        /// string, which ValidateRealmUserAssociation still posts.
        /// </summary>
        internal static string GetValidateAPIRequestBody(List<string> offeringRoleList, string businessRole, string pointOfNeedId)
        {


            string requestBody = "";
            try
            {
                ProxyToQB.LogMessage("UserManagement.GetValidateAPIRequestBody Entering...");
                String realmId = ProxyToQB.GetRealmId();

                ValidateAPInputData validateRequestObj = new ValidateAPInputData();

                validateRequestObj.realmId = realmId;
                validateRequestObj.pon = pointOfNeedId;
                validateRequestObj.businessRole = businessRole;
                validateRequestObj.webUserRoles = new WebUserRoles();
                if (offeringRoleList.Count > 0)
                {
                    validateRequestObj.webUserRoles.roleIdList = new List<string>();
                    foreach (var offeringRole in offeringRoleList)
                    {
                        validateRequestObj.webUserRoles.roleIdList.Add(offeringRole);
                    }

                }



                requestBody = UserManagmentHelpers.AsJSON(validateRequestObj);

                ProxyToQB.LogMessage("UserManagement.GetValidateAPIRequestBody: RealmID=" + realmId
                    + "Intuit_TID=" + intuit_tid);
            }
            catch (Exception exc)
            {
                TraceMessage.Error("UserManagement.GetValidateAPIRequestBody Error: Message = " + exc.Message + ", intuit_tid = " + intuit_tid);

            }
            return requestBody;
        }

        /// <summary>
        /// Creates the POST and sends its body, returning a request whose response has not yet been
        /// read, so the caller must call GetResponse. Auth headers come from the OAuth2 helper for
        /// the current identity with a fixed offering id.
        /// </summary>
        internal static HttpWebRequest getHTTPRequest(string requestUrl, string requestBody)
        {
            ProxyToQB.LogMessage("API Helper - getHTTPRequest entering ...");
            UTF8Encoding encoding = new UTF8Encoding();
            // ContentLength must be the byte count, not the character count. For example, a body
            // made of 9 ASCII characters plus é is 10 characters but 11 UTF-8 bytes.
            byte[] data = encoding.GetBytes(requestBody);

            WebHeaderCollection rfaHeaders = IUSHelper.GetOAuth2Header(new IUSOptions(QBIdentityManager.Instance.GetCurrentIAMUser()) { OfferingId = OfferingID.IN_QBO });

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);

            request.Method = "POST";
            // 30000 ms is 30 seconds; exceeding it raises a WebException with no response, which
            // callers map to a server-error status.
            request.Timeout = 30000;
            request.Accept = "application/json";
            request.Headers.Add(rfaHeaders);
            request.ContentType = "application/json"; 
            request.ContentLength = data.Length;
            // The shared transaction id is read at send time, so whatever value the field holds
            // now goes on the wire.
            request.Headers.Add("intuit_tid", intuit_tid);
            // Headers and ContentLength are set above because HttpWebRequest rejects changes to
            // them once the request stream is opened.
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(data, 0, data.Length);
            }
            ProxyToQB.LogMessage("API Helper - getHTTPRequest end ...");
            return request;
        }

        /// <summary>
        /// Asks the validate service for the user's business role and whether access must be
        /// requested, stores the returned role on rfaOptions, and turns the answer into the next
        /// workflow step through processValidateAPIOutput. Retry rules match RequestForAccess:
        /// depth 1 refreshes tokens first, and depth 2 fails at once.
        /// </summary>
        public static RFAStatus ValidateRealmUserAssociation(RFAOptions rfaOptions, out int statusCode, short callDepth = 0)
        {
            statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_ERR_BAD_REQUEST);
            // A new id is generated on every call, before the depth check, so a 401 retry is
            // logged and sent under a different id than the first try, and a later
            // RequestForAccess reuses the latest one.
            intuit_tid = getIntuitTID();
            TraceMessage.Info("UserManagement.ValidateRealmUserAssociation: Validate API call, intuit_tid = " + intuit_tid);
            if (1 < callDepth)
            {
                return RFAStatus.RFA_FAILURE_SERVER_ERROR;
            }

            if (1 == callDepth)
            {
                doRefreshAuthTokens();
            }
            try
            {
                var requestBody = GetValidateAPIRequestBody(rfaOptions.getRequestedOfferingRolesForRFRA(), rfaOptions.businessRole.ToString(), rfaOptions.source.ToString());

                using (var response = getHTTPRequest(GetValidateAPIServiceURL(), requestBody).GetResponse())
                {


                    // Read the response into a Stream object.

                    using (var responseReader = new StreamReader(response.GetResponseStream()))
                    {
                        var webresult = responseReader.ReadToEnd();
                        if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                        {
                            throw new Exception("UserManagement.ValidateRealmUserAssociation: Response body received from validate api service is invalid");
                        }
                        ProxyToQB.LogMessage("Validate API returned success , intuit_tid" + intuit_tid);

                        var successBody = UserManagmentHelpers.FromJSON<ValidateAPISuccessBody>(webresult);
                        if (successBody != null)
                        {
                            ProxyToQB.LogMessage("Validate API returned valid response , intuit_tid" + intuit_tid);
                            // Stored before processing, so rfaOptions carries the role even when
                            // parsing it below fails.
                            rfaOptions.currentBusinessRole = successBody.currentBusinessRole;
                            statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_OK);

                            // statusCode is already RESULT_OK here, even if
                            // processValidateAPIOutput returns a failure status.
                            return processValidateAPIOutput(rfaOptions, successBody.rfarequired, successBody.currentBusinessRole, successBody.requiredRoles);

                        }
                    }




                }
            }

            catch (WebException webExcep)
            {
                ProxyToQB.LogErrorMessage("UserManagement.ValidateRealmUserAssociation Error: Validate API WebException Message = " + webExcep.Message + ", intuit_tid = " + intuit_tid);
                // Non-protocol failures such as timeouts skip to the final failure return with
                // statusCode still RESULT_ERR_BAD_REQUEST; only here is a 401 checked and retried.
                if (webExcep.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpStatusCode responseStatus = ((System.Net.HttpWebResponse)webExcep.Response).StatusCode;

                    if (HttpStatusCode.Unauthorized == responseStatus)
                    {
                        ProxyToQB.LogMessage("Re-trirgring the Validate API post OAuthToken refresh, intuit_tid = " + intuit_tid);
                        webExcep.Response.Close();
                        return ValidateRealmUserAssociation(rfaOptions, out statusCode, (short)(callDepth + 1));
                    }

                    RFAServiceErrorBody errBody = null;
                    try
                    {
                        using (var errorReader = new StreamReader(webExcep.Response.GetResponseStream()))
                        {
                            errBody = UserManagmentHelpers.FromJSON<RFAServiceErrorBody>(errorReader.ReadToEnd());
                        }

                        if (errBody == null)
                        {
                            throw new Exception("UserManagement.ValidateRealmUserAssociation: Response body received from Validate API service is invalid");
                        }
                    }
                    catch (Exception e)
                    {
                        statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_ERR_UNEXPECTED);
                        ProxyToQB.LogErrorMessage("UserManagement.ValidateRealmUserAssociation Error: Validate API Exception Message = " + e.Message + ", intuit_tid = " + intuit_tid);
                        return RFAStatus.RFA_FAILURE_SERVER_ERROR;
                    }


                    string errorMsgReceived = errBody.message;


                    // Same mapping as in RequestForAccess: GRANTS_MISSING on a 400 is reported
                    // specially, and 500 and unlisted codes set RESULT_ERR_UNEXPECTED.
                    switch (responseStatus)
                    {

                        case HttpStatusCode.BadRequest:
                            //status code is 400, Bad Request
                            if (!string.IsNullOrEmpty(errorMsgReceived) && "GRANTS_MISSING".Equals(errorMsgReceived))
                            {
                                return RFAStatus.GRANTS_MISSING_ERROR;
                            }

                            return RFAStatus.RFA_FAILURE_SERVER_ERROR;
                        case HttpStatusCode.InternalServerError:
                            //status code is 500, Internal Server Error
                            //Server side error, no retries

                            break;


                    }


                    statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_ERR_UNEXPECTED);


                }
            }
            catch (Exception e)
            {
                statusCode = Convert.ToInt32(RFAServiceStatusCode.RESULT_ERR_UNEXPECTED);

                ProxyToQB.LogErrorMessage("UserManagement.ValidateRealmUserAssociation Error: Validate API Exception Message = " + e.Message + ", intuit_tid = " + intuit_tid);

            }

            return RFAStatus.RFA_FAILURE_SERVER_ERROR;
        }
        /// <summary>
        /// Maps the validate answer to the next step. For example, currentBusinessRole CA with
        /// rfarequired false gives SHOW_EDUCATION_POPUP. CA with rfarequired true jumps to the
        /// NOT_PART_OF_REALM case, which fills the requested roles and returns
        /// SHOW_RFA_USER_CONSENT_DIALOG for a hydrated session or SEND_RFA_REQUEST otherwise.
        /// </summary>
        public static RFAStatus processValidateAPIOutput(RFAOptions rfaOptions, bool rfarequired, string currentBusinessRole, RequiredRoles requiredRoles)
        {
            try
            {
                ProxyToQB.LogMessage("Entering processValidateAPIOutput... ");
                // Enum.Parse is case-sensitive here and throws on null or unknown names; the catch
                // then logs, and the method returns RFA_FAILURE_SERVER_ERROR.
                BusinessRole userBusinessRole = (BusinessRole)Enum.Parse(typeof(BusinessRole), currentBusinessRole);
                ProxyToQB.LogMessage("processValidateAPIOutput - current business role of the user is " + currentBusinessRole);

                // A role that parses but is not listed in the switch falls out of it to the same
                // failure return.
                switch (userBusinessRole)
                {
                    case BusinessRole.MMA:
                        return RFAStatus.RFA_SUCCESS_USER_IS_MMA;
                    case BusinessRole.EMPLOYEE:
                    case BusinessRole.CA:
                        if (!rfarequired)
                        {
                            return RFAStatus.SHOW_EDUCATION_POPUP;
                        }
                        goto case BusinessRole.NOT_PART_OF_REALM;


                    case BusinessRole.NOT_PART_OF_REALM:
                        ProxyToQB.LogMessage("processValidateAPIOutput - RFA needs to be triggerd");
                        // Must run before returning, because it sets the requested business role
                        // and offering roles that RequestForAccess later puts in its body, plus
                        // the UI role text.
                        getRequiredRoles(rfaOptions, requiredRoles);
                        if (RFAHelper.sessionType == SessionType.HYDRATED)
                        {
                            return RFAStatus.SHOW_RFA_USER_CONSENT_DIALOG;
                        }
                        else
                        {
                            return RFAStatus.SEND_RFA_REQUEST;
                        }



                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("Request For Access: Failure in processValidateAPIOutput. Exception=" + e.Message);

            }


            return RFAStatus.RFA_FAILURE_SERVER_ERROR;
        }

        /// <summary>
        /// Copies the roles the service requires into rfaOptions and builds a comma-separated
        /// description for the UI. For example, a business role described as Admin plus offering
        /// roles A and B gives "Admin, A, B"; if the business role id is EMPLOYEE, its description
        /// is left out, giving "A, B".
        /// </summary>
        public static void getRequiredRoles(RFAOptions rfaOptions, RequiredRoles requiredRoles)
        {
            ProxyToQB.LogMessage("Entering getRequiredRoles Method....");

            StringBuilder offeringRoleNamesBuilder = new StringBuilder("");
            List<string> offeringRoles = new List<string>();

            if (requiredRoles.businessRole != null)
            {

                rfaOptions.requestedBusinessRole = requiredRoles.businessRole.roleId;
                if(!requiredRoles.businessRole.roleId.Equals(BusinessRole.EMPLOYEE.ToString()))
                {
                    offeringRoleNamesBuilder.Append(requiredRoles.businessRole.roleDesc);
                }


            }
            if (requiredRoles.offeringRoles != null && requiredRoles.offeringRoles.Count > 0)
            {
                // Any required offering role switches the shared sub-workflow to RFRA; with none,
                // the sub-workflow is left unchanged.
                RFAHelper.subWorkFlow = RFASubWorkflow.RFRA;
                foreach (UserOfferingRole offeringRole in requiredRoles.offeringRoles)
                {


                    offeringRoles.Add(offeringRole.roleId);

                    // A separator is added only once the builder holds text, so the first entry,
                    // whether the business role description or an offering role, has no leading
                    // comma.
                    if (string.IsNullOrEmpty(offeringRoleNamesBuilder.ToString()))
                    {
                        offeringRoleNamesBuilder.Append(offeringRole.roleDesc);
                    }
                    else
                    {
                        offeringRoleNamesBuilder.Append(", ").Append(offeringRole.roleDesc);
                    }

                }

            }
            // Always set, to an empty list when no offering roles are required.
            rfaOptions.setRequestedOfferingRolesForRFRA(offeringRoles);
            RFAHelper.offeringRoleTextForUI = offeringRoleNamesBuilder.ToString();
            ProxyToQB.LogMessage("getRequiredRoles method ends...");



        }

        /// <summary>
        /// Refreshes the web session synchronously for the current identity; exceptions are traced
        /// and reported as false, and both callers ignore the result.
        /// </summary>
        private static bool doRefreshAuthTokens()
        {
            bool success = false;
            try
            {
                IUSHelper.RefreshWebSessionSync(new IUSOptions(QBIdentityManager.Instance.GetCurrentIAMUser()));
                success = true;
            }
            catch (Exception e)
            {
                TraceMessage.Error("Exception in doRefreshAuthTokens " + e.ToString());
            }
            return success;
        }
    }



    /// <summary>
    /// UI-facing entry points that gate, run and track the workflow; their outcome is read from
    /// RFAHelper.RFA_STATUS, a shared static that this class only reads.
    /// </summary>
    public class RequestForAccessExecutor
    {
        public static DelegateRFAFlowCompleted _rfacb;
        /// <summary>
        /// Runs one full workflow for the given options. If the precondition checks return any
        /// status other than NONE, that status is returned as is and tracking is skipped. Otherwise
        /// the role data is set, the hydrated or dialog path runs, tracking is recorded, and the
        /// shared RFA_STATUS is returned, also after an exception.
        /// </summary>
        public static RFAStatus LaunchRFAWorkFlowWithReturnValue(RFAOptions rfaOptions)
        {
            ProxyToQB.LogMessage("Request For Access : RFA Triggered from Source : " + rfaOptions.source.ToString());
            try
            {
                string userIUSRoles=string.Empty, isAdminUserFactString = string.Empty, sybaseRoles = string.Empty;
                // Fills the two role strings by reference for use below.
                RFAStatus rfaStatus = RFAHelper.PreConditionChecksToShowRFA(ref userIUSRoles, ref sybaseRoles);
                if (rfaStatus != RFAStatus.NONE)
                {
                    return rfaStatus;
                }

                // Admins get the literal role text Admin instead of parsed roles, and their
                // offeringRoles stay as passed in.
                if (!ProxyToQB.IsAdminUser())
                {

                    rfaOptions.offeringRoles = RFAHelper.convertToStringToEnumAray(userIUSRoles);
                    rfaOptions.currentUserSybaseRoles = sybaseRoles;
                    RFAHelper.SybaseRolesOfCurrentUser = sybaseRoles;
                    // This label is what TrackRFA receives below.
                    isAdminUserFactString = "NonAdmin";
                }
                else
                {
                    rfaOptions.currentUserSybaseRoles = "Admin";
                    isAdminUserFactString = "Admin";

                }

                ProxyToQB.LogMessage("Request For Access : RFA initiated for RealmID =" + ProxyToQB.GetRealmId());


                // Hydrated sessions send the request straight away and then show the result popup;
                // other sessions show a modal window built from the options.
                if (RFAHelper.IsHydrated())
                {

                    ProxyToQB.LogMessage("Request For Access : Hydrated Workflow");
                    rfaOptions.rfaStatus = RFAHelper.executeRequestForRealmOrRoleAccess(rfaOptions);
                    RFAPopUpViewer rfaViewer = new RFAPopUpViewer();
                    rfaViewer.ShowRFAPopUpMessage(rfaOptions);
                }
                else
                {

                    ProxyToQB.LogMessage("Request For Access : Non-hydrated workflow");



                    // Config picks the V3 window; otherwise PREROAROAWindow is shown, and no
                    // shown-fact is written on that path.
                    if (RFADCEConfig.IsRFAV3ScreenEnabled())
                    {
                        RFA_PRE_ROA_V3Window rfav3preROAWindow = new RFA_PRE_ROA_V3Window(new RMOptions(rfaOptions.ShowRFAPreROA, rfaOptions.rfaPreROAUrl,
                           rfaOptions.source.ToString()), rfaOptions);

                        // ShowDialog blocks until the window closes, so the fact below is written
                        // after the user leaves the screen.
                        rfav3preROAWindow.ShowDialog();

                        

                        if (ProxyToQB.IsAdminUser())
                        {
                            // Fact value 1 marks an admin user and 2 a non-admin.
                            RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_V3_SCREEN_SHOWN_ADMIN_NONADMIN, "1");

                        }
                        else
                        {
                            RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_V3_SCREEN_SHOWN_ADMIN_NONADMIN, "2");

                        }

                    }
                    else
                    {
                        PREROAROAWindow preRoaRoaWindow = new PREROAROAWindow(rfaOptions);
                        preRoaRoaWindow.ShowDialog();
                    }

                }
                // Tracking runs after both paths and uses the admin or non-admin label set above.
                RFAHelper.TrackRFA(rfaOptions, isAdminUserFactString);
                RFAHelper.FactTrackWhenRFAWorkFlowEnds(RealmMgmtManaged.Helper.SourceWorkflow, RFAHelper.RFA_STATUS);
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request For Access : Exception=" + e.ToString());
            }

            return RFAHelper.RFA_STATUS;
        }


        /// <summary>
        /// Decides at file open whether to launch the workflow and returns true only when it was
        /// launched. Feature flags are checked first. Non-admin facts are recorded whether or not
        /// the feature is on. A launch also needs a non-hydrated session and
        /// IsRFAOccurrenceOnCFOpen.
        /// </summary>
        public static bool LaunchRFAWorkflowFromCFOpen()
        {
            ProxyToQB.LogMessage("Request For Access : LaunchRFAWorkflowFromCFOpen ");
            bool hasRFAFlowBeenLaunched = false;
            try
            {

                RFAStatus trackRFAStatus = RFAStatus.NONE;
                bool hasCustomBusinessRole = false;
                bool nonadminwithpredefinedroles = false;

                if (!RFADCEConfig.IsRFAEnabledOnCFOpen())
                {
                    trackRFAStatus = RFAStatus.RFA_FEATURE_IS_DISABLED;
                }
                // The accountant flavor also needs its own flag; for example, enabled in general
                // but off for accountants means disabled.
                if (trackRFAStatus != RFAStatus.RFA_FEATURE_IS_DISABLED && RFADCEConfig.CheckIfFlavorIsAccountant() && !RFADCEConfig.IsRFAEnabledOnCFOpenForAccountantSku())
                {
                    trackRFAStatus = RFAStatus.RFA_FEATURE_IS_DISABLED;
                }

                if (!ProxyToQB.IsAdminUser()){

                    // Fills both flags by reference; a user can be counted under predefined and
                    // custom roles at once, writing both facts.
                    FEATURESBRIDGE.CheckTheTypeOfRoleAssignedToNonAdminUser(ref nonadminwithpredefinedroles, ref hasCustomBusinessRole);

                    RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPENED_BY_NON_ADMIN, "1");

                    if (nonadminwithpredefinedroles)
                    {
                        RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPENED_BY_USER_HAVING_PRE_CANNED_ROLES, "1");

                    }
                    if (hasCustomBusinessRole)
                    {
                        RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPENED_BY_USER_HAVING_CUSTOM_ROLES, "1");

                    }
                }




                // Launch only when neither flag check disabled the feature.
                if (trackRFAStatus == RFAStatus.NONE)
                {
                    if (!RFAHelper.IsHydrated() && ProxyToQB.IsRFAOccurrenceOnCFOpen())
                    {
                        // The workflow's returned status is ignored here; only the fact that it
                        // was launched is reported.
                        LaunchRFAWorkFlowWithReturnValue(new RFAOptions(PointOfNeed.FileOpen, true, "", true, null, "", true, false, BusinessRole.EMPLOYEE));
                        hasRFAFlowBeenLaunched = true;
                    }

                }




            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request For Access : Exception=" + e.ToString());
            }

            return hasRFAFlowBeenLaunched;

        }

        /// <summary>
        /// Runs the workflow from the MyCompany point of need unless its flag is off. It returns
        /// RFA_FEATURE_IS_DISABLED, the workflow's status, or NONE if reading the flag throws.
        /// </summary>
        public static RFAStatus LaunchRFAWorkflowFromMyCompany()
        {
            ProxyToQB.LogMessage("Request For Access : LaunchRFAWorkflowFromMyCompany ");
            RFAStatus trackRFAStatus = RFAStatus.NONE;
            try
            {


                if (!RFADCEConfig.IsRFAEnabledAtMyCompany())
                {
                    trackRFAStatus = RFAStatus.RFA_FEATURE_IS_DISABLED;
                }

                if (trackRFAStatus == RFAStatus.NONE)
                {
                    trackRFAStatus = LaunchRFAWorkFlowWithReturnValue(new RFAOptions(PointOfNeed.MyCompany, true, "", true, null, "", true, false, BusinessRole.EMPLOYEE));
                }



            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request For Access-LaunchRFAWorkflowFromMyCompany : Exception=" + e.ToString());
            }
            return trackRFAStatus;
        }
    }

}
