/*
 * Declares the managed entry points through which .NET code calls exported functions of three
 * native libraries: RealmMgmt.DLL, FeaturesBridge.DLL and QBONLI32.DLL. The declarations are
 * grouped into three static classes. No method has a managed body. Each call goes through the
 * P/Invoke marshaller, which loads the named DLL on first use, finds the export named in
 * EntryPoint, converts the arguments and converts the result back. Strings cross as ANSI text
 * unless a BStr attribute says otherwise, and bool values cross as 4-byte Win32 BOOLs. Ref
 * parameters and StringBuilder buffers let the native side write values back to the caller, and
 * the classes themselves hold no state.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RealmMgmtManaged
{
    /// <summary>
    /// Every member is static and extern, so the class has no fields and needs no instance.
    /// Declarations without a CallingConvention use the default Winapi convention, which is StdCall
    /// on 32-bit Windows. Those marked Cdecl must match exports built that way. On 64-bit Windows
    /// there is a single convention, so the setting has no effect there.
    /// </summary>
    internal class OIIREALMMGMT
    {
        /// <summary>
        /// The int result is passed through unchanged, so any count or sentinel value comes
        /// straight from the export. If the DLL or the export cannot be found, DllNotFoundException
        /// or EntryPointNotFoundException is raised on the first call, not when the class loads.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "getOIISomeOneElseSkipCount")]
        public static extern int getOIISomeOneElseSkipCount();

        [DllImport("RealmMgmt.DLL", EntryPoint = "getDCE_OIIUserSkipCount")]
        public static extern int getDCE_OIIUserSkipCount();

        /// <summary>
        /// A bool return is marshalled as a 4-byte BOOL: a native 0 becomes false, and any non-zero
        /// value, for example 1 or -1, becomes true.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "IsCFFrequencyEnabled")]
        public static extern bool IsCFFrequencyEnabled();

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetSomeoneElseRemindMeDays")]
        public static extern int GetSomeoneElseRemindMeDays();

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetReloginRemindMeDays")]
        public static extern int GetReloginRemindMeDays();

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetAltF4Days")]
        public static extern int GetAltF4Days();

        /// <summary>
        /// The gettotal argument also goes out as a 4-byte BOOL, true as 1 and false as 0, and it
        /// is the only input this day-count query takes.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "GetTotalSkipDays")]
        public static extern int GetTotalSkipDays(bool gettotal);

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetSomeOneElseMaxSkipCnt")]
        public static extern int GetSomeOneElseMaxSkipCnt();

        [DllImport("RealmMgmt.DLL", EntryPoint = "OnlyLimitedSkipForAdmin")]
        public static extern bool OnlyLimitedSkipForAdmin();

        [DllImport("RealmMgmt.DLL", EntryPoint = "CheckSomeoneElseSkipEnabled")]
        public static extern bool CheckSomeoneElseSkipEnabled();

        [DllImport("RealmMgmt.DLL", EntryPoint = "IsOIIRealmMgmtEnabled")]
        public static extern bool IsOIIRealmMgmtEnabled();

        [DllImport("RealmMgmt.DLL", EntryPoint = "IsSkipCountSofBlock")]
        public static extern bool IsSkipCountSofBlock();

        /// <summary>
        /// Cdecl means the caller removes the arguments from the stack after the call. The declared
        /// convention has to match how the export was built.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "IsRealmReclaimEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsRealmReclaimEnabled();

        [DllImport("RealmMgmt.DLL", EntryPoint = "CheckForPayrollSubscription")]
        public static extern bool CheckForPayrollSubscription();

        [DllImport("RealmMgmt.DLL", EntryPoint = "isRealmReclaimRemindeMeHardBlockEnabled")]
        public static extern bool isRealmReclaimRemindeMeHardBlockEnabled();


        [DllImport("RealmMgmt.DLL", EntryPoint = "realmReclaimTotalSkipDaysCount")]
        public static extern int realmReclaimTotalSkipDaysCount();


        [DllImport("RealmMgmt.DLL", EntryPoint = "GetDCEStatusOfBackButton")]
        public static extern bool GetDCEStatusOfBackButton();

        [DllImport("RealmMgmt.DLL", EntryPoint = "CheckIfUserHasExahaustedBackButton")]
        public static extern bool CheckIfUserHasExahaustedBackButton();

        [DllImport("RealmMgmt.DLL", EntryPoint = "UpdateBackButtonStatus")]
        public static extern bool UpdateBackButtonStatus();

        [DllImport("RealmMgmt.DLL", EntryPoint = "UpdateIAmNotAdminButtonCount")]
        public static extern void UpdateIAmNotAdminButtonCount();

        [DllImport("RealmMgmt.DLL", EntryPoint = "isRealmReclaimPreRoaWindowClosable")]
        public static extern bool isRealmReclaimPreRoaWindowClosable();

        /// <summary>
        /// A string return is read as a null-terminated ANSI buffer and copied into a managed
        /// string, and the native pointer is then released with CoTaskMemFree. The export therefore
        /// has to return memory from the COM task allocator, and a null pointer comes back as null.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "getNonAdminReccurrenceInDays", CallingConvention = CallingConvention.Cdecl)]
        public static extern string getNonAdminReccurrenceInDays();


        /// <summary>
        /// Each ref parameter is passed as a pointer to the caller's variable, so the five values
        /// written by the native code appear in the caller's locals after the call. The two bool
        /// refs are 4-byte BOOLs, and the int result is separate from these outputs.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "OIIRealmMgt_readDCEValues")]
        public static extern int OIIRealmMgt_readDCEValues(ref int SomeElseMaxSkipCount, ref int SomeOneElseRemindDays,
                        ref bool SomeoneElseSkipEnabled, ref int AdminSkipDaysMax, ref bool isLimitedSkipEnabledAdmin);

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetNonAdminDaysLeftForEmailReminder", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetNonAdminDaysLeftForEmailReminder();
        
        [DllImport("RealmMgmt.DLL", EntryPoint = "IsNonAdminEmailReminderEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsNonAdminEmailReminderEnabled();
        
        [DllImport("RealmMgmt.DLL", EntryPoint = "GetNonAdminEmailReminderMaxClickCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetNonAdminEmailReminderMaxClickCount();
        
        [DllImport("RealmMgmt.DLL", EntryPoint = "GetNonAdminEmailReminderMaxDays", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetNonAdminEmailReminderMaxDays();

        /// <summary>
        /// The three string inputs go out as ANSI copies. Both StringBuilders are handed over as
        /// writable ANSI buffers sized from their Capacity and are copied back into the builders
        /// after the call. Callers must set a Capacity large enough for the encrypted text
        /// beforehand, because the native side sees only that buffer.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "GetEncryptedPayloadToSendEmail", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetEncryptedPayloadToSendEmail([MarshalAs(UnmanagedType.LPStr)]string adminEmailId, [MarshalAs(UnmanagedType.LPStr)]string userEmailId, [MarshalAs(UnmanagedType.LPStr)]string timestamp, [MarshalAs(UnmanagedType.LPStr)]StringBuilder userEncryptedContent, [MarshalAs(UnmanagedType.LPStr)]StringBuilder adminEncryptedContent);

        /// <summary>
        /// The count passes by value. Reading it back through GetNonAdminEmailReminderCount returns
        /// whatever the native side holds, since nothing is cached in this class.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "SetNonAdminEmailReminderCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNonAdminEmailReminderCount(int count);


        [DllImport("RealmMgmt.DLL", EntryPoint = "GetNonAdminEmailReminderCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetNonAdminEmailReminderCount();

        /// <summary>
        /// Returns nothing, so the caller cannot tell from this call alone whether the native close
        /// succeeded.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "CloseCompanyFile", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseCompanyFile();

        /// <summary>
        /// Follows the same string-return rules as above: the token text is copied into a managed
        /// string and the native buffer is freed with CoTaskMemFree.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "GetSimpleAuthTokenForUserMgmtService", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetSimpleAuthTokenForUserMgmtService();
        
        /// <summary>
        /// This pair and the file-open counter pair below follow the same set-by-value, read-back
        /// pattern as the email reminder count.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "SetNonAdminCloseButtonCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNonAdminCloseButtonCount(int count);
        
        [DllImport("RealmMgmt.DLL", EntryPoint = "GetNonAdminCloseButtonCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetNonAdminCloseButtonCount();

        [DllImport("RealmMgmt.DLL", EntryPoint = "SetNonAdminFlowFileOpenExecutedCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNonAdminFlowFileOpenExecutedCount(int count);

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetNonAdminFlowFileOpenExecutedCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetNonAdminFlowFileOpenExecutedCount();

        [DllImport("RealmMgmt.DLL", EntryPoint = "IsNonAdminEmailReminderHardBlockEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsNonAdminEmailReminderHardBlockEnabled();

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetNonAdminEmailReminderMaxCloseButtonCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetNonAdminEmailReminderMaxCloseButtonCount();

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetNonAdminEmailReminderMaxEmailSentCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetNonAdminEmailReminderMaxEmailSentCount();

        [DllImport("RealmMgmt.DLL", EntryPoint = "IsNonAdminEmailReminderCloseButtonFlowEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsNonAdminEmailReminderCloseButtonFlowEnabled();

        [DllImport("RealmMgmt.DLL", EntryPoint = "TriggerRealmArchivalBackup")]
        public static extern void TriggerRealmArchivalBackup();

        [DllImport("RealmMgmt.DLL", EntryPoint = "TriggerRealmCleanUp")]
        public static extern void TriggerRealmCleanUp();

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetRealmToBeUsedForSetUpBackUp")]
        public static extern string GetRealmToBeUsedForSetUpBackUp();

        [DllImport("RealmMgmt.DLL", EntryPoint = "isProPremierPlusSKU", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool isProPremierPlusSKU();

        [DllImport("RealmMgmt.DLL", EntryPoint = "IsResetRevampShortcutEnabled")]
        public static extern bool IsResetRevampShortcutEnabled();
        [DllImport("RealmMgmt.DLL", EntryPoint = "TriggerResetInRevampFlow")]
        public static extern bool TriggerResetInRevampFlow();
        /// <summary>
        /// realmId goes out as a null-terminated ANSI copy under the default CharSet, so characters
        /// outside the current code page are replaced during conversion. The int result comes back
        /// unchanged.
        /// </summary>
        [DllImport("RealmMgmt.DLL", EntryPoint = "ProcessRealmInputToRestoreRealm")]
        public static extern int ProcessRealmInputToRestoreRealm(String realmId);
        [DllImport("RealmMgmt.DLL", EntryPoint = "GetRealmInputFieldValue")]
        public static extern string GetRealmInputFieldValue();

        [DllImport("RealmMgmt.DLL", EntryPoint = "IsSendEmailResetRevampFlowEnabled")]
        public static extern bool IsSendEmailResetRevampFlowEnabled();

        [DllImport("RealmMgmt.DLL", EntryPoint = "GetIfPreroaRoaV3IsEnabledForAll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetIfPreroaRoaV3IsEnabledForAll();

        [DllImport("RealmMgmt.DLL", EntryPoint = "CheckIfThisAccountantSKU", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CheckIfThisAccountantSKU();

        [DllImport("RealmMgmt.DLL", EntryPoint = "CheckPreroaV3IsEnabledForAccountant", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CheckPreroaV3IsEnabledForAccountant();

        [DllImport("RealmMgmt.DLL", EntryPoint = "UpdateSkipForNowCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateSkipForNowCount();

        [DllImport("RealmMgmt.DLL", EntryPoint = "CheckIfSkipForNowIsExhausted", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CheckIfSkipForNowIsExhausted();
    }


    /// <summary>
    /// Mixes plain ANSI strings, in/out BSTR strings and by-reference status values. Like the class
    /// above, it is static-only and keeps no state.
    /// </summary>
    internal class FEATURESBRIDGE
    {
        /// <summary>
        /// BStr with ref sends the current string as a BSTR and replaces the caller's variable with
        /// the BSTR the native side leaves in place. The caller therefore reads the admin email
        /// from its own variable after the call, not from a return value.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetTheAdminEmailID")]
        public static extern void GetTheAdminEmailID([MarshalAs(UnmanagedType.BStr)] ref string adminEmailID);
        /// <summary>
        /// Both IDs go out as ANSI strings, and the 4-byte BOOL result becomes true for any
        /// non-zero value.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsOfferingIDPresentInGrants")]
        public static extern bool IsOfferingIDPresentInGrants(String RealmID, String offeringID);
        [DllImport("FeaturesBridge.DLL", EntryPoint = "SetTheAdminEmailID")]
        public static extern void SetTheAdminEmailID(String emailID);
        [DllImport("FeaturesBridge.DLL", EntryPoint = "SetReloginRemindMeData")]
        public static extern void SetReloginRemindMeData(String remdindMeDate, String remindMeStartDate);
        [DllImport("FeaturesBridge.DLL", EntryPoint = "SetReloginSignInDate")]
        public static extern void SetReloginSignInDate(String SigninDate);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "WriteUserPreferencesToDB")]
        public static extern void WriteUserPreferencesToDB(String PrefName, String PrefValue);

        /// <summary>
        /// PrefName goes out as an ANSI string, while the value comes back through the ref BSTR
        /// argument, as with GetTheAdminEmailID.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "ReadUserDBPreferences")]
        public static extern void ReadUserDBPreferences(String PrefName, [MarshalAs(UnmanagedType.BStr)] ref string PrefValue);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateSourceforOIISign")]
        public static extern bool UpdateSourceforOIISign([MarshalAs(UnmanagedType.LPStr)] string pParam);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "StartWorksExecuteQBCommand")]
        public static extern int StartWorksExecuteQBCommand([MarshalAs(UnmanagedType.LPStr)] string cmd);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateBlockFlagForCF")]
        public static extern void UpdateBlockFlagForCF([MarshalAs(UnmanagedType.LPStr)] string blocked);

        /// <summary>
        /// Windows resolves DLL names without regard to case, so FeaturesBridge.dll and
        /// FeaturesBridge.DLL load the same module. The date string goes out as ANSI.
        /// </summary>
        [DllImport("FeaturesBridge.dll", EntryPoint = "updateOII_REALMRECLAIMREMINDMEDATE")]
        public static extern void updateOII_REALMRECLAIMREMINDMEDATE(string datePassesAsString);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "SetIsSignUpFlow")]
        public static extern void SetIsSignUpFlow(String IsSignUpFlow);


        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsTSheetsActivated")]
        public static extern bool IsTSheetsActivated();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "UserHasMAS")]
        public static extern bool UserHasMAS();


        /// <summary>
        /// Both names are marshalled explicitly as LPStr, which matches the ANSI default used for
        /// the unattributed string parameters in this class.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetKillSwitchValue")]
        public static extern bool GetKillSwitchValue([MarshalAs(UnmanagedType.LPStr)]string SectionName, [MarshalAs(UnmanagedType.LPStr)]string KeyName);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetCompanyName", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetCompanyName();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetCompanyNameForTemplate", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetCompanyNameForTemplate();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetRealmId", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetRealmId();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetMMAUserIdOfRealm", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetMMAUserIdOfRealm();


        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetIAMUserId", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetIAMUserId();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsUserMMAOfRealm")]
        public static extern bool IsUserMMAOfRealm([MarshalAs(UnmanagedType.LPStr)] string pParam);

        /// <summary>
        /// The RealmUserExecutionStatus value is passed by reference as a pointer, so the native
        /// code can write a status back into the caller's variable as well as returning the bool.
        /// The same holds for IsUserPartOfRealm and IsUserMMAAndSuperAdminOfRealm.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsUserMMAorCAofRealm")]
        public static extern bool IsUserMMAorCAofRealm(ref ROAHelper.Utils.RealmUserExecutionStatus executionStatus);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsUserPartOfRealm")]
        public static extern bool IsUserPartOfRealm(ref ROAHelper.Utils.RealmUserExecutionStatus executionStatus);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateCFOIIFlag_RealmReClaimDate")]
        public static extern void UpdateCFOIIFlag_RealmReClaimDate();

        /// <summary>
        /// Unlike the two ref-status calls above, this one is declared Cdecl. Its export must use
        /// that convention, while theirs use the default.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsUserMMAAndSuperAdminOfRealm", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsUserMMAAndSuperAdminOfRealm(ref ROAHelper.Utils.RealmUserExecutionStatus executionStatus);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetCompanyFileNameOnly")]
        public static extern string GetCompanyFileNameOnly();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetMyCompanyName")]
        public static extern string GetMyCompanyName();

        /// <summary>
        /// Takes the name as an ANSI string and also returns a string. That result is copied and
        /// its native buffer freed, like the other string returns.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "SetMyCompanyName")]
        public static extern string SetMyCompanyName(string myCompanyName);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetCompanyFileName")]
        public static extern string GetCompanyFileName();
        
        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsCRMConfigured")]
        public static extern bool IsCRMConfigured();
        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsWC3AppsConfigured")]
        public static extern bool IsWC3AppsConfigured();
        [DllImport("FeaturesBridge.DLL", EntryPoint = "clearReloginDate")]
        public static extern bool clearReloginDate();


        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetTRONUsedForMoneyMovementOnboarding")]
        public static extern bool GetTRONUsedForMoneyMovementOnboarding();


        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsTSheetsWebConnectorIntegrated")]
        public static extern bool IsTSheetsWebConnectorIntegrated();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetCompanyNameForRM", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetCompanyNameForRM();
    }


    /// <summary>
    /// Collects preference read/write exports from QBONLI32.DLL and two FeaturesBridge.DLL exports,
    /// one of which refreshes the sign-in name.
    /// </summary>
    internal class NativeMethods
    {
        /// <summary>
        /// bEncrypt is a C# optional parameter: the compiler inserts false at call sites that omit
        /// it. The value reaches the native code as a 4-byte BOOL, 0 for false and 1 for true.
        /// </summary>
        [DllImport("QBONLI32.DLL", EntryPoint = "WritePreferencesToDB")]
        public static extern void WritePreferencesToDB(
            [MarshalAs(UnmanagedType.LPStr)] string prefName,
            [MarshalAs(UnmanagedType.LPStr)] string prefValue,
            bool bEncrypt = false);

        /// <summary>
        /// prefValue is an output buffer that the native code fills only up to the builder's
        /// Capacity. A caller expecting a 100-character value must therefore create the
        /// StringBuilder with a Capacity of at least 100 before calling.
        /// </summary>
        [DllImport("QBONLI32.DLL", EntryPoint = "ReadPreferencesFromDB")]
        public static extern void ReadPreferencesFromDB(
            [MarshalAs(UnmanagedType.LPStr)] string prefName,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder prefValue,
            bool bEncrypt = false);

        /// <summary>
        /// Unlike ReadPreferencesFromDB, the value comes back as the return string, so the caller
        /// supplies no buffer. The native result is copied and freed with CoTaskMemFree, and
        /// _prefName goes out as ANSI.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "ReadDBPreference")]
        public static extern string ReadDBPreference(
            string _prefName);

        /// <summary>
        /// Takes no arguments and returns nothing, so any effect of the refresh is visible only
        /// through later calls into the native libraries.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "RefreshSignInName", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RefreshSignInName();
    }
}
