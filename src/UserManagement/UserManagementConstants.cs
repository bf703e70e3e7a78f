/*
 * Defines the enumerations and callback delegate types shared by user management, RFA and
 * realm-cleanup code: service status codes, roles, session and notification states, fact fields
 * and workflow choices. Most members use implicit numbering, so inserting a member in the middle
 * shifts the value of every member after it.
 */
using SetUp.Utils;

namespace RealmMgmtManaged.UserManagement
{
    /// <summary>
    /// These are the User Management Service Specific Status Codes
    /// </summary>
    public enum UserManagementServiceStatusCode
    {
        /// <summary>
        /// Success codes are 0 to 3 and error codes start at 20, which leaves room to add codes in
        /// either group.
        /// </summary>
        RESULT_OK_GENERIC = 0
        , RESULT_OK_NO_CHANGE = 1
        , RESULT_OK_INVITED = 2
        , RESULT_OK_UPDATED = 3
        , RESULT_ERR_GENERIC = 20
        , RESULT_ERR_MULTIPLE_EXISTING_PERSONA = 21
    }

    /// <summary>
    /// This enums explains a user role in a Realm
    /// </summary>
    public enum BusinessRole
    {
        /// <summary>
        /// Values after EMPLOYEE are implicit: CA is 1, MMA 2, NOT_PART_OF_REALM 3 and UNKNOWN 4.
        /// </summary>
        EMPLOYEE = 0,
        CA,
        MMA,
        NOT_PART_OF_REALM,
        UNKNOWN
    }


    public enum OfferingRole
    {
        /// <summary>
        /// UNKNOWN is 0, so a default-initialized OfferingRole reads as UNKNOWN.
        /// </summary>
        UNKNOWN,
        Basic_User,
        Payments_Full_User,
        Payments_Limited_Admin,
        Payments_Full_Admin,
        Payroll_Processor,
        Payroll_Manager,
        ANY_FROM_SPECIFIED
    }

    /// <summary>
    /// Session type
    /// </summary>
    public enum SessionType
    {
        /// <summary>
        /// UNKNOWN is 0 and is the default value of the type.
        /// </summary>
        UNKNOWN,
        HYDRATED,
        NON_HYDRATED,
    }
    public enum EmailNotificationStatus
    {
        /// <summary>
        /// NONE is 0 and is the default value of the type.
        /// </summary>
        NONE,

        /// <summary>
        /// All is well!
        /// Used by master user to nominate a new admin user.
        /// </summary>
        SUCCESS,

        /// <summary>
        /// The service was unable to send nomination email to the user.
        /// </summary>
        FAILURE,

        /// <summary>
        /// An exception occured while nominating.
        /// </summary>
        EXCEPTION
    }

    public enum BIT_LIMIT
    {
        /// <summary>
        /// Values are explicit, 1 to 3, so no member is 0.
        /// </summary>
        SINGLE = 1,
        DOUBLE = 2,
        TRIPLE = 3
    }

    /// <summary>
    /// Callback that hands the RoaStatus of an RFA flow to its handler.
    /// </summary>
    public delegate void DelegateRFAFlowCompleted(RoaStatus status);

    public delegate void DelegateRFAPopUpUCComplete();

    /// <summary>
    /// Receives the RFAOptions used for the request that was sent.
    /// </summary>
    public delegate void DelegateRFARequestSendComplete(RFAOptions rfaOptions);

    public enum PointOfNeed
    {
        /// <summary>
        /// None is 0, so the remaining points take 1 to 7 in declaration order.
        /// </summary>
        None = 0,
        MyCompany,
        FileOpen,
        PayrollACTDD,
        PayrollACTAssisted,
        PayrollACTAssistedSAA,
        PaymentsOnboarding,
        PayrollHcmGuidelineLaunch
    }

    public enum RFAFactFields
    {
        /// <summary>
        /// Nineteen members numbered 0 to 18 in declaration order; add new fields at the end to
        /// keep existing numbers.
        /// </summary>
        RFA_FILE_OPEN_MYCOMPANY_PRE_ROA_VIEWED = 0,
        RFA_FILE_OPEN_MYCOMPANY_ROA_VIEWED,
        RFA_FILE_OPEN_MYCOMPANY_USER_IS_MMA,
        RFA_FILE_OPEN_MYCOMPANY_USER_IS_PART_OF_REALM,
        RFA_FILE_OPEN_MYCOMPANY_REQUEST_FOR_ACCESS_SENT,
        RFA_OTHER_ACCESS_POINTS_PRE_ROA_VIEWED,
        RFA_OTHER_ACCESS_POINTS_ROA_VIEWED,
        RFA_OTHER_ACCESS_POINTS_USER_IS_MMA,
        RFA_OTHER_ACCESS_POINTS_USER_IS_PART_OF_REALM,
        RFA_OTHER_ACCESS_POINTS_REQUEST_FOR_ACCESS_SENT,
        RFA_FILE_OPEN_MYCOMPANY_NONADMIN_PRE_ROA_VIEWED,
        RFA_FILE_OPEN_MYCOMPANY_NONADMIN_ROA_VIEWED,
        RFA_FILE_OPEN_MYCOMPANY_NONADMIN_USER_IS_MMA,
        RFA_FILE_OPEN_MYCOMPANY_NONADMIN_USER_IS_PART_OF_REALM,
        RFA_FILE_OPEN_MYCOMPANY_NONADMIN_REQUEST_FOR_ACCESS_SENT,
        RFA_FILE_OPENED_BY_NON_ADMIN,
        RFA_FILE_OPENED_BY_USER_HAVING_PRE_CANNED_ROLES,
        RFA_FILE_OPENED_BY_USER_HAVING_CUSTOM_ROLES,
        RFA_V3_SCREEN_SHOWN_ADMIN_NONADMIN
    }

    public enum RFAServiceStatusCode
    {
        /// <summary>
        /// Values equal the HTTP status codes they name, so a numeric status can be cast straight
        /// to this enum.
        /// </summary>
        RESULT_OK = 200,
        RESULT_ERR_BAD_REQUEST = 400,
        RESULT_ERR_AUTH_FAILED = 401,
        RESULT_ERR_UNAUTHORIZED = 403,
        RESULT_ERR_NOTACCEPTABLE = 406,
        RESULT_ERR_UNEXPECTED = 500
    }

    public enum RFAStatus
    {
        /// <summary>
        /// NONE is 0 and the rest follow implicitly, ending with RFA_PRE_ROA_WINDOW_CLOSED at 18.
        /// </summary>
        NONE = 0,
        RFA_SUCCESS_REQUEST_SENT,
        RFA_SUCCESS_PART_OF_REALM,
        RFA_SUCCESS_USER_IS_MMA,
        SHOW_RFA_SUCCESS_DIALOG,
        SHOW_RFA_USER_CONSENT_DIALOG,
        SHOW_RFRA_REQUEST_SENT_POPUP,
        SHOW_EDUCATION_POPUP,
        SEND_RFA_REQUEST,
        SHOW_RFA_SERVER_ERROR,
        RFA_FAILURE_SERVER_ERROR,
        RFA_FEATURE_IS_DISABLED,
        NO_REALM_UNSUPPORTED,
        NON_ADMIN_UNSUPPORTED,
        COUNTRY_UNSUPPORTED,
        OAUTH_TOKEN_EXPIRED,
        NO_INTERNET,
        GRANTS_MISSING_ERROR,
        RFA_PRE_ROA_WINDOW_CLOSED
    }

    public enum RFASubWorkflow
    {
        /// <summary>
        /// NONE is 0, RFA 1, RFRA 2 and RFRA_USER_CONSENT 3.
        /// </summary>
        NONE = 0,
        RFA,
        RFRA,
        RFRA_USER_CONSENT
    }

    public enum RealmCleanUpworkflow
    {
        /// <summary>
        /// REALMCLEANUP is 0 and RESETINTUITID is 1.
        /// </summary>
        REALMCLEANUP = 0,
        RESETINTUITID
    }
}
