using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ManagedCommon.Utils.Tracing;

namespace RealmMgmtManaged.UserManagement
{
    public class SybaseIUSRoleMapping
    {
        public string SybaseRoleID { get; set; }
        public string SybaseRoleName { get; set; }
        public string IUSRoleName { get; set; }
    }


    public class SybaseIUSRFARoleConfig
    {
        public IList<SybaseIUSRoleMapping> SybaseIUSRoleMappingForRFA { get; set; }
    }
    
    public static class SybaseIUSRoleMappingHelper
    {
        
        /// <summary>
        /// Loads the role mapping JSON from DCE config; any read or parse failure is logged and
        /// leaves rfaConfig null.
        /// </summary>
        private static bool getSybaseIUSRoleMapping(ref SybaseIUSRFARoleConfig rfaConfig)
        {
            rfaConfig = null;
            try
            {
                string value = RFADCEConfig.GetSybaseIUSRoleMappingAtFOMCForNonAdmin();
                // Json.NET accepts single-quoted strings, so the swapped text still parses.
                value = value.Replace("\"", "'");
                rfaConfig = JsonConvert.DeserializeObject<SybaseIUSRFARoleConfig>(value);
            }
            catch (System.Exception exc)
            {
                TraceMessage.Error("UserManagement.getSybaseIUSRoleMapping Failed to read IUS To Sybase mapping from DCE. Message =" + exc.ToString());
            }
            return (rfaConfig != null);
        }

        public static bool getSybaseIUSMapping(ref IDictionary<string, string> sybaseIUSMapping, ref IDictionary<string, string> iusSybaseMapping)
        {
            bool retval = false;
            sybaseIUSMapping = null;
            SybaseIUSRFARoleConfig rfaConfig = null;
            if (getSybaseIUSRoleMapping(ref rfaConfig))
            {
                // Both maps ignore case, so role names differing only in case share one key.
                sybaseIUSMapping = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
                iusSybaseMapping = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

                if (rfaConfig.SybaseIUSRoleMappingForRFA != null && rfaConfig.SybaseIUSRoleMappingForRFA.Count() > 0)
                { 
                    foreach (var item in rfaConfig.SybaseIUSRoleMappingForRFA)
                    {
                        // First entry wins per key: rows (A→x),(a→y) give {A:x} here and {x:A,
                        // y:a} in the reverse map.
                        if (!sybaseIUSMapping.ContainsKey(item.SybaseRoleName))
                        {
                            sybaseIUSMapping.Add(item.SybaseRoleName, item.IUSRoleName);
                        }

                        if (!iusSybaseMapping.ContainsKey(item.IUSRoleName))
                        {
                            iusSybaseMapping.Add(item.IUSRoleName, item.SybaseRoleName);
                        }
                    }
                }
                // False when either map is empty, though both maps have already been allocated.
                retval = (sybaseIUSMapping.Count() > 0) && (iusSybaseMapping.Count() > 0);
            }
            return retval;
        }
    }
}
