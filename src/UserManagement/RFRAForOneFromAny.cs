/*
 * Decides whether a request for access is needed because the connected user holds none of the
 * requested offering roles. isRFRARequiredForAny finds the connected user's role names in the
 * realm user list. getMissingRoles maps each name through sybaseIUSMapping to an OfferingRole and
 * checks it against rfaOptions.offeringRoles. When nothing matches, each requested role that has
 * an entry in iusSybaseMapping is written into missingRoles with its description.
 * isAnyOfRoleRequested and isFeatureEnabled are separate checks: one for the ANY_FROM_SPECIFIED
 * marker, one for the config switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagedCommon.Utils.Tracing;

namespace RealmMgmtManaged.UserManagement
{
    public class RFRAForOneFromAny
    {

        private const string AnyRoleConfig = "RFA_ANYROLECHECK_ENABLED";

        /// <summary>
        /// Returns true when none of the user's roles matches a requested role. Starting at true
        /// means a null role list, or one with no match, counts as missing. If the mapping lookup
        /// fails, it also returns true, and missingRoles is left untouched.
        /// </summary>
        private static bool getMissingRoles(RFAOptions rfaOptions, string[] availableRoles, ref RequiredRoles missingRoles)
        {
            bool retval = true;
            OfferingRole[] availOfferingRoles = rfaOptions.offeringRoles;

            IDictionary<string, string> iusSybaseMapping = null;
            IDictionary<string, string> sybaseIUSMapping = null;

            if (SybaseIUSRoleMappingHelper.getSybaseIUSMapping(ref sybaseIUSMapping, ref iusSybaseMapping))
            {
                string iusRoleName = null;
                OfferingRole offeringRoleId = OfferingRole.UNKNOWN;
                if (availableRoles != null)
                {
                    foreach (string role in availableRoles)
                    {
                        // A role with no mapping leaves iusRoleName null. Enum.TryParse then fails
                        // and leaves the enum's zero value, and that value is still tested against
                        // the requested list.
                        sybaseIUSMapping.TryGetValue(role, out iusRoleName);
                        Enum.TryParse<OfferingRole>(iusRoleName, out offeringRoleId);
                        if (availOfferingRoles.Contains(offeringRoleId))
                        {
                            retval = false;
                            break;
                        }
                    }
                }
                else
                {
                    ProxyToQB.LogMessage("getMissingRoles: No roles available for user.");
                }

                if (retval == true)
                {
                    if (missingRoles == null)
                    {
                        missingRoles = new RequiredRoles();
                    }

                    // Any previous list is replaced, so missingRoles holds only the result of this
                    // call.
                    missingRoles.offeringRoles = new List<UserOfferingRole>();

                    foreach (OfferingRole offeringRole in availOfferingRoles)
                    {
                        // Requested roles without an entry in iusSybaseMapping are left out. The
                        // list can therefore be shorter than rfaOptions.offeringRoles, or empty.
                        if (iusSybaseMapping.ContainsKey(offeringRole.ToString()))
                        {
                            UserOfferingRole userOfferingRole = new UserOfferingRole();
                            userOfferingRole.roleId = offeringRole.ToString();
                            iusSybaseMapping.TryGetValue(offeringRole.ToString(), out userOfferingRole.roleDesc);
                            missingRoles.offeringRoles.Add(userOfferingRole);
                        }
                    }
                }
            }
            return retval;
        }

        public static bool isRFRARequiredForAny(RFAOptions rfaOptions, ref RequiredRoles missingRoles)
        {
            bool retval = false;
            string[] availableRoles = null;
            ProxyToQB.LogMessage("Entering isRFRARequiredForAny");
            
            try
            {
                System.Collections.Generic.List<RealmUsers> usersList = null;

                // Get the current valid user's roles from V3
                UserManagementUtils.getConnectedUserOfferingRolesFromRealm(out usersList);
                string connUserId = SetUp.QIM.QBIdentityManager.Instance.GetUserAuthID();


                foreach (RealmUsers users in usersList)
                {
                    // Matches on auth ID using the default culture-sensitive comparison, where
                    // zero means equal. With no match, availableRoles stays null and every
                    // requested role is treated as missing.
                    if (string.Compare(users.userAuthId, connUserId) == 0)
                    {
                        availableRoles = users.userRoles;
                        break;
                    }
                }
                retval = getMissingRoles(rfaOptions, availableRoles, ref missingRoles);
                ProxyToQB.LogMessage(String.Format("isRFRARequiredForAny: getMissingRoles returned {0}, Possible Missing Role Count = {1}", retval ? "true" : "false", missingRoles?.offeringRoles?.Count() ?? 0));
            }
            catch (Exception exc)
            {
                // An exception before getMissingRoles returns, such as a null usersList in the
                // loop, leaves the result false, so no request for access is reported.
                TraceMessage.Error(String.Format("isRFRARequiredForAny exception occured. Exception = {0}", exc.ToString()));
            }
            return retval;
        }
    
        public static bool isAnyOfRoleRequested(RFAOptions rfaOptions)
        {
            return rfaOptions.offeringRoles.Contains(OfferingRole.ANY_FROM_SPECIFIED);
        }

        public static bool isFeatureEnabled()
        {
            string configValue = String.Empty;
            RFADCEConfig.GetRFA_DCE_GLOBAL_Value(AnyRoleConfig, ref configValue);
            // Only the exact string "1" turns the feature on. An empty or missing value leaves it
            // off.
            return string.Compare(configValue, "1") == 0;
        }
    }
}
