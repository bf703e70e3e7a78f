/*
 * Calls a remote user-management REST service for the realm reported by ProxyToQB: deleting a
 * user, listing company-file users with their roles, and adding or updating a user. Each public
 * method calls a private overload of the same name that builds one HTTP request with an OAuth2
 * header, the realm ID, a metadata JSON header and a fresh GUID tracking ID. The overload reports
 * through an out flag whether the failure was status 401, 403 or 499. On that flag the public
 * method refreshes the web session once and repeats the call once, with no further retry. Errors
 * raised inside the request code are logged and turned into return values rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using ManagedCommon.Utils.Tracing;
using ROAHelper;
using ROAHelper.Model;
using ROAHelper.Utils;

namespace RealmMgmtManaged.UserManagement
{
    public class UserManagementUtils
    {
        /// <summary>
        /// Returns true only when the service answered 200 OK. After an auth-type failure the
        /// second attempt's result replaces the first, and if the session refresh fails the first
        /// attempt's false is returned.
        /// </summary>
        public static bool deleteUserFromCurrentRealm(string userPersonaId)
        {
            bool isAuthError = false;
            bool result = false;

            result = deleteUserFromCurrentRealm(userPersonaId, out isAuthError);

            if (isAuthError)
            {
                // These options serve only the session refresh; the retried call builds its own
                // options and fetches the OAuth2 header again.
                var iusOptions = new IUSOptions(SetUp.QIM.QBIdentityManager.Instance.GetCurrentIAMUser());
                iusOptions.OfferingId = OfferingID.OFFERINGID_QB_WIN;
                TraceMessage.Warning(string.Format("UserManagementUtils.deleteUserFromCurrentRealm - Auth Error in first try, persona ID {0}", userPersonaId));
                if (doRefreshAuthTokens(iusOptions) == true)
                {
                    // The retry's isAuthError is not checked, so a second auth failure simply
                    // yields false.
                    result = deleteUserFromCurrentRealm(userPersonaId, out isAuthError);
                }
                else
                {
                    TraceMessage.Error(string.Format("UserManagementUtils.deleteUserFromCurrentRealm - doRefreshAuthTokens failed, persona ID {0}", userPersonaId));
                }
            }

            return result;
        }

        /// <summary>
        /// Sends DELETE to the service base URL with the persona ID appended as the last path
        /// segment, i.e. base URL plus "/" plus the ID.
        /// </summary>
        private static bool deleteUserFromCurrentRealm(string userPersonaId, out bool isAuthError)
        {
            // The realm ID and metadata are read before the try block, so anything these two calls
            // throw is outside the catch handlers below.
            string realmId = ProxyToQB.GetRealmId();
            string qbMetaDataJson = UserManagmentHelpers.getQBMetaData();
            bool bRet = false;
            isAuthError = false;

            // A new GUID for each attempt is sent as a header and repeated in every log line,
            // tying one request's log entries together; the retry gets a different GUID.
            string intuitTid = Guid.NewGuid().ToString();
            TraceMessage.Info(string.Format("UserManagementUtils.deleteUserFromCurrentRealm - Deleting persona ID {0} from realm ID {1} , intuit_tid={2}", userPersonaId, realmId, intuitTid));

            try
            {
                // A missing realm or persona ID becomes an exception, so the generic catch logs it
                // and the method returns false with isAuthError still false, which means no retry.
                if (string.IsNullOrEmpty(realmId))
                {
                    throw new Exception("Realm ID not found");
                }
                if (string.IsNullOrEmpty(userPersonaId))
                {
                    throw new Exception("User Persona ID not found");
                }
                string userManagementURL = UserManagmentHelpers.GetUserMgtServiceURL() + "/" + userPersonaId;

                var iusOptions = new IUSOptions(SetUp.QIM.QBIdentityManager.Instance.GetCurrentIAMUser());
                iusOptions.OfferingId = OfferingID.OFFERINGID_QB_WIN;
                var headers = IUSHelper.GetOAuth2Header(iusOptions);

                var req = (HttpWebRequest)WebRequest.Create(userManagementURL);
                req.Method = "DELETE";
                // The timeout is in milliseconds, so 30 seconds; on expiry the WebException
                // carries no HTTP response and isAuthorizationFailure returns false.
                req.Timeout = 30000;
                req.Accept = "application/json";
                req.Headers.Add(headers);
                req.Headers.Add("intuit_realmid", realmId);
                req.Headers.Add("intuit_qbdt_metadata", qbMetaDataJson);
                req.Headers.Add("intuit_tid", intuitTid);
                req.ContentLength = 0;

                // GetResponse throws WebException for error statuses such as 4xx and 5xx, so those
                // never reach the status check below.
                using (var response = req.GetResponse())
                {
                    // The body is read and discarded; only the status code decides the result.
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        // read the results from the response stream
                        reader.ReadToEnd();
                    }

                    // Only 200 counts as success: a 204 No Content reaches here without an
                    // exception yet leaves bRet false.
                    if (((HttpWebResponse)response).StatusCode == HttpStatusCode.OK)
                    {
                        bRet = true;
                        TraceMessage.Info(string.Format("UserManagementUtils.deleteUserFromCurrentRealm - Deleting persona ID {0} from realm ID {1} Completed, intuit_tid={2}", userPersonaId, realmId, intuitTid));
                    }
                }
            }
            catch (WebException wex)
            {
                // Only auth-type failures set the flag; other web errors, such as a 404 or a
                // timeout, return false with no retry.
                if(isAuthorizationFailure(wex))
                {
                    isAuthError = true;
                }
                TraceMessage.Error(string.Format("UserManagementUtils.deleteUserFromCurrentRealm - Error occured while deleting persona from current realm :{0}, intuit_tid={1}", wex.Message, intuitTid));
            }
            catch (Exception ex)
            {
                TraceMessage.Error(string.Format("UserManagementUtils.deleteUserFromCurrentRealm - Error occured while deleting persona from current realm :{0}, intuit_tid={1}", ex.Message, intuitTid));
            }
            return (bRet);
        }

        /// <summary>
        /// Always assigns the out list, taking it from whichever attempt ran last: the parsed list
        /// on success, otherwise the empty list the private overload starts with.
        /// </summary>
        public static void getConnectedUserOfferingRolesFromRealm(out List<RealmUsers> UserOfferingRoleList)
        {
            bool isAuthError = false;

            getConnectedUserOfferingRolesFromRealm(out UserOfferingRoleList, out isAuthError);

            if (isAuthError == true)
            {
                TraceMessage.Warning(string.Format("UserManagementUtils.getConnectedUserOfferingRolesFromRealm - Auth Error in first try.", ""));

                var iusOptions = new IUSOptions(SetUp.QIM.QBIdentityManager.Instance.GetCurrentIAMUser());
                iusOptions.OfferingId = OfferingID.OFFERINGID_QB_WIN;
                if (doRefreshAuthTokens(iusOptions) == true)
                {
                    // This call overwrites the list from the first attempt, which the auth failure
                    // had left empty.
                    getConnectedUserOfferingRolesFromRealm(out UserOfferingRoleList, out isAuthError);
                }
                else
                {
                    TraceMessage.Error(string.Format("UserManagementUtils.getConnectedUserOfferingRolesFromRealm - doRefreshAuthTokens failed", ""));
                }
            }
        }

        /// <summary>
        /// Sends GET to the service base URL and parses the body as CompanyFileUsersResponse.
        /// </summary>
        private static void getConnectedUserOfferingRolesFromRealm(out List<RealmUsers> UserOfferingRoleList, out bool isAuthError)
        {
            string realmId = ProxyToQB.GetRealmId();
            string qbMetaDataJson = UserManagmentHelpers.getQBMetaData();
            String data = "";

            string intuitTid = Guid.NewGuid().ToString();
            isAuthError = false;
            // Set before the try block, so every exit leaves an empty, non-null list unless
            // parsing succeeds.
            UserOfferingRoleList = new List<RealmUsers>();

            try
            {
                // Unlike the delete call, no persona ID is needed; only a missing realm aborts the
                // request.
                if (string.IsNullOrEmpty(realmId))
                {
                    throw new Exception("Realm ID not found");
                }

                TraceMessage.Info(string.Format("UserManagment: Function call for getConnectedUserOfferingRolesFromRealm() , intuit_tid={0}", intuitTid));
                string userManagementURL = UserManagmentHelpers.GetUserMgtServiceURL();

                var iusOptions = new IUSOptions(SetUp.QIM.QBIdentityManager.Instance.GetCurrentIAMUser());
                iusOptions.OfferingId = OfferingID.OFFERINGID_QB_WIN;
                var headers = IUSHelper.GetOAuth2Header(iusOptions);

                var req = (HttpWebRequest)WebRequest.Create(userManagementURL);
                req.Method = "GET";
                req.Timeout = 30000;
                req.Accept = "application/json";
                req.Headers.Add(headers);
                req.Headers.Add("intuit_realmid", realmId);
                req.Headers.Add("intuit_qbdt_metadata", qbMetaDataJson);
                req.Headers.Add("intuit_tid", intuitTid);
                req.ContentLength = 0;

                using (var response = req.GetResponse())
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        // read the results from the response stream
                        data = reader.ReadToEnd();
                    }

                    if (((HttpWebResponse)response).StatusCode == HttpStatusCode.OK)
                    {
                        // A null parse result or null companyFileUsersResponse throws on the next
                        // line, and the generic catch keeps the empty list. A null
                        // companyFileUsers field is passed through to the caller as null.
                        CompanyFileUsersResponse parseResult = UserManagmentHelpers.FromJSON<CompanyFileUsersResponse>(data);
                        UserOfferingRoleList = parseResult.companyFileUsersResponse.companyFileUsers;
                    }
                }
            }
            catch (WebException wex)
            {
                if (isAuthorizationFailure(wex))
                {
                    isAuthError = true;
                }
                TraceMessage.Error(string.Format("UserManagment: Exception occurred in getConnectedUserOfferingRolesFromRealm(). Details: {0}, intuit_tid={1}", wex.Message, intuitTid));
            }
            catch (Exception ex)
            {
                TraceMessage.Error(string.Format("UserManagment: Exception occurred in getConnectedUserOfferingRolesFromRealm(). Details: {0}, intuit_tid={1}", ex.Message, intuitTid));
            }
        }

        /// <summary>
        /// Returns true when the service accepted the request. personaId and statusCode come from
        /// the last attempt, and statusCode holds a UserManagementServiceStatusCode value or, after
        /// a 400, the service's own error code.
        /// </summary>
        public static bool addUserToCurrentRealm(SybaseUserManaged sybaseUserManaged, out string personaId, out int statusCode)
        {
            bool bRet = false;
            bool isAuthError = false;
            bRet = addUserToCurrentRealm(sybaseUserManaged, out personaId, out statusCode, out isAuthError);

            if (isAuthError)
            {
                TraceMessage.Warning(string.Format("UserManagementUtils.addUserToCurrentRealm - Auth Error in first try.", ""));

                var iusOptions = new IUSOptions(SetUp.QIM.QBIdentityManager.Instance.GetCurrentIAMUser());
                iusOptions.OfferingId = OfferingID.OFFERINGID_QB_WIN;
                if (doRefreshAuthTokens(iusOptions) == true)
                {
                    bRet = addUserToCurrentRealm(sybaseUserManaged, out personaId, out statusCode, out isAuthError);
                }
                else
                {
                    TraceMessage.Error(string.Format("UserManagementUtils.addUserToCurrentRealm - doRefreshAuthTokens failed", ""));
                }
            }
            return (bRet);
       }

        /// <summary>
        /// POSTs a JSON body with the user's email, persona ID and current and previous role arrays
        /// to the service base URL, then maps the reply to personaId and statusCode.
        /// </summary>
        private static bool addUserToCurrentRealm(SybaseUserManaged sybaseUserManaged, out string personaId, out int statusCode, out bool isAuthError)
        {
            string realmId = ProxyToQB.GetRealmId();
            string qbMetaDataJson = UserManagmentHelpers.getQBMetaData();
            personaId = "";
            bool bRet = false;
            isAuthError = false;
            statusCode = 0;
            string intuitTid = Guid.NewGuid().ToString();
            // Only the masked email is logged. maskEmail runs before the try block, so a null
            // email makes Regex.Replace throw out of this method instead of being caught.
            string maskedEmail = UserManagmentHelpers.maskEmail(sybaseUserManaged.userEmail);
            string inputPersonaId = sybaseUserManaged.userPersonaId;
            TraceMessage.Info(string.Format("UserManagementUtils.addUserToCurrentRealm - Adding user (email = {0}, personaId={1}), realmId={2}, intuit_tid={3}", maskedEmail, inputPersonaId, realmId, intuitTid));

            try
            {
                if (string.IsNullOrEmpty(realmId))
                {
                    throw new Exception("Realm ID not found");
                }

                var inputUserData = new InputUserData();
                inputUserData.userEmail = sybaseUserManaged.userEmail;
                inputUserData.userPersonaId = sybaseUserManaged.userPersonaId;
                // If either role array is null, reading Length throws NullReferenceException,
                // which ends in the generic catch with RESULT_ERR_GENERIC.
                var cur_keypairs_length = sybaseUserManaged.currentSybaseRoles.Length;
                var prev_keypairs_length = sybaseUserManaged.prevSybaseRoles.Length;

                inputUserData.companyFileUserRoles = new CompanyFileUserRoles();
                inputUserData.companyFileUserRoles.currentSybaseRoles = sybaseUserManaged.currentSybaseRoles;
                inputUserData.companyFileUserRoles.prevSybaseRoles = sybaseUserManaged.prevSybaseRoles;
                // The JSON string is UTF-8 encoded, and ContentLength below is the byte count
                // rather than the string length, because non-ASCII characters take more than one
                // byte.
                var data = UserManagmentHelpers.AsJSON(inputUserData);

                var encoder = new System.Text.UTF8Encoding();
                var bytes = encoder.GetBytes(data);

                string userManagementURL = UserManagmentHelpers.GetUserMgtServiceURL();

                var iusOptions = new IUSOptions(SetUp.QIM.QBIdentityManager.Instance.GetCurrentIAMUser());
                iusOptions.OfferingId = OfferingID.OFFERINGID_QB_WIN;
                var headers = IUSHelper.GetOAuth2Header(iusOptions);

                var req = (HttpWebRequest)WebRequest.Create(userManagementURL);
                req.Method = "POST";
                req.Timeout = 30000;
                req.Accept = "application/json";
                req.Headers.Add(headers);
                req.Headers.Add("intuit_realmid", realmId);
                req.Headers.Add("intuit_qbdt_metadata", qbMetaDataJson);
                req.Headers.Add("intuit_tid", intuitTid);
                req.ContentType = "application/json";
                req.ContentLength = bytes.Length;
                // The body must be written and the stream closed before GetResponse sends the
                // request and waits for the reply.
                using (var os = req.GetRequestStream())
                {
                    os.Write(bytes, 0, bytes.Length);
                }
                
                using (var response = req.GetResponse())
                {
                    string responseJson;
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        // read the results from the response stream
                        responseJson = reader.ReadToEnd();
                    }
                    UserManagementServiceSuccessBody responseBody = UserManagmentHelpers.FromJSON<UserManagementServiceSuccessBody>(responseJson);
                    if (responseBody != null)
                    {
                        personaId = responseBody.personaId;
                        statusCode = (int)UserManagementServiceStatusCode.RESULT_OK_INVITED;

                        // An empty personaId maps to RESULT_OK_NO_CHANGE, a non-empty one with
                        // userUpdated true to RESULT_OK_UPDATED, and any other non-empty one to
                        // RESULT_OK_INVITED; all three return true. A null personaId throws here
                        // and ends as RESULT_ERR_GENERIC.
                        if (personaId.Equals(""))
                        {
                            statusCode = (int)UserManagementServiceStatusCode.RESULT_OK_NO_CHANGE;
                        }
                        else
                        {
                            if (responseBody.userUpdated) // userUpdated is TRUE
                            {
                                statusCode = (int)UserManagementServiceStatusCode.RESULT_OK_UPDATED;
                            }
                        }
                        bRet = true;
                    }
                    else
                    {
                        // A null body becomes an exception so it lands in the generic catch with
                        // RESULT_ERR_GENERIC and false.
                        throw new Exception("Response body received from service is invalid");
                    }
                }
            }
            catch (WebException wex)
            {
                if (isAuthorizationFailure(wex))
                {
                    isAuthError = true;
                }
                // The generic error is set first, so it remains if the 400 error body below is
                // missing or unreadable.
                statusCode = (int)UserManagementServiceStatusCode.RESULT_ERR_GENERIC;
                TraceMessage.Error(string.Format("UserManagementUtils.addUserToCurrentRealm - Error occured while adding user to current realm. Details : {0}, intuit_tid={1}", wex.Message, intuitTid));
                // Only a 400 reply is read for a service-specific status code. A 401, 403 or 499
                // keeps RESULT_ERR_GENERIC and instead triggers the retry in the public overload.
                if ((wex.Status == WebExceptionStatus.ProtocolError) && ((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.BadRequest)
                {
                    try
                    {
                        var responseStream = wex.Response.GetResponseStream();
                        string responseJson;
                        using (var sr = new StreamReader(responseStream))
                        {
                            responseJson = sr.ReadToEnd();
                        }
                        UserManagementServiceErrorBody responseBody = UserManagmentHelpers.FromJSON<UserManagementServiceErrorBody>(responseJson);
                        if (responseBody != null)
                        {
                            personaId = "";
                            // The service's own userManagementStatusCode replaces
                            // RESULT_ERR_GENERIC, separating a rejected request from a transport
                            // failure.
                            statusCode = responseBody.userManagementStatusCode;
                            bRet = false;
                        }
                        else
                        {
                            throw new Exception("Response body received from service is invalid");
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceMessage.Error(string.Format("UserManagementUtils.addUserToCurrentRealm - Error occured while reading the service's error response. Details : {0}, intuit_tid={1}", ex.Message, intuitTid));
                    }
                }
                // Reset whatever the branch above did, so every WebException path returns false
                // with an empty persona ID.
                personaId = "";
                bRet = false;
            }
            catch (Exception ex)
            {
                personaId = "";
                bRet = false;
                statusCode = (int)UserManagementServiceStatusCode.RESULT_ERR_GENERIC;
                TraceMessage.Error(string.Format("UserManagementUtils.addUserToCurrentRealm - Error occured while adding user to current realm. Details : {0}, intuit_tid={1}", ex.Message, intuitTid));
            }
            return (bRet);
        }

        /// <summary>
        /// Returns true for status 401, 403 or 499, and only when the response's type is exactly
        /// HttpWebResponse. With no response, as after a timeout, wex.Response is null, so GetType
        /// throws, the catch logs a warning and the result is false.
        /// </summary>
        private static bool isAuthorizationFailure(WebException wex)
        {
            try
            {
                if (wex.Response.GetType().Equals(typeof(HttpWebResponse)))
                {
                    HttpWebResponse httpRes = (HttpWebResponse)wex.Response;
                    int[] authFailureCodes = { (int)System.Net.HttpStatusCode.Unauthorized, (int)System.Net.HttpStatusCode.Forbidden, 499 };
                    if (authFailureCodes.Contains((int)httpRes.StatusCode))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                TraceMessage.Warning("Exception in isAuthorizationFailure. " + e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Refreshes the web session synchronously for the given options and turns any exception
        /// into false, which makes the public methods skip their retry.
        /// </summary>
        private static bool doRefreshAuthTokens(IUSOptions opts)
        {
            try
            {
                IUSHelper.RefreshWebSessionSync(opts);
                return true;
            }
            catch (Exception e)
            {
                TraceMessage.Error("Exception in doRefreshAuthTokens. " + e.ToString());
            }
            return false;
        }
    }
}
