// Stand-in for Intuit's SetUp library: the Intuit identity QuickBooks is signed in with comes from the
// host file's [Identity] section (AuthId, Email; empty when nobody is signed in).
using System.Collections;
using System.Collections.Generic;
using QBHostStandIn;

namespace SetUp.QIM
{
    public class QBIdentityManager
    {
        private static readonly QBIdentityManager instance = new QBIdentityManager();

        public static QBIdentityManager Instance
        {
            get { return instance; }
        }

        public string GetCurrentIAMUser()
        {
            return HostFile.Get("Identity", "Email") ?? "";
        }

        public string GetUserAuthID()
        {
            return HostFile.Get("Identity", "AuthId") ?? "";
        }
    }
}

namespace SetUp.Utils
{
    public enum RoaStatus
    {
        NONE = 0,
        UkNown,
        Success,
        KpiReenabled,
        Failure,
        CANCEL,
        CRASH,
        SKIP,
        MMA_SUCCESS,
        TOKEN_REMINDER_SKIP,
        TOKEN_CREATED,
        CLOSE_UNKNOWN
    }

    public class Helper
    {
        public static int noOfDaysUserHasSkipped = 0;

        public class RemindMeToLogin
        {
            public RemindMeToLogin(int value, string valueString)
            {
                Value = value;
                ValueString = valueString;
            }

            public int Value { get; private set; }
            public string ValueString { get; private set; }
        }

        // The "remind me" choices of the sign-in screen: a heading (-1), then the days to wait.
        public IEnumerable GetListOfDropDown(string source)
        {
            return new List<RemindMeToLogin>
            {
                new RemindMeToLogin(-1, "Remind me later"),
                new RemindMeToLogin(1, "In 1 day"),
                new RemindMeToLogin(3, "In 3 days"),
                new RemindMeToLogin(7, "In 7 days")
            };
        }

        public static bool isRealmManagmentGlobalSwitchOn()
        {
            return true;
        }
    }
}
