/*
 * Enums for realm-management user handling: validate API versions 1 and 2, one dialog type
 * numbered 14, and four validate-action outcomes.
 */
namespace RealmMgmtManaged.UserManagement
{
    public enum ValidateAPIVersion
    {
        Validate1_0 = 1,
        Validate2_0 = 2
    }
    public enum RFADialogType
    {
        IIA_Confirmation = 14
    }
    public enum ValidateActionEnum
    {
        RFA_SEND_REQUEST,
        RFA_EDUCATION_POPUP,
        RFA_SUFFICIENT_PERMISSION,
        RFA_SERVER_ERROR
    }
}
