/*
 * Carries seven fields, each marked DataMember so a data contract serializer writes it under its
 * field name; templateId is the only number, the rest are strings.
 */
using System.Runtime.Serialization;

namespace RealmMgmtManaged.UserManagement
{
    //Request body of the user management e-mail service
    [DataContract]
    public class EmailNotificationInputUserData
    {
        [DataMember]
        public string companyName;
        [DataMember]
        public string userContent;
        [DataMember]
        public string adminContent;
        [DataMember]
        public int templateId;
        [DataMember]
        public string companyGUID;
        [DataMember]
        public string realmId;
        [DataMember]
        public string qbVersion;
    }
}
