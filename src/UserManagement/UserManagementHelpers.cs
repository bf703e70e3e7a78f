/*
 * Data-contract types for the JSON that the user-management and RFA services send and receive.
 * Each public field marked DataMember maps to a JSON key of the same name. Request types nest
 * WebUserRoles and Requester, and response types nest RequiredRoles with its role entries.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace RealmMgmtManaged.UserManagement
{
    /// <summary>
    /// Request body for the validate call; webUserRoles nests a list of role id strings.
    /// </summary>
    [DataContract]
    public class ValidateAPInputData
    {
        [DataMember]
        public string realmId;
        [DataMember]
        public string pon;
        [DataMember]
        public string businessRole;
        [DataMember]
        public WebUserRoles webUserRoles;
    }

    /// <summary>
    /// Success response of the validate call. requiredRoles holds a list of offering roles and a
    /// single business role.
    /// </summary>
    [DataContract]
    public class ValidateAPISuccessBody
    {
        [DataMember]
        public string currentBusinessRole;
        [DataMember]
        public bool rfarequired;
        [DataMember]
        public RequiredRoles requiredRoles;
    }

    /// <summary>
    /// UserOfferingRole and UserBusinessRole have identical fields but stay separate types within
    /// RequiredRoles.
    /// </summary>
    [DataContract]
    public class UserOfferingRole
    {
        [DataMember]
        public string roleId;
        [DataMember]
        public string roleDesc;
    }

    [DataContract]
    public class RequiredRoles
    {
        [DataMember]
        public List<UserOfferingRole> offeringRoles;
        [DataMember]
        public UserBusinessRole businessRole;
    }

    [DataContract]
    public class UserBusinessRole
    {
        [DataMember]
        public string roleId;
        [DataMember]
        public string roleDesc;
    }

    //For RFA call
    [DataContract]
    public class RFAInputUserData
    {
        /// <summary>
        /// Carries the same fields as ValidateAPInputData plus a Requester describing who makes the
        /// request.
        /// </summary>
        [DataMember]
        public string realmId;
        [DataMember]
        public string pon;
        [DataMember]
        public Requester requester;
        [DataMember]
        public string businessRole;
        [DataMember]
        public WebUserRoles webUserRoles;
    }

    [DataContract]
    public class Requester
    {
        [DataMember]
        public string authId;
        [DataMember]
        public string emailId;
        [DataMember]
        public string fname;
        [DataMember]
        public string lname;
        [DataMember]
        public string sybaseUsername;
        [DataMember]
        public string sybaseRoles;
    }

    [DataContract]
    public class WebUserRoles
    {
        [DataMember]
        public List<string> roleIdList;
    }

    /// <summary>
    /// Error body of the RFA service, distinct from UserManagementServiceErrorBody, which the email
    /// helper parses.
    /// </summary>
    [DataContract]
    public class RFAServiceErrorBody
    {
        [DataMember]
        public string code;
        [DataMember]
        public string type;
        [DataMember]
        public string message;
        [DataMember]
        public string details;
        [DataMember]
        public string moreInfo;
    }

    /// <summary>
    /// The success body carries only a message string.
    /// </summary>
    [DataContract]
    public class RFAServiceSuccessBody
    {
        [DataMember]
        public string message;
    }
}
