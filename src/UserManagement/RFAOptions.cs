/*
 * Holds the per-request settings and state of one access-request workflow, plus a reverse-lookup
 * helper for dictionaries. An RFAOptions is built for each request. RFAHelper fills its requested
 * role list and status, and RFAPopUpViewer reads rfaStatus to choose a window. Building one also
 * sets RFAHelper.triggerSource, so the most recently constructed options decide that shared value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ROAHelper;
using ROAHelper.Utils;

namespace RealmMgmtManaged.UserManagement
{
    public static class Extensions
    {
        /// <summary>
        /// Scans entries in enumeration order and returns the first key whose value equals val
        /// under the default comparer, so duplicates resolve to the earliest entry. With no match
        /// it returns default(K), such as null for string keys or 0 for int keys, which looks the
        /// same as a real key of that value.
        /// </summary>
        public static K FindFirstKeyByValue<K, V>(this Dictionary<K, V> dict, V val)
        {
            return dict.FirstOrDefault(entry => EqualityComparer<V>.Default.Equals(entry.Value, val)).Key;
        }
    }

    public class RFAOptions
    {
        /*
         * requestedOfferingRolesForRFRA can be set by caling the function getRequestedOfferingRolesForRFRA and then do an add 
         */
        private List<String> _requestedOfferingRolesForRFRA = null;
        /// <summary>
        /// Null until setRequestedOfferingRolesForRFRA runs. Returns the stored list itself, so
        /// adding to it changes the options.
        /// </summary>
        public List<String> getRequestedOfferingRolesForRFRA()
        {
            return _requestedOfferingRolesForRFRA;
        }
        public void setRequestedOfferingRolesForRFRA(List<String> value)
        {
            _requestedOfferingRolesForRFRA = value;
        }

        private String _requestedBusinessRole = null;
        public String requestedBusinessRole
        {
            get { return _requestedBusinessRole; }
            set { _requestedBusinessRole = value; }
        }

        private string _currentBusinessRole = null;
        public string currentBusinessRole
        {
            get { return _currentBusinessRole; }
            set { _currentBusinessRole = value; }
        }

        private string _currentUserSybaseRoles = null;
        public string currentUserSybaseRoles
        {
            get { return _currentUserSybaseRoles; }
            set { _currentUserSybaseRoles = value; }
        }

        public PointOfNeed source = PointOfNeed.None;
        public bool ShowRFAPreROA = true;
        public string rfaPreROAUrl = "";
        public bool ShowRFA = true;
        public string rfaUrl = "";
        public OfferingRole[] offeringRoles = new OfferingRole[] { };
        public BusinessRole businessRole = BusinessRole.EMPLOYEE;
        public bool ShowEducationPopUp = true;
        public bool isAppShellWorkflow = false;
        /// <summary>
        /// The constructor does not set these; they keep their empty defaults unless assigned
        /// afterwards.
        /// </summary>
        public string topBannerTextForAppshell = "", kbUserTextForAppShell = "", kbUserTextURLForAppShell = "";

        private RFAStatus status;
        public RFAStatus rfaStatus
        {
            get { return status; }
            set { this.status = value; }
        }

        public RFAOptions(
        PointOfNeed source,
        bool ShowRFAPreROA = true,
        string rfaPreROAUrl = "",
        bool ShowRFA = true,
        OfferingRole[] offeringRoles = null,
        string rfaUrl = "",
        bool ShowEducationPopUp = true,
        bool isAppShellWorkflow = false,
        BusinessRole businessRole = BusinessRole.EMPLOYEE)
        {
            this.ShowRFAPreROA = ShowRFAPreROA;
            this.rfaPreROAUrl = rfaPreROAUrl;
            this.ShowRFA = ShowRFA;
            this.source = source;
            this.rfaUrl = rfaUrl;
            this.businessRole = businessRole;
            // A null or empty role array falls back to a single Basic_User role, so offeringRoles
            // is never empty right after construction.
            if (offeringRoles == null || offeringRoles.Length == 0)
            {
                this.offeringRoles = new OfferingRole[] { OfferingRole.Basic_User };
            }
            else
            {
                this.offeringRoles = offeringRoles;
            }

            this.ShowEducationPopUp = ShowEducationPopUp;
            // Non-admin users never get the education popup, whatever the caller passed.
            if (ProxyToQB.IsAdminUser() == false)
            {
                this.ShowEducationPopUp = false;
            }

            this.isAppShellWorkflow = isAppShellWorkflow;
            // Every new options object starts at NONE; sendRFA acts only once something moves it
            // to SEND_RFA_REQUEST.
            rfaStatus = RFAStatus.NONE;

            // Writes shared static state, so constructing options for any purpose changes
            // RFAHelper.triggerSource.
            RFAHelper.triggerSource = source;
        }
    }
}
