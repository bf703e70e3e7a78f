/*
 * Wraps native exports behind static C# methods so user-management code can query the host
 * application. FEATURESBRIDGE, REALMMANAGEMENT and NativeMethods hold only P/Invoke declarations,
 * and ProxyToQB forwards calls to them. Strings come back in one of three ways: as marshaled
 * string returns, as IntPtr values copied with Marshal.PtrToStringAnsi, or through ref BSTR and
 * StringBuilder buffers that the native side fills. Most ProxyToQB wrappers catch any exception
 * from the call, such as a missing DLL or entry point, log it through TraceMessage and return an
 * empty string, false or the caller's unchanged ref values; the rest let exceptions reach the
 * caller. ProxyToQB has no fields, so no state is kept between calls.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;


using ManagedCommon.Utils.Tracing;
using ROAHelper.Utils;

namespace RealmMgmtManaged.UserManagement
{
    //admin settings
    class FEATURESBRIDGE
    {
        /* calls the api from FEATURESBRIDGE DLL */
        [DllImport("FeaturesBridge.DLL")]

        public static extern string GetRealmId();

        /// <summary>
        /// Returns a raw pointer rather than a string, so no string conversion happens here;
        /// ProxyToQB.GetCompanyName copies the text with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCompanyName();

        /// <summary>
        /// A bool return without MarshalAs is read as a 4-byte Win32 BOOL, where any non-zero value
        /// counts as true.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsAdminUser();

        [DllImport("FeaturesBridge.DLL")]
        public static extern int GetNumberOfUsersInCompany();

        [DllImport("FeaturesBridge.DLL")]
        public static extern bool IsMASEnable();

        /// <summary>
        /// The native side stores a pointer to an ANSI string in companyGuid; the pointer stays
        /// IntPtr.Zero if nothing is produced.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetCompanyGuid(ref IntPtr companyGuid);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetIAMUserId();

        /// <summary>
        /// Releases a string handed out by this DLL; GetCompanyFileGuid calls it once for each
        /// non-zero pointer it gets from GetCompanyGuid.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeleteString(IntPtr ptrString);

        [DllImport("FeaturesBridge.DLL")]
        public static extern int GetQBMajorVersion();

        [DllImport("FeaturesBridge.DLL")]
        public static extern string GetReleaseString();

        [DllImport("FeaturesBridge.DLL")]
        public static extern string GetActiveSku();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetIAMUserFirstName();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetIAMUserLastName();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CanShowRFAEducationPopup();

        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCurrentUserName();

        /// <summary>
        /// Fills the caller's RealmUserAssociation struct in place and reports the outcome as a
        /// RealmUserExecutionStatus value.
        /// </summary>
        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ROAHelper.Utils.RealmUserExecutionStatus GetRealmUserAssociation(
            ref ROAHelper.Utils.RealmUserAssociation realmUserAssociation);

        [DllImport("FeaturesBridge.dll")]
        public static extern IntPtr GetQBMainWindow();

        [DllImport("FeaturesBridge.DLL")]
        public static extern void TrackLoginSync(System.String code);

        /// <summary>
        /// Win32 INI reader: copies the value of key in section of filePath into retVal, up to size
        /// characters including the terminator, uses def when the key is absent, and returns the
        /// number of characters copied.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section,
                                                         string key,
                                                         string def,
                                                         StringBuilder retVal,
                                                         int size,
                                                         string filePath);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetQBDataFolder();

        /// <summary>
        /// I1 makes the marshaler read a one-byte bool, unlike the 4-byte BOOL default used by the
        /// other bool imports here.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsRFAOccurrenceOnCFOpen();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsTrial();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetCompanyNameForTemplate();

        /// <summary>
        /// RFAFactHelper stores its fact string here under a preference name, and clears it by
        /// writing an empty value.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern void WriteUserPreferencesToDB(string PrefName, string PrefValue);

        /// <summary>
        /// The BStr ref lets the native side replace the string, and the result is copied back into
        /// PrefValue after the call; RFAFactHelper.ReadRFAUserFactsDB reads through this.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern void ReadUserDBPreferences(string PrefName, [MarshalAs(UnmanagedType.BStr)] ref string PrefValue);

        [DllImport("FeaturesBridge.DLL")]
        public static extern string GetCompanyFileNameOnly();

        [DllImport("FeaturesBridge.DLL")]
        public static extern string GetRealmIdBeUsedforSetUpbackup();

        [DllImport("FeaturesBridge.DLL")]
        public static extern string GetSyncRealmId();

        /// <summary>
        /// The role mapping goes in; the two BStr refs come back filled by the native side.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CheckEligibilityOfNonAdminUserForRFA(string sybaseIUSRoleMappingForRFAFromDCE,
                                                           [MarshalAs(UnmanagedType.BStr)] ref string strUserIUSRolesForRFA,
                                                           [MarshalAs(UnmanagedType.BStr)] ref string strUserSybaseRolesForRFA);

        /// <summary>
        /// Both flags are outputs, marshaled as 4-byte BOOLs.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CheckTheTypeOfRoleAssignedToNonAdminUser([MarshalAs(UnmanagedType.Bool)] ref bool hasPreCannedRole,
                                                       [MarshalAs(UnmanagedType.Bool)] ref bool hasCustomRole);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetUserEmailForWhichInviteWasSent();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetMMAUserIdOfRealmInSybaseNonAdminMode();

        /// <summary>
        /// Comes from DiscoManager.DLL rather than FeaturesBridge; context is passed as an ANSI
        /// string and the result is read as a one-byte bool.
        /// </summary>
        [DllImport("DiscoManager.DLL")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool CanLaunchFeature([MarshalAs(UnmanagedType.LPStr)] string context, bool ShowWarningMessage);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool HasInviteBeenSentForCurrentSybaseUser();
    }

    /// <summary>
    /// Imports from RealmMgmt.DLL; every entry point here returns its results through ref
    /// parameters instead of a return value.
    /// </summary>
    class REALMMANAGEMENT
    {
        /* calls the api from REALMMANAGEMENT DLL */
        [DllImport("RealmMgmt.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetCFOriginVersion(ref int nMajorVer, ref int nMinorVer);

        /// <summary>
        /// The date comes back through a BStr ref that the native side may replace with a new
        /// string.
        /// </summary>
        [DllImport("RealmMgmt.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetRealmCreatedDate(
            [MarshalAs(UnmanagedType.BStr)] ref string RealmCreatedDate);

        [DllImport("RealmMgmt.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetRealmReclaimDate(
            [MarshalAs(UnmanagedType.BStr)] ref string RealmReclaimDate);

    }

    /// <summary>
    /// Preference access in QBONLI32.DLL; names and values are marshaled as ANSI strings, and
    /// bEncrypt is passed through to the native side.
    /// </summary>
    class NativeMethods
    {
        /* calls the api from QBONLI32.DLL */
        [DllImport("QBONLI32.DLL")]
        public static extern void WritePreferencesToDB([MarshalAs(UnmanagedType.LPStr)] string prefName, [MarshalAs(UnmanagedType.LPStr)] string prefValue, bool bEncrypt);

        /// <summary>
        /// prefValue is an output buffer that the native call fills; its capacity is set by the
        /// caller, as RFAFactHelper.ReadRFAUserFactsFromCFPrefs does with 40 characters.
        /// </summary>
        [DllImport("QBONLI32.DLL")]
        public static extern void ReadPreferencesFromDB([MarshalAs(UnmanagedType.LPStr)] string prefName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder prefValue, bool bEncrypt);

        /* calls the api from FEATURESBRIDGE.DLL */
        [DllImport("FeaturesBridge.DLL")]
        public static extern string ReadDBPreference(string _prefName);
    }

    //Proxy for calling unmanaged code
    class ProxyToQB
    {
        //admin settings
        public static string GetRealmId()
        {
            // The empty string is the fallback only when the native call throws; a null from the
            // native side passes through unchanged.
            string realm = "";
            try
            {
                realm = FEATURESBRIDGE.GetRealmId();
            }
            catch (Exception ex)
            {
                // Concatenating the exception logs its full ToString, stack trace included,
                // whereas several wrappers below log only ex.Message.
                TraceMessage.Error("Error in GetRealmId method:" + ex);
            }
            return realm;
        }

        //Defect 48634 - Get the dedicated realm to be used for setup backup purposes
        public static string GetRealmToBeUsedforSetUpbackup()
        {
            // Same guarded pattern as GetRealmId: any exception is logged and an empty string
            // comes back.
            string realm = "";
            try
            {
                realm = FEATURESBRIDGE.GetRealmIdBeUsedforSetUpbackup();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in GetRealmIdBeUsedforSetUpbackup method:" + ex);
            }
            return realm;
        }

        public static string GetSyncRealmId()
        {
            string realm = "";
            try
            {
                realm = FEATURESBRIDGE.GetSyncRealmId();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in GetSyncRealmId method:" + ex);
            }
            return realm;
        }
        
        /// <summary>
        /// No try/catch: a missing DLL or entry point reaches the caller as an exception, unlike
        /// the guarded wrappers.
        /// </summary>
        public static int GetQBMajorVersion()
        {
            return FEATURESBRIDGE.GetQBMajorVersion();
        }

        public static string GetReleaseString()
        {
            return FEATURESBRIDGE.GetReleaseString();
        }


        //Company File Name & GUID
        public static string GetCompanyName()
        {
            string strCompanyName = "";
            try
            {
                IntPtr pCompanyName = FEATURESBRIDGE.GetCompanyName();
                // PtrToStringAnsi copies the native text up to its terminator; a zero pointer
                // gives null, so this method can return null as well as the empty fallback.
                strCompanyName = Marshal.PtrToStringAnsi(pCompanyName);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in GetCompanyName method:" + ex);
            }
            return strCompanyName;
        }

        public static string GetCompanyFileGuid()
        {
            // Stays empty both when the call throws and when the native side returns no pointer.
            string strCompanyFileGUID = string.Empty;
            try
            {
                // Starting at zero lets the check below tell whether the native side produced a
                // string at all.
                IntPtr pString = IntPtr.Zero;
                FEATURESBRIDGE.GetCompanyGuid(ref pString);
                if(pString != IntPtr.Zero)
                {
                    strCompanyFileGUID = Marshal.PtrToStringAnsi(pString);
                    // The free comes only after the copy above, because the managed string must be
                    // taken before the native buffer is released.
                    FEATURESBRIDGE.DeleteString(pString);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Get Company GUID failed. Error:" + ex.ToString());
            }
            return strCompanyFileGUID;
        }


        //is this an admin user?
        public static bool IsAdminUser()
        {
            bool bAdminUser = false;
            try
            {
                // False is returned both for a non-admin answer and for a failed call, so callers
                // cannot tell the two apart.
                bAdminUser = FEATURESBRIDGE.IsAdminUser();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in IsAdminUser method:" + ex.Message);
            }
            return bAdminUser;
        }
        //is MAS Enable?
        public static bool IsMASEnable()
        {
            // Unguarded, like GetQBMajorVersion; exceptions propagate to the caller.
            return FEATURESBRIDGE.IsMASEnable();
        }

        public static string getQBSKU()
        {
            return FEATURESBRIDGE.GetActiveSku();
        }

        //GetIAMUserId
        public static string GetIAMUserId()
        {
            string strId = "";
            try
            {
                strId = FEATURESBRIDGE.GetIAMUserId();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("RealmMgmtManaged.UserManagement.ProxyToQB: Error in GetIAMUserId method:" + ex.Message);
            }
            return strId;
        }
        //GetSybaseUserName
        public static string GetSybaseUserName()
        {
            string strUserName = "";
            try
            {
                IntPtr pString = FEATURESBRIDGE.GetCurrentUserName();
                // As in GetCompanyName, a zero pointer yields null rather than the empty default.
                strUserName = Marshal.PtrToStringAnsi(pString);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in GetCurrentUserName method:" + ex);
            }
            return strUserName;
        }
        public static string GetIAMUserFirstName()
        {
            string strFirstName = "";
            try
            {
                strFirstName = FEATURESBRIDGE.GetIAMUserFirstName();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("RealmMgmtManaged.UserManagement.ProxyToQB: Error in GetIAMUserFirstName method:" + ex.Message);
            }
            return strFirstName;
        }
        public static string GetIAMUserLastName()
        {
            string strLastName = "";
            try
            {
                strLastName = FEATURESBRIDGE.GetIAMUserLastName();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("RealmMgmtManaged.UserManagement.ProxyToQB: Error in GetIAMUserLastName method:" + ex.Message);
            }
            return strLastName;
        }


        // get realm user association
        public static RealmUserExecutionStatus GetRealmUserAssociation(
            ref RealmUserAssociation realmUserAssociation)
        {
            // Passes the caller's struct straight through by reference, so the caller sees the
            // native fill; exceptions are not caught.
            return FEATURESBRIDGE.GetRealmUserAssociation(ref realmUserAssociation);
        }

        //get current user IUS ID
        public static string getCurrentLoggedInUserID()
        {
            // Same native call as GetIAMUserId but without its catch, so a failure throws instead
            // of yielding an empty string.
            return FEATURESBRIDGE.GetIAMUserId();
        }

        //get QB main window
        public static IntPtr GetQBMainWindow()
        {
            // Returns the native handle as is; IntPtr.Zero is not checked here.
            return FEATURESBRIDGE.GetQBMainWindow();
        }

        //can show RFA education popup
        public static bool CanShowRFAEducationPopup()
        {
            bool bSuccess = false;
            try
            {
                bSuccess = FEATURESBRIDGE.CanShowRFAEducationPopup();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in CanShowRFAEducationPopup method:" + ex.Message);
            }
            return bSuccess;
        }

        // log sync message
        public static void LogMessage(string message)
        {
            // The message goes to the native tracker first and then to the managed trace; if the
            // native call throws, no trace line is written and the exception reaches the caller.
            FEATURESBRIDGE.TrackLoginSync(message);
            TraceMessage.Info(message);
        }

        public static void LogErrorMessage(string message)
        {
            FEATURESBRIDGE.TrackLoginSync(message);
            // Same order as LogMessage, but the managed trace records the message at error level.
            TraceMessage.Error(message);
        }

        //get CF Version
        public static void GetCFOriginVersion(ref int nMajorVer, ref int nMinorVer)
        {
            try
            {
                // If the call throws, nMajorVer and nMinorVer keep the values the caller passed
                // in.
                REALMMANAGEMENT.GetCFOriginVersion(ref nMajorVer, ref nMinorVer);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in GetCFOriginVersion method:" + ex.Message);
            }
        }

        //get realm created date
        public static void GetRealmCreatedDate(ref string RealmCreatedDate)
        {
            try
            {
                // On failure RealmCreatedDate is left as the caller passed it.
                REALMMANAGEMENT.GetRealmCreatedDate(ref RealmCreatedDate);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in GetRealmCreatedDate method:" + ex.Message);
            }
        }

        //get realm reclaim date
        public static void GetRealmReclaimDate(ref string RealmReclaimDate)
        {
            try
            {
                // On failure RealmReclaimDate is left as the caller passed it.
                REALMMANAGEMENT.GetRealmReclaimDate(ref RealmReclaimDate);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in GetRealmReclaimDate method:" + ex.Message);
            }
        }

        public static bool IsRFAOccurrenceOnCFOpen() // QB_US_RFAMultiCF_BAAR_Migration- RFAMultipleCF
        {
            bool bRFAOccuranceOnCFOpen = false;
            try
            {
                // Uses the one-byte bool import; false is also the result when the call throws.
                bRFAOccuranceOnCFOpen = FEATURESBRIDGE.IsRFAOccurrenceOnCFOpen();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in IsRFAOccurrenceOnCFOpen method:" + ex.Message);
            }
            return bRFAOccuranceOnCFOpen;
        }

        //is it a trial user?
        public static bool IsTrial()
        {
            bool bTrialUser = false;
            try
            {
                bTrialUser = FEATURESBRIDGE.IsTrial();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in IsTrial method:" + ex.Message);
            }
            return bTrialUser;
        }

        #region AssignedUsersGrid

        //get user for which nonadmin invite got sent.
        public static string GetUserEmailForWhichInviteWasSent()
        {
            string ReceivingMail = "";
            try
            {
                // An empty string on failure is indistinguishable from an empty native result.
                ReceivingMail = FEATURESBRIDGE.GetUserEmailForWhichInviteWasSent();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in fetching the user email for which invite was sent -" + ex);
            }
            return ReceivingMail;
        }

        public static string GetMMAUserIdOfRealmInSybaseNonAdminMode()
        {
            string strMMAUserID = "";
            try
            {
                // Returns the empty default if the native call throws.
                strMMAUserID = FEATURESBRIDGE.GetMMAUserIdOfRealmInSybaseNonAdminMode();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in fetching the cached primary admin userID in sybase admin mode -" + ex);
            }
            return strMMAUserID;
        }
        #endregion

        // can launch feature based on user privilege
        public static bool CanLaunchFeature(string context, bool ShowWarningMessage)
        {
            // Unguarded: a DiscoManager.DLL load failure throws to the caller; ShowWarningMessage
            // is forwarded unchanged.
            return FEATURESBRIDGE.CanLaunchFeature(context, ShowWarningMessage);
        }
    }
}
