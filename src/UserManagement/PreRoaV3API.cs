/*
 * Data contract carrying a validateAction value and an rfarequired flag. Both are serialized as
 * members of the validate result body.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Web;
using RealmMgmtManaged.Utils;
using ManagedCommon.Utils.Tracing;

namespace RealmMgmtManaged.UserManagement
{
    [DataContract]
    public class ValidateAPIV2SuccessBody
    {
        [DataMember]
        public ValidateActionEnum validateAction;

        [DataMember]
        public bool rfarequired;

    }
}
