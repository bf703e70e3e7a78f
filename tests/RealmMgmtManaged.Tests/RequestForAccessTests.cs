/*
 * Runs the access-request flow against an in-process realm directory service, with a fresh host
 * file for each case. Each test builds host settings with HostFile, which points the validate,
 * request and user-management endpoints at the running services. It then checks the status the
 * helpers return, the facts string stored in company preferences, or lines in the host log.
 * Several helpers keep results in static fields, such as the offering role text, session type and
 * workflow status, so the tests set or reset those fields before calling.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RealmMgmtManaged.UserManagement;
using Xunit;

namespace RealmMgmtManaged.Tests
{
    public class RequestForAccessTests
    {
        /// <summary>
        /// Realm 42 directory: user 100 is the MMA, 200 an employee holding Basic_User and 'Payroll
        /// Processor' under its display name, and 300 a company admin. AuthId 400 has no entry, and
        /// the grants list has no Payments_Full_Admin.
        /// </summary>
        private const string Directory = "{roleDescriptions:{Basic_User:'Basic user',Payroll_Manager:'Payroll manager',CA:'Company admin'},"
            + "realms:[{realmId:'42',grants:['Basic_User','Payroll_Manager','Payroll_Processor'],users:["
            + "{personaId:'p-1',authId:'100',email:'owner@example.com',businessRole:'MMA',roles:['Basic_User']},"
            + "{personaId:'p-2',authId:'200',email:'clerk@example.com',businessRole:'EMPLOYEE',roles:['Basic_User','Payroll Processor']},"
            + "{personaId:'p-3',authId:'300',email:'ca@example.com',businessRole:'CA',roles:['Basic_User']}]}]}";

        /// <summary>
        /// Maps host role names to directory role ids for the two payroll roles, so the host role
        /// 'Payroll Manager' set in HostFile becomes Payroll_Manager.
        /// </summary>
        private const string Mapping = "{\"SybaseIUSRoleMappingForRFA\":[{\"SybaseRoleID\":\"8\",\"SybaseRoleName\":\"Payroll Processor\",\"IUSRoleName\":\"Payroll_Processor\"},"
            + "{\"SybaseRoleID\":\"9\",\"SybaseRoleName\":\"Payroll Manager\",\"IUSRoleName\":\"Payroll_Manager\"}]}";

        private static string HostFile(TestServices services, string authId, bool admin = true, string token = "t.4102444800", string more = "")
        {
            return "[Company]\nRealmId=42\nQBMajorVersion=34\nCFOriginMajor=34\nCFOriginMinor=5\nActiveSku=pro\n"
                + "[User]\nIsAdmin=" + (admin ? 1 : 0) + "\nIAMUserId=user" + authId + "@example.com\nSybaseName=user" + authId + "\nSybaseRoles=Payroll Manager\n"
                + "[QBEnvironment]\nRFA_VALIDATE_SERVICE_ENDPOINT=" + services.Url("/v1/realm/rfa/validate") + "\nRFA_SERVICE_ENDPOINT=" + services.Url("/v1/realm/requestForAccess")
                + "\nOII_USERMGT_SERVICE_URL=" + services.Url("/v1/users")
                + "\n[DCE:RequestForAccessWorkflow/RFA_FileOpenMyCompany]\nRFA_FOMC_NON_ADMIN_ENABLED=1\nRFA_FOMC_NON_ADMIN_NON_ENTERPRISE_ENABLED=1\nRFA_FOMC_NON_ADMIN_SYBASE_IUS_ROLE_MAPPER=" + Mapping
                + "\n[Identity]\nAuthId=" + authId + "\nToken=" + token + "\n" + more;
        }

        /// <summary>
        /// With no roles passed, the options ask for no offering role.
        /// </summary>
        private static RFAOptions Options(params OfferingRole[] roles)
        {
            return new RFAOptions(PointOfNeed.MyCompany, offeringRoles: roles);
        }

        [Fact]
        public void PreconditionsReadTheRFASettings()
        {
            using (TestServices services = new TestServices(Directory))
            {
                string iusRoles = "", sybaseRoles = "";
                using (new TestHost(HostFile(services, "100")))
                {
                    Options();
                    // The default admin host file passes every precondition.
                    Assert.True(RFADCEConfig.PreConditionChecksToShowRFAFromConfig(ref iusRoles, ref sybaseRoles));
                }
                using (TestHost host = new TestHost(HostFile(services, "100")))
                {
                    // ENABLED=0 in a qbw.ini beside the host file turns the workflow off, although
                    // the host file itself is unchanged.
                    File.WriteAllText(Path.Combine(host.Folder, "qbw.ini"), "[RequestForAccessWorkflow]\nENABLED=0\n");
                    Assert.False(RFADCEConfig.PreConditionChecksToShowRFAFromConfig(ref iusRoles, ref sybaseRoles));
                }
                // An appended second [Company] section with Trial=1 is enough to fail the checks.
                using (new TestHost(HostFile(services, "100", more: "[Company]\nTrial=1\n")))
                {
                    Assert.False(RFADCEConfig.PreConditionChecksToShowRFAFromConfig(ref iusRoles, ref sybaseRoles));
                }
                // Lowering CFOriginMinor from 5 to 1 fails the checks, so the file's origin
                // version takes part in them.
                using (new TestHost(HostFile(services, "100").Replace("CFOriginMinor=5", "CFOriginMinor=1")))
                {
                    Assert.False(RFADCEConfig.PreConditionChecksToShowRFAFromConfig(ref iusRoles, ref sybaseRoles));
                }
                // For a non-admin, the mapping turns the host role into the lists
                // 'Payroll_Manager,' and 'Payroll Manager,', each ending with a comma. The
                // trailing comma adds no extra enum entry.
                using (new TestHost(HostFile(services, "200", admin: false)))
                {
                    Assert.True(RFADCEConfig.PreConditionChecksToShowRFAFromConfig(ref iusRoles, ref sybaseRoles));
                    Assert.Equal("Payroll_Manager,", iusRoles);
                    Assert.Equal("Payroll Manager,", sybaseRoles);
                    Assert.Equal(new[] { OfferingRole.Payroll_Manager }, RFAHelper.convertToStringToEnumAray(iusRoles));
                }
            }
        }

        /// <summary>
        /// The MMA already has access. An employee asking for a role it holds gets the education
        /// popup, and asking for one it lacks goes to sending with the directory's role
        /// description. The admin in a hydrated session is asked for consent, and unknown user 400
        /// goes to sending.
        /// </summary>
        [Theory]
        [InlineData("100", SessionType.NON_HYDRATED, OfferingRole.Payroll_Manager, RFAStatus.RFA_SUCCESS_USER_IS_MMA, null)]
        [InlineData("200", SessionType.NON_HYDRATED, OfferingRole.Basic_User, RFAStatus.SHOW_EDUCATION_POPUP, null)]
        [InlineData("200", SessionType.NON_HYDRATED, OfferingRole.Payroll_Manager, RFAStatus.SEND_RFA_REQUEST, "Payroll manager")]
        [InlineData("300", SessionType.HYDRATED, OfferingRole.Payroll_Manager, RFAStatus.SHOW_RFA_USER_CONSENT_DIALOG, "Payroll manager")]
        [InlineData("400", SessionType.NON_HYDRATED, OfferingRole.Basic_User, RFAStatus.SEND_RFA_REQUEST, "Basic user")]
        public void ValidateTellsWhetherTheUserNeedsToAsk(string authId, SessionType session, OfferingRole role, RFAStatus expected, string roleText)
        {
            using (TestServices services = new TestServices(Directory))
            using (new TestHost(HostFile(services, authId)))
            {
                // Both fields are static, so a role text left by an earlier case would break the
                // null expectations.
                RFAHelper.offeringRoleTextForUI = null;
                RFAHelper.sessionType = session;
                Assert.Equal(expected, RFAHelper.executeRequestForRealmOrRoleAccess(Options(role)));
                Assert.Equal(roleText, RFAHelper.offeringRoleTextForUI);
            }
        }

        [Fact]
        public void SendsTheRequestToThePrimaryAdmin()
        {
            using (TestServices services = new TestServices(Directory))
            using (TestHost host = new TestHost(HostFile(services, "400", token: "t.1000")))
            {
                // User 400 has no entry in realm 42, and the request is reported as sent to the
                // MMA's email.
                RFAOptions options = Options(OfferingRole.Payroll_Manager);
                options.rfaStatus = RFAStatus.SEND_RFA_REQUEST;
                options.requestedBusinessRole = "EMPLOYEE";
                options.setRequestedOfferingRolesForRFRA(new List<string> { "Payroll_Manager" });

                // With the 't.1000' token the host token changes and the service records two
                // requests for this one send.
                Assert.Equal(RFAStatus.RFA_SUCCESS_REQUEST_SENT, RFAHelper.sendRFA(options));
                Assert.Equal("owner@example.com", RFAHelper.mmaEmail);
                Assert.Equal("user400@example.com", (string)services.Services.Directory.realms[0].accessRequests.Single().SelectToken("requester.emailId"));
                Assert.NotEqual("t.1000", host.Get("Identity", "Token"));
                Assert.Equal(2, services.Services.RequestCount);

                options.rfaStatus = RFAStatus.SEND_RFA_REQUEST;
                // A role outside the realm's grants ends in GRANTS_MISSING_ERROR.
                options.setRequestedOfferingRolesForRFRA(new List<string> { "Payments_Full_Admin" });
                Assert.Equal(RFAStatus.GRANTS_MISSING_ERROR, RFAHelper.sendRFA(options));
            }
        }

        [Fact]
        public void AServiceErrorThatIsNotJsonEndsInAServerError()
        {
            using (ErrorPage page = new ErrorPage(502))
            using (TestServices services = new TestServices(Directory))
            using (new TestHost(HostFile(services, "400").Replace(services.Url("/v1/realm"), page.Url + "v1/realm")))
            {
                string approver;
                int statusCode;
                RFAOptions options = Options(OfferingRole.Payroll_Manager);
                options.setRequestedOfferingRolesForRFRA(new List<string> { "Payroll_Manager" });
                // Validate and request both turn the non-JSON error body into a server error with
                // the unexpected-result code instead of throwing.
                Assert.Equal(RFAStatus.RFA_FAILURE_SERVER_ERROR, APIHelper.ValidateRealmUserAssociation(options, out statusCode));
                Assert.Equal((int)RFAServiceStatusCode.RESULT_ERR_UNEXPECTED, statusCode);
                Assert.Equal(RFAStatus.RFA_FAILURE_SERVER_ERROR, APIHelper.RequestForAccess(options, out approver, out statusCode));
                Assert.Equal((int)RFAServiceStatusCode.RESULT_ERR_UNEXPECTED, statusCode);
            }
        }

        [Fact]
        public void RecordsHowTheRFAWorkflowEnded()
        {
            using (TestServices services = new TestServices(Directory))
            using (TestHost host = new TestHost(HostFile(services, "300")))
            {
                // These three endings leave 1 at indices 4 and 7 of the facts string and 0
                // everywhere else.
                RFAHelper.FactTrackWhenRFAWorkFlowEnds("FileOpen", RFAStatus.RFA_SUCCESS_REQUEST_SENT);
                RFAHelper.FactTrackWhenRFAWorkFlowEnds("PayrollACTDD", RFAStatus.RFA_SUCCESS_USER_IS_MMA);
                RFAHelper.FactTrackWhenRFAWorkFlowEnds("MyCompany", RFAStatus.GRANTS_MISSING_ERROR);
                Assert.Equal("0000100100" + new string('0', 30), host.Get("CompanyPreferences", "RFA_USER_FACTS_DATA"));

                RFAOptions options = Options(OfferingRole.Payroll_Manager);
                options.currentBusinessRole = "CA";
                options.setRequestedOfferingRolesForRFRA(new List<string> { "Payroll_Manager" });
                // TrackRFA takes the status from the static RFA_STATUS, and its log line joins the
                // role situation, status, user type and source.
                RFAHelper.RFA_STATUS = RFAStatus.RFA_SUCCESS_REQUEST_SENT;
                RFAHelper.TrackRFA(options, "Admin");
                Assert.Contains("UserPartOfRealm but seeking additional roles : RFA Execution Status=RFA_SUCCESS_REQUEST_SENT,UserType=Admin,Source=MyCompany", host.Log);
            }
        }

        [Fact]
        public void RequestForRoleAccessIsNeededOnlyWhenTheUserHoldsNoneOfTheRoles()
        {
            using (TestServices services = new TestServices(Directory))
            {
                // Receives the roles the user lacks when a request is needed.
                RequiredRoles missing = null;
                using (new TestHost(HostFile(services, "200")))
                {
                    // User 200 holds Payroll Processor under its display name, which satisfies one
                    // of the two roles, so no request is needed.
                    Assert.False(RFRAForOneFromAny.isRFRARequiredForAny(Options(OfferingRole.Payroll_Manager, OfferingRole.Payroll_Processor), ref missing));
                }
                using (new TestHost(HostFile(services, "300")))
                {
                    // User 300 holds neither role, so both come back as id and description, with
                    // the mapping's host role names as the descriptions.
                    Assert.True(RFRAForOneFromAny.isRFRARequiredForAny(Options(OfferingRole.Payroll_Manager, OfferingRole.Payroll_Processor), ref missing));
                    Assert.Equal(new[] { "Payroll_Manager:Payroll Manager", "Payroll_Processor:Payroll Processor" }, missing.offeringRoles.Select(role => role.roleId + ":" + role.roleDesc));
                }
            }
        }

        [Fact]
        public void FileOpenRecordsTheNonAdminFactsAndLaunchesOnlyForASessionThatIsNotHydrated()
        {
            using (TestServices services = new TestServices(Directory))
            {
                // Non-admin extras that turn on the file-open point of need and mark that the
                // workflow should occur on file open.
                string nonAdmin = "[User]\nHasPreCannedRole=1\nHasCustomRole=1\n[DCE:RequestForAccessWorkflow/RFA_FileOpenMyCompany]\nRFA_FOMC_NON_ADMIN_FILE_OPEN_ENABLED=1\n[Company]\nRFAOccurrenceOnCFOpen=1\n";
                using (TestHost host = new TestHost(HostFile(services, "200", admin: false, more: nonAdmin)))
                {
                    // For user 200 the launch returns false but sets indices 15 to 17 to 1 and
                    // never tries to load the WPF window.
                    Assert.False(RequestForAccessExecutor.LaunchRFAWorkflowFromCFOpen());
                    Assert.Equal(new string('0', 15) + "111" + new string('0', 22), host.Get("CompanyPreferences", "RFA_USER_FACTS_DATA"));
                    Assert.DoesNotContain("PresentationFramework", host.Log);
                }
                using (TestHost host = new TestHost(HostFile(services, "", admin: false, more: nonAdmin.Replace("RFAOccurrenceOnCFOpen=1", "RFAOccurrenceOnCFOpen=0"))))
                {
                    RequestForAccessExecutor.LaunchRFAWorkflowFromCFOpen();
                    Assert.DoesNotContain("PresentationFramework", host.Log);
                }
                using (TestHost host = new TestHost(HostFile(services, "", admin: false, more: nonAdmin)))
                {
                    RequestForAccessExecutor.LaunchRFAWorkflowFromCFOpen();
                    Assert.Contains("Could not load file or assembly 'PresentationFramework", host.Log);
                }
                // Without those non-admin extras the MyCompany launch reports the feature
                // disabled.
                using (new TestHost(HostFile(services, "", admin: false)))
                {
                    Assert.Equal(RFAStatus.RFA_FEATURE_IS_DISABLED, RequestForAccessExecutor.LaunchRFAWorkflowFromMyCompany());
                }
            }
        }
    }
}
