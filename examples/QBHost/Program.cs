// Plays QuickBooks Desktop for RealmMgmtManaged: takes the host file (QBHOST_FILE or --host FILE), calls the
// component's public entry point for the job named on the command line and prints what comes back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QBHostStandIn;
using RealmMgmtManaged;
using RealmMgmtManaged.RealmCleanUp;
using RealmMgmtManaged.UserManagement;

namespace QBHost
{
    public static class Program
    {
        public static int Main(string[] arguments)
        {
            // The arguments are copied into a list so that the --host pair can be removed. After
            // that, args[0] is the job name wherever --host appeared. For example, "--host h.ini
            // need-prompt" gives host 0, and removing two entries leaves ["need-prompt"].
            List<string> args = new List<string>(arguments);
            int host = args.IndexOf("--host");
            // If --host is the last argument and has no file after it, nothing is removed. For
            // example, "need-prompt --host" gives host 1, and 2 < 2 is false, so the job is still
            // need-prompt.
            if (host >= 0 && host + 1 < args.Count)
            {
                // A relative file name is resolved against the current working directory here,
                // before it is stored in QBHOST_FILE for the rest of this process.
                Environment.SetEnvironmentVariable("QBHOST_FILE", Path.GetFullPath(args[host + 1]));
                args.RemoveRange(host, 2);
            }
            // With no arguments the switch sees "", so the default case prints the usage text.
            switch (args.Count > 0 ? args[0] : "")
            {
                case "need-prompt":
                    Console.WriteLine("sign-in prompt (admin, no realm yet): " + Helper.DoWeNeedToShowPreroa());
                    Console.WriteLine("RFA sign-in prompt (realm, Intuit session not hydrated): " + Helper.DoWeNeedToShowRFAPreroa());
                    Console.WriteLine("company file has a realm: " + Helper.HasRealmID());
                    return 0;
                case "rfa-fileopen":
                    Console.WriteLine("RFA flow launched at company-file open: " + RequestForAccessExecutor.LaunchRFAWorkflowFromCFOpen());
                    return 0;
                case "rfa-mycompany":
                    Console.WriteLine("RFA status from My Company: " + RequestForAccessExecutor.LaunchRFAWorkflowFromMyCompany());
                    return 0;
                case "email-admin":
                    // Missing arguments throw ArgumentOutOfRangeException, and a non-numeric third
                    // argument throws FormatException. Neither is caught, so the process ends with
                    // an unhandled exception.
                    Console.WriteLine("e-mail to the admin: " + new EmailNotificationHelper().sendEmail(args[1], args[2], int.Parse(args[3])));
                    return 0;
                case "remind-mma":
                    // The count is read before the call so the loop below can wait for it to
                    // change. It polls at most 100 times at 100 ms each, about 10 seconds. If the
                    // count never changes, the unchanged value is printed.
                    string before = ReminderCount();
                    RealmReClaim.SendEmailRemindertoMMA(args[1]);
                    for (int wait = 0; wait < 100 && ReminderCount() == before; wait++)
                    {
                        Thread.Sleep(100);
                    }
                    Console.WriteLine("reminders sent to the primary admin: " + ReminderCount());
                    return 0;
                case "connected-status":
                    // .Result blocks until the task finishes, and a failed task surfaces here as
                    // an AggregateException.
                    Console.WriteLine("realm connected (company file, then service): " + ConnectedServicesHelper.GetRealmConnectedStatus().Result);
                    Console.WriteLine("realm connected (service): " + ConnectedServicesHelper.getConnectedServiceforRealm(HostFile.Get("Company", "RealmId")));
                    return 0;
                case "offerings":
                    ConnectedServiceOfferings offerings = ConnectedServicesHelper.getConnectedServiceOfferingListforRealm(HostFile.Get("Company", "RealmId"));
                    if (offerings != null)
                    {
                        Console.WriteLine("connected: " + offerings.isConnectedStatus);
                        // A null connectedOfferingIds is treated as an empty array, so only the
                        // connected flag is printed.
                        foreach (connectedOfferingIds offering in offerings.connectedOfferingIds ?? new connectedOfferingIds[0])
                        {
                            Console.WriteLine(offering.grantID + "  " + offering.displayName);
                        }
                    }
                    // Exit code 1 means no offerings object came back.
                    return offerings != null ? 0 : 1;
                case "selective-targeting":
                    SelectiveTargetting.InitateSelectiveTargettingRequest();
                    string maxSkipDays = "", showOII = "", companyGuid, backButton, cfOpenFrequency, userSkipCount, isCFUsage, isUserSkipCount;
                    // An empty showOII is taken to mean the answer has not arrived yet. The loop
                    // retries up to 100 times, sleeping 100 ms before each read.
                    for (int wait = 0; wait < 100 && showOII == ""; wait++)
                    {
                        Thread.Sleep(100);
                        SelectiveTargetting.selectiveTargetting(out maxSkipDays, out showOII, out companyGuid, out backButton, out cfOpenFrequency, out userSkipCount, out isCFUsage, out isUserSkipCount);
                    }
                    // The C# compiler does not count the loop's out assignments, since the loop
                    // might run zero times. This extra call gives companyGuid and the other
                    // outputs a definite value before they are printed.
                    SelectiveTargetting.selectiveTargetting(out maxSkipDays, out showOII, out companyGuid, out backButton, out cfOpenFrequency, out userSkipCount, out isCFUsage, out isUserSkipCount);
                    Console.WriteLine("company GUID: " + companyGuid + "\nshow OII: " + showOII + "\nmax skip days: " + maxSkipDays + "\nback button: " + backButton
                        + "\nCF open frequency: " + cfOpenFrequency + "\nuser skip count: " + userSkipCount + "\nCF usage: " + isCFUsage + "\nuser skip count on: " + isUserSkipCount);
                    return 0;
                case "token-expiry":
                    Console.WriteLine("days before the Intuit session signs out: " + ReLoginExpMgmtUtils.GetTokenExpiryTime());
                    return 0;
                case "track-mma":
                    Console.WriteLine("user facts before: " + Helper.ReadUserFactsDB());
                    Helper.UpdateUserFactsTrackingMMA();
                    Console.WriteLine("user facts after:  " + Helper.ReadUserFactsDB());
                    return 0;
                case "add-user":
                    string personaId;
                    int statusCode;
                    SybaseUserManaged user = new SybaseUserManaged
                    {
                        userEmail = args[1],
                        prevSybaseRoles = new CompanyFileRole[0],
                        currentSybaseRoles = args.Skip(2).Select(roleId => new CompanyFileRole { roleId = int.Parse(roleId) }).ToArray()
                    };
                    bool added = UserManagementUtils.addUserToCurrentRealm(user, out personaId, out statusCode);
                    Console.WriteLine("added or updated: " + added + ", status code: " + statusCode + ", persona id: " + personaId);
                    // Exit code 0 means added or updated and 1 means refused; the status code and
                    // persona id are only printed.
                    return added ? 0 : 1;
                case "delete-user":
                    bool deleted = UserManagementUtils.deleteUserFromCurrentRealm(args[1]);
                    Console.WriteLine("removed: " + deleted);
                    return deleted ? 0 : 1;
                case "list-users":
                    List<RealmUsers> users;
                    UserManagementUtils.getConnectedUserOfferingRolesFromRealm(out users);
                    foreach (RealmUsers realmUser in users)
                    {
                        Console.WriteLine(realmUser.userPersonaId + "  " + realmUser.userEmail + "  roles: " + string.Join(",", realmUser.userRoles ?? new string[0]));
                    }
                    return 0;
                default:
                    // Exit code 2 separates bad usage from a job that ran and failed, which
                    // returns 1.
                    Console.Error.WriteLine("usage: QBHost.exe [--host FILE] JOB [ARGS]   (jobs: see README.md)");
                    return 2;
            }
        }

        // The primary-admin reminder count: characters 12-13 of the user facts.
        private static string ReminderCount()
        {
            string facts = Helper.ReadUserFactsDB();
            // The two characters are returned as text, not parsed, so remind-mma detects a change
            // by string comparison. Facts shorter than 14 characters give "00". For example, a
            // 20-character string yields the characters at indexes 12 and 13.
            return facts.Length >= 14 ? facts.Substring(12, 2) : "00";
        }
    }
}
