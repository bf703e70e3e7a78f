/*
 * Supplies shared pieces for the user-management calls: JSON conversion through
 * JavaScriptSerializer, resolution of the service base URL, the metadata JSON sent as a request
 * header, and email masking for logs. The URL comes from the environment key first, then the
 * SERVICE_URL entry of the USERMANAGMENT config group, then the built-in default.
 */
using ManagedConfigEngine;
using ManagedCommon.Utils.Tracing;
using System;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using ManagedCommon.QBEnvironment;

namespace RealmMgmtManaged.UserManagement
{
    public class UserManagmentHelpers

    {
        public const string DCE_CONFIG_GROUP = "USERMANAGMENT";
        public const string USERSMGT_SERVICE_URL = "SERVICE_URL";
        public const string DEFAULT_USERMANAGMENT_SERVICE_URL = "https://user-invite.api.service.example/v1/users";

        public static string AsJSON(object obj)
        {
            var sb = new StringBuilder();
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            jsonSerializer.Serialize(obj, sb);
            return (sb.ToString());
        }

        public static T FromJSON<T>(string json)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Deserialize<T>(json);
        }

        public static string GetUserMgtServiceURL()
        {
            string serviceURL = GetQBEnvUserMgtServiceURL();
            // A null or empty environment value falls through to configuration; a non-empty one is
            // used as is, including when CreateQBEnvironment returns null and the helper yields an
            // empty string.
            if (string.IsNullOrEmpty(serviceURL))
            {
                serviceURL = GetValueFromDCEConfig(USERSMGT_SERVICE_URL, DEFAULT_USERMANAGMENT_SERVICE_URL);
            }
            return serviceURL;
        }

        public static string GetQBEnvUserMgtServiceURL()
        {
            string url = "";
            QBEnvironment qbEnv = QBEnvironment.CreateQBEnvironment();
            if (null != qbEnv)
            {
                url = qbEnv.ReadBaseURLForKey("OII_USERMGT_SERVICE_URL");
            }
            return url;
        }

        internal static string GetValueFromDCEConfig(string key, string defaultValue)
        {
            string value = null;
            try
            {
                value = ConfigEngine.Instance.GetValue(DCE_CONFIG_GROUP, key);
            }
            catch (Exception e)
            {
                TraceMessage.Warning("User Managment: Exception:" + e.Message + ": in Reading " + key + " URL Value from DCE");
            }

            // A config read that throws and one that returns null or empty both end with
            // defaultValue.
            if (string.IsNullOrEmpty(value))
            {
                value = defaultValue;
            }
            return value;
        }

        internal static string getQBMetaData()
        {
            // Any exception while collecting or serializing the values discards all of them and
            // returns an empty string, which callers still send as the metadata header.
            string qbMetaDataJson = "";
            try
            {
                var qBMetaData = new QBUserMetaData();
                qBMetaData.QBMajorVersion = ProxyToQB.GetQBMajorVersion().ToString();
                qBMetaData.QBMinorVersion = ProxyToQB.GetReleaseString().ToString();
                qBMetaData.QBCompanyGuid = ProxyToQB.GetCompanyFileGuid();
                qBMetaData.QBCompanyFileName = ProxyToQB.GetCompanyName();
                qBMetaData.QBRealmID = ProxyToQB.GetRealmId();
                qBMetaData.QBIsUserAdmin = ProxyToQB.IsAdminUser();
                qBMetaData.isPaymentsEnabled = ProxyToQB.IsMASEnable();
                qBMetaData.QBSku = ProxyToQB.getQBSKU();

                qbMetaDataJson = AsJSON(qBMetaData);
            }
            catch (Exception e)
            {
                TraceMessage.Warning("User Managment: Exception:" + e.Message + ": in setting the qb meta data");
            }
            return qbMetaDataJson;
        }

        public static string maskEmail(string email)
        {
            // Stars each character that has one character before it and at least one more non-@
            // character before the @. This keeps the first and last characters of the local part,
            // so a five-character local part shows one letter, three stars, one letter, and the
            // part after the @ is unchanged.
            string emailRegex = "(?<=.).(?=[^@]*?.@)";
            return Regex.Replace(email, emailRegex, "*");
        }
    }
}
