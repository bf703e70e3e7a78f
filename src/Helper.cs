/*
 * Keeps shared static state and helpers for an account sign-in and setup flow: config-driven
 * flags, skip and reminder counters, user-facing message text, and two fixed-width "fact" strings
 * used for tracking. In each fact string, one or two character positions record one event.
 * UpdateFactsForTracking and UpdateUserFactsForTracking load their buffer from a stored preference
 * when it is empty, then overwrite positions through SetValuesInFactsString or
 * SetValuesInFactsString2Chars. WriteFactsToDB and WriteUserFactsToDB persist the buffer and clear
 * it, so the next update reloads it from storage. Most other methods wrap native or config-engine
 * calls, log any exception and return a default.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Security.Cryptography;
using System.Text;
using ManagedCommon;
using ManagedCommon.Utils;
using ROAHelper;
using RealmMgmtManaged.UserManagement;

namespace RealmMgmtManaged
{
    public class Helper
    {
        /// <summary>
        /// Cached result of CheckIfSkipForNowIsExhausted. If the native call there throws, this
        /// keeps its earlier value and that earlier value is returned.
        /// </summary>
        public static bool isSkipButtonbBlocked = false;
        /// <summary>
        /// Starts true and is overwritten by ShowBackBackButtonStatus. When the native call throws,
        /// that method returns whatever this field last held.
        /// </summary>
        public static bool isBackButtonHardBlockDisabled = true;
        public static bool IsEnableSomeOneElse = true;
        /// <summary>
        /// Compared case-sensitively against the section-name constants below by
        /// GetIfPreroaRoaV3IsEnabledForAll and CheckIfPreroaV3EnabledForAccountantSKU to decide
        /// whether the V3 screens may apply.
        /// </summary>
        public static string SourceWorkflow = "";
        public static string RMOptionsSourceWorkflow = "";
        public static bool ShowRFA = false;
        /// <summary>
        /// Days already skipped. The value -1 (userHasSurpassedLimitedDate) is a sentinel that
        /// getAdminRemainingDaysforSkip returns as-is instead of subtracting it from the total.
        /// </summary>
        public static int noOfDaysUserHasSkipped = 0;
        public static bool IsLimitedSkipEnabledforAdmin = true;
        /// <summary>
        /// When true, both message builders use the pending-setup text instead of the countdown
        /// text. SetOIICFUsageSKipCount also increments and records the stored skip counter. In the
        /// two-argument returnDisplayMessageforAdmin, isPreRoaV3Enabled is checked before this
        /// flag.
        /// </summary>
        public static bool IsSoftBlockCountEnabled = false;

        public static bool ShowPreROAScreen = false;

        /// <summary>
        /// Entry points of the flow. Nothing in this class reads the enum, so any mapping to the
        /// section-name strings lives with its callers.
        /// </summary>
        public enum CurrentExecutionFlow
        {
            OIIADDUSER,
            OIIFILEOPEN,
            MYCOMPANY,
            CRM,
            PAYROLLDD,
            APPSHELL
        };

        public enum CurrentWorkflow
        {
            defaultvalue,
            AttachEnabled,
            AttachNotEnabled,
            Accountant
        };

        /// <summary>
        /// These numbers identify events; they are not positions in the fact string.
        /// UpdateFactsForTracking maps each handled member to a position and a code. Paired members
        /// such as the NOTSHOWN/SHOWN or MYSELF/SOMEONEELSE variants share one position, written as
        /// '1' or '2'. A later update to either member of a pair overwrites the earlier one.
        /// </summary>
        public enum OIIFactsFields
        {
            OII_FACTS_INITIALIZE_FLAGS = 0,
            OII_FACTS_CFCREATE_FOR_MYSELF = 1,
            OII_FACTS_CFCREATE_FOR_SOMEONEELSE = 2,
            OII_FACTS_OPEN_CF_ADD_USER_FOR_MYSELF = 3,
            OII_FACTS_OPEN_CF_ADD_USER_FOR_SOMEONEELSE = 4,
            OII_FACTS_CREATE_COMP_ROA_NOTSHOWN = 5,
            OII_FACTS_CREATE_COMP_ROA_SHOWN = 6,
            OII_FACTS_PRE_FILEOPEN_PREROA_NOTSHOWN = 7,
            OII_FACTS_PRE_FILEOPEN_PREROA_SHOWN = 8,
            OII_FACTS_PRE_ADDUSER_PREROA_NOTSHOWN = 9,
            OII_FACTS_PRE_ADDUSER_PREROA_SHOWN = 10,
            OII_FACTS_EXPRESS_START = 11,
            OII_FACTS_ADVANCED_START = 12,
            OII_FACTS_OII_REMAININGSKIP_DAYS = 13,
            OII_FACTS_OII_NONADMIN_SKIP_COUNT = 14,
            OII_FACTS_OII_NONADMIN_SKIPPED = 15,
            OII_FACTS_OII_ADMIN_CLOSED = 16,
            OII_FACTS_OII_REALMCREATED = 17,
            OII_FACTS_OII_NTTF = 18,
            OII_FACTS_OII_UPGRADED_CF = 19,
            OII_FACTS_OII_UPDATED_CF = 20,
            OII_FACTS_OII_ADMIN_SKIPPED = 21,
            OII_FACTS_OII_REALM_CREATED_QB_VER = 22,
            OII_FACTS_OII_UPGRDED_UPDTED_FROM_VER = 23,
            OII_FACTS_OII_REALM_SIGNUP_FLOW = 24,
            OII_FACTS_RRC_FILEOPEN_PREROA_SHOWN = 25,
            OII_FACTS_RRC_FILEOPEN_PREROA_NOTSHOWN = 26,
            OII_FACTS_RRC_IMADMIN_SELECTED = 27,
            OII_FACTS_RRC_IMNOTADMIN_SELECTED = 28,
            OII_FACTS_RRC_PREROA_WINDOW_CLOSED = 29,
            OII_FACTS_RRC_ROA_WINDOW_CLOSED = 30,
            OII_FACTS_RRC_PREROA_IAMADMINTHATSNOTMYEMAIL_CLICK = 31,
            OII_FACTS_RRC_ROA_IAMADMINTHATSNOTMYEMAIL_CLICK = 32,
            OII_FACTS_RRC_ROA_BACKBTN_CLICK = 33,
            OII_FACTS_OII_BACK_BUTTON_CLICK = 34,
            OII_FACTS_OII_BACK_BUTTON_HARD_BLOCKED = 35,
            OII_FACTS_OII_BACK_BUTTON_HARD_BLOCKED_WINDOW_CLOSE = 36,
            OII_FACTS_USER_SAW_PREROA_AT_FILEOPEN = 37,
            OII_FACTS_USER_SAW_PREROA_AT_MYCOMPANY = 38,
            OII_FACTS_USER_SAW_PREROA_AT_ADDUSER = 39,
            OII_FACTS_USER_SAW_PREROA_AT_APPSHELL = 40,
            OII_FACTS_IAMNOT_ADMIN_USED_AFTERBLOCK = 41,
            OII_FACTS_REMIND_MEOPTION_USED = 42,
            OII_FACTS_BACK_BUTTON_USED = 43,
            OII_FACTS_USER_CLOSED_WINDOW_WHENROAIS_SHOWN = 44
        };

        /// <summary>
        /// Numbers here are also not positions. For example, OII_FACTS_RELOGIN_SIGNED (2) is
        /// written at position 3, because OII_FACTS_RELOGIN_SKIPPED takes positions 1 and 2. Values
        /// 11 to 13 are absent because OII_FACTS_REALMRECLAIM_MMA_EMAILSENT occupies positions 12
        /// and 13.
        /// </summary>
        public enum OIIUserFactsFields
        {
            OII_FACTS_RELOGIN_SHOWN = 0,
            OII_FACTS_RELOGIN_SKIPPED = 1,
            OII_FACTS_RELOGIN_SIGNED = 2,
            OII_FACTS_RELOGIN_EXPIRED = 3,
            OII_FACTS_RELOGIN_HASCONNECTED = 4,
            OII_FACTS_IAMNOTADMIN_FLOWSHOWN = 5,
            OII_FACTS_IAMNOTADMIN_CURRENTFLOW = 6,
            OII_FACTS_IAMNOTADMIN_EMAILSENT_COUNT = 7,
            OII_FACTS_IAMNOTADMIN_BLOCKSTATE = 8,
            OII_FACTS_IAMNOTADMIN_FLOWCOMPLETED = 9,
            OII_FACTS_REALMRECLAIM_MMA_EMAILSENT = 10,
            OII_FACTS_RRC_HYDRATEDNONHYDRATEDFLAG = 14,
            OII_FACTS_ACTIVE_MMA_RMGMTFLAG = 15,
            OII_FACTS_ADD_USER_ROA_SHOWN = 16,
            OII_FACTS_ADD_USER_ROA_CLOSED_MANUALLY = 17,
            OII_FACTS_ADD_USER_MMA_LOGGEDIN = 18,
            OII_FACTS_PREROA_VERSION = 19,
            OII_FACTS_PREROA_CONNECTED_WORKFLOW = 20,
            OII_FACTS_TSHEETS_WEBCONNECTOR_INTEGRATED = 21,
            OII_FACTS_USERSKIP_COUNT = 22,
            OII_FACTS_RCLEANUP_PRECONT_SATISIFIED = 23,
            OII_FACTS_RCLEANUP_CONNECTED_NONCONNNECTED = 24,
            OII_FACTS_RESETREVAMP_FLOW = 25,
            OII_FACTS_RESETREVAMP_SUCCESS = 26,
            OII_FACTS_RESETREVAMP_CONNECTED_ROA_SHOWN = 27,
            OII_FACTS_RESETREVAMP_CONNECTED_SHORTCUT_USED = 28,
            OII_FACTS_RESETREVAMP_CONNECTED_MMACA_VERIFIED = 29,
            OII_FACTS_RESET_REALM_RESTORATION = 30,
            OII_FACTS_PREROA_V3_ADM_SFTBLOCK_SHOWN = 31,
            OII_FACTS_PREROA_V3_EMAIL_REMINDER_EXHAUSTED = 32
        };

        public static bool CanWindowClose = false;

        //DCE Values for SkipLoginScreen
        public static int SomeElseMaxSkipCount = 4;
        /// <summary>
        /// Like SomeElseMaxSkipCount above it, this and the next three fields are overwritten
        /// through ref parameters by ReadDCEValues. The initializers only hold until the first
        /// read.
        /// </summary>
        public static int SomeOneElseRemindDays = 7;
        public static bool SomeoneElseSkipEnabled = false;
        public static int AdminSkipDaysMax = 28;
        public static bool isLimitedSkipEnabledAdmin = true;
        /// <summary>
        /// Starts at defaultvalue; no method in this class changes it.
        /// </summary>
        public static CurrentWorkflow currentworkflow = CurrentWorkflow.defaultvalue;

        public static bool isIUSSignUpEnabled = false;

        /// <summary>
        /// IsOfferingIDPresentInGrant sets this to true when a grant is found. Nothing here sets it
        /// back to false, so it stays true for the rest of the process.
        /// </summary>
        public static bool isServiceConnectedFile = false;
        /// <summary>
        /// GetIfPreroaRoaV3IsEnabledForAll recomputes this from scratch.
        /// CheckIfPreroaV3EnabledForAccountantSKU only assigns it when its conditions hold.
        /// returnDisplayMessageforAdmin reads it to pick its first message variant.
        /// </summary>
        public static bool isPreRoaV3Enabled = false;
        public static bool isPreroaConnectedServiceShown = false;
        
        //For Reset Intuit ID revamp Universal Force No realm case to send mail 
        public static bool sendEmailForResetIntuitIdRevamp = false;
        /// <summary>
        /// Accessed only through GetRealmBackupForMailviaReset and SetRealmBackupForMailviaReset.
        /// Stores whatever string the caller hands over.
        /// </summary>
        public static string realmBackUpForMailviaReset = "";
        const string PAYMENTS_OFFERING_ID = "Intuit.sbg.payments.paymentslogin";
        const string PAYROLL_EMS_OFFERING_ID = "Intuit.ems.ews";
        const string PAYROLL_VMP_OFFERING_ID = "Intuit.ems.vmp";
        const string PAYROLL_ESS_OFFERING_ID = "Intuit.payroll.setup.empselfsetup";
        const string TSHEETS_OFFERING_ID = "Intuit.qbshared.tsheets";
        /// <summary>
        /// Sentinel stored in noOfDaysUserHasSkipped and passed through by
        /// getAdminRemainingDaysforSkip. Message code must treat -1 as "limit passed", not as a day
        /// count.
        /// </summary>
        public const int userHasSurpassedLimitedDate = -1;
        /// <summary>
        /// These section names are matched exactly, and case-sensitively, in TrackWhenUserSawPREROA
        /// and the V3 checks. For example, "MYCOMPANY" would not match
        /// RealmManagementMyCompanySectionName.
        /// </summary>
        public const string RealmManagementAddUserSectionName = "OIIADDUSER";
        public const string RealmManagementFileOpenSectionName = "OIIFILEOPEN";
        public const string RealmManagementMyCompanySectionName = "MyCompany";
        /// <summary>
        /// TrackAppShell matches this by substring. Any source containing it, such as the
        /// PayrollMoneyMovementV2 plugin string below, is treated as this section.
        /// </summary>
        public const string RealmManagementAppShell = "AppShell";

        //PrroRoa URL Branding
        public const string PreProdPreROAURL = "OIIPreROAURL";
        public const string PreProdPreROAV3 = "OIIPreROAURLV3";
        public const string PreProdProvideYourEmailV3 = "OIIProvideEmailURLV3";
        public const string PreProdProvideEmailToSendMailV3 = "OIIProvideEmailToSendEmailV3";
        public const string PreProdLeftSignInPageV3 = "OIILeftSignInPageV3";
        public const string EmailSentPageV3 = "OIIEmailSentPageV3";

        public const string OIIReLoginURL = "OIIReLoginURL";
        public const string RealmManagementCRMSectionName = "CRM";
        public const string RealmManagementRealmReClaimSectionName = "OIIREALMRECLAIM";
        public const string PayrollActDD = "PAYROLL_ACT_DD";

        //Offline Money Movement
        public const string PayrollMoneyMovementV2 = "AppShell : PayrollMoneyMovementV2Plugin";
        /// <summary>
        /// Width of the company fact string. SetValuesInFactsString pads a shorter buffer with '0'
        /// up to this size and ignores any position at or beyond it.
        /// </summary>
        private const int NUM_OF_CHARS_OII_FACT_FLAG = 45;
        /// <summary>
        /// Width of the user fact string, passed as FlagSize for every user-fact update. Positions
        /// 0 to 39 are addressable.
        /// </summary>
        private const int NUM_OF_CHARS_OII_USER_FACT_FLAG = 40;
        public const string PayrollMTLAddressV2 = "AppShell : PayrollMTLAddressV2Plugin";
        public const string BenefitsAndHR = "AppShell : PayrollEquifaxConsentPlugin";
        public const string PaymentsOnboarding = "PaymentsOnboarding";

        public const string RFA_V3_CONNECTED_URL = "RFA_V3_CONNECTED_URL";
        public const string RFA_V3_UNCONNECTED_URL = "RFA_V3_UNCONNECTED_URL";
        public const string RealmManagementStr = "REALMMANAGEMENT";
        public const string PreRoaCefEnabledStr = "PREROA_CEFBROWSER_ENABLED";
        public const string RELOGIN_V3_CONNECTED_URL = "RELOGIN_V3_CONNECTED_URL";
        public const string RELOGIN_V3_UNCONNECTED_URL = "RELOGIN_V3_UNCONNECTED_URL";

        /// <summary>
        /// Initial StringBuilder capacity for the boolean preference reads, such as
        /// isPayrollEESSEnabled and its siblings.
        /// </summary>
        private static readonly int DBPREFMAXLEN = 500;
        public static bool isCefBrowserEnabled = false;
        //facts for Tracking
        private static string sFactsForTracking = "";
        /// <summary>
        /// Per-user counterpart of the company buffer declared above. An empty value means "not
        /// loaded", which makes the next UpdateUserFactsForTracking read the stored copy first.
        /// </summary>
        private static string sUserFactsForTracking = "";
        public static string CURRENT_TRACKING_WINDOW = "ESI::FileOpen";


        //Helper interface for fact string building and tracking to db

        [DllImport("FeaturesBridge.DLL")]
        public static extern void TrackLoginSync(string code);

        /// <summary>
        /// Native entry point. updatesomeOneElseSkipCount calls it with "1" when the someone-else
        /// skip check passes.
        /// </summary>
        [DllImport("FeaturesBridge.dll")]
        public static extern void updateOIISkipCount(string nonAdminSkipCount);
 
        /// <summary>
        /// Exposes the user fact width so callers can size or validate strings against the same
        /// constant SetValuesInFactsString uses.
        /// </summary>
        public static int GetOIIUserFlagCharacterCount()
        {
            return Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG;
        }

        public static string GetFactsForTrackingString()
        {
            return Helper.sFactsForTracking;
        }

        public static string GetUserFactsForTrackingString()
        {
            return Helper.sUserFactsForTracking;
        }

        public static int GetFlagCharacterCount()
        {
            return Helper.NUM_OF_CHARS_OII_FACT_FLAG;
        }

        public static bool GetSendEmailForResetIntuitIdRevamp()
        {
            return Helper.sendEmailForResetIntuitIdRevamp;
        }

        public static void SetSendEmailForResetIntuitIdRevamp(bool sendEmailVal)
        {
            Helper.sendEmailForResetIntuitIdRevamp = sendEmailVal;
        }
        public static string GetRealmBackupForMailviaReset()
        {
            return Helper.realmBackUpForMailviaReset;
        }

        public static void SetRealmBackupForMailviaReset(string backupVal)
        {
            Helper.realmBackUpForMailviaReset = backupVal;
        }


        /// <summary>
        /// Parses exactly MM/dd/yyyy after trimming, using the current culture. Null or empty input
        /// leaves dateTimeVal untouched. Unparseable text makes TryParseExact write
        /// DateTime.MinValue through the out argument, so the caller's value is replaced. For
        /// example, "13/01/2020" comes back as MinValue.
        /// </summary>
        public static void GetDateTimeVal(string dateTimeInStr, ref DateTime dateTimeVal)
        {
            if (!String.IsNullOrEmpty(dateTimeInStr))
            {
                DateTime.TryParseExact(dateTimeInStr.Trim(), "MM/dd/yyyy", null, System.Globalization.DateTimeStyles.None, out dateTimeVal);
            }
        }

        /// <summary>
        /// Adds frequencyDays to today's date and formats it as MM/dd/yyyy. An input of "7" gives
        /// the date a week from today. "0" or a negative number gives an empty string, which
        /// callers see as "no reminder".
        /// </summary>
        public static string getRemindMeDate(string frequencyDays) //If user entered some OII request, set remindMe Date= today's date + Frequency Days
        {
            // int.Parse throws FormatException on non-numeric text and ArgumentNullException on
            // null. Neither is caught here.
            int iFreqDays = int.Parse(frequencyDays);
            string remindMeDateString = "";

            if (iFreqDays > 0)
            {
                //Set the remindMeDate
                DateTime todaysDate = DateTime.Today;
                todaysDate = todaysDate.AddDays(iFreqDays);
                remindMeDateString = todaysDate.ToString("MM/dd/yyyy");
            }
            else
            {
                remindMeDateString = "";
            }
            return remindMeDateString;
        }        

        //facts for Tracking
        public static void SetFactsForTrackingString(String sTrackingStr)
        {
            // An empty argument is ignored, so this setter can never clear the buffer. Only
            // WriteFactsToDB resets it to empty.
            if (sTrackingStr != String.Empty)
            {
                Helper.sFactsForTracking = sTrackingStr;
            }
        }

        public static void SetUserFactsForTrackingString(String sTrackingStr)
        {
            if (sTrackingStr != String.Empty)
            {
                Helper.sUserFactsForTracking = sTrackingStr;
            }
        }

        /// <summary>
        /// Persists the user buffer under OII_USER_FACTSDATA, then empties it so the next
        /// UpdateUserFactsForTracking reloads from storage. It always returns true; the write's
        /// outcome is not inspected. If it is called before any update, the empty buffer is what
        /// gets written.
        /// </summary>
        public static bool WriteUserFactsToDB()
        {
            bool bRetVal = true;

            FEATURESBRIDGE.WriteUserPreferencesToDB("OII_USER_FACTSDATA", Helper.GetUserFactsForTrackingString());
            ManagedCommon.Utils.Tracing.TraceMessage.Info("OII_USER_FACTSDATA:" + Helper.GetUserFactsForTrackingString());
            Helper.sUserFactsForTracking = String.Empty;//Once we update empty the string.Then again it will be read from Persistence

            return bRetVal;
        }

        /// <summary>
        /// Returns the stored string for factName, or an empty string if the bridge leaves the ref
        /// argument unchanged. UpdateUserFactsForTracking uses the default key to seed its buffer.
        /// </summary>
        public static string ReadUserFactsDB(string factName = "OII_USER_FACTSDATA")
        {
            string strRetVal = "";

            FEATURESBRIDGE.ReadUserDBPreferences(factName, ref strRetVal);
            ManagedCommon.Utils.Tracing.TraceMessage.Info(factName + ":" + Helper.GetFactsForTrackingString());

            return strRetVal;
        }

        /// <summary>
        /// Same write-then-clear pattern as WriteUserFactsToDB, but for the company buffer under
        /// OII_CF_FACTSDATA. It goes through NativeMethods instead of FEATURESBRIDGE, and the
        /// return value is always true.
        /// </summary>
        public static bool WriteFactsToDB()  //To write facts data to DB
        {
            bool bRetVal = true;

            NativeMethods.WritePreferencesToDB("OII_CF_FACTSDATA", Helper.GetFactsForTrackingString());
            ManagedCommon.Utils.Tracing.TraceMessage.Info("REALM_MANAGMENT_PHASE2_OII_CF_FACTSDATA:" + Helper.GetFactsForTrackingString());
            Helper.sFactsForTracking = String.Empty;//Once we update empty the string.Then again it will be read from DB

            return bRetVal;
        }

        //Update attributs in the string buffer
        public static bool UpdateUserFactsForTracking(OIIUserFactsFields OII_FieldToUpdate, string sValue = "")
        {
            // Returns false only for enum members with no case below; every mapped member returns
            // true, whatever the buffer held.
            bool bRetVal = true;

            ManagedCommon.Utils.Tracing.TraceMessage.Info("Updating facts data: " + OII_FieldToUpdate.ToString() + " Value: " + sValue);

            // sValue must not be null: ToCharArray would throw before anything is updated. Passing
            // an empty string is the way to request the default value.
            char[] cValue = sValue.ToCharArray();

            // Lazy load. If the stored copy is empty, the buffer starts as an all-'0' seed.
            // Otherwise it continues from the stored string, so earlier sessions' flags survive.
            if (Helper.sUserFactsForTracking == "")
            {
                string temp = ReadUserFactsDB();

                if (temp == string.Empty)//if there is no fact string exist in the preference 
                {
                    Helper.sUserFactsForTracking = "0000000000000000000000000000000000000000";
                }
                else
                {
                    Helper.sUserFactsForTracking = temp;
                }

            }

            bool bIsUserFact = true;
            // A single-character field takes the first character of sValue, or '1' when sValue is
            // empty. A value of "12" therefore stores only '1'.
            char value = '1';

            if (cValue.Count() > 0)
            {
                value = cValue[0];
            }

            // This switch is the only map from user-fact members to positions. Three members take
            // two characters: positions 1-2, 8-9 and 12-13. The rest take one character each.
            // Positions 25 to 32 are listed out of numeric order but do not overlap.
            switch (OII_FieldToUpdate)
            {
                case OIIUserFactsFields.OII_FACTS_RELOGIN_SHOWN:
                    {
                        Helper.SetValuesInFactsString(0, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_RELOGIN_SKIPPED:
                    {
                        // Two-character field at positions 1 and 2. SetValuesInFactsString2Chars
                        // pads a one-character value with a leading '0', so "3" is stored as "03".
                        Helper.SetValuesInFactsString2Chars(1, cValue, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_RELOGIN_SIGNED:
                    {
                        Helper.SetValuesInFactsString(3, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_RELOGIN_EXPIRED:
                    {
                        Helper.SetValuesInFactsString(4, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }

                case OIIUserFactsFields.OII_FACTS_RELOGIN_HASCONNECTED:
                    {
                        Helper.SetValuesInFactsString(5, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }

                case OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_FLOWSHOWN:
                    {
                        Helper.SetValuesInFactsString(6, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }

                case OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_CURRENTFLOW:
                    {
                        Helper.SetValuesInFactsString(7, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_EMAILSENT_COUNT:
                    {
                        // Two-character count at positions 8 and 9. A value of "12" stores '1' at
                        // 8 and '2' at 9; a third digit would be dropped.
                        Helper.SetValuesInFactsString2Chars(8, cValue, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_BLOCKSTATE:
                    {
                        Helper.SetValuesInFactsString(10, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_FLOWCOMPLETED:
                    {
                        Helper.SetValuesInFactsString(11, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_REALMRECLAIM_MMA_EMAILSENT:
                    {
                        // Two-character field at positions 12 and 13. This is why the enum has no
                        // members with values 11 to 13.
                        Helper.SetValuesInFactsString2Chars(12, cValue, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_RRC_HYDRATEDNONHYDRATEDFLAG:
                    {
                        Helper.SetValuesInFactsString(14, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_ACTIVE_MMA_RMGMTFLAG:
                    {
                        Helper.SetValuesInFactsString(15, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_ADD_USER_ROA_SHOWN:
                    {
                        Helper.SetValuesInFactsString(16, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_ADD_USER_ROA_CLOSED_MANUALLY:
                    {
                        Helper.SetValuesInFactsString(17, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_ADD_USER_MMA_LOGGEDIN:
                    {
                        Helper.SetValuesInFactsString(18, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_PREROA_VERSION:
                    {
                        Helper.SetValuesInFactsString(19, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_PREROA_CONNECTED_WORKFLOW:
                    {
                        Helper.SetValuesInFactsString(20, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_TSHEETS_WEBCONNECTOR_INTEGRATED:
                    {
                        Helper.SetValuesInFactsString(21, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_USERSKIP_COUNT:
                    {
                        // Single-character slot. SetOIICFUsageSKipCount passes the whole count
                        // string, so a count of 12 records only '1' here.
                        Helper.SetValuesInFactsString(22, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_RCLEANUP_PRECONT_SATISIFIED:
                    {
                        Helper.SetValuesInFactsString(23, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_RCLEANUP_CONNECTED_NONCONNNECTED:
                    {
                        Helper.SetValuesInFactsString(24, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_PREROA_V3_ADM_SFTBLOCK_SHOWN:
                    {
                        Helper.SetValuesInFactsString(31, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_PREROA_V3_EMAIL_REMINDER_EXHAUSTED:
                    {
                        Helper.SetValuesInFactsString(32, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }

                case OIIUserFactsFields.OII_FACTS_RESETREVAMP_FLOW:
                    {
                        Helper.SetValuesInFactsString(25, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }

                case OIIUserFactsFields.OII_FACTS_RESETREVAMP_SUCCESS:
                    {
                        Helper.SetValuesInFactsString(26, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }

                case OIIUserFactsFields.OII_FACTS_RESETREVAMP_CONNECTED_ROA_SHOWN:
                    {
                        Helper.SetValuesInFactsString(27, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }

                case OIIUserFactsFields.OII_FACTS_RESETREVAMP_CONNECTED_SHORTCUT_USED:
                    {
                        Helper.SetValuesInFactsString(28, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }

                case OIIUserFactsFields.OII_FACTS_RESETREVAMP_CONNECTED_MMACA_VERIFIED:
                    {
                        Helper.SetValuesInFactsString(29, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                case OIIUserFactsFields.OII_FACTS_RESET_REALM_RESTORATION:
                    {
                        Helper.SetValuesInFactsString(30, value, Helper.NUM_OF_CHARS_OII_USER_FACT_FLAG, bIsUserFact);
                        break;
                    }
                default:
                    {
                        // Reached by any member not listed above. The buffer may already have been
                        // loaded from storage by this point, but no position changes.
                        ManagedCommon.Utils.Tracing.TraceMessage.Warning("Unknown facts data: " + OII_FieldToUpdate.ToString() + ". Nothing updated.");
                        bRetVal = false;
                        break;
                    }
            }
            return bRetVal;
        }
        #region
        /// <summary>
        /// Records one user fact and persists it immediately. Because WriteUserFactsToDB clears the
        /// buffer, the next update reloads from storage. Any exception from either step is logged
        /// and swallowed.
        /// </summary>
        public static void UpdateActiveMMARmgmtUserFlowFact(string Value)
        {
            try
            {
                Helper.UpdateUserFactsForTracking(OIIUserFactsFields.OII_FACTS_ACTIVE_MMA_RMGMTFLAG, Value);
                Helper.WriteUserFactsToDB();

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("UpdateActiveMMARmgmtUserFlowFact:: Exception while updating UserFlowFact" + e.ToString());
            }
        }
        #endregion UpdateActiveMMARmgmtUserFlowFact
        #region updatePreRoaVersionUserFact
        /// <summary>
        /// Same update-then-write pattern, for the PreROA version slot (position 19). Only the
        /// first character of value is stored.
        /// </summary>
        public static void updatePreRoaVersionUserFact(string value)
        {
            try
            {
                Helper.UpdateUserFactsForTracking(OIIUserFactsFields.OII_FACTS_PREROA_VERSION, value);
                Helper.WriteUserFactsToDB();

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("updatePreRoaVersionUserFact:: Exception while updating UserFact" + e.ToString());
            }
        }
        #endregion updatePreRoaVersionUserFact

        #region updatePreRoaVersionUserFact
        /// <summary>
        /// Writes position 20 and persists straight away. Exceptions are logged under the PreROA
        /// version method's name.
        /// </summary>
        public static void updateConnectedServiceUserFact(string value)
        {
            try
            {
                Helper.UpdateUserFactsForTracking(OIIUserFactsFields.OII_FACTS_PREROA_CONNECTED_WORKFLOW, value);
                Helper.WriteUserFactsToDB();

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("updatePreRoaVersionUserFact:: Exception while updating UserFact" + e.ToString());
            }
        }
        #endregion updatePreRoaVersionUserFact
        #region
        /// <summary>
        /// Logs through LogMessage, which also reaches the native tracker, then records position 30
        /// and persists. Exceptions are logged and swallowed.
        /// </summary>
        public static void ResetIntuitId_UpdateInputForOnlyNoRealmFact(string value)
        {
            try
            {
                LogMessage("OIIResetIntuitIdRevamp: Default Old flow Ctrl+R pressed");
                Helper.UpdateUserFactsForTracking(OIIUserFactsFields.OII_FACTS_RESET_REALM_RESTORATION, value);
                Helper.WriteUserFactsToDB();

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("ResetIntuitId_UpdateInputForOnlyNoRealmFact:: Exception while updating UserFact" + e.ToString());
            }
        }
        #endregion ResetIntuitId_UpdateInputForOnlyNoRealmFact

        #region
        /// <summary>
        /// Records at position 18 whether the signed-in user is both MMA and super admin of the
        /// realm, then persists. It always returns true. Unlike the wrappers above, it has no try
        /// block, so bridge exceptions reach the caller.
        /// </summary>
        public static bool UpdateUserFactsTrackingMMA()
        {
            ROAHelper.Utils.RealmUserExecutionStatus executionStatus = ROAHelper.Utils.RealmUserExecutionStatus.OTHERS;
            //Update facts for tracking MMA
            if (FEATURESBRIDGE.IsUserMMAAndSuperAdminOfRealm(ref executionStatus))
            {
                // '1' means the bridge reported MMA and super admin. Every other outcome,
                // including a failed check with a non-success executionStatus, records '2'.
                Helper.UpdateUserFactsForTracking(OIIUserFactsFields.OII_FACTS_ADD_USER_MMA_LOGGEDIN, "1");

            }
            else
            {
                Helper.UpdateUserFactsForTracking(OIIUserFactsFields.OII_FACTS_ADD_USER_MMA_LOGGEDIN, "2");
            }

            Helper.WriteUserFactsToDB();

            return true;
        }
        #endregion UpdateUserFactsTrackingMMA

        /// <summary>
        /// Company-fact counterpart of UpdateUserFactsForTracking. Most cases ignore sValue and
        /// write a fixed '1' or '2'. Only the two count fields copy characters from sValue.
        /// </summary>
        public static bool UpdateFactsForTracking(OIIFactsFields OII_FieldToUpdate, string sValue = "")
        {
            bool bRetVal = true;

            ManagedCommon.Utils.Tracing.TraceMessage.Info("Updating facts data: " + OII_FieldToUpdate.ToString() + " Value: " + sValue);

            // sValue must not be null, for the same ToCharArray reason as in the user variant.
            char[] cValue = sValue.ToCharArray();

            // Lazy load from OII_CF_FACTSDATA. The seed used when nothing is stored is a fixed
            // literal, so any position not updated later keeps the seed's character.
            if (Helper.sFactsForTracking == "")
            {
                string temp = "";
                temp = NativeMethods.ReadDBPreference("OII_CF_FACTSDATA").ToString();

                if (temp == string.Empty)//if there is no fact string exist in the preference 
                {
                    Helper.sFactsForTracking = "00000000000000000R0000R00000000000000000000000";
                }
                else
                {
                    Helper.sFactsForTracking = temp;
                }

            }
            // This is Company Facts Data we are intenting to update, so pass default last paramter.
            switch (OII_FieldToUpdate)
            {
                // Positions are 0-based. Position 0 holds '1' or '2' for the two create-for cases.
                // The same pattern repeats for positions 1 to 4, 12 and 26 to 28, each shared by a
                // pair of members.
                case OIIFactsFields.OII_FACTS_CFCREATE_FOR_MYSELF:
                    {
                        Helper.SetValuesInFactsString(0, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_CFCREATE_FOR_SOMEONEELSE:
                    {
                        Helper.SetValuesInFactsString(0, '2', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_CREATE_COMP_ROA_NOTSHOWN:
                    {
                        Helper.SetValuesInFactsString(1, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_CREATE_COMP_ROA_SHOWN:
                    {
                        Helper.SetValuesInFactsString(1, '2', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_PRE_FILEOPEN_PREROA_NOTSHOWN:
                    {
                        Helper.SetValuesInFactsString(2, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_PRE_FILEOPEN_PREROA_SHOWN:
                    {
                        Helper.SetValuesInFactsString(2, '2', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_PRE_ADDUSER_PREROA_NOTSHOWN:
                    {
                        Helper.SetValuesInFactsString(3, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_PRE_ADDUSER_PREROA_SHOWN:
                    {
                        Helper.SetValuesInFactsString(3, '2', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_EXPRESS_START:
                    {
                        Helper.SetValuesInFactsString(4, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_ADVANCED_START:
                    {
                        Helper.SetValuesInFactsString(4, '2', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_OII_REMAININGSKIP_DAYS:
                    {
                        // Two characters at positions 5 and 6. For example, "5" becomes "05" and
                        // an empty value becomes "00". The count below starts at 7, so the two
                        // fields abut without overlapping.
                        Helper.SetValuesInFactsString2Chars(5, cValue, Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_OII_NONADMIN_SKIP_COUNT:
                    {
                        // Positions 7 and 8. A value such as "3" is stored as "03".
                        Helper.SetValuesInFactsString2Chars(7, cValue, Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_OII_NONADMIN_SKIPPED:
                    {
                        Helper.SetValuesInFactsString(9, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_OII_ADMIN_CLOSED:
                    {
                        Helper.SetValuesInFactsString(10, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_OII_REALMCREATED:
                    {
                        Helper.SetValuesInFactsString(11, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                // The open-file add-user pair (enum values 3 and 4) lands at position 12, far from
                // its enum number. Position 13 is left unchanged by every case.
                case OIIFactsFields.OII_FACTS_OPEN_CF_ADD_USER_FOR_MYSELF:
                    {
                        Helper.SetValuesInFactsString(12, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_OPEN_CF_ADD_USER_FOR_SOMEONEELSE:
                    {
                        Helper.SetValuesInFactsString(12, '2', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_OII_ADMIN_SKIPPED:
                    {
                        Helper.SetValuesInFactsString(14, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                // The RRC pairs use positions 26 to 28. The two "not my email" clicks and the
                // back-button click use single '1' flags at 29, 30 and 31.
                case OIIFactsFields.OII_FACTS_RRC_FILEOPEN_PREROA_NOTSHOWN:
                    {
                        Helper.SetValuesInFactsString(26, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_RRC_FILEOPEN_PREROA_SHOWN:
                    {
                        Helper.SetValuesInFactsString(26, '2', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_RRC_IMADMIN_SELECTED:
                    {
                        Helper.SetValuesInFactsString(27, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_RRC_IMNOTADMIN_SELECTED:
                    {
                        Helper.SetValuesInFactsString(27, '2', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_RRC_PREROA_WINDOW_CLOSED:
                    {
                        Helper.SetValuesInFactsString(28, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_RRC_ROA_WINDOW_CLOSED:
                    {
                        Helper.SetValuesInFactsString(28, '2', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }

                case OIIFactsFields.OII_FACTS_RRC_PREROA_IAMADMINTHATSNOTMYEMAIL_CLICK:
                    {
                        Helper.SetValuesInFactsString(29, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }

                case OIIFactsFields.OII_FACTS_RRC_ROA_IAMADMINTHATSNOTMYEMAIL_CLICK:
                    {
                        Helper.SetValuesInFactsString(30, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }
                case OIIFactsFields.OII_FACTS_RRC_ROA_BACKBTN_CLICK:
                    {
                        Helper.SetValuesInFactsString(31, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }
                case OIIFactsFields.OII_FACTS_OII_BACK_BUTTON_CLICK:
                    {
                        Helper.SetValuesInFactsString(32, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }
                case OIIFactsFields.OII_FACTS_OII_BACK_BUTTON_HARD_BLOCKED:
                    {
                        Helper.SetValuesInFactsString(33, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }
                case OIIFactsFields.OII_FACTS_OII_BACK_BUTTON_HARD_BLOCKED_WINDOW_CLOSE:
                    {
                        Helper.SetValuesInFactsString(34, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }

                case OIIFactsFields.OII_FACTS_USER_SAW_PREROA_AT_FILEOPEN:
                    {
                        Helper.SetValuesInFactsString(35, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }

                case OIIFactsFields.OII_FACTS_USER_SAW_PREROA_AT_MYCOMPANY:
                    {
                        Helper.SetValuesInFactsString(36, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }
                case OIIFactsFields.OII_FACTS_USER_SAW_PREROA_AT_ADDUSER:
                    {
                        Helper.SetValuesInFactsString(37, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }

                case OIIFactsFields.OII_FACTS_USER_SAW_PREROA_AT_APPSHELL:
                    {
                        Helper.SetValuesInFactsString(38, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }

                case OIIFactsFields.OII_FACTS_IAMNOT_ADMIN_USED_AFTERBLOCK:
                    {
                        Helper.SetValuesInFactsString(39, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_REMIND_MEOPTION_USED:
                    {
                        Helper.SetValuesInFactsString(40, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;

                    }
                case OIIFactsFields.OII_FACTS_BACK_BUTTON_USED:
                    {
                        Helper.SetValuesInFactsString(41, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                case OIIFactsFields.OII_FACTS_USER_CLOSED_WINDOW_WHENROAIS_SHOWN:
                    {
                        //user closed the PreRoa page when either FO/MYCO/AU ROA in ON
                        Helper.SetValuesInFactsString(42, '1', Helper.NUM_OF_CHARS_OII_FACT_FLAG);
                        break;
                    }
                // Checked case by case, this handles OII_FACTS_INITIALIZE_FLAGS and enum values
                // 18, 19, 20, 22, 23 and 24, which have no case above. They log a warning and
                // return false.
                default:
                    {
                        ManagedCommon.Utils.Tracing.TraceMessage.Warning("Unknown facts data: " + OII_FieldToUpdate.ToString() + ". Nothing updated.");
                        bRetVal = false;
                        break;
                    }
            }
            return bRetVal;
        }

        /// <summary>
        /// Collapses any source containing "AppShell" to the bare section name so the switch below
        /// can match plugin-qualified names. Other sources pass through unchanged.
        /// </summary>
        private static string TrackAppShell(string source)
        {
            return source.Contains(Helper.RealmManagementAppShell) ? Helper.RealmManagementAppShell : source;
        }
        /// <summary>
        /// Sets the "saw PreROA" flag for the matching source. Only the AppShell case persists
        /// immediately. The other three cases change the in-memory buffer, which stays unsaved
        /// until something calls WriteFactsToDB.
        /// </summary>
        public static void TrackWhenUserSawPREROA(string source)
        { 
            switch (TrackAppShell(source))
            {
                case Helper.RealmManagementAddUserSectionName:
                    Helper.UpdateFactsForTracking(OIIFactsFields.OII_FACTS_USER_SAW_PREROA_AT_ADDUSER);
                    break;
                case Helper.RealmManagementFileOpenSectionName:
                    Helper.UpdateFactsForTracking(OIIFactsFields.OII_FACTS_USER_SAW_PREROA_AT_FILEOPEN);
                    break;
                case Helper.RealmManagementMyCompanySectionName:
                    Helper.UpdateFactsForTracking(OIIFactsFields.OII_FACTS_USER_SAW_PREROA_AT_MYCOMPANY);
                    break;
                case Helper.RealmManagementAppShell:
                    Helper.UpdateFactsForTracking(OIIFactsFields.OII_FACTS_USER_SAW_PREROA_AT_APPSHELL);
                    Helper.WriteFactsToDB();
                    break;
                default:
                    {
                        // Any unrecognised source, including a differently cased section name,
                        // reaches this branch and only logs.
                        ManagedCommon.Utils.Tracing.TraceMessage.Error("TrackWhenUserSawPREROA is getting events which is wrong");
                        break;
                    }
            }
        }
        /// <summary>
        /// Overwrites one character of the selected buffer. Indexes at or beyond FlagSize are
        /// ignored. A buffer shorter than FlagSize is first padded with '0'. For example, a
        /// 40-character company buffer updated at index 42 grows to 45 characters before the write.
        /// Longer buffers are kept at their length.
        /// </summary>
        private static void SetValuesInFactsString(int nCharNum, char chValue, int FlagSize = NUM_OF_CHARS_OII_FACT_FLAG, bool IsUserFacts = false)
        {
            string updatedCompFacts = "";
            string compFacts = "";

            if ((nCharNum < FlagSize) && chValue.ToString() != String.Empty)
            {
                if (IsUserFacts)
                {
                    // Reads the current buffer through the getter, so the caller must have loaded
                    // it first. Both Update methods do this before reaching here.
                    compFacts = GetUserFactsForTrackingString();
                }
                else {
                    compFacts = GetFactsForTrackingString();
                 }
               

                int strSize = compFacts.Length;

                if (strSize < FlagSize)
                {
                    while (compFacts.Length < FlagSize)
                    {
                        compFacts = compFacts + '0';
                    }
                }

                char[] charValues = compFacts.ToCharArray();
                LogMessage("The string size is less than the flag size: " + strSize.ToString());
                // nCharNum must be non-negative. A negative index throws IndexOutOfRangeException
                // because only the upper bound is checked.
                charValues[nCharNum] = chValue;

                updatedCompFacts = new string(charValues);

                if (IsUserFacts)
                {
                    // The result is never empty here, so the setter's empty-string guard does not
                    // block the write.
                    SetUserFactsForTrackingString(updatedCompFacts);
                }
                else
                {
                    SetFactsForTrackingString(updatedCompFacts);
                }
                
            }
        }

        /// <summary>
        /// Writes two characters at nCharNum and nCharNum + 1. Unlike SetValuesInFactsString, it
        /// does not pad, so the buffer must already be longer than nCharNum + 1. A value longer
        /// than two characters contributes only its first two.
        /// </summary>
        private static void SetValuesInFactsString2Chars(int nCharNum, char[] chValue, int FlagSize = NUM_OF_CHARS_OII_FACT_FLAG, bool IsUserFacts = false)
        {
            char[] charArray;

            string updatedCompFacts = "";

            // Normalises the value to two digits. Empty becomes "00" and a single character c
            // becomes "0c", so the single-digit counts 0 to 9 keep a fixed width.
            if (chValue.Length == 0)
            {
               chValue = new char[2];
                chValue[0] = '0';
                chValue[1] = '0';
            }

            if (chValue.Length == 1)
            {
                char singleCharValue = chValue[0];
                chValue = new char[2];
                chValue[0] = '0';
                chValue[1] = singleCharValue;
            }

            if ((nCharNum < FlagSize) && chValue.ToString() != String.Empty)
            {
                if (IsUserFacts)
                {
                    charArray = GetUserFactsForTrackingString().ToCharArray();
                }
                else {
                    charArray = GetFactsForTrackingString().ToCharArray();
                }

                // An index past the end of the buffer throws IndexOutOfRangeException here. The
                // throw propagates to the caller of the Update method.
                charArray[nCharNum] = chValue[0];
                charArray[nCharNum + 1] = chValue[1];

                updatedCompFacts = new string(charArray);

                if (IsUserFacts)
                {
                    SetUserFactsForTrackingString(updatedCompFacts);
                }
                else
                {
                    SetFactsForTrackingString(updatedCompFacts);
                }

            }
        }

        #region Features Management
        //Get CompanyFileName
        public static string GetCompanyFileName()
        {
            return FEATURESBRIDGE.GetCompanyName();
        }

        //Set the Owner's email
        public static void SetOwnersEmailIDFromPrefs(string emailID)
        {
            // Bridge failures are logged and swallowed, so callers cannot tell whether the email
            // was stored.
            try
            {
                FEATURESBRIDGE.SetTheAdminEmailID(emailID);
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SetOwnersEmailIDFromPrefs:: Error setting the MMA email ID offline for non admin user -" + e);
            }
        }

        //Get the Owner's email form CompanyInfoFile
        public static string GetTheAdminEmailID()
        {
            // Returns an empty string both when no email is stored and when the bridge throws.
            string strEmail = "";
            try
            {
                FEATURESBRIDGE.GetTheAdminEmailID(ref strEmail);
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error fetching the company email ID -" + e);
            }
            return strEmail;
        }

        public static void ReadDCEValues()
        {
            // Refreshes five static fields in one native call through ref parameters.
            // returnDisplayMessageforSomeoneElse calls this before reading SomeoneElseSkipEnabled
            // and SomeElseMaxSkipCount.
            OIIREALMMGMT.OIIRealmMgt_readDCEValues(ref SomeElseMaxSkipCount, ref SomeOneElseRemindDays, ref SomeoneElseSkipEnabled, ref AdminSkipDaysMax, ref isLimitedSkipEnabledAdmin);
        }

        /// <summary>
        /// Sends the same text to the native TrackLoginSync and to the managed trace, so each
        /// message appears in both places.
        /// </summary>
        public static void LogMessage(string message)
        {
            TrackLoginSync(message);
            ManagedCommon.Utils.Tracing.TraceMessage.Info(message);
        }

        // Gets the QBH Helpfile Hap ID
        public static string GetQBHAPId(string strHAPID)
        {
            // Builds a help-topic URI by concatenation. strHAPID is inserted without escaping, so
            // it should already be URI-safe.
            return "qbw:qbhelp?hapid=" + strHAPID + "&action=show&scope=topicAndContext&mode=default";
        }

        //Get OII someone else skip button count

        public static int getSomeOneElseSkipCount()
        {
            int iSkipCount = 0;

            try
            {
                // Falls back to 0 when the native call throws. returnDisplayMessageforSomeoneElse
                // would then show the full SomeElseMaxSkipCount as remaining.
                iSkipCount = OIIREALMMGMT.getOIISomeOneElseSkipCount();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error fetching the NonAdmin OII SkipCount -" + e);
            }
            return iSkipCount;
        }

        /// <summary>
        /// Reads OII_DBUserSKipCount. An empty value gives 0, and non-numeric text also gives 0
        /// because TryParse sets its out value to 0 on failure.
        /// </summary>
        public static int GetDBOIICFUsageSKipCount()
        {
            string dbPrefVal = "0";
            int skipCnt = 0;
            FEATURESBRIDGE.ReadUserDBPreferences("OII_DBUserSKipCount", ref dbPrefVal);
            if (!String.IsNullOrEmpty(dbPrefVal))
            {
                int.TryParse(dbPrefVal, out skipCnt);
            }
            return skipCnt;
        }

        /// <summary>
        /// Two independent effects. When CF frequency is enabled, the open-times counter is reset
        /// to "0". When IsSoftBlockCountEnabled is true, the stored skip count is incremented,
        /// written back and recorded as a user fact.
        /// </summary>
        public static void SetOIICFUsageSKipCount()
        {
            if (OIIREALMMGMT.IsCFFrequencyEnabled())
            {
                string skipCnt = "0";
                FEATURESBRIDGE.WriteUserPreferencesToDB("OII_CFOpenTimes", skipCnt);
            }
            if (IsSoftBlockCountEnabled)
            {
                string dbPrefVal = "0";
                int skipCnt = 0;
                // Same read and parse as GetDBOIICFUsageSKipCount. A stored "3" becomes 4 and an
                // unreadable value becomes 1. Read and write are separate calls, so the increment
                // is not atomic.
                FEATURESBRIDGE.ReadUserDBPreferences("OII_DBUserSKipCount", ref dbPrefVal);
                if (!String.IsNullOrEmpty(dbPrefVal))
                {
                    int.TryParse(dbPrefVal, out skipCnt);
                }
                skipCnt++;
                FEATURESBRIDGE.WriteUserPreferencesToDB("OII_DBUserSKipCount", skipCnt.ToString());
                // The count goes into a single-character fact slot, so only its first digit is
                // recorded. The fact is persisted right after.
                UpdateUserFactsForTracking(OIIUserFactsFields.OII_FACTS_USERSKIP_COUNT, skipCnt.ToString());
                WriteUserFactsToDB();
            }
        }

        // Get User Skip Count
        public static int GetUserSkipCount()
        {
            int iUserSkipCount = 0;
            try
            {
                iUserSkipCount = OIIREALMMGMT.getDCE_OIIUserSkipCount();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error fetching the OII user SkipCount -" + e);
            }
            return iUserSkipCount;
        }

        // Check if the given feature is enabled in Entitlements file 

        public static bool IsOfferingIDPresentInGrant(string OfferingID)
        {
            try
            {
                // The realm ID comes from the bridge at call time. A true result also marks the
                // file as service-connected for the rest of the process.
                bool isOfferingIDPresentInGrants = FEATURESBRIDGE.IsOfferingIDPresentInGrants(FEATURESBRIDGE.GetRealmId(), OfferingID);
                if (isOfferingIDPresentInGrants)
                {
                    isServiceConnectedFile = true;
                }
                return isOfferingIDPresentInGrants;
            }
            catch (Exception e)
            {
                // Any exception yields false and leaves isServiceConnectedFile unchanged.
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Exception in IsOfferingIDEnabled --" + e.Message);
                return false;
            }
        }

         public static string GetCurrentSKU()
        {
           string sku = string.Empty;
            // A new proxy is created per call. No exception handling here, so proxy failures reach
            // the caller.
            ProxyToQb proxyToQb = new ProxyToQb();
            sku = proxyToQb.GetActiveSku();
            return sku;
        }
        public static void updatesomeOneElseSkipCount()
        {
            //10.0 Post ship DCE to block this new possibility in which someone else tries to add new user for the admin. If DCE is set, do not allow.
            if (OIIREALMMGMT.CheckSomeoneElseSkipEnabled())
            {
                updateOIISkipCount("1");
            }
        }

        public static void updateSomeoneElseIsbeingUsedEvenAfterBlock()
        {
            UpdateFactsForTracking(OIIFactsFields.OII_FACTS_IAMNOT_ADMIN_USED_AFTERBLOCK);
        }


        //Is someone else skip button count enabled?
        public static bool IsSoftblockCntEnabled()
        {
            return OIIREALMMGMT.IsSkipCountSofBlock();
        }

        public static string returnDisplayMessageforSomeoneElse(int frequencyDays)
        {
            // Chooses singular or plural. For example, 1 gives "day" and 7 gives "days".
            string reminderDays = frequencyDays == 1 ? "day" : "days";

            // The <Bold> tokens are paired markers around the emphasised value; this class only
            // inserts them. This first format is replaced in every branch below.
            string returnMessage = string.Format("We’ll remind you to sign in to your Intuit account in <Bold> {0} <Bold> {1}.", frequencyDays.ToString(), reminderDays);

            // Refreshes the DCE fields before the branch tests. IsSoftBlockCountEnabled is not
            // among them, so it keeps whatever its owner last set.
            Helper.ReadDCEValues();
            if (IsSoftBlockCountEnabled)
            {
                returnMessage = "Your Intuit account set up is deferred for now. Only users, who own/manage this company file should set up an Intuit Account.";
            }
            else if (SomeoneElseSkipEnabled)
            {
                // Remaining skips = configured maximum minus skips used. With a maximum of 4 and 1
                // used, the message shows 3. If more skips were used than allowed, the number can
                // go negative.
                int skipCount = SomeElseMaxSkipCount - getSomeOneElseSkipCount();
                returnMessage = string.Format("We’ll remind you to sign in to your Intuit account in <Bold> {0} <Bold> {1}.\n\nYou can skip OII login <Bold> {2} <Bold> number of times.", frequencyDays.ToString(), reminderDays, skipCount.ToString());
            }
            else
            {
                returnMessage = string.Format("We’ll remind you to sign in to your Intuit account in <Bold> {0} <Bold> {1}.", frequencyDays.ToString(), reminderDays);

                if (IsSoftBlockCountEnabled)
                {
                    string compFileName = GetCompanyFileName();

                    returnMessage = string.Format("\nIntuit account setup for<Bold> {0} <Bold> is pending. We'll remind you to set up Intuit account later.", compFileName);

                    returnMessage = returnMessage + "\n\nTo set up your Intuit account anytime, go to <Bold>Company >MyCompany<Bold> and select <Bold>Sign In<Bold>";
                }
            }
            return returnMessage;
        }

        //Get AltF4 days from DCE value

        public static int getAltF4days()
        {
            // 14 is returned only when the native call throws. Any value the call returns,
            // including 0, is used as-is.
            int AltF4days = 14;
            try
            {
                AltF4days = OIIREALMMGMT.GetAltF4Days();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Exception while getting DCE value for Alt F4 reminder days:" + e.Message);
            }
            return AltF4days;
        }

        public static int getAdminRemainingDaysforSkip()
        {
            int remainingSkipDays = 0;

            // If the DCE total is 28 and noOfDaysUserHasSkipped is 10, the result is 18. The -1
            // sentinel is returned unchanged rather than being subtracted.
            if (noOfDaysUserHasSkipped != userHasSurpassedLimitedDate)
            {
                remainingSkipDays = OIIREALMMGMT.GetTotalSkipDays(false) - noOfDaysUserHasSkipped;
            }
            else
            {
                remainingSkipDays = userHasSurpassedLimitedDate;
            }

            return remainingSkipDays;
        }

        public static string returnDisplayMessageforAdmin(int skipdays, int remainingSkipDays)
        {

            string returnMessage = "";

            try
            {   
                string days = skipdays == 1 ? "day" : "days";
                string RemainingSkipDays = remainingSkipDays == 1 ? "day" : "days";

                // Order of precedence: the V3 text, then the soft-block text, then the countdown
                // with both day counts. Only the countdown uses skipdays and remainingSkipDays.
                if (isPreRoaV3Enabled)
                {
                    string compFileName = GetCompanyFileName();
                    returnMessage = string.Format("Intuit account setup for<Bold> {0} <Bold> is pending. We'll remind you again later.", compFileName);

                    returnMessage = returnMessage + "\n\nYou can also set up an Intuit Account anytime, from <Bold>Company > My Company <Bold>and select <Bold>Sign in<Bold>.";
                }
                else if (IsSoftBlockCountEnabled)
                {
                    string compFileName = GetCompanyFileName();

                    returnMessage = string.Format("Intuit account setup for<Bold> {0} <Bold> is pending. We'll   remind you to set up Intuit account later.", compFileName);

                    returnMessage = returnMessage + "\n\nTo set up your Intuit account anytime, go to <Bold>Company >MyCompany<Bold> and select <Bold>Sign In<Bold>";
                }

                else
                {
                    // skipdays fills the reminder sentence and remainingSkipDays fills the
                    // deadline sentence. Each gets its own singular or plural word chosen above.
                    returnMessage = string.Format("We'll remind you in another <Bold> {0} <Bold> {1} to sign in to your\nIntuit account.", skipdays, days);
                    returnMessage += "\n\nTo Sign in anytime before, go to Company>MyCompany";
                    returnMessage += string.Format("\n\nNote that you'll have to do this within next <Bold> {0} <Bold> {1} to\ncontinue accessing your company file.", remainingSkipDays.ToString(), RemainingSkipDays);
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Exception occurred in populating user display message for skip" + e.Message);
                // Fallback text if building the message throws, for example when
                // GetCompanyFileName fails. It always says "days", even for 1.
                returnMessage = string.Format("\n We'll remind you in another <Bold> {0} <Bold> days to sign in to your\nIntuit account.", skipdays);
                returnMessage += "\n\nTo Sign in anytime before, go to Company>MyCompany";
            }
            return returnMessage;
        }

        // This function reads the data from the database given a key
        public static string ReadUserDBPreferences(string prefKey)
        {
            string strRetVal = "";
            try
            {
                // Returns an empty string when the key is missing or the bridge throws. Callers
                // cannot tell the two apart.
                FEATURESBRIDGE.ReadUserDBPreferences(prefKey, ref strRetVal);
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Exception while getting prefValue -" + e);
            }
            return strRetVal;
        }

        //This function would mask the email and return it, the email would be masked as
        //test@test.com
        //outcome: t**t@test.com
        public static string maskEmail(string email)
        {
            string emailToMask = "(?<=.).(?=[^@]*?.@)";  // This expression will match every character before @ except the first and the last character before @
            string masked;
            if (!String.IsNullOrEmpty(email))
            {
                masked = Regex.Replace(email, emailToMask,
                                m => new string('*', m.Length));
            }
            else
            {
                // Null or empty input gives null, not an empty string. Callers that display the
                // result must handle null.
                masked = null;
            }
            return masked;
        }

        //Update the i am not admin button

        public static void UpdateIAmNotAdminButtonCount()
        {
            try
            {
                OIIREALMMGMT.UpdateIAmNotAdminButtonCount();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error updating the data UpdateIAmNotAdminButtonCount -" + e.Message);
            }
        }


        // Check if Payroll is subscribed
        public static bool IsPayrollEnabled()
        {
            // True only when the native subscription check returns true. An exception is logged
            // and gives false.
            bool retval = false;

            try
            {
                //Check for whether Payroll is Subscribed
                if (OIIREALMMGMT.CheckForPayrollSubscription())
                {
                    retval = true;
                }
                return retval;
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("IsPayrollEnabled is throwing exception -" + e);
            }
            return retval;
        }

        // Check if TSheets is Activated
        public static bool IsTSheetsActivated()
        {
            bool bRetVal = false;

            // No try block here, unlike the neighbouring checks, so a bridge exception reaches the
            // caller.
            if (FEATURESBRIDGE.IsTSheetsActivated())
            {
                bRetVal = true;
            }
            return bRetVal;
        }


        // Check if USER has MAS
        public static bool UserHasMAS()
        {
            bool retval = false;

            try
            {
                //Check for whether user has MAS
                if (FEATURESBRIDGE.UserHasMAS())
                {
                    retval = true;
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("UserHasMAS is throwing exception -" + e);
            }
            return retval;
        }

        // Check if a Payments Realm exist
        public static bool IsPaymentsRealmExist()
        {
            bool bRetVal = false;

            ProxyToQb proxyToQb = new ProxyToQb();
            string Authid = proxyToQb.GetPaymentAuthId();
            // Any non-empty auth ID counts as an existing payments realm. The ID's content is not
            // checked.
            if (Authid.Length > 0)
            {
                bRetVal = true;
            }
            return bRetVal;
        }

        //Overload of the above
        public static string returnDisplayMessageforAdmin(int skipdays)
        {
            string returnMessage;

            try
            {
                // Single-argument variant. It skips the V3 branch and the remaining-days sentence,
                // so only IsSoftBlockCountEnabled chooses between the two texts.
                if (IsSoftBlockCountEnabled)
                {
                    string compFileName = GetCompanyFileName();

                    returnMessage = string.Format("Intuit account setup for<Bold> {0} <Bold> is pending. We'll   remind you to set up Intuit account later.", compFileName);

                    returnMessage = returnMessage + "\n\nTo set up your Intuit account anytime, go to <Bold>Company>MyCompany<Bold> and select <Bold>Sign In<Bold>";
                }

                else
                {
                    returnMessage = string.Format("\n We'll remind you in another <Bold> {0} <Bold> days to sign in to your\nIntuit account.", skipdays);
                    returnMessage += "\n\nTo Sign in anytime before, go to Company>MyCompany";
                }
            }


            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Exception occurred in populating user display message for skip" + e.Message);
                returnMessage = string.Format("\n We'll remind you in another <Bold> {0} <Bold> days to sign in to your\nIntuit account.", skipdays);
                returnMessage += "\n\nTo Sign in anytime before, go to Company>MyCompany";
            }
            return returnMessage;
        }

        public static bool ShowBackBackButtonStatus()
        {

            try
            {
                // Refreshes the shared field from DCE and returns it. On failure the previous
                // value, initially true, is returned.
                isBackButtonHardBlockDisabled = OIIREALMMGMT.GetDCEStatusOfBackButton();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error fetching the DCE status for the back button -" + e.Message);
            }
            return isBackButtonHardBlockDisabled;
        }

        public static bool CheckIfUserHasExahaustedBackButton()
        {
            bool bRetVal = false;
            try
            {
                // Native result, or false if the call throws.
                bRetVal = OIIREALMMGMT.CheckIfUserHasExahaustedBackButton();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error fetching the status of back buuton CheckIfUserHasExahaustedBackButton -" + e.Message);
            }
            return bRetVal;
        }

        public static void UpdateBackButtonStatus()
        {
            try
            {
                OIIREALMMGMT.UpdateBackButtonStatus();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error fetching the status of back buuton CheckIfUserHasExahaustedBackButton -" + e.Message);
            }
        }

        public static void UpdateCompanyFlagToDenoteBlock(string blocked)
        {
            try
            {
                // The string is handed to the bridge unchanged. Failures are logged only.
                FEATURESBRIDGE.UpdateBlockFlagForCF(blocked);
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("UpdateCompanyFlagToDenoteBlock is exception -" + e);
            }
        }

        public static bool DoWeNeedToShowPreroa()
        {
            bool bRetVal = false;
            try
            {
                // PreROA is needed only for an admin user on a file without a realm ID. Non-admins
                // and exceptions both give false.
                if (RealmMgmtManaged.UserManagement.FEATURESBRIDGE.IsAdminUser())
                {
                    bRetVal = string.IsNullOrEmpty(FEATURESBRIDGE.GetRealmId());
                }


            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DoWeNeedToShowPreroa is throwing exception -" + e);
            }
            return bRetVal;
        }
        public static bool DoWeNeedToShowRFAPreroa()
        {
            bool bRetVal = false;
            try
            {
                // The opposite precondition to DoWeNeedToShowPreroa: the realm ID must exist, and
                // the file must report not hydrated.
                if (!string.IsNullOrEmpty(FEATURESBRIDGE.GetRealmId()))
                {
                    if (!RFAHelper.IsHydrated())
                    {
                        bRetVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DoWeNeedToShowRFAPreroa is throwing exception -" + e);
            }
            return bRetVal;
        }

        //Gets the config value based on the key


        public static string GetConfigValuefromQBEnvironment(string endpointKey)
        {
            try
            {
                // Returns the base URL for the key. Null comes back when the environment cannot be
                // created, the value is empty, or an exception is thrown. Callers must check for
                // null rather than an empty string.
                var qbEnv = ManagedCommon.QBEnvironment.QBEnvironment.CreateQBEnvironment();
                if (qbEnv != null)
                {
                    var e2eUrl = qbEnv.ReadBaseURLForKey(endpointKey);
                    if (!string.IsNullOrEmpty(e2eUrl))
                    {
                        return e2eUrl;
                    }
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Exception while fetching E2E URL from QBEnvironment" + e);
            }
            return null;
        }

        //Gets the value from qbw.ini, else from DCE
        public static string GetValuefromINIorDCE(string section, string key)
        {
            // The INI value wins whenever it is non-empty. The config engine is consulted only as
            // a fallback.
            string value = RFADCEConfig.GetValueFromINI(section, key);
            if (string.IsNullOrEmpty(value))
            {
                value = ManagedConfigEngine.ConfigEngine.Instance.GetValue(section, key);
            }
            return value;
        }

        /// <summary>
        /// Check whether sign up fork is enabled or not - using kill-switch value.
        /// </summary>
        /// <returns></returns>
        public static bool IsSignUpForkEnabled()
        {
            bool isEnabled = false;

            // Returns the kill-switch value for SignUpForkEnabled under the REALMMANAGEMENT
            // section directly.
            if (FEATURESBRIDGE.GetKillSwitchValue(RealmManagementStr, "SignUpForkEnabled"))
            {
                return true;
            }

            return isEnabled;
        }

        /// <summary>
        /// Check whether it has Realm ID or Not
        /// </summary>
        /// <returns></returns>
        public static bool HasRealmID()
        {
            // An empty or null realm ID means the file has no realm.
            if (string.IsNullOrEmpty(FEATURESBRIDGE.GetRealmId()))
            {
                return false;
            }

            return true;
        }

        public static string GetMMAUserIdOfRealm()
        {
            string retVal = string.Empty;
            try
            {
                // Returns an empty string when the bridge throws.
                retVal = FEATURESBRIDGE.GetMMAUserIdOfRealm();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in fetching the primary userId -" + e);
            }
            return retVal;
        }

        // Get the reminder days for a non admin user
        public static int getNonAdminSkipDays()
        {
            // Defaults to 7 days when the DCE value is empty or not an integer. Surrounding spaces
            // are trimmed, so " 10 " gives 10.
            int days = 7;
            string nonAdminSkipDays = OIIREALMMGMT.getNonAdminReccurrenceInDays();
            if (!String.IsNullOrEmpty(nonAdminSkipDays))
            {
                if (!int.TryParse(nonAdminSkipDays.Trim(), out days))
                {
                    // TryParse sets days to 0 on failure, so the default has to be restored here.
                    days = 7;
                }
            }
            return days;
        }

        //Realm Reclaim : Get the DBPref Days
        public static int getRealmReclaimSkipDays()
        {
            int days = 0;
            StringBuilder startDatePref = new StringBuilder();
            // Reads the start date stored as MM-dd-yyyy. A missing or unparseable value returns 0.
            NativeMethods.ReadPreferencesFromDB("OII_REALMRECLAIMSTARTDATE", startDatePref);
            if (!String.IsNullOrEmpty(startDatePref.ToString()))
            {
                DateTime lastSkipTime = DateTime.Now;
                string strStartDate = startDatePref.ToString();

                if (DateTime.TryParseExact(strStartDate, "MM-dd-yyyy",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out lastSkipTime))
                {
                    // Whole days elapsed, truncated. A start 2.9 days ago gives 2, and a start in
                    // the future gives 0 or a negative count.
                    days = DateTime.Now.Subtract(lastSkipTime).Days;
                }
            }
            return days;
        }

        // Update Company Flag with Last remind me Date
        public static void updateOII_REALMRECLAIMREMINDMEDATE(string remindDate)
        {
            try
            {
                FEATURESBRIDGE.updateOII_REALMRECLAIMREMINDMEDATE(remindDate);
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error updating updateOII_REALMRECLAIMREMINDMEDATE : Exception -" + e);
            }
        }
        ///// <summary>
        ///// To check if a particular feature is enabled or not via DCE. If the feature is disabled, it will return false.
        ///// </summary>
        ///// <param name="key1">The first level key for e.g. PreROA_Phase2_Enhancements etc.</param>
        ///// <param name="key2">The second level key e.g. BCILLING_INFO etc.</param>
        ///// <returns></returns>
        public static bool CheckIfDCEEnabledForParam2(string key1, string key2)
        {
            // Treats a feature as enabled unless its value is exactly "0". A missing key, an empty
            // value, any other text, or an exception all give true.
            bool bRetVal = true;
            try
            {
                string key2Value = string.Empty;
                key2Value = ManagedConfigEngine.ConfigEngine.Instance.GetValue(key1, key2);
                if(!ManagedConfigEngine.Helper.IsNullOrEmpty(key2Value))
                {
                    if (key2Value.CompareTo("0") == 0) // a 0 indicates hte feature is disabled.
                        bRetVal = false;
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error CheckIfDCEEnabledForParam2 : Exception -" + e.Message);
            }
            return bRetVal;
        }

        public static void CheckIfCefBrowserIsEnabled()
        {
            try
            {
               
                // Unlike CheckIfDCEEnabledForParam2, this flag is enabled only by an exact "1".
                // Missing or other values turn it off. If an exception is thrown, the field keeps
                // its previous value.
                string key2Value = ManagedConfigEngine.ConfigEngine.Instance.GetValue(RealmManagementStr, PreRoaCefEnabledStr);

                if (!ManagedConfigEngine.Helper.IsNullOrEmpty(key2Value) && key2Value.CompareTo("1") == 0) // a 0 indicates the feature is disabled.
                {
                    isCefBrowserEnabled = true;
                }
                else
                {
                    isCefBrowserEnabled = false;
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error CheckIfCefBrowserIsEnabled : Exception -" + e.Message);
            }
        }
        public static bool isPayrollEESSEnabled()
        {
            // The preference is treated as true only when its text is "true", compared
            // case-insensitively. Empty, other text or an exception gives false.
            StringBuilder outStr = new StringBuilder(DBPREFMAXLEN);
            bool retVal = false;
            try
            {
                NativeMethods.ReadPreferencesFromDB("NeedToShowEESSApprovalAlert", outStr);
                if (outStr.ToString().ToLower() == "true")
                {
                    retVal = true;
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Same pattern as isPayrollEESSEnabled, for its own preference key.
        /// </summary>
        public static bool isMelioFeatureUsed()
        {
            StringBuilder outStr = new StringBuilder(DBPREFMAXLEN);
            bool retVal = false;
            try
            {
                NativeMethods.ReadPreferencesFromDB("MelioIsFeatureUsed", outStr);
                if (outStr.ToString().ToLower() == "true")
                {
                    retVal = true;
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        public static bool IsUserPartOfRealm(ref ROAHelper.Utils.RealmUserExecutionStatus executionStatus)
        {
            bool returnVal = false;
            try
            {
                // executionStatus is passed through by reference, so the caller sees the bridge's
                // status even when this returns false. True requires both a true result and
                // SUCCESS.
                if (FEATURESBRIDGE.IsUserPartOfRealm(ref executionStatus))
                {
                    if (executionStatus == ROAHelper.Utils.RealmUserExecutionStatus.SUCCESS)
                    {
                        returnVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("IsUserPartOfRealm: Exception in checking if user is a part of realm: " + e.Message);
            }
            return returnVal;
        }

        public static bool IsUserMMAOrCAOfRealm(ref ROAHelper.Utils.RealmUserExecutionStatus executionStatus)
        {
            bool returnVal = false;
            try
            {
                // Same two-condition rule as IsUserPartOfRealm, for the MMA or CA role check.
                if (FEATURESBRIDGE.IsUserMMAorCAofRealm(ref executionStatus))
                {
                    if (executionStatus == ROAHelper.Utils.RealmUserExecutionStatus.SUCCESS)
                    {
                        returnVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("IsUserMMAOrCAOfRealm: Exception in checking if user is MMA/CA of realm: " + e.Message);
            }
            return returnVal;
        }

        
        public static void GetIfPreroaRoaV3IsEnabledForAll()
        {
            try
            {
                bool v3DCEEnabled = false;
                bool allowedForAllSource = false;
                // Reset first, so a true value from an earlier run does not survive when the
                // conditions below fail.
                isPreRoaV3Enabled = false;
                v3DCEEnabled = CheckIfDCEEnabledForParam2(RealmManagementStr, "V3ChangesEnabled");

                // FileOpen always qualifies. MyCompany qualifies only when V3ChangesEnabled is not
                // "0", and an unset key counts as enabled. For example, an OIIADDUSER source
                // qualifies only through ALLOWEDFORALLSOURCE.
                if (SourceWorkflow == Helper.RealmManagementFileOpenSectionName ||
                    (v3DCEEnabled && SourceWorkflow == Helper.RealmManagementMyCompanySectionName))
                {
                    allowedForAllSource = true;
                }

                string allowedForAllSourceKey = ManagedConfigEngine.ConfigEngine.Instance.GetValue(RealmManagementStr, "ALLOWEDFORALLSOURCE");

                // Only an exact "1" widens eligibility to every source. A null value is checked
                // before CompareTo is called.
                if (allowedForAllSourceKey != null && allowedForAllSourceKey.CompareTo("1") == 0) // a 0 indicates the feature is disabled.
                {
                    allowedForAllSource = true;
                }

                

               
                // The native decision is consulted only for files without a realm ID. Otherwise
                // the field stays false after the reset above.
                if (string.IsNullOrEmpty(FEATURESBRIDGE.GetRealmId()) && allowedForAllSource)
                {
                    isPreRoaV3Enabled = OIIREALMMGMT.GetIfPreroaRoaV3IsEnabledForAll();
                }

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error(string.Format("Error GetIfPreroaRoaV3IsEnabledForAll: SourceWorkflow - {0} Exception -{1} ",SourceWorkflow,e));
            }
        }

        /// <summary>
        /// Same eligibility rules as GetIfPreroaRoaV3IsEnabledForAll, with the accountant native
        /// check. It does not reset isPreRoaV3Enabled first, so when the conditions fail, the value
        /// from an earlier call remains.
        /// </summary>
        public static void CheckIfPreroaV3EnabledForAccountantSKU()
        {
            try
            {
                bool v3DCEEnabled = false;
                bool allowedForAllSource = false;
                v3DCEEnabled = CheckIfDCEEnabledForParam2(RealmManagementStr, "V3ChangesEnabled");

                if (SourceWorkflow == Helper.RealmManagementFileOpenSectionName ||
                        (v3DCEEnabled && SourceWorkflow == Helper.RealmManagementMyCompanySectionName))
                {
                    allowedForAllSource = true;
                }

                string allowedForAllSourceKey = ManagedConfigEngine.ConfigEngine.Instance.GetValue(RealmManagementStr, "ALLOWEDFORALLSOURCE");

                if (allowedForAllSourceKey != null && allowedForAllSourceKey.CompareTo("1") == 0) // a 0 indicates the feature is disabled.
                {
                    allowedForAllSource = true;
                }

                if (string.IsNullOrEmpty(FEATURESBRIDGE.GetRealmId()) && allowedForAllSource)
                {
                    isPreRoaV3Enabled = OIIREALMMGMT.CheckPreroaV3IsEnabledForAccountant();
                }

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error(string.Format("Error CheckIfPreroaV3EnabledForAccountantSKU: SourceWorkflow - {0} Exception -{1} ", SourceWorkflow, e));
            }
        }


    /// <summary>
    /// True only when SHOWCANCELMESSAGE is exactly "1". No try block, so config-engine exceptions
    /// reach the caller.
    /// </summary>
    public static bool GetTheStatusOfCancelMessage()
        {
            bool isCancelButtonEnabled = false;
            string showCancelMessageVal = ManagedConfigEngine.ConfigEngine.Instance.GetValue(RealmManagementStr, "SHOWCANCELMESSAGE");

            if (showCancelMessageVal != null && showCancelMessageVal.CompareTo("1") == 0) 
            {
                isCancelButtonEnabled = true;
            }
            return isCancelButtonEnabled;

        }

        public static int GetSkipforNowCount_v2()
        {
            int skipCount = 0;
            try
            {
                StringBuilder fbPref = new StringBuilder();
                NativeMethods.ReadPreferencesFromDB("SKIPFORNOWCOUNT", fbPref);
                if (!String.IsNullOrEmpty(fbPref.ToString()))
                {
                    // Convert.ToInt32 throws on non-numeric text. The catch then leaves skipCount
                    // at 0.
                    skipCount =  Convert.ToInt32(fbPref.ToString());
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in GetSkipforNowCount_v2 menthod: Exception -" + e);
            }
            return skipCount;
        }
            public static void UpdateSkipForNowCount()
        {
            try
            {
                // The increment is done natively. This wrapper only logs failures.
                OIIREALMMGMT.UpdateSkipForNowCount();

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error UpdateSkipForNowCount : Exception -" + e);
            }
        }

        public static bool CheckIfSkipForNowIsExhausted()
        {
            try
            {
                // Stores the native answer in the shared field before returning it. That keeps
                // isSkipButtonbBlocked current for code that reads the field directly.
                isSkipButtonbBlocked = OIIREALMMGMT.CheckIfSkipForNowIsExhausted();

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error CheckIfSkipForNowIsExhausted : Exception -" + e);
            }

            return isSkipButtonbBlocked;
        }

        // Check if Bank Feeds using IDX is being used
        public static bool isBankFeedsIDXFeatureUsed()
        {
            // Same case-insensitive "true" check as the other preference flags, reading
            // IsBankFeedsIDXFeatureUsed. Any exception gives false.
            StringBuilder outStr = new StringBuilder(DBPREFMAXLEN);
            bool retVal = false;
            try
            {
                NativeMethods.ReadPreferencesFromDB("IsBankFeedsIDXFeatureUsed", outStr);
                if (outStr.ToString().ToLower() == "true")
                {
                    retVal = true;
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }


        #endregion
    }
}
