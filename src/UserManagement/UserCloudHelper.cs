/*
 * Declares the data shapes for company-file users, their roles and permissions, user-management
 * service replies and client metadata. Classes marked DataContract are serialized through their
 * DataMember fields under the field names as written, so renaming a field changes its serialized
 * name. A users-list response nests three levels: CompanyFileUsersResponse, then ListOfRealmUsers,
 * then each RealmUsers entry.
 */
using System;
using System.Collections.Generic;
using ROAHelper;
using ROAHelper.Utils;
using System.Runtime.Serialization;

namespace RealmMgmtManaged.UserManagement
{
    /*** For User Roles ***/
    public class SybaseUserManaged
    {
        /// <summary>
        /// Belongs to a plain holder without DataContract. It carries the same data as
        /// InputUserData, but keeps the two role arrays flat instead of wrapping them in
        /// CompanyFileUserRoles.
        /// </summary>
        public String userEmail;
        public String userPersonaId = null;
        public CompanyFileRole[] prevSybaseRoles = null;
        public CompanyFileRole[] currentSybaseRoles = null;
    }

    [DataContract]
    internal class InputUserData
    {
        [DataMember]
        public String userEmail;
        [DataMember]
        public String userPersonaId;
        /// <summary>
        /// Nests the previous and current role sets in one object, so serialized input carries them
        /// under companyFileUserRoles.
        /// </summary>
        [DataMember]
        public CompanyFileUserRoles companyFileUserRoles = null;
    }

    [DataContract]
    internal class CompanyFileUserRoles
    {
        [DataMember]
        public CompanyFileRole[] prevSybaseRoles = null;
        [DataMember]
        public CompanyFileRole[] currentSybaseRoles = null;
    }

    [DataContract]
    public class CompanyFileRole
    {
        [DataMember]
        public int roleId;
        /// <summary>
        /// Each role carries its own permission list, which is null when absent.
        /// </summary>
        [DataMember]
        public CompanyFilePermission[] permissions = null;
    }

    [DataContract]
    public class CompanyFilePermission
    {
        [DataMember]
        public int entitlementId;
        [DataMember]
        public int action;
        [DataMember]
        public int minAction;
    }

    [DataContract]
    public class CompanyFileUsersResponse
    {
        [DataMember]
        public ListOfRealmUsers companyFileUsersResponse = null;
    }

    [DataContract]
    public class ListOfRealmUsers
    {
        [DataMember]
        public List<RealmUsers> companyFileUsers = null;
    }

    [DataContract]
    public class RealmUsers
    {
        [DataMember]
        public String userPersonaId;
        [DataMember]
        public String userAuthId;
        [DataMember]
        public String userEmail;
        [DataMember]
        public String qbnRole;
        /// <summary>
        /// DataContractSerializer does not run constructors or field initializers when reading, so
        /// members missing from the data keep their type default; for these fields that default
        /// matches the initializer.
        /// </summary>
        [DataMember]
        public String[] userRoles = null;
        [DataMember]
        public bool provisional = false;
    }

    /* 
     * Set Active Persona Responses 
     */
    [DataContract]
    public class UserManagementServiceErrorBody
    {
        [DataMember]
        public String timestamp;

        [DataMember]
        public String message;

        [DataMember]
        public int userManagementStatusCode;
    }

    [DataContract]
    public class UserManagementServiceSuccessBody
    {
        [DataMember]
        public String personaId;
        [DataMember]
        public bool userUpdated = false;
    }

    /*
     * ROA APIs - Metadata for QB
     */
    [DataContract]
    internal class QBUserMetaData
    {
        [DataMember]
        public String QBMajorVersion;
        [DataMember]
        public String QBMinorVersion;
        [DataMember]
        public String QBCompanyFileName;
        [DataMember]
        public String QBCompanyGuid;
        [DataMember]
        public String QBRealmID;
        /// <summary>
        /// Like the other bools here, this reads as false when absent from the input.
        /// </summary>
        [DataMember]
        public bool QBIsUserAdmin = false;
        [DataMember]
        public bool isPaymentsEnabled = false;
        [DataMember]
        public String QBSku;
    }
}
