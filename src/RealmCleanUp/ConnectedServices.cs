/*
 * Data contracts for JSON exchanged about connected service offerings: a connection status string
 * and an array of offerings, each with a grant ID, display name and an array of feature code and
 * name pairs, plus a separate record carrying company GUID, version and realm ID.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using ManagedCommon.Utils.Tracing;

namespace RealmMgmtManaged.RealmCleanUp
{
    [DataContract]
    public class ConnectedServiceOfferings
    {
        [DataMember]
        public string isConnectedStatus;

        [DataMember]
        public connectedOfferingIds[] connectedOfferingIds;
    }

    [DataContract]
    public class connectedOfferingIds
    {
        [DataMember]
        public string grantID;

        [DataMember]
        public string displayName;

        [DataMember]
        public featureSet[] featureSet;
    }

    [DataContract]
    public class featureSet
    {
        [DataMember]
        public string code;

        [DataMember]
        public string displayName;
    }

    /// <summary>
    /// Internal, unlike the other contracts in this file, so only code in the same assembly can
    /// build or read it.
    /// </summary>
    [DataContract]
    class InputUserData
    {
        [DataMember]
        public string companyGUID;

        [DataMember]
        public string qbVersion;

        [DataMember]
        public string realmId;
    }
}
