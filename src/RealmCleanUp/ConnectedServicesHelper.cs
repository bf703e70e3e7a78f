/*
 * Asks a remote user-management service whether a realm has connected services, fetches the
 * realm's connected offering list, and combines a local feature check with the remote answer.
 * Every remote call resolves its endpoint through GetServiceURL, which tries the QB environment
 * first, then the REALMCLEANUP section of the config engine, then a built-in default. The static
 * fields simpleAuthToken, intuit_tid and connectedServiceUrl are shared by all callers and
 * rewritten on each call. Resolving a URL from the environment also replaces the auth token.
 * GetRealmConnectedStatus runs the local feature check first and calls the service only when that
 * check finds nothing.
 */
using System.Net;
using System.Threading.Tasks;
using static RealmMgmtManaged.UserManagement.ProxyToQB;
using System.Text;
using RealmMgmtManaged.UserManagement;
using ManagedConfigEngine;
using ManagedCommon.QBEnvironment;
using ManagedCommon.Utils.Tracing;
using System;
using SetUp.QIM;
using ROAHelper.Utils;
using ROAHelper.Model;

namespace RealmMgmtManaged.RealmCleanUp
{
    /// <summary>
    /// Tri-state result of the synchronous lookup; UNKNOWN (0) is the default and is kept whenever
    /// no clear answer comes back.
    /// </summary>
    public enum ConnectedRealmStatus
    {
        UNKNOWN = 0,
        CONNECTED = 1,
        UNCONNECTED = 2
    };
    public class ConnectedServicesHelper
    {
        /// <summary>
        /// Authorization value for the status calls. Each call first sets it from the
        /// realm-management token, and GetQBEnvUserMgmtServiceUrl then overwrites it when the
        /// environment supplies a URL.
        /// </summary>
        static string simpleAuthToken = string.Empty;
        /// <summary>
        /// GUID sent as a header with each status call and quoted in its error logs; each new call
        /// replaces it.
        /// </summary>
        static string intuit_tid = string.Empty;
        /// <summary>
        /// Built-in fallbacks, used only when neither the environment nor the config engine yields
        /// a URL for the key.
        /// </summary>
        static string USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT = "https://usermgmt.example/v2/realms/connectedStatus";
        static string USERMGMTSVC_OFFERINGLIST_ENDPOINT = "https://usermgmt.example/v2/realm/offeringList";
        static string connectedServiceUrl = string.Empty;

        /// <summary>
        /// This API is used to check if a realm has any connected service or not for AsyncHandler
        /// </summary>
        /// <param name="realmId"></param>
        /// <returns></returns>
        public static async Task<bool> getConnectedServiceforRealmAsync(string realmId)
        {
            TraceMessage.Info("RealmMgmtManaged:: get Connected Service API for give realm: " + realmId);

            // Starts true, so every failure path, including an empty realm ID, reports the realm
            // as connected; only an explicit negative answer clears it.
            bool retVal = true;
            try
            {
                if (string.IsNullOrEmpty(realmId))
                {
                    throw new Exception("Realm ID not found");
                }
                intuit_tid = Guid.NewGuid().ToString();
                // The token must be fetched before GetServiceURL runs. When the environment
                // supplies the URL, that call replaces simpleAuthToken, and swapping these two
                // lines would let this token overwrite the replacement.
                simpleAuthToken = OIIREALMMGMT.GetSimpleAuthTokenForUserMgmtService();
                connectedServiceUrl = GetServiceURL("USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT", USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT);
                // The body carries the company file GUID, a version string made of the major
                // version followed by the release string, and the realm ID.
                string jsonData = UserManagmentHelpers.AsJSON(new InputUserData()
                {
                    companyGUID = GetCompanyFileGuid(),
                    qbVersion = GetQBMajorVersion().ToString() + GetReleaseString().ToString(),
                    realmId = realmId
                });
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byteStream = encoding.GetBytes(jsonData);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(connectedServiceUrl);
                httpWebRequest.Method = "POST";
                // The timeout is in milliseconds, so the request gives up after 30 seconds and the
                // WebException path returns the default true.
                httpWebRequest.Timeout = 30000;
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("intuit_tid", intuit_tid);
                httpWebRequest.Headers.Add("Authorization", simpleAuthToken);
                using (System.IO.Stream stream = await httpWebRequest.GetRequestStreamAsync())
                {
                    stream.Write(byteStream, 0, byteStream.Length);
                }
                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    String responseValueString = null;
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {

                        // Lower-casing makes the comparison case-insensitive, so "FALSE" also
                        // counts as false. A body with surrounding whitespace or any other text
                        // leaves retVal true.
                        responseValueString = reader.ReadToEnd().ToLower();
                        HttpWebResponse httpWebResponse = (HttpWebResponse)response;
                        // Error statuses make GetResponse throw a WebException, so only successful
                        // responses reach this check. For example, 200 with "false" returns false,
                        // while 200 with "true", or a 204 with "false", returns true.
                        if (httpWebResponse.StatusCode == HttpStatusCode.OK && responseValueString == "false")
                        {
                            retVal = false;
                        }
                    }
                }
            }
            catch (WebException we)
            {
                // Both handlers return retVal unchanged, which is still true here because it is
                // cleared only after the response has been read.
                TraceMessage.Error(string.Concat("getConnectedServiceforRealmAsync WebException for intuit_tid = ", intuit_tid, " with exception message = ", we.Message));
                return retVal;
            }
            catch (Exception ex)
            {
                TraceMessage.Error(string.Concat("getConnectedServiceforRealmAsync Exception for intuit_tid = ", intuit_tid, " with exception message = ", ex.Message));
                return retVal;
            }
            LogMessage("RealmMgmtManaged::getConnectedServiceforRealmAsync = connected status for realm: " + retVal);
            return retVal;
        }

        /// <summary>
        /// This API is used to check if a realm has any connected service or not
        /// </summary>
        /// <param name="realmId"></param>
        /// <returns></returns>
        public static ConnectedRealmStatus getConnectedServiceforRealm(string realmId)
        {
            TraceMessage.Info("RealmMgmtManaged:: get Connected Service API for give realm: " + realmId);
            // Unlike the async variant, failures report UNKNOWN rather than connected, so callers
            // can tell a negative answer from no answer.
            ConnectedRealmStatus retVal = ConnectedRealmStatus.UNKNOWN;
            try
            {
                if (string.IsNullOrEmpty(realmId))
                {
                    throw new Exception("Realm ID not found");
                }
                intuit_tid = Guid.NewGuid().ToString();
                simpleAuthToken = OIIREALMMGMT.GetSimpleAuthTokenForUserMgmtService();
                connectedServiceUrl = GetServiceURL("USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT", USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT);
                string jsonData = UserManagmentHelpers.AsJSON(new InputUserData()
                {
                    companyGUID = GetCompanyFileGuid(),
                    qbVersion = GetQBMajorVersion().ToString() + GetReleaseString().ToString(),
                    realmId = realmId
                });
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byteStream = encoding.GetBytes(jsonData);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(connectedServiceUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = 30000;
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("intuit_tid", intuit_tid);
                httpWebRequest.Headers.Add("Authorization", simpleAuthToken);
                using (System.IO.Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(byteStream, 0, byteStream.Length);
                }
                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    String responseValueString = null;
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {

                        responseValueString = reader.ReadToEnd().ToLower();
                        HttpWebResponse httpWebResponse = (HttpWebResponse)response;
                        // For example, status 200 with body "True" lowercases to "true" and gives
                        // CONNECTED, and 200 with "false" gives UNCONNECTED. A 200 with any other
                        // text, such as "{}", stays UNKNOWN.
                        if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                        {
                            if (responseValueString == "false")
                            {
                                retVal = ConnectedRealmStatus.UNCONNECTED;
                            }
                            if (responseValueString == "true")
                            {
                                retVal = ConnectedRealmStatus.CONNECTED;
                            }
                        }
                    }
                }
            }
            catch (WebException we)
            {
                // Error HTTP statuses arrive here because GetResponse throws on them, so the
                // result stays UNKNOWN.
                TraceMessage.Error(string.Concat("getConnectedServiceforRealm WebException for intuit_tid = ", intuit_tid, " with exception message = ", we.Message));
                return retVal;
            }
            catch (Exception ex)
            {
                TraceMessage.Error(string.Concat("getConnectedServiceforRealm Exception for intuit_tid = ", intuit_tid, " with exception message = ", ex.Message));
                return retVal;
            }
            LogMessage("RealmMgmtManaged::getConnectedServiceforRealm = connected status for realm: " + retVal);
            return retVal;
        }

        /// <summary>
        /// This API is used to get connected service details for a realm
        /// </summary>
        /// <param name="realmId"></param>
        /// <returns></returns>
        public static ConnectedServiceOfferings getConnectedServiceOfferingListforRealm(string realmId)
        {
            TraceMessage.Info("RealmMgmtManaged:: get Connected Service Offering List for give realm: " + realmId);
            // Stays null unless a 200 response is deserialized, so callers must handle null for an
            // empty realm ID, network errors and error statuses.
            ConnectedServiceOfferings strConnectedOfferings = null;
            // The metadata and GUID are computed before the try, so an exception from
            // getQBMetaData reaches the caller instead of producing null.
            string qbMetaData = UserManagmentHelpers.getQBMetaData();
            string offeringIntuitTID = Guid.NewGuid().ToString();
            try
            {
                if (string.IsNullOrEmpty(realmId))
                {
                    throw new Exception("Realm ID not found");
                }
                string jsonData = UserManagmentHelpers.AsJSON(new InputUserData()
                {
                    companyGUID = GetCompanyFileGuid(),
                    qbVersion = GetQBMajorVersion().ToString() + GetReleaseString().ToString(),
                    realmId = realmId
                });
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byteStream = encoding.GetBytes(jsonData);

                TraceMessage.Info(string.Format("UserManagment: Function call for getConnectedServiceOfferingListforRealm() , intuit_tid={0}", offeringIntuitTID));
                // This lookup may also replace the shared simpleAuthToken, but this method
                // authenticates with the OAuth2 headers built below and never reads that field.
                connectedServiceUrl = GetServiceURL("USERMGMTSVC_OFFERINGLIST_ENDPOINT", USERMGMTSVC_OFFERINGLIST_ENDPOINT);
                // OAuth2 headers are built for the current identity user under the QBOE offering
                // id, with loadIPPTokens turned off.
                var iamRequestOptions = new ROAHelper.Model.IUSOptions(QBIdentityManager.Instance.GetCurrentIAMUser(),
                    loadIPPTokens: false)
                { OfferingId = OfferingID.QBOE };
                WebHeaderCollection headers = ROAHelper.Utils.IUSHelper.GetOAuth2Header(iamRequestOptions);


                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(connectedServiceUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = 30000;
                httpWebRequest.Accept = "application/json";
                httpWebRequest.Headers.Add(headers);
                httpWebRequest.Headers.Add("intuit_realmid", realmId);
                httpWebRequest.Headers.Add("intuit_qbdt_metadata", qbMetaData);
                httpWebRequest.Headers.Add("intuit_tid", offeringIntuitTID);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.ContentLength = byteStream.Length;
                using (System.IO.Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(byteStream, 0, byteStream.Length);
                }
                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    string responseValueString = null;
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {

                        // The body keeps its original case because it is JSON that is deserialized
                        // into ConnectedServiceOfferings.
                        responseValueString = reader.ReadToEnd();
                        HttpWebResponse httpWebResponse = (HttpWebResponse)response;
                        if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                        {
                            strConnectedOfferings = UserManagmentHelpers.FromJSON<ConnectedServiceOfferings>(responseValueString);
                        }
                    }
                }
            }
            catch (WebException we)
            {
                // Errors are only logged. Control falls through to the final log line, and null is
                // returned.
                TraceMessage.Error(string.Concat("getConnectedServiceOfferingListforRealm WebException for intuit_tid = ", offeringIntuitTID, " with exception message = ", we.Message));
            }
            catch (Exception ex)
            {
                TraceMessage.Error(string.Concat("getConnectedServiceOfferingListforRealm Exception for intuit_tid = ", offeringIntuitTID, " with exception message = ", ex.Message));
            }
            LogMessage("RealmMgmtManaged::getConnectedServiceOfferingListforRealm = connected status for realm: " + strConnectedOfferings);
            return strConnectedOfferings;
        }

        /// <summary>
        /// Resolves an endpoint in three tiers: the environment value for the key, then the
        /// REALMCLEANUP config value, then defaultEndpoint. For example, with no environment entry
        /// and no config entry for USERMGMTSVC_OFFERINGLIST_ENDPOINT, the built-in offering list
        /// URL is returned.
        /// </summary>
        public static string GetServiceURL(string endpoint, string defaultEndpoint)
        {
            string url = GetQBEnvUserMgmtServiceUrl(endpoint);

            if (ManagedConfigEngine.Helper.IsNullOrEmpty(url))
            {
                url = GetValueFromDCEConfig(endpoint, defaultEndpoint);
            }
            return url;
        }

        /// <summary>
        /// Returns an empty string when no environment object is created. When the environment
        /// yields a non-empty URL, it also sets simpleAuthToken to a fixed API-key header, which
        /// the status requests later send as Authorization.
        /// </summary>
        public static string GetQBEnvUserMgmtServiceUrl(string endpoint)
        {
            string url = "";
            QBEnvironment env = QBEnvironment.CreateQBEnvironment();
            
            if (env != null)
            {
                 url = env.ReadBaseURLForKey(endpoint);

                if (!ManagedConfigEngine.Helper.IsNullOrEmpty(url))
                {
                    simpleAuthToken = "Intuit_APIKey intuit_apikey=API_KEY_PLACEHOLDER";
                }
                return url;
            }
            return url;
        }
        /// <summary>
        /// An empty value or any exception from the config engine yields defaultValue, so the
        /// result is null only when defaultValue is null.
        /// </summary>
        public static string GetValueFromDCEConfig(string key, string defaultValue)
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

        /// <summary>
        /// This function does the DB check only and return connected Dubserice enabled or not
        /// </summary>
        /// <returns></returns>
        public static bool GetConnectedOfferingDBStatus()
        {
            bool connectedOfferingDBStatus = false;
            if (FEATURESBRIDGE.IsCRMConfigured() || FEATURESBRIDGE.IsTSheetsActivated() || Helper.isPayrollEESSEnabled() || Helper.isMelioFeatureUsed() || Helper.isBankFeedsIDXFeatureUsed())
            {
                return true;
            }
            return connectedOfferingDBStatus;
        }

        /// <summary>
        /// Only a configured value of "0" turns the check off. A missing value falls back to "1",
        /// and any other text, such as "false", leaves it on.
        /// </summary>
        public static bool isConnectedOfferingDBCheckEnabled()
        {
            bool flag = true;
            if (GetValueFromDCEConfig("CONNECTED_DB_CHECK", "1").ToLower().Equals("0"))
            {
                flag = false;
            }

            TraceMessage.Info("RealmManagment::isConnectedOfferingDBCheckEnabled:connected offering DB check value:" + flag);
            return flag;
        }

        /// <summary>
        /// If the local check is enabled and finds a connected feature, the result is true without
        /// a network call; otherwise the remote answer is returned. For example, with the check
        /// enabled, no features found and a 200 "false" reply, the result is false.
        /// </summary>
        public static async Task<bool> GetRealmConnectedStatus()
        {
            bool connectedOfferingDBStatus = false;
            bool serviceActivatedInRealm = true;
            // Read outside the try, so an exception here reaches the caller.
            string realmId = UserManagement.ProxyToQB.GetRealmId();
            try
            {
                LogMessage("RealmManagment::ConnectedServicesHelper: Step 1:get connected status based on db values");
                if (ConnectedServicesHelper.isConnectedOfferingDBCheckEnabled())
                {
                    connectedOfferingDBStatus = ConnectedServicesHelper.GetConnectedOfferingDBStatus();
                    LogMessage("RealmManagment::ConnectedServicesHelper: DB value=" + connectedOfferingDBStatus.ToString());
                }
                LogMessage("RealmManagment::ConnectedServicesHelper: Step 2:get connected offering status in realm");
                if (!connectedOfferingDBStatus)
                {
                    // ConfigureAwait(true) resumes on the captured context. The remote method
                    // handles its own errors and yields true on failure, so failures here count as
                    // connected.
                    serviceActivatedInRealm = await ConnectedServicesHelper.getConnectedServiceforRealmAsync(realmId).ConfigureAwait(true);
                    connectedOfferingDBStatus = serviceActivatedInRealm;
                }
            }
            catch (Exception)
            {
                // Reached from failures in the local checks. serviceActivatedInRealm is still true
                // at that point, so this path also reports connected.
                return serviceActivatedInRealm;
            }
            LogMessage("RealmManagment::ConnectedServicesHelper: GetRealmConnectedStatus=" + connectedOfferingDBStatus.ToString());
            return connectedOfferingDBStatus;
        }


    }
}
