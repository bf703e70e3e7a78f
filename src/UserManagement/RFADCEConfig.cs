/*
 * Decides whether the request-for-access flow may be shown and supplies its settings. Values come
 * from a configuration engine backed by built-in defaults, from an ini file, and from host
 * queries. Three static default maps (global, file-open/my-company, other point of need) are
 * copied on first use into three lazily filled static caches, and each typed getter reads one
 * cache by key and treats only the text "1" as true. The PreConditionChecks methods chain these
 * getters: global checks first, then RFAHelper.triggerSource picks the file-open/my-company or the
 * other-point-of-need checks, each split into admin and non-admin paths. Nearly every method
 * catches and logs its own exceptions and returns a default; the dispatch methods near the end and
 * ShowRFAForAnAlreadyInvitedUser have no handler of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ManagedCommon.Utils.Tracing;
using ManagedConfigEngine;
using System.Windows;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RealmMgmtManaged.UserManagement
{
    /// <summary>
    /// All members are static, so the three caches below are shared across every caller in the
    /// application domain. Code in this class fills a cache only while it is null and never sets
    /// one back to null.
    /// </summary>
    public class RFADCEConfig
    {
        /// <summary>
        /// Top-level section name. It is the first argument to every ConfigEngine read in the three
        /// Read...MAPValues methods, and it is also the ini section that
        /// PreConditionChecksToShowRFAFromGlobalConfig reads its ENABLED key from.
        /// </summary>
        static public string RFA_WORKFLOW = "RequestForAccessWorkflow";
        /// <summary>
        /// Second-level section under RFA_WORKFLOW, used only when the file-open/my-company cache
        /// is filled.
        /// </summary>
        static public string RFA_FileOpenMyCompany = "RFA_FileOpenMyCompany";
        /// <summary>
        /// Second-level section under RFA_WORKFLOW, used only when the other-point-of-need cache is
        /// filled.
        /// </summary>
        static public string RFA_OtherPON = "RFA_Other_PointOfNeed";
        /// <summary>
        /// Feature name passed to ProxyToQB.CanLaunchFeature in IsRFADiscoed. A false answer from
        /// that call hides the flow before any other precondition is checked.
        /// </summary>
        public static string FEATURE_OIIREALM = "OIIRealm";

        /// <summary>
        /// Defaults for the global keys. A default is stored in the cache whenever the engine gives
        /// back a null or empty value for that key. These keys are also the only ones the global
        /// cache ever holds, so a getter that asks for an unlisted key always gets an empty string.
        /// Flags are compared with the exact text "1". RFA_MIN_SLIPSTREAM must stay parseable by
        /// Convert.ToInt32, or the realm-health check returns false.
        /// </summary>
        static public Dictionary<string, string> RFA_DCE_GLOBAL_MAP = new Dictionary<string, string>
        {
            /* Global Configs */
            {"RFA_ENABLED",                     "1"},
            {"RFA_MIN_SLIPSTREAM",                      "3"},
            {"RFA_PREROA_URL",                  "https://downloads.example/oii/RFA/RFAPreROA.html"},
            {"RFA_SUCCESS_URL",                  "https://downloads.example/oii/RFA/RFA_Success_Scaling.html"},
            {"IIA_SUCCESS_URL",                  "https://downloads.example/oii/RFA/IIA_Success.html"},
            {"RFA_SERVICE_ENDPOINT",            "https://invite-api.example/v1/realm/requestForAccess"},
            {"RFA_VALIDATE_SERVICE_ENDPOINT",   "https://invite-api.example/v1/realm/rfa/validate"},
            {"RFA_IMPLICIT_INVITE_SHORT_TERM_FIX", "1"},
            {"RFA_V3_SCREEN_ENABLED",           "1"},
            {"RFA_V3_CONNECTED_URL",           "https://downloads.example/oii/RequestForAccessV3/Connected/RFAWindowV3.html"},
            {"RFA_V3_UNCONNECTED_URL",           "https://downloads.example/oii/RequestForAccessV3/Unconnected/RFAWindowV3.html"},
        };

        /// <summary>
        /// Defaults for the file-open and my-company triggers. The non-admin group repeats every
        /// admin key and adds enterprise, non-enterprise and role-mapper keys. With these defaults
        /// an admin passes every check here, while a non-admin is stopped at
        /// RFA_FOMC_NON_ADMIN_ENABLED = "0". In each group exactly one of the soft, hard and
        /// no-block flags is "1". Nothing enforces that, and the close-message getters prefer soft
        /// over no-block if both are set. The occurrence counts "7" and "14" are returned as
        /// unparsed text.
        /// </summary>
        static public Dictionary<string, string> RFA_DCE_FILEOPEN_MYCOMPANY_MAP = new Dictionary<string, string>
        {
            /* File Open Configs */
            {"RFA_FOMC_ENABLED",                                "1"},

            /* Admin Mode Configs */
            {"RFA_FOMC_ADMIN_ENABLED",                          "1"},
            {"RFA_FOMC_ADMIN_SHOWRFATOACCOUNTANT_AT_CF_OPEN",   "0"},
            {"RFA_FOMC_ADMIN_SOFT_BLOCK",                       "1"},
            {"RFA_FOMC_ADMIN_HARD_BLOCK",                       "0"},
            {"RFA_FOMC_ADMIN_NO_BLOCK",                         "0"},
            {"RFA_FOMC_ADMIN_SOFT_BLOCK_CLOSE_MESSAGE",         "\n" +
                                                                "\u0020We’ll remind you to sign in to Intuit Account after 7 days.\n" +
                                                                "\n" +
                                                                "\u0020To sign in anytime before, go to <b>Company > My Company</b> \n" +
                                                                "\u0020and select <b>Sign in</b>"},
            {"RFA_FOMC_ADMIN_NO_BLOCK_CLOSE_MESSAGE",           "\n" +
                                                                "\u0020We’ll remind you to sign in to Intuit Account after 7 days.\n" +
                                                                "\n" +
                                                                "\u0020To sign in anytime before, go to <b>Company > My Company</b> \n" +
                                                                "\u0020and select <b>Sign in</b>"},
            {"RFA_FOMC_ADMIN_OCCURRENCE_COUNT",                  "7"},
            {"RFA_FOMC_ADMIN_FILE_OPEN_ENABLED",                 "1"},
            {"RFA_FOMC_ADMIN_MY_COMPANY_ENABLED",                "1"},
            {"RFA_FOMC_ADMIN_SHOW_ROA_BACK_BUTTON",              "0"},
            {"RFA_FOMC_ADMIN_SHOWRFATOACCOUNTANT",              "1"},
            {"RFA_FOMC_ADMIN_PAYROLL_COMPANY",                  "1"},

            /* Non Admin Mode Configs */
            {"RFA_FOMC_NON_ADMIN_ENABLED",                      "0"},
            {"RFA_FOMC_NON_ADMIN_SHOWRFATOACCOUNTANT_AT_CF_OPEN","0"},
            {"RFA_FOMC_NON_ADMIN_SOFT_BLOCK",                   "1"},
            {"RFA_FOMC_NON_ADMIN_HARD_BLOCK",                   "0"},
            {"RFA_FOMC_NON_ADMIN_NO_BLOCK",                     "0"},
            {"RFA_FOMC_NON_ADMIN_SOFT_BLOCK_CLOSE_MESSAGE",     "\n" +
                                                                "\u0020We’ll remind you to sign in to Intuit Account after 14 days.\n" +
                                                                "\n" +
                                                                "\u0020To sign in anytime before, go to <b>Company > My Company</b> \n" +
                                                                "\u0020and select <b>Sign in</b>"},
            {"RFA_FOMC_NON_ADMIN_NO_BLOCK_CLOSE_MESSAGE",       "\n" +
                                                                "\u0020We’ll remind you to sign in to Intuit Account after 14 days.\n" +
                                                                "\n" +
                                                                "\u0020To sign in anytime before, go to <b>Company > My Company</b> \n" +
                                                                "\u0020and select <b>Sign in</b>"},
            {"RFA_FOMC_NON_ADMIN_OCCURRENCE_COUNT",              "14"},
            {"RFA_FOMC_NON_ADMIN_FILE_OPEN_ENABLED",             "0"},
            {"RFA_FOMC_NON_ADMIN_MY_COMPANY_ENABLED",            "0"},
            {"RFA_FOMC_NON_ADMIN_SHOW_ROA_BACK_BUTTON",          "0"},
            {"RFA_FOMC_NON_ADMIN_SHOWRFATOACCOUNTANT",          "0"},
            {"RFA_FOMC_NON_ADMIN_PAYROLL_COMPANY",              "0"},
            {"RFA_FOMC_NON_ADMIN_ENTERPRISE_ENABLED",           "0"},
            {"RFA_FOMC_NON_ADMIN_ENTERPRISE_PAYROLL_ENABLED",   "0"},
            {"RFA_FOMC_NON_ADMIN_NON_ENTERPRISE_ENABLED",       "0"},
            {"RFA_FOMC_NON_ADMIN_SYBASE_IUS_ROLE_MAPPER",       ""},
        };

        /// <summary>
        /// Defaults for every trigger other than file open and my company. The admin keys cover the
        /// enable flag, the pre-ROA cancel and close buttons, the ROA back button, and the
        /// accountant and payroll gates. The non-admin group adds enterprise, non-enterprise and
        /// role-mapper keys. Its role mapper defaults to empty, and the non-admin check rejects an
        /// empty mapping, so a non-admin needs a configured mapping as well as the enable flag.
        /// </summary>
        static public Dictionary<string, string> RFA_DCE_OTHER_PON_MAP = new Dictionary<string, string>
        {
            /* Other Point Of Need Configs */
            {"RFA_OTHER_PON_ENABLED",                           "1"},

            /* Admin Mode Configs */
            {"RFA_OTHER_PON_ADMIN_ENABLED",                     "1"},
            {"RFA_OTHER_PON_ADMIN_SHOW_CANCEL_BUTTON_PREROA",   "1"},
            {"RFA_OTHER_PON_ADMIN_SHOW_CLOSE_BUTTON_PREROA",    "1"},
            {"RFA_OTHER_PON_ADMIN_SHOW_ROA_BACK_BUTTON",        "0"},
            {"RFA_OTHER_PON_ADMIN_SHOWRFATOACCOUNTANT",        "1"},
            {"RFA_OTHER_PON_ADMIN_PAYROLL_COMPANY",            "1"},

            /* Non Admin Mode Configs */
            {"RFA_OTHER_PON_NON_ADMIN_ENABLED",                       "0"},
            {"RFA_OTHER_PON_NON_ADMIN_SHOW_CANCEL_BUTTON_PREROA",     "1"},
            {"RFA_OTHER_PON_NON_ADMIN_SHOW_CLOSE_BUTTON_PREROA",      "1"},
            {"RFA_OTHER_PON_NON_ADMIN_SHOW_ROA_BACK_BUTTON",          "0"},
            {"RFA_OTHER_PON_NON_ADMIN_SHOWRFATOACCOUNTANT",          "0"},
            {"RFA_OTHER_PON_NON_ADMIN_PAYROLL_COMPANY",              "0"},
            {"RFA_OTHER_PON_NON_ADMIN_ENTERPRISE_ENABLED",           "0"},
            {"RFA_OTHER_PON_NON_ADMIN_ENTERPRISE_PAYROLL_ENABLED",   "0"},
            {"RFA_OTHER_PON_NON_ADMIN_NON_ENTERPRISE_ENABLED",       "0"},
            {"RFA_OTHER_PON_NON_ADMIN_SYBASE_IUS_ROLE_MAPPER",       ""},
        };

        /// <summary>
        /// Global cache, null until first use. A partly filled dictionary is still non-null, so an
        /// exception midway through ReadRFA_DCE_GLOBAL_MAPValues leaves the remaining keys absent
        /// for as long as the cache lives. Their getters then return empty strings, and every flag
        /// read from them counts as false.
        /// </summary>
        static public Dictionary<string, string> RFADCEGlobalValues;
        /// <summary>
        /// File-open/my-company cache. It follows the same lazy, fill-once rule as the global cache
        /// and is filled by ReadRFA_DCE_FileOpen_MyCompany_MAPValues.
        /// </summary>
        static public Dictionary<string, string> RFADCEFileOpenMyCompanyValues;
        /// <summary>
        /// Other-point-of-need cache, filled once by ReadRFA_DCE_Other_PON_MAPValues under the same
        /// lazy rule.
        /// </summary>
        static public Dictionary<string, string> RFADCEOtherPONValues;

        /// <summary>
        /// Reads one value from an ini file in the data folder that FEATURESBRIDGE reports. It
        /// returns an empty string when the read reports no characters or when anything throws. Its
        /// only caller in this class treats empty as "not set" and falls back to the DCE switch, so
        /// an empty return must stay distinguishable from "0".
        /// </summary>
        public static string GetValueFromINI(string sectionKey, string paramKey)
        {
            string dceValue = string.Empty;
            // The capacity matches the 255 size argument passed in the call below; change both
            // together.
            StringBuilder strBufferReturned = new StringBuilder(255);
            string QB_data_folder = FEATURESBRIDGE.GetQBDataFolder();
            // This is plain concatenation, so the folder string must already end with a path
            // separator to name a file inside that folder.
            QB_data_folder += "qbw.ini";
            try
            {
                // Only a positive character count counts as a hit; zero leaves dceValue as the
                // empty string it started with.
                if (FEATURESBRIDGE.GetPrivateProfileString(sectionKey, paramKey, "", strBufferReturned, 255, QB_data_folder) > 0)
                {
                    dceValue = strBufferReturned.ToString();
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetValueFromINI Error: Message = " + ex.ToString());
            }
            return dceValue;
        }

        /// <summary>
        /// Returns true when the current SKU text contains "acct" or "accountant". Both tests use
        /// string.Contains, which is ordinal and case-sensitive. Any exception, including one from
        /// reading the SKU, is logged and the method returns false.
        /// </summary>
        public static bool CheckIfFlavorIsAccountant()
        {
            bool isFlavorAccountant = false;
            try
            {
                string currentSKu = Helper.GetCurrentSKU();
                // Two tests are needed because "accountant" does not contain "acct". For example,
                // "proacct" and "accountant2" both match, while "Accountant" matches neither.
                if(currentSKu.Contains("acct") || currentSKu.Contains("accountant"))
                {
                    isFlavorAccountant= true;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.CheckIfFlavorIsAccountant Error: Message = " + ex.ToString());
            }
            return isFlavorAccountant;
        }

        /// <summary>
        /// Same pattern as the accountant check, using the single case-sensitive substring "bel".
        /// Its result picks the enterprise branch in both non-admin precondition checks; any
        /// exception yields false, which sends those checks to the non-enterprise branch.
        /// </summary>
        public static bool CheckIfFlavorIsEnterprise()
        {
            bool isFlavorEnterprise = false;
            try
            {
                string currentSKu = Helper.GetCurrentSKU();
                if (currentSKu.Contains("bel"))
                {
                    isFlavorEnterprise = true;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.CheckIfFlavorIsEnterprise Error: Message = " + ex.ToString());
            }
            return isFlavorEnterprise;
        }

        /// <summary>
        /// The company file's realm counts as healthy if any of three tests passes, tried in order
        /// and each only while the earlier ones failed. First, the file's origin major version
        /// equals the running major version and its origin minor version is at least
        /// RFA_MIN_SLIPSTREAM. Second, a realm created date is recorded. Third, a realm reclaim
        /// date is recorded. Any exception, such as an unparseable slipstream value, is logged and
        /// leaves the result false, which hides the flow.
        /// </summary>
        public static bool CheckIfRealmIsHealthy()
        {
            bool isRealmHealthy = false;
            try
            {
                int minSlipstream = 0;
                // Makes sure the global cache exists before the slipstream value is taken from it.
                if (RFADCEGlobalValues == null)
                {
                    ReadRFA_DCE_GLOBAL_MAPValues(ref RFADCEGlobalValues);
                }
                // Convert.ToInt32 throws FormatException on empty or non-numeric text, which jumps
                // to the catch and returns false. With the default "3", the threshold is 3.
                minSlipstream = (Convert.ToInt32(RFADCEConfig.GetRFA_Min_SlipStream()));
                int CFVersion = ProxyToQB.GetQBMajorVersion();

                int originMajorVersion = 0;
                int originMinorVersion = 0;
                ProxyToQB.GetCFOriginVersion(ref originMajorVersion, ref originMinorVersion);
                // Worked example with a running major version of 30 and a minimum of 3: an origin
                // of 30.3 or 30.7 passes here. Origins of 30.2 or 29.9 fail and fall through to
                // the date checks.
                if (originMajorVersion == CFVersion && originMinorVersion >= minSlipstream)
                {
                    isRealmHealthy = true;
                }

                // A non-empty created date alone makes the realm healthy, whatever the version
                // numbers were.
                if(!isRealmHealthy)
                {
                    string RealmCreatedDate = string.Empty;
                    ProxyToQB.GetRealmCreatedDate(ref RealmCreatedDate);
                    if (!RealmCreatedDate.IsNullOrEmpty())
                    {
                        isRealmHealthy = true;
                    }
                }

                // The reclaim date is consulted only when both the version test and the
                // created-date test have failed.
                if (!isRealmHealthy)
                {
                    string RealmReclaimDate = string.Empty;
                    ProxyToQB.GetRealmReclaimDate(ref RealmReclaimDate);
                    if (!RealmReclaimDate.IsNullOrEmpty())
                    {
                        isRealmHealthy = true;
                    }
                }

                // Only the failing outcome is logged; a healthy realm produces no message here.
                if (!isRealmHealthy)
                {
                    ProxyToQB.LogMessage("UserManagement.CheckIfRealmIsHealthy: CF does not have healthy Realm");
                }

            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("UserManagement.CheckIfRealmIsHealthy Error: Message = " + ex.ToString());
            }
            return isRealmHealthy;
        }

        /* Function to get Value for key from RFA's DCE Config. Reads value from FFShared and FFSpecific both */
        public static string GetValueFromDCEConfig(string key, string defaultValue)
        {
            // A single-key lookup that bypasses the caches and the section names used everywhere
            // else. It calls the one-argument GetValue and substitutes defaultValue for a null or
            // empty result. If the engine throws, it logs a warning and also returns defaultValue.
            // Each call goes back to the engine, so repeated calls see changes that the cached
            // getters do not.
            string value = null;
            try
            {
                value = ConfigEngine.Instance.GetValue(key);

                if (String.IsNullOrEmpty(value))
                {
                    value = defaultValue;
                }
            }
            catch (Exception e)
            {
                TraceMessage.Warning("RFA: Exception:" + e.Message + " in reading key:" + key);
                value = defaultValue;
            }
            return value;
        }

        /* Function to read RFA DCE Global values from FFSharede and FFSpecific DCE Config. Reads value for all the Keys defined in RFA_DCE_GLOBAL_MAP */
        public static void ReadRFA_DCE_GLOBAL_MAPValues(ref Dictionary<string, string> RFADCEValues)
        {
            // Fills the given dictionary in place. If the reference is null, a new dictionary
            // replaces it, and through ref that new dictionary becomes the caller's field. Each
            // key of RFA_DCE_GLOBAL_MAP is looked up under the RFA_WORKFLOW section and stored
            // with the indexer, so calling this again overwrites entries instead of throwing on
            // duplicate keys.
            try
            {
                if (RFADCEValues == null)
                {
                    RFADCEValues = new Dictionary<string, string>();
                }
                foreach (KeyValuePair<string, string> entry in RFA_DCE_GLOBAL_MAP)
                {
                    string key = entry.Key;
                    string defaultValue = entry.Value;
                    string value = defaultValue;
                    value = ConfigEngine.Instance.GetValue(RFA_WORKFLOW, key);
                    // A null or empty configured value stores the map default instead. For
                    // example, a configured RFA_MIN_SLIPSTREAM of "5" is stored as "5", and an
                    // empty one stores "3".
                    RFADCEValues[entry.Key] = value.IsNullOrEmpty() ? entry.Value : value;
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop. Keys already stored stay, later keys stay absent,
                // and the lazy getters will not retry because the dictionary is no longer null.
                TraceMessage.Error("UserManagement.ReadRFA_DCE_GLOBAL_MAPValues Error: Message = " + ex.ToString());
            }
        }

        /* Function to read RFA DCE FileOpenMyCompany values from FFSharede and FFSpecific DCE Config. Reads value for all the Keys defined in
         RFA_DCE_FILEOPEN_MYCOMPANY_MAP */
        public static void ReadRFA_DCE_FileOpen_MyCompany_MAPValues(ref Dictionary<string, string> RFADCEFileOpenMyCompanyValues)
        {
            // Same fill as the global reader, except that each key sits under a two-level section
            // path: RFA_WORKFLOW, then RFA_FileOpenMyCompany. The parameter has the same name as
            // the static cache field and hides it inside this method. Callers in this class pass
            // that field by ref, so the assignment below still lands in the cache.
            try
            {
                if (RFADCEFileOpenMyCompanyValues == null)
                {
                    RFADCEFileOpenMyCompanyValues = new Dictionary<string, string>();
                }
                foreach (KeyValuePair<string, string> entry in RFA_DCE_FILEOPEN_MYCOMPANY_MAP)
                {
                    string key = entry.Key;
                    string defaultValue = entry.Value;
                    string value = defaultValue;
                    // Three-argument lookup: the workflow section, the point-of-need subsection,
                    // then the key.
                    value = ConfigEngine.Instance.GetValue(RFA_WORKFLOW, RFA_FileOpenMyCompany, key);
                    // As in the global reader, a null or empty engine value falls back to the map
                    // default. For example, an unset RFA_FOMC_ADMIN_OCCURRENCE_COUNT stores "7".
                    RFADCEFileOpenMyCompanyValues[entry.Key] = value.IsNullOrEmpty() ? entry.Value : value;
                }
            }
            catch (Exception ex)
            {
                // A throw midway leaves a partly filled, non-null cache that the lazy getters will
                // not refill.
                TraceMessage.Error("UserManagement.ReadRFA_DCE_FileOpen_MyCompany_MAPValues Error: Message = " + ex.ToString());
            }
        }

        /* Function to read RFA DCE Other PON values from FFSharede and FFSpecific DCE Config. Reads value for all the Keys defined in
         RFA_DCE_OTHER_PON_MAP */
        public static void ReadRFA_DCE_Other_PON_MAPValues(ref Dictionary<string, string> RFADCEOtherPONValues)
        {
            // Mirror of the file-open/my-company reader with RFA_OtherPON as the subsection. Its
            // parameter likewise hides the static field of the same name, and it is reached with
            // that field passed by ref.
            try
            {
                if (RFADCEOtherPONValues == null)
                {
                    RFADCEOtherPONValues = new Dictionary<string, string>();
                }
                foreach (KeyValuePair<string, string> entry in RFA_DCE_OTHER_PON_MAP)
                {
                    string key = entry.Key;
                    string defaultValue = entry.Value;
                    string value = defaultValue;
                    value = ConfigEngine.Instance.GetValue(RFA_WORKFLOW, RFA_OtherPON, key);
                    // An unset RFA_OTHER_PON_NON_ADMIN_SYBASE_IUS_ROLE_MAPPER stays as its empty
                    // default, and an empty mapping later blocks non-admins.
                    RFADCEOtherPONValues[entry.Key] = value.IsNullOrEmpty() ? entry.Value : value;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.ReadRFA_DCE_Other_PON_MAPValues Error: Message = " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns its result through the ref argument. The argument is cleared to empty first, so
        /// a missing key or a failure never leaves the caller's earlier value in place. The cache
        /// is filled on first use. An absent key yields empty, which every boolean getter turns
        /// into false.
        /// </summary>
        public static void GetRFA_DCE_GLOBAL_Value(string key, ref string value)
        {
            value = string.Empty;
            try
            {
                if (RFADCEGlobalValues == null)
                {
                    ReadRFA_DCE_GLOBAL_MAPValues(ref RFADCEGlobalValues);
                }
                    
                // ContainsKey guards the indexer, which would throw KeyNotFoundException for an
                // absent key.
                if (RFADCEGlobalValues.ContainsKey(key))
                {
                    value = RFADCEGlobalValues[key];
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFA_DCE_GLOBAL_Value Error: Message = " + ex.ToString());
            }
        }

        /// <summary>
        /// Same contract as the global getter, applied to the file-open/my-company cache: the ref
        /// value is cleared first, the cache is loaded lazily, and an absent key returns empty.
        /// </summary>
        public static void GetRFA_DCE_FileOpen_MyCompany_Value(string key, ref string value)
        {
            value = string.Empty;
            try
            {
                if (RFADCEFileOpenMyCompanyValues == null)
                {
                    ReadRFA_DCE_FileOpen_MyCompany_MAPValues(ref RFADCEFileOpenMyCompanyValues);
                }

                if (RFADCEFileOpenMyCompanyValues.ContainsKey(key))
                {
                    value = RFADCEFileOpenMyCompanyValues[key];
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFA_DCE_FileOpen_MyCompany_Value Error: Message = " + ex.ToString());
            }
        }

        /// <summary>
        /// Same contract as the other two getters, applied to the other-point-of-need cache.
        /// </summary>
        public static void GetRFA_DCE_Other_PON_Value(string key, ref string value)
        {
            value = string.Empty;
            try
            {
                if (RFADCEOtherPONValues == null)
                {
                    ReadRFA_DCE_Other_PON_MAPValues(ref RFADCEOtherPONValues);
                }

                if (RFADCEOtherPONValues.ContainsKey(key))
                {
                    value = RFADCEOtherPONValues[key];
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFA_DCE_Other_PON_Value Error: Message = " + ex.ToString());
            }
        }

        /// <summary>
        /// The master DCE switch. It returns true only when RFA_ENABLED is exactly "1"; values such
        /// as "true", " 1" or an empty string all give false. The global precondition check
        /// consults it only when the ini file has no ENABLED value.
        /// </summary>
        public static bool IsRFAGlobalSwitchEnabled()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_GLOBAL_Value("RFA_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;              
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsOnlyRFAEnabled: RFA_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsOnlyRFAEnabled Error: Message = " + ex.ToString());
            }

            return isEnabled;
        } 
        #region Generic DCE getters

        /// <summary>
        /// This flag starts at true, unlike the others, but the assignment below replaces it with
        /// the "1" comparison. True therefore survives only if something throws before that line.
        /// When the flag is "1", ShowRFAForAnAlreadyInvitedUser turns away a user who already has
        /// an invite.
        /// </summary>
        public static bool IsRFAImplicitInviteShortTermFixEnabled()
        {
            bool isEnabled = true;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_GLOBAL_Value("RFA_IMPLICIT_INVITE_SHORT_TERM_FIX", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAImplicitInviteShortTermFixEnabled: RFA_IMPLICIT_INVITE_SHORT_TERM_FIX DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAImplicitInviteShortTermFixEnabled Error: Message = " + ex.ToString());
            }
            return isEnabled;
        }

        /// <summary>
        /// Returns the inverse of CanLaunchFeature for FEATURE_OIIREALM, so true means the feature
        /// may not launch and the flow must be hidden. If the query throws, shouldShowRFA keeps its
        /// initial true and the method reports "not discoed", leaving the decision to the remaining
        /// checks.
        /// </summary>
        public static bool IsRFADiscoed()
        {
            bool shouldShowRFA = true;
            try
            {
                shouldShowRFA = ProxyToQB.CanLaunchFeature(FEATURE_OIIREALM, true);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("IsRFADiscoed : Exception is reading Disco Manager.: Message = " + ex.ToString());
            }
            return !shouldShowRFA;
        }

        /// <summary>
        /// Returns the slipstream threshold as text. CheckIfRealmIsHealthy parses it, so an empty
        /// result becomes a FormatException there and the realm is judged unhealthy.
        /// </summary>
        public static string GetRFA_Min_SlipStream()
        {
            string value = string.Empty;
            try
            {
                GetRFA_DCE_GLOBAL_Value("RFA_MIN_SLIPSTREAM", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFA_Min_SlipStream Error: Message = " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Returns the configured pre-ROA page address. It falls back to the map default when the
        /// engine has no value, and returns empty only when the cache lacks the key.
        /// </summary>
        public static string GetRFA_PREROA_URL()
        {
            string value = string.Empty;
            try
            {
                GetRFA_DCE_GLOBAL_Value("RFA_PREROA_URL", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFA_PREROA_URL Error: Message = " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Returns the success page address for this flow. It comes from the global cache and
        /// follows the same fallback rules as the other global getters.
        /// </summary>
        public static string GetRFA_SUCCESS_URL()
        {
            string value = string.Empty;
            try
            {
                GetRFA_DCE_GLOBAL_Value("RFA_SUCCESS_URL", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFA_SUCCESS_URL Error: Message = " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Returns the success page address stored under IIA_SUCCESS_URL. It is kept in the same
        /// global cache and falls back the same way.
        /// </summary>
        public static string GetIIA_SUCCESS_URL()
        {
            string value = string.Empty;
            try
            {
                GetRFA_DCE_GLOBAL_Value("IIA_SUCCESS_URL", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetIIA_SUCCESS_URL Error: Message = " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Returns the service endpoint read from the global cache. The text is returned as stored
        /// and not checked in any way.
        /// </summary>
        public static string GetRFAServiceEndpoint()
        {
            string value = string.Empty;
            try
            {
                GetRFA_DCE_GLOBAL_Value("RFA_SERVICE_ENDPOINT", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFAServiceEndpoint Error: Message = " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Returns the validate endpoint. Like the other global string getters, a missing key gives
        /// an empty string rather than an exception.
        /// </summary>
        public static string GetValidateAPIServiceEndpoint()
        {
            string value = string.Empty;
            try
            {
                GetRFA_DCE_GLOBAL_Value("RFA_VALIDATE_SERVICE_ENDPOINT", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetValidateAPIServiceEndpoint Error: Message = " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Top-level gate for both the file-open and my-company triggers.
        /// PreConditionChecksToShowRFAFromFOMCConfig reads it before splitting into admin and
        /// non-admin paths; "0" stops both paths.
        /// </summary>
        public static bool IsRFAFOMCEnabled()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAFileOpenEnabled: RFA_FILE_OPEN_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAFOMCEnabled Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        #endregion

        #region Admin flow getters

        /// <summary>
        /// First admin gate at file open and my company. It defaults to "1", so admins continue on
        /// to the accountant and payroll checks.
        /// </summary>
        public static bool IsRFAEnabledAtFOMCForAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledAtFOMCForAdmin: RFA_FOMC_ADMIN_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledAtFOMCForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Read only through IsRFAEnabledOnCFOpenForAccountantSku. Its default "0" keeps it off for
        /// admins unless configuration sets it.
        /// </summary>
        public static bool IsRFAEnabledOnCFOpenInAccountantSkuForAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_SHOWRFATOACCOUNTANT_AT_CF_OPEN", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledOnCFOpenInAccountantSkuForAdmin: RFA_FOMC_ADMIN_SHOWRFATOACCOUNTANT_AT_CF_OPEN DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledOnCFOpenInAccountantSkuForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Soft-block flag for admins. Its value also decides which close message the admin
        /// close-message getter returns, and that getter tests it before the no-block flag.
        /// </summary>
        public static bool IsSoftBlockEnabledForAdminAtFOMC()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_SOFT_BLOCK", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsSoftBlockEnabledForAdminAtFOMC: RFA_FOMC_ADMIN_SOFT_BLOCK DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsSoftBlockEnabledForAdminAtFOMC Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Hard-block flag for admins, default "0". No close message is tied to it, so when only
        /// this flag is "1" the admin close message is empty.
        /// </summary>
        public static bool IsHardBlockEnabledForAdminAtFOMC()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_HARD_BLOCK", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsHardBlockEnabledForAdminAtFOMC: RFA_FOMC_ADMIN_HARD_BLOCK DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsHardBlockEnabledForAdminAtFOMC Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// No-block flag for admins. It picks the no-block close message only when the soft-block
        /// flag is not "1".
        /// </summary>
        public static bool IsNoBlockEnabledForAdminAtFOMC()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_NO_BLOCK", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsNoBlockEnabledForAdminAtFOMC: RFA_FOMC_ADMIN_NO_BLOCK DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsNoBlockEnabledForAdminAtFOMC Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Chooses the admin close message by block mode, testing soft block before no block. With
        /// the defaults (soft = "1") it returns the soft-block text. When neither flag is "1", for
        /// example in hard-block mode, the result stays empty.
        /// </summary>
        public static string GetCloseMessageForSybaseAdminAtFOMC()
        {
            string value = string.Empty;

            try
            {
                if (IsSoftBlockEnabledForAdminAtFOMC())
                {
                    GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_SOFT_BLOCK_CLOSE_MESSAGE", ref value);
                }
                else if (IsNoBlockEnabledForAdminAtFOMC())
                {
                    GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_NO_BLOCK_CLOSE_MESSAGE", ref value);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetCloseMessageForSybaseAdminAtFOMC Error: Message = " + ex.ToString());
            }

            return value;
        }

        /// <summary>
        /// Returns the admin occurrence count as text, "7" by default. Callers must parse it and
        /// should expect an empty string if the key is missing.
        /// </summary>
        public static string GetRFAOccurrenceCountAtFOForAdmin()
        {
            string value = string.Empty;
            try
            {

                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_OCCURRENCE_COUNT", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFAOccurrenceCountAtFOForAdmin Error: Message = " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Admin flag for the company-file-open trigger; IsRFAEnabledOnCFOpen uses it when the user
        /// is an admin.
        /// </summary>
        public static bool IsRFAEnabledAtFileOpenForAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_FILE_OPEN_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledAtFileOpenForAdmin: RFA_FOMC_ADMIN_FILE_OPEN_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledAtFileOpenForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Admin flag for the my-company trigger; IsRFAEnabledAtMyCompany uses it when the user is
        /// an admin.
        /// </summary>
        public static bool IsRFAEnabledAtMyCompanyForAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_MY_COMPANY_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledAtMyCompanyForAdmin: RFA_MY_COMPANY_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledAtMyCompanyForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Its default is "0", and it logs when the flag is on rather than off.
        /// </summary>
        public static bool IsShowROABackButtonEnabledAtFOMCForAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_SHOW_ROA_BACK_BUTTON", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowROABackButtonEnabledAtFOMCForAdmin: RFA_FOMC_ADMIN_SHOW_ROA_BACK_BUTTON DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowROABackButtonEnabledAtFOMCForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Consulted only for accountant SKUs in the admin check. A value other than "1" then
        /// blocks admins at file open and my company.
        /// </summary>
        public static bool IsShowRFAToAccountantEnabledAtFOMCForAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_SHOWRFATOACCOUNTANT", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAToAccountantEnabledAtFOMCForAdmin: RFA_FOMC_ADMIN_SHOWRFATOACCOUNTANT DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAToAccountantEnabledAtFOMCForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Consulted only when Helper.IsPayrollEnabled() is true in the admin check. Any value but
        /// "1" then blocks the admin.
        /// </summary>
        public static bool IsShowRFAToPayrollEnabledCFAtFOMCForAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_ADMIN_PAYROLL_COMPANY", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAToPayrollEnabledCFAtFOMCForAdmin: RFA_FOMC_ADMIN_PAYROLL_COMPANY DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAToPayrollEnabledCFAtFOMCForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        #endregion

        #region Non Admin flow getters

        /// <summary>
        /// First non-admin gate at file open and my company. Its default "0" ends the non-admin
        /// checks before the invite, SKU and role lookups.
        /// </summary>
        public static bool IsRFAEnabledAtFOMCForNonAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledAtFOMCForNonAdmin: RFA_FOMC_NON_ADMIN_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledAtFOMCForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-admin counterpart of the accountant company-file-open flag, default "0". It is read
        /// only through IsRFAEnabledOnCFOpenForAccountantSku.
        /// </summary>
        public static bool IsRFAEnabledOnCFOpenInAccountantSkuForNonAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_SHOWRFATOACCOUNTANT_AT_CF_OPEN", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledOnCFOpenInAccountantSkuForNonAdmin: RFA_FOMC_NON_ADMIN_SHOWRFATOACCOUNTANT_AT_CF_OPEN DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledOnCFOpenInAccountantSkuForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-admin soft-block flag. It is tested before the no-block flag when the non-admin
        /// close message is chosen.
        /// </summary>
        public static bool IsSoftBlockEnabledForNonAdminAtFOMC()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_SOFT_BLOCK", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsSoftBlockEnabledForNonAdminAtFOMC: RFA_FOMC_ADMIN_SOFT_BLOCK DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsSoftBlockEnabledForNonAdminAtFOMC Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-admin hard-block flag. Like the admin one, it has no close message of its own.
        /// </summary>
        public static bool IsHardBlockEnabledForNonAdminAtFOMC()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_HARD_BLOCK", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsHardBlockEnabledForNonAdminAtFOMC: RFA_FOMC_NON_ADMIN_HARD_BLOCK DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsHardBlockEnabledForNonAdminAtFOMC Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-admin no-block flag. It picks the no-block message only when soft block is not "1".
        /// </summary>
        public static bool IsNoBlockEnabledForNonAdminAtFOMC()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_NO_BLOCK", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsNoBlockEnabledForNonAdminAtFOMC: RFA_FOMC_NON_ADMIN_NO_BLOCK DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsNoBlockEnabledForNonAdminAtFOMC Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Same selection as the admin version but with the non-admin keys. With the defaults it
        /// returns the soft-block text that mentions 14 days; with neither soft nor no-block set,
        /// it returns empty.
        /// </summary>
        public static string GetCloseMessageForSybaseNonAdminAtFOMC()
        {
            string value = string.Empty;

            try
            {
                if (IsSoftBlockEnabledForNonAdminAtFOMC())
                {
                    GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_SOFT_BLOCK_CLOSE_MESSAGE", ref value);
                }
                else if (IsNoBlockEnabledForNonAdminAtFOMC())
                {
                    GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_NO_BLOCK_CLOSE_MESSAGE", ref value);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetCloseMessageForSybaseNonAdminAtFOMC Error: Message = " + ex.ToString());
            }

            return value;
        }

        /// <summary>
        /// Returns the non-admin occurrence count as text, "14" by default. Parsing is left to the
        /// caller.
        /// </summary>
        public static string GetRFAOccurrenceCountAtFOForNonAdmin()
        {
            string value = string.Empty;
            try
            {
                
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_OCCURRENCE_COUNT", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFAOccurrenceCountAtFOForNonAdmin Error: Message = " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Non-admin flag for the company-file-open trigger, default "0". IsRFAEnabledOnCFOpen
        /// reads it for non-admins.
        /// </summary>
        public static bool IsRFAEnabledAtFileOpenForNonAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_FILE_OPEN_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledAtFileOpenForNonAdmin: RFA_FOMC_NON_ADMIN_FILE_OPEN_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledAtFileOpenForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-admin flag for the my-company trigger, default "0". IsRFAEnabledAtMyCompany reads it
        /// for non-admins.
        /// </summary>
        public static bool IsRFAEnabledAtMyCompanyForNonAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_MY_COMPANY_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledAtMyCompanyForNonAdmin: RFA_FOMC_NON_ADMIN_MY_COMPANY_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledAtMyCompanyForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-admin ROA back-button flag, read by IsShowROABackButtonEnabled when the trigger is
        /// FileOpen or MyCompany.
        /// </summary>
        public static bool IsShowROABackButtonEnabledAtFOMCForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_SHOW_ROA_BACK_BUTTON", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowROABackButtonEnabledAtFOMCForNonAdmin: RFA_FOMC_NON_ADMIN_SHOW_ROA_BACK_BUTTON DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowROABackButtonEnabledAtFOMCForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Accountant gate for non-admins. Both branches of the non-admin check read it, but only
        /// for accountant SKUs.
        /// </summary>
        public static bool IsShowRFAToAccountantEnabledAtFOMCForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_SHOWRFATOACCOUNTANT", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAToAccountantEnabledAtFOMCForNonAdmin: RFA_FOMC_NON_ADMIN_SHOWRFATOACCOUNTANT DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAToAccountantEnabledAtFOMCForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Payroll gate for non-admins. Only the non-enterprise branch of the non-admin check reads
        /// it; enterprise SKUs use the enterprise-payroll flag instead.
        /// </summary>
        public static bool IsShowRFAToPayrollEnabledCFAtFOMCForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_PAYROLL_COMPANY", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAToPayrollEnabledCFAtFOMCForNonAdmin: RFA_FOMC_NON_ADMIN_PAYROLL_COMPANY DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAToPayrollEnabledCFAtFOMCForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Enterprise gate for non-admins, checked first in the enterprise branch. Its default "0"
        /// blocks every non-admin on an enterprise SKU unless configured.
        /// </summary>
        public static bool IsShowRFAInEnterpriseSkuAtFOMCForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_ENTERPRISE_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAInEnterpriseSkuAtFOMCForNonAdmin: RFA_FOMC_NON_ADMIN_ENTERPRISE_ENABLED DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAInEnterpriseSkuAtFOMCForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Applies to every SKU that is not enterprise. With its default "0", non-admins on those
        /// SKUs are blocked before the accountant and payroll checks are reached.
        /// </summary>
        public static bool IsShowRFAInNonEnterpriseSkuAtFOMCForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_NON_ENTERPRISE_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAInNonEnterpriseSkuAtFOMCForNonAdmin: RFA_FOMC_NON_ADMIN_NON_ENTERPRISE_ENABLED DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAInNonEnterpriseSkuAtFOMCForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Payroll gate used only in the enterprise branch. It is read only when
        /// Helper.IsPayrollEnabled() is true.
        /// </summary>
        public static bool IsShowRFAInEnterprisePayrollEnabledCFAtFOMCForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_ENTERPRISE_PAYROLL_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAInEnterprisePayrollEnabledCFAtFOMCForNonAdmin: RFA_FOMC_NON_ADMIN_ENTERPRISE_PAYROLL_ENABLED DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAInEnterprisePayrollEnabledCFAtFOMCForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Returns the configured role mapping text for non-admins, which is empty by default. An
        /// empty value makes the non-admin check fail. A non-empty value is passed unchanged to
        /// FEATURESBRIDGE.CheckEligibilityOfNonAdminUserForRFA.
        /// </summary>
        public static string GetSybaseIUSRoleMappingAtFOMCForNonAdmin()
        {
            string value = string.Empty;
            try
            {

                GetRFA_DCE_FileOpen_MyCompany_Value("RFA_FOMC_NON_ADMIN_SYBASE_IUS_ROLE_MAPPER", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetSybaseIUSRoleMappingAtFOMCForNonAdmin Error: Message = " + ex.ToString());
            }
            return value;
        }

        #endregion

        #region Other Point Of Need getters

        /// <summary>
        /// Top-level gate for every trigger other than file open and my company. It is read before
        /// the admin/non-admin split.
        /// </summary>
        public static bool IsRFAOtherPONEnabled()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAOtherPONEnabled: RFA_OTHER_PON_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAOtherPONEnabled Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// First admin gate for the other points of need, default "1".
        /// </summary>
        public static bool IsRFAEnabledAtOtherPONForAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_ADMIN_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledAtOtherPONForAdmin: RFA_OTHER_PON_ADMIN_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledAtOtherPONForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Admin pre-ROA cancel-button flag. It is read only through
        /// IsShowCancelButtonPreRoaEnabled and plays no part in the show/hide decision.
        /// </summary>
        public static bool IsShowCancelButtonInRFAPreRoaIsEnabledAtOtherPONForAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_ADMIN_SHOW_CANCEL_BUTTON_PREROA", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowCancelButtonInRFAPreRoaIsEnabledAtOtherPONForAdmin: RFA_OTHER_PON_ADMIN_SHOW_CANCEL_BUTTON_PREROA DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowCancelButtonInRFAPreRoaIsEnabledAtOtherPONForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Admin pre-ROA close-button flag. IsShowCloseButtonPreRoaEnabled reads it for admins
        /// whatever the trigger source.
        /// </summary>
        public static bool IsShowCloseButtonInRFAPreRoaIsEnabledAtOtherPONForAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_ADMIN_SHOW_CLOSE_BUTTON_PREROA", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowCloseButtonInRFAPreRoaIsEnabledAtOtherPONForAdmin: RFA_OTHER_PON_ADMIN_SHOW_CLOSE_BUTTON_PREROA DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowCloseButtonInRFAPreRoaIsEnabledAtOtherPONForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Admin ROA back-button flag for other triggers. It defaults to "0" and logs only when it
        /// is on.
        /// </summary>
        public static bool IsShowROABackButtonEnabledAtOtherPONForAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_ADMIN_SHOW_ROA_BACK_BUTTON", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowROABackButtonEnabledAtOtherPONForAdmin: RFA_OTHER_PON_ADMIN_SHOW_ROA_BACK_BUTTON DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowROABackButtonEnabledAtOtherPONForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Accountant gate in the admin check for other points of need, read only for accountant
        /// SKUs.
        /// </summary>
        public static bool IsShowRFAToAccountantEnabledAtOtherPONForAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_ADMIN_SHOWRFATOACCOUNTANT", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAToAccountantEnabledAtOtherPONForAdmin: RFA_FOMC_ADMIN_SHOWRFATOACCOUNTANT DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAToAccountantEnabledAtOtherPONForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Payroll gate in the admin check for other points of need, read only for payroll-enabled
        /// files.
        /// </summary>
        public static bool IsShowRFAToPayrollEnabledCFAtOtherPONForAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_ADMIN_PAYROLL_COMPANY", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAToPayrollEnabledCFAtOtherPONForAdmin: RFA_OTHER_PON_ADMIN_PAYROLL_COMPANY DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAToPayrollEnabledCFAtOtherPONForAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// First non-admin gate for other points of need. Its default "0" stops the non-admin path
        /// before any role lookup.
        /// </summary>
        public static bool IsRFAEnabledAtOtherPONForNonAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsRFAEnabledAtOtherPONForNonAdmin: RFA_OTHER_PON_NON_ADMIN_ENABLED DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAEnabledAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-admin pre-ROA cancel-button flag. It only shapes the screen and does not affect the
        /// precondition result.
        /// </summary>
        public static bool IsShowCancelButtonInRFAPreRoaIsEnabledAtOtherPONForNonAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_SHOW_CANCEL_BUTTON_PREROA", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowCancelButtonInRFAPreRoaIsEnabledAtOtherPONForNonAdmin: RFA_OTHER_PON_ADMIN_SHOW_CANCEL_BUTTON_PREROA DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowCancelButtonInRFAPreRoaIsEnabledAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-admin pre-ROA close-button flag, read through IsShowCloseButtonPreRoaEnabled.
        /// </summary>
        public static bool IsShowCloseButtonInRFAPreRoaIsEnabledAtOtherPONForNonAdmin()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_SHOW_CLOSE_BUTTON_PREROA", ref value);
                isEnabled = (value == "1") ? true : false;
                if (!isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowCloseButtonInRFAPreRoaIsEnabledAtOtherPONForNonAdmin: RFA_OTHER_PON_ADMIN_SHOW_CLOSE_BUTTON_PREROA DCE flag is marked as disabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowCloseButtonInRFAPreRoaIsEnabledAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-admin ROA back-button flag for other triggers, default "0".
        /// </summary>
        public static bool IsShowROABackButtonEnabledAtOtherPONForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_SHOW_ROA_BACK_BUTTON", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowROABackButtonEnabledAtOtherPONForNonAdmin: RFA_OTHER_PON_NON_ADMIN_SHOW_ROA_BACK_BUTTON DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowROABackButtonEnabledAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Accountant gate read in both branches of the other-point-of-need non-admin check.
        /// </summary>
        public static bool IsShowRFAToAccountantEnabledAtOtherPONForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_SHOWRFATOACCOUNTANT", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAToAccountantEnabledAtOtherPONForNonAdmin: RFA_OTHER_PON_NON_ADMIN_SHOWRFATOACCOUNTANT DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAToAccountantEnabledAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Payroll gate read only in the non-enterprise branch of the other-point-of-need non-admin
        /// check.
        /// </summary>
        public static bool IsShowRFAToPayrollEnabledCFAtOtherPONForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_PAYROLL_COMPANY", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAToPayrollEnabledCFAtOtherPONForNonAdmin: RFA_OTHER_PON_NON_ADMIN_PAYROLL_COMPANY DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAToPayrollEnabledCFAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Enterprise gate for non-admins at other points of need, default "0".
        /// </summary>
        public static bool IsShowRFAInEnterpriseSkuAtOtherPONForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_ENTERPRISE_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAInEnterpriseSkuAtOtherPONForNonAdmin: RFA_OTHER_PON_NON_ADMIN_ENTERPRISE_ENABLED DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAInEnterpriseSkuAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Non-enterprise gate for non-admins at other points of need. It is read for every
        /// non-enterprise SKU.
        /// </summary>
        public static bool IsShowRFAInNonEnterpriseSkuAtOtherPONForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_NON_ENTERPRISE_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAInNonEnterpriseSkuAtOtherPONForNonAdmin: RFA_OTHER_PON_NON_ADMIN_ENTERPRISE_ENABLED DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAInNonEnterpriseSkuAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Enterprise payroll gate, read only inside the enterprise branch and only for
        /// payroll-enabled files.
        /// </summary>
        public static bool IsShowRFAInEnterprisePayrollEnabledCFAtOtherPONForNonAdmin()
        {
            bool isEnabled = false;
            try
            {
                string value = string.Empty;
                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_ENTERPRISE_PAYROLL_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                if (isEnabled)
                {
                    TraceMessage.Info("UserManagement.IsShowRFAInEnterprisePayrollEnabledCFAtOtherPONForNonAdmin: RFA_OTHER_PON_NON_ADMIN_ENTERPRISE_PAYROLL_ENABLED DCE flag is marked as enabled");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsShowRFAInEnterprisePayrollEnabledCFAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Role mapping for non-admins at other points of need. Empty by default, and an empty
        /// value blocks the non-admin path.
        /// </summary>
        public static string GetSybaseIUSRoleMappingAtOtherPONForNonAdmin()
        {
            string value = string.Empty;
            try
            {

                GetRFA_DCE_Other_PON_Value("RFA_OTHER_PON_NON_ADMIN_SYBASE_IUS_ROLE_MAPPER", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetSybaseIUSRoleMappingAtOtherPONForNonAdmin Error: Message = " + ex.ToString());
            }
            return value;
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Global gate, checked in this order. First, the feature-launch check returns false at
        /// once. Second, the ini ENABLED value or the DCE master switch. Third, trial products are
        /// refused. Last, realm health. Each later step runs only while the result is still true.
        /// The ini value overrides the DCE switch when present.
        /// </summary>
        public static bool PreConditionChecksToShowRFAFromGlobalConfig()
        {
            bool shouldShowRFA = true;
            try
            {
                // Loads the global cache up front so that the DCE reads below all come from a
                // single fill.
                if (RFADCEGlobalValues == null)
                {
                    ReadRFA_DCE_GLOBAL_MAPValues(ref RFADCEGlobalValues);
                }
                // This check runs first and returns directly, skipping the ini, trial and realm
                // checks along with their log lines.
                if (IsRFADiscoed())
                {
                    return false;
                }
                else
                {
                    // How the ini value is read: empty defers to RFA_ENABLED, "0" disables the
                    // flow, and any other text, such as "1" or "yes", leaves shouldShowRFA true
                    // without consulting the DCE switch.
                    string strEnabled = GetValueFromINI(RFA_WORKFLOW, "ENABLED");
                    if (string.IsNullOrEmpty(strEnabled))
                    {
                        shouldShowRFA = IsRFAGlobalSwitchEnabled();
                    }
                    else if (strEnabled == "0")
                    {
                        shouldShowRFA = false;
                    }

                    ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromGlobalConfig:Entering Trial check");

                    // A trial product always hides the flow; the && skips the trial query once the
                    // result is already false.
                    if (shouldShowRFA && ProxyToQB.IsTrial())
                    {
                        shouldShowRFA = false;
                        if (!shouldShowRFA)
                        {
                            ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromConfig: Its a Trial sku");
                        }
                    }

                    ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromGlobalConfig: Entering Healthy Realm check");
                    // Realm health is checked last, and the && skips its several host calls when
                    // an earlier step has already failed.
                    if (shouldShowRFA && (!CheckIfRealmIsHealthy()))
                    {
                        shouldShowRFA = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the method returns whatever shouldShowRFA held at that moment,
                // which may still be true.
                ProxyToQB.LogErrorMessage("UserManagement.PreConditionChecksToShowRFAFromGlobalConfig Error: Message = " + ex.ToString());
            }

            return shouldShowRFA;
        }

        /// <summary>
        /// Gate for the file-open and my-company triggers. RFA_FOMC_ENABLED must be "1", and then
        /// admins and non-admins take separate checks. The two ref strings go only to the non-admin
        /// path, which may fill them with the user's eligible roles. For admins they keep whatever
        /// the caller passed in.
        /// </summary>
        public static bool PreConditionChecksToShowRFAFromFOMCConfig(ref String strUserIUSRolesForRFA, ref String strUserSybaseRolesForRFA)
        {
            bool shouldShowRFA = true;
            try
            {
                // Fills the file-open/my-company cache before the flag reads below; each getter
                // would otherwise trigger the same lazy load.
                if (RFADCEFileOpenMyCompanyValues == null)
                {
                    ReadRFA_DCE_FileOpen_MyCompany_MAPValues(ref RFADCEFileOpenMyCompanyValues);
                }

                shouldShowRFA = IsRFAFOMCEnabled();
                if (shouldShowRFA)
                {
                    if (ProxyToQB.IsAdminUser())
                    {
                        shouldShowRFA = PreConditionChecksToShowRFAFromFOMCConfigForAdmin();
                    }
                    else 
                    {
                        shouldShowRFA = PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin(ref strUserIUSRolesForRFA, ref strUserSybaseRolesForRFA);
                    }
                }                         
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfig Error: Message = " + ex.ToString());
            }

            return shouldShowRFA;
        }

        /// <summary>
        /// Admin chain: the enable flag, then the accountant flag for accountant SKUs, then the
        /// payroll flag for payroll-enabled files. Each later test runs only while the result is
        /// still true. With the defaults every admin flag is "1", so an admin passes on any SKU.
        /// </summary>
        public static bool PreConditionChecksToShowRFAFromFOMCConfigForAdmin()
        {
            bool shouldShowRFAInFileOpen = true;
            try
            {
                if (RFADCEFileOpenMyCompanyValues == null)
                {
                    ReadRFA_DCE_FileOpen_MyCompany_MAPValues(ref RFADCEFileOpenMyCompanyValues);
                }

                
                shouldShowRFAInFileOpen = IsRFAEnabledAtFOMCForAdmin();
                
                if (shouldShowRFAInFileOpen && CheckIfFlavorIsAccountant())
                {
                    shouldShowRFAInFileOpen = IsShowRFAToAccountantEnabledAtFOMCForAdmin();
                    if (!shouldShowRFAInFileOpen)
                    {
                        ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForAdmin: RFA is disabled for accountant sku in admin mode");
                    }
                }

                // The payroll test sits outside the accountant block, so it applies to accountant
                // and non-accountant SKUs alike.
                ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromConfig: Entering Payroll check");
                if (shouldShowRFAInFileOpen && Helper.IsPayrollEnabled())
                {
                    shouldShowRFAInFileOpen = IsShowRFAToPayrollEnabledCFAtFOMCForAdmin();
                    if (!shouldShowRFAInFileOpen)
                    {
                        ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForAdmin: RFA is disabled for payroll enabled CFs in admin mode");
                    }
                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForAdmin Error: Message = " + ex.ToString());
            }
            return shouldShowRFAInFileOpen;
        }

        /// <summary>
        /// Non-admin chain: the enable flag, then the already-invited check, then SKU-specific
        /// flags, then role eligibility. The two ref strings are written only by the eligibility
        /// call at the end. On every earlier exit they keep the caller's values. Any exception is
        /// logged and the method returns the result reached so far.
        /// </summary>
        public static bool PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin(ref String strUserIUSRolesForRFA, ref String strUserSybaseRolesForRFA)
        {
            bool shouldShowRFAInFileOpen = true;
            try
            {
                if (RFADCEFileOpenMyCompanyValues == null)
                {
                    ReadRFA_DCE_FileOpen_MyCompany_MAPValues(ref RFADCEFileOpenMyCompanyValues);
                }


                shouldShowRFAInFileOpen = IsRFAEnabledAtFOMCForNonAdmin();

                // A user who was already invited is dropped here when the implicit-invite fix flag
                // is "1", before any SKU flag is read.
                if(shouldShowRFAInFileOpen && !ShowRFAForAnAlreadyInvitedUser())
                {
                    shouldShowRFAInFileOpen = false;
                }

                // Enterprise SKUs check the enterprise flag, then enterprise-payroll for payroll
                // files, then accountant. The plain non-admin payroll flag is never read in this
                // branch.
                if (shouldShowRFAInFileOpen && CheckIfFlavorIsEnterprise())
                {
                    shouldShowRFAInFileOpen = IsShowRFAInEnterpriseSkuAtFOMCForNonAdmin();
                    if (!shouldShowRFAInFileOpen)
                    {
                        ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin: RFA is disabled for enterprise sku in non-admin mode");
                    }

                    if (shouldShowRFAInFileOpen && Helper.IsPayrollEnabled())
                    {
                        shouldShowRFAInFileOpen = IsShowRFAInEnterprisePayrollEnabledCFAtFOMCForNonAdmin();
                        if (!shouldShowRFAInFileOpen)
                        {
                            ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin: RFA is disabled for enterprise payroll enabled CF in non-admin mode");
                        }
                    }

                    if (shouldShowRFAInFileOpen && CheckIfFlavorIsAccountant())
                    {
                        shouldShowRFAInFileOpen = IsShowRFAToAccountantEnabledAtFOMCForNonAdmin();
                        if (!shouldShowRFAInFileOpen)
                        {
                            ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin: RFA is disabled for accountant sku in admin mode");
                        }
                    }
                }
                else
                {
                    // Non-enterprise SKUs, and also users already refused above, land here. The
                    // guard keeps a refusal from being turned back into true by the non-enterprise
                    // flag.
                    if (shouldShowRFAInFileOpen)
                    {
                        shouldShowRFAInFileOpen = IsShowRFAInNonEnterpriseSkuAtFOMCForNonAdmin();
                    }
                   
                    if (shouldShowRFAInFileOpen && CheckIfFlavorIsAccountant())
                    {
                        shouldShowRFAInFileOpen = IsShowRFAToAccountantEnabledAtFOMCForNonAdmin();
                        if (!shouldShowRFAInFileOpen)
                        {
                            ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin: RFA is disabled for accountant sku in admin mode");
                        }
                    }

                    ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin: Entering Payroll check");
                    // This branch uses the plain payroll flag. For example, a non-enterprise
                    // payroll file passes only if RFA_FOMC_NON_ADMIN_PAYROLL_COMPANY is "1".
                    if (shouldShowRFAInFileOpen && Helper.IsPayrollEnabled())
                    {
                        shouldShowRFAInFileOpen = IsShowRFAToPayrollEnabledCFAtFOMCForNonAdmin();
                        if (!shouldShowRFAInFileOpen)
                        {
                            ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin: RFA is disabled for payroll enabled CFs in admin mode");
                        }
                    }
                }

                // Last step for a user still allowed. An empty role mapping blocks. Otherwise the
                // eligibility call fills the two ref strings, and the user is blocked only when
                // both come back empty. For example, empty IUS roles alongside a non-empty second
                // role string still passes.
                if(shouldShowRFAInFileOpen)
                {
                    if(GetSybaseIUSRoleMappingAtFOMCForNonAdmin().IsNullOrEmpty())
                    {
                        shouldShowRFAInFileOpen = false;
                    }
                    else
                    {
                        // The mapping getter is called a second time here; both calls read the
                        // same cached value.
                        FEATURESBRIDGE.CheckEligibilityOfNonAdminUserForRFA(GetSybaseIUSRoleMappingAtFOMCForNonAdmin(), ref strUserIUSRolesForRFA, ref strUserSybaseRolesForRFA);
                        if (strUserIUSRolesForRFA.IsNullOrEmpty() &&  strUserSybaseRolesForRFA.IsNullOrEmpty())
                        {
                            shouldShowRFAInFileOpen = false;
                        }
                    }
                    

                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin Error: Message = " + ex.ToString());
            }
            return shouldShowRFAInFileOpen;
        }

        /// <summary>
        /// Gate for every trigger other than file open and my company. It has the same structure as
        /// the file-open/my-company gate but reads RFA_OTHER_PON_ENABLED and the
        /// other-point-of-need checks. The ref strings are again forwarded only to the non-admin
        /// path.
        /// </summary>
        public static bool PreConditionChecksToShowRFAFromOtherPONConfig(ref String strUserIUSRolesForRFA, ref String strUserSybaseRolesForRFA)
        {
            bool shouldShowRFA = true;
            try
            {
                if (RFADCEOtherPONValues == null)
                {
                    ReadRFA_DCE_Other_PON_MAPValues(ref RFADCEOtherPONValues);
                }

                shouldShowRFA = IsRFAOtherPONEnabled();
                if (shouldShowRFA)
                {
                    if (ProxyToQB.IsAdminUser())
                    {
                        shouldShowRFA = PreConditionChecksToShowRFAFromOtherPONConfigForAdmin();
                    }
                    else
                    {
                        shouldShowRFA = PreConditionChecksToShowRFAFromOtherPONConfigForNonAdmin(ref strUserIUSRolesForRFA, ref strUserSybaseRolesForRFA);
                    }
                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("UserManagement.PreConditionChecksToShowRFAFromOtherPONConfig Error: Message = " + ex.ToString());
            }

            return shouldShowRFA;
        }

        /// <summary>
        /// Same admin chain as at file open and my company: enable, then accountant, then payroll,
        /// reading the other-point-of-need keys. The defaults are all "1", so admins pass.
        /// </summary>
        public static bool PreConditionChecksToShowRFAFromOtherPONConfigForAdmin()
        {
            bool shouldShowRFAInFileOpen = true;
            try
            {
                if (RFADCEOtherPONValues == null)
                {
                    ReadRFA_DCE_Other_PON_MAPValues(ref RFADCEOtherPONValues);
                }
                

                shouldShowRFAInFileOpen = IsRFAEnabledAtOtherPONForAdmin();

                if (shouldShowRFAInFileOpen && CheckIfFlavorIsAccountant())
                {
                    shouldShowRFAInFileOpen = IsShowRFAToAccountantEnabledAtOtherPONForAdmin();
                    if (!shouldShowRFAInFileOpen)
                    {
                        ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromOtherPONConfigForAdmin: RFA is disabled for accountant sku in admin mode");
                    }
                }

                ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromConfig: Entering Payroll check");
                // As in the file-open admin check, the payroll test applies whether or not the SKU
                // is an accountant flavor.
                if (shouldShowRFAInFileOpen && Helper.IsPayrollEnabled())
                {
                    shouldShowRFAInFileOpen = IsShowRFAToPayrollEnabledCFAtOtherPONForAdmin();
                    if (!shouldShowRFAInFileOpen)
                    {
                        ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromOtherPONConfigForAdmin: RFA is disabled for payroll enabled CFs in admin mode");
                    }
                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForAdmin Error: Message = " + ex.ToString());
            }
            return shouldShowRFAInFileOpen;
        }

        /// <summary>
        /// Same sequence as the file-open/my-company non-admin check: enable flag, already-invited
        /// check, SKU branch, role eligibility. Every flag and the role mapping come from the
        /// other-point-of-need cache instead.
        /// </summary>
        public static bool PreConditionChecksToShowRFAFromOtherPONConfigForNonAdmin(ref String strUserIUSRolesForRFA, ref String strUserSybaseRolesForRFA)
        {
            bool shouldShowRFAInFileOpen = true;
            try
            {
                if (RFADCEOtherPONValues == null)
                {
                    ReadRFA_DCE_Other_PON_MAPValues(ref RFADCEOtherPONValues);
                }


                shouldShowRFAInFileOpen = IsRFAEnabledAtOtherPONForNonAdmin();

                // The same invite rule applies at every point of need, and it reads the shared
                // global fix flag.
                if (shouldShowRFAInFileOpen && !ShowRFAForAnAlreadyInvitedUser())
                {
                    shouldShowRFAInFileOpen = false;
                }

                // Enterprise branch: the enterprise flag, then enterprise payroll for payroll
                // files, then accountant. The plain payroll flag is not read here.
                if (shouldShowRFAInFileOpen && CheckIfFlavorIsEnterprise())
                {
                    shouldShowRFAInFileOpen = IsShowRFAInEnterpriseSkuAtOtherPONForNonAdmin();
                    if (!shouldShowRFAInFileOpen)
                    {
                        ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromOtherPONConfigForNonAdmin: RFA is disabled for enterprise sku in non-admin mode");
                    }

                    if (shouldShowRFAInFileOpen && Helper.IsPayrollEnabled())
                    {
                        shouldShowRFAInFileOpen = IsShowRFAInEnterprisePayrollEnabledCFAtOtherPONForNonAdmin();
                        if (!shouldShowRFAInFileOpen)
                        {
                            ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromOtherPONConfigForNonAdmin: RFA is disabled for enterprise payroll enabled CF in non-admin mode");
                        }
                    }

                    if (shouldShowRFAInFileOpen && CheckIfFlavorIsAccountant())
                    {
                        shouldShowRFAInFileOpen = IsShowRFAToAccountantEnabledAtOtherPONForNonAdmin();
                        if (!shouldShowRFAInFileOpen)
                        {
                            ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromOtherPONConfigForNonAdmin: RFA is disabled for accountant sku in admin mode");
                        }
                    }
                }
                else
                {
                    // Non-enterprise branch. The guard stops an earlier refusal from being
                    // overwritten by the non-enterprise flag.
                    if (shouldShowRFAInFileOpen)
                    {
                        shouldShowRFAInFileOpen = IsShowRFAInNonEnterpriseSkuAtOtherPONForNonAdmin();
                    }

                    if (shouldShowRFAInFileOpen && CheckIfFlavorIsAccountant())
                    {
                        shouldShowRFAInFileOpen = IsShowRFAToAccountantEnabledAtOtherPONForNonAdmin();
                        if (!shouldShowRFAInFileOpen)
                        {
                            ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromOtherPONConfigForNonAdmin: RFA is disabled for accountant sku in admin mode");
                        }
                    }

                    ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromOtherPONConfigForNonAdmin: Entering Payroll check");
                    if (shouldShowRFAInFileOpen && Helper.IsPayrollEnabled())
                    {
                        shouldShowRFAInFileOpen = IsShowRFAToPayrollEnabledCFAtOtherPONForNonAdmin();
                        if (!shouldShowRFAInFileOpen)
                        {
                            ProxyToQB.LogMessage("UserManagement.PreConditionChecksToShowRFAFromOtherPONConfigForNonAdmin: RFA is disabled for payroll enabled CFs in admin mode");
                        }
                    }
                }

                // An empty mapping blocks. Otherwise both role strings must not come back empty
                // from the eligibility call. Only this call writes to the ref arguments.
                if (shouldShowRFAInFileOpen)
                {
                    if (GetSybaseIUSRoleMappingAtOtherPONForNonAdmin().IsNullOrEmpty())
                    {
                        shouldShowRFAInFileOpen = false;
                    }
                    else
                    {
                        FEATURESBRIDGE.CheckEligibilityOfNonAdminUserForRFA(GetSybaseIUSRoleMappingAtOtherPONForNonAdmin(), ref strUserIUSRolesForRFA, ref strUserSybaseRolesForRFA);
                        if (strUserIUSRolesForRFA.IsNullOrEmpty() && strUserSybaseRolesForRFA.IsNullOrEmpty())
                        {
                            shouldShowRFAInFileOpen = false;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("UserManagement.PreConditionChecksToShowRFAFromFOMCConfigForNonAdmin Error: Message = " + ex.ToString());
            }
            return shouldShowRFAInFileOpen;
        }

        /// <summary>
        /// Entry point. Global checks run first. Then RFAHelper.triggerSource picks the
        /// file-open/my-company checks for FileOpen or MyCompany, and the other-point-of-need
        /// checks for every other value. triggerSource must be set before this call, since it is
        /// read here and not passed in. The ref strings are handed unchanged to whichever branch
        /// runs.
        /// </summary>
        public static bool PreConditionChecksToShowRFAFromConfig(ref String strUserIUSRolesForRFA, ref String strUserSybaseRolesForRFA)
        {
            bool shouldShowRFA = true;
            try
            {
                shouldShowRFA = PreConditionChecksToShowRFAFromGlobalConfig();
                if (shouldShowRFA)
                {
                    // Any trigger value other than FileOpen or MyCompany, including ones added to
                    // PointOfNeed later, falls to the other-point-of-need checks.
                    if (RFAHelper.triggerSource == PointOfNeed.FileOpen || RFAHelper.triggerSource == PointOfNeed.MyCompany)
                    {
                        shouldShowRFA = PreConditionChecksToShowRFAFromFOMCConfig(ref strUserIUSRolesForRFA, ref strUserSybaseRolesForRFA);
                    }
                    else
                    {
                        shouldShowRFA = PreConditionChecksToShowRFAFromOtherPONConfig(ref strUserIUSRolesForRFA, ref strUserSybaseRolesForRFA);
                    }
                }               
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("UserManagement.PreConditionChecksToShowRFA Error: Message = " + ex.ToString());
            }

            return shouldShowRFA;
        }

        /// <summary>
        /// From here on, dispatchers choose the admin or non-admin getter by
        /// ProxyToQB.IsAdminUser(). They have no exception handler, so a throw from that call
        /// reaches the caller, while the getters they call handle their own errors.
        /// </summary>
        public static bool IsRFAEnabledOnCFOpenForAccountantSku()
        {
            bool isEnabled = false;
            if (ProxyToQB.IsAdminUser())
            {
                isEnabled = IsRFAEnabledOnCFOpenInAccountantSkuForAdmin();
            }
            else
            {
                isEnabled = IsRFAEnabledOnCFOpenInAccountantSkuForNonAdmin();
            }
            return isEnabled;
        }

        /// <summary>
        /// Picks the company-file-open flag for the current user type. With the defaults, admins
        /// get true and non-admins get false.
        /// </summary>
        public static bool IsRFAEnabledOnCFOpen()
        {
            bool isEnabled = false;
            if (ProxyToQB.IsAdminUser())
            {
                isEnabled = IsRFAEnabledAtFileOpenForAdmin();
            }
            else
            {
                isEnabled = IsRFAEnabledAtFileOpenForNonAdmin();
            }
            return isEnabled;
        }

        /// <summary>
        /// Picks the my-company flag for the current user type, with the same defaults as the
        /// file-open dispatcher.
        /// </summary>
        public static bool IsRFAEnabledAtMyCompany()
        {
            bool isEnabled = false;
            if (ProxyToQB.IsAdminUser())
            {
                isEnabled = IsRFAEnabledAtMyCompanyForAdmin();
            }
            else
            {
                isEnabled = IsRFAEnabledAtMyCompanyForNonAdmin();
            }
            return isEnabled;
        }

        /// <summary>
        /// Hard-block mode always reads the file-open/my-company keys, whatever the trigger source.
        /// With the defaults it is false for both user types.
        /// </summary>
        public static bool IsHardBlockEnabled()
        {
            bool isEnabled = false;
            if (ProxyToQB.IsAdminUser())
            {
                isEnabled = IsHardBlockEnabledForAdminAtFOMC();
            }
            else
            {
                isEnabled = IsHardBlockEnabledForNonAdminAtFOMC();
            }
            return isEnabled;
        }

        /// <summary>
        /// Soft-block mode reads only the file-open/my-company keys. With the defaults it is true
        /// for both user types.
        /// </summary>
        public static bool IsSoftBlockEnabled()
        {
            bool isEnabled = false;
            if (ProxyToQB.IsAdminUser())
            {
                isEnabled = IsSoftBlockEnabledForAdminAtFOMC();
            }
            else
            {
                isEnabled = IsSoftBlockEnabledForNonAdminAtFOMC();
            }
            return isEnabled;
        }

        /// <summary>
        /// No-block mode reads only the file-open/my-company keys, default false for both user
        /// types.
        /// </summary>
        public static bool IsNoBlockEnabled()
        {
            bool isEnabled = false;
            if (ProxyToQB.IsAdminUser())
            {
                isEnabled = IsNoBlockEnabledForAdminAtFOMC();
            }
            else
            {
                isEnabled = IsNoBlockEnabledForNonAdminAtFOMC();
            }
            return isEnabled;
        }

        /// <summary>
        /// Always reads the other-point-of-need keys, even when the trigger was FileOpen or
        /// MyCompany.
        /// </summary>
        public static bool IsShowCloseButtonPreRoaEnabled()
        {
            bool isEnabled = false;
            if (ProxyToQB.IsAdminUser())
            {
                isEnabled = IsShowCloseButtonInRFAPreRoaIsEnabledAtOtherPONForAdmin();
            }
            else
            {
                isEnabled = IsShowCloseButtonInRFAPreRoaIsEnabledAtOtherPONForNonAdmin();
            }
            return isEnabled;
        }

        /// <summary>
        /// Returns the block-mode close message for the current user type. It is empty when neither
        /// soft nor no-block is on.
        /// </summary>
        public static string GetCloseMessage()
        {
            string value = "";

            if (ProxyToQB.IsAdminUser())
            {
                value = GetCloseMessageForSybaseAdminAtFOMC();
            }
            else
            {
               value = GetCloseMessageForSybaseNonAdminAtFOMC();
            }
            return value;
        }

        /// <summary>
        /// The only dispatcher that also branches on the trigger source. It selects one of four
        /// flags from user type × trigger, all of which default to "0".
        /// </summary>
        public static bool IsShowROABackButtonEnabled()
        {
            bool isEnabled = false;
            if (ProxyToQB.IsAdminUser())
            {
                if (RFAHelper.triggerSource == PointOfNeed.FileOpen || RFAHelper.triggerSource == PointOfNeed.MyCompany)
                {
                    isEnabled = IsShowROABackButtonEnabledAtFOMCForAdmin();
                }
                else
                {
                    isEnabled = IsShowROABackButtonEnabledAtOtherPONForAdmin();
                }
            }
            else
            {
                if (RFAHelper.triggerSource == PointOfNeed.FileOpen || RFAHelper.triggerSource == PointOfNeed.MyCompany)
                {
                    isEnabled = IsShowROABackButtonEnabledAtFOMCForNonAdmin();
                }
                else
                {
                    isEnabled = IsShowROABackButtonEnabledAtOtherPONForNonAdmin();
                }
                
            }
            return isEnabled;
        }

        /// <summary>
        /// Like the close-button dispatcher, this reads only the other-point-of-need keys, whatever
        /// the trigger.
        /// </summary>
        public static bool IsShowCancelButtonPreRoaEnabled()
        {
            bool isEnabled = false;
            if (ProxyToQB.IsAdminUser())
            {
                isEnabled = IsShowCancelButtonInRFAPreRoaIsEnabledAtOtherPONForAdmin();
            }
            else
            {
                isEnabled = IsShowCancelButtonInRFAPreRoaIsEnabledAtOtherPONForNonAdmin();
            }
            return isEnabled;
        }

        /// <summary>
        /// Returns false only when an invite was already sent for the current user and the
        /// implicit-invite fix flag is "1". The &amp;&amp; reads the flag only after the invite
        /// check is true. There is no handler here: a throw is caught by the calling non-admin
        /// check, which then returns the value it held at that point.
        /// </summary>
        public static bool ShowRFAForAnAlreadyInvitedUser()
        {
            bool showRFA = true;
            if(FEATURESBRIDGE.HasInviteBeenSentForCurrentSybaseUser() && IsRFAImplicitInviteShortTermFixEnabled())
            {
                showRFA = false;
            }
            return showRFA;
        }

        /// <summary>
        /// Same "1" test as the other global flags. It logs the outcome on every call, whether the
        /// flag is on or off.
        /// </summary>
        public static bool IsRFAV3ScreenEnabled()
        {
            bool isEnabled = false;

            try
            {
                string value = string.Empty;
                GetRFA_DCE_GLOBAL_Value("RFA_V3_SCREEN_ENABLED", ref value);
                isEnabled = (value == "1") ? true : false;
                TraceMessage.Info("UserManagement.IsRFAV3ScreenEnabled: RFA_V3_SCREEN_ENABLED DCE flag is status:" + isEnabled.ToString());
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.IsRFAV3ScreenEnabled Error: Message = " + ex.ToString());
            }

            return isEnabled;
        }

        /// <summary>
        /// Returns the V3 page address for the connected case, from the global cache with the usual
        /// default fallback.
        /// </summary>
        public static string GetRFAScreenConnectedV3URL()
        {
            string value = string.Empty;
            try
            {
                GetRFA_DCE_GLOBAL_Value("RFA_V3_CONNECTED_URL", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFAScreenConnectedV3URL Error: Message = " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Returns the V3 page address for the unconnected case. A missing key gives an empty
        /// string, which the caller must handle.
        /// </summary>
        public static string GetRFAScreenUnConnectedV3URL()
        {
            string value = string.Empty;
            try
            {
                GetRFA_DCE_GLOBAL_Value("RFA_V3_UNCONNECTED_URL", ref value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("UserManagement.GetRFAScreenUnConnectedV3URL Error: Message = " + ex.ToString());
            }
            return value;
        }
        #endregion
    }
}
