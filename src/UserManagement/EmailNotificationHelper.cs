/*
 * Sends notification emails through a remote user-management service over HTTP, using a timestamp
 * fetched from the server. The constructor resolves the timestamp and email endpoints and the
 * Authorization token, and every later request reuses these fields along with a per-instance
 * intuit_tid. sendEmail and sendEmailReminder both call getTimeStampFromServer first. They then
 * pass the timestamp and the two addresses to the native encryption call, build the JSON body with
 * GetEmailNotificationRequestBody, and POST it. Only a response body of exactly "true" counts as
 * success. Failures are logged rather than thrown, and sendEmail reports them as an
 * EmailNotificationStatus.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Text;
using System.Threading.Tasks;
using ManagedCommon.Utils.Tracing;
using ManagedCommon.QBEnvironment;
using ManagedConfigEngine;

namespace RealmMgmtManaged.UserManagement
{
    public class EmailNotificationHelper
    {
        /// <summary>
        /// Generated once per instance in the constructor. It is sent as the intuit_tid header on
        /// both requests and appears in every log line, so all calls made through one instance
        /// share one id.
        /// </summary>
        public string intuit_tid = string.Empty;
        /// <summary>
        /// Authorization header value for both services. GetQBEnvUserMgmtServiceUrl sets it to
        /// SIMPLEAUTHPREPRODKEY when an environment override URL exists; otherwise the constructor
        /// fetches it from the native side.
        /// </summary>
        private string simpleAuthToken = string.Empty;

        public const string USERMGMTSVC_DEFAULT_EMAIL_ENDPOINT = "https://invite-service.example/v2/realms/email";
        public const string USERMGMTSVC_DEFAULT_TIMESTAMP_ENDPOINT = "https://invite-service.example/v2/realms/timeStamp";
        /// <summary>
        /// Initial capacity given to the two StringBuilders that receive the encrypted payloads.
        /// </summary>
        public const int MAX_ENCRYPTION_SIZE = 1024;

        public const string SIMPLEAUTHPREPRODKEY = "Intuit_APIKey intuit_apikey=<PREPROD_API_KEY>";

        /// <summary>
        /// These defaults hold only until the constructor replaces both fields with the results of
        /// GetServiceURL.
        /// </summary>
        private string emailServiceUrl = USERMGMTSVC_DEFAULT_EMAIL_ENDPOINT;
        private string timeStampServiceUrl = USERMGMTSVC_DEFAULT_TIMESTAMP_ENDPOINT;

        public EmailNotificationHelper()
        {
            intuit_tid = Guid.NewGuid().ToString();
            // Endpoints must be resolved before the token check below, because
            // GetQBEnvUserMgmtServiceUrl may set simpleAuthToken as a side effect, and in that
            // case the native token fetch is skipped.
            timeStampServiceUrl = GetServiceURL("USERMGMTSVC_TIMESTAMP_ENDPOINT", USERMGMTSVC_DEFAULT_TIMESTAMP_ENDPOINT);
            emailServiceUrl = GetServiceURL("USERMGMTSVC_EMAIL_ENDPOINT", USERMGMTSVC_DEFAULT_EMAIL_ENDPOINT);

            // The field starts empty, so without an environment override this branch always runs
            // and fetches the token natively.
            if (ManagedConfigEngine.Helper.IsNullOrEmpty(simpleAuthToken))
            {
                simpleAuthToken = OIIREALMMGMT.GetSimpleAuthTokenForUserMgmtService();
            }
        }

        /// <summary>
        /// Returns SUCCESS only when the timestamp call succeeds, encryption succeeds and the
        /// service answers with the body "true". A timestamp FAILURE or EXCEPTION is reported as
        /// FAILURE, as is an encryption failure or any other response body. Exceptions during the
        /// POST give EXCEPTION.
        /// </summary>
        public EmailNotificationStatus sendEmail(string adminEmailId, string userEmailId, int templateId)
        {
            string timeStamp;
            // The server timestamp feeds the encryption call, so nothing is sent if it cannot be
            // obtained.
            EmailNotificationStatus result = getTimeStampFromServer(out timeStamp);
            if(EmailNotificationStatus.SUCCESS == result) {
                TraceMessage.Info("RealmMgmtEmailNotification:: Send Email API call with intuit_tid = " + intuit_tid);

                StringBuilder userContent = new StringBuilder(MAX_ENCRYPTION_SIZE);
                StringBuilder adminContent = new StringBuilder(MAX_ENCRYPTION_SIZE);
                // Fills userContent and adminContent with the encrypted payloads for the user and
                // the admin; false stops the send before any HTTP request is made.
                bool val = OIIREALMMGMT.GetEncryptedPayloadToSendEmail(adminEmailId, userEmailId, timeStamp, userContent, adminContent);
                if(!val)
                {
                    TraceMessage.Error("RealmMgmtEmailNotification::sendEmail Encryption failied for intuit_tid = " + intuit_tid);
                    return EmailNotificationStatus.FAILURE;
                }

                try
                {
                    // If building the body throws inside GetEmailNotificationRequestBody, this is
                    // the empty string, and an empty body is still posted.
                    string EmailNotificationInputString = GetEmailNotificationRequestBody(userContent.ToString(), adminContent.ToString(),templateId);
                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    // ContentLength must be the UTF-8 byte count, not the character count: a body
                    // containing "é" has one character there but two bytes.
                    byte[] byteStream = encoding.GetBytes(EmailNotificationInputString);

                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(emailServiceUrl);
                    req.Method = "POST";
                    // Timeout is in milliseconds, so GetRequestStream and GetResponse each get 30
                    // seconds.
                    req.Timeout = 30000;
                    req.Accept = "application/json";
                    req.ContentType = "application/json";
                    req.ContentLength = byteStream.Length;
                    req.Headers.Add("intuit_tid", intuit_tid);
                    req.Headers.Add("Authorization", this.simpleAuthToken);

                    // The body has to be fully written and the stream closed before GetResponse is
                    // called, because ContentLength already promises byteStream.Length bytes.
                    using (Stream newStream = req.GetRequestStream())
                    {
                        newStream.Write(byteStream, 0, byteStream.Length);
                    }

                    using (WebResponse resp = req.GetResponse())
                    {
                        using (StreamReader resultReader = new StreamReader(resp.GetResponseStream()))
                        {
                            string responseString = resultReader.ReadToEnd();
                            // Ordinal, case-sensitive comparison of the whole body: "True", "true"
                            // followed by a newline, or a JSON object all count as failure.
                            if (String.CompareOrdinal(responseString, "true") == 0)
                            {
                                TraceMessage.Info("RealmMgmtEmailNotification::sendEmail API Success");
                                return EmailNotificationStatus.SUCCESS;
                            }
                            else
                            {
                                TraceMessage.Error("RealmMgmtEmailNotification::sendEmail API failed for intuit_tid = " + intuit_tid);
                                return EmailNotificationStatus.FAILURE;
                            }

                        }
                    }
                }
                catch (WebException webEx)
                {
                    // HttpWebRequest throws WebException for error HTTP statuses, and then
                    // Response carries the service's JSON error body. Timeouts and connection
                    // failures leave Response null.
                    if (webEx.Response != null)
                    {
                        UserManagementServiceErrorBody errorBody = null;
                        // Parsing the error body is guarded separately, so a malformed or empty
                        // body only adds a log line and the method still returns EXCEPTION.
                        try
                        {
                            using (StreamReader errorReader = new StreamReader(webEx.Response.GetResponseStream()))
                            {
                                errorBody = UserManagmentHelpers.FromJSON<UserManagementServiceErrorBody>(errorReader.ReadToEnd());
                            }
                        }
                        catch (Exception ex)
                        {
                            TraceMessage.Error("RealmMgmtEmailNotification::sendEmail unreadable error response for intuit_tid = " + intuit_tid + " with exception message = " + ex.Message);
                        }
                        if (errorBody != null)
                        {
                            TraceMessage.Error("RealmMgmtEmailNotification::sendEmail WebException response for intuit_tid = " + intuit_tid
                                               + " with message = " + errorBody.message + " and user management Status Code = " + errorBody.userManagementStatusCode);
                        }
                        else
                        {
                            TraceMessage.Error("RealmMgmtEmailNotification::sendEmail WebException and Response is null for intuit_tid = " + intuit_tid
                                               + " with exception message = " + webEx.Message);
                        }
                    }
                    else
                    {
                        TraceMessage.Error("RealmMgmtEmailNotification::sendEmail WebException for intuit_tid = " + intuit_tid
                                           + " with exception message = " + webEx.Message);
                    }
                    return EmailNotificationStatus.EXCEPTION;
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("RealmMgmtEmailNotification::sendEmail Exception for intuit_tid = " + intuit_tid
                                       + " with exception message = " + ex.Message);
                     return EmailNotificationStatus.EXCEPTION;
                }
            }

            // Reached only when the timestamp call did not return SUCCESS.
            return EmailNotificationStatus.FAILURE;
        }

        /// <summary>
        /// Builds the JSON request body for the email service from the encrypted contents, the
        /// template id and company details read from the host. The company name falls back from the
        /// template name to the file name; an empty name is logged but still sent. Any exception is
        /// logged and yields the empty string.
        /// </summary>
        internal string GetEmailNotificationRequestBody(string userContent, string adminContent, int templateId)
        {
            string emailNotificationInputBody="";
            try
            {
                EmailNotificationInputUserData emailInputData= new EmailNotificationInputUserData();
                emailInputData.companyName = FEATURESBRIDGE.GetCompanyNameForTemplate();
                if(string.IsNullOrEmpty(emailInputData.companyName))
                {
                    emailInputData.companyName = FEATURESBRIDGE.GetCompanyFileNameOnly();
                    if (string.IsNullOrEmpty(emailInputData.companyName))
                    {
                        TraceMessage.Error("RealmMgmtEmailNotification::GetEmailNotificationRequestBody Error Company Name is empty for intuit_tid = " + intuit_tid);
                    }
                }
                // The encrypted payloads are URL-encoded before going into the JSON, so characters
                // such as '+', '/' and '=' become %2b, %2f and %3d.
                emailInputData.userContent = HttpUtility.UrlEncode(userContent);
                emailInputData.adminContent = HttpUtility.UrlEncode(adminContent);
                emailInputData.templateId = templateId;

                emailInputData.companyGUID = ProxyToQB.GetCompanyFileGuid();
                emailInputData.realmId = ProxyToQB.GetRealmId();
                // The backup realm is used only when this feature check is on and the host
                // returned no realm id.
                if (Helper.GetSendEmailForResetIntuitIdRevamp() && ManagedConfigEngine.Helper.IsNullOrEmpty(emailInputData.realmId))
                {
                    TraceMessage.Info("RealmMgmtEmailNotification::GetEmailNotificationRequestBody Realm set from backup for Reset Intuit Id Revamp");
                    emailInputData.realmId = Helper.GetRealmBackupForMailviaReset();
                }
                // Major version and release string are joined with no separator.
                emailInputData.qbVersion = ProxyToQB.GetQBMajorVersion() + ProxyToQB.GetReleaseString();

                emailNotificationInputBody = UserManagmentHelpers.AsJSON(emailInputData);
            }
            catch(Exception ex)
            {
                TraceMessage.Error("RealmMgmtEmailNotification::GetEmailNotificationRequestBody Error for intuit_tid = " + intuit_tid
                                   + "with Message = " + ex.Message);
            }
            return emailNotificationInputBody;
        }

        /// <summary>
        /// Lookup order is the environment base URL for the key, then the USERMANAGMENT config
        /// section, then defaultEndpoint. The first step can also switch simpleAuthToken.
        /// </summary>
        public string GetServiceURL(string endpoint, string defaultEndpoint)
        {
            string serviceUrl = "";
            serviceUrl = GetQBEnvUserMgmtServiceUrl(endpoint);
            if (ManagedConfigEngine.Helper.IsNullOrEmpty(serviceUrl))
                serviceUrl = GetValueFromDCEConfig(endpoint, defaultEndpoint);
            return serviceUrl;
        }

        /// <summary>
        /// Returns the environment base URL for endpoint, or an empty string when there is no
        /// environment object or no value. When a value is found, it also switches simpleAuthToken
        /// to SIMPLEAUTHPREPRODKEY, so calling it changes how later requests authenticate.
        /// </summary>
        public string GetQBEnvUserMgmtServiceUrl(string endpoint)
        {
            string userMgmtServiceUrl = "";
            QBEnvironment qbEnvVariables = QBEnvironment.CreateQBEnvironment();

            if (qbEnvVariables != null)
            {
                userMgmtServiceUrl = qbEnvVariables.ReadBaseURLForKey(endpoint);
                if (!ManagedConfigEngine.Helper.IsNullOrEmpty(userMgmtServiceUrl))
                {
                    this.simpleAuthToken = EmailNotificationHelper.SIMPLEAUTHPREPRODKEY;
                }
            }
            return userMgmtServiceUrl;

        }

        /// <summary>
        /// Reads key from the USERMANAGMENT section of the config engine. A null or empty value
        /// falls back to defaultValue, and so does any exception, which is also logged.
        /// </summary>
        public string GetValueFromDCEConfig(string key, string defaultValue)
        {
            string value = null;
            try
            {
                value = ManagedConfigEngine.ConfigEngine.Instance.GetValue("USERMANAGMENT", key);
                if (string.IsNullOrEmpty(value))
                    value = defaultValue;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("RealmMgmtEmailNotification::GetValueFromDCEConfig Error:" + ex.Message + ": in Reading " + key + " URL Value from DCE");
                value = defaultValue;
            }
            return value;
        }

        /// <summary>
        /// GETs the server timestamp that goes into the encrypted payload. timeStamp is assigned on
        /// every return, but it holds the server body only on SUCCESS.
        /// </summary>
        public EmailNotificationStatus getTimeStampFromServer(out string timeStamp)
        {
            TraceMessage.Info("RealmMgmtEmailNotification:: TimeStamp API call with intuit_tid = " + intuit_tid);
            // Local-time value in yyyy-MM-dd HH:mm:ss-fff form, with milliseconds after the
            // hyphen. An out parameter must be assigned before the method returns, and this value
            // is what remains on FAILURE or EXCEPTION.
            timeStamp = DateTime.Now.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss-fff");
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(timeStampServiceUrl);
                req.Method = "GET";
                req.Timeout = 30000;
                req.Accept = "application/json";
                req.ContentType = "application/json";
                req.Headers.Add("intuit_tid", intuit_tid);
                req.Headers.Add("Authorization", this.simpleAuthToken);

                using (WebResponse resp = req.GetResponse())
                {
                    string responseString = "";
                    using (StreamReader resultReader = new StreamReader(resp.GetResponseStream()))
                    {
                        responseString = resultReader.ReadToEnd();
                        // Error statuses arrive as WebException instead, so this else branch sees
                        // only non-error codes other than 200, such as 204.
                        if(((HttpWebResponse)resp).StatusCode==HttpStatusCode.OK)
                        {
                            TraceMessage.Info("RealmMgmtEmailNotification::getTimeStampFromServer Success");
                            // The raw response body is used as the timestamp, with no parsing or
                            // trimming.
                            timeStamp = responseString;
                            return EmailNotificationStatus.SUCCESS;
                        }
                        else
                        {
                            TraceMessage.Error("RealmMgmtEmailNotification::getTimeStampFromServer failed for intuit_tid = " + intuit_tid);
                            return EmailNotificationStatus.FAILURE;
                        }

                    }
                }
            }
            catch (WebException webEx)
            {
                // Same error-body handling as in sendEmail, logged under this method's name.
                if (webEx.Response != null)
                {
                    UserManagementServiceErrorBody errorBody = null;
                    try
                    {
                        using (StreamReader errorReader = new StreamReader(webEx.Response.GetResponseStream()))
                        {
                            errorBody = UserManagmentHelpers.FromJSON<UserManagementServiceErrorBody>(errorReader.ReadToEnd());
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceMessage.Error("RealmMgmtEmailNotification::getTimeStampFromServer unreadable error response for intuit_tid = " + intuit_tid + " with exception message = " + ex.Message);
                    }
                    if (errorBody != null)
                    {
                        TraceMessage.Error("RealmMgmtEmailNotification::getTimeStampFromServer WebException response for intuit_tid = " + intuit_tid
                                           + " with message = " + errorBody.message + " and user management Status Code = " + errorBody.userManagementStatusCode);
                    }
                    else
                    {
                        TraceMessage.Error("RealmMgmtEmailNotification::getTimeStampFromServer WebException and Response is null for intuit_tid = " + intuit_tid
                                           + " with exception message = " + webEx.Message);
                    }
                }
                else
                {
                    TraceMessage.Error("RealmMgmtEmailNotification::getTimeStampFromServer WebException for intuit_tid = " + intuit_tid
                                       + " with exception message = " + webEx.Message);
                }
                return EmailNotificationStatus.EXCEPTION;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("RealmMgmtEmailNotification::getTimeStampFromServer Exception for intuit_tid = " + intuit_tid
                                   + " with exception message = " + ex.Message);
                return EmailNotificationStatus.EXCEPTION;
            }
        }

        /// <summary>
        /// Follows the same flow as sendEmail but returns no status. The outcome shows only in the
        /// logs and, on a "true" response, in the reminder count update. Only the request stream is
        /// awaited; GetResponse below runs synchronously.
        /// </summary>
        public async Task sendEmailReminder(string adminEmailId, string userEmailId, int templateId)
        {
            string timeStamp;
            EmailNotificationStatus result = getTimeStampFromServer(out timeStamp);
            if (EmailNotificationStatus.SUCCESS == result)
            {
                TraceMessage.Info("RealmMgmtEmailNotification::sendEmailReminder : API call with intuit_tid = " + intuit_tid);

                StringBuilder userContent = new StringBuilder(MAX_ENCRYPTION_SIZE);
                StringBuilder adminContent = new StringBuilder(MAX_ENCRYPTION_SIZE);
                // On false the task completes without sending anything.
                bool val = OIIREALMMGMT.GetEncryptedPayloadToSendEmail(adminEmailId, userEmailId, timeStamp, userContent, adminContent);
                if (!val)
                {
                    TraceMessage.Error("RealmMgmtEmailNotification::sendEmailReminder : Encryption failied for intuit_tid = " + intuit_tid);
                    return;
                }

                try
                {
                    string EmailNotificationInputString = GetEmailNotificationRequestBody(userContent.ToString(), adminContent.ToString(), templateId);
                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    byte[] byteStream = encoding.GetBytes(EmailNotificationInputString);

                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(emailServiceUrl);
                    req.Method = "POST";
                    req.Timeout = 30000;
                    req.Accept = "application/json";
                    req.ContentType = "application/json";
                    req.ContentLength = byteStream.Length;
                    req.Headers.Add("intuit_tid", intuit_tid);
                    req.Headers.Add("Authorization", this.simpleAuthToken);

                    using (Stream newStream = await req.GetRequestStreamAsync())
                    {
                        newStream.Write(byteStream, 0, byteStream.Length);
                    }

                    using (WebResponse resp = req.GetResponse())
                    {
                        using (StreamReader resultReader = new StreamReader(resp.GetResponseStream()))
                        {
                            string responseString = resultReader.ReadToEnd();
                            if (String.CompareOrdinal(responseString, "true") == 0)
                            {
                                Helper.LogMessage("RealmMgmtEmailNotification::sendEmailReminder : API Success for intuit_tid = " + intuit_tid);
                                // The reminder count is updated only after the service confirms
                                // with "true"; failures and exceptions leave it unchanged.
                                RealmReClaim.UpdateEmailReminderToMMACount();
                                return;
                            }
                            else
                            {
                                Helper.LogMessage("RealmMgmtEmailNotification::sendEmailReminder : API Failed for intuit_tid = " + intuit_tid);
                                return;
                            }
                        }
                    }
                }
                catch (WebException webEx)
                {
                    if (webEx.Response != null)
                    {
                        UserManagementServiceErrorBody errorBody = null;
                        try
                        {
                            using (StreamReader errorReader = new StreamReader(webEx.Response.GetResponseStream()))
                            {
                                errorBody = UserManagmentHelpers.FromJSON<UserManagementServiceErrorBody>(errorReader.ReadToEnd());
                            }
                        }
                        catch (Exception ex)
                        {
                            TraceMessage.Error("RealmMgmtEmailNotification::sendEmailReminder : unreadable error response for intuit_tid = " + intuit_tid + " with exception message = " + ex.Message);
                        }
                        if (errorBody != null)
                        {
                            TraceMessage.Error("RealmMgmtEmailNotification::sendEmailReminder : "
                                               + " WebException response for intuit_tid = " + intuit_tid
                                               + " with message = " + errorBody.message + " and user management Status Code = " + errorBody.userManagementStatusCode);
                            return;
                        }
                    }
                    else
                    {
                        TraceMessage.Error("RealmMgmtEmailNotification::sendEmailReminder : WebException for intuit_tid = " + intuit_tid
                                           + " with exception message = " + webEx.Message);
                    }
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("RealmMgmtEmailNotification::sendEmailReminder : Exception for intuit_tid = " + intuit_tid
                                       + " with exception message = " + ex.Message);
                }
            }
        }
    }
}
