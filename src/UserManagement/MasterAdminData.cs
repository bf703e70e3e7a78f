/*
 * Holds three identifiers for the master admin, userId, authId and digitalIdentityId, marked as
 * data contract members so they can be serialized.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using RealmMgmtManaged.Utils;
using ManagedCommon.Utils.Tracing;

namespace RealmMgmtManaged.UserManagement
{
    [DataContract]
    public class MasterAdminData
    {
        [DataMember]
        public string userId;

        [DataMember]
        public string authId;

        [DataMember]
        public string digitalIdentityId;
    }
}
