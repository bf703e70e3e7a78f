/*
 * Fetches a selective-targeting assignment for the open company file from a remote service, stores
 * it, and later serves the stored values back to callers. InitateSelectiveTargettingRequest asks
 * STFileParsing whether a call is due and, if so, runs selectiveTargettingrequest. That method
 * posts the QuickBooks major version and SKU, unwraps the response and saves its fields with
 * updateIXResponseToFile, keyed by company GUID. selectiveTargetting reads those fields back with
 * readIXResponseFromFile for the same GUID. Each of the three methods catches and logs its own
 * exceptions, so a failure shows up only as a trace message.
 */
using Microsoft.Win32;
using ROAHelper.Model;
using ROAHelper.Utils;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Policy;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using RealmMgmtManaged;
using RealmMgmtManaged.FileParsing;
using ManagedCommon.Utils.Tracing;
using ManagedConfigEngine;
using RealmMgmtManaged.UserManagement;
using System.Windows.Interop;


namespace RealmMgmtManaged
{
    /// <summary>
    /// Outer response envelope. Its payload holds the assignment as a JSON string of its own, which
    /// is deserialized a second time into selectiveTarget.
    /// </summary>
    [DataContract]
    public class selectiveTargetPayload
    {
        [DataMember]
        public string payload;
    }
    /// <summary>
    /// The short field names are the JSON keys of the assignment, so renaming a field would stop it
    /// from being filled.
    /// </summary>
    [DataContract]
    public class selectiveTarget
    {
        [DataMember]
        public string so;
        [DataMember]
        public string msd;
        [DataMember]
        public string cv;
        [DataMember]
        public string bk;
        [DataMember]
        public string cff;
        [DataMember]
        public string usc;
        [DataMember]
        public string iscff;
        [DataMember]
        public string isusc;
    }


    /// <summary>
    /// Request body sent to the service, serialized as JSON by UserManagmentHelpers.AsJSON.
    /// </summary>
    [DataContract]
    public class SelectiveTargettingData
    {
        [DataMember]
        public string qbdtmajorversion;
        [DataMember]
        public string sku;
    }

    public class SelectiveTargetting
    {
        /// <summary>
        /// Outputs are always assigned, even after an exception, because the locals are copied out
        /// after the try. When the GUID is not stored, every output except companyGUID is an empty
        /// string.
        /// </summary>
        public static void selectiveTargetting(out string maxSkipDays, out string showOIIStatus, out string companyGUID, out string backButtonStatus,
            out string CFopenFreq, out string UserSkipCnt, out string IsCFUsage, out string IsUserSkipCnt)
        {
            String showOII = "";
            String maxSkipCnt = "";
            String cFileGuid = "";
            String backBtnStatus = "";
            String cfOpenFreq = "";
            String userskipCnt = "";
            String isCFUsage = "";
            String isUserSkipCnt = "";

            try
            {
                STFileParsing stParsing = new STFileParsing();
                cFileGuid = ProxyToQB.GetCompanyFileGuid();
                if (stParsing.checkifGUIDExists(cFileGuid))
                {
                    stParsing.readIXResponseFromFile(cFileGuid, ref showOII, ref maxSkipCnt, ref backBtnStatus, ref cfOpenFreq, ref userskipCnt, ref isCFUsage, ref isUserSkipCnt);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("selectiveTargetting.selectiveTargetting - Error occured while getting data from selective targetting: {0}", ex.Message));
            }

            showOIIStatus = showOII;
            maxSkipDays = maxSkipCnt;
            companyGUID = cFileGuid;
            backButtonStatus = backBtnStatus;
            CFopenFreq = cfOpenFreq;
            UserSkipCnt = userskipCnt;
            IsCFUsage = isCFUsage;
            IsUserSkipCnt = isUserSkipCnt;

        }

        /// <summary>
        /// async void, so it can be started without awaiting. The network request runs only when
        /// isIXPCallRequired reports that one is due for this company GUID.
        /// </summary>
        public static async void InitateSelectiveTargettingRequest()
        {

            try
            {
                STFileParsing stParsing = new STFileParsing();
                string companyGuid = ProxyToQB.GetCompanyFileGuid();
                bool iXPCallRequired = await stParsing.isIXPCallRequired(companyGuid);
                if (iXPCallRequired)
                {
                    await selectiveTargettingrequest();
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("selectiveTargetting.InitateSelectiveTargettingRequest - Error occured while getting data from selective targetting: {0}", ex.Message));
            }
        }

        public static async Task selectiveTargettingrequest()
        {
            // To get the meta data of QuickBooks
            string metadata = UserManagmentHelpers.getQBMetaData();

            // To get a new guid for every request with same company guid
            string journeyID = Guid.NewGuid().ToString();

            string url = "";
            string showOIIStatus = "";
            string maxSkipDays = "";
            string backButtonStatus = "";
            string companyGUID = "";
            string configVersion = "";
            string cFfOpenFreq = "";
            string userSkipCnt = "";
            string isCFUsage = "";
            string isUSCnt = "";
            string payload = "";
            try
            {
                SelectiveTargettingData targettingData = new SelectiveTargettingData();
                targettingData.qbdtmajorversion = ProxyToQB.GetQBMajorVersion().ToString();
                targettingData.sku = ProxyToQB.getQBSKU();

                payload = UserManagmentHelpers.AsJSON(targettingData);
                STFileParsing stparsing = new STFileParsing();

                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byteStream = encoding.GetBytes(payload);

                // A configured URL has the company GUID appended directly, so it must already end
                // where the GUID belongs. With no configured value, a fixed endpoint is used.
                string configuredUrl = ConfigEngine.Instance.GetValue("REALMMANAGEMENT", "SELECTIVE_TARGET_URL");
                string companyGuid = ProxyToQB.GetCompanyFileGuid();
                if (string.IsNullOrEmpty(configuredUrl))
                {
                    url = "https://edge.experimentation.example/api/v2/assignments/experiments/10887/users/" + companyGuid;
                }
                else
                {
                    url = configuredUrl + ProxyToQB.GetCompanyFileGuid();
                }

                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                // Timeout is in milliseconds, so this is 10 seconds. ContentLength must equal the
                // number of bytes written below.
                request.Timeout = 10000;
                request.Accept = "application/json";
                request.ContentType = "application/json";
                request.ContentLength = byteStream.Length;

                using (Stream newStream = await request.GetRequestStreamAsync())
                {
                    newStream.Write(byteStream, 0, byteStream.Length);
                }

                using (var response = request.GetResponse())
                {
                    string sResponse;
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        sResponse = streamReader.ReadToEnd();
                    }

                    // The response is unwrapped twice: first the envelope, then its payload
                    // string. A null envelope skips saving entirely.
                    selectiveTargetPayload assignmentPayload = UserManagmentHelpers.FromJSON<selectiveTargetPayload>(sResponse);
                    if (assignmentPayload != null)
                    {
                        selectiveTarget targetdata = UserManagmentHelpers.FromJSON<selectiveTarget>(assignmentPayload.payload);

                        if (targetdata != null)
                        {
                            showOIIStatus = targetdata.so;
                            maxSkipDays = targetdata.msd;
                            configVersion = targetdata.cv;
                            backButtonStatus = targetdata.bk;
                            cFfOpenFreq = targetdata.cff;
                            userSkipCnt = targetdata.usc;
                            isCFUsage = targetdata.iscff;
                            isUSCnt = targetdata.isusc;
                        }
                        if (companyGuid != null)
                        {
                            companyGUID = companyGuid;
                        }
                        // Runs whenever the envelope parsed, even if the inner payload did not; in
                        // that case empty strings are saved for the GUID. A null company GUID is
                        // saved as an empty string.
                        stparsing.updateIXResponseToFile(companyGUID, showOIIStatus, maxSkipDays, configVersion, backButtonStatus, cFfOpenFreq, userSkipCnt, 
                            isCFUsage, isUSCnt);
                    }
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("selectiveTargettingrequest - Error occured while getting data from selective targetting: {0}", ex.Message));
            }

        }

        /// <summary>
        /// These instance fields are evaluated each time a SelectiveTargetting object is
        /// constructed, which calls into ProxyToQB and generates a new GUID.
        /// </summary>
        private string realmId = ProxyToQB.GetRealmId();
        private string qbmetadata = UserManagmentHelpers.getQBMetaData();
        private string intuit_tid = Guid.NewGuid().ToString();
    }
}//namespace 
