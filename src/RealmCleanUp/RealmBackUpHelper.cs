/*
 * Builds a record of a realm cleanup from stored user preferences and company details, posts it to
 * a user-management backup endpoint and reports whether the service accepted it. Each instance
 * takes one GUID and one resolved URL in its constructor and uses them for every later call.
 * sendRealmCleanUpDataToUMS builds the body through GetRealmBackUpRequestBody, authenticates with
 * OAuth2 headers for the current identity user, and counts only an exact "true" body as success.
 * URL lookup follows the same order of environment, then config, then default as the
 * connected-services helper, but touches no auth token.
 */
using System.Net;
using RealmMgmtManaged.UserManagement;
using ManagedCommon.QBEnvironment;
using ManagedCommon.Utils.Tracing;
using System;
using ROAHelper.Utils;
using ROAHelper.Model;
using SetUp.QIM;
using System.Threading.Tasks;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using ManagedConfigEngine;
using static RealmMgmtManaged.UserManagement.ProxyToQB;

namespace RealmMgmtManaged.RealmCleanUp
{
    /// <summary>
    /// Request payload; [DataMember] opts each field into data-contract serialization. Every field
    /// is a string, including the dates and the version.
    /// </summary>
    [DataContract]
    public class RealmBackUpInputUserData
    {
        [DataMember]
        public string oldmmaEmailId;
        [DataMember]
        public string mmaDelinkNotificationDate;
        [DataMember]
        public string archivedCoreRealmId;
        [DataMember]
        public string archivedSyncRealmId;
        [DataMember]
        public string realmArchivedDate;
        [DataMember]
        public string realmId;
        [DataMember]
        public string companyGUID;
        [DataMember]
        public string qbVersion;
    }
    class RealmBackUpHelper
    {
        /// <summary>
        /// One GUID per instance, sent as a header and quoted in every log line, so all calls from
        /// the same instance can be matched.
        /// </summary>
        string intuit_tid = string.Empty;
        public const string USERMGMTSVC_DEFAULT_REALMBACKUP_ENDPOINT = "https://usermgmt.example/v2/realm/realmBackUp";
        string realmBackUpUrl = USERMGMTSVC_DEFAULT_REALMBACKUP_ENDPOINT;

        /// <summary>
        /// The URL is resolved only once here, so an existing instance does not see later config or
        /// environment changes.
        /// </summary>
        public RealmBackUpHelper()
        {
            intuit_tid = Guid.NewGuid().ToString();
            realmBackUpUrl = GetServiceURL("USERMGMTSVC_REALMBACKUP_ENDPOINT", USERMGMTSVC_DEFAULT_REALMBACKUP_ENDPOINT);
        }

        /// <summary>
        /// This function is used to send data about OII Realm Cleanup for Backup purposes
        /// </summary>
        /// <returns></returns>
        public async Task<bool> sendRealmCleanUpDataToUMS()
        {
            // Starts false; only a response body of exactly "true" sets it, so other bodies and
            // errors raised before that point report failure.
            bool retVal = false;
            TraceMessage.Info("RealmMgmt:: RealmBackUp API call with intuit_tid = " + intuit_tid);
            try
            {
                string body = GetRealmBackUpRequestBody();
                // The body is encoded as UTF-8, and ContentLength is set from the encoded byte
                // count rather than the string length, so non-ASCII text is counted correctly.
                UTF8Encoding encoding = new UTF8Encoding();
                byte[] byteStream = encoding.GetBytes(body);
                var iamRequestOptions = new ROAHelper.Model.IUSOptions(QBIdentityManager.Instance.GetCurrentIAMUser(),
                    loadIPPTokens: false)
                { OfferingId = OfferingID.QBOE };
                WebHeaderCollection headers = ROAHelper.Utils.IUSHelper.GetOAuth2Header(iamRequestOptions);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(realmBackUpUrl);

                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = 30000;
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.ContentLength = byteStream.Length;
                httpWebRequest.Headers.Add("intuit_tid", intuit_tid);
                httpWebRequest.Headers.Add(headers);

                using (Stream stream = await httpWebRequest.GetRequestStreamAsync())
                {
                    stream.Write(byteStream, 0, byteStream.Length);
                }

                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        // The comparison is exact and case-sensitive with no trimming, so "True"
                        // or "true" followed by a newline counts as failure.
                        if (reader.ReadToEnd() == "true")
                        {
                            retVal = true;
                            Helper.LogMessage("RealmBackUp : API Success for intuit_tid = " + intuit_tid);
                        }
                        else
                        {
                            retVal = false;
                            Helper.LogMessage("RealmBackUp : API Failure for intuit_tid = " + intuit_tid);
                        }       
                    }
                }
            }
            catch (WebException we)
            {
                // Error statuses carry a response. The handler tries to read it as a service error
                // body so it can log the service message and status code.
                if (we.Response != null)
                {
                    UserManagementServiceErrorBody ummsErrorResultBody = null;
                    try
                    {
                        using (StreamReader errorReader = new StreamReader(we.Response.GetResponseStream()))
                        {
                            ummsErrorResultBody = UserManagmentHelpers.FromJSON<UserManagementServiceErrorBody>(errorReader.ReadToEnd());
                        }
                    }
                    catch (Exception ex)
                    {
                        // A body that cannot be read or parsed is only logged, and the exception
                        // message is logged below instead.
                        TraceMessage.Error("RealmBackUp Service unreadable error response for intuit_tid = " + intuit_tid + " with exception message = " + ex.Message);
                    }

                    if (ummsErrorResultBody != null)
                    { 
                        TraceMessage.Error("RealmBackUp Service WebException response for intuit_tid = " + intuit_tid + " with message = " + ummsErrorResultBody.message + " and user management Status Code = " + ummsErrorResultBody.userManagementStatusCode);
                    }
                    else
                    { 
                        TraceMessage.Error("RealmBackUp Service WebException and Response is null for intuit_tid = " + intuit_tid + " with exception message = " + we.Message);
                    }

                }
                else
                {
                    TraceMessage.Error("RealmBackUp WebException for intuit_tid = " + intuit_tid + " with exception message = " + we.Message);
                }
                // Returns retVal, which is still false unless the response had already been read
                // as "true".
                return retVal;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("sendRealmCleanUpDataToUMS Exception for intuit_tid = " + intuit_tid + " with exception message = " + ex.Message);
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// This function will generate the Request body for sending data about ORII Realm Cleanup status
        /// </summary>
        /// <returns></returns>
        internal string GetRealmBackUpRequestBody()
        {
            string requestBody = "";

            try
            {
                RealmBackUpInputUserData requestData = new RealmBackUpInputUserData();
                string oldMMAEmailId = Helper.ReadUserDBPreferences("IPP_USER_IDENTITY_BACKUP");
                // The stored email passes through maskEmail before it goes into the request body.
                requestData.oldmmaEmailId = Helper.maskEmail(oldMMAEmailId);
                requestData.mmaDelinkNotificationDate = Helper.ReadUserDBPreferences("OII_REALM_CLEANUP_DATE");
                // Both date fields read the same preference, so they always carry the same value.
                requestData.realmArchivedDate = Helper.ReadUserDBPreferences("OII_REALM_CLEANUP_DATE");
                requestData.archivedCoreRealmId = Helper.ReadUserDBPreferences("RealmToBeUsedForSetupBackup");
                requestData.archivedSyncRealmId = Helper.ReadUserDBPreferences("SysinfoNGCoreCompanyIDBackup");
                requestData.companyGUID = GetCompanyFileGuid();
                requestData.realmId = GetRealmId();
                // The version is the major version followed directly by the release string, with
                // no separator.
                requestData.qbVersion = GetQBMajorVersion().ToString() + GetReleaseString().ToString();
                requestBody = UserManagmentHelpers.AsJSON(requestData);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("GetRealmBackUpRequestBody Error for intuit_tid = " + intuit_tid + "with Message = " + ex.Message);
            }

            return requestBody;
        }

        /// <summary>
        /// This function is used to get the endpoint from QBEnv first and if key is not defined then reads value from DCE
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="defaultEndpoint"></param>
        /// <returns></returns>
        public string GetServiceURL(string endpoint, string defaultEndpoint)
        {
            string url = GetQBEnvUserMgmtServiceUrl(endpoint);

            if (ManagedConfigEngine.Helper.IsNullOrEmpty(url))
            {
                url = GetValueFromDCEConfig(endpoint, defaultEndpoint);
            }
            return url;
        }

        /// <summary>
        /// This function is used to get endpoint url from QuickBooksDB
        /// </summary>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        public string GetQBEnvUserMgmtServiceUrl(string endpoint)
        {
            string url = "";
            QBEnvironment env = QBEnvironment.CreateQBEnvironment();

            if (env != null)
            {
                url = env.ReadBaseURLForKey(endpoint);
                return url;
            }
            return url;
        }

        /// <summary>
        /// This function is used to get endpoint url from DCE 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetValueFromDCEConfig(string key, string defaultValue)
        {
            string url = null;

            try
            {
                url = ConfigEngine.Instance.GetValue("REALMCLEANUP", key);
                
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultValue;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("GetValueFromDCEConfig Error:" + ex.Message + ": in Reading " + key + " URL Value from DCE");
                url = defaultValue;
            }

            return url;

        }
    }
}
