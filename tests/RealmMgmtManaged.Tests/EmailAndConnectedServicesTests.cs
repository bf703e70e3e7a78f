using System.Diagnostics;
using System.Linq;
using System.Threading;
using IntuitServicesStandIn;
using RealmMgmtManaged.RealmCleanUp;
using RealmMgmtManaged.UserManagement;
using Xunit;

namespace RealmMgmtManaged.Tests
{
    public class EmailAndConnectedServicesTests
    {
        /// <summary>
        /// Realms 42 and 43 have the same single user, auth id 100 with business role MMA, and
        /// differ only in that 42 has one connected offering (grant Intuit.qbshared.tsheets with
        /// feature TIME), so the tests can tell apart outcomes that depend on connected services.
        /// </summary>
        private const string Directory = "{realms:[{realmId:'42',users:[{authId:'100',email:'owner@example.com',businessRole:'MMA'}],"
            + "connectedOfferings:[{grantID:'Intuit.qbshared.tsheets',displayName:'QuickBooks Time',featureSet:[{code:'TIME',displayName:'Time tracking'}]}]},"
            + "{realmId:'43',users:[{authId:'100',email:'owner@example.com',businessRole:'MMA'}]}]}";

        private static string HostFile(TestServices services, string realmId = "42", string emailUrl = null, string more = "")
        {
            return "[Company]\nRealmId=" + realmId + "\nCompanyName=Rock Castle\nCompanyGuid=guid-1\nQBMajorVersion=34\nReleaseString=R5P\n[User]\nIsAdmin=1\n"
                + "[QBEnvironment]\nUSERMGMTSVC_TIMESTAMP_ENDPOINT=" + services.Url("/v2/realms/timeStamp") + "\nUSERMGMTSVC_EMAIL_ENDPOINT=" + (emailUrl ?? services.Url("/v2/realms/email"))
                + "\nUSERMGMTSVC_CONNECTEDSERVICE_ENDPOINT=" + services.Url("/v2/realms/connectedStatus") + "\nUSERMGMTSVC_OFFERINGLIST_ENDPOINT=" + services.Url("/v2/realm/offeringList")
                + "\n[Identity]\nAuthId=100\nToken=t.4102444800\n" + more;
        }

        /// <summary>
        /// Polls every 50 ms for up to 10 seconds and returns without failing on timeout, so the
        /// assertion that follows is what reports a value that never arrived.
        /// </summary>
        private static void WaitFor(System.Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void SendsTheEmailToTheAdminAndReportsHowItWent()
        {
            using (TestServices services = new TestServices(Directory))
            {
                using (new TestHost(HostFile(services)))
                {
                    Assert.Equal(EmailNotificationStatus.SUCCESS, new EmailNotificationHelper().sendEmail("owner@example.com", "clerk@example.com", 3));
                    Assert.Equal("{\"to\":\"owner@example.com\",\"onBehalfOf\":\"clerk@example.com\",\"templateId\":3,\"companyName\":\"Rock Castle\",\"realmId\":\"42\"}",
                        services.Services.Directory.realms[0].emails.Single().ToString(Newtonsoft.Json.Formatting.None));
                    // An empty admin address is expected to give FAILURE, not EXCEPTION.
                    Assert.Equal(EmailNotificationStatus.FAILURE, new EmailNotificationHelper().sendEmail("", "clerk@example.com", 3));
                }
                using (new TestHost(HostFile(services, realmId: "99")))
                {
                    Assert.Equal(EmailNotificationStatus.FAILURE, new EmailNotificationHelper().sendEmail("owner@example.com", "clerk@example.com", 3));
                }
                using (new TestHost(HostFile(services, emailUrl: "http://127.0.0.1:" + TestServices.FreePort() + "/v2/realms/email")))
                {
                    // Nothing listens on a freshly picked free port, so the request cannot
                    // connect; that, like the 502 page below, is expected to give EXCEPTION rather
                    // than FAILURE.
                    Assert.Equal(EmailNotificationStatus.EXCEPTION, new EmailNotificationHelper().sendEmail("owner@example.com", "clerk@example.com", 3));
                }
                using (ErrorPage page = new ErrorPage(502))
                using (new TestHost(HostFile(services, emailUrl: page.Url + "v2/realms/email")))
                {
                    Assert.Equal(EmailNotificationStatus.EXCEPTION, new EmailNotificationHelper().sendEmail("owner@example.com", "clerk@example.com", 3));
                }
            }
        }

        [Theory]
        [InlineData("42", 5)]
        [InlineData("43", 6)]
        public void RemindsThePrimaryAdminAndCountsTheReminders(string realmId, int templateId)
        {
            using (TestServices services = new TestServices(Directory))
            using (TestHost host = new TestHost(HostFile(services, realmId)))
            {
                Realm realm = services.Services.Directory.realms.Single(r => r.realmId == realmId);
                for (int sent = 1; sent <= 2; sent++)
                {
                    RealmReClaim.SendEmailRemindertoMMA("owner@example.com");
                    // The reminder count is stored as two digits at offsets 12 and 13 of
                    // OII_USER_FACTSDATA, after twelve zeros. The test polls rather than reading
                    // right after the call, so the update need not be done when
                    // SendEmailRemindertoMMA returns.
                    WaitFor(() => (host.Get("UserPreferences", "OII_USER_FACTSDATA") ?? "").StartsWith("000000000000" + sent.ToString("D2")));
                    Assert.Equal(sent.ToString("D2"), host.Get("UserPreferences", "OII_USER_FACTSDATA").Substring(12, 2));
                }
                // Both reminders use one template: 5 for the realm with a connected offering and 6
                // for the realm without.
                Assert.Equal(new[] { templateId, templateId }, realm.emails.Select(email => (int)email["templateId"]));
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task TellsWhetherTheRealmHasConnectedServicesAndWhich()
        {
            using (TestServices services = new TestServices(Directory))
            {
                using (new TestHost(HostFile(services)))
                {
                    Assert.True(await ConnectedServicesHelper.GetRealmConnectedStatus());
                    Assert.Equal(ConnectedRealmStatus.CONNECTED, ConnectedServicesHelper.getConnectedServiceforRealm("42"));
                    Assert.Equal(ConnectedRealmStatus.UNCONNECTED, ConnectedServicesHelper.getConnectedServiceforRealm("43"));
                    ConnectedServiceOfferings offerings = ConnectedServicesHelper.getConnectedServiceOfferingListforRealm("42");
                    Assert.Equal("true", offerings.isConnectedStatus);
                    Assert.Equal("Intuit.qbshared.tsheets/TIME", offerings.connectedOfferingIds.Single().grantID + "/" + offerings.connectedOfferingIds.Single().featureSet.Single().code);
                }
                using (new TestHost(HostFile(services, "43")))
                {
                    Assert.False(await ConnectedServicesHelper.GetRealmConnectedStatus());
                }
                // The request count is taken here so the next case can show that CRM=1 yields true
                // without any request reaching the services.
                int asked = services.Services.RequestCount;
                using (new TestHost(HostFile(services, "43", more: "[Company]\nCRM=1\n")))
                {
                    Assert.True(await ConnectedServicesHelper.GetRealmConnectedStatus());
                    Assert.Equal(asked, services.Services.RequestCount);
                }
                // With CONNECTED_DB_CHECK set to 0 in the DCE group REALMCLEANUP, the same CRM=1
                // host file is expected to give false.
                using (new TestHost(HostFile(services, "43", more: "[Company]\nCRM=1\n[DCE:REALMCLEANUP]\nCONNECTED_DB_CHECK=0\n")))
                {
                    Assert.False(await ConnectedServicesHelper.GetRealmConnectedStatus());
                }
                // Every endpoint is moved to a port where nothing listens, and realm 43 is then
                // reported as connected, so a service that cannot be reached counts as true rather
                // than false.
                using (new TestHost(HostFile(services, "43").Replace(services.Url(""), "http://127.0.0.1:" + TestServices.FreePort())))
                {
                    Assert.True(await ConnectedServicesHelper.GetRealmConnectedStatus());
                }
            }
        }
    }
}
