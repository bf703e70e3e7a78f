/*
 * Decides whether a realm counts as connected to outside services, first from local feature flags
 * and then from a remote POST to a user-management endpoint, and separately fetches the realm's
 * offering list as a deserialized object. Endpoint URLs come from GetServiceURL: an environment
 * base URL wins, then the REALMCLEANUP config section, then the hard-coded default. The static
 * token, tid and URL fields are shared by every call, and resolving a URL through the environment
 * also replaces the token, so the token must be fetched before the URL is resolved. Most failures
 * are logged and turned into a default answer instead of being thrown: true for connected checks,
 * null for the offering list.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ManagedCommon.Utils.Tracing;
using ROAHelper.Model;
using SetUp.QIM;
using RealmMgmtManaged.UserManagement;
using ROAHelper.Utils;


namespace RealmMgmtManaged.RealmCleanUp
{
    /// <summary>
    /// Every member except getConnectedServiceforRealm is static, so only that method needs an
    /// instance, yet it still writes the same static fields.
    /// </summary>
    public class ConnecedServicesHelper
    {
        /// <summary>
        /// Authorization header value; it is set from OIIREALMMGMT at each connected-status call
        /// and overwritten with a fixed string whenever GetQBEnvUserMgmtServiceUrl finds an
        /// environment URL.
        /// </summary>
        private static string simpleAuthToken = string.Empty;
        /// <summary>
        /// GUID regenerated for each connected-status call and sent as a request header; the catch
        /// blocks log it so a failed request can be matched to its trace.
        /// </summary>
        private static string intuit_tid = string.Empty;
        /// <summary>
        /// Fallback used only when neither the environment nor the REALMCLEANUP config gives a
        /// value for this key.
        /// </summary>
        private static string USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT = "https://desktop-invite.api.example/v2/realms/connectedStatus";
        private static string USERMGMTSVC_OFFERINGLIST_ENDPOINT = "https://desktop-invite.api.example/v2/realm/offeringList";

        /// <summary>
        /// Holds the last URL resolved by any method here, offering list included; each request
        /// reads it right after setting it.
        /// </summary>
        private static string connectedServiceUrl = string.Empty;


       /// <summary>
       /// This methode is called to check connected server in async call
       /// </summary>
       /// <param name="realmId"></param>
       /// <returns></returns>
        public static async Task<bool> getConnectedServiceforRealmAsync(string realmId)
        {
            TraceMessage.Info("RealmMgmtManaged:: get Connected Service API for give realm: " + realmId);
            // Defaults to true so that any failure, including an exception thrown below, reports
            // the realm as connected.
            bool retVal = true;

            try
            {
                if (String.IsNullOrEmpty(realmId))
                {
                    // Caught by the generic catch below, so an empty id is logged and returns true
                    // rather than propagating.
                    throw new Exception("Realm ID not found");
                }

                intuit_tid = Guid.NewGuid().ToString();
                // The token is fetched before the URL is resolved because GetServiceURL may
                // replace it with a fixed string when the environment supplies the endpoint;
                // swapping these two lines would let the fetched token win instead.
                simpleAuthToken = OIIREALMMGMT.GetSimpleAuthTokenForUserMgmtService();
                connectedServiceUrl = GetServiceURL("USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT", USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT);
                // qbVersion joins the major version and the release string with no separator
                // between them.
                string inputUserDataString = UserManagmentHelpers.AsJSON(new InputUserData
                {
                    companyGUID = ProxyToQB.GetCompanyFileGuid(),
                    qbVersion = ProxyToQB.GetQBMajorVersion().ToString() + ProxyToQB.GetReleaseString().ToString(),
                    realmId = realmId
                });
                // ASCII encoding turns any non-ASCII character in the JSON, such as one in the
                // realm id, into '?'.
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byteStream = encoding.GetBytes(inputUserDataString);

                {
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(connectedServiceUrl);
                    httpWebRequest.Method = "POST";
                    // 30000 ms, that is 30 seconds, for the request.
                    httpWebRequest.Timeout = 30000;
                    httpWebRequest.Accept = "application/json";
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Headers.Add("intuit_tid", intuit_tid);
                    httpWebRequest.Headers.Add("Authorization", simpleAuthToken);
                    // Only the body write is awaited; GetResponse below is synchronous, so the
                    // calling thread blocks while waiting for the reply.
                    using (Stream stream = await httpWebRequest.GetRequestStreamAsync())
                    {
                        stream.Write(byteStream, 0, byteStream.Length);
                    }

                    // For a non-success status GetResponse throws WebException, so such answers
                    // end in the WebException catch and return true.
                    using (WebResponse webResponse = httpWebRequest.GetResponse())
                    {
                        string connectedServiceResponse = null;
                        using (StreamReader connectedServiceReader = new StreamReader(webResponse.GetResponseStream()))
                        {
                            // The body is lowercased and compared whole: "False" gives false,
                            // while "false " with trailing whitespace or a JSON object such as
                            // {"connected":false} leaves the result true.
                            connectedServiceResponse = connectedServiceReader.ReadToEnd().ToLower();
                            if (((HttpWebResponse)webResponse).StatusCode == HttpStatusCode.OK && connectedServiceResponse == "false")
                            {
                                retVal = false;
                            }
                        }
                    }
                }
            }
            catch (WebException webEx)
            {
                TraceMessage.Error("getConnectedServiceforRealmAsync WebException for intuit_tid = " + intuit_tid + " with exception message = " + webEx.Message);
                // Returns the default true; the LogMessage line after the try is skipped on this
                // path.
                return retVal;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("getConnectedServiceforRealmAsync Exception for intuit_tid = " + intuit_tid + " with exception message = " + ex.Message);
                return retVal;
            }
            ProxyToQB.LogMessage("RealmMgmtManaged::getConnectedServiceforRealmAsync = connected status for realm: " + retVal.ToString());
            return retVal;
        }


        /// <summary>
        /// This Methoded is called to check connectd service for realm 
        /// </summary>
        /// <param name="realmId"></param>
        /// <returns></returns>
        public bool getConnectedServiceforRealm(string realmId)
        {
            // Synchronous twin of getConnectedServiceforRealmAsync with the same default of true,
            // the same token-then-URL order and the same exact-"false" rule; it writes the same
            // static fields.
            TraceMessage.Info("RealmMgmtManaged:: get Connected Service API for give realm: " + realmId);
            bool retVal = true;

            try
            {
                if (String.IsNullOrEmpty(realmId))
                {
                    throw new Exception("Realm ID not found");
                }

                intuit_tid = Guid.NewGuid().ToString();
                simpleAuthToken = OIIREALMMGMT.GetSimpleAuthTokenForUserMgmtService();
                connectedServiceUrl = GetServiceURL("USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT", USERMGMTSVC_CONNECTEDSERVICE_ENDPOINT);
                string inputUserDataString = UserManagmentHelpers.AsJSON(new InputUserData
                {
                    companyGUID = ProxyToQB.GetCompanyFileGuid(),
                    qbVersion = ProxyToQB.GetQBMajorVersion().ToString() + ProxyToQB.GetReleaseString().ToString(),
                    realmId = realmId
                });
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byteStream = encoding.GetBytes(inputUserDataString);

                {
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(connectedServiceUrl);
                    httpWebRequest.Method = "POST";
                    httpWebRequest.Timeout = 30000;
                    httpWebRequest.Accept = "application/json";
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Headers.Add("intuit_tid", intuit_tid);
                    httpWebRequest.Headers.Add("Authorization", simpleAuthToken);
                    // The request stream is opened and written synchronously here.
                    using (Stream stream = httpWebRequest.GetRequestStream())
                    {
                        stream.Write(byteStream, 0, byteStream.Length);
                    }
                    using (WebResponse webResponse = httpWebRequest.GetResponse())
                    {
                        string connectedServiceResponse = null;
                        using (StreamReader connectedServiceReader = new StreamReader(webResponse.GetResponseStream()))
                        {
                            connectedServiceResponse = connectedServiceReader.ReadToEnd().ToLower();
                            if (((HttpWebResponse)webResponse).StatusCode == HttpStatusCode.OK && connectedServiceResponse == "false")
                            {
                                retVal = false;
                            }
                        }
                    }
                }
            }
            catch (WebException webEx)
            {
                TraceMessage.Error("getConnectedServiceforRealm WebException for intuit_tid = " + intuit_tid + " with exception message = " + webEx.Message);
                return retVal;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("getConnectedServiceforRealm Exception for intuit_tid = " + intuit_tid + " with exception message = " + ex.Message);
                return retVal;
            }
            ProxyToQB.LogMessage("RealmMgmtManaged::getConnectedServiceforRealm = connected status for realm: " + retVal.ToString());
            return retVal;
        }


        /// <summary>
        /// This Methode is called to get connectedOffering
        /// </summary>
        /// <param name="realmId"></param>
        /// <returns></returns>
        public static ConnectedServiceOfferings getConnectedServiceOfferingListforRealm(string realmId)
        {
            TraceMessage.Info("RealmMgmtManaged:: get Connected Service Offering List for give realm: " + realmId);
            // Stays null unless the server answers 200 and the body deserializes, so callers must
            // handle null.
            ConnectedServiceOfferings offearingsObject = null;
            // Metadata and tid are computed outside the try, so an exception from getQBMetaData
            // reaches the caller instead of being logged.
            string qBDTMetaData = UserManagmentHelpers.getQBMetaData();
            string tid = Guid.NewGuid().ToString();

            try
            {
                if (String.IsNullOrEmpty(realmId))
                {
                    throw new Exception("Realm ID not found");
                }

                string inputUserDataString = UserManagmentHelpers.AsJSON(new InputUserData
                {
                    companyGUID = ProxyToQB.GetCompanyFileGuid(),
                    qbVersion = ProxyToQB.GetQBMajorVersion().ToString() + ProxyToQB.GetReleaseString().ToString(),
                    realmId = realmId

                });

                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byteStream = encoding.GetBytes(inputUserDataString);
                TraceMessage.Info(string.Format("UserManagment: Function call for getConnectedServiceOfferingListforRealm() , intuit_tid={0}", tid));
                // Resolving this URL can also overwrite the shared simpleAuthToken, though this
                // request does not use it.
                connectedServiceUrl = GetServiceURL("USERMGMTSVC_OFFERINGLIST_ENDPOINT", USERMGMTSVC_OFFERINGLIST_ENDPOINT);
                // Authorization comes from OAuth2 headers built for the current IAM user from
                // QBIdentityManager with OfferingId None, not from simpleAuthToken.
                WebHeaderCollection requestHeaders = IUSHelper.GetOAuth2Header(new IUSOptions(QBIdentityManager.Instance.GetCurrentIAMUser()) { OfferingId = OfferingID.None });
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(connectedServiceUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = 30000;
                httpWebRequest.Accept = "application/json";
                // Adding a WebHeaderCollection copies every header it holds onto this request.
                httpWebRequest.Headers.Add(requestHeaders);
                httpWebRequest.Headers.Add("intuit_realmid", realmId);
                httpWebRequest.Headers.Add("intuit_qbdt_metadata", qBDTMetaData);
                httpWebRequest.Headers.Add("intuit_tid", tid);

                httpWebRequest.ContentType = "application/json";
                // ContentLength is set before the stream is opened, matching the byte array
                // written below.
                httpWebRequest.ContentLength = byteStream.Length;
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(byteStream, 0, byteStream.Length);
                }

                using (WebResponse webResponse = httpWebRequest.GetResponse())
                {
                    string offeringListOfRealmResponse = null;
                    using (StreamReader offeringListReader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        // Unlike the connected-status calls, the body keeps its original case
                        // because it is deserialized.
                        offeringListOfRealmResponse = offeringListReader.ReadToEnd();
                        if (((HttpWebResponse)webResponse).StatusCode == HttpStatusCode.OK)
                        {
                            offearingsObject = UserManagmentHelpers.FromJSON<ConnectedServiceOfferings>(offeringListOfRealmResponse);
                        }
                    }
                }
            }
            catch (WebException webEx)
            {
                TraceMessage.Error("getConnectedServiceOfferingListforRealm WebException for intuit_tid = " + tid + " with exception message = " + webEx.Message);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("getConnectedServiceOfferingListforRealm Exception for intuit_tid = " + tid + " with exception message = " + ex.Message);
            }
            ProxyToQB.LogMessage("RealmMgmtManaged::getConnectedServiceOfferingListforRealm = connected status for realm: " + (offearingsObject != null ? offearingsObject.ToString() : "null"));
            return offearingsObject;
        }



        /// <summary>
        /// This Methode is called to get Service URL
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="defaultEndpoint"></param>
        /// <returns></returns>
        public static string GetServiceURL(string endpoint, string defaultEndpoint)
        {
            // Lookup order is environment, then REALMCLEANUP config, then defaultEndpoint; e.g.
            // with no environment value and no config value for USERMGMTSVC_OFFERINGLIST_ENDPOINT,
            // the hard-coded offering-list URL is returned.
            string url = GetQBEnvUserMgmtServiceUrl(endpoint);

            if (ManagedConfigEngine.Helper.IsNullOrEmpty(url))
            {
                url = GetValueFromDCEConfig(endpoint, defaultEndpoint);
            }

            return url;
        }


        /// <summary>
        /// This Methode is called to get QbEnv  service 
        /// </summary>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        public static string GetQBEnvUserMgmtServiceUrl(string endpoint)
        {
            // Stays empty when no environment object is created or it has no URL for the key.
            string url = "";
            var env = ManagedCommon.QBEnvironment.QBEnvironment.CreateQBEnvironment();
            if (env != null)
            {
                url = env.ReadBaseURLForKey(endpoint);
                if (!ManagedConfigEngine.Helper.IsNullOrEmpty(url))
                {
                    // Side effect: an environment-supplied URL switches the shared Authorization
                    // value to this fixed string for the request that follows.
                    simpleAuthToken = "Intuit_APIKey intuit_apikey=<API_KEY>";
                }
            }
            return url;
        }


        /// <summary>
        /// This methode is called to get Value from DCE config
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string GetValueFromDCEConfig(string key, string defaultValue)
        {
            string value = null;

            try
            {
                // Reads the key from the REALMCLEANUP section; a null or empty value or a thrown
                // exception yields defaultValue, so the result is null only if defaultValue is.
                value = ManagedConfigEngine.ConfigEngine.Instance.GetValue("REALMCLEANUP", key);

                if (string.IsNullOrEmpty(value))
                {
                    value = defaultValue;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("GetValueFromDCEConfig Error:" + ex.Message + ": in Reading " + key + " URL Value from DCE");
                value = defaultValue;
            }

            return value;
        }


        /// <summary>
        /// This methode to check connceted offering status 
        /// </summary>
        /// <returns></returns>
        public static  bool GetConnectedOfferingDBStatus()
        {
            bool connectedOfferingDBStatus = false;
            // Any one of these six checks being true marks the realm connected; evaluation stops
            // at the first one that returns true.
            if (FEATURESBRIDGE.IsCRMConfigured() || FEATURESBRIDGE.IsTSheetsActivated() || FEATURESBRIDGE.IsWC3AppsConfigured() ||
                Helper.isPayrollEESSEnabled() || Helper.isMelioFeatureUsed() || Helper.isBankFeedsIDXFeatureUsed())
            {
                return true;
            }

            return connectedOfferingDBStatus;
        }



        /// <summary>
        /// This methode is called to check connected offering db check is enabled or not 
        /// </summary>
        /// <returns></returns>
        public static  bool isConnectedOfferingDBCheckEnabled()
        {
            bool isConnectedOfferingDBCheckEnabled = true;
            //"1" means check the connected offering db values
            //"0" means do not check the connected offering db key
            string connectedOfferingDBCheck = GetValueFromDCEConfig("CONNECTED_DB_CHECK", "1");
            // Only the exact value "0" disables the check; "1", a missing value (which becomes the
            // default "1") or any other text such as "false" keeps it enabled.
            if (connectedOfferingDBCheck.ToLower().Equals("0"))
            {
                isConnectedOfferingDBCheckEnabled = false;
            }
            TraceMessage.Info("RealmManagment::isConnectedOfferingDBCheckEnabled:connected offering DB check value:" + isConnectedOfferingDBCheckEnabled.ToString());
            return isConnectedOfferingDBCheckEnabled;
        }



        /// <summary>
        /// This methode is called to get Realm connected status
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> GetRealmConnectedStatus()
        {
            bool connectedOfferingDBStatus = false;
            bool connectedServiceForRealmStatus = true;//default true so that in case of any failure,
                                                       //User Deactivation will not take place.
            string realmId = ProxyToQB.GetRealmId();
            // GetRealmId above runs outside the try, so an exception from it reaches the caller.
            try
            {

                //Step 1: Read connected offering db values
                ProxyToQB.LogMessage("RealmManagment::ConnecedServicesHelper: Step 1:get connected status based on db values");
                // Example: check enabled and CRM configured gives true with no web call; check
                // disabled by "0" skips the flags and goes straight to the remote call.
                if (isConnectedOfferingDBCheckEnabled())
                {
                    connectedOfferingDBStatus = GetConnectedOfferingDBStatus();
                }


                //Step 2: Get Connected Offering status in Realm
                ProxyToQB.LogMessage("RealmManagment::ConnecedServicesHelper: Step 2:get connected offering status in realm");
                // The remote call runs only when no local flag showed a connection, and its
                // answer, true on failure, becomes the result.
                if (!connectedOfferingDBStatus)
                {
                    connectedServiceForRealmStatus = await getConnectedServiceforRealmAsync(realmId);
                    connectedOfferingDBStatus = connectedServiceForRealmStatus;
                }
            }
            catch (Exception)
            {
                // Any exception here returns true, the default that keeps user deactivation from
                // happening.
                return connectedServiceForRealmStatus;
            }

            return connectedOfferingDBStatus;
        }
    }

    /// <summary>
    /// A default-initialized value of this enum is ANY, since ANY is 0.
    /// </summary>
    public enum SNSFeatures
    {
        // Define this Enum, if you dont want to capture ANY feature flags
        // Just to make it cleaner for the caller.
        ANY = 0,
        RECEIPT_MGMT = 1,
    };
}
